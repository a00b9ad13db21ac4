using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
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
		private ITransitionMediator m_mediator;

		public event SizeChangedEventHandler VideoSizeChanged;

		public RemoconViewer()
		{
			InitializeComponent();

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

			AddHandler(STVCommand.VolumeUpCommandInput, new RoutedEventHandler((s, e) => { VolumeHandler.VolumeUp(MainWindowViewModel); e.Handled = true; }));
			AddHandler(STVCommand.VolumeDownCommandInput, new RoutedEventHandler((s, e) => { VolumeHandler.VolumeDown(MainWindowViewModel); e.Handled = true; }));
			AddHandler(STVCommand.MuteCommandInput, new RoutedEventHandler((s, e) => { VolumeHandler.ToggleMute(MainWindowViewModel); e.Handled = true; }));

			// 一覧のキー: そのパネルに移る
			AddTransitHandler(STVCommand.RecordedListCommandInput, PanelType.ContentsList);
			AddTransitHandler(STVCommand.KbdRecordedListCommandInput, PanelType.ContentsList);
			AddTransitHandler(STVCommand.ReservationListCommandInput, PanelType.ReservationList);
			AddTransitHandler(STVCommand.KbdReservationListCommandInput, PanelType.ReservationList);
			AddTransitHandler(STVCommand.ProgramScheduleCommandInput, PanelType.ProgramList);
			AddTransitHandler(STVCommand.KbdProgramScheduleCommandInput, PanelType.ProgramList);
		}

		private TabViewModel TabViewModel
		{
			get { return DataContext as TabViewModel; }
		}

		private MainWindowViewModel MainWindowViewModel
		{
			get { return TabViewModel != null ? TabViewModel.MainWindowViewModel : null; }
		}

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

		private void AddTransitHandler(RoutedEvent routedEvent, PanelType panel)
		{
			AddHandler(routedEvent, new RoutedEventHandler((s, e) =>
			{
				if (m_mediator != null)
				{
					m_mediator.Transit(this, panel, null);
					e.Handled = true;
				}
			}));
		}

		#region IViewPanel

		public void SetMediator(ITransitionMediator mediator)
		{
			m_mediator = mediator;
		}

		public void Show()
		{
			Visibility = Visibility.Visible;
			Focus();
		}

		public void Hide()
		{
			Visibility = Visibility.Collapsed;
		}

		public void AddVideoScreen(WindowsFormsHost host)
		{
			ctlVideoPresenter.Content = host;
		}

		public WindowsFormsHost RemoveVideoScreen()
		{
			WindowsFormsHost host = ctlVideoPresenter.Content as WindowsFormsHost;
			ctlVideoPresenter.Content = null;
			return host;
		}

		#endregion

		private void ctlVideoPresenter_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			VideoSizeChanged?.Invoke(this, e);
		}
	}
}
