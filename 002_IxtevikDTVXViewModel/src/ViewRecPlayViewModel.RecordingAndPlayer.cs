/*
 * Drives the recording side of the view-and-record player. It starts a manual or DMS recording on
 * a channel, builds the player for a reserved recording on a given tuner device, and moves the
 * view model through its recording states. Both entry points run under the shared
 * MainWindowViewModel.s_syncModel lock. Each checks the SDK, window and state, creates the
 * ViewRecPlayer through LayerManager, stores it in m_mediaPlayer and updates content metadata,
 * then announces the tab-list change outside the lock. The other members forward BML keys, tear
 * down the resume-play timer, subscribe and remove EventDispatcher handlers in matching pairs, and
 * run a polling loop that turns program start time and duration into display-timer positions.
 */
using Ixtevik.DTV_X.Config;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.DigitalTV;
using Ixtevik.Tracer;
using System;
using System.Text;
using System.Threading;

using ChannelInfo = Ixtevik.DigitalTV.ChannelInfo;
using DxvaMode = Ixtevik.DigitalTV.Type.DxvaMode;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// リアルタイム再生用データ表示データモデル
    /// </summary>
    public partial class ViewRecPlayViewModel : CommonPlayViewModel
    {
        #region Internal Methods

        /// <summary>
        /// 録画設定
        /// </summary>
        /// <param name="channelServiceId">サービスID</param>
        /// <param name="videoWindowHandle"></param>
        /// <param name="dmsRecord">DMS録画かどうか</param>
        /// <returns>エラーコード</returns>
        internal int StartRecord(UInt32 channelServiceId, IntPtr videoWindowHandle, bool dmsRecord)
        {
            // The entry trace is written before the lock is taken, so it appears even while the
            // call is still waiting on s_syncModel.
            AppTrace.Debug(DebugInfo("Enter StartRecord, channelServiceId = " + channelServiceId
                                     + ", videoWindowHandle = " + videoWindowHandle), TraceID.FOR_VM_VIEWRECPLAY);

            // Every read or change of ViewRecPlayViewModelState, m_mediaPlayer and the content
            // metadata below happens inside this lock. Each early return leaves the lock through
            // the lock statement.
            lock (MainWindowViewModel.s_syncModel)
            {
                // Checked first, so no player work is attempted before the SDK is up. The call
                // returns SDK_NOT_INITIALIZE without touching any state.
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug(DebugInfo("StartRecord: SDK isn't initialized"), TraceID.FOR_VM_VIEWRECPLAY);
                    return PixConst.SDK_NOT_INITIALIZE;
                }

                // A recording can only start from ViewRecPlayerNotCreatedState. Any existing player must be gone
                // first.
                if (ViewRecPlayViewModelState != State.ViewRecPlayerNotCreatedState)
                {
                    AppTrace.Debug(DebugInfo("StartRecord: Invalid state"), TraceID.FOR_VM_VIEWRECPLAY);
                    return PixConst.ERR_INVALID_STATE;
                }

                // handleチェック
                if (videoWindowHandle == IntPtr.Zero)
                {
                    AppTrace.Debug(DebugInfo("StartRecord: videoWindowHandleなし"), TraceID.FOR_VM_RESERVATION);
                    return RecordErrDef.ERR_NOT_EXIST_VIDEO_WINDOW_HANDLE;
                }

                // The tab's ScreenViewModel receives the window handle. A null one aborts with
                // ERR_GENERIC before any player exists.
                ScreenViewModel screenViewModel = m_tabViewModel.ScreenViewModel;
                if (screenViewModel == null)
                {
                    AppTrace.Debug(DebugInfo("StartRecord: screenViewModel == null"), TraceID.FOR_VM_RESERVATION);
                    return PixConst.ERR_GENERIC;
                }

                // The handle is stored on the screen model before the channel, resource and DMS
                // checks below. It therefore stays set even when one of those checks returns an
                // error.
                screenViewModel.VideoWindowHandle = videoWindowHandle;

                // 番組ID取得
                ChannelInfo channelInfo = null;
                // Resolves the service ID into ChannelInfo. Its BroadcastTypes, IsContract and
                // ServiceType feed the resolution, the player creation flags and the
                // IRecord.StartRecord call further down. A failing result code or a null info ends
                // the call here.
                int errGetChannelInfo = LayerManager.GetInstance().IProgram.GetChannelInfo(channelServiceId, out channelInfo);
                if (!PixResult.IsSuccess(errGetChannelInfo) || channelInfo == null)
                {
                    AppTrace.Debug(DebugInfo("StartRecord: errGetChannelInfo = " + errGetChannelInfo), TraceID.FOR_VM_VIEWRECPLAY);
                    return errGetChannelInfo;
                }

                // The unknown CAS contract check runs only for local recordings. DMS recordings
                // skip it.
                if (!dmsRecord)
                {
                    // 未知CAS契約情報発生確認メソッド
                    LayerManager.GetInstance().IAppSetting.CheckExistUnknownCasContractInfo();
                }

                // 放送解像度を取得
                BroadcastResolution brdRsl = AppUtility.ConvertBroadcastTypesToResolution(channelInfo.BroadcastTypes);
                //生成可能かどうか
                bool availableCreate = LayerManager.GetInstance().CanCreatePlayer(PlayerType.ViewRec, brdRsl, true);
                // CanCreatePlayer is asked whether a ViewRec player fits at this broadcast
                // resolution. A false answer means the resources for another player are not
                // available now, and the call reports ERR_TOO_MANY_RESOURCES.
                if (!availableCreate)
                {
                    AppTrace.Debug(DebugInfo("StartDMSRecord: CanCreatePlayer == false"), "[ViewModel_] [ViewRecPlay]");
                    //今生成不可だからエラー
                    return PixConst.ERR_TOO_MANY_RESOURCES;
                }

                // DMS録画の可否を確認
                if (dmsRecord && !m_tabViewModel.MainWindowViewModel.CanDmsRecord())
                {
                    // DMS recordings also need MainWindowViewModel.CanDmsRecord() to agree. A
                    // refusal returns the same ERR_TOO_MANY_RESOURCES code as the resource check
                    // above, so a caller cannot tell the two cases apart by code alone.
                    AppTrace.Debug("StartRecord: CanDmsRecord() == false", TraceID.FOR_VM_VIEWRECPLAY);
                    return PixConst.ERR_TOO_MANY_RESOURCES;
                }

                // [備考] ContractStatus情報は録画作成時のみ再チェックするので、
                //        開始時にも取得する

                bool d2p1Mode = true;
                // DMS recordings are forced to RecordMode.DR, and other recordings take the mode
                // from app settings. The flag passed to CreateViewRecPlayer is recMode !=
                // RecordMode.DR. A DMS recording therefore always passes false there, while a
                // settings mode other than DR passes true.
                RecordMode recMode = dmsRecord ? RecordMode.DR : LayerManager.GetInstance().IAppSetting.RecordMode;
                // d2p1Mode is fixed at true on this path. The player is always created with it
                // set, and IsMPEG2Mode becomes true on success.
                AppTrace.Debug(DebugInfo(string.Concat("StartRecord: Just before to call CreateViewRecPlayer",
                    ", isVideoEncodeTypeThrough = ", d2p1Mode, ", RecordMode = ", recMode)), TraceID.FOR_VM_VIEWRECPLAY);

                ViewRecPlayer viewRecPlayer = null;
                // Creates the player from the window handle, the DMS flag, the non-DR flag, the
                // channel's contract status and the broadcast resolution. The result is checked
                // before anything is stored.
                int errCreatePlayer = LayerManager.GetInstance().CreateViewRecPlayer(videoWindowHandle, out viewRecPlayer,
                    false, d2p1Mode, dmsRecord, recMode != RecordMode.DR, channelInfo.IsContract, brdRsl);
                // A failing code or a null player returns that code, logged as Fatal. Neither
                // m_mediaPlayer nor the state has been changed yet at this point.
                if (!PixResult.IsSuccess(errCreatePlayer) || viewRecPlayer == null)
                {
                    AppTrace.Fatal(DebugInfo("StartRecord: errCreateViewRecPlayer = " + errCreatePlayer), TraceID.FOR_VM_VIEWRECPLAY);
                    return errCreatePlayer;
                }

                // From here the view model holds the player in m_mediaPlayer, and the state moves
                // to ViewRecPlayerCreatedState. CreateViewRecPlayer checks this state to decide
                // whether an existing player must be deleted first.
                this.IsMPEG2Mode = d2p1Mode;
                m_mediaPlayer = viewRecPlayer;
                AppTrace.Debug(DebugInfo("StartRecord: Succeed to CreateViewRecPlayer"), TraceID.FOR_VM_VIEWRECPLAY);

                // 状態遷移 視聴再生開始（配信）状態
                this.ViewRecPlayViewModelState = State.ViewRecPlayerCreatedState;

                // 録画忘れ対策
                if (m_waitClearAfterStartRecordEvent.Reset())
                {
                    // m_waitClearAfterStartRecordEvent is reset before IRecord.StartRecord is
                    // called, so code waiting on it blocks from the moment recording is requested.
                    // If Reset returns false, that is only logged and the call carries on.
                    AppTrace.Debug(DebugInfo("StartRecord: StartRecordイベントが来るまでの間にしてはいけない処理のブロック"), TraceID.FOR_VM_VIEWRECPLAY);
                }
                else
                {
                    AppTrace.Debug(DebugInfo("StartRecord: StartRecordイベントが来るまでの間にしてはいけない処理のブロック失敗"), TraceID.FOR_VM_VIEWRECPLAY);
                }

                // startRecordかける
                int errStartRecord = viewRecPlayer.IRecord.StartRecord(channelServiceId, channelInfo.ServiceType, dmsRecord);
                // When IRecord.StartRecord fails, the event is set again so waiters are released,
                // and the failing code is returned. On this path the player stored above stays in
                // m_mediaPlayer and the state stays ViewRecPlayerCreatedState.
                if (!PixResult.IsSuccess(errStartRecord))
                {
                    // 録画忘れ対策イベント通知
                    if (m_waitClearAfterStartRecordEvent.Set())
                    {
                        AppTrace.Debug(DebugInfo("StartRecord: StartRecordイベントが来るまでの間にしてはいけない処理のブロック解除"), TraceID.FOR_VM_VIEWRECPLAY);
                    }
                    else
                    {
                        AppTrace.Debug(DebugInfo("StartRecord: StartRecordイベントが来るまでの間にしてはいけない処理のブロック解除失敗"), TraceID.FOR_VM_VIEWRECPLAY);
                    }

                    AppTrace.Debug(DebugInfo("StartRecord: errStartRecord = " + errStartRecord), TraceID.FOR_VM_VIEWRECPLAY);
                    return errStartRecord;
                }

                // Reached only after StartRecord succeeded. The event is left reset here, and
                // m_isDMSRecording records which kind of recording this player runs.
                m_isDMSRecording = dmsRecord;

                // The view model's metadata is refreshed from the channel and handed to the tab.
                // The OSD copy is cleared before its update so nothing from the previous content
                // remains.
                m_contentMetadata.UpdateContentMetadata(channelInfo);
                m_tabViewModel.ContentMetadata = m_contentMetadata;
                m_tabViewModel.ContentMetadataOSD.Clear();
                m_tabViewModel.ContentMetadataOSD.UpdateContentMetadata(channelInfo);
            }

            // The tab-list change is announced after the lock is released, and only on the success
            // path.
            m_tabViewModel.MainWindowViewModel.NotifyTabViewModelListChanged();

            AppTrace.Debug(DebugInfo("Exit StartRecord"), TraceID.FOR_VM_VIEWRECPLAY);
            return PixConst.ERR_SUCCESS;
        }

        /// <summary>
        /// 視聴・録画再生チューナ(UHF3:0･4､UHF4:1･5)受信準備
        /// </summary>
        /// <param name="deviceId">入力デバイスID</param>
        /// <param name="reservationId">予約ID</param>
        /// <param name="videoWindowHandle">ビデオウィンドウハンドル</param>
        /// <returns>エラーコード</returns>
        public int CreateViewRecPlayer(UInt32 deviceId, UInt32 reservationId, IntPtr videoWindowHandle)
        {
            // Prepares the player for a reservation on the given tuner device. Unlike StartRecord,
            // it accepts a player that already exists: that player is deleted and replaced. The
            // state then moves to a prepare-reserve-record state chosen from the state on entry.
            AppTrace.Debug("Enter CreateViewRecPlayer: deviceId=" + deviceId + ", reservationId=" + reservationId + ", State=" + ViewRecPlayViewModelState, TraceID.FOR_VM_RESERVATION);

            lock (MainWindowViewModel.s_syncModel)
            {
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("CreateViewRecPlayer:SDK isn't initialized, state=" + ViewRecPlayViewModelState, TraceID.FOR_VM_RESERVATION);
                    return PixConst.SDK_NOT_INITIALIZE;
                }

                ReservationInfoEx reservationInfo = null;

                IReserve iReserve = LayerManager.GetInstance().IReserve;
                // isVideoEncodeTypeThrough is fixed at true, so the player is always created with
                // that flag and IsMPEG2Mode is set true on success.
                bool isVideoEncodeTypeThrough = true;
                int errGetReservationInfo = iReserve.GetReservationInfo(reservationId, out reservationInfo);

                // A missing reservation does not stop the call. reservationInfo is forced to null
                // and the method continues, so the takeover dialog below is skipped and both
                // m_reservationInfo and the metadata update receive null.
                if (errGetReservationInfo != PixConst.ERR_SUCCESS || reservationInfo == null)
                {
                    // [備考] 予約情報が取れなくても録画は続行する
                    AppTrace.Debug("CreateViewRecPlayer:errGetReservationInfo=" + errGetReservationInfo, TraceID.FOR_VM_RESERVATION);
                    reservationInfo = null;
                }
                else
                {
                    AppTrace.Debug("CreateViewRecPlayer : ReservationId = " + reservationInfo.ReservationId + ", RecordMode = " + reservationInfo.RecordMode + ", VideoEncodeType = "
                        + reservationInfo.RecordParameter.VideoParameter.VideoEncodeType, TraceID.FOR_VM_RESERVATION);
                }

                AppTrace.Debug("CreateViewRecPlayer : isVideoEncodeTypeThrough = " + isVideoEncodeTypeThrough, TraceID.FOR_VM_RESERVATION);

                // Runs only when the tab is previewing or live-recording and a reservation exists.
                // The user is told the reservation takes over: MSG07_03 is shown from preview and
                // MSG07_09 from live record, each a close-type dialog that shows the reserved
                // channel and times. The preview is then stopped.
                if (ViewRecPlayViewModelState == State.PreviewState || ViewRecPlayViewModelState == State.LiveRecordState)
                {
                    if (reservationInfo != null)
                    {
                        ReservationListViewModel reservationListViewModel = m_tabViewModel.MainWindowViewModel.SubWindowViewModel.ReservationListViewModel;
                        // The reservation list view model turns the reservation into
                        // ContentMetadata with channel and schedule fields. A null result skips
                        // both the dialog and the StopPreview call.
                        ContentMetadata reservationDetailInfo = reservationListViewModel.GetDetailInfofromReservationInfo(reservationInfo);

                        if (reservationDetailInfo == null)
                        {
                            AppTrace.Debug("CreateViewRecPlayer:CreateReservationMetadata == null", TraceID.FOR_VM_RESERVATION);
                        }
                        else
                        {
                            ChannelInfoforDialog info = new ChannelInfoforDialog();
                            info.BroadCastingType = reservationDetailInfo.BroadcastingType;
                            info.DigitalNumber = reservationDetailInfo.DigitalNumber;
                            info.BranchNumber = reservationDetailInfo.BranchNumber;
                            info.ServiceName = reservationDetailInfo.ServiceName;
                            info.ProgramStartTime = reservationDetailInfo.ReserveStartTime;
                            // The end time is the reservation start plus its duration. For
                            // example, a 21:00 start with a 54-minute duration shows 21:54.
                            info.ProgramEndTime = reservationDetailInfo.ReserveStartTime + reservationDetailInfo.ReserveDuration;
                            info.EventName = reservationDetailInfo.EventName;

                            DialogViewModel dialogViewModel = null;
                            if (ViewRecPlayViewModelState == State.PreviewState)
                            {
                                dialogViewModel = m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG07_03, DialogType.Close);
                            }
                            else if (ViewRecPlayViewModelState == State.LiveRecordState)
                            {
                                dialogViewModel = m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG07_09, DialogType.Close);
                            }
                            if (dialogViewModel != null)
                            {
                                dialogViewModel.SetChannelInfoforDialog(info);
                                // The dialog is given a 5-second timer before being shown
                                // asynchronously, so this method does not wait for the user.
                                dialogViewModel.SetTimer(new TimeSpan(0, 0, 5));
                                dialogViewModel.ShowMessageAsync();
                            }

                            // StopPreview runs whether or not a dialog was created, but only
                            // inside the branch where detail info was found.
                            this.StopPreview();
                        }
                    }
                }

                // handleチェック
                if (videoWindowHandle == IntPtr.Zero)
                {
                    // The handle and screen checks come after the dialog and StopPreview above. A
                    // missing handle therefore returns an error after the preview has already been
                    // stopped.
                    AppTrace.Debug("CreateViewRecPlayer:err=NO_WINDOW_HANDLE, State=" + ViewRecPlayViewModelState, TraceID.FOR_VM_RESERVATION);
                    return RecordErrDef.ERR_NOT_EXIST_VIDEO_WINDOW_HANDLE;
                }

                // タブ、ScreenModelnullチェック
                ScreenViewModel screenViewModel = m_tabViewModel.ScreenViewModel;
                if (screenViewModel == null)
                {
                    AppTrace.Debug("CreateViewRecPlayer:screenViewModel == null, State=" + ViewRecPlayViewModelState, TraceID.FOR_VM_RESERVATION);
                    return PixConst.ERR_GENERIC;
                }

                // VideoWindowHandleセット
                screenViewModel.VideoWindowHandle = videoWindowHandle;

                // needSoftDecode starts false and is set only while an existing player is being
                // replaced.
                LayerManager layerManager = LayerManager.GetInstance();
                bool needSoftDecode = false;

                // ビュウプレイ削除(何かしらのビュープレイヤがnullでないとき(リアル再生or予約リアル録画))
                if (ViewRecPlayViewModelState != State.ViewRecPlayerNotCreatedState)
                {
                    AppTrace.Debug("CreateViewRecPlayer:DeleteViewRecPlayer will be called, deviceID=" + m_mediaPlayer.DeviceID + ", State=" + ViewRecPlayViewModelState, TraceID.FOR_VM_RESERVATION);

                    // When the decode mode is Auto and the player being replaced is actually using
                    // DXVA, the new player is asked for software decoding. With any other setting
                    // or output mode the flag stays false.
                    if (layerManager.IAppSetting.DxvaMode == DecodeMode.Auto
                        && m_mediaPlayer.IOutput.GetDxvaMode() == DxvaMode.DXVA)
                    {
                        AppTrace.Info("CreateViewRecPlayer:Set SoftDecode", TraceID.FOR_VM_RESERVATION);
                        needSoftDecode = true;
                    }

                    // The old player is deleted by its device ID. ERR_ENTRY_NO_EXIST means the
                    // device is already released and is treated like success. Any other failure
                    // returns before a new player is created, leaving m_mediaPlayer and the state
                    // as they were.
                    int errDeleteViewRecPlayer = layerManager.DeleteViewRecPlayer(m_mediaPlayer.DeviceID);
                    if (errDeleteViewRecPlayer == PixConst.ERR_ENTRY_NO_EXIST)
                    {
                        // デバイスが開放済み
                        AppTrace.Debug("CreateViewRecPlayer:デバイス開放済み(問題なし), State=" + ViewRecPlayViewModelState, TraceID.FOR_VM_RESERVATION);
                    }
                    else if (errDeleteViewRecPlayer != PixConst.ERR_SUCCESS)
                    {
                        AppTrace.Debug("CreateViewRecPlayer:errDeleteViewRecPlayer=" + errDeleteViewRecPlayer + ", State=" + ViewRecPlayViewModelState, TraceID.FOR_VM_RESERVATION);
                        return errDeleteViewRecPlayer;
                    }
                    // After a successful or already-released delete, the view model holds no
                    // player and no DMS recording.
                    m_mediaPlayer = null;
                    m_isDMSRecording = false;
                }

                AppTrace.Debug("CreateViewRecPlayer:Just before to call CreateViewRecPlayer, State=" + ViewRecPlayViewModelState, TraceID.FOR_VM_RESERVATION);

                ViewRecPlayer viewRecPlayer = null;
                // Creates the new player on the requested device, with the soft-decode flag
                // derived above and the fixed encode-through flag.
                int errCreateViewRecPlayer = layerManager.CreateViewRecPlayer(videoWindowHandle, out viewRecPlayer, deviceId, needSoftDecode, isVideoEncodeTypeThrough);
                if (errCreateViewRecPlayer != PixConst.ERR_SUCCESS || viewRecPlayer == null)
                {
                    AppTrace.Fatal("CreateViewRecPlayer:errCreateViewRecPlayer=" + errCreateViewRecPlayer + ", State=" + ViewRecPlayViewModelState, TraceID.FOR_VM_RESERVATION);

                    // If no player is held, including after the delete above, a failed creation
                    // drops the state back to ViewRecPlayerNotCreatedState, so the state does not
                    // claim a player that is missing. Otherwise the state is left unchanged.
                    if (m_mediaPlayer == null)
                    {
                        ViewRecPlayViewModelState = State.ViewRecPlayerNotCreatedState;
                    }

                    return errCreateViewRecPlayer;
                }

                this.IsMPEG2Mode = isVideoEncodeTypeThrough;
                m_mediaPlayer = viewRecPlayer;
                AppTrace.Debug("CreateViewRecPlayer:Succeed to CreateViewRecPlayer, deviceID=" + m_mediaPlayer.DeviceID + ", State=" + ViewRecPlayViewModelState, TraceID.FOR_VM_RESERVATION);

                // The reservation, which may be null, is kept and fed to the content metadata
                // before any state transition happens.
                m_reservationInfo = reservationInfo;
                this.m_contentMetadata.UpdateContentMetadata(reservationInfo);

                // m_flagThroughStopRecordEvent is true when the entry state is any recording or
                // prepare-reserve-record state. It is false for the preview, not-created and
                // created states. It is decided from the state before the transition below changes
                // it.
                if (ViewRecPlayViewModelState == State.LiveRecordState
                    || ViewRecPlayViewModelState == State.LiveReserveRecordState
                    || ViewRecPlayViewModelState == State.BackgroundRecordState
                    || ViewRecPlayViewModelState == State.BackgroundReserveRecordState
                    || ViewRecPlayViewModelState == State.PrepareLiveReserveRecordState
                    || ViewRecPlayViewModelState == State.PrepareBackgroundReserveRecordState)
                {
                    this.m_flagThroughStopRecordEvent = true;
                    AppTrace.Debug("CreateViewRecPlayer:m_flagThroughStopRecordEvent = true, State=" + ViewRecPlayViewModelState, TraceID.FOR_VM_RESERVATION);
                }
                else
                {
                    this.m_flagThroughStopRecordEvent = false;
                    AppTrace.Debug("CreateViewRecPlayer:m_flagThroughStopRecordEvent = false, State=" + ViewRecPlayViewModelState, TraceID.FOR_VM_RESERVATION);
                }

                // Transitions by entry state: not-created, created and both background-record
                // states go to PrepareBackgroundReserveRecordState. Preview and the live-record
                // states go to PrepareLiveReserveRecordState. The two prepare states are left as
                // they are. Any other state returns ERR_INVALID_STATE, after the new player has
                // already been stored.
                if (ViewRecPlayViewModelState == State.ViewRecPlayerNotCreatedState
                         || ViewRecPlayViewModelState == State.ViewRecPlayerCreatedState
                         || ViewRecPlayViewModelState == State.BackgroundRecordState
                         || ViewRecPlayViewModelState == State.BackgroundReserveRecordState)
                {
                    // 予約録画状態【非アクティブ時：録画再生チューナのみ】
                    this.ViewRecPlayViewModelState = State.PrepareBackgroundReserveRecordState;

                    // Only when the main window is visible does the active tab decide whether
                    // viewing resumes on this tab.
                    if (m_tabViewModel.MainWindowViewModel.IsVisible)
                    {
                        // アクティブなタブの状態がプレビュー外予約録画準備中だと視聴再開する
                        TabViewModel activeTab = m_tabViewModel.MainWindowViewModel.TabViewModel;
                        if (activeTab != null)
                        {
                            // An active tab in PrepareLiveReserveRecordState is left alone. A tab
                            // in preview-stop, background-record or prepare-background state that
                            // is not previewing makes this view model restart its own preview.
                            switch (activeTab.TabViewModelState)
                            {
                                case TabViewModel.State.PrepareLiveReserveRecordState:
                                    {
                                        // プレビュー中
                                    }
                                    break;
                                case TabViewModel.State.PreviewStopState:
                                case TabViewModel.State.BackgroundRecordState:
                                case TabViewModel.State.PrepareBackgroundReserveRecordState:
                                    {
                                        // プレビュー外
                                        if (!activeTab.IsPreview)
                                        {
                                            AppTrace.Debug("CreateViewRecPlayer: 視聴画面が表示されているが視聴中のタブがない", TraceID.FOR_VM_RESERVATION);

                                            // On success this tab becomes the active one. If the
                                            // previously active tab was only in PreviewStopState,
                                            // it is removed from the window. Failures of
                                            // RestartPreview or of the removal are only logged and
                                            // do not change this method's result.
                                            int errRestartPreview = this.RestartPreview();

                                            if (!PixResult.IsSuccess(errRestartPreview))
                                            {
                                                AppTrace.Debug("CreateViewRecPlayer: errRestartPreview = " + errRestartPreview, TraceID.FOR_VM_RESERVATION);
                                            }
                                            else
                                            {
                                                m_tabViewModel.MainWindowViewModel.TabViewModel = m_tabViewModel;

                                                if (activeTab.TabViewModelState == TabViewModel.State.PreviewStopState)
                                                {
                                                    // プレビュー停止の場合、タブの削除
                                                    int errRemoveTabViewModel = m_tabViewModel.MainWindowViewModel.RemoveTabViewModel(activeTab);
                                                    if (!PixResult.IsSuccess(errRemoveTabViewModel))
                                                    {
                                                        AppTrace.Debug("CreateViewRecPlayer: errRemoveTabViewModel = " + errRemoveTabViewModel, TraceID.FOR_VM_RESERVATION);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            AppTrace.Debug("CreateViewRecPlayer: activeTab.IsPreview == true", TraceID.FOR_VM_RESERVATION);
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }
                else if (ViewRecPlayViewModelState == State.PreviewState
                         || ViewRecPlayViewModelState == State.LiveRecordState
                         || ViewRecPlayViewModelState == State.LiveReserveRecordState)
                {
                    // [備考] ContractStatus情報は録画作成時のみ再チェックするので、
                    //        ここではチェックしない。
                    // [備考] 「プレビュー準備中で録画するまで画面に表示しない」
                    //        という機能は不要になったので、ここからStartPreviewはしない。
                    // 予約録画準備中に遷移する
                    this.ViewRecPlayViewModelState = State.PrepareLiveReserveRecordState;
                }
                else if (ViewRecPlayViewModelState == State.PrepareLiveReserveRecordState
                         || ViewRecPlayViewModelState == State.PrepareBackgroundReserveRecordState)
                {
                    // 予約録画準備からCreateViewRecPlayerが結果返す前にもう一度
                    // 次の予約録画、またはイベント再生して遅延が起こった。

                    // [備考] ContractStatus情報は録画作成時のみ再チェックするので、
                    //        ここではチェックしない。
                    // [備考] 録画保存先変更などは録画作成時のみ再チェックするので、
                    //        ここではチェックしない。
                    // ここでは処理しない。

                    AppTrace.Debug("CreateViewRecPlayer:CreateViewRecPlayer was called during PrepareReserveRecordState, State=" + ViewRecPlayViewModelState, TraceID.FOR_VM_RESERVATION);
                }
                else
                {
                    // ここには来ないはず。
                    // 状態不整合。

                    AppTrace.Debug("CreateViewRecPlayer:unknown state, State=" + ViewRecPlayViewModelState, TraceID.FOR_VM_RESERVATION);
                    return PixConst.ERR_INVALID_STATE;
                }

                // The player view timer is started on every path that reaches here, including the
                // prepare states that make no transition.
                m_playViewTimer.StartTimer();
            }

            // As in StartRecord, the tab-list notification runs outside the lock and only on
            // success.
            m_tabViewModel.MainWindowViewModel.NotifyTabViewModelListChanged();

            AppTrace.Debug("Exit CreateViewRecPlayer: deviceId=" + deviceId, TraceID.FOR_VM_RESERVATION);
            return PixConst.ERR_SUCCESS;
        }

        #endregion Internal Methods

        #region Public Methods

        /// <summary>
        /// 視聴再開タイマーイベント削除
        /// </summary>
        public void DeleteResumingPlayTimer()
        {
            // Does nothing when no timer exists. Otherwise the timer is stopped with
            // Change(Infinite, Infinite) so no further callback is scheduled, then disposed and
            // cleared. SelectedChannelInVideoProtectionError is reset to uint.MaxValue, but only
            // when a timer was present.
            lock (MainWindowViewModel.s_syncModel)
            {
                if (m_resumingPlayTimer != null)
                {
                    AppTrace.Debug("DeleteResumingPlayTimer: m_resumingPlayTimer is Disposed", TraceID.FOR_VM_VIEWRECPLAY);

                    m_resumingPlayTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    m_resumingPlayTimer.Dispose();
                    m_resumingPlayTimer = null;

                    SelectedChannelInVideoProtectionError = uint.MaxValue;
                }
            }
        }

        /// <summary>
        /// BMLキー状態通知
        /// </summary>
        /// <param name="bmlKeyCode">BMLキー</param>
        /// <param name="iskeyDown">キー状態</param>
        /// <returns>エラーコード</returns>
        public int SetBmlKey(BmlKeyCode bmlKeyCode, bool iskeyDown)
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                // BML keys are forwarded only while content is shown live: preview, live record,
                // live reserve record, or preparing a live reserve record. Background and
                // not-created states return ERR_INVALID_STATE.
                if (ViewRecPlayViewModelState != State.PreviewState
                    && ViewRecPlayViewModelState != State.LiveRecordState
                    && ViewRecPlayViewModelState != State.LiveReserveRecordState
                    && ViewRecPlayViewModelState != State.PrepareLiveReserveRecordState)
                {
                    AppTrace.Debug("SetBmlKey:Invalid state, state=" + ViewRecPlayViewModelState, TraceID.FOR_VM_PREVIEW);
                    return PixConst.ERR_INVALID_STATE;
                }

                // The common base implementation does the forwarding, still inside the lock.
                return base.SetBmlKeyCommon(bmlKeyCode, iskeyDown);
            }
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Appends ", State=" and m_state to whatever the base returns, for example ending in ",
        /// State=PreviewState". This is why the traces that go through DebugInfo carry the state
        /// without formatting it themselves.
        /// </summary>
        protected override string DebugInfo(string content)
        {
            StringBuilder sb = new StringBuilder(base.DebugInfo(content));
            sb.Append(", State=");
            sb.Append(m_state);
            return sb.ToString();
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Subscribes the common handlers and then each recording- and view-specific
        /// EventDispatcher event. UnregistAppEvent removes the same list, so every += added here
        /// needs its matching -= there. Because delegate += attaches a handler again on each call,
        /// registering twice without unregistering makes each handler run twice per event.
        /// </summary>
        private void RegistAppEvent()
        {
            this.RegistAppEventCommon();

            // 映像チャンネル選局完了要求
            EventDispatcher.ChannelSelectComplete += EventDispatcher_ChannelSelectComplete;

            // 映像チャンネル選局失敗要求
            EventDispatcher.ChannelSelectFailed += EventDispatcher_ChannelSelectFailed;

            // なんちゃってARIBエラー(DTV_X.lib内部エラー)発生
            EventDispatcher.AribError += EventDispatcher_AribError;

            // CASエラー発生
            EventDispatcher.CasError += EventDispatcher_CasError;

            // 視聴契約状態の取得完了
            // [備考] ContractStatus情報は録画作成時のみ再チェックするので、
            //        ここでは何もしない
            EventDispatcher.CasStateChanged += EventDispatcher_CasStateChanged;

            // スクランブル解除状態通知
            EventDispatcher.CASubstitution += EventDispatcher_CASubstitution;

            // 視聴契約状態の取得完了
            // [備考] ContractStatus情報は録画作成時のみ再チェックするので、
            //        ここでは何もしない
            EventDispatcher.CasRestrictionCleared += EventDispatcher_CasRestrictionCleared;

            // 番組情報取得通知
            EventDispatcher.EventUpdate += EventDispatcher_EventUpdate;

            // コンテンツ情報更新通知
            EventDispatcher.ContentUpdate += EventDispatcher_ContentUpdate;

            // 映像再生での下位レイヤーの切り替え完了
            EventDispatcher.LowerLayerSwitched += EventDispatcher_LowerLayerSwitched;

            // リモートとの接続が失われた
            EventDispatcher.RemoteDisconnected += EventDispatcher_RemoteDisconnected;

            // 録画開始通知
            EventDispatcher.StartRecord += EventDispatcher_StartRecord;

            // 録画停止通知
            EventDispatcher.StopRecord += EventDispatcher_StopRecord;

            // 番組分割通知
            EventDispatcher.DivideRecord += EventDispatcher_DivideRecord;

            // 録画停止解除通知
            EventDispatcher.ReliefRecord += EventDispatcher_ReliefRecord;

            // 映像録画(別赤)でACIPのイベントを発行する
            EventDispatcher.RecordEventRelay += EventDispatcher_RecordEventRelay;

            // 映像再生(別赤)でACIPのイベントを発行する
            EventDispatcher.ViewEventRelay += EventDispatcher_ViewEventRelay;

            // 著作権保護関連でエラー発生のイベントを通知
            EventDispatcher.VideoProtectionError += EventDispatcher_VideoProtectionError;
            // Video and audio protection errors are routed to separate handlers.
            EventDispatcher.AudioProtectionError += EventDispatcher_AudioProtectionError;

            // 表示方式変更イベント
            EventDispatcher.DisplayModeChanged += EventDispatcher_DisplayModeChanged;

            // セッションロック通知イベント
            EventDispatcher.SessionLocked += EventDispatcher_SessionLocked;

            // セッションロック解除通知イベント
            EventDispatcher.SessionUnlocked += EventDispatcher_SessionUnlocked;

            // (REM,BDの映像出力先別)ディスプレイデバイスアンプラグ
            EventDispatcher.ConsoleDisconnected += EventDispatcher_ConsoleDisconnected;

            // (REM,BDの映像出力先別)ディスプレイデバイスプラグイン
            EventDispatcher.ConsoleConnected += EventDispatcher_ConsoleConnected;

            // DMS側のrecOffTimer発火時に要求
            EventDispatcher.RequestStopRecord += EventDispatcher_RequestStopRecord;

            // リージョンに対応したBML応答要求
            EventDispatcher.StartTrackingEvent += EventDispatcher_StartTrackingEvent;
        }

        /// <summary>
        /// Mirror of RegistAppEvent: it removes the common handlers first, then the same events in
        /// the same order. A -= for a handler that is not attached leaves the event unchanged.
        /// </summary>
        private void UnregistAppEvent()
        {
            this.UnregistAppEventCommon();

            // 映像チャンネル選局完了要求
            EventDispatcher.ChannelSelectComplete -= EventDispatcher_ChannelSelectComplete;

            // 映像チャンネル選局失敗要求
            EventDispatcher.ChannelSelectFailed -= EventDispatcher_ChannelSelectFailed;

            // なんちゃってARIBエラー(DTV_X.lib内部エラー)発生
            EventDispatcher.AribError -= EventDispatcher_AribError;

            // CASエラー発生
            EventDispatcher.CasError -= EventDispatcher_CasError;

            // 視聴契約状態の取得完了
            // [備考] ContractStatus情報は録画作成時のみ再チェックするので、
            //        ここでは何もしない
            EventDispatcher.CasStateChanged -= EventDispatcher_CasStateChanged;

            // スクランブル解除状態通知
            EventDispatcher.CASubstitution -= EventDispatcher_CASubstitution;

            // 視聴契約状態の取得完了
            // [備考] ContractStatus情報は録画作成時のみ再チェックするので、
            //        ここでは何もしない
            EventDispatcher.CasRestrictionCleared -= EventDispatcher_CasRestrictionCleared;

            // 番組情報取得通知
            EventDispatcher.EventUpdate -= EventDispatcher_EventUpdate;

            // コンテンツ情報更新通知
            EventDispatcher.ContentUpdate -= EventDispatcher_ContentUpdate;

            // 映像再生での下位レイヤーの切り替え完了
            EventDispatcher.LowerLayerSwitched -= EventDispatcher_LowerLayerSwitched;

            // リモートとの接続が失われた
            EventDispatcher.RemoteDisconnected -= EventDispatcher_RemoteDisconnected;

            // 録画開始通知
            EventDispatcher.StartRecord -= EventDispatcher_StartRecord;

            // 録画停止通知
            EventDispatcher.StopRecord -= EventDispatcher_StopRecord;

            // 番組分割通知
            EventDispatcher.DivideRecord -= EventDispatcher_DivideRecord;

            // 録画停止解除通知
            EventDispatcher.ReliefRecord -= EventDispatcher_ReliefRecord;

            // 映像録画(別赤)でACIPのイベントを発行する
            EventDispatcher.RecordEventRelay -= EventDispatcher_RecordEventRelay;

            // 映像再生(別赤)でACIPのイベントを発行する
            EventDispatcher.ViewEventRelay -= EventDispatcher_ViewEventRelay;

            // 著作権保護関連でエラー発生のイベントを通知
            EventDispatcher.VideoProtectionError -= EventDispatcher_VideoProtectionError;
            EventDispatcher.AudioProtectionError -= EventDispatcher_AudioProtectionError;

            // 表示方式変更イベント
            EventDispatcher.DisplayModeChanged -= EventDispatcher_DisplayModeChanged;

            // セッションロック通知イベント
            EventDispatcher.SessionLocked -= EventDispatcher_SessionLocked;

            // セッションロック解除通知イベント
            EventDispatcher.SessionUnlocked -= EventDispatcher_SessionUnlocked;

            // (REM,BDの映像出力先別)ディスプレイデバイスアンプラグ
            EventDispatcher.ConsoleDisconnected -= EventDispatcher_ConsoleDisconnected;

            // (REM,BDの映像出力先別)ディスプレイデバイスプラグイン
            EventDispatcher.ConsoleConnected -= EventDispatcher_ConsoleConnected;

            // DMS側のrecOffTimer発火時に要求
            EventDispatcher.RequestStopRecord -= EventDispatcher_RequestStopRecord;

            // リージョンに対応したBML応答要求
            EventDispatcher.StartTrackingEvent -= EventDispatcher_StartTrackingEvent;
        }

        /// <summary>
        /// 「アプリ固有設定参照ライブラリインスタンス」のRecOffTimer属性をPixela.Dtv.Avcontrol向けの列挙型の値として取得する
        /// </summary>
        /// <param name="recOffTimerType">「アプリ固有設定参照ライブラリインスタンス」のRecOffTimerType属性</param>
        /// <returns>Ixtevik.Dtv.Avcontrol向けの列挙型の値</returns>
        private RecordTimerType ConvertRecTimertParam(RecOffTimerType recOffTimerType)
        {
            // EndOfEvent is both the starting value and the result for any RecOffTimerType that
            // none of the three cases matches.
            RecordTimerType result = RecordTimerType.EndOfEvent;
            switch (recOffTimerType)
            {
                case RecOffTimerType.UnLimited:
                    result = RecordTimerType.Unlimited;
                    break;
                case RecOffTimerType.EndOfEvent:
                    result = RecordTimerType.EndOfEvent;
                    break;
                case RecOffTimerType.EndOfNextEvent:
                    result = RecordTimerType.EndOfNextEvent;
                    break;
            }
            return result;
        }

        /// <summary>
        /// プレーヤータイマー
        /// </summary>
        /// <param name="waitHandle"></param>
        private void UpdatePlayerTimer(WaitHandle waitHandle)
        {
            // Both values start at double.MaxValue, but each iteration that reaches the display
            // update overwrites them first.
            double programLength = double.MaxValue;
            double currentPosition = double.MaxValue;
            DateTime now = DateTime.MinValue;

            // The loop polls every TIMERSHOW_INTERVAL until the state becomes ViewRecPlayerNotCreatedState.
            // WaitOne returns true only when waitHandle is signalled, so signalling it ends the
            // loop at once instead of waiting for the state check.
            while (m_state != State.ViewRecPlayerNotCreatedState)
            {
                if (waitHandle.WaitOne(TIMERSHOW_INTERVAL, false))
                {
                    return;
                }
                // Without program info, view position, program length and program position are all
                // set to uint.MaxValue, and the loop waits for the next tick.
                if (m_contentMetadata.ProgramInfo == null)
                {
                    m_tabViewModel.DisplayTimer.SetCurrentViewPosition(uint.MaxValue);
                    m_tabViewModel.DisplayTimer.ProgramLength = uint.MaxValue;
                    m_tabViewModel.DisplayTimer.CurrentProgramPosition = uint.MaxValue;
                    continue;
                }

                // Position is milliseconds since program start, and length is the program duration
                // in milliseconds. For a 20:00 start and a 30-minute duration, 20:12 gives
                // currentPosition 720000 and programLength 1800000. At 20:40 the clamp below caps
                // the position at 1800000.
                now = DateTime.Now;
                TimeSpan span = now - m_contentMetadata.ProgramStartTime;
                currentPosition = span.TotalMilliseconds;
                programLength = m_contentMetadata.ProgramDuration.TotalMilliseconds;

                // A negative position, meaning now is before the program start, is raised to 0.
                if (currentPosition < 0)
                {
                    currentPosition = 0;
                    // ここに入るときは、複数サーバーがあるSIの放送で配信録画したとき、録画配信間のサーバー差分で映像と番組情報に不整合が生じている状態
                }
                if (currentPosition > programLength)
                {
                    currentPosition = programLength;
                }
                if (programLength < currentPosition)
                {
                    AppTrace.Debug("番組情報に含まれる番組長がおかしい, programLength = " + (programLength / (double)DTVConst.ONE_MINUTES) + "[分]"
                                    + ", currentPosition = " + (currentPosition / DTVConst.ONE_MINUTES) + "[分]", TraceID.FOR_VM_VIEWRECPLAY);
                    programLength = currentPosition;
                }

                if (!AppConfig.CanRecordForeground)
                {
                    // 上書き録画中などでタイマ更新したとき、
                    // タイムシークバー開始オフセットタイムはリセットしない
                    m_tabViewModel.DisplayTimer.RecStartPosition = m_tabViewModel.DisplayTimer.RecStartPosition;
                }

                // After clamping, the position lies between 0 and the program length. Millisecond
                // values up to about 49.7 days fit the uint casts.
                m_tabViewModel.DisplayTimer.SetCurrentViewPosition((uint)currentPosition);
                m_tabViewModel.DisplayTimer.ProgramLength = (uint)programLength;
                m_tabViewModel.DisplayTimer.CurrentProgramPosition = (uint)currentPosition;
            }
        }

        /// <summary>
        /// 録画ポジション設定
        /// </summary>
        /// <param name="contentMetadata">録画状態保持クラス</param>
        private void SetRecStartTime(ContentMetadata contentMetadata)
        {
            // Needs RecordInfo. Without it, the recording start position on the display timer is
            // left unchanged.
            if (contentMetadata.RecordInfo == null)
            {
                return;
            }

            TimeSpan _totalTime = contentMetadata.ProgramDuration;
            // Computes the offset of the recording start into the program, clamped to 0 and to the
            // program duration. For a 20:00 program start, a 20:05 recording start and a 30-minute
            // duration this gives 300000. A recording started at 19:58 gives 0.
            TimeSpan span = contentMetadata.RecordStartTime - contentMetadata.ProgramStartTime;
            double millSec = span.TotalMilliseconds;
            if (millSec < 0)
            {
                millSec = 0;
            }
            if (millSec > _totalTime.TotalMilliseconds)
            {
                millSec = _totalTime.TotalMilliseconds;
            }
            AppTrace.Debug(string.Format("ViewRecPlayViewModel.SetRecStartTime: tabId={0}, position={1}",
                m_tabViewModel.TabId, millSec), TraceID.FOR_VM_VIEWRECPLAY);
            // This clamped offset becomes the display timer's recording start position, the same
            // value the polling loop leaves untouched when foreground recording is not allowed.
            m_tabViewModel.DisplayTimer.RecStartPosition = (UInt32)millSec;
        }

        #endregion Private Methods
    }
}
