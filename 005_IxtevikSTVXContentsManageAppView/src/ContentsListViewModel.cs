/*
 * Drives the recordings list and its search combo box. Whenever the root's ContentsListManager
 * reports new FilteredContents, the visible list is rebuilt as fresh ContentsListItemViewModel
 * rows. The combo box holds, in order, the all-recordings preset, a separator, the user-defined
 * searches, a second separator and the detail search. Selecting an entry sends its condition and
 * SearchKeyword to ContentsListManager.UpdateSearchCondition on a thread-pool thread. The public
 * methods keep this layout while adding, replacing and removing entries. The first selected row's
 * metadata is pushed to the detail pane. Write-list items dropped here are handed to the writer's
 * RemoveContentsCommand.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

using Ixtevik.DTV_X.ViewModel;
using Ixtevik.MvvmToolkit;

namespace Ixtevik.STVXContentsManageApp.ViewModel
{
    public class ContentsListViewModel : ChildViewModel
    {
        /// <summary>
        /// Rebuilt in place by UpdateFilteredContents; the instance is created once in the
        /// constructor and not replaced there.
        /// </summary>
        private ObservableCollection<ContentsListItemViewModel> m_filteredCollection;
        public ObservableCollection<ContentsListItemViewModel> FilteredCollection
        {
            get
            {
                return m_filteredCollection;
            }
            set
            {
                SetProperty(ref m_filteredCollection, value, nameof(FilteredCollection));
            }
        }

        private List<ContentsListItemViewModel> m_selectedContents;
        /// <summary>
        /// Only assigning a new list reaches this setter; changing the current list in place does
        /// not. A non-empty list sends its first item's Content to the detail pane, while null or
        /// an empty list clears it.
        /// </summary>
        public List<ContentsListItemViewModel> SelectedContents
        {
            get
            {
                return m_selectedContents;
            }
            set
            {
                if (SetProperty(ref m_selectedContents, value, nameof(SelectedContents)))
                {
                    if(m_selectedContents != null && m_selectedContents.Count > 0)
                    {
                        RootViewModel.DetailedInfoViewModel.Content = m_selectedContents[0].Content;
                    }
                    else
                    {
                        RootViewModel.DetailedInfoViewModel.Content = null;
                    }
                }
            }
        }

        private ObservableCollection<SearchItemViewModel> m_searchItemCollection;
        public ObservableCollection<SearchItemViewModel> SearchItemCollection
        {
            get
            {
                return m_searchItemCollection;
            }
            set
            {
                SetProperty(ref m_searchItemCollection, value, nameof(SearchItemCollection));
            }
        }

        private SearchItemViewModel m_selectedSearchViewModel;
        /// <summary>
        /// On a change the search runs through Task.Run, so the setter returns before
        /// UpdateSearchCondition finishes. The keyword passed is SearchKeyword, not
        /// EditableSearchKeyword.
        /// </summary>
        public SearchItemViewModel SelectedSearchItemViewModel
        {
            get
            {
                return m_selectedSearchViewModel;
            }
            set
            {
                if(SetProperty(ref m_selectedSearchViewModel, value, nameof(SelectedSearchItemViewModel)))
                {
                    Task.Run(() =>
                    {
                        RootViewModel.ContentsListManager.UpdateSearchCondition(value.SearchCondigion, this.SearchKeyword);
                    });
                }
            }
        }

        private string m_editableSearchKeyword;
        public string EditableSearchKeyword
        {
            get
            {
                return m_editableSearchKeyword;
            }
            set
            {
                SetProperty(ref m_editableSearchKeyword, value, nameof(EditableSearchKeyword));
            }
        }

        private string m_searchKeyword;
        /// <summary>
        /// This is the keyword that searches use; EditableSearchKeyword is held separately, and
        /// nothing in this class copies one into the other.
        /// </summary>
        public string SearchKeyword
        {
            get
            {
                return m_searchKeyword;
            }
            set
            {
                SetProperty(ref m_searchKeyword, value, nameof(SearchKeyword));
            }
        }

        private SearchWindowViewModel m_searchWindowViewModel;
        public SearchWindowViewModel SearchWindowViewModel
        {
            get
            {
                return m_searchWindowViewModel;
            }
            set
            {
                SetProperty(ref m_searchWindowViewModel, value, nameof(SearchWindowViewModel));
            }
        }

        private Dictionary<string, byte> m_mainGenres = new Dictionary<string, byte>()
        {
            { "ニュース／報道", 0x00 },
            { "スポーツ", 0x01 },
            { "情報／ワイドショー", 0x02 },
            { "ドラマ", 0x03 },
            { "音楽", 0x04 },
            { "バラエティ", 0x05 },
            { "映画", 0x06 },
            { "アニメ／特撮", 0x07 },
            { "ドキュメンタリー／教養", 0x08 },
            { "劇場／公演", 0x09 },
            { "趣味／教育", 0x0A },
            { "福祉", 0x0B },
            { "その他", 0x0F },
        };
        public DropAcceptSpecifications DropSpecifications { get; private set; }

        #region Constructor
        /// <summary>
        /// SearchKeyword is set to empty before InitializeSearchItems runs, because that method
        /// selects the first entry and so starts a search that reads the keyword. The collection
        /// must also exist first, since that method clears and fills it.
        /// </summary>
        public ContentsListViewModel(ContentsManageViewModel rootViewModel)
            : base(rootViewModel)
        {
            m_editableSearchKeyword = string.Empty;
            m_searchKeyword = string.Empty;

            m_filteredCollection = new ObservableCollection<ContentsListItemViewModel>();
            m_selectedContents = new List<ContentsListItemViewModel>();
            RootViewModel.ContentsListManager.PropertyChanged += ContentListManagerPropertyChanged;

            m_searchItemCollection = new ObservableCollection<SearchItemViewModel>();
            InitializeSearchItems();

            DropSpecifications = new DropAcceptSpecifications();
            DropSpecifications.DragOver += DropSpecifications_DragOver;
            DropSpecifications.DragDrop += DropSpecifications_DragDrop;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// サブウィンドウで指定したキーワードに変更する
        /// </summary>
        public void SearchContentsCustum(CommonSearchCondition condition)
        {
            // Finds the position of the detail-search entry. InitializeSearchItems always adds
            // exactly one, so First finds it unless the collection was rebuilt without one.
            var detailIndex = SearchItemCollection
                .Select((item, index) => new { index, value = item })
                .Where(item => item.value.SearchType == SearchItemViewModel.ContentSearchType.Detail)
                .Select(item => item.index);
            var currentIndex = detailIndex.First();
            // SearchItemViewModel exposes no public setters, so a new condition means a new entry
            // that takes the old entry's place at the same index.
            var newViewModel = new SearchItemViewModel(
                SearchItemViewModel.SearchComboboxItemType.SearchItem,
                "詳細検索",
                SearchItemViewModel.ContentSearchType.Detail,
                condition);
            DispatcherHelper.Run(() =>
            {
                SearchItemCollection.RemoveAt(currentIndex);
                SearchItemCollection.Insert(currentIndex, newViewModel);
            });
            // Selecting the new entry is what actually starts the search with the new condition.
            SelectedSearchItemViewModel = newViewModel;
        }

        /// <summary>
        /// コンボボックスの内部で処理を行うワードで検索
        /// </summary>
        /// <param name="presetKey"></param>
        public void SearchContentsPreset(string presetKey)
        {
            // Matches on the display name, so the first entry whose Name equals presetKey wins; an
            // unknown key leaves the selection and the running search untouched.
            var targetLabel = SearchItemCollection.Where(vm => vm.Name.Equals(presetKey));
            var targetViewModel = targetLabel.FirstOrDefault();
            if (null == targetViewModel)
            {
                return;
            }
            SelectedSearchItemViewModel = targetViewModel;
        }
        /// <summary>
        /// ユーザ登録された検索項目を追加/変更する
        /// </summary>
        /// <param name="name"></param>
        /// <param name="condition"></param>
        public void RegisterUserDefinedSearchItem(string name, CommonSearchCondition condition)
        {
            // An existing entry with the same name is replaced; otherwise a new entry is added at
            // the end of the user-defined section.
            var registedItem = SearchItemCollection.Where(item => item.Name.Equals(name));
            var currentItem = registedItem.FirstOrDefault();
            // 新規
            if (null == currentItem)
            {
                var separatorIndex = SearchItemCollection
                    .Select((item, index) => new { index, value = item })
                    .Where(item => item.value.ItemType == SearchItemViewModel.SearchComboboxItemType.Separator)
                    .Select(item => item.index);
                // The second separator marks the end of the user-defined section. For example,
                // with [all, separator, A, B, separator, detail] the separator positions are 1 and
                // 4, so the new entry goes in at 4, which gives [all, separator, A, B, new,
                // separator, detail].
                var insertIndex = separatorIndex.ToList()[1];
                DispatcherHelper.Run(() =>
              {
                  SearchItemCollection.Insert(insertIndex, new SearchItemViewModel(SearchItemViewModel.SearchComboboxItemType.SearchItem, name, SearchItemViewModel.ContentSearchType.UserDefined, condition));
              });
                return;
            }

            // 置き換え
            var targetIndex = SearchItemCollection.IndexOf(currentItem);
            // Whether the old entry was selected is checked before it is swapped out. Reselecting
            // the new entry then reruns the search with the new condition.
            var currentSelected = (currentItem == SelectedSearchItemViewModel);
            var newViewModel = new SearchItemViewModel(SearchItemViewModel.SearchComboboxItemType.SearchItem, name, SearchItemViewModel.ContentSearchType.UserDefined, condition);
            DispatcherHelper.Run(() =>
            {
                SearchItemCollection.RemoveAt(targetIndex);
                SearchItemCollection.Insert(targetIndex, newViewModel);
            });
            if (currentSelected)
            {
                SelectedSearchItemViewModel = newViewModel;
            }
        }

        /// <summary>
        /// ユーザ登録された検索項目を削除する
        /// </summary>
        /// <param name="name"></param>
        public void UnregisterUserDefinedSearchItem(string name)
        {
            // The first entry with this name is removed; an unknown name does nothing.
            var registedItem = SearchItemCollection.Where(vm => vm.Name.Equals(name));
            var target = registedItem.FirstOrDefault();
            if (null == target)
            {
                return;
            }
            if (SelectedSearchItemViewModel == target)
            {
                // The selection moves to the all-recordings entry at index 0 before removal, which
                // starts a search with an empty condition instead of leaving a removed entry
                // selected.
                SelectedSearchItemViewModel = SearchItemCollection[0];
            }
            DispatcherHelper.Run(() => { SearchItemCollection.Remove(target); });

        }
        #endregion

        #region Private Methods
        /// <summary>
        /// 検索結果が変更された場合に呼び出される
        /// </summary>
        private void ContentListManagerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Every other property change from ContentsListManager is ignored.
            if (e.PropertyName.Equals("FilteredContents"))
            {
                UpdateFilteredContents();
            }
        }
        /// <summary>
        /// 表示しているコンテンツリストを更新する
        /// </summary>
        private void UpdateFilteredContents()
        {
            // Every change clears the list and creates a new row for each filtered content, and
            // each new row subscribes to its metadata's PropertyChanged.
            DispatcherHelper.Run(() =>
            {
                m_filteredCollection.Clear();
                var filteredList = RootViewModel.ContentsListManager.FilteredContents;
                foreach (var content in filteredList)
                {
                    FilteredCollection.Add(new ContentsListItemViewModel(content));
                }
            });
        }
        /// <summary>
        /// 検索条件のアイテムリストを初期化する
        /// </summary>
        private void InitializeSearchItems()
        {
            // Builds the layout that RegisterUserDefinedSearchItem and SearchContentsCustum depend
            // on: the preset at 0, a separator at 1, then the user-defined entries, then a second
            // separator, then the detail entry last.
            SearchItemCollection.Clear();

            // デフォルト
            var emptySearchCondition = new CommonSearchCondition();
            SearchItemCollection.Add(new SearchItemViewModel(
                SearchItemViewModel.SearchComboboxItemType.SearchItem,
                "すべての録画番組",
                SearchItemViewModel.ContentSearchType.Preset, emptySearchCondition));
            SearchItemCollection.Add(new SearchItemViewModel(SearchItemViewModel.SearchComboboxItemType.Separator));

            // 登録済み検索条件
            foreach (var preset in RootViewModel.ContentsSearchManager.RegisteredSearchConditions.Values)
            {
                // Registered conditions keyed "---" get no combo box entry.
                if (preset.Key != "---")
                {
                    SearchItemCollection.Add(new SearchItemViewModel(
                        SearchItemViewModel.SearchComboboxItemType.SearchItem,
                        preset.Key,
                        SearchItemViewModel.ContentSearchType.UserDefined,
                        preset.Value));
                }
            }
            // 登録済み検索条件の後ろに区切り、最後に詳細検索 (RegisterUserDefinedSearchItem と SearchContentsCustum が使う)
            SearchItemCollection.Add(new SearchItemViewModel(SearchItemViewModel.SearchComboboxItemType.Separator));
            SearchItemCollection.Add(new SearchItemViewModel(
                SearchItemViewModel.SearchComboboxItemType.SearchItem,
                "詳細検索",
                SearchItemViewModel.ContentSearchType.Detail, new CommonSearchCondition()));
            // Selecting index 0 starts the first search, using an empty condition and an empty
            // keyword.
            SelectedSearchItemViewModel = SearchItemCollection[0];
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Only the first dragged element's type is checked; a list whose first element is a
        /// WriteItemViewModel counts as a drop from the write list.
        /// </summary>
        private void DropSpecifications_DragDrop(object sender, DragEventArgs args)
        {
            // 書き込みリストのアイテムがドロップされた場合
            var draggedItems = args.Data.GetData(typeof(List<object>)) as List<object>;
            if (draggedItems != null && draggedItems.Count > 0)
            {
                if (draggedItems[0] is WriteItemViewModel)
                {
                    RootViewModel.WriterViewModel.RemoveContentsCommand.Execute(null);
                }
            }
        }
        private void DropSpecifications_DragOver(object sender, DragEventArgs args)
        {
            // Move is offered only when the source allows it and the data holds a List<object>. If
            // evaluating this throws, the exception is swallowed and Effects keeps whatever value
            // it already had.
            try
            {
                if (args.AllowedEffects.HasFlag(DragDropEffects.Move) &&
                    args.Data.GetDataPresent(typeof(List<object>)))
                {
                    args.Effects = DragDropEffects.Move;
                }
                else
                {
                    args.Effects = DragDropEffects.None;
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
