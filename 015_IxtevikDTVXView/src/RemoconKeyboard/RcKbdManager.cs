/*
 * Translates Win32 key messages into STVCommand routed events through three lookup tables. Two
 * tables are keyed by virtual-key code (key-down and key-up), and one by the APPCOMMAND number of
 * WM_APPCOMMAND. Remote-control keys arrive as a message registered by name, and its lParam picks
 * the key-down or key-up table. ProcessMessage finds the event and raises it either on the current
 * panel (for the viewer window) or on the window that passed the message, and its result code
 * tells the caller whether the message was recognised. Everyone shares one instance through
 * GetInstance, and its CurrentElement decides where viewer input goes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using Ixtevik.Common.Win32API;

namespace Ixtevik.DTV_X.View.RemoconKeyboard
{
	/// <summary>
	/// リモコン・キーボードのキーのウィンドウメッセージを、リモコン用画面の入力 (STVCommand のルーティングイベント) にする。
	/// 視聴画面 (BaseViewer) から渡されたメッセージは、今のパネル (CurrentElement) にイベントを出す。
	/// 他のウィンドウ (メニュー・ダイアログなど) から渡されたメッセージは、そのウィンドウにイベントを出す (視聴画面にも要るキーは呼び出し元が送り直す)
	/// </summary>
	public class RcKbdManager
	{
		/// <summary>
		/// Key-up and app-command message numbers, plus the mask for the device flags held in the
		/// top four bits of the APPCOMMAND word.
		/// </summary>
		private const int WM_KEYUP = 0x0101;
		private const int WM_APPCOMMAND = 0x0319;
		private const int FAPPCOMMAND_MASK = 0xF000;

		/// <summary>リモコンのキーを送るメッセージの名前 (RegisterWindowMessage)</summary>
		private const string CUSTOM_MESSAGE_NAME = "IxtevikDTVX_RemoconKey";

		/// <summary>
		/// Created together with the type. The constructor is private, so every caller shares this
		/// instance and its CurrentElement.
		/// </summary>
		private static readonly RcKbdManager s_instance = new RcKbdManager();

		/// <summary>キー (仮想キーコード) を押したときのイベント</summary>
		private static readonly Dictionary<int, RoutedEvent> s_keyDownEvents = new Dictionary<int, RoutedEvent>
		{
			{ 0x0D, STVCommand.EnterCommandInput },			// VK_RETURN
			{ 0x08, STVCommand.BackCommandInput },			// VK_BACK
			{ 0x1B, STVCommand.BackCommandInput },			// VK_ESCAPE
			{ 0x26, STVCommand.UpCommandInput },			// VK_UP
			{ 0x28, STVCommand.DownCommandInput },			// VK_DOWN
			{ 0x25, STVCommand.LeftCommandInput },			// VK_LEFT
			{ 0x27, STVCommand.RightCommandInput },			// VK_RIGHT
			{ 0x21, STVCommand.ChannelUpCommandInput },		// VK_PRIOR
			{ 0x22, STVCommand.ChannelDownCommandInput },	// VK_NEXT
			{ 0x30, STVCommand.Num0CommandInput },
			{ 0x31, STVCommand.Num1CommandInput },
			{ 0x32, STVCommand.Num2CommandInput },
			{ 0x33, STVCommand.Num3CommandInput },
			{ 0x34, STVCommand.Num4CommandInput },
			{ 0x35, STVCommand.Num5CommandInput },
			{ 0x36, STVCommand.Num6CommandInput },
			{ 0x37, STVCommand.Num7CommandInput },
			{ 0x38, STVCommand.Num8CommandInput },
			{ 0x39, STVCommand.Num9CommandInput },
			{ 0x60, STVCommand.Num0CommandInput },			// VK_NUMPAD0
			{ 0x61, STVCommand.Num1CommandInput },
			{ 0x62, STVCommand.Num2CommandInput },
			{ 0x63, STVCommand.Num3CommandInput },
			{ 0x64, STVCommand.Num4CommandInput },
			{ 0x65, STVCommand.Num5CommandInput },
			{ 0x66, STVCommand.Num6CommandInput },
			{ 0x67, STVCommand.Num7CommandInput },
			{ 0x68, STVCommand.Num8CommandInput },
			{ 0x69, STVCommand.Num9CommandInput },
			{ 0xAD, STVCommand.MuteCommandInput },			// VK_VOLUME_MUTE
			{ 0xAE, STVCommand.VolumeDownCommandInput },	// VK_VOLUME_DOWN
			{ 0xAF, STVCommand.VolumeUpCommandInput },		// VK_VOLUME_UP
			{ 0xB0, STVCommand.SkipForwardCommandInput },	// VK_MEDIA_NEXT_TRACK
			{ 0xB1, STVCommand.SkipBackwardCommandInput },	// VK_MEDIA_PREV_TRACK
			{ 0xB2, STVCommand.StopCommandInput },			// VK_MEDIA_STOP
			{ 0xB3, STVCommand.PauseCommandInput },			// VK_MEDIA_PLAY_PAUSE
			{ 0x24, STVCommand.HeadCommandInput },			// VK_HOME
			{ 0x23, STVCommand.TailCommandInput },			// VK_END
			{ 0xBC, STVCommand.BackChapterCommandInput },	// VK_OEM_COMMA
			{ 0xBE, STVCommand.NextChapterCommandInput },	// VK_OEM_PERIOD
			{ 0x2E, STVCommand.ClearCommandInput },			// VK_DELETE
			{ 0xFB, STVCommand.ZoomCommandInput },			// VK_ZOOM
			// キーボードの F キー (F10 はシステムが使う)
			{ 0x70, STVCommand.KbdChannelInfoCommandInput },		// VK_F1
			{ 0x71, STVCommand.KbdProgramScheduleCommandInput },	// VK_F2
			{ 0x72, STVCommand.KbdReservationListCommandInput },	// VK_F3
			{ 0x73, STVCommand.KbdRecordedListCommandInput },		// VK_F4
			{ 0x74, STVCommand.BlueCommandInput },			// VK_F5
			{ 0x75, STVCommand.RedCommandInput },			// VK_F6
			{ 0x76, STVCommand.GreenCommandInput },			// VK_F7
			{ 0x77, STVCommand.YellowCommandInput },		// VK_F8
			{ 0x78, STVCommand.KbdMenuCommandInput },		// VK_F9
			{ 0x7A, STVCommand.SwitchViewerCommandInput },	// VK_F11
			{ 0x7B, STVCommand.ThreeDigitsCommandInput },	// VK_F12
			// リモコンだけにあるキー (F13～F24)
			{ 0x7C, STVCommand.Num10CommandInput },			// VK_F13
			{ 0x7D, STVCommand.Num11CommandInput },			// VK_F14
			{ 0x7E, STVCommand.Num12CommandInput },			// VK_F15
			{ 0x7F, STVCommand.RecordedListCommandInput },	// VK_F16
			{ 0x80, STVCommand.ReservationListCommandInput },	// VK_F17
			{ 0x81, STVCommand.ProgramScheduleCommandInput },	// VK_F18
			{ 0x82, STVCommand.MenuCommandInput },			// VK_F19
			{ 0x83, STVCommand.ChannelInfoCommandInput },	// VK_F20
			{ 0x84, STVCommand.MoreCommandInput },			// VK_F21
			{ 0x85, STVCommand.SubAudioCommandInput },		// VK_F22
			{ 0x86, STVCommand.DisplayCommandInput },		// VK_F23
			{ 0x87, STVCommand.ClosedCaptioningCommandInput },	// VK_F24
		};

		/// <summary>キーを離したときのイベント</summary>
		private static readonly Dictionary<int, RoutedEvent> s_keyUpEvents = new Dictionary<int, RoutedEvent>
		{
			{ 0x0D, STVCommand.EnterKeyupCommandInput },
			{ 0x08, STVCommand.BackKeyupCommandInput },
			{ 0x1B, STVCommand.BackKeyupCommandInput },
			{ 0x26, STVCommand.UpKeyupCommandInput },
			{ 0x28, STVCommand.DownKeyupCommandInput },
			{ 0x25, STVCommand.LeftKeyupCommandInput },
			{ 0x27, STVCommand.RightKeyupCommandInput },
			{ 0x30, STVCommand.Num0KeyupCommandInput },
			{ 0x31, STVCommand.Num1KeyupCommandInput },
			{ 0x32, STVCommand.Num2KeyupCommandInput },
			{ 0x33, STVCommand.Num3KeyupCommandInput },
			{ 0x34, STVCommand.Num4KeyupCommandInput },
			{ 0x35, STVCommand.Num5KeyupCommandInput },
			{ 0x36, STVCommand.Num6KeyupCommandInput },
			{ 0x37, STVCommand.Num7KeyupCommandInput },
			{ 0x38, STVCommand.Num8KeyupCommandInput },
			{ 0x39, STVCommand.Num9KeyupCommandInput },
			{ 0x60, STVCommand.Num0KeyupCommandInput },
			{ 0x61, STVCommand.Num1KeyupCommandInput },
			{ 0x62, STVCommand.Num2KeyupCommandInput },
			{ 0x63, STVCommand.Num3KeyupCommandInput },
			{ 0x64, STVCommand.Num4KeyupCommandInput },
			{ 0x65, STVCommand.Num5KeyupCommandInput },
			{ 0x66, STVCommand.Num6KeyupCommandInput },
			{ 0x67, STVCommand.Num7KeyupCommandInput },
			{ 0x68, STVCommand.Num8KeyupCommandInput },
			{ 0x69, STVCommand.Num9KeyupCommandInput },
			{ 0x74, STVCommand.BlueKeyupCommandInput },
			{ 0x75, STVCommand.RedKeyupCommandInput },
			{ 0x76, STVCommand.GreenKeyupCommandInput },
			{ 0x77, STVCommand.YellowKeyupCommandInput },
			{ 0x7C, STVCommand.Num10KeyupCommandInput },
			{ 0x7D, STVCommand.Num11KeyupCommandInput },
			{ 0x7E, STVCommand.Num12KeyupCommandInput },
		};

		/// <summary>WM_APPCOMMAND のコマンド (APPCOMMAND_*) のイベント</summary>
		private static readonly Dictionary<int, RoutedEvent> s_appCommandEvents = new Dictionary<int, RoutedEvent>
		{
			{ 1, STVCommand.BackCommandInput },				// APPCOMMAND_BROWSER_BACKWARD
			{ 8, STVCommand.MuteCommandInput },				// APPCOMMAND_VOLUME_MUTE
			{ 9, STVCommand.VolumeDownCommandInput },		// APPCOMMAND_VOLUME_DOWN
			{ 10, STVCommand.VolumeUpCommandInput },		// APPCOMMAND_VOLUME_UP
			{ 11, STVCommand.SkipForwardCommandInput },		// APPCOMMAND_MEDIA_NEXTTRACK
			{ 12, STVCommand.SkipBackwardCommandInput },	// APPCOMMAND_MEDIA_PREVIOUSTRACK
			{ 13, STVCommand.StopCommandInput },			// APPCOMMAND_MEDIA_STOP
			{ 14, STVCommand.PauseCommandInput },			// APPCOMMAND_MEDIA_PLAY_PAUSE
			{ 46, STVCommand.PlayCommandInput },			// APPCOMMAND_MEDIA_PLAY
			{ 47, STVCommand.PauseCommandInput },			// APPCOMMAND_MEDIA_PAUSE
			{ 48, STVCommand.RecordCommandInput },			// APPCOMMAND_MEDIA_RECORD
			{ 49, STVCommand.FastForwardCommandInput },		// APPCOMMAND_MEDIA_FAST_FORWARD
			{ 50, STVCommand.RewindCommandInput },			// APPCOMMAND_MEDIA_REWIND
			{ 51, STVCommand.ChannelUpCommandInput },		// APPCOMMAND_MEDIA_CHANNEL_UP
			{ 52, STVCommand.ChannelDownCommandInput },		// APPCOMMAND_MEDIA_CHANNEL_DOWN
		};

		/// <summary>
		/// RegisterWindowMessage returns the same id for the same name in every process of the
		/// session. This lets another process post remote keys using the shared CustomMessageId.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		private static extern int RegisterWindowMessage(string lpString);

		/// <summary>
		/// リモコンのキーを送るメッセージ (wParam が仮想キーコード、lParam が 0 なら押した、1 なら離した)
		/// </summary>
		public static readonly int CustomMessageId = RegisterWindowMessage(CUSTOM_MESSAGE_NAME);

		/// <summary>
		/// The only way to reach the shared instance.
		/// </summary>
		public static RcKbdManager GetInstance()
		{
			return s_instance;
		}

		private RcKbdManager()
		{
		}

		/// <summary>入力を受ける要素 (リモコン用画面の今のパネル)</summary>
		public IInputElement CurrentElement { get; set; }

		/// <summary>
		/// リモコン・キーボードのキーのメッセージなら、イベントを出して S_OK。それ以外は S_MESSAGE_IS_NOT_PROCESSED
		/// </summary>
		public int ProcessMessage(int msg, IntPtr wParam, IntPtr lParam, Window window)
		{
			// Returns S_MESSAGE_IS_NOT_PROCESSED for any message or key that has no table entry,
			// so the caller can hand it to its normal handling.
			RoutedEvent routedEvent = GetRoutedEvent(msg, wParam, lParam);
			if (routedEvent == null)
			{
				return RemoconResult.S_MESSAGE_IS_NOT_PROCESSED;
			}
			// Viewer messages go to the current panel, or to the viewer window itself when no
			// panel is set. Any other window receives its own events even when CurrentElement is
			// set.
			IInputElement target = (window is BaseViewer) ? (CurrentElement ?? window) : window;
			// The target is also the source of the event. S_OK is returned whether or not any
			// handler marks the event as handled.
			target.RaiseEvent(new RoutedEventArgs(routedEvent, target));
			return RemoconResult.S_OK;
		}

		private static RoutedEvent GetRoutedEvent(int msg, IntPtr wParam, IntPtr lParam)
		{
			RoutedEvent routedEvent;
			// wParam holds the virtual-key code for both key messages and the custom message. It
			// is narrowed through Int64 so the same code works in 32-bit and 64-bit processes.
			int key = (int)wParam.ToInt64();
			// Checked before the key-down table, which maps F4 to the recorded-list command, so
			// Alt+F4 never turns into that event.
			if (msg == Win32API.WM_SYSKEYDOWN && key == Win32API.VK_F4)
			{
				// Alt+F4 はウィンドウを閉じるキーのまま
				return null;
			}
			if (msg == Win32API.WM_KEYDOWN || msg == Win32API.WM_SYSKEYDOWN)
			{
				// System key-down uses the same table as plain key-down. In that table Backspace
				// and Escape raise the same back event, and top-row and numpad digits raise the
				// same digit events.
				return s_keyDownEvents.TryGetValue(key, out routedEvent) ? routedEvent : null;
			}
			// The key-up table is a subset of the key-down table. Only Enter, Backspace, Escape,
			// the arrows, the digits, F5 to F8 and F13 to F15 raise release events; other releases
			// return null.
			if (msg == WM_KEYUP)
			{
				return s_keyUpEvents.TryGetValue(key, out routedEvent) ? routedEvent : null;
			}
			if (msg == WM_APPCOMMAND)
			{
				// The command sits in the high word of lParam, with device flags in its top four
				// bits. Masking those off leaves the APPCOMMAND number, e.g. a high word of 0x800A
				// gives 10, which is volume up.
				int command = (int)((lParam.ToInt64() >> 16) & 0xFFFF) & ~FAPPCOMMAND_MASK;
				return s_appCommandEvents.TryGetValue(command, out routedEvent) ? routedEvent : null;
			}
			if (msg == CustomMessageId)
			{
				// Remote keys use the same virtual-key codes as the keyboard, so they share the
				// key tables. lParam zero means a press, and any other value means a release.
				Dictionary<int, RoutedEvent> events = lParam == IntPtr.Zero ? s_keyDownEvents : s_keyUpEvents;
				return events.TryGetValue(key, out routedEvent) ? routedEvent : null;
			}
			// Any other message raises nothing.
			return null;
		}
	}
}
