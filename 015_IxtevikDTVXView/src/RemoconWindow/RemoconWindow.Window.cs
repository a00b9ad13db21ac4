/*
 * Hosts the remote-control panels in a presenter whose content follows the
 * PanelTransitionController's CurrentPanel, kept in step through its PropertyChanged event. Window
 * mode requests arrive in Window_ShowWindowChanged, which moves to the UI thread if needed. Some
 * modes open other windows, close or shut down; the rest switch panel and then start preview or
 * file play. The video host is registered with the base viewer and the controller, and clicks on
 * it give keyboard focus back to the current panel. Remote and keyboard window messages go first
 * to the channel selection dialog, then to RcKbdManager. Closing only hides the window.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using wForms = System.Windows.Forms;
using Ixtevik.DTV_X.View.Dialog;
using Ixtevik.DTV_X.View.RemoconKeyboard;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.View.RemoconWindow
{
	/// <summary>
	/// リモコン用画面: 視聴・一覧・詳細などのパネルを PanelTransitionController で切り替えて出す
	/// </summary>
	public partial class RemoconWindow : BaseViewer
	{
		private const string CATEGORY = "[V:RemoconWindow]";

		private readonly PanelTransitionController m_controller;

		static RemoconWindow()
		{
			// The default viewer type for this class becomes the remote viewer, and the overridden
			// setter below ignores writes, so the type stays fixed.
			ViewerTypeProperty.OverrideMetadata(typeof(RemoconWindow), new PropertyMetadata(App.ViewerType.RemoconViewer));
		}

		public RemoconWindow(MainWindowViewModel vm)
		{
			InitializeComponent();
			// The base class receives the root grid through m_gridRoot.
			m_gridRoot = grdRoot;
			DataContext = vm;
			// 出ている間は ViewModel も表示中 (隠れるとタスクトレイ)
			m_IsVisibleChangedHandlingMethod = (sender, e) => vm.IsVisible = (bool)e.NewValue;

			m_controller = new PanelTransitionController();
			m_controller.MainWindowViewModel = vm;
			// The starting panel is placed directly on the presenter, and later panel changes
			// arrive through this handler.
			m_controller.PropertyChanged += Controller_PropertyChanged;
			ctlPanelPresenter.Content = m_controller.CurrentPanel;
		}

		/// <summary>「リモコン用画面」で固定</summary>
		public override App.ViewerType ViewerType
		{
			get { return base.ViewerType; }
			set { }
		}

		public override PanelType GetCurrentPanelType()
		{
			return m_controller.CurrentPanelType;
		}

		public override void ShowPanelView(PanelType type)
		{
			Show();
			Activate();
			// Show and Activate run on every call, but the transition is skipped when the
			// requested panel is already current.
			if (type != m_controller.CurrentPanelType)
			{
				// 詳細パネルには視聴中の番組を渡す
				ContentMetadata watching = (type == PanelType.DetailInfo) ? m_controller.MainWindowViewModel.TabViewModel.ContentMetadata : null;
				m_controller.Transit(type, watching);
			}
		}

		public override void AddVideoScreen(WindowsFormsHost host)
		{
			base.AddVideoScreen(host);
			// The click is hooked on the hosted WinForms control itself. The base viewer gets the
			// host first, then the controller places it in the current panel.
			host.Child.MouseUp += VideoScreenView_MouseUp;
			m_controller.AddVideoScreen(host);
		}

		public override WindowsFormsHost RemoveVideoScreen()
		{
			WindowsFormsHost host = base.RemoveVideoScreen();
			if (host != null)
			{
				host.Child.MouseUp -= VideoScreenView_MouseUp;
			}
			// The host returned by the base is used only to unhook the click handler. The caller
			// receives the host taken from the controller.
			return m_controller.RemoveVideoScreen();
		}

		/// <summary>映像の大きさを 0 にしてパネルを移る (移った先で映像の大きさは戻る)</summary>
		public void SetVideoSizeZeroAndTransit(ITransitionMediator mediator, IViewPanel sender, PanelType nextPanel, object param = null)
		{
			SetZeroVideoAndCall(() => mediator.Transit(sender, nextPanel, param));
		}

		/// <summary>映像の大きさを 0 にして前のパネルに戻る</summary>
		public void SetVideoSizeZeroAndBack(ITransitionMediator mediator)
		{
			SetZeroVideoAndCall(() =>
			{
				// The delegate reports true after Back, whatever Back did.
				mediator.Back();
				return true;
			});
		}

		protected override void Window_ShowWindowChanged(object sender, ShowWindowChangedEventArgs e)
		{
			AppTrace.Debug("Enter Window_ShowWindowChanged(Remocon) : WindowMode = " + e.WindowMode, "[V:ViewModel_Event]");
			// A call from another thread is run again synchronously on the window's dispatcher,
			// and this call then returns.
			if (!CheckAccess())
			{
				Dispatcher.Invoke(new Action<object, ShowWindowChangedEventArgs>(Window_ShowWindowChanged), sender, e);
				return;
			}

			MainWindowViewModel vm = DataContext as MainWindowViewModel;
			switch (e.WindowMode)
			{
				// Modes that return here skip the fullscreen, visibility and playback steps below.
				// Only the panel modes and the default case fall through to them.
				case ShowWindowChangedEventArgs.ShowWindowMode.SwitchPreviewMode:
					// マウス用画面と同じく、コマンドで切り替える (選んだ画面の種類も残る)
					STVXCommands.SwitchViewerTypeCommand.Execute(null, this);
					return;
				case ShowWindowChangedEventArgs.ShowWindowMode.FirstPrefer:
					ShowFirstPreferWindow();
					return;
				case ShowWindowChangedEventArgs.ShowWindowMode.Prefer:
					PreferView preferView = CreatePreferView();
					preferView.Show();
					preferView.Activate();
					if (e.StartupPreferWorkspace != PreferWorkspace.None)
					{
						PreferViewModel.GetInstance().OpenWorkspace(e.StartupPreferWorkspace);
					}
					return;
				case ShowWindowChangedEventArgs.ShowWindowMode.TaskTray:
					Close();
					return;
				case ShowWindowChangedEventArgs.ShowWindowMode.FinishApp:
					CurrentApp.NeedStartRecordManageTool = e.LaunchRecordManageTool;
					Application.Current.Shutdown();
					return;
				case ShowWindowChangedEventArgs.ShowWindowMode.ContentsList:
					ShowPanelView(PanelType.ContentsList);
					break;
				case ShowWindowChangedEventArgs.ShowWindowMode.ReserveList:
					ShowPanelView(PanelType.ReservationList);
					break;
				case ShowWindowChangedEventArgs.ShowWindowMode.ProgramList:
					ShowPanelView(PanelType.ProgramList);
					break;
				default:
					ShowPanelView(PanelType.MainViewer);
					break;
			}

			if (e.IsFullscreen)
			{
				GoToMaximize();
			}
			if (vm == null)
			{
				return;
			}
			// If the view model is not visible, it is sent to the task tray and neither preview
			// nor playback starts.
			if (!vm.IsVisible)
			{
				vm.GoToTaskTray();
				return;
			}
			// Preview needs a preview parameter and online mode. Otherwise a file play parameter
			// is used when present, including when offline mode blocks the preview.
			if (e.PreviewParameter != null && !vm.IsOfflineMode)
			{
				vm.StartPreview(e.PreviewParameter.ChannelServiceId, e.PreviewParameter.SkipChannelAtServiceSuspend,
					e.PreviewParameter.IsAssignedServiceId, e.PreviewParameter.ChangeBroadcastingType);
			}
			else if (e.FilePlayParameter != null)
			{
				vm.StartPlay(e.FilePlayParameter.ContentId, e.FilePlayParameter.ResumePlay, e.FilePlayParameter.PlayType);
			}
		}

		/// <summary>リモコン・キーボードのキーは、3桁入力のチャンネル選択ダイアログが出ていればそこへ、ほかは今のパネルへ</summary>
		protected override IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			DialogManager.GetInstance().ForwardWindowMessageToChannelSelectDialog(hwnd, msg, wParam, lParam, ref handled);
			if (!handled)
			{
				// handled becomes true only when RcKbdManager returns S_OK. The message result is
				// zero in every case.
				handled = RcKbdManager.GetInstance().ProcessMessage(msg, wParam, lParam, this) == RemoconResult.S_OK;
			}
			return IntPtr.Zero;
		}

		/// <summary>映像をクリックしたら、キーを今のパネルが受けるようにする</summary>
		protected override void VideoScreenView_MouseUp(object sender, wForms.MouseEventArgs e)
		{
			if (m_controller.CurrentPanel != null)
			{
				m_controller.CurrentPanel.Focus();
			}
		}

		private void Controller_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "CurrentPanel")
			{
				// Changes to other properties are ignored.
				ctlPanelPresenter.Content = m_controller.CurrentPanel;
			}
		}

		private void SwitchViewerTypeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// Switches to the mouse viewer on the main viewer panel.
			SetVideoSizeZeroAndSwitchViewerType(App.ViewerType.MouseViewer, PanelType.MainViewer);
			e.Handled = true;
		}

		/// <summary>閉じるとタスクトレイに入る (アプリは終わらない)</summary>
		private void Window_Closing(object sender, CancelEventArgs e)
		{
			AppTrace.Info("リモコン用画面が閉じられようとしている", CATEGORY);
			MainWindowViewModel vm = DataContext as MainWindowViewModel;
			if (vm != null)
			{
				// The close is cancelled and the window hidden, so the same window object stays in
				// use. A TaskTray mode request also ends up here through Close.
				vm.CloseCommand.Execute(this);
			}
			e.Cancel = true;
			Hide();
		}
	}
}
