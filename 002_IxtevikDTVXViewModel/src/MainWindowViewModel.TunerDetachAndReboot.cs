/*
 * Handles tuner detachment, reboots and launcher requests for the main window view model, and
 * polls until recordings stop. The tuner-detach handler has two paths. In edit mode it stops
 * chapter extraction and playback, may save chapters, and shuts down. Otherwise it picks one
 * message from the nearest reservation, the recording state and the front tab, then shows it.
 * Model and SDK access is serialized on the shared s_syncModel lock. Blocking dialogs are shown
 * outside that lock. Reboot and activation start STVLauncher.exe from the application's own folder
 * with a one-word argument.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Collaboration;
using Ixtevik.DTV_X.DB;
using Ixtevik.DTV_X.Model;
using Ixtevik.Tracer;
using Ixtevik.DTV_X.Types;

namespace Ixtevik.DTV_X.ViewModel
{
    #region MainWindowViewModel

    /// <summary>
    /// メインウィンドウのViewModel
    /// </summary>
    public partial class MainWindowViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// カテゴリ
        /// </summary>
        private static readonly string CATEGORY = "[VM:MainWindow]";

        /// <summary>直前の予約をブロックする分数</summary>
        private static int FINISH_APP_BLOCK_BEFORE_RESERVATION_MINUTE = 15;

        /// <summary>
        /// モデルアクセス用のロックオブジェクト
        /// </summary>
        public static readonly Object s_syncModel = new object();

        /// <summary>
        /// 削除(RemoveTab)用のロックオブジェクト
        /// </summary>
        public static readonly Object s_syncRemoveTab = new object();

        /// <summary>
        /// The m_needdeleterunregistry
        /// </summary>
        /// <value>The m_needdeleterunregistry</value>
        private static bool m_needdeleterunregistry = true;

        /// <summary>
        /// Derives two flags from the stop-record list kept for tuner detach and from every tab's
        /// state. Both flags start false and are only ever set to true, so both can end up true
        /// together. For example, one list entry in Progress plus a tab in
        /// PrepareLiveReserveRecordState gives isRecording = true and isPreRecording = true.
        /// </summary>
        private void GetRecordingStateAtTunerDetached(out bool isRecording, out bool isPreRecording)
        {
            isRecording = false;
            isPreRecording = false;

            // The list is read only when it holds one or two entries. A null list, an empty list,
            // or a list of three or more entries is skipped entirely, and only the tab states then
            // decide the flags.
            if ((m_stopRecInfoListForTunerDetached != null) && ((m_stopRecInfoListForTunerDetached.Count > 0) && (m_stopRecInfoListForTunerDetached.Count < 3)))
            {
                foreach (StopRecordInfoForTunerDetached stopRecInfo in m_stopRecInfoListForTunerDetached)
                {
                    switch (stopRecInfo.RecState)
                    {
                        case RecordState.Progress:
                            isRecording = true;
                            break;
                        case RecordState.Prepare:
                            isPreRecording = true;
                            break;
                    }
                }
            }

            // Tabs are checked whether or not the list was used, so a recording tab sets the flag
            // even when the list is null.
            foreach (TabViewModel tabViewModel in m_tabViewModels)
            {
                switch (tabViewModel.TabViewModelState)
                {
                    case TabViewModel.State.LiveRecordState:
                    case TabViewModel.State.LiveReserveRecordState:
                    case TabViewModel.State.BackgroundRecordState:
                        isRecording = true;
                        break;
                    case TabViewModel.State.PrepareLiveReserveRecordState:
                    case TabViewModel.State.PrepareBackgroundReserveRecordState:
                        isPreRecording = true;
                        break;
                }
            }
        }

        #region イベントハンドラ

        /// <summary>
        /// The sender is unused. args[1] must be a TunerDetachReason, otherwise the cast throws.
        /// Edit mode returns early and skips the cleanup at the end. The other path always reaches
        /// that cleanup unless the SDK is not initialized.
        /// </summary>
        private void EventDispatcher_TunerDetached(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Info("Enter EventDispatcher_TunerDetached", CATEGORY);

            TunerDetachReason tunerDetachReason = (TunerDetachReason)args[1];

            AppTrace.Info("EventDispatcher_TunerDetached : tunerDetachReason = " + tunerDetachReason, CATEGORY);

            // Edit path: abort any running extraction and suspend playback under the lock, then
            // optionally ask the user about saving chapters, then shut down.
            if (m_applicationMode == ApplicationMode.EditApplicationMode)
            {
                lock ( s_syncModel )
                {
                    LayerManager layerManager = LayerManager.GetInstance();
                    if (!layerManager.IsSdkInitialized)
                    {
                        AppTrace.Debug("EventDispatcher_TunerDetached : SDK isn't initialized", CATEGORY);
                        return;
                    }

                    // Dialogs opened in edit mode are closed before the extraction state is read
                    // and playback is suspended.
                    CloseDialogAtTunerDetachedInEditApp();

                    int errorValue;
                    ExtractState editExtractState;
                    bool editIsAuto;
                    // Reads the extraction state of the content being edited. Only the Extracting
                    // state triggers an abort; a failed abort is just logged.
                    layerManager.IExtract.GetExtractState(m_contentIdForEdit, out editIsAuto, out editExtractState);

                    if (editExtractState == ExtractState.Extracting)
                    {
                        errorValue = AbortAutoChapter(true);
                        if (PixResult.IsSuccess(errorValue) == false)
                        {
                            AppTrace.Debug("AbortAutoChapter_result = " + errorValue, CATEGORY);
                        }
                    }

                    // Suspends playback on the tab while still holding the model lock, before any
                    // dialog is shown.
                    TabViewModel.SuspendPlay();
                }

                AppTrace.Debug("ApplicationMode = " + m_applicationMode + " : m_isShowTunerDetachMessage = " + m_isShowTunerDetachMessage, CATEGORY);
                // ShutDownApplication is called only when the detach message flag is set. Without
                // it, the edit path does nothing further and simply returns.
                if (m_isShowTunerDetachMessage)
                {
                    DialogViewModel dialogViewModel = CreateDialog(MessageID.MSG16_14, DialogType.YesNo_Modal);
                    DialogEventArgs dialogResultArg = null;
                    if (dialogViewModel != null)
                    {
                        dialogViewModel.SetDefaultButton(DefaultButton.Yes); // ボタンのフォーカス指定
                        // ShowMessageSync blocks until the user answers. It runs outside the lock,
                        // so other model work is not held up while the dialog is open.
                        dialogResultArg = dialogViewModel.ShowMessageSync();
                    }
                    lock ( s_syncModel )
                    {
                        // Chapters are saved only on a non-null answer with IsOKCancel true. If
                        // CreateDialog returned null, nothing is saved, but the application still
                        // shuts down below.
                        if (dialogResultArg != null && ( dialogResultArg.IsOKCancel == true ))
                        {
                            bool existChapter = false;

                            if (TabViewModel.IntervalsListViewModel != null && TabViewModel.IntervalsListViewModel.IntervalMetadatas != null)
                            {
                                // Iterates over a copy of the interval list, so changes to the
                                // original list during the loop do not break the enumeration.
                                ObservableCollection<IntervalMetadata> intervals = new ObservableCollection<IntervalMetadata>(TabViewModel.IntervalsListViewModel.IntervalMetadatas);

                                foreach (IntervalMetadata interView in intervals)
                                {
                                    if (interView.IsIntervalEnabled)
                                    {
                                        existChapter = true;
                                        break;
                                    }

                                }
                            }

                            // Saving is skipped when no interval is enabled. On success the
                            // content is marked Edited; on failure only an error is logged.
                            if (existChapter == true )
                            {
                                int result = TabViewModel.IntervalsListViewModel.SaveIntervalsList();
                                if (PixResult.IsSuccess(result))
                                {
                                    TabViewModel.ContentMetadata.SetEditorialState(EditorialState.Edited);
                                }
                                else
                                {
                                    AppTrace.Error("Failed to save chapter list", CATEGORY);
                                }
                            }
                        }
                    }

                    // Runs whether the user answered yes or no.
                    ShutDownApplication(false);
                }

                // Returning here skips CloseDialogAtTunerDetached, the clearing of the stop-record
                // list and the property notifications below.
                return;
            }

            // Main path: everything up to showing the dialog runs under the model lock.
            lock ( s_syncModel )
            {
                LayerManager layerManager = LayerManager.GetInstance();
                if (!layerManager.IsSdkInitialized)
                {
                    AppTrace.Debug("EventDispatcher_TunerDetached : SDK isn't initialized", CATEGORY);
                    return;
                }

                //SDK初期化完了でダメージがありそうな不要処理を先に行う
                SDKInactivateStart(true);

                // チューナー切り離し抑止が失敗していた場合は、その旨メッセージ表示.
                MessageID tunerDetachMessage = MessageID.NONE;
                // Stays null unless a message is chosen and shown further down, so at most one
                // dialog comes out of this handler.
                DialogViewModel dialogViewModel = null;
                //録画中予約の終了時刻で表示するメッセージ内容を出す。
                ChannelInfoforDialog extraInfo = null;

                // The nearest reservation can override the usual detach message with a message
                // that also carries channel details.
                ReservationInfoEx reRsv = LayerManager.GetInstance().IReserve.GetNearestReservation();
                if(reRsv != null)
                {
                    TimeSpan tms = reRsv.StartTime - DateTime.Now;
                    #region // 予約開始5分前以内だったら及び起動1分経過 
                    // Seconds until the reservation starts. For example, a start 200 s away passes
                    // both checks (200 <= 305 and 200 > 65). A start 30 s away, or one already in
                    // the past (negative), fails the second check and leaves the message as NONE.
                    if (tms.TotalSeconds <= 305)
                    {
                        TimeSpan inMainTms = reRsv.StartTime - DateTime.Now;
                        // Same difference recomputed a moment later; it must exceed 65 s for the
                        // reservation message to be used.
                        if (inMainTms.TotalSeconds > 65)
                        {
                            // Copies channel, time and event details from the reservation's
                            // metadata into the dialog's extra info. The end time is the start
                            // time plus the reserved duration.
                            ContentMetadata contentD = m_subWindowViewModel.ReservationListViewModel.GetDetailInfofromReservationInfo(reRsv);
                            extraInfo = new ChannelInfoforDialog();
                            extraInfo.BroadCastingType = contentD.BroadcastingType;
                            extraInfo.DigitalNumber = contentD.DigitalNumber;
                            extraInfo.BranchNumber = contentD.BranchNumber;
                            extraInfo.ServiceName = contentD.ServiceName;
                            extraInfo.ProgramStartTime = contentD.ReserveStartTime;
                            extraInfo.ProgramEndTime = contentD.ReserveStartTime + contentD.ReserveDuration;
                            extraInfo.EventName = contentD.EventName;

                            // Chooses MSG07_13 while a move is in progress or the move window is
                            // shown; otherwise MSG07_11.
                            if (IsMoving || IsShowMoveWindow)
                            {
                                //移動中はメッセージ  MSG07 - 13
                                tunerDetachMessage = MessageID.MSG07_13;
                            }
                            else
                            {
                                //録画終了メッセージ MSG07 - 11
                                tunerDetachMessage = MessageID.MSG07_11;
                            }
                        }
                    }
                    #endregion
                }

                //初回チューナーアタッチ処理が完了しているかを取得
                bool isFinishFirstSetting = false;
                // The recording-state messages below are chosen only once the first tuner attach
                // setup has finished.
                GetIsFinishFirstSetting(out isFinishFirstSetting);

                AppTrace.Debug("ApplicationMode = " + m_applicationMode + " : m_isShowTunerDetachMessage = " + m_isShowTunerDetachMessage + " : isFinishFirstSetting = " + isFinishFirstSetting, CATEGORY);
                // The fallback messages are chosen only when the detach message flag is set and
                // the first setup is done. Otherwise tunerDetachMessage keeps the reservation
                // result or stays NONE.
                if (m_isShowTunerDetachMessage)
                {
                    if (isFinishFirstSetting)
                    {
                        // A reservation message takes priority, and a detach caused by
                        // SettingChange gets no recording-state message.
                        if ((tunerDetachMessage == MessageID.NONE) && ( tunerDetachReason != TunerDetachReason.SettingChange ))
                        {
                            TabViewModel.State currentTabState = this.TabViewModel.TabViewModelState;
                            bool isRecording = false;
                            bool isPreRecording = false;
                            GetRecordingStateAtTunerDetached(out isRecording, out isPreRecording);
                            AppTrace.Debug("EventDispatcher_TunerDetached(MainWindowViewModel) : isRecording = " + isRecording + ", isPreRecording = " + isPreRecording, CATEGORY);

                            AppTrace.Debug("EventDispatcher_TunerDetached : frontTabState = " + currentTabState, CATEGORY);

                            // The playback-specific messages apply only when the front tab is in
                            // file play and its content is actually playing.
                            if (currentTabState == TabViewModel.State.FilePlayState && this.TabViewModel.ContentMetadata.IsPlaying)
                            {
                                AppTrace.Debug("TunerDetached : 表_再生 + 録画中 -> " + isRecording + ", 準備中 -> " + isPreRecording, CATEGORY);
                                if (!this.TabViewModel.ContentMetadata.IsDetachable)
                                {
                                    // Recording takes priority over preparing, and preparing over
                                    // the plain message. Both flags true gives MSG03_24.
                                    tunerDetachMessage = isRecording ? MessageID.MSG03_24 : isPreRecording ? MessageID.MSG03_22 : MessageID.MSG03_04;
                                }
                                else
                                {
                                    // Detachable content gets MSG03_44 regardless of the recording
                                    // flags.
                                    tunerDetachMessage = MessageID.MSG03_44;
                                }
                            }
                            else
                            {
                                // The same priority as above, but with MSG03_02 as the message
                                // when nothing is recording or preparing.
                                tunerDetachMessage = ( isRecording ? MessageID.MSG03_24 : isPreRecording ? MessageID.MSG03_22 : MessageID.MSG03_02 );
                            }
                        }
                    }
                }

                AppTrace.Debug("EventDispatcher_TunerDetached : message = " + tunerDetachMessage + " : tunerDetachReason = " + tunerDetachReason, CATEGORY);
                // No dialog is created for NONE, for a SystemSuspend detach, or while the Wi-Fi
                // setup error message is showing.
                if (tunerDetachMessage != MessageID.NONE
                    && tunerDetachReason != TunerDetachReason.SystemSuspend
                    && !m_isShowWifiSetupErrorMessage)               
                {
                    dialogViewModel = CreateDialog(tunerDetachMessage, DialogType.Close);
                    // Only the two reservation messages take channel info, and only when extraInfo
                    // was filled in, that is, when the 65 to 305 second window matched.
                    if (tunerDetachMessage == MessageID.MSG07_11 || tunerDetachMessage == MessageID.MSG07_13)
                    {
                        //予約と紐づけ出来た時だけ日時の情報を表示する。
                        if (extraInfo != null)
                        {
                            if (dialogViewModel != null)
                            {
                                // Attaches the reservation's channel and time details so the
                                // dialog can show them.
                                dialogViewModel.SetChannelInfoforDialog(extraInfo);
                            }
                        }

                    }
                }

                //メッセージを表示していた時以外はメッセージ表示する
                if (!m_isShowWifiSetupErrorMessage)
                {
                    // Shown asynchronously, so the lock is released right after the call without
                    // waiting for the user.
                    if (dialogViewModel != null)
                    {
                        dialogViewModel.ShowMessageAsync();
                    }
                }
            }

            // Runs after the lock is released, so dialogs are closed without holding the model
            // lock.
            CloseDialogAtTunerDetached();

            // The stop-record list is emptied and dropped after each detach, so
            // GetRecordingStateAtTunerDetached sees null on the next detach until a new list is
            // assigned.
            if ( m_stopRecInfoListForTunerDetached != null )
            {
                m_stopRecInfoListForTunerDetached.Clear();
                m_stopRecInfoListForTunerDetached = null;
            }

            // Notifies bindings that the tunerless mode and icon sub-state may have changed after
            // the detach.
            OnPropertyChanged("IsTunerlessMode");
            OnPropertyChanged("IconViewSubState");

            AppTrace.Info("Exit EventDispatcher_TunerDetached", CATEGORY);
        }

        /// <summary>
        /// Completion handler for the offline-mode dialog. An OK answer disposes the SDK and
        /// activates it again with the chosen router setting. Close shows MSG01_24 instead. Any
        /// other event args are only logged.
        /// </summary>
        private void DialogHandler_OfflineModeInitializingSDK(object sender, System.EventArgs e)
        {
            AppTrace.Info("Ent DialogHandler_OfflineModeInitializingSDK", CATEGORY);

            // Args that are not DialogEventArgs become null and fall through to the log-only
            // branch.
            DialogEventArgs dialogResultArg = e as DialogEventArgs;

            if (dialogResultArg != null)
            {
                if (dialogResultArg.IsOKCancel)
                {
                    // UserInfo[0] becomes null if it is not a WifiRouterSetting; it is passed to
                    // SDKActivate unchanged.
                    WifiRouterSetting wifiRouterSetting = dialogResultArg.UserInfo[0] as WifiRouterSetting;
                    // 前処理（SDK非初期化)はダイアログ閉鎖中に実行しているので行わない
                    // WLANを切断させた上でSDK破棄
                    SDKDispose();
                    // SDK初期化
                    int result = SDKActivate(true, wifiRouterSetting, false, false, false);

                    AppTrace.Info("DialogHandler_OfflineModeInitializingSDK : SDKActivate result : " + result, CATEGORY);
                }
                else    // 閉じるボタンクリック (接続先本体なし)
                {
                    // Close branch: the follow-up message is shown only while the
                    // offline-initialization dialog flag is still set; otherwise the handler
                    // returns after logging.
                    lock ( s_syncModel )
                    {
                        if (!m_isShowDialogOfflineModeInitializingSDK)
                        {
                            AppTrace.Info("DialogHandler_OfflineModeInitializingSDK : m_isShowDialogOfflineModeInitializingSDK == false", CATEGORY);
                            return;
                        }

                        // DialogType.None is used for this follow-up message; it is shown without
                        // waiting, while the lock is held.
                        DialogViewModel dialogViewModel = CreateDialog(MessageID.MSG01_24, DialogType.None);
                        if (dialogViewModel != null)
                            dialogViewModel.ShowMessageAsync();
                    }
                }
            }
            else
            {
                // Logged when the event args were not dialog results.
                AppTrace.Info("DialogHandler_OfflineModeInitializingSDK : MSG01_32の応答はなかった。", CATEGORY);
            }

            AppTrace.Info("Ext DialogHandler_OfflineModeInitializingSDK", CATEGORY);
        }

        /// <summary>
        /// 録画中のタブの録画をすべて停止する
        /// </summary>
        public async void StopAllRecord()
        {
            // 録音・録音中のTabViewModelを格納する
            List<TabViewModel> recordTabs = new List<TabViewModel>();

            // StopAllRecord collects every tab that is recording, preparing a reserved recording,
            // or time-shift recording, then stops them all. Being async void, the caller cannot
            // await it or catch its exceptions.
            foreach (TabViewModel tabViewModel in TabViewModels)
            {
                AppTrace.Debug("StopAllRecord: TabId=" + tabViewModel.TabId + ", State=" + tabViewModel.TabViewModelState
                    + ", ViewRecPlayerDeviceId=" + tabViewModel.ViewRecPlayViewModelDeviceId + ", FilePlayerDeviceId=" + tabViewModel.FilePlayViewModelDeviceId, CATEGORY);

                // TimeShiftRecordState is stopped here, although GetRecordingStateAtTunerDetached
                // does not count it.
                switch (tabViewModel.TabViewModelState)
                {
                    case TabViewModel.State.LiveRecordState:
                    case TabViewModel.State.LiveReserveRecordState:
                    case TabViewModel.State.BackgroundRecordState:
                    case TabViewModel.State.PrepareLiveReserveRecordState:
                    case TabViewModel.State.PrepareBackgroundReserveRecordState:
                    case TabViewModel.State.TimeShiftRecordState:
                        recordTabs.Add(tabViewModel);
                        break;
                }
            }

            // 録画タブが存在したらダイアログ表示
            if (recordTabs.Count > 0)
            {
                // The MSG14_06 notice is shown only when at least one tab is stopped, and it is
                // shown before stopping starts without waiting for the user.
                DialogViewModel dialogViewModel = CreateDialog(MessageID.MSG14_06, DialogType.None_TextCenter);
                if (dialogViewModel != null)
                {
                    dialogViewModel.IsChild = false;
                    dialogViewModel.ShowMessageAsync();
                }
            }


            // Stops are issued one after another on a thread-pool thread. ConfigureAwait(false)
            // means the code after this await does not resume on the UI thread.
            await Task.Run(() => {
                foreach (TabViewModel tabViewModel in recordTabs)
                {
                    tabViewModel.StopRecord(false);
                }
            }).ConfigureAwait(false);

            // 録画が停止するまで待つ
            await Task.Run(() => {
                // Blocks a pool thread until no tab reports IsRecording, so the extraction and
                // thumbnail aborts below happen only after recording ends.
                WaitRecordFinished();
            }).ConfigureAwait(false);

            // Both aborts are skipped when the interface is null; they run even when no tab was
            // recording.
            if (LayerManager.GetInstance().IExtract != null)
            {
                LayerManager.GetInstance().IExtract.AbortAllExtract();
            }

            if (LayerManager.GetInstance().IThumbnail != null)
            {
                LayerManager.GetInstance().IThumbnail.AbortAllCreate();
            }
        }

        /// <summary>
        /// 録画がすべて終了するまで待つ
        /// </summary>
        private void WaitRecordFinished()
        {
            // Polls every 500 ms with no upper limit, so it returns only once all tabs stop
            // recording. After that it waits one more second before returning.
            while (true)
            {
                // IsRecording is re-read on each pass; an empty tab list returns on the first
                // check.
                if (TabViewModels.Where(t => t.IsRecording).ToList().Count == 0)
                {
                    Task.Delay(1000).Wait();
                    return;
                }

                // 0.5秒待って再チェックする
                Task.Delay(500).Wait();
            }
        }

        /// <summary>
        /// コンテンツ移行が終わるまで待つ(最大2秒)
        /// </summary>
        private void WaitContentsMovingEnd()
        {
            // Checks up to 10 times with 200 ms sleeps, about 2 s in total. It returns silently
            // whether or not the move finished, and blocks the calling thread.
            for (int i = 0; i < 10; i++)
            {
                if (!IsContentsMoving)
                {
                    return;
                }

                Thread.Sleep(200);
            }
        }

        /// <summary>
        /// コンテンツ移行が終わるまで待つ(最大2秒)
        /// </summary>
        /// <returns>true:移行終了</returns>
        private bool TryWaitContentsMovingEnd()
        {
            // Same 10 × 200 ms loop as WaitContentsMovingEnd, but reports the outcome. False means
            // the move was still running after the last sleep, roughly 2 s.
            for (int i = 0; i < 10; i++)
            {
                if (!IsContentsMoving)
                {
                    return true;
                }

                Thread.Sleep(200);
            }

            return false;
        }

        /// <summary>
        /// ハードウェア診断からの復帰を行う
        /// 一連の処理はSTVLauncherに任せる
        /// </summary>
        private bool InitDeviceAndReboot()
        {
            // Returns false without doing anything when the SDK is not initialized, the app is not
            // in main mode, or no device is initializing. True means InitializeAllDevice
            // succeeded, even if the reboot request failed.
            lock (s_syncModel)
            {
                LayerManager layerManager = LayerManager.GetInstance();
                if (!layerManager.IsSdkInitialized)
                {
                    AppTrace.Debug("InitAndReboot : SDK isn't Initialized", "[VM:Event]");
                    return false;
                }

                if (m_applicationMode != ApplicationMode.MainApplicationMode)
                    return false;

                bool isAnyDevicelInitializing = layerManager.IsInitializingAnyDevice();
                if (!isAnyDevicelInitializing)
                    return false;

                // If initialization fails, the method leaves the lock and returns false without
                // touching the backup or the database.
                int retValue = LayerManager.GetInstance().InitializeAllDevice();
                if (PixResult.IsSuccess(retValue))
                {
                    // The backup is cleared and the record info is reset before the reboot
                    // request, so the restarted app starts without them.
                    BackupTool backup = new BackupTool();
                    backup.ClearBackup();
                    DBManager.GetInstance().ResetDBInfo(DBInfo.RecordInfo);

                    AppTrace.Debug("InitializeAllDeviceによるメインアプリの再起動", "[VM:Event]");
                    // A failed launcher start is only logged; the method still returns true.
                    if (!RebootSTVX(true))
                    {
                        AppTrace.Error("InitializeAllDevice後のアプリ再起動失敗", "[VM:Event]");
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Handles the low-memory shutdown request: when a reboot is allowed, shows MSG02_09, waits
        /// 3 s on the calling thread, then asks STVLauncher to reboot.
        /// </summary>
        private void EventDispatcher_RequestAppShutdownforLowMemory(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Info("Enter EventDispatcher_RequestAppShutdownforLowMemory", CATEGORY);
            
            #region 自動アプリ起動リブート判定
            // Nothing at all happens when CanRebootSTVXforLowMemory returns false.
            bool flgChk = CanRebootSTVXforLowMemory();
            if(flgChk)
            {

                DialogViewModel dialogViewModel = CreateDialog(MessageID.MSG02_09, DialogType.Yes);
                if (dialogViewModel != null)
                {
                    dialogViewModel.IsChild = false;
                    dialogViewModel.ShowMessageAsync();
                }
              
                //ダイアログが画面遷移中に現れないように少し待つ
                Thread.Sleep(3000);

                // Called with true, so the static m_needdeleterunregistry flag is left as it is.
                // The Reboot result is ignored.
                RebootSTVX(true);
            }
            #endregion

            AppTrace.Info("Exit EventDispatcher_RequestAppShutdownforLowMemory", CATEGORY);
        }

        /// <summary>
        /// リモート操作アプリ使用検知イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void EventDispatcher_DetectRemoteScreenApp(object sender, ReadOnlyCollection<object> args)
        {
            // Picks the first tab in a preview, file-play, live-record, time-shift or
            // prepared-live state. If none matches, nothing is done.
            TabViewModel targetTabViewModel = null;
            foreach (TabViewModel model in TabViewModels)
            {
                if (model.TabViewModelState == TabViewModel.State.PreviewStopState ||
                    model.TabViewModelState == TabViewModel.State.PreviewState ||
                    model.TabViewModelState == TabViewModel.State.FilePlayState ||
                        model.TabViewModelState == TabViewModel.State.LiveRecordState ||
                        model.TabViewModelState == TabViewModel.State.LiveReserveRecordState ||
                        model.TabViewModelState == TabViewModel.State.PrepareLiveReserveRecordState ||
                        model.TabViewModelState == TabViewModel.State.TimeShiftPreviewStopState ||
                        model.TabViewModelState == TabViewModel.State.TimeShiftPreviewState ||
                        model.TabViewModelState == TabViewModel.State.TimeShiftRecordState)
                {
                    targetTabViewModel = model;
                    break;
                }
            }

            if (targetTabViewModel == null)
            {
                return;
            }

            // Only that one tab receives the protection error with MSG01_08; a failure code is
            // only logged.
            int errAudioVideoProtectionError = targetTabViewModel.AudioVideoProtectionError(MessageID.MSG01_08);
            if (PixResult.IsSuccess(errAudioVideoProtectionError) == false)
            {
                AppTrace.Debug("EventDispatcher_DetectRemoteScreenApp: errAudioVideoProtectionError = " + errAudioVideoProtectionError, CATEGORY);
            }
        }

        #endregion

        /// <summary>
        /// Matches the TimerCallback shape; state is unused. The result stays 1 and is only logged
        /// when the check fails. If the SDK is not initialized, the method returns without the exit
        /// log.
        /// </summary>
        private void StartBackgroundTask(object state)
        {
            AppTrace.Debug("Enter StartBackgroundTask", CATEGORY);
            int result = 1;

            // The check and the start each take the lock separately, so the lock is released
            // between them.
            if (CanStartBackgroundTask())
            {
                lock ( s_syncModel )
                {
                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        AppTrace.Debug("Exit StartBackgroundTask : SDK isn't initialized", CATEGORY);
                        return;
                    }
                    // The SDK start result is only logged.
                    result = LayerManager.GetInstance().StartBackgroundTask();
                }
            }

            AppTrace.Debug("Exit StartBackgroundTask, result:" + result, CATEGORY);
        }

        /// <summary>
        /// The timer is first set to Infinite so it raises no more callbacks, then disposed and set
        /// to null, so a repeated call does nothing.
        /// </summary>
        private void DeleteStartBackgroundTaskTimer()
        {
            AppTrace.Debug("Enter DeleteStartBackgroundTaskTimer", CATEGORY);
            
            lock ( s_syncModel )
            {
                if (m_timerStartBackgroundTask != null)
                {
                    m_timerStartBackgroundTask.Change(Timeout.Infinite, Timeout.Infinite);
                    m_timerStartBackgroundTask.Dispose();
                    m_timerStartBackgroundTask = null;
                }
            }

            AppTrace.Debug("Exit DeleteStartBackgroundTaskTimer", CATEGORY);
        }

        /// <summary>
        /// Refuses a start when the nearest reservation begins within 300 s. For example, a
        /// reservation 240 s away gives 240 &lt;= 300, so false. A start already passed is negative
        /// and is also refused. DateTime.MaxValue means there is no reservation, so the start is
        /// allowed.
        /// </summary>
        private bool CanStartBackgroundTask()
        {
            AppTrace.Debug("Enter CanStartBackgroundTask", CATEGORY);

            lock ( s_syncModel )
            {
                DateTime nearestReservationStartTime = this.GetNearestReservationStartTime();

                if (nearestReservationStartTime != DateTime.MaxValue)
                {
                    AppTrace.Debug("CanStartBackgroundTask : 直近の予約, reservationId = 不明, StartTime = " + nearestReservationStartTime, CATEGORY);

                    TimeSpan tmpTime = nearestReservationStartTime - DateTime.Now;
                    if (tmpTime.TotalSeconds <= 300)
                    {
                        AppTrace.Debug("Exit CanStartBackgroundTask : 5分以内に予約あり", CATEGORY);
                        return false;
                    }
                }
                else
                {
                    AppTrace.Debug("CanStartBackgroundTask : 直近の予約なし", CATEGORY);
                }
            }

            AppTrace.Debug("Exit CanStartBackgroundTask : OK", CATEGORY);

            return true;
        }

        /// <summary>
        /// メインアプリを再起動
        /// </summary>
        internal static bool RebootSTVX(bool deleterunregistry)
        {
            AppTrace.Debug("STVLauncherに再起動してもらう", CATEGORY);
            // Passing false clears the static flag for the rest of the process; passing true never
            // sets it back to true.
            if (deleterunregistry == false)
            {
                //削除しないようにする。ただしセットトップボックスで削除しない場合は無い。
                m_needdeleterunregistry = false;
            }

            // The restart itself is done by the launcher process; this only reports whether that
            // process started.
            return ExecuteSTVLauncher("Reboot");
        }

        /// <summary>
        /// メインウィンドウをActivate
        /// </summary>
        public static bool ActivateMainWindowByExternal()
        {
            // Asks the launcher to bring the main window to the front; returns whether the
            // launcher process started.
            return ExecuteSTVLauncher("Activate");
        }

        /// <summary>
        /// STVLauncherに引数を渡して起動する
        /// </summary>
        /// <param name="argument">渡す引数</param>
        private static bool ExecuteSTVLauncher(string argument)
        {
            // Looks for STVLauncher.exe in the same folder as the current process's main module.
            // It returns the Process.Start result, and any exception is logged as fatal with false
            // returned.
            bool isSuccess = false;
            try
            {
                AppTrace.Debug("STVLauncherを実行する, 引数: " + argument, CATEGORY);
                // MainModule is the running executable, so the launcher path does not depend on
                // the working directory.
                string dir = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);

                string launcherPath = dir + "\\STVLauncher.exe";

                Process process = new Process();
                //FileName：実行ファイルのパスを指定する
                AppTrace.Debug("Launcher: " + launcherPath, CATEGORY);
                process.StartInfo.FileName = launcherPath;

                //Arguments：実行ファイルに渡す引数を指定する
                process.StartInfo.Arguments = argument;
                //プロセス開始(実行)
                AppTrace.Debug("Launcherを起動します", CATEGORY);
                // Does not wait for the launcher to exit.
                isSuccess = process.Start();
            }
            catch (Win32Exception ex)
            {
                // For Win32Exception, the base exception's message is logged too.
                Exception newEx = ex.GetBaseException();
                AppTrace.Fatal("Launcher起動失敗: " + ex.Message + " / BaseException:" + newEx.Message, CATEGORY);
            }
            catch (Exception ex)
            {
                AppTrace.Fatal("Launcher起動失敗: " + ex.Message, CATEGORY);
            }
            return isSuccess;
        }

        #region Helper


        /// <summary>
        /// Groups the broadcast type, service ID and full-screen flag needed to start a preview. As
        /// a struct it is copied by value, and a default instance has service ID 0 and IsFullscreen
        /// false.
        /// </summary>
        public struct StartPreviewParameter
        {
            /// <summary>
            /// 放送形態
            /// </summary>
            public BroadcastingType BroadcastingType { get; set; }

            /// <summary>
            /// サービスID
            /// </summary>
            public ushort ServiceId { get; set; }

            /// <summary>
            /// true:フルスクリーン表示状態
            /// </summary>
            public bool IsFullscreen { get; set; }
        }

        /// <summary>
        /// Groups the broadcast type, service ID and event ID needed to start a live recording,
        /// passed around by value.
        /// </summary>
        public struct StartLiveRecordParameter
        {
            /// <summary>
            /// 放送形態
            /// </summary>
            public BroadcastingType BroadcastingType { get; set; }

            /// <summary>
            /// サービスID
            /// </summary>
            public ushort ServiceId { get; set; }

            /// <summary>
            /// イベントID
            /// </summary>
            public ushort EventId { get; set; }
        }

        /// <summary>
        /// Groups the content ID, resume flag and play type needed to start file playback, passed
        /// around by value.
        /// </summary>
        public struct StartFilePlayParameter
        {
            /// <summary>
            /// コンテンツID
            /// </summary>
            public uint ContentId { get; set; }

            /// <summary>
            /// レジューム再生指定
            /// </summary>
            public bool ResumePlay { get; set; }

            /// <summary>
            /// 再生モード
            /// </summary>
            public PlayType PlayType { get; set; }
        }

        /// <summary>
        /// Holds the IEPG request path. A default instance has a null Path.
        /// </summary>
        public struct IEPGReservationParameter
        {
            /// <summary>
            /// IEPGのHTTPリクエストURL(パス記載)
            /// </summary>
            public string Path{ get; set; }
        }
        #endregion
    }

    #endregion
}
