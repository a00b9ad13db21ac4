using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.Tracer;
using Ixtevik.DTV_X.View.RemoconKeyboard;

namespace Ixtevik.DTV_X.View.Dialog
{
    public partial class ProgressDialog : BaseDialog
    {
        private const String BUTTON_CANCEL = "キャンセル";

        private delegate Nullable<bool> ModalWindowShowDelegaet();
        private delegate void WindowShowCloseDelegate();

        /// <summary>
        /// ダイアログの種類
        /// </summary>
        private DialogType dialogType;

        /// <summary>
        /// ダイアログの
        /// </summary>
        private DialogViewModel dialogViewModel;

        /// <summary>
        /// ダイアログの表示制御用
        /// </summary>
        private System.Windows.Threading.DispatcherTimer closeTiemr = null;


        private bool isModal;
        private bool isCloseCommandSent = false;
        private bool isCalledFromView;
        private bool m_isInitFocusOK;
        private bool dialogResult;

        public override String Message
        {
            get { return this.text.Text; }
        }
        /// <summary>
        /// 小：プログレスバーの高さ
        /// </summary>
        protected double m_smallProgressBarHeight = 25;

        /// <summary>
        /// ViewModel内でダイアログを制御したいとき用のコンストラクタ
        /// </summary>
        /// <param name="message"></param>
        /// <param name="isModalDialog"></param>
        /// <param name="viewModel"></param>
        /// <param name="calledFromView"></param>
        public ProgressDialog(String message, Boolean isModalDialog, DialogViewModel viewModel, Boolean calledFromView)
        {
            Initialize(message, isModalDialog, viewModel, calledFromView, false);
        }

        /// <summary>
        /// ViewModel内でダイアログを制御したいとき用のコンストラクタ
        /// </summary>
        /// <param name="message"></param>
        /// <param name="isModalDialog"></param>
        /// <param name="viewModel"></param>
        /// <param name="calledFromView"></param>
        /// <param name="isInitFocusOK"></param>
        public ProgressDialog(String message, Boolean isModalDialog, DialogViewModel viewModel, Boolean calledFromView, Boolean isInitFocusOK)
        {
            Initialize(message, isModalDialog, viewModel, calledFromView, isInitFocusOK);
        }

        public void Initialize(String message, Boolean isModalDialog, DialogViewModel viewModel, Boolean calledFromView, Boolean isInitFocusOK)
        {
            if ( !calledFromView )
            {
                this.m_isInitFocusOK = isInitFocusOK;
                this.dialogType = viewModel.DialogType;

                this.dialogViewModel = viewModel;
            }
            else if ( calledFromView )
            {
                this.dialogType = viewModel.DialogType;
                this.m_isInitFocusOK = isInitFocusOK;
            }

            this.isModal = isModalDialog;
            this.isCalledFromView = calledFromView;


            this.InitializeComponent();
            this.text.Text = message;

            if ( !calledFromView )
            {
                this.dialogViewModel.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(dialogViewModel_PropertyChanged);
            }
            this.DataContext = viewModel;
        }


        /// <summary>
        /// YesNoDialogのキャンセルボタンにセットする文字を取得する
        /// </summary>
        public String CancelButtonText
        {
            get
            {
                return BUTTON_CANCEL;
            }
        }

        /// <summary>
        /// OKかキャンセルか
        /// </summary>
        public Boolean DLResult
        {
            get
            {
                return this.dialogResult;
            }
        }

        /// <summary>
        /// タイマーをセットする。
        /// </summary>
        /// <param name="timeoutTime"></param>
        public void SetCloseTimer(TimeSpan timeoutTime)
        {
            if ( timeoutTime == TimeSpan.Zero ) return;

            if ( closeTiemr != null )
            {
                this.closeTiemr.Stop();
                this.closeTiemr = null;
            }

            this.closeTiemr = new DispatcherTimer();
            this.closeTiemr.Interval = timeoutTime;
            this.closeTiemr.Tick += new EventHandler(CloseTimerExpire);
            this.closeTiemr.Start();
        }

        ///**********************
        ///* 以下メソッド
        ///*

        public override void SetDialogSize(DialogSize dialogSize)
        {
            AppTrace.Debug("Enter SetDialogSize : DialogSize = " + dialogSize, "[V:ProgressDialog]");

            base.SetDialogSize(dialogSize);

            switch ( dialogSize )
            {
                case DialogSize.Small:
                    this.cancelButton.Width = this.m_smallDialogButtonWidth;
                    this.cancelButton.Height = this.m_smallDialogButtonHeight;
                    this.cancelButton.FontSize = this.m_smallDialogButtonFontSize;
                    this.buttonAreaBorder.Height = this.m_smallDialogButtonAreaBorderHeight;
                    this.progressBar.Height = this.m_smallProgressBarHeight;
                    break;
                default:
                    break;
            }
            AppTrace.Debug("Exit SetDialogSize", "[V:ProgressDialog]");
        }

        /// <summary>
        /// リモコンキー取得用コールバック
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        protected virtual IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            RcKbdManager rem = RcKbdManager.GetInstance();
            if ( rem != null )
            {
                if ( rem.ProcessMessage(msg, wParam, lParam, this) == RemoconResult.S_OK )
                {
                    handled = true;
                    return System.IntPtr.Zero;
                }
            }

            handled = false;
            return System.IntPtr.Zero;
        }

