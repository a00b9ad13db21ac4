/*
 * Drives one tab's combined viewing-and-recording player through a state machine held in m_state,
 * where each change goes through the ViewRecPlayViewModelState setter under the shared
 * MainWindowViewModel.s_syncModel lock. StartPreview creates the player for a channel, moving the
 * state from not-created to created, and then selects the channel. StopPreview stops the tuner's
 * preview and moves each live state to its background counterpart; RestartPreview starts the
 * preview again and maps each background state back to live. A PlayViewTimer, started when a start
 * or restart succeeds and stopped on stop or close, calls UpdatePlayerTimer. Failures come back as
 * PixEnum result codes, and StopPreview also turns any exception into one.
 */
using System;
using Ixtevik.DigitalTV;
using Ixtevik.Tracer;

using Ixtevik.DTV_X.Types;
using Ixtevik.Common;
using Ixtevik.DTV_X.Model;
using System.Threading;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DTV_X.ViewModel
{
    public partial class ViewRecPlayViewModel : CommonPlayViewModel
    {
        private const int TIMERSHOW_INTERVAL = 1000;

        /// <summary>
        /// Starts in the not-created state, which is the only state StartPreview and
        /// CloseViewRecPlayViewModel accept.
        /// </summary>
        private State m_state = State.ViewRecPlayerNotCreatedState;
        /// <summary>
        /// Both off-timer fields start at EndOfEvent; RecOffTimerType returns m_recOffTimerType as
        /// it stands.
        /// </summary>
        private RecOffTimerType m_recOffTimerType = RecOffTimerType.EndOfEvent;
        private RecOffTimerType m_defaultOffTimerType = RecOffTimerType.EndOfEvent;

        private bool m_flagThroughStopRecordEvent;

        /// <summary>
        /// Initialized to uint.MaxValue; ContentId returns this field unchanged.
        /// </summary>
        private uint m_contentsId = uint.MaxValue;
        private uint m_eventRelayContentsId = uint.MaxValue;

        private PlayViewTimer m_playViewTimer;

        private ReservationInfoEx m_reservationInfo;

        // サービス一時停止時に視聴記録を記録するかの設定を保持する．
        private HowToSkipChannelAtServiceSuspend m_howToSkipChannelAtServiceSuspend;

        /// <summary>
        /// Both events are created signaled, so a wait on them returns at once until some code
        /// resets them.
        /// </summary>
        private ManualResetEvent m_waitClearAfterStartRecordEvent = new ManualResetEvent(true);
        private ManualResetEvent m_waitClearAfterStopRecordEvent = new ManualResetEvent(true);

        private bool m_isMPEG2Mode = true; // Option_U70_ThroughRecord の対応

        private bool m_channelSelectedOSD = false; // OSD用の処理完了済みフラグ

        private uint m_selectedChannelInVideoProtectionError = uint.MaxValue; // DMS 制御信号のエラーメッセージ 「視聴できません コピー制御情報により」を表示させるとき、視聴する放送を退避する変数 

        private bool m_isRequestStopRecord = false;

        private bool m_isDMSRecording = false;

        // リキャスト最適化のために EpgDataIsUpdated を無視するかのフラグ
        private bool m_isIgnoreNextEventUpdate = true;

        // テロップ表示遅延のために Live/PauseLive の再開時刻を遅延させるためのタイマ
        private Timer m_resumingPlayTimer;

        /// <summary>
        /// Registers application events and wires UpdatePlayerTimer as the timer callback, but does
        /// not start the timer; StartPreview and RestartPreview start it only after they succeed.
        /// </summary>
        public ViewRecPlayViewModel(TabViewModel tabViewModel) : base(tabViewModel, ApplicationMode.MainApplicationMode)
        {
            AppTrace.Debug(DebugInfo("ViewRecPlayViewModel"), VMTRC_ViewRecPlay);

            this.RegistAppEvent();

            m_playViewTimer = new PlayViewTimer();
            m_playViewTimer.PlayTimer = new PlayTimerCallBack(this.UpdatePlayerTimer);
        }

        #region IDisposable member
        private bool isDisposed = false;

        /// <summary>
        /// The base class is disposed first. The timer is stopped before it is disposed. isDisposed
        /// is set to true even when disposing is false, so a later call with disposing true no
        /// longer frees the timer.
        /// </summary>
        protected override void OnDispose(bool disposing)
        {
            base.OnDispose(disposing);

            if (isDisposed == false)
            {
                if (disposing)
                {
                    // マネージ リソースを解放する
                    m_playViewTimer.StopTimer();
                    m_playViewTimer.Dispose();
                }
            }

            isDisposed = true;
        }
        #endregion

        /// <summary>
        /// The getter reads m_state without taking the lock; the setter takes it.
        /// </summary>
        public State ViewRecPlayViewModelState
        {
            get
            {
                return m_state;
            }
            set
            {
                lock (MainWindowViewModel.s_syncModel)
                {
                    // Assigning the current value again returns here, so the tab is notified only
                    // when the state actually changes.
                    if (m_state == value) return;

                    AppTrace.Debug(DebugInfo("ViewRecPlayViewModelState set: newState=" + value), VMTRC_VRPVM_STATE);
                    m_state = value;
                }

                //ViewRecPlayViewModelState 未初期化時の NotifyTabViewModelStateChanged
                //Attr[0] == null がでるので 上記 lock文を抜けた後，実施
                m_tabViewModel.NotifyTabViewModelStateChanged();
            }
        }

        public RecOffTimerType RecOffTimerType
        {
            get { return m_recOffTimerType; }
        }

        /// <summary>
        /// Returns the reservation only in the four reservation-record states, live or background,
        /// prepared or running. In any other state callers get null, even when m_reservationInfo
        /// still holds a value.
        /// </summary>
        public ReservationInfoEx ReservationInfo
        {
            get
            {
                lock (MainWindowViewModel.s_syncModel)
                {
                    if (ViewRecPlayViewModelState == State.LiveReserveRecordState ||
                        ViewRecPlayViewModelState == State.BackgroundReserveRecordState ||
                        ViewRecPlayViewModelState == State.PrepareLiveReserveRecordState ||
                        ViewRecPlayViewModelState == State.PrepareBackgroundReserveRecordState)
                    {
                        return m_reservationInfo;
                    }

                    return null;
                }
            }
        }

        /// <summary>
        /// Falls back to FullSoft when the SDK is not initialized, no player has been created, or
        /// m_mediaPlayer is null. Only with a live player does it ask the player's output for the
        /// real mode.
        /// </summary>
        public DxvaMode Dxva
        {
            get
            {
                lock (MainWindowViewModel.s_syncModel)
                {
                    if (LayerManager.GetInstance().IsSdkInitialized == false)
                    {
                        AppTrace.Debug(DebugInfo("Dxva: SDK isn't initialized"), VMTRC_ViewRecPlay);
                        return DxvaMode.FullSoft;
                    }

                    if (ViewRecPlayViewModelState == State.ViewRecPlayerNotCreatedState)
                    {
                        AppTrace.Debug(DebugInfo("Dxva: this.ViewRecPlayViewModelState == State.ViewRecPlayerNotCreatedState"), VMTRC_ViewRecPlay);
                        return DxvaMode.FullSoft;
                    }

                    if (m_mediaPlayer == null)
                    {
                        AppTrace.Debug(DebugInfo("Dxva: m_mediaPlayer == null"), VMTRC_ViewRecPlay);
                        return DxvaMode.FullSoft;
                    }

                    return m_mediaPlayer.IOutput.GetDxvaMode();
                }
            }
        }

        /// <summary>
        /// Returns false when the SDK is not initialized, the player is not created, or
        /// m_mediaPlayer is not a ViewRecPlayer. Otherwise it reports the tuner's own preview flag.
        /// </summary>
        public bool IsPreview
        {
            get
            {
                lock (MainWindowViewModel.s_syncModel)
                {
                    if (LayerManager.GetInstance().IsSdkInitialized == false)
                    {
                        AppTrace.Debug(DebugInfo("IsPreview: SDK isn't initialized"), VMTRC_ViewRecPlay);
                        return false;
                    }

                    if (ViewRecPlayViewModelState == State.ViewRecPlayerNotCreatedState)
                    {
                        AppTrace.Debug(DebugInfo("IsPreview: this.ViewRecPlayViewModelState == State.ViewRecPlayerNotCreatedState"), VMTRC_ViewRecPlay);
                        return false;
                    }

                    ViewRecPlayer viewRecPlayer = m_mediaPlayer as ViewRecPlayer;
                    if (viewRecPlayer == null)
                    {
                        AppTrace.Debug(DebugInfo("IsPreview: viewRecPlayer == null"), VMTRC_ViewRecPlay);
                        return false;
                    }

                    return viewRecPlayer.ITuner.IsPreview;
                }
            }
        }

        public uint ContentId
        {
            get { return m_contentsId; }
        }

        public ManualResetEvent WaitClearAfterStartRecordEvent
        {
            get { return m_waitClearAfterStartRecordEvent; }
        }

        public ManualResetEvent WaitClearAfterStopRecordEvent
        {
            get { return m_waitClearAfterStopRecordEvent; }
        }

        /// <summary>
        /// The setter notifies the tab only when the value really changes; setting the same value
        /// again does nothing.
        /// </summary>
        public bool IsMPEG2Mode
        {
            get { return m_isMPEG2Mode; }
            set
            {
                if (m_isMPEG2Mode == value) return;
                m_isMPEG2Mode = value;
                m_tabViewModel.NotifyIsMPEG2ModeChanged();
            }
        }

        #region 担当外

        public bool IsDMSRecording
        {
            get { return m_isDMSRecording; }
        }

        public uint SelectedChannelInVideoProtectionError
        {
            get { return m_selectedChannelInVideoProtectionError; }
            set { m_selectedChannelInVideoProtectionError = value; }
        }
        #endregion

        /// <summary>
        /// Succeeds only once the state is back to not-created. It returns APL_ERR_INVALID_STATE in
        /// every other state, and in that case the timer keeps running and the events stay
        /// registered.
        /// </summary>
        public int CloseViewRecPlayViewModel()
        {
            AppTrace.Debug("Enter CloseViewRecPlayViewModel, state=" + ViewRecPlayViewModelState, VMTRC_ViewRecPlay);

            lock (MainWindowViewModel.s_syncModel)
            {
                if (ViewRecPlayViewModelState != State.ViewRecPlayerNotCreatedState)
                {
                    AppTrace.Debug("CloseViewRecPlayViewModel:Invalid state, state=" + ViewRecPlayViewModelState, VMTRC_ViewRecPlay);
                    return PixEnum.APL_ERR_INVALID_STATE;
                }
            }

            // These two calls run after the lock has been released.
            m_playViewTimer.StopTimer();
            this.UnregistAppEvent();

            AppTrace.Debug("Exit CloseViewRecPlayViewModel, state=" + ViewRecPlayViewModelState, VMTRC_ViewRecPlay);

            return PixEnum.APL_SUCCESS;
        }

        /// <summary>
        /// Same as StartPreviewWithUpdateContentMetadata with metadata updating turned on.
        /// </summary>
        public int StartPreview(uint channelServiceId, bool forTranscodeRecord)
        {
            return StartPreviewWithUpdateContentMetadata(channelServiceId, true, forTranscodeRecord);
        }
        /// <summary>
        /// Everything runs under s_syncModel. The preconditions are an initialized SDK, the
        /// not-created state, a screen view model with a non-zero video window handle, and a
        /// channel found by its service id. Each failed precondition returns its own error code
        /// before any player exists.
        /// </summary>
        public int StartPreviewWithUpdateContentMetadata(uint channelServiceId, bool isUpdateContentMetadata, bool forTranscodeRecord)
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                if (LayerManager.GetInstance().IsSdkInitialized == false)
                {
                    AppTrace.Debug("StartPreview:SDK isn't initialized, state=" + ViewRecPlayViewModelState, VMTRC_Preview);
                    return PixEnum.APL_ERR_PLAYER_INVALID_STATE;
                }

                if (ViewRecPlayViewModelState != State.ViewRecPlayerNotCreatedState)
                {
                    AppTrace.Debug("StartPreview:Invalid state, state=" + ViewRecPlayViewModelState, VMTRC_Preview);
                    return PixEnum.APL_ERR_INVALID_STATE;
                }

                AppTrace.Debug("StartPreview: State=" + ViewRecPlayViewModelState + ", channelServiceId=" + channelServiceId, VMTRC_Preview);

                LayerManager layer = LayerManager.GetInstance();

                ScreenViewModel screenViewModel = m_tabViewModel.ScreenViewModel;
                if (screenViewModel == null)
                {
                    AppTrace.Debug("StartPreview:screenViewModel == null, State=" + ViewRecPlayViewModelState, VMTRC_Preview);
                    return PixEnum.APL_ERR;
                }

                IntPtr hWnd = screenViewModel.VideoWindowHandle;
                if (hWnd == IntPtr.Zero)
                {
                    AppTrace.Error("StartPreview:err=NO_WINDOW_HANDLE, State=" + ViewRecPlayViewModelState, VMTRC_Preview);
                    return PixEnum.APL_ERR_NO_WINDOW_HANDLE;
                }

                //SIDE 放送チャンネルが見つからなかった時の対応(BD対応？)
                ChannelInfo channelInfo = null;
                int err = LayerManager.GetInstance().IProgram.GetChannelInfo(channelServiceId, out channelInfo);
                // A failed lookup and a successful lookup that gives back a null channel are both
                // reported as APL_ERR_NOT_FOUND.
                if (PixResult.IsSuccess(err) == false || channelInfo == null)
                {
                    AppTrace.Debug("StartPreview:errGetChannelInfo=" + err + ", State=" + ViewRecPlayViewModelState, VMTRC_Preview);
                    return PixEnum.APL_ERR_NOT_FOUND;
                }
                layer.IAppSetting.CheckExistUnknownCasContractInfo();

                // One resolution, derived from the channel's broadcast types, feeds both the
                // tuner-availability check and the player creation, so the two always agree.
                BroadcastResolution broadcastResolution = AppUtility.ConvertBroadcastTypesToResolution(channelInfo.BroadcastTypes);

                // If no player of this type can be created for that resolution, the method returns
                // before creating anything.
                bool result = layer.CanCreatePlayer(PlayerType.ViewRec, broadcastResolution, true);
                if (result == false)
                {
                    AppTrace.Debug("StartPreview:CanCreatePlayer=false, State=" + ViewRecPlayViewModelState, "[ViewModel_] [Preview]");
                    return PixEnum.APL_ERR_NO_AVAIL_TUNER;
                }

                AppTrace.Debug("StartPreview : IAppSetting.RecordMode = " + layer.IAppSetting.RecordMode, VMTRC_Preview);

                // Fixed to true here, so a successful start always leaves IsMPEG2Mode true and
                // notifies the tab only if it was false before.
                bool isVideoEncodeTypeThrough = true;
                AppTrace.Debug("StartPreview:Just before to call CreateViewRecPlayer, State=" + ViewRecPlayViewModelState + ", isVideoEncodeTypeThrough = " + isVideoEncodeTypeThrough, VMTRC_Preview);

                ViewRecPlayer viewRecPlayer = null;
                // The player is created on the video window with the through-encoding flag, the
                // transcode flag passed in, and the channel's contract flag.
                int errorCode = layer.CreateViewRecPlayer(hWnd, out viewRecPlayer, false, isVideoEncodeTypeThrough, false/*Contents*/, forTranscodeRecord, 
                    channelInfo.IsContract,
                    broadcastResolution);

                if (errorCode != PixEnum.APL_SUCCESS || viewRecPlayer == null)
                {
                    AppTrace.Fatal("StartPreview:errCreateViewRecPlayer=" + errorCode + ", State=" + ViewRecPlayViewModelState, VMTRC_Preview);
                    return errorCode;
                }

                IsMPEG2Mode = isVideoEncodeTypeThrough;

                // The player is stored before the state changes, so Dxva and IsPreview, which
                // check the state first and the player second, never see the created state without
                // a player.
                m_mediaPlayer = viewRecPlayer;
                AppTrace.Debug("StartPreview:Succeed to CreateViewRecPlayer, deviceID=" + m_mediaPlayer.DeviceID + ", State=" + ViewRecPlayViewModelState, VMTRC_Preview);

                // The state becomes created before the channel is selected. Failures after this
                // point return with the player kept and the state left here.
                ViewRecPlayViewModelState = State.ViewRecPlayerCreatedState;

                // The tab and the OSD both receive metadata built from the same channel info. The
                // OSD copy is cleared first, so nothing from an earlier channel remains.
                if (isUpdateContentMetadata)
                {
                    m_contentMetadata.UpdateContentMetadata(channelInfo);
                    m_tabViewModel.ContentMetadata = m_contentMetadata;

                    m_tabViewModel.ContentMetadataOSD.Clear();
                    m_tabViewModel.ContentMetadataOSD.UpdateContentMetadata(channelInfo);
                }

                // Window ハンドルは SelectDirectChannel の後で設定します
                int errorSelectDirectChannel = SelectDirectChannel(channelServiceId, isUpdateContentMetadata, false);
                // Retries only for the DMS tuner error, and only when the application setting
                // already asks for full software decoding.
                if (errorSelectDirectChannel == PixEnum.APL_ERR_NO_AVAIL_TUNER_DMS && layer.IAppSetting.DxvaMode == DecodeMode.FullSoft)
                {
                    errorSelectDirectChannel = RetryFullSoftDecode(hWnd, channelServiceId);

                    // あなたは視聴できません．   MSG01-08    の表示ができないので，下の処理で lock抜けて 再度 lock を獲得しているときに削除された
                    // 削除されたら，リトライをやめる．
                    if (m_mediaPlayer == null)
                    {
                        return errorSelectDirectChannel;
                    }
                }

                if (errorSelectDirectChannel != PixEnum.APL_SUCCESS)
                {
                    // For the DMS error, MSG01_08 is shown synchronously while this thread still
                    // holds the lock; other errors are only logged and returned.
                    if (errorSelectDirectChannel == PixEnum.APL_ERR_NO_AVAIL_TUNER_DMS)
                    {
                        DialogViewModel dialog = m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG01_08, DialogType.Close, null);
                        if (dialog != null)
                        {
                            dialog.ShowMessageSync();
                        }
                    }

                    AppTrace.Debug("StartPreview:errSelectDirectChannel=" + errorSelectDirectChannel + ", State=" + ViewRecPlayViewModelState, VMTRC_Preview);
                    return errorSelectDirectChannel;
                }

                // 取得したviewRecPlayerのウィンドウハンドルをセットする．
                WinApi.EnumChildWindows(hWnd, this.EnumChildCallback, 1);

                // The OSD is notified only after the channel is selected and the child window
                // handles are set, and only when metadata was updated.
                if (isUpdateContentMetadata)
                {
                    m_tabViewModel.NotifyContentMetadataOSD();
                }

                // The timer starts only on the fully successful path; every earlier return leaves
                // it stopped.
                m_playViewTimer.StartTimer();
                return PixEnum.APL_SUCCESS;
            }
        }

        /// <summary>
        /// Accepted states are preview, the live record states and the created state. Anything else
        /// returns APL_ERR_INVALID_STATE without touching the tuner.
        /// </summary>
        public int StopPreview()
        {
            try
            {
                lock (MainWindowViewModel.s_syncModel)
                {
                    if (LayerManager.GetInstance().IsSdkInitialized == false)
                    {
                        AppTrace.Debug("StopPreview:SDK isn't initialized, state=" + ViewRecPlayViewModelState, VMTRC_Preview);
                        return PixEnum.APL_ERR_PLAYER_INVALID_STATE;
                    }

                    if (ViewRecPlayViewModelState != State.PreviewState &&
                        ViewRecPlayViewModelState != State.LiveRecordState &&
                        ViewRecPlayViewModelState != State.LiveReserveRecordState &&
                        ViewRecPlayViewModelState != State.PrepareLiveReserveRecordState &&
                        ViewRecPlayViewModelState != State.ViewRecPlayerCreatedState)
                    {
                        AppTrace.Debug("StopPreview:Invalid state, state=" + ViewRecPlayViewModelState, VMTRC_Preview);
                        return PixEnum.APL_ERR_INVALID_STATE;
                    }

                    ViewRecPlayer viewRecPlayer = m_mediaPlayer as ViewRecPlayer;
                    if (viewRecPlayer == null)
                    {
                        AppTrace.Debug("StopPreview:viewRecPlayer == null, State=" + ViewRecPlayViewModelState, VMTRC_Preview);
                        return PixEnum.APL_ERR;
                    }

                    AppTrace.Debug("StopPreview:deviceID=" + m_mediaPlayer.DeviceID + ", State=" + ViewRecPlayViewModelState, VMTRC_Preview);

                    ITuner iTuner = viewRecPlayer.ITuner;
                    if (iTuner == null)
                    {
                        AppTrace.Debug("[ERROR] StopPreview, viewRecPlayer.ITuner is null.", VMTRC_Preview);
                        return PixEnum.APL_ERR;
                    }
                    // A failure from the tuner returns before any state change, so the state still
                    // matches a running preview.
                    int errorCode = iTuner.StopPreview();
                    if (errorCode != PixEnum.APL_SUCCESS)
                    {
                        AppTrace.Debug("StopPreview:errStopPreview=" + errorCode + ", deviceID=" + m_mediaPlayer.DeviceID + ", State=" + ViewRecPlayViewModelState, VMTRC_Preview);
                        return errorCode;
                    }

                    // Each live state maps to its background counterpart. For example,
                    // LiveRecordState becomes BackgroundRecordState, so the recording carries on
                    // without a picture.
                    if (ViewRecPlayViewModelState == State.PreviewState)
                    {
                        ViewRecPlayViewModelState = State.ViewRecPlayerCreatedState;
                    }
                    else if (ViewRecPlayViewModelState == State.LiveRecordState)
                    {
                        ViewRecPlayViewModelState = State.BackgroundRecordState;
                    }
                    else if (ViewRecPlayViewModelState == State.LiveReserveRecordState)
                    {
                        ViewRecPlayViewModelState = State.BackgroundReserveRecordState;
                    }
                    else if (ViewRecPlayViewModelState == State.PrepareLiveReserveRecordState)
                    {
                        ViewRecPlayViewModelState = State.PrepareBackgroundReserveRecordState;
                    }
                    else if (ViewRecPlayViewModelState == State.ViewRecPlayerCreatedState)
                    {
                        // In the created state the tuner's preview is stopped but the state stays
                        // the same, and the method still returns success.
                        AppTrace.Debug("StopPreview:StopPreview() was called in ViewRecPlayerCreatedState, state=" + ViewRecPlayViewModelState, VMTRC_Preview);
                    }
                    else
                    {
                        AppTrace.Debug("StopPreview:unknown state, State=" + ViewRecPlayViewModelState, VMTRC_Preview);
                        return PixEnum.APL_ERR_INVALID_STATE;
                    }

                    // Reached by every successful branch, so the timer is stopped whenever the
                    // preview is.
                    m_playViewTimer.StopTimer();
                    return PixEnum.APL_SUCCESS;
                }
            }
            catch (Exception e)
            {
                //最終的には落ちる場所
                AppTrace.Debug("[EXCEPTION] StopPreview, " + e.ToString(), VMTRC_Preview);
                // Any exception inside the lock, including one from the tuner, is logged and
                // reported as APL_ERR_STOPREVIEW rather than thrown.
                return PixEnum.APL_ERR_STOPREVIEW;
            }
        }

        /// <summary>
        /// Restarts with metadata updating turned on and no channel, via the two wrappers below.
        /// </summary>
        public int RestartPreview()
        {
            return RestartPreviewWithUpdateContentMetadata(true);
        }

        public int RestartPreviewWithUpdateContentMetadata(bool isUpdateContentMetadata)
        {
            // uint.MaxValue means no channel was given, so the restart always takes the plain
            // StartPreview path.
            return RestartPreviewWithUpdateContentMetadataAndChannelServiceId(isUpdateContentMetadata, uint.MaxValue);
        }

        /// <summary>
        /// The reverse of StopPreview. It accepts the created state and the three background
        /// states, restarts the tuner, and maps each one back to its live state. A channel id other
        /// than uint.MaxValue is used only in the created state.
        /// </summary>
        public int RestartPreviewWithUpdateContentMetadataAndChannelServiceId(bool isUpdateContentMetadata, uint channelServiceId)
        {
            AppTrace.Debug("Enter RestartPreview()", "[VM:Preiview]");

            lock (MainWindowViewModel.s_syncModel)
            {
                if (LayerManager.GetInstance().IsSdkInitialized == false)
                {
                    AppTrace.Debug("RestartPreview:SDK isn't initialized, state=" + ViewRecPlayViewModelState, VMTRC_Preview);
                    return PixEnum.APL_ERR_PLAYER_INVALID_STATE;
                }

                if (ViewRecPlayViewModelState != State.ViewRecPlayerCreatedState &&
                    ViewRecPlayViewModelState != State.BackgroundRecordState &&
                    ViewRecPlayViewModelState != State.BackgroundReserveRecordState &&
                    ViewRecPlayViewModelState != State.PrepareBackgroundReserveRecordState)
                {
                    AppTrace.Debug("RestartPreview:Invalid state, state=" + ViewRecPlayViewModelState, VMTRC_Preview);
                    return PixEnum.APL_ERR_INVALID_STATE;
                }

                ViewRecPlayer viewRecPlayer = m_mediaPlayer as ViewRecPlayer;
                if (viewRecPlayer == null)
                {
                    AppTrace.Debug("RestartPreview:viewRecPlayer == null, State=" + ViewRecPlayViewModelState, VMTRC_Preview);
                    return PixEnum.APL_ERR;
                }

                AppTrace.Debug("RestartPreview:deviceID=" + m_mediaPlayer.DeviceID + ", State=" + ViewRecPlayViewModelState + ", channelServiceId=" + channelServiceId, VMTRC_Preview);

                int errorCode = int.MaxValue;

                ITuner iTuner = viewRecPlayer.ITuner;
                bool isOverrideIgnoreVideoProtectionError = false;
                // Example: with channel 100 and the created state, the tuner selects channel 100
                // directly. With the same id in BackgroundRecordState, the id is ignored and the
                // tuner simply resumes its preview.
                if (channelServiceId != uint.MaxValue && ViewRecPlayViewModelState == State.ViewRecPlayerCreatedState)
                {
                    errorCode = iTuner.SelectDirectChannelForResumingPlay(channelServiceId);
                }
                else
                {
                    errorCode = iTuner.StartPreview();
                    // エラーが出るということはハードデコードになっているか確認してフルソフトでハードデコード失敗したらリトライする
                    if (errorCode == PixEnum.APL_ERR_NO_AVAIL_TUNER_DMS && viewRecPlayer.IOutput.GetDxvaMode() == DxvaMode.DXVA)
                    {
                        errorCode = viewRecPlayer.IOutput.SetDxvaMode(DxvaMode.FullSoft);
                        AppTrace.Info("RestartPreview:SetDxvaMode_FullSoft:result=" + errorCode, VMTRC_Preview);
                        if(errorCode == PixEnum.APL_SUCCESS)
                        {
                            errorCode = iTuner.StartPreview();
                        }
                    }

                    // While m_resumingPlayTimer exists, a DMS error does not raise the MSG01_08
                    // dialog.
                    if( errorCode == PixEnum.APL_ERR_NO_AVAIL_TUNER_DMS && m_resumingPlayTimer != null )
                    {
                        isOverrideIgnoreVideoProtectionError = true;
                    }
                // 視聴できませんエラーを出さない設定がなされていればエラーメッセージを出さず正常終了扱いにする
                if (errorCode == PixEnum.APL_ERR_NO_AVAIL_TUNER_DMS && m_tabViewModel.IsIgnoreVideoProtectionError)
                {
                        AppTrace.Debug("RestartPreview: IsIgnoreVideoProtectionError == TRUE のためMSG01_08を表示しない", VMTRC_Preview);
                        isOverrideIgnoreVideoProtectionError = true;
                }
                }

                // A suppressed dialog does not turn the error into success: the DMS error code is
                // still returned, and the state and timer stay unchanged.
                if (errorCode != PixEnum.APL_SUCCESS)
                {
                    if (errorCode == PixEnum.APL_ERR_NO_AVAIL_TUNER_DMS && isOverrideIgnoreVideoProtectionError == false)
                    {
                        DialogViewModel dialog = m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG01_08, DialogType.Close, null);
                        if (dialog != null)
                        {
                            dialog.ShowMessageSync();
                        }
                    }

                    AppTrace.Debug("RestartPreview:errStartPreview=" + errorCode + ", deviceID=" + m_mediaPlayer.DeviceID + ", State=" + ViewRecPlayViewModelState, VMTRC_Preview);
                    return errorCode;
                }

                // On success, any MSG01_10 dialog that is still open is closed.
                if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG01_10))
                {
                    DialogViewModel tmpDialog = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG01_10);
                    tmpDialog.CloseDialog();
                }

                // The state was checked on entry and the lock is still held, so in practice the
                // final else is a guard only.
                if (ViewRecPlayViewModelState == State.ViewRecPlayerCreatedState)
                {
                    ViewRecPlayViewModelState = State.PreviewState;
                }
                else if (ViewRecPlayViewModelState == State.BackgroundRecordState)
                {
                    ViewRecPlayViewModelState = State.LiveRecordState;
                }
                else if (ViewRecPlayViewModelState == State.BackgroundReserveRecordState)
                {
                    ViewRecPlayViewModelState = State.LiveReserveRecordState;
                }
                else if (ViewRecPlayViewModelState == State.PrepareBackgroundReserveRecordState)
                {
                    ViewRecPlayViewModelState = State.PrepareLiveReserveRecordState;
                }
                else
                {
                    AppTrace.Debug("RestartPreview:unknown state, State=" + ViewRecPlayViewModelState, VMTRC_Preview);
                    return PixEnum.APL_ERR_INVALID_STATE;
                }

                // A missing screen view model or window handle is only logged here. Unlike in
                // StartPreview, the restart still goes on to start the timer and return success.
                ScreenViewModel screenViewModel = m_tabViewModel.ScreenViewModel;
                if (screenViewModel == null)
                {
                    AppTrace.Debug("RestartPreview:screenViewModel == null, State=" + ViewRecPlayViewModelState, VMTRC_Preview);
                }
                else
                {
                    IntPtr hWnd = screenViewModel.VideoWindowHandle;
                    if (hWnd == IntPtr.Zero)
                    {
                        AppTrace.Debug("RestartPreview:err=NO_WINDOW_HANDLE, State=" + ViewRecPlayViewModelState, VMTRC_Preview);
                    }
                    else
                    {
                        // 取得したviewRecPlayerのウィンドウハンドルをセットする．
                        WinApi.EnumChildWindows(hWnd, this.EnumChildCallback, 1);
                    }
                }

                m_playViewTimer.StartTimer();

                // When the tab's post-selection processing reports true, the method returns at
                // once and skips SpecifiedEventUpdate and the exit trace.
                if (m_tabViewModel.ProcessAfterSelectChannelComplete() == true)
                {
                    return PixEnum.APL_SUCCESS;
                }

                this.SpecifiedEventUpdate(isUpdateContentMetadata);

                AppTrace.Debug("Exit RestartPreview() : this.ViewRecPlayViewModelState = " + ViewRecPlayViewModelState, "[VM:Preiview]");
                return PixEnum.APL_SUCCESS;
            }
        }

        /// <summary>
        /// Forwards with true as the third argument to the three-argument overload.
        /// </summary>
        public int FinishPreviewRecord(bool isDeleteDevice, bool isFatalError)
        {
            return FinishPreviewRecord(isDeleteDevice, isFatalError, true);
        }
    }
}
