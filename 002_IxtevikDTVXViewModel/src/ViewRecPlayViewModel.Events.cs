/*
 * Handles the live view and record side of ViewRecPlayViewModel: starting and stopping recordings,
 * the record-off timer, rebuilding the player, and reacting to SDK events for tuning, broadcast,
 * CAS, recording and display or session changes. Most methods and handlers take
 * MainWindowViewModel.s_syncModel while they read or change m_state, m_mediaPlayer and
 * m_contentMetadata. They release it before showing dialogs or notifying the tab. Device events
 * carry the device ID in args[0], and IsEventForThisDevice filters out events for other players.
 * Record start and stop reset a wait handle before the SDK call and set it again at once if the
 * call fails, so nothing is left waiting on a failed request.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 視聴・録画の ViewModel: 状態、SDK イベントの処理、録画の停止と録画終了タイマー、
    /// プレーヤの作り直し
    /// </summary>
    public partial class ViewRecPlayViewModel
    {
        /// <summary>
        /// VMTRC_ViewRecPlay and VMTRC_Preview hold the same text as TraceID.FOR_VM_VIEWRECPLAY and
        /// FOR_VM_PREVIEW, so lines traced with either constant carry the same tag.
        /// </summary>
        private const string VMTRC_ViewRecPlay = "[VM:ViewRecPlay]";
        private const string VMTRC_Preview = "[VM:Preview]";
        private const string VMTRC_VRPVM_STATE = "[VM:ViewRecPlayState]";

        /// <summary>
        /// 視聴・録画プレーヤの状態
        /// </summary>
        public enum State
        {
            /// <summary>プレーヤなし</summary>
            ViewRecPlayerNotCreatedState,
            /// <summary>プレーヤあり、視聴も録画もしていない (選局中を含む)</summary>
            ViewRecPlayerCreatedState,
            /// <summary>視聴中</summary>
            PreviewState,
            /// <summary>視聴を止めている</summary>
            PreviewStopState,
            /// <summary>視聴しながら録画中</summary>
            LiveRecordState,
            /// <summary>視聴中、予約録画の開始待ち</summary>
            PrepareLiveReserveRecordState,
            /// <summary>視聴しながら予約録画中</summary>
            LiveReserveRecordState,
            /// <summary>裏で予約録画の開始待ち</summary>
            PrepareBackgroundReserveRecordState,
            /// <summary>裏で予約録画中</summary>
            BackgroundReserveRecordState,
            /// <summary>裏で録画中</summary>
            BackgroundRecordState,
        }

        /// <summary>セッションロック・画面切断で視聴を止めたか</summary>
        private bool m_isPreviewStoppedByDisplay = false;

        /// <summary>ビデオウィンドウの下にプレーヤが作った描画ウィンドウ</summary>
        public IntPtr PlayerWindowHandle { get; private set; }

        /// <summary>
        /// True for the six states in which a recording runs or a reservation is armed to start
        /// one, the two Prepare states included. StopRecord and the stop-request handler use it as
        /// their gate, so a stop is accepted even while only waiting for a reserved recording.
        /// </summary>
        private bool IsRecordingState
        {
            get
            {
                switch (m_state)
                {
                    case State.LiveRecordState:
                    case State.LiveReserveRecordState:
                    case State.PrepareLiveReserveRecordState:
                    case State.BackgroundRecordState:
                    case State.BackgroundReserveRecordState:
                    case State.PrepareBackgroundReserveRecordState:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// このプレーヤのデバイスのイベントか (プレーヤがあるとき)
        /// </summary>
        private bool IsEventForThisDevice(ReadOnlyCollection<object> args)
        {
            // Rejects the event unless a player exists by both state and reference, args is
            // non-empty, and args[0] is a boxed uint equal to DeviceID. A boxed int 5 fails the
            // uint test even on device 5. Testing Count first keeps args[0] from throwing, but
            // handlers that read args[1] test Count again themselves.
            return m_state != State.ViewRecPlayerNotCreatedState && m_mediaPlayer != null &&
                args != null && args.Count > 0 && args[0] is uint && m_mediaPlayer.DeviceID == (uint)args[0];
        }

        /// <summary>
        /// Shows the dialog via ShowMessageAsync, passing handler through. A null from CreateDialog
        /// skips it without error. TimeSpan.Zero means no auto-close timer, so callers pass Zero
        /// for dialogs that stay until dismissed and five seconds for brief notices.
        /// </summary>
        private void ShowDialog(MessageID messageId, DialogType dialogType, TimeSpan timeout, object[] userInfo, EventHandler handler)
        {
            DialogViewModel dialog = m_tabViewModel.MainWindowViewModel.CreateDialog(messageId, dialogType, userInfo);
            if (dialog != null)
            {
                if (timeout != TimeSpan.Zero)
                {
                    dialog.SetTimer(timeout);
                }
                dialog.ShowMessageAsync(handler);
            }
        }

        #region 録画

        /// <summary>
        /// 視聴中のチャンネルの録画を始める (開始は StartRecord イベントで LiveRecordState になる)
        /// </summary>
        public int StartLiveRecord()
        {
            AppTrace.Debug(DebugInfo("Enter StartLiveRecord"), TraceID.FOR_VM_VIEWRECPLAY);
            lock (MainWindowViewModel.s_syncModel)
            {
                // Guards run in order: SDK initialised, then PreviewState only, then a
                // ViewRecPlayer. Calling this while already recording, or with preview stopped,
                // returns ERR_INVALID_STATE.
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    return PixConst.SDK_NOT_INITIALIZE;
                }
                if (m_state != State.PreviewState)
                {
                    AppTrace.Debug(DebugInfo("StartLiveRecord: Invalid state"), TraceID.FOR_VM_VIEWRECPLAY);
                    return PixConst.ERR_INVALID_STATE;
                }
                ViewRecPlayer viewRecPlayer = m_mediaPlayer as ViewRecPlayer;
                if (viewRecPlayer == null)
                {
                    return PixEnum.APL_ERR;
                }
                // The channel is the one currently being viewed, and its ServiceType is needed by
                // StartRecord. So a lookup that succeeds but yields no ChannelInfo still ends with
                // APL_ERR_NOT_FOUND.
                uint channelServiceId = m_contentMetadata.ChannelServiceId;
                ChannelInfo channelInfo;
                int errGetChannelInfo = LayerManager.GetInstance().IProgram.GetChannelInfo(channelServiceId, out channelInfo);
                if (!PixResult.IsSuccess(errGetChannelInfo) || channelInfo == null)
                {
                    AppTrace.Debug(DebugInfo("StartLiveRecord: errGetChannelInfo = " + errGetChannelInfo), TraceID.FOR_VM_VIEWRECPLAY);
                    return PixEnum.APL_ERR_NOT_FOUND;
                }

                // StartRecord イベントまで、してはいけない処理を止める
                m_waitClearAfterStartRecordEvent.Reset();
                // The handle is already reset when the SDK call is made, so it is closed even if
                // the event arrives while StartRecord is still returning.
                int errStartRecord = viewRecPlayer.IRecord.StartRecord(channelServiceId, channelInfo.ServiceType, false);
                if (!PixResult.IsSuccess(errStartRecord))
                {
                    // On failure the handle is reopened right away instead of being left closed,
                    // and the raw SDK error goes back to the caller.
                    m_waitClearAfterStartRecordEvent.Set();
                    AppTrace.Debug(DebugInfo("StartLiveRecord: errStartRecord = " + errStartRecord), TraceID.FOR_VM_VIEWRECPLAY);
                }
                return errStartRecord;
            }
        }

        /// <summary>
        /// 録画を止める (状態は StopRecord イベントで戻る)
        /// </summary>
        /// <param name="isEmergency">アプリ側の都合で止める (他の予約優先・終了など)。ユーザー操作は false</param>
        public int StopRecord(bool isEmergency)
        {
            AppTrace.Debug(DebugInfo("Enter StopRecord: isEmergency = " + isEmergency), TraceID.FOR_VM_VIEWRECPLAY);
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    return PixConst.SDK_NOT_INITIALIZE;
                }
                // Accepts any recording state, including the Prepare states where a reservation is
                // only waiting. From the preview-only or no-player states it returns
                // ERR_INVALID_STATE.
                if (!IsRecordingState)
                {
                    AppTrace.Debug(DebugInfo("StopRecord: Invalid state"), TraceID.FOR_VM_VIEWRECPLAY);
                    return PixConst.ERR_INVALID_STATE;
                }
                ViewRecPlayer viewRecPlayer = m_mediaPlayer as ViewRecPlayer;
                if (viewRecPlayer == null)
                {
                    return PixEnum.APL_ERR;
                }

                // 自分から止めたときは StopRecord イベントで他の予約優先の判別をする
                m_isRequestStopRecord = isEmergency;
                // The handle is reset before the SDK call, as in StartLiveRecord.
                m_waitClearAfterStopRecordEvent.Reset();
                int errStopRecord = viewRecPlayer.IRecord.StopRecord();
                if (!PixResult.IsSuccess(errStopRecord))
                {
                    // A failed stop restores both the flag and the handle, so a later StopRecord
                    // event is not read as an app-requested stop and nothing stays blocked.
                    m_isRequestStopRecord = false;
                    m_waitClearAfterStopRecordEvent.Set();
                    AppTrace.Debug(DebugInfo("StopRecord: errStopRecord = " + errStopRecord), TraceID.FOR_VM_VIEWRECPLAY);
                }
                return errStopRecord;
            }
        }

        /// <summary>
        /// 録画終了タイマーを設定する
        /// </summary>
        public int SetRecordOffTimer(RecOffTimerType recOffTimerType)
        {
            AppTrace.Debug(DebugInfo("SetRecordOffTimer: recOffTimerType = " + recOffTimerType), TraceID.FOR_VM_VIEWRECPLAY);
            lock (MainWindowViewModel.s_syncModel)
            {
                // Checks neither SDK initialisation nor m_state, only that a ViewRecPlayer exists.
                // A missing player returns ERR_INVALID_STATE here, where the record methods return
                // APL_ERR.
                ViewRecPlayer viewRecPlayer = m_mediaPlayer as ViewRecPlayer;
                if (viewRecPlayer == null)
                {
                    return PixConst.ERR_INVALID_STATE;
                }
                int result = viewRecPlayer.IRecord.SetRecordTimer(ConvertRecTimertParam(recOffTimerType));
                if (PixResult.IsSuccess(result))
                {
                    // m_recOffTimerType changes only after the SDK accepts the timer, so after a
                    // failure it still holds the last accepted type.
                    m_recOffTimerType = recOffTimerType;
                }
                return result;
            }
        }

        /// <summary>
        /// 録画中のコンテンツの情報で番組情報を更新し、タブに通知する
        /// </summary>
        private int UpdateContentMetadata(uint contentId)
        {
            RecordInfo recordInfo = null;
            int result = LayerManager.GetInstance().IContent.GetRecordDetailInfo(contentId, out recordInfo);
            if (!PixResult.IsSuccess(result) || recordInfo == null)
            {
                // A successful call that yields no RecordInfo becomes APL_ERR_NOT_FOUND, so
                // success is never returned without data. An SDK failure code passes through
                // unchanged.
                return PixResult.IsSuccess(result) ? PixEnum.APL_ERR_NOT_FOUND : result;
            }
            m_contentMetadata.UpdateContentMetadata(recordInfo);
            // The content state is applied after the record details. A null state skips that
            // second update and keeps the record-detail values.
            ContentState contentState = LayerManager.GetInstance().IContent.GetContentState(contentId);
            if (contentState != null)
            {
                m_contentMetadata.UpdateContentMetadata(contentState);
            }
            SetRecStartTime(m_contentMetadata);
            // Takes no lock itself; EventDispatcher_ReliefRecord calls it after leaving
            // s_syncModel. The same metadata object goes to both the normal and the OSD
            // properties, and both notifications are raised.
            m_tabViewModel.ContentMetadata = m_contentMetadata;
            m_tabViewModel.ContentMetadataOSD = m_contentMetadata;
            m_tabViewModel.NotifyContentMetadata();
            m_tabViewModel.NotifyContentMetadataOSD();
            return PixEnum.APL_SUCCESS;
        }

        #endregion

        #region プレーヤの作り直し

        /// <summary>
        /// 視聴・録画に使っていたデバイスを手放して、同じチャンネルの視聴を別のプレーヤで始め直す
        /// </summary>
        public int RestartPreviewToDeletePreviewRecordDevice(uint deviceId)
        {
            AppTrace.Debug(DebugInfo("Enter RestartPreviewToDeletePreviewRecordDevice: deviceId = " + deviceId), VMTRC_Preview);
            uint channelServiceId;
            lock (MainWindowViewModel.s_syncModel)
            {
                // Acts only when this view model's player is on the named device. Otherwise it
                // returns APL_ERR_INVALID_STATE, so a device ID belonging to another player
                // changes nothing.
                if (m_mediaPlayer == null || m_mediaPlayer.DeviceID != deviceId)
                {
                    return PixEnum.APL_ERR_INVALID_STATE;
                }
                // The channel is read before FinishPreviewRecord runs, so the restart uses the
                // channel that was being viewed when the call arrived.
                channelServiceId = m_contentMetadata.ChannelServiceId;
                int errFinish = FinishPreviewRecord(true, false, false);
                if (!PixResult.IsSuccess(errFinish))
                {
                    AppTrace.Debug(DebugInfo("RestartPreviewToDeletePreviewRecordDevice: errFinishPreviewRecord = " + errFinish), VMTRC_Preview);
                    return errFinish;
                }
            }
            // StartPreview runs after the lock is released. If the finish step failed, the method
            // has already returned and no new preview starts.
            int result = StartPreview(channelServiceId, false);
            AppTrace.Debug(DebugInfo("Exit RestartPreviewToDeletePreviewRecordDevice: result = " + result), VMTRC_Preview);
            return result;
        }

        /// <summary>
        /// 同じデバイスのまま、フルソフトデコードのプレーヤに作り直して選局し直す (コピー制御で視聴できないとき)
        /// </summary>
        private int RetryFullSoftDecode(IntPtr videoWindowHandle, uint channelServiceId)
        {
            AppTrace.Info(DebugInfo("Enter RetryFullSoftDecode: channelServiceId = " + channelServiceId), VMTRC_Preview);
            LayerManager layerManager = LayerManager.GetInstance();
            // Expects m_mediaPlayer to be set, because it is dereferenced without a check. The
            // device ID is kept so the replacement player is created on the same device.
            uint deviceId = m_mediaPlayer.DeviceID;

            layerManager.DeleteViewRecPlayer(deviceId, false);
            m_mediaPlayer = null;
            // The old player is deleted and the state set to not-created before the new one is
            // built. If creation fails, the view model is left with no player and a matching
            // state.
            ViewRecPlayViewModelState = State.ViewRecPlayerNotCreatedState;

            ViewRecPlayer viewRecPlayer = null;
            int errCreate = layerManager.CreateViewRecPlayer(videoWindowHandle, out viewRecPlayer, deviceId, true, IsMPEG2Mode);
            if (!PixResult.IsSuccess(errCreate) || viewRecPlayer == null)
            {
                AppTrace.Info(DebugInfo("RetryFullSoftDecode: errCreateViewRecPlayer = " + errCreate), VMTRC_Preview);
                // A success code paired with a null player is reported as APL_ERR, not as success.
                return PixResult.IsSuccess(errCreate) ? PixEnum.APL_ERR : errCreate;
            }
            m_mediaPlayer = viewRecPlayer;
            ViewRecPlayViewModelState = State.ViewRecPlayerCreatedState;

            // The channel passed in is tuned again on the new player, and its result is this
            // method's result.
            int result = SelectDirectChannel(channelServiceId, true, false);
            AppTrace.Info(DebugInfo("Exit RetryFullSoftDecode: result = " + result), VMTRC_Preview);
            return result;
        }

        /// <summary>
        /// ビデオウィンドウの子ウィンドウ (プレーヤの描画ウィンドウ) を受け取る。最初の1つで止める
        /// </summary>
        private bool EnumChildCallback(IntPtr hWnd, int lParam)
        {
            // Each call overwrites PlayerWindowHandle with the window it receives.
            PlayerWindowHandle = hWnd;
            return false;
        }

        #endregion

        #region 映像・音声保護エラー

        internal override int AudioVideoProtectionError(MessageID messageId)
        {
            AppTrace.Debug(DebugInfo("Enter AudioVideoProtectionError: messageId = " + messageId), VMTRC_ViewRecPlay);
            lock (MainWindowViewModel.s_syncModel)
            {
                // When the ignore flag is set, the error is dropped entirely: no channel is saved,
                // preview keeps running and no dialog appears.
                if (m_isIgnoreVideoProtectionError)
                {
                    return ResultCode.SUCCESS;
                }
                // 視聴できないチャンネルを退避し、視聴を止める (録画は続ける)
                m_selectedChannelInVideoProtectionError = m_contentMetadata.ChannelServiceId;
                // Only the four states with a preview on screen stop it. PreviewStopState and the
                // background states are left alone, and any recording continues either way.
                if (m_state == State.PreviewState || m_state == State.LiveRecordState ||
                    m_state == State.LiveReserveRecordState || m_state == State.PrepareLiveReserveRecordState)
                {
                    StopPreview();
                }
            }
            // The dialog is shown after leaving the lock. MessageID.NONE still saves the channel
            // and stops preview, but tells the user nothing. The result is SUCCESS on every path.
            if (messageId != MessageID.NONE)
            {
                ShowDialog(messageId, DialogType.Close, TimeSpan.Zero, null, null);
            }
            return ResultCode.SUCCESS;
        }

        private void EventDispatcher_VideoProtectionError(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug(DebugInfo("Enter EventDispatcher_VideoProtectionError"), VMTRC_ViewRecPlay);
            // An optional Func<bool?, bool> in args is called with null. If it returns true, the
            // handler stops before the device check. It is called with true only after the device
            // check passes, so a tab whose device does not match never marks the event.
            Func<bool?, bool> isAlreadyHandled = args.OfType<Func<bool?, bool>>().FirstOrDefault();
            if (isAlreadyHandled != null && isAlreadyHandled(null))
            {
                return;
            }
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!IsEventForThisDevice(args))
                {
                    return;
                }
            }
            if (isAlreadyHandled != null)
            {
                isAlreadyHandled(true);
            }
            int result = VideoProtectionError(args);
            AppTrace.Debug(DebugInfo("Exit EventDispatcher_VideoProtectionError: result = " + result), VMTRC_ViewRecPlay);
        }

        private void EventDispatcher_AudioProtectionError(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug(DebugInfo("Enter EventDispatcher_AudioProtectionError"), VMTRC_ViewRecPlay);
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!IsEventForThisDevice(args))
                {
                    return;
                }
            }
            // There is no marker check here; the device check alone decides, and the shared
            // handler always gets MSG01_09.
            int result = AudioVideoProtectionError(MessageID.MSG01_09);
            AppTrace.Debug(DebugInfo("Exit EventDispatcher_AudioProtectionError: result = " + result), VMTRC_ViewRecPlay);
        }

        #endregion

        #region 選局・放送のイベント

        /// <summary>選局失敗 (args: デバイスID, チャンネルサービスID)</summary>
        private void EventDispatcher_ChannelSelectFailed(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug("Enter EventDispatcher_ChannelSelectFailed", "[VM:Event]");
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!IsEventForThisDevice(args))
                {
                    return;
                }
                // The play-view timer is stopped inside the lock. Hiding the screen, closing
                // tuning dialogs and the five-second MSG03_19 notice happen after the lock is
                // released.
                m_playViewTimer.StopTimer();
            }
            m_tabViewModel.ScreenViewModel.IsScreenVisible = false;
            CloseDialoginSelectChannel();
            ShowDialog(MessageID.MSG03_19, DialogType.Close, new TimeSpan(0, 0, 5), null, null);
            AppTrace.Debug("Exit EventDispatcher_ChannelSelectFailed", "[VM:Event]");
        }

        /// <summary>放送のエラー (args: デバイスID, AribErrorCode)</summary>
        private void EventDispatcher_AribError(object sender, ReadOnlyCollection<object> args)
        {
            AribErrorCode errorCode;
            lock (MainWindowViewModel.s_syncModel)
            {
                // Needs args[1] to be a boxed AribErrorCode; anything else, or too few items,
                // drops the event.
                if (!IsEventForThisDevice(args) || args.Count < 2 || !(args[1] is AribErrorCode))
                {
                    return;
                }
                errorCode = (AribErrorCode)args[1];
            }
            AppTrace.Debug("EventDispatcher_AribError: errorCode = " + errorCode, "[VM:Event]");

            MessageID messageId;
            TimeSpan timeout = TimeSpan.Zero;
            // Each listed code maps to a message. CommunicationFail and the three Bml codes get a
            // five-second auto-close, and the rest stay open. Unlisted codes return without a
            // dialog.
            switch (errorCode)
            {
                case AribErrorCode.NonBroadcastChannel: messageId = MessageID.MSG04_01; break;
                case AribErrorCode.SignalLowLevel: messageId = MessageID.MSG04_02; break;
                case AribErrorCode.SignalZeroLevel: messageId = MessageID.MSG04_04; break;
                case AribErrorCode.ServiceSuspend: messageId = MessageID.MSG04_05; break;
                case AribErrorCode.InvalidChannel: messageId = MessageID.MSG04_06; break;
                case AribErrorCode.AntennaShort: messageId = MessageID.MSG04_07; break;
                case AribErrorCode.NonsupportChannel: messageId = MessageID.MSG04_08; break;
                case AribErrorCode.CommunicationFail: messageId = MessageID.MSG04_09; timeout = new TimeSpan(0, 0, 5); break;
                case AribErrorCode.BmlNotExist: messageId = MessageID.MSG04_10; timeout = new TimeSpan(0, 0, 5); break;
                case AribErrorCode.BmlNotSupport: messageId = MessageID.MSG04_11; timeout = new TimeSpan(0, 0, 5); break;
                case AribErrorCode.BmlFail: messageId = MessageID.MSG04_12; timeout = new TimeSpan(0, 0, 5); break;
                default: return;
            }

            // サービス休止中はチャンネルアップ・ダウンの指定に従って選局を続ける
            if (errorCode == AribErrorCode.ServiceSuspend &&
                m_howToSkipChannelAtServiceSuspend != HowToSkipChannelAtServiceSuspend.NotSkipChannel)
            {
                ChannelInfo nextChannel;
                // The step for GetUpDownChannel is +1 for ChannelUp and -1 for any other skipping
                // setting. With ChannelUp on a suspended channel, the next channel up is tuned and
                // MSG04_05 is not shown.
                int count = m_howToSkipChannelAtServiceSuspend == HowToSkipChannelAtServiceSuspend.ChannelUp ? 1 : -1;
                // This runs outside the lock. If no neighbouring channel is found, the code falls
                // through and shows the suspend message as usual.
                if (PixResult.IsSuccess(GetUpDownChannel(count, out nextChannel)) && nextChannel != null)
                {
                    SelectDirectChannel(nextChannel.ChannelServiceId, true);
                    return;
                }
            }
            ShowDialog(messageId, DialogType.Close, timeout, null, null);
        }

        /// <summary>B-CAS カードのエラー (args: デバイスID, CasErrorCode)</summary>
        private void EventDispatcher_CasError(object sender, ReadOnlyCollection<object> args)
        {
            CasErrorCode errorCode;
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!IsEventForThisDevice(args) || args.Count < 2 || !(args[1] is CasErrorCode))
                {
                    return;
                }
                errorCode = (CasErrorCode)args[1];
            }
            AppTrace.Debug("EventDispatcher_CasError: errorCode = " + errorCode, "[VM:Event]");

            MessageID messageId;
            // Unlike the ARIB handler, unlisted CAS codes are not ignored: they fall to MSG05_07.
            // So every matching event shows a dialog, always with no timeout.
            switch (errorCode)
            {
                case CasErrorCode.NotInserted: messageId = MessageID.MSG05_02; break;
                case CasErrorCode.Unavailable: messageId = MessageID.MSG05_03; break;
                case CasErrorCode.RequireExchange: messageId = MessageID.MSG05_04; break;
                case CasErrorCode.NotContracted: messageId = MessageID.MSG05_05; break;
                case CasErrorCode.NoKW: messageId = MessageID.MSG05_06; break;
                case CasErrorCode.Restriction: messageId = MessageID.MSG05_09; break;
                case CasErrorCode.ContractExpire: messageId = MessageID.MSG05_08; break;
                case CasErrorCode.PurchasePeriod: messageId = MessageID.MSG05_10; break;
                case CasErrorCode.DataFull: messageId = MessageID.MSG05_11; break;
                case CasErrorCode.ConnectionFailure: messageId = MessageID.MSG05_12; break;
                case CasErrorCode.Invalid: messageId = MessageID.MSG05_14; break;
                case CasErrorCode.CASystemId: messageId = MessageID.MSG05_15; break;
                default: messageId = MessageID.MSG05_07; break;
            }
            ShowDialog(messageId, DialogType.Close, TimeSpan.Zero, null, null);
        }

        /// <summary>
        /// CAS の状態変化 (args: デバイスID, CasState)。契約状態は録画作成時に見直すので、
        /// ここではカードが使えるようになったときにカードのエラー表示を閉じるだけ
        /// </summary>
        private void EventDispatcher_CasStateChanged(object sender, ReadOnlyCollection<object> args)
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!IsEventForThisDevice(args) || args.Count < 2 || !(args[1] is CasState))
                {
                    return;
                }
                // Any state other than Valid returns here. Only a card becoming usable closes
                // dialogs, after the lock is released.
                if ((CasState)args[1] != CasState.Valid)
                {
                    return;
                }
            }
            CloseDialoginSelectChannel();
        }

        /// <summary>
        /// 代替 (ご案内) チャンネルの案内 (args: デバイスID, 案内先チャンネルサービスID)。
        /// はいを選ぶと CASubstitution_RequestClose がそのチャンネルに切り換える
        /// </summary>
        private void EventDispatcher_CASubstitution(object sender, ReadOnlyCollection<object> args)
        {
            uint channelServiceId;
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!IsEventForThisDevice(args) || args.Count < 2 || !(args[1] is uint))
                {
                    return;
                }
                channelServiceId = (uint)args[1];
            }
            // The target channel is passed as the dialog's userInfo rather than stored on this
            // object. Yes is the default button, so accepting the default switches channel.
            DialogViewModel dialog = m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG05_17, DialogType.YesNo, new object[] { channelServiceId });
            if (dialog != null)
            {
                dialog.SetDefaultButton(DefaultButton.Yes);
                dialog.ShowMessageAsync(new EventHandler(CASubstitution_RequestClose));
            }
        }

        /// <summary>
        /// イベントリレー: 番組がまもなく別チャンネルで続く (args: デバイスID, …, 続きのチャンネルサービスID (最後))。
        /// はいを選ぶとそのチャンネルに切り換える
        /// </summary>
        private void EventDispatcher_ViewEventRelay(object sender, ReadOnlyCollection<object> args)
        {
            uint channelServiceId;
            lock (MainWindowViewModel.s_syncModel)
            {
                // Offered only while purely previewing, so the prompt is suppressed in every
                // recording state. The channel comes from the last item whatever the item count.
                // Count is already above zero after IsEventForThisDevice.
                if (!IsEventForThisDevice(args) || m_state != State.PreviewState || !(args[args.Count - 1] is uint))
                {
                    return;
                }
                channelServiceId = (uint)args[args.Count - 1];
            }
            DialogViewModel dialog = m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG03_18, DialogType.YesNo, new object[] { channelServiceId });
            if (dialog != null)
            {
                dialog.SetDefaultButton(DefaultButton.Yes);
                // Uses the same close handler as the CA substitution prompt, so both prompts act
                // on the user's answer in the same way.
                dialog.ShowMessageAsync(new EventHandler(CASubstitution_RequestClose));
            }
        }

        /// <summary>
        /// 番組情報の更新 (args: デバイスID)。今の番組の情報と音声・映像の既定を取り直す
        /// </summary>
        private void EventDispatcher_EventUpdate(object sender, ReadOnlyCollection<object> args)
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!IsEventForThisDevice(args))
                {
                    return;
                }
            }
            // Both calls run outside the lock, and the dialogs are closed before the programme
            // information is fetched again.
            CloseDialoginEventUpdate();
            SpecifiedEventUpdate(true);
        }

        #endregion

        #region 録画のイベント

        /// <summary>
        /// 録画番組の切り替わり (args: デバイスID, 前のコンテンツID, 次のコンテンツID, 時刻, チャンネルサービスID)
        /// </summary>
        private void EventDispatcher_RecordEventRelay(object sender, ReadOnlyCollection<object> args)
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                // Needs at least three items. args[1] and args[2] are unboxed directly, so they
                // must be boxed uints.
                if (!IsEventForThisDevice(args) || args.Count < 3)
                {
                    return;
                }
                // A relay is remembered only when it moves away from the content this tab is
                // recording, and only the next content ID is stored.
                if (m_contentsId == (uint)args[1])
                {
                    // 次の番組の録画開始時に自動予約の重複 (容量による削除) を判別する
                    m_eventRelayContentsId = (uint)args[2];
                    AppTrace.Debug("EventDispatcher_RecordEventRelay: m_eventRelayContentsId = " + m_eventRelayContentsId, "[VM:Event]");
                }
            }
        }

        /// <summary>
        /// 連続録画 (args: デバイスID, 前のコンテンツID, 次のコンテンツID)。録画中の番組を次に移す
        /// </summary>
        private void EventDispatcher_ReliefRecord(object sender, ReadOnlyCollection<object> args)
        {
            uint contentId;
            lock (MainWindowViewModel.s_syncModel)
            {
                // Acts only when the previous content ID matches the current one. While recording
                // 100, args (dev, 100, 101) moves m_contentsId to 101, while (dev, 99, 101) is
                // ignored.
                if (!IsEventForThisDevice(args) || args.Count < 3 || m_contentsId != (uint)args[1])
                {
                    return;
                }
                // The undecided-record message for the old content is closed while its ID is still
                // held, before the ID is replaced.
                CloseRecordUndecidedMessage(m_contentsId);
                m_contentsId = (uint)args[2];
                // The new ID is copied to a local, so the metadata refresh after the lock uses the
                // value set here even if m_contentsId changes meanwhile.
                contentId = m_contentsId;
            }
            int result = UpdateContentMetadata(contentId);
            AppTrace.Debug("EventDispatcher_ReliefRecord: contentId = " + contentId + ", result = " + result, "[VM:Event]");
        }

        /// <summary>
        /// 配信側の録画終了タイマーが来た (args: デバイスID)。録画を止める
        /// </summary>
        private void EventDispatcher_RequestStopRecord(object sender, ReadOnlyCollection<object> args)
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                // State is checked under the lock, which is then released before StopRecord takes
                // it again and checks once more. isEmergency is false, so this stop is handled
                // like a user stop.
                if (!IsEventForThisDevice(args) || !IsRecordingState)
                {
                    return;
                }
            }
            int result = StopRecord(false);
            AppTrace.Debug("EventDispatcher_RequestStopRecord: result = " + result, "[VM:Event]");
        }

        /// <summary>
        /// 予約の番組追従 (args: デバイスID, 予約ID, TrackingEvent)。待機中の予約情報を取り直す
        /// </summary>
        private void EventDispatcher_StartTrackingEvent(object sender, ReadOnlyCollection<object> args)
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                // args[1] is read as the reservation ID; later items are not read.
                if (!IsEventForThisDevice(args) || args.Count < 2 || !(args[1] is uint))
                {
                    return;
                }
                // Only while waiting for a reserved recording to start. Once it has begun,
                // tracking updates are ignored.
                if (m_state != State.PrepareLiveReserveRecordState && m_state != State.PrepareBackgroundReserveRecordState)
                {
                    return;
                }
                ReservationInfoEx reservationInfo;
                int result = LayerManager.GetInstance().IReserve.GetReservationInfo((uint)args[1], out reservationInfo);
                // On a failed lookup the stored reservation and metadata stay as they were, but
                // NotifyContentMetadata still fires after the lock.
                if (PixResult.IsSuccess(result) && reservationInfo != null)
                {
                    m_reservationInfo = reservationInfo;
                    m_contentMetadata.UpdateContentMetadata(reservationInfo);
                    m_tabViewModel.ContentMetadata = m_contentMetadata;
                }
            }
            m_tabViewModel.NotifyContentMetadata();
        }

        #endregion

        #region 画面・セッションのイベント

        /// <summary>
        /// 画面出力が戻ったとき、止めていた視聴を再開する (他のタブが視聴・再生中でなければ)
        /// </summary>
        private void ReturnDisplayMode()
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                // Acts only if StopPreviewForDisplay set the flag. A preview stopped any other way
                // is never resumed here.
                if (m_state == State.ViewRecPlayerNotCreatedState || !m_isPreviewStoppedByDisplay)
                {
                    return;
                }
                // The flag is cleared before the other-tab check. If another tab is previewing or
                // playing, this tab stays stopped and a later display return will not restart it
                // either.
                m_isPreviewStoppedByDisplay = false;
                bool otherTabActive = m_tabViewModel.MainWindowViewModel.TabViewModels.Any(t => t != m_tabViewModel && t.IsPreviewingOrPlaying);
                if (!otherTabActive)
                {
                    int result = RestartPreviewWithUpdateContentMetadata(false);
                    AppTrace.Debug("ReturnDisplayMode: errRestartPreview = " + result, "[VM:Event]");
                }
            }
            // Reached only past the early return, so MSG01_16 is closed whether or not preview
            // restarted.
            DialogViewModel dialog = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG01_16);
            if (dialog != null)
            {
                dialog.CloseDialog();
            }
        }

        /// <summary>
        /// 画面出力が使えなくなったとき、視聴を止める (録画は続ける)
        /// </summary>
        private void StopPreviewForDisplay()
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                // The same four on-screen states as the protection-error path; recording continues
                // in all of them.
                if (m_state != State.PreviewState && m_state != State.LiveRecordState &&
                    m_state != State.LiveReserveRecordState && m_state != State.PrepareLiveReserveRecordState)
                {
                    return;
                }
                // The flag is set only when StopPreview succeeds, so a failed stop is never
                // resumed later.
                if (PixResult.IsSuccess(StopPreview()))
                {
                    m_isPreviewStoppedByDisplay = true;
                }
            }
        }

        private void EventDispatcher_DisplayModeChanged(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug("Enter EventDispatcher_DisplayModeChanged", "[VM:Event]");
            // 表示方式が変わったら、新しい方式で視聴し直す
            StopPreviewForDisplay();
            ReturnDisplayMode();
        }

        private void EventDispatcher_SessionLocked(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug("Enter EventDispatcher_SessionLocked", "[VM:Event]");
            StopPreviewForDisplay();
        }

        private void EventDispatcher_SessionUnlocked(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug("Enter EventDispatcher_SessionUnlocked", "[VM:Event]");
            ReturnDisplayMode();
        }

        private void EventDispatcher_ConsoleDisconnected(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug("Enter EventDispatcher_ConsoleDisconnected", "[VM:Event]");
            StopPreviewForDisplay();
        }

        private void EventDispatcher_ConsoleConnected(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug("Enter EventDispatcher_ConsoleConnected", "[VM:Event]");
            ReturnDisplayMode();
        }

        private void EventDispatcher_RemoteDisconnected(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug("Enter EventDispatcher_RemoteDisconnected", "[VM:Event]");
            // A remote disconnect calls ReturnDisplayMode, not StopPreviewForDisplay, so it
            // resumes a preview stopped earlier and does not stop one.
            ReturnDisplayMode();
        }

        #endregion
    }
}
