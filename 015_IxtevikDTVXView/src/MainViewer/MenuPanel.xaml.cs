/*
 * Code-behind that only loads the menu panel's XAML markup.
 */
using System.Windows.Controls;

namespace Ixtevik.DTV_X.View.MainViewer
{
	/// <summary>
	/// マウス用画面のメニューボタン
	/// </summary>
	public partial class MenuPanel : UserControl
	{
		public MenuPanel()
		{
			InitializeComponent();
		}
	}
}
