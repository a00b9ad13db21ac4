/// <summary>
/// 録画一覧
/// </summary>

using System;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Controls.Primitives;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Input;
using System.Windows.Threading;
using System.Runtime.Remoting.Messaging;
using Ixtevik.Tracer;
using Ixtevik.DTV_X.Config;
using Ixtevik.DTV_X.View.Dialog;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.DTV_X.View.RemoconWindow.ListCommons;
using Ixtevik.DTV_X.View.RemoconKeyboard;
using Ixtevik.DTV_X.View.SearchConditionWindow;
using Ixtevik.DTV_X.Model;


namespace Ixtevik.DTV_X.View.RemoconWindow.ContentsList
{
    /// <summary>
    /// RemoconContentsList.xaml の相互作用ロジック
    /// </summary>
    public partial class RemoconContentsList : UserControl, IViewPanel
    {
        /// <summary>
        /// Delegate type that lets MultipleSelectionTaskCompleted queue FocusItem on the Dispatcher
        /// with a single ContentMetadata argument through BeginInvoke.
        /// </summary>
        private delegate void DelFocusItem(ContentMetadata data);

        /// <summary>
        /// State of the list area. UpdateRecordListVisibility is the only method that assigns
        /// m_listState. ContentsListViewModel_PropertyChanged reads it when ContentMetadatas
        /// changes: from Clear it moves to Search, and from any other state it moves to Result. A
        /// filtered search therefore goes Clear, then Search on the next change, then Result on the
        /// change after that.
        /// </summary>
        private enum ListState
        {
            /// <summary>
            /// Set by GetSearchResultCallback when a fetch fails. It shows no message, so the list
            /// stays visible, and it re-enables only the condition combo box.
            /// </summary>
            Idle = 0,
            /// <summary>
            /// Loading message is shown, the load detector is reset, and both the condition combo
            /// box and the show-all button are disabled until Result.
            /// </summary>
            Search = 1,
            /// <summary>
            /// Shows the list, or a "no recordings" or "no match" message taken from the view-model
            /// counts, and re-enables both controls.
            /// </summary>
            Result = 2,
            /// <summary>
            /// Entered by GetSearchResult when a non-null condition starts. It shows the loading
            /// message but leaves the controls enabled, and it makes the next ContentMetadatas
            /// change go to Search instead of Result.
            /// </summary>
            Clear = 3,
        }

        /// <summary>
        /// Passed to every SetVideoSizeZeroAndTransit call that changes panel. It stays null until
        /// SetMediator is called.
        /// </summary>
        private ITransitionMediator m_mediator;
        /// <summary>
        /// CollectionViewSource taken from the "listingDataView" resource. Its SortDescriptions
        /// decide the order of lbRecordList.Items, so every index used in this class refers to
        /// sorted order.
        /// </summary>
        private CollectionViewSource m_listingDataView;
        /// <summary>
        /// Host that AddVideoScreen stores and RemoveVideoScreen hands back. ctlContentsList_Loaded
        /// puts it back into grdPinP if the grid lost it while the control was unloaded.
        /// </summary>
        private WindowsFormsHost m_videoScreenForm;
        /// <summary>
        /// Captured in scvwrContentList_Loaded. The focus and thumbnail code treats VerticalOffset
        /// as the index of the first visible item and ViewportHeight as the number of visible
        /// items.
        /// </summary>
        private ScrollViewer m_scrollViewer;
        /// <summary>
        /// Last item that got keyboard focus or a left click. It is the target for focus restores,
        /// the fallback item for menu and remote commands whose sender carries the view model, and
        /// the value saved on app reboot.
        /// </summary>
        private ContentMetadata m_previousFocusedContentMetadata;
        /// <summary>
        /// Focus target computed by SetFocusItemAfterMultiDelete before a bulk delete.
        /// GetNextFocusItemForFinishMultipleTask uses it when the previously focused item no longer
        /// exists.
        /// </summary>
        private ContentMetadata m_focusContentMetadataAfterMultiDelete;
        /// <summary>
        /// Background worker that receives the thumbnail and detail job from GetDetailAndThumbs.
        /// Each Loaded stops the old instance and creates a new one, and Unloaded stops it and sets
        /// it to null.
        /// </summary>
        private BackgroundInfoCollection m_pool;
        /// <summary>
        /// Counts ListBoxItem loads. When it raises AllListBoxItemLoaded,
        /// m_loadDetector_AllListBoxItemsLoaded restores focus and requests data for the visible
        /// items.
        /// </summary>
        private ListBoxItemLoadDetector m_loadDetector;
        /// <summary>
        /// Current ListState. See UpdateRecordListVisibility.
        /// </summary>
        private ListState m_listState;
        /// <summary>
        /// True only while GetSearchResult(condition, false) selects the "詳細検索" entry itself.
        /// cbSearchCondition_SelectionChanged then ignores that change instead of starting another
        /// search.
        /// </summary>
        private bool m_isSearch;
        /// <summary>
        /// True only while ctlContentsList_Loaded runs. Selection changes raised during that window
        /// make the DetailSearch entry run the stored detail search again instead of opening the
        /// search window.
        /// </summary>
        private bool m_isLoaded;
        /// <summary>
        /// Helper rebuilt together with the condition combo box. The UInt16 Tag on each
        /// ComboBoxItem is the key passed to GetItemAt to get back its ConditionItem.
        /// </summary>
        private SearchContentsListHelper m_conditionSearchItems;
        /// <summary>
        /// Condition of the last non-preset search. It is run again when the DetailSearch entry is
        /// reselected during Loaded, and it is handed to the search window as the starting state.
        /// </summary>
        private CommonSearchCondition m_lastestDetailSearchCondition;
        /// <summary>
        /// Registered condition name handed to the search window. GetDetailSearchResult sets it
        /// when the key matches a combo entry. A non-preset search clears it, and the
        /// NotSelectedKey marker is consumed after one window opening.
        /// </summary>
        private string m_lastestSearchKey;

        /// <summary>
        /// Labels for the bulk protect button. UpdateMultiSelectedButtons shows the release label
        /// only when every selected item is already protected.
        /// </summary>
        private string BTNTEXT_MULTIPROTECTION = "一括保護";
        private string BTNTEXT_MULTIRESETPROTECTION = "一括保護解除";

        //--------------------------------------------------------------------
        /// <summary>
        /// 一括選択可能
        /// </summary>
        public static readonly DependencyProperty IsVisiblebtnAllSelectProperty =
            DependencyProperty.Register("IsVisiblebtnAllSelect", typeof(bool), typeof(RemoconContentsList));

        /// <summary>
        /// 一括選択可能
        /// </summary>
        public bool IsVisiblebtnAllSelect
        {
            // Written by UpdateMultiSelectedButtons. True in multiple-select mode whenever fewer
            // items are selected than the list holds, including none. The remote SelectAll path
            // checks the button's visibility before acting.
            get { return (bool)GetValue(IsVisiblebtnAllSelectProperty); }
            set { SetValue(IsVisiblebtnAllSelectProperty, value); }
        }

        //--------------------------------------------------------------------
        /// <summary>
        /// 一括解除可能
        /// </summary>
        public static readonly DependencyProperty IsVisiblebtnCancelSelectProperty =
            DependencyProperty.Register("IsVisiblebtnCancelSelect", typeof(bool), typeof(RemoconContentsList));

        /// <summary>
        /// 一括解除可能
        /// </summary>
        public bool IsVisiblebtnCancelSelect
        {
            // Written by UpdateMultiSelectedButtons. True only in multiple-select mode with at
            // least one item selected, and it gates the remote UnselectAll path.
            get { return (bool)GetValue(IsVisiblebtnCancelSelectProperty); }
            set { SetValue(IsVisiblebtnCancelSelectProperty, value); }
        }

        //--------------------------------------------------------------------
        /// <summary>
        /// 一括再生可能
        /// </summary>
        public static readonly DependencyProperty IsVisiblebtnMultiPlayProperty =
            DependencyProperty.Register("IsVisiblebtnMultiPlay", typeof(bool), typeof(RemoconContentsList));

        /// <summary>
        /// 一括再生可能
        /// </summary>
        public bool IsVisiblebtnMultiPlay
        {
            // Written by UpdateMultiSelectedButtons, with the same truth table as
            // IsVisiblebtnCancelSelect.
            get { return (bool)GetValue(IsVisiblebtnMultiPlayProperty); }
            set { SetValue(IsVisiblebtnMultiPlayProperty, value); }
        }

        //--------------------------------------------------------------------
        /// <summary>
        /// 一括保護可能
        /// </summary>
        public static readonly DependencyProperty IsVisiblebtnMultiProtectProperty =
            DependencyProperty.Register("IsVisiblebtnMultiProtect", typeof(bool), typeof(RemoconContentsList));

        /// <summary>
        /// 一括保護可能
        /// </summary>
        public bool IsVisiblebtnMultiProtect
        {
            // True in multiple-select mode with any selection, whether the selected items are
            // protected, unprotected or mixed. MultiProtect on the remote acts only while the
            // button is visible.
            get { return (bool)GetValue(IsVisiblebtnMultiProtectProperty); }
            set { SetValue(IsVisiblebtnMultiProtectProperty, value); }
        }

        //--------------------------------------------------------------------
        /// <summary>
        /// 一括削除可能
        /// </summary>
        public static readonly DependencyProperty IsVisiblebtnMultiDeleteProperty =
            DependencyProperty.Register("IsVisiblebtnMultiDelete", typeof(bool), typeof(RemoconContentsList));

        /// <summary>
        /// 一括削除可能
        /// </summary>
        public bool IsVisiblebtnMultiDelete
        {
            // True in multiple-select mode when the selection is not entirely protected. For
            // example, with 3 items selected and 1 protected it is true, and with all 3 protected
            // it is false.
            get { return (bool)GetValue(IsVisiblebtnMultiDeleteProperty); }
            set { SetValue(IsVisiblebtnMultiDeleteProperty, value); }
        }

        //--------------------------------------------------------------------
        public static readonly DependencyProperty BtnMultiProtectTextProperty =
            DependencyProperty.Register("BtnMultiProtectText", typeof(string), typeof(RemoconContentsList));

        /// <summary>
        /// Label of the bulk protect button. UpdateMultiSelectedButtons switches it between
        /// BTNTEXT_MULTIPROTECTION and BTNTEXT_MULTIRESETPROTECTION.
        /// </summary>
        public string BtnMultiProtectText
        {
            get { return (string)GetValue(BtnMultiProtectTextProperty); }
            set { SetValue(BtnMultiProtectTextProperty, value); }
        }

