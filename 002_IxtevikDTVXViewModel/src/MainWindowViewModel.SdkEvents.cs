/*
 * Reacts to events from the SDK event dispatcher, the window control and the settings DB, and
 * schedules or performs SDK inactivation for the main window view model. SDKInactivateStart
 * creates a one-shot timer that calls SDKInactivate, either at once or after
 * SDK_INACTIVATE_WAIT_TIME. Window close and SDK task-finish events both lead to it. The
 * initialization complete and error handlers close leftover startup dialogs under s_syncModel,
 * then either prepare main or editor mode or show an error dialog whose close handler shuts the
 * application down. The download and EMM handlers keep sets of IDs and raise property-change
 * notifications only when a set's membership changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Automation.Peers;
using System.Threading.Tasks;

using Ixtevik.Tracer;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X;
using Ixtevik.DTV_X.DB;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.WebSocket;
using data = Ixtevik.WebSocket.Data;
using Ixtevik.DTV_X.Config;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// MainWindowのViewModelクラス
    /// </summary>
    public partial class MainWindowViewModel : WorkspaceViewModel
    {
        #region Methods

        #region パブリック関数

        /// <summary>
        /// Replaces any pending inactivation timer with a new one-shot System.Threading.Timer whose
        /// callback is SDKInactivate, so SDKInactivate runs on a thread-pool thread rather than on
        /// the caller's thread. With isWaitInactivate true, the callback is delayed by
        /// SDK_INACTIVATE_WAIT_TIME; otherwise it is due at once. Each call creates the timer again
        /// with the full delay, so repeated calls keep pushing the inactivation later. While
        /// IsInitializeBlock is set, nothing is scheduled.
        /// </summary>
        public void SDKInactivateStart(bool isWaitInactivate)
        {
            Tracer.AppTrace.Debug("Enter SDKInactivateStart: IsSdkInitialized=" + LayerManager.GetInstance().IsSdkInitialized
                                    + ", isWaitInactivate=" + isWaitInactivate, "[VM:Boot]");

            // The IsInitializeBlock check and the replacement of m_timerSdkInactivate happen as
            // one step under s_syncModel, so concurrent callers cannot interleave between the
            // reset and the new assignment.
            lock(s_syncModel)
            {
                // Returning here leaves any timer that is already pending untouched, so a
                // previously scheduled inactivation can still fire.
                if (IsInitializeBlock)
                {
                    Tracer.AppTrace.Debug("SDKInactivateStart : SDK破棄タイマーの開始をブロック", "[VM:Boot]");
                    return;
                }

                // Runs while m_timerSdkInactivate still refers to the previous timer, before the
                // field is overwritten below.
                ResetSdkInactivateTimer();

                if (isWaitInactivate)
                {
                    // A period of Timeout.Infinite makes the timer fire only once, after the wait,
                    // with a null state argument.
                    m_timerSdkInactivate = new System.Threading.Timer(new System.Threading.TimerCallback(SDKInactivate), null, SDK_INACTIVATE_WAIT_TIME, Timeout.Infinite);
                }
                else
                {
                    // A due time of 0 queues the callback immediately, yet SDKInactivate still
                    // runs asynchronously, outside this method and outside its lock.
                    m_timerSdkInactivate = new System.Threading.Timer(new System.Threading.TimerCallback(SDKInactivate), null, 0, Timeout.Infinite);
                }
            }

            Tracer.AppTrace.Debug("Exit SDKInactivateStart: IsSdkInitialized=" + LayerManager.GetInstance().IsSdkInitialized
                                    + ", isWaitInactivate=" + isWaitInactivate, "[VM:Boot]");
        }
        #endregion

        #region SDK非アクティブ化

        /// <summary>
        /// Calls SDKInactivate(true) directly, without going through the timer, and passes its
        /// result code back unchanged. It is reached from the MSG01_14 branch of
        /// EventDispatcher_InitializeError when the board power status error flag is set.
        /// </summary>
        private int SDKRestartForBoardPowerStatusError()
        {
            Tracer.AppTrace.Debug("Enter SDKRestartForBoardPowerStatusError", "[VM:MainWindowViewModel]");

            int errSDKInactivate = this.SDKInactivate(true);

            Tracer.AppTrace.Debug("Exit SDKRestartForBoardPowerStatusError : SDKInactivateError = " + errSDKInactivate, "[VM:MainWindowViewModel]");

            return errSDKInactivate;
        }
        #endregion

        #region イベントハンドル

        /// <summary>
        /// In main application mode, when DtvControl exists, this first asks DtvControl to close
        /// every sub window (Subwindow_All). A false return is only traced with the result text and
        /// does not stop the close. SDK inactivation is then scheduled: with no delay in tunerless
        /// mode, and through the delayed timer otherwise.
        /// </summary>
        public void OnCloseWindow()
        {
            Tracer.AppTrace.Debug("Enter OnCloseWindow", "[VM:Event]");

            // The DtvControl null check guards the CloseWindow call. In any other application
            // mode, no sub windows are closed here.
            if( (m_applicationMode == ApplicationMode.MainApplicationMode) && (Ixtevik.WebSocket.DTVAccess.DtvControl != null) )
            {
                string pResult;
                bool isClosed = Ixtevik.WebSocket.DTVAccess.DtvControl.IWindowControl.CloseWindow(data.WindowType.Subwindow_All, out pResult);
                if (!isClosed)
                {
                    Tracer.AppTrace.Debug("[ERROR] OnCloseWindow, IDtvControl.CloseWindow returned " + pResult, "[VM:Event]");
                }
            }

            if(IsTunerlessMode)
            {
                SDKInactivateStart(false);
            }
            else
            {
                // 予約記録中に、DTV-Xが落ちないようにする
                SDKInactivateStart(true);
            }

            Tracer.AppTrace.Debug("Exit OnCloseWindow", "[VM:Event]");
        }
        #endregion
        #region イベント

        /// <summary>
        /// The handler expects args[0] to be a BroadcastTypes value and args[1] a bool, in that
        /// order; any other boxed type makes the cast throw InvalidCastException. The LNA setting
        /// is written only when the SDK is initialized and IsSaveLNAInfo() returns true. In any
        /// other case the event is dropped, not retried.
        /// </summary>
        private void EventDispatcher_ChangeExternalLNAState(object sender, ReadOnlyCollection<object> args)
        {
            Tracer.AppTrace.Debug("Enter EventDispatcher_ChangeExternalLNAState", "[VM:Event]");

            lock (s_syncModel)//SDK初期化中以外でも動作させるため先に実施
            {
                if (LayerManager.GetInstance().IsSdkInitialized == false)
                {
                    Tracer.AppTrace.Debug("Exit EventDispatcher_ChangeExternalLNAState : SDK isn't Initialized", "[VM:Event]");
                    return;
                }

                if (LayerManager.GetInstance().IsSaveLNAInfo() == false)
                {
                    Tracer.AppTrace.Debug("Exit EventDispatcher_ChangeExternalLNAState : IsSaveLNAInfo() = false", "[VM:Event]");
                    return;
                }

                // Both casts and the SetLna call stay inside the lock, so the setting write cannot
                // interleave with SDK inactivation paths that take s_syncModel.
                BroadcastTypes broadcastTypes = (BroadcastTypes)args[0];
                bool isOn = (bool)args[1];
                Tracer.AppTrace.Info("ChangeExternalLNAState : SetLNA broadcastTypes = " + broadcastTypes + " , isOn = " + isOn, "[VM:Event]");
                LayerManager.GetInstance().IAppSetting.SetLna(broadcastTypes, isOn);
            }

            Tracer.AppTrace.Debug("Exit EventDispatcher_ChangeExternalLNAState", "[VM:Event]");
        }

        /// <summary>
        /// SDKプロセスのタスクが空になったこと
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void EventDispatcher_SDKTaskFinish(object sender, ReadOnlyCollection<object> args)
        {
            Tracer.AppTrace.Debug("Enter EventDispatcher_SDKTaskFinish", "[VM:Event]");
            // Always uses the delayed path, so the SDK stays up for SDK_INACTIVATE_WAIT_TIME after
            // its task queue empties. Another task-finish event within that window schedules a
            // fresh timer with the full delay.
            SDKInactivateStart(true);
            Tracer.AppTrace.Debug("Exit EventDispatcher_SDKTaskFinish", "[VM:Event]");
        }

        /// <summary>
        /// SDK終了命令イベントが通知された
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void EventDispatcher_RequestFinishSDK(object sender, ReadOnlyCollection<object> args)
        {
            // Unlike the task-finish handler, this calls SDKInactivate(false) directly on the
            // raising thread. It uses no timer, takes no lock here and makes no IsInitializeBlock
            // check, and the returned code is discarded.
            SDKInactivate(false);
        }

        /// <summary>
        /// SDKプロセスのタスクが空になったこと。予約候補と予約中の予約をリスケる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void EventDispatcher_SDKTaskFinishForRescan(object sender, ReadOnlyCollection<object> args)
        {
            Tracer.AppTrace.Debug("Enter EventDispatcher_SDKTaskFinishForRescan", "[VM:Event]");

            // The tab state, IsMoving and IsSdkInitialized checks and the rescan call are done as
            // one step under s_syncModel relative to the other handlers that take it.
            lock(s_syncModel)
            {
                // 電波航法などでSDKのタスクが動かなくなると、
                // [ERROR][ViewModel: WaitNotRecording]----m_IsOpen = true へと遷移し、
                // ここからリスケが発生し、余計に遷移が進まなくなるので、
                // 画面遷移しているタイミングでの以下の制御を行う。

                if (this.TabViewModel != null)
                {
                    // 視聴画面からの遷移ではリスケを行わない
                    switch (this.TabViewModel.TabViewModelState)
                    {
                        // These are the states in which a viewing screen is shown. If the current
                        // tab is in any of them, the handler returns without rescanning. When
                        // TabViewModel is null, this check is skipped entirely.
                        case TabViewModel.State.PreviewStopState:
                        case TabViewModel.State.PreviewState:
                        case TabViewModel.State.FilePlayState:
                        case TabViewModel.State.LiveRecordState:
                        case TabViewModel.State.LiveReserveRecordState:
                        case TabViewModel.State.PrepareLiveReserveRecordState:
                        case TabViewModel.State.TimeShiftPreviewStopState:
                        case TabViewModel.State.TimeShiftPreviewState:
                        case TabViewModel.State.TimeShiftRecordState:
                        {
                            Tracer.AppTrace.Debug("視聴画面が表示されている", "[VM:Event]");
                            return;
                        }
                        // Any state not listed above falls through to the IsMoving check.
                        default:
                            break;
                    }
                }

                // アイコンビューの移動中はリスケを行わない
                if (this.IsMoving)
                {
                    Tracer.AppTrace.Debug("書き出し中", "[VM:Event]");
                    return;
                }

                // RescanSeriesReservation runs only when no tab is in a viewing state, no
                // icon-view move is in progress and the SDK is initialized. Otherwise this
                // notification is dropped, and nothing re-queues it.
                if (LayerManager.GetInstance().IsSdkInitialized)
                {
                    LayerManager.GetInstance().RescanSeriesReservation();
                }
            }

            Tracer.AppTrace.Debug("Exit EventDispatcher_SDKTaskFinishForRescan", "[VM:Event]");
        }
        #endregion

        #region 予約用起動

        /// <summary>
        /// 予約用起動を行う
        /// </summary>
        private void StartUpForReservation()
        {
            // Activates the SDK with offline start off, no Wi-Fi router setting and both startup
            // messages suppressed. On success it only traces. On failure, only result code 3
            // together with tunerless mode goes further: the nearest reservation is looked up and,
            // if it starts soon enough, a recommendation dialog is shown. Every failure path
            // returns right after.
            Tracer.AppTrace.Debug("Enter StartUpForReservation", "[VM:Boot]");

            int errSDKActivate = SDKActivate(
                isOfflineStart:false,
                wifiRouterSetting:null,
                isShowMessageSdkInitializing:false,
                isShowMessageWifiSetupFail:false,
                isReactivateAtTunerlessMode: false
                );
            if (errSDKActivate != PixResult.EDTV_SUCCESS)
            {
                Tracer.AppTrace.Debug("StartUpForReservation:errSDKActivate=" + errSDKActivate, "[VM:Boot]");

                // Any other failure code, or this code outside tunerless mode, returns at once
                // after the trace above.
                if ((errSDKActivate == 3)
                    && IsTunerlessMode)
                {
                    Ixtevik.DTV_X.Model.ReservationInfoEx nearReservation = null;
                    ChannelInfoforDialog info = null;
                    // Starting at TimeSpan.MaxValue keeps the time-window test below false
                    // whenever no reservation is found, in addition to the info null check.
                    TimeSpan timeTotal = TimeSpan.MaxValue;
                    MessageID recommendMessageID = MessageID.NONE;

                    // The reservation lookup and the metadata conversion run under s_syncModel,
                    // and only while the SDK is initialized. The dialog itself is created after
                    // the lock is released.
                    lock (s_syncModel)
                    {
                        if (!LayerManager.GetInstance().IsSdkInitialized)
                        {
                            Tracer.AppTrace.Debug("StartUpForReservation : SDK isn't initialized", CATEGORY);
                            return;
                        }

                        nearReservation = LayerManager.GetInstance().IReserve.GetNearestReservation();
                        if (nearReservation != null)
                        {
                            ContentMetadata cmd = m_subWindowViewModel.ReservationListViewModel.GetDetailInfofromReservationInfo(nearReservation);
                            info = new ChannelInfoforDialog();
                            info.BroadCastingType = cmd.BroadcastingType;
                            info.DigitalNumber = cmd.DigitalNumber;
                            info.BranchNumber = cmd.BranchNumber;
                            info.ServiceName = cmd.ServiceName;
                            info.ProgramStartTime = cmd.ReserveStartTime;
                            // The end time is derived as start plus duration. For example, a
                            // reservation starting at 20:00 with a 30-minute ReserveDuration gets
                            // ProgramEndTime 20:30.
                            info.ProgramEndTime = cmd.ReserveStartTime + cmd.ReserveDuration;
                            info.EventName = cmd.EventName;

                            // Measured from nearReservation.StartTime against local DateTime.Now,
                            // not from cmd.ReserveStartTime. A reservation that has already
                            // started gives a negative value.
                            timeTotal = nearReservation.StartTime - DateTime.Now;
                        }
                    }

                    // The dialog is shown only when the start is more than 65 and at most 305
                    // seconds away. Traced: 300 s ahead shows it, 305 s shows it, 65 s does not,
                    // 60 s does not, and 400 s does not. A negative remaining time never
                    // qualifies.
                    if ( (info != null) && (timeTotal.TotalSeconds <= 305) && (timeTotal.TotalSeconds > 65))
                    {
                        // While a move is running or the move window is shown, MSG07_13 is used
                        // instead of MSG07_11. Both get the same channel info and a Close-type
                        // dialog with no close handler.
                        if (IsMoving || IsShowMoveWindow)
                        {
                            recommendMessageID = MessageID.MSG07_13;
                        }
                        else
                        {
                            recommendMessageID = MessageID.MSG07_11;
                        }
                        DialogViewModel dvm = CreateDialog(recommendMessageID, DialogType.Close);
                        if (dvm != null)
                        {
                            dvm.SetChannelInfoforDialog(info);
                            dvm.ShowMessageAsync(null);
                        }
                    }
                }

                return;
            }

            Tracer.AppTrace.Debug("Exit StartUpForReservation", "[VM:Boot]");
        }
        #endregion
        #region ウインドウを開いたことのイベントハンドル

        /// <summary>
        /// Runs only in main application mode. The event arguments are ignored; IsSubWindowVisible
        /// is re-read from HaveOpenWindow each time the event fires, so it follows the window
        /// control's current state.
        /// </summary>
        private void WindowControl_IsVisibleChanged(object sender, ReadOnlyCollection<object> args)
        {
            // サブウインドウの表示ステータス
            // サブウインドウは一つだけなので、一つでも Open しているウインドウがあれば表示中
            if(m_applicationMode == ApplicationMode.MainApplicationMode)
            {
                IsSubWindowVisible = Ixtevik.WebSocket.DTVAccess.DtvControl.IWindowControl.HaveOpenWindow;
            }
        }
        #endregion
        #region Standbyイベント

        /// <summary>
        /// The event arguments are ignored; every program standby notification triggers a browser
        /// resize request.
        /// </summary>
        private void DtvControl_ProgramStandby(object sender, ReadOnlyCollection<object> args)
        {
            OnBrowserResizeRequest();
        }
        #endregion

        #region 予約用起動イベント
        private void EventDispatcher_StartUpForReservation(object sender, ReadOnlyCollection<object> args)
        {
            Tracer.AppTrace.Debug("Enter EventDispatcher_StartUpForReservation", "[VM:Event]");

            // Dispatcher.Invoke runs StartUpForReservation synchronously on the WPF UI thread and
            // blocks the raising thread until that call returns. Because of this, the outer exit
            // trace is written only after the startup attempt finishes.
            System.Windows.Application.Current.Dispatcher.Invoke(delegate
            {
                Tracer.AppTrace.Debug("Enter EventDispatcher_StartUpForReservation(Main thread)", "[VM:Event]");

                StartUpForReservation();

                Tracer.AppTrace.Debug("Exit EventDispatcher_StartUpForReservation(Main thread)", "[VM:Event]");

            });

            Tracer.AppTrace.Debug("Exit EventDispatcher_StartUpForReservation", "[VM:Event]");
        }
        #endregion

        #region SDKへのデータベース更新通知イベント

        /// <summary>
        /// 設定の変更を受けて、字幕表示またはWebブラウザ呼び出し権限を設定し直す。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AppSettingController_Notify(object sender, DBEventArgs e)
        {
            // Only the Subtitle, SubtitleLanguage and IsPermitBrowserConnect records trigger any
            // work; every other record change is ignored. No lock is taken here.
            switch (e.record)
            {
                case Record.Subtitle:
                case Record.SubtitleLanguage:
                    // 番組選択(字幕/解析結果)を再描画する
                    SetTextSuper();
                    break;
                case Record.IsPermitBrowserConnect:
                    // Webブラウザ呼び出し権限を設定し直す
                    SetPermitBrowserConnect();
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region SDK初期化完了イベント
        /// <summary>
        /// Under s_syncModel, this first closes any leftover startup dialogs (MSG01_24, MSG14_06,
        /// MSG01_32) and clears the offline-initializing flag, the same cleanup InitializeComplete
        /// does. It then maps the message key in args[0] to an error dialog. Because args[0] is
        /// read with "as string", a non-string or unknown key takes the default branch, and no
        /// dialog is shown.
        /// </summary>
        private void EventDispatcher_InitializeError(object sender, ReadOnlyCollection<object> args)
        {
            Tracer.AppTrace.Debug("Enter EventDispatcher_InitializeError", "[VM:Event]");

            lock (s_syncModel)
            {
                // "Un-installed card is detected yet. Do you install executing"のダイアログが存在する場合は、消去する。
                if (CheckSameDialogCreated(MessageID.MSG01_24))
                {
                    DialogViewModel dialogVm = GetDialogViewModelInstance(MessageID.MSG01_24);
                    dialogVm.CloseDialog();
                }

                // "PXW-09075 [ERROR]The specified file cannot be used." のダイアログを消去する
                if (CheckSameDialogCreated(MessageID.MSG14_06))
                {
                    DialogViewModel dialogVm = GetDialogViewModelInstance(MessageID.MSG14_06);
                    dialogVm.CloseDialog();
                }

                // 「再初期化　しばらくお待ちください。」を消去する
                if (CheckSameDialogCreated(MessageID.MSG01_32))
                {
                    DialogViewModel dialogVm = GetDialogViewModelInstance(MessageID.MSG01_32);
                    dialogVm.CloseDialog();
                }

                // 前提条件：s_syncModelで同期処理を行う。
                // オフラインモードでSDK初期化ダイアログ(MSG01_27)表示中判定を解除する。
                m_isShowDialogOfflineModeInitializingSDK = false;
            }

            // ダイアログ「TUNER USB disconnect to the appribiate service.」再表示可能とする
            m_isShowTunerDetachMessage = true;

            DialogViewModel dvm = null;
            switch (args[0] as string)
            {
                case "MSG01_01":
                    dvm = CreateDialog(MessageID.MSG01_01, DialogType.Yes);
                    break;
                // The board power status flag is read only while the SDK is initialized; otherwise
                // it stays false and the normal error dialog is shown. When the flag is set, the
                // SDK is inactivated and the method returns early. In that case no dialog appears
                // and CanOfflineStart is not notified.
                case "MSG01_14":
                    // 起動メッセージ解析結果により，エラー内容がBoardPowerStatusErrorであるかどうかを取得
                    bool isBoardPowerStatusError = false;
                    lock(s_syncModel)
                    {
                        if (LayerManager.GetInstance().IsSdkInitialized)
                        {
                            Tracer.AppTrace.Debug("EventDispatcher_InitializeError : IsSdkInitialized = true", "[VM:Event]");
                            isBoardPowerStatusError = LayerManager.GetInstance().IsBoardPowerStatusError;
                        }
                    }
                    Tracer.AppTrace.Debug("EventDispatcher_InitializeError : isBoardPowerStatusError = "+isBoardPowerStatusError, "[VM:Event]");

                    // BoardPowerStatusErrorであれば，SDKを非アクティブにして再度SDKをアクティブにする
                    if ( isBoardPowerStatusError )
                    {
                        this.SDKRestartForBoardPowerStatusError();
                        return;
                    }

                    // In offline mode, the MSG01_46 dialog is used in place of MSG01_14; both are
                    // Yes-type.
                    dvm = CreateDialog((IsOfflineMode) ? MessageID.MSG01_46:MessageID.MSG01_14, DialogType.Yes);
                    break;
                case "MSG01_19":
                    // The Retail destination gets the MSG01_19_RETAIL variant; every other
                    // destination gets MSG01_19.
                    if (AppConfig.AppDestination == AppDestination.Retail)
                    {
                        dvm = CreateDialog(MessageID.MSG01_19_RETAIL, DialogType.Yes);
                    }
                    else
                    {
                        dvm = CreateDialog(MessageID.MSG01_19, DialogType.Yes);
                    }
                    break;
                case "MSG01_27":
                    MessageID messageId = MessageID.MSG01_27;

                    dvm = CreateDialog(messageId, DialogType.Close);
                    break;
                default:
                    // 何もしない
                    break;
            }
            // dvm is null when no case matched or when CreateDialog returned null. Closing any
            // dialog shown here leads to DialogHandler_InitializeError, which shuts the
            // application down.
            if (dvm != null)
            {
                dvm.ShowMessageAsync(new EventHandler(DialogHandler_InitializeError));
            }

            // Raised on every path except the board power status early return, including for
            // unknown keys.
            OnPropertyChanged("CanOfflineStart");

            Tracer.AppTrace.Debug("Exit EventDispatcher_InitializeError", "[VM:Event]");
        }

        /// <summary>
        /// Close handler for the initialization error dialogs, and always ends in
        /// ShutDownApplication. The sender is read with "as", so a sender that is not a
        /// DialogViewModel leaves isSkipSDKMessage false and leads to ShutDownApplication(false).
        /// Only MSG01_27 and MSG01_31 pass true.
        /// </summary>
        private void DialogHandler_InitializeError(object sender, EventArgs e)
        {
            Tracer.AppTrace.Debug("Enter DialogHandler_InitializeError", CATEGORY);

            DialogViewModel dialogViewModel = sender as DialogViewModel;
            bool isSkipSDKMessage = false;
            if (dialogViewModel != null)
            {
                if (dialogViewModel.MessageID == MessageID.MSG01_27 ||
                    dialogViewModel.MessageID == MessageID.MSG01_31)
                {
                    // MSG01_27（またMSG01_31）で「終了」を選んだ場合、既にSDKは解放済みであるため、
                    // 後処理ではSDK解放を飛ばす
                    isSkipSDKMessage = true;
                }
            }

            // 「MSG01_14 [ERROR] SDK initialize error」で「終了」が選択されたとき
            // 「MSG02_02 Close application. Do you exit?」で「はい」が選択されたときと
            // 同様にSTVX終了処理を行う
            this.ShutDownApplication(isSkipSDKMessage);

            Tracer.AppTrace.Debug("Exit DialogHandler_InitializeError", CATEGORY);
        }

        /// <summary>
        /// DtSDK初期化完了
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void EventDispatcher_InitializeComplete(object sender, ReadOnlyCollection<object> args)
        {
            Tracer.AppTrace.Debug("Enter EventDispatcher_InitializeComplete", "[VM:Event]");

            lock (s_syncModel)
            {
                // A not-initialized SDK is only traced here. InitDeviceAndReboot, the dialog
                // cleanup and the mode-specific work below still run.
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    Tracer.AppTrace.Debug("EventDispatcher_InitializeComplete : SDK isn't Initialized", "[VM:Event]");
                    // 以後の処理は続行する
                }

                // When InitDeviceAndReboot returns true, the handler returns while still inside
                // the lock. Leftover dialogs stay open, and neither
                // m_isShowDialogOfflineModeInitializingSDK nor m_isShowTunerDetachMessage is
                // reset.
                if (this.InitDeviceAndReboot())
                {
                    Tracer.AppTrace.Debug("再起動するのでEventDispatcher_InitializeComplete中断", "[VM:Event]");
                    return;
                }

                // "Un-installed card is detected yet. Do you install executing"のダイアログが存在する場合は、消去する。
                if (CheckSameDialogCreated(MessageID.MSG01_24))
                {
                    DialogViewModel dialogVm = GetDialogViewModelInstance(MessageID.MSG01_24);
                    dialogVm.CloseDialog();
                }

                // "PXW-09075 [ERROR]The specified file cannot be used." のダイアログを消去する
                if (CheckSameDialogCreated(MessageID.MSG14_06))
                {
                    DialogViewModel dialogVm = GetDialogViewModelInstance(MessageID.MSG14_06);
                    dialogVm.CloseDialog();
                }

                // 「再初期化　しばらくお待ちください。」が存在する場合は、消去する
                if (CheckSameDialogCreated(MessageID.MSG01_32))
                {
                    DialogViewModel dialogVm = GetDialogViewModelInstance(MessageID.MSG01_32);
                    dialogVm.CloseDialog();
                }

                // 前提条件：s_syncModelで同期処理を行う。
                // オフラインモードでSDK初期化ダイアログ(MSG01_27)表示中判定を解除する。
                m_isShowDialogOfflineModeInitializingSDK = false;
            }

            if (m_applicationMode == ApplicationMode.MainApplicationMode)
            {
                //子機起動でないときのみ
                if (!LayerManager.GetInstance().IsSlave)
                {
                    // コンテンツ更新判定には時間がかかることがあるので、別スレッドにて処理する
                    ThreadPool.QueueUserWorkItem(_ =>
                    {
                        try
                        {
                            ContentsListViewModel clvm = SubWindowViewModel.ContentsListViewModel;
                            int retContentMeta = clvm.GetContentMetadataList();
                            // Only when the metadata list is fetched successfully are contents
                            // cleared and details and thumbnails requested for all metadata. A
                            // failure code skips all three without a trace.
                            if (PixResult.IsSuccess(retContentMeta))
                            {
                                // コンテンツ変更チェックまとめて行う
                                // その後、各コンテンツに対し、コンテンツ詳細情報の取得、サムネイルの取得を行う
                                clvm.ClearContentsState();
                                clvm.GetDetailInfoinContentMetadata(clvm.GetAllContentMetadatas());
                                clvm.GetThumbnail(clvm.GetAllContentMetadatas());
                            }
                        }
                        catch (Exception ex)
                        {
                            Tracer.AppTrace.Error("ClearContentsState throw exception:" + ex.ToString(), "[VM:Event]");
                        }
                    });
                }

                // DTファイルを登録されているパーティションがあるかチェックする
                this.CheckRegisteredPartition();
                
                // NTV 4KレシーバーのアセットがあるかどうかをSDKの環境（db/DtSDK/setting/asset）からチェックする
                this.CheckNtv4kService();

                // PrepareStartApplication runs before the two property notifications are queued.
                // Those notifications are then raised from a pool thread, not from the calling
                // thread.
                this.PrepareStartApplication();
                System.Threading.ThreadPool.QueueUserWorkItem(_ =>
                {
                    OnPropertyChanged("CanOfflineStart");
                    OnPropertyChanged("IconViewState");
                });
            }
            else  // エディタモード
            {
                // Editor mode: the content id being edited is stored in row 0 of
                // ViewModelSettingInfo under Record.ContentIdForEdit. A failure here is only
                // traced.
                object[] fEditingContentId = new object[]{m_contentIdForEdit};
                int ret1 = DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0,  Record.ContentIdForEdit, fEditingContentId);
                if (ret1 != PixResult.EDTV_SUCCESS)
                {
                    Tracer.AppTrace.Debug("EventDispatcher_InitializeComplete : errSetValue="+ret1
                                                                        + ", contentId="+m_contentIdForEdit, "[VM:Event]");
                    // 以後の処理は失敗しても続行する
                }


                // イベント通知
                bool bResult = ProcessUtility.ThrowGlobalEvent("Global\\Editor_Event");
                // If the global editor event cannot be raised, the handler returns before starting
                // playback and before resetting m_isShowTunerDetachMessage.
                if(!bResult)
                {
                    Tracer.AppTrace.Debug("EventDispatcher_InitializeComplete : fail to ThrowGlobalEvent", "[VM:Event]");
                    return;
                }

                // 再生画面起動
                int errStartApp = StartApplicationFilePlayMode(m_contentIdForEdit, false, PlayType.Normal);
                // A playback start failure is only traced; the editorial-state steps below still
                // run.
                if (!PixResult.IsSuccess(errStartApp) ){
                    Tracer.AppTrace.Debug("EventDispatcher_InitializeComplete : errShowWindowFilePlayMode="+errStartApp
                                                                        + ", contentId=" + m_contentIdForEdit, "[VM:Event]");
                }

                // The editorial-state steps need an initialized SDK. Without one, the handler
                // returns here and skips the final flag reset.
                lock (s_syncModel)
                {
                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        Tracer.AppTrace.Debug("EventDispatcher_InitializeComplete : SDK isn't Initialized(2)", "[VM:Event]");
                        return;
                    }

                    // 編集状態取得
                    Model.RecordInfo recordInfo = null;
                    // The previous editorial state is saved in
                    // m_editingContentPreviousEditorialState before being replaced with Editing.
                    // If the detail lookup fails or yields a null record, Unknown is saved
                    // instead.
                    int errGetRecordDetailInfo = LayerManager.GetInstance().IContent.GetRecordDetailInfo(m_contentIdForEdit, out recordInfo);
                    if (!PixResult.IsSuccess(errGetRecordDetailInfo) || recordInfo == null)
                    {
                        Tracer.AppTrace.Error("EventDispatcher_InitializeComplete : errGetRecordDetailInfo="+errGetRecordDetailInfo
                                                                    + ", contentId="+m_contentIdForEdit, "[VM:Event]");
                        m_editingContentPreviousEditorialState = EditorialState.Unknown;
                    }
                    else
                    {
                        m_editingContentPreviousEditorialState = recordInfo.EditorialState;
                        Tracer.AppTrace.Debug(string.Format("EventDispatcher_InitializeComplete : m_editingContentPreviousEditorialState:{0}", m_editingContentPreviousEditorialState), "[VM:Event]");
                    }

                    // 編集状態設定(編集中)
                    int errSetEditorialState = LayerManager.GetInstance().IContent.SetEditorialState(m_contentIdForEdit, EditorialState.Editing);
                    // A failure to set Editing returns early, again skipping the
                    // m_isShowTunerDetachMessage reset at the end.
                    if (!PixResult.IsSuccess(errSetEditorialState))
                    {
                        Tracer.AppTrace.Error("EventDispatcher_InitializeComplete : errSetEditorialState="+errSetEditorialState
                                                                    + ", contentId="+m_contentIdForEdit, "[VM:Event]");
                        return;
                    }
                }
            }

            // ダイアログ「TUNER USB disconnect to the appribiate service.」再表示可能とする
            m_isShowTunerDetachMessage = true;

            Tracer.AppTrace.Debug("Exit EventDispatcher_InitializeComplete", "[VM:Event]");
        }

        #endregion

        #region SDKエラドイベント

        /// <summary>
        /// SDK ボード消失イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void EventDispatcher_BoardLostError(object sender, ReadOnlyCollection<object> args)
        {
            Tracer.AppTrace.Debug("Enter EventDispatcher_BoardLostError", "[ViewModel_] [Event]");
            // The MSG01_38 dialog is created on the raising thread with no close handler, so
            // closing it triggers no follow-up.
            DialogViewModel dvm = CreateDialog(MessageID.MSG01_38, DialogType.Close);
            if (dvm != null)
            {
                dvm.ShowMessageAsync(null);
            }
            Tracer.AppTrace.Debug("Exit EventDispatcher_BoardLostError", "[ViewModel_] [Event]");
        }

        /// <summary>
        /// SDK CAS契約状態確認
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void EventDispatcher_CasContractUnknown(object sender, ReadOnlyCollection<object> args)
        {
            Tracer.AppTrace.Debug("Enter EventDispatcher_CasContractUnknown", "[ViewModel_] [Event]");

            // BeginInvoke queues dialog creation on the UI thread and returns without waiting.
            // When the modal MSG01_39 dialog closes, the application starts in prefer mode.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                DialogViewModel dvm = CreateDialog(MessageID.MSG01_39, DialogType.Yes_Modal);
                if (dvm != null)
                {
                    dvm.ShowMessageAsync(new EventHandler(DialogHandler_StartApplicationPreferMode));
                }
            }));
        }

        /// <summary>
        /// CAS契約状態未確認エラーの「OK」を受けて、
        /// チューナレス起動かつ接続情報タブ指定で起動する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DialogHandler_StartApplicationPreferMode(object sender, EventArgs e)
        {
            Tracer.AppTrace.Info("Enter DialogHandler_StartApplicationPreferMode", "[VM:Event]");

            // 他の処理のブロックを避けるためTask.Runを利用するがバックグラウンド処理ではなく、STVX起動処理かつSDK起動確定処理
            Task.Run(() =>
            {
                this.StartApplicationPreferMode(
                    isShowMessageSdkInitializing: false,
                    isShowMessageWifiSetupFail: false,
                    space: PreferWorkspace.CasContractInfo
                    );
            });

            Tracer.AppTrace.Info("Leave DialogHandler_StartApplicationPreferMode", "[VM:Event]");
        }

        /// <summary>
        /// SDK MSG01_26 エラードイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void EventDispatcher_BadGroupTableNumberError(object sender, ReadOnlyCollection<object> args)
        {
            Tracer.AppTrace.Debug("Enter EventDispatcher_BadGroupTableNumberError", "[VM:Event]");
            // Shown with a null close handler, so closing this dialog does not go through
            // DialogHandler_ExitAppBadGroupTableNumber.
            DialogViewModel dvm = CreateDialog(MessageID.MSG01_26, DialogType.Close);
            if (dvm != null)
            {
                dvm.ShowMessageAsync(null);
            }

            Tracer.AppTrace.Debug("Exit EventDispatcher_BadGroupTableNumberError", "[VM:Event]");
        }

        /// <summary>
        /// MSG01_43 (残量チェック残量上限値)エラードイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void EventDispatcher_RemainRecordableCountZero(object sender, ReadOnlyCollection<object> args)
        {
            Tracer.AppTrace.Debug("Enter EventDispatcher_RemainRecordableCountZero", "[VM:Event]");
            DialogViewModel dvm = CreateDialog(MessageID.MSG01_43, DialogType.Close);
            if (dvm != null)
            {
                dvm.ShowMessageAsync(null);
            }

            Tracer.AppTrace.Debug("Exit EventDispatcher_RemainRecordableCountZero", "[VM:Event]");
        }

        /// <summary>
        /// MSG01_26 "Not found valid programs. Exit application." のダイアログ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DialogHandler_ExitAppBadGroupTableNumber(object sender, EventArgs e)
        {
            Tracer.AppTrace.Debug("Enter DialogHandler_ExitAppBadGroupTableNumber", CATEGORY);

            // Passes true, the same value DialogHandler_InitializeError uses for MSG01_27 and
            // MSG01_31.
            this.ShutDownApplication(true);

            Tracer.AppTrace.Debug("Exit DialogHandler_ExitAppBadGroupTableNumber", CATEGORY);
        }
        #endregion

        #region SDKの採番処理停止イベント
        /// <summary>
        /// SDKの採番処理停止イベント
        /// </summary>
        /// <param name="sender">イベントの送信元</param>
        /// <param name="args">イベント引数</param>
        private void EventDispatcher_SdkDisposed(object sender, ReadOnlyCollection<object> args)
        {
            // Removes every tab with RemoveTabViewModel(tab, true). A failed removal is traced,
            // and the loop moves on to the next tab.
            Ixtevik.Tracer.AppTrace.Debug("Enter EventDispatcher_SdkDisposed", CATEGORY);

            // 予約アクセスモードが停止した場合、全てのタブを削除する
            foreach (TabViewModel tab in TabViewModels)
            {
                Ixtevik.Tracer.AppTrace.Debug("EventDispatcher_SdkDisposed: タブの状態 = " + tab.TabViewModelState, CATEGORY);
                int errRemoveTabViewModel = RemoveTabViewModel(tab, true);
                if (!PixResult.IsSuccess(errRemoveTabViewModel))
                {
                    Ixtevik.Tracer.AppTrace.Debug("EventDispatcher_SdkDisposed: errRemoveTabViewModel = " + errRemoveTabViewModel, CATEGORY);
                }
            }

            // SDKが上がっていないことを示すフラグがONならリブートを実行
            if(this.CanRebootSTVX() && RebootSTVX(false) )
            {
                // The flag is read here before being cleared on the next line. Swapping the two
                // lines would make SetIsLaunchedWithoutSDK(true) run every time.
                if ( LayerManager.GetInstance().IsBoardPowerStatusError == false )
                {
                    // ボード電源ステータスエラーでSDKを非アクティブにしているのではなく，予約アクセスモードから戻ったタイミング
                    this.SetIsLaunchedWithoutSDK(true);
                }

                LayerManager.GetInstance().IsBoardPowerStatusError = false;

                // The null check means nothing is raised when no handler is subscribed.
                if (this.AppRebooted != null)
                {
                    this.AppRebooted(this, EventArgs.Empty);
                }
            }

            Ixtevik.Tracer.AppTrace.Debug("Exit EventDispatcher_SdkDisposed", CATEGORY);
        }
        #endregion

        #region 番組スキャンイベント
        private void EventDispatcher_ProgramScanAborted(object sender, ReadOnlyCollection<object> args)
        {
            // Abort and Complete both clear m_isProgramScanning. The notification is raised even
            // when the value did not change.
            Tracer.AppTrace.Debug("EventDispatcher_ProgramScanAborted", "[VM:Event]");
            m_isProgramScanning = false;
            OnPropertyChanged("IsProgramScanning");
        }

        private void EventDispatcher_ProgramScanComplete(object sender, ReadOnlyCollection<object> args)
        {
            Tracer.AppTrace.Debug("EventDispatcher_ProgramScanComplete", "[VM:Event]");
            m_isProgramScanning = false;
            OnPropertyChanged("IsProgramScanning");
        }

        private void EventDispatcher_ProgramScanStart(object sender, ReadOnlyCollection<object> args)
        {
            Tracer.AppTrace.Debug("EventDispatcher_ProgramScanStart", "[VM:Event]");
            // Start sets the flag to true with no count, so a later Abort or Complete clears it
            // regardless of how many scans were started.
            m_isProgramScanning = true;
            OnPropertyChanged("IsProgramScanning");
        }
        #endregion

        #region ダウンロード/EMMイベント

        /// <summary>
        /// ダウンロード予約通知イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args">ダウンロード予約ID</param>
        private void EventDispatcher_DownloadNotification(object sender, ReadOnlyCollection<object> args)
        {
            //ダウンロード予約ID
            uint downloadReservationId = (uint)args[0];
            Tracer.AppTrace.Debug("EventDispatcher_DownloadNotification:downloadReservationId=" + downloadReservationId, "[VM:Event]");

            if (!m_downloadReservationIds.Contains(downloadReservationId))
            {
                //重複していなければ、ダウンロード予約一覧に追加し、イベントを通知する。
                m_downloadReservationIds.Add(downloadReservationId);
                // IsDownloadReserved is notified only when the set actually gains a member, so a
                // repeated notification for the same ID raises nothing.
                OnPropertyChanged("IsDownloadReserved");
            }
        }

        /// <summary>
        /// ダウンロード開始イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args">デバイスID、ダウンロード予約ID</param>
        private void EventDispatcher_DownloadStart(object sender, ReadOnlyCollection<object> args)
        {
            // args[0] is the device ID and args[1] the reservation ID, both boxed uint. One start
            // event moves a reservation into download. For example, after Notification(7),
            // Start(device 2, reservation 7) removes 7 and notifies IsDownloadReserved, then adds
            // device 2 and notifies IsDownloading.
            uint deviceId = (uint)args[0];
            uint downloadReservationId = (uint)args[1];
            Tracer.AppTrace.Debug("EventDispatcher_DownloadStart:deviceId=" + deviceId
                                                                + ", downloadReservationId=" + downloadReservationId, "[VM:Event]");

            //ダウンロード予約の削除通知
            if (m_downloadReservationIds.Contains(downloadReservationId))
            {
                ////ダウンロード予約一覧から、対象の予約IDを削除し、ダウンロード予約イベントを通知する。
                m_downloadReservationIds.Remove(downloadReservationId);
                OnPropertyChanged("IsDownloadReserved");
            }

            //ダウンロード開始通知
            if (!m_downloadDeviceIds.Contains(deviceId))
            {
                //重複していなければ、ダウンロードデバイス一覧に追加し、ダウンロードイベントを通知する。
                m_downloadDeviceIds.Add(deviceId);
                OnPropertyChanged("IsDownloading");
            }
        }

        /// <summary>
        /// ダウンロード完了イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args">デバイスID</param>
        private void EventDispatcher_DownloadComplete(object sender, ReadOnlyCollection<object> args)
        {
            // Complete and Abort handle a device identically: it is removed and IsDownloading is
            // notified. An ID that is not in the set is ignored and raises no notification.
            uint deviceId = (uint)args[0];
            Tracer.AppTrace.Debug("EventDispatcher_DownloadComplete:deviceId=" + deviceId, "[VM:Event]");

            if (m_downloadDeviceIds.Contains(deviceId))
            {
                //ダウンロードデバイス一覧から、対象のチューナデバイスIDを削除し、ダウンロードイベントを通知する。
                m_downloadDeviceIds.Remove(deviceId);
                OnPropertyChanged("IsDownloading");
            }
        }

        /// <summary>
        /// ダウンロード中断イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args">デバイスID</param>
        private void EventDispatcher_DownloadAbort(object sender, ReadOnlyCollection<object> args)
        {
            // Same removal as DownloadComplete. For example, Start(device 2, …) followed by
            // Abort(2) leaves the set without 2, and a second Abort(2) does nothing.
            uint deviceId = (uint)args[0];
            Tracer.AppTrace.Debug("EventDispatcher_DownloadAbort:deviceId=" + deviceId, "[VM:Event]");

            if (m_downloadDeviceIds.Contains(deviceId))
            {
                //ダウンロードデバイス一覧から、対象のチューナデバイスIDを削除し、ダウンロードイベントを通知する。
                m_downloadDeviceIds.Remove(deviceId);
                OnPropertyChanged("IsDownloading");
            }
        }

        /// <summary>
        /// EMM収集開始イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args">デバイスID</param>
        private void EventDispatcher_EmmCollectionStart(object sender, ReadOnlyCollection<object> args)
        {
            // EMM collection is tracked per device, parallel to downloads. Start adds the device
            // once, while Complete and Abort remove it, and IsEmmCollecting is notified only on an
            // actual change.
            uint deviceId = (uint)args[0];
            Tracer.AppTrace.Debug("EventDispatcher_EmmCollectionStart:deviceId=" + deviceId, "[VM:Event]");

            if (!m_emmCollectionDeviceIds.Contains(deviceId))
            {
                //重複していなければ、EMM収集デバイス一覧に追加し、EMM収集イベントを通知する。
                m_emmCollectionDeviceIds.Add(deviceId);
                OnPropertyChanged("IsEmmCollecting");
            }
        }

        /// <summary>
        /// EMM収集完了イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args">デバイスID</param>
        private void EventDispatcher_EmmCollectionComplete(object sender, ReadOnlyCollection<object> args)
        {
            // An ID that was never added is ignored, so a Complete without a matching Start raises
            // no notification.
            uint deviceId = (uint)args[0];
            Tracer.AppTrace.Debug("EventDispatcher_EmmCollectionComplete:deviceId=" + deviceId, "[VM:Event]");

            if (m_emmCollectionDeviceIds.Contains(deviceId))
            {
                //EMM収集デバイス一覧から、対象のチューナデバイスIDを削除し、EMM収集イベントを通知する。
                m_emmCollectionDeviceIds.Remove(deviceId);
                OnPropertyChanged("IsEmmCollecting");
            }
        }

        /// <summary>
        /// EMM収集中断イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args">デバイスID</param>
        private void EventDispatcher_EmmCollectionAbort(object sender, ReadOnlyCollection<object> args)
        {
            // Same handling as EmmCollectionComplete: a known device is removed and
            // IsEmmCollecting is notified once.
            uint deviceId = (uint)args[0];
            Tracer.AppTrace.Debug("EventDispatcher_EmmCollectionAbort:deviceId=" + deviceId, "[VM:Event]");

            if (m_emmCollectionDeviceIds.Contains(deviceId))
            {
                //EMM収集デバイス一覧から、対象のチューナデバイスIDを削除し、EMM収集イベントを通知する。
                m_emmCollectionDeviceIds.Remove(deviceId);
                OnPropertyChanged("IsEmmCollecting");
            }
        }
        #endregion ダウンロード/EMMイベント
        #endregion
    }
}
