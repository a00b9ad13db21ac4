/*
 * Maps each remote or keyboard routed command raised within this panel to a handler. Playback,
 * cursor, colour and number keys go to MainWindowHandler with the current TabViewModel, and volume
 * keys go to VolumeHandler with that tab's main window view model. List keys become a panel
 * transition through the mediator, and the three-digit and viewer keys open the channel dialog or
 * switch viewer. All handlers are registered once in the constructor and read DataContext each
 * time they run, so a later DataContext change is picked up. The video host is shown in a content
 * presenter, and its size changes are passed on through VideoSizeChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using Ixtevik.DTV_X.View.Dialog;
using Ixtevik.DTV_X.View.RemoconKeyboard;
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.DTV_X.View.RemoconWindow.Viewer
{
	/// <summary>
	/// リモコン用画面の視聴パネル: 映像を出し、リモコンのキーを今のタブ (DataContext の TabViewModel) に渡す。
	/// 一覧のキーは、そのパネルに移る
	/// </summary>
	public partial class RemoconViewer : UserControl, IViewPanel
	{
		/// <summary>
		/// Null until SetMediator is called. While it is null, list keys are ignored and left
		/// unhandled.
		/// </summary>
		private ITransitionMediator m_mediator;

		/// <summary>
		/// Raised from the presenter's SizeChanged with that event's arguments.
		/// </summary>
		public event SizeChangedEventHandler VideoSizeChanged;

		public RemoconViewer()
		{
			InitializeComponent();

			// The cursor, Enter, Back, colour and number keys have separate press and key-up
			// routed events, each bound to its own MainWindowHandler method. The other keys here
			// have only a press event.
			AddKeyHandler(STVCommand.ChannelUpCommandInput, MainWindowHandler.ChannelUp);
			AddKeyHandler(STVCommand.ChannelDownCommandInput, MainWindowHandler.ChannelDown);
			AddKeyHandler(STVCommand.FastForwardCommandInput, MainWindowHandler.FastForward);
			AddKeyHandler(STVCommand.RewindCommandInput, MainWindowHandler.Rewind);
			AddKeyHandler(STVCommand.SkipForwardCommandInput, MainWindowHandler.SkipForward);
			AddKeyHandler(STVCommand.SkipBackwardCommandInput, MainWindowHandler.SkipBackward);
			AddKeyHandler(STVCommand.HeadCommandInput, MainWindowHandler.Head);
			AddKeyHandler(STVCommand.TailCommandInput, MainWindowHandler.Tail);
			AddKeyHandler(STVCommand.BackChapterCommandInput, MainWindowHandler.BackChapter);
			AddKeyHandler(STVCommand.NextChapterCommandInput, MainWindowHandler.NextChapter);
			AddKeyHandler(STVCommand.PauseCommandInput, MainWindowHandler.Pause);
			AddKeyHandler(STVCommand.PlayCommandInput, MainWindowHandler.Play);
			AddKeyHandler(STVCommand.CollaboPauseCommandInput, MainWindowHandler.CollaboPause);
			AddKeyHandler(STVCommand.CollaboPlayCommandInput, MainWindowHandler.CollaboPlay);
			AddKeyHandler(STVCommand.StopCommandInput, MainWindowHandler.Stop);
			AddKeyHandler(STVCommand.RecordCommandInput, MainWindowHandler.Record);
			AddKeyHandler(STVCommand.UpCommandInput, MainWindowHandler.Up);
			AddKeyHandler(STVCommand.UpKeyupCommandInput, MainWindowHandler.UpKeyup);
			AddKeyHandler(STVCommand.DownCommandInput, MainWindowHandler.Down);
			AddKeyHandler(STVCommand.DownKeyupCommandInput, MainWindowHandler.DownKeyup);
			AddKeyHandler(STVCommand.LeftCommandInput, MainWindowHandler.Left);
			AddKeyHandler(STVCommand.LeftKeyupCommandInput, MainWindowHandler.LeftKeyup);
			AddKeyHandler(STVCommand.RightCommandInput, MainWindowHandler.Right);
			AddKeyHandler(STVCommand.RightKeyupCommandInput, MainWindowHandler.RightKeyup);
			AddKeyHandler(STVCommand.EnterCommandInput, MainWindowHandler.Enter);
			AddKeyHandler(STVCommand.EnterKeyupCommandInput, MainWindowHandler.EnterKeyup);
			AddKeyHandler(STVCommand.BackCommandInput, MainWindowHandler.Back);
			AddKeyHandler(STVCommand.BackKeyupCommandInput, MainWindowHandler.BackKeyup);
			AddKeyHandler(STVCommand.BlueCommandInput, MainWindowHandler.Blue);
			AddKeyHandler(STVCommand.BlueKeyupCommandInput, MainWindowHandler.BlueKeyup);
			AddKeyHandler(STVCommand.RedCommandInput, MainWindowHandler.Red);
			AddKeyHandler(STVCommand.RedKeyupCommandInput, MainWindowHandler.RedKeyup);
			AddKeyHandler(STVCommand.GreenCommandInput, MainWindowHandler.Green);
			AddKeyHandler(STVCommand.GreenKeyupCommandInput, MainWindowHandler.GreenKeyup);
			AddKeyHandler(STVCommand.YellowCommandInput, MainWindowHandler.Yellow);
			AddKeyHandler(STVCommand.YellowKeyupCommandInput, MainWindowHandler.YellowKeyup);
			AddKeyHandler(STVCommand.SubAudioCommandInput, MainWindowHandler.SubAudio);
			AddKeyHandler(STVCommand.DisplayCommandInput, MainWindowHandler.Display);
			AddKeyHandler(STVCommand.ClosedCaptioningCommandInput, MainWindowHandler.ClosedCaptioning);
			AddKeyHandler(STVCommand.ZoomCommandInput, MainWindowHandler.Zoom);
			AddKeyHandler(STVCommand.Num0CommandInput, MainWindowHandler.Num0);
			AddKeyHandler(STVCommand.Num0KeyupCommandInput, MainWindowHandler.Num0Keyup);
			AddKeyHandler(STVCommand.Num1CommandInput, MainWindowHandler.Num1);
			AddKeyHandler(STVCommand.Num1KeyupCommandInput, MainWindowHandler.Num1Keyup);
			AddKeyHandler(STVCommand.Num2CommandInput, MainWindowHandler.Num2);
			AddKeyHandler(STVCommand.Num2KeyupCommandInput, MainWindowHandler.Num2Keyup);
			AddKeyHandler(STVCommand.Num3CommandInput, MainWindowHandler.Num3);
			AddKeyHandler(STVCommand.Num3KeyupCommandInput, MainWindowHandler.Num3Keyup);
			AddKeyHandler(STVCommand.Num4CommandInput, MainWindowHandler.Num4);
			AddKeyHandler(STVCommand.Num4KeyupCommandInput, MainWindowHandler.Num4Keyup);
			AddKeyHandler(STVCommand.Num5CommandInput, MainWindowHandler.Num5);
			AddKeyHandler(STVCommand.Num5KeyupCommandInput, MainWindowHandler.Num5Keyup);
			AddKeyHandler(STVCommand.Num6CommandInput, MainWindowHandler.Num6);
			AddKeyHandler(STVCommand.Num6KeyupCommandInput, MainWindowHandler.Num6Keyup);
			AddKeyHandler(STVCommand.Num7CommandInput, MainWindowHandler.Num7);
			AddKeyHandler(STVCommand.Num7KeyupCommandInput, MainWindowHandler.Num7Keyup);
			AddKeyHandler(STVCommand.Num8CommandInput, MainWindowHandler.Num8);
			AddKeyHandler(STVCommand.Num8KeyupCommandInput, MainWindowHandler.Num8Keyup);
			AddKeyHandler(STVCommand.Num9CommandInput, MainWindowHandler.Num9);
			AddKeyHandler(STVCommand.Num9KeyupCommandInput, MainWindowHandler.Num9Keyup);
			AddKeyHandler(STVCommand.Num10CommandInput, MainWindowHandler.Num10);
			AddKeyHandler(STVCommand.Num10KeyupCommandInput, MainWindowHandler.Num10Keyup);
			AddKeyHandler(STVCommand.Num11CommandInput, MainWindowHandler.Num11);
			AddKeyHandler(STVCommand.Num11KeyupCommandInput, MainWindowHandler.Num11Keyup);
			AddKeyHandler(STVCommand.Num12CommandInput, MainWindowHandler.Num12);
			AddKeyHandler(STVCommand.Num12KeyupCommandInput, MainWindowHandler.Num12Keyup);

			// 3桁入力のキー: チャンネル番号を入れるダイアログを出す (数字はリモコン用画面からダイアログに送る)
			AddHandler(STVCommand.ThreeDigitsCommandInput, new RoutedEventHandler((s, e) => { DialogManager.GetInstance().ShowChannelSelectDialog(); e.Handled = true; }));

			// MainWindowViewModel is null when DataContext is not a TabViewModel. These handlers
			// mark the event handled in every case.
			AddHandler(STVCommand.VolumeUpCommandInput, new RoutedEventHandler((s, e) => { VolumeHandler.VolumeUp(MainWindowViewModel); e.Handled = true; }));
			AddHandler(STVCommand.VolumeDownCommandInput, new RoutedEventHandler((s, e) => { VolumeHandler.VolumeDown(MainWindowViewModel); e.Handled = true; }));
			AddHandler(STVCommand.MuteCommandInput, new RoutedEventHandler((s, e) => { VolumeHandler.ToggleMute(MainWindowViewModel); e.Handled = true; }));

			// 一覧のキー: そのパネルに移る
			AddTransitHandler(STVCommand.RecordedListCommandInput, PanelType.ContentsList);
			// Each list key also has a keyboard variant, and both lead to the same panel.
			AddTransitHandler(STVCommand.KbdRecordedListCommandInput, PanelType.ContentsList);
			AddTransitHandler(STVCommand.ReservationListCommandInput, PanelType.ReservationList);
			AddTransitHandler(STVCommand.KbdReservationListCommandInput, PanelType.ReservationList);
			AddTransitHandler(STVCommand.ProgramScheduleCommandInput, PanelType.ProgramList);
			AddTransitHandler(STVCommand.KbdProgramScheduleCommandInput, PanelType.ProgramList);

			// 視聴のキー: リモコン用画面の切替コマンドでマウス用画面に移る (マウス用を選んだ画面として残す)
			AddHandler(STVCommand.SwitchViewerCommandInput, new RoutedEventHandler((s, e) => { STVXCommands.SwitchViewerTypeCommand.Execute(null, this); e.Handled = true; }));
		}

		private TabViewModel TabViewModel
		{
			// Null when DataContext is anything other than a TabViewModel.
			get { return DataContext as TabViewModel; }
		}

		private MainWindowViewModel MainWindowViewModel
		{
			get { return TabViewModel != null ? TabViewModel.MainWindowViewModel : null; }
		}

		/// <summary>
		/// The handler runs only while DataContext is a TabViewModel. e.Handled is not set here, so
		/// marking the event handled is left to the MainWindowHandler method, which receives the
		/// event arguments.
		/// </summary>
		private void AddKeyHandler(RoutedEvent routedEvent, Action<TabViewModel, RoutedEventArgs> handler)
		{
			AddHandler(routedEvent, new RoutedEventHandler((s, e) =>
			{
				if (TabViewModel != null)
				{
					handler(TabViewModel, e);
				}
			}));
		}

		/// <summary>
		/// The event is marked handled only when a mediator exists and the transition was
		/// requested; otherwise it keeps routing. Each handler captures its own panel value.
		/// </summary>
		private void AddTransitHandler(RoutedEvent routedEvent, PanelType panel)
		{
			AddHandler(routedEvent, new RoutedEventHandler((s, e) =>
			{
				if (m_mediator != null)
				{
					// No parameter is passed, unlike the program list panel, which passes the
					// selected programme.
					m_mediator.Transit(this, panel, null);
					e.Handled = true;
				}
			}));
		}

		#region IViewPanel

		/// <summary>
		/// Stores the mediator used by the list keys; passing null disables them again.
		/// </summary>
		public void SetMediator(ITransitionMediator mediator)
		{
			m_mediator = mediator;
		}

		public void Show()
		{
			Visibility = Visibility.Visible;
			// Focus is taken on show so that keyboard input starts in this panel.
			Focus();
		}

		public void Hide()
		{
			Visibility = Visibility.Collapsed;
		}

		public void AddVideoScreen(WindowsFormsHost host)
		{
			// Any host already in the presenter is replaced.
			ctlVideoPresenter.Content = host;
		}

		public WindowsFormsHost RemoveVideoScreen()
		{
			// Returns null if the presenter holds no host, and empties the presenter either way.
			WindowsFormsHost host = ctlVideoPresenter.Content as WindowsFormsHost;
			ctlVideoPresenter.Content = null;
			return host;
		}

		#endregion

		private void ctlVideoPresenter_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Unlike the program list panel, this panel reports its size changes. With no
			// subscriber, nothing is raised.
			VideoSizeChanged?.Invoke(this, e);
		}
	}
}