        //--------------------------------------------------------------------
        public Visibility SkipPlayButtonVisibility
        {
            // Computed on every read from AppConfig. SkipPlay checks this value as well, so the
            // remote skip keys do nothing under the restricted destination, not only the button.
            get
            {
                if(AppConfig.AppDestination.Equals(AppDestination.DigitalTvRestricted))
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        #region コマンドラインボタン関連
        //========================================================================
        // 変更前情報
        //------------------------------------------------------------------------
        private int m_previousFocusedIndex = -1;

        /// <summary>
        /// アプリ再起動時のデータ更新フラグ
        /// </summary>
        private bool NeedUpdateContentList { get; set; }

        /// <summary>
        /// アプリ再起動時の対象データ
        /// </summary>
        private ContentMetadata NeedUpdateContentMetadata { get; set; }

        #endregion

        /// <summary>
        /// Assumes DataContext is a ContentsListViewModel. The remote Edit path returns early,
        /// leaving the event unhandled, when this is false.
        /// </summary>
        public bool IsEnableEditButton
        {
            get
            {
                return (DataContext as ContentsListViewModel).IsEnableMenuItem;
            }
        }

        /// <summary>
        /// Sets the default order to newest recording first, with ties broken by longer duration
        /// first. This is the same order as sort option 0 in cbSort_SelectionChanged.
        /// </summary>
        public RemoconContentsList()
        {
            InitializeComponent();

            this.m_listingDataView = this.Resources[@"listingDataView"] as CollectionViewSource;
            // DeferRefresh makes the view sort once after both descriptions are in, not once per
            // Add.
            using (this.m_listingDataView.DeferRefresh())
            {
                this.m_listingDataView.SortDescriptions.Add(
                    new SortDescription("RecordStartTime", ListSortDirection.Descending));
                this.m_listingDataView.SortDescriptions.Add(
                    new SortDescription("RecordDuration", ListSortDirection.Descending));
            }

            // The detector raises a routed event on this control, so the handler is attached here
            // with AddHandler.
            m_loadDetector = new ListBoxItemLoadDetector(this);
            AddHandler(ListBoxItemLoadDetector.AllListBoxItemLoaded,
                new RoutedPropertyChangedEventHandler<int>(m_loadDetector_AllListBoxItemsLoaded));

            // Both reboot-refresh flags start cleared. PlayClickHandler and btnEdit_Click set
            // NeedUpdateContentMetadata, and ContentsListViewModel_PropertyChanged sets
            // NeedUpdateContentList.
            NeedUpdateContentList = false;
            NeedUpdateContentMetadata = null;
        }

        /// <summary>
        /// ITransitionMediator を登録します
        /// </summary>
        /// <param name="mediator">ITransitionMediator</param>
        public void SetMediator(ITransitionMediator mediator)
        {
            // Store the mediator that the transition calls in this class will receive.
            m_mediator = mediator;
        }

        /// <summary>
        /// 表示。
        /// </summary>
        public void Show()
        {
            Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 隠す。
        /// </summary>
        public void Hide()
        {
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// ビデオ画面をこのウインドウに追加する
        /// </summary>
        /// <param name="host"></param>
        public void AddVideoScreen(WindowsFormsHost host)
        {
            // The picture-in-picture grid is shown only when the hosted child is a
            // VideoScreenView. Any other child is stored but kept hidden.
            VideoScreenView view = host.Child as VideoScreenView;
            if (null != view)
            {
                this.grdPinP.Visibility = Visibility.Visible;
            }
            else
            {
                this.grdPinP.Visibility = Visibility.Hidden;
            }

            this.m_videoScreenForm = host;
            // Before Loaded, the host is only remembered, and ctlContentsList_Loaded adds it to
            // grdPinP.
            if (this.IsLoaded)
            {
                this.grdPinP.Children.Add(host);
            }

            // NaN is WPF's Auto size, so the host sizes itself to the grid instead of keeping a
            // fixed size.
            host.Width = double.NaN;
            host.Height = double.NaN;
        }

        /// <summary>
        /// ビデオ画面をこのウインドウから外す
        /// </summary>
        /// <returns></returns>
        public WindowsFormsHost RemoveVideoScreen()
        {
            // The grid is hidden and the field cleared even when no host was stored, and in that
            // case null is returned.
            if (null != this.m_videoScreenForm)
            {
                this.grdPinP.Children.Remove(this.m_videoScreenForm);
            }

            WindowsFormsHost host = this.m_videoScreenForm;
            this.m_videoScreenForm = null;

            this.grdPinP.Visibility = Visibility.Hidden;

            return host;
        }

        /// <summary>
        /// ビデオ画面の大きさが変更された場合通知する
        /// </summary>
        public event SizeChangedEventHandler VideoSizeChanged
        {
            // Forwards the subscription to the first WindowsFormsHost found in the visual tree at
            // the time of the call. If no host is in the tree yet, the handler is not attached
            // anywhere.
            add
            {
                WindowsFormsHost host = App.FindVisualChild<WindowsFormsHost>(this);
                if (null != host)
                {
                    host.SizeChanged += value;
                }
            }
            // Removal searches the tree again, so it detaches only from the host present at that
            // moment.
            remove
            {
                WindowsFormsHost host = App.FindVisualChild<WindowsFormsHost>(this);
                if (null != host)
                {
                    host.SizeChanged -= value;
                }
            }
        }

        // 遷移時にデータロードしないバージョンのShow
        public void ShowContentsListWithoutLoad()
        {
            // Restores keyboard focus to the selected row without fetching data again. It does
            // nothing when there is no selection or when the selected row's container is not
            // generated.
            AppTrace.Debug("Enter ShowContentsListWithoutLoad()", "[V:ContentsList]");

            if (null == lbRecordList.SelectedItem)
            {
                AppTrace.Debug("ShowContentsListWithoutLoad() : SelectedItem = null", "[V:ContentsList]");
                return;
            }

            // ContainerFromItem returns null for rows that have not been realized, for example
            // rows scrolled out of a virtualized list.
            ListBoxItem forcusItem = lbRecordList.ItemContainerGenerator.ContainerFromItem(lbRecordList.SelectedItem) as ListBoxItem;
            if (null == forcusItem)
            {
                AppTrace.Debug("ShowContentsListWithoutLoad() : SelectedListBoxItem = null", "[V:ContentsList]");
                return;
            }
            
            // Both the ListBox and the row are focused, so the list becomes the keyboard focus
            // scope and the row gets the keyboard focus.
            Action action = new Action(() =>
            {
                lbRecordList.Focus();
                Keyboard.Focus(forcusItem);
            });

            AppTrace.Debug("Exit ShowContentsListWithoutLoad() : forcusItemIndex = " + lbRecordList.SelectedIndex, "[V:ContentsList]");

            // Loaded priority defers the focus until layout and rendering work queued at higher
            // priorities has run.
            this.Dispatcher.BeginInvoke(action, DispatcherPriority.Loaded, null);
        }

        /// <summary>
        /// 複数選択モードを解除する
        /// </summary>
        public void ResetMultipleSelectMode()
        {
            // Assumes DataContext is a ContentsListViewModel. The selection is cleared before the
            // mode flag is turned off, and nothing happens when the control is already in single
            // mode.
            ContentsListViewModel viewModel = this.DataContext as ContentsListViewModel;
            if (viewModel.IsMultipleSelectMode)
            {
                this.lbRecordList.UnselectAll();
                viewModel.IsMultipleSelectMode = false;
            }
        }

        #region イベントハンドラ

        // 画面ロード完了
        private void ctlContentsList_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on each display of the control. It re-attaches the video host, replaces the
            // background pool, decides whether to fetch the list, refreshes the edited or played
            // item, and subscribes to view-model, collection and window events.
            AppTrace.Debug("録画一覧ロード開始", "[V:ContentsList]");

            // ユーザー追加のオブジェクトをリセットする（画面遷移時に外されてしまう可能性があるため）
            if (null != m_videoScreenForm && !this.grdPinP.Children.Contains(m_videoScreenForm))
            {
                this.grdPinP.Children.Add(m_videoScreenForm);
            }

            // The previous pool is stopped before being replaced, so jobs queued for an earlier
            // display do not keep running.
            if (null != m_pool)
            {
                m_pool.StopCollecting();
            }
            m_pool = new BackgroundInfoCollection();

            // The detector restarts counting for the new display. m_isLoaded stays true until the
            // end of this handler so that any condition selection raised below takes the Loaded
            // path.
            m_loadDetector.Reset();
            m_isLoaded = true;

            // Index -1 means a first display: selecting 0 raises SelectionChanged, which fetches
            // the full list. A pending NeedUpdateContentList runs the current condition again. In
            // any other case nothing is fetched and the focus restore is run directly on the
            // current items.
            if (-1 == cbSearchCondition.SelectedIndex)
            {
                cbSearchCondition.SelectedIndex = 0;
            }
            else if (NeedUpdateContentList == true)
            {
                HandleSearchConditionChanged(cbSearchCondition.SelectedIndex);
                NeedUpdateContentList = false;
            }
            else
            {
                // 上記パターン(中の処理)と同様の処理を項目が変更されなかった場合でも実施したい
                m_loadDetector_AllListBoxItemsLoaded(null, null); 
            }

            //------------------------------------------------------------------------
            // Need to force an update of the ContentMetadata data to reflect the changed EditorialState.
            // (e.g., Protected, DateLabel)
            if (null != NeedUpdateContentMetadata)
            {
                // After these calls the stored values are the same as before, because the watched
                // flag is flipped and then set back. Only the change notifications of the setters
                // remain, and the field is cleared so this happens once per play or edit.
                NeedUpdateContentMetadata.SetEditorialState(NeedUpdateContentMetadata.EditorialState);
                var watched = NeedUpdateContentMetadata.IsFileWatched;
                NeedUpdateContentMetadata.SetFileWatchedFlag(!watched);
                NeedUpdateContentMetadata.SetFileWatchedFlag(watched);
                NeedUpdateContentMetadata = null;
            }
            //------------------------------------------------------------------------

            var viewModel = this.DataContext as ContentsListViewModel;
            // ContentMetadataが状態変更してたら一覧をリセットする
            viewModel.PropertyChanged -= new PropertyChangedEventHandler(ContentsListViewModel_PropertyChanged);
            // Removing before adding keeps exactly one subscription, even though Loaded can run
            // many times while Unloaded never removes these view-model handlers.
            viewModel.PropertyChanged += new PropertyChangedEventHandler(ContentsListViewModel_PropertyChanged);

            // 検索オプションビューモデルが状態変更してたらコンボボックスを更新する
            viewModel.SearchContentsListViewModel.PropertyChanged -= SearchContentsListViewModel_PropertyChanged;
            viewModel.SearchContentsListViewModel.PropertyChanged += SearchContentsListViewModel_PropertyChanged;

            // タスクが終了したら、一括選択状態を解除する
            viewModel.SubWindowViewModel.OnMultipleSelectionTaskCompleted -= MultipleSelectionTaskCompleted;
            viewModel.SubWindowViewModel.OnMultipleSelectionTaskCompleted += MultipleSelectionTaskCompleted;

            //アイテム数が変わったら一括選択ボタンを更新する
            INotifyCollectionChanged collection = lbRecordList.Items as INotifyCollectionChanged;
            collection.CollectionChanged -= lbRecordList_CollectionChanged;
            collection.CollectionChanged += lbRecordList_CollectionChanged;

            // アプリ再起動
            viewModel.SubWindowViewModel.MainWindowViewModel.AppRebooted -= MainWindowViewModel_AppRebooted;
            viewModel.SubWindowViewModel.MainWindowViewModel.AppRebooted += MainWindowViewModel_AppRebooted;

            // WindowはコントロールがLoadedされた時点で生成済みであるはず
            Window currentWindow = Window.GetWindow(this);
            // ウインドウ上で右クリックでのメニュー呼び出しイベント
            if (currentWindow != null)
            {
                // These two window handlers are detached in ctlContentsList_Unloaded.
                currentWindow.MouseRightButtonUp += Window_MouseRightButtonUp;
                currentWindow.IsVisibleChanged += Window_IsVisibleChanged;
            }

            // From here on, selecting the DetailSearch entry opens the search window instead of
            // repeating the stored search.
            m_isLoaded = false;

            AppTrace.Debug("録画一覧ロード完了", "[V:ContentsList]");
        }

        /// <summary>
        /// Also called directly with null arguments from Loaded. The focus target is chosen in this
        /// order: the item saved before a reboot, then the item whose ContentId matches the last
        /// focus, then the row at the last index clamped to the list, then the first row. Data is
        /// then requested for the visible rows.
        /// </summary>
        void m_loadDetector_AllListBoxItemsLoaded(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            bool isFocusFirstOnLastest = true; // フォーカス可能なアイテムがない場合にtrue

            ContentMetadata listItem = null;

            // A saved pre-reboot item overrides the last focus. IndexOf returns -1 when that
            // object is not in the current Items.
            var tmpContent = GetFocusedContentBeforeReboot();
            if (null != tmpContent)
            {
                m_previousFocusedContentMetadata = tmpContent;
                m_previousFocusedIndex = lbRecordList.Items.IndexOf(tmpContent);
            }

            if (null != m_previousFocusedContentMetadata)
            {
                // Matching by ContentId finds the same recording even when the reloaded list holds
                // a different ContentMetadata instance.
                listItem = lbRecordList.Items.Cast<ContentMetadata>().Where(
                    (ContentMetadata cm) => cm.ContentId == m_previousFocusedContentMetadata.ContentId
                ).FirstOrDefault();
            }

            var count = lbRecordList.Items.Count;
            // When the focused recording is gone, the row at its old index is used. For example,
            // with index 7 and 5 rows, Min(7, 4) gives row 4, the last one. With index 2 and 10
            // rows, row 2 is used, which is the row that moved up after the deletion.
            if (null == listItem && m_previousFocusedIndex != -1 && 0 < count)
            {
                // 最後の件が削除されていたらcountの1件目をセット
                // 最後から２番目の件が削除されたら元々の１件目
                listItem =
                    lbRecordList.Items[Math.Min(m_previousFocusedIndex, count - 1)] as ContentMetadata;
            }

            if (null != listItem)
            {
                Action action = null;

                // Scrolling first gives the row a chance to get a generated container before
                // ContainerFromItem is called.
                lbRecordList.ScrollIntoView(listItem);

                UIElement item = lbRecordList.ItemContainerGenerator.ContainerFromItem(listItem) as UIElement;
                if (null != item)
                {
                    // Focus returns false when the row cannot take focus yet. A retry is then
                    // queued at Loaded priority.
                    if (false == item.Focus())
                    {
                        this.Dispatcher.BeginInvoke(action ?? (action = () => { item.Focus(); }), DispatcherPriority.Loaded);
                    }

                    // Once a container exists, the fallback to the first row is skipped even if
                    // focus was only queued.
                    isFocusFirstOnLastest = false;
                }
            }

            if (isFocusFirstOnLastest)
            {
                FocusFirstItem();
            }

            // VerticalOffset and ViewportHeight are truncated to int and used as the start index
            // and row count for the thumbnail and detail request.
            GetDetailAndThumbs((int)m_scrollViewer.VerticalOffset, (int)m_scrollViewer.ViewportHeight);
        }

        /// <summary>
        /// Starts GetSearchResultProc on a thread-pool thread through the delegate's asynchronous
        /// BeginInvoke, and returns immediately. GetSearchResultCallback completes the call. A null
        /// condition requests the full recording list.
        /// </summary>
        private void GetSearchResult(CommonSearchCondition condition)
        {
            Func<ContentsListViewModel, CommonSearchCondition, bool> taskFunc = GetSearchResultProc;
            taskFunc.BeginInvoke(this.DataContext as ContentsListViewModel, condition,
                new AsyncCallback(GetSearchResultCallback), null);

            return;
        }

        /// <summary>
        /// Runs off the UI thread and touches only the view model. A null view model or a result
        /// that PixResult.IsSuccess rejects makes it return false, which the callback turns into
        /// the Idle state.
        /// </summary>
        private bool GetSearchResultProc(ContentsListViewModel viewModel, CommonSearchCondition condition)
        {
            if (null == viewModel)
            {
                return false;
            }

            int result = 1;
            if (null == condition)
            {
                result = viewModel.GetContentMetadataList();
            }
            else
            {
                result = viewModel.SearchContentsListViewModel.GetSearchResult(condition);
            }

            if (PixResult.IsSuccess(result) == false)
            {
                AppTrace.Error("ShowRecordContentslist failed", "[V:ContentsList]");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Called on the worker thread when the fetch ends. It re-posts itself to the Dispatcher,
        /// so the code below runs on the UI thread.
        /// </summary>
        private void GetSearchResultCallback(IAsyncResult ar)
        {
            if (this.CheckAccess() == false)
            {
                this.Dispatcher.BeginInvoke(
                        new AsyncCallback(GetSearchResultCallback), new object[] { ar }
                    );
                return;
            }

            // AsyncResult.AsyncDelegate gives back the delegate that was started, because
            // EndInvoke must be called on it to finish the call and get its return value.
            Func<ContentsListViewModel, CommonSearchCondition, bool>
                taskFunc = (Func<ContentsListViewModel, CommonSearchCondition, bool>)((AsyncResult)ar).AsyncDelegate;

            // Success needs no action here, because the view model's ContentMetadatas change
            // drives the list display.
            if (false == taskFunc.EndInvoke(ar))
            {
                // 失敗した場合
                UpdateRecordListVisibility(ListState.Idle);
            }
        }

        // 画面アンロード
        private void ctlContentsList_Unloaded(object sender, RoutedEventArgs e)
        {
            // Leaves multiple-select mode, detaches the window handlers that Loaded attached, and
            // stops the background pool. The view-model subscriptions stay in place until the next
            // Loaded replaces them.
            AppTrace.Debug("RemoconContentsList_Unloaded", "[V:ContentsList]");

            ResetMultipleSelectMode();

            Window currentWindow = Window.GetWindow(this);
            if (currentWindow != null)
            {
                currentWindow.MouseRightButtonUp -= Window_MouseRightButtonUp;
                currentWindow.IsVisibleChanged -= Window_IsVisibleChanged;
            }

            if (null != m_pool)
            {
                m_pool.StopCollecting();
                m_pool = null;
            }
        }

        /// <summary>
        /// A right click anywhere on the window toggles the menu while the list is loaded, and
        /// moves focus to the menu when it opens. Marking the event handled keeps it from being
        /// processed further.
        /// </summary>
        void Window_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.lbRecordList.IsLoaded)
            {
                mitmRoot.IsSubmenuOpen = !mitmRoot.IsSubmenuOpen;
                if (mitmRoot.IsSubmenuOpen)
                {
                    mitmRoot.Focus();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// NewValue is a boxed bool, so false.Equals matches only when the window becomes hidden.
        /// Both view dialogs are then closed.
        /// </summary>
        void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (false.Equals(e.NewValue))
            {
                DialogManager.GetInstance().CloseOKCancelDialogForView();
                DialogManager.GetInstance().CloseOKDialogForView();
            }
        }

        // ビューモデルのコンテンツデータが変更された時、画面を更新する
        private void ContentsListViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // INotifyCollectionChanged にしてもよいが、機能できればいいので・・・
            // 録画一覧ではContentMetadatasさえ更新されればいいと思う
            if (e.PropertyName == "ContentMetadatas" || e.PropertyName == "DetectDeviceCount")
            {
                // Only these two properties are moved to the UI thread, by posting this same
                // handler to the Dispatcher. Other properties are handled on whatever thread
                // raised the event.
                if (this.CheckAccess() == false)
                {
                    this.Dispatcher.BeginInvoke(new Action<object, PropertyChangedEventArgs>(ContentsListViewModel_PropertyChanged), new Object[] { sender, e });
                    return;
                }
            }

            // A count change while the control is hidden only sets the flag.
            // ctlContentsList_Loaded then runs the current condition again on the next display.
            if(e.PropertyName == "AllRecordContentsCount" && this.IsVisible == false)
            {
                // 非表示中に件数が変わった場合は次回表示時に更新
                NeedUpdateContentList = true;
            }

            if (e.PropertyName == "ContentMetadatas")
            {
                // This moves the list through the ListState sequence described on the enum.
                AppTrace.Info("ContentMetadatas Property changed", "[V:ContentsList]");
                // データ取得後にList状態を復元
                if (m_listState != ListState.Clear)
                {
                    UpdateRecordListVisibility(ListState.Result);
                }
                else
                {
                    UpdateRecordListVisibility(ListState.Search);
                }
            }

            // デバイス数が変わったら絞り込みを解除する
            if (e.PropertyName == "DetectDeviceCount" && cbSearchCondition.SelectedIndex != 0)
            {
                // Setting index 0 raises SelectionChanged, which loads the full list. The dialog
                // then closes itself after 5 seconds.
                cbSearchCondition.SelectedIndex = 0;

                DialogManager.GetInstance().ShowOKDialogForView(DialogManager.MSG09_38, DialogType.Yes, true, new TimeSpan(0, 0, 5));
                AppTrace.Info(DialogManager.MSG12_35, "[V:Move]");
            }
        }

        // ビューモデルの検索オプションモデルが変更された時
        private void SearchContentsListViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A change to the registered conditions rebuilds the combo box, which also changes its
            // selection. See cbSearchCondition_Update.
            if (e.PropertyName == "RegisteredSearchConditions")
            {
                cbSearchCondition_Update();
            }
        }

        /// <summary>
        /// 複数選択したサブタスクが終了
        /// </summary>
        /// <param name="tasktype">サブタスクタイプ</param>
        private void MultipleSelectionTaskCompleted(MultipleSelectionTaskType tasktype)
        {
            // Only delete, protect and unprotect tasks are handled. Focus is restored
            // asynchronously at Normal priority, while the bulk buttons are updated synchronously
            // through Dispatcher.Invoke, which waits when the call comes from another thread.
            if (MultipleSelectionTaskType.DeleteContents == tasktype
                || MultipleSelectionTaskType.ProtectContents == tasktype
                || MultipleSelectionTaskType.UnprotectContents == tasktype)
            {
                AppTrace.Debug("MultipleSelectionTaskCompleted : taskType = " + tasktype, "[V:ContentsList]");
                // Focusを該当位置に移動
                ContentMetadata data = GetNextFocusItemForFinishMultipleTask();
                
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DelFocusItem(FocusItem), data);

                // 一括選択ボタンを更新
                this.Dispatcher.Invoke((System.Windows.Forms.MethodInvoker)(() =>
                {
                    UpdateMultiSelectedButtons();
                }));
            }
        }
        #endregion

        //----------------------------------------------
        #region コンテキストメニュー系ハンドラ
        private void mitmRoot_SubmenuOpened(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Closing the context menu returns keyboard focus to the last focused row.
        /// </summary>
        private void mitmRoot_SubmenuClosed(object sender, RoutedEventArgs e)
        {
            FocusPreviousItem();
        }
        #endregion

        // Playボタン及びMenuItemが押下された時動作
        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            // Starts normal playback of the item the button belongs to, or of the last focused
            // item when called from the menu or the remote.
            PlayClickHandler(sender, e, Ixtevik.DTV_X.ViewModel.PlayType.Normal);
        }

        /// <summary>
        /// SkipPlayボタンが押下された時動作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSkipPlay_Click(object sender, RoutedEventArgs e)
        {
            // Same path as btnPlay_Click with skip playback.
            PlayClickHandler(sender, e, Ixtevik.DTV_X.ViewModel.PlayType.Skip);
        }

        /// <summary>
        /// Playｘｘボタンが押下された時動作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <param name="playType"></param>
        private void PlayClickHandler(object sender, RoutedEventArgs e, Ixtevik.DTV_X.ViewModel.PlayType playType)
        {
            // A button inside a row has the row's ContentMetadata as DataContext. A menu item or
            // remote command has the view model instead, and then the last focused item is used.
            ContentMetadata data = (sender as FrameworkElement).DataContext as ContentMetadata;
            if (data == null && (sender as FrameworkElement).DataContext is ContentsListViewModel)
            {
                data = m_previousFocusedContentMetadata;
            }

            // When playback fails to start, the method stops here: nothing is marked for refresh
            // and no transition happens.
            int ret = (DataContext as ContentsListViewModel).StartFilePlay(data, true, playType);
            if (PixResult.IsSuccess(ret) == false)
            {
                return;
            }

            // ctlContentsList_Loaded refreshes this item's displayed state when the list is shown
            // again.
            this.NeedUpdateContentMetadata = data;

            RemoconWindow w = Application.Current.MainWindow as RemoconWindow;
            // RemoconWindow で一時的にビデオ画面のサイズを 0 にして遷移する
            w.SetVideoSizeZeroAndTransit(m_mediator, this, PanelType.MainViewer, null);
        }


        // Detailボタン及びMenuItemが押下された時動作
        private void btnDetail_Click(object sender, RoutedEventArgs e)
        {
            // Picks the item the same way as PlayClickHandler and passes it to the DetailInfo
            // panel. The item can be null if nothing was ever focused.
            ContentMetadata data = (sender as FrameworkElement).DataContext as ContentMetadata;
            if (data == null && (sender as FrameworkElement).DataContext is ContentsListViewModel)
            {
                data = m_previousFocusedContentMetadata;
            }

            RemoconWindow w = Application.Current.MainWindow as RemoconWindow;
            // RemoconWindow で一時的にビデオ画面のサイズを 0 にして遷移する
            w.SetVideoSizeZeroAndTransit(m_mediator, this, PanelType.DetailInfo, data);
        }
        
        // Protectボタン及びMenuItemが押下された時動作
        private void btnProtect_Click(object sender, RoutedEventArgs e)
        {
            // Toggles protection of one item. A protected item is released and an unprotected one
            // is protected, each through a one-element ID array.
            ContentMetadata data = (sender as FrameworkElement).DataContext as ContentMetadata;
            if (data == null && (sender as FrameworkElement).DataContext is ContentsListViewModel)
            {
                data = m_previousFocusedContentMetadata;
            }

            if (data.DeleteProtected == true)
            {
                (DataContext as ContentsListViewModel).ReleaseProtectRecordContents(new uint[] { data.ContentId });
            }
            else
            {
                (DataContext as ContentsListViewModel).ProtectRecordContents(new uint[] { data.ContentId });
            }
        }

        // Editボタン及びMenuItemが押下された時動作
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // Picks the item the same way as the other button handlers. Editing starts only if the
            // view model's CanEdit accepts the ContentId.
            FrameworkElement element = sender as FrameworkElement;
            ContentMetadata data = element.DataContext as ContentMetadata;
            if (data == null && element.DataContext is ContentsListViewModel)
            {
                data = m_previousFocusedContentMetadata;
            }

            ContentsListViewModel viewModel = (this.DataContext as ContentsListViewModel);
            if (!viewModel.CanEdit(data.ContentId))
            {
                return;
            }

            // The item is sent as the command parameter, and the sender is the command target.
            STVXCommands.EditingCommand.Execute(data, sender as IInputElement);

            BaseViewer baseViewer = (Application.Current as App).CurrentViewer;
            if (baseViewer.Topmost)
            {
                baseViewer.Topmost = false;
            }

            // Marked so that ctlContentsList_Loaded refreshes its state display on the next show.
            this.NeedUpdateContentMetadata = data;
        }

        // Deleteボタン及びMenuItemが押下された時動作
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Picks the item the same way as the other button handlers. DeleteContent decides
            // whether a confirmation is shown.
            ContentMetadata data = (sender as FrameworkElement).DataContext as ContentMetadata;
            if (data == null && (sender as FrameworkElement).DataContext is ContentsListViewModel)
            {
                data = m_previousFocusedContentMetadata;
            }

            AppTrace.Debug("btnDelete_Click : ContentId = " + data.ContentId, "[V:ContentManagement]");

            DeleteContent(data);
        }
        //============================================
        #region 複数選択ボタンイベントハンドラ 

