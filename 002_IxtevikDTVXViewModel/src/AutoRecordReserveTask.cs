/*
 * Runs one auto-record job for a single condition on a worker thread: registering reservations
 * from a saved search, deleting or refreshing those reservations, or deleting older auto-recorded
 * contents. StartTask picks the job body from the task type and execution mode, resets a shared
 * abort event and starts the worker; the job bodies check that event between SDK calls and pace
 * themselves with a fixed sleep. In External mode the worker instead launches a helper executable
 * and holds a global named Mutex until the abort event fires, while an External task on the Slave
 * side waits on the same Mutex before signalling its own abort. StopTask stores the outcome code,
 * signals the abort event and waits for the worker or helper to end, killing the helper or
 * aborting the worker after a timeout. Jobs report completion through the delegate given at
 * construction, passing the code held in a volatile field.
 */
using Ixtevik.Common;
using Ixtevik.DTV_X.Common.Thread;
using Ixtevik.DTV_X.Config;
using Ixtevik.DTV_X.DB;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.Tracer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// Settings shared by the members below: MAX_WAIT_TIME_UNTIL_THREAD_TERMINATE is in
    /// milliseconds and caps both the helper-process poll and the worker join in StopTaskThread.
    /// AUTO_RECORD_APP is both the executable's base name next to the entry assembly and the name
    /// looked up among running processes. The Mutex name is in the Global namespace, so Main and
    /// Sub open the same object. The abort event is created signalled, so it reads as a stop
    /// request until StartTask resets it.
    /// </summary>
    public class AutoRecordReserveTask
    {
        /// <summary>スレッド終了最大待ち時間</summary>
        private const int MAX_WAIT_TIME_UNTIL_THREAD_TERMINATE = 7000;

        /// <summary>おまかせ予約実行アプリケーション名</summary>
        private const string AUTO_RECORD_APP = "STVXAutoRecord";

        /// <summary>除外処理用Mutex名</summary>
        private const string ABORT_TASK_THREAD_MUTEX_NAME = "Global\\AUTO_RECORD_TASK_THREAD_ABORT_MUTEX_88B31905-96A8-4699-B23A-6B334E2B1FB9";

        #region フィールド

        /// <summary>おまかせ予約のビュー・モデルのインスタンス</summary>
        private AutoRecordReserveViewModel m_autoRecordReserveViewModel;

        /// <summary>検索のビュー・モデルのインスタンス</summary>
        private SearchProgramListViewModel m_searchProgramListViewModel;

        /// <summary>予約リストのビュー・モデルのインスタンス</summary>
        private ReservationListViewModel m_reservationListViewModel;

        /// <summary>おまかせ予約のタスク管理データのインスタンス</summary>
        private AutoRecordReserveTaskCore m_autoRecordReserveTaskCore;

        /// <summary>
        /// タスク終了通知コールバック
        /// </summary>
        /// <param name="autoRecordReserveTask">タスク</param>
        /// <param name="taskCompleteErrorCode">エラーコード</param>
        /// <remarks>TaskExecutionMode.External でタスク作成した場合のみ実行されます。</remarks>
        public delegate void TaskCompleteDelegate( AutoRecordReserveTask autoRecordReserveTask, TaskCompleteErrorCode taskCompleteErrorCode );

        /// <summary>タスク終了通知コールバック</summary>
        private TaskCompleteDelegate m_taskCompleteDelegate;

        /// <summary>メインウィンドウに通知するタスク終了エラーコード</summary>
        private volatile TaskCompleteErrorCode m_TaskCompleteErrorCode;

        /// <summary>おまかせ予約setReservation外部プロセス</summary>
        private Process m_autoRecordProc;

        /// <summary>録画実行スレッド</summary>
        private PixThreadPool m_thread;

        /// <summary>
        /// SDKアクセス時からのスリープ時間
        /// (並行アクセスすると、不具合があるため)
        /// </summary>
        private int SLEEP_TIME_BETWEEN_USE_SDK;

        /// <summary>処理スレッド中断イベント</summary>
        private ManualResetEvent m_abortTaskThreadEvent = new ManualResetEvent(true);


        #endregion



        #region プロパティ

        /// <summary>
        /// おまかせ予約タスクの処理タイプを返します。
        /// </summary>
        public ReserveTaskType ReserveTaskType
        {
            // These read-only properties pass straight through to the task core given at
            // construction, so a task's type, condition, target and mode stay fixed for its
            // lifetime; CreateAutoRecordReserveTaskMainSub builds new cores instead of changing
            // this one.
            get { return this.m_autoRecordReserveTaskCore.ReserveTaskType; }
        }

        /// <summary>
        /// おまかせ予約条件のIDを返します。
        /// </summary>
        public int AutoRecordReserveConditionId
        {
            // The condition ID ties work to this task: it is the helper's first command-line
            // argument, it is written on each reservation made by SetReservations, and
            // DeleteReservations and UpdateReservations select reservations by it.
            get { return this.m_autoRecordReserveTaskCore.AutoRecordReserveConditionId; }
        }

        /// <summary>
        /// [Auto Record] Media Monitoringのターゲットタイプを返します。
        /// </summary>
        public TargetType TargetType
        {
            // TargetType and TargetValue are read only by DeleteContents: TargetValue is a content
            // count for ContentsNumber, a day count for NotPlayPeriod, and unused for
            // DiskCapacity.
            get { return this.m_autoRecordReserveTaskCore.TargetType; }
        }

        /// <summary>
        /// [Auto Record] Media Monitoringの値を返します。
        /// </summary>
        public int TargetValue
        {
            get { return this.m_autoRecordReserveTaskCore.TargetValue; }
        }

        /// <summary>
        /// タスクの実行タイプを返します。
        /// </summary>
        public TaskExecutionMode TaskExecutionMode
        {
            // The mode selects the worker body in GetTaskAction and, together with IsSlave,
            // decides whether StartTask ties this task to the named Mutex.
            get { return this.m_autoRecordReserveTaskCore.TaskExecutionMode; }
        }

        /// <summary>
        /// おまかせ予約タスクの管理データを返します。
        /// </summary>
        public AutoRecordReserveTaskCore AutoRecordReserveTaskCore
        {
            get { return this.m_autoRecordReserveTaskCore; }
        }

        /// <summary>
        /// 番組表ウインドウの検索のビュー・モデルのインスタンスを返します。
        /// </summary>
        /// <remarks>nullを返すことはありません。</remarks>
        public SearchProgramListViewModel SearchProgramListViewModel
        {
            // A value set here takes precedence; while the field is null the getter falls back to
            // the program list view model's search instance, so assigning null restores the
            // fallback.
            get { return this.m_searchProgramListViewModel ?? this.m_autoRecordReserveViewModel.ProgramListViewModel.SearchProgramListViewModel; }
            set { this.m_searchProgramListViewModel = value; }
        }

        /// <summary>
        /// 任意の時刻で動作する予約リストのビュー・モデルのインスタンスを返します。
        /// </summary>
        /// <remarks>nullを返すことはありません。</remarks>
        public ReservationListViewModel ReservationListViewModel
        {
            // Same pattern as SearchProgramListViewModel; the fallback path is re-read on every
            // get, so each reservation or delete call uses whatever instance the sub-window holds
            // at that moment.
            get { return this.m_reservationListViewModel ?? this.m_autoRecordReserveViewModel.ProgramListViewModel.SubWindowViewModel.ReservationListViewModel; }
            set { this.m_reservationListViewModel = value; }
        }

        #endregion



        #region インスタンス生成

        /// <summary>
        /// コンストラクタ
        /// おまかせ予約のタスクを処理するクラス
        /// </summary>
        public AutoRecordReserveTask( AutoRecordReserveViewModel autoRecordReserveViewModel, AutoRecordReserveTaskCore autoRecordReserveTaskCore, TaskCompleteDelegate taskCompleteDelegate )
        {
            // The view model, core and delegate are kept as given; a null delegate is allowed,
            // because every notification site checks for null before calling it.
            this.m_autoRecordReserveViewModel = autoRecordReserveViewModel;
            this.m_autoRecordReserveTaskCore = autoRecordReserveTaskCore;
            this.m_taskCompleteDelegate = taskCompleteDelegate;
            // Pacing between SDK calls: 5000 ms on a Celeron processor, otherwise 200 ms. With 200
            // ms, registering 10 programs that all succeed adds about 2 s of waiting in
            // SetReservations; with 5000 ms, about 50 s.
            this.SLEEP_TIME_BETWEEN_USE_SDK = PixUtility.IsCeleronProcessor() ? 5000 : 200;
        }

        /// <summary>
        /// おまかせ予約のタスクインスタンスを生成します。
        /// MainとSubの２つを生成します。
        /// </summary>
        public List<AutoRecordReserveTask> CreateAutoRecordReserveTaskMainSub()
        {
            // The list is returned even when construction throws partway, so a caller may get
            // zero, one or two tasks; when both succeed, index 0 is the External (Sub) task and
            // index 1 the Internal (Main) task.
            List<AutoRecordReserveTask> tasks = new List<AutoRecordReserveTask>();
            try
            {
                ReserveTaskType reserveTaskType = this.m_autoRecordReserveTaskCore.ReserveTaskType;
                int autoRecordReserveConditionId = this.m_autoRecordReserveTaskCore.AutoRecordReserveConditionId;
                // One target parameter object is built from this task's values and passed to both
                // new cores, so both tasks work against the same target type and value.
                AutoRecordReserveTaskTargetParameter targetParameter
                    = new AutoRecordReserveTaskTargetParameter(this.m_autoRecordReserveTaskCore.TargetType,
                                                               this.m_autoRecordReserveTaskCore.TargetValue);

                // Subインスタンス
                AutoRecordReserveTaskCore taskCoreExternal = new AutoRecordReserveTaskCore(reserveTaskType,
                                                                                           autoRecordReserveConditionId,
                                                                                           TaskExecutionMode.External,
                                                                                           targetParameter);

                // The new tasks share this task's view model and completion delegate, but each
                // gets its own worker, helper process and abort event, so each can be started and
                // stopped on its own.
                AutoRecordReserveTask taskExternal = new AutoRecordReserveTask(this.m_autoRecordReserveViewModel, taskCoreExternal, this.m_taskCompleteDelegate);
                tasks.Add(taskExternal);


                // Mainインスタンス
                AutoRecordReserveTaskCore taskCoreInternal = new AutoRecordReserveTaskCore(reserveTaskType,
                                                                                           autoRecordReserveConditionId,
                                                                                           TaskExecutionMode.Internal,
                                                                                           targetParameter);
                AutoRecordReserveTask taskInternal = new AutoRecordReserveTask(this.m_autoRecordReserveViewModel, taskCoreInternal, this.m_taskCompleteDelegate);
                tasks.Add(taskInternal);
            }
            catch (Exception ex)
            {
                AppTrace.Error("CreateAutoRecordReserveTaskMainSub() failed: " + ex.ToString(), ViewModelConst.cgAutoRecord );
            }

            return tasks;
        }

        #endregion








        #region タスク管理

        /// <summary>
        /// 録画予約処理を開始します。
        /// </summary>
        /// <returns></returns>
        public int StartTask()
        {
            AppTrace.Debug("Enter StartTask, reserveTaskType = " + this.ReserveTaskType + ", autoRecordReserveConditionId = " + this.AutoRecordReserveConditionId + ", taskExecutionMode = " + this.TaskExecutionMode, ViewModelConst.cgAutoRecord );

            // Only one worker runs per task: a second StartTask while the thread is alive returns
            // ALREADY_PROCESSING and leaves the running job and its stored code untouched.
            if (this.IsTaskRuning() == true)
            {
                AppTrace.Debug( "StartTask: タスク実行中", ViewModelConst.cgAutoRecord );
                return AppResult.ALREADY_PROCESSING;
            }

            // The body is chosen before any state changes; for DeleteReservation and
            // DeleteContents the mode has no effect on the choice.
            Action<object> act = this.GetTaskAction(this.ReserveTaskType, this.TaskExecutionMode);

            // The event was left signalled by the constructor or by the previous stop; the job
            // bodies treat a signalled event as an abort request, so without this reset a
            // restarted task would stop at its first check.
            if (this.m_abortTaskThreadEvent.Reset() == false)
            {
                AppTrace.Debug( "StartTask: Reset失敗", ViewModelConst.cgAutoRecord );
            }

            // Only an External task on the Slave side ties its lifetime to Main's Mutex; on Main,
            // or in Internal mode, the event is set only by StopTaskThread or by the helper's
            // Exited handler.
            if (this.TaskExecutionMode == TaskExecutionMode.External && LayerManager.GetInstance().IsSlave == true)
            {
                //SubはMainが生成したMutexオブジェクトが生存している間動作する
                try
                {
                    //オブジェクト参照を取得
                    Mutex mutex = Mutex.OpenExisting(ABORT_TASK_THREAD_MUTEX_NAME);
                    // OpenExisting throws when Main has not created the Mutex, which lands in the
                    // catch below and fails the start before any worker exists. The pool thread
                    // blocks with no timeout until Main gives up ownership, hands back the
                    // ownership it just acquired so other waiters are not held up, and then
                    // signals this task's abort event, which ends this side's waits and loops.
                    ThreadPool.QueueUserWorkItem(_ =>
                    {
                        AppTrace.Debug("StartTask: Wait for Mutex.", ViewModelConst.cgAutoRecord);
                        //Mainがオブジェクト参照を維持している間待機
                        mutex.WaitOne(-1);
                        //取得したオブジェクト参照を解放
                        mutex.ReleaseMutex();

                        AppTrace.Debug("StartTask: m_abortTaskThreadEvent.Set()", ViewModelConst.cgAutoRecord);
                        this.m_abortTaskThreadEvent.Set();
                    });
                }
                catch (Exception ex)
                {
                    AppTrace.Error("[EXCEPTION] StartTask: " + ex.ToString(), ViewModelConst.cgAutoRecord);
                    // A failed open returns kProcFailed with the abort event already reset and no
                    // worker started, so IsTaskRuning stays false and a later StartTask can try
                    // again.
                    return AppConst.kProcFailed;
                }
            }

            // The outcome starts as TaskCompleted; StopTask, or an SDK loss inside a job,
            // overwrites it before the delegate reads it, and the field is volatile because those
            // writes and the read happen on different threads.
            this.m_TaskCompleteErrorCode = TaskCompleteErrorCode.TaskCompleted;
            try
            {
                // The task type is handed to PixThreadPool next to the body; StartAutoRecordApp
                // casts its argument to ReserveTaskType, so the object it receives must be of that
                // type.
                this.m_thread = new PixThreadPool( act, this.ReserveTaskType );
                this.m_thread.Start();
            }
            catch (Exception ex)
            {
                AppTrace.Debug("StartTask: Task.Factory.StartNew 失敗: " + ex.Message, ViewModelConst.cgAutoRecord );
                // A start failure returns kProcFailed without calling the completion delegate.
                return AppConst.kProcFailed;
            }

            // Returns only after the worker reports alive, or has already ended (a job that ends
            // at once, e.g. for a condition whose search is gone). A StopTask that follows at once
            // then finds a running task and does not return INVALID_STATUS.
            while (this.IsTaskRuning() == false && this.m_thread.WaitOne(0) == false)
            {
                // Sleeping 1 ms per check keeps this wait from spinning a full core while the
                // worker comes up.
                Thread.Sleep(1);
            }

            AppTrace.Debug("Exit StartTask, reserveTaskType = " + this.ReserveTaskType + ", autoRecordReserveConditionId = " + this.AutoRecordReserveConditionId, ViewModelConst.cgAutoRecord );

            return PixResult.EDTV_SUCCESS;
        }

        /// <summary>
        /// 録画予約処理を停止します。
        /// </summary>
        /// <param name="isRestartLater">処理を停止後に処理を再開するかどうかのフラグ[true:処理を停止後に処理を再開する false:処理を中断する]</param>
        /// <returns></returns>
        /// <remarks>isRestartLaterとは、処理の開始時刻の設定が有効な場合に、
        /// 指定の時間が来て処理を再開することです。</remarks>
        public int StopTask(bool isRestartLater)
        {
            AppTrace.Debug("Enter StopTask, isRestartLater = " + isRestartLater, ViewModelConst.cgAutoRecord );

            // DeleteContents stops are always reported as TaskAborted, whatever isRestartLater
            // says; the other types map true to TaskStopped and false to TaskAborted. The code is
            // stored before stopping so the worker's own report, which reads the field, carries
            // it.
            if (this.ReserveTaskType == ReserveTaskType.DeleteContents)
            {
                this.m_TaskCompleteErrorCode = TaskCompleteErrorCode.TaskAborted;
            }
            else if (isRestartLater == true)
            {
                this.m_TaskCompleteErrorCode = TaskCompleteErrorCode.TaskStopped;
            }
            else
            {
                this.m_TaskCompleteErrorCode = TaskCompleteErrorCode.TaskAborted;
            }

            // INVALID_STATUS means no worker was alive to report, so the delegate is called here
            // with the code just stored and the method still returns success; any other failure
            // code is returned without calling the delegate.
            int errStopTaskThread = this.StopTaskThread();
            if (errStopTaskThread == PixResult.INVALID_STATUS)
            {
                AppTrace.Debug("StopTask: INVALID_STATUS", ViewModelConst.cgAutoRecord );
                if (this.m_taskCompleteDelegate != null)
                {
                    this.m_taskCompleteDelegate(this, this.m_TaskCompleteErrorCode);
                }
            }
            else if (PixResult.IsSuccess(errStopTaskThread) == false)
            {
                AppTrace.Debug("StopTask: errStopTaskThread = " + errStopTaskThread, ViewModelConst.cgAutoRecord );
                return errStopTaskThread;
            }

            AppTrace.Debug("Exit StopTask", ViewModelConst.cgAutoRecord );
            return PixResult.EDTV_SUCCESS;
        }

        /// <summary>
        /// タスクが実行中かを取得します。
        /// </summary>
        /// <returns>実行中:true 未実行:false</returns>
        private bool IsTaskRuning()
        {
            // A task counts as running only while it holds a worker that is still alive;
            // StopTaskThread nulls the field after a stop, and a worker that ended by itself
            // leaves a dead reference that also reads as not running.
            return (this.m_thread != null &&
                    this.m_thread.IsAlive == true);
        }

        /// <summary>
        /// 引数に設定されたタスク種別に対応するAction&lt;object&gt;を返す
        /// </summary>
        /// <param name="type">タスク種別</param>
        /// <param name="mode">動作モード</param>
        private Action<object> GetTaskAction(ReserveTaskType type, TaskExecutionMode mode)
        {
            // SetReservation and UpdateReservation in External mode both run StartAutoRecordApp,
            // which passes the type on to the helper; in Internal mode they run the in-process
            // bodies. Both delete types run in process in either mode, and an unlisted type leaves
            // the result null.
            Action<object> r = null;
            switch (type)
            {
                case ReserveTaskType.SetReservation:
                    if (mode == TaskExecutionMode.External) { r = (t) => { this.StartAutoRecordApp(t); }; }
                    else { r = (t) => { this.SetReservations();  }; }
                    break;
                case ReserveTaskType.DeleteReservation:
                    r = (t) => { this.DeleteReservations(); };
                    break;
                case ReserveTaskType.UpdateReservation:
                    if (mode == TaskExecutionMode.External) { r = (t) => { this.StartAutoRecordApp(t); }; }
                    else { r = (t) => { this.UpdateReservations(); }; }
                    break;
                case ReserveTaskType.DeleteContents:
                    r = (t) => { this.DeleteContents(); };
                    break;
                default:
                    // 到達しない
                    break;
            }
            return r;
        }

        /// <summary>
        /// 処理スレッドを停止します。
        /// </summary>
        /// <returns></returns>
        /// <remarks>処理が動いていない場合は、PixResult.INVALID_STATUSを返します。</remarks>
        private int StopTaskThread()
        {
            AppTrace.Debug("Enter StopTaskThread", ViewModelConst.cgAutoRecord);

            if (this.IsTaskRuning() == true)
            {
                try
                {
                    AppTrace.Debug("m_abortTaskThreadEvent.Set", ViewModelConst.cgAutoRecord);
                    // Setting the event first lets every job loop see the abort at its next check
                    // and releases StartAutoRecordApp's wait, which then releases the Mutex so a
                    // Sub task waiting on it signals its own abort.
                    if (this.m_abortTaskThreadEvent.Set() == false)
                    {
                        AppTrace.Debug("StopTaskThread: Set失敗", ViewModelConst.cgAutoRecord);
                    }

                    // While a helper process is recorded, the wait is on the process name rather
                    // than on the worker: the processes with that name are listed every 500 ms,
                    // and after 7000 ms (14 checks) the recorded process is killed. Any running
                    // process with that name keeps the loop waiting, not only the one this task
                    // started.
                    if (this.m_autoRecordProc != null)
                    {
                        int wtime = 0;
                        while (Process.GetProcessesByName(AUTO_RECORD_APP).Length > 0) 
                        {
                            Thread.Sleep(500);
                            wtime += 500;
                            if (wtime >= MAX_WAIT_TIME_UNTIL_THREAD_TERMINATE)
                            {
                                this.m_autoRecordProc.Kill();
                                break;
                            };
                        }
                    }
                    else
                    {
                        // Without a helper, the worker gets 7000 ms to notice the event; if it is
                        // still alive then, it is aborted and the delegate is called here with the
                        // stored code.
                        if (this.m_thread.WaitOne(MAX_WAIT_TIME_UNTIL_THREAD_TERMINATE) == false)
                        {
                            AppTrace.Debug("StopTaskThread: Task.WaitOne 失敗", ViewModelConst.cgAutoRecord);
                            this.m_thread.Abort();
                            if (this.m_taskCompleteDelegate != null)
                            {
                                this.m_taskCompleteDelegate(this, this.m_TaskCompleteErrorCode);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    AppTrace.Debug("StopTaskThread: ex.Message = " + ex.Message, ViewModelConst.cgAutoRecord);
                    // An exception during the stop returns kProcFailed and leaves m_thread set, so
                    // the task still reads as running while the worker is alive.
                    return AppConst.kProcFailed;
                }
            }
            else
            {
                AppTrace.Debug("StopTaskThread: this.m_taskThread == null || !this.m_taskThread.IsAlive", ViewModelConst.cgAutoRecord);
                return PixResult.INVALID_STATUS;
            }

            // Clearing the reference after a stop makes IsTaskRuning false even if the worker is
            // still finishing, so StartTask can create a new worker straight away.
            this.m_thread = null;

            AppTrace.Debug("Exit StopTaskThread", ViewModelConst.cgAutoRecord);

            return PixResult.EDTV_SUCCESS;
        }

        /// <summary>
        /// Worker body for External mode: it launches the helper executable with this task's
        /// condition and type, then holds the named Mutex until this task's abort event is
        /// signalled, so the worker thread lives exactly as long as the helper is being waited on.
        /// </summary>
        private void StartAutoRecordApp(object t)
        {
            ReserveTaskType type = (ReserveTaskType)t;

            AppTrace.Debug(string.Format("Enter StartAutoRecordApp({0})", type), ViewModelConst.cgAutoRecord);
            // The helper gets the condition ID and the task type name separated by a space; for
            // condition 3 and SetReservation the arguments are "3 SetReservation".
            string executorArg = string.Format("{0} {1}", this.AutoRecordReserveConditionId, type);
            // The path is built from the entry assembly's folder, so the helper must sit next to
            // the started program's executable.
            string executorPath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), 
                                               AUTO_RECORD_APP + ".exe");

            ProcessStartInfo psInfo = new ProcessStartInfo(executorPath, executorArg);
            psInfo.CreateNoWindow = true;    // コマンドプロンプト非表示

            // The Mutex is owned from here on, so a Sub instance that opened it by name stays
            // blocked on it: it is created owned, or, when an earlier Sub helper still holds the
            // name open, taken by waiting. Ownership is held until this task's abort event is
            // signalled, so the Sub side runs exactly as long as this helper process is being
            // waited on.
            using (Mutex mutex = new Mutex(true, ABORT_TASK_THREAD_MUTEX_NAME, out bool isCreatedNew))
            {
                if (!isCreatedNew)
                {
                    mutex.WaitOne();
                }
                // Raising events is enabled and the Exited handler attached right after the start;
                // that handler sets the abort event when the helper ends, which is what ends the
                // wait below on the normal path.
                this.m_autoRecordProc = Process.Start(psInfo);
                this.m_autoRecordProc.EnableRaisingEvents = true;
                this.m_autoRecordProc.Exited += this.autoRecordProc_Exited;
                AppTrace.Debug(string.Format("StartAutoRecordApp - start:{0}, wait for m_abortTaskThreadEvent signaled.", executorPath), ViewModelConst.cgAutoRecord);

                // WaitOne(-1) waits with no timeout; the event is set by the Exited handler, by
                // StopTaskThread or, on the Slave side, by the pool thread from StartTask.
                // ReleaseMutex has to run on this same thread, because a Mutex is owned by the
                // thread that acquired it.
                this.m_abortTaskThreadEvent.WaitOne(-1);
                mutex.ReleaseMutex();
            }

            AppTrace.Debug(string.Format("Exit StartAutoRecordApp({0})", type), ViewModelConst.cgAutoRecord);
        }

        /// <summary>
        /// 外部プロセスでおまかせ予約実行アプリケーションがExitした時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void autoRecordProc_Exited(object sender, EventArgs e)
        {
            // Raised by the Process object once the helper ends, not on the worker thread. The
            // handler unsubscribes itself, sets the abort event so StartAutoRecordApp releases the
            // Mutex and returns, reports the stored code, and then forgets the process so
            // StopTaskThread no longer polls for it.
            if (this.m_autoRecordProc != null)
            {
                this.m_autoRecordProc.Exited -= this.autoRecordProc_Exited;
            }

            this.m_abortTaskThreadEvent.Set();
            if (this.m_taskCompleteDelegate != null)
            {
                this.m_taskCompleteDelegate(this, this.m_TaskCompleteErrorCode);
            }
            this.m_autoRecordProc = null;
        }

        /// <summary>
        /// 検索結果の番組をおまかせ予約登録する処理
        /// </summary>
        private void SetReservations()
        {
            AppTrace.Debug("Enter SetReservations()", ViewModelConst.cgAutoRecord );
            // isNotifiedByInner is set only after the inner call has returned; the inner call
            // reports completion itself on its empty-list and normal-end paths.
            bool isNotifiedByInner = false;
            try
            {
                // A null result means the condition or its registered search is missing, or the
                // search failed; the method returns and the finally block reports completion.
                List<ContentMetadata> programMetadatas = this.GetSearchResultProgramMetadataList();
                if (programMetadatas == null)
                {
                    AppTrace.Debug("SetReservations(): programMetadatas == null", ViewModelConst.cgAutoRecord );
                    return;
                }

                int errSetReservations = this.SetReservations(programMetadatas, true);
                isNotifiedByInner = true;
                if (PixResult.IsSuccess(errSetReservations) == false)
                {
                    AppTrace.Debug("SetReservations(): errSetReservations = " + errSetReservations, ViewModelConst.cgAutoRecord );
                    return;
                }
            }
            catch (Exception ex)
            {
                AppTrace.Debug("[EXCEPTION] SetReservations(), " + ex.ToString(), ViewModelConst.cgAutoRecord );
            }
            finally
            {
                // In Internal mode the inner SetReservations(list, true) has already notified;
                // a job that ended before it (no condition or search) notifies here.
                if ((this.m_taskCompleteDelegate != null) &&
                    (this.TaskExecutionMode == TaskExecutionMode.External || !isNotifiedByInner))
                {
                    this.m_taskCompleteDelegate(this, this.m_TaskCompleteErrorCode);
                }
            }

            AppTrace.Debug("Exit SetReservations()", ViewModelConst.cgAutoRecord );
        }

        /// <summary>
        /// 指定された番組をおまかせ予約登録します。
        /// </summary>
        /// <param name="programMetadatas">おまかせ予約する番組リスト</param>
        /// <param name="callTaskCompleteDelegate">内部スレッドで実行時に完了通知を行うか否かのフラグ</param>
        /// <returns></returns>
        private int SetReservations(List<ContentMetadata> programMetadatas, bool callTaskCompleteDelegate)
        {
            AppTrace.Debug("Enter SetReservations, callTaskCompleteDelegate = " + callTaskCompleteDelegate, ViewModelConst.cgAutoRecord );

            // A null list returns EDTV_ERR_INVALID_ARGUMENT without calling the delegate, whatever
            // callTaskCompleteDelegate says.
            if (programMetadatas == null)
            {
                AppTrace.Debug("SetReservations: programMetadatas == null", ViewModelConst.cgAutoRecord );
                return PixResult.EDTV_ERR_INVALID_ARGUMENT;
            }

            AppTrace.Debug(string.Format("おまかせ予約しようとする番組リスト"), ViewModelConst.cgAutoRecord );
            foreach (ContentMetadata content in programMetadatas)
            {
                AppTrace.Debug(string.Format("\t{0}～{1} title:{2} [{3}] ProgramId:{4}",
                    content.ProgramStartTime, content.ProgramStartTime.Add(content.ProgramDuration),
                    content.ProgramInfo.EventName, content.ServiceName, content.ProgramId), ViewModelConst.cgAutoRecord );
            }

            // An empty list ends at once with success; completion is reported only when the caller
            // asked for it, so UpdateReservations, which passes false, reports on its own.
            if (programMetadatas.Count <= 0)
            {
                if (this.m_taskCompleteDelegate != null)
                {
                    if (callTaskCompleteDelegate == true)
                    {
                        this.m_taskCompleteDelegate(this, this.m_TaskCompleteErrorCode);
                    }
                }

                AppTrace.Debug("Exit SetReservations, callTaskCompleteDelegate = " + callTaskCompleteDelegate, ViewModelConst.cgAutoRecord );
                return PixResult.EDTV_SUCCESS;
            }

            // The reservation lookup is scoped by side: Slave asks GetAllReservationList for
            // S_HIGH, Main for S_ALL; S__ is only the starting value and is always replaced.
            BroadcastResolution broadcastResolution = BroadcastResolution.S__;
            if (LayerManager.GetInstance().IsSlave == true)
            {
                broadcastResolution = BroadcastResolution.S_HIGH;
            }
            else
            {
                broadcastResolution = BroadcastResolution.S_ALL;
            }

            List<ReservationInfoEx> reservationList = null;
            // Existing reservations are read once, before the loop, so reservations made during
            // this loop are not in the list; on a failed read the error code is returned without a
            // completion report.
            int errGetAllReservationList = this.GetAllReservationList(out reservationList, broadcastResolution);
            if (PixResult.IsSuccess(errGetAllReservationList) == false || reservationList == null)
            {
                AppTrace.Debug("SetReservations: errGetAllReservationList = " + errGetAllReservationList, ViewModelConst.cgAutoRecord );
                return errGetAllReservationList;
            }

            RecordMode recordMode = RecordMode.DR;
            bool isDetachableContents = false;

            // The SDK check and the reads of record mode and the detachable flag happen together
            // under the shared model lock. recordMode is always read from the settings;
            // isDetachableContents stays false unless offline recording is enabled.
            lock (MainWindowViewModel.s_syncModel)
            {
                if (LayerManager.GetInstance().IsSdkInitialized == false)
                {
                    AppTrace.Debug("SetReservations: SDK isn't initialized", ViewModelConst.cgAutoRecord );
                    return AppResult.STATE_NOT_ACTIVATED;
                }

                recordMode = LayerManager.GetInstance().IAppSetting.RecordMode;
                if (AppConfig.IsEnableOfflineRecord == true)
                {
                    isDetachableContents = LayerManager.GetInstance().IAppSetting.IsDetachableContents;
                }
            }

            // 重複している番組の中で、Program Start Time が以降の番組を除外
            programMetadatas = this.GetNoDuplicateProgramList(programMetadatas);

            // ユーザー個別削除したおまかせ予約録画の番組
            object[] dataArray1 = new object[1];
            // By this point the list has been sorted and cut down to non-overlapping programs. The
            // user-deleted set is read from row 0 of the view-model settings table into a
            // one-element array; any result other than EDTV_SUCCESS ends the job with kProcFailed.
            int errGetValue = DBManager.GetInstance().GetValue(DBInfo.ViewModelSettingInfo, 0, Record.UserDeleteAutoRecordReserveProgramIdAndEndTimes, ref dataArray1);
            if (errGetValue != PixResult.EDTV_SUCCESS)
            {
                AppTrace.Debug("SetReservations: errGetValue = " + errGetValue, ViewModelConst.cgAutoRecord);
                return AppConst.kProcFailed;
            }
            // The stored object is cast to a dictionary keyed by program ID; a null entry is
            // allowed and only skips the user-deleted check below.
            Dictionary<uint, DateTime> userDeletedProgramList = (Dictionary<uint, DateTime>)dataArray1[0];

            // isSetProgramReservation gates the pacing wait: it starts true so the first program
            // waits, is cleared on each pass, and is set again only after a successful
            // reservation, so skipped or failed programs cost no wait. For A (radio), B (new) and
            // C (new) where B succeeds, waits happen before A and before C only.
            bool isSetProgramReservation = true;
            foreach (ContentMetadata programMetadata in programMetadatas)
            {
                if (isSetProgramReservation == true)
                {
                    // お待ち時間を削る
                    if (this.m_abortTaskThreadEvent.WaitOne(SLEEP_TIME_BETWEEN_USE_SDK) == true)
                    {
                        // シグナルを受信したときは、処理を中断する
                        AppTrace.Debug("SetReservations: シグナルを受信したので、スレッドを終了する。", ViewModelConst.cgAutoRecord);

                        // WaitOne with the pacing time serves as both the sleep and the abort
                        // check: it returns true as soon as the event is signalled, ending the
                        // loop, and the completion report after the loop still runs.
                        break;
                    }
                }

                isSetProgramReservation = false;

                // Only TV, TempTV and PromotionTV services are reserved; any other service type is
                // skipped, and with the flag already cleared the next program does not wait.
                switch (programMetadata.ChannelInfo.ServiceType)
                {
                    case ServiceType.TV:
                    case ServiceType.TempTV:
                    case ServiceType.PromotionTV:
                        break;

                    default:
                        continue;
                }

                // すでに同じ番組が予約登録されているかチェック
                if (reservationList.Any(reservationInfo => reservationInfo.RecordParameter.RecordType == RecordType.Event &&
                                                             reservationInfo.RecordParameter.TargetId == programMetadata.ProgramId) == true)
                {
                    // A program counts as already reserved when any listed reservation is an Event
                    // reservation whose target ID equals its program ID, whoever created that
                    // reservation.
                    AppTrace.Debug("SetReservations: 同じ番組がすでに予約登録されているので、おまかせ予約を登録しない。" +
                                    "ProgramId = " + programMetadata.ProgramId +
                                    ", BroadcastTypes = " + programMetadata.BroadcastingType +
                                    ", ServiceId = " + programMetadata.ServiceId +
                                    ", StartTime = " + programMetadata.ProgramStartTime +
                                    ", Duration = " + programMetadata.ProgramDuration +
                                    ", EventName = " + programMetadata.EventName, ViewModelConst.cgAutoRecord);
                    continue;
                }

                // ユーザー個別削除したおまかせ予約録画の番組かチェック
                if (userDeletedProgramList != null && userDeletedProgramList.ContainsKey(programMetadata.ProgramId) == true)
                {
                    // Programs the user removed from earlier auto reservations are not re-added;
                    // they are matched by program ID alone, and the stored end time is not
                    // consulted here.
                    AppTrace.Debug("SetReservations: 以前にユーザーが個別削除したおまかせ予約録画の番組なので、おまかせ予約を登録しない。" +
                                    "ProgramId = " + programMetadata.ProgramId +
                                    ", BroadcastTypes = " + programMetadata.BroadcastingType +
                                    ", ServiceId = " + programMetadata.ServiceId +
                                    ", StartTime = " + programMetadata.ProgramStartTime +
                                    ", Duration = " + programMetadata.ProgramDuration +
                                    ", EventName = " + programMetadata.EventName, ViewModelConst.cgAutoRecord);
                    continue;
                }

                // Each reservation is a one-time AutoRecord reservation tagged with this condition
                // ID, which is how DeleteReservations and UpdateReservations find it later.
                ReservationListViewModel reservationListViewModel = this.ReservationListViewModel;
                int errSetProgramReservation = reservationListViewModel.SetProgramReservation(AppReservationType.AutoRecord,
                                                                                                programMetadata.ProgramId,
                                                                                                AppRepeatType.Once,
                                                                                                recordMode,
                                                                                                isDetachableContents,
                                                                                                this.AutoRecordReserveConditionId,
                                                                                                false);

                // STATE_NOT_ACTIVATED means the SDK went away: the outcome becomes TaskStopped and
                // the loop ends. Any other failure only skips that program, leaving the pacing
                // flag false.
                if (errSetProgramReservation == AppResult.STATE_NOT_ACTIVATED)
                {
                    AppTrace.Debug("SetReservations: SDKが破棄されたので、スレッドを終了する。", ViewModelConst.cgAutoRecord );
                    this.m_TaskCompleteErrorCode = TaskCompleteErrorCode.TaskStopped;
                    break;
                }
                else if (PixResult.IsSuccess(errSetProgramReservation) == false)
                {
                    AppTrace.Debug("SetReservations: errSetProgramReservation = " + errSetProgramReservation + ", ProgramId = " + programMetadata.ProgramId, ViewModelConst.cgAutoRecord );
                    continue;
                }

                isSetProgramReservation = true;
            }

            // Completion is reported after the loop whether it ran to the end, hit the abort event
            // or lost the SDK, with whichever code is stored by then.
            if (this.m_taskCompleteDelegate != null)
            {
                if (callTaskCompleteDelegate == true)
                {
                    this.m_taskCompleteDelegate(this, this.m_TaskCompleteErrorCode);
                }
            }

            AppTrace.Debug("Exit SetReservations, callTaskCompleteDelegate = " + callTaskCompleteDelegate, ViewModelConst.cgAutoRecord );
            return PixResult.EDTV_SUCCESS;
        }

        /// <summary>
        /// 同じ放送局になり、Program Start Time が以降の番組を除外する。
        /// </summary>
        /// <param name="programs">おまかせ予約する番組リスト</param>
        private List<ContentMetadata> GetNoDuplicateProgramList(List<ContentMetadata> programs)
        {
            // Keeps, among programs that overlap in time, the one that starts earliest; the
            // overlap test ignores service and channel. Null input gives an empty list.
            List<ContentMetadata> noDuplicateProgramList = new List<ContentMetadata>();

            if (programs == null)
            {
                return noDuplicateProgramList;
            }

            // Sorts the caller's list in place by start time, so the caller sees the new order
            // too; List.Sort is not stable, so programs with equal start times may change places.
            programs.Sort(ComparerProgramStartTime);

            AppTrace.Debug(string.Format("重複している番組リスト"), ViewModelConst.cgAutoRecord);
            List<ContentMetadata> contents = new List<ContentMetadata>();
            // Each program not yet excluded excludes every other program ID whose start lies in
            // its own [start, end) window. Example: A 10:00–11:00, B 10:30–11:30, C 11:00–12:00: A
            // excludes B (10:30 is before 11:00) but not C (11:00 is not before 11:00); B is
            // skipped as excluded, so it cannot exclude C; result A and C. Of two programs
            // starting together, the one sorted first is kept.
            foreach (ContentMetadata metadata1 in programs)
            {
                foreach (ContentMetadata metadata2 in programs)
                {
                    if (!contents.Contains(metadata1))
                    {
                        if ((metadata1.ProgramStartTime <= metadata2.ProgramStartTime) &&
                            (metadata1.ProgramStartTime.Add(metadata1.ProgramDuration) > metadata2.ProgramStartTime))
                        {
                            if (!metadata1.ProgramId.Equals(metadata2.ProgramId))
                            {
                                if (!contents.Contains(metadata2))
                                {
                                    contents.Add(metadata2);
                                    AppTrace.Debug(string.Format("\t{0}～{1} title:{2} [{3}] ProgramId:{4}",
                                            metadata2.ProgramStartTime,
                                            metadata2.ProgramStartTime.Add(metadata2.ProgramDuration),
                                            metadata2.ProgramInfo.EventName,
                                            metadata2.ServiceName,
                                            metadata2.ProgramId), ViewModelConst.cgAutoRecord);
                                }
                            }
                        }
                    }
                }
            }

            AppTrace.Debug(string.Format("重複チェック後の番組リスト"), ViewModelConst.cgAutoRecord);
            // The second pass copies the survivors, keeping the sorted order.
            foreach (ContentMetadata metadata in programs)
            {
                if (!contents.Contains(metadata))
                {
                    noDuplicateProgramList.Add(metadata);
                    AppTrace.Debug(string.Format("\t{0}～{1} title:{2} [{3}] ProgramId:{4}",
                        metadata.ProgramStartTime, metadata.ProgramStartTime.Add(metadata.ProgramDuration),
                        metadata.ProgramInfo.EventName, metadata.ServiceName, metadata.ProgramId), ViewModelConst.cgAutoRecord );
                }
            }

            return noDuplicateProgramList;
        }
        /// <summary>
        /// Orders by ProgramStartTime only; used as the comparison for List.Sort above.
        /// </summary>
        private static int ComparerProgramStartTime(ContentMetadata x, ContentMetadata y)
        {
            return x.ProgramStartTime.CompareTo(y.ProgramStartTime);
        }

        /// <summary>
        /// このおまかせ予約条件でまかせ予約した要素をすべて削除する処理
        /// </summary>
        private void DeleteReservations()
        {
            // Reads every not-yet-completed reservation with no broadcast filter (S__), collects
            // this condition's AutoRecord reservation IDs and deletes them in one SDK call. The
            // finally block reports completion on every path, including failed reads and
            // exceptions; this job has no abort check.
            AppTrace.Debug("Enter DeleteReservations", ViewModelConst.cgAutoRecord );

            try
            {
                List<ReservationInfoEx> reservationList = null;
                int errGetAllReservationList = this.GetAllReservationList(out reservationList);
                if (PixResult.IsSuccess(errGetAllReservationList) == false || reservationList == null)
                {
                    AppTrace.Debug("DeleteReservations: errGetAllReservationList = " + errGetAllReservationList, ViewModelConst.cgAutoRecord );
                    return;
                }

                List<uint> reservationIdList = new List<uint>();
                foreach (ReservationInfoEx reservationInfo in reservationList)
                {
                    // この おまかせ予約条件 の おまかせ予約を抽出
                    if (reservationInfo.AppReservationType == AppReservationType.AutoRecord &&
                        reservationInfo.AutoRecordReserveConditionId == this.AutoRecordReserveConditionId)
                    {
                        reservationIdList.Add(reservationInfo.ReservationId);
                    }
                }

                // With no matching reservation nothing is deleted and the stored code stays as it
                // was.
                if (reservationIdList.Count > 0)
                {
                    ReservationListViewModel reservationListViewModel = this.ReservationListViewModel;
                    int errDeleteReservationsFromSDK = reservationListViewModel.DeleteReservationsFromSDK(reservationIdList.ToArray());
                    // Only STATE_NOT_ACTIVATED changes the outcome, to TaskStopped.
                    if (errDeleteReservationsFromSDK == AppResult.STATE_NOT_ACTIVATED)
                    {
                        AppTrace.Debug("DeleteReservations: SDKが破棄されたので、スレッドを終了する。", ViewModelConst.cgAutoRecord );
                        this.m_TaskCompleteErrorCode = TaskCompleteErrorCode.TaskStopped;
                    }
                }
            }
            catch (Exception ex)
            {
                AppTrace.Debug("[EXCEPTION] DeleteReservations(), " + ex.ToString(), ViewModelConst.cgAutoRecord );
            }
            finally
            {
                if (this.m_taskCompleteDelegate != null)
                {
                    this.m_taskCompleteDelegate(this, this.m_TaskCompleteErrorCode);
                }
            }

            AppTrace.Debug("Exit DeleteReservations", ViewModelConst.cgAutoRecord );
        }

        /// <summary>
        /// 検索結果から番組を除外した予約要素をすべて削除したあと、
        /// 検索結果の番組を予約登録する処理
        /// </summary>
        private void UpdateReservations()
        {
            // Removes this condition's auto reservations whose program has dropped out of the
            // search result, then reserves the current result through SetReservations with
            // reporting off, and reports once in the finally block. Example: reservations for
            // programs 1 and 2, search now returns 2 and 3: program 1's reservation is deleted, 2
            // is skipped by SetReservations as already reserved, and 3 is added.
            AppTrace.Debug("Enter UpdateReservations", ViewModelConst.cgAutoRecord );

            try
            {
                List<ContentMetadata> programMetadatas = this.GetSearchResultProgramMetadataList();
                if (programMetadatas == null)
                {
                    AppTrace.Debug("UpdateReservations: programMetadatas == null", ViewModelConst.cgAutoRecord );
                    return;
                }

                // Same side split as in SetReservations: Slave reads S_HIGH reservations, Main
                // reads S_ALL.
                BroadcastResolution broadcastResolution = BroadcastResolution.S__;
                if (LayerManager.GetInstance().IsSlave == true)
                {
                    broadcastResolution = BroadcastResolution.S_HIGH;
                }
                else
                {
                    broadcastResolution = BroadcastResolution.S_ALL;
                }

                List<ReservationInfoEx> reservationList = null;
                int errGetAllReservationList = this.GetAllReservationList(out reservationList, broadcastResolution);
                if (PixResult.IsSuccess(errGetAllReservationList) == false || reservationList == null)
                {
                    AppTrace.Debug("UpdateReservations: errGetAllReservationList = " + errGetAllReservationList, ViewModelConst.cgAutoRecord );
                    return;
                }

                foreach (ReservationInfoEx reservationInfo in reservationList)
                {
                    // The abort check comes before each reservation with no wait. After a break
                    // the code still goes on to SetReservations, whose first pacing wait sees the
                    // signalled event and ends its loop at once.
                    if (this.m_abortTaskThreadEvent.WaitOne(0) == true)
                    {
                        // シグナルを受信したときは、処理を中断する
                        AppTrace.Debug("UpdateReservations: シグナルを受信したので、スレッドを終了する。", ViewModelConst.cgAutoRecord);

                        break;
                    }

                    if (reservationInfo.AppReservationType == AppReservationType.AutoRecord &&
                        reservationInfo.AutoRecordReserveConditionId == this.AutoRecordReserveConditionId)
                    {
                        // おまかせ予約で登録された予約の中に、番組検索結果テーブルに含まれない番組の予約があったら削除する
                        bool isPresent = false;
                        // Presence is tested against the full search result, before overlap
                        // removal, so a program that SetReservations would drop as overlapping
                        // still keeps its existing reservation.
                        foreach (ContentMetadata programMetadata in programMetadatas)
                        {
                            if (reservationInfo.RecordParameter.TargetId == programMetadata.ProgramId)
                            {
                                isPresent = true;
                                break;
                            }
                        }

                        if (isPresent == false)
                        {
                            ReservationListViewModel reservationListViewModel = this.ReservationListViewModel;
                            // Deletes one reservation per call with both flags false, then sleeps
                            // the pacing time; a failed delete other than STATE_NOT_ACTIVATED is
                            // logged and the loop moves on.
                            int errDeleteReservationsFromSDK
                                = reservationListViewModel.DeleteReservationsFromSDK(new uint[] { reservationInfo.ReservationId },
                                                                                            false,
                                                                                            false);
                            if (errDeleteReservationsFromSDK == AppResult.STATE_NOT_ACTIVATED)
                            {
                                AppTrace.Debug("UpdateReservations: SDKが破棄されたので、スレッドを終了する。", ViewModelConst.cgAutoRecord );
                                this.m_TaskCompleteErrorCode = TaskCompleteErrorCode.TaskStopped;
                                break;
                            }
                            else if (PixResult.IsSuccess(errDeleteReservationsFromSDK) == false)
                            {
                                AppTrace.Debug("UpdateReservations: errDeleteReservationsFromSDK = " + errDeleteReservationsFromSDK + ", ReservationId = " + reservationInfo.ReservationId, ViewModelConst.cgAutoRecord );
                            }

                            // SDKのアクセス頻度を下げるためのスリープ
                            Thread.Sleep(this.SLEEP_TIME_BETWEEN_USE_SDK);
                        }
                    }
                }

                // Passing false keeps SetReservations from reporting, so the finally block below
                // is this job's single report on the normal path.
                int errSetReservations = this.SetReservations(programMetadatas, false);
                if (PixResult.IsSuccess(errSetReservations) == false)
                {
                    AppTrace.Debug("UpdateReservations: errSetReservations = " + errSetReservations, ViewModelConst.cgAutoRecord );
                }
            }
            catch (Exception ex)
            {
                AppTrace.Debug("[EXCEPTION] UpdateReservations(), " + ex.ToString(), ViewModelConst.cgAutoRecord );
            }
            finally
            {
                if (this.m_taskCompleteDelegate != null)
                {
                    this.m_taskCompleteDelegate(this, this.m_TaskCompleteErrorCode);
                }
            }

            AppTrace.Debug("Exit UpdateReservations", ViewModelConst.cgAutoRecord );
        }

        /// <summary>
        /// おまかせ予約の検索条件の検索条件に一致する検索結果を取得する。
        /// </summary>
        /// <returns>成功:検索結果の番組リスト 失敗:null</returns>
        private List<ContentMetadata> GetSearchResultProgramMetadataList()
        {
            AppTrace.Debug("Enter GetSearchResultProgramMetadataList", ViewModelConst.cgAutoRecord );

            // The condition is looked up by ID and its registered search by the condition's search
            // name; when either is missing the method returns null, which both callers treat as
            // nothing to do before reporting completion.
            AutoRecordReserveCondition autoRecordReserveCondition = this.m_autoRecordReserveViewModel.GetAutoRecordReserveCondition(this.AutoRecordReserveConditionId);
            if (autoRecordReserveCondition == null)
            {
                AppTrace.Debug("GetSearchResultProgramMetadataList: autoRecordReserveCondition == null", ViewModelConst.cgAutoRecord );
                return null;
            }

            SearchProgramListViewModel searchProgramListViewModel = this.SearchProgramListViewModel;
            CommonSearchCondition commonSearchCondition = searchProgramListViewModel.GetRegisteredSearchCondition(autoRecordReserveCondition.SearchConditionName);
            if (commonSearchCondition == null)
            {
                AppTrace.Debug("GetSearchResultProgramMetadataList: commonSearchCondition == null", ViewModelConst.cgAutoRecord );
                return null;
            }

            // Results are requested in ascending start-time order.
            Collection<SortItem> sortItems = new Collection<SortItem>();
            SortItem sortItem = new SortItem();
            sortItem.SearchKey = SearchKey.StartTime;
            sortItem.OrderType = OrderType.Ascending;
            sortItems.Add(sortItem);

            List<ContentMetadata> contents = searchProgramListViewModel.GetSearchResultContentMetadataList(commonSearchCondition, sortItems);
            if (contents == null)
            {
                AppTrace.Debug("GetSearchResultProgramMetadataList: programMetadatas == null", ViewModelConst.cgAutoRecord );
                return null;
            }

            List< ContentMetadata > resList = new List<ContentMetadata>();
            // Side split by broadcast type: Slave keeps everything except ADTV, while Main keeps
            // only ADTV and also drops 8K programs. IsSlave is read again for each program.
            foreach ( var c in contents )
            {
                if ( LayerManager.GetInstance().IsSlave )
                {
                    // サブ上では、放送波がADTVの番組を録画対象から除外
                    if ( c.BroadcastingType == BroadcastingType.ADTV )
                        continue;
                }
                else
                {
                    // 録画対象の放送波がADTV以外を除外
                    if ( c.BroadcastingType != BroadcastingType.ADTV )
                        continue;

                    // 8Kの番組を除外
                    if ( c.IsProgram8K == true ) 
                        continue;
                }

                resList.Add( c );
            }

            AppTrace.Debug("Exit GetSearchResultProgramMetadataList", ViewModelConst.cgAutoRecord );
            return resList;
        }

        /// <summary>
        /// 予約されているすべての番組を取得する
        /// </summary>
        /// <param name="reservationList">[out]予約リスト(録画完了済みは除く)</param>
        /// <returns>処理結果</returns>
        private int GetAllReservationList(out List<ReservationInfoEx> reservationList, BroadcastResolution resolution = BroadcastResolution.S__)
        {
            AppTrace.Debug("Enter GetAllReservationList", ViewModelConst.cgAutoRecord );

            // The out list is created before any check, so callers get an empty list rather than
            // null on every failure path.
            reservationList = new List<ReservationInfoEx>();

            List<ReservationInfoEx> reservationInfoExList = null;
            lock (MainWindowViewModel.s_syncModel)
            {
                if (LayerManager.GetInstance().IsSdkInitialized == false)
                {
                    AppTrace.Debug("GetAllReservationList: SDK isn't initialized", ViewModelConst.cgAutoRecord );
                    return AppResult.STATE_NOT_ACTIVATED;
                }

                // The search is built and run under the shared model lock after the SDK check:
                // S_HIGH keeps BroadcastType equal to ADTV, S_ALL keeps every other type, and S__
                // or an unknown value passes null search items.
                Collection<SearchItem> searchItems = null;
                switch (resolution)
                {
                    case BroadcastResolution.S_HIGH:
                        // サブの場合、HIGH の予約のみ検索します。
                        SearchItem searchItem0 = new SearchItem();
                        searchItem0.SearchLogic = SearchLogic.Or;
                        searchItem0.SearchKey = SearchKey.BroadcastType;
                        searchItem0.ConditionType = ConditionType.Equal;
                        searchItem0.Value = BroadcastTypes.ADTV;
                        searchItems = new Collection<SearchItem>();
                        searchItems.Add(searchItem0);
                        break;
                    case BroadcastResolution.S_ALL:
                        // メインの場合、HIGH 以外の予約を検索します。
                        SearchItem searchItem2 = new SearchItem();
                        searchItem2.SearchLogic = SearchLogic.Or;
                        searchItem2.SearchKey = SearchKey.BroadcastType;
                        searchItem2.ConditionType = ConditionType.NotEqual;
                        searchItem2.Value = BroadcastTypes.ADTV;
                        searchItems = new Collection<SearchItem>();
                        searchItems.Add(searchItem2);
                        break;
                    case BroadcastResolution.S__:
                        break;
                    default:
                        AppTrace.Error("Unknown resolution: " + resolution, ViewModelConst.cgAutoRecord);
                        break;
                }

                int errGetReservationList = LayerManager.GetInstance().IReserve.GetReservationList(searchItems, null, out reservationInfoExList);
                if (PixResult.IsSuccess(errGetReservationList) == false || reservationInfoExList == null)
                {
                    AppTrace.Debug("GetAllReservationList: errGetReservationList=" + errGetReservationList, ViewModelConst.cgAutoRecord );
                    return errGetReservationList;
                }
            }

            // Filtering happens outside the lock: reservations in the CompleteExecute state are
            // dropped and every other state is kept.
            foreach (ReservationInfoEx reservationInfo in reservationInfoExList)
            {
                if (reservationInfo.ReservationState != ReservationState.CompleteExecute)
                {
                    reservationList.Add(reservationInfo);
                }
            }

            AppTrace.Debug("Exit GetAllReservationList", ViewModelConst.cgAutoRecord );
            return PixResult.EDTV_SUCCESS;
        }

        /// <summary>
        /// 視聴済かつ保護されていない録画済番組から、録画日時が近い番組を削除する
        /// </summary>
        private void DeleteContents()
        {
            AppTrace.Debug("Enter DeleteContents", ViewModelConst.cgAutoRecord );

            // Dispatches on TargetType and reports completion afterwards whatever the sub-method
            // did; an unknown type only logs a warning.
            switch (this.TargetType)
            {
                case TargetType.ContentsNumber:
                    this.DeleteContentsByContentsNumber(this.TargetValue);
                    break;
                case TargetType.NotPlayPeriod:
                    this.DeleteContentsByNotPlayPeriod(this.TargetValue);
                    break;
                case TargetType.DiskCapacity:
                    this.DeleteContentsByDiskCapacity();
                    break;
                default:
                    AppTrace.Warn("DeleteContents: TargetType is invalid", ViewModelConst.cgAutoRecord );
                    break;
            }

            if (this.m_taskCompleteDelegate != null)
            {
                this.m_taskCompleteDelegate(this, this.m_TaskCompleteErrorCode);
            }

            AppTrace.Debug("Exit DeleteContents", ViewModelConst.cgAutoRecord );
            return;
        }

        /// <summary>
        /// ターゲットタイプが「Contents number」の場合の視聴済かつ保護されていない録画済番組から、録画日時が近い番組を削除する
        /// </summary>
        private void DeleteContentsByContentsNumber(int maxRecordCount)
        {
            // Keeps at most maxRecordCount auto-recorded contents by deleting from the oldest
            // start time forward. Example: 12 listed with a limit of 10 gives countDeleteTarget 2,
            // and the loop runs until two deletions succeed; a failed delete is not counted, so
            // the next content is tried instead. A limit of 0 or less does nothing.
            AppTrace.Debug("Enter DeleteContentsByContentsNumber, maxRecordCount = " + maxRecordCount, ViewModelConst.cgAutoRecord );

            if (maxRecordCount <= 0)
            {
                AppTrace.Warn("DeleteContentsByContentsNumber: maxRecordCount <= 0", ViewModelConst.cgAutoRecord);
                return;
            }

            List<ContentMetadata> autoRecordList = new List<ContentMetadata>();
            // The list holds only unprotected auto-recorded contents in ascending start-time
            // order; on failure it comes back empty, which the count check treats as nothing over
            // the limit.
            this.GetAutoRecordListInAscendingOrder(out autoRecordList);
            if (autoRecordList.Count <= maxRecordCount)
            {
                AppTrace.Debug("DeleteContentsByContentsNumber: autoRecordList.Count <= maxRecordCount", ViewModelConst.cgAutoRecord );
                return;
            }

            int countDeleteTarget = autoRecordList.Count - maxRecordCount;
            AppTrace.Debug("DeleteContentsByContentsNumber: 削除する数 = " + countDeleteTarget, ViewModelConst.cgAutoRecord );

            int countDeleted = 0;
            // コンテンツ削除の実処理を持ったViewModelを取得します
            ContentsListViewModel contentsListViewModel = this.m_autoRecordReserveViewModel.ProgramListViewModel.SubWindowViewModel.ContentsListViewModel;

            // 録画日時が古い番組順に削除する
            for ( int i = 0; i < autoRecordList.Count; i++)
            {
                if (this.m_abortTaskThreadEvent.WaitOne(0) == true)
                {
                    // シグナルを受信したときは、処理を中断する
                    AppTrace.Debug("DeleteContentsByContentsNumber: シグナルを受信したので、スレッドを終了する。", ViewModelConst.cgAutoRecord);

                    break;
                }

                // 保護されていないものなら削除する。
                if (autoRecordList[i].DeleteProtected == false)
                {
                    int errDeleteRecordContent = contentsListViewModel.DeleteRecordContent(autoRecordList[i].ContentId, false);
                    if (PixResult.IsSuccess(errDeleteRecordContent) == true)
                    {
                        countDeleted++;
                    }
                    else if (errDeleteRecordContent == AppResult.STATE_NOT_ACTIVATED)
                    {
                        AppTrace.Debug("DeleteContentsByContentsNumber: SDKが破棄されたので、スレッドを終了する。", ViewModelConst.cgAutoRecord );
                        // An SDK loss in the content jobs is stored as TaskAborted, while the
                        // reservation jobs store TaskStopped.
                        this.m_TaskCompleteErrorCode = TaskCompleteErrorCode.TaskAborted;
                        break;
                    }
                    else
                    {
                        AppTrace.Debug("DeleteContentsByContentsNumber: errDeleteRecordContent = " + errDeleteRecordContent + ", ContentId = " + autoRecordList[i].ContentId, ViewModelConst.cgAutoRecord );
                    }


                    // The target check follows every attempt, whether it succeeded or not, and the
                    // pacing sleep is skipped once the target is reached.
                    if (countDeleteTarget == countDeleted)
                    {
                        break;
                    }

                    // SDKのアクセス頻度を下げるためのスリープ
                    Thread.Sleep(this.SLEEP_TIME_BETWEEN_USE_SDK);
                }
            }

            AppTrace.Debug("Exit DeleteContentsByContentsNumber, 削除した数 = " + countDeleted, ViewModelConst.cgAutoRecord );

            return;
        }

        /// <summary>
        /// ターゲットタイプが「Not Play Period」の場合の視聴済かつ保護されていない録画済番組から、録画日時が近い番組を削除する
        /// </summary>
        private void DeleteContentsByNotPlayPeriod(int maxRecordPeriod)
        {
            // Deletes unplayed, unprotected auto-recorded contents whose recording ended at least
            // maxRecordPeriod whole days ago. TimeSpan.Days truncates: with a 7-day limit, an end
            // time 6 days 23 hours ago gives 6 and is kept, while 7 days 1 hour ago gives 7 and is
            // deleted.
            AppTrace.Debug("Enter DeleteContentsByNotPlayPeriod, maxRecordPeriod = " + maxRecordPeriod, ViewModelConst.cgAutoRecord );

            if (maxRecordPeriod <= 0)
            {
                AppTrace.Warn("DeleteContentsByNotPlayPeriod: maxRecordPeriod <= 0", ViewModelConst.cgAutoRecord );
                return;
            }

            List<ContentMetadata> autoRecordList = new List<ContentMetadata>();
            this.GetAutoRecordListInAscendingOrder(out autoRecordList);
            if (autoRecordList.Count == 0)
            {
                AppTrace.Debug("DeleteContentsByNotPlayPeriod: autoRecordList.Count == 0", "[VM:Record]" );
                return;
            }

            // 再生されなかった日数を計算する
            // 保護されていないものなら削除する。
            DateTime currentDateTime = DateTime.Now;
            // The receiver's clock is preferred and the local clock is the fallback when reading
            // it fails; currentDateTime is an out argument, so the earlier DateTime.Now is
            // replaced by whatever the call writes.
            int errGetReceiverCurrentTime = LayerManager.GetInstance().IAppSetting.GetReceiverCurrentTime(out currentDateTime);
            if (PixResult.IsSuccess(errGetReceiverCurrentTime) == false)
            {
                AppTrace.Debug("DeleteContentsByNotPlayPeriod: errGetReceiverCurrentTime = " + errGetReceiverCurrentTime, "[VM:Record]" );
                currentDateTime = DateTime.Now;
            }

            // コンテンツ削除の実処理を持ったViewModelを取得します
            ContentsListViewModel contentsListViewModel = this.m_autoRecordReserveViewModel.ProgramListViewModel.SubWindowViewModel.ContentsListViewModel;

            // 録画日時が古い番組順に削除する
            for ( int i = 0; i < autoRecordList.Count; i++)
            {
                // Every listed content is tested, but the abort check and the pacing sleep apply
                // only to contents that qualify, so contents that do not match are passed over
                // without waiting.
                if ((currentDateTime - autoRecordList[i].RecordEndTime).Days >= maxRecordPeriod &&
                     autoRecordList[i].IsFileWatched == false &&
                     autoRecordList[i].DeleteProtected == false)
                {
                    if (this.m_abortTaskThreadEvent.WaitOne(0) == true)
                    {
                        // シグナルを受信したときは、処理を中断する
                        AppTrace.Debug("DeleteContentsByNotPlayPeriod: シグナルを受信したので、スレッドを終了する。", ViewModelConst.cgAutoRecord);

                        break;
                    }

                    int errDeleteRecordContent = contentsListViewModel.DeleteRecordContent(autoRecordList[i].ContentId, false);
                    if (errDeleteRecordContent == AppResult.STATE_NOT_ACTIVATED)
                    {
                        AppTrace.Debug("DeleteContentsByNotPlayPeriod: SDKが破棄されたので、スレッドを終了する。", ViewModelConst.cgAutoRecord );
                        this.m_TaskCompleteErrorCode = TaskCompleteErrorCode.TaskAborted;
                        break;
                    }
                    else if (PixResult.IsSuccess(errDeleteRecordContent) == false)
                    {
                        AppTrace.Debug("DeleteContentsByNotPlayPeriod: errDeleteRecordContent = " + errDeleteRecordContent + ", ContentId = " + autoRecordList[i].ContentId, ViewModelConst.cgAutoRecord );
                    }

                    // SDKのアクセス頻度を下げるためのスリープ
                    Thread.Sleep(this.SLEEP_TIME_BETWEEN_USE_SDK);
                }
            }

            AppTrace.Debug("Exit DeleteContentsByNotPlayPeriod", ViewModelConst.cgAutoRecord );
            return;
        }

        /// <summary>
        /// ターゲットタイプが「Disk Capacity」の場合の視聴済かつ保護されていない録画済番組から、録画日時が近い番組を削除する
        /// </summary>
        private void DeleteContentsByDiskCapacity()
        {
            AppTrace.Debug("Enter DeleteContentsByDiskCapacity", ViewModelConst.cgAutoRecord );

            // Deletion runs only while the view model reports that the remaining volume is not
            // enough; if it is already enough, nothing is listed or deleted.
            if (this.m_autoRecordReserveViewModel.IsRemainingVolumeEnough() == true)
            {
                AppTrace.Debug("DeleteContentsByDiskCapacity: Remaining volume is enough", "[VM:Record]" );
                return;
            }

            List<ContentMetadata> autoRecordList = new List<ContentMetadata>();
            this.GetAutoRecordListInAscendingOrder(out autoRecordList);
            if (autoRecordList.Count == 0)
            {
                AppTrace.Debug("DeleteContentsByDiskCapacity: autoRecordList.Count == 0", "[VM:Record]" );
                return;
            }

            // コンテンツ削除の実処理を持ったViewModelを取得します
            ContentsListViewModel contentsListViewModel = this.m_autoRecordReserveViewModel.ProgramListViewModel.SubWindowViewModel.ContentsListViewModel;

            // 録画日時が古い番組順に削除する
            for ( int i = 0; i < autoRecordList.Count; i++)
            {
                // The volume check is repeated before every deletion, oldest first, so the loop
                // stops as soon as space suffices: if freeing the two oldest unprotected contents
                // is enough, the third pass breaks before deleting anything.
                if (this.m_autoRecordReserveViewModel.IsRemainingVolumeEnough() == true)
                {
                    break;
                }

                if (this.m_abortTaskThreadEvent.WaitOne(0) == true)
                {
                    // シグナルを受信したときは、処理を中断する
                    AppTrace.Debug("DeleteContentsByDiskCapacity: シグナルを受信したので、スレッドを終了する。", ViewModelConst.cgAutoRecord);

                    break;
                }

                // 保護されていないものなら削除する。
                if (autoRecordList[i].DeleteProtected == false)
                {
                    int errDeleteRecordContent = contentsListViewModel.DeleteRecordContent(autoRecordList[i].ContentId, false);
                    if (errDeleteRecordContent == AppResult.STATE_NOT_ACTIVATED)
                    {
                        AppTrace.Debug("DeleteContentsByDiskCapacity: SDKが破棄されたので、スレッドを終了する。", ViewModelConst.cgAutoRecord );
                        this.m_TaskCompleteErrorCode = TaskCompleteErrorCode.TaskAborted;
                        break;
                    }
                    else if (PixResult.IsSuccess(errDeleteRecordContent) == false)
                    {
                        AppTrace.Debug("DeleteContentsByDiskCapacity: errDeleteRecordContent = " + errDeleteRecordContent + ", ContentId = " + autoRecordList[i].ContentId, ViewModelConst.cgAutoRecord );
                    }

                    // SDKのアクセス頻度を下げるためのスリープ
                    Thread.Sleep(this.SLEEP_TIME_BETWEEN_USE_SDK);
                }
            }

            AppTrace.Debug("Exit DeleteContentsByDiskCapacity", ViewModelConst.cgAutoRecord );
            return;
        }

        /// <summary>
        /// おまかせ予約により予約録画されたコンテンツを録画日時の上昇順に取得する
        /// </summary>
        /// <param name="autoRecordList">[out]録画済コンテンツリスト</param>
        /// <returns>処理結果</returns>
        private int GetAutoRecordListInAscendingOrder(out List<ContentMetadata> autoRecordList)
        {
            // Fetches all record infos sorted ascending by start time under the model lock,
            // converts them to content metadata through the contents list view model, and keeps
            // those made by auto reservation that are not delete-protected; FindAll keeps the
            // sorted order.
            AppTrace.Debug("Enter GetAutoRecordListInAscendingOrder", ViewModelConst.cgAutoRecord );

            autoRecordList = new List<ContentMetadata>();

            // SDKからRecordInfoのリストを取得
            List<Model.RecordInfo> recordInfoList = new List<Model.RecordInfo>();
            // 日時の昇順にソート
            Collection<SortItem> sortItems = new Collection<SortItem>();
            SortItem sortItem = new SortItem();
            sortItem.SearchKey = SearchKey.StartTime;
            sortItem.OrderType = OrderType.Ascending;
            sortItems.Add(sortItem);

            lock (MainWindowViewModel.s_syncModel)
            {
                if (LayerManager.GetInstance().IsSdkInitialized == false)
                {
                    AppTrace.Debug("GetAutoRecordListInAscendingOrder: SDK isn't initialized", ViewModelConst.cgAutoRecord );
                    // With the SDK not initialised, kProcFailed is returned and the out list stays
                    // empty.
                    return AppConst.kProcFailed;
                }

                LayerManager.GetInstance().IContent.GetRecordInfoList(null, sortItems, out recordInfoList);
            }

            // 取得したRecordInfoを基にContentsMetadataを作成
            ContentsListViewModel contentsListViewModel = this.m_autoRecordReserveViewModel.ProgramListViewModel.SubWindowViewModel.ContentsListViewModel;
            List<ContentMetadata> contentsList = contentsListViewModel.CreateContentMetadataList(recordInfoList);

            AppTrace.Debug("GetAutoRecordListInAscendingOrder, contentsList.Count = " + contentsList.Count, ViewModelConst.cgAutoRecord );

            if (contentsList == null || contentsList.Count == 0)
            {
                AppTrace.Debug("GetAutoRecordListInAscendingOrder: recordList == null || recordList.Count == 0", ViewModelConst.cgAutoRecord );
                return PixResult.EDTV_SUCCESS;
            }


            // おまかせ予約で録画されたものの中から、保護されていないもののみ抽出する
            autoRecordList = contentsList.FindAll( info => info.AppReservationType == AppReservationType.AutoRecord && info.DeleteProtected == false );

            AppTrace.Debug("Exit GetAutoRecordListInAscendingOrder, autoRecordList.Count = " + autoRecordList.Count, ViewModelConst.cgAutoRecord );
            return PixResult.EDTV_SUCCESS;
        }

        #endregion
    }
}
