/*
 * Runs program-guide searches and holds the data the search screen needs. A search builds SDK
 * search items from a CommonSearchCondition, asks the program layer for matching programs, drops
 * finished and shared-event programs, and converts the rest to ContentMetadata. It then keeps only
 * contents on favorite channels that also pass the weekday, time-zone and paid checks, and hands
 * them to ProgramListViewModel for display. Saved conditions are loaded from the database at
 * construction and are registered or deleted in place; deletion also removes a linked auto-record
 * reservation. Initialize recreates the option lists empty, and SetSearchConditions fills them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.ViewModel
{
    public class SearchProgramListViewModel : SearchCommonViewModel
    {
        /// <summary>
        /// プリセット検索条件の種類
        /// </summary>
        public enum PresetConditionType
        {
            /// <summary>
            /// ドラマ
            /// </summary>
            Drama = 0,

            /// <summary>
            /// アニメ
            /// </summary>
            Anime
        }

        /// <summary>
        /// プログラム一覧View model
        /// </summary>
        private ProgramListViewModel m_programListViewModel;

        /// <summary>
        /// 番組表検索画面表示用のViewModel。
        /// </summary>
        public ProgramListViewModel ProgramListViewModel
        {
            get
            {
                return m_programListViewModel;
            }
        }

        /// <summary>
        /// 放送タイプ検索リスト
        /// ※ viewmodel内で保持だが、主にviewから使用する
        /// </summary>
        public List<CommonSearchCondition.BroadcastType> BroadcastingSearchList
        {
            // Initialize swaps in new instances for this and the other option lists. A reference
            // read before SetSearchConditions therefore does not see the later entries; read the
            // property again afterwards.
            get
            {
                return m_broadcastTypeSearchList;
            }
        }

        /// <summary>
        /// 放送局リストKey:放送タイプ
        /// ※ viewmodel内で保持だが、主にviewから使用する
        /// </summary>
        public Dictionary<CommonSearchCondition.BroadcastType, List<ChannelInfo>> BroadcastServiceList
        {
            get
            {
                return m_broadcastServiceList;
            }
        }

        /// <summary>
        /// ジャンルリスト
        /// ※ viewmodel内で保持だが、主にviewから使用する
        /// </summary>
        public List<string> GenreList
        {
            get
            {
                return m_genreList;
            }
        }

        /// <summary>
        /// ジャンルに紐づく詳細ジャンルリスト
        /// ※ viewmodel内で保持だが、主にviewから使用する
        /// </summary>
        public Dictionary<string, List<string>> SubGenreList
        {
            get
            {
                return m_subGenreList;
            }
        }

        /// <summary>
        /// 有料フラグリスト
        /// ※ viewmodel内で保持だが、主にviewから使用する
        /// </summary>
        public List<CommonSearchCondition.IsFreeCAMode> IsFreeCAModeList
        {
            get
            {
                return m_isFreeCAModeList;
            }
        }

        /// <summary>
        /// 時間帯リスト
        /// ※ viewmodel内で保持だが、主にviewから使用する
        /// </summary>
        public List<CommonSearchCondition.TimeZone> TimeZoneList
        {
            get
            {
                return m_timeZoneList;
            }
        }

        /// <summary>
        /// ユーザー登録の検索条件リスト
        /// </summary>
        public override SortedDictionary<uint, KeyValuePair<string, CommonSearchCondition>> RegisteredSearchConditions
        {
            // This is the dictionary loaded in the constructor. Register and delete change it in
            // place and announce this property.
            get
            {
                return m_userRegisteredSearchConditions;
            }
        }

        /// <summary>
        /// isDisposed
        /// </summary>
        private bool isDisposed = false;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="programListViewModel">番組一覧ViewModel</param>
        public SearchProgramListViewModel(ProgramListViewModel programListViewModel)
        {
            // Stored first because searches, auto-reservation checks and deletion all go through
            // it.
            m_programListViewModel = programListViewModel;

            // Saved conditions are read from the database only here; later changes are made to
            // this dictionary and written back.
            m_userRegisteredSearchConditions = GetSearchContentsConditionsfromDB(SearchType.ProgramList);

            // Leaves every option list empty until SetSearchConditions fills them.
            Initialize();
        }

        /// <summary>
        /// 破棄処理
        /// </summary>
        /// <param name="disposing">Disposeメソッドから呼ばれた場合は true</param>
        protected override void OnDispose(bool disposing)
        {
            // The base runs first. The flag is set on every call, and this class has nothing of
            // its own to release.
            base.OnDispose(disposing);

            // 重複 Dispose() 呼び出し対策
            if (!isDisposed)
            {
                // NETで生成されたものはDisposeを呼ぶ必要はない
            }

            isDisposed = true;
        }

        #region 検索結果取得

        /// <summary>
        /// 検索条件にもとづいて検索結果を取得します。
        /// 検索結果がある場合はSearchResultContentsを更新して、
        /// プログラム一覧ViewModelに依頼して番組一覧画面に表示させます。
        /// </summary>
        /// <param name="searchCondition">検索条件</param> 
        /// <returns> Success: 正常
        ///           Fail:   不正</returns>
        public override int GetSearchResult(CommonSearchCondition searchCondition)
        {
            // Always returns SUCCESS. A null condition yields an empty list, so the count becomes
            // 0 and the program list is still asked to show that empty list.
            List<ContentMetadata> metadataList = null;

            if (searchCondition != null)
            {
                // ビューズ名称順で取得
                Collection<SortItem> sortCollection = new Collection<SortItem>();
                // Results are sorted by service name in ascending order.
                SortItem widthSearchKey = new SortItem();
                widthSearchKey.SearchKey = SearchKey.ServiceName;
                widthSearchKey.OrderType = OrderType.Ascending;
                sortCollection.Add(widthSearchKey);

                // The count set below is this list's length, which already has the
                // favorite-channel and condition filters applied.
                metadataList = GetSearchResultContentMetadataList(searchCondition, sortCollection);
            }
            else
            {
                metadataList = new List<ContentMetadata>();
            }

            // 検索件数を更新
            SearchResultCount = metadataList.Count;

            // 番組表画面で表示
            m_programListViewModel.ShowSearchResultList(metadataList);

            return ResultCode.SUCCESS;
        }

        /// <summary>
        /// 検索条件に基づいて検索結果のメタデータリストを取得します。
        /// </summary>
        /// <param name="searchCondition">検索条件</param>
        /// <param name="metadataList">番組一覧リスト</param>
        /// <returns>Success: 正常
        ///          Fail: 不正</returns>
        public int GetSearchResult(CommonSearchCondition searchCondition, out List<ContentMetadata> metadataList)
        {
            // Same query and sort as the override, but it neither updates SearchResultCount nor
            // shows anything. The caller always gets a list, never null.
            metadataList = null;

            if (searchCondition != null)
            {
                // ビューズ名称順で取得
                Collection<SortItem> sortCollection = new Collection<SortItem>();
                SortItem widthSearchKey = new SortItem();
                widthSearchKey.SearchKey = SearchKey.ServiceName;
                widthSearchKey.OrderType = OrderType.Ascending;
                sortCollection.Add(widthSearchKey);

                metadataList = GetSearchResultContentMetadataList(searchCondition, sortCollection);
            }
            else
            {
                metadataList = new List<ContentMetadata>();
            }

            return ResultCode.SUCCESS;
        }

        /// <summary>
        /// 検索条件に基づいて検索結果の数を取得します。
        /// </summary>
        /// <param name="searchCondition">検索条件</param>
        /// <param name="count">検索結果の数</param>
        /// <returns>Success: 正常
        ///          Fail: 不正</returns>
        public int GetSearchCount(CommonSearchCondition searchCondition, out uint count)
        {
            // A null condition gives InvalidParameter with count 0. Any other condition gives
            // SUCCESS even when the search fails, because failures inside are reported as a count
            // of 0.
            count = 0;

            if (searchCondition == null)
            {
                return ResultCode.InvalidParameter;
            }

            count = this.GetSearchResultCount(searchCondition);

            return ResultCode.SUCCESS;
        }

        /// <summary>
        /// 検索条件に基づいて検索結果の件数を返すメソッド
        /// </summary>
        /// <param name="searchCondition">検索条件</param>
        /// <returns>検索結果の件数</returns>
        private uint GetSearchResultCount(CommonSearchCondition searchCondition)
        {
            // Uses the same SDK query and filters as GetSearchResultContentMetadataList, but
            // without a sort and without the favorite-channel filter. For the same condition this
            // count can therefore be larger than the list that method returns.
            AppTrace.Debug("Enter : GetSearchResultContentMetadataList", "[VM:Search]");

            // 検索結果
            List<ContentMetadata> outList = new List<ContentMetadata>();

            if (searchCondition == null)
            {
                return 0;
            }

            // 検索条件設定
            Collection<SearchItem> searchCollection = this.CreateSearchItemCollection(searchCondition);

            AppTrace.Debug("GetSearchResultContentMetadataList_SDKに検索依頼開始", "[VM:Search]");
            List<ProgramInfo> programList = new List<ProgramInfo>();

            // An uninitialised SDK, a failing result code, a null list and any exception all give
            // 0.
            try
            {
                // SDK初期化チェック
                if (!Model.LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("GetSearchResultContentMetadataList : SDK isn't initialized", "[VM:Search]");
                    return 0;
                }

                // 検索処理実行
                int ret = Model.LayerManager.GetInstance().IProgram.GetProgramList(searchCollection, null, out programList, false);
                if (!Model.PixResult.IsSuccess(ret) || programList == null)
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                AppTrace.Debug("[EXCEPTION] GetSearchResultContentMetadataList, " + e.ToString(), "[VM:Search]");
                return 0;
            }

            AppTrace.Debug("GetSearchResultContentMetadataList_SDKに検索依頼終了 : 検索数 = " + programList.Count, "[VM:Search]");


            // Filtering where SharedEvents.ServiceId are same and finished programs
            bool isRemoveSharedEvents = ((searchCondition.BroadcastStaionEx.ServiceId == 0) || (searchCondition.BroadcastStaionEx.ServiceId == 65535));
            // Shared-event programs are removed only when the station service id is 0 or 65535;
            // any other id keeps them. Finished programs are removed in either case.
            programList = FilteringSameEventIdAndFinishedProgram(programList, isRemoveSharedEvents);

            AppTrace.Debug("GetSearchResultContentMetadataList_不要番組フィルタリング : 検索数 = " + programList.Count, "[VM:Search]");

            // ContentMetadata生成
            var metadataList = ProgramListViewModel.CreateContentMetadataList(programList);

            // 取得した番組から指定した検索条件にあっているもののみを最終リストに格納
            if (metadataList != null)
            {
                // Each converted content must still pass the weekday, time-zone and paid checks.
                foreach (var content in metadataList)
                {
                    if (CheckContentinSearchCondition(content, searchCondition))
                    {
                        outList.Add(content);
                    }
                }
            }

            return (uint)outList.Count;
        }

        /// <summary>
        /// Get search result of content
        /// </summary>
        /// <param name="searchCondition"></param>
        /// <returns>Serach result content</returns>
        public List<ContentMetadata> GetSearchResultContentMetadataList(CommonSearchCondition searchCondition, Collection<SortItem> sortCollection)
        {
            // Every failure path returns the empty outList, never null.
            AppTrace.Debug("Enter : GetSearchResultContentMetadataList", "[VM:Search]");

            // 検索結果
            List<ContentMetadata> outList = new List<ContentMetadata>();

            if (searchCondition == null)
            {
                AppTrace.Debug("[ERROR] GetSearchResultContentMetadataList, searchCondition is null.", "[VM:Search]");
                return outList;
            }

            // お気に入りチャンネルリスト取得
            List<ChannelInfo> channelList = Model.LayerManager.GetInstance().IAppSetting.FavoriteChannelList;
            // No favorite channels means no results at all, decided before the SDK is queried,
            // since only programs on favorite channels are kept.
            if (channelList == null || channelList.Count == 0)
            {
                AppTrace.Debug("[ERROR] GetSearchResultContentMetadataList, FavoriteChannelList is null or empty.", "[VM:Search]");
                return outList;
            }

            // 検索条件設定
            Collection<SearchItem> searchCollection = this.CreateSearchItemCollection(searchCondition);

            AppTrace.Debug("GetSearchResultContentMetadataList_SDKに検索依頼開始", "[VM:Search]");
            List<ProgramInfo> programList = new List<ProgramInfo>();

            // SDK problems become an empty result instead of an exception reaching the caller.
            try
            {
                // SDK初期化チェック
                if (!Model.LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("GetSearchResultContentMetadataList : SDK isn't initialized", "[VM:Search]");
                    return outList;
                }

                // 検索処理実行
                int ret = Model.LayerManager.GetInstance().IProgram.GetProgramList(searchCollection, sortCollection, out programList, false);
                if (!Model.PixResult.IsSuccess(ret) || programList == null)
                {
                    return outList;
                }
            }
            catch (Exception e)
            {
                AppTrace.Debug("[EXCEPTION] GetSearchResultContentMetadataList, " + e.ToString(), "[VM:Search]");
                return outList;
            }

            AppTrace.Debug("GetSearchResultContentMetadataList_SDKに検索依頼終了 : 検索数 = " + programList.Count, "[VM:Search]");


            // Filtering where SharedEvents.ServiceId are same and finished programs
            bool isRemoveSharedEvents = ((searchCondition.BroadcastStaionEx.ServiceId == 0) || (searchCondition.BroadcastStaionEx.ServiceId == 65535));
            programList = FilteringSameEventIdAndFinishedProgram(programList, isRemoveSharedEvents);

            AppTrace.Debug("GetSearchResultContentMetadataList_不要番組フィルタリング : 検索数 = " + programList.Count, "[VM:Search]");


            // ContentMetadata生成
            // お気に入りチャンネル情報を抽出し、ディクショナリに変換（後続の検索処理の効率化のため）
            Dictionary<uint, uint> channelFilterDictionary = null;
            // Keys and values are both the service id and serve only as a lookup set. Each
            // ChannelServiceId must be distinct, or ToDictionary throws, and this line is outside
            // the try block.
            channelFilterDictionary = channelList.Select(c => c.ChannelServiceId).ToDictionary(csi => csi, csi => csi);

            var metadataList = ProgramListViewModel.CreateContentMetadataList(programList);


            // 番組リストから各検索条件に合致するコンテンツを抽出し最終的な検索結果を生成
            if (metadataList != null)
            {
                // The favorite-channel lookup runs first; only contents on those channels go
                // through the condition checks.
                foreach (var content in metadataList)
                {
                    // 番組に設定されている検索条件とマッチしているお気に入りチャンネルであるかをチェックし、ListViewModelに追加
                    if (!channelFilterDictionary.ContainsKey(content.ChannelServiceId))
                    {
                        continue;
                    }

                    if (CheckContentinSearchCondition(content, searchCondition))
                    {
                        outList.Add(content);
                    }
                }
            }

            return outList;
        }

        /// <summary>
        /// 登録済みの検索条件
        /// </summary>
        /// <param name="key">Key情報：検索条件登録時には、NotSelectKeyを指定</param>
        /// <param name="searchCondition">検索条件</param>
        /// <returns>Success: 正常
        ///          Fail:   不正</returns>
        public override int RegistSearchCondition(string key, CommonSearchCondition searchCondition)
        {
            // Delegates to the base overload with this class's dictionary and the ProgramList
            // type. A change is announced only on success and only when key is not NotSelectedKey,
            // so a call with that key announces nothing.
            int ret = RegistSearchCondition(key, searchCondition, m_userRegisteredSearchConditions, SearchType.ProgramList);

            if (Model.PixResult.IsSuccess(ret))
            {
                // プロパティ変更通知発行
                if (key != CommonSearchCondition.NotSelectedKey)
                {
                    NotifyRegisteredSearchConditions();
                }
            }

            return ret;
        }

        /// <summary>
        /// 登録済みの検索条件から、指定した条件を取得
        /// </summary>
        /// <param name="key">取得する検索条件のKey</param>
        /// <returns>Success: 検索条件
        ///          Fail: null</returns>
        public override CommonSearchCondition GetRegisteredSearchCondition(string key)
        {
            // Looks only among this class's saved program-list conditions.
            return GetRegisteredSearchCondition(key, m_userRegisteredSearchConditions);
        }

        /// <summary>
        /// 登録済みの検索条件から、指定した検索条件を削除
        /// </summary>
        /// <param name="key">削除対象の検索条件に紐づくKey</param>
        /// <returns>Success: 正常
        ///          Fail: 不正</returns>
        public override int DeleteRegisteredSearchCondition(string key)
        {
            // 検索条件削除
            int ret = DeleteRegisteredSearchCondition(key, m_userRegisteredSearchConditions, SearchType.ProgramList);

            // Same notification rule as RegistSearchCondition: the call must succeed and the key
            // must not be NotSelectedKey.
            if (Model.PixResult.IsSuccess(ret))
            {
                // プロパティ変更通知発行
                if (key != CommonSearchCondition.NotSelectedKey)
                {
                    NotifyRegisteredSearchConditions();
                }
            }

            return ret;
        }
        #endregion


        /// <summary>
        /// 検索画面選択用の検索条件載を設定する
        /// </summary>
        public override void SetSearchConditions()
        {
            AppTrace.Debug("Enter SetSearchConditions", "[VM:SearchProgramList]");

            // Initialize runs first so that repeated calls start from fresh lists instead of
            // appending duplicates; the base call then adds its entries to those new lists.
            Initialize();

            // 共通系検索条件を設定
            base.SetSearchConditions();

            // 番組一覧系
            m_isFreeCAModeList.Add(CommonSearchCondition.IsFreeCAMode.All);                      // すべて
            // After All, the paid filter offers Free and then Pay. NotSelect is not offered;
            // CheckIsFreeCAModeCondition would reject every program for it.
            m_isFreeCAModeList.Add(CommonSearchCondition.IsFreeCAMode.Free);                     // 無料
            m_isFreeCAModeList.Add(CommonSearchCondition.IsFreeCAMode.Pay);

            AppTrace.Debug("Exit SetSearchConditions", "[VM:SearchProgramList]");
        }

        /// <summary>
        /// 検索条件にもとづくおまかせ予約の登録済み判定(API)
        /// </summary>
        /// <param name="searchConditionName">判定対象の検索条件名</param>
        /// <returns>登録済み判定
        /// true: 登録済み
        /// false: 未登録</returns>
        public bool CheckIsAutoReservationRegistered(string searchConditionName)
        {
            // Passes straight through to ProgramListViewModel.
            return m_programListViewModel.CheckIsAutoReservationRegistered(searchConditionName);
        }

        /// <summary>
        /// 検索条件にもとづくおまかせ予約情報の登録・編集(API)
        /// </summary>
        /// <param name="searchConditionName">登録する検索条件名</param>
        /// <returns>true: 更新成功
        /// falase: 更新失敗</returns>
        public bool UpdateAutoReservation(string searchConditionName)
        {
            // Passes straight through to ProgramListViewModel; the result is that method's success
            // flag.
            return m_programListViewModel.UpdateAutoReservation(searchConditionName);
        }

        /// <summary>
        /// 検索条件にあっているかチェックし、結果を返す。
        /// </summary>
        /// <param name="content">チェック対象コンテンツ</param>
        /// <returns>検索条件とマッチしているか否か
        /// true:マッチ
        /// false:not マッチ</returns>
        protected override bool CheckContentinSearchCondition(ContentMetadata content, CommonSearchCondition searchCondition)
        {

            // 曜日指定なしでないならば、検索条件にあっているか確認する
            if (!CheckWeekDayCondition(content, searchCondition.Weekday))
            {
                // Checks run in the order weekday, time zone, paid, and stop at the first failure.
                // searchCondition must not be null, which every caller in this class ensures
                // beforehand.
                return false;
            }

            // 時間帯指定なしでないならば、検索条件にあっているか確認する
            if (!CheckTimeZoneCondition(content, searchCondition.Timezone))
            {
                return false;
            }

            // 有料フラグ指定なしでないならば、検索条件にあっているか確認する
            if (!CheckIsFreeCAModeCondition(content, searchCondition.IsFreeCAmode))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 時間帯が検索条件にあっているかチェックし、結果を返す。
        /// </summary>
        /// <param name="content">チェック対象のコンテンツ</param>
        /// <param name="timezone">番組一覧検索：時間帯</param>
        /// <returns>検索条件にあっているか否か</returns>
        protected override bool CheckTimeZoneCondition(ContentMetadata content, CommonSearchCondition.TimeZone timezone)
        {
            // Only the start hour decides the band, and neighbouring bands share their edge hours
            // (3, 5, 10, 15, 18, 22). A program starting at 22:30 matches both Night and Midnight,
            // while one starting at 17:55 matches Evening but not Night.
            switch (timezone)
            {
                // 時間帯指定なしの場合
                case CommonSearchCondition.TimeZone.All:
                    return true;
                // 早朝
                case CommonSearchCondition.TimeZone.Earlymorning:
                    switch (content.ProgramStartTime.Hour)
                    {
                        case 3:
                        case 4:
                        case 5:
                            return true;
                        default:
                            break;
                    }
                    break;
                // 朝
                case CommonSearchCondition.TimeZone.Morning:
                    switch (content.ProgramStartTime.Hour)
                    {
                        case 5:
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                        case 10:
                            return true;
                        default:
                            break;
                    }
                    break;
                // 昼
                case CommonSearchCondition.TimeZone.Noon:
                    switch (content.ProgramStartTime.Hour)
                    {
                        case 10:
                        case 11:
                        case 12:
                        case 13:
                        case 14:
                        case 15:
                            return true;
                        default:
                            break;
                    }
                    break;
                // 夕方
                case CommonSearchCondition.TimeZone.Evening:
                    switch (content.ProgramStartTime.Hour)
                    {
                        case 15:
                        case 16:
                        case 17:
                        case 18:
                            return true;
                        default:
                            break;
                    }
                    break;
                // 夜
                case CommonSearchCondition.TimeZone.Night:
                    switch (content.ProgramStartTime.Hour)
                    {
                        case 18:
                        case 19:
                        case 20:
                        case 21:
                        case 22:
                            return true;
                        default:
                            break;
                    }
                    break;
                // 深夜
                case CommonSearchCondition.TimeZone.Midnight:
                    // Midnight spans the change of day: hours 22 and 23, then 0 to 3.
                    switch (content.ProgramStartTime.Hour)
                    {
                        case 0:
                        case 1:
                        case 2:
                        case 3:
                        case 22:
                        case 23:
                            return true;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }

            // An unknown time-zone value, or a start hour outside the chosen band, ends here as no
            // match.
            return false;
        }

        /// <summary>
        /// 有料フラグが検索条件にあっているかチェックする
        /// </summary>
        /// <param name="content">チェック対象のコンテンツ</param>
        /// <param name="isFreeCAMode">番組一覧検索: 有料フラグ</param>
        /// <returns>検索条件にあっているか否か</returns>
        private bool CheckIsFreeCAModeCondition(ContentMetadata content, CommonSearchCondition.IsFreeCAMode isFreeCAMode)
        {
            // Pay matches contents with FreeCAMode set, and Free matches those without it.
            // NotSelect and any unknown value match nothing.
            switch (isFreeCAMode)
            {
                // すべて設定の場合
                case CommonSearchCondition.IsFreeCAMode.All:
                    return true;
                // 有料の場合
                case CommonSearchCondition.IsFreeCAMode.Pay:
                    if (content.FreeCAMode)
                    {
                        return true;
                    }
                    break;
                // 無料の場合
                case CommonSearchCondition.IsFreeCAMode.Free:
                    if (!content.FreeCAMode)
                    {
                        return true;
                    }
                    break;
                case CommonSearchCondition.IsFreeCAMode.NotSelect:  // 特に考慮不要
                default:
                    break;

            }
            return false;
        }

        /// <summary>
        /// 曜日が指定条件にあっているかを調べる
        /// </summary>
        /// <param name="content">チェック対象のコンテンツ</param>
        /// <param name="weekDay">番組一覧検索: 曜日</param>
        /// <returns>検索条件にあってしるか否か</returns>
        private bool CheckWeekDayCondition(ContentMetadata content, CommonSearchCondition.WeekDay weekDay)
        {
            // 曜日指定がない場合
            if (weekDay == CommonSearchCondition.WeekDay.All)
            {
                // All matches every day. Otherwise the program's start day, converted by
                // ConvertToWeekDay, must equal the chosen day, so a program starting at 23:30 and
                // running past midnight counts only for its start day.
                return true;
            }

            return ConvertToWeekDay(content.ProgramStartTime.DayOfWeek) == weekDay;
        }

        /// <summary>
        /// ユーザ登録の検索条件を削除
        /// </summary>
        /// <param name="key">削除対象の検索条件に紐づくKey</param>
        /// <param name="registeredSearchConditions">ユーザ登録の検索条件</param>
        /// <param name="type">検索区分</param>
        /// <returns>Success: 正常
        ///          Fail:   不正</returns>
        protected override int DeleteRegisteredSearchCondition(string key, SortedDictionary<uint, KeyValuePair<string, CommonSearchCondition>> registeredSearchConditions, SearchType type)
        {
            // Fails when there is nothing to delete or the type is not ProgramList.
            AppTrace.Debug($"Enter DeleteRegisteredSearchCondition : searchType = {type}", "[VM:SearchProgramList]");

            // パラメータ判定
            if (registeredSearchConditions == null || registeredSearchConditions.Count == 0 || type != SearchType.ProgramList)
            {
                AppTrace.Debug("Exit DeleteRegisteredSearchCondition : registeredSearchConditions or SearchType が不正 ", "[VM:SearchProgramList]");
                return ResultCode.Fail;
            }

            // 既に登録済みの検索条件を探す
            uint removeIndex;
            // An unknown key fails without changing anything.
            if (IsRegisteredCondition(key, out removeIndex))
            {
                // 検索条件名に紐づくおまかせ予約を削除する
                AutoRecordReserveCondition autoRecordReserveCondition =
                    m_programListViewModel.AutoRecordReserveViewModel.GetAutoRecordReserveCondition(key);
                // The auto-record reservation found by the same key is deleted before the
                // condition itself.
                if (autoRecordReserveCondition != null)
                {
                    AppTrace.Debug("DeleteRegisteredSearchCondition : おまかせ予約登録済み ", "[VM:SearchProgramList]");
                    m_programListViewModel.AutoRecordReserveViewModel.DeleteAutoRecordReserveCondition(autoRecordReserveCondition);
                }
                else
                {
                    AppTrace.Debug("DeleteRegisteredSearchCondition : おまかせ予約未登録 ", "[VM:SearchProgramList]");
                }

                // 削除
                if (registeredSearchConditions.Remove(removeIndex))
                {
                    // メタデータDB設定
                    SetSearchContentsConditionstoDB(registeredSearchConditions, type);
                }
            }
            else
            {
                AppTrace.Debug("Exit DeleteRegisteredSearchCondition : Key値が不正 ", "[VM:SearchProgramList]");
                return ResultCode.Fail;
            }

            // SUCCESS is returned even when Remove finds no entry. The database is written only
            // after an actual removal.
            return ResultCode.SUCCESS;
        }

        #region プライベートメソッド
        /// <summary>
        /// 初期化処理
        /// </summary>
        private void Initialize()
        {
            // Creates fresh, empty option lists; the saved-condition dictionary is left as it is.
            m_broadcastTypeSearchList = new List<CommonSearchCondition.BroadcastType>();
            m_broadcastServiceList = new Dictionary<CommonSearchCondition.BroadcastType, List<ChannelInfo>>();
            m_genreList = new List<string>();
            m_subGenreList = new Dictionary<string, List<string>>();
            m_isFreeCAModeList = new List<CommonSearchCondition.IsFreeCAMode>();
            m_timeZoneList = new List<CommonSearchCondition.TimeZone>();
        }


        /// <summary>
        /// プロパティー変更通知：ユーザ登録の検索条件
        /// </summary>
        private void NotifyRegisteredSearchConditions()
        {
            // nameof keeps the announced name in step with the property.
            OnPropertyChanged(nameof(RegisteredSearchConditions));
        }

        /// <summary>
        /// 前後の予約が同一イベントで、番組が終了していた場合、削除する
        /// </summary>
        /// <param name="programInfoList">検索一覧</param>
        /// <param name="isRemoveSharedEvents">共有番組抽出処理有無</param>
        /// <returns>フィルタリング後の検索結果リスト</returns>
        private List<ProgramInfo> FilteringSameEventIdAndFinishedProgram(List<ProgramInfo> programInfoList, bool isRemoveSharedEvents)
        {
            // Changes the list passed in and returns that same instance. Both passes remove in
            // place and advance i only when nothing was removed, so the element that moves into
            // slot i is not skipped.
            int i = 0;

            if (isRemoveSharedEvents)
            {
                while (i < programInfoList.Count)
                {
                    // A program is removed when SharedEvents is null, or when it lists shared
                    // events none of which has the program's own ServiceId; an empty list is kept.
                    // For example, a program on service 101 whose shared events are on 102 and 103
                    // is removed, and one whose shared events include 101 stays.
                    var program = programInfoList[i];

                    // 他局のイベントを共有する番組 (共有イベントに自局がない。共有のない番組は空: 番組表と同じく残す)
                    if ((program.SharedEvents == null)
                        || (program.SharedEvents.Count > 0 && !program.SharedEvents.Any(s => s.ServiceId == program.ServiceId)))
                    {
                        programInfoList.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }
            }


            // Taken once, so every program is compared against the same instant.
            DateTime now = DateTime.Now;
            i = 0;

            // 放送終了番組判定（SDK側で判定もれがあるため）
            while (i < programInfoList.Count)
            {
                // The end time is start plus duration. A program starting at 20:00 for one hour
                // ends at 21:00 and is removed at 21:05, while one still on air stays. An end
                // exactly equal to now is kept.
                DateTime programEnd = programInfoList[i].StartTime.Add(programInfoList[i].Duration);
                if (programEnd < now)
                {
                    programInfoList.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }

            return programInfoList;
        }
        #endregion
    }
}
