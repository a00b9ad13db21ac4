/*
 * Builds the ordered item list the reservation-list search selector shows. It takes prepared items
 * from the dictionaries the base helper fills, and two configuration flags decide which optional
 * entries appear.
 */
using Ixtevik.DTV_X.Config;
using Ixtevik.DTV_X.Model;
using Ixtevik.Tracer;
using System.Collections.Generic;
using System.Linq;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 予約リスト用の入力値の定義を定める
    /// </summary>
    public class SearchReservationListHelper : SearchConditionListHelper
    {
        /// <summary>
        /// 表示リスト(Divison=1 & Code=0 & Level=0の要素はConditionSelectionの表示対象としてユーザカスタマイズ可能です)
        /// </summary>
        public override List<ConditionItem> DisplayList
        {
            get
            {
                // Each m_defaultItems key used here is one the base constructor adds before its
                // SDK check, so every indexer lookup finds its item even when genres could not be
                // loaded.
                List<ConditionItem> displayList = new List<ConditionItem>();
                displayList.Add(m_defaultItems[MakeId(Division.All, 0, 0)]);
                displayList.Add(m_defaultItems[MakeId(Division.Separator, 0, 0)]);

                //ポータブル使用可
                if (AppConfig.IsEnableOfflineRecord)
                {
                    // Each get builds a new list and reads the flags again, so the entries follow
                    // the current AppConfig values.
                    displayList.Add(m_defaultItems[MakeId(Division.Tunerless, 0, 0)]);
                }
                displayList.Add(m_defaultItems[MakeId(Division.Duplication, 0, 0)]);
                displayList.Add(m_defaultItems[MakeId(Division.CustomReservation, 0, 0)]);
                displayList.Add(m_defaultItems[MakeId(Division.ProgramReservation, 0, 0)]);
                if (AppConfig.IsAutoReservationEnable)
                {
                    displayList.Add(m_defaultItems[MakeId(Division.AutoRsv, 0, 0)]);
                }

                displayList.Add(m_defaultItems[MakeId(Division.Separator, 0, 0)]);

                // オートレコード予約条件
                if (AppConfig.IsAutoReservationEnable && m_autoRsvItems.Count > 0)
                {
                    // Auto-reservation condition items and their closing separator appear only
                    // when the feature is on and at least one condition exists, so an empty set
                    // adds no extra separator.
                    foreach (ushort key in m_autoRsvItems.Keys)
                    {
                        displayList.Add(m_autoRsvItems[key]);
                    }
                    displayList.Add(m_defaultItems[MakeId(Division.Separator, 0, 0)]);
                }

                displayList.Add(m_defaultItems[MakeId(Division.Genre, 0, 0)]);
                // Genre items follow their header in the dictionary's enumeration order; with no
                // genres loaded, the header ends the list.
                displayList.AddRange(m_genreItems.Values.ToList());


                return displayList;
            }
        }
    }
}
