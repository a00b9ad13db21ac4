/*
 * Shows a dialog with a single button whose label depends on the dialog type, displayed either
 * modally or modelessly according to a constructor flag. When built from a view with a plain
 * DialogType, the button only closes the window. When built with a DialogViewModel, the
 * IsShowDialog changes queue ShowDialog or Show, or run CloseCommand and close, while IsActivate
 * activates the window. In the view-model case the button also stores IsOKCancel through
 * SetDialogEventArgs before running CloseCommand. An optional DispatcherTimer taken from the view
 * model's Timer closes the dialog automatically. The remote Enter key, plus Back and Clear for the
 * Close types, is turned into a button Click, and a window-message hook passes messages to the
 * remote keyboard manager.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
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
    /// AlertDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class OKDialog : BaseDialog
    {
        private const string BUTTON_OK = "はい";
        private const string BUTTON_CLOSE = "閉じる";

        public string ButtonText
        {
            get
            {
                // The two Close types label the button "close" instead of "yes", and they also
                // accept the Back and Clear remote keys (see OKWindow_Initialized).
                if (this.m_dialogType == DialogType.Close ||
                    this.m_dialogType == DialogType.Close_Modal)
                {
                    return BUTTON_CLOSE;
                }
                return BUTTON_OK;
            }
            
        }

        /// <summary>
        /// Overrides the base property with the text currently shown in the dialog.
        /// </summary>
        public override string Message
        {
            get { return text.Text; }
        }
        
        /// <summary>
        /// Null on the DialogType constructor path, where ok_Click never reads it.
        /// </summary>
        DialogViewModel dialogViewModel = null;
        DispatcherTimer closeTiemr = null;
        /// <summary>
        /// Fixed at construction time; only the view-model path reads it, to choose between
        /// ShowDialog and Show.
        /// </summary>
        private bool isModal = false;
        private bool isCloseCommandSent;
        /// <summary>
        /// True only for the DialogType constructor, and makes ok_Click close the window directly.
        /// </summary>
        private bool isCalledFromView = false;
        /// <summary>
        /// Window title applied by Initialize when the message equals DialogManager.MSG01_08.
        /// </summary>
        private const string VIDEOPROTECTIONERROR_DIALOGTITLE = "VideoProtectionErrorDialog";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">表示するメッセージ</param>
        /// <param name="isModalDialog">モーダルか、モードレスか</param>
        public OKDialog(string message, bool isModalDialog , DialogType dialogType)
        {
            // Unlike the view-model constructor, this one does not set Topmost and attaches no
            // property handler.
            isCalledFromView = true;
            isModal = isModalDialog;
            m_dialogType = dialogType;
            Initialize(message);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">表示するメッセージ</param>
        /// <param name="isModalDialog">モーダルか、モードレスか</param>
        /// <param name="viewModel">ダイアログのViewModel</param>
        public OKDialog(string message, bool isModalDialog, DialogViewModel viewModel)
        {
            isCalledFromView = false;
            isModal = isModalDialog;
            m_dialogType = viewModel.DialogType;
            this.dialogViewModel = viewModel;
            // Topmost is set before InitializeComponent here; the DialogType constructor never
            // sets it.
            this.Topmost = true;
            this.dialogViewModel.PropertyChanged += dialogViewModel_PropertyChanged;
            Initialize(message);
        }

        /// <summary>
        /// ダイアログのサイズを設定する
        /// </summary>
        /// <param name="dialogSize"></param>
        public override void SetDialogSize(DialogSize dialogSize)
        {
            AppTrace.Debug("Enter SetDialogSize : DialogSize = " + dialogSize, "[V:OkDialog]");

            // For Small, the text margins, the yesButton width, height and font size, and the
            // button-area border height are all taken from base-class fields after the base sizing
            // has run.
            base.SetDialogSize(dialogSize);
            switch (dialogSize)
            {
                case DialogSize.Small:

                    //上下の置き代
                    upperMargin.Height = new GridLength(this.m_textAreaMargin);
                    lowerMargin.Height = new GridLength(this.m_textAreaMargin);
                    //左右の置き代
                    leftMargin.Width = new GridLength(this.m_textLRAreaMargin);
                    rightMargin.Width = new GridLength(this.m_textLRAreaMargin);
                    //OKボタンサイズ
                    yesButton.Width = this.m_smallDialogButtonWidth;
                    yesButton.Height = this.m_smallDialogButtonHeight;
                    yesButton.FontSize = this.m_smallDialogButtonFontSize;
                    //上下の置き代
                    buttonAreaBorder.Height = this.m_smallDialogButtonAreaBorderHeight;

                    break;
                default:
                    break;
            }

            AppTrace.Debug("Exit SetDialogSize", "[V:OkDialog]");
        }

        protected virtual IntPtr WndProc(IntPtr hwnd,
            int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Unlike Message, a message claimed by the remote keyboard manager is only marked
            // handled here and is not forwarded to any other window.
            var keyboard = RcKbdManager.GetInstance();
            if (keyboard != null &&
                 (RemoconResult.S_OK == keyboard.ProcessMessage((int)msg, wParam, lParam, this)))
            {
                handled = true;
                return IntPtr.Zero;
            }

            handled = false;
            return IntPtr.Zero;
        }

        /// <summary>
        /// ダイアログが表示/非表示される際に値が変更される変数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void dialogViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            // Both IsShowDialog and IsActivate are handled; any other property name is ignored.
            if (e.PropertyName.Equals("IsShowDialog"))
            {
                AppTrace.Info("IsShowDialog:" + this.dialogViewModel.IsShowDialog.ToString() , "[V:OK]");
                //ダイアログを別スレッドから表示/非表示設定させる
                if (dialogViewModel.IsShowDialog)
                {
                    // Both show paths are queued with BeginInvoke. In the modal case ShowDialog
                    // then runs its nested loop inside that dispatcher operation, and nothing
                    // reads its bool? result.
                    if (isModal)
                    {
                        // UI操作をブロックしないように非同期でUIスレッドに通知
                        Dispatcher.BeginInvoke(new ModalWindowShowDelegaet(this.ShowModalDialog));
                    }
                    else
                    {
                        // UI操作をブロックしないように非同期でUIスレッドに通知
                        Dispatcher.BeginInvoke(new WindowShowCloseDelegate(this.ShowNoModalDialog));
                    }
                }
                else
                { 
                    // Runs CloseCommand once unless the button or the timer has already set
                    // isCloseCommandSent, then queues the actual close on the UI thread.
                    if (!isCloseCommandSent && dialogViewModel.CloseCommand != null)
                    {
                        isCloseCommandSent = true;
                        dialogViewModel.CloseCommand.Execute(null);
                    }
                    Dispatcher.BeginInvoke(new WindowShowCloseDelegate(this.CloseDialog));
                }
            }
            else if (e.PropertyName.Equals("IsActivate"))
            {
                // Only a change to true activates the window; a change to false does nothing.
                if (dialogViewModel.IsActivate)
                {
                    this.Activate();
                }
            }
        }

        /// <summary>
        /// モーダルダイアログを表示する
        /// </summary>
        /// <returns>表示結果</returns>
        private bool? ShowModalDialog()
        {
            AppTrace.Debug("Enter : ShowModlaDialog()", "[V:OKDialog]");

            this.SetCloseTimer(this.dialogViewModel.Timer);

            // ShowDialog blocks until the window closes, so the exit trace and the returned value
            // come after closing.
            bool? check = this.ShowDialog();

            AppTrace.Debug("Exit : ShowModlaDialog() : check = " + check, "[V:OKDialog]");

            return check;
        }

        /// <summary>
        /// モードレスダイアログを表示する
        /// </summary>
        private void ShowNoModalDialog()
        {
            AppTrace.Debug("Enter : ShowNoModalDialog()", "[V:OKDialog]");

            this.SetCloseTimer(this.dialogViewModel.Timer);

            this.Show();

            AppTrace.Debug("Exit : ShowNoModalDialog()", "[V:OKDialog]");
        }

        /// <summary>
        /// OKボタンクリック時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ok_Click(object sender, RoutedEventArgs e)
        {
            AppTrace.Info("OKbutton Clicke", "[V:OK]");
            // On the view path the window closes at once, and the view model, the event args and
            // CloseCommand are never touched.
            if (isCalledFromView)
            {
                Close();
                return;
            }
            // The timer is stopped first, so a pending tick cannot run CloseCommand a second time.
            if (this.closeTiemr != null)
            {
                this.closeTiemr.Stop();
                this.closeTiemr = null;
            }
            // IsOKCancel true is stored on the view model before CloseCommand runs, so it is
            // already set while the command executes.
            DialogEventArgs args = new DialogEventArgs();
            args.IsOKCancel = true;
            dialogViewModel.SetDialogEventArgs(args);

            // The window is not closed here; if the command makes IsShowDialog false, the property
            // handler queues CloseDialog. Without a command, isCloseCommandSent stays false.
            if (dialogViewModel.CloseCommand != null)
            {
                isCloseCommandSent = true;
                dialogViewModel.CloseCommand.Execute(null);
            }
        }

        /// <summary>
        /// タイマー作成する
        /// </summary>
        /// <param name="timeoutTime">消去時間</param>
        public void SetCloseTimer(TimeSpan timeoutTime)
        {
            AppTrace.Debug("Enter SetCloseTimer", "[V:OKDialog]");

            // The MessageID trace only happens when a view model exists.
            if (null != dialogViewModel)
            {
                AppTrace.Debug("SetCloseTimer : MessageID = " + this.dialogViewModel.MessageID, "[V:OKDialog]");
            }
            // A zero span returns before the existing timer is stopped, so a running timer keeps
            // going.
            if (timeoutTime == new TimeSpan(0, 0, 0, 0, 0))
            {
                return;
            }
            // A later call replaces the earlier timer, so only the newest interval can close the
            // dialog.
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

            AppTrace.Debug("Exit SetCloseTimer", "[V:OKDialog]");
        }

        /// <summary>
        /// 自動消去時間を超えた時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseTimerExpire(object sender, EventArgs e)
        {
            AppTrace.Info("CloseTimerExpire", "[V:OK]");
            // A tick that arrives after CloseDialog, ok_Click or SetCloseTimer has cleared
            // closeTiemr is ignored here.
            if (this.closeTiemr == null)
            {
                AppTrace.Info("Disposed CloseTimer", "[V:OK]");
                return;
            }
            this.closeTiemr.Stop();
            this.closeTiemr = null;
            // The flag is set before either branch, so a later IsShowDialog change to false does
            // not run CloseCommand again.
            isCloseCommandSent = true;
            // With a view model, closing is left to CloseCommand; without one, the close is queued
            // directly on the UI thread.
            if (dialogViewModel != null)
            {
                dialogViewModel.CloseCommand.Execute(null);
            }
            else
            {
                Dispatcher.BeginInvoke(new WindowShowCloseDelegate(this.CloseDialog));
            }

            // These traces run after the close has been requested or queued, so they also record
            // messages whose window is already closing.
            AppTrace.Debug("CloseTimerExpire : message = " + this.text.Text, "[V:OKDialog]");
            if (null != dialogViewModel)
            {
                AppTrace.Debug("CloseTimerExpire : MessageID = " + this.dialogViewModel.MessageID, "[V:OKDialog]");
            }

        }

        /// <summary>
        /// ウィンドウを閉じる
        /// </summary>
        private void CloseDialog()
        {
            AppTrace.Info("OSDialog is Closed", "[V:OK]");
            // Stopping the timer here keeps a pending tick from triggering another close once the
            // window has gone.
            if (closeTiemr != null)
            {
                closeTiemr.Stop();
                closeTiemr = null;
            }
            Close();
        }

        /// <summary>
        /// ウィンドウが表示された場合のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OKWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The HWND needed for the hook exists only once the window has loaded.
            AddHookWindowMessage();

            //ドラッグ処理
            this.MouseLeftButtonDown += delegate { DragMove(); };
        }

        /// <summary>
        /// ウィンドウが初期化された際に呼び出されるイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OKWindow_Initialized(object sender, EventArgs e)
        {

            // The remote Enter command becomes a Click on yesButton with this event's sender as
            // source, so it goes through ok_Click exactly like a mouse click and is marked
            // handled.
            this.AddHandler(STVCommand.EnterCommandInput,
                new RoutedEventHandler((sdr, args) =>
                {
                    yesButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent, sdr));
                    args.Handled = true;
                }));

            // Back and Clear are mapped to the button only for the two Close types; for the other
            // types those keys are not handled here.
            if (this.m_dialogType == DialogType.Close ||
                this.m_dialogType == DialogType.Close_Modal)
            {
                this.AddHandler(STVCommand.BackCommandInput,
               new RoutedEventHandler((sdr, args) =>
               {
                   yesButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent, sdr));
                   args.Handled = true;
               }));

                this.AddHandler(STVCommand.ClearCommandInput,
                    new RoutedEventHandler((sdr, args) =>
                    {
                        yesButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent, sdr));
                        args.Handled = true;
                    }));
            }

            // 遠隔キーで操作できるようにする為にフォーカスを設定
            yesButton.Focus();
        }

        private void AddHookWindowMessage()
        {
            IntPtr handle = new WindowInteropHelper(this).Handle;
            HwndSource hwndSource = HwndSource.FromHwnd(handle);
            // Every message to this window's HWND is offered to WndProc.
            hwndSource.AddHook(new HwndSourceHook(this.WndProc));
        }

        private void Initialize(string message)
        {
            InitializeComponent();
            text.Text = message;
            // When the message equals DialogManager.MSG01_08, the Title becomes
            // VIDEOPROTECTIONERROR_DIALOGTITLE; any other message leaves Title unchanged, and a
            // null message throws at this call.
            if(message.Equals(DialogManager.MSG01_08))
            {
                this.Title = VIDEOPROTECTIONERROR_DIALOGTITLE;
            }


            
        }

        /// <summary>
        /// ShowModalDialog returns bool?, so it needs its own delegate type for BeginInvoke.
        /// </summary>
        private delegate bool? ModalWindowShowDelegaet();

        private delegate void WindowShowCloseDelegate();
    }
}
