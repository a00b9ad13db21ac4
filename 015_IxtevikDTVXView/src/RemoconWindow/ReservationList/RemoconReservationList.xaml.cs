using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.DTV_X.View.Dialog;
using Ixtevik.DTV_X.View.RemoconKeyboard;
using Ixtevik.DTV_X.View.RemoconWindow.ListCommons;
using Ixtevik.DTV_X.View.RemoconWindow.ReservationInfo;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.Tracer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Ixtevik.DTV_X.View.RemoconWindow.ReservationList
{
    /// <summary>
    /// RemoconReservationList.xaml の相互作用ロジック
    /// </summary>
    public partial class RemoconReservationList : UserControl, IViewPanel
    {
        #region Members
        /// <summary>
        /// 状態遷移用Mediator
        /// </summary>
        private ITransitionMediator m_mediator;

        /// <summary>
        /// 予約録画情報一覧のViewSource
        /// </summary>
        private CollectionViewSource m_listingDataView;

        /// <summary>
        /// Host passed in by AddVideoScreen. It is kept while the control is unloaded so that
        /// ctlReservationList_Loaded can attach it to grdPinP later, and RemoveVideoScreen clears
        /// it.
        /// </summary>
        private WindowsFormsHost m_videoScreenForm;

        /// <summary>
        /// Captured in scvwrContentList_Loaded. VerticalOffset is read as the index of the first
        /// visible row and ViewportHeight as the number of visible rows, and most focus and detail
        /// methods dereference it, so they rely on the scroll viewer having loaded first.
        /// </summary>
        private ScrollViewer m_scrollViewer;

        /// <summary> 直前にフォーカスのあった要素(ContentMetadata) </summary>
        private ContentMetadata m_previousFocusedContentMetadata;

        /// <summary> 複数削除後にフォーカスをあてる要素(ContentMetadata) </summary>
        private ContentMetadata m_focusContentMetadataAfterMultiDelete;

        /// <summary>
        /// 詳細情報取得を行なうスレッドプール
        /// </summary>
        private BackgroundInfoCollection m_pool;

        /// <summary>
        /// ListBoxItemのLoadを管理するクラス
        /// </summary>
        private ListBoxItemLoadDetector m_loadDetector;

        /// <summary>
        /// リストの結果表示状態
        /// </summary>
        private ListState m_listState;

        /// <summary>
        /// 直前にフォーカスのあったIndex
        /// </summary>
        private int m_previousFocusedIndex = -1;

        /// <summary>
        /// 検索条件の指示に使用される内部リスト
        /// </summary>
        private SearchReservationListHelper m_conditionSearchItems;

        /// <summary>
        /// 重複予約を取得するスレッド
        /// </summary>
        private Thread m_allInfoCollectThread;
        #endregion

        #region Constructor, Destructor
        /// <summary>
        /// Sets the default sort before any data arrives and wires the load detector. Handlers that
        /// depend on the view model are registered later in Init, because DataContext is not yet
        /// known here.
        /// </summary>
        public RemoconReservationList()
        {
            // The listingDataView resource exists only after the XAML has been applied, so the
            // lookup below must follow this call.
            InitializeComponent();

            // The "as" cast gives null if the resource is of another type, and the DeferRefresh
            // call below would then throw.
            m_listingDataView = this.Resources["listingDataView"] as CollectionViewSource;

            // ソート順の初期値を設定する
            using (m_listingDataView.DeferRefresh())
            {
                // Start time ascending with duration as the tie-breaker. This matches case 0 of
                // cbSort_SelectionChanged, so the initial order agrees with the sort combo box's
                // first entry.
                m_listingDataView.SortDescriptions.Add(new SortDescription("ReserveStartTime", ListSortDirection.Ascending));
                m_listingDataView.SortDescriptions.Add(new SortDescription("ReserveDuration", ListSortDirection.Ascending));
            }

            // The detector raises AllListBoxItemLoaded on this control once enough row containers
            // have loaded, and the handler then restores keyboard focus to the right row.
            m_loadDetector = new ListBoxItemLoadDetector(this);
            this.AddHandler(ListBoxItemLoadDetector.AllListBoxItemLoaded, new RoutedPropertyChangedEventHandler<int>(m_loadDetector_AllListBoxItemsLoaded));
        }
        #endregion

        #region Methods
        /// <summary>
        /// 初期化関数
        /// </summary>
        public void Init()
        {
            // Every registration is skipped when DataContext is not a ReservationListViewModel, so
            // Init must run after the view model has been assigned.
            ReservationListViewModel viewModel = this.DataContext as ReservationListViewModel;
            if (viewModel != null)
            {
                // このUserControlのDataContextであるViewModelが、STBのリブートなどによって別のViewModelと
                // Switchするときを考慮し、PropertyChangedイベントハンドラの登録・解除を実施する
                viewModel.PropertyChanged -= new PropertyChangedEventHandler(ReservationListViewModel_PropertyChanged); // とりあえず解除
                viewModel.PropertyChanged += new PropertyChangedEventHandler(ReservationListViewModel_PropertyChanged);
                // The same remove-then-add pattern keeps exactly one subscription when Init runs
                // again. Completion of a multiple-selection task is used to refocus the list after
                // a bulk delete.
                viewModel.SubWindowViewModel.OnMultipleSelectionTaskCompleted -= MultipleSelectionTaskCompleted;
                viewModel.SubWindowViewModel.OnMultipleSelectionTaskCompleted += MultipleSelectionTaskCompleted;

                // Watches the ListBox's own item view, which reflects the sorted data, so the load
                // detector learns when the displayed rows change.
                INotifyCollectionChanged notify = lbRecordList.Items;
                notify.CollectionChanged -= new NotifyCollectionChangedEventHandler(lbRecordList_CollectionChanged);
                notify.CollectionChanged += new NotifyCollectionChangedEventHandler(lbRecordList_CollectionChanged);

                // Saves focus, sort and filter state into the view model just before a reboot so
                // the rebuilt list can restore them.
                viewModel.SubWindowViewModel.MainWindowViewModel.AppRebooted -= MainWindowViewModel_AppRebooted;
                viewModel.SubWindowViewModel.MainWindowViewModel.AppRebooted += MainWindowViewModel_AppRebooted;

                // A change to the auto-record conditions rebuilds the filter combo box. The null
                // check covers a program-list view model that has no auto-record view model.
                AutoRecordReserveViewModel autoRecRsvViewModel = viewModel.SubWindowViewModel.ProgramListViewModel.AutoRecordReserveViewModel;
                if (autoRecRsvViewModel != null)
                {
                    autoRecRsvViewModel.PropertyChanged -= new PropertyChangedEventHandler(autoRecRsvViewModel_PropertyChanged);
                    autoRecRsvViewModel.PropertyChanged += new PropertyChangedEventHandler(autoRecRsvViewModel_PropertyChanged);
                }

                // Loaded and Unloaded toggle InhibitNotifyReservationListChanged on the view
                // model, so list-change notifications are enabled only while this control is in
                // the tree.
                this.Loaded -= RemoconReservationList_Loaded;
                this.Loaded += RemoconReservationList_Loaded;
                this.Unloaded -= new RoutedEventHandler(RemoconReservationList_Unloaded);
                this.Unloaded += new RoutedEventHandler(RemoconReservationList_Unloaded);
            }
        }

        /// <summary>
        /// 予約情報一覧取得
        /// </summary>
        /// <param name="condition">検索条件</param>
        public void GetSearchResult(CommonSearchCondition condition)
        {
            // Runs GetSearchResultProc on a thread-pool thread through delegate BeginInvoke.
            // DataContext is read here on the UI thread and passed in, because the worker thread
            // cannot read a dependency property. On success nothing is done in the callback; the
            // list is redrawn when the view model raises ReservationMetadatas.
            Func<ReservationListViewModel, CommonSearchCondition, bool> func = GetSearchResultProc;
            func.BeginInvoke(this.DataContext as ReservationListViewModel, condition, GetSearchResultCallback, null);
        }

        /// <summary>
        /// ユーザーコントロールロード時に呼ぶ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ctlReservationList_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on every Loaded, so the right-click handler, the video host and the detail
            // collector are re-established each time the panel is shown again.
            AppTrace.Info("ctlReservationList_Loaded", "[V:ReservationList]");
            Window window = Window.GetWindow(this);
            if (window != null)
            {
                // Each Loaded adds one handler and ctlReservationList_Unloaded removes one, which
                // keeps the count balanced across show and hide cycles.
                window.MouseRightButtonUp += new MouseButtonEventHandler(Window_MouseRightButtonUp);
            }

            // AddVideoScreen already adds the host when the control is loaded, so the Contains
            // check stops the same host from being added to the grid twice.
            if (m_videoScreenForm != null && !grdPinP.Children.Contains(m_videoScreenForm))
            {
                grdPinP.Children.Add(m_videoScreenForm);
            }
            // Stops any collector left from an earlier load before a new one replaces it, so two
            // collectors never run for this control at once.
            if (m_pool != null)
            {
                m_pool.StopCollecting();
            }
            m_pool = new BackgroundInfoCollection();
            // Makes the detector count row loads again, so focus restoration runs for the newly
            // created containers.
            m_loadDetector.Reset();
        }

        /// <summary>
        /// それまでフォーカスを合わせていた個所にフォーカスを合わせる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void m_loadDetector_AllListBoxItemsLoaded(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            // Stays true until a row container is found for the target item, in which case focus
            // falls back to the first row.
            bool feeatureFocusSettingFailed = true;
            ContentMetadata focusedContentMetadata = null;

            // A row saved before a reboot takes priority over the last focused row. Its index is
            // -1 when it is not in the current list, and the ReservationId lookup below then
            // decides.
            ContentMetadata focusContentBeforeReboot = GetFocusedContentBeforeReboot();
            if (focusContentBeforeReboot != null)
            {
                m_previousFocusedContentMetadata = focusContentBeforeReboot;
                m_previousFocusedIndex = this.lbRecordList.Items.IndexOf(m_previousFocusedContentMetadata);
            }

            // 直前にフォーカスしていたアイテムのReservationIdを持つReservationMetadataを現在のリストから探し、フォーカス対象とする
            if (m_previousFocusedContentMetadata != null)
            {
                // Matches by ReservationId rather than by reference, because a refreshed list
                // holds new ContentMetadata objects for the same reservations.
                focusedContentMetadata = (from ContentMetadata cm in this.lbRecordList.Items
                                                 where cm.ReservationId == m_previousFocusedContentMetadata.ReservationId
                                                 select cm).FirstOrDefault();
            }

            int itemCount = this.lbRecordList.Items.Count;
            // Falls back to the last focused position, clamped to the last row. For example,
            // previous index 7 with 5 rows focuses index 4.
            if (focusedContentMetadata == null && m_previousFocusedIndex != -1 &&
                0 < itemCount)
            {
                // ReservationIdから対象が見つけられなかったら、直前のIndexを元に対象を探す
                focusedContentMetadata = lbRecordList.Items[Math.Min(m_previousFocusedIndex, itemCount - 1)] as ContentMetadata;
            }

            if (focusedContentMetadata != null)
            {
                // ScrollIntoView realizes the row's container, so ContainerFromItem can return it
                // instead of null for a virtualized row.
                this.lbRecordList.ScrollIntoView(focusedContentMetadata);
                UIElement listItem2 = this.lbRecordList.ItemContainerGenerator.ContainerFromItem(focusedContentMetadata) as UIElement;
                if (listItem2 != null)
                {
                    // Focus can fail while the container is not yet ready for input. A retry is
                    // queued at Loaded priority, and the flag is cleared anyway because that retry
                    // is pending.
                    if (!listItem2.Focus())
                    {
                        this.Dispatcher.BeginInvoke((Action)delegate
                        {
                            listItem2.Focus();
                        },
                        DispatcherPriority.Loaded);
                    }
                    feeatureFocusSettingFailed = false;
                }
            }
            if (feeatureFocusSettingFailed)
            {
                FocusFirstItem();
            }
            // Requests details for the rows now visible, using the scroll offset as the first
            // index and the viewport height as the row count.
            GetDetail((int)m_scrollViewer.VerticalOffset, (int)m_scrollViewer.ViewportHeight);
        }

        /// <summary>
        /// 検索結果取得処理(スレッド内処理)
        /// </summary>
        /// <param name="viewModel">ViewModel</param>
        /// <param name="condition">検索条件</param>
        /// <returns>成功か</returns>
        private bool GetSearchResultProc(ReservationListViewModel viewModel, CommonSearchCondition condition)
        {
            // Runs on a thread-pool thread. Its boolean result is read by GetSearchResultCallback
            // through EndInvoke, and false there returns the list to Idle.
            AppTrace.Info("GetSearchResultProc", "[V:ReservationList]");
            if (null == viewModel)
            {
                AppTrace.Error("GetSearchResultProc:viewModel is null", "[V:ReservationList]");
                return false;
            }
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            try
            {
                int result = 1;
                // A null condition means the unfiltered list; index 0 of the filter combo box
                // sends null through GetSearchResult.
                if (null == condition)
                {
                    // 検索条件がnullならすべて表示する
                    result = viewModel.ShowReservationList();
                }
                else
                {
                    result = viewModel.SearchReservationListViewModel.GetSearchResult(condition);
                }

                // Both view model calls return a status code that PixResult.IsSuccess interprets.
                // A failure is logged and reported to the callback as false.
                if (!PixResult.IsSuccess(result))
                {
                    AppTrace.Error("ShowReservationList or SearchReservationListViewModel.GetSearchResult failed", "[V:ReservationList]");
                    return false;
                }
            }
            finally
            {
                // The finally block logs the elapsed time even on failure or when an exception
                // escapes. Such an exception is rethrown later by EndInvoke in the callback.
                stopwatch.Stop();
                AppTrace.Debug("ViewModelから予約一覧情報を取得する時間(ms) : " + stopwatch.ElapsedMilliseconds.ToString() + "(ms)", "[V:ReservationList]");
                stopwatch.Reset();
            }
            return true;
        }

        /// <summary>
        /// スレッド終了時にリストを更新する
        /// </summary>
        /// <param name="ar">未使用</param>
        private void GetSearchResultCallback(IAsyncResult ar)
        {
            // The callback starts on the pool thread. It re-posts itself to the dispatcher with
            // the same IAsyncResult, so EndInvoke and any UI update run on the UI thread.
            if (this.CheckAccess() == false)
            {
                this.Dispatcher.BeginInvoke(
                    new AsyncCallback(GetSearchResultCallback),
                    ar);
                return;
            }
            // AsyncResult exposes the delegate that was started, which is needed to call the
            // matching EndInvoke.
            Func<ReservationListViewModel, CommonSearchCondition, bool> func =
                (Func<ReservationListViewModel, CommonSearchCondition, bool>)((AsyncResult)ar).AsyncDelegate;
            // Idle clears the wait message and re-enables the filter combo box, so the user can
            // retry after a failed query.
            if (!func.EndInvoke(ar))
            {
                // 取得が失敗した場合は、リストの更新前の状態に戻す
                UpdateListVisibility(ListState.Idle);
            }
        }

        /// <summary>
        /// ユーザーコントロールアンロード時に呼ぶ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ctlReservationList_Unloaded(object sender, RoutedEventArgs e)
        {
            // Leaving multiple-selection mode here means the panel always reopens in
            // single-selection mode with nothing checked.
            ResetMultipleSelectMode();
            Window window = Window.GetWindow(this);
            if (window != null)
            {
                window.MouseRightButtonUp -= new MouseButtonEventHandler(Window_MouseRightButtonUp);
            }

            // The collector is stopped and dropped. ctlReservationList_Loaded creates a fresh one
            // on the next load.
            if (m_pool != null)
            {
                m_pool.StopCollecting();
                m_pool = null;
            }
        }

        /// <summary>
        /// 右クリックメニュー表示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Toggles the root menu only while the list is loaded. Marking the event handled keeps
            // other right-click handlers in the window from acting on it.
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
        /// ReservationListViewModel イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ReservationListViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only ReservationMetadatas changes matter here. The view model may raise the event
            // from a worker thread, so the handler re-posts itself to the dispatcher with the same
            // arguments.
            if (e.PropertyName == "ReservationMetadatas")
            {
                if (this.CheckAccess() == false)
                {
                    this.Dispatcher.BeginInvoke(new Action<object, PropertyChangedEventArgs>(ReservationListViewModel_PropertyChanged),
                        new object[]{sender, e});
                    return;
                }

                // While hidden the rows are not laid out, but the state is still moved to Result
                // so the filter controls are enabled. ctlReservationList_IsVisibleChanged runs the
                // search again once the panel is visible.
                if (!this.IsVisible)
                {
                    AppTrace.Info("Ignore ReservationMetadatas propertychanged while being invisible", "[V:ReservationList]");
                    UpdateListVisibility(ListState.Result);
                    return;
                }
                ReservationListViewModel viewModel = this.DataContext as ReservationListViewModel;
                // m_allInfoCollectThread is assigned only here and never cleared, so the
                // duplicate-reservation scan starts at most once per control instance, and only if
                // the view model has not already started it.
                if (!viewModel.IsStartDuplicateSearch && null == m_allInfoCollectThread)
                {
                    Action action = delegate()
                    {
                        viewModel.GetAllDuplicatedReservation();
                    };
                    // A new Thread is a foreground thread by default, so the scan keeps running
                    // even after this control is unloaded.
                    m_allInfoCollectThread = new Thread(action.Invoke);
                    m_allInfoCollectThread.Name = "GetAllDuplicatedReservation";
                    m_allInfoCollectThread.Start();
                }
                // UI変更
                AppTrace.Info("ReservationMetadatas Property changed", "[V:ReservationList]");
                // Shows either the rows or the matching empty message, depending on the counts the
                // view model now holds.
                UpdateListVisibility(ListState.Result);
            }
        } 
        
         /// <summary>
        /// AutoRecordReservViewModelのイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void autoRecRsvViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the list of auto-record conditions rebuild the filter entries.
            // AutoRsvListUpdate keeps the current selection where an equivalent entry still
            // exists.
            if (e.PropertyName == "AutoRecordReserveConditions")
            {
                cbSearchCondition_Update(SearchCondtionUpdate.AutoRsvListUpdate);
            }
        }

        /// <summary>
        /// Re-enables list-change notification in the view model once the control is in the tree
        /// again.
        /// </summary>
        private void RemoconReservationList_Loaded(object sender, RoutedEventArgs e)
        {
            ReservationListViewModel viewModel = this.DataContext as ReservationListViewModel;
            if (viewModel != null)
            {
                viewModel.InhibitNotifyReservationListChanged = false;
            }
        }

        /// <summary>
        /// Suppresses list-change notification while the panel is not loaded. The matching Loaded
        /// handler turns it back on.
        /// </summary>
        private void RemoconReservationList_Unloaded(object sender, RoutedEventArgs e)
        {
            ReservationListViewModel viewModel = this.DataContext as ReservationListViewModel;
            if (viewModel != null)
            {
                viewModel.InhibitNotifyReservationListChanged = true;
            }
        }

        /// <summary>
        /// 複数選択タスクが完了した場合にViewModelから呼ばれるコールバック
        /// </summary>
        /// <param name="tasktype"></param>
        private void MultipleSelectionTaskCompleted(MultipleSelectionTaskType tasktype)
        {
            // Only bulk reservation deletion refocuses the list. Other multiple-selection task
            // types are ignored.
            if (tasktype == MultipleSelectionTaskType.DeleteReservation)
            {
                AppTrace.Debug("MultipleSelectionTaskCompleted : taskType = " + tasktype, "[V:ContentsList]");
                // The focus target is computed when this callback runs. FocusItem is then posted
                // at Normal priority, so it runs on the UI thread after the list has processed the
                // deletion.
                this.Dispatcher.BeginInvoke(
                    DispatcherPriority.Normal,
                    (DelFocusItem)delegate(ContentMetadata data)
                    {
                        this.FocusItem(data);
                    },
                    GetNextFocusItemForFinishMultipleTask());
            }
        }
        #endregion

        #region EventHandlers
        /// <summary>
        /// サブメニューの閉じるイベントを受け取る
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_SubmenuClosed(object sender, RoutedEventArgs e)
        {
            // Returns keyboard focus from the closed menu to the row that had it before.
            FocusPreviousItem();
        }

        /// <summary>
        /// 詳細ボタンイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDetail_Click(object sender, RoutedEventArgs e)
        {
            // A button inside a row template has the row's ContentMetadata as DataContext. A
            // remote-key call passes this control, whose DataContext is the view model, so the
            // last focused row is used instead.
            ContentMetadata cm = (sender as FrameworkElement).DataContext as ContentMetadata;
            if (null == cm && (sender as FrameworkElement).DataContext is ReservationListViewModel)
            {
                cm = m_previousFocusedContentMetadata;
            }

            RemoconWindow parentWindow = Application.Current.MainWindow as RemoconWindow;
            // Timer and custom reservations open the reservation editor on the existing entry. All
            // other types open the read-only detail panel with the item itself.
            if (AppReservationType.TimerRecord == cm.AppReservationType ||
                AppReservationType.CustomReservation == cm.AppReservationType)
            {
                CustomReservationInfoOpeningParam param = new CustomReservationInfoOpeningParam(
                        CustomReservationInfoType.EditExisting,
                        cm);
                
                parentWindow.SetVideoSizeZeroAndTransit(m_mediator, this, PanelType.TimerReservationInfo, param);
            }
            else
            {
                parentWindow.SetVideoSizeZeroAndTransit(m_mediator, this, PanelType.DetailInfo, cm);
            }
        }

       
        /// <summary>
        /// プロテクトボタンイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnProtect_Click(object sender, RoutedEventArgs e)
        {
            ContentMetadata cm = (sender as FrameworkElement).DataContext as ContentMetadata;
            if (null == cm && (sender as FrameworkElement).DataContext is ReservationListViewModel)
            {
                cm = m_previousFocusedContentMetadata;
            }
        }

        /// <summary>
        /// 削除ボタンイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Resolves the target reservation the same way as btnDetail_Click.
            ContentMetadata cm = (sender as FrameworkElement).DataContext as ContentMetadata;
            if (null == cm && (sender as FrameworkElement).DataContext is ReservationListViewModel)
            {
                cm = m_previousFocusedContentMetadata;
            }

            // 削除の確認
            string confermMessage = null;
            // ClickConcierge番組登録を削除する時は連続登録についてのメッセージを表示しない
            if (cm.AppReservationType == AppReservationType.AutoRecord)
            {
                // Auto-record reservations use a fixed dialog message. Other reservations get a
                // wording that depends on whether the reservation repeats.
                confermMessage = DialogManager.MSG11_26;
            }
            else
            {
                // 繰り返し指定があるかどうか、で文言は異なる
                if (cm.ReserveRepeatType == AppRepeatType.Once)
                {
                    confermMessage = "予約を削除しますか？";
                }
                else
                {
                    confermMessage = "繰り返し録画が設定されています。予約を削除すると、以降の繰り返し録画は実行されません。予約を削除しますか？";
                }
            }
            // Returns true only when the user confirms, so cancelling leaves the reservation
            // untouched.
            bool result = DialogManager.GetInstance().ShowOKCancelDialogForView(confermMessage, DialogType.YesNo, false);
            if (result == true)
            {
                ReservationListViewModel viewModel = this.DataContext as ReservationListViewModel;
                // Deletes by ReservationId as a one-element array. A failure is only logged, and
                // the list is not modified directly.
                int pixResult = viewModel.DeleteReservationsFromSDK(new uint[] { cm.ReservationId }, true, false);
                if (!PixResult.IsSuccess(pixResult))
                {
                    AppTrace.Error("Could not delete reservation", "[V:ReservationList]");
                }
            }
        }

        /// <summary>
        /// 複製予約ボタンイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            ContentMetadata cm = (sender as FrameworkElement).DataContext as ContentMetadata;
            if (null == cm && (sender as FrameworkElement).DataContext is ReservationListViewModel)
            {
                cm = m_previousFocusedContentMetadata;
            }

            ReservationListViewModel viewModel = this.DataContext as ReservationListViewModel;
            // The copy is requested by ReservationId. A failure is only logged.
            int result = viewModel.CopyReservation(cm.ReservationId);
            if (!PixResult.IsSuccess(result))
            {
                AppTrace.Error("Could not dupulicate reservation", "[V:ReservationList]");
            }
        }

        /// <summary>
        /// 複数個選択モードボタンイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSelectMultiple_Click(object sender, RoutedEventArgs e)
        {
            ReservationListViewModel viewModel = this.DataContext as ReservationListViewModel;
            // Entering the mode clears the single-mode selection so no row starts out checked.
            // Leaving it refocuses first, because SelectItemForReturnSingleMode marks the row
            // selected only when its container has focus.
            viewModel.IsMultipleSelectMode = !viewModel.IsMultipleSelectMode;
            if (viewModel.IsMultipleSelectMode)
            {
                UpdateMultiSelectedButtons();
                this.lbRecordList.UnselectAll();
                FocusPreviousItem();
            }
            else
            {
                FocusPreviousItem();
                SelectItemForReturnSingleMode();
            }
        }

        /// <summary>
        /// 全選択ボタンイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAllSelect_Click(object sender, RoutedEventArgs e)
        {
            // The resulting SelectionChanged updates the multi-select buttons through
            // lbRecordList_SelectionChanged.
            lbRecordList.SelectAll();
        }

        /// <summary>
        /// 全選択解除ボタンイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancelSelect_Click(object sender, RoutedEventArgs e)
        {
            lbRecordList.UnselectAll();
        }

        /// <summary>
        /// 複数個削除ボタンイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMultiDelete_Click(object sender, RoutedEventArgs e)
        {
            // The focus target must be chosen before the deletion starts, while the selected rows
            // are still in the list. MultipleSelectionTaskCompleted uses it afterwards.
            if (DialogManager.GetInstance().ShowOKCancelDialogForView(DialogManager.MSG11_32, DialogType.YesNo, false))
            {
                SetFocusItemAfterMultiDelete();

                // Assumes every selected item is a ContentMetadata. Cast throws otherwise. The IDs
                // follow the order of SelectedItems.
                var selectedData = lbRecordList.SelectedItems.Cast<ContentMetadata>().Select(data => data.ReservationId).ToArray();
                
                ReservationListViewModel viewModel = this.DataContext as ReservationListViewModel;
                viewModel.DeleteReservationsFromSDK(selectedData, true, true);
            }
        }

        private void btnMenu_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 予約一覧表示に戻るボタンイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnShowAllRecordList_Click(object sender, RoutedEventArgs e)
        {
            // 最初の項目「予約一覧」を選択する
            cbSearchCondition.SelectedIndex = 0;
        }

        /// <summary>
        /// ビューワ切替イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mitmViewer_Click(object sender, RoutedEventArgs e)
        {
            // Each menu item hands a transition to the main window together with the mediator and
            // this panel. Marking the click handled stops it from bubbling to the parent menu
            // items.
            RemoconWindow mainWindow = Application.Current.MainWindow as RemoconWindow;
            mainWindow.SetVideoSizeZeroAndTransit(m_mediator, this, PanelType.MainViewer);
            e.Handled = true;
        }

        /// <summary>
        /// 番組一覧切替イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mitmContentsList_Click(object sender, RoutedEventArgs e)
        {
            RemoconWindow mainWindow = Application.Current.MainWindow as RemoconWindow;
            mainWindow.SetVideoSizeZeroAndTransit(m_mediator, this, PanelType.ContentsList);
            e.Handled = true;
        }

        /// <summary>
        /// 放送中番組一覧切替イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mitmProgramList_Click(object sender, RoutedEventArgs e)
        {
            RemoconWindow mainWindow = Application.Current.MainWindow as RemoconWindow;
            mainWindow.SetVideoSizeZeroAndTransit(m_mediator, this, PanelType.ProgramList);
            e.Handled = true;
        }

        /// <summary>
        /// カスタム予約切替イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mitmCustomRsv_Click(object sender, RoutedEventArgs e)
        {
            // BrandNew with a null item opens an empty reservation editor, in contrast to the
            // EditExisting call in btnDetail_Click.
            CustomReservationInfoOpeningParam param = new CustomReservationInfoOpeningParam(
                    CustomReservationInfoType.BrandNew,
                    null);

            RemoconWindow mainWindow = Application.Current.MainWindow as RemoconWindow;
            mainWindow.SetVideoSizeZeroAndTransit(m_mediator, this, PanelType.TimerReservationInfo, param);
            e.Handled = true;
        }

        /// <summary>
        /// カスタム番組自動録画予約切替イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mitmAutoRecord_Click(object sender, RoutedEventArgs e)
        {
            RemoconWindow mainWindow = Application.Current.MainWindow as RemoconWindow;
            mainWindow.SetVideoSizeZeroAndTransit(m_mediator, this, PanelType.ProgramSearch);
            e.Handled = true;
        }

        /// <summary>
        /// 機能設定切替イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mitmPrefer_Click(object sender, RoutedEventArgs e)
        {
            // The work is wrapped in a delegate and passed to SetZeroVideoAndCall instead of being
            // run directly. It reuses an open PreferView if one exists, shows and activates it,
            // then hides the remote-control window.
            Func<bool> func = delegate()
            {
                PreferView pv = (Application.Current as App).FindExistingWindow<PreferView>();
                if (pv == null)
                {
                    // The new preference window gets the host window's DataContext, cast to
                    // MainWindowViewModel.
                    pv = new PreferView(Window.GetWindow(this).DataContext as MainWindowViewModel);
                }
                    
                pv.Show();
                pv.Activate();
                Window.GetWindow(this).Hide();
                return true;
            };

            RemoconWindow mainWindow = Application.Current.MainWindow as RemoconWindow;
            mainWindow.SetZeroVideoAndCall(func);
        }

        /// <summary>
        /// 画面の終了コマンド
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mitmGoToWaitMode_Click(object sender, RoutedEventArgs e)
        {
            // Closing the host window is passed through SetZeroVideoAndCall in the same way as the
            // preference window.
            Func<bool> func = delegate()
            {
                Window.GetWindow(this).Close();
                return true;
            };
            RemoconWindow mainWindow = Application.Current.MainWindow as RemoconWindow;
            mainWindow.SetZeroVideoAndCall(func);
        }

        private void scvwrContentList_Loaded(object sender, RoutedEventArgs e)
        {
            // Other methods use this scroll viewer for viewport arithmetic, so it must load before
            // any row is focused.
            m_scrollViewer = sender as ScrollViewer;
        }

        private void btnPrevPage_Click(object sender, RoutedEventArgs e)
        {
            // スクロールを一画面分上へ
            this.lbRecordList.PageUp();
            // Handled stops a remote channel key, which is routed here as well, from also being
            // acted on by a parent element.
            e.Handled = true;
        }

        private void btnNextPage_Click(object sender, RoutedEventArgs e)
        {
            // スクロールを一画面分下へ
            this.lbRecordList.PageDown();
            e.Handled = true;
        }

        private void cbSort_DropDownClosed(object sender, EventArgs e)
        {
            FocusPreviousItem();
        }

        private void cbSort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged can fire while XAML sets the combo box's initial selection, before
            // the constructor has assigned m_listingDataView. This check skips that call.
            if (m_listingDataView == null)
            {
                return;
            }
            // DeferRefresh makes the view refresh once, when the block ends, instead of after each
            // Clear and Add. Returning from inside the block still disposes it.
            using (m_listingDataView.DeferRefresh())
            {
                switch ((sender as ComboBox).SelectedIndex)
                {
                    // Each case rebuilds the full sort. The secondary keys use the same direction
                    // as the primary key, so equal titles or start times are ordered consistently.
                    case 0:  // 開始日時:近い順
                        m_listingDataView.SortDescriptions.Clear();
                        m_listingDataView.SortDescriptions.Add(new SortDescription("ReserveStartTime", ListSortDirection.Ascending));
                        m_listingDataView.SortDescriptions.Add(new SortDescription("ReserveDuration", ListSortDirection.Ascending));
                        break;
                    case 1:  // 開始日時:遠い順
                        m_listingDataView.SortDescriptions.Clear();
                        m_listingDataView.SortDescriptions.Add(new SortDescription("ReserveStartTime", ListSortDirection.Descending));
                        m_listingDataView.SortDescriptions.Add(new SortDescription("ReserveDuration", ListSortDirection.Descending));
                        break;
                    case 2:  // 番組名あいうえお順
                        m_listingDataView.SortDescriptions.Clear();
                        m_listingDataView.SortDescriptions.Add(new SortDescription("ReserveTitle", ListSortDirection.Ascending));
                        m_listingDataView.SortDescriptions.Add(new SortDescription("ReserveStartTime", ListSortDirection.Ascending));
                        m_listingDataView.SortDescriptions.Add(new SortDescription("ReserveDuration", ListSortDirection.Ascending));
                        break;
                    case 3:  // 番組名逆順
                        m_listingDataView.SortDescriptions.Clear();
                        m_listingDataView.SortDescriptions.Add(new SortDescription("ReserveTitle", ListSortDirection.Descending));
                        m_listingDataView.SortDescriptions.Add(new SortDescription("ReserveStartTime", ListSortDirection.Descending));
                        m_listingDataView.SortDescriptions.Add(new SortDescription("ReserveDuration", ListSortDirection.Descending));
                        break;
                    default: //ありえない
                        return;
                }
            }
            // Resetting the detector lets focus be restored by ReservationId once the re-sorted
            // rows have loaded. The default case returns before this line.
            m_loadDetector.Reset();
            e.Handled = true;
        }

        private void cbSort_Loaded(object sender, RoutedEventArgs e)
        {
            var cb = sender as ComboBox;
            // Restores the sort saved before a reboot. -1 means nothing was saved or there is no
            // view model. Setting SelectedIndex raises cbSort_SelectionChanged, which applies the
            // sort.
            if (cb.HasItems)
            {
                int selectedItemBeforeReboot = GetSelectedSortItemBeforeReboot();
                if (selectedItemBeforeReboot != -1 && cb.Items.Count > selectedItemBeforeReboot)
                {
                    cb.SelectedIndex = selectedItemBeforeReboot;
                }
            }
        }

        /// <summary>
        /// 検索条件の項目が指定した検索区分に属するかどうかを調べる
        /// </summary>
        /// <param name="item">調べたいComboBoxItem</param>
        /// <param name="SearchDivisionId">検索区分</param>
        /// <returns></returns>
        private bool CheckSearchDivisionId(ComboBoxItem item, byte SearchDivisionId)
        {
            // 検索区分ごとに1000ずつIDが割り当てられている
            ushort spId = (ushort)item.Tag;
            // Each division owns a block of 1000 IDs. For example, Tag 12005 with division 12
            // gives 12000 ≤ 12005 < 13000, which is true. Tag must hold a boxed ushort, or the
            // unboxing throws.
            ushort wkSPId = (ushort)SearchDivisionId;

            return (spId >= wkSPId * 1000) && (spId < (wkSPId + 1) * 1000);
        }

        /// <summary>
        /// 検索条件の項目を作成する
        /// </summary>
        /// <param name="cb"></param>
        /// <param name="updateFlag"></param>
        /// <param name="tempItem"></param>
        private void CreatePresetSearchConditionItems(ComboBox cb, SearchCondtionUpdate updateFlag, ref ComboBoxItem tempItem)
        {
            // A new helper is built on every rebuild. HandleSearchConditionChanged looks up
            // entries in it by Tag, so the combo box items and this helper must always come from
            // the same call.
            m_conditionSearchItems = new SearchReservationListHelper();
            // 自動予約条件一覧を取得し、自動予約条件の追加に回す
            List<AutoRecordReserveCondition> AutoRsvConditionListBfrReboot =
                new List<AutoRecordReserveCondition>((this.DataContext as ReservationListViewModel).SubWindowViewModel.ProgramListViewModel.AutoRecordReserveViewModel.AutoRecordReserveConditions);
            // The conditions are copied into a new List first, so the helper works on a snapshot
            // instead of the view model's live collection.
            m_conditionSearchItems.CreateAutoRsvConditionItemsList(AutoRsvConditionListBfrReboot);

            // ListをComboBoxItemにして格納する
            bool isCompareNameFlag = false;
            // The flag is true only when the previously selected item's Tag falls in division 12
            // (AddDelete) or division 15 (AutoRsvListUpdate). A Load passes no previous item and
            // leaves it false.
            if (updateFlag == SearchCondtionUpdate.AddDelete)
            {
                isCompareNameFlag = CheckSearchDivisionId(tempItem, 12);
            }
            else if (updateFlag == SearchCondtionUpdate.AutoRsvListUpdate)
            {
                isCompareNameFlag = CheckSearchDivisionId(tempItem, 15);
            }

            AppTrace.Info("CreatePresetSearchConditionItems : updateFlag = " + updateFlag + " , isCompareNameFlag" + isCompareNameFlag, "[V:ReservationList]");

            List<SearchConditionListHelper.ConditionItem> displayList = m_conditionSearchItems.DisplayList;
            foreach (var item in displayList)
            {
                ComboBoxItem coboItem = new ComboBoxItem();
                coboItem.Tag = item.Id;
                coboItem.Content = item.Name;
                coboItem.IsEnabled = item.CanSelect;
                // Division 15 entries are red, other enabled entries are black, and disabled
                // entries keep the default foreground.
                if (item.Division == 15)
                {
                    coboItem.Foreground = Brushes.Red;
                }
                else if (coboItem.IsEnabled)
                {
                    coboItem.Foreground = Brushes.Black;
                }

                // ItemsSourceの再構築時、最後に選択されていた項目と同じ検索項目を選択状態にする
                if (updateFlag == SearchCondtionUpdate.AddDelete)
                {
                    //変更がない

                }
                else if (updateFlag == SearchCondtionUpdate.AutoRsvListUpdate)
                {
                    // When the old selection was in division 15, entries of that division are
                    // matched by display name and all others by Id. A match replaces tempItem with
                    // the new ComboBoxItem, so the caller's IndexOf can find it.
                    if (isCompareNameFlag && item.Division == 15)
                    {
                        //自動予約条件の区分だけ名前で比較 
                        if (item.Name.Equals((string)tempItem.Content))
                        {
                            tempItem = coboItem;
                        }
                    }
                    else
                    {
                        if (item.Id.Equals((ushort)tempItem.Tag))
                        {
                            tempItem = coboItem;
                        }
                    }
                }

                // BUGNO 33377 リストのレイアウトが見づらいため、改善
                coboItem.Margin = new Thickness((double)item.Level * cb.FontSize, 0, 0, 0);
                cb.Items.Add(coboItem);
            }
        }


        /// <summary>
        /// 予約一覧の内容が更新された通知を受けて、予約一覧内容を最新の状態に更新する
        /// </summary>
        /// <param name="updateFlag">予約一覧の内容の更新種別</param>
        private void cbSearchCondition_Update(SearchCondtionUpdate updateFlag)
        {
            // BUGNO 35139 念のため呼び出し元がnot UIスレッドならUIスレッドに転送する
            if (this.CheckAccess() == false)
            {
                // Calls from other threads are forwarded synchronously with Dispatcher.Invoke, so
                // the caller waits until the combo box has been rebuilt.
                Action action = delegate()
                    {
                        cbSearchCondition_Update(updateFlag);
                    };

                this.Dispatcher.Invoke(action);

                return;
            }

            AppTrace.Info("Enter cbSearchCondition_Update : updateFlag = " + updateFlag, "[V:ReservationList]");

            // 予約一覧ではAddDeleteによる更新は考慮しない
            if (updateFlag == SearchCondtionUpdate.AddDelete)
            {
                // Only Load and AutoRsvListUpdate are handled for this list, so an AddDelete
                // request is logged and ignored.
                AppTrace.Debug("cbSearchCondition_Update : 予約一覧は詳細検索に対応していないのでありえない", "[V:ReservationList]");
                return;
            }

            if (cbSearchCondition != null)
            {
                // 現在選択している項目をリスト自体を更新の際に再選択するために保持しておく
                ComboBoxItem tempItem = new ComboBoxItem();

                // ビュー自動更新は、現在選択している項目と同じになるよう更新する
                if (updateFlag == SearchCondtionUpdate.AutoRsvListUpdate)
                {
                    // 現在選択している項目を記憶する
                    tempItem = cbSearchCondition.SelectedItem as ComboBoxItem;
                }

                // 今あるリストをクリアする
                cbSearchCondition.Items.Clear();

                // Clearing the items sets SelectedIndex to -1, and HandleSearchConditionChanged
                // ignores that. When nothing was selected, tempItem is null and Load is passed, so
                // no match is attempted.
                CreatePresetSearchConditionItems(cbSearchCondition, tempItem == null ? SearchCondtionUpdate.Load : updateFlag, ref tempItem);

                // 選択していた項目が見つからない時は 予約一覧にしておく
                int getIndex = cbSearchCondition.Items.IndexOf(tempItem);
                // If the old entry was not rebuilt, tempItem is not in Items and IndexOf returns
                // -1, so the unfiltered list at index 0 is chosen. Either assignment raises
                // SelectionChanged and runs the search.
                if (getIndex < 0)
                {
                    cbSearchCondition.SelectedIndex = 0;
                }
                else 
                {
                    cbSearchCondition.SelectedIndex = getIndex;
                }
            }

            AppTrace.Info("Exit cbSearchCondition_Update : updateFlag = " + updateFlag, "[V:ReservationList]");
        }

        private void cbSearchCondition_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBox cbSearchCondition2 = sender as ComboBox;
            // Items are built only on the first load, so a later Loaded keeps the user's current
            // filter.
            if (!cbSearchCondition2.HasItems)
            {
                ComboBoxItem tempItem = new ComboBoxItem();
                CreatePresetSearchConditionItems(cbSearchCondition2, SearchCondtionUpdate.Load, ref tempItem);
                int selectedIndexBeforeReboot = GetSelectedSearchConditionBeforeReboot();
                if (selectedIndexBeforeReboot != -1 && cbSearchCondition.Items.Count > selectedIndexBeforeReboot)
                {
                    // HandleSearchConditionChanged refuses to run while the state is Search.
                    // Setting Idle first lets the restored filter actually run its query.
                    UpdateListVisibility(ListState.Idle);
                    cbSearchCondition.SelectedIndex = selectedIndexBeforeReboot;
                }
                else
                {
                    cbSearchCondition.SelectedIndex = 0;
                }
            }
            e.Handled = true;
        }

        private void cbSearchCondition_DropDownClosed(object sender, EventArgs e)
        {
            // A filter change sets m_previousFocusedIndex to -1, so after choosing a new filter
            // focus is left to the load detector instead of an index from the old result.
            if (m_previousFocusedIndex != -1)
            {
                FocusPreviousItem();
            }
        }

        /// <summary>
        /// 検索条件変更処理
        /// </summary>
        /// <param name="index"></param>
        private bool HandleSearchConditionChanged(int index)
        {
            AppTrace.Info("HandleSearchConditionChanged", "[V:ReservationList]");
            ReservationListViewModel viewModel = this.DataContext as ReservationListViewModel;
            // A query already in progress (state Search) blocks a new one, so two queries never
            // overlap. A negative index comes from a cleared combo box.
            if (null == viewModel || 
                index < 0 ||
                ListState.Search == m_listState)
            {
                AppTrace.Info("HandleSearchConditionChanged failed", "[V:ReservationList]");
                return false;
            }

            // ここで 改めて "お待ちください"表示
            UpdateListVisibility(ListState.Search);

            // 通常予約一覧
            if (0 == index)
            {
                // The "back to all reservations" button is shown only while a filter other than
                // index 0 is active.
                btnShowAllRecordList.Visibility = Visibility.Hidden;

                GetSearchResult(null);
                return true;
            }
            else
            {
                btnShowAllRecordList.Visibility = Visibility.Visible;
                CommonSearchCondition condition = new CommonSearchCondition();

                // 検索区分コードの割当に従って各プロパティへの設定値を決める
                SearchConditionListHelper.ConditionItem SearchInfo = m_conditionSearchItems.GetItemAt((ushort)((cbSearchCondition.Items[index] as ComboBoxItem).Tag));
                switch (SearchInfo.Division)
                {
                    case 8: //重複予約
                        condition.Duplicatedreservation = CommonSearchCondition.DuplicatedReservation.TRUE;
                        break;
                    case 3: //ジャンル番組
                        // A genre entry sets the entry's Code as GenreCode, with SubGenreCode
                        // fixed at 0xFF.
                        condition.Genre.GenreCode = SearchInfo.Code;
                        condition.Genre.SubGenreCode = 0xFF;
                        break;
                    case 9: //カスタム予約
                        condition.Reservationtype = CommonSearchCondition.ReservationType.CUSTOM;
                        break;
                    case 10: //番組表予約
                        condition.Reservationtype = CommonSearchCondition.ReservationType.PROGRAM;
                        break;
                    case 14: // おまかせ予約
                        condition.Reservationtype = CommonSearchCondition.ReservationType.AUTO;
                        break;
                    case 13:
                        condition.IsAvailableInTunerlessMode = true;
                        break;
                    case 15: // ｶｽﾀﾏｲｽﾞ番組（自動録画）
                        // An auto-record entry replaces the whole condition with one built from
                        // the entry's display name.
                        condition = CreateSearchConditionForAutoRsvCondition(SearchInfo.Name);
                        break;
                    case 0:
                    case 1:
                    case 2:
                    // Divisions without a case send a default CommonSearchCondition.
                    default:
                        break;
                }
                GetSearchResult(condition);
                return true;
            }
        }

        /// <summary>
        /// 検索条件がカスタマイズ番組区分(自動録画予約)の場合、詳細検索を行うための条件生成処理
        /// </summary>
        /// <param name="autoRsvRegisteredName">自動予約条件登録名</param>
        /// <returns></returns>
        private CommonSearchCondition CreateSearchConditionForAutoRsvCondition(string autoRsvRegisteredName)
        {
            AppTrace.Debug("Enter CreateSearchConditionForAutoRsvCondition", "[V:ReservationList]");
            // Each early exit returns this default condition rather than null, so the caller still
            // runs a search.
            CommonSearchCondition res = new CommonSearchCondition();
            if (string.IsNullOrEmpty(autoRsvRegisteredName))
            {
                AppTrace.Debug("Exit CreateSearchConditionForAutoRsvCondition : autoRsvRegistedName is NullOrEmpty", "[V:ReservationList]");
                return res;
            }

            ReservationListViewModel reservationVM = this.DataContext as ReservationListViewModel;
            if (null == reservationVM)
            {
                AppTrace.Debug("Exit CreateSearchConditionForAutoRsvCondition : ReservationListViewModel is Null", "[V:ReservationList]");
                return res;
            }

            AutoRecordReserveViewModel autoRsvVM = reservationVM.SubWindowViewModel.ProgramListViewModel.AutoRecordReserveViewModel;
            if (null == autoRsvVM)
            {
                AppTrace.Debug("Exit CreateSearchConditionForAutoRsvCondition : AutoRecordReserveViewModel is Null", "[V:ReservationList]");
                return res;
            }

            // The condition is found by its registered name, which is the combo box entry's
            // display text.
            AutoRecordReserveCondition cond = 
            autoRsvVM.GetAutoRecordReserveCondition(autoRsvRegisteredName);
            if (null == cond)
            {
                AppTrace.Debug("Exit CreateSearchConditionForAutoRsvCondition : AutoRecordReserveCondition is Null", "[V:ReservationList]");
                return res;
            }

            // autoRsvRegisteredNameの表示条件を抽出するだけの属性情報を生成する

            res.Reservationtype = CommonSearchCondition.ReservationType.AUTO;
            // Restricts the result to auto-recorded reservations created by that one condition's
            // Id.
            res.AutoRecordReserveConditionId = cond.Id;
            return res;
        }

        private void cbSearchCondition_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender == null)
            {
                return;
            }
            // Forgets the old focus index so a new result is not focused by a position that
            // belonged to the previous list.
            m_previousFocusedIndex = -1;
            e.Handled = HandleSearchConditionChanged((sender as ComboBox).SelectedIndex);
        }

        private void lbRecordList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only multiple-selection mode is affected. Single-mode selection changes need no
            // button or task bookkeeping.
            if (lbRecordList.SelectionMode == SelectionMode.Multiple)
            {
                // 複数削除の選択モード中に選択位置が変更されたら、削除タスクに反映される選択情報を補正する
                ReservationListViewModel viewModel = this.DataContext as ReservationListViewModel;
                if (viewModel != null &&
                    viewModel.SubWindowViewModel.MultipleSelectionProgressViewModel != null &&
                    viewModel.SubWindowViewModel.MultipleSelectionProgressViewModel.MultipleSelectionTaskType == MultipleSelectionTaskType.DeleteReservation)
                {
                    // While a delete task runs, the removed items are selected again and the added
                    // ones unselected, which reverts the user's change so the task's selection
                    // stays fixed.
                    ReSelectItemsForMultiSelectTask(e.RemovedItems, e.AddedItems);
                }
                UpdateMultiSelectedButtons();
            }
        }

        private void ListBoxItem_Loaded(object sender, RoutedEventArgs e)
        {
            AppTrace.Info("ListBoxItem Loaded", "[V:ReservationList]");

            // The first row to load fixes the expected count to the viewport height truncated to
            // an int. For example, a viewport of 8.6 rows waits for 8 loads.
            if (!m_loadDetector.MaxCountDetermined)
            {
                m_loadDetector.SetItemLoadCount((int)m_scrollViewer.ViewportHeight);
            }
            m_loadDetector.ItemLoaded();
        }

        private void ListBoxItem_GotFocus(object sender, RoutedEventArgs e)
        {
            AppTrace.Info("GotFocus", "[V:ReservationList]");
            ListBoxItem listItem = sender as ListBoxItem;
            if (listItem == null)
            {
                e.Handled = false;
                return;
            }
            // Marking the event handled stops it from bubbling. The focused row and its index
            // become the anchor used by FocusPreviousItem, multi-delete and the remote-key
            // commands.
            e.Handled = true;

            m_previousFocusedContentMetadata = listItem.Content as ContentMetadata;
            m_previousFocusedIndex = lbRecordList.Items.IndexOf(m_previousFocusedContentMetadata);
        }

        /// <summary>
        /// lostfocusは単にバブリングを防止するのみ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBoxItem_LostFocus(object sender, RoutedEventArgs e)
        {
            // Handled only when raised by a ListBoxItem, so other LostFocus events keep bubbling.
            e.Handled = sender as ListBoxItem != null;
        }
        #endregion

        /// <summary>
        /// Listboxレイアウトめくれ防止対応(複数削除モード限定)
        /// バグːTPCTRVT-12312対応
        /// キーフォーカス、マウスフォーカスで操作方法が異なることによって
        /// 異常が発生したと判明したためマウスフォーカスの場合と同じ操作で
        /// 複数選択を実現する対策を試みる。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBoxItem_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            ListBoxItem listBoxItem = sender as ListBoxItem;
            if (listBoxItem == null)
            {
                AppTrace.Info("sender as ListBoxItem is null", "[V:ContentsList]");
                return;
            }

            ContentMetadata selectedItem = listBoxItem.Content as ContentMetadata;
            // The clicked row's index is read before m_previousFocusedIndex is overwritten at the
            // end, so both the old anchor and the new position are available below.
            int index = lbRecordList.Items.IndexOf(selectedItem);
            AppTrace.Info(string.Format("Enter ListBoxItem_PreviewMouseLeftButtonDown index:{0}, previous:{1}",
                index, m_previousFocusedIndex), "[V:ContentsList]");


            ModifierKeys modifier = Keyboard.Modifiers;
            AppTrace.Info(string.Format("index:{0}, m_previousFocusedIndex:{1}",
            index, m_previousFocusedIndex), "[V:ContentsList]");
            // Ctrl or Shift on a single-mode list switches to multiple-selection mode first. With
            // Ctrl, the previously focused row is selected too, so it is kept along with the
            // clicked one.
            if ((lbRecordList.SelectionMode == SelectionMode.Single)
                && ((modifier & (ModifierKeys.Control | ModifierKeys.Shift)) != 0))
            {
                // 複数選択モードにして、以前のフォーカスのあった項目を選択する
                ReservationListViewModel viewModel = this.DataContext as ReservationListViewModel;
                viewModel.IsMultipleSelectMode = true;
                UpdateMultiSelectedButtons();
                this.lbRecordList.UnselectAll();
                if ((modifier & ModifierKeys.Control) != 0)
                {
                    // Ctrl単体キー
                    SelectedItem(m_previousFocusedIndex, true);
                }
                // Shiftの場合はSingle選択モードから考える必要がないためShift単体は存在しない
            }

            // A Shift-click selects every row between the anchor and the clicked row. For example,
            // anchor 3 and click 6 select rows 3, 4, 5 and 6. Without an anchor, only the clicked
            // row is in range.
            if (lbRecordList.SelectionMode == SelectionMode.Multiple &&
                (modifier & ModifierKeys.Shift) != 0)
            {
                // The UI Automation scroll provider exposes the list's vertical scroll percent, so
                // the position can be compared before and after selection and restored.
                AutomationPeer listBoxAutomation = UIElementAutomationPeer.CreatePeerForElement(this.lbRecordList);
                IScrollProvider scrollInterface = listBoxAutomation.GetPattern(PatternInterface.Scroll) as IScrollProvider;
                double verticalScrollPercent = scrollInterface.VerticalScrollPercent;
                AppTrace.Info("ListBoxItem_PreviewMouseLeftButtonDown - VerticalScrollPercent:" + verticalScrollPercent.ToString(), "[V:ContentsList]");

                int anchorIndex = (m_previousFocusedIndex < 0) ? index : m_previousFocusedIndex;
                int start = Math.Min(index, anchorIndex);
                int end = Math.Max(index, anchorIndex);
                for (int i = start; i <= end; i++)
                {
                    SelectedItem(i, true);
                }
                // SelectedItem may scroll rows into view. If the position moved, the clicked row
                // is brought into view and the earlier percent restored. Otherwise the clicked row
                // is unselected, because the click that follows toggles it back to selected.
                if (verticalScrollPercent != scrollInterface.VerticalScrollPercent)
                {
                    this.lbRecordList.ScrollIntoView(lbRecordList.Items.GetItemAt(index));
                    scrollInterface.SetScrollPercent(scrollInterface.HorizontalScrollPercent, verticalScrollPercent);
                    AppTrace.Info("ListBoxItem_PreviewMouseLeftButtonDown - VerticalScrollPercent:" + scrollInterface.VerticalScrollPercent, "[V:ContentsList]");
                }
                else
                {
                    SelectedItem(index, false);
                }
            }
            // The clicked row becomes the new anchor for the next Shift-click and for focus
            // restoration.
            m_previousFocusedContentMetadata = selectedItem;
            m_previousFocusedIndex = index;
            AppTrace.Info("Leave ListBoxItem_PreviewMouseLeftButtonDown", "[V:ContentsList]");
        }

        /// <summary>
        /// 指定するインデックスに対しての指定した要素の選/未選を変更
        /// </summary>
        /// <param name="index">データインデックス</param>
        /// <param name="isSelected">選/未選</param>
        private void SelectedItem(int index, bool isSelected)
        {
            // At most two tries. If the row's container is not realized yet, it is scrolled into
            // view and looked up again. If both lookups fail, the selection is left unchanged.
            // GetItemAt throws for an index out of range.
            for (int i = 0; i < 2; i++)
            {
                object element = lbRecordList.Items.GetItemAt(index);
                ListBoxItem listItem = lbRecordList.ItemContainerGenerator.ContainerFromItem(element) as ListBoxItem;
                if (listItem != null)
                {
                    listItem.IsSelected = isSelected;
                    break;
                }
                this.lbRecordList.ScrollIntoView(element);
            }
        }

        /// <summary>
        /// それまでフォーカスを合わせていた個所にフォーカスを合わせる
        /// </summary>
        private void FocusPreviousItem()
        {
            FocusItem(m_previousFocusedContentMetadata);
        }

        /// <summary>
        /// 先頭の項目にフォーカスを合わせる
        /// </summary>
        private void FocusFirstItem()
        {
            AppTrace.Info("FocusFirstItem()", "[V:ReservationList]");
            // Nothing happens on an empty list. The anchor is set to row 0 before scrolling,
            // because the ScrollChanged handler focuses whatever m_previousFocusedContentMetadata
            // holds.
            if (lbRecordList.Items.Count > 0)
            {
                m_previousFocusedContentMetadata = lbRecordList.Items[0] as ContentMetadata;
                m_previousFocusedIndex = 0;

                // The handler is attached before ScrollToTop so it sees the ScrollChanged that
                // scroll raises. It detaches itself once it has found a container.
                m_scrollViewer.ScrollChanged += ScrollViewer_ScrollChangedAfterFocusPreviousItem;
                m_scrollViewer.ScrollToTop();
            }
        }

        /// <summary>
        ///  スクロール後にフォーカスを合わせる
        /// </summary>
        private void ScrollViewer_ScrollChangedAfterFocusPreviousItem(object sender, ScrollChangedEventArgs e)
        {
            // On an empty list, or when no container is found, it returns while still attached, so
            // it tries again on the next ScrollChanged.
            if (lbRecordList.Items.Count == 0)
            {
                return;
            }

            ListBoxItem listItem2 = lbRecordList.ItemContainerGenerator.ContainerFromItem(m_previousFocusedContentMetadata) as ListBoxItem;
            if (listItem2 == null)
            {
                AppTrace.Error("ScrollViewer_ScrollChangedAfterFocusPreviousItem Focus 失敗", "[V:ReservationList]");
                return;
            }
            // A container that exists but has not loaded cannot take focus yet, so Item_Loaded
            // focuses it once it loads.
            if (listItem2.IsLoaded)
            {
                listItem2.Focus();
            }
            else
            {
                listItem2.Loaded += Item_Loaded;
            }
            m_scrollViewer.ScrollChanged -= ScrollViewer_ScrollChangedAfterFocusPreviousItem;
        }

        /// <summary>
        /// 指定した個所にフォーカスを合わせる
        /// </summary>
        /// <param name="contentMetadata">フォーカスを合わせる予約データ</param>
        private void FocusItem(ContentMetadata contentMetadata)
        {
            // Null falls back to the first row. An item missing from a non-empty list is replaced
            // by row 0, for example a row that was removed by a refresh.
            if (contentMetadata == null)
            {
                FocusFirstItem();
                return;
            }

            if (lbRecordList.HasItems && !lbRecordList.Items.Contains(contentMetadata))
            {
                contentMetadata = lbRecordList.Items[0] as ContentMetadata;
            }

            // A row already in the viewport is focused at once. Otherwise it is remembered,
            // scrolled into view, and focused by the ScrollChanged handler.
            int indexInViewPort = IndexOfViewPort(contentMetadata);
            if (indexInViewPort >= 0)
            {
                FocusNthInViewPort(indexInViewPort);
            }
            else
            {
                m_previousFocusedContentMetadata = contentMetadata;
                m_previousFocusedIndex = indexInViewPort;
                m_scrollViewer.ScrollChanged += ScrollViewer_ScrollChangedAfterFocusPreviousItem;
                lbRecordList.ScrollIntoView(contentMetadata);
            }
        }

        /// <summary>
        /// ViewPort内で、オブジェクトが何番目にあるかを返す
        /// </summary>
        /// <param name="cm"></param>
        /// <returns></returns>
        private int IndexOfViewPort(ContentMetadata cm)
        {
            // Treats the offset as the first visible row index. For example, offset 10, viewport
            // 6.5 and 20 items scan rows 10 to 15, and a match at row 12 returns 2. Rows are
            // matched by ReservationId.
            int start = (int)m_scrollViewer.VerticalOffset;
            int last = Math.Min((int)(m_scrollViewer.ViewportHeight + m_scrollViewer.VerticalOffset), lbRecordList.Items.Count);
            for (int i = start; i < last; i++)
            {
                ContentMetadata c = lbRecordList.Items[i] as ContentMetadata;
                if (cm.ReservationId == c.ReservationId)
                {
                    return i - start;
                }
            }
            return -1;
        }

        /// <summary>
        /// ViewPort中のn番目の項目にフォーカスを合わせる
        /// </summary>
        /// <param name="nth"></param>
        /// <returns>true:正常 false:failure</returns>
        private bool FocusNthInViewPort(int nth)
        {
            int start = (int)m_scrollViewer.VerticalOffset;
            // Converts a viewport position back to a list index. For example, nth 2 with offset 10
            // gives row 12.
            int position = nth + start;

            // out of Index
            if (position < 0 || lbRecordList.Items.Count <= position)
            {
                return false;
            }

            ContentMetadata c = lbRecordList.Items[position] as ContentMetadata;
            ListBoxItem listItem2 = lbRecordList.ItemContainerGenerator.ContainerFromItem(c) as ListBoxItem;
            if (listItem2 == null)
            {
                AppTrace.Error("ScrollViewer_ScrollChangedAfterFocusPreviousItem Focus 失敗", "[V:Reservation]");
                return false;
            }
            // The focused row is also recorded as the anchor, just as the GotFocus handler would
            // do.
            listItem2.Focus();
            m_previousFocusedContentMetadata = c;
            m_previousFocusedIndex = position;

            return true;
        }

        private void Item_Loaded(object sender, RoutedEventArgs e)
        {
            // One-shot handler: it focuses the row and then unsubscribes, so a later reload of the
            // same container does not grab focus again.
            ListBoxItem li = e.Source as ListBoxItem;
            if (li != null)
            {
                li.Focus();
                li.Loaded -= Item_Loaded;
            }
        }

        /// <summary>
        /// リストの表示状態を更新する
        /// </summary>
        /// <param name="nextState">次の表示状態</param>
        private void UpdateListVisibility(ListState nextState)
        {
            AppTrace.Info("UpdateListVisibility:next state is " + ((int)nextState).ToString(), "[V:ReservationList]");
            ReservationListViewModel viewModel = this.DataContext as ReservationListViewModel;
            if (viewModel == null)
            {
                AppTrace.Info("UpdateListVisibility do nothing", "[V:ReservationList]");
                return;
            }

            // An empty message means the list is shown. Any non-empty message hides the list and
            // shows the text block in its place.
            string message = string.Empty;
            if (ListState.Search == nextState)
            {
                // Search shows the wait message, resets the load detector for the coming rows, and
                // disables the filter controls until the result arrives.
                message = DialogManager.MSG09_14;
                m_loadDetector.Reset();
                cbSearchCondition.IsEnabled = false;
                btnShowAllRecordList.IsEnabled = false;
                m_listState = nextState;
            }
            else if (ListState.Result == nextState)
            {
                // Distinguishes no reservations at all from a filter that matches none. Each case
                // has its own message, and the list is shown only when neither applies.
                if (viewModel.AllReservationsCount == 0)
                {
                    message = DialogManager.MSG11_01;
                }
                else if (viewModel.ReservationMetadatas.Count == 0)
                {
                    message = DialogManager.MSG11_02;
                }
                cbSearchCondition.IsEnabled = true;
                btnShowAllRecordList.IsEnabled = true;
                m_listState = nextState;
            }
            else
            {
                // Idle leaves the message empty and re-enables the filter combo box.
                cbSearchCondition.IsEnabled = true;
                m_listState = nextState;
            }

            tbRecordList.Text = message;
            if (string.IsNullOrEmpty(message))
            {
                lbRecordList.Visibility = Visibility.Visible;
                tbRecordList.Visibility = Visibility.Hidden;
            }
            else
            {
                lbRecordList.Visibility = Visibility.Hidden;
                tbRecordList.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 複数選択モード用ボタンの状態を更新する
        /// </summary>
        private void UpdateMultiSelectedButtons()
        {
            AppTrace.Debug("Enter UpdateMultiSelectedButtons", "[V:ContentsList]");
            // Outside multiple-selection mode all three bulk buttons are hidden. These flags are
            // set only in this method.
            if (lbRecordList == null || lbRecordList.SelectionMode != SelectionMode.Multiple)
            {
                IsVisiblebtnAllSelect = false;
                IsVisiblebtnCancelSelect = false;
                IsVisiblebtnMultiDelete = false;
                AppTrace.Debug("Exit UpdateMultiSelectedButtons : Invalid State", "[V:ContentsList]");
                return;
            }

            AppTrace.Debug("UpdateMultiSelectedButtons : SelectedItemCount = " + lbRecordList.SelectedItems.Count, "[V:ContentsList]");
            // With nothing selected, only "select all" is offered.
            if (lbRecordList.SelectedItems.Count == 0)
            {
                IsVisiblebtnAllSelect = true;
                IsVisiblebtnCancelSelect = false;
                IsVisiblebtnMultiDelete = false;
            }
            else
            {
                // "Select all" is hidden once every row is selected. For example, 5 of 5 selected
                // gives false, while 3 of 5 gives true.
                IsVisiblebtnAllSelect = lbRecordList.Items.Count != lbRecordList.SelectedItems.Count;
                IsVisiblebtnCancelSelect = true;
                IsVisiblebtnMultiDelete = true;
            }
        }

        /// <summary>
        /// 複数選択タスク実行中に変更された選択状態を元に戻す
        /// </summary>
        /// <param name="repairItems">選択し直す項目</param>
        /// <param name="removeItems">選択を外す項目</param>
        private void ReSelectItemsForMultiSelectTask(IList repairItems, IList removeItems)
        {
            // Changing SelectedItems below raises SelectionChanged, which calls this method again.
            // The flag makes those nested calls return immediately.
            if (m_isReSelectItemsForMultiSelectTask)
            {
                AppTrace.Debug("ReSelectItemsForMultiSelectTask : m_isReSelectItemsForMultiSelectTask == true", "[V:ReservationList]");
                return;
            }
            m_isReSelectItemsForMultiSelectTask = true;

            if (repairItems != null && repairItems.Count > 0)
            {
                AppTrace.Debug("ReSelectItemsForMultiSelectTask : repairItems.Count = " + repairItems.Count, "[V:ReservationList]");
                foreach (object item in repairItems)
                {
                    // IList.Add reports the insert position. A negative value is only logged.
                    int insertedPosition = lbRecordList.SelectedItems.Add(item);
                    if (insertedPosition < 0)
                    {
                        AppTrace.Debug("ReSelectItemsForMultiSelectTask : insertedPosition < 0, insertedPosition = " + insertedPosition, "[V:ReservationList]");
                    }
                }
            }

            if (removeItems != null && removeItems.Count > 0)
            {
                AppTrace.Debug("ReSelectItemsForMultiSelectTask : removeItems.Count = " + removeItems.Count, "[V:ReservationList]");
                foreach (object item in removeItems)
                {
                    lbRecordList.SelectedItems.Remove(item);
                }
            }

            m_isReSelectItemsForMultiSelectTask = false;
        }

        /// <summary>
        /// 単一選択モードに戻った時、フォーカスのある項目を選択状態にする
        /// </summary>
        private void SelectItemForReturnSingleMode()
        {
            // Runs only after the list is back in single mode, and only if the remembered row's
            // container exists and holds focus.
            if (lbRecordList.SelectionMode != SelectionMode.Single)
            {
                AppTrace.Debug("SelectItemForReturnSingleMode : Invalid SelectionMode", "[V:ContentsList]");
                return;
            }

            ListBoxItem listItem = lbRecordList.ItemContainerGenerator.ContainerFromItem(m_previousFocusedContentMetadata) as ListBoxItem;
            if (listItem == null)
            {
                AppTrace.Debug("SelectItemForReturnSingleMode : ListBoxItem == null", "[V:ContentsList]");
                return;
            }
            if (!listItem.IsFocused)
            {
                AppTrace.Debug("SelectItemForReturnSingleMode : IsFocused = false", "[V:ContentsList]");
                return;
            }
            listItem.IsSelected = true;
        }

        /// <summary>
        /// 複数選択モードを解除する
        /// </summary>
        public void ResetMultipleSelectMode()
        {
            ReservationListViewModel viewModel = this.DataContext as ReservationListViewModel;
            // Skips the work when the mode is already off. Clearing the selection first means no
            // rows stay selected in single mode.
            if (viewModel.IsMultipleSelectMode)
            {
                lbRecordList.UnselectAll();
                viewModel.IsMultipleSelectMode = false;
            }
        }

        /// <summary>
        /// 複数選択タスク終了後にフォーカスを合わせる項目を取得する
        /// </summary>
        /// <returns></returns>
        private ContentMetadata GetNextFocusItemForFinishMultipleTask()
        {
            ContentMetadata nextItem = null;
            if (m_previousFocusedContentMetadata != null)
            {
                // The row focused before the delete is preferred if a row with its ReservationId
                // is still listed. Otherwise the neighbour chosen before the deletion is used. A
                // null result makes FocusItem focus the first row.
                nextItem = lbRecordList.Items.Cast<ContentMetadata>()
                    .Where(cm => cm.ReservationId == m_previousFocusedContentMetadata.ReservationId)
                    .FirstOrDefault();
            }
            if (nextItem == null)
            {
                nextItem = m_focusContentMetadataAfterMultiDelete;
            }
            return nextItem;
        }

        /// <summary>
        /// 複数削除後にフォーカスを合わせる項目を決める
        /// </summary>
        private void SetFocusItemAfterMultiDelete()
        {
            m_focusContentMetadataAfterMultiDelete = null;
            // If the focused row is not being deleted it keeps focus. Otherwise the nearest
            // unselected row after it is used, then the nearest before it. For example, rows 0-5,
            // focus on 2, selected {1,2,3} gives row 4. Focus on 5, selected {4,5} gives row 3.
            if (lbRecordList.SelectedItems.Contains(m_previousFocusedContentMetadata))
            {
                // 後方で選択されていない項目を探す
                int index = m_previousFocusedIndex;
                while (index < lbRecordList.Items.Count - 1)
                {
                    index++;
                    if (!lbRecordList.SelectedItems.Contains(lbRecordList.Items[index]))
                    {
                        m_focusContentMetadataAfterMultiDelete = lbRecordList.Items[index] as ContentMetadata;
                        break;
                    }
                }

                // 見つからなければ前方で探す
                if (m_focusContentMetadataAfterMultiDelete == null)
                {
                    index = m_previousFocusedIndex;
                    while (index > 0)
                    {
                        index--;
                        if (!lbRecordList.SelectedItems.Contains(lbRecordList.Items[index]))
                        {
                            m_focusContentMetadataAfterMultiDelete = lbRecordList.Items[index] as ContentMetadata;
                            break;
                        }
                    }
                }
            }
            else
            {
                m_focusContentMetadataAfterMultiDelete = m_previousFocusedContentMetadata;
            }
        }

        /// <summary>
        /// リモコンキーのハンドラを登録する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ctlReservationList_Initialized(object sender, EventArgs e)
        {
            // Maps remote-control routed events to the handlers that back the on-screen buttons.
            // The sender is this control, whose DataContext is the view model, so row commands act
            // on the last focused row. Switch-viewer and both reservation-list keys all switch to
            // the viewer.
            this.AddHandler(STVCommand.EnterCommandInput, new RoutedEventHandler((sdr, args) => ChangeCheckBoxState(sdr, args)));
            this.AddHandler(STVCommand.ChannelUpCommandInput, new RoutedEventHandler((sdr, args) => btnPrevPage_Click(sdr, args)));
            this.AddHandler(STVCommand.ChannelDownCommandInput, new RoutedEventHandler((sdr, args) => btnNextPage_Click(sdr, args)));
            this.AddHandler(STVCommand.Num0CommandInput, new RoutedEventHandler((sdr, args) => Num0Command(sdr, args)));
            this.AddHandler(STVCommand.PauseCommandInput, new RoutedEventHandler((sdr, args) => PauseCommand(sdr, args)));
            this.AddHandler(STVCommand.BlueCommandInput, new RoutedEventHandler((sdr, args) => ChangeSortOpenSate(args)));
            this.AddHandler(STVCommand.RedCommandInput, new RoutedEventHandler((sdr, args) => ChangeSearchConditionOpenSate(args)));
            this.AddHandler(STVCommand.GreenCommandInput, new RoutedEventHandler((sdr, args) => ShowAllRecordList(sdr, args)));
            this.AddHandler(STVCommand.YellowCommandInput, new RoutedEventHandler((sdr, args) => ShowDetail(sdr, args)));
            this.AddHandler(STVCommand.ChannelInfoCommandInput, new RoutedEventHandler((sdr, args) => ShowDetail(sdr, args)));
            this.AddHandler(STVCommand.KbdChannelInfoCommandInput, new RoutedEventHandler((sdr, args) => ShowDetail(sdr, args)));
            this.AddHandler(STVCommand.MenuCommandInput, new RoutedEventHandler((sdr, args) => ChangeMenuOpenSate(args)));
            this.AddHandler(STVCommand.KbdMenuCommandInput, new RoutedEventHandler((sdr, args) => ChangeMenuOpenSate(args)));
            this.AddHandler(STVCommand.SwitchViewerCommandInput, new RoutedEventHandler((sdr, args) => mitmViewer_Click(sdr, args)));
            this.AddHandler(STVCommand.ReservationListCommandInput, new RoutedEventHandler((sdr, args) => mitmViewer_Click(sdr, args)));
            this.AddHandler(STVCommand.KbdReservationListCommandInput, new RoutedEventHandler((sdr, args) => mitmViewer_Click(sdr, args)));
            this.AddHandler(STVCommand.BackCommandInput, new RoutedEventHandler((sdr, args) => Back(sdr, args)));
            this.AddHandler(STVCommand.StopCommandInput, new RoutedEventHandler((sdr, args) => UnselectAll(sdr, args)));
            this.AddHandler(STVCommand.FastForwardCommandInput, new RoutedEventHandler((sdr, args) => SwitchMultipleSelectMode(sdr, args)));
        }

        /// <summary>
        /// 並び替えのドロップダウンを開閉する
        /// </summary>
        private void ChangeSortOpenSate(RoutedEventArgs e)
        {
            // The sort and filter drop-downs respond only outside multiple-selection mode. A call
            // while in that mode leaves the event unhandled.
            if (lbRecordList.SelectionMode != SelectionMode.Multiple)
            {
                cbSort.IsDropDownOpen = !cbSort.IsDropDownOpen;
                cbSort.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// 絞込みのドロップダウンを開閉する
        /// </summary>
        private void ChangeSearchConditionOpenSate(RoutedEventArgs e)
        {
            if (lbRecordList.SelectionMode != SelectionMode.Multiple)
            {
                cbSearchCondition.IsDropDownOpen = !cbSearchCondition.IsDropDownOpen;
                cbSearchCondition.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// メニューを開閉する
        /// </summary>
        private void ChangeMenuOpenSate(RoutedEventArgs e)
        {
            // The menu toggles in every mode, unlike the two drop-downs.
            mitmRoot.IsSubmenuOpen = !mitmRoot.IsSubmenuOpen;
            mitmRoot.Focus();
            e.Handled = true;
        }

        /// <summary>
        /// 複数選択モードを切り替える
        /// </summary>
        private void SwitchMultipleSelectMode(object sender, RoutedEventArgs e)
        {
            // Uses the same toggle as the on-screen button, including the focus and selection
            // handling there.
            btnSelectMultiple_Click(sender, e);
            e.Handled = true;
        }

        /// <summary>
        /// 一時停止キー：複数選択モードなら全選択、それ以外は複製予約
        /// </summary>
        private void PauseCommand(object sender, RoutedEventArgs e)
        {
            if (lbRecordList.SelectionMode == SelectionMode.Multiple)
            {
                SelectAll(sender, e);
            }
            else
            {
                Copy(sender, e);
            }
        }

        /// <summary>
        /// 0キー：複数選択モードなら複数削除、それ以外は削除
        /// </summary>
        private void Num0Command(object sender, RoutedEventArgs e)
        {
            if (lbRecordList.SelectionMode == SelectionMode.Multiple)
            {
                MultiDelete(sender, e);
            }
            else
            {
                Delete(sender, e);
            }
        }

        /// <summary>
        /// 詳細を表示する
        /// </summary>
        private void ShowDetail(object sender, RoutedEventArgs e)
        {
            if (lbRecordList.SelectionMode != SelectionMode.Multiple)
            {
                // The event is consumed even when no row is selected, so the key does nothing
                // further.
                if (-1 != lbRecordList.SelectedIndex)
                {
                    btnDetail_Click(sender, e);
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// 予約を削除する
        /// </summary>
        private void Delete(object sender, RoutedEventArgs e)
        {
            // Acts only when a row is selected. The key is consumed either way.
            if (-1 != lbRecordList.SelectedIndex)
            {
                btnDelete_Click(sender, e);
            }
            e.Handled = true;
        }

        /// <summary>
        /// 予約を複製する
        /// </summary>
        private void Copy(object sender, RoutedEventArgs e)
        {
            // Acts only when a row is selected. The key is consumed either way.
            if (-1 != lbRecordList.SelectedIndex)
            {
                btnCopy_Click(sender, e);
            }
            e.Handled = true;
        }

        /// <summary>
        /// フォーカスのある項目のチェック状態を切り替える
        /// </summary>
        private void ChangeCheckBoxState(object sender, RoutedEventArgs e)
        {
            AppTrace.Debug("Enter ChangeCheckBoxState", "[V:ContentsList]");
            if (lbRecordList.SelectionMode != SelectionMode.Multiple)
            {
                AppTrace.Debug("Exit ChangeCheckBoxState : 無効な状態", "[V:ContentsList]");
                return;
            }

            // The sender is this control, so the focused row is the one resolved here. Its
            // container must be realized for the toggle to happen.
            ContentMetadata cm = (sender as FrameworkElement).DataContext as ContentMetadata;
            if (null == cm && (sender as FrameworkElement).DataContext is ReservationListViewModel)
            {
                cm = m_previousFocusedContentMetadata;
            }
            AppTrace.Debug("ChangeCheckBoxState : SelectedReservationID = " + cm.ReservationId, "[V:ContentsList]");

            ListBoxItem listItem = lbRecordList.ItemContainerGenerator.ContainerFromItem(m_previousFocusedContentMetadata) as ListBoxItem;
            if (listItem == null)
            {
                AppTrace.Debug("Exit ChangeCheckBoxState : ListBoxItem == null", "[V:ContentsList]");
                return;
            }

            // The row template must contain an element named "cb". Toggling a null IsChecked
            // leaves it null.
            CheckBox checkBox = listItem.Template.FindName("cb", listItem) as CheckBox;
            if (checkBox == null)
            {
                AppTrace.Debug("Exit ChangeCheckBoxState : CheckBox == null", "[V:ContentsList]");
                return;
            }
            checkBox.IsChecked = !checkBox.IsChecked;
            e.Handled = true;
            AppTrace.Debug("Exit ChangeCheckBoxState", "[V:ContentsList]");
        }

        /// <summary>
        /// 全選択する
        /// </summary>
        private void SelectAll(object sender, RoutedEventArgs e)
        {
            // Button visibility doubles as the enable condition, so the key does nothing when the
            // on-screen button would be hidden.
            if (lbRecordList.SelectionMode == SelectionMode.Multiple && btnAllSelect.IsVisible)
            {
                btnAllSelect_Click(sender, e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 全選択を解除する
        /// </summary>
        private void UnselectAll(object sender, RoutedEventArgs e)
        {
            // Acts only while the cancel button is visible, that is, while at least one row is
            // selected.
            if (lbRecordList.SelectionMode == SelectionMode.Multiple && btnCancelSelect.IsVisible)
            {
                btnCancelSelect_Click(sender, e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 複数削除する
        /// </summary>
        private void MultiDelete(object sender, RoutedEventArgs e)
        {
            // Acts only while the bulk-delete button is visible, that is, while at least one row
            // is selected.
            if (lbRecordList.SelectionMode == SelectionMode.Multiple && btnMultiDelete.IsVisible)
            {
                btnMultiDelete_Click(sender, e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 戻るキー：開いているドロップダウンやメニューを閉じる
        /// </summary>
        private void Back(object sender, RoutedEventArgs e)
        {
            // Closes the first open one in this order: sort drop-down, filter drop-down, menu.
            // When nothing is open the event stays unhandled.
            if (cbSort.IsDropDownOpen)
            {
                ChangeSortOpenSate(e);
            }
            else if (cbSearchCondition.IsDropDownOpen)
            {
                ChangeSearchConditionOpenSate(e);
            }
            else if (mitmRoot.IsSubmenuOpen)
            {
                ChangeMenuOpenSate(e);
            }
        }

        /// <summary>
        /// 予約一覧表示に戻る
        /// </summary>
        private void ShowAllRecordList(object sender, RoutedEventArgs e)
        {
            // Acts only while a filter is active and the button is showing. The key is consumed
            // either way.
            if (btnShowAllRecordList.IsVisible)
            {
                btnShowAllRecordList_Click(sender, e);
            }
            e.Handled = true;
        }

        /// <summary>
        /// スクロール時に表示領域の詳細情報を取得する
        /// </summary>
        private void scvwrContentList_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Only vertical scrolling changes which rows are visible. Horizontal or size-only
            // changes are ignored.
            if (e.VerticalChange == 0)
            {
                return;
            }
            ScrollViewer scrollViewer = sender as ScrollViewer;
            if (scrollViewer == null)
            {
                return;
            }
            // The offset is used as the index of the first visible row, as in IndexOfViewPort.
            int indexFrom = (int)scrollViewer.VerticalOffset;
            int count = (int)scrollViewer.ViewportHeight;
            GetDetail(indexFrom, count);
        }

        /// <summary>
        /// 表示領域の予約の詳細情報を取得する
        /// </summary>
        /// <param name="indexFrom">開始位置</param>
        /// <param name="count">個数</param>
        private void GetDetail(int indexFrom, int count)
        {
            ReservationListViewModel viewModel = this.DataContext as ReservationListViewModel;
            if (viewModel == null)
            {
                return;
            }

            ItemCollection items = lbRecordList.Items;
            List<ContentMetadata> visibleItems = new List<ContentMetadata>();
            // Stops at the end of the list, so a viewport past the last row collects fewer items
            // than count.
            for (int i = indexFrom; i < indexFrom + count; i++)
            {
                if (i >= items.Count)
                {
                    break;
                }
                visibleItems.Add(items[i] as ContentMetadata);
            }

            // The query is deferred and re-evaluated by ToList inside the job, so rows that
            // received details before the job runs are skipped then.
            IEnumerable<ContentMetadata> nodetail = visibleItems.Where(p => !p.IsGetDetailReserveInfo);
            if (nodetail.Count() != 0)
            {
                // Only rows still lacking details are sent to the view model, as the job given to
                // the background collector.
                m_pool.PriorJob = delegate()
                {
                    viewModel.GetDetailInfoinContentMetadataList(nodetail.ToList(), false);
                };
            }
            AppTrace.Info("表示領域=" + indexFrom.ToString() + "～" + count.ToString() + "個", "[V:ReservationList]");
        }

        /// <summary>
        /// ListBoxのデータが変更された場合に呼ばれる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lbRecordList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            AppTrace.Info("lbRecordList_CollectionChanged", "[V:ReservationList]");
            ObservableCollection<ContentMetadata> metadata = (this.DataContext as ReservationListViewModel).ReservationMetadatas;
            // The detector is told about changes only when the view model list is non-empty. An
            // empty result shows a message and has no rows to wait for.
            if (metadata != null && metadata.Count != 0)
            {
                m_loadDetector.DataChanged();
            }
        }

        private void ctlReservationList_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (this.DataContext as ReservationListViewModel).DoUpdateSearchResult = ((bool)e.NewValue == true);
            // On becoming visible, the current filter is run again so the list reflects changes
            // made while hidden. With no selection, setting index 0 triggers the search through
            // SelectionChanged, and the return avoids a second query.
            if ((bool)e.NewValue)
            {
                if(-1 == cbSearchCondition.SelectedIndex)
                {
                    cbSearchCondition.SelectedIndex = 0;
                    return;
                }
                HandleSearchConditionChanged(cbSearchCondition.SelectedIndex);
            }

        }

        /// <summary>
        /// リブートされる前に呼ばれるデリゲート関数
        /// フォーカスしてた項目や並び替えオプション、検索条件オプションなどの情報をリブート直後にリストを構築するのに使われるためViewModelに保持しておく
        /// </summary>
        private void MainWindowViewModel_AppRebooted(object sender, EventArgs args)
        {
            ReservationListViewModel viewModel = this.DataContext as ReservationListViewModel;
            if (viewModel == null)
            {
                return;
            }

            // The focused row is saved only if one exists. The sort and filter indexes are always
            // saved, and can be -1 when nothing is selected.
            ContentMetadata cm = m_previousFocusedContentMetadata;
            if (cm != null)
            {
                viewModel.SetFocusedContentMetadataBeforeReboot(cm);
            }

            viewModel.SetSelectedSortItemBeforeReboot(cbSort.SelectedIndex);
            viewModel.SetSelectedSearchConditionBeforeReboot(cbSearchCondition.SelectedIndex);

            // リブートされる前に、次のタイマー録画予約開始時刻を保持しておく
            viewModel.SetNearestReservationStartTimeBeforeReboot();
        }

        /// <summary>
        /// ReservationListViewModelにてリブートされる前にフォーカスしてた項目を保持してあるので、その結果を取得する処理
        /// </summary>
        /// <returns>リブートされる前にフォーカスしてた項目</returns>
        private ContentMetadata GetFocusedContentBeforeReboot()
        {
            ReservationListViewModel viewModel = this.DataContext as ReservationListViewModel;
            if (viewModel == null)
            {
                AppTrace.Warn("DataContext is not SearchProgramListViewModel", "[V:ContentsList]");
                return null;
            }

            // Reads the saved row through SubWindowViewModel.ReservationListViewModel rather than
            // through this control's own view model.
            return viewModel.SubWindowViewModel.ReservationListViewModel.GetFocusedContentMetadataBeforeReboot();
        }

        /// <summary>
        /// 並び替えで選択したアイテムを取得する
        /// </summary>
        /// <returns>
        /// 0-3は並び替えで選択したアイテムの番号,
        /// エラーは-1
        /// </returns>
        private int GetSelectedSortItemBeforeReboot()
        {
            // -1 is returned when DataContext is not a ReservationListViewModel, and cbSort_Loaded
            // treats that as nothing saved.
            ReservationListViewModel viewModel = this.DataContext as ReservationListViewModel;
            if (viewModel == null)
            {
                AppTrace.Warn("DataContext is not ReservationListViewModel", "[V:ContentsList]");
                return -1;
            }

            return viewModel.GetSelectedSortItemBeforeReboot();
        }

        /// <summary>
        /// 検索条件で選択したアイテムを取得する
        /// </summary>
        /// <returns>選択された検索条件、エラーは-1</returns>
        private int GetSelectedSearchConditionBeforeReboot()
        {
            // -1 is returned when DataContext is not a ReservationListViewModel, and
            // cbSearchCondition_Loaded then selects the unfiltered list.
            ReservationListViewModel viewModel = this.DataContext as ReservationListViewModel;
            if (viewModel == null)
            {
                AppTrace.Warn("DataContext is not ReservationListViewModel", "[V:ContentsList]");
                return -1;
            }

            return viewModel.GetSelectedSearchConditionBeforeReboot();
        }

        /// <summary>
        /// フォーカス設定用デリゲート
        /// </summary>
        private delegate void DelFocusItem(ContentMetadata data);

        /// <summary>
        /// 予約一覧内容の更新種別
        /// </summary>
        private enum SearchCondtionUpdate
        {
            /// <summary> 初期表示更新 </summary>
            Load,

            /// <summary> 予約一覧内内容更新 </summary>
            AddDelete,

            /// <summary> ｶｽﾀﾏｲｽﾞ番組（自動録画）予約削除に伴う更新 </summary>
            AutoRsvListUpdate,       // Refreshed based on the change of AutoRsvList
        }

        /// <summary>
        /// ReservationListのListBox表示状態
        /// </summary>
        private enum ListState
        {
            /// <summary> 何も表示しない </summary>
            Idle,

            /// <summary> 「お待ちください」を表示する </summary>
            Search,

            /// <summary> 結果を表示する </summary>
            Result
        }

        /// <summary>
        /// ReSelectItemsForMultiSelectTask実行中フラグ
        /// </summary>
        private volatile bool m_isReSelectItemsForMultiSelectTask = false;

        /// <summary> DependencyProperty "btnAllSelect IsVisible" </summary>
        public static readonly DependencyProperty IsVisiblebtnAllSelectProperty = DependencyProperty.Register("IsVisiblebtnAllSelect", typeof(bool), typeof(RemoconReservationList));

        /// <summary> DependencyProperty "btnCancelSelect IsVisible" </summary>
        public static readonly DependencyProperty IsVisiblebtnCancelSelectProperty = DependencyProperty.Register("IsVisiblebtnCancelSelect", typeof(bool), typeof(RemoconReservationList));

        /// <summary> DependencyProperty "btnMultiDelete IsVisible" </summary>
        public static readonly DependencyProperty IsVisiblebtnMultiDeleteProperty = DependencyProperty.Register("IsVisiblebtnMultiDelete", typeof(bool), typeof(RemoconReservationList));

        /// <summary> btnAllSelectの表示プロパティ </summary>
        public bool IsVisiblebtnAllSelect
        {
            // Backing store for the button visibility flags written by UpdateMultiSelectedButtons.
            // SelectAll, UnselectAll and MultiDelete read the buttons' IsVisible as their enable
            // condition.
            get { return (bool)GetValue(IsVisiblebtnAllSelectProperty); }
            set { SetValue(IsVisiblebtnAllSelectProperty, value); }
        }

        /// <summary> btnCancelSelectの表示プロパティ</summary>
        public bool IsVisiblebtnCancelSelect
        {
            get { return (bool)GetValue(IsVisiblebtnCancelSelectProperty); }
            set { SetValue(IsVisiblebtnCancelSelectProperty, value); }
        }

        /// <summary> btnMultiDeleteの表示プロパティ</summary>
        public bool IsVisiblebtnMultiDelete
        {
            get { return (bool)GetValue(IsVisiblebtnMultiDeleteProperty); }
            set { SetValue(IsVisiblebtnMultiDeleteProperty, value); }
        }

        #region IViewPanel メンバ

        /// <summary>
        /// ITransitionMediatorのセッター
        /// </summary>
        /// <param name="mediator">ITransitionMediator</param>
        public void SetMediator(ITransitionMediator mediator)
        {
            // Every panel transition started from this control passes this mediator to the main
            // window.
            m_mediator = mediator;
        }

        /// <summary>
        /// ビューの表示化
        /// </summary>
        public void Show()
        {
            // Becoming visible raises IsVisibleChanged, which runs the current filter again.
            this.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// ビューの非表示化
        /// </summary>
        public void Hide()
        {
            // Collapsed also removes the panel from layout. IsVisibleChanged then stops
            // search-result updates in the view model.
            this.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// ビデオスクリーンの追加
        /// </summary>
        /// <param name="host">WindowsFormsHost</param>
        public void AddVideoScreen(WindowsFormsHost host)
        {
            // The picture-in-picture grid is shown only when the host's child is a
            // VideoScreenView. Any other host is kept but hidden.
            VideoScreenView vsv = host.Child as VideoScreenView;
            if (vsv != null)
            {
                grdPinP.Visibility = Visibility.Visible;
            }
            else
            {
                grdPinP.Visibility = Visibility.Hidden;
            }

            m_videoScreenForm = host;
            // When not loaded yet, the host is stored and added to the grid by
            // ctlReservationList_Loaded.
            if (this.IsLoaded)
            {
                grdPinP.Children.Add(host);
            }
            // NaN width and height let the host size itself to the grid.
            host.Width = double.NaN;
            host.Height = double.NaN;
        }

        /// <summary>
        /// ビデオスクリーンの除去
        /// </summary>
        /// <returns>WindowsFormsHost</returns>
        public WindowsFormsHost RemoveVideoScreen()
        {
            // Detaches and returns the host so the caller can place it elsewhere. Returns null
            // when none was attached.
            if (m_videoScreenForm != null)
            {
                grdPinP.Children.Remove(m_videoScreenForm);
            }
            WindowsFormsHost form = m_videoScreenForm;
            m_videoScreenForm = null;

            grdPinP.Visibility = Visibility.Hidden;

            return form;
        }

        /// <summary>
        /// Handlers added to this event are discarded, and this panel never raises it.
        /// </summary>
        public event SizeChangedEventHandler VideoSizeChanged
        {
            add
            { }
            remove
            { }
        }
        #endregion
    }
}
