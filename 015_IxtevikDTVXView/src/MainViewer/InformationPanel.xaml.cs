/*
 * Code-behind that only loads the panel's XAML markup.
 */
using System.Windows.Controls;

namespace Ixtevik.DTV_X.View.MainViewer
{
	/// <summary>
	/// マウス用画面の番組情報 (視聴・再生中の番組のチャンネル、番組名、開始時刻)
	/// </summary>
	public partial class InformationPanel : UserControl
	{
		public InformationPanel()
		{
			InitializeComponent();
		}
	}
}
