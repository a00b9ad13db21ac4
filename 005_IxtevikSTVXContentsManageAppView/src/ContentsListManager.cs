/*
 * Holds the filtered recording list. Each update runs the condition search, may intersect the
 * result with a keyword-only search by ContentId, and replaces FilteredContents with a new list,
 * which raises a change notification.
 */
using Ixtevik.DTV_X.ViewModel;
using System.Collections.Generic;
using System.Linq;

namespace Ixtevik.STVXContentsManageApp.ViewModel
{
    /// <summary>
    /// 表示する録画番組 (選んだ検索条件とキーワードで絞り込んだもの、検索は本体の録画番組検索で行う)
    /// </summary>
    public class ContentsListManager : ViewModel
    {
        private readonly SearchContentsListViewModel m_searchContentsListViewModel;
        private readonly object m_sync = new object();

        public ContentsListManager(SearchContentsListViewModel searchContentsListViewModel)
        {
            m_searchContentsListViewModel = searchContentsListViewModel;
            m_filteredContents = new List<ContentMetadata>();
        }

        private List<ContentMetadata> m_filteredContents;
        /// <summary>
        /// 絞り込んだ録画番組 (検索のたびに新しいリストになり、変更が通知される)
        /// </summary>
        public List<ContentMetadata> FilteredContents
        {
            get { return m_filteredContents; }
            private set { SetProperty(ref m_filteredContents, value, nameof(FilteredContents)); }
        }

        /// <summary>
        /// 検索条件とキーワードで絞り込み直す
        /// </summary>
        /// <param name="keyword">空白 (半角・全角) で区切ったキーワード、空なら条件だけで絞り込む</param>
        public void UpdateSearchCondition(CommonSearchCondition condition, string keyword)
        {
            // Updates run on background tasks, and the lock keeps two searches from interleaving,
            // so the list set last comes from one whole update.
            lock (m_sync)
            {
                List<ContentMetadata> contents;
                m_searchContentsListViewModel.GetSearchResult(condition, out contents);
                if (!string.IsNullOrEmpty(keyword))
                {
                    // 条件の結果のうち、キーワードだけの検索にも合うもの
                    List<ContentMetadata> matched;
                    m_searchContentsListViewModel.GetSearchResult(new CommonSearchCondition { KeyWords = keyword.Split(' ', '　').ToList() }, out matched);
                    // Example: the condition returns IDs 1, 2 and 3, and the keyword search
                    // returns 2 and 5; the set holds {2, 5}, and the filter keeps only 2, in the
                    // condition's order.
                    var ids = new HashSet<uint>(matched.Select(content => content.ContentId));
                    contents = contents.Where(content => ids.Contains(content.ContentId)).ToList();
                }
                // A new List is never equal to the old one by reference, so the notification fires
                // even when the items are the same.
                FilteredContents = contents;
            }
        }
    }
}
