/*
 * Builds the menu of search items for the program-list search. The menu holds a clear item, the
 * user's saved conditions when any exist, the broadcasting and station entries, and the genre
 * entries. CreateUserCustomItemsList has to run first to fill the saved-condition items, and it
 * marks each one with whether an auto-record reservation already uses that condition's name.
 * DisplayList builds a new list on every read from the item collections held by the base class.
 */
using Ixtevik.Tracer;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 検索Item生成クラス
    /// 複数か所から番組一覧画面検索が呼ばれるため、共通クラスとして検索項目を作成する。
    /// </summary>
    public class SearchProgramListHelper : SearchConditionListHelper
    {
        /// <summary>
        /// 表示用の検索Itemリスト
        /// </summary>
        public override List<ConditionItem> DisplayList
        {
            get
            {
                // The same group item, looked up by the same id, is inserted before each section
                // as a separator. The user group and its separator appear only when saved items
                // exist.
                var items = new List<ConditionItem>();

                // Item0 検索条件クリア
                items.Add(m_defaultItems[MakeId((byte)MenuType.ID_CLEAR, 0, 0)]);

                // Item1-1 ユーザ登録検索条件
                if (m_usercustomItems.Keys.Count > 0)
                {
                    // Item1 Group
                    items.Add(m_defaultItems[MakeId((byte)MenuType.ID_GROUP, 0, 0)]);
                    foreach (ushort key in m_usercustomItems.Keys)
                    {
                        items.Add(m_usercustomItems[key]);
                    }
                }

                // Item2 放送系
                items.Add(m_defaultItems[MakeId((byte)MenuType.ID_GROUP, 0, 0)]);
                items.Add(m_defaultItems[MakeId((byte)MenuType.ID_BROADCASTING, 0, 0)]);
                items.Add(m_defaultItems[MakeId((byte)MenuType.ID_GROUP, 0, 0)]);
                items.Add(m_defaultItems[MakeId((byte)MenuType.ID_BROADCASTINGSTATION, 0, 0)]);

                // Item3-1 Genre一覧
                items.AddRange(m_genreItems.Values.ToList());

                return items;
            }
        }

        /// <summary>
        /// ユーザ登録の検索条件をリスト化
        /// </summary>
        /// <param name="registeredSearchConditions">ユーザが登録した検索条件</param>
        /// <param name="autoRsvList">おまかせ予約リスト（登録済み判定用）</param>
        public void CreateUserCustomItemsList(Dictionary<string, CommonSearchCondition> registeredSearchConditions, List<AutoRecordReserveCondition> autoRsvList)
        {
            AppTrace.Debug("Enter CreateUserCustomItemsList", "[VM:SearchProgramListHelper]");

            // Cleared first, so a null or empty input leaves no saved items and DisplayList then
            // omits the user group.
            m_usercustomItems.Clear();

            if (registeredSearchConditions == null || registeredSearchConditions.Count == 0)
            {
                AppTrace.Debug("Exit CreateUserCustomItemsList : 検索条件リストなし", "[VM:SearchProgramListHelper]");
                return;
            }

            // Ids count only the kept keys: with keys NotSelectedKey, "A" and "B", A gets 0 and B
            // gets 1. The counter is a byte, so it wraps to 0 after 255.
            var id = (byte)0;
            foreach (string key in registeredSearchConditions.Keys)
            {
                // The placeholder key is not a real saved condition and gets no menu item.
                if (key == CommonSearchCondition.NotSelectedKey)
                {
                    continue;
                }

                bool isAutoRsvRegisted = CheckIsAutoReservationRegistered(key, autoRsvList);
                AppTrace.Debug($"CreateUserCustomItemsList : searchConditionName = {key}, isAutoRsvRegisted = {isAutoRsvRegisted}", "[VM:SearchProgramListHelper]");

                ConditionItem item = new ConditionItem((byte)MenuType.ID_REGISTER, id, 0, key, true, isAutoRsvRegisted);
                m_usercustomItems.Add(MakeId((byte)MenuType.ID_REGISTER, id, 0), item);
                id++;
            }
        }


        /// <summary>
        /// 検索条件にもとづくおまかせ予約情報の登録にされているかを判定する。
        /// </summary>
        /// <param name="searchConditionName">指定の検索条件</param>
        /// <param name="autoRsvList">おまかせ予約リスト</param>
        /// <returns>登録済みの場合 true</returns>
        private bool CheckIsAutoReservationRegistered(String searchConditionName, List<AutoRecordReserveCondition> autoRsvList)
        {
            // Returns false for a null or empty reservation list and for a null or empty name.
            // Otherwise it returns true at the first reservation whose SearchConditionName equals
            // the name exactly, with case counted.
            AppTrace.Debug("Enter CheckIsAutoReservationRegistered", "[VM:SearchProgramListHelper]");

            if (autoRsvList == null || autoRsvList.Count == 0)
            {
                AppTrace.Debug("Exit CheckIsAutoReservationRegistered : おまかせ予約リストなし", "[VM:SearchProgramListHelper]");
                return false;
            }

            if (searchConditionName == null || searchConditionName.Equals(string.Empty))
            {
                AppTrace.Debug("Exit CheckIsAutoReservationRegistered : 検索条件名が不正", "[VM:SearchProgramListHelper]");
                return false;
            }

            foreach (AutoRecordReserveCondition autoRsv in autoRsvList)
            {
                if (autoRsv.SearchConditionName.Equals(searchConditionName))
                {
                    AppTrace.Debug("Exit CheckIsAutoReservationRegistered : check = true", "[VM:SearchProgramListHelper]");
                    return true;
                }
            }

            AppTrace.Debug("Exit CheckIsAutoReservationRegistered : check = false", "[VM:SearchProgramListHelper]");
            return false;
        }
    }
}
