/*
 * Runs one batch operation over a list of IDs on a dedicated thread: deleting recorded contents,
 * protecting or unprotecting them, or deleting reservations, while a progress dialog shows percent
 * done. StartTask picks the worker from the task type, opens the progress dialog and starts the
 * thread. Each worker loop can be paused through m_enableTaskThreadEvent and stopped through
 * m_abortTaskThreadEvent, counts failed IDs, and ends in FinishMultipleSelectionProgress, which
 * closes dialogs, reports errors, calls the completion delegate and unregisters this object.
 * StopTask pauses the worker while asking for confirmation, then signals abort and joins the
 * thread. Small data classes for other screens follow.
 */
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Model;
using Ixtevik.Tracer;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// SDKの複数選択対応関数実行時におけるプログレス管理用のクラス
    /// </summary>
    public class MultipleSelectionProgressViewModel : ViewModelBase
    {
        /// <summary>
        /// 複数選択のタスク処理が完了した時に通知するためのデリゲート
        /// </summary>
        /// <param name="multipleSelectionProgressViewModel">タスク処理が完了した MultipleSelectionProgressViewModel の参照</param>
        /// <param name="taskCompleteErrorCode">タスク処理の完了を示すエラーコード</param>
        public delegate void TaskCompleteDelegate(MultipleSelectionProgressViewModel multipleSelectionProgressViewModel,
            TaskCompleteErrorCode taskCompleteErrorCode);

        /// <summary>
        /// スレッド終了時の最大待ち時間(msec)
        /// </summary>
        private const int MAX_WAIT_TIME_UNTIL_THREAD_TERMINATE = 4000;

        /// <summary>
        /// 保護フラグ変更前にスリープする時間(msec)
        /// </summary>
        private const int SLEEP_TIME_CHANGE_PROTECT_FLAG = 1000;

        /// <summary>
        /// 実行するタスクの種類
        /// </summary>
        private MultipleSelectionTaskType m_taskType;

        /// <summary>
        /// 操作対象のID群
        /// </summary>
        private List<uint> m_ids = new List<uint>();

        /// <summary>
        /// サブメニューの ViewModel
        /// </summary>
        private volatile SubWindowViewModel m_subWindowViewModel;

        /// <summary>
        /// タスク処理が完了した時に通知を受けるデリゲートオブジェクト
        /// </summary>
        private TaskCompleteDelegate m_taskCompleteDelegate;

        /// <summary>
        /// タスク処理の完了を示すエラーコード
        /// </summary>
        private volatile TaskCompleteErrorCode m_TaskCompleteErrorCode;

        /// <summary>
        /// プログレス用ダイアログの ViewModel
        /// </summary>
        private volatile DialogViewModel m_progressDialogViewModel;

        /// <summary>
        /// 操作対象に対してタスク実行時にエラーが発生した数
        /// </summary>
        private volatile int m_errorCount;

        /// <summary>
        /// タスク処理中止待ち合わせのイベントオブジェクト
        /// </summary>
        private ManualResetEvent m_abortTaskThreadEvent = new ManualResetEvent(true);

        /// <summary>
        /// タスク処理一時停止のイベントオブジェクト
        /// </summary>
        private ManualResetEvent m_enableTaskThreadEvent = new ManualResetEvent(true);

        /// <summary>
        /// テレビ接続コンテンツの削除可否
        /// </summary>
        private bool m_isDeleteDisconnectedContents;

        /// <summary>
        /// コンテンツ削除のタスクスレッド
        /// </summary>
        private Thread m_taskThread;

        /// <summary>
        /// MultipleSelectionProgressViewModel クラスの新しいインスタンスを初期化します
        /// </summary>
        /// <param name="taskType">実行するタスクの種類</param>
        /// <param name="ids">操作対象のID群</param>
        /// <param name="subWindowViewModel">サブメニューの ViewModel</param>
        /// <param name="taskCompleteDelegate">タスク処理が完了した時に通知を受けるデリゲートオブジェクト</param>
        public MultipleSelectionProgressViewModel(MultipleSelectionTaskType taskType, List<uint> ids, SubWindowViewModel subWindowViewModel,
            TaskCompleteDelegate taskCompleteDelegate)
        {
            m_taskType = taskType;
            m_ids = ids;
            m_subWindowViewModel = subWindowViewModel;
            // Registers this object on the sub window for the run; FinishMultipleSelectionProgress
            // sets it back to null when the run ends.
            m_subWindowViewModel.MultipleSelectionProgressViewModel = this;
            m_taskCompleteDelegate = taskCompleteDelegate;
            // Stays null until StartTask creates the progress dialog; every later user checks for
            // null, since CreateDialog may return none.
            m_progressDialogViewModel = null;
        }

        /// <summary>
        /// 実行するタスクの種類を取得します
        /// </summary>
        public MultipleSelectionTaskType MultipleSelectionTaskType
        {
            get
            {
                return m_taskType;
            }
        }

        /// <summary>
        /// コンテンツ削除のタスクスレッドを開始します。
        /// </summary>
        /// <returns>成功: 0, 失敗: 0 以外</returns>
        public int StartTask()
        {
            AppTrace.Debug("Enter StartTask, taskType = " + m_taskType, "[VM:MultipleSelection]");

            // A new run is refused with 4116 while the previous worker thread is still alive, and
            // nothing else is changed.
            if (null != this.m_taskThread && true == this.m_taskThread.IsAlive)
            {
                AppTrace.Debug("StartTask: タスク実行中", "[VM:MultipleSelection]");
                return 4116;
            }

            ThreadStart threadTask = null;
            // Only the four known task types get a worker; any other value returns ERR_INVALID_ARG
            // before a dialog is created or an event is touched.
            switch (m_taskType)
            {
                case MultipleSelectionTaskType.DeleteContents:
                    threadTask = new ThreadStart(this.DeleteContents);
                    break;
                case MultipleSelectionTaskType.ProtectContents:
                    threadTask = new ThreadStart(this.ProtectContents);
                    break;
                case MultipleSelectionTaskType.UnprotectContents:
                    threadTask = new ThreadStart(this.UnprotectContents);
                    break;
                case MultipleSelectionTaskType.DeleteReservation:
                    threadTask = new ThreadStart(this.DeleteReservations);
                    break;
                default:
                    AppTrace.Debug("StartTask: invalid taskType, taskType = " + m_taskType,
                        "[VM:MultipleSelection]");
                    return ErrorCode.ERR_INVALID_ARG;
            }

            MessageID progressMessageId = GetProgressMessageId();
            // NONE means no progress message exists for the task type; StartTask then returns
            // ERR_INVALID_ARG without opening a dialog or starting a thread.
            if (MessageID.NONE == progressMessageId)
            {
                AppTrace.Debug("StartTask: progressMessageId = " + progressMessageId, "[VM:MultipleSelection]");
                return ErrorCode.ERR_INVALID_ARG;
            }
            // プログレス用ダイアログを表示する
            m_progressDialogViewModel = m_subWindowViewModel.MainWindowViewModel.CreateDialog(progressMessageId,
                DialogType.Cancel_Progress, null);
            // With a single ID the dialog is created but neither shown nor given an abort delegate
            // here, yet the worker still writes Progress to it. A null dialog is only traced, and
            // the task then runs without progress display.
            if (null != m_progressDialogViewModel)
            {
                // 2件以上のコンテンツがある場合には、中止ボタンを表示する
                if (m_ids.Count >= 2)
                {
                    // The dialog's abort action is routed to StopTask, which asks for confirmation
                    // unless forced.
                    m_progressDialogViewModel.AbortProgressDelegateProperty = new DialogViewModel.AbortProgressDelegate(this.StopTask);
                    m_progressDialogViewModel.ShowMessageAsync();
                }
            }
            else
            {
                AppTrace.Debug("StartTask: m_progressDialogViewModel == null", "[VM:MultipleSelection]");
            }

            // コンテンツ削除のタスクスレッドを生成する
            if (false == m_abortTaskThreadEvent.Reset())
            {
                AppTrace.Debug("StartTask: Reset失敗", "[VM:MultipleSelection]");
            }
            // Reset to TaskCompleted for every run; StopTask, or a worker getting 49 from the SDK
            // call, changes it to TaskAborted, and FinishMultipleSelectionProgress passes the
            // final value to the completion delegate.
            m_TaskCompleteErrorCode = TaskCompleteErrorCode.TaskCompleted;
            try
            {
                m_taskThread = new Thread(threadTask);
                m_taskThread.Start();
            }
            catch (System.Exception ex)
            {
                AppTrace.Debug("StartTask: Thread.Start失敗: " + ex.Message, "[VM:MultipleSelection]");

                // プログレス用ダイアログのキャンセルボタンが有効な場合には、
                // 処理を中断するかどうかを問うダイアログが表示されるので、
                // 再度ダイアログを呼び出しても、通常は呼び出し出来ない。
                // (多重のダイアログ呼び出しの防止のため)
                // 但し、キャンセルボタンをダイアログ本体の処理中(ex.Message Show中など)
                // に押された場合、ここに来ることがある。
                // その場合を考慮して、nullの判定を行う。
                if (null != m_progressDialogViewModel)
                {
                    m_progressDialogViewModel.CloseDialog();
                }
                // This path returns 1 without calling FinishMultipleSelectionProgress, so the
                // completion delegate is not invoked and the sub window keeps its reference to
                // this object.
                return 1;
            }

            // Waits until the thread has left the unstarted state, so a StopTask issued right after StartTask
            // reaches the live-thread path instead of the 16 (no running task) path.
            while ((this.m_taskThread.ThreadState & System.Threading.ThreadState.Unstarted) != 0)
            {
                Thread.Sleep(1);
            }

            AppTrace.Debug("Exit StartTask", "[VM:MultipleSelection]");

            return ErrorCode.ERR_SUCCESS;
        }

        /// <summary>
        /// コンテンツ削除のタスクスレッドを終了します。
        /// </summary>
        /// <param name="isForce">強制的に処理を中止するか否か</param>
        /// <returns>成功: 0, 失敗: 0 以外</returns>
        public int StopTask(bool isForce)
        {
            AppTrace.Debug("Enter StopTask, isForce = " + isForce, "[VM:MultipleSelection]");

            // 中止確認メッセージダイアログを表示する
            if (false == isForce)
            {
                // isForce true skips this block entirely, and a task type whose confirmation
                // message is NONE also falls through to abort without asking.
                MessageID stopTaskConfirmMessageId = GetStopTaskConfirmMessageId();
                if (MessageID.NONE != stopTaskConfirmMessageId)
                {
                    DialogViewModel dialogViewModel = m_subWindowViewModel.MainWindowViewModel.CreateDialog(
                        stopTaskConfirmMessageId, DialogType.YesNo_Modal, null);
                    // If the confirmation dialog cannot be created, StopTask returns 1 before
                    // pausing the worker, so the task keeps running untouched.
                    if (null == dialogViewModel)
                    {
                        AppTrace.Debug("StopTask: dialogViewModel == null", "[VM:MultipleSelection]");
                        return 1;
                    }
                    // Resetting the enable event makes the worker block at the top of its next
                    // iteration while the modal Yes/No dialog is open; the ID being processed at
                    // that moment still completes.
                    if (false == m_enableTaskThreadEvent.Reset())
                    {
                        AppTrace.Debug("StopTask: Reset失敗", "[VM:MultipleSelection]");
                    }
                    dialogViewModel.SetDefaultButton(DefaultButton.No);
                    DialogEventArgs e = dialogViewModel.ShowMessageSync();
                    // A null result or a non-OK answer resumes the worker by setting the enable
                    // event again and returns ERR_OPERATION_CANCEL; the task continues from the ID
                    // where it paused.
                    if (null == e || false == e.IsOKCancel)
                    {
                        AppTrace.Debug("StopTask: e == null || !e.IsOKCancel", "[VM:MultipleSelection]");
                        if (false == m_enableTaskThreadEvent.Set())
                        {
                            AppTrace.Debug("StopTask: Set失敗", "[VM:MultipleSelection]");
                        }
                        return ErrorCode.ERR_OPERATION_CANCEL;
                    }
                }
                else
                {
                    AppTrace.Debug("StopTask: stopTaskConfirmMessageId = " + stopTaskConfirmMessageId,
                        "[VM:MultipleSelection]");
                }
            }

            // Set before the thread is stopped so that FinishMultipleSelectionProgress, whether
            // run by the exiting worker or below, reports TaskAborted to the completion delegate.
            m_TaskCompleteErrorCode = TaskCompleteErrorCode.TaskAborted;

            // コンテンツ削除のタスクスレッドを停止する
            int errStopTaskThread = StopTaskThread();
            // StopTaskThread returns 16 when no worker thread is alive. No worker will run
            // FinishMultipleSelectionProgress in that case, so it is called here to close dialogs,
            // fire the completion delegate and unregister.
            if (16 == errStopTaskThread)
            {
                AppTrace.Debug("StopTask: INVALID_STATUS", "[VM:MultipleSelection]");
                // 実行中のタスクが無い場合には、後始末処理を行う
                FinishMultipleSelectionProgress();
            }
            else if (false == PixResult.IsSuccess(errStopTaskThread))
            {
                AppTrace.Debug("StopTask: errStopTaskThread = " + errStopTaskThread, "[VM:MultipleSelection]");
                // Other failures are returned as they are; m_TaskCompleteErrorCode stays
                // TaskAborted.
                return errStopTaskThread;
            }

            AppTrace.Debug("Exit StopTask", "[VM:MultipleSelection]");
            return ErrorCode.ERR_SUCCESS;
        }

        /// <summary>
        /// テレビ接続コンテンツも削除するかどうかを設定します
        /// </summary>
        /// <param name="flg">テレビ接続コンテンツも削除するかどうか</param>
        public void SetIsDeleteDisconnectedContents(bool flg)
        {
            // DeleteContents reads this flag for every ID, so a change during a run affects the
            // IDs not yet processed; the other task types do not read it.
            m_isDeleteDisconnectedContents = flg;
        }

        #region Privete メソッド

        /// <summary>
        /// コンテンツ削除のタスクスレッドを終了します。
        /// </summary>
        /// <returns>成功: 0, 失敗: 0 以外</returns>
        private int StopTaskThread()
        {
            AppTrace.Debug("Enter StopTaskThread", "[VM:MultipleSelection]");

            // コンテンツ削除のタスクスレッドを停止する
            if (null != this.m_taskThread && true == this.m_taskThread.IsAlive)
            {
                try
                {
                    // Both events are set before Join. The enable event wakes a worker paused by
                    // StopTask, and the abort event then makes its WaitOne(0) check succeed, so it
                    // leaves the loop and runs FinishMultipleSelectionProgress itself.
                    if (false == m_enableTaskThreadEvent.Set())
                    {
                        AppTrace.Debug("StopTaskThread: Set失敗", "[VM:MultipleSelection]");
                    }
                    if (false == m_abortTaskThreadEvent.Set())
                    {
                        AppTrace.Debug("StopTaskThread: Set失敗", "[VM:MultipleSelection]");
                    }
                    // MAX_WAIT_TIME_UNTIL_THREAD_TERMINATE 以内に終了しない場合の処理
                    if (false == this.m_taskThread.Join(MAX_WAIT_TIME_UNTIL_THREAD_TERMINATE))
                    {
                        // Reached when the worker has not ended within
                        // MAX_WAIT_TIME_UNTIL_THREAD_TERMINATE (4000 ms). The thread is aborted,
                        // and cleanup runs here because the worker will not reach its own call.
                        AppTrace.Debug("StopTaskThread: Thread.Join失敗", "[VM:MultipleSelection]");
                        this.m_taskThread.Abort();

                        // 後始末処理を行う
                        FinishMultipleSelectionProgress();
                    }
                }
                catch (System.Exception ex)
                {
                    AppTrace.Debug("StopTaskThread: ex.Message = " + ex.Message, "[VM:MultipleSelection]");
                    // Any exception from Set, Join or Abort returns 1 and leaves m_taskThread
                    // unchanged.
                    return 1;
                }
            }
            else
            {
                AppTrace.Debug("StopTaskThread: this.m_taskThread == null" +
                                " || !this.m_taskThread.IsAlive", "[VM:MultipleSelection]");
                // A missing or already finished thread gives 16, which StopTask treats as nothing
                // left to stop.
                return 16;
            }

            // Cleared only after a stop that succeeded, so the next StartTask finds no thread.
            this.m_taskThread = null;

            AppTrace.Debug("Exit StopTaskThread", "[VM:MultipleSelection]");
            return ErrorCode.ERR_SUCCESS;
        }

        /// <summary>
        /// タスク処理を終了した時の後始末処理を行う
        /// </summary>
        private void FinishMultipleSelectionProgress()
        {
            // Called by each worker as its last step on the worker thread, or by StopTask and
            // StopTaskThread on the caller's thread when no worker will call it. The steps run in
            // a fixed order: close dialogs, report errors, notify, unregister.
            AppTrace.Debug("Enter FinishMultipleSelectionProgress", "[VM:MultipleSelection]");

            // プログレスダイアログを閉じる
            if (null != m_progressDialogViewModel)
            {
                // Also runs on a single-ID run, where StartTask created the progress dialog
                // without showing it.
                m_progressDialogViewModel.CloseDialog();
            }
            // 中止確認メッセージダイアログを閉じる
            MessageID stopTaskConfirmMessageId = GetStopTaskConfirmMessageId();
            if (MessageID.NONE != stopTaskConfirmMessageId)
            {
                // The worker can finish its last ID while StopTask's confirmation dialog is still
                // open. That dialog is looked up by message ID and closed so no question about a
                // finished task remains.
                if (m_subWindowViewModel.MainWindowViewModel.CheckSameDialogCreated(stopTaskConfirmMessageId))
                {
                    DialogViewModel dialogViewModel = m_subWindowViewModel.MainWindowViewModel.GetDialogViewModelInstance(stopTaskConfirmMessageId);
                    if (null != dialogViewModel)
                    {
                        dialogViewModel.CloseDialog();
                    }
                }
            }
            else
            {
                AppTrace.Debug("FinishMultipleSelectionProgress: stopTaskConfirmMessageId = " + stopTaskConfirmMessageId,
                    "[VM:MultipleSelection]");
            }
            // エラー用ダイアログを表示する(ある場合)
            if (0 < m_errorCount)
            {
                // The error dialog appears only when m_errorCount is above zero and the task type
                // has an error message, and it gets a five-second timer before being shown.
                MessageID errorMessageId = GetErrorMessageId();
                if (MessageID.NONE != errorMessageId)
                {
                    DialogViewModel errorDialogViewModel = m_subWindowViewModel.MainWindowViewModel.CreateDialog(
                        errorMessageId, DialogType.Close, null);
                    if (null != errorDialogViewModel)
                    {
                        errorDialogViewModel.SetTimer(new System.TimeSpan(0, 0, 5));
                        errorDialogViewModel.ShowMessageAsync();
                    }
                }
            }
            // タスク処理が完了した時のデリゲートを呼び出す
            if (null != m_taskCompleteDelegate)
            {
                // The delegate receives TaskCompleted unless StopTask or a 49 result set
                // TaskAborted, and it runs before the sub window reference below is cleared.
                m_taskCompleteDelegate(this, m_TaskCompleteErrorCode);
            }

            // 作成した自オブジェクトに対する参照を解除する
            if (null != m_subWindowViewModel.MultipleSelectionProgressViewModel)
            {
                // Undoes the registration made in the constructor.
                m_subWindowViewModel.MultipleSelectionProgressViewModel = null;
            }

            AppTrace.Debug("Exit FinishMultipleSelectionProgress", "[VM:MultipleSelection]");
        }

        /// <summary>
        /// 複数のコンテンツ削除を行う
        /// </summary>
        private void DeleteContents()
        {
            AppTrace.Debug("Enter DeleteContents : isDeleteDisconnectedContents = " + 
                                this.m_isDeleteDisconnectedContents, "[VM:MultipleSelection]");
            ContentsListViewModel contentsListViewModel = m_subWindowViewModel.ContentsListViewModel;
            // The error count restarts at zero on each run; FinishMultipleSelectionProgress reads
            // it to decide on the error dialog.
            m_errorCount = 0;
            // Starting at Int32.MaxValue ensures the first computed percentage differs and is
            // written.
            int preProgress = Int32.MaxValue;
            // Each iteration first blocks on the enable event, which is reset only while
            // StopTask's confirmation dialog is open. It then polls the abort event with
            // WaitOne(0), so an abort raised during that pause stops the loop before the next ID
            // is processed.
            for (int i = 0; i < m_ids.Count; i++)
            {
                // 一時停止
                m_enableTaskThreadEvent.WaitOne();
                // 一時停止中にアボートに入った場合の処理
                if (m_abortTaskThreadEvent.WaitOne(0))
                {
                    AppTrace.Debug("DeleteContents: シグナルを受信したので、スレッドを終了する。",
                        "[VM:MultipleSelection]");
                    break;
                }
                int errDeleteRecordContent = contentsListViewModel.DeleteRecordContentForMultipleDelete(m_ids[i],
                    this.m_isDeleteDisconnectedContents);
                // Result 49 ends the loop at once and marks the run TaskAborted, so the remaining
                // IDs are not attempted.
                if (49 == errDeleteRecordContent)
                {
                    AppTrace.Debug("DeleteContents: SDKが破棄されたので、スレッドを終了する。", "[VM:MultipleSelection]");
                    m_TaskCompleteErrorCode = TaskCompleteErrorCode.TaskAborted;
                    break;
                }
                // コンテンツIDが指定されたコンテンツは見つかりませんでした.
                if (false == PixResult.IsSuccess(errDeleteRecordContent) &&
                    ErrorCode.ERR_CONTENT_ID_NOT_FOUND != errDeleteRecordContent)
                {
                    // Reached for any non-success result except ERR_CONTENT_ID_NOT_FOUND, which is
                    // not counted; processing then continues with the next ID.
                    m_errorCount++;
                    AppTrace.Debug("DeleteContents: errDeleteRecordContent = " + errDeleteRecordContent +
                        ", contentId = " + m_ids[i] + ", m_errorCount = " + m_errorCount, "[VM:MultipleSelection]");
                }
                // プログレスダイアログを更新する
                if (null != m_progressDialogViewModel)
                {
                    // Integer percentage of IDs handled so far: with 3 IDs the values are 33, 66,
                    // 100; with 300 IDs the first three are 0, 0, 1, and only changed values are
                    // written to the dialog.
                    int progress = ((i + 1) * 100) / m_ids.Count;
                    // 見た目のプログレスを更新する
                    if (progress != preProgress)
                    {
                        m_progressDialogViewModel.Progress = progress;
                        preProgress = progress;
                    }
                }
            }
            // Runs after the loop however it ended, including an abort or a 49 break.
            contentsListViewModel.NotifyRecContentList();

            FinishMultipleSelectionProgress();

            AppTrace.Debug("Exit DeleteContents", "[VM:MultipleSelection]");
        }

        /// <summary>
        /// 複数のコンテンツ保護を行う
        /// </summary>
        private void ProtectContents()
        {
            AppTrace.Debug("Enter ProtectContents", "[VM:MultipleSelection]");

            ChangeProtectFlags(true);

            AppTrace.Debug("Exit ProtectContents", "[VM:MultipleSelection]");
        }

        /// <summary>
        /// 複数のコンテンツ保護解除を行う
        /// </summary>
        private void UnprotectContents()
        {
            AppTrace.Debug("Enter UnprotectContents", "[VM:MultipleSelection]");

            ChangeProtectFlags(false);
            
            AppTrace.Debug("Exit UnprotectContents", "[VM:MultipleSelection]");
        }

        /// <summary>
        /// 複数のコンテンツ保護・保護解除を行う
        /// </summary>
        /// <param name="isProtect">保護か保護解除か (保護: ture, 保護解除: false)</param>
        private void ChangeProtectFlags(bool isProtect)
        {
            AppTrace.Debug("Enter ChangeProtectFlags, isProtect = " + isProtect, "[VM:MultipleSelection]");

            ContentsListViewModel contentsListViewModel = m_subWindowViewModel.ContentsListViewModel;
            // Content list change notifications are inhibited for the run, and the last ID is
            // passed as CancellationInhibitTrigger. m_ids must therefore hold at least one ID,
            // since indexing Count - 1 of an empty list throws.
            contentsListViewModel.InhibitNotifyContentListChanged = true;
            contentsListViewModel.CancellationInhibitTrigger = m_ids[m_ids.Count - 1];
            m_errorCount = 0;
            int preProgress = Int32.MaxValue;
            // Same pause-then-abort check per ID as in DeleteContents.
            for (int i = 0; i < m_ids.Count; i++)
            {
                // 一時停止
                m_enableTaskThreadEvent.WaitOne();
                // 一時停止中にアボートに入った場合の処理
                if (m_abortTaskThreadEvent.WaitOne(0))
                {
                    AppTrace.Debug("ChangeProtectFlags: シグナルを受信したので、スレッドを終了する。",
                        "[VM:MultipleSelection]");
                    break;
                }
                int errChangeProtectFlag = contentsListViewModel.ChangeProtectFlag(m_ids[i], isProtect, false);
                if (49 == errChangeProtectFlag)
                {
                    AppTrace.Debug("ChangeProtectFlags: SDKが破棄されたので、スレッドを終了する。", "[VM:MultipleSelection]");
                    m_TaskCompleteErrorCode = TaskCompleteErrorCode.TaskAborted;
                    break;
                }
                // Unlike DeleteContents, every non-success result, including a not-found ID,
                // counts as a failure here.
                if (false == PixResult.IsSuccess(errChangeProtectFlag))
                {
                    m_errorCount++;
                    AppTrace.Debug("ChangeProtectFlags: errChangeProtectFlag = " +
                        errChangeProtectFlag + ", contentId = " + m_ids[i] + ", m_errorCount = " + m_errorCount,
                        "[VM:MultipleSelection]");
                }
                // プログレスダイアログを更新する
                if (null != m_progressDialogViewModel)
                {
                    int progress = ((i + 1) * 100) / m_ids.Count;
                    // 見た目のプログレスを更新する
                    if (progress != preProgress)
                    {
                        m_progressDialogViewModel.Progress = progress;
                        preProgress = progress;
                    }
                }
            }
            // The hold is lifted here when some item failed or the run was aborted. Otherwise it
            // stays set when this method returns.
            if (0 < m_errorCount || TaskCompleteErrorCode.TaskCompleted != m_TaskCompleteErrorCode)
            {
                // uint.MaxValue is written as the trigger value when the hold is lifted.
                contentsListViewModel.CancellationInhibitTrigger = uint.MaxValue;
                contentsListViewModel.InhibitNotifyContentListChanged = false;
            }

            FinishMultipleSelectionProgress();

            AppTrace.Debug("Exit ChangeProtectFlags", "[VM:MultipleSelection]");
        }

        /// <summary>
        /// 複数の予約削除を行う
        /// </summary>
        private void DeleteReservations()
        {
            AppTrace.Debug("Enter DeleteReservations", "[VM:MultipleSelection]");

            // 一つのみの場合はトレースを残さないようにする処理
            bool isOneOnly = false;
            // Computed once and passed as the third argument of DeleteReservationFromSDK for every
            // ID.
            if (1 == m_ids.Count)
            {
                isOneOnly = true;
            }

            ReservationListViewModel reservationListViewModel = m_subWindowViewModel.ReservationListViewModel;
            // Reservation list change notifications are held off during the loop. Unlike
            // ChangeProtectFlags, they are always re-enabled afterwards, whether the loop
            // completed, was aborted or saw failures.
            reservationListViewModel.InhibitNotifyReservationListChanged = true;
            m_errorCount = 0;
            int preProgress = Int32.MaxValue;
            // Same pause-then-abort check per ID as in DeleteContents.
            for (int i = 0; i < m_ids.Count; i++)
            {
                // 一時停止
                m_enableTaskThreadEvent.WaitOne();
                // 一時停止中にアボートに入った場合の処理
                if (m_abortTaskThreadEvent.WaitOne(0))
                {
                    AppTrace.Debug("DeleteReservations: シグナルを受信したので、スレッドを終了する。",
                        "[VM:MultipleSelection]");
                    break;
                }
                int errDeleteReservationFromSDK = reservationListViewModel.DeleteReservationFromSDK(m_ids[i],
                    true, isOneOnly);
                if (49 == errDeleteReservationFromSDK)
                {
                    AppTrace.Debug("DeleteReservations: SDKが破棄されたので、スレッドを終了する。", "[VM:MultipleSelection]");
                    m_TaskCompleteErrorCode = TaskCompleteErrorCode.TaskAborted;
                    break;
                }
                // Every non-success result other than 49 is counted, and the loop moves on to the
                // next reservation ID.
                if (false == PixResult.IsSuccess(errDeleteReservationFromSDK))
                {
                    m_errorCount++;
                    AppTrace.Debug("DeleteReservations: errDeleteReservationFromSDK = " + errDeleteReservationFromSDK +
                        ", reservationId = " + m_ids[i] + ", m_errorCount = " + m_errorCount, "[VM:MultipleSelection]");
                }
                // プログレスダイアログを更新する
                if (null != m_progressDialogViewModel)
                {
                    int progress = ((i + 1) * 100) / m_ids.Count;
                    // 見た目のプログレスを更新する
                    if (progress != preProgress)
                    {
                        m_progressDialogViewModel.Progress = progress;
                        preProgress = progress;
                    }
                }
            }
            reservationListViewModel.InhibitNotifyReservationListChanged = false;

            FinishMultipleSelectionProgress();

            AppTrace.Debug("Exit DeleteReservations", "[VM:MultipleSelection]");
        }

        /// <summary>
        /// タスク処理中に表示するプログレス用ダイアログのメッセージIDを取得します。
        /// </summary>
        /// <returns>プログレス用ダイアログのメッセージID</returns>
        private MessageID GetProgressMessageId()
        {
            AppTrace.Debug("Enter GetProgressMessageId", "[VM:MultipleSelection]");

            // NONE stays the result for any unlisted type, which makes StartTask return
            // ERR_INVALID_ARG.
            MessageID messageId = MessageID.NONE;
            switch (m_taskType)
            {
                case MultipleSelectionTaskType.DeleteContents:
                    messageId = MessageID.MSG09_31;
                    break;
                case MultipleSelectionTaskType.ProtectContents:
                    messageId = MessageID.MSG09_33;
                    break;
                case MultipleSelectionTaskType.UnprotectContents:
                    messageId = MessageID.MSG09_34;
                    break;
                case MultipleSelectionTaskType.DeleteReservation:
                    messageId = MessageID.MSG11_29;
                    break;
                default:
                    AppTrace.Debug("GetProgressMessageId: invalid taskType, taskType = " + m_taskType,
                        "[VM:MultipleSelection]");
                    break;
            }

            AppTrace.Debug("Exit GetProgressMessageId, messageId = " + messageId, "[VM:MultipleSelection]");
            return messageId;
        }

        /// <summary>
        /// タスク処理を途中で中止を確認するためのメッセージダイアログのメッセージIDを取得します。
        /// </summary>
        /// <returns>タスク処理を途中で中止を確認するためのメッセージダイアログのメッセージID</returns>
        private MessageID GetStopTaskConfirmMessageId()
        {
            AppTrace.Debug("Enter GetStopTaskConfirmMessageId", "[VM:MultipleSelection]");

            // NONE here makes StopTask abort without asking, and makes
            // FinishMultipleSelectionProgress skip closing the confirmation dialog.
            MessageID messageId = MessageID.NONE;
            switch (m_taskType)
            {
                case MultipleSelectionTaskType.DeleteContents:
                    messageId = MessageID.MSG09_35;
                    break;
                case MultipleSelectionTaskType.ProtectContents:
                    messageId = MessageID.MSG09_36;
                    break;
                case MultipleSelectionTaskType.UnprotectContents:
                    messageId = MessageID.MSG09_37;
                    break;
                case MultipleSelectionTaskType.DeleteReservation:
                    messageId = MessageID.MSG11_31;
                    break;
                default:
                    AppTrace.Debug("GetStopTaskConfirmMessageId: invalid taskType, taskType = " + m_taskType,
                        "[VM:MultipleSelection]");
                    break;
            }

            AppTrace.Debug("Exit GetStopTaskConfirmMessageId, messageId = " + messageId, "[VM:MultipleSelection]");
            return messageId;
        }

        /// <summary>
        /// タスク処理実行時にエラーが発生した時に表示するエラー用ダイアログのメッセージIDを取得します。
        /// </summary>
        /// <returns>エラー用ダイアログのメッセージID</returns>
        private MessageID GetErrorMessageId()
        {
            AppTrace.Debug("Enter GetErrorMessageId", "[VM:MultipleSelection]");

            MessageID messageId = MessageID.NONE;
            switch (m_taskType)
            {
                case MultipleSelectionTaskType.DeleteContents:
                    messageId = MessageID.MSG09_32;
                    break;
                case MultipleSelectionTaskType.ProtectContents:
                // Protect and unprotect map to NONE, so FinishMultipleSelectionProgress shows no
                // error dialog for them even when m_errorCount is above zero.
                case MultipleSelectionTaskType.UnprotectContents:
                    messageId = MessageID.NONE;
                    break;
                case MultipleSelectionTaskType.DeleteReservation:
                    messageId = MessageID.MSG11_30;
                    break;
                default:
                    AppTrace.Debug("GetErrorMessageId: invalid taskType, taskType = " + m_taskType,
                        "[VM:MultipleSelection]");
                    break;
            }

            AppTrace.Debug("Exit GetErrorMessageId, messageId = " + messageId, "[VM:MultipleSelection]");
            return messageId;
        }

        #endregion Privete メソッド
    }

    #region BrowserInfo用クラス

    /// <summary>
    /// BMLブラウザの文字入力枠情報
    /// </summary>
    public class BrowserInputText
    {
        /// <summary>
        /// 文字タイプ
        /// </summary>
        public CharacterType CharacterType { get; set; }

        /// <summary>
        /// パスワードの場合に true
        /// </summary>
        public bool IsPassword { get; set; }

        /// <summary>
        /// 最大文字数（単位: 半角文字数/全角文字数、-1: 制限なし）
        /// </summary>
        public uint MaxCharacters { get; set; }

        /// <summary>
        /// デフォルトの表示文字列
        /// </summary>
        public string DefaultString { get; set; }

    }

    #endregion BrowserInfo用クラス

    #region ミニ番組表用クラスと列挙型
    /// <summary>
    /// 選局確認のdialog表示に表示するチャンネル詳細情報クラス
    /// </summary>
    public class ChannelInfoforDialog
    {
        /// <summary>
        /// 放送波種別
        /// </summary>
        public BroadcastingType BroadCastingType { get; set; }

        /// <summary>
        /// TV放送とBS放送の時に有効。放送波に連動した論理チャネル番号
        /// </summary>
        public uint DigitalNumber { get; set; }

        /// <summary>
        /// 枝番号。地上波の時は設定不要。
        /// </summary>
        public uint BranchNumber { get; set; }

        /// <summary>
        /// サービス名
        /// </summary>
        public string ServiceName { get; set; }

        /// <summary>
        /// 番組開始日時
        /// </summary>
        public DateTime ProgramStartTime { get; set; }

        /// <summary>
        /// 番組終了日時
        /// </summary>
        public DateTime ProgramEndTime { get; set; }

        /// <summary>
        /// 番組名
        /// </summary>
        public string EventName { get; set; }
    }
    #endregion ミニ番組表用クラスと列挙型

    #region 視聴画面の表示状態情報クラス

    /// <summary>
    /// 視聴画面の表示状態情報クラス
    /// </summary>
    public class ViewModelStateInfo
    {
        /// <summary>
        /// EventID
        /// </summary>
        private ushort eventId_ = 65535;
        /// <summary>
        /// ファイル再生のコンテンツID
        /// </summary>
        private uint filePlayContentId_ = 4294967295;

        /// <summary>
        /// 視聴画面の表示状態
        /// </summary>
        private TabViewModel.State viewModelState_;

        /// <summary>
        /// タブのID
        /// </summary>
        private uint tabId_;

        /// <summary>
        /// ViewModelStateInfo クラスの新しいインスタンスを初期化します
        /// </summary>
        public ViewModelStateInfo()
        {
        }

        /// <summary>
        /// 指定された情報をコピーして ViewModelStateInfo クラスの新しいインスタンスを初期化します
        /// </summary>
        /// <param name="info">コピー元の表示状態情報</param>
        public ViewModelStateInfo(ViewModelStateInfo info)
        {
            // A null source leaves the field initial values: EventId 65535 (ushort.MaxValue),
            // FilePlayContentId 4294967295 (uint.MaxValue), TabId 0 and the default State.
            // Otherwise all four values are read from the source's properties.
            if (null != info)
            {
                eventId_ = info.EventId;
                filePlayContentId_ = info.FilePlayContentId;
                tabId_ = info.TabId;
                viewModelState_ = info.ViewModelState;
            }
        }

        /// <summary>
        /// 視聴画面の表示状態
        /// </summary>
        public TabViewModel.State ViewModelState
        {
            get
            {
                return viewModelState_;
            }

            set
            {
                viewModelState_ = value;
            }
        }

        /// <summary>
        /// タブのID
        /// </summary>
        public uint TabId
        {
            get
            {
                return tabId_;
            }

            set
            {
                tabId_ = value;
            }
        }

        /// <summary>
        /// EventID
        /// </summary>
        public ushort EventId
        {
            get
            {
                return eventId_;
            }

            set
            {
                eventId_ = value;
            }
        }

        /// <summary>
        /// ファイル再生のコンテンツID
        /// </summary>
        public uint FilePlayContentId
        {
            get
            {
                return filePlayContentId_;
            }

            set
            {
                filePlayContentId_ = value;
            }
        }
    }

    #endregion 視聴画面の表示状態情報クラス
}
