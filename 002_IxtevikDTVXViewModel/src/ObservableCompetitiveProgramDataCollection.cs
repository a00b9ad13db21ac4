/*
 * Keys CompetitiveProgramData entries by their ChannelServiceId, so callers can look up or test
 * for an entry by channel service ID through the base collection's key indexer and Contains, while
 * still getting collection change notifications.
 */
using System;
using System.Collections.Generic;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// CompetitiveProgramDataオブジェクト用のObservableCollectionクラス定義
    /// </summary>
    public class ObservableCompetitiveProgramDataCollection : ObservableKeyedCollection<uint, CompetitiveProgramData>
    {
        #region メンバー変数定義
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public  ObservableCompetitiveProgramDataCollection()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="collection">初期対象</param>
        public ObservableCompetitiveProgramDataCollection(IEnumerable<CompetitiveProgramData> collection)
            : base(collection)
        {
        }
        #endregion

        #region プロパティ
        #endregion

        #region メソッド
        /// <summary>
        /// 抽象メソッドGetKeyForItemの実装
        /// </summary>
        /// <param name="item">アイテム</param>
        /// <returns>チャンネルサービスID</returns>
        protected override uint GetKeyForItem(CompetitiveProgramData item)
        {
            // The base class calls this for every insert, replace and remove, and while building
            // its dictionary, so a null item throws here instead of being stored.
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // Two entries with the same ChannelServiceId share one key, and the base dictionary
            // maps that key to only one of them.
            return item.ChannelServiceId;
        }

        #endregion

        #region プライベートメソッド

        #endregion
    }
}
