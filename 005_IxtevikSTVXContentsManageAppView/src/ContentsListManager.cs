using Ixtevik.DTV_X.ViewModel;
using System.Collections.Generic;

namespace Ixtevik.STVXContentsManageApp.ViewModel
{
    /// <summary>
    /// 表示する録画番組 (選んだ検索条件とキーワードで絞り込んだもの)
    /// </summary>
    public class ContentsListManager : ViewModel
    {
        private readonly ContentsSearchManager m_searchManager;
        private readonly object m_sync = new object();

        public ContentsListManager(ContentsSearchManager searchManager)
        {
            m_searchManager = searchManager;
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
            string[] keywords = string.IsNullOrEmpty(keyword) ? new string[0] : keyword.Split(' ', '　');
            lock (m_sync)
            {
                FilteredContents = m_searchManager.Search(condition, keywords);
            }
        }
    }
}
