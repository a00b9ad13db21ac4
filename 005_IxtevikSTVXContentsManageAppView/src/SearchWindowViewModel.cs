/*
 * Backs a search window for recorded contents, where the user picks a registered condition or the
 * "---" detail entry, edits its keyword, broadcast, station, state and genre fields, and then
 * searches. ShowSearchWindow refreshes the search manager, rebuilds the item list and option lists
 * with UpdateSearchSettingItems, and then calls SelectCondition. SelectCondition's assignment to
 * SelectedSearchItemViewModel runs UpdateSearchSetting, which snapshots the chosen condition into
 * the m_origin fields and copies it into the selected properties. Every field setter then calls
 * UpdateHasChange, so HasChange and the command states follow the user's edits. Registering or
 * deleting goes through the manager first, then rebuilds the list and tells the content list.
 * GenreViewModel pairs a display name with a main and sub genre code.
 */
using Ixtevik.DigitalTV;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.MvvmToolkit;
using Ixtevik.MvvmToolkit.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Ixtevik.STVXContentsManageApp.ViewModel
{
    /// <summary>
    /// RootViewModel comes from the base, which gets it from the constructor; it supplies
    /// ContentsSearchManager and ContentListViewModel.
    /// </summary>
    public class SearchWindowViewModel : ChildViewModel
    {
        /// <summary>
        /// Label of the leading "all" entry in the main genre list and in each sub genre list.
        /// </summary>
        private const string STRING_ALL = "すべて";
        /// <summary>
        /// Joins keywords in GetSearchKeyword; splitting in CreateCurrentSearchCondition also
        /// accepts the full-width space.
        /// </summary>
        private const string DELIMITER = " ";

        #region プロパティ

        /// <summary>
        /// 検索検索条件選択 
        /// </summary>
        private ObservableCollection<SearchItemViewModel> m_searchItemCollection;
        /// <summary>
        /// After UpdateSearchSettingItems, index 0 always holds the Detail entry "---" and the
        /// registered conditions follow it, which is why other methods read
        /// m_searchItemCollection[0].
        /// </summary>
        public ObservableCollection<SearchItemViewModel> SearchItemCollection
        {
            get { return m_searchItemCollection; }
            set { SetProperty(ref m_searchItemCollection, value); }
        }

        private SearchItemViewModel m_selectedSearchViewModel;
        /// <summary>
        /// A changed selection reloads every field from the item's condition through
        /// UpdateSearchSetting and re-evaluates the three commands whose CanExecute depends on
        /// SearchType; assigning null makes UpdateSearchSetting throw.
        /// </summary>
        public SearchItemViewModel SelectedSearchItemViewModel
        {
            get { return m_selectedSearchViewModel; }
            set
            {
                if (SetProperty(ref m_selectedSearchViewModel, value))
                {
                    UpdateSearchSetting();

                    ((DelegateCommand)RegisterConditionCommand).RaiseCanExecuteChanged();
                    ((DelegateCommand)ReRegisterConditionCommand).RaiseCanExecuteChanged();
                    ((DelegateCommand)DeleteConditionCommand).RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// 検索キーワード 
        /// </summary>
        private string m_searchKeyword = string.Empty;
        /// <summary>
        /// UpdateHasChange reads the selected item and m_originKeyword, so this setter and the
        /// other field setters expect UpdateSearchSetting to have run first.
        /// </summary>
        public string SearchKeyword
        {
            get { return m_searchKeyword; }
            set
            {
                if (SetProperty(ref m_searchKeyword, value))
                {
                    UpdateHasChange();
                }
            }
        }

        /// <summary>
        /// 番組種別 
        /// </summary>
        private List<CommonSearchCondition.BroadcastType> m_broadcastTypeList;
        public List<CommonSearchCondition.BroadcastType> BroadcastTypeList
        {
            get { return m_broadcastTypeList; }
            set { SetProperty(ref m_broadcastTypeList, value); }
        }

        private CommonSearchCondition.BroadcastType m_selectedBroadcastType;
        /// <summary>
        /// A new broadcast type rebuilds the station list and moves the station to its first entry
        /// through RefreshChannel before HasChange is recomputed.
        /// </summary>
        public CommonSearchCondition.BroadcastType SelectedBroadcastType
        {
            get { return m_selectedBroadcastType; }
            set
            {
                if (SetProperty(ref m_selectedBroadcastType, value))
                {
                    RefreshChannel();
                    UpdateHasChange();
                }
            }
        }

        /// <summary>
        /// 放送局一覧 
        /// </summary>
        private List<BroadcastStationViewModel> m_broadcastStationList;
        public List<BroadcastStationViewModel> BroadcastStationList
        {
            get { return m_broadcastStationList; }
            set { SetProperty(ref m_broadcastStationList, value); }
        }

        private BroadcastStationViewModel m_selectedBroadcastStation;
        /// <summary>
        /// Null when the current broadcast type has no active station list.
        /// </summary>
        public BroadcastStationViewModel SelectedBroadcastStation
        {
            get { return m_selectedBroadcastStation; }
            set
            {
                if (SetProperty(ref m_selectedBroadcastStation, value))
                {
                    UpdateHasChange();
                }
            }
        }

        /// <summary>
        /// 視聴状態
        /// </summary>
        private List<CommonSearchCondition.IsWatchingType> m_viewStateList;
        public List<CommonSearchCondition.IsWatchingType> ViewStateList
        {
            get { return m_viewStateList; }
            set { SetProperty(ref m_viewStateList, value); }
        }

        private CommonSearchCondition.IsWatchingType m_selectedViewState;
        public CommonSearchCondition.IsWatchingType SelectedViewState
        {
            get { return m_selectedViewState; }
            set
            {
                if (SetProperty(ref m_selectedViewState, value))
                {
                    UpdateHasChange();
                }
            }
        }

        /// <summary>
        /// プロテクト状態
        /// </summary>
        private List<CommonSearchCondition.IsProtectedType> m_protectionStateList;
        public List<CommonSearchCondition.IsProtectedType> ProtectionStateList
        {
            get { return m_protectionStateList; }
            set { SetProperty(ref m_protectionStateList, value); }
        }

        private CommonSearchCondition.IsProtectedType m_selectedProtectionState;
        public CommonSearchCondition.IsProtectedType SelectedProtectionState
        {
            get { return m_selectedProtectionState; }
            set
            {
                if (SetProperty(ref m_selectedProtectionState, value))
                {
                    UpdateHasChange();
                }
            }
        }

        /// <summary>
        /// 録画結果
        /// </summary>
        private List<CommonSearchCondition.RecordResultType> m_recordResultList;
        public List<CommonSearchCondition.RecordResultType> RecordResultList
        {
            get { return m_recordResultList; }
            set { SetProperty(ref m_recordResultList, value); }
        }

        private CommonSearchCondition.RecordResultType m_selectedRecordResult;
        public CommonSearchCondition.RecordResultType SelectedRecordResult
        {
            get { return m_selectedRecordResult; }
            set
            {
                if (SetProperty(ref m_selectedRecordResult, value))
                {
                    UpdateHasChange();
                }
            }
        }

        /// <summary>
        /// メインジャンル一覧 
        /// </summary>
        private List<GenreViewModel> m_mainGenreList;
        public List<GenreViewModel> MainGenreList
        {
            get { return m_mainGenreList; }
            set { SetProperty(ref m_mainGenreList, value); }
        }

        private GenreViewModel m_selectedMainGenre;
        /// <summary>
        /// A new main genre swaps in its sub genre list and selects that list's first ("all") entry
        /// through RefreshSubGenre.
        /// </summary>
        public GenreViewModel SelectedMainGenre
        {
            get { return m_selectedMainGenre; }
            set
            {
                if (SetProperty(ref m_selectedMainGenre, value))
                {
                    RefreshSubGenre();
                    UpdateHasChange();
                }
            }
        }

        /// <summary>
        /// サブジャンル一覧 
        /// </summary>
        private Dictionary<byte, List<GenreViewModel>> m_subGenreDictionary;
        /// <summary>
        /// Holds the list stored in m_subGenreDictionary for the selected main genre code; the
        /// dictionary above maps each code to its sub genres, and the main "all" code 255 maps to
        /// an empty list.
        /// </summary>
        private List<GenreViewModel> m_subGenreList;
        public List<GenreViewModel> SubGenreList
        {
            get { return m_subGenreList; }
            set { SetProperty(ref m_subGenreList, value); }
        }

        private GenreViewModel m_selectedSubGenre;
        public GenreViewModel SelectedSubGenre
        {
            get { return m_selectedSubGenre; }
            set
            {
                if (SetProperty(ref m_selectedSubGenre, value))
                {
                    UpdateHasChange();
                }
            }
        }

        private bool m_canSelectSubGenre;
        /// <summary>
        /// False while the main genre is the "all" entry (code 255), whose sub genre list is empty.
        /// </summary>
        public bool CanSelectSubGenre
        {
            get { return m_canSelectSubGenre; }
            set { SetProperty(ref m_canSelectSubGenre, value); }
        }

        /// <summary>
        /// 検索条件変更有無
        /// </summary>
        private bool m_hasChange;
        /// <summary>
        /// Only the register command depends on HasChange, so it is the only one refreshed here.
        /// </summary>
        public bool HasChange
        {
            get { return m_hasChange; }
            set 
            {
                if (SetProperty(ref m_hasChange, value))
                {
                    ((DelegateCommand)RegisterConditionCommand).RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Snapshot of the selected item's condition taken in UpdateSearchSetting; UpdateHasChange
        /// compares the current selections against it. The genre fields are compared by reference,
        /// so they only match while they come from the same MainGenreList and m_subGenreDictionary
        /// instances as the selections.
        /// </summary>
        private string m_originKeyword;
        private CommonSearchCondition.BroadcastType m_originBroadcastType;
        private BroadcastStationViewModel m_originBroadcastStation;
        private CommonSearchCondition.IsWatchingType m_originViewState;
        private CommonSearchCondition.IsProtectedType m_originProtectionState;
        private CommonSearchCondition.RecordResultType m_originRecordResult;
        private GenreViewModel m_originMainGenre;
        private GenreViewModel m_originSubGenre;

        /// <summary>
        /// 検索ウィンドウ終了
        /// </summary>
        private bool m_isClosed;
        /// <summary>
        /// Set to true by the search and cancel commands just before the window detaches itself
        /// from the content list.
        /// </summary>
        public bool IsClosed
        {
            get { return m_isClosed; }
            set { SetProperty(ref m_isClosed, value); }
        }

        /// <summary>
        /// 名前をつけて登録パネル
        /// </summary>
        private RegisterConditionViewModel m_registerConditionViewModel;
        /// <summary>
        /// Naming panel, created with this window as its owner by register (on a Detail entry) and
        /// by re-register.
        /// </summary>
        public RegisterConditionViewModel RegisterConditionViewModel
        {
            get { return m_registerConditionViewModel; }
            set { SetProperty(ref m_registerConditionViewModel, value); }
        }

        /// <summary>
        /// ダイアログ
        /// </summary>
        private DialogViewModel m_dialogViewModel;
        /// <summary>
        /// Confirmation dialog; each OK callback assigns null to dismiss it.
        /// </summary>
        public DialogViewModel DialogViewModel
        {
            get { return m_dialogViewModel; }
            set { SetProperty(ref m_dialogViewModel, value); }
        }

        #endregion

        #region コマンド

        /// <summary>
        /// A Detail entry can always be registered; a user-defined entry only once it has edits.
        /// For example, with a preset selected and nothing changed this returns false, and typing
        /// one character sets HasChange, which enables it.
        /// </summary>
        private bool CanExecuteRegisterConditionCommand()
        {
            return (m_selectedSearchViewModel.SearchType != SearchItemViewModel.ContentSearchType.UserDefined || HasChange);
        }

        /// <summary>
        /// A user-defined entry is overwritten under its own name after confirmation; a Detail
        /// entry opens the naming panel instead. The registration runs via Task.Run, and the dialog
        /// is cleared without waiting for it.
        /// </summary>
        private void RegisterConditionCommandExecute()
        {
            switch (m_selectedSearchViewModel.SearchType)
            {
                case SearchItemViewModel.ContentSearchType.UserDefined: // 上書き確認
                    DialogViewModel = new DialogViewModel("上書きしますか？",
                                                          () => 
                                                          {
                        Task.Run(() => RegisterSearchCondition(m_selectedSearchViewModel.Name));
                        DialogViewModel = null;
                    },
                                                          true,
                    null,
                    true);
                    break;

                case SearchItemViewModel.ContentSearchType.Detail:
                    RegisterConditionViewModel = new RegisterConditionViewModel(this);
                    break;
            }
        }

        public ICommand RegisterConditionCommand
        {
            get
            {
                if (m_registerConditionCommand == null)
                {
                    m_registerConditionCommand = new DelegateCommand(RegisterConditionCommandExecute, CanExecuteRegisterConditionCommand);
                }
                return m_registerConditionCommand;
            }
        }
        private DelegateCommand m_registerConditionCommand;

        /// <summary>
        /// Re-registering is offered only for user-defined entries.
        /// </summary>
        private bool CanExecuteReRegisterConditionCommand()
        {
            if (m_selectedSearchViewModel.SearchType == SearchItemViewModel.ContentSearchType.UserDefined)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Opens the same naming panel as registering a Detail entry.
        /// </summary>
        private void ReRegisterConditionCommandExecute()
        {
            RegisterConditionViewModel = new RegisterConditionViewModel(this);
        }

        public ICommand ReRegisterConditionCommand
        {
            get
            {
                if (m_reRegisterConditionCommand == null)
                {
                    m_reRegisterConditionCommand = new DelegateCommand(ReRegisterConditionCommandExecute, CanExecuteReRegisterConditionCommand);
                }
                return m_reRegisterConditionCommand;
            }
        }
        private DelegateCommand m_reRegisterConditionCommand;


        /// <summary>
        /// Only user-defined entries can be deleted.
        /// </summary>
        private bool CanExecuteDeleteConditionCommand()
        {
            if (m_selectedSearchViewModel.SearchType == SearchItemViewModel.ContentSearchType.UserDefined)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// After confirmation, UnRegisterSearchCondition runs via Task.Run with the selected
        /// entry's name, and the dialog is dismissed at once.
        /// </summary>
        private void DeleteConditionCommandExecute()
        {
            DialogViewModel = new DialogViewModel("削除しますか？",
                                                    () => 
                                                    {
                Task.Run(() => UnRegisterSearchCondition(m_selectedSearchViewModel.Name));
                DialogViewModel = null;
            },
            true,
            null,
            true);
        }

        public ICommand DeleteConditionCommand
        {
            get
            {
                if (m_deleteConditionCommand == null)
                {
                    m_deleteConditionCommand = new DelegateCommand(DeleteConditionCommandExecute, CanExecuteDeleteConditionCommand);
                }
                return m_deleteConditionCommand;
            }
        }
        private DelegateCommand m_deleteConditionCommand;

        private bool CanExecuteSearchCommand()
        {
            return true;
        }

        /// <summary>
        /// Closes and detaches the window, then searches. An unedited user-defined entry is
        /// searched by its registered name; a Detail entry, or a preset with any edit (say, another
        /// station), is searched with a condition built from the current fields, and the preset
        /// itself stays unchanged.
        /// </summary>
        private void SearchCommandExecute()
        {
            Task.Run(() => 
            {
                IsClosed = true;
                RootViewModel.ContentListViewModel.SearchWindowViewModel = null;
                if (SelectedSearchItemViewModel.SearchType == SearchItemViewModel.ContentSearchType.UserDefined && !HasChange)
                {
                    RootViewModel.ContentListViewModel.SearchContentsPreset(SelectedSearchItemViewModel.Name);
                }
                else
                {
                    CommonSearchCondition condition = CreateCurrentSearchCondition();
                    RootViewModel.ContentListViewModel.SearchContentsCustum(condition);
                }
            });
        }

        public ICommand SearchCommand
        {
            get
            {
                if (m_searchCommand == null)
                {
                    m_searchCommand = new DelegateCommand(SearchCommandExecute, CanExecuteSearchCommand);
                }
                return m_searchCommand;
            }
        }
        private DelegateCommand m_searchCommand;

        private bool CanExecuteCancelCommand()
        {
            return true;
        }

        /// <summary>
        /// Closes and detaches the window the same way as the search command, but runs no search.
        /// </summary>
        private void CancelCommandExecute()
        {
            Task.Run(() => 
            {
                IsClosed = true;
                RootViewModel.ContentListViewModel.SearchWindowViewModel = null;
            });
        }

        public ICommand CancelCommand
        {
            get
            {
                if (m_cancelCommand == null)
                {
                    m_cancelCommand = new DelegateCommand(CancelCommandExecute, CanExecuteCancelCommand);
                }
                return m_cancelCommand;
            }
        }
        private DelegateCommand m_cancelCommand;

        #endregion

        #region メソッド

        /// <summary>
        /// Only the item collection is created here; the option lists stay null until
        /// ShowSearchWindow runs.
        /// </summary>
        public SearchWindowViewModel(ContentsManageViewModel rootViewModel)
            : base(rootViewModel)
        {
            m_searchItemCollection = new ObservableCollection<SearchItemViewModel>();
        }

        /// <summary>
        /// Fills and selects everything at once from the given condition.
        /// </summary>
        public SearchWindowViewModel(ContentsManageViewModel rootVeiwModel, CommonSearchCondition condition)
            : this(rootVeiwModel)
        {
            ShowSearchWindow(condition);
        }

        /// <summary>
        /// The order matters: the manager's registered conditions are refreshed before the list is
        /// built from them, and SelectCondition needs the rebuilt list and genre tables. The given
        /// condition becomes the Detail entry and is then found by reference.
        /// </summary>
        public void ShowSearchWindow(CommonSearchCondition condition)
        {
            RootViewModel.ContentsSearchManager.SetSearchConditions();
            UpdateSearchSettingItems(condition);
            SelectCondition(condition);
        }

        /// <summary>
        /// Builds a condition from the current fields and registers it under name. A failure code
        /// is returned at once and the window is left as it was. On success the list is rebuilt,
        /// the selection moves to an item holding this same condition object (or the Detail entry
        /// if none does), and the content list gets the new item. The manager's code is returned
        /// either way.
        /// </summary>
        public int RegisterSearchCondition(string name)
        {
            CommonSearchCondition condition = CreateCurrentSearchCondition();
            int ret = RootViewModel.ContentsSearchManager.RegistSearchCondition(name, condition);
            if (!PixResult.IsSuccess(ret))
            {
                return ret;
            }

            // Read before the rebuild, because UpdateSearchSettingItems clears the collection; the
            // Detail entry keeps its condition.
            CommonSearchCondition presetCondition = m_searchItemCollection[0].SearchCondigion;
            UpdateSearchSettingItems(presetCondition);
            SelectCondition(condition);

            RootViewModel.ContentListViewModel.RegisterUserDefinedSearchItem(name, condition);

            return ret;
        }

        /// <summary>
        /// Deletes name through the manager and returns its code. Only on success does it rebuild
        /// the list, reselect the Detail entry through its condition and remove the item from the
        /// content list.
        /// </summary>
        public int UnRegisterSearchCondition(string name)
        {
            int ret = RootViewModel.ContentsSearchManager.DeleteRegisteredSearchCondition(name);
            if (!PixResult.IsSuccess(ret))
            {
                return ret;
            }

            // Taken before UpdateSearchSettingItems clears the collection.
            CommonSearchCondition condition = m_searchItemCollection[0].SearchCondigion;
            UpdateSearchSettingItems(condition);
            SelectCondition(condition);

            RootViewModel.ContentListViewModel.UnregisterUserDefinedSearchItem(name);
            return ret;
        }

        /// <summary>
        /// The item list is rebuilt inside DispatcherHelper.Run, while the option lists and genre
        /// tables are assigned outside it. MainGenreList must be assigned before
        /// CreateSubGenreDictionary, which reads m_mainGenreList.
        /// </summary>
        private void UpdateSearchSettingItems(CommonSearchCondition condition)
        {
            var searchManager = RootViewModel.ContentsSearchManager;

            DispatcherHelper.Run(
                () =>
                {
                    SearchItemCollection.Clear();
                    // Each value pairs a registered name (Key) with its condition (Value); a
                    // registered name equal to "---" is skipped, since the Detail entry added at
                    // index 0 uses that name.
                    foreach (var pair in searchManager.RegisteredSearchConditions.Values)
                    {
                        if (pair.Key.Equals("---"))
                        {
                            continue;
                        }
                        SearchItemCollection.Add(new SearchItemViewModel(SearchItemViewModel.SearchComboboxItemType.SearchItem, pair.Key, SearchItemViewModel.ContentSearchType.UserDefined, pair.Value));
                    }

                    SearchItemCollection.Insert(0, new SearchItemViewModel(SearchItemViewModel.SearchComboboxItemType.SearchItem, "---", SearchItemViewModel.ContentSearchType.Detail, condition));
                });

            BroadcastTypeList = searchManager.BroadcastingSearchList;
            ViewStateList = searchManager.WatchingTypeList;
            ProtectionStateList = searchManager.ProtectedTypeList;
            RecordResultList = searchManager.RecResultTypeList;
            MainGenreList = CreateMainGenres();
            m_subGenreDictionary = CreateSubGenreDictionary();
        }

        /// <summary>
        /// Matches by object identity, not by content. When several items hold the same condition,
        /// the last match wins, so a registered entry is preferred over the Detail entry at index
        /// 0; with no match, the Detail entry is selected.
        /// </summary>
        private void SelectCondition(CommonSearchCondition condition)
        {
            var firstItem = m_searchItemCollection[0];
            var conditionViewModels = m_searchItemCollection.Where(vm => ReferenceEquals(vm.SearchCondigion, condition));
            var selectedViewModel = conditionViewModels.LastOrDefault();
            if (selectedViewModel is null)
            {
                SelectedSearchItemViewModel = SearchItemCollection[0];
            }
            else
            {
                SelectedSearchItemViewModel = selectedViewModel;
            }
        }

        /// <summary>
        /// Each origin is set just before its property, but the HasChange values computed along the
        /// way mix new and old origins; only the final UpdateHasChange counts. Setting the
        /// broadcast type and the main genre also fires RefreshChannel and RefreshSubGenre, which
        /// pick first entries; the lines after them then set the station list, sub genre list and
        /// selections explicitly, which is needed as well when the type or main genre did not
        /// change and those refreshes did not run. The condition's genre code is expected to be
        /// present in MainGenreList.
        /// </summary>
        private void UpdateSearchSetting()
        {
            if (m_selectedSearchViewModel == null)
            {
                throw new InvalidOperationException("SelectedSerchViewModel == null");
            }

            var searchManager = RootViewModel.ContentsSearchManager;
            CommonSearchCondition condition = m_selectedSearchViewModel.SearchCondigion;

            m_originKeyword = GetSearchKeyword(condition.KeyWords);
            SearchKeyword = m_originKeyword;

            m_originBroadcastType = condition.Broadcasttype;
            SelectedBroadcastType = m_originBroadcastType;

            BroadcastStationList = GetBroadcastStationList(SelectedBroadcastType);

            m_originBroadcastStation = GetBroadcastStation(condition.BroadcastStaionEx.ServiceId, condition.BroadcastStaionEx.ServiceName);
            SelectedBroadcastStation = m_originBroadcastStation;

            m_originViewState = condition.IsWatchingtype;
            SelectedViewState = m_originViewState;

            m_originProtectionState = condition.IsProtectedtype;
            SelectedProtectionState = m_originProtectionState;

            m_originRecordResult = condition.RecordResulttype;
            SelectedRecordResult = m_originRecordResult;

            m_originMainGenre = GetMainGenreViewModel(condition.Genre);
            SelectedMainGenre = m_originMainGenre;

            SubGenreList = m_subGenreDictionary[SelectedMainGenre.MainGenreCode];
            m_originSubGenre = GetSubGenreViewModel(condition.Genre);
            SelectedSubGenre = m_originSubGenre;
            CanSelectSubGenre = SelectedMainGenre.MainGenreCode != 255;

            UpdateHasChange();
        }

        /// <summary>
        /// Joins the keywords with spaces and then removes the trailing delimiter. Example:
        /// ["news","sports"] gives "news sports " (length 12), whose last space is at index 11, and
        /// removing from there leaves "news sports". A null or empty list gives an empty string.
        /// </summary>
        private string GetSearchKeyword(List<string> keywordList)
        {
            string keyword = string.Empty;

            if (keywordList != null)
            {
                foreach (string s in keywordList)
                {
                    keyword += s + DELIMITER;
                }

                if (keyword.Length > 0)
                {
                    keyword = keyword.Remove(keyword.LastIndexOf(DELIMITER));
                }
            }

            return keyword;
        }

        /// <summary>
        /// Returns an empty list when the type has no active station entry, or when that entry is
        /// null; the inactive list is then ignored. Otherwise it starts with an "all" entry
        /// (ServiceId 0, empty name), followed by the active stations and then any inactive ones.
        /// </summary>
        private List<BroadcastStationViewModel> GetBroadcastStationList(CommonSearchCondition.BroadcastType type)
        {
            var stationList = new List<BroadcastStationViewModel>();
            var searchMgr = RootViewModel.ContentsSearchManager;

            bool getResult1st = false;
            bool getResult2nd = false;
            getResult1st = searchMgr.BroadcastServiceList.TryGetValue(type, out var activateChannelLit);
            getResult2nd = searchMgr.BroadcastServiceList_InActive.TryGetValue(type, out var inActivateChannelList);

            if (getResult1st && (activateChannelLit != null))
            {
                CommonSearchCondition.BroadCastStation allStation = new CommonSearchCondition.BroadCastStation();
                allStation.ServiceId = 0;
                allStation.ServiceName = string.Empty;
                stationList.Add(new BroadcastStationViewModel(allStation));

                foreach (var channelInfo in activateChannelLit)
                {
                    stationList.Add(new BroadcastStationViewModel(channelInfo));
                }
                if (getResult2nd)
                {
                    if (inActivateChannelList != null && inActivateChannelList.Count > 0)
                    {
                        foreach (var channelInfo in inActivateChannelList)
                        {
                            stationList.Add(new BroadcastStationViewModel(channelInfo));
                        }
                    }
                }
            }

            return stationList;
        }

        /// <summary>
        /// ServiceId 0 matches by id alone, which finds the leading "all" entry; any other id needs
        /// the name to match too. Null is returned when the station is not in the current list.
        /// </summary>
        private BroadcastStationViewModel GetBroadcastStation(ushort serviceId, string serviceName)
        {
            //serviceID==0は無条件
            if (serviceId == 0)
            {
                var stationViewModels = BroadcastStationList
                    .Where(station => station.BroadcastStation.ServiceId == serviceId);
                return stationViewModels.FirstOrDefault();
            }
            else
            {
                var stationViewModels = BroadcastStationList
                    .Where(station => (station.BroadcastStation.ServiceId == serviceId) && (station.BroadcastStation.ServiceName.Equals(serviceName)));
                return stationViewModels.FirstOrDefault();
            }

        }

        /// <summary>
        /// Index 0 of the manager's genre names is skipped, and the name at index i gets main code
        /// i - 1, so index 3 yields code 2. Null or empty names are skipped but keep their index,
        /// so codes can have gaps. The "all" entry comes first, with code 255.
        /// </summary>
        private List<GenreViewModel> CreateMainGenres()
        {
            List<GenreViewModel> genreList = new List<GenreViewModel>();
            List<string> genreNames = RootViewModel.ContentsSearchManager.GenreList;

            genreList.Add(new GenreViewModel(STRING_ALL, 255, 255));

            for (int i = 1; i < genreNames.Count; ++i)
            {
                string genreName = genreNames[i];
                if (genreName != null && !genreName.Equals(string.Empty))
                {
                    genreList.Add(new GenreViewModel(genreNames[i], (byte)(i - 1), 255));
                }
            }

            return genreList;
        }

        /// <summary>
        /// The main "all" code maps to an empty list. Every other main genre looks up its sub genre
        /// names by its display name, so the manager must have an entry for each name. As with main
        /// genres, index 0 is skipped and index j gets sub code j - 1, after a leading "all" entry
        /// with sub code 255.
        /// </summary>
        private Dictionary<byte, List<GenreViewModel>> CreateSubGenreDictionary()
        {
            Dictionary<byte, List<GenreViewModel>> subDictionary = new Dictionary<byte, List<GenreViewModel>>();

            if (m_mainGenreList == null)
            {
                return subDictionary;
            }

            Dictionary<string, List<string>> subGenreNames = RootViewModel.ContentsSearchManager.SubGenreList;

            subDictionary.Add(m_mainGenreList[0].MainGenreCode, new List<GenreViewModel>());

            for (int i = 1; i < m_mainGenreList.Count; ++i)
            {
                GenreViewModel genreViewModel = m_mainGenreList[i];
                byte mainGenreCode = genreViewModel.MainGenreCode;

                List<GenreViewModel> subGenreList = new List<GenreViewModel>();
                subGenreList.Add(new GenreViewModel(STRING_ALL, mainGenreCode, 255));

                List<string> subGenreName = subGenreNames[genreViewModel.Name];
                for (int j = 1; j < subGenreName.Count; ++j)
                {
                    string subGenreNameString = subGenreName[j];
                    if (!subGenreNameString.Equals(string.Empty))
                    {
                        subGenreList.Add(new GenreViewModel(subGenreNameString, mainGenreCode, (byte)(j - 1)));
                    }
                }

                subDictionary.Add(mainGenreCode, subGenreList);
            }

            return subDictionary;
        }

        /// <summary>
        /// Linear search by code; returns null when no entry matches.
        /// </summary>
        private GenreViewModel GetMainGenreViewModel(Genre genre)
        {
            foreach (var viewModel in MainGenreList)
            {
                if (viewModel.MainGenreCode == genre.GenreCode)
                {
                    return viewModel;
                }
            }

            return null;
        }

        /// <summary>
        /// The dictionary indexer throws when the genre code has no table; a sub code of 255
        /// matches the list's "all" entry.
        /// </summary>
        private GenreViewModel GetSubGenreViewModel(Genre genre)
        {
            List<GenreViewModel> subGenreList = m_subGenreDictionary[genre.GenreCode];

            foreach (var viewModel in subGenreList)
            {
                if (viewModel.SubGenreCode == genre.SubGenreCode)
                {
                    return viewModel;
                }
            }

            return null;
        }

        /// <summary>
        /// The first entry is the "all" sub genre, or null for the empty list of the main "all"
        /// entry.
        /// </summary>
        private void RefreshSubGenre()
        {
            SubGenreList = m_subGenreDictionary[SelectedMainGenre.MainGenreCode];
            if (SubGenreList.Count == 0)
            {
                SelectedSubGenre = null;
            }
            else
            {
                SelectedSubGenre = SubGenreList[0];
            }

            CanSelectSubGenre = (SelectedMainGenre.MainGenreCode != 255);
        }

        /// <summary>
        /// Rebuilds the stations for the selected type and selects the first, which is the "all"
        /// entry, or null when the list is empty.
        /// </summary>
        private void RefreshChannel()
        {
            BroadcastStationList = GetBroadcastStationList(SelectedBroadcastType);
            if (BroadcastStationList.Count == 0)
            {
                SelectedBroadcastStation = null;
            }
            else
            {
                SelectedBroadcastStation = BroadcastStationList[0];
            }
        }

        /// <summary>
        /// Two null stations count as equal through ReferenceEquals; otherwise the station is
        /// compared by reference, or through its own Equals when the origin is not null.
        /// </summary>
        private void UpdateHasChange()
        {
            CommonSearchCondition condition = m_selectedSearchViewModel.SearchCondigion;

            bool isSame = m_originKeyword.Equals(m_searchKeyword) &&
                          (m_originBroadcastType == m_selectedBroadcastType) &&
                          (m_originViewState == m_selectedViewState) &&
                          (m_originProtectionState == m_selectedProtectionState) &&
                          (m_originRecordResult == m_selectedRecordResult) &&
                          ReferenceEquals(m_originMainGenre, m_selectedMainGenre) &&
                          ReferenceEquals(m_originSubGenre, m_selectedSubGenre) &&
                          (ReferenceEquals(m_originBroadcastStation, m_selectedBroadcastStation) || ((m_originBroadcastStation != null) && m_originBroadcastStation.Equals(m_selectedBroadcastStation)));

            HasChange = !isSame;
        }

        /// <summary>
        /// Builds a new, non-preset condition from the current fields.
        /// </summary>
        private CommonSearchCondition CreateCurrentSearchCondition()
        {
            CommonSearchCondition condition = new CommonSearchCondition();

            if (m_searchKeyword != null && m_searchKeyword.Length > 0)
            {
                condition.KeyWords.AddRange(m_searchKeyword.Split(new char[2] { ' ', '　' }));
            }

            // The selected station is null when the broadcast type has no active stations. In
            // that case ServiceId 0 with an empty name, meaning all stations, is written.
            if (SelectedBroadcastStation != null)
            {
                CommonSearchCondition.BroadCastStation broadCastStation = SelectedBroadcastStation.BroadcastStation;
                condition.BroadcastStaionEx.ServiceId = broadCastStation.ServiceId;
                condition.BroadcastStaionEx.ServiceName = broadCastStation.ServiceName;
            }
            else
            {
                condition.BroadcastStaionEx.ServiceId = 0;
                condition.BroadcastStaionEx.ServiceName = string.Empty;
            }

            condition.Broadcasttype = SelectedBroadcastType;
            // Needs a selected main genre; a missing sub genre is written as 255, the code of the
            // "all" entry.
            condition.Genre.GenreCode = SelectedMainGenre.MainGenreCode;
            condition.Genre.SubGenreCode = (SelectedSubGenre == null) ? (byte)255 : SelectedSubGenre.SubGenreCode;

            condition.IsPreset = false;

            condition.IsWatchingtype = SelectedViewState;
            condition.IsProtectedtype = SelectedProtectionState;
            condition.RecordResulttype = SelectedRecordResult;

            return condition;
        }

        #endregion
    }

    /// <summary>
    /// ToString returns the name, so controls that show items through ToString display it.
    /// GetSearchGenre turns the two codes back into a Genre; both codes default to 255.
    /// </summary>
    public class GenreViewModel : ViewModel
    {
        public string Name { get; private set; }
        public byte MainGenreCode { get; private set; }
        public byte SubGenreCode { get; private set; }

        public GenreViewModel(string name, byte mainGenreCode = 255, byte subGenreCode = 255)
        {
            Name = name;
            MainGenreCode = mainGenreCode;
            SubGenreCode = subGenreCode;
        }

        public Genre GetSearchGenre()
        {
            Genre genre = new Genre();
            genre.GenreCode = MainGenreCode;
            genre.SubGenreCode = SubGenreCode;
            return genre;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
