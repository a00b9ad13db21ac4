/*
 * Drives the search panel of the reservation list and defines the item catalogue its selector
 * uses. SearchReservationListViewModel takes a CommonSearchCondition and asks the SDK for matching
 * reservations under the shared model lock. It converts them through the owning
 * ReservationListViewModel and may narrow them to duplicated reservations. It then filters each
 * item locally by time zone, duplication, reservation type and auto-record condition ID before
 * handing the list back to the owner for display. The last condition that ran is kept in
 * m_searchCondition, so later membership checks can rerun the same query.
 * SearchConditionListHelper encodes division, code and level into numeric item IDs, fills fixed
 * and genre items at construction and rebuilds user and auto-reservation items on request.
 */
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.DigitalTV;
using Ixtevik.DTV_X.Types;
using Ixtevik.Tracer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Diagnostics;
using Ixtevik.DTV_X.Config;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 予約リストを表示する時の検索画面のViewModel
    /// </summary>
    public class SearchReservationListViewModel : SearchCommonViewModel
    {
        /// <summary>
        /// The owner supplies the duplicate-search readiness flag, converts SDK reservation records
        /// into ContentMetadata, extracts duplicates and displays results; every search path calls
        /// into it.
        /// </summary>
        private ReservationListViewModel m_reservationListViewModel;

        /// <summary>
        /// メニュー登録された検索条件（予約リスト検索用）
        /// </summary>
        private SortedDictionary<uint, KeyValuePair<string, CommonSearchCondition>> m_registeredReservationSearchConditions;

        /// <summary>
        /// isDisposedプロパティ
        /// </summary>
        private Boolean isDisposed;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="reservationListViewModel"></param>
        public SearchReservationListViewModel(ReservationListViewModel reservationListViewModel)
        {
            // Only stores the owner; no SDK query or DB load happens until a search runs or
            // RegisteredSearchConditions is read.
            m_reservationListViewModel = reservationListViewModel;
        }

        /// <summary>
        /// Disposeの実装
        /// </summary>
        protected override void OnDispose(Boolean disposing)
        {
            // The base disposal runs on every call, before the guard; this class holds nothing of
            // its own to release, so the flag only records that disposal happened.
            base.OnDispose(disposing);
            if (isDisposed) { return; }

            isDisposed = true;
        }

        /// <summary>
        /// リスト表示データの取得
        /// </summary>
        /// <param name="searchCondition">検索条件</param>
        /// <returns>処理戻り値</returns>
        public override int GetSearchResult(CommonSearchCondition searchCondition)
        {
            AppTrace.Debug("Enter GetPresetSearchResult", "[VM:SearchReservation]");
            // Starts empty so a null condition still clears the display and sets the count to
            // zero, while m_searchCondition keeps its previous value.
            List<ContentMetadata> searchResultList = new List<ContentMetadata>();
            
            if (searchCondition != null)
            {
                // Any non-zero duplication setting makes the search wait until the owner reports
                // that its duplicate search has started.
                if (searchCondition.Duplicatedreservation != 0)
                {
                    Stopwatch stop = new Stopwatch();
                    stop.Start();
                    // 重複予約の場合は、結果を出力するまで待つ
                    while (m_reservationListViewModel.IsStartDuplicateSearch == false) { }
                    stop.Stop();

                    AppTrace.Debug("重複予約準備時間：" + stop.ElapsedMilliseconds + "[ms]", "[VM:SearchReservation]");

                }

                searchResultList = GetSearchReservationList(searchCondition);

                // Stored only after the query, so IsIncludedInSearchResult and
                // IsSearchConditionDuplicatedReservation work with the last condition that
                // actually ran.
                m_searchCondition = searchCondition;
            }

            // リストデータ出力  
            m_reservationListViewModel.ShowSearchResultList(searchResultList);

            // 該当件数更新
            SearchResultCount = searchResultList.Count;

            AppTrace.Debug("Exit GetPresetSearchResult", "[VM:SearchReservation]");
            // Always returns 0; an uninitialized SDK or a failed query shows up only as an empty
            // result list.
            return 0;
        }
        /// <summary>
        /// 指定したメタデータが該当の検索条件結果に含まれるかどうかを返す
        /// </summary>
        /// <param name="reservationMetadata">番組メタデータ</param>
        /// <returns>true: 含まれる / false : 含まれない</returns>
        public Boolean IsIncludedInSearchResult(ContentMetadata reservationMetadata)
        {
            // Before any search has run there is no condition to test against, so nothing counts
            // as included.
            if (m_searchCondition == null)
            {
                return false;
            }
            // Reruns the whole SDK query with the stored condition instead of testing the item
            // alone, so duplicate extraction and current SDK data are both reflected.
            return IsAgreeSearchCondition(reservationMetadata);
        }

        /// <summary>
        /// 現在の検索条件が重複予約の我通を返す
        /// </summary>
        /// <returns>true : 重複予約条件あり / false : なし</returns>
        public Boolean IsSearchConditionDuplicatedReservation()
        {
            // Needs a prior GetSearchResult with a non-null condition; while m_searchCondition is
            // null this dereference throws NullReferenceException.
            return (m_searchCondition.Duplicatedreservation == CommonSearchCondition.DuplicatedReservation.TRUE);
        }

        /// <summary>
        /// 検索条件を任意の名前で登録する
        /// </summary>
        /// <param name="key">登録したい検索条件の名称</param>
        /// <param name="searchCondition">任意の名前で登録したい検索条件</param>
        /// <returns>処理戻り値</returns>
        public override int RegistSearchCondition(string key, CommonSearchCondition searchCondition)
        {
            // Passes the lazily loaded reservation-list dictionary and SearchType.ReservationList,
            // so the entry is stored apart from other search types; the base return code is passed
            // back unchanged.
            int retValue = base.RegistSearchCondition(key, searchCondition, RegisteredSearchConditions, SearchType.ReservationList);
            PixResult.IsSuccess(retValue);

            return retValue;
        }

        /// <summary>
        /// 登録しておいた検索条件を取得する
        /// </summary>
        /// <param name="key">取り出したい検索条件の名称</param>
        /// <returns>検索条件</returns>
        public override CommonSearchCondition GetRegisteredSearchCondition(string key)
        {
            // Looks the key up in the same reservation-list dictionary, which is loaded from the
            // DB on first use.
            return base.GetRegisteredSearchCondition(key, RegisteredSearchConditions);
        }

        /// <summary>
        /// 登録した検索条件を削除する
        /// </summary>
        /// <param name="key">削除したい検索条件の名称</param>
        /// <returns>処理戻り値</returns>
        public override int DeleteRegisteredSearchCondition(string key)
        {
            // Calls the three-argument overload with the reservation-list dictionary and type,
            // matching the pair used for registration.
            int retValue = DeleteRegisteredSearchCondition(key, RegisteredSearchConditions, SearchType.ReservationList);
            PixResult.IsSuccess(retValue);

            return retValue;
        }

        /// <summary>
        /// 予約番組が検索条件内であるかの判定
        /// </summary>
        /// <param name="content">コンテンツ情報</param>
        /// <param name="searchCondition">検索条件</param>
        /// <returns>検索条件内か</returns>
        /// <remarks>
        /// true  :検索条件内である
        /// false :検索条件外である
        /// </remarks>
        protected override Boolean CheckContentinSearchCondition(ContentMetadata content, CommonSearchCondition searchCondition)
        {
            //-----------------------------------------------
            // 時間帯
            //-----------------------------------------------
            if (!CheckTimeZoneCondition(content, searchCondition.Timezone))
            {
                // The checks run in this order and stop at the first failure, so an item is kept
                // only when all four pass; the time-zone test is inherited, the other three follow
                // below.
                return false;
            }

            //-----------------------------------------------
            // 予約重複
            //-----------------------------------------------
            if (!CheckDuplicatedReservation(content, searchCondition.Duplicatedreservation))
            {
                return false;
            }

            //-----------------------------------------------
            // 予約種別
            //-----------------------------------------------
            if (!CheckReservationTypeCondition(content, searchCondition.Reservationtype))
            {
                return false;
            }

            //-----------------------------------------------
            // オートレコード予約条件ID
            //-----------------------------------------------
            if (!CheckAutoRsvIdCondition(content, searchCondition))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 指定した条件から予約リスト情報を取得する
        /// </summary>
        /// <param name="searchCondition">検索条件</param>
        /// <returns>条件にあった予約リスト</returns>
        private List<ContentMetadata> GetSearchReservationList(CommonSearchCondition searchCondition)
        {
            AppTrace.Debug("Enter : GetSearchReservationList", "[VM:Search]");

            List<ContentMetadata> cmList = new List<ContentMetadata>();

            // A null condition yields an empty list without any SDK call.
            if (searchCondition == null)
            {
                return cmList;
            }

            List<ContentMetadata> allReservationList = new List<ContentMetadata>();

            //-----------------------------------------------
            // SDKへの検索を依頼
            //-----------------------------------------------
            Collection<SearchItem> searchItemList = CreateSearchItemCollection(searchCondition);

            AppTrace.Debug("GetSearchReservationList_SDKに検索依頼開始", "[VM:Search]");

            // Filled through the out parameter; it is checked for null below as well as the return
            // code.
            List<ReservationInfoEx> reservationInfoExList = new List<ReservationInfoEx>();
            int rtn;

            // The SDK initialization check and the query share the model lock that the helper's
            // genre lookup also takes; returning early inside the block still releases the lock.
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("GetSearchReservationList : SDK isn't initialized", "[VM:Search]");
                    return cmList;
                }

                // Null is passed as the sort condition, so rows keep the order the SDK returns;
                // the same condition is checked again locally after conversion.
                rtn = LayerManager.GetInstance().IReserve.GetReservationList(
                    searchItemList,//検索条件
                    null,//ソート条件
                    out reservationInfoExList);
            }

            // A failed return code and a null list both give an empty result rather than an
            // exception.
            if (!PixResult.IsSuccess(rtn) || reservationInfoExList == null)
            {
                return cmList;
            }

            AppTrace.Debug("GetSearchReservationList_SDKに検索依頼終了 : 検索数 = " + reservationInfoExList.Count, "[VM:Search]");

            // The owner converts the SDK records into ContentMetadata; ToList gives the List the
            // duplicate extraction and loop below work on.
            allReservationList = m_reservationListViewModel.CreateContentMetadataList(reservationInfoExList).ToList();

            // 重複予約の場合
            if (searchCondition.Duplicatedreservation == CommonSearchCondition.DuplicatedReservation.TRUE)
            {
                // Only the TRUE setting narrows the list here, before the local filter;
                // CheckDuplicatedReservation then keeps just the items flagged
                // IsDuplicatedReservation.
                allReservationList = m_reservationListViewModel.ExtractDuplicatedReservationFromInputList(allReservationList);
            }

            //-----------------------------------------------
            // 検索内容と合致しているか調べる
            //-----------------------------------------------
            foreach (ContentMetadata cm in allReservationList)
            {
                // Every converted item is rechecked locally, and those passing all four checks are
                // returned in their existing order.
                if (CheckContentinSearchCondition(cm, searchCondition))
                {
                    cmList.Add(cm);
                }
            }
            return cmList;
        }

        /// <summary>
        /// 検索条件内であるかチェックする
        /// </summary>
        /// <param name="metadata">予約情報</param>
        /// <returns>検索条件に合致しているか</returns>
        private Boolean IsAgreeSearchCondition(ContentMetadata metadata)
        {
            Boolean retValue = false;
            if (m_searchCondition == null)
            {
                return retValue;
            }

            // Each call issues a fresh SDK query, so testing many items this way repeats the query
            // once per item.
            List<ContentMetadata> contentsMetadataList = GetSearchReservationList(m_searchCondition);

            foreach (ContentMetadata contentData in contentsMetadataList)
            {
                // Matches by ReservationId alone, so a different ContentMetadata instance for the
                // same reservation still counts as included.
                if (metadata.ReservationId == contentData.ReservationId)
                {
                    retValue = true;
                    break;
                }
            }

            return retValue;
        }

        /// <summary>
        /// 予約番組が検索条件の予約重複に入っているかどうかの判定
        /// </summary>
        /// <param name="content">コンテンツ情報</param>
        /// <param name="DuplicatedReservation">予約重複条件</param>
        /// <returns>予約重複条件内か</returns>
        /// <remarks>
        /// true  :検索条件内である
        /// false :検索条件外である
        /// </remarks>
        private Boolean CheckDuplicatedReservation(ContentMetadata content, CommonSearchCondition.DuplicatedReservation DuplicatedReservation)
        {
            // 予約重複
            switch (DuplicatedReservation)
            {
                // 指定なし
                case CommonSearchCondition.DuplicatedReservation.All:
                    // All accepts every item whatever its duplication flag.
                    return true;
                // 重複
                case CommonSearchCondition.DuplicatedReservation.TRUE:
                    if (content.IsDuplicatedReservation)
                    {
                        return true;
                    }
                    break;
                // 重複以外
                case CommonSearchCondition.DuplicatedReservation.FALSE:
                    if (!content.IsDuplicatedReservation)
                    {
                        return true;
                    }
                    break;
                default:
                    break;

            }
            // Reached by a failed TRUE or FALSE test and by any value other than the three listed,
            // so an unknown setting matches nothing.
            return false;
        }

        /// <summary>
        /// 予約番組が検索条件の予約種別に入っているかどうかの判定
        /// </summary>
        /// <param name="content">コンテンツ情報</param>
        /// <param name="recordType">予約種別条件</param>
        /// <returns>予約種別条件内か</returns>
        /// <remarks>
        /// true  :検索条件内である
        /// false :検索条件外である
        /// </remarks>
        private Boolean CheckReservationTypeCondition(ContentMetadata content, CommonSearchCondition.ReservationType recordType)
        {
            AppReservationType appReservationType = content.AppReservationType;

            switch (recordType)
            {
                // 指定しない
                case CommonSearchCondition.ReservationType.All:
                    return true;
                // カスタム予約
                case CommonSearchCondition.ReservationType.CUSTOM:
                    // CUSTOM covers both custom reservations and timer recordings; PROGRAM and
                    // AUTO each map to a single AppReservationType.
                    if (appReservationType == AppReservationType.CustomReservation
                     || appReservationType == AppReservationType.TimerRecord)
                    {
                        return true;
                    }
                    break;
                // 番組表予約
                case CommonSearchCondition.ReservationType.PROGRAM:
                    if (appReservationType == AppReservationType.ProgramRecord)
                    {
                        return true;
                    }
                    break;
                // おまかせ予約
                case CommonSearchCondition.ReservationType.AUTO:
                    if (appReservationType == AppReservationType.AutoRecord)
                    {
                        return true;
                    }
                    break;
                default:
                    break;
            }

            // A type that fails its case, or a setting outside the four listed, excludes the item.
            return false;
        }

        /// <summary>
        /// Narrows AUTO searches to one auto-record condition: any other type, or an AUTO search
        /// with ID 0, accepts every item, while AUTO with ID 5 keeps only items whose
        /// AutoRecordReserveConditionId is 5.
        /// </summary>
        private Boolean CheckAutoRsvIdCondition(ContentMetadata content, CommonSearchCondition condition)
        {
            if (condition.Reservationtype != CommonSearchCondition.ReservationType.AUTO
             || condition.AutoRecordReserveConditionId == 0)
            {
                return true;
            }

            return (content.AutoRecordReserveConditionId == condition.AutoRecordReserveConditionId);
        }

        /// <summary>
        /// Loads the reservation-list conditions from the DB on the first get and returns the same
        /// dictionary afterwards; nothing in this class resets it to null, so it is read from the
        /// DB only once.
        /// </summary>
        public override SortedDictionary<uint, KeyValuePair<string, CommonSearchCondition>> RegisteredSearchConditions
        {
            get
            {
                // 未取得状態なら検索条件取得
                if (m_registeredReservationSearchConditions == null)
                {
                    m_registeredReservationSearchConditions = GetSearchContentsConditionsfromDB(SearchType.ReservationList);
                }
                return m_registeredReservationSearchConditions;
            }
        }
    }

    /// <summary>
    /// 入力値の定義を定める
    /// </summary>
    public class SearchConditionListHelper
    {
        /// <summary>
        /// 分類ID中分類、大分類
        /// </summary>
        public class Division
        {
            /// <summary>
            /// 区切り線
            /// </summary>
            public const Byte Separator = 0;
            /// <summary>
            /// すべて
            /// </summary>
            public const Byte All = 1;
            /// <summary>
            /// 未視聴
            /// </summary>
            public const Byte BeforeWatch = 2;
            /// <summary>
            /// ジャンル
            /// </summary>
            public const Byte Genre = 3;
            /// <summary>
            /// 保護
            /// </summary>
            public const Byte Protected = 4;
            /// <summary>
            /// 中断
            /// </summary>
            public const Byte Partial = 5;
            /// <summary>
            /// 中止
            /// </summary>
            public const Byte Fail = 6;
            /// <summary>
            /// 指定なし
            /// </summary>
            public const Byte NotSelect = 7;
            /// <summary>
            /// 重複
            /// </summary>
            public const Byte Duplication = 8;
            /// <summary>
            /// カスタム予約
            /// </summary>
            public const Byte CustomReservation = 9;
            /// <summary>
            /// 番組表予約
            /// </summary>
            public const Byte ProgramReservation = 10;
            /// <summary>
            /// 詳細検索
            /// </summary>
            public const Byte DetailSearch = 11;
            /// <summary>
            /// ユーザ検索条件
            /// </summary>
            public const Byte UserCustom = 12;
            /// <summary>
            /// パソコン持ち出し再生可能
            /// </summary>
            public const Byte Tunerless = 13;
            /// <summary>
            /// おまかせ予約
            /// </summary>
            public const Byte AutoRsv = 14;
            /// <summary>
            /// おまかせ予約条件
            /// </summary>
            public const Byte AutoRsvCondition = 15;
            /// <summary>
            /// 詳細検索/おまかせ予約
            /// </summary>
            public const Byte DetailSearchAutoRsv = 16;
        }

        /// <summary>
        /// 検索条件
        /// </summary>
        public class ConditionItem
        {
            /// <summary>
            /// Read-only accessors; a constructor fixes every value, so an item never changes after
            /// creation.
            /// </summary>
            public Byte Division { get { return m_division; } }
            public Byte Code { get { return m_code; } }
            public string Name { get { return m_name; } }
            public Boolean CanSelect { get { return m_canSelect; } }
            public Byte Level { get { return m_level; } }
            public ushort Id { get { return m_Id; } }
            public Boolean IsAutoReserved { get { return m_isAutoReserved; } }

            private Byte m_division;
            private Byte m_code;
            private string m_name;
            private Boolean m_canSelect;
            private Byte m_level;
            private ushort m_Id;
            private Boolean m_isAutoReserved;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="division">大分類</param>
            /// <param name="code">中分類</param>
            /// <param name="level">小分類</param>
            /// <param name="name">項目名</param>
            /// <param name="canSelect">選択可能フラグ</param>
            public ConditionItem(Byte division, Byte code, Byte level, string name, Boolean canSelect)
            {
                m_division = division;
                m_code = code;
                m_name = name;
                m_canSelect = canSelect;
                m_level = level;
                // Same encoding as MakeId, so Id matches the key under which the helper stores the
                // item; division 3, code 2, level 1 gives "3021", that is Id 3021.
                m_Id = ushort.Parse(string.Format("{0:D1}{1:D2}{2:D1}", division, code, level));
                // Items from this overload are never marked as auto-reserved.
                m_isAutoReserved = false;
            }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="division">大分類</param>
            /// <param name="code">中分類</param>
            /// <param name="level">小分類</param>
            /// <param name="name">項目名</param>
            /// <param name="canSelect">選択可能フラグ</param>
            public ConditionItem(Byte division, Byte code, Byte level, string name, Boolean canSelect, Boolean autoReserved)
            {
                m_division = division;
                m_code = code;
                m_name = name;
                m_canSelect = canSelect;
                m_level = level;
                m_Id = ushort.Parse(string.Format("{0:D1}{1:D2}{2:D1}", division, code, level));
                // Only this overload lets the caller set IsAutoReserved.
                m_isAutoReserved = autoReserved;
            }
        }

        /// <summary>
        /// 固定検索項目
        /// </summary>
        protected Dictionary<ushort, ConditionItem> m_defaultItems = new Dictionary<ushort, ConditionItem>();
        /// <summary>
        /// ジャンル
        /// </summary>
        protected Dictionary<ushort, ConditionItem> m_genreItems = new Dictionary<ushort, ConditionItem>();
        /// <summary>
        /// ユーザ登録条件
        /// </summary>
        protected Dictionary<ushort, ConditionItem> m_usercustomItems = new Dictionary<ushort, ConditionItem>();
        /// <summary>
        /// おまかせ予約条件
        /// </summary>
        protected Dictionary<ushort, ConditionItem> m_autoRsvItems = new Dictionary<ushort, ConditionItem>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SearchConditionListHelper()
        {
            // Fifteen fixed items are added before the SDK check, so they exist even when the
            // constructor returns early. Dictionary.Add throws on a repeated key, so each division
            // may appear only once; UserCustom and AutoRsvCondition get no fixed entry.
            m_defaultItems.Add(MakeId(Division.Genre, 0, 0), new ConditionItem(Division.Genre, 0, 0, "ジャンル", false));
            m_defaultItems.Add(MakeId(Division.All, 0, 0), new ConditionItem(Division.All, 0, 0, "すべて", true));
            m_defaultItems.Add(MakeId(Division.BeforeWatch, 0, 0), new ConditionItem(Division.BeforeWatch, 0, 0, "未視聴", true));
            m_defaultItems.Add(MakeId(Division.Protected, 0, 0), new ConditionItem(Division.Protected, 0, 0, "保護", true));
            m_defaultItems.Add(MakeId(Division.Partial, 0, 0), new ConditionItem(Division.Partial, 0, 0, "中断", true));
            m_defaultItems.Add(MakeId(Division.Fail, 0, 0), new ConditionItem(Division.Fail, 0, 0, "中止", true));
            m_defaultItems.Add(MakeId(Division.NotSelect, 0, 0), new ConditionItem(Division.NotSelect, 0, 0, "指定なし", true));
            m_defaultItems.Add(MakeId(Division.Duplication, 0, 0), new ConditionItem(Division.Duplication, 0, 0, "重複", true));
            m_defaultItems.Add(MakeId(Division.Separator, 0, 0), new ConditionItem(Division.Separator, 0, 0, "--------", false));
            m_defaultItems.Add(MakeId(Division.CustomReservation, 0, 0), new ConditionItem(Division.CustomReservation, 0, 0, "カスタム予約", true));
            m_defaultItems.Add(MakeId(Division.ProgramReservation, 0, 0), new ConditionItem(Division.ProgramReservation, 0, 0, "番組表予約", true));
            m_defaultItems.Add(MakeId(Division.DetailSearch, 0, 0), new ConditionItem(Division.DetailSearch, 0, 0, "詳細検索", true));
            m_defaultItems.Add(MakeId(Division.Tunerless, 0, 0), new ConditionItem(Division.Tunerless, 0, 0, "パソコン持ち出し再生可", true));
            m_defaultItems.Add(MakeId(Division.AutoRsv, 0, 0), new ConditionItem(Division.AutoRsv, 0, 0, "おまかせ予約", true));
            m_defaultItems.Add(MakeId(Division.DetailSearchAutoRsv, 0, 0), new ConditionItem(Division.DetailSearchAutoRsv, 0, 0, "詳細検索/おまかせ予約", true));

            // Genre items use division Genre, code equal to the position in the SDK genre array
            // and level 1, which keeps their IDs apart from the Genre header at level 0.
            byte def = Division.Genre;
            byte major = 0;
            byte minor = 1;

            string[] genres = null;
            string[][] Itemnames = null;

            int rtn = 0;

            // If the SDK is not initialized, the constructor ends here and the helper has only the
            // fixed items, with no genres.
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("SearchConditionListHelper:SDK isn't initialized", "[VM:SearchConditionListHelper]");
                    return;
                }
                rtn = LayerManager.GetInstance().IProgram.GetGenreList(
                out genres, out Itemnames);
            }
            // A failed call or a null array leaves m_genreItems empty.
            if (PixResult.IsSuccess(rtn) && genres != null)
            {
                ushort id;

                foreach (string genre in genres)
                {
                    if (!string.IsNullOrEmpty(genre))
                    {
                        id = MakeId(def, major, minor);
                        m_genreItems.Add(id, new ConditionItem(def, major, minor, genre, true));
                    }
                    // The code number advances for empty names too, so each genre's code stays its
                    // array index; names "A", "", "C" give IDs 3001 and 3021.
                    major++;
                }
            }
        }

        /// <summary>
        /// ID作成
        /// </summary>
        /// <param name="division">大分類</param>
        /// <param name="code">中分類</param>
        /// <param name="level">小分類</param>
        /// <returns>ID</returns>
        public ushort MakeId(byte division, byte code, byte level)
        {
            // Writes the division as is, the code with at least two digits and the level as is,
            // then parses the joined text: division 14, code 0, level 0 gives "14000", that is
            // 14000. Wider codes add digits, and ushort.Parse throws OverflowException above
            // 65535, as division 15 with code 100 gives "151000".
            return ushort.Parse(string.Format("{0:D1}{1:D2}{2:D1}", division, code, level));
        }

        /// <summary>
        /// 対応する検索項目データ取得
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns>検索項目データ</returns>
        public ConditionItem GetItemAt(ushort id)
        {
            // Searches fixed, genre, user and auto-reservation items in that order and returns the
            // first match, or null when no dictionary holds the ID.
            if (m_defaultItems.ContainsKey(id))
            {
                return m_defaultItems[id];
            }
            else if (m_genreItems.ContainsKey(id))
            {
                return m_genreItems[id];
            }
            else if (m_usercustomItems.ContainsKey(id))
            {
                return m_usercustomItems[id];
            }
            else if (m_autoRsvItems.ContainsKey(id))
            {
                return m_autoRsvItems[id];
            }
            return null;
        }

        /// <summary>
        /// 対応する検索項目データ取得
        /// </summary>
        /// <param name="division">大分類</param>
        /// <param name="code">中分類</param>
        /// <param name="level">小分類</param>
        /// <returns>検索項目データ</returns>
        public ConditionItem GetItemAt(byte division,
                                                byte code,
                                                byte level)
        {
            // Builds the ID with MakeId, so the same digit layout and overflow rule apply.
            return GetItemAt(MakeId(division, code, level));
        }

        /// <summary>
        /// 表示リスト(Divison=1 & Code=0 & Level=0の要素はConditionSelectionの表示対象としてユーザカスタマイズ可能です)
        /// </summary>
        public virtual List<ConditionItem> DisplayList
        {
            get
            {
                // The base shows nothing; SearchReservationListHelper overrides this with the
                // reservation-list layout.
                return new List<ConditionItem>();
            }
        }

        /// <summary>
        /// ユーザカスタム条件，および番組カスタム登録を更新する
        /// </summary>
        /// <param name="registeredSearchConditions">登録済み検索条件</param>
        public void CreateUserCustomItemsList(Dictionary<string, CommonSearchCondition> registeredSearchConditions)
        {
            // Cleared first, so a null or empty input leaves no earlier user items behind.
            m_usercustomItems.Clear();

            // ユーザカスタム条件
            if (registeredSearchConditions == null || registeredSearchConditions.Count == 0)
            {
                return;
            }

            var minor = (byte)0;

            foreach (var key in registeredSearchConditions.Keys)
            {
                // 未選択条件以外
                if (key == CommonSearchCondition.NotSelectedKey)
                {
                    // The not-selected entry is skipped without using a code number, so codes stay
                    // consecutive; keys X, the not-selected key and Y give IDs 12000 and 12010.
                    continue;
                }
                // 番組カスタム条件
                m_usercustomItems.Add(
                    MakeId(Division.UserCustom, minor, 0),
                    new ConditionItem(Division.UserCustom, minor, 0, key, true));

                // A kept key reaching code 100 would produce "121000", past the ushort range, so
                // MakeId throws OverflowException.
                minor++;
            }
        }

        /// <summary>
        /// オートレコード予約条件リストを更新する
        /// </summary>
        /// <param name="autoRecordReserveConditions">オートレコード予約条件</param>
        public void CreateAutoRsvConditionItemsList(List<AutoRecordReserveCondition> autoRecordReserveConditions)
        {
            // Cleared first, so a null or empty input leaves the auto-reservation items empty.
            m_autoRsvItems.Clear();

            if (autoRecordReserveConditions == null || autoRecordReserveConditions.Count == 0)
            {
                return;
            }

            byte minor = 0;

            foreach (var autoRsvCondition in autoRecordReserveConditions)
            {
                // Each condition gets division AutoRsvCondition, its list position as code and
                // level 0, giving 15000, 15010, 15020 and so on, and is labelled with its
                // SearchConditionName; position 100 would give "151000" and MakeId throws
                // OverflowException.
                m_autoRsvItems.Add(
                    MakeId(Division.AutoRsvCondition, minor, 0),
                    new ConditionItem(Division.AutoRsvCondition, minor, 0, autoRsvCondition.SearchConditionName, true));
                minor++;
            }
        }

    }
}
