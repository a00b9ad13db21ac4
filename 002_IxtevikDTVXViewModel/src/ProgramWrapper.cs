/*
 * Answers remote program-control requests by turning program lists, recording tabs, search
 * conditions, channels and recommendations into WebSocket data objects. The constructor subscribes
 * to dispatcher events and starts a long-running consumer of queued recommended-program requests.
 * The initialize-complete event then builds the current-program view model, starts a long-running
 * thumbnail collection loop and asks for a recommendation refresh. One lock object guards the
 * recommendation MemoryCache, its updating flag and the table of programs whose details could not
 * be fetched, and schedule-update events drain that table back into the request queue.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Caching;
using System.Threading;
using System.Threading.Tasks;
using Ixtevik.CognitiveModel;
using Ixtevik.Common;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.ViewModel.Utility;
using Ixtevik.Tracer;
using Ixtevik.WebSocket;
using Ixtevik.WebSocket.Data;
using Convert = Ixtevik.DTV_X.ViewModel.Utility.Convert;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// Implements the WebSocket program-control interface on top of the main window view model.
    /// Most public methods return a bool, report failure text through errorInfo and log it in a
    /// finally block, so callers get false rather than an exception.
    /// </summary>
    public class ProgramWrapper : WrapperBase, Ixtevik.WebSocket.IProgramControl
    {
        #region Properties

        /// <summary>
        /// Hides the base class Category with new, so every trace line written from this class
        /// carries this tag instead of the base one.
        /// </summary>
        new protected static string Category = "[VM:PrgCtrlWrap]";
        /// <summary>
        /// Passed as the limit argument when recommended programs are resolved into metadata in
        /// GetRecommendedProgramsInfo.
        /// </summary>
        private const uint RECOMMEND_LIMIT = 30;
        /// <summary>
        /// Passed to the cloud call that returns the user's recommended programs in
        /// UpdateRecommendedCache.
        /// </summary>
        private const uint RECOMMEND_MAX = 100;

        /// <summary>
        /// 現在番組一覧のViewModel
        /// </summary>
        private CompetitiveProgramListViewModel competitiveProgramListVM_ = null;
        /// <summary>
        /// クラウド機能のラッパー
        /// </summary>
        private CognitiveWrapper cognitive_ = null;
        /// <summary>
        /// TokenSoruceのキャンセル用シグナル
        /// </summary>
        private CancellationTokenSource cancelTokenSource_ = null;
        /// <summary>
        /// サムネイル収集タスクを動かすためのシグナル
        /// </summary>
        private AutoResetEvent thumbnailCollectTaskEvent_ = null;
        /// <summary>
        /// PreviewCheckTaskを起動するタイミングを制御するシグナル
        /// </summary>
        private ManualResetEvent isMainWindowInvisibleEvent_ = null;
        /// <summary>
        ///  MainWindowがVisibleになってから60s後にmanualResetEventを通知するTimer
        /// </summary>
        private System.Timers.Timer setMainWindowInvisibleEventTimer_ = null;
        /// <summary>
        /// 非同期で取得するときのSempaphore
        /// </summary>
        private SemaphoreSlim sem_;
        /// <summary>
        /// 取得できなかったすべての番組情報
        /// </summary>
        private Dictionary<SegmentDate,
            Dictionary<SegmentTime,
              Dictionary<BroadcastTypes,
                Dictionary<ushort, HashSet<UserRecommendedProgram>>>>> noObtainedPrograms_;
        /// <summary>番組サムネイル更新通知</summary>
        public event DtvEventHandler ProgramThumbnailUpdate;
        /// <summary>取得できなかった番組情報を遅延して読み込むためのキュー</summary>
        private BlockingCollection<HashSet<UserRecommendedProgram>> programsInfoRequests_;
        /// <summary>スレッドを停止するためのシグナル</summary>
        private CancellationTokenSource programsInfoRequestsCancelTokenSource_;

        /// <summary>番組一覧のキャッシュ</summary>
        private ConcurrentDictionary<BroadcastType, ConcurrentDictionary<DateSegment, ContentMetadataCache>> metadataCache_ = new ConcurrentDictionary<BroadcastType, ConcurrentDictionary<DateSegment, ContentMetadataCache>>();
        /// <summary>番組情報のキャッシュ</summary>
        private MemoryCache programCache_ = new MemoryCache("ProgramCache");

        /// <summary>おすすめキャッシュ用</summary>
        private MemoryCache recommendedCache_ = new MemoryCache("RecommendedCache");
        /// <summary>おすすめキャッシュ用キー</summary>
        private readonly string SCHEDULE_RECOMMENDED_CACHE_KEY = "Schedule";
        /// <summary>おすすめキャッシュ用キー</summary>
        private readonly string SCHEDULE_RECOMMENDED_CACHE_TIME_KEY = "RegistTime";
        /// <summary>キャッシュ有効時間</summary>
        private readonly TimeSpan ExpireSpan = new TimeSpan(1, 0, 0);
        /// <summary>recommendedCache_の排他制御用</summary>
        private object recommendedCacheLocker_ = new object();
        /// <summary>更新中はtrue</summary>
        private bool recommendedCacheUpdating_ = false;

        /// <summary>おすすめ番組情報更新通知</summary>
        public event DtvEventHandler UpdateProgramRecommend = delegate { };

        /// <summary>
        /// 現在番組一覧のViewModel
        /// </summary>
        private CompetitiveProgramListViewModel CompetitiveProgramListVM
        {
            get
            {
                // Stays null until EventDispatcher_InitializeComplete creates the view model,
                // which is why GetCurrentPrograms checks it before any use.
                return competitiveProgramListVM_;
            }
        }
        #endregion Properties

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgramWrapper"/> class.
        /// </summary>
        /// <param name="vm"><see cref="MainWindowViewModel"/>のインスタンス.</param>
        public ProgramWrapper(MainWindowViewModel vm, CognitiveWrapper cognitive) : base(vm)
        {
            // Must not be null, because the thumbnail relay below subscribes to an event on it
            // without a check.
            cognitive_ = cognitive;
            // These three subscriptions are removed again in OnDispose; adding another one here
            // needs a matching removal there.
            EventDispatcher.InitializeComplete += this.EventDispatcher_InitializeComplete;
            EventDispatcher.FavoriteChannelUpdated += this.EventDispatcher_FavoriteChannelUpdated;
            EventDispatcher.EventScheduleUpdate += this.EventDispatcher_EventScheduleUpdate;
            // 60秒ごとにイベントを通知するタイマー
            setMainWindowInvisibleEventTimer_ = new System.Timers.Timer(60000);
            // The handler stops the timer first, so each Start gives exactly one elapsed call. It
            // then sets the invisible event, which lets the thumbnail loop go on even if the
            // window is still visible.
            setMainWindowInvisibleEventTimer_.Elapsed += (s, e) =>
            {
                setMainWindowInvisibleEventTimer_.Stop();
                // The event is created only in EventDispatcher_InitializeComplete, so a tick
                // before initialization does nothing.
                if (isMainWindowInvisibleEvent_ != null)
                {
                    isMainWindowInvisibleEvent_.Set();
                }
            };
            // Only when this returns true is the visibility handler attached, so pausing the
            // thumbnail loop while the window is visible happens only on that path. Elsewhere the
            // manual-reset event is created set and is never reset, so the loop never pauses on
            // it. The semaphore allows one concurrent schedule fetch on this path and three
            // otherwise.
            if (PixUtility.IsCeleronProcessor())
            {
                MainWindowVM.PropertyChanged += this.MainWindowVM_PropertyChanged;
                this.sem_ = new SemaphoreSlim(1);
            }
            else
            {
                this.sem_ = new SemaphoreSlim(3);
            }
            // Relays thumbnail updates from the cloud wrapper to this class's own subscribers. The
            // null check is needed because ProgramThumbnailUpdate, unlike UpdateProgramRecommend,
            // has no default empty handler.
            this.cognitive_.ProgramThumbnailUpdate += (sender, e) =>
            {
                if (ProgramThumbnailUpdate != null)
                {
                    ProgramThumbnailUpdate(sender, e);
                }
            };

            // The queue holds sets of programs whose details should be fetched again later. It is
            // filled by GetRecommendedProgramsInfoRequest and drained by
            // GetRecommendedProgramsInfoTask.
            programsInfoRequests_ = new BlockingCollection<HashSet<UserRecommendedProgram>>();
            programsInfoRequestsCancelTokenSource_ = new CancellationTokenSource();
            // The token is passed both to StartNew and, through the state overload, as the object
            // argument that the task casts back to a CancellationToken.
            Task.Factory.StartNew(GetRecommendedProgramsInfoTask, programsInfoRequestsCancelTokenSource_.Token, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// 破棄処理
        /// </summary>
        /// <param name="disposing">マネージリソースを破棄するときtrue</param>
        protected override void OnDispose(bool disposing)
        {
            // The order matters for shutdown. CompleteAdding makes the consumer loop condition
            // fail once the queue is empty, and Cancel wakes a TryTake that is blocked with an
            // infinite timeout.
            if (disposing)
            {
                programsInfoRequests_.CompleteAdding();
                programsInfoRequestsCancelTokenSource_.Cancel();
                // Mirrors the constructor, where the visibility handler is attached only when this
                // check is true.
                if (PixUtility.IsCeleronProcessor())
                {
                    MainWindowVM.PropertyChanged -= this.MainWindowVM_PropertyChanged;
                }
                if (setMainWindowInvisibleEventTimer_ != null)
                {
                    setMainWindowInvisibleEventTimer_.Stop();
                    setMainWindowInvisibleEventTimer_.Dispose();
                    setMainWindowInvisibleEventTimer_ = null;
                }
                // This source is non-null only after EventDispatcher_InitializeComplete, which
                // creates both events together with it. After cancelling, both events are set so
                // the thumbnail loop wakes from either WaitOne, sees the cancellation and leaves.
                if (cancelTokenSource_ != null)
                {
                    cancelTokenSource_.Cancel();
                    thumbnailCollectTaskEvent_.Set();
                    isMainWindowInvisibleEvent_.Set();
                }
                // Detaches the dispatcher handlers so no event reaches this instance after
                // disposal.
                EventDispatcher.EventScheduleUpdate -= this.EventDispatcher_EventScheduleUpdate;
                EventDispatcher.InitializeComplete -= this.EventDispatcher_InitializeComplete;
                EventDispatcher.FavoriteChannelUpdated -= this.EventDispatcher_FavoriteChannelUpdated;
            }
            // Base disposal runs after this class's own cleanup, in both the disposing and the
            // non-disposing case.
            base.OnDispose(disposing);
        }

        /// <summary>
        /// 指定型の番組情報リストを取得する.
        /// </summary>
        /// <param name="type">型</param>
        /// <param name="withThumbnail">thumbnailを取得するとき true➡指定なし</param>
        /// <param name="includeAll">お気に入りチャンネル以外は含まれないが、番組情報のキャッシュに絞り込まれる前の全チャンネル</param>
        /// <returns>取得できた番組情報、取得できないときは空リスト</returns>
        public List<Program> GetCurrentPrograms(BroadcastType type, bool includeAll = false, bool withThumbnail = true)
        {
            // withThumbnail true becomes an empty exclusion list, so every program may ask for a
            // thumbnail. false becomes null, which skips the whole thumbnail and info request step
            // of the overload below.
            return this.GetCurrentPrograms(type, (withThumbnail) ? new List<uint>() : null, includeAll);
        }

        /// <summary>
        /// 指定型の番組情報リストを取得する.
        /// </summary>
        /// <param name="type">型</param>
        /// <param name="discardThumbnailObjectIds">positionThumbnailを要求しないオブジェクトID</param>
        /// <param name="includeAll">お気に入りチャンネル以外は含まれないが、番組情報のキャッシュに絞り込まれる前の全チャンネル</param>
        /// <returns>取得できた番組情報、取得できないときは空リスト</returns>
        public List<Program> GetCurrentPrograms(BroadcastType type, List<uint> discardThumbnailObjectIds, bool includeAll = false)
        {
            // Returns an empty list on every early exit and on any exception, so callers never
            // receive null.
            AppTrace.Debug(string.Format("[Enter] GetCurrentPrograms(type:{0}, includeAll:{1}).", type, includeAll), Category);

            List<Program> result = new List<Program>();
            try
            {
                // Asking for the ADTV type when the main window reports no support returns the
                // empty list at once.
                if (type == BroadcastType.BroadcastingTypeADTV && !MainWindowVM.IsSupportADTV)
                {
                    AppTrace.Error("[ERROR] ADTV is not support.", Category);
                    return result;
                }

                // Both checks read the same field; either one being null ends the call with an
                // empty list.
                if (CompetitiveProgramListVM == null || this.competitiveProgramListVM_ == null)
                {
                    AppTrace.Error("[ERROR] CompetitiveProgramListVM is null.", Category);
                    return result;
                }
                // Setting the list type changes the view model's state as a side effect before its
                // data is read.
                CompetitiveProgramListVM.ProgramListType = ProgramListType.Favorite;
                BroadcastingType broadcast = Convert.ToBroadcastingType(type);

                if (this.competitiveProgramListVM_.CompetitiveProgramDatas == null)
                {
                    AppTrace.Error("[ERROR] CompetitiveProgramDatas is null.", Category);
                    return result;
                }

                // Builds a lookup keyed by program object ID so each program can be flagged with
                // one dictionary check. If recommendations are switched off, the lookup stays null
                // and no program is flagged. If the cache is still empty, GetRecommendList returns
                // an empty set and no program is flagged either.
                Dictionary<uint, RecommendInfo> recommendedDictionary = null;
                HashSet<RecommendInfo> recommendedHashSet = null;
                string errorInfo;
                bool flag = this.GetRecommendList(RecommendType.Schedule, out recommendedHashSet, out errorInfo);
                if (flag && recommendedHashSet != null)
                {
                    recommendedDictionary = recommendedHashSet.ToDictionary(r => r.programInfo.objectId);
                }

                // NOTE:アップデートしながら回してクラッシュしないように、lockをかけている.
                AppTrace.Error("[INFO] Attempt to lock ICollection.SyncRoot.", Category);
                // Copies the collection into a HashSet inside the lock on its SyncRoot, and
                // converts the entries inside the same lock. Iteration therefore runs over the
                // copy, not the live collection.
                lock (((ICollection)this.competitiveProgramListVM_.CompetitiveProgramDatas).SyncRoot)
                {
                    AppTrace.Debug("[INFO] Successfully locked ICollection.SyncRoot.", Category);
                    HashSet<CompetitiveProgramData> original = new HashSet<CompetitiveProgramData>(
                        this.competitiveProgramListVM_.CompetitiveProgramDatas);
                    // Keeps entries of the requested broadcasting type. Unless includeAll is set,
                    // an entry must also be a favorite whose head service ID equals its own
                    // service ID. For example, an entry with service 102 and head service 101 is
                    // dropped even when it is a favorite.
                    List<CompetitiveProgramData> cpds =
                        original.Where(d => d.BroadCastingType == broadcast &&
                         // headServiceにしたかったがAPIの都合上が面倒なためとりあえずext-Sなら表示しないにしてある
                         (includeAll || d.HeadSerrviceID == d.ServiceId && d.IsFavorite))
                         .ToList();
                    // Each conversion has its own try block, so one failing entry is logged and
                    // skipped while the rest are still returned.
                    foreach (CompetitiveProgramData cpd in cpds)
                    {
                        // lockの一部としておいていないが、このなかで呼ばれる関数が固まっていて停止してしまうことがあったため、例外でcatchするようにしたい。
                        // どうしても固まってしまう場合は、デバッグ用に副スレッドを開始するなどが必要かもしれない。
                        try
                        {
                            var temp = Convert.ToProgram(cpd);
                            // Marks the program as recommended when its ProgramId appears among
                            // the recommendation object IDs.
                            temp.pixRecommend = (recommendedDictionary != null && recommendedDictionary.ContainsKey(cpd.ProgramId));
                            result.Add(temp);
                        }
                        catch (Exception ex)
                        {
                            AppTrace.Error("[EXCEPTION] ToProgram throw " + ex.ToString(), Category);
                        }
                    }
                }

                // Thumbnail and detail requests are made only when the caller asked for them (a
                // non-null list) and the main window is visible; otherwise the programs go back
                // without that data.
                if (discardThumbnailObjectIds != null && MainWindowVM.IsVisible)
                {
                    AppTrace.Debug("[INFO] MainWindowVM.IsVisible:true.", Category);
                    bool needThumbnail = cognitive_.IsProgramThumbnailEnable;
                    // まとめて通知する必要があるので、キャンセルしない
                    var programsInfoRequests = new HashSet<Program>();
                    foreach (var program in result)
                    {
                        // A program needs a thumbnail only when the cloud thumbnail feature is on
                        // and its object ID is not in the caller's exclusion list.
                        program.needThumbnail = (needThumbnail && !discardThumbnailObjectIds.Contains(program.objectId));

                        // Programs whose details the cloud wrapper can fill from its own cache are
                        // done. The rest are gathered and handed over in one request call after
                        // the loop.
                        if (!cognitive_.SetProgramInfoFromCache(program, true))
                        {
                            programsInfoRequests.Add(program);
                        }
                    }
                    cognitive_.GetProgramsInfoRequest(programsInfoRequests);
                }
            }
            catch (Exception ex)
            {
                // Any exception is only logged; programs converted before the failure are still
                // returned.
                AppTrace.Error("[EXCEPTION] GetCurrentPrograms:" + ex.ToString(), Category);
            }

            AppTrace.Info(string.Format("[Leave] GetCurrentPrograms, found {0} program", result.Count), Category);
            return result;
        }

        /// <summary>
        /// 番組情報リスト(録画中のみ)を取得する
        /// </summary>
        /// <param name="type">型</param>
        /// <param name="programs">番組情報リスト</param>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>結果</returns>
        public bool GetRecordingPrograms(BroadcastType type, out List<Program> programs, out string errorInfo)
        {
            // programs stays null if the code fails before the try block begins; inside it the
            // list is always created first.
            bool result = false;
            errorInfo = string.Empty;
            programs = null;
            try
            {
                programs = new List<Program>();
                // Only tabs that are recording are considered. Each one is then filtered by
                // broadcasting type and by not being a DMS recording.
                var tabs = MainWindowVM.TabViewModels.FindAll(t => t.IsRecording).ToList();
                foreach (var tab in tabs)
                {
                    if (tab.ContentMetadata.BroadcastingType == Convert.ToBroadcastingType(type) && (tab.IsDMSRecording == false))
                    {
                        Program program = Convert.ToProgram(tab.ContentMetadata);
                        program.recording = true;
                        // The preview state of the tab is copied onto the program and, when
                        // present, onto its service info as well.
                        program.previewing = tab.IsPreview;
                        if (program.serviceInfo != null)
                        {
                            program.serviceInfo.previewing = tab.IsPreview;
                        }

                        programs.Add(program);
                    }
                }
                // Succeeds even when no tab matched, in which case programs is an empty list.
                result = true;

                foreach (var prg in programs)
                {
                    // A missing service info is logged as service 0 and a missing event name as
                    // N/A, so the log line never fails on null.
                    var id = (prg.serviceInfo == null) ? 0 : prg.serviceInfo.serviceId;
                    var name = (prg.eventName != null) ? prg.eventName : "N/A";
                    AppTrace.Info(string.Format("[INFO] GetRecordingPrograms, serviceId:{0}, eventName:{1}", id, name), Category);
                }
            }
            catch (Exception ex)
            {
                errorInfo = "[EXCEPTION] GetRecordingPrograms:" + ex.ToString();
                AppTrace.Error(errorInfo, Category);
            }
            return result;
        }

        /// <summary>
        /// 指定日/指定型の番組情報リスト取得する
        /// </summary>
        /// <param name="segment">日付</param>
        /// <param name="type">型</param>
        /// <param name="serviceId">サービスID</param>
        /// <param name="list">番組情報リスト</param>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>結果</returns>
        public bool GetProgramList(DateSegment segment, BroadcastType type, ushort serviceId, out List<Program> list, out string errorInfo)
        {
            // Returns true with an empty list when no metadata is available. It returns false only
            // when the fetch throws or a later step fails.
            bool result = false;
            errorInfo = string.Empty;
            list = new List<Program>();
            try
            {
                List<ContentMetadata> cache = null;
                // metadataCache_ is a concurrent dictionary: this method is called both from
                // remote requests and from the thumbnail collection task.
                if (this.metadataCache_.ContainsKey(type) &&
                    this.metadataCache_[type].ContainsKey(segment) &&
                     !this.metadataCache_[type][segment].IsExpired)
                {
                    cache = this.metadataCache_[type][segment].Cache;
                }
                else
                {
                    // The broadcast day starts at 04:00, so before 4 a.m. the base date is
                    // yesterday. A segment with integer value n starts n days after that base date
                    // at 04:00. For example, at 02:30 on the 10th with n = 1, the base date is the
                    // 9th and the fetch starts at 04:00 on the 10th, covering one day.
                    DateTime date = (DateTime.Now.Hour < 4) ? DateTime.Now.Date - new TimeSpan(1, 0, 0, 0) : DateTime.Now.Date;
                    DateTime sInfo = date + new TimeSpan((int)segment, 4, 0, 0);

                    try
                    {
                        // The semaphore limits how many schedule fetches run at once (one or
                        // three, set in the constructor). The fetch asks for all services (0xffff)
                        // over one day, so one cached result can serve later calls for any service
                        // of this type and segment.
                        this.sem_.Wait();
                        cache = ProgramListVM.GetProgramListMetadatas(Convert.ToProgramListType(type), 0xffff, sInfo, new TimeSpan(1, 0, 0, 0));
                    }
                    catch (Exception ex)
                    {
                        // Returning here still runs the finally that releases the semaphore, and
                        // the outer finally logs errorInfo.
                        errorInfo = "[EXCEPTION] GetProgramList, " + ex.ToString();
                        return false;
                    }
                    finally
                    {
                        this.sem_.Release();
                    }

                    // An existing entry only gets its Cache replaced. A missing one is created
                    // with a lifetime of 5 minutes for Today and one hour for any other segment.
                    if (this.metadataCache_.ContainsKey(type) &&
                        this.metadataCache_[type].ContainsKey(segment))
                    {
                        this.metadataCache_[type][segment].Cache = cache;
                    }
                    else
                    {
                        if (!this.metadataCache_.ContainsKey(type))
                        {
                            // If another thread adds the inner dictionary first, TryAdd returns
                            // false and the indexer on the next line writes into that thread's
                            // dictionary instead.
                            this.metadataCache_.TryAdd(type, new ConcurrentDictionary<DateSegment, ContentMetadataCache>());
                        }
                        TimeSpan expireTime = (segment == DateSegment.Today) ? new TimeSpan(0, 5, 0) : new TimeSpan(1, 0, 0);
                        this.metadataCache_[type][segment] = new ContentMetadataCache(cache, expireTime);
                    }
                }

                // A null result from the fetch gives an empty list and still returns true.
                if (cache != null)
                {
                    // 0xffff means every service; any other value keeps only that service's
                    // programs. This filter runs on a local copy, so the cached full list is left
                    // unchanged.
                    if (serviceId != 0xffff)
                    {
                        cache = cache.FindAll(cm => cm.ServiceId == serviceId);
                    }

                    foreach (var metadata in cache)
                    {
                        // Each program is also recorded in programCache_, so GetProgramThumbnail
                        // can later find it by object ID without a detail lookup.
                        Program program = Convert.ToProgram(metadata, true);
                        list.Add(program);
                        SetProgramCache(program);
                    }
                }
                result = true;
            }
            catch (Exception ex)
            {
                errorInfo = "[EXCEPTION] GetProgramList:" + ex.ToString();
            }
            finally
            {
                if (!string.IsNullOrEmpty(errorInfo))
                {
                    AppTrace.Error(errorInfo, Category);
                }
            }
            return result;
        }

        /// <summary>
        /// 指定した番組の見出しを取得する
        /// </summary>
        /// <param name="programId">番組ID</param>
        /// <param name="program">番組情報</param>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>結果</returns>
        public bool GetProgramInfo(uint programId, out Program program, out string errorInfo)
        {
            // Builds the program in two lookups: the detail info by program ID, then the channel
            // info by that program's broadcast types and service ID. ConvertPixResult turns each
            // status into a bool plus error text, and the first failure stops the chain.
            bool result = false;
            errorInfo = string.Empty;
            program = null;
            try
            {
                ProgramInfo info = null;
                int pixResult = ProgramListVM.GetProgramDetailInfo(programId, out info);
                result = ConvertPixResult(pixResult, out errorInfo);
                if (result)
                {
                    ChannelInfo channelInfo = null;
                    pixResult = LayerManager.GetInstance().IProgram.GetChannelInfo(info.BroadcastTypes, info.ServiceId, out channelInfo);
                    result = ConvertPixResult(pixResult, out errorInfo);
                    if (result)
                    {
                        // The detail info and the channel info are merged into one ContentMetadata
                        // before conversion, so the program carries both event and service data.
                        ContentMetadata metadata = new ContentMetadata(info);
                        metadata.UpdateContentMetadata(channelInfo);
                        program = Convert.ToProgram(metadata);
                    }
                }
            }
            catch (Exception ex)
            {
                errorInfo = "[EXCEPTION] GetProgramInfo:" + ex.ToString();
                result = false;
            }
            finally
            {
                if (!string.IsNullOrEmpty(errorInfo))
                {
                    AppTrace.Error(errorInfo, Category);
                }
            }
            return result;
        }

        /// <summary>
        /// 指定した番組の見出しと縮小サムネイルを取得する
        /// </summary>
        /// <param name="programId">番組ID</param>
        /// <param name="program">番組情報</param>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>結果</returns>
        public bool GetProgramThumbnail(uint programId, out Program program, out string errorInfo)
        {
            bool result = false;
            errorInfo = string.Empty;
            program = null;
            try
            {
                // With the cloud thumbnail feature off, the call fails at once without touching
                // any cache.
                if (!cognitive_.IsProgramThumbnailEnable)
                {
                    errorInfo = "[ERROR] GetProgramThumbnail, Invalid status, IsProgramThumbnailEnable is false.";
                    return false;
                }
                Program result1 = null;
                // programCache_ is keyed by the object ID as a string and holds the reduced copies
                // made by SetProgramCache. A miss falls back to a full GetProgramInfo.
                if (programCache_.Contains(programId.ToString()))
                {
                    result1 = programCache_[programId.ToString()] as Program;
                }
                else
                {
                    GetProgramInfo(programId, out result1, out errorInfo);
                }

                // Lets the cloud wrapper fill in thumbnail data from its cache. program is handed
                // back only when thumbnail info is present, so a true result can still leave
                // program null.
                cognitive_.SetProgramInfoFromCache(result1, false);
                if (result1 != null && result1.thumbnailInfo != null)
                {
                    program = result1;
                }
                result = true;
            }
            catch (Exception ex)
            {
                errorInfo = "[EXCEPTION] GetProgramInfo:" + ex.ToString();
            }
            finally
            {
                if (!string.IsNullOrEmpty(errorInfo))
                {
                    AppTrace.Error(errorInfo, Category);
                }
            }
            return result;
        }

        /// <summary>
        /// 指定キーの番組情報リスト取得する
        /// </summary>
        /// <param name="searchKey">検索キー</param>
        /// <param name="list">番組情報リスト</param>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>結果</returns>
        public bool SearchProgramList(string searchKey, out List<Program> list, out string errorInfo)
        {
            bool result = false;
            errorInfo = string.Empty;
            list = new List<Program>();
            try
            {
                // The key must name a registered search condition; an unknown key fails with an
                // error and no search runs.
                CommonSearchCondition condition = SearchProgramListVM.GetRegisteredSearchCondition(searchKey);
                if (condition == null)
                {
                    errorInfo = "[ERROR] SearchProgramList, Not registered searchKey:" + searchKey;
                    return false;
                }
                List<ContentMetadata> metadatas;
                // The result list is filled only when the search status converts to success;
                // otherwise list stays empty.
                int pixResult = SearchProgramListVM.GetSearchResult(condition, out metadatas);
                result = ConvertPixResult(pixResult, out errorInfo);
                if (result)
                {
                    foreach (var metadata in metadatas)
                    {
                        list.Add(Convert.ToProgram(metadata, false));
                    }
                }
            }
            catch (Exception ex)
            {
                errorInfo = "[EXCEPTION] SearchProgramList:" + ex.ToString();
            }
            finally
            {
                if (!string.IsNullOrEmpty(errorInfo))
                {
                    AppTrace.Error(errorInfo, Category);
                }
            }
            return result;
        }

        /// <summary>
        /// 指定した検索条件の番組数を取得する
        /// </summary>
        /// <param name="condition">検索条件</param>
        /// <param name="count">件数</param>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>結果</returns>
        public bool SearchProgramListCount(SearchCondition condition, out uint count, out string errorInfo)
        {
            bool result = false;
            errorInfo = string.Empty;
            count = 0;
            try
            {
                // Converts the WebSocket condition into the common form before counting. count
                // stays 0 when an exception is thrown before the call returns.
                CommonSearchCondition searchCondition = Convert.ToCommonSearchCondition(condition);
                int pixResult = SearchProgramListVM.GetSearchCount(searchCondition, out count);
                result = ConvertPixResult(pixResult, out errorInfo);
            }
            catch (Exception ex)
            {
                errorInfo = "[EXCEPTION] SearchProgramList:" + ex.ToString();
            }
            finally
            {
                if (!string.IsNullOrEmpty(errorInfo))
                {
                    AppTrace.Error(errorInfo, Category);
                }
            }
            return result;
        }

        /// <summary>
        /// 登録されている検索条件の一覧を取得する
        /// </summary>
        /// <param name="list">検索条件の一覧</param>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>結果</returns>
        public bool GetSearchConditions(out List<SearchCondition> list, out string errorInfo)
        {
            bool result = false;
            errorInfo = string.Empty;
            list = new List<SearchCondition>();
            try
            {
                // Each registered entry carries a name and condition pair in its Value. Entries
                // with a null name or condition, and the NotSelectedKey placeholder, are skipped.
                var search = SearchProgramListVM.RegisteredSearchConditions;
                foreach (var condition in search)
                {
                    string name = condition.Value.Key;
                    CommonSearchCondition c = condition.Value.Value;
                    if (name != null && c != null && !name.Equals(CommonSearchCondition.NotSelectedKey))
                    {
                        SearchCondition sc = Convert.ToSearchCondition(name, c);
                        // When an auto-record reservation exists under the same name, its ID is
                        // attached so the client can link the two.
                        var arc = ProgramListVM.AutoRecordReserveViewModel.GetAutoRecordReserveCondition(name);
                        if (arc != null)
                        {
                            sc.autoRecordConditionId = (uint)arc.Id;
                        }
                        list.Add(sc);
                    }
                }
                result = true;
            }
            catch (Exception ex)
            {
                errorInfo = "[EXCEPTION] GetSearchConditions:" + ex.ToString();
                AppTrace.Error(errorInfo, Category);
            }
            return result;
        }

        /// <summary>
        /// 検索条件の設定/上書きを行う
        /// </summary>
        /// <param name="condition">検索条件</param>
        /// <param name="info">更新情報</param>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>結果</returns>
        public bool SetSearchCondition(SearchCondition condition, out UpdateInfo info, out string errorInfo)
        {
            bool result = false;
            errorInfo = string.Empty;
            // The update type defaults to Add and becomes Change only when the key is already
            // registered.
            info = new UpdateInfo(UpdateType.Add, null);
            try
            {
                uint id = 0xffffffff;
                AutoRecordReserveCondition autoReserveCondition = null;
                bool autoReservationRegistered = false;
                // Whether an auto reservation is registered, and its condition, are read before
                // RegistSearchCondition runs.
                if (SearchProgramListVM.IsRegisteredCondition(condition.key, out id) == true)
                {
                    info.updateType = UpdateType.Change;
                    autoReservationRegistered = SearchProgramListVM.CheckIsAutoReservationRegistered(condition.key);
                    if (autoReservationRegistered == true)
                    {
                        autoReserveCondition = ProgramListVM.AutoRecordReserveViewModel.GetAutoRecordReserveCondition(condition.key);
                    }
                }
                // The condition is stored under the old key; a newKey in the request is reported
                // through the notifications below.
                int pixResult = SearchProgramListVM.RegistSearchCondition(condition.key, Convert.ToCommonSearchCondition(condition));
                result = ConvertPixResult(pixResult, out errorInfo);
                if (result)
                {
                    // Without a new key, listeners get the plain add or change. With one, they get
                    // a change from key to newKey, and info carries newKey back to the caller.
                    if (string.IsNullOrEmpty(condition.newKey))
                    {
                        OnSearchConditionUpdate(SearchConditionType.Reservation, info.updateType, condition.key);
                    }
                    else
                    {
                        info.newKey = condition.newKey;
                        OnSearchConditionUpdate(SearchConditionType.Reservation, UpdateType.Change, condition.key, condition.newKey);
                    }

                    // For a changed condition that had an auto reservation, the reservation is
                    // moved to newKey and both the search-condition and auto-record listeners are
                    // notified with the reservation's existing ID.
                    if (info.updateType == UpdateType.Change)
                    {
                        if (autoReservationRegistered == true)
                        {
                            ProgramListVM.AutoRecordReserveViewModel.UpdateAutoRecordReserveCondition(condition.key, condition.newKey);
                            OnSearchConditionUpdate(SearchConditionType.Reservation, UpdateType.Change, condition.newKey);
                            DTVAccess.DtvControl.IReservationControl.OnAutoRecordConditionUpdate(UpdateType.Change, new AutoRecordCondition((uint)autoReserveCondition.Id, condition.newKey));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                errorInfo = "[EXCEPTION] SetSearchCondition:" + ex.ToString();
                AppTrace.Error(errorInfo, Category);
            }
            return result;
        }

        /// <summary>
        /// 検索条件の削除を行う
        /// </summary>
        /// <param name="key">検索キー</param>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>結果</returns>
        public bool RemoveSearchCondition(string key, out string errorInfo)
        {
            bool result = false;
            errorInfo = string.Empty;
            try
            {
                // Listeners are told about the removal only when the delete status converts to
                // success.
                int pixResult = SearchProgramListVM.DeleteRegisteredSearchCondition(key);
                result = ConvertPixResult(pixResult, out errorInfo);
                if (result)
                {
                    OnSearchConditionUpdate(SearchConditionType.Reservation, UpdateType.Remove, key);
                }
            }
            catch (Exception ex)
            {
                errorInfo = "[EXCEPTION] RemoveSearchCondition:" + ex.ToString();
                AppTrace.Error(errorInfo, Category);
            }
            return result;
        }

        /// <summary>
        /// サービス情報リスト取得
        /// </summary>
        /// <param name="type">型</param>
        /// <param name="servicList">サービス情報リスト</param>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>結果</returns>
        public bool GetServiceList(BroadcastType type, bool withPreviewPoint, out List<WebSocket.Data.Service> serviceList, out string errorInfo)
        {
            bool result = false;
            errorInfo = string.Empty;
            serviceList = new List<Service>();
            try
            {
                // Converts the WebSocket type into the broadcast-types value that the program
                // layer expects.
                BroadcastTypes bcType = Convert.ToBroadcastTypes(type);
                IProgram program = LayerManager.GetInstance().IProgram;
                IAppSetting setting = LayerManager.GetInstance().IAppSetting;
                // When either layer interface is missing, the call fails with an empty errorInfo,
                // so nothing is logged.
                if (program == null || setting == null)
                {
                    return false;
                }
                // The favorite list is read once and used below to decide each service's visible
                // flag.
                List<ChannelInfo> currentFavoriteServices = setting.FavoriteChannelList;
                List<ChannelInfo> allList;
                int pixResult = program.GetServiceList(bcType, out allList);
                if (ConvertPixResult(pixResult, out errorInfo))
                {
                    Dictionary<ushort, uint> pointDictionary = null;
                    // Preview points are fetched from the cloud only when asked for and while the
                    // main window is visible. The wait is limited to 10000 ms; a timeout or a null
                    // result fails the whole call with a network error message.
                    if (withPreviewPoint && MainWindowVM.IsVisible)
                    {
                        var ids = allList.Select(service => service.ServiceId).ToList();
                        Task<Dictionary<ushort, uint>> task = this.cognitive_.GetPreviewPoint(type, ids);
                        if (task.Wait(10000))
                        {
                            pointDictionary = task.Result;
                        }
                        if (pointDictionary == null)
                        {
                            errorInfo = "[ERROR] GetPreviewPoint returned null(NETWORK ERROR).";
                            return false;
                        }
                    }
                    foreach (var info in allList)
                    {
                        // Services of these types are skipped and never appear in the result.
                        switch (info.ServiceType)
                        {
                            case ServiceType.None:
                            case ServiceType.Engineering:
                            case ServiceType.PreStoredData:
                            case ServiceType.StoredOnly:
                            case ServiceType.Bookmark:
                                continue;
                            default:
                                break;
                        }
                        ContentMetadata metadata = new ContentMetadata();
                        metadata.UpdateContentMetadata(info);
                        Service service = Convert.ToService(metadata);
                        // A service is visible when a favorite with the same channel service ID
                        // exists; a null favorite list makes every service invisible.
                        service.visible = (currentFavoriteServices != null)
                                && (currentFavoriteServices.Find(c => c.ChannelServiceId == info.ChannelServiceId) != null);
                        service.previewing = false;
                        // Services missing from the point dictionary keep their default preview
                        // point.
                        if (pointDictionary != null && pointDictionary.ContainsKey(service.serviceId))
                        {
                            service.previewPoint = pointDictionary[service.serviceId];
                        }
                        serviceList.Add(service);
                    }

                    // The first tab that is previewing or playing marks the matching service as
                    // previewing, but only when its device ID is not uint.MaxValue. The match
                    // compares the service objectId with the tab's channel service ID.
                    TabViewModel tab = MainWindowVM.TabViewModels.Find(t => t.IsPreviewingOrPlaying);
                    if (tab != null && tab.ViewRecPlayViewModelDeviceId != uint.MaxValue)
                    {
                        Service previewService = serviceList.Find(s => s.objectId == tab.ContentMetadata.ChannelServiceId);
                        if (previewService != null)
                        {
                            previewService.previewing = true;
                        }
                    }
                    result = true;
                }
            }
            catch (Exception ex)
            {
                errorInfo = "[EXCEPTION] GetServiceList:" + ex.ToString();
            }
            finally
            {
                if (!string.IsNullOrEmpty(errorInfo))
                {
                    AppTrace.Error(errorInfo, Category);
                }
            }
            return result;
        }

        /// <summary>
        /// サービスのロゴを取得
        /// </summary>
        /// <param name="logoType">ロゴの大きさ</param>
        /// <param name="bcType">放送型</param>
        /// <param name="serviceId">サービスID</param>
        /// <param name="stream">画像ストリーム</param>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>結果</returns>
        public bool GetServiceLogo(LogoType logoType, BroadcastType bcType, ushort serviceId, out Stream stream, out string errorInfo)
        {
            bool result = false;
            errorInfo = string.Empty;
            stream = null;
            try
            {
                int pixResult = ProgramListVM.GetServiceLogo(Convert.ToLogotype(logoType),
                                                             Convert.ToBroadcastTypes(bcType),
                                                             serviceId,
                                                             out stream);
                // A failed status ends the call with the converted error text.
                if (!ConvertPixResult(pixResult, out errorInfo))
                {
                    return false;
                }
                // A null or zero-length stream is also treated as failure.
                if (stream == null || stream.Length == 0)
                {
                    errorInfo = "[ERROR] Not found thumbnail data.";
                    return false;
                }
                result = true;
            }
            catch (Exception ex)
            {
                errorInfo = "[EXCEPTION] GetThumbnail:" + ex.ToString();
            }
            finally
            {
                if (!string.IsNullOrEmpty(errorInfo))
                {
                    AppTrace.Error(errorInfo, Category);
                }
            }
            return result;
        }

        /// <summary>
        /// 直前のサービス情報を取得
        /// </summary>
        /// <param name="service">直前のサービス情報</param>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>結果</returns>
        public bool GetLastChannelInfo(out WebSocket.Data.Service service, out double frequency, out string errorInfo)
        {
            bool result = false;
            errorInfo = string.Empty;
            service = null;
            frequency = 0;
            // These values are what the lookup uses if GetLastChannelServiceId leaves them
            // unchanged.
            uint index = 0xffffffff;
            var bType = BroadcastTypes.None;
            ushort serviceId = 0xffff;
            try
            {
                MainWindowVM.GetLastChannelServiceId(out index, out bType, out serviceId);
                ChannelInfo info = null;
                int pixResult = LayerManager.GetInstance().IProgram.GetChannelInfo(bType, serviceId, out info);
                result = ConvertPixResult(pixResult, out errorInfo);
                if (result)
                {
                    ContentMetadata metadata = new ContentMetadata();
                    metadata.UpdateContentMetadata(info);
                    service = Convert.ToService(metadata);
                    // Divides the physical frequency by one million. For example, 473000000
                    // becomes 473.0.
                    frequency = info.PhysicalFrequency / 1000000.0;
                }
            }
            catch (Exception ex)
            {
                errorInfo = "[EXCEPTION] GetLastChannelInfo:" + ex.ToString();
            }
            finally
            {
                if (!string.IsNullOrEmpty(errorInfo))
                {
                    AppTrace.Error(errorInfo, Category);
                }
            }
            return result;
        }

        /// <summary>
        /// おすすめ番組一覧を取得する
        /// </summary>
        /// <param name="type">型</param>
        /// <param name="list">おすすめ番組一覧</param>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>結果</returns>
        public bool GetRecommendList(RecommendType type, out HashSet<RecommendInfo> list, out string errorInfo)
        {
            bool result = false;
            // The list starts empty, so callers get an empty set, not null, on every path.
            list = new HashSet<RecommendInfo>();
            errorInfo = string.Empty;

            try
            {
                // ドラマから再起動したときは、SDKの初期化前なのでoperatorを通して確認しない
                if (LayerManager.GetInstance().IsSdkInitialized && !LayerManager.GetInstance().IAppSetting.IsShowRecommend)
                {
                    errorInfo = "[ERROR] GetRecommendList, Show recommend setting is off.";
                    return false;
                }

                // Only the Schedule type has a cache; any other type fails.
                if (type != RecommendType.Schedule)
                {
                    errorInfo = "[ERROR] Not support RecommendType:" + type.ToString();
                    return false;
                }

                // おすすめキャッシュを取り出す
                bool lockTaken = false;
                try
                {
                    // The lockTaken overload makes the finally below release the lock only if it
                    // was really acquired.
                    Monitor.Enter(this.recommendedCacheLocker_, ref lockTaken);
                    // The pattern match both checks the stored type and binds the cached set in
                    // one step.
                    if (this.recommendedCache_.Contains(SCHEDULE_RECOMMENDED_CACHE_KEY) &&
                        this.recommendedCache_[SCHEDULE_RECOMMENDED_CACHE_KEY] is HashSet<RecommendInfo> programsCache)
                    {
                        // キャッシュが古いときは更新をかける
                        DateTime regTime = this.recommendedCache_.Contains(SCHEDULE_RECOMMENDED_CACHE_TIME_KEY) ?
                                            (DateTime)this.recommendedCache_[SCHEDULE_RECOMMENDED_CACHE_TIME_KEY] :
                                            DateTime.Now - TimeSpan.FromDays(1);
                        // A cache older than ExpireSpan (one hour) starts a background refresh
                        // unless one is already running. The current data is still returned at
                        // once. For example, data registered at 10:00 and read at 11:05 is
                        // returned now while a refresh runs.
                        if (DateTime.Now - regTime > ExpireSpan && this.recommendedCacheUpdating_ == false)
                        {
                            Task.Run(() =>
                            {
                                string tempErrorInfo;
                                this.UpdateRecommendedCache(out tempErrorInfo);
                            });
                        }
                        // 番組の終了時刻を超えている番組は除外して返す
                        list = new HashSet<RecommendInfo>(
                                   programsCache.Where(r =>
                                       r.programInfo != null && r.programInfo.endDate != null &&
                                       string.IsNullOrEmpty(r.programInfo.eventName) == false &&
                                       PixUtility.ToLocalTime(r.programInfo.endDate.Value) > DateTime.Now
                                   )
                               );
                        return true;
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(recommendedCacheLocker_);
                    }
                }

                // キャッシュがない場合はクラウドから情報を取得する
                Task.Run(() =>
                {
                    string tempErrorInfo;
                    this.UpdateRecommendedCache(out tempErrorInfo);
                });
                return true;
            }
            catch (Exception ex)
            {
                errorInfo = "[EXCEPTION] GetRecommendList:" + ex.ToString();
            }
            finally
            {
                if (!string.IsNullOrEmpty(errorInfo))
                {
                    AppTrace.Error(errorInfo, Category);
                }
            }
            return result;
        }

        /// <summary>
        /// 指定した番組のおすすめ情報を取得する
        /// </summary>
        /// <param name="programId">番組ID</param>
        /// <param name="info">番組情報＋おすすめ理由</param>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>結果</returns>
        public bool GetProgramRecommend(uint programId, out Program program, out string errorInfo)
        {
            bool result = false;
            errorInfo = string.Empty;
            program = null;
            try
            {
                // ドラマから再起動したときは、SDKの初期化前なのでoperatorを通して確認しない
                if (LayerManager.GetInstance().IsSdkInitialized && !LayerManager.GetInstance().IAppSetting.IsShowRecommend)
                {
                    errorInfo = "[ERROR] GetProgramRecommend, Show recommend setting is off.";
                    return false;
                }
                HashSet<RecommendInfo> recommendList;
                // Looks in the recommendation set first and returns its program on a match by
                // object ID.
                result = GetRecommendList(RecommendType.Schedule, out recommendList, out errorInfo);
                if (recommendList != null)
                {
                    var hitRecommendInfo = recommendList.Where(p => p.objectId == programId).FirstOrDefault();
                    if (hitRecommendInfo != null)
                    {
                        program = hitRecommendInfo.programInfo;
                        return true;
                    }
                }
                // キャッシュになかった場合はその番組を直接取りに行く
                result = GetProgramInfo(programId, out program, out errorInfo);
            }
            catch (Exception ex)
            {
                errorInfo = "[EXCEPTION] GetProgramInfo:" + ex.ToString();
                result = false;
            }
            finally
            {
                if (!string.IsNullOrEmpty(errorInfo))
                {
                    AppTrace.Error(errorInfo, Category);
                }
            }
            return result;
        }

        /// <summary>
        /// 指定した型のおすすめ番組情報を取得する(非同期）
        /// </summary>
        /// <param name="programs">おすすめ番組情報を取得するリクエスト</param>
        private void GetRecommendedProgramsInfoRequest(HashSet<UserRecommendedProgram> programs)
        {
            try
            {
                // Null and empty sets are ignored so the consumer never wakes for nothing.
                if (programs == null || programs.Count == 0)
                {
                    return;
                }
                // A copy is queued because the caller in EventDispatcher_EventScheduleUpdate
                // clears the original set right after this call.
                programsInfoRequests_.Add(new HashSet<UserRecommendedProgram>(programs));
            }
            catch (Exception ex)
            {
                AppTrace.Error("[ERROR] GetProgramsInfoRequest, " + ex.ToString(), Category);
            }
        }

        /// <summary>
        /// おすすめ番組情報を取得するリクエストを処理するスレッド処理
        /// </summary>
        /// <param name="obj">objにtokenを渡して、終了処理を呼んだときにbreakする</param>
        private void GetRecommendedProgramsInfoTask(object obj)
        {
            AppTrace.Debug("Enter GetProgramsInfoTask", Category);

            // The state object is the token passed to StartNew in the constructor.
            var token = (CancellationToken)obj;
            // Runs until CompleteAdding has been called and the queue is empty.
            while (!programsInfoRequests_.IsCompleted)
            {
                try
                {
                    HashSet<UserRecommendedProgram> recommendedPrograms = null;
                    // Waits without a time limit. Cancelling the token makes TryTake throw
                    // OperationCanceledException, which the catch logs before the token check ends
                    // the loop. Requests are processed with cacheOverwrite false, so they merge
                    // into the existing cache.
                    if (programsInfoRequests_.TryTake(out recommendedPrograms, -1, token)
                        && recommendedPrograms != null)
                    {
                        GetRecommendedProgramsInfo(recommendedPrograms, false);
                    }
                }
                catch (Exception ex)
                {
                    AppTrace.Fatal("[EXCEPTION] GetProgramInfoTask, " + ex.ToString(), Category);
                }
                // The token is checked after each item too, so a cancel stops the loop even while
                // requests remain queued.
                if (token.IsCancellationRequested)
                {
                    break;
                }
            }
            AppTrace.Debug("Exit GetProgramInfoTask", Category);
        }

        /// <summary>
        /// 指定した型のおすすめ番組情報を取得する(同期）
        /// </summary>
        /// <param name="recommendPrograms">おすすめ番組情報を取得するリクエスト</param>
        /// <param name="cacheOverwrite">trueならキャッシュを上書きする</param>
        /// <returns>おすすめ番組の全番組情報</returns>
        private HashSet<RecommendInfo> GetRecommendedProgramsInfo(HashSet<UserRecommendedProgram> recommendPrograms, bool cacheOverwrite)
        {
            HashSet<RecommendInfo> recommended = new HashSet<RecommendInfo>();
            HashSet<Program> updatePrograms = new HashSet<Program>(); // update用のキャッシュ

            HashSet<UserRecommendedProgram> noObtainedProgram = null;
            // Resolves the recommended programs into metadata, limited by RECOMMEND_LIMIT.
            // Programs that could not be resolved come back in noObtainedProgram.
            List<ContentMetadata> recommendMetadatas = ProgramListVM.GetProgramListMetadatas(recommendPrograms, out noObtainedProgram, RECOMMEND_LIMIT);
            // The unresolved programs replace the retry table on a background task, even when the
            // metadata result below is null.
            Task.Run(() => this.SetNoObtainedPrograms(noObtainedProgram));
            // A null result leaves the cache untouched and returns null to the caller.
            if (recommendMetadatas == null)
            {
                return null;
            }
            foreach (var metadata in recommendMetadatas)
            {
                try
                {
                    // Programs that have already ended are dropped before conversion.
                    if (metadata.ProgramEndTime < DateTime.Now)
                    {
                        continue;
                    }

                    var info = Convert.ToRecommendInfo(metadata);
                    // 追加データ
                    recommended.Add(info);
                    updatePrograms.Add(info.programInfo); // update用
                }
                catch (Exception ex)
                {
                    AppTrace.Error("[EXCEPTION] " + ex.ToString(), Category); ;
                }
            }

            HashSet<RecommendInfo> programsCache = null;
            // There are three cases under the lock. An overwrite keeps the old set for the diff
            // below, stores a copy and stamps the time. With no cache, a copy is stored without a
            // time, which GetRecommendList treats as stale. Otherwise the new entries are merged
            // in by object ID.
            lock (recommendedCacheLocker_)
            {
                // 古い番組情報を削除
                if (cacheOverwrite)
                {
                    if (this.recommendedCache_.Contains(SCHEDULE_RECOMMENDED_CACHE_KEY))
                    {
                        programsCache = this.recommendedCache_[SCHEDULE_RECOMMENDED_CACHE_KEY] as HashSet<RecommendInfo>;
                    }
                    this.recommendedCache_[SCHEDULE_RECOMMENDED_CACHE_KEY] = new HashSet<RecommendInfo>(recommended);
                    this.recommendedCache_[SCHEDULE_RECOMMENDED_CACHE_TIME_KEY] = DateTime.Now;
                }
                else if (!this.recommendedCache_.Contains(SCHEDULE_RECOMMENDED_CACHE_KEY))
                {
                    this.recommendedCache_[SCHEDULE_RECOMMENDED_CACHE_KEY] = new HashSet<RecommendInfo>(recommended);
                }
                else {
                    programsCache = this.recommendedCache_[SCHEDULE_RECOMMENDED_CACHE_KEY] as HashSet<RecommendInfo>;

                    foreach (var recommend in recommended)
                    {
                        var old = programsCache.Where(r => r.objectId == recommend.objectId).FirstOrDefault();
                        // 見つかったら消す
                        if (old != null)
                        {
                            programsCache.Remove(old);
                        }
                        // 削除する/しないに関わらず．追加する
                        programsCache.Add(recommend);
                    }
                    // After a merge nothing is removed, so clearing programsCache skips the diff
                    // below.
                    programsCache = null;
                }
            }

            // 新しいキャッシュにない情報は削除する
            if (programsCache != null && programsCache.Count > 0)
            {
                // Entries from the replaced set that are not in the new set lose their recommended
                // flag and are sent as updates. Entries whose end time has already passed are
                // skipped, since nothing needs to show them.
                var removes = programsCache.Except(recommended);
                foreach (var r in removes)
                {
                    if (r.programInfo != null && r.programInfo.endDate != null)
                    {
                        if (PixUtility.ToLocalTime(r.programInfo.endDate.Value) < DateTime.Now)
                        {
                            continue;
                        }
                    }
                    r.programInfo.pixRecommend = false;
                    updatePrograms.Add(r.programInfo);
                }
            }

            // Update notifications are raised on a background task, one program at a time with 100
            // ms between them, so this method returns without waiting.
            Task.Run(() =>
            {
                foreach (var packed in updatePrograms)
                {
                    OnUpdateProgramRecommend(packed);
                    Thread.Sleep(100);
                }
            });

            return recommended;
        }

        /// <summary>
        /// Groups the unresolved programs by start date, time slot, broadcast type and service, so
        /// a schedule-update event can find them with one key path.
        /// </summary>
        private void SetNoObtainedPrograms(HashSet<UserRecommendedProgram> noObtainedProgram)
        {
            if (noObtainedProgram == null || noObtainedProgram.Count == 0)
            {
                return;
            }
            var tempDictionary = new Dictionary<SegmentDate,
                    Dictionary<SegmentTime,
                      Dictionary<BroadcastTypes,
                        Dictionary<ushort, HashSet<UserRecommendedProgram>>>>>();
            foreach (var program in noObtainedProgram)
            {
                // The date becomes a day offset from today and the hour becomes a 3-hour slot. For
                // example, a program starting tomorrow at 14:30 gives offset 1 and slot 4.
                // Programs whose offset or slot is not a defined enum value are skipped.
                DateTime segmentDate = program.StartTime.Date;
                int segmentTime = program.StartTime.Hour / 3;
                int segmentDateInt = (int)(segmentDate - DateTime.Now.Date).TotalDays;
                if (!Enum.IsDefined(typeof(SegmentDate), segmentDateInt) || !Enum.IsDefined(typeof(SegmentTime), segmentTime))
                {
                    continue;
                }
                SegmentDate sDate = (SegmentDate)segmentDateInt;
                SegmentTime sTime = (SegmentTime)segmentTime;
                var bType = Convert.ToBroadcastTypes(program.Broadcasting);
                ushort serviceId = (ushort)program.ServiceId;
                if (!tempDictionary.ContainsKey(sDate))
                {
                    tempDictionary.Add(sDate, new Dictionary<SegmentTime, Dictionary<BroadcastTypes, Dictionary<ushort, HashSet<UserRecommendedProgram>>>>());
                }
                if (!tempDictionary[sDate].ContainsKey(sTime))
                {
                    tempDictionary[sDate].Add(sTime, new Dictionary<BroadcastTypes, Dictionary<ushort, HashSet<UserRecommendedProgram>>>());
                }
                if (!tempDictionary[sDate][sTime].ContainsKey(bType))
                {
                    tempDictionary[sDate][sTime].Add(bType, new Dictionary<ushort, HashSet<UserRecommendedProgram>>());
                }
                if (!tempDictionary[sDate][sTime][bType].ContainsKey(serviceId))
                {
                    tempDictionary[sDate][sTime][bType].Add(serviceId, new HashSet<UserRecommendedProgram>());
                }
                tempDictionary[sDate][sTime][bType][serviceId].Add(program);
            }
            // The whole table is swapped under the lock. The old one is cleared first, so any
            // request sets still referenced elsewhere stay separate copies made when they were
            // queued.
            lock (recommendedCacheLocker_)
            {
                if (noObtainedPrograms_ != null)
                {
                    noObtainedPrograms_.Clear();
                }
                noObtainedPrograms_ = tempDictionary;
            }
        }

        /// <summary>
        /// おすすめキャッシュを更新する
        /// </summary>
        /// <param name="errorInfo"></param>
        /// <returns>おすすめ番組情報</returns>
        private HashSet<RecommendInfo> UpdateRecommendedCache(out string errorInfo)
        {
            errorInfo = string.Empty;
            try
            {
                // ドラマから再起動したときは、SDKの初期化前なのでoperatorを通して確認しない
                if (LayerManager.GetInstance().IsSdkInitialized == false)
                {
                    return null;
                }
                if (LayerManager.GetInstance().IAppSetting.FavoriteChannelList == null)
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                errorInfo = "[EXCEPTION] UpdateRecommendedCache" + ex.ToString();
                AppTrace.Error(errorInfo, Category);
                return null;
            }
            HashSet<RecommendInfo> programsCache = null;
            bool lockTaken = false;
            try
            {
                // If another refresh is running, a non-empty cache is returned as it is. Otherwise
                // the call fails with an "already updating" error. If no refresh is running, the
                // flag is set so later callers see this one in progress.
                Monitor.Enter(this.recommendedCacheLocker_, ref lockTaken);
                // 自身による変更が検出された場合は、元のキャッシュを返して終了
                if (recommendedCacheUpdating_ == true)
                {
                    if (this.recommendedCache_.Contains(SCHEDULE_RECOMMENDED_CACHE_KEY))
                    {
                        // キャッシュを返す
                        programsCache = this.recommendedCache_[SCHEDULE_RECOMMENDED_CACHE_KEY] as HashSet<RecommendInfo>;
                    }
                    if (programsCache != null && programsCache.Count > 0)
                    {
                        return programsCache;
                    }
                }

                if (recommendedCacheUpdating_ == true)
                {
                    errorInfo = "[ERROR] already updating recommended cache.";
                    return null;
                }

                recommendedCacheUpdating_ = true;
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(recommendedCacheLocker_);
                }
            }

            try
            {
                // Cacheがnullの場合はネットの接続を確認してからCloudに問い合わせる．
                if (System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable() == false)
                {
                    errorInfo = "[ERROR] UpdateRecommendedCache, Network is not available.";
                    return null;
                }

                // クラウドに問い合わせ
                HashSet<UserRecommendedProgram> recommendPrograms 
                    = this.cognitive_.GetUserRecommendedProgramsAsync(RECOMMEND_MAX).ConfigureAwait(false).GetAwaiter().GetResult();
                if (recommendPrograms == null)
                {
                    errorInfo = "[ERROR] GetUserRecommendedProgramsAsync returned null.";
                    return null;
                }

                // cacheOverwrite true replaces the cache and stamps its registration time, which
                // resets the one-hour expiry that GetRecommendList checks.
                return GetRecommendedProgramsInfo(recommendPrograms, true);
            }
            finally
            {
                // 自身の変更解除
                bool lockTaken2 = false;
                // The flag is cleared under the same lock on every exit from the try, including
                // returns and exceptions.
                try
                {
                    Monitor.Enter(recommendedCacheLocker_, ref lockTaken2);
                    recommendedCacheUpdating_ = false;
                }
                finally
                {
                    if (lockTaken2)
                    {
                        Monitor.Exit(recommendedCacheLocker_);
                    }
                }
            }
        }

        /// <summary>
        /// 初期化完了後処理
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="args">args</param>
        private void EventDispatcher_InitializeComplete(object sender, ReadOnlyCollection<object> args)
        {
            // The view model is created and activated only once, even if initialization is
            // reported again.
            if (competitiveProgramListVM_ == null)
            {
                competitiveProgramListVM_ = new CompetitiveProgramListViewModel();
                competitiveProgramListVM_.SetMainWindowViewModel(MainWindowVM);
                competitiveProgramListVM_.Activate();
            }

            // The events and the collection loop are also set up only once. The invisible event
            // starts set, so the loop does not pause until the window becomes visible.
            if (cancelTokenSource_ == null)
            {
                thumbnailCollectTaskEvent_ = new AutoResetEvent(false);
                isMainWindowInvisibleEvent_ = new ManualResetEvent(true); //  wait default
                cancelTokenSource_ = new CancellationTokenSource();
                Task.Factory.StartNew(GetThumbnailCollectTask,
                                       cancelTokenSource_.Token,
                                       TaskCreationOptions.LongRunning);
            }

            // Wakes the loop for its first pass. When IsCeleronProcessor is true, it first waits
            // up to 25000 ms; a Set from elsewhere ends the wait early, and that auto-reset signal
            // is consumed before this Set is issued.
            if (thumbnailCollectTaskEvent_ != null)
            {
                Task.Run(() =>
                {
                    if (PixUtility.IsCeleronProcessor())
                    {
                        thumbnailCollectTaskEvent_.WaitOne(25000); // 実力あるマシンより15s増（番組更新の取りこぼしの遅延を許容すれば、もう少し短くしても良い）
                    }
                    thumbnailCollectTaskEvent_.Set();
                });
            }

            // Refreshes recommendations in the background; UpdateRecommendedCache itself returns
            // early if the SDK is not initialized.
            Task.Run(() =>
            {
                // 未初期化時にOperator呼んでもイベント取得できないので前段で確認
                string errorInfo;
                this.UpdateRecommendedCache(out errorInfo);
            });
        }

        /// <summary>
        /// 番組情報更新通知
        /// </summary>
        /// <param name="sender"><see cref="sender"/>のインスタンス.</param>
        /// <param name="args">通知パラメータ.</param>
        private void EventDispatcher_EventScheduleUpdate(object sender, ReadOnlyCollection<object> args)
        {
            // 前の更新で失敗した番組が発表されたことを想定．
            if (args == null || args.Count < 5)
            {
                return;
            }
            try
            {
                // A wrong argument type throws an invalid cast, which the catch below logs.
                var bType = (BroadcastTypes)args[1];
                ushort serviceId = (ushort)args[2];
                SegmentDate sDate = (SegmentDate)args[3];
                SegmentTime sTime = (SegmentTime)args[4];

                // The lookup uses the same lock that SetNoObtainedPrograms takes when it swaps the
                // table.
                lock (recommendedCacheLocker_)
                {
                    if (this.noObtainedPrograms_ != null && this.noObtainedPrograms_.ContainsKey(sDate) &&
                        this.noObtainedPrograms_[sDate].ContainsKey(sTime) &&
                        this.noObtainedPrograms_[sDate][sTime].ContainsKey(bType) &&
                        this.noObtainedPrograms_[sDate][sTime][bType].ContainsKey(serviceId))
                    {
                        // Queues a copy of the matching programs, then clears the original so a
                        // later event with the same key does not queue them twice.
                        this.GetRecommendedProgramsInfoRequest(this.noObtainedPrograms_[sDate][sTime][bType][serviceId]);
                        this.noObtainedPrograms_[sDate][sTime][bType][serviceId].Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                AppTrace.Error("[EXCEPTION] EventDispatcher_EventScheduleUpdate, " + ex.ToString(), Category);
            }
        }

        /// <summary>
        /// お気に入りチャンネル更新通知
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="args">args</param>
        private void EventDispatcher_FavoriteChannelUpdated(object sender, ReadOnlyCollection<object> args)
        {
            // 変更が合った場合は，サムネイル一覧を更新する
            if (thumbnailCollectTaskEvent_ != null)
            {
                // A favorite change wakes the thumbnail loop for a new pass over the services.
                thumbnailCollectTaskEvent_.Set();
            }

            // キャッシュをクリア
            bool lockTaken = false;
            try
            {
                // Drops the cached recommendations, their time and the retry table, then starts a
                // fresh refresh. Until that refresh finishes, GetRecommendList returns empty sets.
                Monitor.Enter(this.recommendedCacheLocker_, ref lockTaken);
                if (this.recommendedCache_.Contains(SCHEDULE_RECOMMENDED_CACHE_KEY))
                {
                    this.recommendedCache_.Remove(SCHEDULE_RECOMMENDED_CACHE_KEY);
                }
                if (this.recommendedCache_.Contains(SCHEDULE_RECOMMENDED_CACHE_TIME_KEY))
                {
                    this.recommendedCache_.Remove(SCHEDULE_RECOMMENDED_CACHE_TIME_KEY);
                }
                if (this.noObtainedPrograms_ != null)
                {
                    this.noObtainedPrograms_.Clear();
                    this.noObtainedPrograms_ = null;
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(recommendedCacheLocker_);
                }
            }

            Task.Run(() =>
            {
                string errorInfo;
                UpdateRecommendedCache(out errorInfo);
            });
        }

        /// <summary>
        /// イベントハンドラ（MainWindowVM）
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">引数</param>
        private void MainWindowVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // 画面表示状態変更時に呼ばれる
            if (e.PropertyName.Equals("IsVisible") && isMainWindowInvisibleEvent_ != null)
            {
                // This handler is attached only when IsCeleronProcessor is true, and it acts only
                // after initialization has created the event. Any running timer is stopped first.
                setMainWindowInvisibleEventTimer_.Stop();
                // Becoming visible resets the event, which pauses the thumbnail loop before its
                // next program, and restarts the 60 s timer. For example, shown at 12:00:00, the
                // loop resumes at 12:01:00 unless the window is hidden sooner.
                if (MainWindowVM.IsVisible == true)
                {
                    AppTrace.Debug("[INFO] MainWindowVM_PropertyChanged(IsVisible), Reset isPreviewOrPlayingEvent_.", Category);
                    isMainWindowInvisibleEvent_.Reset();
                    setMainWindowInvisibleEventTimer_.Start();
                }
                else
                {
                    AppTrace.Debug("[INFO] MainWindowVM_PropertyChanged(IsVisible), Set isPreviewOrPlayingEvent_.", Category);
                    // Becoming hidden releases the loop at once.
                    isMainWindowInvisibleEvent_.Set();
                }
            }
        }

        /// <summary>
        /// 番組情報をキャッシュする
        /// </summary>
        /// <param name="program">番組</param>
        private void SetProgramCache(Program program)
        {
            // Programs without service info are not cached, since GetProgramThumbnail needs the
            // service to look them up.
            if (program == null || program.serviceInfo == null)
            {
                return;
            }
            // The first entry for an object ID is kept and later calls do not replace it. Only the
            // object ID, broadcast type, service ID and event ID are stored.
            if (!this.programCache_.Contains(program.objectId.ToString()))
            {
                this.programCache_[program.objectId.ToString()] = new Program
                {
                    objectId = program.objectId,
                    serviceInfo = new Service
                    {
                        broadcastType = program.serviceInfo.broadcastType,
                        serviceId = program.serviceInfo.serviceId
                    },
                    eventId = program.eventId
                };
            }
        }

        /// <summary>
        /// 番組情報と縮小サムネイル収集タスク
        /// </summary>
        /// <param name="obj">obj</param>
        private void GetThumbnailCollectTask(object obj)
        {
            // Runs on a long-running thread and does one full pass each time the auto-reset event
            // is set.
            AppTrace.Debug("Enter GetThumbnailCollectTask", Category);

            String errorInfo = string.Empty;
            var token = (CancellationToken)obj;
            while (!token.IsCancellationRequested)
            {
                // Woken by initialization, favorite changes, the rescheduling timer at the end of
                // each pass, and disposal.
                thumbnailCollectTaskEvent_.WaitOne();

                // Cancellation or an uninitialized SDK ends the loop entirely; it is not
                // restarted.
                if (token.IsCancellationRequested || !LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("[INFO] GetThumbnailCollectTask, IsCancellationRequested or !IsSdkInitialized.", Category);
                    break;
                }
                AppTrace.Debug("[INFO] GetThumbnailCollectTask, Start collect thumbnail.", Category);
                // Collects the services of all four broadcast types without preview points, so no
                // cloud wait happens here.
                var serviceList = GetServiceList();
                Dictionary<BroadcastType, HashSet<Program>> programsInfoRequests = new Dictionary<BroadcastType, HashSet<Program>>();
                // Walks the segments from Today to LastWeek in ascending integer order.
                // GetProgramList caches each type and segment, so the schedule is fetched once and
                // filtered per service.
                for (var segment = DateSegment.Today; (int)segment <= (int)DateSegment.LastWeek; segment++)
                {
                    try
                    {
                        foreach (var service in serviceList)
                        {
                            List<Program> segmentPrograms = null;
                            BroadcastType serviceBroadcastType = (BroadcastType)service.broadcastType;
                            if (GetProgramList(segment, serviceBroadcastType, service.serviceId, out segmentPrograms, out errorInfo))
                            {
                                foreach (Program program in segmentPrograms)
                                {
                                    // 番組情報をキャッシュ
                                    SetProgramCache(program);

                                    // Only logs when the loop is about to block. The following
                                    // WaitOne then holds the loop while the main window is
                                    // visible.
                                    if (!isMainWindowInvisibleEvent_.WaitOne(0))
                                    {
                                        AppTrace.Debug("[INFO] GetThumbnailCollectTask, wait isMainWindowVisibleEvent_ event.", Category);
                                    }
                                    isMainWindowInvisibleEvent_.WaitOne();

                                    // Throwing here takes the catch below, which breaks out of the
                                    // segment loop. Requests gathered so far are still sent after
                                    // the loop.
                                    if (token.IsCancellationRequested || !LayerManager.GetInstance().IsSdkInitialized)
                                    {
                                        throw new OperationCanceledException("token.IsCancellationRequested!");
                                    }

                                    // 終了時刻が現在より前ならスキップ
                                    if (program.endDate != null)
                                    {
                                        if (PixUtility.ToLocalTime(program.endDate.Value) < DateTime.Now)
                                        {
                                            continue;
                                        }
                                    }
                                    // キャッシュがなければ取得
                                    if (!cognitive_.SetProgramInfoFromCache(program, false))
                                    {
                                        // 現在ではなく，サムネイルを取りたい番組
                                        program.current = false;
                                        program.needThumbnail = true;
                                        if (!programsInfoRequests.ContainsKey(serviceBroadcastType))
                                        {
                                            programsInfoRequests[serviceBroadcastType] = new HashSet<Program>();
                                        }
                                        programsInfoRequests[serviceBroadcastType].Add(program);
                                    }
                                }
                            }
                        }
                    }
                    catch (OperationCanceledException ce)
                    {
                        AppTrace.Debug("[EXCEPTION] GetThumbnailCollectTask, " + ce.ToString(), Category);
                        break;
                    }
                    catch (Exception ex)
                    {
                        AppTrace.Fatal("[EXCEPTION] GetThumbnailCollectTask, " + ex.ToString(), Category);
                    }
                }
                // thumbnail or OGP取得
                foreach (var broadcastType in programsInfoRequests.Keys)
                {
                    // One request goes to the cloud wrapper for each broadcast type that had
                    // misses.
                    cognitive_.GetProgramsInfoRequest(programsInfoRequests[broadcastType]);
                }
                AppTrace.Debug("[INFO] GetThumbnailCollectTask, Finished collect.", Category);

                // 有効期限切れのキャッシュを破棄
                if (!token.IsCancellationRequested)
                {
                    // Cleans expired entries out of the cloud wrapper's cache in the background
                    // after each pass that was not cancelled.
                    Task.Run(() =>
                    {
                        cognitive_.CleanupExpiredCache();
                    }
                    );

                    // 次のクラウドサーバ=クライアント同期予約
                    TimeSpan next = cognitive_.GetNextServerUpdateTime() - DateTime.Now;
                    Timer timer = null;
                    // A new one-shot timer is created after every pass that is not cancelled; an
                    // update time already past fires it at once.
                    timer = new Timer((state) =>
                    {
                        this.thumbnailCollectTaskEvent_.Set();
                        using (timer) { }
                    }, this, Math.Max(0, (int)next.TotalMilliseconds), -1);
                }
            }
            AppTrace.Debug("Exit GetThumbnailCollectTask", Category);
        }

        /// <summary>
        /// サービス情報リスト取得
        /// </summary>
        /// <returns>サービス情報リスト</returns>
        private List<Service> GetServiceList()
        {
            // Failure for one broadcast type skips only that type; the error text is discarded.
            String errorInfo = string.Empty;
            List<Service> serviceList = new List<Service>();

            try
            {
                List<Service> outServiceList = null;

                if (this.GetServiceList(BroadcastType.BroadcastingTypeTR, false, out outServiceList, out errorInfo))
                {
                    serviceList.AddRange(outServiceList);
                }
                if (this.GetServiceList(BroadcastType.BroadcastingTypeBS, false, out outServiceList, out errorInfo))
                {
                    serviceList.AddRange(outServiceList);
                }
                if (this.GetServiceList(BroadcastType.BroadcastingTypeCS, false, out outServiceList, out errorInfo))
                {
                    serviceList.AddRange(outServiceList);
                }
                if (this.GetServiceList(BroadcastType.BroadcastingTypeADTV, false, out outServiceList, out errorInfo))
                {
                    serviceList.AddRange(outServiceList);
                }
            }
            catch (Exception ex)
            {
                AppTrace.Debug("[EXCEPTION] GetServiceList, " + ex.ToString(), Category);
            }
            return serviceList;
        }

        /// <summary>
        /// おすすめ番組情報更新を通知する
        /// </summary>
        /// <param name="program">番組</param>
        private void OnUpdateProgramRecommend(Program program)
        {
            // The event starts with an empty handler, so it can be raised without a null check.
            // Each program is sent as a one-element read-only collection.
            UpdateProgramRecommend(this, new ReadOnlyCollection<object>(new List<object>() { program }));
        }
    }
}
