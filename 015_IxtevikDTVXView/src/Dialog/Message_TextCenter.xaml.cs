/*
 * Shows a message string in a topmost, non-modal window that closes when its view model says so or
 * when a timer runs out. With a DialogViewModel, changes to IsShowDialog drive the window: true
 * shows it and starts the auto-close timer from the view model's Timer, and false runs
 * CloseCommand once and then closes the window. When the timer expires, the view model case runs
 * CloseCommand and the plain-type case closes the window directly. isCloseCommandSent is shared
 * between those two paths. After loading, a window-message hook passes remote-control keyboard
 * messages on to the owner window.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.Tracer;
using Ixtevik.DTV_X.View.RemoconKeyboard;
using Ixtevik.Common.Win32API;

namespace Ixtevik.DTV_X.View.Dialog
{
    /// <summary>
    /// Message_TextCenter.xaml の相互作用ロジック
    /// </summary>
    public partial class Message_TextCenter : BaseDialog
    {
        /// <summary> Windowの状態 </summary>
        private delegate void WindowShowCloseDelegate();
        /// <summary> ViewModel </summary>
        private DialogViewModel dialogViewModel = null;
        /// <summary> 自動クローズタイマー </summary>
        private DispatcherTimer closeTiemr = null;
        /// <summary> CloseCommandが送信された </summary>
        private bool isCloseCommandSent = false;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">メッセージ</param>
        /// <param name="type">メッセージのタイプ</param>
        public Message_TextCenter(string message, DialogType type)
        {
            Topmost = true; // アプリケーションの実行中に画面が隠れないと
            // No view model exists in this form, so PropertyChanged is never subscribed and timer
            // expiry closes the window through CloseDialog.
            this.m_dialogType = type;
            this.Initialize(message);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">メッセージ</param>
        /// <param name="viewModel">ダイアログのViewModel</param>
        public Message_TextCenter(string message, DialogViewModel viewModel)
        {
            Topmost = true; // アプリケーションの実行中に画面が隠れないと
            // The view model must be stored before subscribing, because the handler reads
            // dialogViewModel on every notification.
            this.dialogViewModel = viewModel;
            this.m_dialogType = viewModel.DialogType;
            this.dialogViewModel.PropertyChanged += dialogViewModel_PropertyChanged;

            this.Initialize(message);
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="message">メッセージ</param>
        private void Initialize(string message)
        {
            InitializeComponent();
            // Must run after InitializeComponent, because the XAML-named element text is null
            // until then.
            this.text.Text = message;   // メッセージ内容
        }

        /// <summary>
        /// ViewModelのプロパティ変更通知
        /// </summary>
        /// <param name="sender">通知元</param>
        /// <param name="e">プロパティ変更通知ハンドラ</param>
        private void dialogViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // ダイアログ表示/非表示通知の場合
            if (e.PropertyName.Equals("IsShowDialog"))
            {
                AppTrace.Info("IsShowDialog:" + this.dialogViewModel.IsShowDialog.ToString(), "[V:Message]");

                if (this.dialogViewModel.IsShowDialog)
                {
                    // 非モーダル型ダイアログ表示
                    WindowShowCloseDelegate showDelegate = new WindowShowCloseDelegate(this.ShowNoModalDialog);

                    // 外部入力中継起動ダイアログ表示の時は、同期で表示を待つ
                    if (dialogViewModel.DialogType == DialogType.None_TextCenter_Invoke)
                    {
                        // For None_TextCenter_Invoke the caller waits until the window is shown: run
                        // inline when already on the UI thread, since a synchronous Invoke is only
                        // needed from another thread.
                        if (this.CheckAccess())
                        {
                            showDelegate();
                        }
                        else
                        {
                            // Dispatcher.Invoke blocks the notifying thread until
                            // ShowNoModalDialog, including Show, has returned.
                            this.Dispatcher.Invoke(showDelegate);
                        }
                    }
                    else
                    {
                        // Other dialog types are queued asynchronously, so the notifying thread
                        // continues before the window appears.
                        this.Dispatcher.BeginInvoke(showDelegate);
                    }
                }
                else
                {
                    // The flag stops CloseCommand from running a second time when timer expiry has
                    // already executed it.
                    if (!this.isCloseCommandSent && this.dialogViewModel.CloseCommand != null)
                    {
                        this.isCloseCommandSent = true;
                        this.dialogViewModel.CloseCommand.Execute(null);
                    }
                    // ダイアログクローズ
                    this.Dispatcher.BeginInvoke(new WindowShowCloseDelegate(this.CloseDialog));
                }
            }
        }

        /// <summary>
        /// 非モーダルダイアログ表示
        /// </summary>
        private void ShowNoModalDialog()
        {
            AppTrace.Debug("Enter : ShowNoModalDialog()", "[V:OKDialog]");
            // The timer starts before Show, and a Timer of TimeSpan.Zero leaves the dialog open
            // with no automatic close.
            this.SetCloseTimer(this.dialogViewModel.Timer);
            this.Show();
            AppTrace.Debug("Exit : ShowNoModalDialog()", "[V:OKDialog]");
        }

        /// <summary>
        /// クローズタイマーイベントハンドラ
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">eventArgs</param>
        private void CloseTimerExpire(object sender, EventArgs e)
        {
            AppTrace.Info("CloseTimerExpire", "[V:Message]");
            if (this.closeTiemr == null)
            {
                // 再生中のタイマーイベントキューに登録されているイベントを、実行する前に停止した場合、closeTimeが呼び出されてしまう。
                AppTrace.Info("Disposed CloseTimer", "[V:Message]");
                return;
            }
            // Stopping and clearing the field makes the timer fire only once, and it makes any
            // tick still queued return early at the null check above.
            this.closeTiemr.Stop();
            this.closeTiemr = null;
            // In the view model case the window itself is not closed here. The flag is set so that
            // a later IsShowDialog false notification does not execute CloseCommand again.
            if (this.dialogViewModel != null)
            {
                this.isCloseCommandSent = true;
                this.dialogViewModel.CloseCommand.Execute(null);
            }
            else
            {
                this.Dispatcher.BeginInvoke(new WindowShowCloseDelegate(this.CloseDialog));
            }
        }

        /// <summary>
        /// ダイアログをクローズする
        /// </summary>
        private void CloseDialog()
        {
            AppTrace.Info("Message is Closed : 「" + this.text.Text + "」", "[V:Message]");
            // Stops a running timer so that it cannot raise CloseTimerExpire after the window has
            // closed.
            if (this.closeTiemr != null)
            {
                this.closeTiemr.Stop();
                this.closeTiemr = null;
            }
            this.Close();
        }

        /// <summary>
        /// Runs at Loaded, when the window's HWND exists, so the interop handle used for the hook
        /// is valid.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // ドラッグ移動の場合の処理
            this.MouseLeftButtonDown += delegate { this.DragMove(); };
            //ウインドウにメッセージフックを追加
            this.AddHookWindowMessage();
        }

        /// <summary>
        /// ウインドウハンドルにメッセージフックを追加
        /// </summary>
        private void AddHookWindowMessage()
        {
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            HwndSource hwndSource = HwndSource.FromHwnd(hwnd);
            // The hook sees each Win32 message sent to this window before WPF handles it.
            hwndSource.AddHook(new HwndSourceHook(this.WndProc));
        }

        /// <summary>
        /// サイズの設定
        /// </summary>
        /// <param name="dialogSize">DialogSize</param>
        public override void SetDialogSize(DialogSize dialogSize)
        {
            AppTrace.Debug("Enter SetDialogSize : DialogSize = " + dialogSize, "[V:Message]");
            base.SetDialogSize(dialogSize);
            // Only Small changes the margins, setting both text margins to m_textAreaMargin. Every
            // other size keeps the heights from the base call and the XAML.
            switch (dialogSize)
            {
                case DialogSize.Small:
                    this.upperMargin.Height = new GridLength(this.m_textAreaMargin);
                    this.lowerMargin.Height = new GridLength(this.m_textAreaMargin);
                    break;
                default:
                    break;
            }
            AppTrace.Debug("Exit SetDialogSize", "[V:Message]");
        }

        /// <summary>
        /// 自動クローズタイマーを開始する
        /// </summary>
        /// <param name="timeoutTime">メッセージを表示してから自動的に消えるまでの時間</param>
        public void SetCloseTimer(TimeSpan timeoutTime)
        {
            // With a zero timeout the method returns early, so any timer that is already running
            // keeps running.
            if (timeoutTime == TimeSpan.Zero)
            {
                return; // ゼロを指定された時はタイマーを開始しない
            }

            // 既に稼働中のタイマーがある場合は終了させてから新たにタイマーを稼働させる。
            if (this.closeTiemr != null)
            {
                this.closeTiemr.Stop();
                this.closeTiemr = null;
            }
            // For example, a 3-second timeout raises Tick after 3 seconds, and CloseTimerExpire
            // then stops the timer, so it acts as a one-shot timer.
            this.closeTiemr = new DispatcherTimer();    // 指定時間にCloseCommandを送る
            this.closeTiemr.Interval = timeoutTime;
            this.closeTiemr.Tick += new EventHandler(this.CloseTimerExpire);
            this.closeTiemr.Start();
        }

        /// <summary>
        /// ウインドウメッセージ処理
        /// </summary>
        /// <param name="hwnd">ウインドウハンドル</param>
        /// <param name="msg">メッセージ</param>
        /// <param name="wParam">wParam</param>
        /// <param name="lParam">lParam</param>
        /// <param name="handled">処理済みか</param>
        /// <returns>常にIntPtr.Zero</returns>
        protected virtual IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            /*
             * リモコンキーボードを使用するためのキー通知
             */
            RcKbdManager rcKbd = RcKbdManager.GetInstance();
            if (rcKbd != null)
            {
                // When the remote-control manager accepts the message, it is sent synchronously to
                // the owner window with the same msg, wParam and lParam, and it is marked handled
                // so this dialog does not also process it.
                if (RemoconResult.S_OK == rcKbd.ProcessMessage(msg, wParam, lParam, this))
                {
                    // リモコン通知が送られてきたら、オーナーウィンドウにメッセージを送る
                    IntPtr ptr = new WindowInteropHelper(this.Owner).Handle;
                    Win32API.SendMessage(ptr, (uint)msg, wParam, lParam);
                    handled = true;
                    return IntPtr.Zero;
                }
            }

            // Every other message is returned unhandled so that WPF processes it normally.
            handled = false;
            return IntPtr.Zero;
        }

    }
}
