/*
 * Shows a menu window next to its owner MainWindow. It docks on the right or left when the primary
 * screen has room; otherwise it sits inside the owner's area, where a five-second timer closes it
 * after inactivity. Window_Loaded subscribes to the owner's move and resize events, hooks the
 * Win32 message loop for remote-keyboard input, and registers activity handlers that restart the
 * timer. Each move of this window recomputes m_state, which decides whether the timer may close it
 * and whether a menu control resize repositions it. Remote command events switch between two
 * lazily created tab panels or close the window.
 */
namespace Ixtevik.DTV_X.View.MenuWindow
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Interop;
	using Ixtevik.Common.Win32API;
	using Ixtevik.DTV_X.View.MainViewer;
	using Ixtevik.DTV_X.View.RemoconKeyboard;
	using Ixtevik.DTV_X.View.RemoconWindow.Viewer;
	using Ixtevik.DTV_X.View.Utility;
	using Ixtevik.Tracer;

	/// <summary>
	/// "MenuWindow.xaml" の相互作用ロジック
	/// </summary>
	public partial class MenuWindow : Window
	{
		/// <summary>
		/// 自動非表示タイマー
		/// </summary>
		private FireOnceTimer m_CloseTimer = null;

		/// <summary>
		/// 表示状態
		/// </summary>
		private State m_state = State.Free;

		/// <summary>
		/// Indicates the position of last captured mouse.
		/// </summary>
		private Point m_capturedLastPos;

		/// <summary>
		/// Initializes the new instance of the <see cref="MenuWindow"/> class instance.
		/// </summary>
		public MenuWindow()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Placement classes that GetCurrentState derives from exact position matches. Only Inside
		/// lets the auto-hide timer close the window, and only Free keeps a menu control resize
		/// from relocating it.
		/// </summary>
		private enum State
		{
			Free,		// ⾃由
			Dock,		// ドック
			Inside,		// ⾃動で引っ込む位置に固定
		}

		/// <summary>
		/// Gets the screen size.
		/// </summary>
		private System.Windows.Size ScreenSize
		{
			get
			{
				// Bounds of the primary screen in pixels, from Windows Forms. RelocateWindow
				// compares against this width, and GetInsidePos uses it as the base X when the
				// owner is maximized.
				var w = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
				return new System.Windows.Size(w.Width, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height);
			}
		}
		
		/// <summary>
		/// CurrentPanel プロパティへのアクセスを提供します。
		/// </summary>
		public MenuPanelType CurrentPanel
		{
			set
			{
				// The enum value is used directly as the tab index, so the tab order in TabRoot
				// must match the MenuPanelType values.
				int typeId = (int)value;
				var tab = (TabRoot.Items[typeId] as TabItem);
				// A panel is built only on its first selection. CreateMenuPanel returns null for
				// other types, which leaves the tab empty so a later set tries again.
				if (tab.Content == null)
				{
					tab.Content = this.CreateMenuPanel(value);
				}

				TabRoot.SelectedIndex = typeId;

				// このパネルのタイトル名を変更する
				this
					.Title = value == MenuPanelType.CompetitiveProgramList ? "裏番組表" : "メニュー";
						
			}

			get
			{
				// Indexes that ValidetePanelType rejects, such as -1 when no tab is selected, are
				// reported as None instead of an undefined enum value.
				var typeId = (MenuPanelType)TabRoot.SelectedIndex;
				if (!this.ValidetePanelType(typeId))
				{
					return MenuPanelType.None;
				}

				return (MenuPanelType)TabRoot.SelectedIndex;
			}
		}

		#region Keyboard
		/// <summary>
		/// ウィンドウプロシージャ
		/// </summary>
		/// <param name="hwnd">ウィンドウハンドル</param>
		/// <param name="msg">メッセージ</param>
		/// <param name="wParam">メッセージの追加情報</param>
		/// <param name="lParam">メッセージの追加情報</param>
		/// <param name="handled">true： メッセージ処理済み/false： メッセージ未処理</param>
		/// <returns>メッセージに対応した結果コード</returns>
		protected virtual IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			// Every window message is offered first to the remote-keyboard manager. Only an S_OK
			// result marks it handled so WPF skips it; otherwise normal processing continues.
			var manager = RcKbdManager.GetInstance();
			if (manager != null)
			{
				var result = manager.ProcessMessage(msg, wParam, lParam, this);
				if (result == RemoconResult.S_OK)
				{
					// OK
					handled = true;
					return IntPtr.Zero;
				}
			}

			handled = false;
			return IntPtr.Zero;
		}

		#endregion Keyboard

		#region Private method

		// ウィンドウの表示位置を描画する
		private void RelocateWindow()
		{
			MainWindow owner = this.Owner as MainWindow;

			// Right edge the window would reach if docked on the right, converted before comparing
			// with the screen width. For example, owner Left 100, width 800 and this window 200
			// give 1100, which fits a 1920-wide screen.
			double rightWidth =
				UnitConverter.DeviceIndependentUnitsToPoint(owner.Left + owner.ActualWidth + this.ActualWidth, System.Windows.Controls.Orientation.Horizontal);
			bool fRightSpace = (rightWidth < (this.ScreenSize.Width));
			bool fLeftSpace = (owner.Left > this.ActualWidth);

			// フルスクリーンであれば隣に余裕があろうが、表示させない
			if (owner.WindowState == WindowState.Maximized)
			{
				fRightSpace = false;
				fLeftSpace = false;
			}

			Point relocPoint;
			if (fRightSpace)
			{
				// 右側に余裕がある時は、右側へ出力させる
				relocPoint = this.GetRightPos(owner);
				// Docked beside the owner, the window stays until closed, so the auto-hide timer
				// is stopped; only the inside placement below restarts it.
				m_CloseTimer.Stop();
			}
			else if (fLeftSpace)
			{
				// 左側に余裕がある時は、左側へ出力させる
				relocPoint = this.GetLeftPos(owner);
				m_CloseTimer.Stop();
			}
			else
			{
				// 左右に余裕が無い場合は、メインビューワの中に表示させる
				m_CloseTimer.Restart();
				relocPoint = this.GetInsidePos(owner);
			}

			this.Left = relocPoint.X;
			this.Top = relocPoint.Y;
		}

		private Point GetRightPos(MainWindow win)
		{
			return (new Point(win.Left + win.ActualWidth, win.Top));
		}

		private Point GetLeftPos(MainWindow win)
		{
			return (new Point(win.Left - this.ActualWidth, win.Top));
		}

		private Point GetInsidePos(MainWindow win)
		{
			// Metric indexes passed to GetSystemMetrics for the caption and frame; the frame part
			// is dropped when the owner is maximized.
			const int SM_CYCAPTION = 4;
			const int SM_CYFRAME = 33;

			// メインビューワが最大化かどうかに応じて、補正値を求める
			int titleHeight = (int)win.ctlTitleBar.ActualHeight;
			int infoHeight = (int)win.ctlInfoPanel.ActualHeight;
			int menuControlWidth = (int)win.ctlMenuControl.ActualWidth;
			bool fMaximized = (win.WindowState == WindowState.Maximized);
			int captionHeight = Win32API.GetSystemMetrics(SM_CYCAPTION) + (fMaximized ? 0 : Win32API.GetSystemMetrics(SM_CYFRAME));
			int edgeWidth = fMaximized ? 0 : Win32API.GetSystemMetrics(SM_CYFRAME);
			// System metrics come in device pixels, so both values are converted before being
			// mixed with WPF sizes.
			captionHeight = (int)UnitConverter.PointToDeviceIndependentUnits(captionHeight, System.Windows.Controls.Orientation.Vertical);
			edgeWidth = (int)UnitConverter.PointToDeviceIndependentUnits(edgeWidth, System.Windows.Controls.Orientation.Horizontal);

			double baseX = 0;
			double baseY = 0;
			if (fMaximized)
			{
				baseX = this.ScreenSize.Width;
			}
			else
			{
				baseX = win.Left + win.ActualWidth;
				baseY = win.Top;
			}

			// Right-aligns the window just left of the owner's menu control and below its title
			// bar, info panel and caption. For example, Left 100, width 800, menu control 60, this
			// window 200 and edge 4 give X = 900 - 60 - 200 - 4 = 636.
			double posX = baseX - menuControlWidth - this.ActualWidth - edgeWidth;
			double posY = baseY + titleHeight + infoHeight + captionHeight;

			return (new Point(posX, posY));
		}

		private State GetCurrentState()
		{
			MainWindow owner = this.Owner as MainWindow;
			Point currentPos = new Point(this.Left, this.Top);

			// Uses exact Point equality, so any drag by the user yields Free; only positions set
			// by RelocateWindow are recognised as Dock or Inside.
			if (this.GetRightPos(owner) == currentPos)
			{
				return State.Dock;
			}

			if (this.GetLeftPos(owner) == currentPos)
			{
				return State.Dock;
			}

			if (this.GetInsidePos(owner) == currentPos)
			{
				return State.Inside;
			}

			return State.Free;
		}

		private bool ValidetePanelType(MenuPanelType type)
		{
			switch (type)
			{
			case MenuPanelType.None:
			case MenuPanelType.Menu:
			case MenuPanelType.CompetitiveProgramList:
				return (true);
			}

			return (false);
		}

		private UserControl CreateMenuPanel(MenuPanelType type)
		{
			UserControl panel = null;
			switch (type)
			{
			case MenuPanelType.Menu:
				panel = new MenuListPanel();
				break;
			case MenuPanelType.CompetitiveProgramList:
				panel = new CompetitiveProgramListPanel();
				break;
			default:
				break;
			}

			return (panel);
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			AppTrace.Info("Window_Loaded", "[V:MenuWindow]");

			this.ctlMenuList.FindName("menuMenu");

			MainWindow owner = this.Owner as MainWindow;
			// Fires once after five seconds on this window's dispatcher; its handler closes the
			// window only in the Inside state.
			m_CloseTimer = new FireOnceTimer(new TimeSpan(0, 0, 5), this.AutoHideTimerEventHandler, this.Dispatcher);
			m_CloseTimer.Start();

			owner.SizeChanged += new SizeChangedEventHandler(mainWin_SizeChanged);
			owner.LocationChanged += new EventHandler(mainWin_LocationChanged);
			owner.ctlMenuControl.SizeChanged += new SizeChangedEventHandler(ctlMenuControl_SizeChanged);

			// Registered with handledEventsToo set to true, so mouse and key activity restarts the
			// auto-hide timer even when child controls already handled the event.
			this.AddHandler(MouseMoveEvent, new MouseEventHandler(this.Window_ActionEventHandler), true);
			this.AddHandler(MouseDownEvent, new MouseButtonEventHandler(this.Window_ActionEventHandler), true);
			this.AddHandler(KeyDownEvent, new KeyEventHandler(this.Window_ActionEventHandler), true);

			// タイマー終了
			if (m_CloseTimer != null)
			{
				m_CloseTimer.Stop();
			}

			// Places the window and starts or stops the timer to match; it depends on m_CloseTimer
			// created above.
			this.RelocateWindow();
			
			// Keyboard 入力
			IntPtr handle = (new WindowInteropHelper(this)).Handle;
			// The native handle of the loaded window is used to attach WndProc, through which
			// remote-keyboard messages arrive.
			HwndSource source = HwndSource.FromHwnd(handle);
			source.AddHook(WndProc);

			// アクティブウィンドウがフォーカスを持たせる
			if (this.ctlMenuList != null)
			{
				this.ctlMenuList.MenuCapturedMouseMove += new MouseEventHandler(this.ctlMenuList_MenuCapturedMouseMove);
			}
		}

		/// <summary>
		/// Gives this window keyboard focus when the captured mouse moves within the window width
		/// and inside the caption band just above the client area, with Y between minus the caption
		/// height and 0. A NaN last position, set by Window_KeyDown, skips one move so focus given
		/// to the menu by the cursor keys is not taken back. Each call stores the position for the
		/// next comparison.
		/// </summary>
		private void ctlMenuList_MenuCapturedMouseMove(object sender, MouseEventArgs e)
		{
			// マウスキャプチャ情報を収得する
			Point capturedPos = e.GetPosition(this);

			// マウスが動いた後に、領域内であれば
			if ((capturedPos.X > 0)
				&& (capturedPos.X < ActualWidth)
				&& (capturedPos.Y < 0)
				&& (capturedPos.Y > (0 - SystemParameters.CaptionHeight))
				&& (!double.IsNaN(m_capturedLastPos.X))
				&& (!double.IsNaN(m_capturedLastPos.Y))
				&& (capturedPos != m_capturedLastPos))
			{
				Keyboard.Focus(this);
			}

			m_capturedLastPos = capturedPos;
		}
		
		/// <summary>
		/// リモコンキー押下時のハンドラを登録する
		/// </summary>
		/// <param name="sender">イベント送信元</param>
		/// <param name="e">イベント型情報</param>
		private void Window_Initialized(object sender, EventArgs e)
		{
			// Back and Clear both close the window; the handler marks the event handled so it
			// routes no further.
			AddHandler(
				STVCommand.BackCommandInput,
				new RoutedEventHandler((sdr, args) =>
				{
					Close();
					args.Handled = true;
				}));

			AddHandler(
				STVCommand.ClearCommandInput,
				new RoutedEventHandler((sdr, args) =>
				{
					Close();
					args.Handled = true;
				}));

			// The menu keys toggle: pressing one while the menu panel shows closes the window,
			// otherwise the menu panel is selected. More works the same way for the competitive
			// program list.
			AddHandler(
				STVCommand.MenuCommandInput,
				new RoutedEventHandler((sdr, args) =>
				{
					if (this.CurrentPanel == MenuPanelType.Menu)
					{
						Close();
					}
					else
					{
						this.CurrentPanel = MenuPanelType.Menu;
					}

					args.Handled = true;
				}));

			AddHandler(
				STVCommand.KbdMenuCommandInput,
				new RoutedEventHandler((sdr, args) =>
				{
					if (this.CurrentPanel == MenuPanelType.Menu)
					{
						Close();
					}
					else
					{
						this.CurrentPanel = MenuPanelType.Menu;
					}

					args.Handled = true;
				}));

			AddHandler(
				STVCommand.MoreCommandInput,
				new RoutedEventHandler((sdr, args) =>
				{
					if (this.CurrentPanel == MenuPanelType.CompetitiveProgramList)
					{
						Close();
					}
					else
					{
						this.CurrentPanel = MenuPanelType.CompetitiveProgramList;
					}

					args.Handled = true;
				}));

			/* 音量Up押下 */
			AddHandler(
				STVCommand.VolumeUpCommandInput,
				new RoutedEventHandler((sdr, args) =>
				{
					// Volume and mute keys are forwarded to the owner with the same event args;
					// these handlers do not set Handled themselves.
					AppTrace.Debug("MenuWindow : VolumeUpCommandInput", "[V:MenuWindow]");

					MainWindow owner = this.Owner as MainWindow;
					if (owner != null)
					{
						owner.VolumeUp(args);
					}
					else
					{
						AppTrace.Debug("VolumeUpCommandInput : MainWindow == null", "[V:MenuWindow]");
					}
				}));

			/* 音量Down押下 */
			AddHandler(
				STVCommand.VolumeDownCommandInput,
				new RoutedEventHandler((sdr, args) =>
				{
					AppTrace.Debug("MenuWindow : VolumeDownCommandInput", "[V:MenuWindow]");

					MainWindow owner = this.Owner as MainWindow;
					if (owner != null)
					{
						owner.VolumeDown(args);
					}
					else
					{
						AppTrace.Debug("VolumeDownCommandInput : MainWindow == null", "[V:MenuWindow]");
					}
				}));

			/* ミュートキー押下 */
			AddHandler(
				STVCommand.MuteCommandInput,
				new RoutedEventHandler((sdr, args) =>
				{
					AppTrace.Debug("MenuWindow : MuteCommandInput", "[V:MenuWindow]");

					MainWindow owner = this.Owner as MainWindow;
					if (owner != null)
					{
						owner.VolumeMute(args);
					}
					else
					{
						AppTrace.Debug("MuteCommandInput : MainWindow == null", "[V:MenuWindow]");
					}
				}));
		}
		#endregion Private method

		#region action handler
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Stops any pending auto-hide so the timer cannot call Close on a window that is
			// already closing.
			m_CloseTimer.Stop();

			MainWindow owner = this.Owner as MainWindow;
			if (owner == null)
			{
				return;
			}

			// Removing with a new delegate detaches the handlers added in Window_Loaded, since
			// delegate equality compares target and method.
			owner.SizeChanged -= new SizeChangedEventHandler(mainWin_SizeChanged);
			owner.LocationChanged -= new EventHandler(mainWin_LocationChanged);
			owner.ctlMenuControl.SizeChanged -= new SizeChangedEventHandler(ctlMenuControl_SizeChanged);

			// Unchecks the owner's menu and program-list toggle buttons so they show that the
			// window is closed.
			var menuControl = this.Owner.FindName("ctlMenuControl") as MenuPanel;
			var menuButton = menuControl.FindName("btnMenu") as System.Windows.Controls.Primitives.ToggleButton;
			var proglgramButton = menuControl.FindName("btnSubProgramList") as System.Windows.Controls.Primitives.ToggleButton;
			menuButton.IsChecked = false;
			proglgramButton.IsChecked = false;
		}

		private void Window_LocationChanged(object sender, EventArgs e)
		{
			// Runs on every move, including those made by RelocateWindow, so m_state follows the
			// latest placement.
			m_state = this.GetCurrentState();
		}

		private void Window_ActionEventHandler(object sender, EventArgs e)
		{
			m_CloseTimer.Restart();
		}

		private void AutoHideTimerEventHandler(object sender, EventArgs e)
		{
			// Docked or freely placed windows ignore the timer; only the inside placement closes
			// automatically.
			if (m_state == State.Inside)
			{
				this.Close();
			}
		}

		private void mainWin_LocationChanged(object sender, EventArgs e)
		{
			this.RelocateWindow();
		}

		private void mainWin_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			this.RelocateWindow();
		}

		private void ctlMenuControl_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// A window the user moved keeps its place when the menu control resizes, while the
			// owner's move and resize handlers above relocate it regardless of state.
			if (m_state != State.Free)
			{
				this.RelocateWindow();
			}
		}

		private void Window_KeyDown(object sender, KeyEventArgs e)
		{
			// 上下カーソルキー押下時に、メニュー項目へフォーカスを与える
			if ((e.Key == Key.Down)
				|| (e.Key == Key.Up))
			{
				// SelectedIndex is used directly as an item index, so a tab must be selected here.
				var tabItem = TabRoot.Items[TabRoot.SelectedIndex] as TabItem;
				if (tabItem.Content != null)
				{
					var menuPanel = tabItem.Content as MenuListPanel;
					if ((menuPanel != null)
						&& (!menuPanel.IsMenuFocused))
					{
						// NaN makes the next captured mouse move skip the caption focus step, so
						// focus moved into the menu list by the arrow keys is not undone.
						this.m_capturedLastPos = new Point(double.NaN, double.NaN);
						menuPanel.SetMenuFocus();
					}
				}
			}
		}
		#endregion action handler
	}
}