        #region *** ViewModelのデータ制御 ***
        /// <summary>
        /// プロパティーの値変更通知をハンドルし、
        /// 表示ステータスを更新する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dialogViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // プロパティーの変更を取得
            if ( e.PropertyName.Equals("IsShowDialog") )
            {
                AppTrace.Info("IsShowDialog:" + dialogViewModel.IsShowDialog.ToString(), "[V:Progress]");

                // 表示要求がきた
                if ( dialogViewModel.IsShowDialog == true )
                {
                    // モーダル表示の場合
                    if ( isModal )
                    {
                        // モーダル表示
                        this.Dispatcher.Invoke(new ModalWindowShowDelegaet(ShowModalDialog), null);
                    }
                    else
                    {
                        // モードレス表示
                        // ※モードレスでは相手のスレッドが閉じると、コールバックが呼ばれなくなる可能性を考慮して
                        // 相手のスレッドが生きている場合のみ呼び出して貰うようにすること。呼び出し待ちで止まる恐れあり。

                        //モードレスで表示要求
                        this.Dispatcher.BeginInvoke(new WindowShowCloseDelegate(ShowNoModalDialog), null);
                    }
                }
                else
                {
                    //先にDialogを閉じた場合
                    if ( !isCloseCommandSent && ((WorkspaceViewModel)dialogViewModel).CloseCommand != null )
                    {
                        isCloseCommandSent = true;
                        ((WorkspaceViewModel)dialogViewModel).CloseCommand.Execute(null);
                    }

                    this.Dispatcher.BeginInvoke(new WindowShowCloseDelegate(CloseDialog), null);
                }
            }
        }

        /// <summary>
        /// モーダルダイアログを表示する
        /// </summary>
        /// <returns></returns>
        private Boolean? ShowModalDialog()
        {
            AppTrace.Debug("Enter : ShowModlaDialog()", "[V:Progress]");

            this.SetCloseTimer(this.dialogViewModel.Timer);

            Nullable<bool> check = this.ShowDialog();

            AppTrace.Debug("Exit : ShowModlaDialog() : check = " + check, "[V:Progress]");
            return check;
        }

        private void ShowNoModalDialog()
        {
            AppTrace.Debug("Enter : ShowNoModalDialog()", "[V:Progress]");

            this.SetCloseTimer(this.dialogViewModel.Timer);

            this.Show();
            AppTrace.Debug("Exit : ShowNoModalDialog()", "[V:Progress]");
        }
        #endregion/*** ViewModelのデータ制御 ***

        /// <summary>
        /// キャンセルボタンクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            AppTrace.Info("Cancelbutton Click", "[V:OKCancel]");

            if ( isCalledFromView )
            {

                this.dialogResult = false;
                Close();
                return;
            }


            int res;
            if ( dialogViewModel.AbortProgressDelegateProperty != null )
            {
                res = dialogViewModel.AbortProgressDelegateProperty(false);
                if ( res == Model.ErrorCode.ERR_OPERATION_CANCEL ) { return; }
            }

            if ( this.closeTiemr != null )
            {
                this.closeTiemr.Stop();
                this.closeTiemr = null;
            }

            // ダイアログの情報をセット
            DialogEventArgs args = new DialogEventArgs();
            args.IsOKCancel = false;
            this.dialogViewModel.SetDialogEventArgs(args);

            if ( ((WorkspaceViewModel)dialogViewModel).CloseCommand != null )
            {
                isCloseCommandSent = true;
                ((WorkspaceViewModel)dialogViewModel).CloseCommand.Execute(null);
            }
        }


        /// <summary>
        /// タイマーの時間を経過した場合
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseTimerExpire(object sender, EventArgs e)
        {
            AppTrace.Info("CloseTimerExpire", "[V:OKCancel]");
            if ( this.closeTiemr != null )
            {
                this.closeTiemr.Stop();
                this.closeTiemr = null;

                // 再取得や番組情報取得による自動クローズの場合
                isCloseCommandSent = true;
                ((WorkspaceViewModel)dialogViewModel).CloseCommand.Execute(null);
            }
            else
            {
                AppTrace.Info("Disposed CloseTimer", "[V:OKCancel]");
            }
        }

        private void CloseDialog()
        {
            AppTrace.Info("OSCancelDialog is Closed", "[V:OKCancel]");

            if ( this.closeTiemr != null )
            {
                this.closeTiemr.Stop();
                this.closeTiemr = null;
            }

            this.Close();
        }

        private void ProgressDialog_Loaded(object sender, RoutedEventArgs e)
        {
            AddHookWindowMessage();

            this.MouseLeftButtonDown += (param0, param1) =>
                {
                    this.DragMove();
                };
        }

        private void ProgressDialog_Initialized(object sender, EventArgs e)
        {
            this.AddHandler(
                STVCommand.ClearCommandInput,
                new RoutedEventHandler(
                    (sdr, args) =>
                    {
                        // クリア
                        this.cancelButton.RaiseEvent(
                            new RoutedEventArgs(Button.ClickEvent, sdr));
                        args.Handled = true;
                    }));

            this.cancelButton.Focus();
        }

        private void AddHookWindowMessage()
        {
            IntPtr hWnd = new WindowInteropHelper(this).Handle;
            HwndSource src = HwndSource.FromHwnd(hWnd);
            ///リモコンキー処理用コールバックの登録
            src.AddHook(new HwndSourceHook(WndProc));
        }
    }
}
