/*
 * Code-behind that only loads the playback-position panel's XAML markup.
 */
using System.Windows.Controls;

namespace Ixtevik.DTV_X.View.MainViewer
{
	/// <summary>
	/// マウス用画面の再生位置 (再生中の番組の位置と長さ、スキップ、チャプター、先頭・末尾)
	/// </summary>
	public partial class PlayTimeControlPanel : UserControl
	{
		public PlayTimeControlPanel()
		{
			InitializeComponent();
		}
	}
}