        /// <summary>
        /// 複数選択モード切替ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSelectMultiple_Click(object sender, RoutedEventArgs e)
        {
            // Flips the view model's mode flag. The calls after it need the list's SelectionMode
            // to follow that flag.
            ContentsListViewModel viewModel = this.DataContext as ContentsListViewModel;

            // 複数選択モードを切り替える
            viewModel.IsMultipleSelectMode = !viewModel.IsMultipleSelectMode;

            // Entering the mode clears any single selection. Leaving it focuses the last row
            // first, because SelectItemForReturnSingleMode selects only a row that currently has
            // focus.
            if (viewModel.IsMultipleSelectMode)
            {
                UpdateMultiSelectedButtons();       // 先にSelectionModeを変更しないと全選択しか見えない
                lbRecordList.UnselectAll();
                FocusPreviousItem();
            }
            else
            {
                FocusPreviousItem();
                SelectItemForReturnSingleMode();
            }
        }

        /// <summary>
        /// 一括選択ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAllSelect_Click(object sender, RoutedEventArgs e)
        {
            // Selects every item, which raises SelectionChanged and refreshes the bulk buttons.
            lbRecordList.SelectAll();
        }

        /// <summary>
        /// 一括解除ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancelSelect_Click(object sender, RoutedEventArgs e)
        {
            // Clears the selection, which raises SelectionChanged and refreshes the bulk buttons.
            lbRecordList.UnselectAll();
        }

        /// <summary>
        /// 一括削除ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMultiDelete_Click(object sender, RoutedEventArgs e)
        {
            // With exactly one item selected, it uses the single-item delete path and its
            // conditional dialog. With any other count, one confirmation covers all selected
            // items.
            if (lbRecordList.SelectedItems.Count == 1)
            {
                ContentMetadata data = this.lbRecordList.SelectedItems[0] as ContentMetadata;
                AppTrace.Debug("btnMultiDelete_Click : ContentId = " + data.ContentId, "[V:ContentManagement]");

                DeleteContent(data);
            }
            else
            {
                // 複数選択の場合は削除する前に先にフォーカスを移動する
                bool bOk = DialogManager.GetInstance().ShowOKCancelDialogForView(
                    DialogManager.MSG09_08, DialogType.YesNo, false);
                if (bOk)
                {
                    // The new focus target is computed while the selection and indexes still
                    // describe the list as it was before the delete.
                    SetFocusItemAfterMultiDelete();

                    // Collects the ContentIds of the whole selection in the list's current sort
                    // order.
                    uint[] ids = lbRecordList.SelectedItems.Cast<ContentMetadata>().Select((ContentMetadata data) =>
                    {
                        return data.ContentId;
                    }).ToArray();

                    int result = (this.DataContext as ContentsListViewModel).DeleteRecordContents(ids, true);
                    AppTrace.Debug("MultiDelete_result = " + result, "[V:ContentManagement]");
                }
            }
        }

