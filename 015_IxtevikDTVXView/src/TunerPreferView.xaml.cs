/*
 * Settings view whose bindings read from the shared TunerPreferViewModel instance, assigned after
 * the XAML is loaded.
 */
using System.Windows.Controls;


namespace Ixtevik.DTV_X.View
{
	/// <summary>
	/// TunerPreferView.xaml の相互作用ロジック
	/// </summary>
	public partial class TunerPreferView : UserControl
	{
		public TunerPreferView()
		{
			InitializeComponent();
			this.DataContext = ViewModel.TunerPreferViewModel.GetInstance();
		}
	}
}
