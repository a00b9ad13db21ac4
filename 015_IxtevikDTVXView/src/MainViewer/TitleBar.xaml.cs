/*
 * Code-behind that only loads the title bar's XAML markup.
 */
using System.Windows.Controls;

namespace Ixtevik.DTV_X.View.MainViewer
{
	/// <summary>
	/// マウス用画面のタイトル (ウィンドウのタイトル)
	/// </summary>
	public partial class TitleBar : UserControl
	{
		public TitleBar()
		{
			InitializeComponent();
		}
	}
}
