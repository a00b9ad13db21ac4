/*
 * Main-window view-model: it keeps the window, tab, dialog and icon state that the view binds to,
 * and raises events that ask the view to show, close or resize windows. Most values are not stored
 * here but worked out on each read from the LayerManager singleton, the tab list, the settings DB
 * or an external tool. As a result, several setters throw away the value they are given and only
 * raise PropertyChanged, so that bindings read the getter again. Shared lists are read under
 * s_syncModel and handed out as copies. A PropertyChanged handler reacts to HasDetectedDevice by
 * showing offline or recovery dialogs, and to IsSdkInitialized by watching the writer's IsWriting
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using Ixtevik.Tracer;
using Ixtevik.DigitalTV.Type;
using AppConfig = Ixtevik.DTV_X.Config.AppConfig;
using Ixtevik.WebSocket;
using Ixtevik.WebSocket.Data;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.DB;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// メインウィンドウのViewModel
    /// </summary>
    public partial class MainWindowViewModel : WorkspaceViewModel
    {
        #region インポート

        /// <summary>
        /// Windowsセッション情報を取得する
        /// </summary>
        /// <returns>コンソールに接続されているセッションID</returns>
        [DllImport("kernel32.dll")]
        public static extern int WTSGetActiveConsoleSessionId();

        #endregion インポート


        #region  静的フィールド

        /// <summary>
        /// 1000 × 30 = 30,000 milliseconds. It is declared as uint, unlike the int background-task
        /// timings further down.
        /// </summary>
        private const uint SDK_INACTIVATE_WAIT_TIME = 1000 * 30; // 30秒

        /// <summary>
        /// 競技ジャンルコード
        /// </summary>
        private const byte GENRE_CODE_SPORTS = 1;

        /// <summary>
        /// STVXEditorの名称
        /// </summary>
        private const string STVXEDITOR_NAME = "STVXEditor";

        /// <summary>
        /// 録画情報管理ツールの名称
        /// </summary>
        public const string RECORD_MANAGE_TOOL_NAME = "RecordManageTool";

        /// <summary>
        /// 録画情報管理ツールの引数
        /// </summary>
        public const string RECORD_MANAGE_TOOL_ARG = "/retry";

        /// <summary>
        /// Cognitiveアプリの名称
        /// </summary>
        private const string COGNITIVE_APP_NAME = "PixCognitive";
        /// <summary>
        /// Cognitive起動キー
        /// </summary>
        private const string COGNITIVE_START_KEY = "<COGNITIVE_START_KEY>";

        /// <summary> バックグラウンドタスク起動待ち時間 </summary>
        private const int STARTBACKGROUNDTASK_WAITTIME = 10 * 1000;
        /// <summary> バックグラウンドタスク実行間隔 </summary>
        private const int BACKGROUNDTASK_PERIOD_TIME = 60 * 60 * 1000;

        #endregion 静的フィールド


        #region フィールド

        /// <summary> アプリケーションモード </summary>
        private ApplicationMode m_applicationMode = new ApplicationMode();

        ///<summary> タブビューモデルリスト </summary>
        private List<TabViewModel> m_tabViewModels = new List<TabViewModel>();

        /// <summary> アクティブなタブビューモデル </summary>
        private TabViewModel m_activeTabViewModel;

        /// <summary> 環境設定ビューモデル </summary>
        private PreferViewModel m_prefViewModel;

        /// <summary> 初回起動時の環境設定ビューモデル </summary>
        private FirstPreferViewModel m_firstPrefViewModel;

        /// <summary> サブウィンドウのビューモデル </summary>
        private SubWindowViewModel m_subWindowViewModel;

        /// <summary>
        /// アイコンサブ状態
        /// </summary>
        private IconSubState m_iconSubState;

        /// <summary> 番組スキャン中 </summary>
        private bool m_isProgramScanning;

        /// <summary> 移動中か </summary>
        private bool m_isMoving;

        /// <summary> 移動用ウィンドウ表示か </summary>
        private bool m_isShowMoveWindow;

        /// <summary>
        /// メインウィンドウが表示されるときスプラッシュを表示するか
        /// </summary>
        private bool m_isShowSplash;

        /// <summary> ビューモデルリスト </summary>
        private List<DialogViewModel> m_dialogViewModelList;

        /// <summary> 起動モード </summary>
        private StartMode m_startMode;

        /// <summary>
        /// 環境設定 ワークスペース
        /// </summary>
        // ReSharper disable once InconsistentNaming
        private PreferWorkspace m_preferWorkspace;

        /// <summary> SDK 非アクティブ化タイマー </summary>
        private Timer m_timerSdkInactivate;

        /// <summary>
        /// チューナー切断時の録画停止情報リスト
        /// </summary>
        private List<StopRecordInfoForTunerDetached> m_stopRecInfoListForTunerDetached;

        /// <summary> [オフライン起動時]SDK初期化ダイアログ表示中か </summary>
        private bool m_isShowDialogOfflineModeInitializingSDK;

        /// <summary> バックグラウンドタスク起動用タイマー </summary>
        private Timer m_timerStartBackgroundTask;

        /// <summary> WiFi 設定情報エラーメッセージ表示中か </summary>
        private bool m_isShowWifiSetupErrorMessage;

        /// <summary> ブロック要因の表示 </summary>
        private MessageID m_blockReasonMessageID = MessageID.NONE;

        /// <summary> タスクトレイまで格納された状態で、録画情報削除アプリを起動するか </summary>
        private bool m_isErrorOccurredGoToTaskTray;

        /// <summary> ウィンドウの状態（通常表示、最小化、最大化）</summary>
        private WindowState m_windowState;

        /// <summary> コンテンツのみの領域の最小サイズ（論理値、DIPs） </summary>
        private double m_minWidthClientAreaLogical;

        /// <summary> コンテンツのみの領域の最小サイズ（論理値、DIPs） </summary>
        private double m_minHeightClientAreaLogical;

        /// <summary> 最前面に常時表示するかどうか </summary>
        private bool m_topmost;

        /// <summary>
        /// SubWindowVisible
        /// </summary>
        private bool m_isSubWindowVisible;

        /// <summary>
        /// サーバーCOREインスタンス
        /// </summary>
        private WebSocketServer m_server = null;

        /// <summary> SDKコントローラー </summary>
        private DtvControlWrapper m_dtvControlWrapper;

        /// <summary>
        /// Starts false. The thread-pool check started from the IsWriting handler latches it to
        /// true once the SDK is initialized and the writer reports it is no longer writing.
        /// </summary>
        private bool m_ignoreWriterActive = false;

        private Timer m_serviceAppearedTimer;

        /// <summary> コンテンツドラッグ領域内の移動中がどうか </summary>
        private bool m_isContentMoving;

        /// <summary> 破棄済みか </summary>
        private bool isDisposed;

        #endregion フィールド


        #region

        /// <summary>
        /// Windowの表示状態の変更時に確実に通知するためのイベント
        /// </summary>
        /// <remarks>
        /// IsOpenWindow, IsVisible, WindowStateの設定場所や値をまとめて通知する
        /// WindowState, IsVisible以外のプロパティは非公開プロパティのため、直接bindingされることはない
        /// WindowState, IsVisibleをbindingする場合でも、state, visible値がon→Off, ToggleButton.IsCheckedがon→offに対するイベントは発行されないことに注意する
        /// ※userが直接ウィンドウ操作では該当のデータ変更イベントまでは発生しない
        /// </remarks>
        public event ShowWindowChangedEventHandler ShowWindowChanged;

        /// <summary>
        /// Windowの表示状態の変更時に確実に通知するためのイベント発行メソッド
        /// </summary>
        /// <param name="e"></param>
        private void OnShowWindowChanged(ShowWindowChangedEventArgs e)
        {
            // Any show-type change clears the go-to-tray error flag. TaskTray and FinishApp keep it,
            // so the tray state survives those.
            if (e != null &&
                e.WindowMode != ShowWindowChangedEventArgs.ShowWindowMode.TaskTray &&
                e.WindowMode != ShowWindowChangedEventArgs.ShowWindowMode.FinishApp)
            {
                // The flag is cleared before any subscriber runs, so handlers for every mode other
                // than TaskTray and FinishApp already see it as false.
                m_isErrorOccurredGoToTaskTray = false;
            }

            // If e is null the tray flag is left unchanged, but the null args are still passed to
            // the subscribers. If no handler is attached, nothing is raised.
            if (ShowWindowChanged != null)
            {
                ShowWindowChanged(this, e);
            }
        }

        /// <summary>
        /// Raised through OnCloseViewDialogRequest with this view-model as sender. The
        /// CloseDialogEventArgs are passed on exactly as given.
        /// </summary>
        public event CloseDialogEventHandler CloseViewDialogRequest;
        private void OnCloseViewDialogRequest(CloseDialogEventArgs e)
        {
            if (CloseViewDialogRequest != null)
            {
                CloseViewDialogRequest(this, e);
            }
        }

         public event ShowViewRequestEventHandler ShowViewRequest;

        /// <summary>
        /// Request for showing sub window
        /// </summary>
        /// <param name="e"></param>
        public void OnShowViewRequest(ShowViewRequestEventArgs e)
        {
            // This raiser is public, unlike the close-dialog one, so code outside this class can
            // request a view. Without subscribers the call does nothing.
            if (ShowViewRequest != null)
            {
                ShowViewRequest(this, e);
            }
        }

        /// <summary>
        /// メインウィンドウのサイズが変化開始するときに、DTV-Xへの通知処理を行う。
        /// </summary>
        public void MainWindow_StartSizeChanging()
        {
            // Window control hears about the start of a resize only in MainApplicationMode. In any
            // other application mode the resize is not passed on.
            if (this.ApplicationMode == ApplicationMode.MainApplicationMode)
            {
                DTVAccess.DtvControl.IWindowControl.OnStartWindowSizeChanging();
            }
        }

        /// <summary>
        /// TemporaryWindowVisibleでON/OFFを切り替え続けると再生運転状態と一時停止状態が入りまじるため、明示的にイベントを送る
        /// </summary>
        public event EventHandler TogglePreviewWindowStateRequest;

        /// <summary>
        /// プレビューウィンドウ状態切替要求イベントを発行する
        /// </summary>
        /// <param name="e"></param>
        public void OnTogglePreviewWindowStateRequest(EventArgs e)
        {
            // A separate explicit event, so the view can switch the preview state directly instead
            // of inferring it from visibility flips.
            if (TogglePreviewWindowStateRequest != null)
            {
                TogglePreviewWindowStateRequest(this, e);
            }
        }

        public event EventHandler AppRebooted;

        private bool IsFinishing { get; set; }

        //recoverDialog表示
        private void MainWindowViewModel_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // Offline handling happens only when offline recording is enabled in AppConfig. When
            // it is disabled, a HasDetectedDevice change also fails the IsSdkInitialized name
            // check below, so nothing happens.
            if (e.PropertyName == "HasDetectedDevice" && AppConfig.IsEnableOfflineRecord)
            {
                // The IsOfflineMode setter only raises a notification, and the if below reads the
                // getter again. With the SDK initialized that getter gives !HasDetectedDevice.
                // Before initialization it launches the external device-count tool.
                IsOfflineMode = !LayerManager.GetInstance().HasDetectedDevice;

                if (IsOfflineMode)
                {
                    // Device lost: the modal Yes dialog MSG01_41 is shown asynchronously, and
                    // DetectOfflineCallback handles the answer. If CreateDialog returns null, no
                    // dialog appears but the method still returns here.
                    DialogViewModel dialog = this.CreateDialog(MessageID.MSG01_41, DialogType.Yes_Modal);
                    if (dialog != null)
                    {
                        dialog.ShowMessageAsync(this.DetectOfflineCallback);
                    }
                    return;
                }
                else
                {
                    // Device back: the recovery dialog MSG09_40 is offered only while the
                    // recording-list window is open, and RecContentsReloadCallback handles the
                    // answer. Otherwise nothing is shown.
                    if (DTVAccess.DtvControl.IWindowControl.IsOpenWindow(Ixtevik.WebSocket.Data.WindowType.RecList))
                    {
                        DialogViewModel dialogRecover = this.CreateDialog(MessageID.MSG09_40, DialogType.Yes_Modal);
                        if (dialogRecover != null)
                        {
                            dialogRecover.ShowMessageAsync(this.RecContentsReloadCallback);
                        }
                        return;
                    }
                }
            }
            else if (e.PropertyName.Equals("IsSdkInitialized"))
            {
                // A new handler instance is built each time IsSdkInitialized changes. It captures
                // this view-model and ignores every writer notification except IsWriting.
                PropertyChangedEventHandler writerPropertyChanged = new PropertyChangedEventHandler((object s, PropertyChangedEventArgs arg) =>
                {
                    // IWriter.IsWritingが変化する度にアイコン状態を更新
                    if (arg.PropertyName.Equals("IsWriting"))
                    {
                        if (LayerManager.GetInstance().IsSdkInitialized)
                        {
                            bool valueNew = LayerManager.GetInstance().IWriter.IsWriting;
                            // The old value is not read from anywhere; it is taken as the negation
                            // of the new one. For example, a new value of true is logged as "False
                            // → True".
                            bool valueOld = !valueNew;
                            Ixtevik.Tracer.AppTrace.Debug(string.Format(
                                    "[INFO] handler, IsWriting changed {0} → {1}", valueOld, valueNew), "[VM:MainWindow]");
                        }

                        // Whichever way IsWriting changed, the icon setter receives Busy. That
                        // setter discards the value and only raises IconViewState, so bindings
                        // re-run the getter: Busy while writing, otherwise a state chosen from
                        // recordings and SDK status.
                        Action updateIconViewState = new Action(() =>
                        {
                            IconViewState = IconState.Busy;
                        });

                        // UIスレッドで処理を行う
                        var dispatcher = System.Windows.Application.Current.Dispatcher;
                        // Writer notifications may arrive off the UI thread. CheckAccess runs the
                        // update inline on the dispatcher thread; otherwise BeginInvoke queues it
                        // and returns without waiting.
                        if (dispatcher.CheckAccess())
                        {
                            updateIconViewState();
                        }
                        else
                        {
                            dispatcher.BeginInvoke(updateIconViewState);
                        }

                        // IsWriting が無効になるのを監視
                        Action writeActiveTrigger = new Action(() =>
                        {
                            // WriterアクティブをBusy表示に反映する処理を監視
                            if (LayerManager.GetInstance().IsSdkInitialized && !LayerManager.GetInstance().IWriter.IsWriting)
                            {
                                // This check queries LayerManager twice, so it runs on the thread
                                // pool via Task.Run. The flag is set only when the SDK is
                                // initialized and writing has stopped at the moment the task runs.
                                Ixtevik.Tracer.AppTrace.Debug("[INFO] Set IgnoreWriterActive:true.", "[VM:Event]");
                                m_ignoreWriterActive = true;
                            }
                        });

                        // 重いのでスレッドプールでやる。
                        Task.Run(writeActiveTrigger);
                    }
                });

                // IWriter is cast to INotifyPropertyChanged. If the writer does not implement it,
                // the cast throws InvalidCastException. The add branch runs when IsSdkInitialized
                // is now true; the remove branch runs when it is false.
                if (LayerManager.GetInstance().IsSdkInitialized)
                {
                    ((INotifyPropertyChanged)LayerManager.GetInstance().IWriter).PropertyChanged += writerPropertyChanged;
                    Ixtevik.Tracer.AppTrace.Debug("[INFO] MainWindowViewModel_PropertyChanged, IsWriting watch handler added.", "[VM:MainWindow]");
                }
                else
                {
                    ((INotifyPropertyChanged)LayerManager.GetInstance().IWriter).PropertyChanged -= writerPropertyChanged;
                    Ixtevik.Tracer.AppTrace.Debug("[INFO] MainWindowViewModel_PropertyChanged, IsWriting watch handler removed.", "[VM:MainWindow]");
                }
            }
        }

        // 最大化/最小化ボタンが有効化・無効化に変更するイベント
        // Windowが表示されていない時に登録すると、Windowのハンドル取得に失敗して動かないので、初期化が終わった後に登録している
        public event EventHandler BrowserResizeRequest;
        /// <summary>
        /// Raised with a fresh empty EventArgs and this view-model as sender. The comments above
        /// say it is registered only after initialization, once the window handle exists.
        /// </summary>
        private void OnBrowserResizeRequest()
        {
            if (BrowserResizeRequest != null)
            {
                BrowserResizeRequest(this, new EventArgs());
            }
        }

        #endregion
        

        /// <summary>
        /// Returns a new List copied under s_syncModel, so callers can loop over it while other
        /// threads change m_tabViewModels. Adding to or removing from the copy does not affect the
        /// internal list, but the TabViewModel objects are shared.
        /// </summary>
        public List<TabViewModel> TabViewModels
        {
            get
            {
                lock (s_syncModel)
                {
                    return new List<TabViewModel>(m_tabViewModels);
                }
            }
        }

        /// <summary>
        /// Active tab, compared by reference. On a real change it logs the old and new TabId, state
        /// and device IDs (or "== null"), swaps the field, then raises TabViewModel. Setting the
        /// same instance again logs and notifies nothing.
        /// </summary>
        public TabViewModel TabViewModel
        {
            get { return m_activeTabViewModel; }
            set
            {
                if (m_activeTabViewModel != value)
                {
                    if (m_activeTabViewModel != null)
                    {
                        AppTrace.Debug("OldTabViewModel set: " +
                                        "TabId=" + m_activeTabViewModel.TabId + ", " +
                                        "State=" + m_activeTabViewModel.TabViewModelState + ", " +
                                        "ViewRecPlayerDeviceId=" + m_activeTabViewModel.ViewRecPlayViewModelDeviceId + ", " +
                                        "FilePlayerDeviceId=" + m_activeTabViewModel.FilePlayViewModelDeviceId,
                                        "[VM:Tab]");
                    }
                    else
                    {
                        AppTrace.Debug("OldTabViewModel == null", "[VM:Tab]");
                    }

                    m_activeTabViewModel = value;

                    if (m_activeTabViewModel != null)
                    {
                        AppTrace.Debug("NewTabViewModel set: " +
                                        "TabId=" + m_activeTabViewModel.TabId + ", " +
                                        "State=" + m_activeTabViewModel.TabViewModelState + ", " +
                                        "ViewRecPlayerDeviceId=" + m_activeTabViewModel.ViewRecPlayViewModelDeviceId + ", " +
                                        "FilePlayerDeviceId=" + m_activeTabViewModel.FilePlayViewModelDeviceId,
                                        "[VM:Tab]");
                    }
                    else
                    {
                        AppTrace.Debug("NewTabViewModel == null", "[VM:Tab]");
                    }
                    OnPropertyChanged("TabViewModel");
                }
            }
        }

        public SubWindowViewModel SubWindowViewModel
        {
            get { return m_subWindowViewModel; }
        }

        /// <summary>
        /// Reading this getter has a side effect: if a MSG01_10 dialog has been created, that
        /// dialog is closed before the preference view-model is returned.
        /// </summary>
        public PreferViewModel PreferViewModel
        {
            get
            {
                if (CheckSameDialogCreated(MessageID.MSG01_10))//選局中、編集済み番組再読み込み中
                {
                    // No null check here. This relies on CheckSameDialogCreated having just
                    // reported a dialog for the same message ID.
                    DialogViewModel dialog = GetDialogViewModelInstance(MessageID.MSG01_10);
                    dialog.CloseDialog();
                }
                return m_prefViewModel;
            }
        }


        /// <summary>
        /// Only a real change updates the field. In that case both IsMoving and IconViewState are
        /// raised, so the icon is re-evaluated along with the move flag.
        /// </summary>
        public bool IsMoving
        {
            get { return m_isMoving; }
            set
            {
                if (m_isMoving != value)
                {
                    m_isMoving = value;
                    OnPropertyChanged("IsMoving");

                    // 外部動画フレームの抽出を行っているときにウィンドウを移動すると、待受けアイコンから放度アイコンへの切り替わりが遅延するので、ここで呼び出しを追加する
                    OnPropertyChanged("IconViewState");
                }
            }
        }

        /// <summary>
        /// Returns true at the first tab that is both recording and DMS-recording. With no tabs, or
        /// none matching, it returns false. The loop walks the locked snapshot from TabViewModels.
        /// </summary>
        public bool IsDelivery
        {
            get
            {
                foreach (TabViewModel tabViewModel in TabViewModels)
                {
                    if (tabViewModel.IsRecording && tabViewModel.IsDMSRecording)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The field is updated on change, but no PropertyChanged is raised, so bindings are not
        /// told about writes made through this setter.
        /// </summary>
        public bool IsShowMoveWindow
        {
            get { return m_isShowMoveWindow; }
            set
            {
                if (m_isShowMoveWindow != value)
                {
                    m_isShowMoveWindow = value;
                }
            }
        }

        /// <summary>
        /// Priority order: writer writing gives Busy. Otherwise any recording gives Normal when
        /// deviceCount is 0 and Busy when it is positive. Otherwise an uninitialized SDK gives
        /// Idle, and anything else gives Normal. The result is cached in m_iconState under
        /// s_syncModel.
        /// </summary>
        public IconState IconViewState
        {
            get
            {
                lock (s_syncModel)
                {
                    IWriter writer = LayerManager.GetInstance().IWriter;
                    // A null writer counts as not writing, so evaluation falls through to the
                    // recording check instead of throwing.
                    if ((writer != null) && writer.IsWriting)
                    {
                        // 録画処理中
                        m_iconState = IconState.Busy;
                    }
                    // 録画予約中・録画中
                    else if (IsRecording(out uint deviceCount, out _))
                    {
                        // Example: with the writer idle, IsRecording true and deviceCount 2, the
                        // icon is Busy. The same recording state with deviceCount 0 gives Normal.
                        if (deviceCount == 0)
                        {
                            // DMS録画予約中・録画中
                            m_iconState = IconState.Normal;
                        }
                        else
                        {
                            // DTV録画予約中・DTV、DMS録画中
                            m_iconState = IconState.Busy;
                        }
                    }
                    else if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        // スタンバイ時
                        m_iconState = IconState.Idle;
                    }
                    else
                    {
                        // 通常時
                        m_iconState = IconState.Normal;
                    }

                    return m_iconState;
                }
            }
            // The assigned value is ignored. Any assignment only raises IconViewState, which is
            // how the writer handler forces the getter to recompute.
            set
            {
                OnPropertyChanged("IconViewState");
            }
        }

        /// <summary>
        /// Gives Delivery while IsDelivery is true and Default otherwise, cached in m_iconSubState.
        /// Like IconViewState, the setter discards its value and only notifies.
        /// </summary>
        public IconSubState IconViewSubState
        {
            get
            {
                lock (s_syncModel)
                {
                    // IsDelivery reads TabViewModels, which locks s_syncModel again on this same
                    // thread. Monitor locks are re-entrant, so this nested lock does not deadlock.
                    if (IsDelivery)
                    {
                        //  配信中
                        m_iconSubState = IconSubState.Delivery;
                    }
                    else
                    {
                        // 配信未使用
                        m_iconSubState = IconSubState.Default;
                    }

                    return m_iconSubState;
                }
            }
            set
            {
                OnPropertyChanged("IconViewSubState");
            }
        }

        /// <summary>
        /// Offline start is allowed only when the SDK is neither initializing nor initialized. Both
        /// flags are read under s_syncModel; the final true is returned after the lock is released.
        /// </summary>
        public bool CanOfflineStart
        {
            get
            {
                lock (s_syncModel)
                {
                    // 事前初期化中の場合
                    if (LayerManager.GetInstance().IsSdkInitializing)
                    {
                        return false;
                    }

                    if (LayerManager.GetInstance().IsSdkInitialized)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// 選局等のスタートキーに反応したとき、バックグラウンドのタブがあればこのプロパティでビューモデルを取得する
        /// （最も小さいタブ番号を返します）
        /// 起動時は記録中以外のタブが存在しているので、
        /// 起動直後は本プロパティでビューモデルを取得すると、意図しないタブビューモデルを取得してしまうことがあります注意
        /// </summary>
        public TabViewModel BackgroundTabViewModel_SmallTabId
        {
            // Linear scan over background-record and prepare-background-reserve tabs that keeps
            // the lowest TabId. For example, matching ids 3 and 1 give the tab with id 1. A
            // candidate replaces the current one only when its id is strictly smaller, so on equal
            // ids the first one seen stays. Returns null when no tab matches.
            get
            {
                TabViewModel tab = null;
                foreach (TabViewModel viewModel in TabViewModels)
                {
                    if (viewModel.TabViewModelState == TabViewModel.State.BackgroundRecordState ||
                        viewModel.TabViewModelState == TabViewModel.State.PrepareBackgroundReserveRecordState)
                    {
                        if (tab == null)
                        {
                            tab = viewModel;
                        }
                        else if (tab.TabId > viewModel.TabId)
                        {
                            tab = viewModel;
                        }
                    }
                }
                return tab;
            }
        }

        /// <summary>
        /// 選局等のスタートキーに反応したとき、バックグラウンドのタブがあればこのプロパティでビューモデルを取得する
        /// （２番目に小さいタブ番号を返します）
        /// 起動時は記録中以外のタブが存在しているので、
        /// 起動直後は本プロパティでビューモデルを取得すると、意図しないタブビューモデルを取得してしまいことがありますので注意
        /// </summary>
        public TabViewModel BackgroundTabViewModel_LargeTabId
        {
            // Same filter, but keeps the highest TabId, replacing only on a strictly larger id.
            // For example, matching ids 1 and 3 give the tab with id 3.
            get
            {
                TabViewModel tab = null;
                foreach (TabViewModel viewModel in TabViewModels)
                {
                    if (viewModel.TabViewModelState == TabViewModel.State.BackgroundRecordState ||
                        viewModel.TabViewModelState == TabViewModel.State.PrepareBackgroundReserveRecordState)
                    {
                        if (tab == null)
                        {
                            tab = viewModel;
                        }
                        else if (tab.TabId < viewModel.TabId)
                        {
                            tab = viewModel;
                        }
                    }
                }

                // 小さいのと同じ場合は未使用とみなす
                if (tab == BackgroundTabViewModel_SmallTabId)
                {
                    // This is a reference comparison with a fresh SmallTabId scan. With exactly
                    // one matching tab both scans pick the same object, so null is returned to
                    // mean there is no second background tab.
                    return null;
                }

                return tab;
            }
        }

        /// <summary>
        /// 切替前のスケーリング種別
        /// </summary>
        public DxvaMode PreviousDxvaMode
        {
            get { return m_previousDxvaMode; }
        }

        /// <summary>
        /// ブロック要因の表示
        /// 以下の順に優先的に表示される
        /// 上から優先順位が高い
        /// WifiSetupError, SdkInitialize, ReceptionKeysChanged, ReceptionPositionsChanged, TunerError
        /// </summary>
        public MessageID BlockReasonMessageID
        {
            // Starts as MessageID.NONE and notifies only on an actual change. The setter does not
            // apply the priority order listed above; whoever sets it chooses the message.
            get { return m_blockReasonMessageID; }
            private set
            {
                if (m_blockReasonMessageID != value)
                {
                    m_blockReasonMessageID = value;
                    OnPropertyChanged("BlockReasonMessageID");
                }
            }
        }

        /// <summary>
        /// デバイスIDのリストを取得する(ダウンロード予約)
        /// </summary>
        public bool IsDownloadReserved
        {
            get
            {
                // True when at least one reservation ID is held; an empty collection gives false.
                if (m_downloadReservationIds.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// デバイスIDのリストを取得する(ダウンロードEMM取得中)
        /// </summary>
        public bool IsDownloading
        {
            get
            {
                // True when at least one device ID is held in m_downloadDeviceIds.
                if (m_downloadDeviceIds.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// デバイスIDのリストを取得する(ダウンロードEMM取得中)
        /// </summary>
        public bool IsEmmCollecting
        {
            get
            {
                // True when at least one device ID is held in m_emmCollectionDeviceIds.
                if (m_emmCollectionDeviceIds.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 番組情報取得中フラグ
        /// </summary>
        public bool IsProgramScanning
        {
            get { return m_isProgramScanning; }
        }

        /// <summary>
        /// 新着メール通知フラグ
        /// </summary>
        public bool IsNewMail
        {
            get;
            set;
        }

        /// <summary>
        /// 未読リモコン受信メッセージ通知フラグ
        /// </summary>
        public bool IsUnreadReceiverMessage
        {
            get;
            set;
        }

        /// <summary>
        /// ダイアログViewModelのListを取得
        /// </summary>
        public ObservableCollection<DialogViewModel> DialogViewModelList
        {
            // Every read builds a new ObservableCollection copied under s_syncModel. Changes to
            // the returned collection and its CollectionChanged events never reach
            // m_dialogViewModelList, so a binding sees new dialogs only when it reads this
            // property again.
            get
            {
                lock (s_syncModel)
                {
                    return new ObservableCollection<DialogViewModel>(m_dialogViewModelList);
                }
            }
        }

        /// <summary>
        /// 初期化ブロック フラグ
        /// </summary>
        public bool IsInitializeBlock
        {
            // The flag itself lives in the LayerManager singleton. Reads and writes both take
            // s_syncModel, and every write is traced, even when the value is unchanged.
            get
            {
                lock (s_syncModel)
                {
                    return LayerManager.GetInstance().IsInitializeBlock;
                }
            }
            set
            {
                lock (s_syncModel)
                {
                    AppTrace.Debug("初期化ブロックフラグ: value = " + value, "[VM:Boot]");
                    LayerManager.GetInstance().IsInitializeBlock = value;
                }
            }
        }

        /// <summary>
        /// BS機能の有効／無効状態
        /// </summary>
        public bool IsSupportBS
        {
            get
            {
                lock (s_syncModel)
                {
                    // Before the SDK is initialized, BS is reported as supported (true). Only
                    // after initialization is LayerManager asked.
                    if (LayerManager.GetInstance().IsSdkInitialized)
                    {
                        return LayerManager.GetInstance().IsSupportBS();
                    }
                    return true;
                }
            }
        }

        /// <summary>
        /// ADTV機能の有効／無効状態
        /// </summary>
        public bool IsSupportADTV
        {
            get
            {
                lock (s_syncModel)
                {
                    // Same rule as BS: ADTV counts as supported until the SDK is initialized and
                    // LayerManager can answer.
                    if (LayerManager.GetInstance().IsSdkInitialized)
                    {
                        return LayerManager.GetInstance().IsSupportADTV();
                    }
                    return true;
                }
            }
        }

        /// <summary>
        /// 取り込み処理中情報リストを取得する
        /// </summary>
        public Dictionary<uint, ExtractProgressViewModel> ExtractViewModelList
        {
            // Unlike TabViewModels and DialogViewModelList, this returns the live dictionary
            // itself rather than a copy.
            get { return m_extractViewModelList; }
        }

        /// <summary>
        /// アプリケーションモードを取得する
        /// </summary>
        public ApplicationMode ApplicationMode
        {
            get { return m_applicationMode; }
        }

        /// <summary>
        /// 音量最大を取得する
        /// </summary>
        public int VolumeMaxValue
        {
            get { return m_volumeMaxValue; }
        }

        /// <summary>
        /// コンテンツ移動の可否
        /// </summary>
        public bool IsContentsMoving
        {
            get { return m_isContentMoving; }
            set
            {
                if (m_isContentMoving != value)
                {        
                    m_isContentMoving = value;

                    // While contents are moving, the recording-list window is marked as not
                    // closable; when moving ends it becomes closable again.
                    DTVAccess.DtvControl.IWindowControl.SetCanClose(Ixtevik.WebSocket.Data.WindowType.RecList, !m_isContentMoving);
                    
                    // Only the move-ended transition closes the MSG14_11 dialog, and only if it
                    // has been created.
                    if (m_isContentMoving == false)
                    {
                        // DMS一覧の巻き戻しダイアログ抑止
                        CloseDialogIfCreated(MessageID.MSG14_11);
                    }
                }
            }
        }

        /// <summary>
        /// ディスプレイ状態
        /// </summary>
        public bool IsDisplayOn
        {
            get;
            set;
        }

        /// <summary>
        /// 編集モードのプロパティです
        /// </summary>
        public bool IsEditing
        {
            // Reads the content ID being edited from the ViewModelSettingInfo record.
            // uint.MaxValue means no edit, and any other value means editing. In
            // EditApplicationMode the getter logs and returns false at once.
            get
            {
                if (m_applicationMode == ApplicationMode.EditApplicationMode)
                {
                    // 編集モードで実行している時に参照すべきではありません。
                    AppTrace.Debug("IsEditing : invalid applicationMode, m_applicationMode=" + m_applicationMode, CATEGORY);
                    return false;
                }

                // GetValue fills this one-element array through ref. A non-zero err, or an array
                // set to null, is treated as not editing.
                object[] getValue = new object[1];
                int err = DBManager.GetInstance().GetValue(
                        DBInfo.ViewModelSettingInfo,
                        0,
                        Ixtevik.DTV_X.DB.Record.ContentIdForEdit,
                        ref getValue);
                if (err != 0)
                {
                    AppTrace.Debug("IsEditing : errGetValue=" + err, CATEGORY);
                    return false;
                }

                if (getValue == null)
                {
                    return false;
                }

                // Unboxing cast: the DB must hold a boxed uint here, or InvalidCastException is
                // thrown. For example, a stored 42 gives dbResult true, and uint.MaxValue gives
                // false.
                uint contentId = (uint)getValue[0];
                bool dbResult = !(contentId == uint.MaxValue);

                bool isExistExe = IsSTVXEditorExists();

                // A stored ID while IsSTVXEditorExists reports false is treated as stale. The
                // record is reset to uint.MaxValue, the SetValue result is only logged, and false
                // is returned, so later reads see no edit. If the editor exists, the DB value
                // decides.
                if (dbResult == true && isExistExe == false)
                {
                    // プロセス不一致のため、初期化
                    err = DBManager.GetInstance().SetValue(
                        DBInfo.ViewModelSettingInfo, // ユーザーデータ
                        0,               // 使用頻度
                        Ixtevik.DTV_X.DB.Record.ContentIdForEdit,         // 現在編集中のコンテンツID　(SP1LKDC-627対応)
                        new object[] { uint.MaxValue });
                    AppTrace.Warn("編集中 content" + " id がDBに残ったままなので初期化:" + err, CATEGORY);
                    return false;
                }

                return dbResult;
            }
        }

        /// <summary>
        /// チューナーレスであるか否かのプロパティ
        /// </summary>
        public bool IsTunerlessMode
        {
            get { return LayerManager.GetInstance().IsTunerlessMode; }
        }


        /// <summary>
        /// オフラインモードであるか否かのプロパティ。
        /// オフラインモードに変化したときはプロパティ変更通知を行う。
        /// </summary>
        public bool IsOfflineMode
        {
            // Always false when offline recording is disabled. With the SDK initialized it is
            // !HasDetectedDevice. Otherwise every read launches RecordManageTool, and a count of
            // 0, including the 0 forced on a failed launch, gives true.
            get
            {
                bool OfflineFlag = false;
                if (AppConfig.IsEnableOfflineRecord)
                {
                    if (LayerManager.GetInstance().IsSdkInitialized)
                    {
                        OfflineFlag = !LayerManager.GetInstance().HasDetectedDevice;
                    }
                    else
                    {
                        OfflineFlag = (GetDeviceCountWithoutSDK() == 0);
                    }
                }
                return OfflineFlag;
            }
            // The value is discarded. The setter only raises IsOfflineMode, and only when offline
            // recording is enabled, so bindings re-read the computed getter.
            set
            {
                if (AppConfig.IsEnableOfflineRecord)
                {
                    //PIXIMW-92 画面対応 - オフラインメッセージの表示対応 暫定
                    OnPropertyChanged("IsOfflineMode");
                }
            }
        }

        // サーバーのポート番号を取得する
        public int PortNumber
        {
            // m_server starts as null and must be assigned before this is read; otherwise a
            // NullReferenceException is thrown.
            get { return m_server.PortNumber; }
        }

        /// <summary>
        /// 録画情報管理ツールを使って、SDKを使わずにデバイス数を取得する
        /// </summary>
        /// <returns>デバイス数</returns>
        private int GetDeviceCountWithoutSDK()
        {
            bool existExe = false;
            int ret;

            // Runs RecordManageTool.exe with /DeviceCount and takes the number ProcessUtility.Run
            // passes back in ret as the device count. If Run reports failure, ret is set to 0.
            if (ProcessUtility.Run(RECORD_MANAGE_TOOL_NAME + ".exe", "/DeviceCount", out ret))
            {
                AppTrace.Info("GetDeviceCountWithoutSDK: 録画情報管理ツールの起動 成功", "[View][Boot]");
            }
            else // 起動失敗
            {
                AppTrace.Error("GetDeviceCountWithoutSDK: 録画情報管理ツールの起動 失敗, existExe = " + existExe, "[View][Boot]");
                ret = 0;
            }
            return ret;
        }

        /// <summary>
        /// ペアレンタル制限により一時停止しているか
        /// </summary>
        public bool IsPausedbyLimitOfParental { get; set; }

        public bool GetNeeddeleterunregistry()
        {
            return m_needdeleterunregistry;
        }

        #region ウィンドウ/ソース表示状態

        /// <summary>
        /// ウィンドウの状態プロパティです。通常表示、最小化、最大化を表します。
        /// </summary>
        public WindowState WindowState
        {
            get { return m_windowState; }
            set
            {
                // Early return on an equal value, so WindowState is raised only on real
                // transitions. IsFullscreen is computed from this field.
                if (value == m_windowState)
                {
                    return;
                }

                m_windowState = value;
                OnPropertyChanged("WindowState");
            }
        }

        /// <summary>
        /// コンテンツのみの領域の最小サイズの幅（論理値、DIPs）
        /// </summary>
        public double MinWidthClientAreaLogical
        {
            get { return m_minWidthClientAreaLogical; }
            set
            {
                // Exact == comparison on doubles. A NaN value never equals the stored one, so
                // assigning NaN always stores it and notifies.
                if (value == m_minWidthClientAreaLogical)
                {
                    return;
                }

                m_minWidthClientAreaLogical = value;
                OnPropertyChanged("MinWidthClientAreaLogical");
            }
        }

        /// <summary>
        /// コンテンツのみの領域の最小サイズの高さ（論理値、DIPs）
        /// </summary>
        public double MinHeightClientAreaLogical
        {
            get { return m_minHeightClientAreaLogical; }
            set
            {
                // Same exact-equality rule as the width: only a differing value is stored and
                // raised.
                if (value == m_minHeightClientAreaLogical)
                {
                    return;
                }

                m_minHeightClientAreaLogical = value;
                OnPropertyChanged("MinHeightClientAreaLogical");
            }
        }

        /// <summary>
        /// 最前面に常時表示するかどうかのプロパティです。
        /// 常時表示する場合がTrue、常時表示しない場合がFalse
        /// </summary>
        public bool Topmost
        {
            get { return m_topmost; }
            set
            {
                // Order matters: the field is updated, then persisted through SetTopmostDB, then
                // Topmost is raised, so handlers see an already-saved value. Assigning the current
                // value skips both the DB write and the notification.
                if (value == m_topmost)
                {
                    return;
                }

                m_topmost = value;

                SetTopmostDB(m_topmost);

                OnPropertyChanged("Topmost");
            }
        }

        /// <summary>
        /// フルスクリーン表示されているかどうかのフラグです。
        /// WindowStateがMaximized
        /// </summary>
        public bool IsFullscreen
        {
            // True only when the window is Maximized; Normal and Minimized both give false.
            get { return WindowState == WindowState.Maximized; }
        }

        /// <summary>
        /// サブウィンドウの表示中かどうかのフラグです。
        /// </summary>
        public bool IsSubWindowVisible
        {
            get
            {
                return m_isSubWindowVisible;
            }
            set
            {
                if (m_isSubWindowVisible != value)
                {
                    m_isSubWindowVisible = value;
                    OnPropertyChanged("IsSubWindowVisible");
                }
            }
        }

        /// <summary>
        /// 編集アプリスケールX
        /// </summary>
        public double EditAppScaleX
        {
            get { return m_editAppScaleX_; }
            set
            {
                // Scale values follow the same pattern: an equal value returns early, and a
                // different one is stored and raised under its own property name.
                if (m_editAppScaleX_ == value)
                {
                    return;
                }
                m_editAppScaleX_ = value;
                OnPropertyChanged("EditAppScaleX");
            }
        }

        /// <summary>
        /// 編集アプリスケールY
        /// </summary>
        public double EditAppScaleY
        {
            get { return m_editAppScaleY_; }
            set
            {
                // Same early-return rule for the Y scale, independent of EditAppScaleX, so each
                // axis notifies on its own.
                if (m_editAppScaleY_ == value)
                {
                    return;
                }
                m_editAppScaleY_ = value;
                OnPropertyChanged("EditAppScaleY");
            }
        }
        #endregion ウィンドウ/ソース表示状態

        #region エラー時の内部状態

        /// <summary>
        /// エラーメッセージを表示するときに設定するキーです
        /// </summary>
        public string ErrorMessageKey { get; set; }

        /// <summary>
        /// 初期化メッセージを表示するときに設定するキーです。
        /// </summary>
        public string InitMessageKey { get; set; }

        /// <summary>
        /// シャットダウン中かどうか
        /// </summary>
        private bool IsShutdowning { get; set; }

        #endregion エラー時の内部状態
    }
}
