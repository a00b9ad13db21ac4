/*
 * Keeps an in-memory list of log entries and exposes it to the view as a read-only observable
 * collection plus a relayed CollectionChanged event. AddLog builds an entry on the caller's thread
 * and adds it on a thread-pool task under _collectionLocker, and Clear takes the same lock. Each
 * change to the inner list is passed on to this class's own subscribers while that lock is held,
 * so adds, clears and their notifications never overlap. Enable only gates new entries and has no
 * effect on Clear.
 */
using Ixtevik.Common;
using Ixtevik.MvvmToolkit;
using Ixtevik.MvvmToolkit.EventListeners;
using Ixtevik.Tracer;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;

namespace Ixtevik.STVXCognitive.Model
{
    /// <summary>
    /// ログデータのリスト
    /// </summary>
    public class LogListModel : FunctionModel, INotifyCollectionChanged
    {
        #region フィールド
        //================================================
        private ObservableCollection<LogData> _logCollection = new ObservableCollection<LogData>();
        /// <summary>
        /// Built in the constructor over _logCollection, so consumers see every change to the inner
        /// list but cannot modify it.
        /// </summary>
        private ReadOnlyObservableCollection<LogData> _readOnlyLogCollection = null;

        /// <summary>
        /// Shared by AddLog, Clear and the event relay; Monitor locks are reentrant, so the relay
        /// can take it again on a thread that is already inside AddLog or Clear.
        /// </summary>
        private object _collectionLocker = new object();

        private bool _enable = true;
        #endregion


        #region コンストラクタ／デストラクタ
        //================================================
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="modelRoot">モデル綴ルート</param>
        public LogListModel(ModelRoot modelRoot) : base(modelRoot)
        {
            _readOnlyLogCollection = new ReadOnlyObservableCollection<LogData>(_logCollection);
            // Registered in CompositeDisposable so the subscription lives exactly as long as that
            // container.
            CompositeDisposable.Add(new CollectionChangedEventListener(_logCollection, LogCollection_CollectionChanged));
        }
        #endregion


        #region プロパティ
        //================================================
        /// <summary>
        /// ログデータのコーレクションを取得する
        /// </summary>
        public ReadOnlyObservableCollection<LogData> LogCollection { get { return _readOnlyLogCollection; } }

        /// <summary>
        /// 処理を有効にするかどうかを取得または設定する
        /// </summary>
        public bool Enable
        {
            get
            {
                return _enable;
            }

            set
            {
                SetProperty(ref _enable, value);
            }
        }
        #endregion


        #region NotifyCollectionChangedに関するイベントの定義と処理
        //================================================
        public virtual event NotifyCollectionChangedEventHandler CollectionChanged;
        /// <summary>
        /// Runs on whichever thread changed the list: a thread-pool thread for AddLog, the caller's
        /// thread for Clear. Handlers run while the lock is held.
        /// </summary>
        private void LogCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // サブスクライブしているハンドラが存在すればロック中にリレーする
            if (CollectionChanged != null)
            {
                bool lockTaken = false;
                try
                {
                    // Reached from inside AddLog's or Clear's lock on the same thread, so this
                    // re-entry only raises the lock count instead of blocking.
                    Monitor.Enter(_collectionLocker, ref lockTaken);
                    CollectionChanged(sender, e);
                }
                finally
                {
                    if (lockTaken) { Monitor.Exit(_collectionLocker); }
                }
            }
        }
        #endregion


        #region メソッド
        //================================================
        /// <summary>
        /// ログを生成して追加する
        /// </summary>
        public async void AddLog(string text, string className, string methodName)
        {
            // 処理が無効の場合は処理をスキップする
            if (!Enable) { return; }

            // The entry is created before the hop to the thread pool.
            var log = new LogData(text, className, methodName);
            if (_logCollection != null)
            {
                // The method returns to its caller at this await, before the entry is added; two
                // quick calls each get their own task, so they may land in either order.
                await Task.Run(() =>
                {
                    lock (_collectionLocker)
                    {
                        _logCollection.Add(log);
                    }
                });
            }
        }

        /// <summary>
        /// LogDataをクリアする
        /// </summary>
        public void Clear()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_collectionLocker, ref lockTaken);
                // Clearing an ObservableCollection raises a single Reset notification, which the
                // relay passes on under this lock.
                _logCollection.Clear();
            }
            finally
            {
                if (lockTaken) { Monitor.Exit(_collectionLocker); }
            }
        }
        #endregion
    }
}
