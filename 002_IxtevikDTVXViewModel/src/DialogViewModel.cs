/*
 * Holds the state of one message dialog from creation to closing and tells callers when it ends.
 * The caller sets it up with the Set methods. ShowMessageAsync then sets IsShowDialog and asks
 * MainWindowViewModel to announce the dialog list; ShowMessageSync does the same and then waits.
 * Every close, whether from a view button, the timer or CloseDialog, ends in RequestClose. The
 * constructor's own handler stores any DialogEventArgs as Result, hides the dialog, removes it
 * through DeleteDialog and releases a waiting ShowMessageSync through m_closedEvent or the pushed
 * DispatcherFrame. m_isClosed makes that close run once, and SetCloseCommandThrowFlag(false) lets
 * a button report a result while the dialog stays open.
 */
using System;
using System.Threading;
using System.Windows.Threading;
using Ixtevik.DTV_X.Types;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// メッセージダイアログの ViewModel。
    /// MainWindowViewModel.CreateDialog で作られ、ShowMessageAsync/ShowMessageSync で
    /// DialogViewModelList の変更として View (DialogManager) に通知され、
    /// View のボタン・タイマー、または CloseDialog で閉じられる。
    /// </summary>
    public class DialogViewModel : WorkspaceViewModel
    {
        private const string CATEGORY = "[VM:Dialog]";

        /// <summary>
        /// 処理中ダイアログのキャンセル要求 (isForce: 強制中止)
        /// </summary>
        /// <returns>処理結果 (UTAPI_CANCEL のときダイアログは閉じない)</returns>
        public delegate int AbortProgressDelegate(bool isForce);

        /// <summary>
        /// The owner is told when the dialog is shown (NotifyDialogViewModelListChanged) and when
        /// it is closed (DeleteDialog).
        /// </summary>
        private readonly MainWindowViewModel m_mainWindowViewModel;
        private readonly object[] m_userInfo;

        private bool m_isShowDialog = false;
        /// <summary>
        /// Set once when the close path runs. After that, further closes and shows do nothing, and
        /// ShowMessageSync checks it under the m_closedEvent lock.
        /// </summary>
        private bool m_isClosed = false;
        /// <summary>
        /// Only CloseDialog sets this, so a close it starts still goes through when the throw flag
        /// is false.
        /// </summary>
        private bool m_isCloseRequested = false;
        /// <summary>
        /// When true, a button or timer close hides the dialog; when false, such a close only
        /// records the result.
        /// </summary>
        private bool m_isCloseCommandThrow = true;
        private bool m_isActivate = false;
        private int m_progress = 0;
        /// <summary>
        /// Last DialogEventArgs delivered with RequestClose; it stays null for closes that carry
        /// plain EventArgs.
        /// </summary>
        private DialogEventArgs m_result = null;
        /// <summary>
        /// Signalled on close to wake a ShowMessageSync blocked on a thread without a dispatcher.
        /// It is also the lock that orders the m_isClosed check against storing m_syncFrame.
        /// </summary>
        private readonly ManualResetEvent m_closedEvent = new ManualResetEvent(false);
        /// <summary>
        /// Nested frame of a ShowMessageSync running on a dispatcher thread; the close path ends it
        /// and clears this field.
        /// </summary>
        private DispatcherFrame m_syncFrame = null;

        /// <summary>
        /// ダイアログの ViewModel を作成する
        /// </summary>
        /// <param name="mainWindowViewModel">ダイアログを管理する MainWindowViewModel</param>
        /// <param name="messageId">表示するメッセージ</param>
        /// <param name="dialogType">ダイアログの種類</param>
        /// <param name="userInfo">呼び出し元の情報 (記録系: {デバイスID, コンテンツID}、選局系: {チャンネルサービスID})</param>
        public DialogViewModel(MainWindowViewModel mainWindowViewModel, MessageID messageId, DialogType dialogType, object[] userInfo)
        {
            m_mainWindowViewModel = mainWindowViewModel;
            MessageID = messageId;
            DialogType = dialogType;
            m_userInfo = userInfo;
            IsChild = true;
            // Defaults: a zero Timer means no automatic close and uint.MaxValue means no input
            // length limit, until SetTimer or SetInputStringLength change them.
            Timer = TimeSpan.Zero;
            DefaultButton = DefaultButton.None;
            InputStringMaxLength = uint.MaxValue;
            DisplayName = messageId.ToString();

            // 自身の後始末を最初に登録し、呼び出し元のハンドラより先に一覧から外す
            // (ハンドラが同じ MessageID のダイアログを作り直せるように)
            RequestClose += DialogViewModel_RequestClose;
        }

        #region プロパティ

        /// <summary>表示するメッセージ</summary>
        public MessageID MessageID { get; private set; }

        /// <summary>ダイアログの種類</summary>
        public DialogType DialogType { get; private set; }

        /// <summary>呼び出し元の情報</summary>
        public object[] UserInfo
        {
            get { return m_userInfo; }
        }

        /// <summary>メインウィンドウを親にするか</summary>
        public bool IsChild { get; set; }

        /// <summary>自動で閉じるまでの時間 (TimeSpan.Zero: 閉じない)</summary>
        public TimeSpan Timer { get; private set; }

        /// <summary>初期フォーカスのボタン</summary>
        public DefaultButton DefaultButton { get; private set; }

        /// <summary>入力文字列の最大長 (uint.MaxValue: 指定なし)</summary>
        public uint InputStringMaxLength { get; private set; }

        /// <summary>選局確認で表示するチャンネル情報</summary>
        public ChannelInfoforDialog ChannelInfoforDialog { get; private set; }

        /// <summary>録画結果表示の録画モード</summary>
        public RecordMode RecordMode { get; private set; }

        /// <summary>録画が一部失敗しているか</summary>
        public bool IsRecordPartialFlg { get; private set; }

        /// <summary>データ放送の文字入力枠</summary>
        public BrowserInputText BrowserInputText { get; private set; }

        /// <summary>番組切り換え時の代理メッセージ</summary>
        public string ShowRequestText { get; set; }

        /// <summary>表示直後に揺らす (入力のやり直し)</summary>
        public bool ShakeOnInitialized { get; set; }

        /// <summary>終了確認で、終了を妨げている理由</summary>
        public FinishBlockReasonTypes FinishBlockReason { get; set; }

        /// <summary>処理中ダイアログのキャンセル処理</summary>
        public AbortProgressDelegate AbortProgressDelegateProperty { get; set; }

        /// <summary>View が表示するか (false で閉じる)</summary>
        public bool IsShowDialog
        {
            get { return m_isShowDialog; }
            set
            {
                // PropertyChanged is raised only on a real change, so setting the same value twice
                // notifies once.
                if (m_isShowDialog != value)
                {
                    m_isShowDialog = value;
                    OnPropertyChanged("IsShowDialog");
                }
            }
        }

        /// <summary>ダイアログを前面に出す</summary>
        public bool IsActivate
        {
            get { return m_isActivate; }
            set
            {
                // Unlike IsShowDialog, this raises PropertyChanged on every set, even with the
                // same value, so setting true again asks the view once more to bring the dialog
                // forward.
                m_isActivate = value;
                OnPropertyChanged("IsActivate");
            }
        }

        /// <summary>処理中ダイアログの進捗 (%)</summary>
        public int Progress
        {
            get { return m_progress; }
            set
            {
                if (m_progress != value)
                {
                    m_progress = value;
                    OnPropertyChanged("Progress");
                }
            }
        }

        /// <summary>閉じたときの結果 (ボタンで閉じていなければ null)</summary>
        public DialogEventArgs Result
        {
            get { return m_result; }
        }

        #endregion

        /// <summary>入力のやり直しを View に知らせる</summary>
        public event EventHandler ShakeViewRequest;

        #region 設定

        public void SetTimer(TimeSpan timeout)
        {
            Timer = timeout;
        }

        public void SetDefaultButton(DefaultButton defaultButton)
        {
            DefaultButton = defaultButton;
        }

        public void SetInputStringLength(uint length)
        {
            InputStringMaxLength = length;
        }

        public void SetChannelInfoforDialog(ChannelInfoforDialog channelInfo)
        {
            ChannelInfoforDialog = channelInfo;
        }

        public void SetRecordMode(RecordMode recordMode)
        {
            RecordMode = recordMode;
        }

        public void SetRecordPartialFlg(bool isRecordPartial)
        {
            IsRecordPartialFlg = isRecordPartial;
        }

        public void SetBrowserInputText(BrowserInputText browserInputText)
        {
            BrowserInputText = browserInputText;
        }

        /// <summary>
        /// View のボタン・タイマーで閉じるか。false のときは結果だけをハンドラに渡して表示を続け、
        /// 呼び出し元が CloseDialog で閉じる (パスワードの再入力など)
        /// </summary>
        public void SetCloseCommandThrowFlag(bool isThrow)
        {
            m_isCloseCommandThrow = isThrow;
        }

        /// <summary>View のボタンが押されたときの結果 (CloseCommand の前に呼ばれる)</summary>
        public void SetDialogEventArgs(DialogEventArgs args)
        {
            m_dialogEventArgs = args;
        }

        public void OnShakeViewRequest(EventArgs e)
        {
            EventHandler handler = ShakeViewRequest;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion

        #region 呼び出し元の情報

        /// <summary>記録系ダイアログのデバイスID (userInfo[0])</summary>
        public uint GetDeviceId()
        {
            return GetUserInfoUInt(0);
        }

        /// <summary>記録系ダイアログのコンテンツID (userInfo[1])</summary>
        public uint GetContentId()
        {
            return GetUserInfoUInt(1);
        }

        /// <summary>選局系ダイアログのチャンネルサービスID (userInfo[0])</summary>
        public uint GetChannelServiceId()
        {
            return GetUserInfoUInt(0);
        }

        private uint GetUserInfoUInt(int index)
        {
            // Returns uint.MaxValue when the array is null, too short, or the slot is not a boxed
            // uint; a boxed int 5 also fails the is-uint test. Example: userInfo {7u} gives 7 for
            // GetDeviceId but uint.MaxValue for GetContentId, because Length 1 is not greater than
            // index 1.
            if (m_userInfo != null && m_userInfo.Length > index && m_userInfo[index] is uint)
            {
                return (uint)m_userInfo[index];
            }
            return uint.MaxValue;
        }

        #endregion

        #region 表示・閉じる

        /// <summary>
        /// ダイアログを表示し、すぐに戻る。閉じられたとき handler が呼ばれる
        /// (ボタンで閉じたとき DialogEventArgs、それ以外は EventArgs.Empty)
        /// </summary>
        public void ShowMessageAsync(EventHandler handler = null)
        {
            AppTrace.Debug("ShowMessageAsync: MessageID = " + MessageID + ", DialogType = " + DialogType, CATEGORY);
            // The handler joins RequestClose after the constructor's own handler. So when it runs,
            // Result already holds any button result, and on a real close the dialog has already
            // left the owner's list.
            if (handler != null)
            {
                RequestClose += handler;
            }
            if (m_isClosed)
            {
                // 表示前に閉じられた
                return;
            }
            // The flag is set before the list change is announced, so anything reacting to the
            // announcement already reads IsShowDialog as true.
            IsShowDialog = true;
            m_mainWindowViewModel.NotifyDialogViewModelListChanged();
        }

        /// <summary>
        /// ダイアログを表示し、閉じられるまで待つ。UI スレッドではメッセージを回しながら待つ
        /// </summary>
        /// <returns>ボタンで閉じたときの結果、それ以外は null</returns>
        public DialogEventArgs ShowMessageSync()
        {
            ShowMessageAsync(null);

            // Dispatcher.FromThread returns null on a thread that never created a dispatcher. That
            // case takes the blocking wait below instead of a message loop.
            Dispatcher dispatcher = Dispatcher.FromThread(Thread.CurrentThread);
            if (dispatcher != null)
            {
                DispatcherFrame frame = new DispatcherFrame();
                // The m_isClosed check and the storing of m_syncFrame share the lock the close
                // path takes. A close landing between ShowMessageAsync and this point is therefore
                // either seen here, returning at once, or finds the frame and ends it. Without the
                // lock, the frame could be pushed after the close and never end.
                lock (m_closedEvent)
                {
                    if (m_isClosed)
                    {
                        return m_result;
                    }
                    m_syncFrame = frame;
                }
                // PushFrame runs a nested message loop, keeping the UI responsive, until the close
                // path sets Continue to false.
                Dispatcher.PushFrame(frame);
            }
            else
            {
                // A ManualResetEvent stays set once signalled, so this returns at once if the
                // dialog closed before the wait began.
                m_closedEvent.WaitOne();
            }
            AppTrace.Debug("ShowMessageSync closed: MessageID = " + MessageID, CATEGORY);
            return m_result;
        }

        /// <summary>
        /// ダイアログを閉じる (結果なし)。表示前でも一覧から外す
        /// </summary>
        public void CloseDialog()
        {
            AppTrace.Debug("CloseDialog: MessageID = " + MessageID + ", IsShowDialog = " + IsShowDialog, CATEGORY);
            // A second CloseDialog, or one after a button close, does nothing.
            if (m_isClosed)
            {
                return;
            }
            // Marks this close as requested, so DialogViewModel_RequestClose does not stop at the
            // throw-flag check.
            m_isCloseRequested = true;
            m_dialogEventArgs = null;
            CloseCommand.Execute(null);
        }

        private void DialogViewModel_RequestClose(object sender, EventArgs e)
        {
            // Only closes that carry DialogEventArgs overwrite Result; a close with plain
            // EventArgs keeps whatever was already stored.
            DialogEventArgs args = e as DialogEventArgs;
            if (args != null)
            {
                m_result = args;
            }
            // Result is stored before this check, so with the throw flag off, a later handler can
            // read it while the dialog stays on screen.
            if (!m_isCloseCommandThrow && !m_isCloseRequested)
            {
                // 呼び出し元が結果を見て CloseDialog する
                return;
            }
            if (m_isClosed)
            {
                return;
            }

            // View は IsShowDialog の変化でウィンドウを閉じる (一覧の変更通知は、最後のダイアログを出し直させるので送らない)
            m_isClosed = true;
            IsShowDialog = false;
            // The dialog leaves the owner's list before waiters are released, so a ShowMessageSync
            // caller returns only after it is gone from the list.
            m_mainWindowViewModel.DeleteDialog(this);

            // Setting the event and checking the frame under the lock keeps ShowMessageSync from
            // storing a frame between the two steps.
            lock (m_closedEvent)
            {
                m_closedEvent.Set();
                if (m_syncFrame != null)
                {
                    // Ends the nested loop pushed by ShowMessageSync, which then returns m_result.
                    m_syncFrame.Continue = false;
                    m_syncFrame = null;
                }
            }
        }

        #endregion

        /// <summary>
        /// The wait handle is closed only on an explicit dispose; the finalizer path leaves managed
        /// objects alone.
        /// </summary>
        protected override void OnDispose(bool disposing)
        {
            if (disposing)
            {
                m_closedEvent.Close();
            }
            base.OnDispose(disposing);
        }
    }
}
