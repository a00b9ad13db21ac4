/*
 * Handles recorder events for one view/record tab: content updates, lower-layer switches,
 * paid-broadcast restriction clearing, and record start, stop and divide. Every handler first
 * checks its preconditions while holding the shared MainWindowViewModel.s_syncModel lock. These
 * checks are SDK initialised, player state, and a device or content ID taken from args, and a
 * failed check ends the handler. The handler then moves ViewRecPlayViewModelState between preview,
 * player-created, live, background and reservation states. m_contentsId holds the content being
 * recorded: StartRecord sets it from args[2], DivideRecord swaps it to the next program, and
 * StopRecord resets it to the uint.MaxValue sentinel. The start and stop handlers signal
 * m_waitClearAfterStartRecordEvent and m_waitClearAfterStopRecordEvent to release work that waits
 * for those events. Metadata changes reach the tab through ContentMetadata assignments followed by
 * Notify calls.
 */
using System;
using System.Collections.ObjectModel;

using System.Diagnostics;
using System.Windows;

using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using DigitalTV_X = Ixtevik.DigitalTV;
using Ixtevik.Tracer;
using Ixtevik.DTV_X.Config;

namespace Ixtevik.DTV_X.ViewModel
{
    //録画機能ごとにクラスをわける案。
    public partial class ViewRecPlayViewModel : CommonPlayViewModel
    {
        /// <summary>
        ///  コンテンツ情報更新イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void EventDispatcher_ContentUpdate(object sender, ReadOnlyCollection<object> args)
        {
            // Acts only while this tab is recording and the event's content ID matches
            // m_contentsId. When the recorder reports Progress, it refreshes metadata, sets the
            // record start time, starts extraction and thumbnails, and may purge auto
            // reservations.
            AppTrace.Debug("Enter EventDispatcher_ContentUpdate(ViewRec)", "[VM:Event]");

            // Declared outside the lock because detail is read again after the lock is released.
            RecordInfo detail = null;

            // uint.MaxValue is the same "no content" sentinel that StopRecord writes into
            // m_contentsId.
            uint ContentId = uint.MaxValue;

            // All checks and the detail fetch run under the shared model lock; the UI follow-up
            // further down runs after the lock is released.
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("EventDispatcher_ContentUpdate(ViewRec):SDK isn't initialized, state=" + this.ViewRecPlayViewModelState, "[VM:Event]");
                    return;
                }

                // These three states mean this tab is not recording, so content updates are
                // ignored; every live, background, reserve and prepare state passes this check.
                if ((m_state == State.PreviewState) || (m_state == State.ViewRecPlayerCreatedState) || (m_state == State.ViewRecPlayerNotCreatedState))
                {
                    AppTrace.Debug("EventDispatcher_ContentUpdate(ViewRec): not recording state, state=" + this.ViewRecPlayViewModelState, "[VM:Event]");
                    return;
                }

                // 視聴中の番組が録画操作をしたコンテンツではないとき
                // idが違うときは、処理する意義がないので、早期にリターンする。
                if (m_contentsId != (uint)args[0])
                {
                    // In this handler args[0] is a content ID, unlike the other handlers here,
                    // where args[0] is the device ID.
                    AppTrace.Debug("EventDispatcher_ContentUpdate(ViewRec): contentID isn't target, m_contentsId = " + m_contentsId + " , args[0]= " + (uint)args[0], "[VM:Event]");
                    return;
                }

                int result;

                ContentId = (uint)args[0];
                AppTrace.Debug("EventDispatcher_ContentUpdate(ViewRec): deviceID=" + m_mediaPlayer.DeviceID + ", State=" + this.ViewRecPlayViewModelState + ", contentsId=" + ContentId, "[VM:Event]");

                // A nonzero result or a null detail ends the handler, so detail is never null past
                // this block.
                result = LayerManager.GetInstance().IContent.GetRecordDetailInfo(ContentId, out detail);
                if (result != 0 || null == detail)
                {
                    AppTrace.Debug("EventDispatcher_ContentUpdate(ViewRec):errGetRecordDetailInfo=" + result + ", deviceID=" + m_mediaPlayer.DeviceID + ", State=" + this.ViewRecPlayViewModelState, "[VM:Event]");
                    return;
                }
            }

            // Runs without the lock and reads only the local detail fetched above.
            AppTrace.Debug("EventDispatcher_ContentUpdate(ViewRec) : RecordState = " + detail.RecordState, "[VM:Event]");

