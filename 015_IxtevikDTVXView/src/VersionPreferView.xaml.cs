/*
 * Version settings view bound to the shared VersionPreferViewModel. Each time it loads, it shows
 * one of two logos chosen by AppConfig and gives the licence viewer a new document. That document
 * holds one licence block, picked by the audio downmix setting.
 */
using Ixtevik.DTV_X.Config;
using Ixtevik.DTV_X.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Ixtevik.DTV_X.View
{
	/// <summary>
	/// VersionPreferView.xaml の相互作用ロジック
	/// </summary>
	public partial class VersionPreferView : UserControl
	{
		/// <summary>
		/// ｺﾝｽﾄﾗｸﾀ
		/// </summary>
		public VersionPreferView()
		{
			InitializeComponent();
			this.DataContext = VersionPreferViewModel.GetInstance();
		}

		/// <summary>
		/// UserControlのロード時処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnLoaded( object sender , RoutedEventArgs e )
		{
			var document = new FlowDocument();
			if ( AppConfig.IsPelvitiaDest )
			{
				Logo_DigitalTVbox.Visibility = Visibility.Visible;
				Logo_StationTVX.Visibility = Visibility.Collapsed;
			}
			else
			{
				Logo_DigitalTVbox.Visibility = Visibility.Collapsed;
				Logo_StationTVX.Visibility = Visibility.Visible;
			}

			if ( AppConfig.IsMoveAudioDownmixMode )
			{
				// FindResource throws if the key is not found; a found resource that is not a
				// Block becomes null through the as cast.
				document.Blocks.Add( FindResource( "Licence_Dolby" ) as Block );
			}
			else
			{
				document.Blocks.Add( FindResource( "Licence_Dolby51" ) as Block );
			}

			LicenceViewer.Document = document;
		}
	}
}