        /// <summary>
        /// 一括保護ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMultiProtect_Click(object sender, RoutedEventArgs e)
        {
            // When every selected item is protected, the action releases protection, and otherwise
            // it protects. Only items that would change are sent. For example, with 3 selected of
            // which 2 are protected, isProtect is true and only the 1 unprotected ID goes out.
            bool isProtect = !IsCheckAllCotentsProtected();

            uint[] ids = lbRecordList.SelectedItems.Cast<ContentMetadata>().Where((ContentMetadata data) =>
            {
                return data.DeleteProtected != isProtect;
            }).Select((ContentMetadata data) =>
            {
                return data.ContentId;
            }).ToArray();

            // The result is only logged. Button state is refreshed later through
            // MultipleSelectionTaskCompleted.
            int result = 0;
            if (isProtect)
            {
                result = (this.DataContext as ContentsListViewModel).ProtectRecordContents(ids);
                AppTrace.Debug("一括保護 : result = " + result, "[V:ContentManagement]");
            }
            else
            {
                result = (this.DataContext as ContentsListViewModel).ReleaseProtectRecordContents(ids);
                AppTrace.Debug("一括保護解除 : result = " + result, "[V:ContentManagement]");
            }
        }

        private void btnMenu_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 全録画一覧表示ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnShowAllRecordList_Click(object sender, RoutedEventArgs e)
        {
            // Selecting index 0 raises SelectionChanged, which fetches the unfiltered list and
            // hides this button again.
            cbSearchCondition.SelectedIndex = 0;
        }

        #endregion 複数選択ボタンイベントハンドラ
        //============================================

        #region 小ビューアボタンイベントハンドラ
        private void mitmViewer_Click(object sender, RoutedEventArgs e)
        {
            // The switch is blocked in offline mode or when the app refuses a transition. The
            // remote keys that reach this method are marked handled only when the switch happens.
            var mwvm = (DataContext as ContentsListViewModel).SubWindowViewModel.MainWindowViewModel;
            if (mwvm.IsOfflineMode || (Application.Current as App).CanTransit() == false)
            {
                return;
            }
            // 録画一覧→視聴
            RemoconWindow w = Application.Current.MainWindow as RemoconWindow;
            // RemoconWindow で一時的にビデオ画面のサイズを 0 にして遷移する
            w.SetVideoSizeZeroAndTransit(m_mediator, this, PanelType.MainViewer, null);

            e.Handled = true;
        }

        // 予約一覧表示ボタンハンドラ
        private void mitmReservationList_Click(object sender, RoutedEventArgs e)
        {
            // Switches to the reservation list without any mode check.
            RemoconWindow w = Application.Current.MainWindow as RemoconWindow;
            // RemoconWindow で一時的にビデオ画面のサイズを 0 にして遷移する
            w.SetVideoSizeZeroAndTransit(m_mediator, this, PanelType.ReservationList, null);

            e.Handled = true;
        }

        // 番組表表示ボタンハンドラ
        private void mitmProgramList_Click(object sender, RoutedEventArgs e)
        {
            // Switches to the program list without any mode check.
            RemoconWindow w = Application.Current.MainWindow as RemoconWindow;
            // RemoconWindow で一時的にビデオ画面のサイズを 0 にして遷移する
            w.SetVideoSizeZeroAndTransit(m_mediator, this, PanelType.ProgramList, null);
            e.Handled = true;
        }

        // ライティングボタンハンドラ
        private void mitmWrite_Click(object sender, RoutedEventArgs e)
        {
            // In tunerless mode, writing is refused with a dialog that closes after 5 seconds.
            // Otherwise the writing command runs and the current viewer's Topmost flag is cleared.
            if ((DataContext as ContentsListViewModel).SubWindowViewModel.MainWindowViewModel.IsTunerlessMode == true)
            {
                DialogManager.GetInstance().ShowOKDialogForView(DialogManager.MSG12_47, DialogType.Yes, false, new TimeSpan(0, 0, 5));
                AppTrace.Info(DialogManager.MSG12_47, "[V:Move]");
            }
            else
            {
                // ライティングウインドウ立ち上げ
                STVXCommands.WritingCommand.Execute(null, sender as IInputElement);
                // 最前面表示を解除する
                BaseViewer baseViewer = (Application.Current as App).CurrentViewer;
                if (baseViewer.Topmost)
                {
                    baseViewer.Topmost = false;
                }
            }
        }

        // お好みメニューボタンハンドラ
        private void mitmPrefer_Click(object sender, RoutedEventArgs e)
        {
            // Inside moveProc, an existing PreferView is reused, or a new one is created with the
            // window's MainWindowViewModel. The remote window is hidden after the new view is
            // activated.
            RemoconWindow rw = Window.GetWindow(this) as RemoconWindow;

            Func<bool> moveProc = () =>
            {
                App app = Application.Current as App;
                PreferView view = app.FindExistingWindow<PreferView>() ??
                        new PreferView(Window.GetWindow(this).DataContext as MainWindowViewModel);
                view.Show();
                view.Activate();
                rw.Hide();
                return true;
            };
            
            // SetZeroVideoAndCall runs moveProc. Its name indicates the video is first set to zero
            // size, as in the other transitions.
            rw.SetZeroVideoAndCall(moveProc);
        }

        // 待ち受けへボタンハンドラ
        private void mitmGoToWaitMode_Click(object sender, RoutedEventArgs e)
        {
            // The remote window is closed through the same zero-video call.
            RemoconWindow rw = Window.GetWindow(this) as RemoconWindow;

            Func<bool> moveProc = () =>
            {
                rw.Close();
                return true;
            };

            rw.SetZeroVideoAndCall(moveProc);
        }

        #endregion

        private void scvwrContentList_Loaded(object sender, RoutedEventArgs e)
        {
            // All code that reads m_scrollViewer depends on this assignment having happened.
            m_scrollViewer = sender as ScrollViewer;
        }

        private void btnPrevPage_Click(object sender, RoutedEventArgs e)
        {
            // Also reached from the channel-up remote key. The event is marked handled so the key
            // does no further scrolling.
            lbRecordList.PageUp();
            e.Handled = true;
        }

        private void btnNextPage_Click(object sender, RoutedEventArgs e)
        {
            // Also reached from the channel-down remote key.
            lbRecordList.PageDown();
            e.Handled = true;
        }

        /// <summary>
        /// Turns a combo box index into a search. Index 0 means no condition, which gives the full
        /// list. Other indexes are resolved through the item's Tag. The method returns false,
        /// leaving SelectionChanged unhandled, for a negative index or a missing view model.
        /// </summary>
        private bool HandleSearchConditionChanged(int index)
        {
            var viewModel = this.DataContext as ContentsListViewModel;
            // Starts as an empty condition. Each case sets at most one field, so All, and
            // UserCustom without a registered match, run a non-null condition with no filter set.
            CommonSearchCondition condition = new CommonSearchCondition();

            if ((0 > index) ||
                (null == viewModel))
            {
                return false;
            }

            if (0 == index)
            {
                condition = null;
            }
            else
            {
                // The Tag was stored by cbSearchCondition_Loaded or cbSearchCondition_Update and
                // is unboxed here as UInt16.
                SearchConditionListHelper.ConditionItem item =
                    m_conditionSearchItems.GetItemAt((UInt16)(cbSearchCondition.Items[index] as ComboBoxItem).Tag);

                switch (item.Division)
                {
                    case SearchConditionListHelper.Division.All:    // 予めセットしてある条件
                        break;

                    case SearchConditionListHelper.Division.BeforeWatch:    // 未視聴のみ
                        condition.IsWatchingtype = CommonSearchCondition.IsWatchingType.BeforeWatch;
                        break;

                    case SearchConditionListHelper.Division.Protected:    // 保護のみ
                        condition.IsProtectedtype = CommonSearchCondition.IsProtectedType.Protected;
                        break;

                    case SearchConditionListHelper.Division.Genre:   // ジャンルのみ
                        condition.Genre.GenreCode = item.Code;
                        condition.Genre.SubGenreCode = 0xFF;
                        break;

                    case SearchConditionListHelper.Division.Partial:    // 中断のみ
                        condition.RecordResulttype = CommonSearchCondition.RecordResultType.Partial;
                        break;

                    case SearchConditionListHelper.Division.Fail:    // 中止のみ
                        condition.RecordResulttype = CommonSearchCondition.RecordResultType.Fail;
                        break;

                    case SearchConditionListHelper.Division.DetailSearch:
                        // During Loaded, the stored detail condition runs again as a non-preset
                        // search. Otherwise the search window opens. Either way, the preset search
                        // at the end of this method is skipped.
                        if (true == m_isLoaded)
                        {
                            condition = m_lastestDetailSearchCondition;

                            GetSearchResult(condition, false);
                        }
                        else
                        {
                            ShowSetDetailSearchConditionWindow();
                        }
                        return true;

                    case SearchConditionListHelper.Division.UserCustom: // ユーザー指定
                        string key = item.Name;
                        // Only a name still registered replaces the empty condition. The discarded
                        // out value is not needed.
                        if(viewModel.SearchContentsListViewModel.IsRegisteredCondition(key, out _))
                        {
                            condition = viewModel.SearchContentsListViewModel.GetRegisteredSearchCondition(key);
                        }
                        break;

                    case SearchConditionListHelper.Division.Tunerless:    // チューナレス用の視聴可能フィルター
                        condition.IsAvailableInTunerlessMode = true;
                        break;

                    case SearchConditionListHelper.Division.AutoRsv: // おまかせ予約のみ
                        condition.Reservationtype = CommonSearchCondition.ReservationType.AUTO;
                        break;

                    default:
                        break;
                }
            }

            // Every division except DetailSearch ends here as a preset search.
            GetSearchResult(condition, true);

            return true;
        }

        /// <summary>
        /// Entry point for a detail search started outside this control. When registKey names a
        /// combo entry, that entry is selected, and SelectionChanged runs its registered condition.
        /// Otherwise the given condition runs as a non-preset search.
        /// </summary>
        public void GetDetailSearchResult(CommonSearchCondition condition, string registKey)
        {
            if ((null != registKey) && (null != cbSearchCondition))
            {
                ComboBoxItem item = null;
                for (int cnt = 0; cnt < cbSearchCondition.Items.Count; cnt++)
                {
                    ComboBoxItem checkItem = (ComboBoxItem)cbSearchCondition.Items[cnt];
                    // Content is stored as the condition's name string, so an equal string
                    // matches.
                    if (registKey.Equals(checkItem.Content))
                    {
                        item = checkItem;
                        break;
                    }
                }

                if (null != item)
                {
                    int selectedIndex = cbSearchCondition.Items.IndexOf(item);
                    if (-1 != selectedIndex)
                    {
                        // The key is stored before the selection change so the search window
                        // receives it the next time it opens.
                        m_lastestSearchKey          = registKey;
                        cbSearchCondition.SelectedIndex = selectedIndex;

                        return;
                    }
                }
            }

            GetSearchResult(condition, false);
        }

        /// <summary>
        /// Shared by preset and detail searches. A null condition hides the show-all button and
        /// loads everything. A non-null condition empties the list first and shows the button. A
        /// non-preset search is also stored and reflected by selecting the "詳細検索" entry.
        /// </summary>
        public void GetSearchResult(CommonSearchCondition condition, bool isPreset)
        {
            if (null == condition)
            {
                // 全録画一覧表示ボタンを非表示
                btnShowAllRecordList.Visibility = Visibility.Collapsed;
            }
            else
            {
                // アイテムの解除・・・クリアだけにしておかないとフォーカスが壊れる
                UpdateRecordListVisibility(ListState.Clear);

                // 全録画一覧表示ボタンを表示
                btnShowAllRecordList.Visibility = Visibility.Visible;

                // 先空で
                ((ContentsListViewModel)this.DataContext).ShowSearchResultList(new List<ContentMetadata>());
            }

            if (null != condition)
            {
                // IsPreset is set only on a non-null condition.
                condition.IsPreset = isPreset;  //If "condition == null" the setting is not done.
            }

            if (false == isPreset)
            {
                if (null == m_lastestDetailSearchCondition)
                {
                    m_lastestDetailSearchCondition = new CommonSearchCondition();
                }

                // The stored condition becomes the one just run, which can be null, and the
                // registered key is dropped.
                m_lastestDetailSearchCondition = condition;
                m_lastestSearchKey             = null;

                if (null != cbSearchCondition)
                {
                    // ユーザー登録名ではないが、詳細条件検索という名称であることを仕様として謳われているため
                    int detailSearchIndex = 0;
                    // detailSearchIndex counts the entries before the first "詳細検索" match. When no
                    // entry matches, the selection is left unchanged.
                    m_isSearch = false;
                    foreach (ComboBoxItem item in cbSearchCondition.Items)
                    {
                        if ("詳細検索".Equals(item.Content))
                        {
                            m_isSearch = true;
                            break;
                        }

                        detailSearchIndex++;
                    }

                    if (true == m_isSearch)
                    {
                        cbSearchCondition.SelectedIndex = detailSearchIndex;
                    }

                    // SelectedIndex raises SelectionChanged synchronously, so the guard can be
                    // lowered right after the assignment.
                    m_isSearch = false;
                }
            }

            GetSearchResult(condition);
        }

