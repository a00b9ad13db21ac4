/*
 * Code-behind for the playback button panel. The volume and mute handlers take the view model of
 * the window that hosts the panel and pass it to VolumeHandler, which does nothing when it is
 * missing.
 */
using System.Windows;
using System.Windows.Controls;
using Ixtevik.DTV_X.View.RemoconKeyboard;
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.DTV_X.View.MainViewer
{
	/// <summary>
	/// マウス用画面の操作ボタン (再生・早送り・早戻し・録画・チャンネル・音量)
	/// </summary>
	public partial class PlayControlPanel : UserControl
	{
		public PlayControlPanel()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Marks the click as handled so it does not bubble further up the element tree.
		/// </summary>
		public void btnVolumeUp_Click(object sender, RoutedEventArgs e)
		{
			VolumeHandler.VolumeUp(Window.GetWindow(this).DataContext as MainWindowViewModel);
			e.Handled = true;
		}

		public void btnVolumeDown_Click(object sender, RoutedEventArgs e)
		{
			VolumeHandler.VolumeDown(Window.GetWindow(this).DataContext as MainWindowViewModel);
			e.Handled = true;
		}

		public void btnMute_Click(object sender, RoutedEventArgs e)
		{
			VolumeHandler.ToggleMute(Window.GetWindow(this).DataContext as MainWindowViewModel);
			e.Handled = true;
		}
	}
}
