using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Ixtevik.DTV_X.View.MenuWindow
{
	/// <summary>
	/// メニューパネルの種別
	/// </summary>
	public enum MenuPanelType
	{
		/// <summary>
		/// 通常メニュー
		/// </summary>
		Menu,

		/// <summary>
		/// 競技別番組一覧
		/// </summary>
		CompetitiveProgramList,

		/// <summary>
		/// なし
		/// </summary>
		None = -1,
	}
}
