using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.DB;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.Tracer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RecordInfo = Ixtevik.DTV_X.Model.RecordInfo;

namespace Ixtevik.STVXContentsManageApp.ViewModel
{
    /// <summary>
    /// 録画番組の検索 (検索条件の選択肢、登録済み検索条件、モデルへの検索依頼)
    /// 本体の録画番組検索 (SearchContentsListViewModel) と同じ条件、同じ保存先を使う
    /// </summary>
    public class ContentsSearchManager
    {
        private const string CATEGORY = "[CMA:Search]";
        private const string STRING_ALL = "すべて";

        /// <summary>
        /// 登録できる検索条件の数
        /// </summary>
        private const int REGIST_CONDITION_MAX_COUNT = 20;

        /// <summary>
        /// 先頭に付けると除外キーワード
        /// </summary>
        private const string EXCLUSION = "-";

        private readonly object m_sync = new object();

        public ContentsSearchManager()
        {
            RegistedSearchConditions = LoadSearchConditions();
            ClearSearchConditions();
        }

        #region プロパティ

        /// <summary>
        /// 登録済み検索条件 (名前と条件、登録順)
        /// </summary>
        public List<KeyValuePair<string, CommonSearchCondition>> RegistedSearchConditions { get; private set; }

        public List<CommonSearchCondition.BroadcastType> BroadcastingSearchList { get; private set; }

        /// <summary>
        /// 放送種別ごとのアクティブな放送局
        /// </summary>
        public Dictionary<CommonSearchCondition.BroadcastType, List<CommonSearchCondition.BroadCastStation>> BroadcastServiceList { get; private set; }

        /// <summary>
        /// 放送種別ごとの非アクティブな放送局 (ラジオを除く)
        /// </summary>
        public Dictionary<CommonSearchCondition.BroadcastType, List<CommonSearchCondition.BroadCastStation>> BroadcastServiceList_InActive { get; private set; }

        /// <summary>
        /// ジャンル名 (先頭は「すべて」、SDK のジャンル n は n + 1 番目)
        /// </summary>
        public List<string> GenreList { get; private set; }

        /// <summary>
        /// ジャンル名ごとのサブジャンル名 (先頭は「すべて」)
        /// </summary>
        public Dictionary<string, List<string>> SubGenreList { get; private set; }

        public List<CommonSearchCondition.IsWatchingType> WatchingTypeList { get; private set; }

        public List<CommonSearchCondition.IsProtectedType> ProtectedTypeList { get; private set; }

        public List<CommonSearchCondition.RecordResultType> RecResultTypeList { get; private set; }

        #endregion

        #region 検索条件の選択肢

        /// <summary>
        /// 検索条件の選択肢を SDK から取り直す
        /// </summary>
        public void SetSearchConditions()
        {
            lock (m_sync)
            {
                ClearSearchConditions();

                WatchingTypeList.AddRange(new[] { CommonSearchCondition.IsWatchingType.All, CommonSearchCondition.IsWatchingType.BeforeWatch, CommonSearchCondition.IsWatchingType.AfterWatch });
                ProtectedTypeList.AddRange(new[] { CommonSearchCondition.IsProtectedType.All, CommonSearchCondition.IsProtectedType.NotProtected, CommonSearchCondition.IsProtectedType.Protected });
                RecResultTypeList.AddRange(new[] { CommonSearchCondition.RecordResultType.All, CommonSearchCondition.RecordResultType.Success, CommonSearchCondition.RecordResultType.Partial, CommonSearchCondition.RecordResultType.Fail });

                LayerManager layerManager = LayerManager.GetInstance();
                if (!layerManager.IsSdkInitialized)
                {
                    AppTrace.Debug("SetSearchConditions : SDK isn't initialized", CATEGORY);
                    return;
                }

                // 地上波だけのボードでは「すべて」も出さない
                if (layerManager.IsSupportBS())
                {
                    BroadcastingSearchList.AddRange(new[] { CommonSearchCondition.BroadcastType.All, CommonSearchCondition.BroadcastType.TR, CommonSearchCondition.BroadcastType.BS, CommonSearchCondition.BroadcastType.CS });
                    if (layerManager.IsSupportADTV())
                    {
                        BroadcastingSearchList.Add(CommonSearchCondition.BroadcastType.ADTV);
                    }
                }
                else
                {
                    BroadcastingSearchList.Add(CommonSearchCondition.BroadcastType.TR);
                }

                List<ChannelInfo> channels;
                layerManager.IProgram.GetServiceList(out channels);
                SortStations(channels, false, BroadcastServiceList);
                layerManager.IProgram.GetEntireServiceList(true, out channels);
                SortStations(channels, true, BroadcastServiceList_InActive);

                string[] genreNames;
                string[][] subGenreNames;
                layerManager.IProgram.GetGenreList(out genreNames, out subGenreNames);
                GenreList.Add(STRING_ALL);
                for (int i = 0; genreNames != null && i < genreNames.Length; i++)
                {
                    GenreList.Add(genreNames[i]);
                    // サブジャンルがあるのは先頭 16 のジャンル
                    if (subGenreNames != null && i < subGenreNames.Length && i <= 15 && !SubGenreList.ContainsKey(genreNames[i]))
                    {
                        var subGenres = new List<string> { STRING_ALL };
                        subGenres.AddRange(subGenreNames[i]);
                        SubGenreList.Add(genreNames[i], subGenres);
                    }
                }
            }
        }

