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
	/// 他のウィンドウ (ダイアログなど) から渡されたメッセージは受け付けるだけで、呼び出し元が視聴画面に送り直す
	/// </summary>
	public class RcKbdManager
	{
		private const int WM_KEYUP = 0x0101;
		private const int WM_APPCOMMAND = 0x0319;
		private const int FAPPCOMMAND_MASK = 0xF000;

		/// <summary>リモコンのキーを送るメッセージの名前 (RegisterWindowMessage)</summary>
		private const string CUSTOM_MESSAGE_NAME = "IxtevikDTVX_RemoconKey";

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

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		private static extern int RegisterWindowMessage(string lpString);

		/// <summary>
		/// リモコンのキーを送るメッセージ (wParam が仮想キーコード、lParam が 0 なら押した、1 なら離した)
		/// </summary>
		public static readonly int CustomMessageId = RegisterWindowMessage(CUSTOM_MESSAGE_NAME);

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
		/// リモコン・キーボードのキーのメッセージなら S_OK (視聴画面からなら、今のパネルにイベントを出す)。それ以外は S_MESSAGE_IS_NOT_PROCESSED
		/// </summary>
		public int ProcessMessage(int msg, IntPtr wParam, IntPtr lParam, Window window)
		{
			RoutedEvent routedEvent = GetRoutedEvent(msg, wParam, lParam);
			if (routedEvent == null)
			{
				return RemoconResult.S_MESSAGE_IS_NOT_PROCESSED;
			}
			if (!(window is BaseViewer))
			{
				return RemoconResult.S_OK;
			}

			IInputElement target = CurrentElement ?? window;
			target.RaiseEvent(new RoutedEventArgs(routedEvent, target));
			return RemoconResult.S_OK;
		}

		private static RoutedEvent GetRoutedEvent(int msg, IntPtr wParam, IntPtr lParam)
		{
			RoutedEvent routedEvent;
			int key = (int)wParam.ToInt64();
			if (msg == Win32API.WM_KEYDOWN || msg == Win32API.WM_SYSKEYDOWN)
			{
				return s_keyDownEvents.TryGetValue(key, out routedEvent) ? routedEvent : null;
			}
			if (msg == WM_KEYUP)
			{
				return s_keyUpEvents.TryGetValue(key, out routedEvent) ? routedEvent : null;
			}
			if (msg == WM_APPCOMMAND)
			{
				int command = (int)((lParam.ToInt64() >> 16) & 0xFFFF) & ~FAPPCOMMAND_MASK;
				return s_appCommandEvents.TryGetValue(command, out routedEvent) ? routedEvent : null;
			}
			if (msg == CustomMessageId)
			{
				Dictionary<int, RoutedEvent> events = lParam == IntPtr.Zero ? s_keyDownEvents : s_keyUpEvents;
				return events.TryGetValue(key, out routedEvent) ? routedEvent : null;
			}
			return null;
		}
	}
}
