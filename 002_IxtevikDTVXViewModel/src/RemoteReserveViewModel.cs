/*
 * Keeps reservations in step with the reservation server, but only when the owning guide has a sub
 * window. InitializeComplete starts a one-minute timer that asks the SDK to sync when its schedule
 * is due. SettingSyncComplete forces a sync, and SyncReservationAdd queues each batch of received
 * ReservationInfo. Queued batches are registered by one RemoteReserveTask at a time, and a task's
 * completion starts the next batch only if it is still the current task. The queue and the current
 * task are guarded by locking m_pendingReservations, while SDK calls run under
 * MainWindowViewModel.s_syncModel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Ixtevik.DigitalTV;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 遠隔予約 (予約サーバーとの同期) のViewModel。
    /// ログインできた時と、起動後は接続頻度の設定による同期の時刻に予約を同期し、届いた予約を遠隔予約タスクで登録する
    /// </summary>
    public class RemoteReserveViewModel : WorkspaceViewModel
    {
        private const string CATEGORY = "[VM:RemoteReserve]";

        /// <summary>
        /// 同期の時刻が来たかを確かめる間隔 (時刻は SDK が接続頻度の設定から決める)
        /// </summary>
        private static readonly TimeSpan SYNC_CHECK_INTERVAL = TimeSpan.FromMinutes(1);

        private readonly ProgramListViewModel m_programListViewModel;

        /// <summary>
        /// 登録を待つ遠隔予約 (届いた順に、一度に一つのタスクで登録する)
        /// </summary>
        private readonly Queue<List<ReservationInfo>> m_pendingReservations = new Queue<List<ReservationInfo>>();

        /// <summary>
        /// 実行中の遠隔予約タスク
        /// </summary>
        private RemoteReserveTask m_remoteReserveTask;

        /// <summary>
        /// Created by the first InitializeComplete; later InitializeComplete events reuse it.
        /// </summary>
        private Timer m_syncTimer;

        public RemoteReserveViewModel(ProgramListViewModel programListViewModel)
        {
            m_programListViewModel = programListViewModel;
            // 予約を登録する画面 (SubWindowViewModel) の無い番組表 (おまかせ予約の補助プログラム) は同期しない
            if (programListViewModel.SubWindowViewModel != null)
            {
                // Without a sub window none of the three handlers is attached, so neither the
                // timer nor the queue is ever used.
                EventDispatcher.InitializeComplete += EventDispatcher_InitializeComplete;
                EventDispatcher.SettingSyncComplete += EventDispatcher_SettingSyncComplete;
                EventDispatcher.SyncReservationAdd += EventDispatcher_SyncReservationAdd;
            }
        }

        public ProgramListViewModel ProgramListViewModel
        {
            get { return m_programListViewModel; }
        }

        /// <summary>
        /// 予約サーバーに、設定の録画画質と画質ごとの録画可能時間を知らせる
        /// </summary>
        public int UpdateICommandStorageSpaces()
        {
            // Reads the record mode from the current settings and delegates to the overload.
            return UpdateICommandStorageSpaces(LayerManager.GetInstance().IAppSetting.RecordMode);
        }

        /// <summary>
        /// 予約サーバーに、既定の録画画質 recordMode と画質ごとの録画可能時間を知らせる
        /// </summary>
        public int UpdateICommandStorageSpaces(RecordMode recordMode)
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                int result = LayerManager.GetInstance().IAppSetting.SetICommandRecordingQualityParameter(recordMode);
                AppTrace.Debug("UpdateICommandStorageSpaces: recordMode = " + recordMode + ", result = " + result, CATEGORY);
                return result;
            }
        }

        /// <summary>
        /// 予約サーバーとの設定の同期を始める (結果は同期のイベントで届く)
        /// </summary>
        public int StartSettingSync()
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    return AppConst.kProcFailed;
                }
                int result = LayerManager.GetInstance().IRemoteReserve.StartSettingSync();
                AppTrace.Debug("StartSettingSync: result = " + result, CATEGORY);
                return result;
            }
        }

        /// <summary>
        /// 予約サーバーとの予約の同期を始める (isForce が false なら同期の時刻が来ているときだけ。予約は SyncReservationAdd で届く)
        /// </summary>
        public int StartSync(bool isForce)
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                LayerManager layerManager = LayerManager.GetInstance();
                ICommandParameter parameter;
                // 接続しない設定の間と、スレーブ (編集プログラムなど) では同期しない
                if (!layerManager.IsSdkInitialized || layerManager.IsSlave || !PixResult.IsSuccess(layerManager.IAppSetting.GetICommandParameter(out parameter))
                    || parameter == null || !parameter.Enable)
                {
                    return AppConst.kProcFailed;
                }
                int result = layerManager.IRemoteReserve.StartSync(isForce);
                AppTrace.Debug("StartSync: isForce = " + isForce + ", result = " + result, CATEGORY);
                return result;
            }
        }

        /// <summary>
        /// 登録を待つ遠隔予約の次のタスクを始める (m_pendingReservations のロック中に呼ぶ)
        /// </summary>
        private void StartNextRemoteReserveTask()
        {
            // Cleared first so a call from InitializeComplete drops the old task reference; that
            // task's later completion then fails the identity check in
            // RemoteReserveTask_TaskComplete.
            m_remoteReserveTask = null;
            // Batches whose task fails to start are dequeued and discarded. For a queue A, B where
            // A's StartTask fails, B is tried in the same call. If every start fails, the loop
            // ends with no current task and the next SyncReservationAdd starts again.
            while (m_remoteReserveTask == null && m_pendingReservations.Count > 0)
            {
                RemoteReserveTask task = new RemoteReserveTask(this, RemoteReserveTaskType.SetRemoteReservation, m_pendingReservations.Dequeue(), RemoteReserveTask_TaskComplete);
                int result = task.StartTask();
                AppTrace.Debug("StartNextRemoteReserveTask: result = " + result, CATEGORY);
                if (PixResult.IsSuccess(result))
                {
                    m_remoteReserveTask = task;
                }
            }
        }

        private void RemoteReserveTask_TaskComplete(RemoteReserveTask remoteReserveTask, TaskCompleteErrorCode taskCompleteErrorCode)
        {
            AppTrace.Debug("RemoteReserveTask_TaskComplete: taskCompleteErrorCode = " + taskCompleteErrorCode, CATEGORY);
            lock (m_pendingReservations)
            {
                // A completion from a task that is no longer current is ignored, so it cannot
                // start a second task alongside the current one.
                if (remoteReserveTask == m_remoteReserveTask)
                {
                    StartNextRemoteReserveTask();
                }
            }
        }

        /// <summary>
        /// SDK が使えるようになった: 同期の時刻を確かめ始める。SDK が止まった間に登録をやめたタスクは終了を知らせないので、次のタスクを始める
        /// </summary>
        private void EventDispatcher_InitializeComplete(object sender, ReadOnlyCollection<object> args)
        {
            lock (m_pendingReservations)
            {
                if (m_syncTimer == null)
                {
                    // Due time zero runs the first check at once, then again every
                    // SYNC_CHECK_INTERVAL on a thread-pool thread. StartSync's return code is
                    // ignored, so a failed check just waits for the next tick.
                    m_syncTimer = new Timer(state => StartSync(false), null, TimeSpan.Zero, SYNC_CHECK_INTERVAL);
                }
                StartNextRemoteReserveTask();
            }
        }

        /// <summary>
        /// ログインできた: 予約サーバーの予約を同期する
        /// </summary>
        private void EventDispatcher_SettingSyncComplete(object sender, ReadOnlyCollection<object> args)
        {
            StartSync(true);
        }

        /// <summary>
        /// 予約サーバーから予約が届いた (一件ずつの ReservationInfo)
        /// </summary>
        private void EventDispatcher_SyncReservationAdd(object sender, ReadOnlyCollection<object> args)
        {
            lock (m_pendingReservations)
            {
                // Entries that are not ReservationInfo are skipped, and a batch with none is still
                // queued as an empty list.
                m_pendingReservations.Enqueue(args.OfType<ReservationInfo>().ToList());
                // While a task is running, the batch waits in the queue until that task's
                // completion callback dequeues it.
                if (m_remoteReserveTask == null)
                {
                    StartNextRemoteReserveTask();
                }
            }
        }
    }
}
