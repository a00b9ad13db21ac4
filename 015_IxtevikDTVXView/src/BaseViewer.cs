/*
 * Hosts the video window and tracks window placement for the viewer windows that derive from this
 * class. The constructor wires load, state, visibility and data-context events. On
 * DataContextChanged the window subscribes to the MainWindowViewModel's ShowWindowChanged, and it
 * forwards requests to the abstract Window_ShowWindowChanged only while it is the App's
 * CurrentViewer. The video screen is a WinForms control inside a WindowsFormsHost kept in m_host:
 * the current viewer creates it on load, RemoveVideoScreen can hand it over, and it is shrunk to
 * zero size around viewer and panel switches. Placement comes from GetWindowInfoFromDB, WM_SIZING
 * rectangles are corrected to a 16:9 client area, and state and position changes are reported back
 * to the view model.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using wForms = System.Windows.Forms;
using wFormsIntegration = System.Windows.Forms.Integration;
using Ixtevik.Common.Win32API;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.View.RemoconWindow;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.View
{
	/// <summary>
	/// 視聴画面 (マウス用 MainWindow・リモコン用 RemoconWindow) の基底。
	/// ViewModel の画面切替要求を受け、映像の画面 (VideoScreenView) を持ち、ウィンドウの位置・大きさ・状態を扱う
	/// </summary>
	public abstract class BaseViewer : Window, INotifyPropertyChanged
	{
		/// <summary>
		/// Tag passed to AppTrace with each log line written by this class.
		/// </summary>
		private const string CATEGORY = "[V:BaseViewer]";

		/// <summary>クライアント領域の最小の幅 (高さはその 16:9)</summary>
		protected const int MINIMUM_CLIENTAREA_WIDTH = 320;

		/// <summary>WM_SIZING の wParam (ドラッグしている辺)</summary>
		private const int WMSZ_LEFT = 1;
		private const int WMSZ_RIGHT = 2;
		private const int WMSZ_TOP = 3;
		private const int WMSZ_TOPLEFT = 4;
		private const int WMSZ_TOPRIGHT = 5;
		private const int WMSZ_BOTTOM = 6;
		private const int WMSZ_BOTTOMLEFT = 7;
		private const int WMSZ_BOTTOMRIGHT = 8;

		/// <summary>
		/// Defaults to MouseViewer; the CLR getter is virtual, so a derived viewer can report its
		/// own type.
		/// </summary>
		public static readonly DependencyProperty ViewerTypeProperty =
			DependencyProperty.Register("ViewerType", typeof(App.ViewerType), typeof(BaseViewer), new PropertyMetadata(App.ViewerType.MouseViewer));

		public static readonly DependencyProperty IsOfflineModeProperty =
			DependencyProperty.Register("IsOfflineMode", typeof(bool), typeof(BaseViewer), new PropertyMetadata(false));

		/// <summary>
		/// Defaults to true; nothing in this class writes it.
		/// </summary>
		public static readonly DependencyProperty CanMinimizeProperty =
			DependencyProperty.Register("CanMinimize", typeof(bool), typeof(BaseViewer), new PropertyMetadata(true));

		/// <summary>映像以外のパネル (タイトル・操作パネル) を隠して映像だけを出しているか</summary>
		protected bool m_visible;

		/// <summary>画面の中身の Grid (派生クラスが設定)</summary>
		protected Grid m_gridRoot;

		/// <summary>映像の画面のホスト</summary>
		protected wFormsIntegration.WindowsFormsHost m_host;

		/// <summary>IsVisibleChanged で呼ぶ処理 (派生クラスが設定)</summary>
		protected DependencyPropertyChangedEventHandler m_IsVisibleChangedHandlingMethod;

		/// <summary>最小化されたまま閉じられた (タスクトレイ格納) か</summary>
		protected bool m_isClosingMainWindowMinimized;

		/// <summary>ViewModel の画面切替要求を受けている ViewModel</summary>
		private MainWindowViewModel m_subscribedViewModel;

		/// <summary>
		/// Raised only for Topmost, from OnPropertyChanged; the other properties here are
		/// dependency properties.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The handlers are attached here so that every derived viewer has them before it is shown.
		/// The two bindings let the editing and writing commands execute when routed through this
		/// window.
		/// </summary>
		public BaseViewer()
		{
			Loaded += Window_Loaded;
			StateChanged += Window_StateChanged;
			IsVisibleChanged += BaseViewer_IsVisibleChanged;
			DataContextChanged += BaseViewer_DataContextChanged;

			CommandBindings.Add(new CommandBinding(STVXCommands.EditingCommand, EditingCommand_Executed));
			CommandBindings.Add(new CommandBinding(STVXCommands.WritingCommand, WritingCommand_Executed));
		}

		#region プロパティ

		/// <summary>画面の種類</summary>
		public virtual App.ViewerType ViewerType
		{
			get { return (App.ViewerType)GetValue(ViewerTypeProperty); }
			set { SetValue(ViewerTypeProperty, value); }
		}

		/// <summary>オフラインモードで表示しているか</summary>
		public bool IsOfflineMode
		{
			get { return (bool)GetValue(IsOfflineModeProperty); }
			set { SetValue(IsOfflineModeProperty, value); }
		}

		/// <summary>最小化ボタンを使えるか (最小の大きさより大きいとき)</summary>
		public bool CanMinimize
		{
			get { return (bool)GetValue(CanMinimizeProperty); }
			set { SetValue(CanMinimizeProperty, value); }
		}

		/// <summary>画面の中身の Grid</summary>
		public Grid RootGrid
		{
			get { return m_gridRoot; }
		}

		/// <summary>アプリケーション</summary>
		public App CurrentApp
		{
			// Yields null when Application.Current is not an App.
			get { return Application.Current as App; }
		}

		/// <summary>位置・大きさが DB にないときの位置・大きさ</summary>
		protected virtual Rect DefaultRect
		{
			// Used by SetInitialPositionAndSize only when the stored rectangle is empty or off the
			// work area; the zero X and Y are replaced there by centering.
			get { return new Rect(0, 0, 704, 425); }
		}

		#endregion

		#region 画面

		/// <summary>表示中のパネル</summary>
		public virtual PanelType GetCurrentPanelType()
		{
			// The base reports only MainViewer.
			return PanelType.MainViewer;
		}

		/// <summary>パネルを表示する</summary>
		public virtual void ShowPanelView(PanelType type)
		{
			// The base ignores type; it only shows this window and brings it forward.
			Show();
			Activate();
		}

		/// <summary>ウィンドウを隠す (タスクトレイ格納)</summary>
		public new virtual void Hide()
		{
			// Hides rather than closes, so the window and its m_host remain for a later Show.
			base.Hide();
		}

		public virtual void GoToMaximize()
		{
			// Each of these goes through SetWindowState so that the view model's WindowState stays
			// in step.
			SetWindowState(WindowState.Maximized);
		}

		public virtual void GoToMinimize()
		{
			SetWindowState(WindowState.Minimized);
		}

		public virtual void GoToNormal()
		{
			SetWindowState(WindowState.Normal);
		}

		/// <summary>ウィンドウの状態を変え、ViewModel に伝える</summary>
		protected void SetWindowState(WindowState state)
		{
			// Unlike Window_StateChanged, this also passes Minimized on to the view model.
			WindowState = state;
			MainWindowViewModel vm = DataContext as MainWindowViewModel;
			if (vm != null)
			{
				vm.WindowState = state;
			}
		}

		/// <summary>映像の画面を載せる</summary>
		public virtual void AddVideoScreen(wFormsIntegration.WindowsFormsHost host)
		{
			// The base only stores the host and does not place it in the visual tree.
			m_host = host;
		}

		/// <summary>映像の画面を外して返す (なければ null)</summary>
		public virtual wFormsIntegration.WindowsFormsHost RemoveVideoScreen()
		{
			// Hands the host to the caller; afterwards this window no longer resizes it in
			// SetZeroVideoAndCall or in the viewer switch.
			wFormsIntegration.WindowsFormsHost host = m_host;
			m_host = null;
			return host;
		}

		/// <summary>
		/// 映像の大きさを 0 にしてから (ビデオの描画が切替中の画面に残らないように) type のパネルを出す。
		/// viewerType は利用者の選んだ画面 (RealViewerType): マウス用画面は視聴パネルだけを持ち、一覧などのパネルはリモコン用画面で出す
		/// </summary>
		public void SetVideoSizeZeroAndSwitchViewerType(App.ViewerType viewerType, PanelType type)
		{
			// Stored before switching, so App holds the user's choice even when the viewer
			// actually shown differs.
			App.RealViewerType = viewerType;
			// Only this window's host is shrunk, and this method does not restore its size.
			if (m_host != null)
			{
				m_host.Width = 0;
				m_host.Height = 0;
			}
			// Worked cases: MouseViewer with MainViewer gives MouseViewer; MouseViewer with any
			// other panel gives RemoconViewer; RemoconViewer with any panel gives RemoconViewer.
			App.ViewerType target = (viewerType == App.ViewerType.MouseViewer && type == PanelType.MainViewer)
				? App.ViewerType.MouseViewer : App.ViewerType.RemoconViewer;
			App app = CurrentApp;
			app.SwitchViewerType(target);
			// Read after the switch, so this may be a different window from this one.
			BaseViewer viewer = app.CurrentViewer;
			// For MainViewer no panel call follows the switch.
			if (viewer != null && type != PanelType.MainViewer)
			{
				viewer.ShowPanelView(type);
			}
		}

		/// <summary>
		/// 映像の大きさを 0 にしてから (切替中のパネルにビデオの描画が残らないように) task を呼び、映像の大きさを戻す
		/// </summary>
		public bool SetZeroVideoAndCall(Func<bool> task)
		{
			// Shrinking first and restoring in finally brackets the task, so the video area is
			// empty while the task runs.
			if (m_host != null)
			{
				m_host.Width = 0;
				m_host.Height = 0;
			}
			try
			{
				return task();
			}
			finally
			{
				// Runs in finally, so the size comes back even when task throws. m_host is read
				// again here, so a host replaced during the task is the one restored.
				if (m_host != null)
				{
					// NaN clears the explicit size and lets the host take its size from layout
					// again.
					m_host.Width = double.NaN;
					m_host.Height = double.NaN;
				}
			}
		}

		/// <summary>開いている T のウィンドウ (なければ null)</summary>
		protected T FindExistingWindow<T>() where T : Window
		{
			// Takes the first match in Application.Current.Windows, so when several are open only
			// that one is reused.
			return Application.Current.Windows.OfType<T>().FirstOrDefault();
		}

		/// <summary>Windows 8 以降か</summary>
		public bool IsHigherWin8()
		{
			Version version = Environment.OSVersion.Version;
			// Examples: 6.1 gives false, 6.2 gives true, 10.0 gives true.
			return version.Major > 6 || (version.Major == 6 && version.Minor >= 2);
		}

		#endregion

		#region 設定画面

		/// <summary>初回設定の画面を出す</summary>
		protected void ShowFirstPreferWindow()
		{
			// An open dialog is reused rather than opening a second one; the view model is passed
			// only when a new one is created.
			FirstPreferView view = FindExistingWindow<FirstPreferView>() ?? new FirstPreferView(DataContext as MainWindowViewModel);
			// The owner is set only while this viewer is visible; otherwise the dialog is shown
			// without an owner.
			view.Owner = IsVisible ? this : null;
			view.Show();
			view.Activate();
		}

		/// <summary>設定画面 (開いていればそれ)</summary>
		public PreferView CreatePreferView()
		{
			// Returned without being shown; the caller decides how to show it.
			return FindExistingWindow<PreferView>() ?? new PreferView(DataContext as MainWindowViewModel);
		}

		#endregion

		#region ウィンドウの位置・大きさ

		/// <summary>DB にある位置・大きさと状態 (ないときは Rect.Empty)</summary>
		protected virtual Rect GetWindowInfoFromDB(out WindowState state)
		{
			// The base has no stored data, so SetInitialPositionAndSize falls back to DefaultRect,
			// centered.
			state = WindowState.Normal;
			return Rect.Empty;
		}

		/// <summary>DB の位置・大きさ (なければ既定) にし、画面に入らなければ既定の大きさで画面の中央に出す</summary>
		protected void SetInitialPositionAndSize()
		{
			WindowState state;
			Rect rect = GetWindowInfoFromDB(out state);
			Rect workArea = SystemParameters.WorkArea;
			// A stored rectangle lying wholly outside the work area is discarded too.
			if (rect.IsEmpty || !workArea.IntersectsWith(rect))
			{
				rect = DefaultRect;
				// Example: a 1920x1040 work area at 0,0 with the 704x425 default gives X = 608 and
				// Y = 307.5.
				rect.X = workArea.Left + (workArea.Width - rect.Width) / 2;
				rect.Y = workArea.Top + (workArea.Height - rect.Height) / 2;
			}
			Left = rect.Left;
			Top = rect.Top;
			Width = rect.Width;
			Height = rect.Height;
			// A stored Minimized state is not applied, so the window opens in its current state
			// instead.
			if (state != WindowState.Minimized)
			{
				WindowState = state;
			}
		}

		/// <summary>最小の大きさより大きいか</summary>
		protected bool IsSizeGreaterThanMinimum()
		{
			// True when either dimension exceeds its minimum, e.g. width at MinWidth but height
			// above MinHeight.
			return ActualWidth > MinWidth || ActualHeight > MinHeight;
		}

		/// <summary>
		/// WM_SIZING のドラッグ中の矩形を、クライアント領域が 16:9 で最小の大きさ以上になるように直す (ドラッグしている辺を動かす)
		/// </summary>
		protected Win32API.RECT GetFixedWindowRect(Win32API.RECT rect, int edge)
		{
			// WM_SIZING rectangles are in device pixels, so WPF sizes are scaled by the DPI
			// transform; the scale is 1.0 when there is no source yet.
			PresentationSource source = PresentationSource.FromVisual(this);
			double scaleX = source != null ? source.CompositionTarget.TransformToDevice.M11 : 1.0;
			double scaleY = source != null ? source.CompositionTarget.TransformToDevice.M22 : 1.0;

			// 枠の大きさ (ピクセル): ウィンドウとクライアント領域の差
			Point clientSize = new Point(m_gridRoot != null ? m_gridRoot.ActualWidth * scaleX : ActualWidth * scaleX,
				m_gridRoot != null ? m_gridRoot.ActualHeight * scaleY : ActualHeight * scaleY);
			// With m_gridRoot null, the client is taken as the whole window, so both frame sizes
			// become 0.
			int frameWidth = (int)Math.Max(0, ActualWidth * scaleX - clientSize.X);
			int frameHeight = (int)Math.Max(0, ActualHeight * scaleY - clientSize.Y);

			// Example at 150% scale: 320 * 1.5 = 480 px minimum width, so 270 px minimum height.
			int minClientWidth = (int)(MINIMUM_CLIENTAREA_WIDTH * scaleX);
			int clientWidth = Math.Max(minClientWidth, rect.Right - rect.Left - frameWidth);
			// Example at scale 1 with frameWidth 16: a 1000 px drag gives client width 984 and
			// height 984*9/16 = 553 (integer division).
			int clientHeight = clientWidth * 9 / 16;

			switch (edge)
			{
				case WMSZ_TOP:
				case WMSZ_BOTTOM:
					// 高さを動かしたときは高さから幅を決める
					clientHeight = Math.Max(minClientWidth * 9 / 16, rect.Bottom - rect.Top - frameHeight);
					// Example: a drag height of 400 with frameHeight 39 gives a 361 px client and
					// width 361*16/9 = 641.
					clientWidth = clientHeight * 16 / 9;
					break;
			}

			// The frame is added back so that the returned rectangle is the whole window again.
			int width = clientWidth + frameWidth;
			int height = clientHeight + frameHeight;
			switch (edge)
			{
				// The dragged edge moves and the opposite edge stays put.
				case WMSZ_LEFT:
				case WMSZ_TOPLEFT:
					rect.Left = rect.Right - width;
					// For WMSZ_LEFT the top stays and the bottom follows from the new height; for
					// WMSZ_TOPLEFT the bottom stays and the top moves.
					rect.Top = edge == WMSZ_TOPLEFT ? rect.Bottom - height : rect.Top;
					rect.Bottom = edge == WMSZ_TOPLEFT ? rect.Bottom : rect.Top + height;
					break;
				case WMSZ_TOP:
				case WMSZ_TOPRIGHT:
					rect.Top = rect.Bottom - height;
					rect.Right = rect.Left + width;
					break;
				case WMSZ_BOTTOMLEFT:
					rect.Left = rect.Right - width;
					rect.Bottom = rect.Top + height;
					break;
				// Also taken for any edge value outside 1 to 8.
				default:
					// WMSZ_RIGHT, WMSZ_BOTTOM, WMSZ_BOTTOMRIGHT
					rect.Right = rect.Left + width;
					rect.Bottom = rect.Top + height;
					break;
			}
			return rect;
		}

		/// <summary>ウィンドウをドラッグで動かし始める (ViewModel に大きさ・位置の変更の始まりを伝える)</summary>
		protected void StartWindowDragging()
		{
			// Same notification as VideoScreenView_Sizechanged.
			MainWindowViewModel vm = DataContext as MainWindowViewModel;
			if (vm != null)
			{
				vm.MainWindow_StartSizeChanging();
			}
		}

		/// <summary>ウィンドウのドラッグが終わった: 位置を DB に残す</summary>
		protected void FinishWindowDragging()
		{
			MainWindowViewModel vm = DataContext as MainWindowViewModel;
			// Bounds are saved only in Normal state, so maximized bounds never replace the stored
			// rectangle.
			if (vm != null && WindowState == WindowState.Normal)
			{
				vm.SetMainWindowInfoinDB(new Point(Left, Top), new Size(Width, Height), WindowState);
			}
		}

		/// <summary>映像保護エラーで止めた視聴を、画面が出たらそのチャンネルで始め直す (止めた視聴がなければ何もしない)</summary>
		protected void RecoverFromVideoProtectionError(MainWindowViewModel vm)
		{
			if (vm == null || vm.TabViewModel == null || vm.TabViewModel.ViewRecPlayViewModel == null)
			{
				return;
			}
			ViewRecPlayViewModel viewRecPlay = vm.TabViewModel.ViewRecPlayViewModel;
			// uint.MaxValue marks that no viewing was stopped.
			uint channelServiceId = viewRecPlay.SelectedChannelInVideoProtectionError;
			// Nothing happens while offline or already playing, and the stored channel is kept for
			// a later call.
			if (channelServiceId == uint.MaxValue || vm.IsOfflineMode || vm.IsPlaying())
			{
				return;
			}
			// Cleared before StartPreview, so each stored channel is retried at most once.
			viewRecPlay.SelectedChannelInVideoProtectionError = uint.MaxValue;
			vm.StartPreview(channelServiceId, HowToSkipChannelAtServiceSuspend.NotSkipChannel);
		}

		#endregion

		#region イベント

		protected virtual void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// 今の画面に映像の画面がまだなければ作る
			if (m_host == null && CurrentApp != null && CurrentApp.CurrentViewer == this)
			{
				CreateVideoScreen();
			}
		}

		/// <summary>
		/// 映像の画面を作って載せ、そのウィンドウに映像を出すよう ViewModel (今のタブ) に渡す
		/// </summary>
		public void CreateVideoScreen()
		{
			VideoScreenView videoScreen = new VideoScreenView();
			wFormsIntegration.WindowsFormsHost host = new wFormsIntegration.WindowsFormsHost();
			host.Child = videoScreen;
			AddVideoScreen(host);
			MainWindowViewModel vm = DataContext as MainWindowViewModel;
			if (vm != null && vm.TabViewModel != null)
			{
				// Reading Handle yields the WinForms control's native window, creating it if
				// needed; the screen view model shows video in that window.
				vm.TabViewModel.ScreenViewModel.VideoWindowHandle = videoScreen.Handle;
			}
		}

		protected virtual void Window_StateChanged(object sender, EventArgs e)
		{
			MainWindowViewModel vm = DataContext as MainWindowViewModel;
			// Minimized is not passed on here, so the view model keeps the last non-minimized
			// state.
			if (vm != null && WindowState != WindowState.Minimized)
			{
				vm.WindowState = WindowState;
			}
		}

		/// <summary>映像の画面でのマウスボタンのアップ</summary>
		protected abstract void VideoScreenView_MouseUp(object sender, wForms.MouseEventArgs e);

		/// <summary>映像の画面の大きさが変わった: ViewModel に大きさの変更を伝える</summary>
		protected void VideoScreenView_Sizechanged(object sender, EventArgs e)
		{
			MainWindowViewModel vm = DataContext as MainWindowViewModel;
			if (vm != null)
			{
				// Any resize of the video surface is reported with the same call used when a drag
				// starts.
				vm.MainWindow_StartSizeChanging();
			}
		}

		/// <summary>ViewModel の画面切替要求</summary>
		protected abstract void Window_ShowWindowChanged(object sender, ShowWindowChangedEventArgs e);

		/// <summary>ウィンドウメッセージ (ここでは何も処理しない: handled は false のまま)</summary>
		protected virtual IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			// Returning zero with handled still false leaves every message to default handling.
			return IntPtr.Zero;
		}

		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);
			HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
			if (source != null)
			{
				// The delegate binds the virtual WndProc, so a derived override receives this
				// window's messages once its HWND exists.
				source.AddHook(WndProc);
			}
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			// Only Topmost is forwarded to INotifyPropertyChanged listeners, under the name
			// "Topmost".
			if (e.Property == TopmostProperty)
			{
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Topmost"));
			}
		}

		private void BaseViewer_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Does nothing until a derived class assigns the handler.
			m_IsVisibleChangedHandlingMethod?.Invoke(sender, e);
		}

		/// <summary>DataContext の ViewModel の画面切替要求を受ける (前の ViewModel からは外す)</summary>
		private void BaseViewer_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Unsubscribing first keeps at most one subscription, so swapping the view model never
			// delivers requests twice or from the old one.
			if (m_subscribedViewModel != null)
			{
				m_subscribedViewModel.ShowWindowChanged -= ViewModel_ShowWindowChanged;
			}
			m_subscribedViewModel = e.NewValue as MainWindowViewModel;
			if (m_subscribedViewModel != null)
			{
				m_subscribedViewModel.ShowWindowChanged += ViewModel_ShowWindowChanged;
			}
		}

		/// <summary>画面切替要求は今の画面だけが受ける (切り替えて隠れている画面は受けない)</summary>
		private void ViewModel_ShowWindowChanged(object sender, ShowWindowChangedEventArgs e)
		{
			// Dispatcher.Invoke blocks the raising thread until the re-entered call finishes on
			// the UI thread.
			if (!CheckAccess())
			{
				Dispatcher.Invoke(new Action<object, ShowWindowChangedEventArgs>(ViewModel_ShowWindowChanged), sender, e);
				return;
			}
			// Viewers that are not current ignore the request, though they stay subscribed.
			if (CurrentApp != null && CurrentApp.CurrentViewer == this)
			{
				Window_ShowWindowChanged(sender, e);
			}
		}

		/// <summary>録画のチャプター編集を始める</summary>
		private void EditingCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			ContentMetadata data = e.Parameter as ContentMetadata;
			MainWindowViewModel vm = DataContext as MainWindowViewModel;
			// Returns without marking the command handled when the parameter is not
			// ContentMetadata or there is no view model.
			if (data == null || vm == null)
			{
				return;
			}
			// The result is only logged; the command is marked handled whatever it is.
			int result = vm.SubWindowViewModel.ContentsListViewModel.StartChapterEditor(data.ContentId);
			AppTrace.Info("StartChapterEditor: contentId=" + data.ContentId + ", result=" + result, CATEGORY);
			e.Handled = true;
		}

		/// <summary>書き出しの一覧 (録画番組の管理プログラム) を起動する</summary>
		private void WritingCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			bool existExe;
			// Only the started flag is logged, and the command is marked handled whether or not
			// the process started.
			bool started = ProcessUtility.Run(CONTENTS_MANAGE_APP_NAME + ".exe", null, false, out existExe);
			AppTrace.Info("Start " + CONTENTS_MANAGE_APP_NAME + ": " + started, CATEGORY);
			e.Handled = true;
		}

		/// <summary>書き出しの一覧を持つ、録画番組の管理プログラム</summary>
		private const string CONTENTS_MANAGE_APP_NAME = "STVXContentsManageApp";

		#endregion
	}
}
