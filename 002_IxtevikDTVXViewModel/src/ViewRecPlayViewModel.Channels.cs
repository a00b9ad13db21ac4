///
/// ViewRecPlayViewModel.cs
///
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Model;
using Ixtevik.Tracer;
using System;
using System.Windows.Threading;

namespace Ixtevik.DTV_X.ViewModel
{
    public partial class ViewRecPlayViewModel : CommonPlayViewModel
    {
        #region メモ

        /// 前提条件としてファイナライズ状態やモード関連の確認を呼び出し元でしていることとする

        /// ViewRecPlayerを使用してデバイスを開放
        /// 引数として渡されるisDeleteDeviceやisFatalErrorは状況の判断しやすさのために残してある
        /// isDeleteResumingPlayTimer:テレビ視聴中ビューのチャンネル情報の現状維持を解除するか
        public int FinishPreviewRecord(bool isDeleteDevice, bool isFatalError, bool isDeleteResumingPlayTimer)
        { 
            // The whole teardown runs under MainWindowViewModel.s_syncModel. Every other public
            // method here that touches the player takes the same lock, as do both sections of
            // SpecifiedEventUpdate, so none of them can run while the player is being stopped or
            // deleted.
            lock (MainWindowViewModel.s_syncModel)
            {
                AppTrace.Debug("Enter FinishPreviewRecord, isDeleteDevice = " + isDeleteDevice + ", isFatalError = " + isFatalError, "[VM:PreviewRecord]");
                // When the SDK is not initialized, no device call is attempted. The view model is
                // only reset to ViewRecPlayerNotCreatedState, the player reference is dropped, and
                // success is returned, so the caller sees this as a completed teardown.
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("FinishPreviewRecord:SDK isn't initialized, state=" + ViewRecPlayViewModelState, "[VM:PreviewRecord]");
                    /// 状態をViewRecPlayerNotCreatedStateにしておけば、プレビュー再開するときに
                    /// FinishPreviewRecord()のデバイス開放が失敗するのを防ぐことができる
                    ViewRecPlayViewModelState = State.ViewRecPlayerNotCreatedState;
                    // Clearing the reference keeps it in line with the not-created state. The
                    // channel methods below cast m_mediaPlayer to ViewRecPlayer and return 1 once
                    // it is null.
                    m_mediaPlayer = null;
                    return PixResult.EDTV_SUCCESS;
                }
                // A second call after a completed teardown ends here with 16 and leaves everything
                // untouched. This check also keeps the m_mediaPlayer.DeviceID reads below from
                // running with no player.
                if (ViewRecPlayViewModelState == State.ViewRecPlayerNotCreatedState)
                {
                    AppTrace.Debug("FinishPreviewRecord:Invalid state, state=" + ViewRecPlayViewModelState, "[VM:PreviewRecord]");
                    return 16;
                }

                AppTrace.Debug("FinishPreviewRecord:deviceID=" + m_mediaPlayer.DeviceID + ", State=" + ViewRecPlayViewModelState, "[VM:PreviewRecord]");
                // The resuming-play timer is deleted only when one exists and
                // isDeleteResumingPlayTimer is true. Otherwise it stays alive across the teardown,
                // whichever branch follows.
                if (m_resumingPlayTimer != null)
                {
                    if (isDeleteResumingPlayTimer)  // テレビ視聴中ビューのチャンネル情報の現状維持を解除するか
                    {
                        DeleteResumingPlayTimer();
                    }
                }
                // The fatal-error path skips stopping preview and recording. It marks the state
                // not-created, deletes the player with false for device deletion whatever
                // isDeleteDevice says, clears the reference even when the delete fails, and
                // returns the delete result unchanged.
                if (isFatalError)
                {
                    ViewRecPlayViewModelState = State.ViewRecPlayerNotCreatedState;
                    // Because the state was already set, a failed delete still leaves this
                    // instance in ViewRecPlayerNotCreatedState. A later call then returns 16 at
                    // the state check instead of touching the old player.
                    int result = LayerManager.GetInstance().DeleteViewRecPlayer(m_mediaPlayer.DeviceID, false);
                    if (result != PixResult.EDTV_SUCCESS) {
                        AppTrace.Debug("DeleteViewRecPlayer: result = " + result, "[VM:PreviewRecord]");
                    }
                    m_mediaPlayer = null;
                    return result;
                }
                // 録画が始まっていても、デバイス開放処理を始められる
                if (ViewRecPlayViewModelState == State.PreviewState)
                {                    
                    // If stopping the preview fails, the state is downgraded to
                    // ViewRecPlayerCreatedState. The next block then runs, tries StopPreview once
                    // more, and deletes the player anyway, so a stuck preview does not block the
                    // release.
                    int errStopPreview = StopPreview();
                    if (errStopPreview != PixResult.EDTV_SUCCESS)
                    {
                        AppTrace.Debug("FinishPreviewRecord:errStopPreview=" + errStopPreview
                                        + ", deviceID=" + m_mediaPlayer.DeviceID
                                        + ", State=" + ViewRecPlayViewModelState, "[VM:PreviewRecord]");
                        ViewRecPlayViewModelState = State.ViewRecPlayerCreatedState;
                    }
                }

                // This block handles the created state, including a preview downgraded just above.
                // StopPreview is best-effort: its error is only logged. The player is then
                // deleted, and isDeleteDevice is passed through so the caller decides whether the
                // device goes too.
                if (ViewRecPlayViewModelState == State.ViewRecPlayerCreatedState)
                {
                    int errStopPreview = StopPreview();
                    if (errStopPreview != PixResult.EDTV_SUCCESS)
                    {
                        // continue
                        AppTrace.Debug("FinishPreviewRecord:(no problem)errStopPreview=" + errStopPreview
                                        + ", deviceID=" + m_mediaPlayer.DeviceID
                                        + ", State=" + ViewRecPlayViewModelState, "[VM:PreviewRecord]");
                    }
                    // The state becomes not-created before the delete call. If the delete then
                    // returns a real error, the method returns that error with the state already
                    // not-created but m_mediaPlayer still set.
                    ViewRecPlayViewModelState = State.ViewRecPlayerNotCreatedState;
                    int errDeleteViewRecPlayer = LayerManager.GetInstance().DeleteViewRecPlayer(m_mediaPlayer.DeviceID, isDeleteDevice);
                    // Result 53 is handled like success: it is logged, and the code falls through
                    // to clear the player reference.
                    if (errDeleteViewRecPlayer == 53)    // デバイス開放済みの場合は問題なし
                    {
                        AppTrace.Debug("FinishPreviewRecord:デバイス開放済み(問題なし), State=" + ViewRecPlayViewModelState, "[VM:PreviewRecord]");
                    }else if (errDeleteViewRecPlayer != PixResult.EDTV_SUCCESS)
                    {
                        AppTrace.Debug("FinishPreviewRecord:errDeleteViewRecPlayer=" + errDeleteViewRecPlayer + ", State=" + ViewRecPlayViewModelState, "[VM:PreviewRecord]");
                        return errDeleteViewRecPlayer;
                    }
                    
                    // The reference is cleared only after a successful delete or result 53. Other
                    // delete errors returned above keep it.
                    m_mediaPlayer = null;
                }
                else if (ViewRecPlayViewModelState == State.LiveRecordState ||
                        ViewRecPlayViewModelState == State.LiveReserveRecordState ||
                        ViewRecPlayViewModelState == State.PrepareLiveReserveRecordState)
                {
                    // For live recording states, or preparation for a reserved live recording,
                    // preview is stopped first and then recording. The first failure returns at
                    // once and skips the remaining step. Unlike the created-state branch, this
                    // branch neither deletes the player nor clears m_mediaPlayer or the state.
                    int errStopPreview = StopPreview();
                    if (errStopPreview != PixResult.EDTV_SUCCESS)
                    {
                        AppTrace.Debug("FinishPreviewRecord:errStopPreview=" + errStopPreview
                                        + ", deviceID=" + m_mediaPlayer.DeviceID
                                        + ", State=" + ViewRecPlayViewModelState, "[VM:PreviewRecord]");
                        return errStopPreview;
                    }
                  
                    int errStopRecord = StopRecord(true); // 緊急録画停止
                    if (errStopRecord != PixResult.EDTV_SUCCESS)
                    {
                        AppTrace.Debug("FinishPreviewRecord:errStopRecord=" + errStopRecord
                                        + ", deviceID=" + m_mediaPlayer.DeviceID
                                        + ", State=" + ViewRecPlayViewModelState, "[VM:PreviewRecord]");
                        return errStopRecord;
                    }

                }
                else if (ViewRecPlayViewModelState == State.BackgroundRecordState ||
                        ViewRecPlayViewModelState == State.BackgroundReserveRecordState ||
                        ViewRecPlayViewModelState == State.PrepareBackgroundReserveRecordState)
                {
                    // The background recording states only stop the recording; StopPreview is not
                    // called here. As in the live branch, the player is kept and the result of
                    // StopRecord(true) decides the return value.
                    int errStopRecord = StopRecord(true); // 緊急録画停止
                    if (errStopRecord != PixResult.EDTV_SUCCESS)
                    {
                        AppTrace.Debug("FinishPreviewRecord:errStopRecord=" + errStopRecord
                                        + ", deviceID=" + m_mediaPlayer.DeviceID
                                        + ", State=" + ViewRecPlayViewModelState, "[VM:PreviewRecord]");
                        return errStopRecord;
                    }
                }

                // A state matched by none of the branches reaches this point with no device call
                // besides the optional timer deletion, and success is returned.
                AppTrace.Debug("Exit FinishPreviewRecord, isDeleteDevice = " + isDeleteDevice + ", isFatalError = " + isFatalError, "[VM:PreviewRecord]");
                return PixResult.EDTV_SUCCESS;
            }
        }

