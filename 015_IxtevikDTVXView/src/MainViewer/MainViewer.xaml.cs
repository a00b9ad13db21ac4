using System.Windows;
using System.Windows.Controls;

namespace Ixtevik.DTV_X.View.MainViewer
{
	/// <summary>
	///  このアプリケーションの表示状態
	/// </summary>
	public enum PanelType
	{
		/// <summary>
		/// Identifies which screen the viewer is currently showing; each member is one screen.
		/// </summary>
		MainViewer,			///< メイン視聴画面
		ContentsList,		///< コンテンツ一覧
		ReservationList,	///< 予約一覧
		ProgramSearch,		///< 番組検索
		DetailInfo,			///< 番組詳細
		ProgramList,		///< 番組表
	}
}
