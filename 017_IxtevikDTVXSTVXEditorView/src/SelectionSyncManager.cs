/*
 * Mirrors the selection between two ListBoxes and a shared ObservableCollection. A change in
 * either list updates the collection from the event's removed and added items, copies that list's
 * whole selection onto the other list, and then calls that side's handler. A change made directly
 * to the collection is pushed to both lists. One m_isSyncing flag drops the selection events that
 * these writes raise, so nothing loops back.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls;

namespace Ixtevik.DTV_X.STVXEditor.View
{
    /// <summary>
    /// 二つのリスト (A: スライダーの区間、B: チャプター一覧) の選択を揃える。
    /// 片方の選択が変わるともう片方に写し、それからその側のハンドラを呼ぶ
    /// </summary>
    public class SelectionSyncManager<T>
    {
        private readonly ListBox m_listA;
        private readonly ListBox m_listB;
        /// <summary>
        /// True while this class is writing selections; it is cleared in finally so an exception
        /// cannot leave syncing switched off.
        /// </summary>
        private bool m_isSyncing;

        public SelectionSyncManager(ListBox listA, ListBox listB)
        {
            m_listA = listA;
            m_listB = listB;
            SelectedItems = new ObservableCollection<T>();
            SelectedItems.CollectionChanged += SelectedItems_CollectionChanged;
            m_listA.SelectionChanged += (s, e) => OnListSelectionChanged(m_listA, m_listB, e, SelChangedHandlerForA);
            m_listB.SelectionChanged += (s, e) => OnListSelectionChanged(m_listB, m_listA, e, SelChangedHandlerForB);
        }

        /// <summary>A の選択が変わり、B に写した後に呼ぶ</summary>
        public event SelectionChangedEventHandler SelChangedHandlerForA;

        /// <summary>B の選択が変わり、A に写した後に呼ぶ</summary>
        public event SelectionChangedEventHandler SelChangedHandlerForB;

        /// <summary>両方のリストで選ばれている項目 (変えると両方のリストに写す)</summary>
        public ObservableCollection<T> SelectedItems { get; private set; }

        private void OnListSelectionChanged(ListBox source, ListBox other, SelectionChangedEventArgs e, SelectionChangedEventHandler handler)
        {
            if (m_isSyncing)
            {
                return;
            }
            m_isSyncing = true;
            try
            {
                foreach (T item in e.RemovedItems.OfType<T>())
                {
                    SelectedItems.Remove(item);
                }
                foreach (T item in e.AddedItems.OfType<T>())
                {
                    // Duplicates are skipped so each item appears once in the collection.
                    if (!SelectedItems.Contains(item))
                    {
                        SelectedItems.Add(item);
                    }
                }
                Copy(source, other);
            }
            finally
            {
                m_isSyncing = false;
            }
            // The handler runs after the flag is cleared, so any selection it changes is synced
            // again.
            if (handler != null)
            {
                handler(source, e);
            }
        }

        private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (m_isSyncing)
            {
                return;
            }
            m_isSyncing = true;
            try
            {
                Select(m_listA, SelectedItems);
                Select(m_listB, SelectedItems);
            }
            finally
            {
                m_isSyncing = false;
            }
        }

        private static void Copy(ListBox source, ListBox target)
        {
            Select(target, source.SelectedItems);
        }

        private static void Select(ListBox target, IList items)
        {
            if (target.SelectionMode == SelectionMode.Single)
            {
                // A single-select list takes only the last item: with three selected in A, B
                // selects the third, and an empty selection clears B.
                target.SelectedItem = items.Count > 0 ? items[items.Count - 1] : null;
                return;
            }
            // A multi-select list is cleared and refilled, and the SelectionChanged this raises is
            // dropped by the flag.
            target.SelectedItems.Clear();
            foreach (object item in items.Cast<object>().ToList())
            {
                target.SelectedItems.Add(item);
            }
        }
    }
}
