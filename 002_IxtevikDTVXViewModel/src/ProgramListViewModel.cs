/*
 * Backs the program guide and program search screens. It queries the SDK program store through
 * LayerManager and turns ProgramInfo results into ContentMetadata filled in with channel data. It
 * holds the current search result list and forwards reservation requests to the reservation list
 * and auto-reservation view models. Each SDK query runs under MainWindowViewModel.s_syncModel and
 * gives null or kProcFailed when the SDK is not initialized. It owns the auto-reservation,
 * remote-reservation and, once first read, search child view models, each built with this
 * instance. A set of methods saves screen state to the settings DB before a reboot and reads it
 * back once, clearing it as it reads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Ixtevik.CognitiveModel;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Config;
using Ixtevik.DTV_X.DB;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 番組表・番組検索のViewModel (おまかせ予約とリモート予約のViewModelを持つ)
    /// </summary>
    public class ProgramListViewModel : WorkspaceViewModel
    {
        private const string CATEGORY = "[VM:ProgramList]";

        /// <summary>
        /// May be null for a guide with no sub window; RemoteReserveViewModel checks it to decide
        /// whether to sync.
        /// </summary>
        private readonly SubWindowViewModel m_subWindowViewModel;
        private readonly AutoRecordReserveViewModel m_autoRecordReserveViewModel;
        private readonly RemoteReserveViewModel m_remoteReserveViewModel;
        private SearchProgramListViewModel m_searchProgramListViewModel;
        /// <summary>
        /// Null until ShowSearchResultList first runs; read and replaced only under s_syncModel.
        /// </summary>
        private List<ContentMetadata> m_searchResultMetadatas;

        public ProgramListViewModel(SubWindowViewModel subWindowViewModel)
        {
            // Must be assigned before the child view models are built, because
            // RemoteReserveViewModel's constructor reads SubWindowViewModel through this instance
            // to decide whether to attach its sync handlers.
            m_subWindowViewModel = subWindowViewModel;
            m_autoRecordReserveViewModel = new AutoRecordReserveViewModel(this);
            m_remoteReserveViewModel = new RemoteReserveViewModel(this);
        }

        public SubWindowViewModel SubWindowViewModel
        {
            get { return m_subWindowViewModel; }
        }

        public AutoRecordReserveViewModel AutoRecordReserveViewModel
        {
            get { return m_autoRecordReserveViewModel; }
        }

        public RemoteReserveViewModel RemoteReserveViewModel
        {
            get { return m_remoteReserveViewModel; }
        }

        /// <summary>
        /// 番組検索のViewModel (初めて使うときに作る)
        /// </summary>
        public SearchProgramListViewModel SearchProgramListViewModel
        {
            get
            {
                // Created on the first read and reused by every later read.
                if (m_searchProgramListViewModel == null)
                {
                    m_searchProgramListViewModel = new SearchProgramListViewModel(this);
                }
                return m_searchProgramListViewModel;
            }
        }

        /// <summary>
        /// 表示中の検索結果 (ShowSearchResultList で置き換わる)
        /// </summary>
        public ObservableCollection<ContentMetadata> ProgramMetadatas
        {
            get
            {
                lock (MainWindowViewModel.s_syncModel)
                {
                    // Each read returns a new collection copied from the stored list, so changes
                    // made to it do not touch the stored list. The getter returns null only before
                    // any ShowSearchResultList call.
                    return m_searchResultMetadatas == null ? null : new ObservableCollection<ContentMetadata>(m_searchResultMetadatas);
                }
            }
        }

        /// <summary>
        /// おまかせ予約の画面を出すか
        /// </summary>
        public bool IsEnableAutoRsvUI
        {
            get { return AppConfig.IsAutoReservationEnable; }
        }

        /// <summary>
        /// 検索結果を表示する
        /// </summary>
        public int ShowSearchResultList(List<ContentMetadata> programMetadatas)
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                // A null argument is stored as an empty list, so after the first call the
                // ProgramMetadatas getter never returns null.
                m_searchResultMetadatas = programMetadatas ?? new List<ContentMetadata>();
            }
            // Raised after the lock is released; bindings then read a fresh copy through the
            // getter.
            OnPropertyChanged("ProgramMetadatas");
            return PixResult.EDTV_SUCCESS;
        }

        /// <summary>
        /// 番組情報から表示用のメタデータを作る (放送局の欄はチャンネル一覧から埋める)
        /// </summary>
        public static List<ContentMetadata> CreateContentMetadataList(List<ProgramInfo> programList)
        {
            // A null input yields null rather than an empty list.
            if (programList == null)
            {
                return null;
            }
            List<ChannelInfo> channels;
            // The full service list is fetched once per call and indexed by ChannelServiceId.
            LayerManager.GetInstance().IProgram.GetServiceList(out channels);
            // Grouping before ToDictionary keeps the first channel of each service id, so a list
            // holding the same id twice does not make ToDictionary throw on a duplicate key.
            Dictionary<uint, ChannelInfo> channelById = channels.GroupBy(c => c.ChannelServiceId).ToDictionary(g => g.Key, g => g.First());

            List<ContentMetadata> metadatas = new List<ContentMetadata>(programList.Count);
            foreach (ProgramInfo program in programList)
            {
                ContentMetadata metadata = new ContentMetadata(program);
                ChannelInfo channel;
                // A program whose service id is not in the list keeps only the data built from
                // ProgramInfo. Output order and count match the input list.
                if (channelById.TryGetValue(program.ChannelServiceId, out channel))
                {
                    metadata.UpdateContentMetadata(channel);
                }
                metadatas.Add(metadata);
            }
            return metadatas;
        }

        /// <summary>
        /// 番組表の番組: 放送種別 (Favorite はお気に入りチャンネル) とサービスID (0xffff はすべて) の、
        /// 開始時刻から duration の間に放送される番組
        /// </summary>
        public List<ContentMetadata> GetProgramListMetadatas(ProgramListType type, ushort serviceId, DateTime startTime, TimeSpan duration)
        {
            // All conditions are ANDed. Broadcast type and service id are added only when they
            // narrow the query, followed by an overlap test with the window. For startTime 20:00
            // and a duration of 3 hours, the query asks for programs ending after 20:00 and
            // starting before 23:00, so a 19:30 to 20:30 program is included.
            Collection<SearchItem> searchItems = new Collection<SearchItem>();
            // Favorite maps to None through ToBroadcastTypes, so no broadcast-type condition is
            // added for it.
            BroadcastTypes broadcastTypes = ToBroadcastTypes(type);
            if (broadcastTypes != BroadcastTypes.None)
            {
                searchItems.Add(new SearchItem { SearchLogic = SearchLogic.And, SearchKey = SearchKey.BroadcastType, ConditionType = ConditionType.Equal, Value = broadcastTypes });
            }
            // 0xffff stands for all services, so no service condition is added.
            if (serviceId != 0xffff)
            {
                searchItems.Add(new SearchItem { SearchLogic = SearchLogic.And, SearchKey = SearchKey.ServiceId, ConditionType = ConditionType.Equal, Value = serviceId });
            }
            searchItems.Add(new SearchItem { SearchLogic = SearchLogic.And, SearchKey = SearchKey.EndTime, ConditionType = ConditionType.MoreThan, Value = startTime });
            searchItems.Add(new SearchItem { SearchLogic = SearchLogic.And, SearchKey = SearchKey.StartTime, ConditionType = ConditionType.LessThan, Value = startTime + duration });
            // Results come back sorted by ascending start time.
            Collection<SortItem> sortItems = new Collection<SortItem> { new SortItem { SearchKey = SearchKey.StartTime, OrderType = OrderType.Ascending } };

            List<ProgramInfo> programList;
            lock (MainWindowViewModel.s_syncModel)
            {
                // An uninitialized SDK and a failed query both give null, each logged under
                // CATEGORY.
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("GetProgramListMetadatas: SDK isn't initialized", CATEGORY);
                    return null;
                }
                int result = LayerManager.GetInstance().IProgram.GetProgramList(searchItems, sortItems, out programList, true);
                if (!PixResult.IsSuccess(result))
                {
                    AppTrace.Debug("GetProgramListMetadatas: GetProgramList returned " + result, CATEGORY);
                    return null;
                }
            }
            // The favorite filter runs outside the lock on the already fetched list, matching
            // service ids against the favorite channel list. A null favorite list leaves no
            // programs.
            if (type == ProgramListType.Favorite)
            {
                HashSet<uint> favorites = new HashSet<uint>((LayerManager.GetInstance().IAppSetting.FavoriteChannelList ?? new List<ChannelInfo>()).Select(c => c.ChannelServiceId));
                programList = programList.Where(p => favorites.Contains(p.ChannelServiceId)).ToList();
            }
            return CreateContentMetadataList(programList);
        }

        /// <summary>
        /// おすすめ番組 (放送種別・サービスID・開始時刻) の番組を、多くとも limit 件取得する。
        /// 番組表にまだない番組は notObtainedPrograms に返す。
        /// </summary>
        public List<ContentMetadata> GetProgramListMetadatas(HashSet<UserRecommendedProgram> recommendPrograms, out HashSet<UserRecommendedProgram> notObtainedPrograms, uint limit)
        {
            // Assigned first so the out value is an empty set on every early return, including
            // null input and an uninitialized SDK.
            notObtainedPrograms = new HashSet<UserRecommendedProgram>();
            if (recommendPrograms == null)
            {
                return null;
            }
            List<ProgramInfo> programList = new List<ProgramInfo>();
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("GetProgramListMetadatas(recommend): SDK isn't initialized", CATEGORY);
                    return null;
                }
                // Only the first limit entries in the set's enumeration order are looked up.
                // Entries past limit are neither returned nor added to notObtainedPrograms.
                foreach (UserRecommendedProgram recommend in recommendPrograms.Take((int)limit))
                {
                    ProgramInfo program;
                    int result = LayerManager.GetInstance().IProgram.GetProgramInfoIncludingTime(recommend.StartTime,
                        Utility.Convert.ToBroadcastTypes(recommend.Broadcasting), (ushort)recommend.ServiceId, out program);
                    // A program counts as found only if the call succeeds, returns a program, and
                    // that program's StartTime equals the recommended start. For a recommendation
                    // at 21:00, a returned program starting at 20:54 goes into notObtainedPrograms
                    // instead.
                    if (PixResult.IsSuccess(result) && program != null && program.StartTime == recommend.StartTime)
                    {
                        programList.Add(program);
                    }
                    else
                    {
                        notObtainedPrograms.Add(recommend);
                    }
                }
            }
            // Found programs keep the order in which the recommendations were looked up.
            return CreateContentMetadataList(programList);
        }

        /// <summary>
        /// 番組の詳細情報を取得する
        /// </summary>
        public int GetProgramDetailInfo(uint programId, out ProgramInfo programInfo)
        {
            // Cleared first, so the out value is null when the SDK is not initialized and
            // kProcFailed is returned.
            programInfo = null;
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    return AppConst.kProcFailed;
                }
                return LayerManager.GetInstance().IProgram.GetProgramInfo(programId, out programInfo);
            }
        }

        /// <summary>
        /// 放送局のロゴを取得する
        /// </summary>
        public int GetServiceLogo(Logotype logotype, BroadcastTypes broadcastTypes, ushort serviceId, out Stream stream)
        {
            stream = null;
            Dictionary<uint, Stream> logos;
            int result;
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    return AppConst.kProcFailed;
                }
                result = LayerManager.GetInstance().IProgram.GetServiceLogo(logotype, broadcastTypes, serviceId, out logos);
            }
            // The SDK returns a dictionary of streams, and only the first value is handed back. A
            // success with a null or empty dictionary becomes kProcNoData with stream left null. A
            // failure code is returned unchanged, also with stream null.
            if (PixResult.IsSuccess(result))
            {
                if (logos == null || logos.Count == 0)
                {
                    return AppConst.kProcNoData;
                }
                stream = logos.Values.First();
            }
            return result;
        }

        /// <summary>
        /// 番組を1回だけ予約する (録画モードは設定のもの)
        /// </summary>
        public int QuickReserveProgram(uint programId, AppReservationType appReservationType)
        {
            uint reservationId;
            // Reserves once through the reservation list view model, using the record mode from
            // the app settings. The reservation id is discarded and only the result code is
            // returned.
            return m_subWindowViewModel.ReservationListViewModel.SetProgramReservation(appReservationType, programId, AppRepeatType.Once,
                LayerManager.GetInstance().IAppSetting.RecordMode, false, 0, true, false, true, out reservationId);
        }

        /// <summary>
        /// 検索条件がおまかせ予約に登録済みか
        /// </summary>
        public bool CheckIsAutoReservationRegistered(string searchConditionName)
        {
            // Registration is judged only by whether a condition with that name exists.
            return m_autoRecordReserveViewModel.GetAutoRecordReserveCondition(searchConditionName) != null;
        }

        /// <summary>
        /// 検索条件のおまかせ予約を登録する (登録済みなら条件に合う予約を取り直す)
        /// </summary>
        public bool UpdateAutoReservation(string searchConditionName)
        {
            AutoRecordReserveCondition condition = m_autoRecordReserveViewModel.GetAutoRecordReserveCondition(searchConditionName);
            int id;
            // An unregistered name is registered as a new condition. A registered one keeps its
            // condition and starts an UpdateReservation task for its Id, so calling twice updates
            // rather than registers again.
            int result = condition == null
                ? m_autoRecordReserveViewModel.RegistAutoRecordReserveCondition(searchConditionName, out id)
                : m_autoRecordReserveViewModel.StartAutoRecordReserveTask(ReserveTaskType.UpdateReservation, condition.Id);
            return PixResult.IsSuccess(result);
        }

        #region 再起動前の表示状態

        public int SetFocusedContentMetadataBeforeReboot(ContentMetadata metadata)
        {
            if (metadata == null)
            {
                return AppConst.kProcFailed;
            }
            // Stores the program id in row 0 of the view-model settings table;
            // GetFocusedContentMetadataBeforeReboot reads it back once.
            return DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.FocusedProgramIdOnProgramSearchList, new object[] { metadata.ProgramId });
        }

        /// <summary>
        /// 再起動前に選んでいた番組 (読んだら消す)
        /// </summary>
        public ContentMetadata GetFocusedContentMetadataBeforeReboot()
        {
            // uint.MaxValue serves both as the cleared marker and as the value for nothing saved,
            // so a call after a previous read returns null.
            uint programId = TakeBeforeReboot(Record.FocusedProgramIdOnProgramSearchList, uint.MaxValue);
            ProgramInfo program;
            // A saved id whose program can no longer be fetched also gives null, and by then the
            // stored value has already been cleared.
            if (programId == uint.MaxValue || !PixResult.IsSuccess(GetProgramDetailInfo(programId, out program)) || program == null)
            {
                return null;
            }
            // CreateContentMetadataList returns one entry per input with channel data filled in,
            // so First finds the single program.
            return CreateContentMetadataList(new List<ProgramInfo> { program }).First();
        }

        public int SetSelectedSortItemBeforeReboot(int index)
        {
            return DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.SelectedSortItemOnProgramSearchList, new object[] { index });
        }

        public int GetSelectedSortItemBeforeReboot()
        {
            // -1 means no saved index, and reading also resets the stored value to -1.
            return TakeBeforeReboot(Record.SelectedSortItemOnProgramSearchList, -1);
        }

        public int SetSelectedSearchConditionBeforeReboot(int index)
        {
            return DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.SelectedSearchConditionOnProgramSearchList, new object[] { index });
        }

        public int GetSelectedSearchConditionBeforeReboot()
        {
            return TakeBeforeReboot(Record.SelectedSearchConditionOnProgramSearchList, -1);
        }

        /// <summary>
        /// 保存した値を読み、cleared に戻す
        /// </summary>
        internal static T TakeBeforeReboot<T>(Record record, T cleared)
        {
            // A one-slot array receives the stored value through GetValue.
            object[] properties = new object[1];
            DBManager.GetInstance().GetValue(DBInfo.ViewModelSettingInfo, 0, record, ref properties);
            // The record is overwritten with cleared whatever GetValue found, so each saved value
            // is returned by at most one call. For a stored index 3, the first call returns 3 and
            // later calls return -1.
            DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, record, new object[] { cleared });
            // A stored value of another type, or an empty slot, falls back to cleared; because
            // GetValue's result code is not checked, a failed read ends here too.
            return properties[0] is T ? (T)properties[0] : cleared;
        }

        #endregion

        /// <summary>
        /// Favorite and any other unlisted type map to None, which GetProgramListMetadatas reads as
        /// no broadcast-type condition.
        /// </summary>
        private static BroadcastTypes ToBroadcastTypes(ProgramListType type)
        {
            switch (type)
            {
                case ProgramListType.TR:
                    return BroadcastTypes.TR;
                case ProgramListType.BS:
                    return BroadcastTypes.BS;
                case ProgramListType.CS:
                    return BroadcastTypes.CS;
                case ProgramListType.ADTV:
                    return BroadcastTypes.ADTV;
                default:
                    return BroadcastTypes.None;
            }
        }
    }
}
