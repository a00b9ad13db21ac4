/*
 * Shared base for the search screens of a digital-TV view model. It builds the option lists a
 * search offers: waves, stations per wave, genres with sub-genres, and time bands. It turns a
 * CommonSearchCondition into SearchItem filters and keeps named saved conditions. Saved conditions
 * sit in a SortedDictionary whose uint key is a slot and whose value pairs the display name with
 * the condition; names are looked up in the subclass's RegisteredSearchConditions. Each register
 * or delete rewrites the whole set to the DB under a record chosen by SearchType, and reloading
 * renumbers the slots from 0. SDK calls run under the MainWindowViewModel.s_syncModel lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Ixtevik;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.Tracer;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.DB;


namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 検索共通ViewModel
    /// </summary>
    public abstract class SearchCommonViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// 放送波絞込み条件
        /// </summary>
        public enum BroadcastingSearch
        {
            /// <summary>
            /// 全放送
            /// </summary>
            All,
            /// <summary>
            /// 地デジ
            /// </summary>
            TD,
            /// <summary>
            /// BS
            /// </summary>
            BS,
            /// <summary>
            /// CS
            /// </summary>
            CS,
            /// <summary>
            /// ADTV
            /// </summary>
            ADTV,
        }

        /// <summary>
        /// 検索種別を指定
        /// </summary>
        public enum SearchType
        {
            /// <summary>
            /// ContentList
            /// </summary>
            ContentList,
            /// <summary>
            /// ReservationList
            /// </summary>
            ReservationList,
            /// <summary>
            /// ProgamList
            /// </summary>
            ProgramList,
        }

        /// <summary>
        /// A keyword whose first character is this string becomes an exclusion (NotLike) item with
        /// the prefix stripped; a dash anywhere else in the word has no effect.
        /// </summary>
        const string EXCLUSION = "-";

        /// <summary>
        /// Cap checked by RegistSearchCondition. With 20 entries stored, a new name is refused, but
        /// an existing name can still be overwritten because its own entry is subtracted from the
        /// count first.
        /// </summary>
        protected const int REGIST_CONDITION_MAX_COUNT = 20;

        #region プロパティ
        /// <summary>
        /// 検索条件
        /// </summary>
        protected CommonSearchCondition m_searchCondition;

        /// <summary>
        /// 検索結果件数
        /// </summary>
        private int m_searchResultCount;
        public int SearchResultCount
        {
            get { return this.m_searchResultCount; }
            set
            {
                // Calls OnPropertyChanged with the property name on every assignment, even when
                // the value does not change.
                this.m_searchResultCount = value;
                this.OnPropertyChanged("SearchResultCount");
            }
        }

        /// <summary>
        /// 登録検索条件
        /// </summary>
        public abstract SortedDictionary<uint,KeyValuePair<string,CommonSearchCondition>> RegisteredSearchConditions
        {
            // Subclasses supply the saved-condition store. The uint key is a slot number and the
            // value pairs the display name with the condition, so a lookup by name scans the
            // values rather than the keys.
            get;
        }

        /// <summary>
        /// ユーザー登録番組検索条件
        /// </summary>
        protected SortedDictionary<uint, KeyValuePair<string, CommonSearchCondition>> m_userRegisteredSearchConditions;

        /// <summary>
        /// 指定している放送波種別のリスト
        /// </summary>
        protected List<CommonSearchCondition.BroadcastType> m_broadcastTypeSearchList;

        /// <summary>
        /// 指定している放送波種別に紐付いた放送局情報のリスト
        /// </summary>
        protected Dictionary<CommonSearchCondition.BroadcastType, List<ChannelInfo>> m_broadcastServiceList;

        /// <summary>
        /// 指定している放送波種別の番組ジャンルのリスト
        /// </summary>
        protected List<string> m_genreList;

        /// <summary>
        /// 指定している放送波種別の番組ジャンルに紐付いた細分のリスト
        /// </summary>
        protected Dictionary<string, List<string>> m_subGenreList;

        /// <summary>
        /// 時間帯リスト
        /// </summary>
        protected List<CommonSearchCondition.TimeZone> m_timeZoneList;

        /// <summary>
        /// 曜日リスト
        /// </summary>
        protected List<CommonSearchCondition.WeekDay> m_weekDayList;

        /// <summary>
        /// FreeCAモードリスト
        /// </summary>
        protected List<CommonSearchCondition.IsFreeCAMode> m_isFreeCAModeList;

        /// <summary>
        /// 再生値一覧リスト
        /// </summary>
        protected List<CommonSearchCondition.IsWatchingType> m_watchingTypeList;

        /// <summary>
        /// 保護値一覧リスト
        /// </summary>
        protected List<CommonSearchCondition.IsProtectedType> m_protectedTypeList;

        /// <summary>
        /// 録画結果リスト
        /// </summary>
        protected List<CommonSearchCondition.RecordResultType> m_recResultTypeList;

        /// <summary>
        /// 「すべて」の表示文字列
        /// </summary>
        private string m_strAll = "すべて";

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SearchCommonViewModel()
        {
            // Only the current condition is created here. The option lists and maps that
            // SetSearchConditions fills stay null until they are assigned elsewhere, so they must
            // exist before that method runs.
            m_searchCondition = new CommonSearchCondition();
        }

        #region パブリックメソッド
        /// <summary>
        /// プリセット検索結果を取得　検索結果は、SearchResultCountに記録する
        /// </summary>
        /// <param name="searchCondition">検索条件</param>
        /// <returns>検索結果件数</returns>
        public virtual int GetPresetSearchResult(CommonSearchCondition searchCondition)
        {
            // The base version searches nothing, leaves SearchResultCount untouched and returns 0.
            return 0;
        }

        /// <summary>
        /// 検索結果を取得　検索結果は、SearchResultCountに記録する
        /// </summary>
        /// <param name="searchCondition">検索条件</param>
        /// <returns>エラーコード</returns>
        public virtual int GetSearchResult(CommonSearchCondition searchCondition)
        {
            // As with the preset variant, no search is done here and 0 is returned as the error
            // code.
            return 0;
        }

        /// <summary>
        /// 登録済みの検索条件かどうか
        /// </summary>
        /// <param name="key">キー名</param>
        /// <param name="index">登録インデックス</param>
        /// <returns>登録済みならTrue</returns>
        public virtual bool IsRegisteredCondition(string key, out uint index)
        {
            // uint.MaxValue marks "not found". RegistSearchCondition relies on this value to tell
            // an overwrite from a new entry.
            index = uint.MaxValue;

            // This is a linear scan by name. When nothing matches, FirstOrDefault yields a default
            // pair whose inner Key is null. If several slots carry the same name, the lowest slot
            // wins because SortedDictionary enumerates in key order.
            KeyValuePair<uint, KeyValuePair<string, CommonSearchCondition>> searchCondition =
                this.RegisteredSearchConditions.Select(o => o).Where(o => o.Value.Key == key).FirstOrDefault();

            // Registration is judged from the name alone, so an entry stored with a null or empty
            // name is reported as not registered and the out index stays uint.MaxValue.
            bool isRegistered = !string.IsNullOrEmpty(searchCondition.Value.Key);

            if (isRegistered) { index = searchCondition.Key; }

            return isRegistered;
        }

        /// <summary>
        /// 登録検索条件（新規）
        /// </summary>
        /// <param name="key">キー名</param>
        /// <param name="searchCondition">検索条件</param>
        /// <returns>エラーコード</returns>
        public virtual int RegistSearchCondition(string key, CommonSearchCondition searchCondition)
        {
            // The base version stores nothing and returns 0. The protected overload that takes an
            // explicit store does the actual registering.
            return 0;
        }

        /// <summary>
        /// 登録検索条件取得
        /// </summary>
        /// <param name="key">キー名</param>
        /// <returns>検索条件</returns>
        public virtual CommonSearchCondition GetRegisteredSearchCondition(string key)
        {
            // The base version ignores the key and returns a fresh condition, never null. The
            // protected overload instead returns null when nothing matches.
            return new CommonSearchCondition();
        }

        /// <summary>
        /// 登録検索条件削除
        /// </summary>
        /// <param name="key">キー名</param>
        /// <returns>エラーコード</returns>
        public virtual int DeleteRegisteredSearchCondition(string key)
        {
            // The base version deletes nothing and returns 0.
            return 0;
        }

        #region DB関連
        /// <summary>
        /// ジャンル一覧を取得する
        /// </summary>
        /// <param name="genreName">ジャンル文字列一覧</param>
        /// <param name="subGenreName">細分文字列一覧</param>
        /// <returns>エラーコード</returns>
        public int GetGenreList(out string[] genreName, out string[][] subGenreName)
        {
            // The lock is held for the whole call, so the SDK status check and the genre query are
            // not interleaved with other code that locks s_syncModel.
            lock (MainWindowViewModel.s_syncModel)
            {
                // Both outputs are cleared first, so an early IncorrectStatus return hands the
                // caller nulls.
                genreName = null;
                subGenreName = null;

                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("GetGenreList:SDK isn't initialized", "[VM:Search]");
                    return (int)PxError.IncorrectStatus;
                }

                // On success, the SDK's own return code and arrays are passed through unchanged.
                return LayerManager.GetInstance().IProgram.GetGenreList(out genreName, out subGenreName);
            }
        }

        /// <summary>
        /// ジャンル文字列を取得する
        /// </summary>
        /// <param name="genreCode">ジャンルコード</param>
        /// <param name="subGenreCode">細分コード</param>
        /// <param name="genreName">ジャンル文字列</param>
        /// <param name="subGenreName">細分文字列</param>
        /// <returns>エラーコード</returns>
        public int GetGenreName(byte genreCode, byte subGenreCode, out string genreName, out string subGenreName)
        {
            // The outputs and the result are set before the lock is taken, so the early
            // IncorrectStatus return leaves both names null.
            genreName = null;
            subGenreName = null;
            int result = (int)PxError.Success;

            lock (MainWindowViewModel.s_syncModel)
            {
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("GetGenreName : SDK 未初期化", "[VM:ProgramList]");
                    return (int)PxError.IncorrectStatus;
                }

                result = LayerManager.GetInstance().IProgram.GetGenreName(genreCode,
                                                                          subGenreCode,
                                                                          out genreName,
                                                                          out subGenreName);
            }

            return result;
        }

        /// <summary>
        /// 検索条件を設定する
        /// </summary>
        public virtual void SetSearchConditions()
        {
            // The whole build runs under the model lock. It appends to the member lists without
            // clearing them and uses Dictionary.Add for the service and sub-genre maps, so it is
            // meant to run once per instance; a repeat call hits existing keys and Add throws
            // ArgumentException.
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("SetSearchConditions : SDK 未初期化", "[VM:SearchProgramList]");
                    // When the SDK is not initialized, every list is left exactly as it was.
                    return;
                }

                #region 放送波一覧取得

                // The wave choices depend on capability. With BS support the list is All, TR, BS
                // and CS, plus ADTV only when that is also supported. Without BS support only TR
                // is offered, with no All entry.
                if (LayerManager.GetInstance().IsSupportBS())
                {
                    m_broadcastTypeSearchList.Add(CommonSearchCondition.BroadcastType.All);      
                    m_broadcastTypeSearchList.Add(CommonSearchCondition.BroadcastType.TR);
                    m_broadcastTypeSearchList.Add(CommonSearchCondition.BroadcastType.BS);
                    m_broadcastTypeSearchList.Add(CommonSearchCondition.BroadcastType.CS);

                    if (LayerManager.GetInstance().IsSupportADTV())
                    {
                        m_broadcastTypeSearchList.Add(CommonSearchCondition.BroadcastType.ADTV);
                    }
                }
                else
                {
                    m_broadcastTypeSearchList.Add(CommonSearchCondition.BroadcastType.TR); 
                }

                #endregion 放送波一覧取得

                #region 放送波、放送局一覧取得
                
                List<ChannelInfo> channelInfoList;
                // The service list is fetched without checking the return code. Every channel goes
                // into the All list and, by its BroadcastTypes, into at most one per-wave list.
                LayerManager.GetInstance().IProgram.GetServiceList(out channelInfoList);

                // The All entry is a separate List built from the fetched channels, not the
                // fetched list object itself.
                List<ChannelInfo> allServiceList = new List<ChannelInfo>(channelInfoList);
                List<ChannelInfo> searchTrList = new List<ChannelInfo>();
                List<ChannelInfo> searchBsList = new List<ChannelInfo>();
                List<ChannelInfo> searchCsList = new List<ChannelInfo>();
                List<ChannelInfo> searchAdtvList = new List<ChannelInfo>();

                foreach (ChannelInfo info in channelInfoList)
                {
                    BroadcastTypes bt = info.BroadcastTypes;
                    switch (bt)
                    {
                        case BroadcastTypes.TR:
                            searchTrList.Add(info);
                            break;
                        // Channels of any type not named here appear only under "All".
                        case BroadcastTypes.BS:
                            searchBsList.Add(info);
                            break;
                        case BroadcastTypes.CS:
                            searchCsList.Add(info);
                            break;
                        case BroadcastTypes.ADTV:
                            searchAdtvList.Add(info);
                            break;
                    }
                }

                // All five keys are added even when the wave list offers only TR, so a lookup by
                // any BroadcastType value finds a list, possibly an empty one.
                m_broadcastServiceList.Add(CommonSearchCondition.BroadcastType.All, allServiceList);
                m_broadcastServiceList.Add(CommonSearchCondition.BroadcastType.TR, searchTrList);
                m_broadcastServiceList.Add(CommonSearchCondition.BroadcastType.BS, searchBsList);
                m_broadcastServiceList.Add(CommonSearchCondition.BroadcastType.CS, searchCsList);
                m_broadcastServiceList.Add(CommonSearchCondition.BroadcastType.ADTV, searchAdtvList);

                #endregion 放送波、放送局一覧取得

                #region ジャンル一覧取得

                string[] strGenreList = null;
                string[][] strSubGenreList = null;
                // The genre names and sub-genre arrays are parallel: position i of the sub-genre
                // array belongs to genre i, which is why the loop passes a running index.
                LayerManager.GetInstance().IProgram.GetGenreList(out strGenreList, out strSubGenreList);

                // The "all" label is placed first, so SDK genre i sits at position i + 1; for
                // example, the first SDK genre is at index 1.
                m_genreList.Add(m_strAll);
                byte index = 0;
                foreach (string genre in strGenreList)
                {
                    m_genreList.Add(genre);
                    // The sub-genre map is keyed by genre name, so genre names must be distinct
                    // for Dictionary.Add to succeed.
                    CreateSubGenreList(strSubGenreList, genre, index);
                    ++index;
                }

                #endregion ジャンル一覧取得

                #region リスト追加

                // 時間帯リスト追加
                this.m_timeZoneList.Add(CommonSearchCondition.TimeZone.All);
                // After All, six time bands follow in day order. CheckTimeZoneCondition defines
                // which start hours each band accepts.
                this.m_timeZoneList.Add(CommonSearchCondition.TimeZone.Earlymorning);
                this.m_timeZoneList.Add(CommonSearchCondition.TimeZone.Morning);
                this.m_timeZoneList.Add(CommonSearchCondition.TimeZone.Noon);
                this.m_timeZoneList.Add(CommonSearchCondition.TimeZone.Evening);
                this.m_timeZoneList.Add(CommonSearchCondition.TimeZone.Night);
                this.m_timeZoneList.Add(CommonSearchCondition.TimeZone.Midnight);

                #endregion リスト追加
            }
        }

        /// <summary>
        /// 曜日を変換する
        /// </summary>
        /// <param name="dayOfWeek">変換対象の曜日</param>
        /// <returns>変換した曜日</returns>
        protected CommonSearchCondition.WeekDay ConvertToWeekDay(DayOfWeek dayOfWeek)
        {
            // Each of the seven DayOfWeek values maps to its WeekDay counterpart. Any other value
            // cast to DayOfWeek falls through to WeekDay.All.
            switch (dayOfWeek)
            {
                case DayOfWeek.Sunday:
                    return CommonSearchCondition.WeekDay.Sunday;
                case DayOfWeek.Monday:
                    return CommonSearchCondition.WeekDay.Monday;
                case DayOfWeek.Tuesday:
                    return CommonSearchCondition.WeekDay.Tuesday;
                case DayOfWeek.Wednesday:
                    return CommonSearchCondition.WeekDay.Wednesday;
                case DayOfWeek.Thursday:
                    return CommonSearchCondition.WeekDay.Thursday;
                case DayOfWeek.Friday:
                    return CommonSearchCondition.WeekDay.Friday;
                case DayOfWeek.Saturday:
                    return CommonSearchCondition.WeekDay.Saturday;
                default:
                    return CommonSearchCondition.WeekDay.All;
            }
        }

        /// <summary>
        /// 検索条件に該当するか確認する
        /// </summary>
        /// <param name="content">抽出対象の番組情報</param>
        /// <param name="searchCondition">検索条件</param>
        /// <returns>該当すればTrue</returns>
        protected virtual bool CheckContentinSearchCondition(ContentMetadata content, CommonSearchCondition searchCondition)
        {
            // The base filter accepts every content whatever the condition holds.
            return true;
        }

        /// <summary>
        /// 検索条件にまとめる
        /// </summary>
        /// <param name="searchCondition">検索条件</param>
        /// <returns>SearchItemのコレクション</returns>
        protected Collection<SearchItem> CreateSearchItemCollection(CommonSearchCondition searchCondition)
        {
            // Items are added in a fixed order: keywords, genre, wave, station ID and name, then
            // tunerless. Every item here uses SearchLogic.And. A condition with no keywords, genre
            // code 255, wave All, service ID 0 or 65535 and tunerless off yields an empty
            // collection.
            Collection<SearchItem> searchItemCollection = new Collection<SearchItem>();

            SearchItem searchItem = new SearchItem();
            // A null or empty keyword list adds nothing; empty strings inside the list are skipped
            // later.
            if (searchCondition.KeyWords != null && searchCondition.KeyWords.Count > 0)
            {
                Collection<SearchItem> keywordSearItmeCollection
                    = GetSearchItemforKeyWord(searchCondition.KeyWords);

                foreach (SearchItem item in keywordSearItmeCollection)
                {
                    searchItemCollection.Add(item);
                }
            }

            // Genre code 255 means no genre filter. GetSearchItemforGenre would return null for
            // it, so this check keeps a null out of the collection.
            if (searchCondition.Genre.GenreCode != 255)
            {
                searchItem = GetSearchItemforGenre(searchCondition.Genre);
                searchItemCollection.Add(searchItem);
            }

            // Wave All yields null, so no wave item is added.
            searchItem = GetSearchItemforBroadcastType(searchCondition.Broadcasttype);

            if (searchItem != null)
            {
                searchItemCollection.Add(searchItem);
            }

            Collection<SearchItem> broadCastStationSearchItemCollection = new Collection<SearchItem>();
            // This returns null when the station's ServiceId is 0 or 65535. Otherwise it returns
            // two items, an ID equality and a name Like, both joined with And.
            broadCastStationSearchItemCollection
                = GetSearchItemforBroadcastStation(searchCondition.BroadcastStaionEx);

            if (broadCastStationSearchItemCollection != null)
            {
                foreach (SearchItem item in broadCastStationSearchItemCollection)
                {
                    searchItemCollection.Add(item);
                }
            }

            // The IsDetachable == true item is added only when the flag is set. With the flag off,
            // no IsDetachable constraint is added at all.
            if (searchCondition.IsAvailableInTunerlessMode)
            {
                searchItem = GetSearchItemforTunerless();
                searchItemCollection.Add(searchItem);
            }

            return searchItemCollection;
        }

        /// <summary>
        /// 登録検索条件（新規）
        /// </summary>
        /// <param name="key">キー名</param>
        /// <param name="searchCondition">検索条件</param>
        /// <param name="registeredSearchConditions">登録検索条件</param>
        /// <param name="type">検索種別</param>
        /// <returns>エラーコード</returns>
        protected int RegistSearchCondition(string key, CommonSearchCondition searchCondition, SortedDictionary<uint, KeyValuePair<string, CommonSearchCondition>> registeredSearchConditions, SearchType  type)
        {
            // Worked example with 20 entries stored: a new name keeps count at 20, so NotRegistYet
            // is returned. An existing name drops count to 19, passes the check and overwrites its
            // own slot.
            int maxCount = REGIST_CONDITION_MAX_COUNT;

            // 登録済みデータ数を取得
            int count = registeredSearchConditions.Count;

            uint index;
            // The lookup goes through IsRegisteredCondition, which scans
            // RegisteredSearchConditions rather than the registeredSearchConditions argument. Both
            // must refer to the same store for the count and the slot to line up.
            if (IsRegisteredCondition(key, out index))
            {
                // 上書き登録の場合は登録済みデータ数から除く
                --count;
            }

            // すでに最大数登録済みなら未登録エラーを返す
            if (count >= maxCount)
            {
                return ErrorCode.NotRegistYet;
            }

            // A found slot means an overwrite. The condition keeps its slot and, when NewKey is
            // set, the entry is stored under NewKey instead of key.
            if (index != uint.MaxValue)
            {
                // 登録キーを更新する
                if (!string.IsNullOrEmpty(searchCondition.NewKey))
                {
                    key = searchCondition.NewKey;
                }
            }
            else
            {
                // A new entry takes one past the highest slot, not the first gap. Slots {0, 1, 4}
                // give 5, and an empty store gives 0.
                index = (uint)(registeredSearchConditions.Count > 0 ? registeredSearchConditions.Select(i => i.Key).Max() + 1 : 0);
            }

            // 検索条件を登録する
            registeredSearchConditions[index] = new KeyValuePair<string, CommonSearchCondition>(key, searchCondition);
            // The full store is rewritten to the DB after each change, not just the entry that
            // changed.
            SetSearchContentsConditionstoDB(registeredSearchConditions, type);

            return ErrorCode.ERR_SUCCESS;
        }

        /// <summary>
        /// 登録検索条件取得
        /// </summary>
        /// <param name="key">キー名</param>
        /// <param name="registeredSearchConditions">登録検索条件</param>
        /// <returns>検索条件</returns>
        protected CommonSearchCondition GetRegisteredSearchCondition(string key, SortedDictionary<uint, KeyValuePair<string, CommonSearchCondition>> registeredSearchConditions)
        {
            // A null or empty store returns null, unlike the public virtual overload, which
            // returns a new empty condition.
            if (registeredSearchConditions == null || registeredSearchConditions.Count == 0)
            {
                return null;
            }

            uint index;
            if (!IsRegisteredCondition(key, out index))
            {
                return null;
            }

            // This returns the stored CommonSearchCondition instance itself, a reference type, so
            // any edits by the caller change the in-memory saved entry.
            return registeredSearchConditions[index].Value;
        }

        /// <summary>
        /// 登録検索条件削除
        /// </summary>
        /// <param name="key">キー名</param>
        /// <param name="registeredSearchConditions">登録検索条件</param>
        /// <param name="type">検索種別</param>
        /// <returns>エラーコード</returns>
        protected virtual int DeleteRegisteredSearchCondition(string key, SortedDictionary<uint, KeyValuePair<string, CommonSearchCondition>> registeredSearchConditions, SearchType  type)
        {
            // The same failure code, 1, is returned both for an empty store and for an unknown
            // name.
            if (registeredSearchConditions == null || registeredSearchConditions.Count == 0)
            {
                return 1;
            }

            uint index;
            if (!IsRegisteredCondition(key, out index))
            {
                return 1;
            }

            // 検索条件リストから削除する
            if (registeredSearchConditions.Remove(index))
            {
                // The DB is rewritten only when Remove actually found the slot; once the name was
                // found, success is returned either way.
                SetSearchContentsConditionstoDB(registeredSearchConditions, type);
            }

            return ErrorCode.ERR_SUCCESS;
        }

        /// <summary>
        /// 番組化前情報の時間帯条件をチェック
        /// </summary>
        /// <param name="content">検索対象の番組データ</param>
        /// <param name="timezone">時間帯</param>
        /// <returns>該当すればTrue</returns>
        protected virtual bool CheckTimeZoneCondition(ContentMetadata content, CommonSearchCondition.TimeZone timezone)
        {
            // Only the start hour of RecordStartTime is tested. Neighbouring bands share boundary
            // hours, so one start can match two bands: 10:30 matches Morning and Noon, 03:15
            // matches Earlymorning and Midnight, and 22:00 matches Night and Midnight.
            switch (timezone)
            {
                case CommonSearchCondition.TimeZone.All:
                    return true;
                case CommonSearchCondition.TimeZone.Earlymorning:
                    // Early morning accepts start hours 3 through 5.
                    switch (content.RecordStartTime.Hour)
                    {
                        case 3:
                        case 4:
                        case 5:
                            return true;
                        default:
                            return false;
                    }
                case CommonSearchCondition.TimeZone.Morning:
                    // Morning accepts start hours 5 through 10, overlapping early morning at 5 and
                    // noon at 10.
                    switch (content.RecordStartTime.Hour)
                    {
                        case 5:
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                        case 10:
                            return true;
                        default:
                            return false;
                    }
                case CommonSearchCondition.TimeZone.Noon:
                    // Noon accepts start hours 10 through 15.
                    switch (content.RecordStartTime.Hour)
                    {
                        case 10:
                        case 11:
                        case 12:
                        case 13:
                        case 14:
                        case 15:
                            return true;
                        default:
                            return false;
                    }
                case CommonSearchCondition.TimeZone.Evening:
                    // Evening accepts start hours 15 through 18.
                    switch (content.RecordStartTime.Hour)
                    {
                        case 15:
                        case 16:
                        case 17:
                        case 18:
                            return true;
                        default:
                            return false;
                    }
                case CommonSearchCondition.TimeZone.Night:
                    // Night accepts start hours 18 through 22.
                    switch (content.RecordStartTime.Hour)
                    {
                        case 18:
                        case 19:
                        case 20:
                        case 21:
                        case 22:
                            return true;
                        default:
                            return false;
                    }
                case CommonSearchCondition.TimeZone.Midnight:
                    // Midnight wraps past 0: hours 22, 23 and 0 through 3 match.
                    switch (content.RecordStartTime.Hour)
                    {
                        case 0:
                        case 1:
                        case 2:
                        case 3:
                        case 22:
                        case 23:
                            return true;
                        default:
                            return false;
                    }
            }

            // Reached only for a TimeZone value with no case above, and such a value matches
            // nothing.
            return false;
        }

        /// <summary>
        /// 検索条件をDBに設定する
        /// </summary>
        /// <param name="searchContentsConditions">検索条件</param>
        /// <param name="type">検索種別</param>
        protected virtual void SetSearchContentsConditionstoDB(SortedDictionary<uint, KeyValuePair<string, CommonSearchCondition>> searchContentsConditions, SearchType type)
        {
            // The DB call takes an object array, and slot 0 carries the name-to-condition map.
            object[] value = new object[1];

            Record recid = Record.SearchContentsConditions;
            Dictionary<string, object> SearchContentsList = new Dictionary<string, object>();

            KeyValuePair<string, CommonSearchCondition> data;

            // SearchType selects the DB record, so the content, reservation and program lists keep
            // separate saved sets. Any value not listed keeps the SearchContentsConditions
            // default.
            switch (type)
            {
                case SearchType.ContentList:
                    recid = Record.SearchContentsConditions;
                    break;
                case SearchType.ReservationList:
                    recid = Record.SearchReservationConditions;
                    break;
                case SearchType.ProgramList:
                    recid = Record.SearchProgramConditions;
                    break;
            }

            // Entries are written by name only and the uint slots are dropped. Dictionary.Add
            // requires every name in the store to be unique.
            foreach (uint index in searchContentsConditions.Keys)
            {
                if (searchContentsConditions.TryGetValue(index, out data))
                {
                    AppTrace.Debug("DBSearch SetSearchContentsConditionstoDB : key = " + data.Key, "[VM:Search]");
                    AppTrace.Debug("DBSearch SetSearchContentsConditionstoDB : Broadcasttype = " + data.Value.Broadcasttype, "[VM:Search]");
                    AppTrace.Debug("DBSearch SetSearchContentsConditionstoDB : Timezone = " + data.Value.Timezone, "[VM:Search]");
                    AppTrace.Debug("DBSearch SetSearchContentsConditionstoDB : IsFreeCAmode = " + data.Value.IsFreeCAmode, "[VM:Search]");

                    object searchCondition = data.Value;
                    SearchContentsList.Add(data.Key, searchCondition);
                }
            }

            value[0] = SearchContentsList;

            // The whole map is handed to the DB manager under ViewModelSettingInfo, position 0,
            // and the record chosen above.
            DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, recid, value);
        }

        /// <summary>
        /// 検索条件をDBから取得する
        /// </summary>
        /// <param name="type">検索種別</param>
        /// <returns>検索条件</returns>
        protected virtual SortedDictionary<uint, KeyValuePair<string, CommonSearchCondition>> GetSearchContentsConditionsfromDB(SearchType type)
        {
            object[] value = new object[1];

            Record recid = Record.SearchContentsConditions;

            // This uses the same SearchType-to-record mapping as the writer, so a set saved for
            // one list type is read back only for that type.
            switch (type)
            {
                case SearchType.ContentList:
                    recid = Record.SearchContentsConditions;
                    break;
                case SearchType.ReservationList:
                    recid = Record.SearchReservationConditions;
                    break;
                case SearchType.ProgramList:
                    recid = Record.SearchProgramConditions;
                    break;
            }

            // value is passed by ref, and its slot 0 is read afterwards as the name-to-condition
            // map. A null there produces an empty result.
            DBManager.GetInstance().GetValue(DBInfo.ViewModelSettingInfo, 0, recid, ref value);

            // A non-null object of any other type in slot 0 makes this cast throw
            // InvalidCastException.
            Dictionary<string, object> SearchContentsList = (Dictionary<string, object>)value[0];

            SortedDictionary< uint,KeyValuePair<string, CommonSearchCondition>> SearchContentsConditions = new SortedDictionary<uint, KeyValuePair<string, CommonSearchCondition>>();

            if (SearchContentsList != null)
            {
                // Slots are renumbered from 0 in the map's enumeration order, so after a reload
                // they run 0 to n-1 even if they had gaps when saved; for example, slots {0, 3}
                // come back as {0, 1}.
                uint index = 0;

                foreach (string content in SearchContentsList.Keys)
                {
                    object obj = null;
                    SearchContentsList.TryGetValue(content, out obj);
                    CommonSearchCondition searchCondition = obj as CommonSearchCondition;

                    AppTrace.Debug("DBSearch GetSearchContentsConditionsfromDB : index = " + index.ToString(), "[VM:Search]");
                    AppTrace.Debug("DBSearch GetSearchContentsConditionsfromDB : key = " + content, "[VM:Search]");
                    AppTrace.Debug("DBSearch GetSearchContentsConditionsfromDB : Broadcasttype = " + searchCondition.Broadcasttype, "[VM:Search]");
                    AppTrace.Debug("DBSearch GetSearchContentsConditionsfromDB : Timezone = " + searchCondition.Timezone, "[VM:Search]");
                    AppTrace.Debug("DBSearch GetSearchContentsConditionsfromDB : IsFreeCAmode = " + searchCondition.IsFreeCAmode, "[VM:Search]");

                    SearchContentsConditions.Add(index++, new KeyValuePair<string, CommonSearchCondition>(content, searchCondition));
                }
            }

            return SearchContentsConditions;
        }

        #endregion DB関連
        #endregion パブリックメソッド

        #region プライベートメソッド

        #region メンバ初期化

        /// <summary>
        /// 細分リストを作成する
        /// </summary>
        private void CreateSubGenreList(string[][] strSubGenreList, string genreName, int index)
        {
            // Null inputs leave the sub-genre map unchanged.
            if (strSubGenreList == null || genreName == null) { return; }
            // Only positions 0 to 15 get a sub-genre list. Genres beyond the sixteenth still
            // appear in m_genreList but have no entry in m_subGenreList.
            if (index > 15) { return; }

            List<string> subGenreList = new List<string>();

            // Each sub-genre list starts with the same "all" label that heads the genre list, so
            // SDK sub-genre i sits at position i + 1.
            subGenreList.Add("すべて");
            foreach (string subGenre in strSubGenreList[index])
            {
                subGenreList.Add(subGenre);
            }

            m_subGenreList.Add(genreName, subGenreList);
        }

        #endregion メンバ初期化

        #region 検索条件作成

        /// <summary>
        /// キーワードからサーチアイテムリストを作成する
        /// </summary>
        /// <param name="keywords">キーワード一覧</param>
        /// <returns>SearchItemのコレクション</returns>
        private Collection<SearchItem> GetSearchItemforKeyWord(List<string> keywords)
        {
            // One item is built per non-empty keyword, in input order, each a Like or NotLike
            // condition joined with And.
            Collection<SearchItem> searchItemCollection = new Collection<SearchItem>();

            SearchItem searchItem;
            foreach (string keyword in keywords)
            {
                if (!string.IsNullOrEmpty(keyword))
                {
                    // A foreach iteration variable cannot be passed by ref, so a local copy
                    // receives the stripped text.
                    string tmpkeyword = keyword;
                    bool isExclusionKeyword = IsExclusionKeyword(ref tmpkeyword);
                    searchItem = GetKeywordSearchItem(tmpkeyword, isExclusionKeyword);
                    searchItemCollection.Add(searchItem);
                }
            }

            return searchItemCollection;
        }

        /// <summary>
        /// 除外キーワードかどうか
        /// </summary>
        /// <param name="keyword">チェック対象の文字列</param>
        /// <returns>除外キーワードならTrue</returns>
        private bool IsExclusionKeyword(ref string keyword)
        {
            // Only a leading dash counts. "-news" becomes "news" and returns true; "a-b" is left
            // as is and returns false; a lone "-" becomes an empty string and returns true.
            if (keyword.IndexOf(EXCLUSION) == 0)
            {
                keyword = keyword.Substring(1, keyword.Length - 1);
                return true;
            }

            return false;
        }

        /// <summary>
        /// キーワードからSearchItemを作成する
        /// </summary>
        /// <param name="keyword">キーワード</param>
        /// <param name="isExclusionKeyword">除外キーワードならTrue</param>
        /// <returns>SearchItem</returns>
        private SearchItem GetKeywordSearchItem(string keyword, bool isExclusionKeyword)
        {
            SearchItem searchItem = new SearchItem();

            // AnyはOR検索 AllはAND検索
            // 常にAND検索
            searchItem.SearchLogic = SearchLogic.And;
            searchItem.SearchKey = SearchKey.Keyword;

            if (isExclusionKeyword)
            {
                // 除外
                searchItem.ConditionType = ConditionType.NotLike;
            }
            else
            {
                // 包含
                searchItem.ConditionType = ConditionType.Like;
            }

            searchItem.Value = keyword;
            // Both the width and case flags are set on every keyword item, for included and
            // excluded keywords alike.
            searchItem.LikeCompareFlags = (LikeCompareFlags.IgnoreWidth | LikeCompareFlags.IgnoreCase);

            return searchItem;
        }

        /// <summary>
        /// 半角文字列に変換する
        /// </summary>
        /// <param name="text">変換対象の文字列</param>
        /// <returns>変換した文字列</returns>
        private string ConvertToNarrowString(string text)
        {
            // 半角に変換
            string convStr = text;
            try
            {
                // If StrConv throws, the error is traced and the input text is returned unchanged.
                convStr = Microsoft.VisualBasic.Strings.StrConv(text, Microsoft.VisualBasic.VbStrConv.Narrow);
            }
            catch (Exception exception)
            {
                AppTrace.Error("ConvertToNarow:" + exception.Message, "[VM:Search]");
            }

            return convStr;
        }

        /// <summary>
        /// 全角文字列に変換する
        /// </summary>
        /// <param name="text">変換対象の文字列</param>
        /// <returns>変換した文字列</returns>
        private string ConvertToWideString(string text)
        {
            // 全角に変換する
            string convStr = text;
            try
            {
                // The same fallback as the narrow conversion applies: on an exception the original
                // text comes back.
                convStr = Microsoft.VisualBasic.Strings.StrConv(text, Microsoft.VisualBasic.VbStrConv.Wide);
            }
            catch (Exception exception)
            {
                AppTrace.Error("ConvertToWide:" + exception.Message, "[VM:Search]");
            }

            return convStr;
        }

        /// <summary>
        /// 頭文字を大文字に変換する
        /// </summary>
        /// <param name="text">変換対象の文字列</param>
        /// <returns>変換した文字列</returns>
        private string ConvertProperCase(string text)
        {
            // 大文字に変換する
            string convStr = text;
            // Any exception from the proper-case conversion is traced, and the caller receives the
            // untouched input.
            try
            {
                // 半角か全角か指定できない
                convStr = Microsoft.VisualBasic.Strings.StrConv(text, Microsoft.VisualBasic.VbStrConv.ProperCase);
            }
            catch (Exception exception)
            {
                AppTrace.Error("ConvertProperCase : " + exception.Message, "[VM:Search]");
            }

            return convStr;
        }

        /// <summary>
        /// ジャンルからSearchItemを作成する
        /// </summary>
        /// <param name="genre">ジャンル</param>
        /// <returns>SearchItem</returns>
        private SearchItem GetSearchItemforGenre(Genre genre)
        {
            SearchItem searchItem = new SearchItem();

            // Genre code 255 returns null, so a caller must check before adding the item;
            // CreateSearchItemCollection does this.
            if (genre.GenreCode == 255)
            {
                return null;
            }

            // Sub-genre 255 filters on the genre byte alone; otherwise the value is a two-byte
            // array. Genre 3 with sub-genre 255 gives Value 3, and genre 3 with sub-genre 2 gives
            // {3, 2}.
            if (genre.SubGenreCode == 255)
            {
                searchItem.SearchKey = SearchKey.Genre;
                searchItem.ConditionType = ConditionType.Equal;
                searchItem.SearchLogic = SearchLogic.And;

                searchItem.Value = genre.GenreCode;
            }
            else
            {
                searchItem.SearchKey = SearchKey.Genre;
                searchItem.ConditionType = ConditionType.Equal;
                searchItem.SearchLogic = SearchLogic.And;

                byte[] Value = { genre.GenreCode, genre.SubGenreCode };
                searchItem.Value = Value;
            }

            return searchItem;
        }

        /// <summary>
        /// 放送波からSearchItemを作成する
        /// </summary>
        /// <param name="broadcastType">放送波</param>
        /// <returns>SearchItem</returns>
        private SearchItem GetSearchItemforBroadcastType(CommonSearchCondition.BroadcastType broadcastType)
        {
            SearchItem searchItem = new SearchItem();

            // Each concrete wave maps to the BroadcastTypes value of the same name, and All
            // returns null so no wave filter is applied.
            switch (broadcastType)
            {
                case CommonSearchCondition.BroadcastType.All:
                    return null;
                case CommonSearchCondition.BroadcastType.BS:
                    searchItem.Value = BroadcastTypes.BS;
                    break;
                case CommonSearchCondition.BroadcastType.CS:
                    searchItem.Value = BroadcastTypes.CS;
                    break;
                case CommonSearchCondition.BroadcastType.ADTV:
                    searchItem.Value = BroadcastTypes.ADTV;
                    break;
                case CommonSearchCondition.BroadcastType.TR:
                    searchItem.Value = BroadcastTypes.TR;
                    break;
            }

            // The key, condition and logic are set after the switch, so every concrete wave shares
            // them and only Value differs.
            searchItem.SearchKey = SearchKey.BroadcastType;
            searchItem.ConditionType = ConditionType.Equal;
            searchItem.SearchLogic = SearchLogic.And;

            return searchItem;
        }

        /// <summary>
        /// 放送局からSearchItemを作成する
        /// </summary>
        /// <param name="broadCastStation">放送局</param>
        /// <returns>SearchItemのコレクション</returns>
        private Collection<SearchItem> GetSearchItemforBroadcastStation(CommonSearchCondition.BroadCastStation broadCastStation)
        {
            // Service IDs 0 and 65535 produce no station items. The method then returns null
            // rather than an empty collection, and the caller checks for that.
            if (broadCastStation.ServiceId == 65535 || broadCastStation.ServiceId == 0)
            {
                return null;
            }

            Collection<SearchItem> SearchItemCollection = new Collection<SearchItem>();

            SearchItem serviceIdSearchItem = new SearchItem();
            serviceIdSearchItem.SearchKey = SearchKey.ServiceId;
            serviceIdSearchItem.ConditionType = ConditionType.Equal;
            serviceIdSearchItem.SearchLogic = SearchLogic.And;
            serviceIdSearchItem.Value = broadCastStation.ServiceId;

            // The name is matched with Like while the ID must be equal, and both items are joined
            // with And.
            SearchItem serviceNameSearchtem = new SearchItem();
            serviceNameSearchtem.SearchKey = SearchKey.ServiceName;
            serviceNameSearchtem.ConditionType = ConditionType.Like;
            serviceNameSearchtem.SearchLogic = SearchLogic.And;
            serviceNameSearchtem.Value = broadCastStation.ServiceName;

            SearchItemCollection.Add(serviceIdSearchItem);
            SearchItemCollection.Add(serviceNameSearchtem);

            return SearchItemCollection;
        }

        private SearchItem GetSearchItemforTunerless()
        {
            // The item requires IsDetachable to equal true; no variant matching false is built
            // here.
            SearchItem tunerlessSearchItem = new SearchItem();
            tunerlessSearchItem.SearchKey = SearchKey.IsDetachable;
            tunerlessSearchItem.ConditionType = ConditionType.Equal;
            tunerlessSearchItem.SearchLogic = SearchLogic.And;
            tunerlessSearchItem.Value = true;
            return tunerlessSearchItem;
        }
        #endregion 検索条件作成

        #endregion プライベートメソッド
    }
}