            // Only the Progress record state triggers work; any other state just logs and exits.
            if (DigitalTV.Type.RecordState.Progress == detail.RecordState)
            {
                /// 「録画開始するか視聴を継続するかを、利用者が選択するメッセージ」を閉じる
                CloseRecordUndecidedMessage((uint)args[0]);
                // SetRecStartTime()で参照する情報の再取得を行う。
                m_contentMetadata.UpdateContentMetadata(detail);
                // The same metadata object is reassigned to the tab and notified, so the tab shows
                // the fresh values before SetRecStartTime reads them.
                m_tabViewModel.ContentMetadata = m_contentMetadata;
                m_tabViewModel.NotifyContentMetadata();

                AppTrace.Debug(String.Format("ViewRecPlayViewModel.EventDispatcher_ContentUpdate: tabId={0}, call SetRecStartTime", m_tabViewModel.TabId), "[VM:Event]");
                // The order matters: SetRecStartTime reads the metadata updated just above, and
                // extraction and thumbnail creation start only after that.
                SetRecStartTime(m_contentMetadata);
                StartRealtimeExtract();

                this.StartThumbnailCreate();

                // 予約録画が開始されたら、自動録画予約設定の対象となった番組予約を自動削除する。
                if (AppConfig.IsAutoReservationEnable)
                {
                    // Reached through main window, sub window and program list; a null view model
                    // skips the auto-reservation cleanup entirely.
                    AutoRecordReserveViewModel autoKeywordReserveViewModel = m_tabViewModel.MainWindowViewModel.SubWindowViewModel.ProgramListViewModel.AutoRecordReserveViewModel;
                    if (autoKeywordReserveViewModel != null)
                    {
                        // リアルタイム抽出ダブリチェック
                        if (m_eventRelayContentsId == m_contentsId)
                        {
                            // Chosen when m_eventRelayContentsId equals the current content ID.
                            // StopRecord resets both IDs to uint.MaxValue together.
                            autoKeywordReserveViewModel.DeleteAutomaticallyAutoRecordByDiskCapacity();
                        }
                        // リアルタイムなし
                        else
                        {
                            // Any other relay ID, including the MaxValue sentinel, takes the plain
                            // deletion path.
                            autoKeywordReserveViewModel.DeleteAutomaticallyAutoRecord();
                        }
                    }
                }
            }

