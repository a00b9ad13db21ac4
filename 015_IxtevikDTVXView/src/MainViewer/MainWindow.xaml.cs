/*
 * This code runs the mouse-operated main viewer window. It embeds a Windows Forms video surface
 * and keeps a companion browser window alive beside it. It also turns view-model requests into
 * panel switches, playback starts, size changes and hiding to the task tray. The constructor and
 * the DataContext setter wire the view model: they watch offline mode, browser resize and
 * sub-window requests. AddVideoScreen and RemoveVideoScreen attach and detach the same mouse,
 * double-click and size handlers on the hosted video control. Window_Closing cancels the close and
 * hides the window instead, while WndProc forwards key, raw-input and app-command messages to the
 * browser window.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Ixtevik.DTV_X.Config;
using Ixtevik.DTV_X.ViewModel;
using System.Threading;
using System.Threading.Tasks;
using wFormsIntegration = System.Windows.Forms.Integration;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Ixtevik.DTV_X.View.Utility;
using Ixtevik.DTV_X.View.RemoconWindow;
using Ixtevik.Common.Win32API;
using Ixtevik.Tracer;
using Ixtevik.DTV_X.View.RemoconKeyboard;
using wForms = System.Windows.Forms;
using static Ixtevik.DTV_X.ViewModel.MainWindowViewModel;
using static Ixtevik.DTV_X.View.RemoconKeyboard.VolumeHandler;
using Ixtevik.DTV_X.View.SubWindow;
using Ixtevik.DTV_X.View.MenuWindow;

namespace Ixtevik.DTV_X.View.MainViewer
{
	/// <summary>
	/// MainWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class MainWindow : BaseViewer
	{
		/// <summary>
		/// Category tag passed to the AppTrace calls in this class so their log lines can be
		/// grouped.
		/// </summary>
		private readonly string CATEGORY = "[V:MainWindow]";

		private readonly Rect m_defaultRect = new Rect(0, 0, 704, 425);

		/// <summary>
		/// These message IDs and Win32API's key-down IDs make up the set that WndProc forwards to
		/// the browser window.
		/// </summary>
		private const int WM_INPUT = 0x00FF;
		private const int WM_KEYUP = 0x0101;
		private const int WM_SYSKEYUP = 0x0105;
		private const int WM_APPCOMMAND = 0x0319;

		/// <summary>異常処理(ﾀﾞﾌﾞﾙｸﾘｯｸ感知ｸﾗｽ)のﾊﾝﾄﾞﾙ</summary>
		private DoubleClickDetector<System.Windows.Forms.MouseEventArgs> m_WClickDetector;

		/// <summary>
		/// 最大化前のサイズを保持
		/// </summary>
		private Size m_sizeBeforeMaximize = new Size(double.MaxValue, double.MaxValue);	// ダミー値

		/// <summary>
		/// 最大化前の位置を保持
		/// </summary>
		private Point m_posBeforeMaximize = new Point(double.MaxValue, double.MaxValue);	// ダミー値

		[DllImport("user32.dll", EntryPoint = "ShutdownBlockReasonCreate", CharSet = CharSet.Unicode)]
		private static extern bool ShutdownBlockReasonCreate(IntPtr hWnd, string str);

		[DllImport("user32.dll", EntryPoint = "ShutdownBlockReasonDestroy")]
		private static extern bool ShutdownBlockReasonDestroy(IntPtr hWnd);

		/// <summary>
		/// Makes MouseViewer the default of ViewerTypeProperty for this window type. This pairs
		/// with the ViewerType setter below, which discards every assignment.
		/// </summary>
		static MainWindow()
		{
			ViewerTypeProperty.OverrideMetadata(typeof(MainWindow), new PropertyMetadata(App.ViewerType.MouseViewer));
		}

		public MainWindow(MainWindowViewModel vm)
		{
			InitializeComponent();
			// grdRoot exists only once InitializeComponent has loaded the XAML, so the base
			// reference is assigned right after it.
			m_gridRoot = grdRoot;

			// Row and column collapsing runs here and again in Window_Loaded, so the layout is
			// right both before and after the first load.
			if (m_visible)
			{
				ResizeRootGrid();
			}
			// This assignment goes through the new DataContext setter below, which also subscribes
			// to the view model's offline-mode notifications.
			DataContext = vm;

			// Title stays empty while the window is hidden and is rebuilt from TitleText when it
			// becomes visible. The offline-mode handler treats an empty Title as hidden and leaves
			// it untouched.
			this.IsVisibleChanged += (object sender, DependencyPropertyChangedEventArgs e) => 
			{
				this.Title = (bool)e.NewValue ? TitleText : string.Empty;
			};

			// Stores a handler that copies visibility into the view model's IsVisible. The
			// offline-mode handler and Window_ShowWindowChanged both read that flag.
			this.m_IsVisibleChangedHandlingMethod = (object sender, DependencyPropertyChangedEventArgs e) => 
			{
				(this.DataContext as MainWindowViewModel).IsVisible = (bool)e.NewValue;
			};

			// The detector is tied to this window's Dispatcher. AddVideoScreen feeds it raw mouse
			// down and up events from the hosted control, and it raises MouseWClickEvent.
			m_WClickDetector = new DoubleClickDetector<System.Windows.Forms.MouseEventArgs>(this.Dispatcher);

			// ブラウザ無効時、閉じたブラウザ再表示用に作る
			ViewerBrowser = new ViewerBrowserWindow(vm.PortNumber);
			// ViewerBrowser_Closed drops the reference and shows a new browser if this window is
			// still visible.
			ViewerBrowser.Closed += new EventHandler(ViewerBrowser_Closed);
			// At opacity 0 the browser exists and is shown but cannot be seen. ShowViewerBrowser
			// later sets opacity to 1 and assigns the owner.
			ViewerBrowser.Opacity = 0;	// ブラウザ常駐状態
			ViewerBrowser.Show();

			vm.BrowserResizeRequest += new EventHandler(MainWindowVM_BrowserResizeRequest);
			vm.ShowViewRequest += MainWindowVM_ShowViewRequest;
		}

		#region プロパティ

		public override App.ViewerType ViewerType
		{
			get { return base.ViewerType; }
			// Assignments are ignored, so this window keeps reporting the mouse viewer type.
			set { }		//「マウス用画面」で固定
		}

		protected override Rect DefaultRect => m_defaultRect;

		public string TitleText
		{
			get
			{
				// Builds the application name, plus the offline suffix when the view model is in
				// offline mode. For example, the name "X" becomes "X" followed by
				// OfflineTitlePostfix.
				string title = (System.Windows.Application.Current as App).AppName;
				if (DataContext is MainWindowViewModel)
				{
					var mainVM = DataContext as MainWindowViewModel;
					if (mainVM != null && mainVM.IsOfflineMode)
					{
						title += Properties.Resources.OfflineTitlePostfix;
					}
				}

				return title;
			}
		}
		#endregion 

		#region 依存関係プロパティ
		/// <summary>
		/// ViewModelの依存関係プロパティ定義
		/// </summary>
		[Localizability(LocalizationCategory.NeverLocalize)]
		new public object DataContext
		{
			get
			{
				return base.DataContext;
			}
			set
			{
				// The base value is set first, so bindings see the new view model before the
				// offline-mode subscription below is added.
				base.DataContext = value;

				MainWindowViewModel mainViewModel = value as MainWindowViewModel;
				if (mainViewModel != null)
				{
					mainViewModel.PropertyChanged += (object sender, PropertyChangedEventArgs e) =>
					{
						if (e.PropertyName == "IsOfflineMode")
						{
							// Offline-mode changes are ignored entirely unless offline recording
							// is enabled in the configuration.
							if (AppConfig.IsEnableOfflineRecord)
							{
								// The work is queued on the UI dispatcher, so Title and the
								// window's IsOfflineMode are changed on the UI thread whatever
								// thread raised the notification.
								Application.Current.Dispatcher.BeginInvoke(new Action(() => {
									if (Title != string.Empty)
									{
										Title = TitleText;
									}

									// Keeps the previous window value so that only a true to false
									// change (back online) runs the recovery below. A false to
									// true change only copies the flag.
									bool isOfflineMode = this.IsOfflineMode;
									this.IsOfflineMode = mainViewModel.IsOfflineMode;

									if (isOfflineMode != this.IsOfflineMode &&
										this.IsOfflineMode == false)
									{

										// Back online: the last channel's preview restarts only
										// when nothing is playing and the view model reports the
										// window as visible.
										if (mainViewModel.IsPlaying() == false &&
											mainViewModel.IsVisible == true)
										{
											mainViewModel.StartPreviewLastChannel();
										}

 										// A preferences view that is open is told to reset, since
 										// its contents may depend on offline mode.
 										if (mainViewModel.PreferViewModel != null &&
 											mainViewModel.PreferViewModel.IsVisible == true)
 										{
											mainViewModel.NotifyResetPreferView();
										}
									}
								}));
							}
						}
					};
				}
			}
		}

		#endregion

		#region 公開メソッド

		/// <summary>アプリ小窓生成</summary>
		public SubWindow.SubWindow CreateSubWindow()
		{
			// Reuses an open SubWindow if there is one. A new one gets the view model's
			// SubWindowViewModel, or null when DataContext is not a MainWindowViewModel.
			SubWindow.SubWindow SubWnd = FindExistingWindow<SubWindow.SubWindow>();
			if (SubWnd == null)
			{
				SubWindowViewModel subVM = null;
				var mainVM = this.DataContext as MainWindowViewModel;
				if (mainVM != null)
				{
					subVM = mainVM.SubWindowViewModel;
				}
				SubWnd = new SubWindow.SubWindow(subVM);
			}
			return SubWnd;
		}

		/// <summary>現在の画面表示タイプを取得</summary>
		public override PanelType GetCurrentPanelType()
		{
			return PanelType.MainViewer;
		}

		/// <summary>ウィンドウを非表示(タスクトレイ格納)</summary>
		public override void Hide()
		{
			// A minimized window is restored to Normal before hiding, so it does not stay
			// Minimized while hidden; Window_Closing explains why that matters.
			if (WindowState == WindowState.Minimized)
			{
				WindowState = WindowState.Normal;
			}
			base.Hide();

			// The sub window and the menu window belong to the visible main window, so hiding the
			// main window closes them.
			Window window = FindExistingWindow<SubWindow.SubWindow>();
			if (window != null)
			{
				window.Close();
			}

			window = FindExistingWindow<MenuWindow.MenuWindow>();
			if (window != null)
			{
				window.Close();
			}
		}

		/// <summary>ウィンドウサイズ最大化処理</summary>
		public override void GoToMaximize()
		{
			if (WindowState != WindowState.Maximized)
			{
				// Size and position are recorded only from the Normal state. For example, Normal
				// 800x450 at (100,50) is saved and GoToNormal restores it. Maximizing from
				// Minimized keeps the earlier values.
				if (WindowState == WindowState.Normal)
				{
					m_sizeBeforeMaximize = new Size(Width, Height);
					m_posBeforeMaximize = new Point(Left, Top);
				}
				SetWindowState(WindowState.Maximized);
				Activate();
			}
		}

		/// <summary>ウィンドウサイズ最小化処理</summary>
		public override void GoToMinimize()
		{
			// The caption height plus two sizing frames gives the non-client height, and two
			// sizing frames give the non-client width.
			var systemFrameHeight = Win32API.GetSystemMetrics((int)Win32API.SystemMetric.SM_CYCAPTION) + Win32API.GetSystemMetrics((int)Win32API.SystemMetric.SM_CYSIZEFRAME) * 2;
			var systemFrameWidth = Win32API.GetSystemMetrics((int)Win32API.SystemMetric.SM_CYSIZEFRAME) * 2;

			//CLIENTAREA最小サイズ設定値から主窓枠・余白の分を加算
			var width = UnitConverter.PointToDeviceIndependentUnits(MINIMUM_CLIENTAREA_WIDTH + systemFrameWidth, Orientation.Vertical);
			// The client height is 9/16 of the minimum client width, a 16:9 area. For example, a
			// width of 640 gives a height of 360 before the frame is added.
			var height = UnitConverter.PointToDeviceIndependentUnits((MINIMUM_CLIENTAREA_WIDTH * 9) / 16 + systemFrameHeight, Orientation.Horizontal);

			Width = width;
			Height = height;
			// Shrinks the window to its smallest size while the state is still Normal; the state
			// is not changed to Minimized.
			SetWindowState(WindowState.Normal);
		}

		/// <summary>ウィンドウサイズ標準化処理</summary>
		public override void GoToNormal()
		{
			SetWindowState(WindowState.Normal);
			// double.MaxValue is the "never recorded" marker. Until GoToMaximize has saved values
			// from Normal, this only changes the state.
			if (m_sizeBeforeMaximize.Width != double.MaxValue)
			{
				Width = m_sizeBeforeMaximize.Width;
				Height = m_sizeBeforeMaximize.Height;
			}
			if (m_posBeforeMaximize.X != double.MaxValue)
			{
				Left = m_posBeforeMaximize.X;
				Top = m_posBeforeMaximize.Y;
			}
		}

		/// <summary>表示切替</summary>
		public override void ShowPanelView(PanelType type)
		{
			AppTrace.Debug("Enter ShowPanelView(Mouse) : PanelType = " + type, "[V:ShowPanel]");

			if (type == PanelType.MainViewer)
			{
				// NaN clears the explicit size, so the hosted video fills whatever space its
				// container gives it.
				m_host.Width = Double.NaN;
				m_host.Height = Double.NaN;

				try
				{
					// Show and Activate run only when the application's window list contains a
					// MainWindow. Any exception is logged and not rethrown.
					var window = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();
					if (window != null)
					{
						Show();
						Activate();
					}
				}
				catch(Exception e)
				{
					AppTrace.Debug("[EXCEPTION] ShowPanelView(Mouse), " + e.ToString(), "[V:ShowPanel]");
				}
			}
			else
			{
				// Every other panel type is handed to the base switch, with the mouse viewer as
				// the current type.
				SetVideoSizeZeroAndSwitchViewerType(App.ViewerType.MouseViewer, type);
			}

		}
		#endregion

		#region viewmodelからのイベント

		public override void AddVideoScreen(wFormsIntegration.WindowsFormsHost host)
		{
			this.ctlVideoPresenter.Content = host;

			// Both MouseUp handlers run in this order: the right-click handler first, then the
			// double-click detector. RemoveVideoScreen must remove exactly this set, or a host
			// that is added again fires its handlers twice.
			host.Child.MouseUp += VideoScreenView_MouseUp;
			host.Child.MouseUp += m_WClickDetector.InputMouseUp;
			host.Child.MouseDown += m_WClickDetector.InputMouseDown;

			m_WClickDetector.MouseWClickEvent += VideoScreenView_LeftMouseDoubleClick;

			var viewModel = DataContext as MainWindowViewModel;
			if (viewModel != null)
			{
				viewModel.TogglePreviewWindowStateRequest += MainWindowViewModel_TogglePreviewWindowStateRequest;
			}
			// SizeChanged is hooked only when the hosted child is a VideoScreenView.
			var videoScreen = host.Child as VideoScreenView;
			if (videoScreen != null)
			{
				videoScreen.SizeChanged += VideoScreenView_Sizechanged;
			}
			// m_host is used later by ShowPanelView and is cleared in RemoveVideoScreen.
			m_host = host;

			m_host.Width = Double.NaN;
			m_host.Height = Double.NaN;

		}

		/// <summary>
		/// Returns null, and detaches nothing, when the presenter holds no host. Otherwise it
		/// undoes every subscription from AddVideoScreen and hands the host back so the caller can
		/// place it elsewhere.
		/// </summary>
		public override wFormsIntegration.WindowsFormsHost RemoveVideoScreen()
		{
			var host = this.ctlVideoPresenter.Content as wFormsIntegration.WindowsFormsHost;
			if (host == null)
			{
				AppTrace.Debug("VideoScreen is null !", "[V:Transit]");
				return null;
			}
			this.ctlVideoPresenter.Content = null;

			var viewModel = DataContext as MainWindowViewModel;
			if (viewModel != null)
			{
				viewModel.TogglePreviewWindowStateRequest -= MainWindowViewModel_TogglePreviewWindowStateRequest;
			}

			host.Child.MouseUp -= VideoScreenView_MouseUp;
			host.Child.MouseUp -= m_WClickDetector.InputMouseUp;
			host.Child.MouseDown -= m_WClickDetector.InputMouseDown;

			m_WClickDetector.MouseWClickEvent -= VideoScreenView_LeftMouseDoubleClick;

			var videoScreen = host.Child as VideoScreenView;
			if (videoScreen != null)
			{
				videoScreen.SizeChanged -= VideoScreenView_Sizechanged;
			}

			m_host = null;

			return host;
		}

#endregion

		#region IF

		/// <summary>
		/// These forward to the play control's own button handlers with this window as sender, so
		/// callers get the same effect as pressing the buttons. Nothing happens if the control is
		/// absent.
		/// </summary>
		public void VolumeUp(RoutedEventArgs args)
		{
			if (ctlPlayControl != null)
			{
				this.ctlPlayControl.btnVolumeUp_Click(this, args);
			}
		}

		public void VolumeDown(RoutedEventArgs args)
		{
			if (ctlPlayControl != null)
			{
				this.ctlPlayControl.btnVolumeDown_Click(this, args);
			}
		}

		public void VolumeMute(RoutedEventArgs args)
		{
			if (ctlPlayControl != null)
			{
				this.ctlPlayControl.btnMute_Click(this, args);
			}
		}
		#endregion

		/// <summary>
		/// The window handle and PresentationSource exist only from this point on, and
		/// SetMinimumSize needs the source's device transform.
		/// </summary>
		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);

			SetMinimumSize();
		}

		protected override Rect GetWindowInfoFromDB(out WindowState state)
		{
			// The out call replaces this default, so on failure state holds whatever that call
			// left. Failure is shown by Rect.Empty, and a missing view model throws.
			state = WindowState.Normal;
			MainWindowViewModel vm = DataContext as MainWindowViewModel;
			if (vm == null)
			{
				throw new InvalidOperationException("ViewModelが設定されていません");
			}
			Point pt;
			Size size;

			if (vm.GetMainWindowInfofromDB(out pt, out size, out state) == ResultCode.SUCCESS)
			{
				return new Rect(pt, size);
			}

			return Rect.Empty;
		}

		#region ｲﾍﾞﾝﾄ ﾊﾝﾄﾞﾗ

		/// <summary>
		/// WindowsFormsHostの子がマウスﾀﾞｳﾝｲﾍﾞﾝﾄを制御する為のﾊﾝﾄﾞﾗ
		/// ※disposeによるｲﾍﾞﾝﾄ実行が必要なため、従来の"WPF+ｲﾍﾞﾝﾄ"形式とはしない
		/// </summary>
		/// <param name="sender">ｲﾍﾞﾝﾄ生成者ｵﾌﾞｼﾞｪｸﾄ</param>
		/// <param name="e">ｲﾍﾞﾝﾄ引数</param>
		protected override void VideoScreenView_MouseUp(object sender, wForms.MouseEventArgs e)
		{
			// Only right-button releases are handled; other buttons are ignored here.
			if (e.Button == wForms.MouseButtons.Right)
			{
				this.HandleMouseUp(System.Windows.Input.MouseButton.Right);
			}
		}

		protected override void Window_Loaded(object sender, RoutedEventArgs e)
		{
			base.Window_Loaded(sender, e);

			MainWindowViewModel vm = DataContext as MainWindowViewModel;
			if (vm == null)
			{
				return;
			}

			// Sizing is skipped when there is no view model. CanMinimize is recomputed here and on
			// every SizeChanged.
			SetInitialPositionAndSize();
			CanMinimize = IsSizeGreaterThanMinimum();

			if (m_visible)
			{
				ResizeRootGrid();
			}
		}

		protected override void Window_ShowWindowChanged(object sender, ShowWindowChangedEventArgs e)
		{
			AppTrace.Debug("Enter Window_ShowWindowChanged(Mouse) : WindowMode = " + e.WindowMode, "[V:ViewModel_Event]");

			// When called off the UI thread, the method re-enters itself through a synchronous
			// Invoke and returns, so the rest always runs on the UI thread.
			if (this.CheckAccess() == false)
			{
				this.Dispatcher.Invoke(new Action<object, ShowWindowChangedEventArgs>(Window_ShowWindowChanged), sender, e);
				return;
			}

			// A preview-mode switch goes through the routed command, not a direct call, so the
			// command's handler does the switch.
			if (e.WindowMode == ShowWindowChangedEventArgs.ShowWindowMode.SwitchPreviewMode)
			{
				// View変更要求時は、処理中Workspaceを閉じてからなので、ここではcommand経由で実行する。
				STVXCommands.SwitchViewerTypeCommand.Execute(null, this);
				return;
			}

			MainWindowViewModel mainWindowViewModel = DataContext as MainWindowViewModel;
			PanelType type = PanelType.MainViewer;
			// Modes that open another window, hide or shut down clear this flag, so no panel is
			// shown for them.
			bool isPanelChange = true;

			switch (e.WindowMode)
			{
				case ShowWindowChangedEventArgs.ShowWindowMode.Viewer:

					type = PanelType.MainViewer;
					break;

				case ShowWindowChangedEventArgs.ShowWindowMode.ContentsList:
					type = PanelType.ContentsList;
					break;

				case ShowWindowChangedEventArgs.ShowWindowMode.ReserveList:
					type = PanelType.ReservationList;
					break;

				case ShowWindowChangedEventArgs.ShowWindowMode.ProgramList:
					type = PanelType.ProgramList;
					break;

				case ShowWindowChangedEventArgs.ShowWindowMode.FirstPrefer:
					ShowFirstPreferWindow();
					isPanelChange = false;
					break;

				case ShowWindowChangedEventArgs.ShowWindowMode.TaskTray:
					try
					{
						// Close goes through Window_Closing, which cancels it and hides the
						// window. An InvalidOperationException is logged as a probable earlier
						// close.
						Close();
					}
					catch (InvalidOperationException ex)
					{
						AppTrace.Error("[EXCEPTION] Window_ShowWindowChanged, Already closed? - " + ex.ToString(), CATEGORY);
					}
					catch (Exception ex)
					{
						AppTrace.Error("[EXCEPTION] Window_ShowWindowChanged, " + ex.ToString(), CATEGORY);
					}
					isPanelChange = false;
					break;

				case ShowWindowChangedEventArgs.ShowWindowMode.FinishApp:
					// The flag is stored on App before Shutdown so it is set when shutdown runs.
					var app = Application.Current as App;
					app.NeedStartRecordManageTool = e.LaunchRecordManageTool;

					// アプリケーション終了
					Application.Current.Shutdown();
					isPanelChange = false;
					break;

				case ShowWindowChangedEventArgs.ShowWindowMode.Prefer:
					var window = CreatePreferView();
					window.Show();
					window.Activate();
					// A requested workspace is opened in the preferences view right after the
					// window is shown.
					if (e.StartupPreferWorkspace != PreferWorkspace.None)
					{
						PreferViewModel.GetInstance().OpenWorkspace(e.StartupPreferWorkspace);
					}
					isPanelChange = false;
					break;
			}

			if (isPanelChange)
			{
				ShowPanelView(type);

				// A full-screen request maximizes after the panel is shown, which also records the
				// Normal bounds.
				if (e.IsFullscreen)
				{
					GoToMaximize();
				}

				this.CurrentApp.ShowUpdateInfo();
				// If the view model reports the window as hidden, it returns to the task tray and
				// returns early. This skips preview, playback and the browser resize below.
				if (mainWindowViewModel != null && mainWindowViewModel.IsVisible == false)
				{
					mainWindowViewModel.GoToTaskTray();
					return;
				}
			}

			if (mainWindowViewModel != null)
			{
				// A preview parameter takes precedence over file play. The preview is not started
				// in offline mode, while file play is started regardless.
				if (e.PreviewParameter != null)
				{
					// オフラインモード中はプレビューを停止
					if (mainWindowViewModel.IsOfflineMode == false)
					{
						mainWindowViewModel.StartPreview(
							e.PreviewParameter.ChannelServiceId,
							e.PreviewParameter.SkipChannelAtServiceSuspend,
							e.PreviewParameter.IsAssignedServiceId,
							e.PreviewParameter.ChangeBroadcastingType);
					}
				}
				else if (e.FilePlayParameter != null)
				{
					mainWindowViewModel.StartPlay(
						e.FilePlayParameter.ContentId,
						e.FilePlayParameter.ResumePlay,
						e.FilePlayParameter.PlayType);
				}

				// 再生ウィンドウがリサイズしてもブラウザも連動してリサイズされないケースの対応
				if (ViewerBrowser != null)
				{
					ViewerBrowser.BrowserResize();
				}

				// Mと連携のV再起動の場合Vを最前に持ってくる
				if (e.WindowMode == ShowWindowChangedEventArgs.ShowWindowMode.Viewer &&
					e.IsFullscreen)
				{
					// The one-second wait runs on a pool thread, so the UI thread is not blocked
					// before the window is brought to the front.
					Task.Run(() =>
					{
						Thread.Sleep(1000);
						MainWindowViewModel.ActivateMainWindowByExternal();
					});
				}
			}
		}

		/// <summary>
		/// OSメッセージ時のハンドラ
		/// </summary>
		/// <param name="hwnd"></param>
		/// <param name="msg"></param>
		/// <param name="wParam"></param>
		/// <param name="lParam"></param>
		/// <param name="handled"></param>
		/// <returns></returns>
		protected override IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			handled = false;
			// The base handler runs first. If it handles the message, its result is returned
			// unchanged.
			var ret = base.WndProc(hwnd, msg, wParam, lParam, ref handled);

			if (handled)
			{
				return ret;
			}

			switch (msg)
			{
				case WM_INPUT:
				case Win32API.WM_KEYDOWN:
				case WM_KEYUP:
				case Win32API.WM_SYSKEYDOWN:
				case WM_SYSKEYUP:
				case WM_APPCOMMAND:
					// Counts as handled only when a browser exists and SendKeyEvent returns true.
					// Otherwise the message goes on to default processing.
					handled = this.ViewerBrowser != null && this.ViewerBrowser.SendKeyEvent(msg, wParam, lParam);
					break;
				case Win32API.WM_SYSCOMMAND:
					// System maximize, from the title bar for example, is routed through
					// GoToMaximize so the Normal bounds are saved first.
					if (Win32API.SC_MAXIMIZE == (int)wParam)
					{
						this.GoToMaximize();
						handled = true;
					}
					break;
				case Win32API.WM_SIZING:
					// lParam points to the rectangle being dragged and wParam names the edge. The
					// adjusted rectangle is written back so the system uses it for the drag.
					var rect = (Win32API.RECT)Marshal.PtrToStructure(lParam, typeof(Win32API.RECT));
					var fixRect = GetFixedWindowRect(rect, (int)wParam);
					Marshal.StructureToPtr(fixRect, lParam, true);
					handled = true;
					break;
				default:
					// The remote-keyboard custom message is marked handled even when there is no
					// browser to receive it.
					if (RcKbdManager.CustomMessageId == msg)
					{
						this.ViewerBrowser?.SendKeyEvent(msg, wParam, lParam);
						handled = true;
					}
					break;
			}

			// Every case handled here returns zero.
			return IntPtr.Zero;
		}

		/// <summary>
		/// 最小ｻｲｽﾞの設定
		/// </summary>
		private void SetMinimumSize()
		{
			// The padded border is added to the sizing frame on each side before doubling.
			double cyFrame = Win32API.GetSystemMetrics((int)Win32API.SystemMetric.SM_CXPADDEDBORDER);
			double systemFrameHeight = Win32API.GetSystemMetrics((int)Win32API.SystemMetric.SM_CYCAPTION) + (Win32API.GetSystemMetrics((int)Win32API.SystemMetric.SM_CYSIZEFRAME) + cyFrame) * 2;
			double systemFrameWidth = (Win32API.GetSystemMetrics((int)Win32API.SystemMetric.SM_CXSIZEFRAME) + cyFrame) * 2;

			// ディスプレイスケール変更対応
			var presenter = PresentationSource.FromVisual(this);
			// Dividing by the device transform converts pixels to DIPs. For example, at 150%
			// scaling M22 is 1.5, so a 45-pixel frame becomes 30.
			systemFrameHeight = systemFrameHeight * 96 / (96 * presenter.CompositionTarget.TransformToDevice.M22);
			systemFrameWidth = systemFrameWidth * 96 / (96 * presenter.CompositionTarget.TransformToDevice.M11);

			//CLIENTAREA最小サイズ設定値から主窓枠・余白の分を加算
			MinWidth = MINIMUM_CLIENTAREA_WIDTH + systemFrameWidth;
			MinHeight = ((MINIMUM_CLIENTAREA_WIDTH * 9) / 16) + systemFrameHeight;
		}

		/// <summary>
		/// 画面をﾀﾞﾌﾞﾙｸﾘｯｸ:最大化・標準化処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void VideoScreenView_LeftMouseDoubleClick(object sender, wForms.MouseEventArgs e)
		{
			// Double-clicking the video toggles between maximized and the bounds saved before
			// maximizing.
			if (WindowState == WindowState.Maximized)
			{
				GoToNormal();
			}
			else
			{
				GoToMaximize();
			}
		}

		private void MainWindowViewModel_TogglePreviewWindowStateRequest(object sender, EventArgs e)
		{
			// The request may arrive off the UI thread, so it is queued on the dispatcher. The
			// null argument is safe because the toggle handler never reads it.
			Dispatcher.BeginInvoke(new Action(() =>
			{
				VideoScreenView_LeftMouseDoubleClick(sender, null);
			}));
		}

		/// <summary>
		/// カーソルの位置を取得します。
		/// </summary>
		/// <returns>カーソルの位置。</returns>
		private Point GetCursorPos()
		{
			System.Drawing.Point point;
			Win32API.GetCursorPos(out point);
			return new Point(point.X, point.Y);
		}

		/// <summary>
		/// マウス アップ ボタンをハンドルします。
		/// </summary>
		/// <param name="button">マウスのボタンです。</param>
		private void HandleMouseUp(MouseButton button)
		{
		}

		protected override void Window_StateChanged(object sender, EventArgs e)
		{
			// この行の処理は MouserViewer 固有のコードです。
			// グリッドの5行目を、windowの状態によって 1px にしたり 0px にしたりしています。
			this.grdRoot.RowDefinitions[5].Height = new GridLength((WindowState == WindowState.Maximized && !m_visible) ? 1 : 0);

			base.Window_StateChanged(sender, e);
		}

		private void ResizeRootGrid()
		{
			if (m_visible)
			{
				// ウィンドウが大きくなって戻っても、明示的に高さ0になるように指定する
				this.grdRoot.ColumnDefinitions[1].Width = new GridLength(0);
				this.grdRoot.RowDefinitions[0].Height = new GridLength(0);
				this.grdRoot.RowDefinitions[1].Height = new GridLength(0);
				this.grdRoot.RowDefinitions[3].Height = new GridLength(0);
				this.grdRoot.RowDefinitions[4].Height = new GridLength(0);
				// 最大化時は、高さ1のラインを残すために、Gridの行の高さを制御する
				this.grdRoot.RowDefinitions[5].Height = new GridLength(WindowState == WindowState.Maximized ? 1 : 0);
			}
		}
		
		private void SetVolumeMuteState()
		{
			var window = DataContext as MainWindowViewModel;
			if (window == null)
			{
				return;
			}

			TabViewModel tabVM = window.TabViewModel;
			if (tabVM == null)
			{
				return;
			}

			// コントロールの状態を現在のボリューム状態に合わせる為、
			// それぞれのプロパティをわざわざ書き戻す
			int volume = tabVM.Volume;
			tabVM.Volume = volume;

			bool isMute = tabVM.IsMute;
			tabVM.IsMute = isMute;
		}

		/// <summary>
		/// Vアプリ終了ボタンがクリックされたとき
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Window_Closing(object sender, CancelEventArgs e)
		{
			AppTrace.Info("マウス用画面が閉じられようとしている", "[V:Close]");

			var viewModel = DataContext as MainWindowViewModel;
			if (viewModel != null)
			{
				// Loaded前の場合にサイズや位置がNaNになることがあります。そのとき DataBase にロードすると DB I/O Error になってしまいます。
				// そのためガードしています。
				if (this.IsLoaded)
				{
					// Position and size are saved only after loading, because before that they can
					// be NaN and cause a database I/O error.
					viewModel.SetMainWindowInfoinDB(new Point(Left, Top), new Size(Width, Height), WindowState);
				}

				// CloseCommand runs on every close attempt even though the close is cancelled
				// below.
				viewModel.CloseCommand.Execute(this);
			}

			// タスクバー格納は Hide() で行うが、閉じようとしたときに最小化されていた場合、
			// Hide() の処理だけでは WindowStateが Minimized 状態のままになってしまう。
			// 474「タスクトレイ格納」 が Activated 待ちのループにはいってしまうため、
			// state を Normal に変更して、Activeになる状態にしておく。
			if( WindowState == WindowState.Minimized)
			{
				// The flag records that the close began from Minimized. Hide then sets the state
				// back to Normal.
				this.m_isClosingMainWindowMinimized = true;
			}

			// キャンセル
			e.Cancel = true;

			// 非表示
			Hide();
		}

		private void Window_Closed(object sender, EventArgs e)
		{
			// The browser is closed and disposed only when this window is actually closed.
			CloseViewerBrowser();
		}

		/// <summary>
		/// ViewModel のサブウィンドウ表示要求: サブウィンドウの ViewModel ならアプリ小窓を出す
		/// </summary>
		private void MainWindowVM_ShowViewRequest(object sender, ShowViewRequestEventArgs e)
		{
			// Marshals onto the UI thread synchronously, as in Window_ShowWindowChanged. Only
			// SubWindowViewModel requests are acted on.
			if (this.CheckAccess() == false)
			{
				this.Dispatcher.Invoke(new ShowViewRequestEventHandler(MainWindowVM_ShowViewRequest), sender, e);
				return;
			}
			if (e.ViewModel is SubWindowViewModel)
			{
				SubWindow.SubWindow subWindow = CreateSubWindow();
				subWindow.Show();
				subWindow.Activate();
			}
		}

		private void MainWindowVM_BrowserResizeRequest(object sender, EventArgs e)
		{
			if (ViewerBrowser != null)
			{
				ViewerBrowser.BrowserResize();
			}
		}

		void Window_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			CanMinimize = IsSizeGreaterThanMinimum();
		}

		/// <summary>
		/// メニューボタン・番組一覧ボタン: 押されたらメニューウィンドウをそのパネルで出し、戻されたら閉じる
		/// (メニューウィンドウは閉じるときに両方のボタンを戻す)
		/// </summary>
		private void ToggleMenuWindow(ToggleButton button, ToggleButton otherButton, MenuPanelType panel)
		{
			// Anything other than true, including null, counts as released and closes any open
			// menu window.
			if (button.IsChecked != true)
			{
				FindExistingWindow<MenuWindow.MenuWindow>()?.Close();
				return;
			}
			// The other toggle is cleared so only one appears pressed. The same menu window is
			// reused, and only its panel changes.
			otherButton.IsChecked = false;
			MenuWindow.MenuWindow menuWindow = CreateMenuWindow();
			menuWindow.CurrentPanel = panel;
			menuWindow.Show();
			menuWindow.Activate();
		}

		/// <summary>メニューウィンドウ生成</summary>
		private MenuWindow.MenuWindow CreateMenuWindow()
		{
			AppTrace.Info("CreateMenuWindow", CATEGORY);

			MenuWindow.MenuWindow menuWindow = FindExistingWindow<MenuWindow.MenuWindow>();
			if (menuWindow == null)
			{
				menuWindow = new MenuWindow.MenuWindow();
				// The menu is owned by this window, shares its view model and binds
				// SwitchViewerTypeCommand, so the command from the menu runs
				// SwitchViewerTypeCommand_Executed here.
				menuWindow.Owner = this;
				menuWindow.DataContext = this.DataContext;
				menuWindow.CommandBindings.Add(new CommandBinding(
					STVXCommands.SwitchViewerTypeCommand, SwitchViewerTypeCommand_Executed));

			}
			return menuWindow;
		}

		#endregion

		#region ViewerBrowser 表示制御

		/// <summary>
		/// ユーティリティウィンドウの IsVisible が変化したとき
		/// </summary>
		private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Hiding hides the browser and notifies the view model. Showing first recovers from a
			// video protection error and then shows the browser.
			if ((bool)e.NewValue == false)
			{
				HideViewerBrowser();
			}
			else
			{
				RecoverFromVideoProtectionError((sender as FrameworkElement).DataContext as MainWindowViewModel);
				ShowViewerBrowser();
			}
		}


		private void ShowViewerBrowser()
		{
			// The browser is created again if a close left the reference null.
			if (ViewerBrowser == null)
			{
				var port = (DataContext as MainWindowViewModel).PortNumber;
				ViewerBrowser = new ViewerBrowserWindow(port);
				ViewerBrowser.Closed += new EventHandler(ViewerBrowser_Closed);
			}

			ViewerBrowser.Opacity = 1;
			ViewerBrowser.Show();

			// The owner is assigned after Show.
			ViewerBrowser.OwnerViewer = this;
		}

		private void ViewerBrowser_Closed(object sender, EventArgs e)
		{
			// The handler is removed and the reference dropped, so a later show builds a new
			// browser.
			ViewerBrowser.Closed -= ViewerBrowser_Closed;
			ViewerBrowser = null;

			// ブラウザ無効時に閉じたブラウザを再度出すよう、親ウィンドウで検知する
			Action action = new Action(() =>
			{
				if (this.IsVisible)
				{
					ShowViewerBrowser();
				}
			});

			// The check is deferred to the next dispatcher turn and shows a new browser only if
			// this window is still visible then.
			this.Dispatcher.BeginInvoke(action);
		}
		
		private void HideViewerBrowser()
		{
			if (ViewerBrowser != null)
			{
				ViewerBrowser.Hide();	// 画面サイズ変更の通知により表示が復活することがあるので、Viewerと一緒に通知しない
				MainWindowViewModel vm = DataContext as MainWindowViewModel;
				if(vm != null)
				{
					// The view model is told that a size change is starting only when a browser
					// was actually hidden.
					vm.MainWindow_StartSizeChanging();
				}
			}
		}

		private void CloseViewerBrowser()
		{
			if (ViewerBrowser != null)
			{
				// The owner link is cleared before closing.
				ViewerBrowser.OwnerViewer = null;

				// Only a visible browser has its Closed handler removed and is closed, which keeps
				// ViewerBrowser_Closed from reopening it. In both cases the browser is then
				// disposed and the reference cleared.
				if (ViewerBrowser.IsVisible)
				{
					ViewerBrowser.Closed -= ViewerBrowser_Closed;
					ViewerBrowser.Close();
				}
				ViewerBrowser.Dispose();
				ViewerBrowser = null;
			}
		}
		#endregion

		public ViewerBrowserWindow ViewerBrowser { get; private set; }

		private void Window_Initialized(object sender, EventArgs e)
		{
			// Window.DragMove returns only when the mouse button is released, so
			// FinishWindowDragging runs after the drag has ended.
			this.MouseLeftButtonDown += (object objSender,  MouseButtonEventArgs evtArgs) => {
				this.StartWindowDragging();
				this.DragMove();
				this.FinishWindowDragging();
			};

			// メニューウィンドウの開閉はデータ放送の決定キー (下、受け付けられると Handled になる) より先に
			this.ctlMenuControl.btnMenu.Click += (object sdr, RoutedEventArgs args) =>
			{
				ToggleMenuWindow(this.ctlMenuControl.btnMenu, this.ctlMenuControl.btnSubProgramList, MenuPanelType.Menu);
			};
			this.ctlMenuControl.btnSubProgramList.Click += (object sdr, RoutedEventArgs args) =>
			{
				ToggleMenuWindow(this.ctlMenuControl.btnSubProgramList, this.ctlMenuControl.btnMenu, MenuPanelType.CompetitiveProgramList);
			};

			(this.ctlMenuControl.FindName(@"btnMenu") as ButtonBase).Click += (object sdr, RoutedEventArgs args) =>
			{
				MainWindowHandler.Enter((this.DataContext as MainWindowViewModel).TabViewModel, args);
			};
		}

		#region パネル切替コマンド関連

		private void SwitchViewerTypeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// Realタイプをリモコン用にしておく
			App.RealViewerType = App.ViewerType.RemoconViewer;
			// A missing or non-PanelType parameter falls back to the main viewer. The real type is
			// set to the remote viewer before the switch.
			PanelType param = (e.Parameter is PanelType) ? (PanelType)e.Parameter : PanelType.MainViewer;
			SetVideoSizeZeroAndSwitchViewerType(App.ViewerType.RemoconViewer, param);
			e.Handled = true;
		}
		#endregion
	}
}
