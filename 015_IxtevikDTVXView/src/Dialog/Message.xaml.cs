/*
 * Shows a draggable, topmost, modeless message window that can be driven either by its creator or
 * by the IsShowDialog notifications of a DialogViewModel. When IsShowDialog becomes true, the
 * window starts an optional auto-close timer from the view model's Timer and shows itself on the
 * UI thread. When it becomes false, it runs the view model's CloseCommand and queues CloseDialog.
 * The property handler, the timer tick and CloseDialog share closeTiemr and isCloseCommandSent, so
 * every close path stops the timer and these paths execute CloseCommand at most once. After
 * loading, a window-message hook lets the remote keyboard manager claim messages, and claimed
 * messages are resent to the owner or main window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Interop;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.ViewModel;

using Ixtevik.Common.Win32API;
using Ixtevik.DTV_X.View.RemoconKeyboard;
using Ixtevik.Tracer;
using System.ComponentModel;

namespace Ixtevik.DTV_X.View.Dialog
{
    /// <summary>
    /// MessageDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class Message : BaseDialog
    {
        /// <summary>
        /// Stays null when the DialogType constructor is used; in that case CloseTimerExpire closes
        /// the window itself instead of going through CloseCommand.
        /// </summary>
        private DialogViewModel dialogViewModel = null;
        /// <summary>
        /// Auto-close timer, or null when none is running. It is set to null every time it is
        /// stopped, so CloseTimerExpire can recognise a tick that arrives afterwards and ignore it.
        /// </summary>
        private DispatcherTimer closeTiemr = null;
        /// <summary>
        /// Set to true just before this class executes CloseCommand and never reset, so the
        /// property handler and the timer cannot both run the command.
        /// </summary>
        private bool isCloseCommandSent;
        /// <summary>
        /// Nothing in this class shows a window built by this constructor, and no view model is
        /// attached to it.
        /// </summary>
        public Message(string message, DialogType type)
        {
            m_dialogType = type;
            this.Initialize(message);
        }

        public Message(string message , DialogViewModel viewModel)
        {
            this.dialogViewModel = viewModel;
            m_dialogType = viewModel.DialogType;
            // Subscribing here lets later IsShowDialog changes in the view model show or close
            // this window from whichever thread raises them.
            this.dialogViewModel.PropertyChanged += dialogViewModel_PropertyChanged;
            this.Initialize(message);
        }

        private void Initialize(string message)
        {
            InitializeComponent();
            this.text.Text = message;
            // Both constructors pass through here, so every Message window is topmost.
            this.Topmost = true;
        }

        /// <summary>
        /// ダイアログが表示/非表示される際に値が変更される変数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void dialogViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            // Only IsShowDialog is handled; every other property name falls through with no
            // effect.
            if (e.PropertyName.Equals("IsShowDialog"))
            {
                AppTrace.Info("IsShowDialog:" + this.dialogViewModel.IsShowDialog.ToString(), "[V:Message]");
                //ダイアログを別スレッドから表示/非表示設定させる
                if (dialogViewModel.IsShowDialog)
                {
                    WindowShowCloseDelegate d = ShowNoModalDialog;
                    // None_Invoke dialogs are shown synchronously, directly when already on the UI
                    // thread, so the window exists before the notifier continues. Other types are
                    // queued so the caller is not blocked.
                    if (dialogViewModel.DialogType == DialogType.None_Invoke)
                    {
                        if (this.CheckAccess())
                        {
                            d.Invoke();
                        }
                        else
                        {
                            Dispatcher.Invoke(d);
                        }
                    }
                    else
                    {
                      
                        // UI操作をブロックしないように非同期でUIスレッドに通知
                        Dispatcher.BeginInvoke(d);
                    }
                    

                }
                else
                {
                    // Closing from the view-model side still runs CloseCommand once, unless the
                    // timer or an earlier change has already run it; the window close itself is
                    // then queued to the UI thread.
                    if (!isCloseCommandSent && dialogViewModel.CloseCommand != null)
                    {
                        isCloseCommandSent = true;
                        dialogViewModel.CloseCommand.Execute(null);
                    }
                    Dispatcher.BeginInvoke(new WindowShowCloseDelegate(this.CloseDialog));
                }
            }
        }

        /// <summary>
        /// モードレスダイアログを表示する
        /// </summary>
        private void ShowNoModalDialog()
        {
            AppTrace.Debug("Enter : ShowNoModalDialog()", "[V:OKDialog]");

            // A Timer of zero means no auto-close, because SetCloseTimer returns without creating
            // a timer.
            this.SetCloseTimer(this.dialogViewModel.Timer);

            this.Show();

            AppTrace.Debug("Exit : ShowNoModalDialog()", "[V:OKDialog]");
        }

        /// <summary>
        /// 自動消去時間を超えた時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseTimerExpire(object sender, EventArgs e)
        {
            AppTrace.Info("CloseTimerExpire", "[V:Message]");
            // closeTiemr is null once CloseDialog, SetCloseTimer or an earlier tick has stopped
            // it, so a late tick ends here.
            if (this.closeTiemr == null)
            {
                AppTrace.Info("Disposed CloseTimer", "[V:Message]");
                return;
            }
            this.closeTiemr.Stop();
            this.closeTiemr = null;
            if (null != dialogViewModel && dialogViewModel.CloseCommand != null)
            {
                // With a view model that has a close command, closing goes through that command,
                // which is expected to set IsShowDialog to false and come back here to close.
                // Otherwise, the window closes itself.
                if (!isCloseCommandSent)
                {
                    isCloseCommandSent = true;
                    dialogViewModel.CloseCommand.Execute(null);
                }
            }
            else
            {
                Dispatcher.BeginInvoke(new WindowShowCloseDelegate(this.CloseDialog), null);
            }
        }

        /// <summary>
        /// ウィンドウを閉じる
        /// </summary>
        private void CloseDialog()
        {
            AppTrace.Info("Message is Closed : 「" + this.text.Text + "」", "[V:Message]");
            if (closeTiemr != null)
            {
                closeTiemr.Stop();
                closeTiemr = null;
            }

            // Both the timer path and the IsShowDialog-false path arrive here through BeginInvoke,
            // so Close always runs on the UI thread.
            Close();
        }

        /// <summary>
        /// ウィンドウが表示された時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //ドラッグ処理
            MouseLeftButtonDown += delegate { DragMove(); };
            
            // The hook is added on Loaded because WindowInteropHelper only has a real HWND once
            // the window has been shown.
            AddHookWindowMessage();
        }

        private void AddHookWindowMessage()
        {            
            IntPtr handle = new WindowInteropHelper(this).Handle;
            HwndSource hwndSource = HwndSource.FromHwnd(handle);
            // Every message delivered to this window's HWND is offered to WndProc.
            hwndSource.AddHook(new HwndSourceHook(this.WndProc));
        }

        /// <summary>
        /// ダイアログのサイズを設定する
        /// </summary>
        /// <param name="dialogSize"></param>
        public override void SetDialogSize(DialogSize dialogSize)
        {
            AppTrace.Debug("Enter SetDialogSize : DialogSize = " + dialogSize, "[V:Message]");

            // The base class applies its sizing first; only Small then overrides the text margins
            // with the base fields, and every other size keeps the base layout.
            base.SetDialogSize(dialogSize);
            switch (dialogSize)
            {
                case DialogSize.Small:

                    //上下の置き代
                    this.upperMargin.Height = new GridLength(this.m_textAreaMargin);
                    this.lowerMargin.Height = new GridLength(this.m_textAreaMargin);

                    //左右の置き代
                    this.leftMargin.Width = new GridLength(this.m_textLRAreaMargin);
                    this.rightMargin.Width = new GridLength(this.m_textLRAreaMargin);

                    break;
                default:
                    break;
            }
            AppTrace.Debug("Exit SetDialogSize", "[V:Message]");
        }

        /// <summary>
        /// タイマー作成する
        /// </summary>
        /// <param name="timeoutTime">消去時間</param>
        public void SetCloseTimer(TimeSpan timeoutTime)
        {
            // A zero span returns early and leaves any timer that is already running untouched.
            if (timeoutTime == new TimeSpan(0, 0, 0, 0, 0))
            {
                return;
            }
            // A second call replaces the previous timer, so only the latest interval takes effect.
            if (null != this.closeTiemr)
            {
                this.closeTiemr.Stop();
                this.closeTiemr = null;
            }
            //UI処理で行う
            this.closeTiemr = new DispatcherTimer();
            this.closeTiemr.Interval = timeoutTime;
            this.closeTiemr.Tick += new EventHandler(CloseTimerExpire);
            this.closeTiemr.Start();

        }

        protected virtual IntPtr WndProc(IntPtr hwnd,
            int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // If the remote keyboard manager returns S_OK, the same message is sent synchronously
            // to the Owner window. When there is no owner and the application is App, it goes to
            // App's MainWindow instead, and the message is marked handled. If neither window
            // exists, handled stays as the hook received it. Messages the manager does not accept
            // fall through as unhandled.
            var keyboard = RcKbdManager.GetInstance();
            if (keyboard != null &&
                 (RemoconResult.S_OK == keyboard.ProcessMessage((int)msg, wParam, lParam, this)))
            {
                Window main = this.Owner;
                if (main == null && System.Windows.Application.Current is App)
                {
                    main = (System.Windows.Application.Current as App).MainWindow;
                }
                if (main != null)
                {
                    IntPtr mHwnd = new WindowInteropHelper(main).Handle;
                    Win32API.SendMessage(mHwnd, (uint)msg, wParam, lParam);
                    handled = true;
                }
                return IntPtr.Zero;
            }

            handled = false;
            return IntPtr.Zero;
        }

        /// <summary>
        /// Parameterless signature used to marshal ShowNoModalDialog and CloseDialog onto the
        /// dispatcher.
        /// </summary>
        private delegate void WindowShowCloseDelegate();
    }
}
