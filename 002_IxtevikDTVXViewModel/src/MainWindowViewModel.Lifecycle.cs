/*
 * Coordinates the main window's life cycle around the SDK: starting and stopping it on the UI
 * thread, deciding whether the app may finish, shutting down or moving to the task tray, and
 * starting preview or playback in the current tab. SDK and tab work runs under the shared
 * s_syncModel lock. GoToTaskTray and MainWindowViewModel_RequestClose cooperate through
 * m_isGoingToTaskTray, and OnDoWork sets the flag that ShutDownApplication passes to the view.
 * Persistent values such as the window mode, the launched-without-SDK flag and the nearest
 * reservation start time are kept in the ViewModelSettingInfo DB record.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.DB;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.Tracer;
using Ixtevik.WebSocket;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// メインウィンドウの ViewModel: SDK の起動・停止、アプリの終了とタスクトレイ、
    /// タブでの視聴・録画・再生の開始、起動時の確認
    /// </summary>
    public partial class MainWindowViewModel
    {
        /// <summary>Initialize で SDK を起動したときのパラメータ (再起動で使う)</summary>
        private InitParameter m_initParameter;

        /// <summary>終了時に録画情報管理ツールを起動するか</summary>
        private bool m_isLaunchRecordManageToolAtExit = false;

        /// <summary>GoToTaskTray がタスクトレイに入るよう View に知らせている間 true</summary>
        private bool m_isGoingToTaskTray;

        #region SDK の起動・停止

        /// <summary>
        /// SDK を起動する。起動済みなら EDTV_ALREADY_INITIALIZED (チューナーレスで起動していれば、指定により起動し直す)、
        /// 起動を始めたら EDTV_SUCCESS (画面は初期化完了の後)
        /// </summary>
        /// <param name="isOfflineStart">本体に接続できないまま (オフラインで) 起動する</param>
        /// <param name="wifiRouterSetting">接続するルーターの設定 (null: 前回のまま)</param>
        /// <param name="isShowMessageSdkInitializing">起動中のメッセージを出すか</param>
        /// <param name="isShowMessageWifiSetupFail">無線の設定に失敗したときのメッセージを出すか</param>
        /// <param name="isReactivateAtTunerlessMode">チューナーレスで起動していたら起動し直すか</param>
        public int SDKActivate(bool isOfflineStart, WifiRouterSetting wifiRouterSetting, bool isShowMessageSdkInitializing, bool isShowMessageWifiSetupFail, bool isReactivateAtTunerlessMode)
        {
            AppTrace.Debug("Enter SDKActivate: isOfflineStart=" + isOfflineStart + ", isShowMessageSdkInitializing=" + isShowMessageSdkInitializing
                + ", isShowMessageWifiSetupFail=" + isShowMessageWifiSetupFail + ", isReactivateAtTunerlessMode=" + isReactivateAtTunerlessMode, CATEGORY);

            ResetSdkInactivateTimer();
            // When a previous start exists, initParameter is the same object as m_initParameter,
            // so a new router setting is written into it and kept for later restarts; a null
            // setting leaves the earlier one in place.
            InitParameter initParameter = m_initParameter ?? new InitParameter();
            if (wifiRouterSetting != null)
            {
                initParameter.WifiRouterSetting = wifiRouterSetting;
            }
            lock (s_syncModel)
            {
                // 無線設定の失敗メッセージを出さない起動では、出したものとして扱う
                m_isShowWifiSetupErrorMessage = !isShowMessageWifiSetupFail;
                // Both flags are set under the model lock before the SDK start begins.
                m_isShowDialogOfflineModeInitializingSDK = isOfflineStart;
            }

            // Dispatcher.Invoke is synchronous, so this call waits for SDKActivateCore to finish
            // on the UI thread; the boxed int result is unboxed here.
            int result = (int)InvokeOnUIThread(new SDKActivateDelegate(SDKActivateCore), initParameter, isShowMessageSdkInitializing, isReactivateAtTunerlessMode);
            AppTrace.Debug("Exit SDKActivate: result=" + result, CATEGORY);
            return result;
        }

        /// <summary>
        /// Runs entirely under the model lock. Worked cases: already initialized with
        /// isReactivateAtTunerlessMode false gives EDTV_ALREADY_INITIALIZED; already initialized,
        /// reactivation requested and IsTunerlessMode true gives Inactivate followed by Activate;
        /// not initialized always goes straight to Activate.
        /// </summary>
        private int SDKActivateCore(InitParameter initParameter, bool isShowMessageSdkInitializing, bool isReactivateAtTunerlessMode)
        {
            LayerManager layerManager = LayerManager.GetInstance();
            lock (s_syncModel)
            {
                if (layerManager.IsSdkInitialized)
                {
                    // 起動済み: 呼び出し元はすぐ画面を出す
                    if (!(isReactivateAtTunerlessMode && IsTunerlessMode))
                    {
                        return PixResult.EDTV_ALREADY_INITIALIZED;
                    }
                    // The running SDK must be inactivated before Activate can start it again. If
                    // that fails, its error is returned and no new start is attempted.
                    int errInactivate = layerManager.Inactivate();
                    if (!PixResult.IsSuccess(errInactivate))
                    {
                        AppTrace.Debug("SDKActivate: errInactivate=" + errInactivate, CATEGORY);
                        return errInactivate;
                    }
                }

                // 起動を始めた (EDTV_SUCCESS): 画面は初期化完了 (InitializeComplete) の後に出す
                int result = layerManager.Activate(initParameter);
                // The startup notice is shown only when Activate succeeded and the caller asked
                // for it; a failed start shows nothing here.
                if (PixResult.IsSuccess(result) && isShowMessageSdkInitializing)
                {
                    // チューナーの起動に時間がかかる場合があるのでその旨を表示する
                    DialogViewModel dialogViewModel = CreateDialog(MessageID.MSG14_06, DialogType.None_TextCenter, null);
                    if (dialogViewModel != null)
                    {
                        dialogViewModel.IsChild = false;
                        dialogViewModel.ShowMessageAsync(null);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// SDK 破棄タイマーから呼ばれる
        /// </summary>
        private void SDKInactivate(object state)
        {
            // Called by the timer; the timer is reset first, then the public overload runs with
            // false, so a busy SDK is left running without any dialog.
            ResetSdkInactivateTimer();
            SDKInactivate(false);
        }

        /// <summary>
        /// 視聴・再生を終えて SDK を止める。録画中・予約録画の準備中は止めない
        /// </summary>
        /// <param name="isShowCloseInform">止められないとき、その旨を知らせるか</param>
        public int SDKInactivate(bool isShowCloseInform)
        {
            AppTrace.Debug("Enter SDKInactivate: isShowCloseInform=" + isShowCloseInform, CATEGORY);
            bool isBusy;
            lock (s_syncModel)
            {
                // An SDK that is not running gives STATE_NOT_ACTIVATED before any tab is checked.
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    return AppResult.STATE_NOT_ACTIVATED;
                }
                // Any tab that is recording, or preparing a live or background reserved recording,
                // keeps the SDK running. The check runs under the lock, but the dialog below is
                // shown after the lock is released.
                isBusy = TabViewModels.Any(tab => tab.IsRecording ||
                    tab.TabViewModelState == TabViewModel.State.PrepareLiveReserveRecordState ||
                    tab.TabViewModelState == TabViewModel.State.PrepareBackgroundReserveRecordState);
            }
            if (isBusy)
            {
                AppTrace.Debug("SDKInactivate: recording, not inactivated", CATEGORY);
                if (isShowCloseInform)
                {
                    DialogViewModel dialog = CreateDialog(MessageID.MSG02_02, DialogType.Close);
                    if (dialog != null)
                    {
                        dialog.ShowMessageAsync();
                    }
                }
                return PixEnum.APL_ERR_INVALID_STATE;
            }
            // false means players are finished normally, not forced; the SDK is stopped on the UI
            // thread and the call waits for it.
            int result = (int)InvokeOnUIThread(new SDKInActivateDelegate(SDKInactivateCore), false);
            AppTrace.Debug("Exit SDKInactivate: result=" + result, CATEGORY);
            return result;
        }

        /// <summary>
        /// SDK を破棄する (録画中でも止める: 接続先を変えて起動し直す前)
        /// </summary>
        public void SDKDispose()
        {
            AppTrace.Debug("Enter SDKDispose", CATEGORY);
            ResetSdkInactivateTimer();
            // Unlike SDKInactivate, there is no busy check: players are finished with force, even
            // while recording. The int from SDKInactivateCore is discarded.
            InvokeOnUIThread(new SDKDisposeDelegate(() => SDKInactivateCore(true)));
            AppTrace.Debug("Exit SDKDispose", CATEGORY);
        }

        /// <summary>
        /// Each tab's players are finished before the SDK is inactivated. A tab that fails is only
        /// traced and the loop goes on, so the returned value is Inactivate's result alone.
        /// </summary>
        private int SDKInactivateCore(bool isForceInactivate)
        {
            lock (s_syncModel)
            {
                foreach (TabViewModel tab in TabViewModels)
                {
                    int errFinish = tab.FinishPlayers(isForceInactivate);
                    if (!PixResult.IsSuccess(errFinish))
                    {
                        AppTrace.Debug("SDKInactivate: TabId=" + tab.TabId + ", errFinishPlayers=" + errFinish, CATEGORY);
                    }
                }
                return LayerManager.GetInstance().Inactivate();
            }
        }

        /// <summary>
        /// UI スレッドで呼ぶ (アプリが無い、または UI スレッドならそのまま)
        /// </summary>
        private static object InvokeOnUIThread(Delegate method, params object[] args)
        {
            Application application = Application.Current;
            // With no WPF Application, or when already on the dispatcher thread, the delegate is
            // called directly; otherwise Dispatcher.Invoke marshals it and blocks until it
            // returns. DynamicInvoke wraps exceptions thrown by the method in
            // TargetInvocationException.
            if (application == null || application.Dispatcher.CheckAccess())
            {
                return method.DynamicInvoke(args);
            }
            return application.Dispatcher.Invoke(method, args);
        }

        #endregion

        #region 終了・タスクトレイ

        /// <summary>
        /// 終了してよいかを、ダイアログを出さずに確かめる
        /// </summary>
        /// <param name="messageId">終了できない理由のメッセージ (終了できるとき NONE)</param>
        public bool CanFinishApplication(out MessageID messageId)
        {
            TabViewModel dmsRecordingTab;
            FinishBlockReasonTypes blockReason = CanFinishTabViewModels(out dmsRecordingTab);

            // DateTime.MaxValue means no reservation and is skipped. The test is difference <=
            // limit, so a reservation whose start time has already passed gives a negative
            // difference and also blocks.
            DateTime nearestReservationStartTime = GetNearestReservationStartTime();
            if (nearestReservationStartTime != DateTime.MaxValue &&
                (nearestReservationStartTime - DateTime.Now).TotalMinutes <= FINISH_APP_BLOCK_BEFORE_RESERVATION_MINUTE)
            {
                blockReason |= FinishBlockReasonTypes.Reservation;
            }

            // Only the Recording, DmsRecording and Reservation flags block here; other flags from
            // CanFinishTabViewModels do not. The checks are ordered, so only the first reason
            // found is reported in messageId.
            if (blockReason.HasFlag(FinishBlockReasonTypes.Recording) ||
                blockReason.HasFlag(FinishBlockReasonTypes.DmsRecording) ||
                blockReason.HasFlag(FinishBlockReasonTypes.Reservation))
            {
                messageId = MessageID.MSG02_02;
                return false;
            }
            if (IsWriterActive && LayerManager.GetInstance().IWriter.IsWriting)
            {
                messageId = MessageID.MSG02_03;
                return false;
            }
            // An edit in progress blocks finishing only when the app is not in edit application
            // mode.
            if (m_applicationMode != ApplicationMode.EditApplicationMode && IsEditing)
            {
                messageId = MessageID.MSG02_06;
                return false;
            }
            messageId = MessageID.NONE;
            return true;
        }

        /// <summary>
        /// 閉じる要求 (閉じるボタン): 編集アプリは終了してよければ終える。
        /// テレビアプリはタスクトレイに入る (ウィンドウは View が隠す): 視聴・再生を止め、しばらく後に SDK を止める
        /// </summary>
        private void MainWindowViewModel_RequestClose(object sender, EventArgs e)
        {
            AppTrace.Debug("Enter MainWindowViewModel_RequestClose: m_isGoingToTaskTray=" + m_isGoingToTaskTray, CATEGORY);
            // Outside edit application mode, the close button never finishes the app; it only
            // suspends viewing and closes the window.
            if (m_applicationMode != ApplicationMode.EditApplicationMode)
            {
                // GoToTaskTray から閉じられたときは、その中で止める
                if (!m_isGoingToTaskTray)
                {
                    SuspendViewing();
                    OnCloseWindow();
                }
                return;
            }
            // In edit application mode the app finishes only when the CanFinishApplication(false)
            // overload allows it; otherwise the request is dropped and the window stays.
            if (!CanFinishApplication(false))
            {
                AppTrace.Debug("MainWindowViewModel_RequestClose: blocked, BlockReasonMessageID=" + BlockReasonMessageID, CATEGORY);
                return;
            }
            ShutDownApplication(false);
        }

        /// <summary>
        /// アプリを終える: ダイアログを閉じ、タブと SDK を終えて、View に終了を知らせる
        /// </summary>
        /// <param name="isSkipSDKMessage">SDK は解放済みなので、SDK の後始末をしない</param>
        public void ShutDownApplication(bool isSkipSDKMessage)
        {
            AppTrace.Debug("Enter ShutDownApplication: isSkipSDKMessage=" + isSkipSDKMessage, CATEGORY);
            CloseAllDialog();
            // True means the SDK is already gone, so only the timers and server are stopped and
            // each tab is removed directly; false leaves the full teardown to
            // FinishApplication(true).
            if (isSkipSDKMessage)
            {
                StopVariousTasks();
                foreach (TabViewModel tab in TabViewModels)
                {
                    RemoveTabViewModel(tab, true);
                }
            }
            else
            {
                FinishApplication(true);
            }

            ShowWindowChangedEventArgs args = new ShowWindowChangedEventArgs();
            args.WindowMode = ShowWindowChangedEventArgs.ShowWindowMode.FinishApp;
            // Carries the flag that OnDoWork sets when the DB check fails, so the view can start
            // the record management tool as the app exits.
            args.LaunchRecordManageTool = m_isLaunchRecordManageToolAtExit;
            OnShowWindowChanged(args);
            AppTrace.Debug("Exit ShutDownApplication", CATEGORY);
        }

        /// <summary>
        /// 終了の前に、周期的に動く処理を止める
        /// </summary>
        private void StopVariousTasks()
        {
            AppTrace.Debug("Enter StopVariousTasks", CATEGORY);
            ResetSdkInactivateTimer();
            DeleteStartBackgroundTaskTimer();
            // The service-appeared timer is disposed and cleared under the model lock, so other
            // code holding the lock never sees a disposed timer.
            lock (s_syncModel)
            {
                if (m_serviceAppearedTimer != null)
                {
                    m_serviceAppearedTimer.Dispose();
                    m_serviceAppearedTimer = null;
                }
            }
            if (m_server != null)
            {
                m_server.Stop();
            }
            AppTrace.Debug("Exit StopVariousTasks", CATEGORY);
        }

        /// <summary>
        /// ウィンドウを閉じてタスクトレイに入る: 視聴・再生を止め、録画がなければしばらく後に SDK を止める
        /// </summary>
        /// <param name="isSdkInactivate">SDK を止めるか (オフラインでは止める SDK がない)</param>
        public void GoToTaskTray(bool isSdkInactivate = true)
        {
            AppTrace.Debug("Enter GoToTaskTray: isSdkInactivate=" + isSdkInactivate, CATEGORY);
            // Viewing is suspended here, before the view is told, which is why the close request
            // raised during OnShowWindowChanged must not suspend it again.
            SuspendViewing();
            ShowWindowChangedEventArgs args = new ShowWindowChangedEventArgs();
            args.WindowMode = ShowWindowChangedEventArgs.ShowWindowMode.TaskTray;
            // View はウィンドウを閉じる (CloseCommand): その閉じる要求では止めない
            m_isGoingToTaskTray = true;
            // The flag covers only the synchronous event call, and finally clears it even if a
            // handler throws; a close request arriving later is then handled normally again.
            try
            {
                OnShowWindowChanged(args);
            }
            finally
            {
                m_isGoingToTaskTray = false;
            }
            if (isSdkInactivate)
            {
                // The SDK stop starts only after the view has handled the tray event; offline
                // callers pass false.
                SDKInactivateStart(true);
            }
            AppTrace.Debug("Exit GoToTaskTray", CATEGORY);
        }

        /// <summary>
        /// タブの視聴を止め、再生を中断する (タスクトレイに入るとき)
        /// </summary>
        private void SuspendViewing()
        {
            lock (s_syncModel)
            {
                foreach (TabViewModel tab in TabViewModels)
                {
                    // A tab can be both playing and previewing, so both checks run for each tab.
                    // Only the preview branch raises the tab's state-changed notice itself.
                    if (tab.IsPlaying)
                    {
                        tab.SuspendPlay();
                    }
                    if (tab.IsPreview)
                    {
                        tab.ViewRecPlayViewModel.StopPreview();
                        tab.NotifyTabViewModelStateChanged();
                    }
                }
            }
        }

        #endregion

        #region タブでの視聴・録画・再生

        /// <summary>
        /// 録画用の新しいタブを作る (映像は今のタブのビデオウィンドウに出す)
        /// </summary>
        private int PresentationNewTab(out TabViewModel tabViewModel, out IntPtr hViewerWindowHandle)
        {
            // The new tab shares the current tab's video window handle. If there is no current tab
            // or the handle is zero, tabViewModel is null and SLC_CREATEWINDOW_NG is returned
            // before anything is added.
            hViewerWindowHandle = TabViewModel != null ? TabViewModel.ScreenViewModel.VideoWindowHandle : IntPtr.Zero;
            if (hViewerWindowHandle == IntPtr.Zero)
            {
                tabViewModel = null;
                return (int)ModelError.SLC_CREATEWINDOW_NG;
            }
            tabViewModel = new TabViewModel(this, m_applicationMode);
            tabViewModel.ScreenViewModel.VideoWindowHandle = hViewerWindowHandle;
            lock (s_syncModel)
            {
                m_tabViewModels.Add(tabViewModel);
                AppTrace.Debug("PresentationNewTab: m_tabViewModels.Add, Count=" + m_tabViewModels.Count, CATEGORY);
            }
            // The list-changed notice is raised after the lock is released.
            NotifyTabViewModelListChanged();
            return (int)ModelError.ALL_SUCCEEDED;
        }

        /// <summary>
        /// 今のタブでチャンネルを視聴する
        /// </summary>
        public int StartPreview(uint channelServiceId, HowToSkipChannelAtServiceSuspend howToSkipChannelAtServiceSuspend)
        {
            TabViewModel tab = TabViewModel;
            if (tab == null)
            {
                // Each StartPreview and StartPlay overload returns SLC_OTHER_ERR when there is no
                // current tab.
                return (int)ModelError.SLC_OTHER_ERR;
            }
            return tab.StartPreview(channelServiceId, howToSkipChannelAtServiceSuspend);
        }

        /// <summary>
        /// 今のタブで視聴する。サービスの指定がなく放送波だけが変わるときは、その放送波で最後に見たチャンネル
        /// </summary>
        public int StartPreview(uint channelServiceId, HowToSkipChannelAtServiceSuspend howToSkipChannelAtServiceSuspend,
            bool isAssignedServiceId, BroadcastingType changeBroadcastingType)
        {
            TabViewModel tab = TabViewModel;
            if (tab == null)
            {
                return (int)ModelError.SLC_OTHER_ERR;
            }
            // Example: isAssignedServiceId false and a type other than Other replaces
            // channelServiceId with the tab's last channel of that type. If GetLastChannel
            // succeeds but gives null, SLC_LASTVIEW_CH_INVALID is returned. With no
            // ViewRecPlayViewModel, the passed id is used unchanged.
            if (!isAssignedServiceId && changeBroadcastingType != BroadcastingType.Other && tab.ViewRecPlayViewModel != null)
            {
                ChannelInfo lastChannel;
                int result = tab.ViewRecPlayViewModel.GetLastChannel(changeBroadcastingType, out lastChannel);
                if (!PixResult.IsSuccess(result) || lastChannel == null)
                {
                    AppTrace.Debug("StartPreview: GetLastChannel=" + result + ", broadcastingType=" + changeBroadcastingType, CATEGORY);
                    return PixResult.IsSuccess(result) ? (int)ModelError.SLC_LASTVIEW_CH_INVALID : result;
                }
                channelServiceId = lastChannel.ChannelServiceId;
            }
            return StartPreview(channelServiceId, howToSkipChannelAtServiceSuspend);
        }

        /// <summary>
        /// 今のタブで録画番組を再生する
        /// </summary>
        public int StartPlay(uint contentId, bool resumePlay, PlayType playType)
        {
            // The defaults are: intervals list created, the tab's own video window (IntPtr.Zero),
            // and playback not paused.
            return StartPlay(contentId, resumePlay, playType, true);
        }

        public int StartPlay(uint contentId, bool resumePlay, PlayType playType, bool isCreateIntervalsList)
        {
            return StartPlay(contentId, resumePlay, playType, isCreateIntervalsList, IntPtr.Zero, false);
        }

        /// <param name="videoWindowHandle">映像を出すウィンドウ (IntPtr.Zero: タブのまま)</param>
        /// <param name="isPause">ポーズしたまま始める</param>
        public int StartPlay(uint contentId, bool resumePlay, PlayType playType, bool isCreateIntervalsList, IntPtr videoWindowHandle, bool isPause)
        {
            TabViewModel tab = TabViewModel;
            if (tab == null)
            {
                return (int)ModelError.SLC_OTHER_ERR;
            }
            return tab.StartPlay(contentId, resumePlay, playType, isCreateIntervalsList, videoWindowHandle, isPause);
        }

        /// <summary>
        /// 再生を終えて録画番組一覧を出す
        /// </summary>
        internal void ShowContentsListWindow()
        {
            ShowWindowChangedEventArgs args = new ShowWindowChangedEventArgs();
            args.WindowMode = ShowWindowChangedEventArgs.ShowWindowMode.ContentsList;
            OnShowWindowChanged(args);
        }

        /// <summary>
        /// 配信用の録画ができるか (配信が有効で、配信録画中のタブがない)
        /// </summary>
        public bool CanDmsRecord()
        {
            if (!IsPxDMSEnable)
            {
                return false;
            }
            // In main application mode this is always false. Otherwise only one tab may DMS-record
            // at a time.
            return !TabViewModels.Any(tab => tab.IsDMSRecording);
        }

        /// <summary>配信 (メディアサーバ) が有効な起動か (Initialize と同じ: メイン以外)</summary>
        private bool IsPxDMSEnable
        {
            get { return m_applicationMode != ApplicationMode.MainApplicationMode; }
        }

        /// <summary>
        /// 放送波とサービスIDからチャンネルサービスIDを求める
        /// </summary>
        private int GetChannelServiceId(BroadcastingType broadcastingType, ushort serviceId, out uint channelServiceId)
        {
            // uint.MaxValue is left in place on every failure path. A successful read with a null
            // list counts as an invalid channel, not a success.
            channelServiceId = uint.MaxValue;
            List<ChannelInfo> serviceList;
            int result = LayerManager.GetInstance().IProgram.GetServiceList(TabViewModel.ConvertBroadcastingTypeToBroadcastTypes(broadcastingType), out serviceList);
            if (!PixResult.IsSuccess(result) || serviceList == null)
            {
                return PixResult.IsSuccess(result) ? (int)ModelError.SLC_DTVMODE_CH_INVALID : result;
            }
            // The first channel whose ServiceId matches is used.
            ChannelInfo channel = serviceList.Find(c => c.ServiceId == serviceId);
            if (channel == null)
            {
                return (int)ModelError.SLC_DTVMODE_CH_INVALID;
            }
            channelServiceId = channel.ChannelServiceId;
            return (int)ModelError.ALL_SUCCEEDED;
        }

        /// <summary>
        /// 番組の録画をいつ止めるか: 放送中の番組ならその終わり、次の番組ならその終わり、それ以外は止めない
        /// </summary>
        private int GetRecordOffTiming(BroadcastingType broadcastingType, ushort serviceId, ushort eventId, out RecOffTimerType recOffTimerType)
        {
            // Example: a program from 20:00 to 21:00 at 20:30 gives EndOfEvent. At 19:30, if the
            // current program runs from 19:00 to 20:00 (ending exactly at the program's start), it
            // gives EndOfNextEvent. A 22:00 program stays UnLimited. A failed lookup of the
            // current program is not an error.
            recOffTimerType = RecOffTimerType.UnLimited;
            IProgram program = LayerManager.GetInstance().IProgram;
            BroadcastTypes broadcastTypes = TabViewModel.ConvertBroadcastingTypeToBroadcastTypes(broadcastingType);
            ProgramInfo programInfo;
            int result = program.GetProgramInfo(broadcastTypes, serviceId, eventId, out programInfo);
            if (!PixResult.IsSuccess(result) || programInfo == null)
            {
                return PixResult.IsSuccess(result) ? PixEnum.APL_ERR_NOT_FOUND : result;
            }
            DateTime now = DateTime.Now;
            if (programInfo.StartTime <= now && now < programInfo.StartTime + programInfo.Duration)
            {
                recOffTimerType = RecOffTimerType.EndOfEvent;
                return PixResult.EDTV_SUCCESS;
            }
            ProgramInfo currentProgram;
            result = program.GetProgramInfoIncludingTime(now, broadcastTypes, serviceId, out currentProgram);
            if (PixResult.IsSuccess(result) && currentProgram != null &&
                currentProgram.StartTime + currentProgram.Duration == programInfo.StartTime)
            {
                recOffTimerType = RecOffTimerType.EndOfNextEvent;
            }
            return PixResult.EDTV_SUCCESS;
        }

        /// <summary>
        /// ダイジェスト再生の長さ (設定の長さに応じた、録画の長さの割合)
        /// </summary>
        private TimeSpan GetDigestTime(TimeSpan duration)
        {
            double rate;
            // Example: a 60-minute recording at Longish (1/3) gives 1200 s. Any setting not listed
            // uses 1/10. Floor drops fractions, so 100 s at 1/3 (33.33 s) gives 33 s.
            switch (LayerManager.GetInstance().IAppSetting.DigestPlaySetting)
            {
                case DigestPlaySetting.Long: rate = 1.0 / 2; break;
                case DigestPlaySetting.Longish: rate = 1.0 / 3; break;
                case DigestPlaySetting.Shortish: rate = 1.0 / 5; break;
                default: rate = 1.0 / 10; break;
            }
            return TimeSpan.FromSeconds(Math.Floor(duration.TotalSeconds * rate));
        }

        #endregion

        #region 予約・メッセージ

        /// <summary>
        /// 直近の予約の開始時刻 (予約がなければ DateTime.MaxValue)。SDK が止まっていれば止める前に控えた時刻
        /// </summary>
        public DateTime GetNearestReservationStartTime()
        {
            LayerManager layerManager = LayerManager.GetInstance();
            // A running SDK is asked directly, and no reservation gives MaxValue. Otherwise the DB
            // value is used, and a failed read or a non-DateTime value also gives MaxValue.
            if (layerManager.IsSdkInitialized && layerManager.IReserve != null)
            {
                ReservationInfoEx nearest = layerManager.IReserve.GetNearestReservation();
                return nearest == null ? DateTime.MaxValue : nearest.StartTime;
            }
            object[] values = new object[1];
            int result = DBManager.GetInstance().GetValue(DBInfo.ViewModelSettingInfo, 0, Record.NearestReservationStartTime, ref values);
            if (PixResult.IsSuccess(result) && values[0] is DateTime)
            {
                return (DateTime)values[0];
            }
            return DateTime.MaxValue;
        }

        /// <summary>未読のメールがあるか</summary>
        private bool IsExistUnreadMail()
        {
            // Performs the same receiver-message check as IsExitUnreadReceiverMessage.
            return HasUnreadReceiverMessage();
        }

        /// <summary>未読の受信機メッセージがあるか</summary>
        private bool IsExitUnreadReceiverMessage()
        {
            return HasUnreadReceiverMessage();
        }

        private bool HasUnreadReceiverMessage()
        {
            LayerManager layerManager = LayerManager.GetInstance();
            // Without a running SDK or the ARIB interface, this reports no unread messages rather
            // than an error; a failed or null list does the same.
            if (!layerManager.IsSdkInitialized || layerManager.IArib == null)
            {
                return false;
            }
            List<ReceiverMessage> messages;
            int result = layerManager.IArib.GetMessageList(out messages);
            return PixResult.IsSuccess(result) && messages != null && messages.Any(m => !m.HasRead);
        }

        /// <summary>
        /// 配信 (メディアサーバ) が有効なとき、その設定ツールを起動するかを尋ねる
        /// </summary>
        private void ShowConfirmPxDMSConfigDialog()
        {
            if (!IsPxDMSEnable)
            {
                return;
            }
            // Asked only when DMS is enabled, with Yes as the default button. The config tool
            // opens only when the close args report IsOKCancel.
            DialogViewModel dialog = CreateDialog(MessageID.MSG01_47, DialogType.YesNo);
            if (dialog != null)
            {
                dialog.SetDefaultButton(DefaultButton.Yes);
                dialog.ShowMessageAsync(new EventHandler((sender, e) =>
                {
                    DialogEventArgs args = e as DialogEventArgs;
                    if (args != null && args.IsOKCancel)
                    {
                        DMSPreferViewModel.GetInstance().OnConfigCommand();
                    }
                }));
            }
        }

        /// <summary>
        /// 新しく見つかったチャンネル (ダイアログの UserInfo) をお気に入りに加えるかの答え
        /// </summary>
        private void DialogHandler_AddFavoriteChannel(object sender, EventArgs e)
        {
            DialogEventArgs args = e as DialogEventArgs;
            DialogViewModel dialog = sender as DialogViewModel;
            // Any answer other than OK, or a dialog with no UserInfo, leaves favorites untouched.
            if (args == null || !args.IsOKCancel || dialog == null || dialog.UserInfo == null)
            {
                return;
            }
            lock (s_syncModel)
            {
                IAppSetting appSetting = LayerManager.GetInstance().IAppSetting;
                if (appSetting == null)
                {
                    return;
                }
                // The current favorites (null becomes empty) are copied, non-ChannelInfo items in
                // UserInfo are skipped, and channels already present by ChannelServiceId are not
                // added twice. Example: favorites {A} plus UserInfo {A, B} gives {A, B}, and the
                // whole list is written back in one assignment.
                List<ChannelInfo> favorites = new List<ChannelInfo>(appSetting.FavoriteChannelList ?? new List<ChannelInfo>());
                foreach (ChannelInfo channel in dialog.UserInfo.OfType<ChannelInfo>())
                {
                    if (!favorites.Exists(c => c.ChannelServiceId == channel.ChannelServiceId))
                    {
                        favorites.Add(channel);
                    }
                }
                appSetting.FavoriteChannelList = favorites;
            }
            // The count traced is UserInfo.Length, which includes duplicates and skipped items.
            AppTrace.Debug("DialogHandler_AddFavoriteChannel: added " + dialog.UserInfo.Length, CATEGORY);
        }

        #endregion

        #region 起動時・接続の確認

        /// <summary>SDK なしで起動したか (DB)</summary>
        private int GetIsLaunchedWithoutSDK(out bool isLaunchedWithoutSDK)
        {
            object[] values = new object[1];
            int result = DBManager.GetInstance().GetValue(DBInfo.ViewModelSettingInfo, 0, Record.IsLaunchedWithoutSDK, ref values);
            // The flag is true only for a successful read of a stored bool true; the raw DB result
            // is still returned so callers can tell a read error apart.
            isLaunchedWithoutSDK = PixResult.IsSuccess(result) && values[0] is bool && (bool)values[0];
            return result;
        }

        /// <summary>SDK なしで起動したかを DB に残す</summary>
        private int SetIsLaunchedWithoutSDK(bool isLaunchedWithoutSDK)
        {
            return DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.IsLaunchedWithoutSDK, new object[] { isLaunchedWithoutSDK });
        }

        /// <summary>
        /// 起動時にバックグラウンドで、設定 DB がバックアップ後に失われていないかを確かめる。
        /// 失われていれば知らせ、終了時に録画情報管理ツールを起動する
        /// </summary>
        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            bool verified = VerifyDBBackupTime();
            // In a BackgroundWorker, e.Result is handed to the RunWorkerCompleted handler. A
            // failed check also sets the flag that ShutDownApplication passes on at exit.
            e.Result = verified;
            if (!verified)
            {
                m_isLaunchRecordManageToolAtExit = true;
                DialogViewModel dialog = CreateDialog(MessageID.MSG01_17, DialogType.Close);
                if (dialog != null)
                {
                    dialog.IsChild = false;
                    dialog.ShowMessageAsync();
                }
            }
        }

        /// <summary>
        /// 本体が見つからない (オフライン) の知らせが閉じられた: 視聴をやめてオフラインの表示にする
        /// </summary>
        private void DetectOfflineCallback(object sender, EventArgs e)
        {
            lock (s_syncModel)
            {
                foreach (TabViewModel tab in TabViewModels)
                {
                    // Players are finished without force; the IsOfflineMode notice is raised after
                    // the lock is released.
                    tab.FinishPlayers(false);
                }
            }
            OnPropertyChanged("IsOfflineMode");
        }

        /// <summary>
        /// 本体が戻ったときの知らせが閉じられた: 開いている録画番組一覧を読み直す
        /// </summary>
        private void RecContentsReloadCallback(object sender, EventArgs e)
        {
            IDtvControl dtvControl = DTVAccess.DtvControl;
            // With no control or no window control, nothing is reloaded. Closing and reopening
            // RecList is what reloads it; errors from both calls are ignored.
            if (dtvControl == null || dtvControl.IWindowControl == null)
            {
                return;
            }
            string param;
            string errorInfo;
            dtvControl.IWindowControl.CloseWindow(Ixtevik.WebSocket.Data.WindowType.RecList, out errorInfo);
            dtvControl.IWindowControl.ShowWindow(Ixtevik.WebSocket.Data.WindowType.RecList, out param, true);
        }

        #endregion

        #region 画面の種類・設定画面

        /// <summary>利用者の選んだ画面の種類 (DB の LastWidnowMode に置く)</summary>
        public enum WindowMode
        {
            /// <summary>マウス用画面</summary>
            MOUSE_MODE,
            /// <summary>リモコン用画面</summary>
            REMOCON_MODE,
        }

        /// <summary>
        /// 利用者の選んだ画面の種類を DB から読む (読めなければマウス用画面)
        /// </summary>
        public int GetWindowMode(out WindowMode windowMode)
        {
            // MOUSE_MODE is set before the read, so it is the result on every failure. A 0 result
            // with a missing or non-int value is reported as kProcFailed.
            windowMode = WindowMode.MOUSE_MODE;
            object[] value = new object[1];
            int result = DBManager.GetInstance().GetValue(DBInfo.ViewModelSettingInfo, 0, Record.LastWidnowMode, ref value);
            if (result != 0 || value == null || !(value[0] is int))
            {
                AppTrace.Error("GetWindowMode: result=" + result, CATEGORY);
                return result != 0 ? result : AppConst.kProcFailed;
            }
            windowMode = (WindowMode)(int)value[0];
            return result;
        }

        /// <summary>
        /// 利用者の選んだ画面の種類を DB に書く
        /// </summary>
        public int SetWindowMode(WindowMode windowMode)
        {
            // The mode is stored as its int value, the same form GetWindowMode expects to read
            // back.
            int result = DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.LastWidnowMode, new object[] { (int)windowMode });
            AppTrace.Debug("SetWindowMode: windowMode=" + windowMode + ", result=" + result, CATEGORY);
            return result;
        }

        /// <summary>
        /// 表示中の設定画面を作り直す (オフラインから戻った時: この受信機で使えるページと、その設定を読み直す)
        /// </summary>
        public void NotifyResetPreferView()
        {
            // The rebuild is delegated entirely to the preference workspace view model.
            m_prefViewModel.ResetWorkspaces();
        }

        #endregion
    }
}
