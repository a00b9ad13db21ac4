/*
 * Runs the TV application's lifetime, from WPF start-up to exit, around one shared
 * MainWindowViewModel. Start-up may end at the licence prompt. Otherwise a 50 ms dispatcher timer
 * polls until DTVAccess.DtvControl exists, then builds the mouse or remote-control viewer from the
 * saved window mode and initialises the SDK. Later the tray icon follows IconViewState, and
 * SwitchViewerType moves the video host between viewers. OnExit releases the icon and the view
 * model, then may start the record management tool.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using wForms = System.Windows.Forms;
using Microsoft.Win32;
using Ixtevik.DigitalTV;
using Ixtevik.DTV_X.Config;
using Ixtevik.DTV_X.DB;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.View.CustomPopup;
using Ixtevik.DTV_X.View.Dialog;
using Ixtevik.DTV_X.View.MainViewer;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.Tracer;
using Ixtevik.WebSocket;

namespace Ixtevik.DTV_X.View
{
	/// <summary>
	/// テレビアプリ本体の起動・終了。
	/// 起動順: トレース、MainWindowViewModel、DialogManager、非表示の InitialWindow、
	/// (WebSocket サーバーができてから) MainWindow、ViewModel の初期化。
	/// </summary>
	public partial class App : Application, IAppHasName
	{
		/// <summary>画面の種類</summary>
		public enum ViewerType
		{
			/// <summary>マウス用画面 (MainWindow)</summary>
			MouseViewer,
			/// <summary>リモコン用画面 (RemoconWindow)</summary>
			RemoconViewer,
		}

		private const string CATEGORY = "[V:App]";

		/// <summary>最後に更新情報を出したバージョンを置く値の名前 (アプリのキー)</summary>
		private const string SHOWN_VERSION_VALUE = "UpdateInfoShownVersion";

		/// <summary>
		/// Created first in OnStartup and shared by every viewer; AcceptEula, RealViewerType and
		/// the tray handlers all need it to be set.
		/// </summary>
		private MainWindowViewModel m_viewModel;

		private InitialWindow m_initialWindow;

		private wForms.NotifyIcon m_trayIcon;

		private CustomBalloonController m_balloonController;

		/// <summary>
		/// Set to null once the control appears, so OnExit stops it only when start-up never got
		/// that far.
		/// </summary>
		private DispatcherTimer m_serverWaitTimer;

		/// <summary>画面切替中 (切替中は他の遷移をさせない)</summary>
		private bool m_isSwitchingViewer;

		/// <summary>更新情報はこの起動で出したか</summary>
		private bool m_isUpdateInfoShown;

		/// <summary>
		/// 利用者の選んだ画面の種類 (マウスモードからリモコン用画面に移るとき、リモコン用とする)。
		/// ViewModel の画面の種類 (WindowMode) に置き、パネルの遷移はそれを読む
		/// </summary>
		public static ViewerType RealViewerType
		{
			// Casts Application.Current to App and writes through its view model, so this works
			// only after OnStartup has created m_viewModel. MouseViewer maps to MOUSE_MODE and the
			// other value maps to REMOCON_MODE.
			set
			{
				((App)Current).m_viewModel.SetWindowMode(value == ViewerType.MouseViewer
					? MainWindowViewModel.WindowMode.MOUSE_MODE : MainWindowViewModel.WindowMode.REMOCON_MODE);
			}
		}

		/// <summary>表示中の画面 (マウス用またはリモコン用)</summary>
		public BaseViewer CurrentViewer
		{
			// Null while MainWindow is not a BaseViewer, for example before the server wait timer
			// assigns one.
			get { return MainWindow as BaseViewer; }
		}

		/// <summary>表示名</summary>
		public string AppName
		{
			get { return AppConfig.AppName; }
		}

		/// <summary>マウス用画面が表示されアクティブか</summary>
		public bool IsMouseViewerActive
		{
			get
			{
				BaseViewer viewer = CurrentViewer;
				return viewer != null && viewer.ViewerType == ViewerType.MouseViewer && viewer.IsVisible && viewer.IsActive;
			}
		}

		/// <summary>終了時に録画情報管理ツールを起動するか</summary>
		public bool NeedStartRecordManageTool { private get; set; }

		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);

			AppTrace.Initialize();
			AppTrace.Info("Application start", CATEGORY);

			m_viewModel = new MainWindowViewModel(ApplicationMode.MainApplicationMode);

			// ダイアログは DialogManager が ViewModel から受けて出す
			DialogManager.GetInstance().MainWindow = m_viewModel;

			// The view model must exist first because AcceptEula reads the first-setting flag from
			// it. On refusal, Shutdown runs with no tray icon or timer, which the null checks in
			// OnExit allow.
			if (!AcceptEula())
			{
				AppTrace.Info("EULA declined", CATEGORY);
				Shutdown();
				return;
			}

			// 非表示の InitialWindow: デバイス変更・セッション終了・電源のメッセージを受ける
			m_initialWindow = new InitialWindow();
			m_initialWindow.ShowInTaskbar = false;
			m_initialWindow.ShowActivated = false;
			m_initialWindow.WindowStyle = WindowStyle.None;
			m_initialWindow.Width = 0;
			m_initialWindow.Height = 0;
			m_viewModel.PropertyChanged += m_initialWindow.mainWindowViewModel_PropertyChanged;
			m_initialWindow.CaptureDeviceChanged += InitialWindow_CaptureDeviceChanged;
			// Show followed by Hide gives the window its native handle while leaving it invisible.
			m_initialWindow.Show();
			m_initialWindow.Hide();

			// タスクトレイのアイコンとバルーン
			m_balloonController = new CustomBalloonController();
			m_trayIcon = new wForms.NotifyIcon();
			m_trayIcon.DoubleClick += TrayIcon_DoubleClick;
			UpdateTrayIcon();
			m_trayIcon.Visible = true;
			m_viewModel.PropertyChanged += ViewModel_PropertyChanged;

			// MainWindow はサーバーのポート番号を読むので、サーバーができるのを待つ
			m_serverWaitTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(50), DispatcherPriority.Normal, ServerWaitTimer_Tick, Dispatcher);
			m_serverWaitTimer.Start();
		}

		private void ServerWaitTimer_Tick(object sender, EventArgs e)
		{
			if (DTVAccess.DtvControl == null)
			{
				return;
			}
			m_serverWaitTimer.Stop();
			m_serverWaitTimer = null;
			// 一覧と番組表のブラウザウィンドウは、ウィンドウ制御の表示・非表示に合わせて出す
			BrowserWindow.FollowWindowControl((DtvControlWrapper)DTVAccess.DtvControl);

			// 利用者が前に選んだ画面 (マウス用またはリモコン用) で始める
			MainWindowViewModel.WindowMode windowMode;
			m_viewModel.GetWindowMode(out windowMode);
			// REMOCON_MODE gives a RemoconWindow; any other saved mode gives a MainWindow.
			BaseViewer viewer = windowMode == MainWindowViewModel.WindowMode.REMOCON_MODE
				? (BaseViewer)new RemoconWindow.RemoconWindow(m_viewModel) : new MainWindow(m_viewModel);
			MainWindow = viewer;
			// 映像を出すウィンドウは、視聴を始める前に ViewModel に渡しておく
			viewer.CreateVideoScreen();

			// SDK の初期化: 完了の通知で ViewModel が画面を出す (ShowWindowChanged)
			InitParameter parameter = LayerManager.GetInstance().GetInitParameterForApplication();
			int result = m_viewModel.Initialize(parameter, true);
			AppTrace.Info("MainWindowViewModel.Initialize: " + result, CATEGORY);
		}

		protected override void OnExit(ExitEventArgs e)
		{
			AppTrace.Info("Application exit", CATEGORY);

			// Tear-down order: the timer, then the tray icon, then FinishApplication before
			// Dispose of the view model. The record management tool is started last, after the
			// view model is disposed.
			if (m_serverWaitTimer != null)
			{
				m_serverWaitTimer.Stop();
			}
			if (m_trayIcon != null)
			{
				m_trayIcon.Visible = false;
				m_trayIcon.Dispose();
			}
			if (m_viewModel != null)
			{
				m_viewModel.FinishApplication();
				m_viewModel.Dispose();
			}

			if (NeedStartRecordManageTool)
			{
				bool existExe;
				ProcessUtility.Run(MainWindowViewModel.RECORD_MANAGE_TOOL_NAME + ".exe", MainWindowViewModel.RECORD_MANAGE_TOOL_ARG, false, out existExe);
			}

			base.OnExit(e);
		}

		#region 画面

		/// <summary>
		/// 子孫から最初に見つかった T を返す (なければ null)
		/// </summary>
		public static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
		{
			// Searches depth-first: each child is tested itself before its subtree, and children
			// are visited in index order. If child A holds a T deep inside and its later sibling B
			// is a T, the one inside A is returned.
			if (parent == null)
			{
				return null;
			}
			int count = VisualTreeHelper.GetChildrenCount(parent);
			for (int i = 0; i < count; i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(parent, i);
				T found = child as T ?? FindVisualChild<T>(child);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// 開いている T のウィンドウ (なければ null)
		/// </summary>
		public T FindExistingWindow<T>() where T : Window
		{
			return Windows.OfType<T>().FirstOrDefault();
		}

		/// <summary>
		/// 他の画面へ移れるか (画面切替中やモーダルダイアログ表示中は移れない)
		/// </summary>
		public bool CanTransit()
		{
			// IsThreadModal is true while a modal dialog runs on this thread.
			return !m_isSwitchingViewer && !System.Windows.Interop.ComponentDispatcher.IsThreadModal;
		}

		/// <summary>
		/// マウス用画面とリモコン用画面を切り替える。映像とブラウザは新しい画面に移る
		/// </summary>
		public void SwitchViewerType(ViewerType type)
		{
			BaseViewer current = CurrentViewer;
			if (current != null && current.ViewerType == type)
			{
				current.ShowPanelView(current.GetCurrentPanelType());
				return;
			}

			AppTrace.Info("SwitchViewerType: " + type, CATEGORY);
			// The flag blocks CanTransit during the switch and is cleared in finally even if a
			// step throws.
			m_isSwitchingViewer = true;
			try
			{
				BaseViewer next;
				if (type == ViewerType.MouseViewer)
				{
					// An open window of the wanted type is reused instead of creating another.
					next = FindExistingWindow<MainWindow>() ?? new MainWindow(m_viewModel);
				}
				else
				{
					next = FindExistingWindow<RemoconWindow.RemoconWindow>() ?? new RemoconWindow.RemoconWindow(m_viewModel);
				}

				// 映像の画面を移す
				System.Windows.Forms.Integration.WindowsFormsHost host = current != null ? current.RemoveVideoScreen() : null;
				if (host != null)
				{
					// 切替の間 0 にしていた映像の大きさを戻す
					host.Width = double.NaN;
					host.Height = double.NaN;
					next.AddVideoScreen(host);
				}

				// The new viewer becomes MainWindow before the old one hides, so CurrentViewer
				// already returns it. The old window is hidden, not closed, so a later switch can
				// reuse it.
				MainWindow = next;
				if (current != null)
				{
					current.Hide();
				}
				next.ShowPanelView(RemoconWindow.PanelType.MainViewer);
			}
			finally
			{
				m_isSwitchingViewer = false;
			}
		}

		/// <summary>
		/// このバージョンで初めての表示なら、更新したことをバルーンで知らせる (一度だけ)
		/// </summary>
		public void ShowUpdateInfo()
		{
			// The flag is set before the registry check, so later calls in the same run return at
			// once even when no balloon was shown.
			if (m_isUpdateInfoShown)
			{
				return;
			}
			m_isUpdateInfoShown = true;

			string version = AppConfig.AppVersion;
			string subKey = @"SOFTWARE\" + DBManager.COMPANY_NAME + @"\" + DBManager.APPLI_NAME;
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(subKey))
			{
				string shownVersion = key.GetValue(SHOWN_VERSION_VALUE) as string;
				// There are three cases. If the stored version equals the current one, nothing
				// happens. If there is no value yet, the current version is stored without a
				// balloon. If the value differs, for example 1.0 stored with 1.1 current, 1.1 is
				// stored and the balloon is shown.
				if (shownVersion == version)
				{
					return;
				}
				key.SetValue(SHOWN_VERSION_VALUE, version);
				// 初めての起動は更新ではない
				if (shownVersion == null)
				{
					return;
				}
			}
			m_balloonController.ShowCustomBalloon(string.Format("{0} を {1} に更新しました。", AppName, version));
		}

		#endregion

		#region 起動時

		/// <summary>
		/// 初回設定が済んでいなければ使用許諾書を出す。同意しなければ false
		/// </summary>
		private bool AcceptEula()
		{
			bool isFinishFirstSetting;
			// The licence dialog appears when reading the flag fails or the flag is false.
			// ShowDialog counts only true as acceptance, so closing the dialog returns false.
			if (PixResult.IsSuccess(m_viewModel.GetIsFinishFirstSetting(out isFinishFirstSetting)) && isFinishFirstSetting)
			{
				return true;
			}
			EulaPreferView eula = new EulaPreferView();
			return eula.ShowDialog() == true;
		}

		/// <summary>
		/// キャプチャデバイスがつながった・外れた: ViewModel がオフラインかを確かめ直して知らせる
		/// (IsOfflineMode の設定は値を読まず、変更を知らせるだけ)
		/// </summary>
		private void InitialWindow_CaptureDeviceChanged(object sender, EventArgs e)
		{
			AppTrace.Info("CaptureDeviceChanged", CATEGORY);
			m_viewModel.IsOfflineMode = !LayerManager.GetInstance().HasDetectedDevice;
		}

		#endregion

		#region タスクトレイ

		private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IconViewState")
			{
				// BeginInvoke queues the update on the application's dispatcher, so the icon
				// changes on the UI thread whatever thread raised the event; other properties are
				// ignored.
				Dispatcher.BeginInvoke(new Action(UpdateTrayIcon));
			}
		}

		/// <summary>
		/// ViewModel のアイコン状態 (処理中/通常/待機) をトレイアイコンに映す
		/// </summary>
		private void UpdateTrayIcon()
		{
			if (m_trayIcon == null)
			{
				return;
			}
			// Busy shows the exclamation icon, Idle the information icon, and any other state the
			// application icon.
			switch (m_viewModel.IconViewState)
			{
				case MainWindowViewModel.IconState.Busy:
					m_trayIcon.Icon = System.Drawing.SystemIcons.Exclamation;
					break;
				case MainWindowViewModel.IconState.Idle:
					m_trayIcon.Icon = System.Drawing.SystemIcons.Information;
					break;
				default:
					m_trayIcon.Icon = System.Drawing.SystemIcons.Application;
					break;
			}
			m_trayIcon.Text = AppName;
		}

		/// <summary>
		/// トレイアイコンのダブルクリックで画面を出す: タスクトレイにいれば、最後に見たチャンネルの視聴で出す
		/// (止めた SDK は起動し直し、ViewModel が画面を出す: ShowWindowChanged)
		/// </summary>
		private void TrayIcon_DoubleClick(object sender, EventArgs e)
		{
			BaseViewer viewer = CurrentViewer;
			if (viewer == null)
			{
				return;
			}
			if (viewer.IsVisible)
			{
				// 最小化されていれば、最小化の前の状態 (ViewModel に残る通常・最大化) に戻す
				if (viewer.WindowState == WindowState.Minimized)
				{
					// A minimised viewer returns to maximised only when the view model's
					// WindowState is Maximized; otherwise it returns to normal.
					viewer.WindowState = m_viewModel.WindowState == WindowState.Maximized ? WindowState.Maximized : WindowState.Normal;
				}
				viewer.Activate();
				return;
			}
			// A hidden viewer is brought back by starting preview mode; the result is only traced.
			int result = m_viewModel.StartApplicationPreviewMode(true, true, false);
			AppTrace.Info("StartApplicationPreviewMode: " + result, CATEGORY);
		}

		#endregion
	}
}
