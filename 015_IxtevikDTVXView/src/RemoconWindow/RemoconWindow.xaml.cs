using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Shell;
using Microsoft.Win32;
using Microsoft.VisualBasic;



namespace Ixtevik.DTV_X.View.RemoconWindow
{
	//------------------------------Definition of SubPanel 各大パネルの仕様定義------------------------------
	/// <summary>
	/// パネルサブ機能特定Interface
	/// パネルの制御用インタフェース
	/// </summary>
	public interface IViewPanel
	{
		/// <summary>
		/// 本パネルで使用するTransitionMediatorを設定する
		/// </summary>
		/// <param name="mediator">対象となるTransitionMediator</param>
		void SetMediator(ITransitionMediator mediator);

        /// <summary>
        /// パネルを可視化
        /// </summary>
        void Show();

        /// <summary>
        /// パネルを不可視化
        /// </summary>
        void Hide();

		/// <summary>
        /// VideoScreenをパネルに取り付け
		/// </summary>
		/// <param name="host">VideoScreen</param>
		void AddVideoScreen( WindowsFormsHost host );

        /// <summary>
        /// VideoScreenをパネルから取り外し
        /// </summary>
		WindowsFormsHost RemoveVideoScreen();

		/// <summary>
		/// ビデオスクリーンのサイズ変更イベント
		/// </summary>
		event SizeChangedEventHandler VideoSizeChanged;
	}

	//------------------------------Definition of TransitionMediator パネル同士の遷移管理仕様定義------------------------------
	/// <summary>
	/// パネル間の遷移に関わる機能を公開するメディエータのインターフェイスを表わします。
	/// </summary>
	public interface ITransitionMediator
	{
		/// <summary>
		/// パネルを遷移させる
		/// </summary>
		/// <param name="nextPanel">次に遷移するパネル</param>
		/// <param name="param">次に遷移するパネルに渡される引数</param>
		/// <returns>遷移成功したか</returns>
		bool Transit(PanelType nextPanel, object param);

		/// <summary>
		/// パネルを遷移させる
		/// </summary>
		bool Transit(IViewPanel sender, PanelType nextPanel, object param);

		/// <summary>
		/// １つ前のパネルに戻る
		/// </summary>
		void Back();
	}

	/// <summary>
	/// パネルの役割
	/// </summary>
	public enum PanelType
	{
		/// <summary>
		/// メイン画面
		/// </summary>
		MainViewer,
		/// <summary>
		/// コンテンツ一覧
		/// </summary>
		ContentsList,
		/// <summary>
		/// 予約一覧
		/// </summary>
		ReservationList,
		/// <summary>
		/// 番組検索
		/// </summary>
		ProgramSearch,
		/// <summary>
		/// 詳細情報
		/// </summary>
		DetailInfo,
		/// <summary>
		/// 番組列表
		/// </summary>
		ProgramList,
		/// <summary>
		/// 予約登録画面
		/// </summary>
		TimerReservationInfo
	}
}
