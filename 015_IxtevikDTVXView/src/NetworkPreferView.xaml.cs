/*
 * Creates the network settings user control, binds it to the view model from
 * NetworkPreferViewModel.GetInstance, and turns the IME off whenever a text box handled by
 * TextBox_LostFocus loses focus.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using Ixtevik.Tracer;
using Ixtevik.DTV_X.View.RemoconKeyboard;
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.DTV_X.View
{
	/// <summary>
	/// ネットワーク設定画面View
	/// </summary>
	public partial class NetworkPreferView : UserControl
	{
		// コンストラクタ
		public NetworkPreferView ()
		{
			InitializeComponent();
			this.DataContext = NetworkPreferViewModel.GetInstance();
		}

		/// <summary>
		/// テキストボックスがフォーカス失った時にIMEの無効
		/// </summary>
		private void TextBox_LostFocus(object sender, RoutedEventArgs e)
		{
			InputMethod.Current.ImeState = InputMethodState.Off;
		}
	}
}
