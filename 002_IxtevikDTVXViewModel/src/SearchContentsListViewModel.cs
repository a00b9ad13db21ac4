/*
 * Searches recorded contents for a condition and supplies the option lists and saved conditions
 * that the search view binds to. A search turns the condition into SDK search items with
 * CreateSearchItemCollection and asks LayerManager's content interface for matching RecordInfo
 * entries. It then maps them to ContentMetadata through the ContentsListViewModel it was given and
 * filters them again with CheckContentinSearchCondition. Saved conditions are loaded from the
 * database once in the constructor, kept in one SortedDictionary, and changed through the register
 * and delete overrides, which raise a property change. SetSearchConditions must run before the
 * option lists hold anything, since the constructor leaves them empty.
 */
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.Tracer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 録画コンテンツ検索 ビューモデル
    /// </summary>
    public class SearchContentsListViewModel : SearchCommonViewModel
    {
        /// <summary>
        /// コンテンツリスト ビューモデル
        /// </summary>
        private ContentsListViewModel m_contentsListViewModel;

        /// <summary>
        /// チャンネル非アクティブ 放送種別 サービスリスト Dictionary (Key:検索条件放送種別)
        /// </summary>
        private Dictionary<CommonSearchCondition.BroadcastType, List<ChannelInfo>> m_inActiveBroadcastServiceList;

        /// <summary>
        /// Dispose 済フラグ
        /// </summary>
        private bool isDisposed = false;

        #region プロパティ
        /// <summary>
        /// コンテンツリスト ビューモデルプロパティ
        /// </summary>
        public ContentsListViewModel ContentsListViewModel
        {
            // This is the ContentsListViewModel passed to the constructor; the searches use it
            // both to convert records into metadata and to read its full metadata list.
            get { return m_contentsListViewModel; }
        }

        /// <summary>
        /// 放送種別検索情報リスト
        /// </summary>
        public List<CommonSearchCondition.BroadcastType> BroadcastingSearchList
        {
            // These getters return the live list instances, and SetSearchConditions replaces every
            // instance through Initialize. A reference taken earlier keeps the old list and is not
            // updated, so callers must read the property again after a refresh.
            get { return m_broadcastTypeSearchList; }
        }

        /// <summary>
        /// 放送種別別 アクティブ サービスリスト
        /// </summary>
        public Dictionary<CommonSearchCondition.BroadcastType, List<ChannelInfo>> BroadcastServiceList
        {
            get { return m_broadcastServiceList; }
        }

        /// <summary>
        /// 放送種別別 非アクティブ サービスリスト
        /// </summary>
        public Dictionary<CommonSearchCondition.BroadcastType, List<ChannelInfo>> BroadcastServiceList_InActive
        {
            // Filled only by SetSearchConditions and empty until then. The All entry holds every
            // service returned by GetEntireServiceList, radio and None-type services included,
            // while the per-type entries leave radio and None-type services out.
            get { return m_inActiveBroadcastServiceList; }
        }

        /// <summary>
        /// ジャンルリスト
        /// </summary>
        public List<string> GenreList
        {
            get { return m_genreList; }
        }

        /// <summary>
        /// サブジャンルリスト
        /// </summary>
        public Dictionary<string, List<string>> SubGenreList
        {
            get { return m_subGenreList; }
        }

        /// <summary>
        /// 時間帯リスト
        /// </summary>
        public List<CommonSearchCondition.TimeZone> TimeZoneList
        {
            get { return m_timeZoneList; }
        }

        /// <summary>
        /// 曜日リスト
        /// </summary>
        public List<CommonSearchCondition.WeekDay> WeekDayList
        {
            get { return m_weekDayList; }
        }

        /// <summary>
        /// 視聴状態リスト
        /// </summary>
        public List<CommonSearchCondition.IsWatchingType> WatchingTypeList
        {
            get { return m_watchingTypeList; }
        }

        /// <summary>
        /// プロテクトリスト
        /// </summary>
        public List<CommonSearchCondition.IsProtectedType> ProtectedTypeList
        {
            get { return m_protectedTypeList; }
        }

        /// <summary>
        /// 録画結果リスト
        /// </summary>
        public List<CommonSearchCondition.RecordResultType> RecResultTypeList
        {
            get { return m_recResultTypeList; }
        }

        /// <summary>
        /// 検索条件
        /// </summary>
        public override SortedDictionary<uint, KeyValuePair<string, CommonSearchCondition>> RegisteredSearchConditions
        {
            // Returns the shared dictionary itself; RegistSearchCondition and
            // DeleteRegisteredSearchCondition change it through the base overloads and then raise
            // PropertyChanged with this property's name.
            get { return m_userRegisteredSearchConditions; }
        }
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="contentsListViewModel">コンテンツリスト ビューモデル</param>
        public SearchContentsListViewModel(ContentsListViewModel contentsListViewModel)
        {
            m_contentsListViewModel = contentsListViewModel;
            // The saved ContentList-type conditions are loaded first, then Initialize creates the
            // option lists empty; they stay empty until SetSearchConditions runs.
            m_userRegisteredSearchConditions = GetSearchContentsConditionsfromDB(SearchType.ContentList);
            Initialize();
        }

        /// <summary>
        /// リソースを解放します
        /// </summary>
        /// <param name="disposing">マネージドオブジェクト解放済フラグ</param>
        protected override void OnDispose(bool disposing)
        {
            base.OnDispose(disposing);

            if (isDisposed == false)
            {
            }

            isDisposed = true;
        }

        /// <summary>
        /// 番組検索条件をもとに検索を行います。
        /// </summary>
        /// <param name="searchCondition">検索条件</param>
        /// <returns>処理結果 0:成功 0以外:失敗</returns>
        public override int GetSearchResult(CommonSearchCondition searchCondition)
        {
            // 引数チェック
            if (searchCondition == null)
            {
                // 0x0001 is the generic failure value that the methods here return for a null
                // condition and for local errors.
                return 0x0001;
            }

            // 検索結果を取得
            List<ContentMetadata> searchResultList = GetSearchContentsInfoList(searchCondition);

            // 検索結果格納 ContentsListViewModel
            m_contentsListViewModel.ShowSearchResultList(searchResultList);

            // 検索数を記憶
            SearchResultCount = searchResultList.Count;

            // GetSearchContentsInfoList never returns null: SDK failures, exceptions and an
            // uninitialized SDK all yield an empty list. In those cases this overload reports 0
            // with a count of 0 rather than an error.
            return 0;
        }

        /// <summary>
        /// 番組検索条件をもとに検索を行います。
        /// </summary>
        /// <param name="searchCondition">検索条件</param>
        /// <returns>処理結果 0:成功 0以外:失敗</returns>
        public int GetSearchResult(CommonSearchCondition searchCondition, out List<ContentMetadata> searchResultList)
        {
            // The out parameter is assigned first so it is null on the early return, as C#
            // requires every path to assign it.
            searchResultList = null;
            // 引数チェック
            if (searchCondition == null)
            {
                return 0x0001;
            }

            // 検索結果を取得
            searchResultList = GetSearchContentsInfoList(searchCondition, true);
            // Unlike the one-argument overload, the result goes only to the caller, and
            // ContentsListViewModel and SearchResultCount are left unchanged.
            return 0;
        }
        /// <summary>
        /// 番組検索条件をもとに検索を行います。
        /// </summary>
        /// <param name="searchCondition">検索条件</param>
        /// <returns>処理結果 0:成功 0以外:失敗</returns>
        public int GetSearchResult(CommonSearchCondition searchCondition, out List<UInt32> contentIds)
        {
            contentIds = null;
            // 引数チェック
            if (searchCondition == null)
            {
                return 0x0001;
            }

            // 検索結果を取得
            contentIds = GetSearchContentsIds(searchCondition);
            // Here null from GetSearchContentsIds marks a failure, while an empty list is a
            // successful search with no matches.
            if (contentIds == null)
            {
                return 0x0001;
            }
            return 0;
        }

        /// <summary>
        /// 指定コンテンツ情報が検索に含まれているか確認を行います。
        /// </summary>
        /// <param name="searchCondition">[in] 検索条件</param>
        /// <param name="contentId">[in] コンテンツID</param>
        /// <returns>処理結果 0:成功 0以外:失敗</returns>
        public int CheckSearchResultInclude(CommonSearchCondition searchCondition, UInt32 contentId, out bool isInclude)
        {
            // isInclude stays false on every failure path, so callers must check the return code
            // before trusting it.
            isInclude = false;

            // 引数チェック
            if (searchCondition == null)
            {
                return 0x0001;
            }

            AppTrace.Debug("Enter : CheckSearchResultInclude", "[VM:Search]");

            // 検索アイテム作成
            Collection<SearchItem> searchItems = CreateSearchItemCollection(searchCondition);

            // コンテンツIDの指定
            SearchItem search = new SearchItem();
            // This item is appended to the condition's own items with And logic and an Equal test
            // on the primary key, narrowing the SDK query to the record whose ID is contentId.
            search.SearchKey = SearchKey.PrimaryKey;
            search.SearchLogic = SearchLogic.And;
            search.ConditionType = ConditionType.Equal;
            search.Value = contentId;
            searchItems.Add(search);

            AppTrace.Debug("CheckSearchResultInclude_SDKに検索依頼開始", "[VM:Search]");

            // Model 相当のクラスに録画情報リストを取得を依頼
            List<RecordInfo> recordInfoList = null;
            try
            {
                int res = LayerManager.GetInstance().IContent.GetRecordInfoList(searchItems, null, true, out recordInfoList);
                if (PixResult.IsSuccess(res) == false)
                {
                    AppTrace.Error("[Error] CheckSearchResultInclude, " + res.ToString(), "[VM:Search]");
                    // The SDK's own result code is returned unchanged here, so callers may see a
                    // failure value other than 0x0001.
                    return res;
                }

                // 録画情報リストからコンテンツメタ情報リストに変換
                List<ContentMetadata> contentList = this.ContentsListViewModel.GetAllContentMetadatas();

                // timeout?
                if (contentList == null)
                {
                    AppTrace.Error("[Error] GetAllContentMedatas, timeout occurred.", "[VM:Search]");
                    return 0x0001;
                }

                // 検索結果にあるかをチェック
                if (recordInfoList.Find(c => c.ContentId == (UInt32)contentId) != null)
                {
                    // contentListに含まれるかをチェック
                    ContentMetadata content = contentList.Find(c => c.ContentId == (UInt32)contentId);

                    // 検索条件をチェック
                    if (content != null && CheckContentinSearchCondition(content, searchCondition) == true)
                    {
                        isInclude = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, whether from the SDK call or from the local checks, ends the
                // method with 0x0001 and isInclude false.
                AppTrace.Error("[EXCEPTION] CheckSearchResultInclude, " + ex.ToString(), "[VM:Search]");
                return 0x0001;
            }

            return 0;
        }

        /// <summary>
        /// 番組検索条件を登録します
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="searchCondition">検索条件</param>
        /// <returns>処理結果 0:成功 0以外:失敗</returns>
        public override int RegistSearchCondition(string key, CommonSearchCondition searchCondition)
        {
            // The base overload does the work, given this class's dictionary and the ContentList
            // search type.
            int res = RegistSearchCondition(key, searchCondition, m_userRegisteredSearchConditions, SearchType.ContentList);

            // 登録成功時、検索条件を登録している場合にnotifyを通知
            if (PixResult.IsSuccess(res) == true && key != CommonSearchCondition.NotSelectedKey)
            {
                NotifyRegisteredSearchConditions();
            }

            return res;
        }

        /// <summary>
        /// 検索条件を取得します。
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>検索条件</returns>
        public override CommonSearchCondition GetRegisteredSearchCondition(string key)
        {
            return GetRegisteredSearchCondition(key, m_userRegisteredSearchConditions);
        }

        /// <summary>
        /// 番組検索条件を削除します
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>処理結果 0:成功 0以外:失敗</returns>
        public override int DeleteRegisteredSearchCondition(string key)
        {
            // Same rule as registration: a successful delete raises the change only for keys other
            // than NotSelectedKey.
            int res = DeleteRegisteredSearchCondition(key, m_userRegisteredSearchConditions, SearchType.ContentList);

            // 削除成功時、検索条件を登録している場合にnotifyを通知
            if (PixResult.IsSuccess(res) == true && key != CommonSearchCondition.NotSelectedKey)
            {
                NotifyRegisteredSearchConditions();
            }

            return res;
        }

        /// <summary>
        /// 検索条件（有効放送局含む）取得
        /// </summary>
        public override void SetSearchConditions()
        {
            // メソッド入口ログ
            AppTrace.Debug("Enter SetSearchConditions", "[VM:SearchContentsList]");

            // 各値の初期化
            Initialize();

            // SDKから有効な放送種別、放送局、ジャンル、サブジャンルの取得
            base.SetSearchConditions();

            // 曜日の設定
            m_weekDayList.Add(CommonSearchCondition.WeekDay.All);
            // The add order is the display order: All first, then Sunday through Saturday.
            // Initialize, called at the top of this method, gave fresh empty lists, so repeated
            // calls do not duplicate entries.
            m_weekDayList.Add(CommonSearchCondition.WeekDay.Sunday);
            m_weekDayList.Add(CommonSearchCondition.WeekDay.Monday);
            m_weekDayList.Add(CommonSearchCondition.WeekDay.Tuesday);
            m_weekDayList.Add(CommonSearchCondition.WeekDay.Wednesday);
            m_weekDayList.Add(CommonSearchCondition.WeekDay.Thursday);
            m_weekDayList.Add(CommonSearchCondition.WeekDay.Friday);
            m_weekDayList.Add(CommonSearchCondition.WeekDay.Saturday);


            //視聴状態の設定
            m_watchingTypeList.Add(CommonSearchCondition.IsWatchingType.All);
            // Only these two watch states follow All; CheckIsWatchingTypeCondition maps any other
            // value to no match.
            m_watchingTypeList.Add(CommonSearchCondition.IsWatchingType.BeforeWatch);
            m_watchingTypeList.Add(CommonSearchCondition.IsWatchingType.AfterWatch);

            // プロテクトリストの設定
            m_protectedTypeList.Add(CommonSearchCondition.IsProtectedType.All);
            m_protectedTypeList.Add(CommonSearchCondition.IsProtectedType.NotProtected);
            m_protectedTypeList.Add(CommonSearchCondition.IsProtectedType.Protected);

            // 録画結果リストの設定
            m_recResultTypeList.Add(CommonSearchCondition.RecordResultType.All);
            // Each value added here has a matching case in CheckRecordResultTypeCondition; a value
            // without a case there would match no content.
            m_recResultTypeList.Add(CommonSearchCondition.RecordResultType.Success);
            m_recResultTypeList.Add(CommonSearchCondition.RecordResultType.Partial);
            m_recResultTypeList.Add(CommonSearchCondition.RecordResultType.Fail);


            // チャンネル内容変更の排他
            List<ChannelInfo> channels = null;
            // The SDK check and the service list read run under the shared
            // MainWindowViewModel.s_syncModel lock, so code holding the same lock cannot change
            // the channel list during this read.
            lock (MainWindowViewModel.s_syncModel)
            {
                // SDK初期化済みでなかったら、return（念のため）
                if (LayerManager.GetInstance().IsSdkInitialized == false)
                {
                    AppTrace.Debug("SetSearchConditions : SDK 未初期化", "[VM:SearchProgramList]");
                    // Returning here skips the exit log and leaves the inactive service dictionary
                    // empty, while the option lists above are already filled.
                    return;
                }

                // 放送局情報の取得（非アクティブ含む すべて）
                LayerManager.GetInstance().IProgram.GetEntireServiceList(true, out channels);
                if (channels != null && channels.Count > 0)
                {
                    // チャンネル種別判定用のリストに Allをコピー
                    List<ChannelInfo> all = new List<ChannelInfo>(channels);
                    List<ChannelInfo> tr = new List<ChannelInfo>();
                    List<ChannelInfo> bs = new List<ChannelInfo>();
                    List<ChannelInfo> cs = new List<ChannelInfo>();
                    List<ChannelInfo> adtv = new List<ChannelInfo>();

                    // サービス種別で ラジオは除外する必要あり
                    foreach (ChannelInfo channelInfo in channels)
                    {
                        // Radio services are skipped before the type switch, so they reach no
                        // per-type list.
                        if (channelInfo.ServiceType == ServiceType.Radio)
                        {
                            continue;
                        }

                        // Broadcast types without a case here also reach the end of the loop body
                        // unlisted, so they too appear only in All.
                        switch (channelInfo.BroadcastTypes)
                        {
                            case BroadcastTypes.None:
                                // 今はやらない
                                continue;
                            case BroadcastTypes.TR:
                                tr.Add(channelInfo);
                                continue;
                            case BroadcastTypes.BS:
                                bs.Add(channelInfo);
                                continue;
                            case BroadcastTypes.CS:
                                cs.Add(channelInfo);
                                continue;
                            case BroadcastTypes.ADTV:
                                adtv.Add(channelInfo);
                                continue;
                        }
                    }
                    // Dictionary.Add throws on a duplicate key. The dictionary was recreated empty
                    // by Initialize at the start of this call, so each key is added once.
                    m_inActiveBroadcastServiceList.Add(CommonSearchCondition.BroadcastType.All, all);
                    m_inActiveBroadcastServiceList.Add(CommonSearchCondition.BroadcastType.TR, tr);
                    m_inActiveBroadcastServiceList.Add(CommonSearchCondition.BroadcastType.BS, bs);
                    m_inActiveBroadcastServiceList.Add(CommonSearchCondition.BroadcastType.CS, cs);
                    m_inActiveBroadcastServiceList.Add(CommonSearchCondition.BroadcastType.ADTV, adtv);
                }
            }

            // メソッド出口ログ
            AppTrace.Debug("Exit SetSearchConditions", "[VM:SearchContentsList]");
        }

        /// <summary>
        /// 指定番組情報が検索条件に含まれているか確認
        /// </summary>
        /// <param name="content">コンテンツ情報</param>
        /// <param name="searchCondition">検索条件</param>
        /// <returns>結果</returns>
        protected override bool CheckContentinSearchCondition(ContentMetadata content, CommonSearchCondition searchCondition)
        {
            // 期間整合性チェック
            if (CheckDaySpanCondition(content, searchCondition.DaySpan) == false)
            {
                // The checks run in this order and the first false ends the method, so a content
                // is kept only when every filter accepts it. The order changes only how much work
                // is done.
                return false;
            }

            // 曜日整合性チェック
            if (CheckWeekDayCondition(content, searchCondition.Weekday) == false)
            {
                return false;
            }

            // 時間帯整合性チェック
            if (CheckTimeZoneCondition(content, searchCondition.Timezone) == false)
            {
                return false;
            }

            // 録画結果の種別チェック
            if (CheckRecordResultTypeCondition(content, searchCondition.RecordResulttype) == false)
            {
                return false;
            }

            // プロテクト種別チェック
            if (CheckIsProtectedTypeCondition(content, searchCondition.IsProtectedtype) == false)
            {
                return false;
            }


            // 視聴状態種別チェック
            if (CheckIsWatchingTypeCondition(content, searchCondition.IsWatchingtype) == false)
            {
                return false;
            }


            // 予約種別チェック
            if (CheckReservationTypeCondition(content, searchCondition.Reservationtype) == false)
            {
                return false;
            }

            // 隔離先パーティションチェック
            if (CheckPartitionIdCondition(content, searchCondition.PartitionId) == false)
            {
                return false;
            }

            // プリセット予約状態チェック
            // プリセット時、録画失敗データは対象外
            if (searchCondition.IsPreset
                && searchCondition.IsProtectedtype == CommonSearchCondition.IsProtectedType.All    // プリセット対象外
                && searchCondition.RecordResulttype == CommonSearchCondition.RecordResultType.All  // プリセット対象外
                && searchCondition.Reservationtype == CommonSearchCondition.ReservationType.All    // プリセット対象外
                && content.RecordState == RecordState.Fail)
            {
                // For a preset condition whose protection, result and reservation filters are all
                // left at All, failed recordings are dropped. If any of the three is set, that
                // filter decides instead. For example, a preset with RecordResulttype Fail keeps
                // failed recordings, because the result check accepts them and this rule no longer
                // applies.
                return false;
            }

            return true;
        }

        /// <summary>
        /// 自クラスの初期化
        /// </summary>
        private void Initialize()
        {
            // Each call replaces the instances rather than clearing them, so lists obtained
            // earlier through the properties keep their old content. All of these except
            // m_inActiveBroadcastServiceList are inherited fields.
            m_broadcastTypeSearchList = new List<CommonSearchCondition.BroadcastType>();
            m_broadcastServiceList = new Dictionary<CommonSearchCondition.BroadcastType, List<ChannelInfo>>();
            m_inActiveBroadcastServiceList = new Dictionary<CommonSearchCondition.BroadcastType, List<ChannelInfo>>();
            m_genreList = new List<string>();
            m_subGenreList = new Dictionary<string, List<string>>();
            m_timeZoneList = new List<CommonSearchCondition.TimeZone>();
            m_weekDayList = new List<CommonSearchCondition.WeekDay>();
            m_watchingTypeList = new List<CommonSearchCondition.IsWatchingType>();
            m_protectedTypeList = new List<CommonSearchCondition.IsProtectedType>();
            m_recResultTypeList = new List<CommonSearchCondition.RecordResultType>();
        }

        /// <summary>
        /// 検索条件変更通知
        /// </summary>
        private void NotifyRegisteredSearchConditions()
        {
            // プロパティ変更通知
            OnPropertyChanged("RegisteredSearchConditions");
        }

        /// <summary>
        /// 番組検索条件をもとにコンテンツ情報リストを作成
        /// </summary>
        /// <param name="searchCondition">検索条件</param>
        /// <returns>コンテンツ情報リスト</returns>
        private List<ContentMetadata> GetSearchContentsInfoList(CommonSearchCondition searchCondition)
        {
            // Used by the public overload that shows results; the out-list overload calls the
            // two-argument form with true instead.
            return GetSearchContentsInfoList(searchCondition, false);
        }

        /// <summary>
        /// 番組検索条件をもとにコンテンツ情報リストを作成
        /// </summary>
        /// <param name="searchCondition">検索条件</param>
        /// <returns>コンテンツ情報リスト</returns>
        private List<ContentMetadata> GetSearchContentsInfoList(CommonSearchCondition searchCondition, bool isSimpleInfo)
        {
            // Returns an empty list, never null, on a null condition, an uninitialized SDK, an SDK
            // failure, a null record list or an exception. Callers therefore cannot tell these
            // cases from a search with no matches.
            AppTrace.Debug("Enter : GetSearchContentsInfoList", "[VM:Search]");

            // 検索結果コンテンツリスト
            List<ContentMetadata> searchResultContentList = new List<ContentMetadata>();
            if (searchCondition == null)
            {
                return searchResultContentList;
            }

            // 検索アイテム作成
            Collection<SearchItem> searchItems = CreateSearchItemCollection(searchCondition);

            AppTrace.Debug("GetSearchContentsInfoList_SDKに検索依頼開始", "[VM:Search]");

            // Model 相当のクラスに録画情報リストを取得を依頼
            List<RecordInfo> recordInfoList = null;
            try
            { 
                // isSdkInit
                if (LayerManager.GetInstance().IsSdkInitialized == false)
                {
                    AppTrace.Debug("GetSearchContentsInfoList : SDK isn't initialized", "[VM:Search]");
                    return searchResultContentList;
                }

                int res = LayerManager.GetInstance().IContent.GetRecordInfoList(searchItems, null, out recordInfoList);
                if (PixResult.IsSuccess(res) == false || recordInfoList == null)
                {
                    return searchResultContentList;
                }
            }
            catch (Exception ex)
            {
                AppTrace.Debug("[EXCEPTION] GetSearchContentsInfoList, " + ex.ToString(), "[VM:Search]");
                return searchResultContentList;
            }
            // recordInfoList is non-null here, since every path in the try block that leaves it
            // null or failed has already returned.
            AppTrace.Debug("GetSearchContentsInfoList_SDKに検索依頼終了 : 検索数 = " + recordInfoList.Count, "[VM:Search]");

            // 録画情報リストからコンテンツメタ情報リストに変換
            List<ContentMetadata> contentList = m_contentsListViewModel.CreateContentMetadataList(recordInfoList);

            // 検索条件に従ってコンテンツをフィルタリング
            foreach (ContentMetadata content in contentList)
            {
                // Every converted content must also pass CheckContentinSearchCondition. The result
                // holds only contents accepted by both the SDK query and the local checks, in the
                // order CreateContentMetadataList returned them.
                if (CheckContentinSearchCondition(content, searchCondition) == true)
                {
                    searchResultContentList.Add(content);
                }
            }

            return searchResultContentList;
        }


        /// <summary>
        /// 番組検索条件をもとにコンテンツIDリストを作成
        /// </summary>
        /// <param name="searchCondition">検索条件</param>
        /// <returns>コンテンツIDリスト</returns>
        private List<uint> GetSearchContentsIds(CommonSearchCondition searchCondition)
        {
            AppTrace.Debug("Enter : GetSearchContentsInfoList", "[VM:Search]");

            // 検索結果コンテンツリスト
            List<uint> searchResultContentIdList = null;
            if (searchCondition == null)
            {
                // Null here, as for the SDK failures and exceptions below, tells GetSearchResult
                // that the search failed.
                return null;
            }

            // 検索アイテム作成
            Collection<SearchItem> searchItems = CreateSearchItemCollection(searchCondition);

            AppTrace.Debug("GetSearchContentsInfoList_SDKに検索依頼開始", "[VM:Search]");

            // Model 相当のクラスに録画情報リストを取得を依頼
            List<RecordInfo> recordInfoList = null;
            try
            {
                // Unlike GetSearchContentsInfoList, no IsSdkInitialized check runs before this
                // call; an exception it raises is caught below and yields null.
                int res = LayerManager.GetInstance().IContent.GetRecordInfoList(searchItems, null, out recordInfoList);
                if (PixResult.IsSuccess(res) == false || recordInfoList == null)
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                AppTrace.Debug("[EXCEPTION] GetSearchContentsInfoList, " + ex.ToString(), "[VM:Search]");
                // searchResultContentIdList is still null at this point, so this returns null like
                // the other failure paths.
                return searchResultContentIdList;
            }
            AppTrace.Debug("GetSearchContentsInfoList_SDKに検索依頼終了 : 検索数 = " + recordInfoList.Count, "[VM:Search]");

            // 録画情報リストからコンテンツメタ情報リストに変換
            List<ContentMetadata> allContents = this.ContentsListViewModel.GetAllContentMetadatas();

            // timeout?
            if (allContents == null)
            {
                AppTrace.Error("[Error] GetAllContentMedatas, timeout occurred.", "[VM:Search]");
                return null;
            }
            // The loop searches this new list rather than the list object GetAllContentMetadatas
            // returned.
            List<ContentMetadata> contentList = new List<ContentMetadata>(allContents);

            searchResultContentIdList = new List<uint>();

            // 検索条件に従ってコンテンツをフィルタリング
            foreach (var recInfo in recordInfoList)
            {
                // Records without matching metadata are dropped without notice. Find is a linear
                // scan, so the work grows with records times contents, and the ID order follows
                // recordInfoList.
                ContentMetadata content = contentList.Find(c=>c.ContentId == recInfo.ContentId);
                if (content != null && CheckContentinSearchCondition(content, searchCondition) == true)
                {
                    searchResultContentIdList.Add(content.ContentId);
                }
            }

            return searchResultContentIdList;
        }

        /// <summary>
        /// 視聴状態整合性チェック
        /// </summary>
        /// <param name="content">コンテンツ情報</param>
        /// <param name="isWatchingType">視聴状態通知</param>
        /// <returns>確認結果 true:一致 false:不一致</returns>
        private bool CheckIsWatchingTypeCondition(ContentMetadata content, CommonSearchCondition.IsWatchingType isWatchingType)
        {
            switch (isWatchingType)
            {
                case CommonSearchCondition.IsWatchingType.All:
                    return true;  // 条件を満たす

                case CommonSearchCondition.IsWatchingType.BeforeWatch:
                    // Failed recordings never match BeforeWatch, while AfterWatch has no such
                    // test, so a failed recording with IsFileWatched true still matches
                    // AfterWatch.
                    if (content.RecordState == RecordState.Fail)
                    {
                        return false; // 録画失敗データの場合見る見ないは選択できない
                    }
                    if (content.IsFileWatched == false)
                    {
                        return true; // 条件を満たす
                    }
                    break;

                case CommonSearchCondition.IsWatchingType.AfterWatch:
                    if (content.IsFileWatched == true)
                    {
                        return true; // 条件を満たす
                    }
                    break;

                default:
                    // Values without a case, as well as cases whose test failed, fall through to
                    // false.
                    break;
            }
            return false; // 条件を満たさない
        }

        /// <summary>
        /// プロテクト状態整合性チェック
        /// </summary>
        /// <param name="content">コンテンツ情報</param>
        /// <param name="isProtectedType">プロテクト状態</param>
        /// <returns>確認結果 true:一致 false:不一致</returns>
        private bool CheckIsProtectedTypeCondition(ContentMetadata content, CommonSearchCondition.IsProtectedType isProtectedType)
        {
            switch (isProtectedType)
            {
                case CommonSearchCondition.IsProtectedType.All:
                    return true;  // 条件を満たす

                case CommonSearchCondition.IsProtectedType.Protected:
                    if (content.DeleteProtected == true)
                    {
                        return true;
                    }
                    break;

                case CommonSearchCondition.IsProtectedType.NotProtected:
                    if (content.DeleteProtected == false)
                    {
                        return true;
                    }
                    break;

                default:
                    break;
            }
            return false; // 条件を満たさない
        }

        /// <summary>
        /// 録画結果の種別整合性チェック
        /// </summary>
        /// <param name="content">コンテンツ情報</param>
        /// <param name="recResultType">録画結果の種別</param>
        /// <returns>確認結果 true:一致 false:不一致</returns>
        private bool CheckRecordResultTypeCondition(ContentMetadata content, CommonSearchCondition.RecordResultType recResultType)
        {
            switch (recResultType)
            {
                case CommonSearchCondition.RecordResultType.All:
                    return true;  // 条件を満たす

                case CommonSearchCondition.RecordResultType.Success:
                    // Success needs both states to be Success; a completed recording whose
                    // RecordErrorState is anything else counts as Partial instead.
                    if (content.RecordState == RecordState.Success && content.RecordErrorState == RecordErrorState.Success)
                    {
                        return true;
                    }
                    break;

                case CommonSearchCondition.RecordResultType.Partial:
                    // Partial excludes the Fail and Progress states and needs an error state other
                    // than Success. A recording in Progress therefore matches neither Success,
                    // Partial nor Fail, and only All keeps it.
                    if (content.RecordState != RecordState.Fail 
                     && content.RecordState != RecordState.Progress
                     && content.RecordErrorState != RecordErrorState.Success)
                    {
                        return true;
                    }
                    break;

                case CommonSearchCondition.RecordResultType.Fail:
                    if (content.RecordState == RecordState.Fail)
                    {
                        return true;
                    }
                    break;

                default:
                    break;
            }
            return false; // 条件を満たさない
        }

        /// <summary>
        /// 曜日整合性チェック
        /// </summary>
        /// <param name="content">コンテンツ情報</param>
        /// <param name="weekDay">曜日</param>
        /// <returns>確認結果 true:一致 false:不一致</returns>
        private bool CheckWeekDayCondition(ContentMetadata content, CommonSearchCondition.WeekDay weekDay)
        {
            if (weekDay == CommonSearchCondition.WeekDay.All)
            {
                return true; // 絶対に条件を満たす
            }

            // 番組の開始時刻から検索適応すべき曜日を算出
            return (ConvertToWeekDay(content.RecordStartTime.DayOfWeek) == weekDay);
        }


        /// <summary>
        /// 期間整合性チェック
        /// </summary>
        /// <param name="content">コンテンツ情報</param>
        /// <param name="dayspan">期間</param>
        /// <returns>確認結果 true:一致 false:不一致</returns>
        private bool CheckDaySpanCondition(ContentMetadata content, List<DateTime> dayspan)
        {
            // 期間指定はlistに2つの時間が格納されている。

            // dayspan が正しく2つ格納されていない場合は全て検索
            if (dayspan.Count != 2)
            {
                return true;
            }
            DateTime startTime = dayspan[0];
            DateTime endTime = dayspan[1];

            // startTimeがEndTime より時間的にあとなら全て検索
            if (startTime > endTime)
            {
                return true;
            }

            // 録画開始日時が期間(StartTime-EndTime)内の場合は、条件を満たす
            if (content.RecordStartTime >= startTime && content.RecordStartTime <= endTime)
            {
                return true;  // 条件を満たす
            }

            return false; // 条件を満たさない
        }

        /// <summary>
        /// 予約種別チェック
        /// </summary>
        /// <param name="content">コンテンツ情報</param>
        /// <param name="rsvType">予約の種別</param>
        /// <returns>確認結果 true:一致 false:不一致</returns>
        private bool CheckReservationTypeCondition(ContentMetadata content, CommonSearchCondition.ReservationType rsvType)
        {
            switch (rsvType)
            {
                case CommonSearchCondition.ReservationType.All:
                    return true;  // 条件を満たす

                case CommonSearchCondition.ReservationType.AUTO:
                    if (content.AppReservationType == AppReservationType.AutoRecord)
                    {
                        return true;
                    }
                    break;

                case CommonSearchCondition.ReservationType.CUSTOM:
                    // CUSTOM covers both TimerRecord and PreChangeTimerRecord contents.
                    if (content.AppReservationType == AppReservationType.TimerRecord || content.AppReservationType == AppReservationType.PreChangeTimerRecord)
                    {
                        return true;
                    }
                    break;

                case CommonSearchCondition.ReservationType.PROGRAM:
                    // PROGRAM matches only contents whose reservation type is Unknown.
                    if (content.AppReservationType == AppReservationType.Unknown)
                    {
                        return true;
                    }
                    break;

                default:
                    break;
            }
            return false; // 条件を満たさない
        }

        /// <summary>
        /// 隔離先パーティションチェック
        /// </summary>
        /// <param name="content">コンテンツ情報</param>
        /// <param name="partitionId">隔離先パーティション</param>
        /// <returns>確認結果 true:一致 false:不一致</returns>
        private bool CheckPartitionIdCondition(ContentMetadata content, uint partitionId)
        {
            // uint.MaxValue means no partition filter, so every content passes.
            if (partitionId == uint.MaxValue)
            {
                return true;
            }

            // 録画失敗データはNG
            if (content.RecordState == RecordState.Fail)
            {
                return false;
            }

            // 録画パラメータがあるならば、
            if (content.RecordParameter != null)
            {
                // 録画パラメータの絞り込み対象のパーティションIDと引数のパーティションIDが一致したらOK
                uint partiton1Id = content.RecordParameter.PartitionId1;
                // Only PartitionId1 is compared, and a content without RecordParameter never
                // matches a specific partition.
                if (partiton1Id == partitionId)
                {
                    return true;
                }
            }

            // 絞り込み対象外
            return false;
        }
    }
}
