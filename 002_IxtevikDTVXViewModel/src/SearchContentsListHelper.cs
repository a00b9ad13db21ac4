/*
 * Builds, on each read of DisplayList, the ordered row list for the recorded-content search
 * condition view from the default, user-registered and genre item collections inherited from
 * SearchConditionListHelper. Fixed rows come from m_defaultItems by MakeId keys, registered
 * conditions and genre entries are placed between them, and two app config flags decide whether
 * two optional rows appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 録画検索条件ビューのリスト表示制御クラス
    /// </summary>
    public class SearchContentsListHelper : SearchConditionListHelper
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SearchContentsListHelper()
        {
        }

        /// <summary>
        /// 表示を行うリストを取得します
        /// </summary>
        public override List<ConditionItem> DisplayList
        {
            get
            {
                // A new list is built on every get, so each read reflects the current collections
                // and config flags, and adding to or removing from the returned list leaves the
                // helper's collections unchanged.
                List<ConditionItem> list = new List<ConditionItem>();

                // デフォルト
                // 録画状態
                list.Add(m_defaultItems[MakeId(1,0,0)]);                // 視聴状態
                list.Add(m_defaultItems[MakeId(0, 0, 0)]);              // ブランク
                // 登録済み検索条件 (登録数が0以上の時ブランクも追加)
                if (m_usercustomItems.Keys.Count > 0)
                {
                    foreach (UInt16 managerId in m_usercustomItems.Keys)
                    {
                        list.Add(m_usercustomItems[managerId]);
                    }
                    list.Add(m_defaultItems[MakeId(0, 0, 0)]);          // ブランク
                }

                if (Ixtevik.DTV_X.Config.AppConfig.IsEnableOfflineRecord == true)    // オフライン機能が有効
                {
                    // クラウドストレージフォルダ
                    list.Add(m_defaultItems[MakeId(13, 0, 0)]);
                }

                if (Ixtevik.DTV_X.Config.AppConfig.IsAutoReservationEnable == true)  // おまかせ予約機能が有効
                {
                    // 予約種別
                    list.Add(m_defaultItems[MakeId(14, 0, 0)]);
                }



                list.Add(m_defaultItems[MakeId(2, 0, 0)]);              // 日付
                list.Add(m_defaultItems[MakeId(4, 0, 0)]);              // 時間
                list.Add(m_defaultItems[MakeId(0, 0, 0)]);              // ブランク
                list.Add(m_defaultItems[MakeId(11, 0, 0)]);             // 結果
                list.Add(m_defaultItems[MakeId(0, 0, 0)]);              // ブランク
                list.Add(m_defaultItems[MakeId(3, 0, 0)]);              // ジャンル
                // Genre items follow their header in the order the Values collection enumerates
                // them.
                list.AddRange(m_genreItems.Values.ToList());            // ジャンル一覧
                list.Add(m_defaultItems[MakeId(0, 0, 0)]);              // ブランク
                list.Add(m_defaultItems[MakeId(5, 0, 0)]);              // フリーワード
                list.Add(m_defaultItems[MakeId(6, 0, 0)]);              // キーワード

                return list;
            }
        }
    }
}