        private void ClearSearchConditions()
        {
            BroadcastingSearchList = new List<CommonSearchCondition.BroadcastType>();
            BroadcastServiceList = new Dictionary<CommonSearchCondition.BroadcastType, List<CommonSearchCondition.BroadCastStation>>();
            BroadcastServiceList_InActive = new Dictionary<CommonSearchCondition.BroadcastType, List<CommonSearchCondition.BroadCastStation>>();
            GenreList = new List<string>();
            SubGenreList = new Dictionary<string, List<string>>();
            WatchingTypeList = new List<CommonSearchCondition.IsWatchingType>();
            ProtectedTypeList = new List<CommonSearchCondition.IsProtectedType>();
            RecResultTypeList = new List<CommonSearchCondition.RecordResultType>();
        }

        /// <summary>
        /// 放送局を「すべて」と放送種別ごとに分ける
        /// </summary>
        private static void SortStations(List<ChannelInfo> channels, bool excludeRadio, Dictionary<CommonSearchCondition.BroadcastType, List<CommonSearchCondition.BroadCastStation>> stations)
        {
            foreach (CommonSearchCondition.BroadcastType type in Enum.GetValues(typeof(CommonSearchCondition.BroadcastType)))
            {
                stations.Add(type, new List<CommonSearchCondition.BroadCastStation>());
            }
            foreach (ChannelInfo channel in channels ?? new List<ChannelInfo>())
            {
                if (excludeRadio && channel.ServiceType == ServiceType.Radio)
                {
                    continue;
                }
                var station = new CommonSearchCondition.BroadCastStation { ServiceId = channel.ServiceId, ServiceName = channel.ServiceName };
                stations[CommonSearchCondition.BroadcastType.All].Add(station);
                CommonSearchCondition.BroadcastType type;
                if (Enum.TryParse(channel.BroadcastTypes.ToString(), out type))
                {
                    stations[type].Add(station);
                }
            }
        }

        #endregion

        #region 登録済み検索条件

        /// <summary>
        /// 検索条件を名前を付けて登録する (同じ名前は上書き)
        /// </summary>
        /// <returns>0:成功 0以外:失敗 (登録数が上限)</returns>
        public int RegistSearchCondition(string name, CommonSearchCondition condition)
        {
            lock (m_sync)
            {
                int index = RegistedSearchConditions.FindIndex(pair => pair.Key == name);
                if (index < 0)
                {
                    if (RegistedSearchConditions.Count >= REGIST_CONDITION_MAX_COUNT)
                    {
                        return 1;
                    }
                    RegistedSearchConditions.Add(new KeyValuePair<string, CommonSearchCondition>(name, condition));
                }
                else
                {
                    RegistedSearchConditions[index] = new KeyValuePair<string, CommonSearchCondition>(name, condition);
                }
                return SaveSearchConditions();
            }
        }

        /// <summary>
        /// 登録済み検索条件を削除する
        /// </summary>
        /// <returns>0:成功 0以外:失敗 (登録されていない)</returns>
        public int DeleteRegistedSearchCondition(string name)
        {
            lock (m_sync)
            {
                if (RegistedSearchConditions.RemoveAll(pair => pair.Key == name) == 0)
                {
                    return 1;
                }
                return SaveSearchConditions();
            }
        }

        private int SaveSearchConditions()
        {
            var conditions = new Dictionary<string, object>();
            foreach (var pair in RegistedSearchConditions)
            {
                conditions.Add(pair.Key, pair.Value);
            }
            return DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.SearchContentsConditions, new object[] { conditions });
        }

        private static List<KeyValuePair<string, CommonSearchCondition>> LoadSearchConditions()
        {
            object[] value = new object[1];
            DBManager.GetInstance().GetValue(DBInfo.ViewModelSettingInfo, 0, Record.SearchContentsConditions, ref value);
            var conditions = value[0] as Dictionary<string, object>;
            if (conditions == null)
            {
                return new List<KeyValuePair<string, CommonSearchCondition>>();
            }
            return conditions.Where(pair => pair.Value is CommonSearchCondition)
                .Select(pair => new KeyValuePair<string, CommonSearchCondition>(pair.Key, (CommonSearchCondition)pair.Value)).ToList();
        }

        #endregion

        #region 検索

