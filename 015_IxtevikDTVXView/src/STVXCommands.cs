using System.Windows.Input;

namespace Ixtevik.DTV_X.View
{
	/// <summary>
	/// 画面のコマンド。画面 (BaseViewer) が実行する
	/// </summary>
	public static class STVXCommands
	{
		/// <summary>マウス用画面とリモコン用画面の切替 (パラメータは移るパネル PanelType)</summary>
		public static readonly RoutedUICommand SwitchViewerTypeCommand = new RoutedUICommand("SwitchViewerType", "SwitchViewerType", typeof(STVXCommands));

		/// <summary>書き出し (ライティング) の画面を出す</summary>
		public static readonly RoutedUICommand WritingCommand = new RoutedUICommand("Writing", "Writing", typeof(STVXCommands));

		/// <summary>録画のチャプター編集を始める (パラメータは ContentMetadata)</summary>
		public static readonly RoutedUICommand EditingCommand = new RoutedUICommand("Editing", "Editing", typeof(STVXCommands));
	}
}
