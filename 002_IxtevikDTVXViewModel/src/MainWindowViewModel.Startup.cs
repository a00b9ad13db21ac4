/*
 * Drives the main window's startup and shutdown and answers record-control queries against its
 * tabs. The constructor builds the first tab, the sub-window and the dialog list, and restores the
 * window state from the database. It also hooks LayerManager and DBManager events and starts the
 * WebSocket server and a background worker without waiting for them. Initialize sets up
 * LayerManager for the application mode, and PrepareStartApplication then opens either the
 * first-time setup window or StartApplication. Each StartApplicationXxx method activates the SDK;
 * if it was already initialized the window opens at once, otherwise the request is saved in
 * m_startMode and its parameter object for StartApplication(false) to replay, after which
 * m_startMode returns to Standby.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Threading.Tasks;
using System.Windows.Controls;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.DB;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.Tracer;
using Ixtevik.WebSocket;
using ChannelInfo = Ixtevik.DigitalTV.ChannelInfo;
using Ixtevik.DTV_X.Model.Utility.Volume;
using Ixtevik.DTV_X.Model.Utility;
using System.Collections.Concurrent;

namespace Ixtevik.DTV_X.ViewModel
{
    public partial class MainWindowViewModel : WorkspaceViewModel
    {
        #region Members

        // リソース管理

        // ダウンロード予約Id
        private List<uint> m_downloadReservationIds = new List<uint>();

        // ダウンロード機器ID
        private List<uint> m_downloadDeviceIds = new List<uint>();

        // EMM取得機器ID
        private List<uint> m_emmCollectionDeviceIds = new List<uint>();

        private IconState m_iconState = IconState.Idle;

        /// <summary>
        /// Holds the channel and fullscreen flag saved by StartApplicationPreviewMode until
        /// StartApplication replays them under Preview_SpecifiedChannel.
        /// StartApplicationToStartDMSRecord reuses the same object but sets only BroadcastingType
        /// and ServiceId, so IsFullscreen keeps whatever value an earlier preview request left.
        /// </summary>
        private StartPreviewParameter m_startPreviewParameter = new StartPreviewParameter();

        /// <summary>
        /// Filled by StartApplicationToStartLiveRecord when activation is deferred, and read by the
        /// StartLiveRec case of StartApplication.
        /// </summary>
        private StartLiveRecordParameter m_startLiveRecParameter = new StartLiveRecordParameter();

        /// <summary>
        /// Filled by StartApplicationFilePlayMode when activation is deferred, and read by the
        /// FilePlay case of StartApplication.
        /// </summary>
        private StartFilePlayParameter m_startFilePlayParameter = new StartFilePlayParameter();

        /// <summary>
        /// Carries the iEPG file path from StartApplicationiEPGReservation to the IEPG case of
        /// StartApplication.
        /// </summary>
        private IEPGReservationParameter m_iEPGReservationParameter = new IEPGReservationParameter();
        #endregion

        /// <summary>
        /// コンテンツの編集画面を開こうとしているコンテンツ
        /// </summary>
        private uint m_contentIdForEdit = 0xffffffff;
        /// <summary>
        /// Overwrites any earlier id. The field starts at uint.MaxValue until this is first called,
        /// and the new value is traced under CATEGORY.
        /// </summary>
        public void SetContentIdForEdit(uint contentId)
        {
            m_contentIdForEdit = contentId;
            AppTrace.Debug($"SetContentIdForEdit:contentId={contentId}", CATEGORY);

        }

        //----------------------------------------------


        /// <summary>
        /// コンテンツ管理様式追加（編集戻し対応）
        /// </summary>
        private EditorialState m_editingContentPreviousEditorialState = (EditorialState)0x7fffffff;

        /// <summary>
        /// アプリケーション規格　禁則チェック検出パーティション
        /// </summary>
        private bool m_isDetectRegisteredPartition = true;

        private DxvaMode m_previousDxvaMode = (DxvaMode)1;

        private Dictionary<uint, ExtractProgressViewModel> m_extractViewModelList = new Dictionary<uint, ExtractProgressViewModel>();

        /// <summary>
        /// Initialize sets this to false in both application-mode branches, replacing the true
        /// initializer.
        /// </summary>
        private bool m_isShowTunerDetachMessage = true;

        /// <summary>
        /// The constructor replaces this default of 24 with VolumeUtility.MaxVolume cast to int.
        /// </summary>
        private int m_volumeMaxValue = 24;

        /// <summary>
        /// Started once in the constructor with OnDoWork as its DoWork handler.
        /// </summary>
        private readonly BackgroundWorker worker = new BackgroundWorker();

        private double m_editAppScaleX_ = 1d;

        private double m_editAppScaleY_ = 1d;

        /// <summary>
        /// A ten-second span: hours 0, minutes 0, seconds 10.
        /// </summary>
        private TimeSpan m_serviceAppearedDueTime = new TimeSpan(0, 0, 10);

        /// <summary>
        /// Lock object that guards m_appearedChannelServiceLists, since a HashSet is not
        /// thread-safe.
        /// </summary>
        private object m_appearedChannelServiceListsLocker = new object();

        private HashSet<uint> m_appearedChannelServiceLists = new HashSet<uint>();

        /// <summary>
        /// メインウィンドウの初期化
        /// </summary>
        public MainWindowViewModel(ApplicationMode applicationMode, string initialData1 = "", string initialData2 = "")
        {
            // メンバー変数初期化
            this.m_applicationMode = applicationMode;
            // The two optional strings are stored unchanged as message keys. When omitted they are
            // empty strings.
            this.ErrorMessageKey = initialData1;
            this.InitMessageKey = initialData2;
            // Subscribes to LayerManager property changes. OnDispose removes a delegate with the
            // same target and method, and delegate equality makes that removal match this
            // subscription.
            LayerManager.GetInstance().PropertyChanged += new PropertyChangedEventHandler(MainWindowViewModel_PropertyChanged);

            // WorkspaceViewModel系
            TabViewModel tab = null;
            // Creates the tab list under the shared s_syncModel lock, so code that takes the same
            // lock sees either no list or a list that already holds the first tab.
            lock (MainWindowViewModel.s_syncModel)
            {
                m_tabViewModels = new List<TabViewModel>();
                tab = new TabViewModel(this, applicationMode);
                m_tabViewModels.Add(tab);
                AppTrace.Debug($"MainWindowViewModel: m_tabViewModels.Add, Count=" + m_tabViewModels.Count, CATEGORY);
            }
            // The first tab becomes the current one outside the lock, and listeners are then told
            // that the tab list has changed.
            TabViewModel = tab;
            NotifyTabViewModelListChanged();

            m_subWindowViewModel = new SubWindowViewModel(this);
            m_prefViewModel = PreferViewModel.GetInstance();
            m_firstPrefViewModel = FirstPreferViewModel.GetInstance();
            // The dialog list is also created under s_syncModel, matching the other code that
            // locks on it.
            lock (MainWindowViewModel.s_syncModel)
            {
            m_dialogViewModelList = new List<DialogViewModel>();
            }

            // [PF02]EPG更新要求通知登録
            DBManager.GetInstance().NotifyRecordUpdated += AppSettingController_Notify;

            // ボリュームを取得する。
            m_volumeMaxValue = (int)VolumeUtility.MaxVolume;

            // MainWindow情報を取得する
            int result = GetMainWindowInfofromDB(out System.Windows.Point mainWindowPosition, out System.Windows.Size mainWindowSize, out WindowState windowState);
            // Only the window state is applied from the database read. If the read fails,
            // WindowState keeps its current value.
            if (PixResult.IsSuccess(result))
            {
                this.WindowState = windowState;
            }
            // RequestClose is hooked here so that closing the window reaches
            // MainWindowViewModel_RequestClose.
            RequestClose += MainWindowViewModel_RequestClose;

            // The WebSocket server starts on the thread pool and is not awaited, so it may still
            // be starting when the constructor returns.
            Task.Run(() =>
            {
                InitializeWebSocketServer();
            });
            // The DoWork handler is attached before RunWorkerAsync so that OnDoWork is the work
            // that runs.
            worker.DoWork += new DoWorkEventHandler(OnDoWork);
            worker.RunWorkerAsync();

            // Display output starts on, per the existing note. Other code can switch it off later.
            IsDisplayOn = true; // 初期状態はディスプレイに表示がONの状態。

        }

        /// <summary>
        /// リソースを解放します。
        /// </summary>
        /// <param name="disposing"></param>
        protected override void OnDispose(bool disposing)
        {
            // The base class is disposed first. The isDisposed guard keeps this class's teardown
            // to a single run even if OnDispose is called again.
            base.OnDispose(disposing);
            if (!isDisposed)
            {
                if (disposing)
                {
                    // The WebSocket server and the DTV control wrapper are stopped only in
                    // MainApplicationMode. Other modes skip this block.
                    if (ApplicationMode.MainApplicationMode == m_applicationMode)
                    {
                        if (m_server != null)
                        {
                            m_server.Stop();
                        }

                        // The static DtvControl reference is cleared before the wrapper is
                        // disposed, so other code reading DTVAccess does not reach a disposed
                        // control.
                        DTVAccess.DtvControl = null;
                        if (m_dtvControlWrapper != null)
                        {
                            m_dtvControlWrapper.Dispose();
                        }
                    }

                    // Every tab is disposed, then the LayerManager and DBManager subscriptions
                    // made in the constructor are removed.
                    foreach (TabViewModel tab in TabViewModels)
                    {
                        tab.Dispose();
                    }
                    LayerManager.GetInstance().PropertyChanged -= new PropertyChangedEventHandler(MainWindowViewModel_PropertyChanged);

                    // Stops the background-task timer that PrepareStartApplication created.
                    DeleteStartBackgroundTaskTimer();

                    m_subWindowViewModel.Dispose();
                    m_prefViewModel.Dispose();



                    // [PF02]EPG更新要求解除
                    DBManager.GetInstance().NotifyRecordUpdated -= new EventHandler<DBEventArgs>(AppSettingController_Notify);
                }
            }
            // Set outside the disposing check, so a finalizer-path call (disposing false) also
            // marks the object disposed.
            isDisposed = true;
        }

        /// <summary>
        /// Runs under s_syncModel. It registers app events, routes LayerManager model events to
        /// EventDispatcher, and initializes LayerManager with mode-specific flags. It returns
        /// LayerManager's result code unchanged.
        /// </summary>
        public int Initialize(InitParameter initParameter, bool isShowMessageSdkInitializing)
        {
            lock (MainWindowViewModel.s_syncModel)
            {

                AppTrace.Debug($"Enter Initialize: IsSdkInitialized={LayerManager.GetInstance().IsSdkInitialized}, isShowMessageSdkInitializing={isShowMessageSdkInitializing}", CATEGORY);

                RegistAppEvent();

                // モデルの初期化
                LayerManager layerManager = LayerManager.GetInstance();
                // Kept for later use by other members of this class.
                m_initParameter = initParameter;

                // Model events raised by LayerManager are forwarded to
                // EventDispatcher.ModelEventHandler from here on.
                layerManager.NotifyAppEvent += new EventHandler<AppEventArgs>(EventDispatcher.ModelEventHandler);
                // 初期化 DTVSDK, DB, 原盤保管ユーティリティ, プリインストールメディアバックアップ&リストアユーティリティ, 電源ボタンモードユーティリティ

                bool s_isPxDMSEnable = false;
                bool isDetectRegisteredPartition;

                // MainApplicationMode disables PxDMS and registered-partition detection. Any other
                // mode enables both. The tuner-detach message flag is false either way.
                if (ApplicationMode.MainApplicationMode == m_applicationMode)
                {
                    s_isPxDMSEnable = false;
                    isDetectRegisteredPartition = false;
                    m_isShowTunerDetachMessage = false;
                }
                else
                {
                    s_isPxDMSEnable = true;
                    isDetectRegisteredPartition = true;
                    m_isShowTunerDetachMessage = false;
                }


                int resultInitialize = PixResult.EDTV_SUCCESS;

                bool IsLaunchedWithoutSDK = false;  //SDKなしで起動したか

                // SDKなしで起動していないかをチェック
                if (!s_isPxDMSEnable)
                {
                    // The without-SDK flag is read only when PxDMS is disabled, which here means
                    // MainApplicationMode. In other modes IsLaunchedWithoutSDK stays false.
                    GetIsLaunchedWithoutSDK(out IsLaunchedWithoutSDK);
                }

                // For a launch that previously ran without the SDK, the flag is cleared first so
                // the next launch takes the normal path. LayerManager is initialized with an extra
                // false argument, and the reservation list then looks up the nearest reservation
                // start time from before the reboot.
                if (IsLaunchedWithoutSDK)
                {
                    SetIsLaunchedWithoutSDK(false);
                    resultInitialize = layerManager.Initialize(s_isPxDMSEnable, initParameter, isDetectRegisteredPartition, false);

                    m_subWindowViewModel.ReservationListViewModel.GetNearestReservationStartTimeBeforeReboot();
                }
                else
                {
                    resultInitialize = layerManager.Initialize(s_isPxDMSEnable, initParameter, isDetectRegisteredPartition);
                    if (PixResult.IsSuccess(resultInitialize))
                    {
                        // Progress dialogs are shown only after a successful initialize and only
                        // when the caller asks. A LegacyWireless device with UseSoftAP gets
                        // MSG01_24, any other device type gets MSG14_06, and LegacyWireless
                        // without SoftAP gets none.
                        if (isShowMessageSdkInitializing && initParameter.CaptureDeviceType == CaptureDeviceType.LegacyWireless && initParameter.UseSoftAP == true)
                        {
                            // UseSoftAPでレシーバーの検出開始が遅く環境によって正常に起動しない場合があるのでその旨を表示する。
                            DialogViewModel dialogViewModel = CreateDialog(MessageID.MSG01_24, DialogType.None, null);  // DIアクセスポイントが切り替えらました。少々お待ちください
                            if (dialogViewModel != null)
                            {
                                // IsChild is false so the dialog is not treated as a child dialog.
                                // ShowMessageAsync is given no handler, so closing the dialog
                                // starts no follow-up action.
                                dialogViewModel.IsChild = false;
                                dialogViewModel.ShowMessageAsync(null);
                            }
                        }
                        else if (isShowMessageSdkInitializing && initParameter.CaptureDeviceType != CaptureDeviceType.LegacyWireless)
                        {
                            // チューナーの起動に時間がかかる場合があるのでその旨を表示する。
                            DialogViewModel dialogViewModel = CreateDialog(MessageID.MSG14_06, DialogType.None_TextCenter, null);  // PaceTVを起動中です
                            if (dialogViewModel != null)
                            {
                                dialogViewModel.IsChild = false;
                                dialogViewModel.ShowMessageAsync(null);
                            }
                        }
                    }
                }



                AppTrace.Debug($"Exit Initialize: IsSdkInitialized={LayerManager.GetInstance().IsSdkInitialized}, resultInitialize={resultInitialize}", CATEGORY);
                // Returning inside the lock releases s_syncModel on exit.
                return resultInitialize;
            }                   // monitor control
        }


        /// <summary>
        /// The first step after Initialize. It picks the first-time setup window or a normal start,
        /// then makes sure the periodic background-task timer exists.
        /// </summary>
        public void PrepareStartApplication()
        {
            AppTrace.Debug($"Enter PrepareStartApplication", CATEGORY);

            bool isFirstLaunchApp = false;
            bool isFinishFirstSetting = false;
            GetIsFirstLauchApp(out isFirstLaunchApp);
            GetIsFinishFirstSetting(out isFinishFirstSetting);

            // The first-time setup window opens when this is the first launch or setup is not
            // finished. Otherwise StartApplication(false) replays whatever start request
            // m_startMode holds.
            if (isFirstLaunchApp || !isFinishFirstSetting)
            {
                ShowWindowChangedEventArgs args = new ShowWindowChangedEventArgs();
                args.WindowMode = ShowWindowChangedEventArgs.ShowWindowMode.FirstPrefer;
                OnShowWindowChanged(args);
            }
            else
            {
                StartApplication(false);
            }

            lock (MainWindowViewModel.s_syncModel)
            {
                // The timer is created only once. Later calls keep the existing timer, which first
                // fires after STARTBACKGROUNDTASK_WAITTIME and then every
                // BACKGROUNDTASK_PERIOD_TIME.
                if (m_timerStartBackgroundTask == null)
                {
                    m_timerStartBackgroundTask = new Timer(StartBackgroundTask, null, STARTBACKGROUNDTASK_WAITTIME, BACKGROUNDTASK_PERIOD_TIME);
                }
            }

            AppTrace.Debug($"Exit PrepareStartApplication", CATEGORY);
        }

        /// <summary>
        /// With isFirst it checks for bad SDK group-table data and then starts preview. Otherwise
        /// it runs the request saved in m_startMode. Either way it resets m_startMode to Standby,
        /// except on the bad-data early return.
        /// </summary>
        public int StartApplication(bool isFirst)
        {
            AppTrace.Debug($"Enter StartApplication: isFirst={isFirst}", CATEGORY);
            int result = PixResult.EDTV_SUCCESS;

            if (isFirst)
            {
                // SDKの不正内部データの検出＆自動吐き出し(非同期)
                bool resultDetectBadData = LayerManager.GetInstance().ExitAppBadGroupTable;
                // When bad data is detected, a modal dialog is shown whose handler is
                // DialogHandler_ExitAppBadGroupTableNumber. The method then returns EDTV_SUCCESS
                // before reaching the m_startMode reset.
                if (resultDetectBadData)
                {
                    DialogViewModel dialogViewModel = CreateDialog(MessageID.MSG01_31, DialogType.Close_Modal, null);  // XXページ不正
                    if (dialogViewModel != null)
                    {
                        dialogViewModel.ShowMessageAsync(DialogHandler_ExitAppBadGroupTableNumber);
                    }

                    return result;
                }

                // A first start always goes to preview with both messages enabled and fullscreen
                // off, whatever m_startMode holds.
                result = StartApplicationPreviewMode(true, true, false);
            }
            else
            {
                // オフラインでViewの見た目を表示する時はViewをリストやライブに変更できないように起動モードを直す
                bool bNonNormalStartMode = false;
                // When offline, only Standby, RecList and Prefer are kept. Any other mode is
                // rewritten to RecList and flagged. For example, a saved Preview becomes RecList,
                // ShowWindowContentsList runs, and MSG01_41 is shown afterwards.
                if (IsOfflineMode)
                {
                    switch (m_startMode)
                    {
                        case StartMode.Standby:
                        case StartMode.RecList:
                        case StartMode.Prefer:
                            break;
                        default:
                            // リストに起動モードを変更する
                            m_startMode = StartMode.RecList;
                            bNonNormalStartMode = true;
                            break;
                    }
                }

                // Each case replays the parameters saved by the matching StartApplicationXxx
                // method. A mode without its own case, such as Home or Preview_SpecifiedChannel's
                // sibling modes, falls to the default preview start.
                switch (m_startMode)
                {
                    case StartMode.Standby:
                        // サイズチェックだけを行います
                        CheckScreenSize(false);
                        break;
                    case StartMode.Preview:
                        result = StartApplicationPreviewMode(true, true, false);
                        break;
                    case StartMode.Preview_SpecifiedChannel:
                        result = ShowWindowPreviewMode(m_startPreviewParameter.BroadcastingType, m_startPreviewParameter.ServiceId, m_startPreviewParameter.IsFullscreen);
                        break;
                    case StartMode.FilePlay:
                        result = ShowWindowFilePlayMode(m_startFilePlayParameter.ContentId, m_startFilePlayParameter.ResumePlay, m_startFilePlayParameter.PlayType);
                        break;
                    case StartMode.RecList:
                        result = ShowWindowContentsList();
                        break;
                    case StartMode.RsvList:
                        result = ShowWindowReservationList();
                        break;
                    case StartMode.SearchList:
                        result = ShowWindowSearchList();
                        break;
                    case StartMode.EPG:
                        result = ShowWindowProgramList();
                        break;
                    case StartMode.IEPG:
                        result = ShowWindowIEPGReservation(m_iEPGReservationParameter.Path);
                        // IEPG, StartDMSRec and StartLiveRec set Standby inside the switch. The
                        // check below therefore also calls SDKInactivateStart(true) after those
                        // one-shot actions, as it does for a plain Standby start.
                        m_startMode = StartMode.Standby;
                        break;
                    case StartMode.StartDMSRec:
                        result = ShowWindowToStartDMSRecord(m_startPreviewParameter.BroadcastingType, m_startPreviewParameter.ServiceId);
                        m_startMode = StartMode.Standby;
                        break;
                    case StartMode.StartLiveRec:
                        result = ShowWindowToStartLiveRecord(m_startLiveRecParameter.BroadcastingType, m_startLiveRecParameter.ServiceId, m_startLiveRecParameter.EventId);
                        m_startMode = StartMode.Standby;
                        break;
                    case StartMode.Prefer:
                        result = StartApplicationPreferMode(true, true, m_preferWorkspace);
                        break;
                    default:
                        result = StartApplicationPreviewMode(true, true, false);
                        break;
                }

                // DIGAコントローラー: SDKを使わないモードでの開始。
                if (m_startMode ==  StartMode.Standby)
                {
                    // Reached only when the mode is Standby after the switch, whether it started
                    // as Standby or was set there by a case above.
                    SDKInactivateStart(true);
                }

                // Set only by the offline rewrite above, so MSG01_41 appears only after an offline
                // mode change.
                if (bNonNormalStartMode)
                {
                    DialogViewModel dialogViewModel = CreateDialog(MessageID.MSG01_41, DialogType.Close, null);  // 通常動作でない状態で起動されました
                    if (dialogViewModel != null)
                    {
                        dialogViewModel.ShowMessageAsync();
                    }
                }
            }

            // The reset means a later StartApplication(false) without a new request does only the
            // Standby screen-size check.
            m_startMode = StartMode.Standby;    // 起動モードの初期化

            AppTrace.Debug($"Exit StartApplication: isFirst={isFirst}", CATEGORY);

            return result;
        }

        // [PF02]SDK以外の機能はアプリを開始出来るかのチェック
        public bool CanStartApplication(bool isShowErrorMessage)
        {
            // Device detection is checked only once the SDK is initialized. Before that the method
            // returns true without checking.
            if (LayerManager.GetInstance().IsSdkInitialized)
            {
                // オンラインのみチェック
                if (!LayerManager.GetInstance().HasDetectedDevice)
                {
                    // 検出操作エラー(PF02[JAPANESE])
                    DialogViewModel dialogViewModel = CreateDialog(IsOfflineMode ? MessageID.MSG01_46 : MessageID.MSG01_14, DialogType.Close, null);
                    if (dialogViewModel != null)
                    {
                        // The dialog uses MSG01_46 when offline and MSG01_14 when online. In both
                        // cases the method returns false.
                        dialogViewModel.ShowMessageAsync();
                    }
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Starts the writer for the given content ids and returns the writer's result code
        /// unchanged to the caller.
        /// </summary>
        public int StartWriter(uint[] contentIds)
        {
            IWriter iWriter = LayerManager.GetInstance().IWriter;

            // 録画中の停止前リセット
            if (IsWriterActive && m_ignoreWriterActive)
            {
                // When the writer is active and m_ignoreWriterActive is set, the running writer is
                // closed with true before the new start.
                iWriter.CloseWriter(true);
            }

            int resultStart = iWriter.StartWriter(contentIds);

            if (!PixResult.IsSuccess(resultStart))
            {
                // Only WRITER_CONTENTS_UPDATING gets a user dialog. Other failure codes are
                // returned without any message.
                if (resultStart == PixResult.WRITER_CONTENTS_UPDATING)
                {
                    DialogViewModel dialogViewModel = CreateDialog(MessageID.MSG09_42, DialogType.Close, null);// アプリケーションを更新中です。しばらく経ってから操作してください
                    if (dialogViewModel != null)
                    {
                        dialogViewModel.ShowMessageAsync();
                    }
                }
            }
            else
            {
                // On success the last activated window reference in LayerManager is cleared.
                LayerManager.GetInstance().LastActivatedWindow = null;  // フォーカスアウトしたウィンドウは破棄しておく
            }

            return resultStart;
        }

        /// <summary>
        /// Returns false when LayerManager has no writer, otherwise the writer's own active state.
        /// </summary>
        public bool IsWriterActive
        {
            get
            {
                IWriter iWriter = LayerManager.GetInstance().IWriter;
                if (iWriter == null)
                {
                    return false;
                }

                return iWriter.IsWriterActive();
            }
        }


        /// <summary>
        /// Checks the screen size, closes an open MSG01_08 dialog and activates the SDK. It then
        /// shows preview now, or saves the request for StartApplication, depending on the SDK
        /// result.
        /// </summary>
        public int StartApplicationPreviewMode(BroadcastingType broadcastingType, ushort serviceId, bool isShowMessageSdkInitializing, bool isShowMessageWifiSetupFail, bool isOfflineStart, bool isFullscreen)
        {
            if (!CheckScreenSize(true))
            {
                // A failed screen-size check returns 1 without activating the SDK.
                return 1;
            }

            // プレビュー系２画面と予約画面が開く可能性のある処理を行うにあたり、
            // 既にEPG更新完了ダイアログが開かれている状況であれば閉じる。
            if (CheckSameDialogCreated(MessageID.MSG01_08))
            {
                // The existing instance is looked up by message id and closed before any window
                // opens.
                GetDialogViewModelInstance(MessageID.MSG01_08).CloseDialog();
            }

            // The resume-play timer is deleted only when a specific broadcasting type is given.
            // The Other value used by the three-argument overload leaves it running.
            if (broadcastingType != BroadcastingType.Other)
            {
                TabViewModel.DeleteResumingPlayTimer();
            }

            // The first argument passes isOfflineStart through. The second is null, the two
            // message flags come from the caller, and the last is true.
            int result = SDKActivate(isOfflineStart, null, isShowMessageSdkInitializing, isShowMessageWifiSetupFail, true);

            AppTrace.Debug("StartApplicationPreviewMode_SDKActive_result : " + result.ToString(), CATEGORY);

            bool isFirstLaunchApp = false;
            bool isFinishFirstSetting = false;
            GetIsFirstLauchApp(out isFirstLaunchApp);
            GetIsFinishFirstSetting(out isFinishFirstSetting);

            // Even after the SDK has been activated, unfinished first-time setup makes the method
            // return 1 without showing or saving anything.
            if (isFirstLaunchApp || !isFinishFirstSetting)
            {
                AppTrace.Debug($"[WARN] StartApplicationPreviewMode, Unfinished first setting.", CATEGORY);
                return 1;
            }

            // 起動モードによって、Activateの成否により表示画面を変える
            if (result == PixResult.EDTV_ALREADY_INITIALIZED)
            {
                // With the SDK already initialized, preview opens at once and its result replaces
                // the activation code, then the PxDMS config confirmation is offered.
                result = ShowWindowPreviewMode(broadcastingType, serviceId, isFullscreen);
                ShowConfirmPxDMSConfigDialog();
            }
            else if (PixResult.IsSuccess(result) || result == PixResult.NO_EPGINFO)
            {
                // Success or NO_EPGINFO defers the preview: the channel and fullscreen flag are
                // saved for StartApplication's Preview_SpecifiedChannel case. Any other failure is
                // returned with m_startMode unchanged.
                m_startMode = StartMode.Preview_SpecifiedChannel;
                m_startPreviewParameter.BroadcastingType = broadcastingType;
                m_startPreviewParameter.ServiceId = serviceId;
                m_startPreviewParameter.IsFullscreen = isFullscreen;
            }

            return result;
        }


        public int StartApplicationPreferMode(bool isShowMessageSdkInitializing, bool isShowMessageWifiSetupFail)
        {
            // Same as the three-argument form with PreferWorkspace.None as the workspace.
            return StartApplicationPreferMode(isShowMessageSdkInitializing, isShowMessageWifiSetupFail, PreferWorkspace.None);
        }


        public int StartApplicationPreferMode(bool isShowMessageSdkInitializing, bool isShowMessageWifiSetupFail, PreferWorkspace space)
        {
            // Unlike the preview start, there is no screen-size check, and the offline flag is
            // always false.
            int result = SDKActivate(false, null, isShowMessageSdkInitializing, isShowMessageWifiSetupFail, true);

            AppTrace.Debug($"StartApplicationPreferMode_SDKActive_result : " + result.ToString(), CATEGORY);

            // 起動モードによって、Activateの成否により表示画面を変える
            if (result == PixResult.EDTV_ALREADY_INITIALIZED)
            {
                // Already initialized: the preference window is requested at once through
                // OnShowWindowChanged, opening on the given workspace.
                ShowWindowChangedEventArgs args = new ShowWindowChangedEventArgs();
                args.WindowMode = ShowWindowChangedEventArgs.ShowWindowMode.Prefer;
                args.StartupPreferWorkspace = space;
                OnShowWindowChanged(args);
            }
            else if (PixResult.IsSuccess(result) || result == PixResult.NO_EPGINFO)
            {
                // Deferred: the Prefer case of StartApplication later passes m_preferWorkspace
                // back into this method.
                m_startMode = StartMode.Prefer;
                m_preferWorkspace = space;
            }

            return result;
        }
        public int StartApplicationPreviewMode(bool isShowMessageSdkInitializing, bool isShowMessageWifiSetupFail, bool isFullscreen)
        {
            // Uses BroadcastingType.Other and ushort.MaxValue as the channel, with offline start
            // off. Through the Other value, the resume-play timer is left alone.
            return StartApplicationPreviewMode(BroadcastingType.Other, ushort.MaxValue, isShowMessageSdkInitializing, isShowMessageWifiSetupFail, false, isFullscreen);
        }
        public int StartApplicationFilePlayMode(uint contentId, bool resumePlay, PlayType type)
        {
            AppTrace.Debug($"[Enter] StartApplicationFilePlayMode(contentId:{contentId}, resume:{resumePlay}, type:{type}", CATEGORY);

            if (!CheckScreenSize(true))
            {
                AppTrace.Debug($"[ERROR] StartApplicationFilePlayMode, CheckScreenSize returned false.", CATEGORY);
                return 1;
            }

            // Both message flags are forced true, and offline start is false.
            int result = SDKActivate(false, null, true, true, true);

            AppTrace.Debug($"StartApplicationFilePlayMode_SDKActive_result : " + result.ToString(), CATEGORY);

            // 起動モードによって、Activateの成否により表示画面を変える
            if (result == PixResult.EDTV_ALREADY_INITIALIZED)
            {
                // Already initialized: playback starts now, its result replaces the activation
                // code, and the PxDMS config confirmation follows.
                result = ShowWindowFilePlayMode(contentId, resumePlay, type);
                ShowConfirmPxDMSConfigDialog();
            }
            else if (PixResult.IsSuccess(result) || result == PixResult.NO_EPGINFO)
            {
                // Deferred: the content id, resume flag and play type are saved for the FilePlay
                // case of StartApplication.
                m_startMode = StartMode.FilePlay;
                m_startFilePlayParameter.ContentId = contentId;
                m_startFilePlayParameter.ResumePlay = resumePlay;
                m_startFilePlayParameter.PlayType = type;
            }

            return result;
        }

        public int StartApplicationOfflineMode()
        {
            if (!CheckScreenSize(true))
            {
                return 1;
            }

            // No messages are shown, and the offline-start argument is false.
            int result = SDKActivate(false, null, false, false, true);

            AppTrace.Debug($"StartApplicationHomeOfflineMode - SDKActive_result : " + result.ToString(), CATEGORY);

            // 起動モードによって、Activateの成否により表示画面を変える
            if (result == PixResult.EDTV_ALREADY_INITIALIZED)
            {
                ShowWindowHomeAndMain();
                ShowConfirmPxDMSConfigDialog();
            }
            else if (PixResult.IsSuccess(result) || result == PixResult.NO_EPGINFO)
            {
                // StartApplication has no Home case. When offline it is rewritten to RecList,
                // otherwise it falls to the default preview start.
                m_startMode = StartMode.Home;
            }

            return result;


        }

        public int StartApplicationContentsListOfflineMode()
        {
            // Starts the contents list in offline form: no initialization or Wi-Fi messages, and
            // isOfflineStart true.
            return StartApplicationContentsListMode(false, false, true);
        }

        public int StartApplicationContentsListMode(bool isShowMessageSdkInitializing, bool isShowMessageWifiSetupFail, bool isOfflineStart)
        {
            if (!CheckScreenSize(true))
            {
                return 1;
            }

            // The caller's offline flag is passed through to SDKActivate.
            int result = SDKActivate(isOfflineStart, null, isShowMessageSdkInitializing, isShowMessageWifiSetupFail, true);

            AppTrace.Debug($"StartApplicationContentsListMode_SDKActive_result : " + result.ToString(), CATEGORY);

            // 起動モードによって、Activateの成否により表示画面を変える
            if (result == PixResult.EDTV_ALREADY_INITIALIZED)
            {
                // The contents list opens at once. Its return value is not kept, so the activation
                // code is returned.
                ShowWindowContentsList();
                ShowConfirmPxDMSConfigDialog();
            }
            else if (PixResult.IsSuccess(result) || result == PixResult.NO_EPGINFO)
            {
                m_startMode = StartMode.RecList;
            }

            return result;
        }


        /// <summary>
        /// There is no screen-size check here. This method passes false as the last SDKActivate
        /// argument, where the other start methods pass true.
        /// </summary>
        public int StartApplicationiEPGReservation(string path, bool isShowMessageSdkInitializing, bool isShowMessageWifiSetupFail)
        {
            AppTrace.Debug("Enter StartApplicationiEPGReservation : path = " + path, CATEGORY);

            int result = SDKActivate(false, null, isShowMessageSdkInitializing, isShowMessageWifiSetupFail, false);

            AppTrace.Debug($"StartApplicationiEPGReservation_SDKActive_result : " + result.ToString(), CATEGORY);

            // 起動モードによって、Activateの成否により表示画面を変える
            if (result == PixResult.EDTV_ALREADY_INITIALIZED)
            {
                // With the SDK already initialized, the iEPG file is processed now. Otherwise only
                // its path is saved, and StartApplication's IEPG case uses it once and then sets
                // Standby.
                ShowWindowIEPGReservation(path);
                ShowConfirmPxDMSConfigDialog();
            }
            else if (PixResult.IsSuccess(result) || result == PixResult.NO_EPGINFO)
            {
                m_startMode = StartMode.IEPG;
                m_iEPGReservationParameter.Path = path;
            }

            AppTrace.Debug($"Exit StartApplicationiEPGReservation", CATEGORY);

            return result;
        }

        /// <summary>
        /// Same pattern as the other start methods. The deferred path is replayed by
        /// StartApplication's EPG case through ShowWindowProgramList.
        /// </summary>
        public int StartApplicationProgramListMode(bool isShowMessageSdkInitializing, bool isShowMessageWifiSetupFail)
        {
            if (!CheckScreenSize(true))
            {
                return 1;
            }

            int result = SDKActivate(false, null, isShowMessageSdkInitializing, isShowMessageWifiSetupFail, true);

            AppTrace.Debug("StartApplicationProgramListMode_SDKActive_result : " + result.ToString(), CATEGORY);

            // 起動モードによって、Activateの成否により表示画面を変える
            if (result == PixResult.EDTV_ALREADY_INITIALIZED)
            {
                ShowWindowProgramList();
                ShowConfirmPxDMSConfigDialog();
            }
            else if (PixResult.IsSuccess(result) || result == PixResult.NO_EPGINFO)
            {
                m_startMode = StartMode.EPG;
            }

            return result;
        }
        /// <summary>
        /// Same pattern. The deferred path is replayed by StartApplication's RsvList case through
        /// ShowWindowReservationList.
        /// </summary>
        public int StartApplicationReserveListMode(bool isShowMessageSdkInitializing, bool isShowMessageWifiSetupFail)
        {
            if (!CheckScreenSize(true))
            {
                return 1;
            }

            int result = SDKActivate(false, null, isShowMessageSdkInitializing, isShowMessageWifiSetupFail, true);

            AppTrace.Debug($"StartApplicationReserveListMode_SDKActive_result : " + result.ToString(), CATEGORY);

            // 起動モードによって、Activateの成否により表示画面を変える
            if (result == PixResult.EDTV_ALREADY_INITIALIZED)
            {
                ShowWindowReservationList();
                ShowConfirmPxDMSConfigDialog();
            }
            else if (PixResult.IsSuccess(result) || result == PixResult.NO_EPGINFO)
            {
                m_startMode = StartMode.RsvList;
            }

            return result;
        }

        /// <summary>
        /// Same pattern with the Wi-Fi failure message always off. The deferred path is replayed by
        /// the SearchList case.
        /// </summary>
        public int StartApplicationSearchListMode(bool isShowMessageSdkInitializing)
        {
            if (!CheckScreenSize(true))
            {
                return 1;
            }

            int result = SDKActivate(false, null, isShowMessageSdkInitializing, false, true);

            // The trace text repeats the reserve-list label even though this is the search-list
            // start.
            AppTrace.Debug($"StartApplicationReserveListMode_SDKActive_result : " + result.ToString(), CATEGORY);

            // 起動モードによって、Activateの成否により表示画面を変える
            if (result == PixResult.EDTV_ALREADY_INITIALIZED)
            {
                ShowWindowSearchList();
                ShowConfirmPxDMSConfigDialog();
            }
            else if (PixResult.IsSuccess(result) || result == PixResult.NO_EPGINFO)
            {
                m_startMode = StartMode.SearchList;
            }

            return result;
        }

        /// <summary>
        /// There is no screen-size check. On the deferred path the result is forced to
        /// EDTV_SUCCESS, so a NO_EPGINFO activation reports success to the caller.
        /// </summary>
        public int StartApplicationToStartDMSRecord(BroadcastingType broadcastingType, ushort serviceId, bool isShowMessageSdkInitializing, bool isShowMessageWifiSetupFail)
        {
            AppTrace.Debug($"Enter StartApplicationToStartDMSRecord: broadcastingType = {broadcastingType}, serviceId = {serviceId}, isShowMessageSdkInitializing = {isShowMessageSdkInitializing}, isShowMessageWifiSetupFail = {isShowMessageWifiSetupFail}", CATEGORY);
            int result = SDKActivate(false, null, isShowMessageSdkInitializing, isShowMessageWifiSetupFail, true);

            AppTrace.Debug($"StartApplicationToStartDMSRecord_SDKActive_result: {result}", CATEGORY);

            if (result == PixResult.EDTV_ALREADY_INITIALIZED)
            {
                result = ShowWindowToStartDMSRecord(broadcastingType, serviceId);
                // The PxDMS config confirmation follows only a successful immediate record start.
                // A failed start returns its code without the confirmation.
                if (Ixtevik.DTV_X.Model.PixResult.IsSuccess(result))
                {
                    ShowConfirmPxDMSConfigDialog();
                }
            }
            else if (PixResult.IsSuccess(result) || result == PixResult.NO_EPGINFO)
            {
                m_startMode = StartMode.StartDMSRec;
                m_startPreviewParameter.BroadcastingType = broadcastingType;
                m_startPreviewParameter.ServiceId = serviceId;
                result = PixResult.EDTV_SUCCESS;
            }

            AppTrace.Debug($"Exit StartApplicationToStartDMSRecord", CATEGORY);
            return result;
        }
        /// <summary>
        /// Activates with no messages and no screen-size check. Unlike the DMS start, no PxDMS
        /// confirmation follows the immediate path.
        /// </summary>
        public int StartApplicationToStartLiveRecord(BroadcastingType broadcastingType, ushort serviceId, ushort eventId)
        {
            AppTrace.Debug($"Enter StartApplicationToStartLiveRecord: broadcastingType = {broadcastingType}, serviceId = {serviceId}, timerType = {eventId}", CATEGORY);
            int result = SDKActivate(false, null, false, false, true);

            AppTrace.Debug($"StartApplicationToStartLiveRecord_SDKActive_result: {result}", CATEGORY);

            if (result == PixResult.EDTV_ALREADY_INITIALIZED)
            {
                result = ShowWindowToStartLiveRecord(broadcastingType, serviceId, eventId);
            }
            else if (PixResult.IsSuccess(result) || result == PixResult.NO_EPGINFO)
            {
                m_startMode = StartMode.StartLiveRec;
                m_startLiveRecParameter.BroadcastingType = broadcastingType;
                m_startLiveRecParameter.ServiceId = serviceId;
                m_startLiveRecParameter.EventId = eventId;
                // As with the DMS start, a deferred NO_EPGINFO activation is reported as
                // EDTV_SUCCESS.
                result = PixResult.EDTV_SUCCESS;
            }
            AppTrace.Debug($"Exit StartApplicationToStartLiveRecord", CATEGORY);
            return result;

        }


        /// <summary>
        /// 予約IDが示す録画予約を停止し、停止結果を返す。
        /// 内部APIのため結果番号自体は未定義。
        /// </summary>
        /// <param name="reservationId">停止対象となる録画予約の予約ID</param>
        /// <returns>
        /// 処理結果: 0(成功) 6(失敗:停止対象が未存在) その他(失敗)
        /// </returns>
        public int StopReservationRecord(uint reservationId)
        {
            AppTrace.Debug($"Enter StopReservationRecord(reservationId = {reservationId}", CATEGORY);

            // 対象のTabViewModelを検索
            TabViewModel targetTabViewModel = null;
            // Picks the first tab whose reservation id matches. Tabs with no ReservationInfo are
            // skipped.
            foreach (TabViewModel tabViewModel in TabViewModels)
            {
                if (tabViewModel.ReservationInfo != null)
                {
                    if (tabViewModel.ReservationInfo.ReservationId == reservationId)
                    {
                        targetTabViewModel = tabViewModel;
                        break;
                    }
                }
            }

            if (targetTabViewModel == null)
            {
                AppTrace.Debug("StopReservationRecord: targetTabViewModel == null", CATEGORY);
                // With no matching tab, AppConst.kProcNoData is returned and nothing is stopped.
                return AppConst.kProcNoData;
            }

                // A failed stop returns the tab's error code. Any success code from StopRecord is
                // reported as 0.
                int errStopRecord = targetTabViewModel.StopRecord(false);
                if (!PixResult.IsSuccess(errStopRecord))
                {
                    AppTrace.Debug($"StopReservationRecord: errStopRecord = {errStopRecord}", CATEGORY);
                    return errStopRecord;
                }
            


            AppTrace.Debug($"Exit StopReservationRecord", CATEGORY);
            return 0;
        }

        /// <summary>
        /// DMS録画中か
        /// </summary>
        /// <param name="deviceId">録画中の判断条件とするデバイスID</param>
        public bool IsDMSRecording(uint deviceId)
        {
            // A tab counts only if it is recording, that recording is a DMS recording, and its
            // play view's device id equals deviceId. Any one matching tab is enough.
            foreach (TabViewModel tabViewModel in TabViewModels)
            {
                if (tabViewModel.IsRecording && tabViewModel.IsDMSRecording && tabViewModel.ViewRecPlayViewModelDeviceId == deviceId)
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// DMS録画停止
        /// 内部APIのため件数自体は未定義
        /// </summary>
        /// <returns>
        /// 処理結果: 0(成功) その他(失敗)
        /// </returns>
        public int StopDMSRecord()
        {
            AppTrace.Debug($"Enter StopDMSRecord", CATEGORY);

            // 対象のTabViewModelを検索
            TabViewModel targetTabViewModel = null;
            // The first tab that is both recording and DMS recording is the one stopped. Any later
            // matching tabs are left alone.
            foreach (TabViewModel tabViewModel in TabViewModels)
            {
                if (tabViewModel.IsRecording && tabViewModel.IsDMSRecording)
                {
                    targetTabViewModel = tabViewModel;
                    break;
                }
            }

            if (targetTabViewModel == null)
            {
                AppTrace.Debug("StopDMSRecord: targetTabViewModel == null", CATEGORY);
                // Returns the fixed code 4119 when no tab is DMS recording.
                return 4119;
            }

            // The tab's failure code is passed through. Success is reported as 0.
            int errStopRecord = targetTabViewModel.StopDMSRecord();
            if (!PixResult.IsSuccess(errStopRecord))
            {
                AppTrace.Debug("StopDMSRecord: errStopRecord = " + errStopRecord, CATEGORY);
                return errStopRecord;
            }

            AppTrace.Debug($"Exit StopDMSRecord", CATEGORY);
            return 0;
        }

        /// <summary>
        /// Reads the signal and channel info of the first DMS-recording tab. isTuned is true only
        /// when the channel info was read and the signal is locked.
        /// </summary>
        public int GetDMSRecChannelInfo(out ChannelInfo channelInfo, out SignalParameter signalParam, out bool isTuned)
        {
            AppTrace.Debug($"Enter GetDMSRecChannelInfo", CATEGORY);

            // 対象のTabViewModelを検索
            TabViewModel targetTabViewModel = null;
            // The out values are set before any return, so callers get null and false on the early
            // exits.
            channelInfo = null;
            signalParam = null;
            isTuned = false;
            foreach (TabViewModel tabViewModel in TabViewModels)
            {
                if (tabViewModel.IsRecording && tabViewModel.IsDMSRecording)
                {
                    targetTabViewModel = tabViewModel;
                    break;
                }
            }

            if (targetTabViewModel == null)
            {
                AppTrace.Debug("GetDMSRecChannelInfo: targetTabViewModel == null", CATEGORY);
                // Same fixed 4119 code as StopDMSRecord when no tab is DMS recording.
                return 4119;
            }

            int errGetSiganalParameter = targetTabViewModel.GetSiganalParameter(out signalParam);
            // A null signal parameter also ends the method. If its code was a success, that
            // success code is returned with signalParam null.
            if (!PixResult.IsSuccess(errGetSiganalParameter) || signalParam == null)
            {
                AppTrace.Debug("GetDMSRecChannelInfo: errGetSiganalParameter = " + errGetSiganalParameter, CATEGORY);
                return errGetSiganalParameter;
            }

            // A channel-info failure is only traced. The method goes on, and the failure shows up
            // only through isTuned staying false.
            int errGetChannelInfo = targetTabViewModel.GetChannelInfo(out channelInfo);
            if (!PixResult.IsSuccess(errGetChannelInfo) || channelInfo == null)
            {
                // チャンネル情報が取得出来ないことはあり得るが
                // 録画中確認時に電波無し(通常録画中に画像音声がなくなっている場合など)となる
                AppTrace.Debug("GetDMSRecChannelInfo: errGetChannelInfo = " + errGetChannelInfo, CATEGORY);
            }

            // チャンネル情報が取得出来ていれば現状操作可能と判断する。
            // 現在はチューナー情報のロック状態と持っていないのはあるが、この判定は使わなくても問題ない判断
            // チューナー情報のロック状態のみだと画面裏で録画状態から切り替わった場合の判定が出来ないので止めた。
            if (PixResult.IsSuccess(errGetChannelInfo) && signalParam.IsLocked)
            {
                // Example: channel info reads fine and IsLocked is false, so isTuned stays false
                // but the method still returns 0.
                isTuned = true;
            }

            AppTrace.Debug($"Exit GetDMSRecChannelInfo", CATEGORY);
            // Returns 0 whether or not the channel info was read. channelInfo may be null on this
            // path.
            return 0;
        }

    }

}
