/*
 * Registers a list of remote reservations one at a time on a worker thread through the reservation
 * list view model, pausing between SDK calls, and reports a result code through a completion
 * delegate. StartTask picks the thread body from the task type, resets the abort event and the
 * shared result code, starts the thread and waits until it has left the Unstarted state. StopTask
 * records the reason for stopping in that volatile result code, then StopTaskThread signals the
 * manual-reset event that the worker polls before each item, joins for up to 7000 ms and aborts
 * the thread if it is still running. The completion delegate can run on the worker thread or on
 * the thread calling StopTask, depending on which path ends the task.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.Tracer;
using Ixtevik.DTV_X.Config;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 遠隔予約タスク処理.
    /// </summary>
    public class RemoteReserveTask
    {
        /// <summary>
        /// タスク終了時の処理用デリゲート.
        /// </summary>
        public delegate void TaskCompleteDelegate(RemoteReserveTask remoteReserveTask, TaskCompleteErrorCode taskCompleteErrorCode);

        /// <summary>
        /// Fixed at construction. StartTask switches on this value, and only SetRemoteReservation
        /// gets a thread body.
        /// </summary>
        public RemoteReserveTaskType RemoteReserveTaskType { get { return m_remoteReserveTaskType; } }

        /// <summary>
        /// スレッド終了までの最大待ち時間
        /// </summary>
        private const int MAX_WAIT_TIME_UNTIL_THREAD_TERMINATE = 7000;

        /// <summary>
        /// SDKを使用後にスリープする時間
        /// </summary>
        private const int SLEEP_TIME_BETWEEN_USE_SDK = 5000;

        /// <summary>
        /// 親ViewModel
        /// </summary>
        private RemoteReserveViewModel m_remoteReserveViewModel;

        /// <summary>
        /// 遠隔予約タスク種別.
        /// </summary>
        private RemoteReserveTaskType m_remoteReserveTaskType = RemoteReserveTaskType.Unknown;

        /// <summary>
        /// 遠隔予約情報リスト.
        /// </summary>
        private List<Ixtevik.DigitalTV.ReservationInfo> m_setRemoteReservationInfos;

        /// <summary>
        /// タスク終了時の処理用デリゲート.
        /// </summary>
        private TaskCompleteDelegate m_taskCompleteDelegate;

        /// <summary>
        /// タスクを中断するイベント.
        /// </summary>
        private ManualResetEvent m_abortTaskThreadEvent = new ManualResetEvent(true);

        /// <summary>
        /// taskThreadの終了結果.
        /// </summary>
        private volatile TaskCompleteErrorCode m_TaskCompleteErrorCode = TaskCompleteErrorCode.TaskCompleted;

        /// <summary>
        /// 情報取得用スレッド.
        /// </summary>
        private Thread m_taskThread = null;        

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="remoteReserveViewModel">遠隔予約ビューモデル</param>
        /// <param name="remoteReserveTaskType">遠隔予約タスク種別</param>
        /// <param name="setRemoteReservationInfos">登録する遠隔予約情報リスト</param>
        /// <param name="taskCompleteDelegate">TaskComplete時のデリゲート</param>
        public RemoteReserveTask(RemoteReserveViewModel remoteReserveViewModel, RemoteReserveTaskType remoteReserveTaskType, List<Ixtevik.DigitalTV.ReservationInfo> setRemoteReservationInfos, TaskCompleteDelegate taskCompleteDelegate)
        {
            this.m_remoteReserveViewModel = remoteReserveViewModel;
            this.m_remoteReserveTaskType = remoteReserveTaskType;
            if (setRemoteReservationInfos != null)
            {
                // The caller's list is copied, so later changes to it do not alter what the worker
                // registers. A null list stays null, and the worker then returns at once without
                // invoking the completion delegate.
                this.m_setRemoteReservationInfos = new List<Ixtevik.DigitalTV.ReservationInfo>(setRemoteReservationInfos);
            }
            this.m_taskCompleteDelegate = taskCompleteDelegate;
        }

        /// <summary>
        /// 遠隔予約取得タスクを開始する.
        /// </summary>
        public int StartTask()
        {
            AppTrace.Debug("Enter StartTask, remoteReserveTaskType = " + RemoteReserveTaskType, "[VM:RemoteReserve]");
            // A live thread means a run is still in progress, so the call returns 4116 and changes
            // no state.
            if (this.m_taskThread != null && this.m_taskThread.IsAlive)
            {
                AppTrace.Debug("StartTask: タスク実行中", "[VM:RemoteReserve]");
                return 4116;
            }
            ThreadStart threadStart = null;
            switch (this.RemoteReserveTaskType)
            {
                case RemoteReserveTaskType.SetRemoteReservation:
                    threadStart = new ThreadStart(this.SetRemoteReservations);
                    break;
                default:
                    // Every type other than SetRemoteReservation is rejected with 1 before any
                    // event or thread state is touched.
                    AppTrace.Debug("StartTask: invalid remoteReserveTaskType, remoteReserveTaskType = " + RemoteReserveTaskType, "[VM:RemoteReserve]");
                    return 1;
            }
            // 終了イベントリセット
            if (!this.m_abortTaskThreadEvent.Reset())
            {
                // The failure is only logged and the start goes ahead. The event was created
                // signaled, so if Reset fails the worker sees a stop request and ends before its
                // first item.
                AppTrace.Debug("StartTask: Reset失敗", "[VM:RemoteReserve]");
            }
            // タスク終了結果エラーコードを初期化しておく
            m_TaskCompleteErrorCode = TaskCompleteErrorCode.TaskCompleted;
            // スレッド開始
            try
            {
                // A new Thread replaces any earlier, finished one. This field is the only thing
                // StopTaskThread checks for liveness.
                this.m_taskThread = new Thread(threadStart);
                this.m_taskThread.Start();
            }
            catch (Exception ex)
            {
                AppTrace.Debug("StartTask: Thread.Start失敗: " + ex.Message, "[VM:RemoteReserve]");
                // If Start throws, the field still holds a thread that is not alive, so a later
                // StopTask takes the code-16 path.
                return 1;
            }
            // Wait until the thread has left the unstarted state, so that a StopTask call made right
            // after this returns sees IsAlive as true while it runs and signals it instead of taking the 16 path.
            while ((this.m_taskThread.ThreadState & System.Threading.ThreadState.Unstarted) != 0)
            {
                Thread.Sleep(1);
            }
            AppTrace.Debug("Exit StartTask, remoteReserveTaskType = " + RemoteReserveTaskType, "[VM:RemoteReserve]");
            return 0;
        }

        /// <summary>
        /// 遠隔予約取得タスクを中止する.
        /// </summary>
        /// <param name="isRestartLater">処理途中で停止後、画面を閉じる(アプリ終了する)かどうか.<br/>
        /// true:再開する(画面を閉じない). false:再開しない(画面を閉じる).
        /// </param>
        public int StopTask(bool isRestartLater)
        {
            AppTrace.Debug("Enter StopTask, isRestartLater = " + isRestartLater, "[VM:RemoteReserve]");
            // 停止エラーコード設定
            if (isRestartLater)
            {
                // Whichever path ends the task reads this code. It is TaskStopped when the caller
                // intends to restart, and TaskAborted otherwise.
                this.m_TaskCompleteErrorCode = TaskCompleteErrorCode.TaskStopped;
            }
            else
            {
                // 画面閉じるので、処理を停止したというより、アプリ終了したのでエラーコードは終了にしておく
                // タスクがすでに終了していて処理の結果を上位に返している場合があるので、処理一貫性の確保をしておく
                this.m_TaskCompleteErrorCode = TaskCompleteErrorCode.TaskAborted;
            }
            // スレッド停止
            int errStopTaskThread = this.StopTaskThread();
            // StopTaskThread returns 16 when no thread is alive, that is, never started, failed to
            // start or already finished. No other path will invoke the delegate then, so StopTask
            // invokes it itself with the code it just set.
            if (errStopTaskThread == 16)
            {
                // ここの処理が呼ばれるのは画面を閉じる直前
                AppTrace.Debug("StopTask: INVALID_STATUS", "[VM:RemoteReserve]");
                // ここで、デリゲートを呼び出して終了コードを設定するのは、ここしか呼ばれないと判断できる時
                // タスクはすでに終了していて、メインスレッドに結果を返している場合もあるので、処理一貫性の確保をするためにする
                // そうでない場合には、StopTaskThreadで設定される
                // 画面閉じるので終了コードが設定されていれば上書きする
                if (this.m_taskCompleteDelegate != null)
                {
                    this.m_taskCompleteDelegate(this, this.m_TaskCompleteErrorCode);
                }
            }
            else if (!PixResult.IsSuccess(errStopTaskThread))
            {
                AppTrace.Debug("StopTask: errStopTaskThread = " + errStopTaskThread, "[VM:RemoteReserve]");
                // Any other failing code is passed back unchanged. In the shown code that is 1,
                // returned when signalling, joining or aborting throws.
                return errStopTaskThread;
            }
            AppTrace.Debug("Exit StopTask", "[VM:RemoteReserve]");
            return 0;
        }

        /// <summary>
        /// 遠隔予約取得タスクを実行中止する.
        /// </summary>
        private int StopTaskThread()
        {
            AppTrace.Debug("Enter StopTaskThread", "[VM:RemoteReserve]");
            // This is the same liveness test that StartTask uses to refuse a second run.
            if (this.m_taskThread != null && this.m_taskThread.IsAlive)
            {
                try
                {
                    // 遠隔予約取得タスクを終了する.
                    if (!this.m_abortTaskThreadEvent.Set())
                    {
                        AppTrace.Debug("StopTaskThread: Set失敗", "[VM:RemoteReserve]");
                    }
                    // 停止を待つ 最大7000msec待つ
                    if (!this.m_taskThread.Join(MAX_WAIT_TIME_UNTIL_THREAD_TERMINATE))
                    {
                        // The worker may be inside the 5000 ms pause or an SDK call when signaled.
                        // If it has not ended within 7000 ms it is aborted. The abort skips its
                        // own delegate call at the end of SetRemoteReservations, so the delegate
                        // is invoked here instead.
                        AppTrace.Debug("StopTaskThread: Thread.Join失敗", "[VM:RemoteReserve]");
                        this.m_taskThread.Abort();
                        if (this.m_taskCompleteDelegate != null)
                        {
                            this.m_taskCompleteDelegate(this, this.m_TaskCompleteErrorCode);
                        }
                    }
                }
                catch (Exception ex)
                {
                    AppTrace.Debug("StopTaskThread: ex.Message = " + ex.Message, "[VM:RemoteReserve]");
                    // On an exception the thread field is not cleared, so a later StartTask can
                    // still see a live thread and refuse to start.
                    return 1;
                }
            }
            else
            {
                AppTrace.Debug("StopTaskThread: this.m_taskThread == null || !this.m_taskThread.IsAlive", "[VM:RemoteReserve]");
                return 16;
            }
            // The field is cleared only after a successful stop.
            this.m_taskThread = null;
            AppTrace.Debug("Exit StopTaskThread", "[VM:RemoteReserve]");
            return 0;
        }

        /// <summary>
        /// 遠隔予約の登録処理.
        /// </summary>
        private void SetRemoteReservations()
        {
            AppTrace.Debug("Enter SetRemoteReservations", "[VM:RemoteReserve]");
            if (this.m_setRemoteReservationInfos == null)
            {
                AppTrace.Debug("this.m_setRemoteReservationInfos == null", "[VM:RemoteReserve]");
                return;
            }
            bool isDetachableContents = false;
            // The SDK state is read under the shared model lock. The reservation calls further
            // down run outside this lock.
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    // SDKが初期化されていない場合は何もしない
                    AppTrace.Debug("SetRemoteReservations: SDK isn't initialized", "[VM:RemoteReserve]");
                    // This early return also ends without invoking the completion delegate.
                    return;
                }
                // 録画関連を取得
                if (AppConfig.IsEnableOfflineRecord)
                {
                    // This setting is read only when offline recording is enabled; otherwise false
                    // is passed with every reservation.
                    isDetachableContents = LayerManager.GetInstance().IAppSetting.IsDetachableContents;
                }
            }
            // ProgramListViewModelのSubWindowViewModelから番組表予約リストのViewModelを取得
            ReservationListViewModel reservationListViewModel = this.m_remoteReserveViewModel.ProgramListViewModel.SubWindowViewModel.ReservationListViewModel;
            // 予約設定
            foreach (Ixtevik.DigitalTV.ReservationInfo reservationInfo in this.m_setRemoteReservationInfos)
            {
                // WaitOne(0) polls without blocking, and only between items. A stop request during
                // the pause waits for the sleep to finish, up to 5000 ms, which is within
                // StopTaskThread's 7000 ms join.
                if (m_abortTaskThreadEvent.WaitOne(0))
                {
                    // 中断要求が来たので処理を終了する
                    AppTrace.Debug("SetRemoteReservations: シグナルを受信したので、スレッドを終了する。", "[VM:RemoteReserve]");
                    break;
                }
                // 画質設定
                RecordMode recordMode = RecordMode.DR;
                // A negative quality index falls back to the first quality (DR). A value of 0 or more is cast to
                // RecordMode directly.
                if (reservationInfo.RecordParameter.ICommandRecordingQualityIndex >= 0)
                {
                    recordMode = (RecordMode)reservationInfo.RecordParameter.ICommandRecordingQualityIndex;
                }
                else
                {
                    // A negative index is only logged, and the item is still registered with DR.
                    AppTrace.Debug("SetRemoteReservations: ICommandRecordingQualityIndex = " + reservationInfo.RecordParameter.ICommandRecordingQualityIndex, "[VM:RemoteReserve]");
                }

                // Event items become one-time program reservations keyed by TargetId. DateTime
                // items become one-time timer reservations with their start, duration and title.
                // Any other type is logged and skipped, but it still gets the pause below.
                if (reservationInfo.RecordParameter.RecordType == RecordType.Event)
                {
                    // 番組表予約追加
                    int errSetProgramReservation = reservationListViewModel.SetProgramReservation(AppReservationType.ProgramRecord, reservationInfo.RecordParameter.TargetId, AppRepeatType.Once, recordMode,
                        isDetachableContents, 0, false);
                    if (errSetProgramReservation == 49)
                    {
                        // この処理が呼ばれた時には画面を閉じる手前の処理
                        // SDKが破棄されたようなので、処理を終了する
                        AppTrace.Debug("SetRemoteReservations: SDKが破棄されたので、スレッドを終了する。", "[VM:RemoteReserve]");
                        // タスク終了結果エラーコードを設定しておく
                        this.m_TaskCompleteErrorCode = TaskCompleteErrorCode.TaskAborted;
                        break;
                    }
                    else if (!PixResult.IsSuccess(errSetProgramReservation))
                    {
                        // A failure other than 49 is only logged, and the loop moves on to the
                        // next item.
                        AppTrace.Debug("SetRemoteReservations: errSetProgramReservation = " + errSetProgramReservation, "[VM:RemoteReserve]");
                    }
                }
                else if (reservationInfo.RecordParameter.RecordType == RecordType.DateTime)
                {
                    // タイマー予約追加
                    uint reservationId = UInt32.MaxValue;
                    int errSetTimerReservation = reservationListViewModel.SetTimerReservation(AppReservationType.TimerRecord, reservationInfo.RecordParameter.TargetId, reservationInfo.StartTime, reservationInfo.Duration, AppRepeatType.Once, recordMode,
                        isDetachableContents, reservationInfo.Title, reservationInfo.RecordParameter.TrackingEvent, false, out reservationId);
                    if (errSetTimerReservation == 49)
                    {
                        // この処理が呼ばれた時には画面を閉じる手前の処理
                        // SDKが破棄されたようなので、処理を終了する
                        AppTrace.Debug("SetRemoteReservations: SDKが破棄されたので、スレッドを終了する。", "[VM:RemoteReserve]");
                        // タスク終了結果エラーコードを設定しておく
                        this.m_TaskCompleteErrorCode = TaskCompleteErrorCode.TaskAborted;
                        break;
                    }
                    else if (!PixResult.IsSuccess(errSetTimerReservation))
                    {
                        // As with program reservations, only a result of 49 stops the loop. Any
                        // other failure is logged and the next item is processed.
                        AppTrace.Debug("SetRemoteReservations: errSetTimerReservation = " + errSetTimerReservation, "[VM:RemoteReserve]");
                    }
                }
                else
                {
                    AppTrace.Debug("SetRemoteReservations: invalid recordType, recordType = " + reservationInfo.RecordParameter.RecordType, "[VM:RemoteReserve]");
                }
                // Every item is followed by a 5000 ms pause, including skipped and failed items
                // and the last one. Three items therefore take at least 15 s plus SDK time before
                // the delegate runs.
                Thread.Sleep(SLEEP_TIME_BETWEEN_USE_SDK);
            }

            // TaskCompleted処理を呼び出す
            if (this.m_taskCompleteDelegate != null)
            {
                // After a normal finish the code is still TaskCompleted, as set by StartTask. It
                // may instead be TaskAborted, set after a 49 result, or TaskStopped or
                // TaskAborted, written concurrently by StopTask.
                this.m_taskCompleteDelegate(this, this.m_TaskCompleteErrorCode);
            }
            AppTrace.Debug("Exit SetRemoteReservations", "[VM:RemoteReserve]");
        }
    }
}
