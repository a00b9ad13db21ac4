/*
 * Keeps the list of auto-reservation conditions and runs reservation tasks for them. The list is
 * loaded from the settings database when the object is built and is written back after each
 * change. Registering, renaming or deleting a condition changes the list under its lock, saves it,
 * raises a property change, then starts a task for that condition's id. Each task that is started
 * stays in the shared task list until its completion path removes it. While a condition has a task
 * other than delete-contents in that list, no second task can start for it and it cannot be
 * deleted. Automatic deletion of auto-recorded contents runs three delete-contents tasks one after
 * another on a thread-pool thread, waiting for each to end.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using Ixtevik.DigitalTV;
using Ixtevik.DTV_X.DB;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// おまかせ予約のViewModel: 検索条件名で登録する条件 (設定DBに保存) と、
    /// 条件に合う番組の予約・予約の削除・おまかせ録画の自動削除を行うタスク
    /// </summary>
    public class AutoRecordReserveViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// 条件のタスクが実行中 (一括処理・遠隔予約のタスクと同じ値)
        /// </summary>
        private const int RESULT_TASK_RUNNING = 4116;

        private readonly ProgramListViewModel m_programListViewModel;
        /// <summary>
        /// This list is also the lock object for every read and change of it, and SaveConditions
        /// always writes the whole list.
        /// </summary>
        private readonly List<AutoRecordReserveCondition> m_conditions;
        /// <summary>
        /// Holds each task from the moment StartTask adds it until TaskCompleted removes it. The
        /// list is locked on itself, and IsTaskRunning reads it to refuse a second task for the
        /// same condition.
        /// </summary>
        private readonly List<AutoRecordReserveTask> m_tasks = new List<AutoRecordReserveTask>();

        public AutoRecordReserveViewModel(ProgramListViewModel programListViewModel)
        {
            m_programListViewModel = programListViewModel;
            // GetValue fills a one-element array. A stored value that is missing or is not a
            // List<object> yields an empty list, and OfType drops items of any other type.
            object[] properties = new object[1];
            DBManager.GetInstance().GetValue(DBInfo.ViewModelSettingInfo, 0, Record.AutoRecordReserveConditions, ref properties);
            m_conditions = (properties[0] as List<object> ?? new List<object>()).OfType<AutoRecordReserveCondition>().ToList();
        }

        public ProgramListViewModel ProgramListViewModel
        {
            get { return m_programListViewModel; }
        }

        /// <summary>
        /// 登録されているおまかせ予約条件
        /// </summary>
        public ReadOnlyCollection<AutoRecordReserveCondition> AutoRecordReserveConditions
        {
            get
            {
                lock (m_conditions)
                {
                    // Returns a copy made under the lock, so callers can enumerate it while other
                    // threads add or remove conditions.
                    return m_conditions.ToList().AsReadOnly();
                }
            }
        }

        /// <summary>
        /// 実行中のタスク
        /// </summary>
        public List<AutoRecordReserveTask> AutoRecordReserveTasks
        {
            get
            {
                lock (m_tasks)
                {
                    // Returns a snapshot copy, so a task that completes and leaves m_tasks does
                    // not disturb a caller's enumeration.
                    return m_tasks.ToList();
                }
            }
        }

        public AutoRecordReserveCondition GetAutoRecordReserveCondition(int id)
        {
            lock (m_conditions)
            {
                // Returns null when no condition has this id.
                return m_conditions.FirstOrDefault(c => c.Id == id);
            }
        }

        public AutoRecordReserveCondition GetAutoRecordReserveCondition(string searchConditionName)
        {
            lock (m_conditions)
            {
                // Uses string ==, so the match is exact and case-sensitive. Returns null when no
                // name matches.
                return m_conditions.FirstOrDefault(c => c.SearchConditionName == searchConditionName);
            }
        }

        public int RegistAutoRecordReserveCondition(string searchConditionName)
        {
            int id;
            // Same as the overload below, with the assigned id discarded.
            return RegistAutoRecordReserveCondition(searchConditionName, out id);
        }

        /// <summary>
        /// 検索条件名でおまかせ予約条件を登録し、条件に合う番組を予約するタスクを始める
        /// (登録済みの名前ならその条件で予約を取り直す)
        /// </summary>
        public int RegistAutoRecordReserveCondition(string searchConditionName, out int id)
        {
            AutoRecordReserveCondition condition;
            // Stays UpdateReservation when the name is already registered, so registering an
            // existing name re-runs its reservations instead of adding a duplicate.
            ReserveTaskType taskType = ReserveTaskType.UpdateReservation;
            lock (m_conditions)
            {
                condition = m_conditions.FirstOrDefault(c => c.SearchConditionName == searchConditionName);
                if (condition == null)
                {
                    // The new id is one more than the current maximum, or 1 for an empty list. For
                    // example, ids 1, 2 and 5 give 6, so freed ids below the maximum are not
                    // reused.
                    condition = new AutoRecordReserveCondition(m_conditions.Count == 0 ? 1 : m_conditions.Max(c => c.Id) + 1, searchConditionName);
                    m_conditions.Add(condition);
                    taskType = ReserveTaskType.SetReservation;
                    // Saving while the lock is held keeps the database in step with the list. On a
                    // failed save, the new condition is removed again, id is 0 and no task starts.
                    int result = SaveConditions();
                    if (!PixResult.IsSuccess(result))
                    {
                        m_conditions.Remove(condition);
                        id = 0;
                        return result;
                    }
                }
            }
            // The id is set even when the task below does not start. For example, a running task
            // for this condition returns RESULT_TASK_RUNNING, but the condition stays registered.
            id = condition.Id;
            OnPropertyChanged("AutoRecordReserveConditions");
            return StartAutoRecordReserveTask(taskType, condition.Id);
        }

        /// <summary>
        /// 検索条件の名前が変わったとき条件の名前を変え、条件に合う予約を取り直す
        /// </summary>
        public int UpdateAutoRecordReserveCondition(string searchConditionName, string newSearchConditionName)
        {
            AutoRecordReserveCondition condition;
            lock (m_conditions)
            {
                int index = m_conditions.FindIndex(c => c.SearchConditionName == searchConditionName);
                if (index < 0)
                {
                    // An unknown name returns kProcNoData without starting any task.
                    return AppConst.kProcNoData;
                }
                condition = m_conditions[index];
                // A rename happens only for a non-empty, different name. Otherwise the condition
                // is left as it is and only its reservations are re-run.
                if (!string.IsNullOrEmpty(newSearchConditionName) && newSearchConditionName != searchConditionName)
                {
                    // The list slot gets a new object with the same id, so references held
                    // elsewhere keep the old name.
                    condition = new AutoRecordReserveCondition(condition.Id, newSearchConditionName);
                    m_conditions[index] = condition;
                    int result = SaveConditions();
                    if (!PixResult.IsSuccess(result))
                    {
                        return result;
                    }
                }
            }
            OnPropertyChanged("AutoRecordReserveConditions");
            return StartAutoRecordReserveTask(ReserveTaskType.UpdateReservation, condition.Id);
        }

        /// <summary>
        /// おまかせ予約条件を削除し、その条件で入れた予約を削除するタスクを始める
        /// </summary>
        public int DeleteAutoRecordReserveCondition(AutoRecordReserveCondition condition)
        {
            if (condition == null)
            {
                return PixResult.EDTV_ERR_INVALID_ARGUMENT;
            }
            // This check runs before the list is touched, so a condition whose set, update or
            // delete-reservation task is still running cannot be removed.
            if (IsTaskRunning(condition.Id))
            {
                return RESULT_TASK_RUNNING;
            }
            lock (m_conditions)
            {
                // Matching by id means a copy of the condition with the same id also works. When
                // nothing is removed, the method returns kProcNoData.
                if (m_conditions.RemoveAll(c => c.Id == condition.Id) == 0)
                {
                    return AppConst.kProcNoData;
                }
                int result = SaveConditions();
                if (!PixResult.IsSuccess(result))
                {
                    return result;
                }
            }
            OnPropertyChanged("AutoRecordReserveConditions");
            // Only the id is passed on, because the condition is no longer in the list.
            return StartAutoRecordReserveTask(ReserveTaskType.DeleteReservation, condition.Id);
        }

        /// <summary>
        /// 条件のタスクを始める。予約の削除はこのプロセスで、登録・更新はこのプロセス (ADTV) と
        /// おまかせ予約実行アプリケーション (スレーブ、ADTV 以外) の対で行う。終わるまで AutoRecordReserveTasks に入る。
        /// 同じ条件のタスクが実行中なら始めない。
        /// </summary>
        public int StartAutoRecordReserveTask(ReserveTaskType taskType, int conditionId)
        {
            if (IsTaskRunning(conditionId))
            {
                return RESULT_TASK_RUNNING;
            }
            // Built with an Internal core and no onEnd callback.
            AutoRecordReserveTask task = NewTask(new AutoRecordReserveTaskCore(taskType, conditionId, TaskExecutionMode.Internal), null);
            if (taskType == ReserveTaskType.DeleteReservation)
            {
                // A delete-reservation request runs as this single task.
                return StartTask(task, null);
            }
            int result = PixResult.EDTV_SUCCESS;
            // For set and update, the task built above only produces its main/sub pair and is not
            // itself started. Each task in the pair is started and tracked on its own.
            foreach (AutoRecordReserveTask pairTask in task.CreateAutoRecordReserveTaskMainSub())
            {
                int started = StartTask(pairTask, null);
                // Keeps the first failure and ignores later results once one has failed. For
                // example, results SUCCESS, E1, E2 give E1. An empty pair gives EDTV_SUCCESS.
                result = PixResult.IsSuccess(result) ? started : result;
            }
            return result;
        }

        #region おまかせ録画の自動削除

        /// <summary>
        /// 設定の件数・未再生期間を超えたおまかせ録画と、空き容量を空けるためのおまかせ録画を、この順に1つずつ削除する
        /// </summary>
        public void DeleteAutomaticallyAutoRecord()
        {
            // The limits are read on the calling thread, and only their values are captured for
            // the worker.
            IAppSetting setting = LayerManager.GetInstance().IAppSetting;
            int limitCount = (int)setting.LimitCountForAutoRsvContents;
            int limitDays = (int)setting.LimitDurationForAutoRsvContents;
            ThreadPool.QueueUserWorkItem(state =>
            {
                // Each call blocks until its task ends, so the count, unplayed-period and
                // disk-capacity deletions run in this order and never overlap.
                RunDeleteContentsTask(TargetType.ContentsNumber, limitCount);
                RunDeleteContentsTask(TargetType.NotPlayPeriod, limitDays);
                RunDeleteContentsTask(TargetType.DiskCapacity, 0);
            });
        }

        /// <summary>
        /// おまかせ録画が件数を超えた分を古いものから削除する
        /// </summary>
        public void DeleteAutomaticallyAutoRecordByContentsNumber(uint limitCount)
        {
            // Starts the task and returns at once. Unlike DeleteAutomaticallyAutoRecord, it does
            // not wait for the task to end.
            StartDeleteContentsTask(TargetType.ContentsNumber, (int)limitCount);
        }

        /// <summary>
        /// 未再生のまま日数を過ぎたおまかせ録画を削除する
        /// </summary>
        public void DeleteAutomaticallyAutoRecordByNotPlayPeriod(uint limitDays)
        {
            StartDeleteContentsTask(TargetType.NotPlayPeriod, (int)limitDays);
        }

        /// <summary>
        /// 空き容量が足りるまでおまかせ録画を古いものから削除する
        /// </summary>
        public void DeleteAutomaticallyAutoRecordByDiskCapacity()
        {
            StartDeleteContentsTask(TargetType.DiskCapacity, 0);
        }

        /// <summary>
        /// 優先パーティションの空き容量が、受信機の「残り少ない」しきい値 (MB) より多いか
        /// (パーティションがなければ空けるものもないので true)
        /// </summary>
        public bool IsRemainingVolumeEnough()
        {
            LayerManager layerManager = LayerManager.GetInstance();
            // Only the first partition in the list is checked, and a null list is treated as
            // empty.
            PartitionInfo partition = (layerManager.IAppSetting.PartitionList ?? new List<PartitionInfo>()).FirstOrDefault();
            // Without a partition or an initialized SDK, the method returns true without reading
            // any threshold.
            if (partition == null || !layerManager.IsSdkInitialized)
            {
                return true;
            }
            uint lowThreshold, veryLowThreshold;
            // Only the low threshold is used for the comparison below.
            layerManager.SdkRoot.GetISystemControl().GetSystemDiskSpaceThreshold(out lowThreshold, out veryLowThreshold);
            try
            {
                // Integer division turns bytes into whole MB before comparing. For example,
                // 5,300,000,000 bytes gives 5054, which is enough against a threshold of 5000.
                return new DriveInfo(partition.Path).AvailableFreeSpace / (1024 * 1024) > lowThreshold;
            }
            catch (Exception ex)
            {
                // Any exception, such as from an unusable path, is logged and treated as enough
                // space.
                AppTrace.Warn("IsRemainingVolumeEnough: " + ex.Message, ViewModelConst.cgAutoRecord);
                return true;
            }
        }

        #endregion

        private bool IsTaskRunning(int conditionId)
        {
            lock (m_tasks)
            {
                // Delete-contents tasks are not tied to a condition, so they never block condition
                // tasks.
                return m_tasks.Any(t => t.ReserveTaskType != ReserveTaskType.DeleteContents && t.AutoRecordReserveConditionId == conditionId);
            }
        }

        private void StartDeleteContentsTask(TargetType targetType, int targetValue)
        {
            // Starts the task without waiting and with no end callback.
            StartTask(NewTask(new AutoRecordReserveTaskCore(ReserveTaskType.DeleteContents, new AutoRecordReserveTaskTargetParameter(targetType, targetValue)), null), null);
        }

        /// <summary>
        /// 削除のタスクを始め、終わるまで待つ
        /// </summary>
        private void RunDeleteContentsTask(TargetType targetType, int targetValue)
        {
            using (ManualResetEvent ended = new ManualResetEvent(false))
            {
                // The same callback goes both to the task's completion and to StartTask, so the
                // event is set whether the task finishes or fails to start.
                Action onEnd = () => ended.Set();
                if (PixResult.IsSuccess(StartTask(NewTask(new AutoRecordReserveTaskCore(ReserveTaskType.DeleteContents,
                    new AutoRecordReserveTaskTargetParameter(targetType, targetValue)), onEnd), onEnd)))
                {
                    // Waits only after a successful start, and with no timeout, so the worker
                    // thread stays blocked until TaskCompleted runs.
                    ended.WaitOne();
                }
            }
        }

        /// <param name="onEnd">タスクが終わったとき呼ぶ</param>
        private AutoRecordReserveTask NewTask(AutoRecordReserveTaskCore core, Action onEnd)
        {
            // Routes the task's completion through TaskCompleted, carrying this onEnd along.
            return new AutoRecordReserveTask(this, core, (t, errorCode) => TaskCompleted(t, errorCode, onEnd));
        }

        /// <param name="onEnd">タスクが始まらなかったとき呼ぶ (タスクを作ったときと同じもの)</param>
        private int StartTask(AutoRecordReserveTask task, Action onEnd)
        {
            lock (m_tasks)
            {
                // The task is added before it starts, so IsTaskRunning sees it during start-up and
                // TaskCompleted can find it even if completion arrives during StartTask.
                m_tasks.Add(task);
            }
            int result = task.StartTask();
            if (!PixResult.IsSuccess(result))
            {
                AppTrace.Debug("StartTask: " + task.ReserveTaskType + " returned " + result, ViewModelConst.cgAutoRecord);
                // A failed start is handled as completion with TaskAborted, so the task leaves the
                // list and onEnd still runs.
                TaskCompleted(task, TaskCompleteErrorCode.TaskAborted, onEnd);
            }
            return result;
        }

        private void TaskCompleted(AutoRecordReserveTask task, TaskCompleteErrorCode errorCode, Action onEnd)
        {
            AppTrace.Debug("TaskCompleted: " + task.ReserveTaskType + ", " + errorCode, ViewModelConst.cgAutoRecord);
            lock (m_tasks)
            {
                // List.Remove returns false without throwing when the task is already gone.
                m_tasks.Remove(task);
            }
            // Raised after the lock is released.
            OnPropertyChanged("AutoRecordReserveTasks");
            if (onEnd != null)
            {
                onEnd();
            }
        }

        /// <summary>
        /// 条件を設定DBに保存する (m_conditions のロック中に呼ぶ)
        /// </summary>
        private int SaveConditions()
        {
            // Writes the list as a List<object> inside a one-element array, the same shape the
            // constructor reads from properties[0].
            return DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.AutoRecordReserveConditions, new object[] { m_conditions.Cast<object>().ToList() });
        }
    }
}