        /// <summary>
        /// Ignores selections made by GetSearchResult while m_isSearch is set.
        /// </summary>
        private void cbSearchCondition_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_isSearch)
            {
                e.Handled = true;
                return;
            }

            // リロード時の設定状態復元回避。解除できないのでDropDownClosedでもインデックス参照なしで処理
            m_previousFocusedIndex = -1;

            // Clearing the saved index keeps the load-complete focus restore from jumping to a row
            // position taken from the previous result.
            var combo = sender as ComboBox;
            int selectedIndex = combo.SelectedIndex;

            e.Handled = HandleSearchConditionChanged(selectedIndex);
        }

        private void cbSearchCondition_DropDownClosed(object sender, EventArgs e)
        {
            // A saved index that is still set means the drop-down closed without a new choice, so
            // focus goes back to the last row.
            if (m_previousFocusedIndex != -1)
            {   // 絞り込み条件を選びなおさなかった場合の対応
                FocusPreviousItem();
            }
        }

        #region 並び順見出しセレクタハンドラ

        private void cbSort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Guards against a call before the constructor has set the view.
            if (null == m_listingDataView)
            {
                return;
            }

            using (m_listingDataView.DeferRefresh())
            {
                // Option 0 is newest first, option 1 is oldest first, and options 2 and 3 sort by
                // title ascending or descending, then by start time and duration in the same
                // direction. Any other index, such as -1, returns without touching the detector or
                // marking the event handled.
                switch ((sender as ComboBox).SelectedIndex)
                {
                    case 0:
                        m_listingDataView.SortDescriptions.Clear();
                        m_listingDataView.SortDescriptions.Add(
                            new SortDescription("RecordStartTime", ListSortDirection.Descending));
                        m_listingDataView.SortDescriptions.Add(
                            new SortDescription("RecordDuration", ListSortDirection.Descending));
                        break;
                    case 1:
                        m_listingDataView.SortDescriptions.Clear();
                        m_listingDataView.SortDescriptions.Add(
                            new SortDescription("RecordStartTime", ListSortDirection.Ascending));
                        m_listingDataView.SortDescriptions.Add(
                            new SortDescription("RecordDuration", ListSortDirection.Ascending));
                        break;
                    case 2:
                        m_listingDataView.SortDescriptions.Clear();
                        m_listingDataView.SortDescriptions.Add(
                            new SortDescription("RecordTitle", ListSortDirection.Ascending));
                        m_listingDataView.SortDescriptions.Add(
                            new SortDescription("RecordStartTime", ListSortDirection.Ascending));
                        m_listingDataView.SortDescriptions.Add(
                            new SortDescription("RecordDuration", ListSortDirection.Ascending));
                        break;
                    case 3:
                        m_listingDataView.SortDescriptions.Clear();
                        m_listingDataView.SortDescriptions.Add(
                            new SortDescription("RecordTitle", ListSortDirection.Descending));
                        m_listingDataView.SortDescriptions.Add(
                            new SortDescription("RecordStartTime", ListSortDirection.Descending));
                        m_listingDataView.SortDescriptions.Add(
                            new SortDescription("RecordDuration", ListSortDirection.Descending));
                        break;
                    default:
                        return;
                }
            }

            // After the re-sort, the detector is reset so that focus and data requests run again
            // once the rows finish loading.
            m_loadDetector.Reset();

            e.Handled = true;
        }

        private void cbSort_DropDownClosed(object sender, EventArgs e)
        {
            // Returns focus to the last row whether or not the order changed.
            FocusPreviousItem();
        }

        /// <summary>
        /// リロード時の選択状態を復元
        /// </summary>
        private void cbSort_Loaded(object sender, RoutedEventArgs e)
        {
            // Restores the sort choice saved before a reboot. Setting SelectedIndex raises
            // cbSort_SelectionChanged, which re-sorts the list.
            var combo = sender as ComboBox;

            if (true == combo.HasItems)
            {
                // リストを持っている時点でリロード時の状態をViewModelから取ってきて設定する
                int sortIndex = GetSelectedSortItemBeforeReboot();
                // A saved value of -1, or one beyond the current item count, is ignored.
                if ((sortIndex != -1) && (combo.Items.Count > sortIndex))
                {
                    combo.SelectedIndex = sortIndex;
                }
            }
        }

        #endregion 並び順見出しセレクタハンドラ

        #region 絞り込みセレクタハンドラ

        /// <summary>
        /// The entries are built only once, while the combo box is empty. Each entry is indented by
        /// Level times FontSize; for example, Level 2 with font size 14 gives a 28-unit left
        /// margin. Disabled entries come from ConditionItem.CanSelect.
        /// </summary>
        private void cbSearchCondition_Loaded(object sender, RoutedEventArgs e)
        {
            var combo = sender as ComboBox;

            if (false == combo.HasItems)
            {
                m_conditionSearchItems = new SearchContentsListHelper();
                m_conditionSearchItems.CreateUserCustomItemsList(
                    (DataContext as ContentsListViewModel).SearchContentsListViewModel.RegisteredSearchConditions.Values.ToDictionary(pair => pair.Key, pair => pair.Value));

                List<SearchConditionListHelper.ConditionItem> item = m_conditionSearchItems.DisplayList;

                foreach (var keyValue in item)
                {
                    ComboBoxItem cbItem = new ComboBoxItem();
                    cbItem.Content = keyValue.Name;
                    cbItem.Tag = keyValue.Id;
                    cbItem.Content = keyValue.Name;
                    cbItem.IsEnabled = keyValue.CanSelect;
                    cbItem.Margin = new Thickness(keyValue.Level * combo.FontSize, 0, 0, 0);

                    combo.Items.Add(cbItem);
                }
            }

            {
                // リストを持っている時点でリロード時の状態をViewModelから取ってきて設定する
                if (true == combo.HasItems)
                {
                    // Restores the condition saved before a reboot. Selecting it raises
                    // SelectionChanged and runs that condition.
                    int searchConditionIndex = GetSelectedSearchConditionBeforeReboot();
                    if ((searchConditionIndex != -1) && (combo.Items.Count > searchConditionIndex))
                    {
                        ComboBoxItem cbItem2 = (ComboBoxItem)cbSearchCondition.Items[searchConditionIndex];
                        if ("詳細検索".Equals(cbItem2.Content))
                        {
                            // For the detail search entry, the marker key is passed to the search
                            // window on its next opening and then cleared.
                            m_lastestSearchKey = CommonSearchCondition.NotSelectedKey;
                        }

                        combo.SelectedIndex = searchConditionIndex;
                    }
                }

                e.Handled = true;
            }
        }

        #endregion 絞り込みセレクタハンドラ

        #region 複数選択対応

        private void lbRecordList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only multiple-select mode tracks selection here.
            if (lbRecordList.SelectionMode == SelectionMode.Multiple)
            {
                // When a reload empties the list, the items that were deselected are put back into
                // SelectedItems, so the selection can outlive a refresh.
                if ((e.Source as ListBoxEx).Items.Count == 0)
                {
                    // 一覧が0件になったときは選択状態を戻す
                    ReSelectItemsForUpdateRecList(e.RemovedItems);
                }
                // Every selection change in multiple-select mode refreshes the visibility and
                // label of the bulk buttons.
                UpdateMultiSelectedButtons();
            }
        }

        #endregion 複数選択対応

        #region ListBoxItem関係イベントハンドラ

        // MinHeightまでItemを読み込んで最低読み込み件数の確認
        private void ListBoxItem_Loaded(object sender, RoutedEventArgs e)
        {
            // The first row load sets the expected count from the viewport height, read as a row
            // count. Each load then counts toward the detector's AllListBoxItemLoaded event.
            AppTrace.Info("ListBoxItem Loaded", "[V:ContentsList]");
            // まだ読み込み件数を絞込んでいない
            if (false == m_loadDetector.MaxCountDetermined)
            {
                m_loadDetector.SetItemLoadCount((int)m_scrollViewer.ViewportHeight);
            }

            m_loadDetector.ItemLoaded();
        }

        // ListBoxItemがGotFocus状態になったとき
        private void ListBoxItem_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus can come from the keyboard, a click or the focus-restore code, and every path
            // updates the shared anchor here.
            AppTrace.Info("GotFocus", "[V:ContentsList]");
            ListBoxItem li = sender as ListBoxItem;
            if (li == null)
            {
                e.Handled = false;
                return;
            }
            // The event is handled so it does not bubble up past the row.
            e.Handled = true;

            m_previousFocusedContentMetadata = li.Content as ContentMetadata;
            m_previousFocusedIndex = lbRecordList.Items.IndexOf(m_previousFocusedContentMetadata);
        }

        // ListBoxItemがLostFocus状態になったとき
        private void ListBoxItem_LostFocus(object sender, RoutedEventArgs e)
        {
            AppTrace.Info("LostFocus", "[V:ContentsList]");
            // Handled only when the sender is a row, mirroring GotFocus.
            e.Handled = ((sender as ListBoxItem) != null);
        }

        private void ListBoxItem_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // Runs before the ListBox's own click handling. Ctrl or Shift in single mode switches
            // to multiple-select mode. Shift in multiple-select mode selects the range from the
            // anchor to the clicked row. In all cases the clicked row becomes the new anchor.
            ListBoxItem li = sender as ListBoxItem;
            if (li == null)
            {
                AppTrace.Info("sender as ListBoxItem is null", "[V:ContentsList]");
                return;
            }

            ContentMetadata data = li.Content as ContentMetadata;
            int focusedIndex = this.lbRecordList.Items.IndexOf(data);

            AppTrace.Info(String.Format("Enter ListBoxItem_PreviewMouseLeftButtonDown index:{0}, previous:{1}",
                focusedIndex, m_previousFocusedIndex),
                "[V:ContentsList]");

            ModifierKeys state = Keyboard.Modifiers;

            AppTrace.Info(String.Format("index:{0}, m_previousFocusedIndex:{1}",
                focusedIndex, m_previousFocusedIndex),
                "[V:ContentsList]");

            if (this.lbRecordList.SelectionMode == SelectionMode.Single
                && (state & (ModifierKeys.Control | ModifierKeys.Shift)) != 0)
            {
                ContentsListViewModel viewModel = this.DataContext as ContentsListViewModel;
                viewModel.IsMultipleSelectMode = true;

                UpdateMultiSelectedButtons();       // 先にSelectionModeを変更しないと全選択しか見えない

                this.lbRecordList.UnselectAll();

                // With Ctrl, the row that was focused before the click is selected again after
                // UnselectAll.
                if ((state & ModifierKeys.Control) != 0)
                {
                    SelectedItem(m_previousFocusedIndex, true);
                }
            }

            if (this.lbRecordList.SelectionMode == SelectionMode.Multiple
                && (state & (ModifierKeys.Shift)) != 0)
            {
                // The list's scroll position, read through UI Automation, is recorded before the
                // range selection, because SelectedItem scrolls rows into view.
                AutomationPeer peer1 = UIElementAutomationPeer.CreatePeerForElement(this.lbRecordList);
                IScrollProvider scrollProvider1 = peer1.GetPattern(PatternInterface.Scroll) as IScrollProvider;
                double verticalScrollPercent1 = scrollProvider1.VerticalScrollPercent;

                AppTrace.Info("ListBoxItem_PreviewMouseLeftButtonDown - VerticalScrollPercent:" + verticalScrollPercent1, "[V:ContentsList]");

                // Without an anchor, the range is only the clicked row. For example, anchor 3 and
                // click 7 select rows 3 to 7, and anchor 7 and click 3 select the same rows.
                int anchorIndex = (m_previousFocusedIndex < 0) ? focusedIndex : m_previousFocusedIndex;
                int begin = Math.Min(focusedIndex, anchorIndex);
                int end = Math.Max(focusedIndex, anchorIndex);
                for (int i = begin; i <= end; i++)
                {
                    SelectedItem(i, true);
                }

                // When selecting scrolled the list, the view is brought back to the clicked row
                // and the recorded percentage. Otherwise the clicked row is set unselected before
                // the ListBox processes the click.
                if (verticalScrollPercent1 != scrollProvider1.VerticalScrollPercent)
                {
                    this.lbRecordList.ScrollIntoView(this.lbRecordList.Items.GetItemAt(focusedIndex));
                    scrollProvider1.SetScrollPercent(scrollProvider1.HorizontalScrollPercent, verticalScrollPercent1);

                    AppTrace.Info("ListBoxItem_PreviewMouseLeftButtonDown - VerticalScrollPercent:" + scrollProvider1.VerticalScrollPercent, "[V:ContentsList]");
                }
                else
                {
                    SelectedItem(focusedIndex, false);
                }
            }

            // This becomes the anchor for the next Shift-click and the target of later focus
            // restores.
            m_previousFocusedContentMetadata = data;
            m_previousFocusedIndex = focusedIndex;

            AppTrace.Info("Leave ListBoxItem_PreviewMouseLeftButtonDown", "[V:ContentsList]");
        }

        /// <summary>
        /// Selects or deselects the row at a list index through its container, making up to two
        /// attempts. Each attempt scrolls the row into view so a virtualized container can be
        /// generated. When no container appears after two attempts, nothing changes. The scroll
        /// percentage is only logged.
        /// </summary>
        private void SelectedItem(int index, bool isSelected)
        {
            AppTrace.Info(String.Format("Enter SelectedItem(index:{0}, isSelected:{1})", index, isSelected), "[V:ContentsList]");

            for (int i = 0; i < 2; i++)
            {
                var item = this.lbRecordList.Items.GetItemAt(index);

                this.lbRecordList.ScrollIntoView(item);

                AutomationPeer peer1 = UIElementAutomationPeer.CreatePeerForElement(this.lbRecordList);
                IScrollProvider scrollProvider1 = peer1.GetPattern(PatternInterface.Scroll) as IScrollProvider;
                double verticalScrollPercent1 = scrollProvider1.VerticalScrollPercent;

                AppTrace.Info("SelectedItem - VerticalScrollPercent:" + verticalScrollPercent1, "[V:ContentsList]");

                ListBoxItem listBoxItem = this.lbRecordList.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                if (null != listBoxItem)
                {
                    listBoxItem.IsSelected = isSelected;

                    return;
                }

                this.lbRecordList.ScrollIntoView(item);
            }
        }
        #endregion

        #region Focus制御用メソッド
        /// <summary>
        /// Refocuses the shared anchor. A null anchor falls back to the first row.
        /// </summary>
        private void FocusPreviousItem()
        {
            FocusItem(m_previousFocusedContentMetadata);
        }

        /// <summary>
        /// Makes row 0 the anchor, then scrolls to the top. The actual focus is set by the one-shot
        /// ScrollChanged handler once the scroll has happened. An empty list does nothing.
        /// </summary>
        private void FocusFirstItem()
        {
            AppTrace.Info("FocusFirstItem()", "[V:ContentsList]");

            if (0 < lbRecordList.Items.Count)
            {
                m_previousFocusedContentMetadata = lbRecordList.Items[0] as ContentMetadata;
                m_previousFocusedIndex = lbRecordList.Items.IndexOf(m_previousFocusedContentMetadata);

                // スクロール完了後にフォーカスを設定する
                m_scrollViewer.ScrollChanged += ScrollViewer_ScrollChangedAfterFocusPreviousItem;
                m_scrollViewer.ScrollToTop();
            }
        }

        /// <summary>
        /// Runs after a scroll started by FocusFirstItem or FocusItem. It focuses the anchor's row
        /// immediately, or on its Loaded event if the row is not loaded yet. It removes itself only
        /// once a container was found, so a failed lookup leaves it attached for the next scroll.
        /// </summary>
        private void ScrollViewer_ScrollChangedAfterFocusPreviousItem(object sender, ScrollChangedEventArgs e)
        {
            if (0 == lbRecordList.Items.Count)
            {
                return;
            }

            ListBoxItem item = lbRecordList.ItemContainerGenerator.ContainerFromItem(
                m_previousFocusedContentMetadata) as ListBoxItem;

            if (item == null)
            {
                AppTrace.Error("ScrollViewer_ScrollChangedAfterFocusPreviousItem Focus 失敗", "[V:ContentsList]");
                return;
            }

            if (item.IsLoaded)
            {
                item.Focus();
            }
            else
            {
                item.Loaded += Item_Loaded;
            }

            m_scrollViewer.ScrollChanged -= ScrollViewer_ScrollChangedAfterFocusPreviousItem;
        }

        /// <summary>
        /// Focuses a given item. A null item, or one that is not in a non-empty list, falls back to
        /// the first row. A row already in the viewport is focused at once. Otherwise the item
        /// becomes the anchor, and ScrollIntoView lets the one-shot ScrollChanged handler focus it.
        /// </summary>
        private void FocusItem(ContentMetadata contentMetadata)
        {
            if (contentMetadata == null)
            {
                FocusFirstItem();
                return;
            }

            if (lbRecordList.HasItems && !lbRecordList.Items.Contains(contentMetadata))
            {
                // 念のため
                contentMetadata = lbRecordList.Items[0] as ContentMetadata;
            }

            // IndexOfViewPort gives a position relative to the top of the viewport, which
            // FocusNthInViewPort turns back into a list index.
            int nth = IndexOfViewPort(contentMetadata);
            if (0 <= nth)
            {
                FocusNthInViewPort(nth);
                return;
            }

            m_previousFocusedContentMetadata = contentMetadata;
            m_previousFocusedIndex = lbRecordList.Items.IndexOf(contentMetadata);
            m_scrollViewer.ScrollChanged += ScrollViewer_ScrollChangedAfterFocusPreviousItem;

            lbRecordList.ScrollIntoView(contentMetadata);
        }

        /// <summary>
        /// Scans only the visible rows, treating offset and viewport height as row counts, and
        /// compares ContentId. For example, with offset 10, viewport 6 and 30 items, rows 10 to 15
        /// are checked, and a match at row 13 returns 3. It returns -1 when the item is not
        /// visible.
        /// </summary>
        private int IndexOfViewPort(ContentMetadata cm)
        {
            int from = (int)m_scrollViewer.VerticalOffset;
            int to = Math.Min((int)(m_scrollViewer.ViewportHeight + m_scrollViewer.VerticalOffset), lbRecordList.Items.Count);
            for (int i = from; i < to; i++)
            {
                ContentMetadata candidate = lbRecordList.Items[i] as ContentMetadata;
                if (cm.ContentId == candidate.ContentId)
                {
                    return (i - from);
                }
            }

            return -1;
        }

        /// <summary>
        /// Turns a viewport position back into a list index, for example position 3 at offset 10
        /// gives row 13. It focuses that row's container and makes it the anchor. It returns false
        /// when the index is out of range or the container does not exist.
        /// </summary>
        private bool FocusNthInViewPort(int nth)
        {
            int from = (int)m_scrollViewer.VerticalOffset;
            int idx = nth + from;

            if (idx < 0 || lbRecordList.Items.Count <= idx)
            {
                return false;
            }

            ContentMetadata cm = lbRecordList.Items[idx] as ContentMetadata;
            ListBoxItem item = lbRecordList.ItemContainerGenerator.ContainerFromItem(
                cm) as ListBoxItem;

            if (null == item)
            {
                AppTrace.Error("ScrollViewer_ScrollChangedAfterFocusPreviousItem Focus 失敗", "[V:ContentsList]");
                return false;
            }

            item.Focus();

            m_previousFocusedContentMetadata = cm;
            m_previousFocusedIndex = idx;

            return true;
        }

        /// <summary>
        /// One-shot handler. It focuses the row as soon as it loads and unsubscribes itself.
        /// </summary>
        private void Item_Loaded(object sender, RoutedEventArgs e)
        {
            ListBoxItem item = e.Source as ListBoxItem;

            if (item != null)
            {
                item.Focus();
                item.Loaded -= Item_Loaded;
            }
        }
        #endregion Focus制御用メソッド

        #region その他メソッド

        /// <summary>
        /// Picks the message for the requested state and applies the enable rules of that state. An
        /// empty message shows the list, and any message hides the list in favor of the text block.
        /// Result separates "no recordings at all" (AllRecordContentsCount 0) from "no match"
        /// (ContentMetadatas empty).
        /// </summary>
        private void UpdateRecordListVisibility(ListState nextState)
        {
            // "tbRecordList"を特定条件下で表示
            var viewModel = this.DataContext as ContentsListViewModel;
            string listMessage = "";

            if (ListState.Search == nextState)
            {
                // 検索中
                listMessage = DialogManager.MSG09_14;   // （ロード中）
                // Resetting here makes the next completed round of row loads run the focus restore
                // for the new result.
                m_loadDetector.Reset();

                // 動作変更
                cbSearchCondition.IsEnabled = false;
                btnShowAllRecordList.IsEnabled = false;

                m_listState = nextState;
            }
            else if (ListState.Result == nextState)
            {
                if (0 == viewModel.AllRecordContentsCount)
                {
                    listMessage = DialogManager.MSG09_01;   // （録画リスト なし）
                }
                else if (0 == viewModel.ContentMetadatas.Count)
                {
                    listMessage = DialogManager.MSG09_02;   // （検索条件に一致する録画リストなし）
                }

                // 動作変更
                cbSearchCondition.IsEnabled = true;
                btnShowAllRecordList.IsEnabled = true;

                m_listState = nextState;
            }
            else if (ListState.Clear == nextState)
            {
                // 検索中
                listMessage = DialogManager.MSG09_14;   // （ロード中）

                m_listState = nextState;
            }
            else
            {
                cbSearchCondition.IsEnabled = true;

                m_listState = nextState;
            }

            tbRecordList.Text = listMessage;

            if (string.IsNullOrEmpty(listMessage))
            {
                this.lbRecordList.Visibility = Visibility.Visible;
                this.tbRecordList.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.lbRecordList.Visibility = Visibility.Collapsed;
                this.tbRecordList.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Derives every bulk-button flag and the protect label from the selection mode and the
        /// current selection. For example, with 10 rows all selected, AllSelect is hidden. With 3
        /// selected of which 1 is protected, Delete is visible and the label offers protection.
        /// </summary>
        private void UpdateMultiSelectedButtons()
        {
            AppTrace.Debug("Enter UpdateMultiSelectedButtons", "[V:ContentsList]");

            // Outside multiple-select mode, all bulk buttons are hidden and the label is reset.
            if (this.lbRecordList == null || this.lbRecordList.SelectionMode != SelectionMode.Multiple)
            {
                // 一括選択できない
                IsVisiblebtnAllSelect = false;
                IsVisiblebtnCancelSelect = false;
                IsVisiblebtnMultiPlay = false;
                IsVisiblebtnMultiProtect = false;
                IsVisiblebtnMultiDelete = false;

                BtnMultiProtectText = this.BTNTEXT_MULTIPROTECTION;

                AppTrace.Debug("Exit UpdateMultiSelectedButtons : Invalid State", "[V:ContentsList]");
                return;
            }

            AppTrace.Debug("UpdateMultiSelectedButtons : SelectedItemCount = " + lbRecordList.SelectedItems.Count, "[V:ContentsList]");
            if (lbRecordList.SelectedItems.Count == 0)
            {
                // 何も選択されていない
                IsVisiblebtnAllSelect = true;
                IsVisiblebtnCancelSelect = false;
                IsVisiblebtnMultiPlay = false;
                IsVisiblebtnMultiProtect = false;
                IsVisiblebtnMultiDelete = false;

                BtnMultiProtectText = this.BTNTEXT_MULTIPROTECTION;
            }
            else
            {
                // 選択されている項目がある
                IsVisiblebtnAllSelect   = !(lbRecordList.Items.Count == lbRecordList.SelectedItems.Count);
                IsVisiblebtnCancelSelect = true;
                IsVisiblebtnMultiPlay   = true;
                IsVisiblebtnMultiProtect = true;
                // Delete is hidden only when the whole selection is protected. A mixed selection
                // keeps Delete available.
                IsVisiblebtnMultiDelete = !IsCheckAllCotentsProtected();

                BtnMultiProtectText = IsCheckAllCotentsProtected() ? this.BTNTEXT_MULTIRESETPROTECTION : this.BTNTEXT_MULTIPROTECTION;
            }
        }

        private bool IsCheckAllCotentsProtected()
        {
            // Collects the DeleteProtected flag of each selected item.
            bool[] isProtected = lbRecordList.SelectedItems.Cast<ContentMetadata>().Select<ContentMetadata, bool>((ContentMetadata data) =>
            {
                return data.DeleteProtected;
            }).ToArray();

            // An empty selection counts as "not all protected". This makes bulk protect protect,
            // and it keeps the protect label.
            if (isProtected.Length == 0)
            {
                return false;
            }

            return !isProtected.Contains(false);
        }

        /// <summary>
        /// リストが再取得されて選択が外れたとき
        /// 選択状態を元に戻す
        /// </summary>
        /// <param name="repairItems"></param>
        private void ReSelectItemsForUpdateRecList(System.Collections.IList repairItems)
        {
            // A null or empty list leaves the selection untouched.
            if ((repairItems == null) || (repairItems.Count < 1))
            {
                return;
            }

            foreach (var item in repairItems)
            {
                this.lbRecordList.SelectedItems.Add(item);
            }
        }

        /// <summary>
        /// 複数選択モード解除のときのみ
        /// </summary>
        private void SelectItemForReturnSingleMode()
        {
            // Selects the anchor row only when the list is already in single mode, its container
            // exists and the row has focus. When FocusPreviousItem had to defer focus to a scroll,
            // the row is not focused yet and no selection is made.
            if (lbRecordList.SelectionMode != SelectionMode.Single)
            {
                AppTrace.Debug("SelectItemForReturnSingleMode : Invalid SelectionMode", "[V:ContentsList]");
                return;
            }

            ListBoxItem item = lbRecordList.ItemContainerGenerator.ContainerFromItem(m_previousFocusedContentMetadata) as ListBoxItem;
            if (null == item)
            {
                AppTrace.Debug("SelectItemForReturnSingleMode : ListBoxItem == null", "[V:ContentsList]");
                return;
            }

            if (false == item.IsFocused)
            {
                AppTrace.Debug("SelectItemForReturnSingleMode : IsFocused = false", "[V:ContentsList]");
                return;
            }

            item.IsSelected = true;
        }

        /// <summary>
        /// 録画データの削除処理
        /// </summary>
        /// <param name="data">C:ContentMetadata</param>
        /// <returns></returns>
        private int DeleteContent(ContentMetadata data)
        {
            // Returns 1 for a null item without deleting. A protected item skips the dialog and
            // goes straight to the view model's delete. An unprotected item asks for confirmation
            // only when its partition is connected. The method returns 0 when the user cancels,
            // and otherwise the view model's result.
            if (null == data)
            {
                return 1;
            }

            int result = 0;

            AppTrace.Debug("Enter DeleteContent : ContentId = " + data.ContentId, "[V:ContentManagement]");
            bool bOk = true;
            if (data.DeleteProtected == false)
            {
                string message = string.Empty;
                if (data.IsPartitionConnected)
                {
                    message = DialogManager.MSG09_08;
                    bOk = DialogManager.GetInstance().ShowOKCancelDialogForView(
                        message, DialogType.YesNo, false);
                }
            }

            if (bOk)
            {
                // contents delete
                ContentsListViewModel viewModel = this.DataContext as ContentsListViewModel;
                result = viewModel.DeleteRecordContents(new uint[] { data.ContentId }, true);
                if (false == PixResult.IsSuccess(result))
                {
                    AppTrace.Error("Could not delete contents : result = " + result, "[V:ContentManagement]");
                }
            }

            return result;
        }

        /// <summary>
        /// Keeps focus on the previously focused recording if it is still listed, matched by
        /// ContentId. Otherwise it uses the target stored before a bulk delete. A null result makes
        /// FocusItem fall back to the first row.
        /// </summary>
        private ContentMetadata GetNextFocusItemForFinishMultipleTask()
        {
            ContentMetadata data = null;

            if (null != m_previousFocusedContentMetadata)
            {
                data = lbRecordList.Items.Cast<ContentMetadata>().Where(
                    (ContentMetadata cm) => cm.ContentId == m_previousFocusedContentMetadata.ContentId
                ).FirstOrDefault();
            }

            if (null == data)
            {
                // 削除されFocusが外れるときの対応
                data = m_focusContentMetadataAfterMultiDelete;
            }

            return data;
        }

        /// <summary>
        /// Chooses where focus goes after a bulk delete. If the focused row is being deleted, the
        /// nearest unselected row after it is chosen, then the nearest one before it, and otherwise
        /// the focused row is kept. For example, with rows 0 to 5, selection {2,3,4} and focus on
        /// 3, row 5 is chosen. With selection {3,4,5} and focus on 4, row 2 is chosen. When every
        /// row is selected, the target stays null.
        /// </summary>
        private void SetFocusItemAfterMultiDelete()
        {
            m_focusContentMetadataAfterMultiDelete = null;

            if (lbRecordList.SelectedItems.Contains(m_previousFocusedContentMetadata))
            {
                int idx = m_previousFocusedIndex;

                while (idx < lbRecordList.Items.Count - 1)
                {
                    idx++;
                    if (false == lbRecordList.SelectedItems.Contains(lbRecordList.Items[idx]))
                    {
                        m_focusContentMetadataAfterMultiDelete = lbRecordList.Items[idx] as ContentMetadata;
                        break;
                    }
                }

                if (null == m_focusContentMetadataAfterMultiDelete)
                {
                    idx = m_previousFocusedIndex;

                    while(0 < idx)
                    {
                        idx--;
                        if (false == lbRecordList.SelectedItems.Contains(lbRecordList.Items[idx]))
                        {
                            m_focusContentMetadataAfterMultiDelete = lbRecordList.Items[idx] as ContentMetadata;
                            return;
                        }
                    }
                }
            }
            else
            {
                m_focusContentMetadataAfterMultiDelete = m_previousFocusedContentMetadata;
            }
        }
        #endregion

        #region リモコン対応
        /// <summary>
        /// 初期化
        /// </summary>
        private void ctlContentsList_Initialized(object sender, EventArgs e)
        {
            // Maps remote and keyboard routed commands to this control's actions. Several keys
            // share one action: three skip keys map to skip play, Yellow and both channel-info
            // keys show details, and three viewer keys switch the viewer. Pause, Stop, Num1 and
            // Num0 change meaning with the selection mode.
            AddHandler(STVCommand.PlayCommandInput, new System.Windows.RoutedEventHandler((object sdr, RoutedEventArgs args) => { PlayCommand(sdr, args); }));              // 再生ボタン
            AddHandler(STVCommand.SkipForwardCommandInput, new System.Windows.RoutedEventHandler((object sdr, RoutedEventArgs args) => { SkipPlay(sdr, args); }));        // 「>>|」ボタン
            AddHandler(STVCommand.SkipForwardFixedCommandInput, new System.Windows.RoutedEventHandler((object sdr, RoutedEventArgs args) => { SkipPlay(sdr, args); }));  // 「>>|」ボタン
            AddHandler(STVCommand.NextChapterCommandInput, new System.Windows.RoutedEventHandler((object sdr, RoutedEventArgs args) => { SkipPlay(sdr, args); }));         // 次チャプターボタン
            AddHandler(STVCommand.EnterCommandInput, new System.Windows.RoutedEventHandler((object sdr, RoutedEventArgs args) => { ChangeCheckBoxState(sdr, args); }));     // 「●」ボタン
            AddHandler(STVCommand.ChannelUpCommandInput, new System.Windows.RoutedEventHandler((object sdr, RoutedEventArgs args) => { btnPrevPage_Click(sdr, args); })); // ページ上へ
            AddHandler(STVCommand.ChannelDownCommandInput, new System.Windows.RoutedEventHandler((object sdr, RoutedEventArgs args) => { btnNextPage_Click(sdr, args); }));// ページ下へ
            AddHandler(STVCommand.Num1CommandInput, new System.Windows.RoutedEventHandler((object sdr, RoutedEventArgs args) => { Num1Command(sdr, args); }));            // 一括保護
            AddHandler(STVCommand.Num0CommandInput, new System.Windows.RoutedEventHandler((object sdr, RoutedEventArgs args) => { Num0Command(sdr, args); }));            // 一括削除
            AddHandler(STVCommand.BlueCommandInput, new System.Windows.RoutedEventHandler((object sdr, RoutedEventArgs args) => { ChangeSortOpenSate(args); }));//ソート変更
            AddHandler(STVCommand.RedCommandInput, new System.Windows.RoutedEventHandler((object sdr, RoutedEventArgs args) => { ChangeSearchConditionOpenSate(args); })); // 絞込設定変更
            AddHandler(STVCommand.GreenCommandInput, new System.Windows.RoutedEventHandler((object sdr, RoutedEventArgs args) => { ShowAllContentList(sdr, args); })); // 全録画一覧表示ボタン
            AddHandler(STVCommand.YellowCommandInput, new System.Windows.RoutedEventHandler((object sdr, RoutedEventArgs args) => { ShowDetail(sdr, args); }));       // 詳細
            AddHandler(STVCommand.ChannelInfoCommandInput, new System.Windows.RoutedEventHandler((object sdr, RoutedEventArgs args) => { ShowDetail(sdr, args); }));	// 「ch I / II」ボタン
            AddHandler(STVCommand.KbdChannelInfoCommandInput, new System.Windows.RoutedEventHandler((object sdr, RoutedEventArgs args) => { ShowDetail(sdr, args); }));    // 「ch I / II」ボタン
            AddHandler(STVCommand.MenuCommandInput, new System.Windows.RoutedEventHandler((object sdr, RoutedEventArgs args) => { ChangeMenuOpenSate(args); })); // メニュー
            AddHandler(STVCommand.KbdMenuCommandInput, new System.Windows.RoutedEventHandler((object sdr, RoutedEventArgs args) => { ChangeMenuOpenSate(args); })); // メニュー
            AddHandler(STVCommand.SwitchViewerCommandInput, new System.Windows.RoutedEventHandler((object sdr, RoutedEventArgs args) => { mitmViewer_Click(sdr, args); }));// 小ビューア切り替え
            AddHandler(STVCommand.RecordedListCommandInput, new System.Windows.RoutedEventHandler((object sdr, RoutedEventArgs args) => { mitmViewer_Click(sdr, args); }));// 小ビューア切り替え
            AddHandler(STVCommand.KbdRecordedListCommandInput, new System.Windows.RoutedEventHandler((object sdr, RoutedEventArgs args) => { mitmViewer_Click(sdr, args); }));// 小ビューア切り替え
            AddHandler(STVCommand.BackCommandInput, new System.Windows.RoutedEventHandler((object sdr, RoutedEventArgs args) => { Back(sdr, args); }));// 戻る
            AddHandler(STVCommand.PauseCommandInput, new System.Windows.RoutedEventHandler((object sdr, RoutedEventArgs args) => { PauseCommand(sdr, args); })); // 複数選択時全選択/ほかはEdit
            AddHandler(STVCommand.StopCommandInput, new System.Windows.RoutedEventHandler((object sdr, RoutedEventArgs args) => { StopCommand(sdr, args); })); // 複数選択解除/ほかは詳細検索
            AddHandler(STVCommand.FastForwardCommandInput, new System.Windows.RoutedEventHandler((object sdr, RoutedEventArgs args) => { SwitchMultipleSelectMode(sdr, args); })); // 複数選択モード
        }

        //=================================================================================
        // 押下したボタンに対してコマンドが実行可能であれば、実行する
        private void PlayCommand(object sender, RoutedEventArgs e)
        {
            // Playback from the remote is ignored, and left unhandled, in multiple-select mode.
            if (this.lbRecordList.SelectionMode == SelectionMode.Multiple)
            {
                return;
            }

            this.Play(sender, e);
        }

        /// <summary>
        /// In multiple-select mode, Pause selects all items. Otherwise it edits the selected item.
        /// </summary>
        private void PauseCommand(object sender, RoutedEventArgs e)
        {
            if (this.lbRecordList.SelectionMode == SelectionMode.Multiple)
            {
                this.SelectAll(sender, e);
            }
            else
            {
                this.Edit(sender, e);
            }
        }

        /// <summary>
        /// In multiple-select mode, Stop clears the selection. Otherwise it opens the detail search
        /// window.
        /// </summary>
        private void StopCommand(object sender, RoutedEventArgs e)
        {
            if (this.lbRecordList.SelectionMode == SelectionMode.Multiple)
            {
                this.UnselectAll(sender, e);
            }
            else
            {
                this.ShowDetaiSearchWindow(sender, e);
            }
        }

        /// <summary>
        /// Num1 protects the selection in bulk or toggles protection of a single item, depending on
        /// the mode.
        /// </summary>
        private void Num1Command(object sender, RoutedEventArgs e)
        {
            if (this.lbRecordList.SelectionMode == SelectionMode.Multiple)
            {
                this.MultiProtect(sender, e);
            }
            else
            {
                this.Protect(sender, e);
            }
        }

        /// <summary>
        /// Num0 deletes the selection in bulk or deletes a single item, depending on the mode.
        /// </summary>
        private void Num0Command(object sender, RoutedEventArgs e)
        {
            if (this.lbRecordList.SelectionMode == SelectionMode.Multiple)
            {
                this.MultiDelete(sender, e);
            }
            else
            {
                this.Delete(sender, e);
            }
        }

        /// <summary>
        /// The Enter key toggles the checkbox named "cb" in the template of the last focused row.
        /// It works only in multiple-select mode and only when that row's container exists.
        /// </summary>
        private void ChangeCheckBoxState(object sender, RoutedEventArgs e)
        {
            AppTrace.Debug("Enter ChangeCheckBoxState", "[V:ContentsList]");

            if (this.lbRecordList.SelectionMode != SelectionMode.Multiple)
            {
                // 複数選択ではないので、チェックボックス状態を変更できない
                // SelectionMode is not Multiple, and the CheckBox status can not be changed.
                AppTrace.Debug("Exit ChangeCheckBoxState : 無効な状態", "[V:ContentsList]");
                return;
            }

            ContentMetadata data = (sender as FrameworkElement).DataContext as ContentMetadata;
            if (data == null && (sender as FrameworkElement).DataContext is ContentsListViewModel)
            {
                data = m_previousFocusedContentMetadata;
            }

            AppTrace.Debug("ChangeCheckBoxState : SelectedContentID = " + data.ContentId, "[V:ContentsList]");

            // The checkbox is looked up on the last focused row, not on the item derived from the
            // sender.
            ListBoxItem item = lbRecordList.ItemContainerGenerator.ContainerFromItem(m_previousFocusedContentMetadata) as ListBoxItem;
            if (null == item)
            {
                AppTrace.Debug("Exit ChangeCheckBoxState : ListBoxItem == null", "[V:ContentsList]");
                return;
            }

            CheckBox checkBox = item.Template.FindName("cb", item) as CheckBox;
            if (null == checkBox)
            {
                AppTrace.Debug("Exit ChangeCheckBoxState : CheckBox == null", "[V:ContentsList]");
                return;
            }

            // IsChecked is a nullable bool, so negating an indeterminate (null) state leaves it
            // null.
            checkBox.IsChecked = !checkBox.IsChecked;

            e.Handled = true;

            AppTrace.Debug("Exit ChangeCheckBoxState", "[V:ContentsList]");
        }

        /// <summary>
        /// ソート状態変更
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private void ChangeSortOpenSate(RoutedEventArgs e)
        {
            // Toggles the sort drop-down and focuses it. In multiple-select mode it does nothing
            // and leaves the event unhandled, and that also applies when Back calls it.
            if (this.lbRecordList.SelectionMode != SelectionMode.Multiple)
            {
                // 通常モードのときのみ動作
                cbSort.IsDropDownOpen = !cbSort.IsDropDownOpen;
                cbSort.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// 絞込み条件変更
        /// </summary>
        /// <param name="e"></param>
        private void ChangeSearchConditionOpenSate(RoutedEventArgs e)
        {
            // Same toggle and mode rule as the sort drop-down, applied to the condition combo box.
            if (this.lbRecordList.SelectionMode != SelectionMode.Multiple)
            {
                // 通常モードのときのみ動作
                cbSearchCondition.IsDropDownOpen = !cbSearchCondition.IsDropDownOpen;
                cbSearchCondition.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// メニュー開放状態変更
        /// </summary>
        /// <param name="e"></param>
        private void ChangeMenuOpenSate(RoutedEventArgs e)
        {
            // The menu toggles in either selection mode, and the event is always marked handled.
            mitmRoot.IsSubmenuOpen = !mitmRoot.IsSubmenuOpen;
            mitmRoot.Focus();
            e.Handled = true;
        }

        /// <summary>
        /// 詳細情報表示
        /// </summary>
        /// <param name="e"></param>
        private void ShowDetail(object sender, RoutedEventArgs e)
        {
            // In single mode the event is handled even when no row is selected, but details open
            // only for a selected row.
            if (this.lbRecordList.SelectionMode != SelectionMode.Multiple)
            {
                // 通常モードのときのみ動作
                if (-1 != this.lbRecordList.SelectedIndex)
                {
                    btnDetail_Click(sender, e);
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// 検索オプション画面を表示
        /// </summary>
        private void ShowDetaiSearchWindow(object sender, RoutedEventArgs e)
        {
            // Opens the detail search window only in single mode.
            if (this.lbRecordList.SelectionMode != SelectionMode.Multiple)
            {
                // 通常モードのときのみ動作
                this.btnDetailSearch_Click(sender, e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 複数選択モード切替
        /// </summary>
        /// <param name="e"></param>
        private void SwitchMultipleSelectMode(object sender, RoutedEventArgs e)
        {
            // Shares the button's toggle logic and marks the remote event handled.
            this.btnSelectMultiple_Click(sender, e);
            e.Handled = true;
        }

        /// <summary>
        /// 再生
        /// </summary>
        /// <param name="e"></param>
        private void Play(object sender, RoutedEventArgs e)
        {
            // The event is marked handled even when no row is selected and nothing plays.
            if (-1 != this.lbRecordList.SelectedIndex)
            {
                btnPlay_Click(sender, e);
            }
            e.Handled = true;
        }

        /// <summary>
        /// スキップ再生
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SkipPlay(object sender, RoutedEventArgs e)
        {
            // Under the restricted destination, the skip keys return unhandled. In multiple-select
            // mode they are also left unhandled.
            if (this.SkipPlayButtonVisibility != Visibility.Visible)
            {
                return;
            }

            if (this.lbRecordList.SelectionMode != SelectionMode.Multiple)
            {
                if (-1 != this.lbRecordList.SelectedIndex)
                {
                    btnSkipPlay_Click(sender, e);
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// 保護・解除
        /// </summary>
        /// <param name="e"></param>
        private void Protect(object sender, RoutedEventArgs e)
        {
            // Toggles protection of the selected row. Without a selection the key is consumed and
            // nothing happens.
            if (-1 != this.lbRecordList.SelectedIndex)
            {
                btnProtect_Click(sender, e);
            }
            e.Handled = true;
        }

        /// <summary>
        /// 編集
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Edit(object sender, RoutedEventArgs e)
        {
            // When editing is disabled, the key is left unhandled. Otherwise it is consumed, and
            // the edit runs only when a row is selected.
            if (!IsEnableEditButton)
            {
                return;
            }

            if (-1 != this.lbRecordList.SelectedIndex)
            {
                btnEdit_Click(sender, e);
            }
            e.Handled = true;
        }

        /// <summary>
        /// 削除
        /// </summary>
        /// <param name="e"></param>
        private void Delete(object sender, RoutedEventArgs e)
        {
            // Deletes the selected row. Without a selection the key is consumed and nothing
            // happens.
            if (-1 != lbRecordList.SelectedIndex)
            {
                btnDelete_Click(sender, e);
            }
            e.Handled = true;
        }

        /// <summary>
        /// 一括選択
        /// </summary>
        /// <param name="e"></param>
        private void SelectAll(object sender, RoutedEventArgs e)
        {
            // The real visibility of the button gates the action. When every row is already
            // selected, AllSelect is hidden and the key is left unhandled.
            if (this.lbRecordList.SelectionMode == SelectionMode.Multiple
                && btnAllSelect.IsVisible)
            {
                btnAllSelect_Click(sender, e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 一括選択解除
        /// </summary>
        /// <param name="e"></param>
        private void UnselectAll(object sender, RoutedEventArgs e)
        {
            // Acts only while the cancel button is visible, which requires a non-empty selection.
            if (this.lbRecordList.SelectionMode == SelectionMode.Multiple
                && btnCancelSelect.IsVisible)
            {
                btnCancelSelect_Click(sender, e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 一括保護
        /// </summary>
        /// <param name="e"></param>
        private void MultiProtect(object sender, RoutedEventArgs e)
        {
            // Acts only while the bulk protect button is visible, which requires a non-empty
            // selection.
            if (this.lbRecordList.SelectionMode == SelectionMode.Multiple
                && btnMultiProtect.IsVisible)
            {
                btnMultiProtect_Click(sender, e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 一括削除
        /// </summary>
        /// <param name="e"></param>
        private void MultiDelete(object sender, RoutedEventArgs e)
        {
            // Acts only while the bulk delete button is visible, so a fully protected selection
            // cannot be deleted from the remote.
            if (this.lbRecordList.SelectionMode == SelectionMode.Multiple
                && btnMultiDelete.IsVisible)
            {
                btnMultiDelete_Click(sender, e);
                e.Handled = true;
            }
        }

        private void Back(object sender, RoutedEventArgs e)
        {
            // Closes whichever popup is open, checking the sort drop-down first, then the
            // condition drop-down, then the menu. With none open, the event is left unhandled.
            if (this.cbSort.IsDropDownOpen)
            {
                // ソート変更状態から抜ける
                this.ChangeSortOpenSate(e);
            }
            else if (this.cbSearchCondition.IsDropDownOpen)
            {
                // 絞込み条件変更状態から抜ける
                this.ChangeSearchConditionOpenSate(e);
            }
            else if (mitmRoot.IsSubmenuOpen)
            {
                // メニュー状態から抜ける
                this.ChangeMenuOpenSate(e);
            }
        }

        /// <summary>
        /// 全録画一覧表示
        /// </summary>
        /// <param name="e"></param>
        private void ShowAllContentList(object sender, RoutedEventArgs e)
        {
            // The Green key shows the full list only while the show-all button is visible, that is
            // after a filtered search. The key is consumed either way.
            if (this.btnShowAllRecordList.IsVisible)
            {
                btnShowAllRecordList_Click(sender, e);
            }
            e.Handled = true;
        }

        #endregion

        private void scvwrContentList_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Horizontal-only scrolls do not request any data.
            if (0 == e.VerticalChange)
            {
                return;
            }

            ScrollViewer scrollViewer = sender as ScrollViewer;
            if (null == scrollViewer)
            {
                return;
            }

            // The offset and viewport height are truncated to int and used as the first row index
            // and the row count, as in GetDetailAndThumbs.
            int indexFrom = (int)e.VerticalOffset;
            int count = (int)e.ViewportHeight;

            GetDetailAndThumbs(indexFrom, count);
        }

        /// <summary>
        /// 表示範囲のアイテムについてサムネイルと番組詳細情報の取得を予約する
        /// </summary>
        /// <param name="indexFrom">開始位置</param>
        /// <param name="count">個数</param>
        private void GetDetailAndThumbs(int indexFrom, int count)
        {
            // Collects the visible rows that lack a thumbnail or detailed info and hands one job
            // for them to the pool. For example, offset 20, viewport 8 and 25 items scan rows 20
            // to 24. Each call assigns a new PriorJob with lists captured at that moment. After
            // Unloaded the pool is null and nothing is queued.
            var viewModel = this.DataContext as ContentsListViewModel;
            if (null == viewModel)
            {
                return;
            }

            List<ContentMetadata> noThumbnailList = new List<ContentMetadata>();
            List<ContentMetadata> noDetailList = new List<ContentMetadata>();

            int to = Math.Min(indexFrom + count, lbRecordList.Items.Count);
            for (int i = indexFrom; i < to; i++)
            {
                ContentMetadata item = lbRecordList.Items[i] as ContentMetadata;
                if (null == item.Thumbnail)
                {
                    noThumbnailList.Add(item);
                }

                if (!item.IsGetDetailRecordInfo)
                {
                    noDetailList.Add(item);
                }
            }

            if (null != m_pool)
            {
                // The closure calls the view model only for non-empty lists, and it runs wherever
                // the pool runs its job.
                m_pool.PriorJob = () =>
                {
                    if (0 != noThumbnailList.Count())
                    {
                        viewModel.GetThumbnail(noThumbnailList);
                    }

                    if (0 != noDetailList.Count())
                    {
                        viewModel.GetDetailInfoinContentMetadata(noDetailList);
                    }
                };
            }
        }

        private void lbRecordList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Assumes DataContext is a ContentsListViewModel. The detector is notified only when
            // the view model's list has items, so an emptied list does not start a new load count.
            AppTrace.Info("lbRecordList_CollectionChanged", "[V:ContentsList]");
            ObservableCollection<ContentMetadata> data = (DataContext as ContentsListViewModel).ContentMetadatas;

            if ((data != null) && (data.Count != 0))
            {
                this.m_loadDetector.DataChanged();
            }
        }

        /// <summary>
        /// 検索オプション設定ウインドウを表示
        /// </summary>
        private void ShowSetDetailSearchConditionWindow()
        {
            // Prepares the view model's conditions, then opens the search window with the last
            // detail condition and registered key. A NotSelectedKey marker is cleared after being
            // passed once.
            SearchContentsListViewModel searchViewModel = (this.DataContext as ContentsListViewModel).SearchContentsListViewModel;

            ((SearchCommonViewModel)searchViewModel).SetSearchConditions();

            SearchConditionWindowManager.GetInstance().ShowRecSearchWindow(searchViewModel, this, m_lastestDetailSearchCondition, m_lastestSearchKey);

            if (CommonSearchCondition.NotSelectedKey == m_lastestSearchKey)
            {
                m_lastestSearchKey = null;
            }
        }

        private void btnDetailSearch_Click(object sender, RoutedEventArgs e)
        {
            // Used by the button and by the Stop key in single mode.
            ShowSetDetailSearchConditionWindow();
        }

        /// <summary>
        /// Rebuilds every entry from the registered conditions, then selects the "詳細検索" entry. If
        /// no entry has that name, the placeholder item is not in the list, so IndexOf gives -1 and
        /// the selection is cleared. The new selection raises SelectionChanged and
        /// HandleSearchConditionChanged.
        /// </summary>
        private void cbSearchCondition_Update()
        {
            if (null != cbSearchCondition)
            {
                cbSearchCondition.Items.Clear();

                ComboBoxItem ShowCond = new ComboBoxItem();

                m_conditionSearchItems = new SearchContentsListHelper();
                m_conditionSearchItems.CreateUserCustomItemsList(
                    (DataContext as ContentsListViewModel).SearchContentsListViewModel.RegisteredSearchConditions.Values.ToDictionary(pair => pair.Key, pair => pair.Value));

                List<SearchConditionListHelper.ConditionItem> item = m_conditionSearchItems.DisplayList;

                foreach (var keyValue in item)
                {
                    ComboBoxItem cbItem = new ComboBoxItem();
                    cbItem.Content = keyValue.Name;
                    cbItem.Tag = keyValue.Id;
                    cbItem.Content = keyValue.Name;
                    cbItem.IsEnabled = keyValue.CanSelect;

                    if ("詳細検索".Equals(keyValue.Name))
                    {
                        ShowCond = cbItem;
                    }

                    cbItem.Margin = new Thickness(keyValue.Level * cbSearchCondition.FontSize, 0, 0, 0);

                    cbSearchCondition.Items.Add(cbItem);
                }

                int index = cbSearchCondition.Items.IndexOf(ShowCond);

                cbSearchCondition.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Stores the focused item, the sort index and the condition index in the view model when
        /// the app reboots. GetFocusedContentBeforeReboot and the two index getters read them back
        /// during the next focus restore and combo box Loaded.
        /// </summary>
        private void MainWindowViewModel_AppRebooted(object sender, EventArgs args)
        {
            // アプリが再起動要求を出した時点での状態を記録しておく
            var viewModel = this.DataContext as ContentsListViewModel;
            if (null == viewModel)
            {
                return;
            }

            ContentMetadata tmpContent = m_previousFocusedContentMetadata;
            if (null != tmpContent)
            {
                viewModel.SetFocusedContentMetadataBeforeReboot(tmpContent);
            }
            viewModel.SetSelectedSortItemBeforeReboot(cbSort.SelectedIndex);
            viewModel.SetSelectedSearchConditionBeforeReboot(cbSearchCondition.SelectedIndex);
        }

        /// <summary>
        /// Returns null when DataContext is not a ContentsListViewModel. Otherwise the view model
        /// decides whether a saved item exists.
        /// </summary>
        private ContentMetadata GetFocusedContentBeforeReboot()
        {
            ContentsListViewModel viewModel = this.DataContext as ContentsListViewModel;
            if (null == viewModel)
            {
                AppTrace.Warn("DataContext is not ContentsListViewModel", "[V:ContentsList]");
                return null;
            }

            return viewModel.GetFocusedContentMetadataBeforeReboot();
        }

        /// <summary>
        /// Returns -1 without a ContentsListViewModel. cbSort_Loaded treats -1 as "nothing to
        /// restore".
        /// </summary>
        private int GetSelectedSortItemBeforeReboot()
        {
            ContentsListViewModel viewModel = this.DataContext as ContentsListViewModel;
            if (null == viewModel)
            {
                AppTrace.Warn("DataContext is not ContentsListViewModel", "[V:ContentsList]");
                return -1;
            }

            return viewModel.GetSelectedSortItemBeforeReboot();
        }

        /// <summary>
        /// Returns -1 without a ContentsListViewModel. cbSearchCondition_Loaded then leaves the
        /// selection unchanged.
        /// </summary>
        private int GetSelectedSearchConditionBeforeReboot()
        {
            ContentsListViewModel viewModel = this.DataContext as ContentsListViewModel;
            if (null == viewModel)
            {
                AppTrace.Warn("DataContext is not ContentsListViewModel", "[V:ContentsList]");
                return -1;
            }

            return viewModel.GetSelectedSearchConditionBeforeReboot();
        }
    }
}