            AppTrace.Debug("Exit EventDispatcher_ContentUpdate(ViewRec)", "[VM:Event]");
        }

        /// <summary>
        ///  追いかけ再生イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void EventDispatcher_LowerLayerSwitched(object sender, ReadOnlyCollection<object> args)
        {
            // Only stamps the time of a lower-layer switch for this tab's device; nothing else
            // changes state here.
            AppTrace.Debug("Enter EventDispatcher_LowerLayerSwitched", "[VM:Event]");
            lock (MainWindowViewModel.s_syncModel)
            {
                // A tab whose player was never created ignores the event.
                if (State.ViewRecPlayerNotCreatedState == this.ViewRecPlayViewModelState)
                {
                    return;
                }

                // Here args[0] is the device ID; events for other devices are dropped.
                if (m_mediaPlayer.DeviceID != (uint)args[0])
                {
                    return;
                }

                AppTrace.Debug("EventDispatcher_LowerLayerSwitched: deviceID=" + m_mediaPlayer.DeviceID + ", State=" + this.ViewRecPlayViewModelState, "[VM:Event]");

                // Local wall-clock time of the most recent switch seen for this device.
                m_lowerLayerSwitchedEventOccuredTime = DateTime.Now;

                AppTrace.Debug("EventDispatcher_LowerLayerSwitched:Just before ShowMessage, deviceID=" + m_mediaPlayer.DeviceID + ", State=" + this.ViewRecPlayViewModelState, "[VM:Event]");
            }

            AppTrace.Debug("Exit EventDispatcher_LowerLayerSwitched", "[VM:Event]");
        }

        /// <summary>
        ///  有料放送のロック解除情報が得られたことイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void EventDispatcher_CasRestrictionCleared(object sender, ReadOnlyCollection<object> args)
        {
            // Marks the current content as contracted, then closes the restriction-cleared dialog
            // outside the lock.
            AppTrace.Debug("Enter EventDispatcher_CasRestrictionCleared", "[VM:Event]");
            lock (MainWindowViewModel.s_syncModel)
            {
                // Both early returns exit the method, so the dialog below is closed only for this
                // tab's own device.
                if (State.ViewRecPlayerNotCreatedState == this.ViewRecPlayViewModelState)
                {
                    return;
                }

                if (m_mediaPlayer.DeviceID != (uint)args[0])
                {
                    return;
                }

                // 契約情報を更新する。
                m_contentMetadata.IsNotContracted = false;

                // IsNotContracted is changed on the shared metadata object only; no Notify call
                // follows in this handler.
                AppTrace.Debug("EventDispatcher_CasRestrictionCleared: deviceID=" + m_mediaPlayer.DeviceID + ", State=" + this.ViewRecPlayViewModelState, "[VM:Event]");
            }

            /***************************************/
            /*  「アプリが閉じる」がクローズ       */
            /***************************************/
            m_tabViewModel.MainWindowViewModel.CloseDialogCasRestrictionCleared();

            // The dialog close above runs after the lock is released.
            AppTrace.Debug("Exit EventDispatcher_CasRestrictionCleared", "[VM:Event]");
        }

        /// <summary>
        ///  録画開始イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void EventDispatcher_StartRecord(object sender, ReadOnlyCollection<object> args)
        {
            // Here args[0] is the device ID. args[1] is 0 for a direct recording; otherwise it is
            // the ID passed to GetReservationInfo. args[2] is the new content ID that becomes
            // m_contentsId.
            AppTrace.Debug("Enter EventDispatcher_StartRecord(ViewRecPlayViewModel)", "[VM:Event]");

            //UpdateContentMetadataで使う変数
            int result;
            // These locals are declared before the lock because the UHD dialog and the off-timer
            // code use them after it.
            ReservationInfoEx reservationInfo = null;
            DigitalTV_X.ContentState contentState;
            RecordInfo recordInfoEx;

            // For example, args[1]=0 gives isRecord true and a direct recording, while args[1]=7
            // gives a reserved start whose reservation 7 is looked up below.
            bool isRecord = (0 == (uint)args[1]);   // 録画開始か録画予約開始かどうか。

            // State checks, state transition, wait-handle signalling and metadata refresh all
            // happen inside one lock section.
            lock (MainWindowViewModel.s_syncModel)
            {
                if (State.ViewRecPlayerNotCreatedState == this.ViewRecPlayViewModelState)
                {
                    // A tab without a player ignores record starts.
                    AppTrace.Debug("EventDispatcher_StartRecord:Invalid state, state=" + this.ViewRecPlayViewModelState, "[VM:Event]");
                    return;
                }

                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("EventDispatcher_StartRecord: SDK isn't initialized, state=" + this.ViewRecPlayViewModelState, "[VM:Event]");
                    return;
                }

                // 異なるデバイスでの録画イベントの場合は処理しない
                if (m_mediaPlayer.DeviceID != (uint)args[0])
                {
                    // Events for another device end the handler before any state or wait handle is
                    // touched.
                    AppTrace.Debug("異なるデバイスでの録画イベントの場合は処理しない", "[VM:Event]");
                    return;
                }

                AppTrace.Debug("EventDispatcher_StartRecord: deviceID=" + m_mediaPlayer.DeviceID + ", State=" + this.ViewRecPlayViewModelState, "[VM:Event]");

                // 録画停止ダイアログ表示中に、自動録画が開始した場合、録画停止ダイアログを閉じる
                DialogViewModel msgModel;
                // An open MSG07_06 dialog is closed only when it belongs to the same device as
                // this event.
                msgModel = null;
                if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG07_06))
                {
                    msgModel = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG07_06);
                    if (msgModel != null)
                    {
                        if (msgModel.GetDeviceId() == (uint)args[0])
                        {
                            // 録画停止を録画中に戻すのではなく、録画中アラートを閉じる。
                            msgModel.CloseDialog();
                        }
                    }
                }

                if (isRecord == true)
                {
                    // Direct recording: Preview becomes LiveRecord and PlayerCreated becomes
                    // BackgroundRecord.
                    if (State.PreviewState == ViewRecPlayViewModelState)
                    {
                        ViewRecPlayViewModelState = State.LiveRecordState;
                    }
                    else if (State.ViewRecPlayerCreatedState == ViewRecPlayViewModelState)
                    {
                        ViewRecPlayViewModelState = State.BackgroundRecordState;
                    }
                    else
                    {
                        // Any other state returns here, before the start wait handle is signalled
                        // and before m_contentsId is replaced.
                        AppTrace.Debug("EventDispatcher_StartRecord:unknown state, State=" + this.ViewRecPlayViewModelState, "[VM:Event]");
                        return;
                    }
                }
                else
                {
                    // Reserved recording: each Prepare state moves to its running counterpart,
                    // live or background; other states return the same way as above.
                    if (State.PrepareLiveReserveRecordState == ViewRecPlayViewModelState)
                    {
                        AppTrace.Debug("State.PrepareLiveReserveRecordState -> State.LiveReserveRecordState", "[VM:Event]");
                        ViewRecPlayViewModelState = State.LiveReserveRecordState;
                    }
                    else if (State.PrepareBackgroundReserveRecordState == ViewRecPlayViewModelState)
                    {
                        AppTrace.Debug("State.PrepareBackgroundReserveRecordState -> State.BackgroundReserveRecordState", "[VM:Event]");
                        ViewRecPlayViewModelState = State.BackgroundReserveRecordState;
                    }
                    else
                    {
                        AppTrace.Debug("EventDispatcher_StartRecord:unknown state, State=" + this.ViewRecPlayViewModelState, "[VM:Event]");
                        return;
                    }

                    // args[1] is used as the reservation lookup key in this branch.
                    uint ContentId = (uint)args[1];
                    IReserve reserveObject = LayerManager.GetInstance().IReserve;
                    result = reserveObject.GetReservationInfo(ContentId, out reservationInfo);
                    if (false == PixResult.IsSuccess(result) || null == reservationInfo)
                    {
                        // A failed lookup only logs; reservationInfo stays null, so reservation
                        // metadata and the dialog channel info below are skipped.
                        AppTrace.Debug("EventDispatcher_StartRecord:errGetReservationInfo=" + result, "[VM:Event]");
                    }
                }

                // 録画開始/続行処理後、デバイスにしてはいけない処理の待機状態を解除する
                if (true == m_waitClearAfterStartRecordEvent.Set())
                {
                    // Signalled only after the state has moved to a recording state; a false
                    // return from Set is only logged.
                    AppTrace.Debug("EventDispatcher_StartRecord:StartRecordイベントが来るまでの間にしてはいけない処理のブロック解除", "[VM:Event]");
                }
                else
                {
                    AppTrace.Debug("EventDispatcher_StartRecord:StartRecordイベントが来るまでの間にしてはいけない処理のブロック解除失敗", "[VM:Event]");
                }

                // From here on, ContentUpdate, StopRecord and DivideRecord compare their content
                // IDs against this value.
                m_contentsId = (uint)args[2];

                // A null content state leaves the earlier content fields in m_contentMetadata
                // unchanged.
                contentState = LayerManager.GetInstance().IContent.GetContentState(m_contentsId);
                if (contentState != null)
                {
                    //コンテンツ詳細情報更新
                    m_contentMetadata.UpdateContentMetadata(contentState);
                }

                // ContentMetadata and ContentMetadataOSD receive the same object, so one update
                // feeds both views.
                m_tabViewModel.ContentMetadata = m_contentMetadata;
                m_tabViewModel.ContentMetadataOSD = m_contentMetadata;

                if (reservationInfo != null)
                {
                    // Reservation info is applied last, after the content state, and only when the
                    // lookup succeeded.
                    m_contentMetadata.UpdateContentMetadata(reservationInfo);
                }
                m_tabViewModel.NotifyContentMetadata();
                m_tabViewModel.NotifyContentMetadataOSD();
            }

            recordInfoEx = null;
            // Runs outside the lock. A successful lookup with UHD video encoding shows a notice:
            // MSG09_17 for a direct recording and MSG07_19 for a reserved one.
            int errorGetRecordInfo = LayerManager.GetInstance().IContent.GetRecordDetailInfo(m_contentsId, out recordInfoEx);
            if ((PixResult.IsSuccess(errorGetRecordInfo) == true) && (recordInfoEx != null) &&
                    (recordInfoEx.RecordParameter.VideoParameter.VideoEncodeType == DigitalTV_X.Type.VideoEncodeType.Uhd))
            {

                DialogViewModel dialogModel = m_tabViewModel.MainWindowViewModel.CreateDialog((isRecord) ? MessageID.MSG09_17 : MessageID.MSG07_19, DialogType.Close);
                if (dialogModel != null)
                {



                    // Channel details are filled in only for reserved starts whose reservation
                    // info was found.
                    if (!isRecord && null != reservationInfo)
                    {
                        //予約準備中メッセージの場合
                        ReservationListViewModel reservationListViewModel = m_tabViewModel.MainWindowViewModel.SubWindowViewModel.ReservationListViewModel;
                        ContentMetadata metaDataEx = reservationListViewModel.GetDetailInfofromReservationInfo(reservationInfo);

                        if (null == metaDataEx)
                        {
                            AppTrace.Debug("CreateViewRecPlayer:CreateReservationMetadata == null", "[VM:Reservation]");
                        }
                        else
                        {
                            ChannelInfoforDialog channelInfoforDialog = new ChannelInfoforDialog();

                            //録画時間帯の番組表の情報をMSG07_19のダイアログを格納する。
                            channelInfoforDialog.BroadCastingType = metaDataEx.BroadcastingType;
                            channelInfoforDialog.DigitalNumber = metaDataEx.DigitalNumber;
                            channelInfoforDialog.BranchNumber = metaDataEx.BranchNumber;
                            channelInfoforDialog.ServiceName = metaDataEx.ServiceName;
                            channelInfoforDialog.ProgramStartTime = metaDataEx.ReserveStartTime;
                            // End time is start plus duration; for example, a start of 21:00 with
                            // a 30-minute duration gives 21:30.
                            channelInfoforDialog.ProgramEndTime = metaDataEx.ReserveStartTime + metaDataEx.ReserveDuration;
                            channelInfoforDialog.EventName = metaDataEx.EventName;

                            dialogModel.SetChannelInfoforDialog(channelInfoforDialog);
                        }

                    }


                    // The dialog closes itself after 10 seconds; ShowMessageAsync is not awaited,
                    // so the handler carries on at once.
                    dialogModel.SetTimer(new TimeSpan(0, 0, 10));
                    dialogModel.ShowMessageAsync(null);
                }
            }

            // Only direct recordings reach the off-timer setup below; reserved starts end after
            // the dialog step.
            if (true == isRecord)
            {
                // In time-shift mode the tab switches from live viewing to chasing playback of the
                // recording now running.
                if (true == m_tabViewModel.IsTimeShift)
                {
                    lock (MainWindowViewModel.s_syncModel)
                    {
                        // All three failure paths below set the pause state back to STOP and
                        // restart preview, then return without setting an off timer.
                        m_tabViewModel.SetPauseState(DisplayTimer.PauseState.PAUSE_STATE_REC_NOT_SET);

                        if (ViewRecPlayViewModelState == State.LiveRecordState ||
                            ViewRecPlayViewModelState == State.LiveReserveRecordState
                            )
                        {
                            // Live states must stop the preview before chasing playback can begin;
                            // background states skip this step.
                            result = StopPreview();
                            if (PixResult.IsSuccess(result) == false)
                            {
                                AppTrace.Debug("EventDispatcher_StartRecord: 裏録画に遷移失敗: result = " + result, "[VM:Event]");

                                // 録画に必要な情報を、元に戻す。
                                m_tabViewModel.SetPauseState(DisplayTimer.PauseState.PAUSE_STATE_STOP);
                                RestartPreview();
                                return;
                            }
                        }

                        // The contents list view model is only checked for null here.
                        ContentsListViewModel contentsListViewModel = m_tabViewModel.MainWindowViewModel.SubWindowViewModel.ContentsListViewModel;
                        if (null == contentsListViewModel)
                        {
                            AppTrace.Debug("EventDispatcher_StartRecord: ContentsListViewModel取得失敗", "[VM:Event]");

                            // 録画に必要な情報を、元に戻す。
                            m_tabViewModel.SetPauseState(DisplayTimer.PauseState.PAUSE_STATE_STOP);
                            RestartPreview();
                            return;
                        }

                        // Plays m_contentsId, the content that has just started recording, into
                        // this tab's video window.
                        result = m_tabViewModel.MainWindowViewModel.StartPlay(m_contentsId, false, PlayType.Normal, false, m_tabViewModel.ScreenViewModel.VideoWindowHandle, true);

                        if (PixResult.IsSuccess(result) == false)
                        {
                            AppTrace.Debug("EventDispatcher_StartRecord: 追いかけ再生失敗: result = " + result, "[VM:Event]");

                            // 録画に必要な情報を、元に戻す。
                            m_tabViewModel.SetPauseState(DisplayTimer.PauseState.PAUSE_STATE_STOP);
                            RestartPreview();
                            return;
                        }

                        // Playback is paused right away and marked as playing, and the off timer
                        // is fixed to end of the event.
                        m_tabViewModel.MainWindowViewModel.TabViewModel.PausePlayCommand.Execute(null);
                        m_tabViewModel.MainWindowViewModel.TabViewModel.ContentMetadata.IsPlaying = true;

                        m_recOffTimerType = RecOffTimerType.EndOfEvent;


                    }
                }
                else
                {
                    // A preset default applies to one recording only. For example, a default of
                    // EndOfNextEvent is used for this recording, and the next one falls back to
                    // EndOfEvent.
                    m_recOffTimerType = m_defaultOffTimerType;
                    m_defaultOffTimerType = RecOffTimerType.EndOfEvent;
                }


                {
                    // Applied in both time-shift and normal cases; a nonzero result is only
                    // logged, and the tab still shows the chosen timer type.
                    int errorOffTimer = SetRecordOffTimer(m_recOffTimerType);
                    if (errorOffTimer != 0)
                    {
                        AppTrace.Debug("EventDispatcher_StartRecord:errSetRecordOffTimer=" + errorOffTimer + ", deviceID=" + m_mediaPlayer.DeviceID + ", State=" + this.ViewRecPlayViewModelState, "[VM:Event]");
                    }

                    m_tabViewModel.RecOffTimerType = m_recOffTimerType;
                }
            }


            AppTrace.Debug("Exit EventDispatcher_StartRecord(ViewRecPlayViewModel)", "[VM:Event]");
        }

        /// <summary>
        ///  録画停止イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void EventDispatcher_StopRecord(object sender, ReadOnlyCollection<object> args)
        {
            int result;
            // Here args[0] is the device ID, args[1] the stopped content ID, and args[3] the
            // RecordErrorState.
            AppTrace.Debug("Enter EventDispatcher_StopRecord(ViewRecPlayViewModel)", "[VM:Event]");

            // Snapshot taken before the switch below changes the state; the disc-full and
            // double-booking branch at the end reads this snapshot.
            ViewRecPlayViewModel.State state = ViewRecPlayViewModelState;

            lock (MainWindowViewModel.s_syncModel)
            {
                // A missing player, an uninitialised SDK or another device ends the handler before
                // either wait handle is signalled.
                if (State.ViewRecPlayerNotCreatedState == this.ViewRecPlayViewModelState)
                {
                    // ViewRecPlayViewModelが存在しないので、録画停止を禁止する。 
                    AppTrace.Debug("EventDispatcher_StopRecord:Invalid state, state=" + this.ViewRecPlayViewModelState, "[VM:Event]");
                    return;
                }


                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    //録画中表示を更新しない。 
                    AppTrace.Debug("EventDispatcher_StopRecord: SDK isn't initialized, state=" + this.ViewRecPlayViewModelState, "[VM:Event]");
                    return;
                }

                // 異なるデバイスでの録画イベントの場合は処理しない
                if (m_mediaPlayer.DeviceID != (uint)args[0])
                {
                    AppTrace.Debug("異なるデバイスでの録画イベントの場合は処理しない", "[VM:Event]");
                    return;
                }

                // 録画停止後、デバイスにしてはいけない処理の待機状態を解除する
                if (true == m_waitClearAfterStartRecordEvent.Set())
                {
                    // Also signals the start handle, so waiters on it are released even when no
                    // StartRecord came before this stop.
                    AppTrace.Debug("EventDispatcher_StopRecord : StartRecordイベント待機ハンドルをシグナル化", "[VM:Record]");
                }
                else
                {
                    AppTrace.Debug("EventDispatcher_StopRecord : StartRecordイベント待機ハンドルをシグナル化失敗", "[VM:Record]");
                }

                // Reservation metadata is cleared for every stop on this device, even when the
                // content ID below does not match.
                AppTrace.Debug("EventDispatcher_StopRecord: deviceID=" + m_mediaPlayer.DeviceID + ", State=" + this.ViewRecPlayViewModelState + " / contentId=" + this.m_contentsId + " / arg1=" + (uint)args[1], "[VM:Event]");

                // 番組情報メタデータのクリア
                m_contentMetadata.ClearReservationInfoMetadata();

                // 録画中のContentsIDが指定したものを優先している。
                // 録画中のContentsIDが指定したものでないとき(追いかけ再生番組の操作パネルで録画ボタンを押した直後のように、予約番組の番号が送られても、録画していない場合)はここで抜ける。
                if (m_contentsId == (uint)args[1])
                {
                    // 自分から録画停止要求を出した場合は、他の予約優先の判別を行う。
                    if (true == m_isRequestStopRecord)
                    {
                        // When m_isRequestStopRecord is true, the stop is logged as preemption by
                        // another reservation. Timer, auto and pre-change timer app reservation
                        // types are then stored as AppRecordState.Success; other types are left
                        // unchanged.
                        AppTrace.Debug("EventDispatcher_StopRecord: 他の予約優先によって録画が停止された。contentId = " + (uint)args[1], "[VM:Event]");

                        // Appタイプのチェック
                        RecordInfo oContentInfo = null;
                        result = LayerManager.GetInstance().IContent.GetRecordDetailInfo((uint)args[1], out oContentInfo);
                        if (PixResult.IsSuccess(result) == true && null != oContentInfo)
                        {
                            if (AppReservationType.TimerRecord == oContentInfo.AppReservationType ||
                                AppReservationType.AutoRecord == oContentInfo.AppReservationType ||
                                AppReservationType.PreChangeTimerRecord == oContentInfo.AppReservationType)
                            {
                                //タイマー録画予約のときだけ、AppRecordState.SuccessをアプリDBに保存する。
                                //※画リレー設定がONかつダイレクトレック中に予約録画が開始された場合は、ここには入らなくする。
                                AppTrace.Debug("EventDispatcher_StopRecord: タイマー録画予約のときだけ、AppRecordState.SuccessをアプリDBに保存する。", "[VM:Event]");
                                LayerManager.GetInstance().IContent.SetAppRecordState((uint)args[1], AppRecordState.Success);
                            }
                        }
                        else
                        {
                            AppTrace.Debug("EventDispatcher_StopRecord: errGetRecordDetailInfo=" + result, "[VM:Event]");
                        }

                        // The flag is cleared only when the stopped content matches m_contentsId,
                        // whether or not the lookup succeeded.
                        m_isRequestStopRecord = false;
                    }

                    // 録画中の番組状態へ更新
                    DigitalTV_X.ContentState State = LayerManager.GetInstance().IContent.GetContentState(m_contentsId);
                    // This local named State exists only inside this block; the switch below still
                    // resolves State to the view-model enum.
                    if (State != null)
                    {
                        AppTrace.Debug("EventDispatcher_StopRecord:State!=null", "[VM:Event]");
                        m_contentMetadata.UpdateContentMetadata(State);                    
                    }

                    AppTrace.Debug("EventDispatcher_StopRecord:m_contentMetadata.RecordTitle=" + m_contentMetadata.RecordTitle, "[VM:Event]");

                    // Record-area info is cleared after the content state refresh above.
                    AppTrace.Debug("コンテンツ詳細情報の録画領域の情報をクリア", "[VM:Event]");
                    // 録画領域の情報
                    m_contentMetadata.ClearRecordInfoMetadata();
                    
                    // 録画中の番組情報を破棄
                    m_contentsId = UInt32.MaxValue;
                    // Resetting both IDs to the sentinel means later events carrying real IDs no
                    // longer match this tab's content.
                    m_eventRelayContentsId = UInt32.MaxValue;
                    
                    m_tabViewModel.ContentMetadata = m_contentMetadata;
                    m_tabViewModel.ContentMetadataOSD = m_contentMetadata;

                    // Notification exceptions are caught and logged so that the state transition
                    // and stop handle signalling below still run.
                    try
                    {
                        m_tabViewModel.NotifyContentMetadata();
                        m_tabViewModel.NotifyContentMetadataOSD();
                    }
                    catch (Exception error)
                    {
                        AppTrace.Error("[EXCEPTION] EventDispatcher_StopRecord, " + error.ToString(), "[VM:Event]");
                    }
                }

                // 退避しておいた状態を元に戻す(キープレー要求待ち)
                AppTrace.Debug("EventDispatcher_StopRecord: ViewRecPlayViewModelState=" + this.ViewRecPlayViewModelState, "[VM:Event]");
                // Live-side states return to Preview. Background-side states return to
                // PlayerCreated, finish the preview record and remove the tab unless a resume
                // timer exists.
                switch (ViewRecPlayViewModelState)
                {
                    case State.LiveRecordState:
                    case State.LiveReserveRecordState:
                    case State.PrepareLiveReserveRecordState:
                        if (ViewRecPlayViewModelState == State.PrepareLiveReserveRecordState ||
                            ViewRecPlayViewModelState == State.LiveReserveRecordState)
                        {
                            // In a reserve or prepare-reserve state, a set
                            // m_flagThroughStopRecordEvent is consumed and the state is left as it
                            // is. For example, LiveReserveRecord with the flag true ends with the
                            // flag false and the state still LiveReserveRecord.
                            if (true == m_flagThroughStopRecordEvent)
                            {
                                m_flagThroughStopRecordEvent = false;
                                AppTrace.Debug("EventDispatcher_StopRecord:m_flagThroughStopRecordEvent = false, State=" + this.ViewRecPlayViewModelState, "[VM:Event]");
                                break;
                            }
                        }
                        // Plain LiveRecord always returns to Preview, because the flag is checked
                        // only for reserve states.
                        ViewRecPlayViewModelState = State.PreviewState;
                        break;
                    case State.BackgroundRecordState:
                    case State.BackgroundReserveRecordState:
                    case State.PrepareBackgroundReserveRecordState:
                        if (ViewRecPlayViewModelState == State.PrepareBackgroundReserveRecordState ||
                            ViewRecPlayViewModelState == State.BackgroundReserveRecordState)
                        {
                            if (true == m_flagThroughStopRecordEvent)
                            {
                                m_flagThroughStopRecordEvent = false;
                                AppTrace.Debug("EventDispatcher_StopRecord:m_flagThroughStopRecordEvent = false, State=" + this.ViewRecPlayViewModelState, "[VM:Event]");
                                break;
                            }
                        }
                        ViewRecPlayViewModelState = State.ViewRecPlayerCreatedState;

                        // A nonzero result returns at once, so the stop wait handle below is not
                        // signalled and the tab is kept.
                        int resultFinish = FinishPreviewRecord(false, false, false);
                        if (resultFinish != 0)
                        {
                            AppTrace.Fatal("EventDispatcher_StopRecord:errFinishPreviewRecord = " + resultFinish + ", State=" + this.ViewRecPlayViewModelState, "[VM:Event]");
                            return;
                        }

                        // A pending resume timer keeps the tab alive; otherwise the tab is removed
                        // from the main window.
                        if (m_resumingPlayTimer != null)
                        {
                            AppTrace.Debug("EventDispatcher_StopRecord: TabViewModel isn't deleted", "[VM:Event]");
                            break;
                        }



                        MainWindowViewModel mainWindowViewModel = m_tabViewModel.MainWindowViewModel;
                        // A nonzero result also returns before the stop wait handle is signalled.
                        Int32 errorRemoveTabViewModel = mainWindowViewModel.RemoveTabViewModel(m_tabViewModel);
                        if (errorRemoveTabViewModel != 0)
                        {
                            AppTrace.Fatal("EventDispatcher_StopRecord:errRemoveTabViewModel = " + errorRemoveTabViewModel +
                                     ", State=" + this.ViewRecPlayViewModelState, "[VM:Event]");
                            return;
                        }
                        break;
                    // Preview needs no transition. PlayerCreated and any other state are only
                    // logged.
                    case State.PreviewState:
                        break;
                    case State.ViewRecPlayerCreatedState:
                    default:
                        AppTrace.Debug("EventDispatcher_StopRecord:unknown state, State=" + this.ViewRecPlayViewModelState, "[VM:Event]");
                        break;
                }

                // Signalled last inside the lock, after the state transition and any tab removal.
                if (true == m_waitClearAfterStopRecordEvent.Set())
                {
                    AppTrace.Debug("EventDispatcher_StopRecord:StopRecordイベントが来るまでの間にしてはいけない処理のブロックを解除", "[VM:Event]");
                }
                else
                {
                    AppTrace.Debug("EventDispatcher_StopRecord:StopRecordイベントが来るまでの間にしてはいけない処理のブロックを解除失敗", "[VM:Event]");
                }
            }

            // Runs outside the lock on every path that passed the early checks, whether or not the
            // content ID matched.
            m_tabViewModel.DisplayTimer.RecStartPosition = uint.MaxValue;

            // For DiscFull or DoubleBooking, auto reservations are purged. If the tab was in
            // PrepareLiveReserveRecord before this event, preview is restarted to drop its preview
            // record device.
            DigitalTV_X.Type.RecordErrorState errorState = (DigitalTV_X.Type.RecordErrorState)args[3];
            if (errorState == DigitalTV_X.Type.RecordErrorState.DiscFull ||
                errorState == DigitalTV_X.Type.RecordErrorState.DoubleBooking)
            {
                //リアルタイム抽出なし
                AutoRecordReserveViewModel autoKeywordReserveViewModel = m_tabViewModel.MainWindowViewModel.SubWindowViewModel.ProgramListViewModel.AutoRecordReserveViewModel;
                autoKeywordReserveViewModel.DeleteAutomaticallyAutoRecord();

                if (state == State.PrepareLiveReserveRecordState)
                {
                    RestartPreviewToDeletePreviewRecordDevice(m_mediaPlayer.DeviceID);
                }
            }

            AppTrace.Debug("Exit EventDispatcher_StopRecord(ViewRecPlayViewModel)", "[VM:Event]");
        }

        /// <summary>
        ///  録画分割開始イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void EventDispatcher_DivideRecord(object sender, ReadOnlyCollection<object> args)
        {
            /*
                番組分割の仕組みとして、StopRecord と StartRecord のイベントのアプリケーションでの受け取りの順序は関係しない。
                StopRecord と EventRelay と StartRecord というイベントの発行は絶対に守られる。
                StopRecordが発行された後、EventDispatcher_DivideRecordのなかで、次番組に関わる
                StartRecord と EventRelay を発行する。
             */
            AppTrace.Debug("Enter EventDispatcher_DivideRecord", "[VM:Event]");

            lock (MainWindowViewModel.s_syncModel)
            {
                // A tab without a player returns silently, without logging.
                if (State.ViewRecPlayerNotCreatedState == this.ViewRecPlayViewModelState)
                {
                    // ViewRecPlayViewModelが存在しないので、録画停止を禁止する。 
                    return;
                }

                // 異なるデバイスでの録画イベントの場合は処理しない
                if (m_mediaPlayer.DeviceID != (uint)args[0])
                {
                    AppTrace.Debug("異なるデバイスでの録画イベントの場合は処理しない", "[VM:Event]");
                    return;
                }

                // Both the old and the new content IDs are logged together with the current
                // m_contentsId.
                AppTrace.Debug("EventDispatcher_DivideRecord: deviceID=" + m_mediaPlayer.DeviceID + ", State=" + this.ViewRecPlayViewModelState +
                    "/ OldContentId=" + (uint)args[1] + "/ NewContentId=" + (uint)args[2] + "/ m_contenId=" + m_contentsId, "[VM:Event]");

                // Progress with TranscendAppLimit shows the overflow alert for continued
                // recording; any other combination only adjusts the off timer.
                DigitalTV_X.Type.RecordState state = (DigitalTV_X.Type.RecordState)args[3];
                DigitalTV_X.Type.RecordErrorState errorState = (DigitalTV_X.Type.RecordErrorState)args[4];
                if (DigitalTV_X.Type.RecordState.Progress == state &&
                    DigitalTV_X.Type.RecordErrorState.TranscendAppLimit == errorState)
                {
                    //「予約あふれ」録画中アラート(継続録画)表示
                    DialogViewModel msgModel = m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG08_18, DialogType.Close);
                    if (msgModel != null)
                    {
                        // The alert closes itself after 5 seconds and shows the current record
                        // mode.
                        msgModel.SetTimer(new TimeSpan(0, 0, 5));
                        msgModel.SetRecordMode(m_contentMetadata.RecordMode);
                        msgModel.ShowMessageAsync(null);
                    }
                }
                else if (m_recOffTimerType == RecOffTimerType.EndOfNextEvent)
                {
                    // A timer set to EndOfNextEvent during program A becomes EndOfEvent once the
                    // next program B is being recorded, so it still ends with B.
                    m_recOffTimerType = RecOffTimerType.EndOfEvent;
                    m_tabViewModel.RecOffTimerType = m_recOffTimerType;
                }

                //シーンチェンジ情報、ライブ視聴への制御のを引き継ぎ
                //録画分割しても、次の番組の方が視聴している番組でもライブとなる。
                m_tabViewModel.IsTimeShift = false;

                // デバイスが保存するContentIDが指定したものを優先している。
                if (m_contentsId == (uint)args[1])
                {
                    // IsTimeShift was already cleared above for every event on this device, even
                    // when this content check fails. The undecided message is closed under the old
                    // ID before the ID is swapped.
                    CloseRecordUndecidedMessage(m_contentsId);

                    // From here on, later content updates and stops must carry the new program's
                    // ID to match.
                    m_contentsId = (uint)args[2];

                    // 次番組の状態へ更新
                    int result = UpdateContentMetadata(m_contentsId);
                    // A failed metadata update only logs; m_contentsId already points to the new
                    // content.
                    if (PixResult.IsSuccess(result) == false)
                    {
                        AppTrace.Debug("EventDispatcher_DivideRecord: UpdateContentMetadata, result = " + result, "[VM:Event]");
                    }
                }
            }

            // Divide handling finishes inside one lock section, so no other handler can act
            // between the ID swap and the metadata update.
            AppTrace.Debug("Exit EventDispatcher_DivideRecord", "[VM:Event]");
        }

    }
}
