/*
 * Extends ObservableCollection with a key-to-item dictionary, using keys that subclasses extract
 * in GetKeyForItem. Overrides of InsertItem, SetItem, RemoveItem and ClearItems update the
 * dictionary before delegating to the base, so the key indexer and Contains are dictionary lookups
 * while change events still come from ObservableCollection. Each constructor chooses a comparer,
 * falling back to the default when none is given, and then builds the dictionary from any items
 * already present. Items whose key is null remain in the list but are never entered in the
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// プロパティ変更の通知機能、独自のキー管理機能を介してアイテムにアクセスできるコレクション
    /// </summary>
    /// <typeparam name="TKey">キーの型</typeparam>
    /// <typeparam name="TItem">アイテムの型</typeparam>
    public abstract class ObservableKeyedCollection<TKey, TItem> : System.Collections.ObjectModel.ObservableCollection<TItem>
    {
        #region メンバー変数定義

        /// <summary>
        /// ディクショナリ
        /// </summary>
        private Dictionary<TKey, TItem> m_dict;

        /// <summary>
        /// 比較演算子
        /// </summary>
        private IEqualityComparer<TKey> m_comparer;

        #endregion

        #region 抽象メソッド

        /// <summary>
        /// アイテム内から、キー取得
        /// </summary>
        /// <param name="item">アイテム</param>
        /// <returns>キー</returns>
        protected abstract TKey GetKeyForItem(TItem item);

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ObservableKeyedCollection()
            : this((IEqualityComparer<TKey>)null)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="comparer">比較演算子</param>
        public ObservableKeyedCollection(IEqualityComparer<TKey> comparer)
        {
            // The comparer must be set before CreateDictionary, because the dictionary is
            // constructed with it.
            m_comparer = comparer ?? EqualityComparer<TKey>.Default;
            CreateDictionary();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="collection">対象の配列</param>
        public ObservableKeyedCollection(IEnumerable<TItem> collection)
            : this(collection, (IEqualityComparer<TKey>)null)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="collection">対象の配列</param>
        /// <param name="comparer">比較演算子</param>
        public ObservableKeyedCollection(IEnumerable<TItem> collection, IEqualityComparer<TKey> comparer)
            : base(collection)
        {
            // base(collection) has already copied the items, so CreateDictionary indexes them. The
            // initial collection must not repeat a non-null key, because Dictionary.Add throws
            // ArgumentException on a duplicate.
            m_comparer = comparer ?? EqualityComparer<TKey>.Default;
            CreateDictionary();
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// キーを指定してアイテムを取得する
        /// </summary>
        /// <param name="key">キー</param>
        /// <returns>アイテム</returns>
        /// <exception cref="System.ArgumentNullException">key が null です</exception>
        /// <exception cref="System.Collections.Generic.KeyNotFoundException">指定した key が見つかりません</exception>
        public TItem this[TKey key]
        {
            get
            {
                // For value-type keys such as uint, this comparison is always false.
                if (key == null)
                    throw new ArgumentNullException("key");

                // A key that is absent from the dictionary throws KeyNotFoundException from the
                // Dictionary indexer.
                if (m_dict != null)
                    return this.m_dict[key];

                // Linear scan that compares the extracted keys with the same comparer the
                // dictionary uses; it returns the first match.
                foreach (TItem item in this.Items)
                {
                    if (m_comparer.Equals(GetKeyForItem(item), key))
                        return item;
                }

                throw new KeyNotFoundException();
            }
        }
        #endregion

        #region メソッド

        /// <summary>
        /// 指定されたキーがコレクション内であるかどうか
        /// </summary>
        /// <param name="key">キー</param>
        /// <returns>指定されたキーがコレクション内であればtrue, 無ければfalse</returns>
        public bool Contains(TKey key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            if (m_dict != null)
            {
                return m_dict.ContainsKey(key);
            }

            // Same fallback as the indexer, except that it reports false instead of throwing.
            return Items.Any(arg => m_comparer.Equals(GetKeyForItem(arg), key));
        }

        /// <summary>
        /// 指定した位置にアイテムを挿入する
        /// </summary>
        /// <param name="index">挿入される位置</param>
        /// <param name="item">挿入されるアイテム</param>
        protected override void InsertItem(int index, TItem item)
        {
            // キーを取得
            TKey key = GetKeyForItem(item);

            // キーが永続的に設定されている場合は、キーマッピングにアイテムを格納しておく
            if (key != null && m_dict != null)
            {
                // Indexer assignment, not Add, so inserting a second item with an existing key
                // points the key at the newest item instead of throwing, while the list keeps
                // both.
                m_dict[key] = item;
            }

            base.InsertItem(index, item);
        }

        /// <summary>
        /// 指定したインデックスの場所にある要素を指定した要素と置換
        /// </summary>
        /// <param name="index">置換する要素の位置を表す、0から始まるインデックス</param>
        /// <param name="item">指定した位置にある要素と置き換えるため、。アイテム</param>
        protected override void SetItem(int index, TItem item)
        {
            // キーを取得
            TKey newKey = GetKeyForItem(item);
            // The old key is read before base.SetItem overwrites the slot, because afterwards the
            // replaced item is no longer reachable by index.
            TKey oldKey = GetKeyForItem(this.Items[index]);

            // 引数のitemのキーが以前のアイテムのものと一致するかどうか
            if (m_dict != null)
            {
                // When the keys match under Object.Equals, only the mapped item changes.
                if (Object.Equals(oldKey, newKey))
                {
                    if (newKey != null)
                    {
                        m_dict[newKey] = item;
                    }
                }
                else
                {
                    if (newKey != null)
                    {
                        // Add throws ArgumentException if another item already holds newKey. That
                        // happens before base.SetItem, so neither the dictionary nor the list has
                        // been changed.
                        m_dict.Add(newKey, item);
                    }

                    // Drops the old key. For example, replacing an item keyed 5 with one keyed 7
                    // leaves 7 mapped to the new item and removes 5.
                    if (oldKey != null)
                    {
                        m_dict.Remove(oldKey);
                    }
                }
            }

            base.SetItem(index, item);
        }

        /// <summary>
        /// 指定した位置のアイテムを削除する
        /// </summary>
        /// <param name="index">削除する位置</param>
        protected override void RemoveItem(int index)
        {
            // The key is taken before base.RemoveItem, while the item is still at index.
            TKey key = GetKeyForItem(this.Items[index]);
            if (key != null && m_dict != null)
            {
                m_dict.Remove(key);
                // Re-points the key at another remaining item with the same key. For example, with
                // A and B both keyed 5 at indexes 0 and 1, removing index 1 maps 5 to A again.
                for (int i = 0; i < this.Items.Count; i++)
                {
                    if (i != index && m_comparer.Equals(GetKeyForItem(this.Items[i]), key))
                    {
                        m_dict[key] = this.Items[i];
                        break;
                    }
                }
            }

            base.RemoveItem(index);
        }

        /// <summary>
        /// すべてのアイテムを削除する
        /// </summary>
        protected override void ClearItems()
        {
            // The dictionary is emptied before the list, so the two stay in step when the Reset
            // notification is raised.
            if (m_dict != null)
            {
                m_dict.Clear();
            }

            base.ClearItems();
        }
        #endregion

        #region プライベートメソッド

        /// <summary>
        /// ディクショナリ生成
        /// </summary>
        private void CreateDictionary()
        {
            // ディクショナリ用のバッファ生成
            m_dict = new Dictionary<TKey, TItem>(m_comparer);

            // 一時格納用の変数
            TKey key;

            // キーとアイテムをディクショナリに格納しておく
            foreach (TItem item in this.Items)
            {
                // Calls the subclass override during base-class construction, so GetKeyForItem
                // must work without relying on subclass constructor state.
                key = GetKeyForItem(item);
                if (key != null)
                {
                    // A duplicate non-null key among the existing items throws ArgumentException
                    // here.
                    m_dict.Add(key, item);
                }
            }
        }

        #endregion
    }
}