        /// <summary>
        /// 条件とキーワードに合う録画番組
        /// </summary>
        /// <param name="keywords">条件のキーワードに加えるキーワード (空のものは使わない)</param>
        public List<ContentMetadata> Search(CommonSearchCondition condition, IEnumerable<string> keywords)
        {
            var result = new List<ContentMetadata>();
            LayerManager layerManager = LayerManager.GetInstance();
            if (condition == null || !layerManager.IsSdkInitialized)
            {
                return result;
            }

            List<RecordInfo> recordInfoList;
            try
            {
                int res = layerManager.IContent.GetRecordInfoList(CreateSearchItems(condition, (condition.KeyWords ?? new List<string>()).Concat(keywords)), null, out recordInfoList);
                if (!PixResult.IsSuccess(res) || recordInfoList == null)
                {
                    return result;
                }
            }
            catch (Exception ex)
            {
                AppTrace.Error("Search: " + ex, CATEGORY);
                return result;
            }

            foreach (RecordInfo recordInfo in recordInfoList)
            {
                var content = new ContentMetadata();
                content.UpdateContentMetadata(recordInfo);
                if (IsInCondition(content, condition))
                {
                    result.Add(content);
                }
            }
            return result;
        }

        /// <summary>
        /// SDK で絞り込む条件 (キーワード、ジャンル、放送種別、放送局)
        /// </summary>
        private static Collection<SearchItem> CreateSearchItems(CommonSearchCondition condition, IEnumerable<string> keywords)
        {
            var items = new Collection<SearchItem>();
            foreach (string keyword in keywords.Where(k => !string.IsNullOrEmpty(k)))
            {
                bool exclusion = keyword.StartsWith(EXCLUSION);
                items.Add(NewItem(SearchKey.Keyword, exclusion ? ConditionType.NotLike : ConditionType.Like, exclusion ? keyword.Substring(1) : keyword));
            }

            // 255 は指定なし
            Genre genre = condition.Genre;
            if (genre.GenreCode != 255)
            {
                items.Add(NewItem(SearchKey.Genre, ConditionType.Equal, genre.GenreCode));
                if (genre.SubGenreCode != 255)
                {
                    items.Add(NewItem(SearchKey.Subgenre, ConditionType.Equal, genre.SubGenreCode));
                }
            }

            if (condition.Broadcasttype != CommonSearchCondition.BroadcastType.All)
            {
                items.Add(NewItem(SearchKey.BroadcastType, ConditionType.Equal, (BroadcastTypes)Enum.Parse(typeof(BroadcastTypes), condition.Broadcasttype.ToString())));
            }

            // ServiceId 0 と 65535 は放送局の指定なし
            CommonSearchCondition.BroadCastStation station = condition.BroadcastStaionEx;
            if (station != null && station.ServiceId != 0 && station.ServiceId != 65535)
            {
                items.Add(NewItem(SearchKey.ServiceId, ConditionType.Equal, station.ServiceId));
                items.Add(NewItem(SearchKey.ServiceName, ConditionType.Like, station.ServiceName));
            }
            return items;
        }

        private static SearchItem NewItem(SearchKey key, ConditionType conditionType, object value)
        {
            return new SearchItem
            {
                SearchKey = key,
                SearchLogic = SearchLogic.And,
                ConditionType = conditionType,
                Value = value,
                LikeCompareFlags = LikeCompareFlags.IgnoreWidth | LikeCompareFlags.IgnoreCase,
            };
        }

        /// <summary>
        /// SDK では絞り込めない条件 (視聴状態、消去禁止、録画結果)
        /// </summary>
        private static bool IsInCondition(ContentMetadata content, CommonSearchCondition condition)
        {
            bool failed = content.RecordState == RecordState.Fail;
            switch (condition.IsWatchingtype)
            {
                case CommonSearchCondition.IsWatchingType.BeforeWatch:
                    // 録画失敗は見る前にならない
                    if (failed || content.IsFileWatched)
                    {
                        return false;
                    }
                    break;
                case CommonSearchCondition.IsWatchingType.AfterWatch:
                    if (!content.IsFileWatched)
                    {
                        return false;
                    }
                    break;
            }

            if ((condition.IsProtectedtype == CommonSearchCondition.IsProtectedType.Protected && !content.DeleteProtected)
                || (condition.IsProtectedtype == CommonSearchCondition.IsProtectedType.NotProtected && content.DeleteProtected))
            {
                return false;
            }

            bool hasError = content.RecordErrorState != RecordErrorState.Success;
            switch (condition.RecordResulttype)
            {
                case CommonSearchCondition.RecordResultType.Success:
                    return content.RecordState == RecordState.Success && !hasError;
                case CommonSearchCondition.RecordResultType.Partial:
                    return !failed && content.RecordState != RecordState.Progress && hasError;
                case CommonSearchCondition.RecordResultType.Fail:
                    return failed;
            }

            // プリセットでは (結果、消去禁止、予約種別を指定しない限り) 録画失敗を出さない
            return !(condition.IsPreset && failed
                && condition.IsProtectedtype == CommonSearchCondition.IsProtectedType.All
                && condition.Reservationtype == CommonSearchCondition.ReservationType.All);
        }

        #endregion
    }
}