        // [テレポーテーション]
        public int SelectDirectChannel(uint channelServiceId, bool isUpdateContentMetadata, bool checkState = true)
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                // The checks run in a fixed order: SDK not initialized returns 49, a wrong state
                // returns 16, and a missing ViewRecPlayer returns 1. Each returns before any
                // metadata or screen change.
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("SelectDirectChannel:SDK isn't initialized, state=" + ViewRecPlayViewModelState, "[VM:Preview]");
                    return 49;
                }
                // Passing checkState as false lets a caller select a channel in any state, as long
                // as the SDK is up and a ViewRecPlayer exists.
                if (checkState && ViewRecPlayViewModelState != State.PreviewState)
                {
                    AppTrace.Debug("SelectDirectChannel:Invalid state, state=" + ViewRecPlayViewModelState, "[VM:Preview]");
                    return 16;
                }

                // `as` gives null both when m_mediaPlayer is null and when it holds some other
                // MediaPlayer type. Either case returns 1.
                ViewRecPlayer viewRecPlayer = m_mediaPlayer as ViewRecPlayer;
                if (viewRecPlayer == null)
                {
                    AppTrace.Debug("SelectDirectChannel:viewRecPlayer == null, State=" + ViewRecPlayViewModelState, "[VM:Preview]");
                    return 1;
                }
                AppTrace.Debug("SelectDirectChannel:deviceID=" + m_mediaPlayer.DeviceID
                                + ", State=" + ViewRecPlayViewModelState
                                + ", channelServiceId=" + channelServiceId
                                , "[VM:Preview]");

                // OldChannelInfo stays null unless the metadata was changed below. The failure
                // branch relies on that null to decide whether to restore the previous channel
                // info.
                ChannelInfo OldChannelInfo = null;
                if (isUpdateContentMetadata)
                {
                    ChannelInfo toBeSetChannelinfo;
                    // The target channel is looked up through IProgram before tuning, so the
                    // metadata can show the new channel as soon as the tune is requested. A lookup
                    // failure is only logged.
                    int errGetChannelInfo = LayerManager.GetInstance().IProgram.GetChannelInfo(channelServiceId, out toBeSetChannelinfo);
                    if (errGetChannelInfo != PixResult.EDTV_SUCCESS || toBeSetChannelinfo == null)
                    {
                        AppTrace.Debug("SelectDirectChannel:errGetChannelInfo=" + errGetChannelInfo
                                        + ", deviceID=" + m_mediaPlayer.DeviceID
                                        + ", State=" + ViewRecPlayViewModelState, "[VM:Preview]");
                    }
                    // The channel info currently in m_contentMetadata is saved first, so a failed
                    // tune can put it back.
                    OldChannelInfo = m_contentMetadata.ChannelInfo;
                    m_contentMetadata.UpdateContentMetadata(toBeSetChannelinfo);
                }
                // Before the tuner is called, open dialogs are closed, the screen is hidden, and
                // the channel remembered after a video-protection error is reset to uint.MaxValue.
                // If the tune fails, only the screen visibility and the metadata are restored; the
                // closed dialogs and the reset channel are not.
                CloseDialoginSelectChannel();
                // [左上チャンネル表示切替] ▼
                m_tabViewModel.ScreenViewModel.IsScreenVisible = false;
                // [左上チャンネル表示切替] ▲
                // 選局したら、映像保護エラーで退避したチャンネルは忘れる (画面を出し直しても、そのチャンネルには戻さない)
                m_selectedChannelInVideoProtectionError = uint.MaxValue;
                // Success returns right after this call. Nothing else in this method updates the
                // content metadata or shows the screen again on the success path.
                int errSelectDirectChannel = viewRecPlayer.ITuner.SelectDirectChannel(channelServiceId);
                if (errSelectDirectChannel != PixResult.EDTV_SUCCESS)
                {
                    // Rollback on failure: the saved channel info is restored only when it was
                    // replaced, and the hidden screen is made visible again before the error code
                    // is returned.
                    if (OldChannelInfo != null) { m_contentMetadata.UpdateContentMetadata(OldChannelInfo); }
                    m_tabViewModel.ScreenViewModel.IsScreenVisible = true;      // [左上チャンネル表示切替] 隠していた画面を表示する
                    AppTrace.Debug("SelectDirectChannel:errSelectDirectChannel=" + errSelectDirectChannel
                                    + ", deviceID=" + m_mediaPlayer.DeviceID
                                    + ", State=" + ViewRecPlayViewModelState
                                    + ", channelServiceId=" + channelServiceId
                                        , "[VM:Preview]");
                    return errSelectDirectChannel;
                }
                return PixResult.EDTV_SUCCESS;
            }
        }

        // [テレポーテーション]
        public int GetUpDownChannel(int count, out ChannelInfo channelInfo)
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                // The out parameter is set to null before any check, so each early return hands
                // the caller a null channel.
                channelInfo = null;
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("GetUpDownChannel:SDK isn't initialized, state=" + ViewRecPlayViewModelState, "[VM:Preview]");
                    return 49;
                }

                ViewRecPlayer viewRecPlayer = m_mediaPlayer as ViewRecPlayer;
                if (viewRecPlayer == null)
                {
                    AppTrace.Debug("GetUpDownChannel:viewRecPlayer == null, State=" + ViewRecPlayViewModelState, "[VM:Preview]");
                    return 1;
                }
                AppTrace.Debug("GetUpDownChannel:deviceID=" + m_mediaPlayer.DeviceID
                                + ", State=" + ViewRecPlayViewModelState
                                , "[VM:Preview]");

                // This only asks the tuner which channel lies count steps away; nothing here tunes
                // to it. The count is passed through unchanged, and the caller has to select the
                // returned channel, for example with SelectDirectChannel.
                int errGetNextChannel = viewRecPlayer.ITuner.GetNextChannel(count, out channelInfo);
                // A failed result code and a null channel are treated alike: both are logged and
                // the tuner's result code is returned as is.
                if (errGetNextChannel != PixResult.EDTV_SUCCESS || channelInfo == null)
                {
                    AppTrace.Debug("GetUpDownChannel:errGetNextChannel=" + errGetNextChannel
                                        + ", deviceID=" + m_mediaPlayer.DeviceID
                                        + ", State=" + ViewRecPlayViewModelState
                                        , "[VM:Preview]");
                    return errGetNextChannel;
                }
                return PixResult.EDTV_SUCCESS;
            }
        }        
        // [テレポーテーション]
        public int GetOneTouchChannel(ushort remoteControlNumber, out ChannelInfo channelInfo)
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                // As in the other lookup methods, channelInfo starts as null, so each early return
                // leaves it null.
                channelInfo = null;
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("GetOneTouchChannel:SDK isn't initialized, state=" + ViewRecPlayViewModelState, "[VM:Preview]");
                    return 49;
                }

                ViewRecPlayer viewRecPlayer = m_mediaPlayer as ViewRecPlayer;
                if (viewRecPlayer == null)
                {
                    AppTrace.Debug("GetOneTouchChannel:viewRecPlayer == null, State=" + ViewRecPlayViewModelState, "[VM:Preview]");
                    return 1;
                }
                AppTrace.Debug("GetOneTouchChannel:deviceID=" + m_mediaPlayer.DeviceID
                                + ", State=" + ViewRecPlayViewModelState
                                , "[VM:Preview]");

                // Resolves a remote-control one-touch number to a channel through the tuner; like
                // GetUpDownChannel, it does not switch channels itself.
                int errGetOneTouchChannel = viewRecPlayer.ITuner.GetOneTouchChannel(remoteControlNumber, out channelInfo);
                // On failure the user is also shown a message dialog. This is the only lookup
                // method in this file that reports its failure in the UI rather than only in the
                // trace.
                if (errGetOneTouchChannel != PixResult.EDTV_SUCCESS || channelInfo == null)
                {
                    AppTrace.Debug("GetOneTouchChannel:errGetOneTouchChannel=" + errGetOneTouchChannel
                                        + ", deviceID=" + m_mediaPlayer.DeviceID
                                        + ", State=" + ViewRecPlayViewModelState
                                        , "[VM:Preview]");

                    // ダイアログ「保存されていないリモコン番号が入力された。」
                    DialogViewModel dlg = m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG03_08, DialogType.Close, null);
                    // CreateDialog may return null; in that case the error is still returned, just
                    // with no dialog.
                    if (dlg != null)
                    {
                        // new TimeSpan(0, 0, 5) is five seconds, the time set on the dialog's
                        // timer.
                        dlg.SetTimer(new TimeSpan(0, 0, 5));
                        dlg.ShowMessageAsync(null);
                    }
                    return errGetOneTouchChannel;
                }
                return PixResult.EDTV_SUCCESS;
            }
        }
        // [テレポーテーション]
        public int GetChannelFromDigitalNumber(uint digitalNumber, uint branchNumber, out ChannelInfo channelInfo)
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                channelInfo = null;
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("GetChannelFromDigitalNumber:SDK isn't initialized, state=" + ViewRecPlayViewModelState, "[VM:Preview]");
                    return 49;
                }

                ViewRecPlayer viewRecPlayer = m_mediaPlayer as ViewRecPlayer;
                if (viewRecPlayer == null)
                {
                    AppTrace.Debug("GetChannelFromDigitalNumber:viewRecPlayer == null, State=" + ViewRecPlayViewModelState, "[VM:Preview]");
                    return 1;
                }
                AppTrace.Debug("GetChannelFromDigitalNumber:deviceID=" + m_mediaPlayer.DeviceID
                                + ", State=" + ViewRecPlayViewModelState
                                , "[VM:Preview]");

                // Both the main digital number and the branch number go to the tuner together. For
                // example, 101 with branch 1 asks for the channel numbered 101-1. As elsewhere,
                // this only resolves a channel and does not tune.
                int errGetChannelFromDigitalNumber = viewRecPlayer.ITuner.GetChannelFromDigitalNumber(digitalNumber, branchNumber, out channelInfo);
                if (errGetChannelFromDigitalNumber != PixResult.EDTV_SUCCESS || channelInfo == null)
                {
                    AppTrace.Debug("GetChannelFromDigitalNumber:errGetChannelFromDigitalNumber=" + errGetChannelFromDigitalNumber
                                        + ", deviceID=" + m_mediaPlayer.DeviceID
                                        + ", State=" + ViewRecPlayViewModelState
                                        , "[VM:Preview]");
                    return errGetChannelFromDigitalNumber;
                }
                return PixResult.EDTV_SUCCESS;
            }
        }

        // [テレポーテーション]
        public int GetLastChannel(BroadcastingType broadcastingType, out ChannelInfo channelInfo)
        {
            // This method needs no player: it reads the last channel for each broadcast type from
            // IAppSetting. SpecifiedEventUpdate writes those values after each channel event.
            lock (MainWindowViewModel.s_syncModel)
            {
                channelInfo = null;
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("GetLastChannel:SDK isn't initialized, state=" + ViewRecPlayViewModelState, "[VM:Preview]");
                    return 49;
                }

                BroadcastTypes BroadcastTypes = TabViewModel.ConvertBroadcastingTypeToBroadcastTypes(broadcastingType);
                // The broadcasting type is converted first, and types that map to None or
                // OneSegment return 22 before the switch. The last channel for these types is
                // never read here.
                if (BroadcastTypes == BroadcastTypes.None || BroadcastTypes == BroadcastTypes.OneSegment)
                {
                    return 22;
                }


                // The switch uses the original BroadcastingType. Any value not listed falls to
                // default, which returns success with a null channel; a caller must null-check
                // channelInfo even on success.
                switch (broadcastingType)
                {
                    case BroadcastingType.TR:
                        channelInfo = LayerManager.GetInstance().IAppSetting.LastTRChannel;
                        break;
                    case BroadcastingType.BS:
                        channelInfo = LayerManager.GetInstance().IAppSetting.LastBSChannel;
                        break;
                    case BroadcastingType.CS:
                        channelInfo = LayerManager.GetInstance().IAppSetting.LastCSChannel;
                        break;
                    case BroadcastingType.ADTV:
                        channelInfo = LayerManager.GetInstance().IAppSetting.LastADTVChannel;
                        break;
                    default:
                        channelInfo = null;
                        break;
                }

                return PixResult.EDTV_SUCCESS;
            }
        }

        /// [一時情報バー] ▼
        public int GetSignalParameter(out SignalParameter siganalParameter)
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                // The out parameter is cleared first, so the early returns for an uninitialized
                // SDK or a missing player leave it null.
                siganalParameter = null;
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("GetSignalParameter:SDK isn't initialized, state=" + ViewRecPlayViewModelState, "[VM:Preview]");
                    return 49;
                }

                ViewRecPlayer viewRecPlayer = m_mediaPlayer as ViewRecPlayer;
                if (viewRecPlayer == null)
                {
                    AppTrace.Debug("GetLastChannel:viewRecPlayer == null, State=" + ViewRecPlayViewModelState, "[VM:Preview]");
                    return 1;
                }              
                // The tuner's result is returned directly, without the logging the other methods
                // do on failure.
                return viewRecPlayer.ITuner.GetSignalParameter(out siganalParameter);
            }
        }

        public void SetFlagToSkipChannelAtServiceSuspend(HowToSkipChannelAtServiceSuspend howToSkipChannelAtServiceSuspend)
        {
            // A plain field write, done without taking s_syncModel, unlike the other public
            // methods in this file.
            m_howToSkipChannelAtServiceSuspend = howToSkipChannelAtServiceSuspend;
        }

        #endregion

        #region ヘルパ


        #region イベント通知
        /// **************************************
        /// SDKからのイベント通知
        /// **************************************
        /// <summary>
        /// 指定イベント更新
        /// </summary>
        private void SpecifiedEventUpdate(bool isUpdateContentMetadata)
        {
            // The update runs in two locked sections. The first fetches the program info. Audio,
            // video and subtitle settings are then applied outside the lock. The second section
            // fetches channel info, content state and recording details and merges them. Dialog
            // closing and tab notification run last, again outside the lock.
            AppTrace.Debug("Enter SpecifiedEventUpdate", "[VM:Event]");
            ProgramInfo currentProgramInfo = null;
            ProgramInfo nextProgramInfo = null;
            int iRet = PixResult.EDTV_SUCCESS;

            #region PROGRAM_INFO
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("SpecifiedEventUpdate:1 SDK isn't initialized, state=" + ViewRecPlayViewModelState, "[VM:Event]");
                    return;
                }
                // In the not-created state there is no player to query, so the method returns
                // quietly, without a trace line.
                if (ViewRecPlayViewModelState == State.ViewRecPlayerNotCreatedState)
                {
                    return;
                }
                AppTrace.Debug("SpecifiedEventUpdate: deviceID=" + m_mediaPlayer.DeviceID
                                    + ", State=" + ViewRecPlayViewModelState, "[VM:Event]");
                // Only currentProgramInfo is used afterwards. Without it the update stops here,
                // and nothing from this event reaches m_contentMetadata.
                iRet = m_mediaPlayer.IOutput.GetProgramInfo(out currentProgramInfo, out nextProgramInfo);
                if (iRet != PixResult.EDTV_SUCCESS || currentProgramInfo == null)
                {
                    AppTrace.Debug("SpecifiedEventUpdate:errGetProgramInfo=" + iRet
                        + ", deviceID=" + m_mediaPlayer.DeviceID
                        + ", State=" + ViewRecPlayViewModelState
                        , "[VM:Event]");
                    return;
                }
            }

            // The check runs before m_contentMetadata is updated, so it compares the incoming
            // program with the one still stored. For example, stored 100 and incoming 101: the
            // settings calls get false and the subtitle setting is reapplied. Incoming 100 again:
            // they get true and subtitles are left as they are.
            if (currentProgramInfo.ProgramId != m_contentMetadata.ProgramId)
            {
                AppTrace.Debug("SpecifiedEventUpdate: ProgramIdChanged, newProgramId=" + currentProgramInfo.ProgramId + ", oldProgramId=" + m_contentMetadata.ProgramId, "[VM:Event]");
                UpdateAndSetDefalutAudioSetting(false);
                UpdateAndSetDefalutVideoSetting(false);
                ApplyActiveSubtitleFromAppSetting();
            }
            else
            {
                AppTrace.Debug("SpecifiedEventUpdate: ProgramIdNotChanged, newProgramId=" + currentProgramInfo.ProgramId + ", oldProgramId=" + m_contentMetadata.ProgramId, "[VM:Event]");
                UpdateAndSetDefalutAudioSetting(true);
                UpdateAndSetDefalutVideoSetting(true);
            }
            #endregion PROGRAM_INFO

            #region CHANNEL_INFO
            // The lock was released between the two sections, so the SDK and state checks are
            // repeated. FinishPreviewRecord may have torn the player down in the meantime.
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("SpecifiedEventUpdate:2 SDK isn't initialized, state=" + ViewRecPlayViewModelState, "[VM:Event]");
                    return;
                }
                if (ViewRecPlayViewModelState == State.ViewRecPlayerNotCreatedState)
                {
                    return;
                }
                ChannelInfo newChannelInfo = null;
                iRet = m_mediaPlayer.IOutput.GetChannelInfo(out newChannelInfo);
                // If the channel info is missing, the method returns before anything is merged.
                // The program info fetched earlier is then dropped as well, even though audio and
                // video settings were already applied.
                if (iRet != PixResult.EDTV_SUCCESS || newChannelInfo == null)
                {
                    AppTrace.Debug("SpecifiedEventUpdate:errGetChannelInfo=" + iRet
                            + ", deviceID=" + m_mediaPlayer.DeviceID
                            + ", State=" + ViewRecPlayViewModelState
                            , "[VM:Event]");
                    return;
                }
                // Program info is merged only after the channel info lookup succeeds, so the
                // metadata never gets a new program paired with a stale channel by this path.
                m_contentMetadata.UpdateContentMetadata(currentProgramInfo);
                m_contentMetadata.UpdateContentMetadata(newChannelInfo);
                // The last broadcast type is always recorded. The per-type last channel is stored
                // only for TR, BS, CS and ADTV. For example, a BS channel updates LastBSChannel
                // and leaves the other three untouched; any other type updates only
                // LastBroadcastType. These are the values GetLastChannel returns.
                LayerManager.GetInstance().IAppSetting.LastBroadcastType = newChannelInfo.BroadcastTypes;

                if (newChannelInfo.BroadcastTypes == BroadcastTypes.TR)
                {
                    LayerManager.GetInstance().IAppSetting.LastTRChannel = newChannelInfo;
                }
                if (newChannelInfo.BroadcastTypes == BroadcastTypes.BS)
                {
                    LayerManager.GetInstance().IAppSetting.LastBSChannel = newChannelInfo;
                }
                if (newChannelInfo.BroadcastTypes == BroadcastTypes.CS)
                {
                    LayerManager.GetInstance().IAppSetting.LastCSChannel = newChannelInfo;
                }
                if (newChannelInfo.BroadcastTypes == BroadcastTypes.ADTV)
                {
                    LayerManager.GetInstance().IAppSetting.LastADTVChannel = newChannelInfo;
                }

                // If the content state for m_contentsId cannot be read, the method returns before
                // the tab is notified. The program and channel parts of m_contentMetadata are then
                // already updated but not shown.
                ContentState state = LayerManager.GetInstance().IContent.GetContentState(m_contentsId);
                if (state != null)
                {
                    m_contentMetadata.UpdateContentMetadata(state);
                }
                else
                {
                    AppTrace.Debug(DebugInfo("SpecifiedEventUpdate:state == null"), "[VM:Event]");
                    return;
                }
                #region 録画番組表示のための分岐コード
                // Only recording and recording-preparation states also merge recording details.
                // Plain preview or created states skip this lookup.
                if (ViewRecPlayViewModelState == State.LiveRecordState ||
                    ViewRecPlayViewModelState == State.LiveReserveRecordState ||
                    ViewRecPlayViewModelState == State.BackgroundRecordState ||
                    ViewRecPlayViewModelState == State.BackgroundReserveRecordState ||
                    ViewRecPlayViewModelState == State.PrepareLiveReserveRecordState ||
                    ViewRecPlayViewModelState == State.PrepareBackgroundReserveRecordState)
                {
                    RecordInfo recordInfo = null;
                    iRet = LayerManager.GetInstance().IContent.GetRecordDetailInfo(m_contentsId, out recordInfo);
                    // This check uses PixResult.IsSuccess rather than comparing with EDTV_SUCCESS.
                    // Failure returns before the notifications, as with the earlier failures.
                    if (!PixResult.IsSuccess(iRet) || recordInfo == null)
                    {
                        AppTrace.Debug(DebugInfo("SpecifiedEventUpdate:errGetRecordDetailInfo=" + iRet), "[VM:Event]");
                        return; 
                    }
                    m_contentMetadata.UpdateContentMetadata(recordInfo);
                }
                #endregion
            }

            // Dialogs are closed with the lock released. The password dialog decision receives the
            // program info fetched in the first section.
            CloseDialoginEventUpdate();
            ClosePasswordDialoginEventUpdate(currentProgramInfo);

            // 親画面へ通知
            m_tabViewModel.ContentMetadata = m_contentMetadata;
            // The same m_contentMetadata object is assigned to both tab properties, so the main
            // display and the OSD see one shared instance.
            m_tabViewModel.ContentMetadataOSD = m_contentMetadata; // [タブ] ▲
            m_tabViewModel.NotifyContentMetadata();
            // チャンネル切替イベント後にcontentMetadataOSDの通知がないので
            // 入れた
            m_tabViewModel.NotifyContentMetadataOSD();

            /// チャンネルキーでチャンネル選択しTVAppViewに遷移した時はOSD側にもチャンネル情報を表示する
            if (m_channelSelectedOSD)
            {
                // When the channel was chosen with a channel key, the OSD is notified a second
                // time and the flag is reset. Only the first event update after such a selection
                // does this.
                m_tabViewModel.NotifyContentMetadataOSD();
                m_channelSelectedOSD = false;
            }

            #endregion CHANNEL_INFO

            AppTrace.Debug("Exit SpecifiedEventUpdate", "[VM:Event]");
        }
        #endregion

        // [CaptionDataManager再構築]
        /// <summary>
        /// チャンネル切り替え前の現在チャンネルの字幕パラメータと文字スパーパラメータを一時的に保存
        /// </summary>
        /// <returns></returns>
        public int SaveCaptionParameterTemporarily()
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                // The result starts as success and is overwritten by each SDK call below.
                int retVal = PixResult.EDTV_SUCCESS;
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("SaveCaptionParameterTemporarily:SDK isn't initialized, state=" + ViewRecPlayViewModelState, "[VM:Preview]");
                    return 49;
                }

                // As with the channel methods, an uninitialized SDK returns 49 and a missing
                // ViewRecPlayer returns 1 before any caption call.
                ViewRecPlayer viewRecPlayer = m_mediaPlayer as ViewRecPlayer;
                if (viewRecPlayer == null)
                {
                    AppTrace.Debug("SaveCaptionParameterTemporarily:viewRecPlayer == null, State=" + ViewRecPlayViewModelState, "[VM:Preview]");
                    return 1;
                }

                // The player is cast to Model.MediaPlayer to reach its IOutput, where both caption
                // reads are made.
                IOutput iOutput = (viewRecPlayer as Model.MediaPlayer).IOutput;
                CaptionParameter captionParameter = null;
                // A GetSubtitle failure is logged with its own code but reported to the caller as
                // 1, so the caller cannot tell it apart from a missing player.
                retVal = iOutput.GetSubtitle(out captionParameter);
                if (retVal != PixResult.EDTV_SUCCESS)
                {
                    AppTrace.Debug("SaveCaptionParameterTemporarily:GetSubtitle result = " + retVal, "[VM:Preview]");
                    return 1;
                }
                // Both reads must succeed before anything is written. A failure here leaves
                // whatever LayerManager already held for both values.
                retVal = iOutput.GetTextSuper(out CaptionParameter textCaptionParameter);
                if (retVal != PixResult.EDTV_SUCCESS)
                {
                    AppTrace.Debug("SaveCaptionParameterTemporarily:GetTextSuper result = " + retVal, "[VM:Preview]");
                    return 1;
                }
                // LayerManagerにそのまま保存
                LayerManager.GetInstance().DefaultSubtitle = captionParameter;
                // Both values are kept on the LayerManager singleton, so they outlive this view
                // model. ClearTemporarilySavedCaptionParameter is the only method here that resets
                // them.
                LayerManager.GetInstance().DefaultTextsuper = textCaptionParameter;
                return PixResult.EDTV_SUCCESS;
            }
        }

        // [CaptionDataManager再構築]
        /// <summary>
        /// チャンネル切り替え前の現在チャンネルの字幕パラメータと文字スパーパラメータをLayerManagerからクリア
        /// </summary>
        public void ClearTemporarilySavedCaptionParameter()
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                // Both saved values are cleared under the same lock the save uses, so a clear
                // cannot interleave with a save and leave only one of the two values set.
                LayerManager.GetInstance().DefaultSubtitle = null;
                LayerManager.GetInstance().DefaultTextsuper = null;
            }
        }
        #endregion ヘルパ
    }
}
