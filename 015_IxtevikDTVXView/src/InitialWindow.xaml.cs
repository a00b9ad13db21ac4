/*
 * Runs a window whose message hook handles system messages for the application and forwards the
 * remaining input to the current viewer. Activating this window passes activation and keyboard
 * focus on to that viewer. Once loaded, the window registers for device-interface notifications,
 * raising CaptureDeviceChanged on capture-class arrival or removal, and for console display-state
 * changes. When AppConfig.IsPelvitiaDest is set, it also manages a shutdown block reason and sends
 * the main view model to the task tray when the display turns off. The block reason text follows
 * the main view model's BlockReasonMessageID through mainWindowViewModel_PropertyChanged, which
 * marshals the update onto the UI thread.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.ComponentModel;

using Ixtevik.Common.Win32API;
using Ixtevik.Tracer;
using Ixtevik.DTV_X.Config;
using Ixtevik.DTV_X.View.RemoconKeyboard;
using Ixtevik.DTV_X.View;
using Ixtevik.DTV_X.View.Dialog;
using Ixtevik.DTV_X.ViewModel;

using Ixtevik.Common;

namespace Ixtevik.DTV_X.View
{
	public partial class InitialWindow : Window
	{
		#region メンバ
		private static IntPtr m_notificationHandle;

		/// <summary>
		/// Device class that the notifications are registered for and that OnDeviceChange filters
		/// on.
		/// </summary>
		private static readonly Guid KSCATEGORY_CAPTURE = new Guid("65E8773D-8F56-11D0-A3B9-00A0C9223196");
		public event EventHandler CaptureDeviceChanged;

		/// <summary>
		/// Null or empty means WM_QUERYENDSESSION creates no block reason; it is set from
		/// BlockReasonMessageID changes.
		/// </summary>
		private string ShutdownBlockReasonMessage { get; set; }
		#endregion

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public InitialWindow()
		{
			this.InitializeComponent();

		}

		#region イベント（ウィンドウメッセージ）
		
		/// <summary>
		///  window load ハンドラ
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			AppTrace.Info("InitialWindow Loaded", "[V:Initialize]");
			AddHookWindowMessage();
		}

		/// <summary>
		///  Activated ハンドラ
		/// </summary>
		private void Window_Activated(object sender, EventArgs e)
		{
			// With no viewer yet, only a warning is logged and focus stays here.
			BaseViewer viewer = (System.Windows.Application.Current as App).CurrentViewer;
			if (viewer == null)
			{
				AppTrace.Warn("CurrentViewer is null. InitialWindow couldn't activate BaseViewer", "[V:InitialWindow]");
				return;
			}

			viewer.Activate();
			viewer.Focus();
			Keyboard.Focus(viewer);
		}
		#endregion


		/// <summary>
		///  キャプチャデバイス変更通知の登録
		/// </summary>
		private void RegisterCaptureDeviceNotification(IntPtr windowHandle)
		{
			Win32API.DEV_BROADCAST_DEVICEINTERFACE dbd = new Win32API.DEV_BROADCAST_DEVICEINTERFACE();
			dbd.dbcc_devicetype = (uint)Win32API.DBT.DBT_DEVICETYPE.DBT_DEVTYP_DEVICEINTERFACE;
			dbd.dbcc_reserved = 0;
			dbd.dbcc_classguid = KSCATEGORY_CAPTURE;
			// dbcc_size must hold the marshalled size of the structure before it is copied into
			// the unmanaged buffer passed to RegisterDeviceNotification.
			dbd.dbcc_size = Marshal.SizeOf(dbd);
			IntPtr buffer = Marshal.AllocHGlobal(dbd.dbcc_size);
			Marshal.StructureToPtr(dbd, buffer, true);
			m_notificationHandle = Win32API.RegisterDeviceNotification(windowHandle, buffer, (int)Win32API.DEVICE_NOTIFY.DEVICE_NOTIFY_WINDOW_HANDLE);
		}

		/// <summary>
		///　デバイス変更通知ハンドラ
		/// </summary>
		private void OnDeviceChange(IntPtr wParam, IntPtr lParam)
		{
			// Only arrival and removal are handled and other codes are ignored; the event fires
			// only when both the device type and the class GUID match.
			switch ((Win32API.DBT)wParam.ToInt64())
			{
				case Win32API.DBT.DBT_DEVICEREMOVECOMPLETE:
				case Win32API.DBT.DBT_DEVICEARRIVAL:
					#region キャプチャデバイス
					Win32API.DEV_BROADCAST_DEVICEINTERFACE deviceInfo = (Win32API.DEV_BROADCAST_DEVICEINTERFACE)Marshal.PtrToStructure(lParam, typeof(Win32API.DEV_BROADCAST_DEVICEINTERFACE));
					{
						if (deviceInfo.dbcc_devicetype != (uint)Win32API.DBT.DBT_DEVICETYPE.DBT_DEVTYP_DEVICEINTERFACE)
						{
							return;
						}
						if (deviceInfo.dbcc_classguid != KSCATEGORY_CAPTURE)
						{
							return;
						}
						if (CaptureDeviceChanged != null)
						{
							CaptureDeviceChanged(this, new EventArgs());
						}
					}
					#endregion
					return;
			}
		}

		/// <summary>
		/// WinMessageハンドラ
		/// </summary>
		private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			handled = false;

			// Device changes are decoded only while something subscribes to CaptureDeviceChanged.
			if (msg == Win32API.WM_DEVICECHANGE)
			{
				if (CaptureDeviceChanged != null)
				{
					OnDeviceChange(wParam, lParam);
				}
			}

			// Shutdown and display-power handling runs only when AppConfig.IsPelvitiaDest is set.
			if (AppConfig.IsPelvitiaDest)
			{
				// The cases below only break, so these messages still reach the viewer checks that
				// follow and are not marked handled here.
				IntPtr windowHandle = new WindowInteropHelper(this).Handle;

				switch (msg)
				{
					case Win32API.WM_QUERYENDSESSION:
						Title = AppConfig.AppName;
						if(!string.IsNullOrEmpty(ShutdownBlockReasonMessage))
						{
							Win32API.ShutdownBlockReasonCreate(windowHandle, ShutdownBlockReasonMessage);
							AppTrace.Debug(string.Format("[INFO] ShutdownBlockReasonCreate({0})", ShutdownBlockReasonMessage), "[V:InitialWindow]");
						}
						AppTrace.Debug(string.Format("[INFO] Received WM_QUERYENDSESSION({0}), Title:{1}", (int)wParam, Title), "[V:InitialWindow]");
						break;

					case Win32API.WM_ENDSESSION:
						// wParam 0 means the session is not ending after all, so the title and the
						// block reason are cleared again.
						if ((int)wParam == 0)
						{
							Title = string.Empty;
							Win32API.ShutdownBlockReasonDestroy(windowHandle);
							AppTrace.Debug(string.Format("[INFO] Received WM_ENDSESSION({0}), Title:{1}", (int)wParam, Title), "[V:InitialWindow]");
						}
						break;
					case Win32API.WM_POWERBROADCAST:
						AppTrace.Debug(string.Format("[INFO] Received WM_POWERBROADCAST"), "[V:InitialWindow]");
						if (lParam == IntPtr.Zero)
						{
							break;
						}
						Win32API.POWERBROADCAST_SETTING powerSetting = ((Win32API.POWERBROADCAST_SETTING)Marshal.PtrToStructure(lParam, typeof(Win32API.POWERBROADCAST_SETTING)));
						// The display-state payload is one 32-bit value, and Data 0 means the
						// display is off, which sends the main view model to the task tray with
						// false.
						if (powerSetting.DataLength == Marshal.SizeOf(typeof(Int32)))
						{
							if (powerSetting.PowerSetting == Win32API.GUID_CONSOLE_DISPLAY_STATE)
							{
								if (powerSetting.Data == 0)
								{
									AppTrace.Debug(string.Format("[INFO] The display is off."), "[V:InitialWindow]");
									MainWindowViewModel viewModel = (System.Windows.Application.Current as App).MainWindow.DataContext as MainWindowViewModel;
									if (viewModel != null)
									{
										viewModel.GoToTaskTray(false);
									}
								}
							}
						}
						break;
				}
			}


			var viewer = (System.Windows.Application.Current as App).CurrentViewer;
			// Without a viewer, no further message, including remote-control input, is handled
			// here.
			if (viewer == null)
			{
				AppTrace.Warn("CurrentViewer is null. InitialWindow.WndProc couldn't handle message", "[V:InitialWindow]");

				return System.IntPtr.Zero;
			}

			// Alt+F4 arrives as WM_SYSKEYDOWN with VK_F4; marking it handled keeps it from closing
			// the window.
			if (msg == Win32API.WM_SYSKEYDOWN)
			{
				if (((System.IntPtr)wParam).ToInt64() == Win32API.VK_F4)
				{
					handled = true;
					return IntPtr.Zero;
				}
			}

			RcKbdManager manager = RcKbdManager.GetInstance();
			// Messages that the remote-control keyboard manager accepts are re-sent synchronously
			// to the loaded viewer's window handle and then marked handled.
			if ((manager != null) && (RemoconResult.S_OK == manager.ProcessMessage(msg, wParam, lParam, this)) && viewer.IsLoaded)
			{
				System.IntPtr windowHandle = new WindowInteropHelper(viewer).Handle;
				Win32API.SendMessage(windowHandle, (uint)msg, wParam, lParam);
				handled = true;
				return IntPtr.Zero;
			}

			return IntPtr.Zero;
		}

		/// <summary>
		/// フックウィンドウメッセージ 追加
		/// </summary>
		private void AddHookWindowMessage()
		{
			IntPtr hwnd = (new WindowInteropHelper(this)).Handle;
			RegisterCaptureDeviceNotification(hwnd);
			// ディスプレイの表示状態の変化 (WM_POWERBROADCAST) を受ける
			Guid displayState = Win32API.GUID_CONSOLE_DISPLAY_STATE;
			// Registering for the display-state power setting is what produces the
			// WM_POWERBROADCAST messages handled in WndProc.
			Win32API.RegisterPowerSettingNotification(hwnd, ref displayState, (int)Win32API.DEVICE_NOTIFY.DEVICE_NOTIFY_WINDOW_HANDLE);
			HwndSource source = HwndSource.FromHwnd(hwnd);
			source.AddHook(new HwndSourceHook(WndProc));
		}

		/// <summary>
		/// ViewModelのプロパティが変更されたイベント
		/// </summary>
		public void mainWindowViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The work is queued on the application dispatcher, so the window handle and Win32
			// calls run on the UI thread whichever thread raised the event.
			if (e.PropertyName == "BlockReasonMessageID")
			{
				AppTrace.Debug("[Enter] mainWindowViewModel_PropertyChanged, PropetyName:BlockReasonMessageID", "[View][Event]");
				Action method = null;

				System.Windows.Threading.Dispatcher uiThread = System.Windows.Application.Current.Dispatcher;
				if (method == null)
				{
					method = () =>
					{
						AppTrace.Info("[Enter] mainWindowViewModel_PropertyChanged(Main thread)", "[ViewModel_] [Event]");
						try
						{

							IntPtr windowHandle = new WindowInteropHelper(this).Handle;
							MainWindowViewModel viewModel = (System.Windows.Application.Current as App).MainWindow.DataContext as MainWindowViewModel;
							if (viewModel != null)
							{
								MessageID blockReasonMessageID = viewModel.BlockReasonMessageID;
								// NONE clears the stored text and destroys the reason; any other
								// ID is turned into text by DialogManager and set as the reason,
								// which WM_QUERYENDSESSION also reuses.
								if (blockReasonMessageID == MessageID.NONE)
								{
									ShutdownBlockReasonMessage = string.Empty;
									Win32API.ShutdownBlockReasonDestroy(windowHandle);
								}
								else
								{
									ShutdownBlockReasonMessage = DialogManager.GetInstance().GetDialogMessage(blockReasonMessageID, null);
									Win32API.ShutdownBlockReasonCreate(windowHandle, ShutdownBlockReasonMessage);
								}
							}
						}
						catch (Exception e2)
						{
							AppTrace.Error(string.Format("Exception:{0}", e2.ToString()), "[ViewModel_] [Event]");
						}
						AppTrace.Info("[Exit] mainWindowViewModel_PropertyChanged(Main thread), ShutdownBlockReasonMessage:" + this.ShutdownBlockReasonMessage, "[ViewModel_] [Event]");
					};
				}
				uiThread.BeginInvoke(method);

				AppTrace.Debug("[Exit] mainWindowViewModel_PropertyChanged", "[View][Event]");
			}
		}
	}
}
