/*
 * Collects up to three channel digits from key messages that the main window forwards, shows them
 * padded with dashes, and selects that channel when Enter is pressed or when a DispatcherTimer
 * runs out. The timer is restarted on every digit. Selection goes through SelectChannelFunc when
 * it is set; otherwise SelectChannelOfTab looks the number up in the service list of the tab's
 * current broadcast type. Selection, Enter, Escape and Backspace all end in CloseDialog, which
 * stops the timer before the window closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using Ixtevik.DigitalTV;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.View.RemoconKeyboard;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.View.Dialog
{
    /// <summary>
    /// 3桁のチャンネル番号の入力ダイアログ
    /// メインウインドウが受けた数字キーのメッセージを受け取って番号を表示し、最後の入力から待ち時間が過ぎるか
    /// 決定キーで、その番号のチャンネルを選ぶ (選局関数があればそれに番号を渡す)。
    /// </summary>
    public partial class ChannelSelectDialog : Window
    {
        /// <summary>
        /// Category tag passed to AppTrace with the line that logs each selection.
        /// </summary>
        private const string CATEGORY = "[V:ChannelSelect]";

        /// <summary>
        /// Top-row digit keys (0x30 to 0x39) and numpad digit keys (0x60 to 0x69) are two separate
        /// ranges, and both are turned into the digits 0 to 9.
        /// </summary>
        private const int WM_KEYDOWN = 0x0100;
        private const int VK_RETURN = 0x0D;
        private const int VK_ESCAPE = 0x1B;
        private const int VK_BACK = 0x08;
        private const int VK_0 = 0x30;
        private const int VK_9 = 0x39;
        private const int VK_NUMPAD0 = 0x60;
        private const int VK_NUMPAD9 = 0x69;

        /// <summary>入力できる桁数</summary>
        private const int MaxDigits = 3;

        /// <summary>待ち時間の既定値 (ミリ秒)</summary>
        private const int DefaultWaitTime = 3000;

        /// <summary>
        /// Built with the default constructor, so it ticks on the dispatcher of the thread that
        /// creates the dialog. Only RestartTimer starts it, and a tick selects the channel.
        /// </summary>
        private readonly DispatcherTimer m_timer = new DispatcherTimer();
        /// <summary>
        /// Digits typed so far, either empty or one to three characters. It is kept as a string so
        /// leading zeros stay on screen, e.g. "07" is shown as "07-".
        /// </summary>
        private string m_digits = string.Empty;

        public ChannelSelectDialog()
        {
            InitializeComponent();
            // A tick goes straight to SelectChannel, which stops the timer and closes the dialog.
            m_timer.Tick += (sender, e) => SelectChannel();
            // Shows "---" before any digit has been typed.
            ShowDigits();
        }

        /// <summary>選局するタブ</summary>
        public TabViewModel TabView { get; set; }

        /// <summary>選局関数 (null: タブの今の放送波で、番号のチャンネルを選ぶ)</summary>
        public SelectChannelDele SelectChannelFunc { get; set; }

        /// <summary>最後の入力から選局までの待ち時間 (ミリ秒、0 以下は既定値)</summary>
        public int CustomWaitTime { get; set; }

        /// <summary>
        /// メインウインドウが受けたキーのメッセージを処理する (数字、決定、取り消し)。
        /// キーボードのキーを押したメッセージと、リモコンのキーを押したメッセージ (RcKbdManager.CustomMessageId、lParam が 0) を受ける
        /// </summary>
        public void ForwardWindowMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Starts as not handled, so any message that none of the branches below matches goes
            // on to the main window's other handling.
            handled = false;
            // Accepts a plain key-down, or the registered remote-control message only when lParam
            // is zero (a press). Remote key releases and all other messages are ignored.
            if (msg != WM_KEYDOWN && !(msg == RcKbdManager.CustomMessageId && lParam == IntPtr.Zero))
            {
                return;
            }

            int key = (int)wParam.ToInt64();
            if ((VK_0 <= key && key <= VK_9) || (VK_NUMPAD0 <= key && key <= VK_NUMPAD9))
            {
                // Numpad codes are above the top-row codes, so this comparison picks the right
                // base: 0x65 gives 5, and 0x35 also gives 5.
                int digit = (key >= VK_NUMPAD0) ? key - VK_NUMPAD0 : key - VK_0;
                // A fourth digit starts a new number instead of shifting the old one: after "123",
                // pressing 4 leaves "4", shown as "4--".
                m_digits = (m_digits.Length < MaxDigits) ? m_digits + digit : digit.ToString();
                ShowDigits();
                // Each digit restarts the wait, so the countdown always runs from the last key
                // pressed.
                RestartTimer();
                handled = true;
            }
            else if (key == VK_RETURN)
            {
                // Enter with no digits typed closes the dialog without selecting a channel.
                SelectChannel();
                handled = true;
            }
            else if (key == VK_ESCAPE || key == VK_BACK)
            {
                CloseDialog(null, null);
                handled = true;
            }
        }

        /// <summary>
        /// 選局せずに閉じる
        /// </summary>
        public void CloseDialog(object sender, RoutedEventArgs e)
        {
            m_timer.Stop();
            this.Close();
        }

        private void ShowDigits()
        {
            // Pads on the right up to MaxDigits, e.g. "12" is shown as "12-".
            txtChannelNumber.Text = m_digits.PadRight(MaxDigits, '-');
        }

        private void RestartTimer()
        {
            m_timer.Stop();
            // The interval is read again on each restart, so a change to CustomWaitTime takes
            // effect at the next digit. Zero or a negative value falls back to 3000 ms.
            m_timer.Interval = TimeSpan.FromMilliseconds(CustomWaitTime > 0 ? CustomWaitTime : DefaultWaitTime);
            m_timer.Start();
        }

        /// <summary>
        /// 入力した番号のチャンネルを選んで閉じる
        /// </summary>
        private void SelectChannel()
        {
            // Stopped first so the timer is idle whether this call came from a tick or from Enter.
            m_timer.Stop();
            if (m_digits.Length > 0)
            {
                // Cannot fail, because m_digits holds one to three decimal digits only; "007"
                // parses as 7.
                uint number = uint.Parse(m_digits);
                // The second argument to SelectChannelFunc is always 0 here. Whichever path runs,
                // the result code is only logged, and the dialog closes whatever it is.
                int result = (SelectChannelFunc != null) ? SelectChannelFunc(number, 0) : SelectChannelOfTab(number);
                AppTrace.Debug("SelectChannel : number = " + number + ", result = " + result, CATEGORY);
            }
            CloseDialog(null, null);
        }

        /// <summary>
        /// タブの今の放送波から、番号 (3桁番号) のチャンネルを選ぶ
        /// </summary>
        private int SelectChannelOfTab(uint number)
        {
            // Each failure returns a result code instead of throwing. A missing tab gives
            // APL_ERR_INVALID_STATE, a failed lookup passes the lower layer's code through, and an
            // unmatched number gives APL_ERR_NOT_FOUND.
            if (TabView == null)
            {
                return PixEnum.APL_ERR_INVALID_STATE;
            }
            ChannelInfo current;
            int result = TabView.GetChannelInfo(out current);
            if (!PixResult.IsSuccess(result) || current == null)
            {
                return result;
            }
            List<ChannelInfo> channels;
            // The list is fetched for the broadcast types of the channel now tuned, so a channel
            // with the same number on another broadcast type is not chosen.
            result = LayerManager.GetInstance().IProgram.GetServiceList(current.BroadcastTypes, out channels);
            if (!PixResult.IsSuccess(result) || channels == null)
            {
                return result;
            }
            // Takes the first service whose DigitalNumber equals the typed number.
            ChannelInfo channel = channels.Find(info => info.DigitalNumber == number);
            if (channel == null)
            {
                return PixEnum.APL_ERR_NOT_FOUND;
            }
            return TabView.SelectDirectChannel(channel.ChannelServiceId, HowToSkipChannelAtServiceSuspend.NotSkipChannel, true, false);
        }
    }
}
