/*
 * Implements the program-search panel of the remote-control window: a sortable result list, a
 * filter combo box built from registered search conditions and auto-reservation conditions, and a
 * button that registers or deletes an auto-reservation for the selected condition. Filter
 * selections, detail-search requests and the clear action all end in GetSearchResult, which sets
 * the status text and the clear button and then runs the view model's search on a thread-pool
 * thread, with completion marshalled back to the UI thread. View-model PropertyChanged
 * notifications drive the status text and rebuild the filter combo box, and m_searchListState
 * blocks filter changes while a condition search is settling. Before an app reboot the focused
 * item and both combo selections are saved to the view model, and they are restored when the
 * controls load again. Remote-control commands are routed to the same handlers the buttons use,
 * and the IViewPanel members add and remove the picture-in-picture video host.
 */
using Ixtevik.DTV_X.View.Dialog;
using Ixtevik.DTV_X.View.RemoconWindow.ListCommons;
using Ixtevik.DTV_X.View.RemoconKeyboard;
using Ixtevik.DTV_X.View.SearchConditionWindow;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.Tracer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Forms.Integration;
using System.Windows.Media;

namespace Ixtevik.DTV_X.View.RemoconWindow.ProgramSearch
{
    public partial class ProgramSearchUserControl : UserControl, IViewPanel
    {
        #region Enum
        /// <summary>
        /// Status of the result list, stored only by UpdateSearchResultListVisibility, which also
        /// picks the status text from it. Idle shows MSG10_04, Search and Clear show MSG09_14, and
        /// Result shows MSG10_05 only for zero hits. While the state is Search or Clear,
        /// cbSearchCondition_SelectionChanged drops selection changes.
        /// </summary>
        private enum SearchListState
        {
            Idle,
            Search,
            Result,
            Clear,
        }
        /// <summary>
        /// Tells cbSearchCondition_Update what to reselect after a rebuild: AddDelete selects the
        /// fixed detail-search entry, AutoRsvListUpdate selects the new item whose Id equals the
        /// Tag of the item selected before.
        /// </summary>
        private enum SearchCondtionUpdate
        {
            AddDelete,
            AutoRsvListUpdate,
        }

        /// <summary>
        /// Mode of the auto-reservation button. Neutral hides it and makes btnAutoReserve_Click
        /// return at once; Regist and Delete are set by HandleSearchConditionChanged and decide
        /// whether a click registers or deletes the auto-reservation for the selected condition
        /// name.
        /// </summary>
        private enum AutoReservationState
        {
            Neutral,
            Regist,
            Delete,
        }
        #endregion

        #region Fields
        /// <summary>
        /// Passed to every SetVideoSizeZeroAndTransit call, and cast to PanelTransitionController
        /// in the Loaded handler to read the previous panel type.
        /// </summary>
        private ITransitionMediator m_mediator;
        /// <summary>
        /// Sorted view over the results, read from the control's resources; cbSort_SelectionChanged
        /// replaces its SortDescriptions.
        /// </summary>
        private CollectionViewSource m_listingDataView;
        private ScrollViewer m_scrollViewer;
        /// <summary>
        /// Last list item that gained focus, written by OnFocusEvent. It is the fallback target of
        /// the detail and reserve actions when they are raised from the control rather than from an
        /// item, it is saved on reboot, and FocusPreviousItem tries to refocus it after the list is
        /// refilled.
        /// </summary>
        private ContentMetadata m_previousFocusedContentMetadata;
        /// <summary>
        /// Its DisplayList is copied item by item into cbSearchCondition, so the two share one
        /// order; each ComboBoxItem.Tag holds the helper item's Id, which
        /// HandleSearchConditionChanged passes to GetItemAt. A new helper replaces it on every
        /// rebuild.
        /// </summary>
        private SearchProgramListHelper m_conditionSearchItems;
        private SearchListState m_searchListState = SearchListState.Idle;
        /// <summary>
        /// Condition of the last non-preset search, handed to the detail-search window each time it
        /// opens.
        /// </summary>
        private CommonSearchCondition m_lastestDetailSearchCondition = null;

        //アプリ再起動対応ここから
        private string m_lastestSearchKey = null;
        /// <summary>
        /// Reset to Neutral on every filter change and every non-preset search.
        /// </summary>
        private AutoReservationState m_autoRsvState = AutoReservationState.Neutral;
        /// <summary>
        /// Button texts for the Regist and Delete modes, copied into txt_btnAutoReserve by
        /// HandleSearchConditionChanged.
        /// </summary>
        private string m_strAutoRsvRegist = "おまかせ予約登録";
        private string m_strAutoRsvDelete = "おまかせ予約削除";
        /// <summary>
        /// Set while cbSearchCondition_Loaded reselects the previous entry after a rebuild, so
        /// HandleSearchConditionChanged does not open the detail-search window for that
        /// reselection.
        /// </summary>
        private bool m_isRestoreSearchCondition = false;
        //アプリ再起動対応ここまで
        //おまかせ予約条件の件数
        private int m_autoRsvCount = 0;
        #endregion

        #region Constructor
        public ProgramSearchUserControl()
        {
            // InitializeComponent must run first, because the next step reads the
            // "listingDataView" resource defined in XAML.
            InitializeComponent();

            m_listingDataView = this.Resources["listingDataView"] as CollectionViewSource;

            // DeferRefresh batches both keys into a single re-sort when the block ends. Start time
            // then duration, both ascending, is the same order cbSort_SelectionChanged applies for
            // index 0, so the list agrees with a sort combo box at index 0 before any sort is
            // chosen.
            using (m_listingDataView.DeferRefresh())
            {
                m_listingDataView.SortDescriptions.Add(
                    new SortDescription
                    {
                        PropertyName = "ProgramStartTime",
                        Direction = ListSortDirection.Ascending,
                    });

                m_listingDataView.SortDescriptions.Add(
                    new SortDescription
                    {
                        PropertyName = "ProgramDuration",
                        Direction = ListSortDirection.Ascending,
                    });
            }
        }
        #endregion

        #region Event Handlers

        #region Window Event Handlers
        /// <summary>
        /// 本ユーザコントロールがロードされた時の処理を実行する。
        /// </summary>
        /// <param name="sender">イベントソース。</param>
        /// <param name="e">イベント引数。</param>
        private void ctlProgramSearchUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The detail-search condition window opens on load when no PanelTransitionController
            // is available, for example when SetMediator was not called before loading, or when
            // the previous panel was the reservation list; from other panels the list shows
            // without it.
            PanelTransitionController controller = m_mediator as PanelTransitionController;
            if (controller == null || controller.PreviousPanelType == PanelType.ReservationList)
            {
                ShowSetDetailSearchConditionWindow();
            }

            // The right-click handler goes on the parent window, so a right click anywhere in the
            // window toggles the menu; Unloaded detaches it.
            Window parentWindow = Window.GetWindow(this);
            if (parentWindow != null)
            {
                parentWindow.MouseRightButtonUp += Window_MouseRightButtonUp;
            }
            //アプリ再起動対応ここから
            ProgramListViewModel model = this.DataContext as ProgramListViewModel;
            // Removing before adding keeps a single AppRebooted subscription, since Loaded can run
            // many times and Unloaded does not remove this one. This handler requires DataContext
            // to be a ProgramListViewModel.
            model.SubWindowViewModel.MainWindowViewModel.AppRebooted -= MainWindowViewModel_AppRebooted;
            model.SubWindowViewModel.MainWindowViewModel.AppRebooted += MainWindowViewModel_AppRebooted;
            //アプリ再起動対応ここまで
            (this.DataContext as ProgramListViewModel).PropertyChanged += ProgramSearchUserControl_PropertyChanged;
            (this.DataContext as ProgramListViewModel).SearchProgramListViewModel.PropertyChanged += SearchProgramListViewModel_PropertyChanged;
            (this.DataContext as ProgramListViewModel).AutoRecordReserveViewModel.PropertyChanged += AutoRecordReserveViewModel_PropertyChanged;
            // Keyboard focus starts on the result list so remote keys act on it at once.
            this.lbRecordList.Focus();
        }

        /// <summary>
        /// 本ユーザコントロールがアンロードされた時の処理を実行する。
        /// </summary>
        /// <param name="sender">イベントソース。</param>
        /// <param name="e">イベント引数。</param>
        private void ctlProgramSearchUserControlt_Unloaded(object sender, RoutedEventArgs e)
        {
            // Undoes the window and view-model subscriptions made in Loaded, so an unloaded panel
            // stops reacting to them.
            Window parentWindow = Window.GetWindow(this);
            if (parentWindow != null)
            {
                parentWindow.MouseRightButtonUp -= Window_MouseRightButtonUp;
            }
            (this.DataContext as ProgramListViewModel).PropertyChanged -= ProgramSearchUserControl_PropertyChanged;
            (this.DataContext as ProgramListViewModel).SearchProgramListViewModel.PropertyChanged -= SearchProgramListViewModel_PropertyChanged;
            (this.DataContext as ProgramListViewModel).AutoRecordReserveViewModel.PropertyChanged -= AutoRecordReserveViewModel_PropertyChanged;
        }

        /// <summary>
        /// Viewmodel の PropertyChangeのハンドラ
        /// ProgramMetadatasの検索結果表示切り替えを行うため、処理を追加
        /// </summary>
        /// <param name="sender">イベントソース。</param>
        /// <param name="e">イベント引数。</param>
        private void ProgramSearchUserControl_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ProgramMetadatas")
            {
                Action<object, PropertyChangedEventArgs> action = this.ProgramSearchUserControl_PropertyChanged;
                // The handler touches controls, so when raised off the UI thread it re-posts
                // itself with the same arguments through the dispatcher.
                if (!this.CheckAccess())
                {
                    this.Dispatcher.BeginInvoke(action, sender, e);
                    return;
                }
                // From any state except Clear a change moves to Result; from Clear it moves to
                // Search, and the next change then moves to Result. For example, after a condition
                // search sets Clear, the first notification shows MSG09_14 and keeps filter
                // changes blocked, and the second shows the results.
                if (m_searchListState != SearchListState.Clear)
                {
                    UpdateSearchResultListVisibility(SearchListState.Result);
                    return;
                }

                UpdateSearchResultListVisibility(SearchListState.Search);
            }
            return;
        }

        private void SearchProgramListViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // New or removed registered conditions rebuild the filter list and reselect the
            // detail-search entry.
            if (e.PropertyName == "RegisteredSearchConditions")
            {
                cbSearchCondition_Update(SearchCondtionUpdate.AddDelete);
            }
            return;
        }

        private void AutoRecordReserveViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "AutoRecordReserveConditions")
            {
                // A changed auto-reservation list rebuilds the filter list and reselects the same
                // condition by Id, which also recolours entries whose auto-reserved flag changed.
                cbSearchCondition_Update(SearchCondtionUpdate.AutoRsvListUpdate);
            }
            return;
        }
        #endregion

        #region MenuItem Event Handlers
        /// <summary>
        /// 親Windowで右クリックした時の処理を実行する。
        /// </summary>
        /// <param name="sender">イベントソース。</param>
        /// <param name="e">イベント引数。</param>
        private void Window_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Acts only while the result list is loaded, that is while this panel is in the
            // window; marking the event handled ends processing of that click.
            if (lbRecordList.IsLoaded)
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
        /// サブメニューを閉じた時の処理を実行する。
        /// </summary>
        /// <param name="sender">イベントソース。</param>
        /// <param name="e">イベント引数。</param>
        private void MenuItem_SubmenuClosed(object sender, RoutedEventArgs e)
        {
            // Focus goes back to the result list after the menu closes so remote navigation
            // continues there.
            this.lbRecordList.Focus();
        }
        #endregion

        #region ListBoxItem Event Handlers
        /// <summary>
        /// [詳細] ボタンを押下した時の処理を実行する。
        /// </summary>
        /// <param name="sender">イベントソース。</param>
        /// <param name="e">イベント引数。</param>
        private void btnDetail_Click(object sender, RoutedEventArgs e)
        {
            // Inside a list item template the button's DataContext is the item; when raised
            // through a shortcut on the control, DataContext is the view model and the last
            // focused item is used. Any other DataContext leaves contentMetadata null, and null is
            // still passed on.
            ContentMetadata contentMetadata = (sender as FrameworkElement).DataContext as ContentMetadata;
            if (contentMetadata == null)
            {
                if ((sender as FrameworkElement).DataContext is ProgramListViewModel)
                {
                    contentMetadata = m_previousFocusedContentMetadata;
                }
            }

            // The transition goes through the RemoconWindow held as
            // Application.Current.MainWindow.
            RemoconWindow remoconWindow = Application.Current.MainWindow as RemoconWindow;
            remoconWindow.SetVideoSizeZeroAndTransit(m_mediator, this, PanelType.DetailInfo, contentMetadata);
        }

        /// <summary>
        /// [予約] ボタンを押下した時の処理を実行する。
        /// </summary>
        /// <param name="sender">イベントソース。</param>
        /// <param name="e">イベント引数。</param>
        private void btnReserve_Click(object sender, RoutedEventArgs e)
        {
            // The item is resolved the same way as for the detail button.
            ContentMetadata contentMetadata = (sender as FrameworkElement).DataContext as ContentMetadata;
            if (contentMetadata == null)
            {
                if ((sender as FrameworkElement).DataContext is ProgramListViewModel)
                {
                    contentMetadata = m_previousFocusedContentMetadata;
                }
            }

            if (contentMetadata != null)
            {
                // Only an item whose ReservationId equals uint.MaxValue is sent to
                // QuickReserveProgram as a program recording; any other value requests nothing.
                // The event is marked handled in both cases.
                if (contentMetadata.ReservationId == uint.MaxValue)
                {
                    (this.DataContext as ProgramListViewModel).QuickReserveProgram(contentMetadata.ProgramId, Ixtevik.DTV_X.Types.AppReservationType.ProgramRecord);
                }
            }

            e.Handled = true;
        }
        #endregion

        #region ContextMenu Event Handlers
        /// <summary>
        /// コンテキストメニューの詳細ボタンを押下した時の処理を実行する。
        /// </summary>
        /// <param name="sender">イベントソース。</param>
        /// <param name="e">イベント引数。</param>
        private void btnMenu_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion
        #region Grid Event Handlers
        /// <summary>
        /// [視聴画面] ボタンを押下した時の処理を実行する。
        /// </summary>
        /// <param name="sender">イベントソース。</param>
        /// <param name="e">イベント引数。</param>
        private void mitmViewer_Click(object sender, RoutedEventArgs e)
        {
            // Each menu item switches panels with no content item; only this one marks the event
            // handled.
            RemoconWindow remoconWindow = Application.Current.MainWindow as RemoconWindow;
            remoconWindow.SetVideoSizeZeroAndTransit(m_mediator, this, PanelType.MainViewer, null);
            e.Handled = true;
        }

        private void mitmContentsList_Click(object sender, RoutedEventArgs e)
        {
            RemoconWindow remoconWindow = Application.Current.MainWindow as RemoconWindow;
            remoconWindow.SetVideoSizeZeroAndTransit(m_mediator, this, PanelType.ContentsList, null);
        }

        private void mitmProgramList_Click(object sender, RoutedEventArgs e)
        {
            RemoconWindow remoconWindow = Application.Current.MainWindow as RemoconWindow;
            remoconWindow.SetVideoSizeZeroAndTransit(m_mediator, this, PanelType.ProgramList, null);
        }

        private void mitmReservationList_Click(object sender, RoutedEventArgs e)
        {
            RemoconWindow remoconWindow = Application.Current.MainWindow as RemoconWindow;
            remoconWindow.SetVideoSizeZeroAndTransit(m_mediator, this, PanelType.ReservationList, null);
        }

        /// <summary>
        /// クリアボタンを押下した時の処理を呼び出す。
        /// </summary>
        /// <param name="sender">イベントソース。</param>
        /// <param name="e">イベント引数。</param>
        private void clickClear(object sender, RoutedEventArgs e)
        {
            //全件表示の検索条件を表示する
            cbSearchCondition.SelectedIndex = 0;
        }

        #endregion

        #region おまかせ予約系のボタンハンドラを追加

        /// <summary>
        /// おまかせ予約、おまかせ予約解除ボタンのハンドラ
        /// </summary>
        /// <param name="sender">イベントソース。</param>
        /// <param name="e">イベント引数。</param>
        private void btnAutoReserve_Click(object sender, RoutedEventArgs e)
        {
            AppTrace.Debug("Enter btnAutoReserve_Click" , "[V:ProgramSearchUserControl]");

            // The FastForward shortcut also lands here; in Neutral mode the button is hidden, so
            // the call returns without marking the event handled.
            if (m_autoRsvState == AutoReservationState.Neutral)
            {
                AppTrace.Debug("Exit btnAutoReserve_Click : ボタン非表示" , "[V:ProgramSearchUserControl]");
                return;
            }

            ComboBoxItem selectedSearchConditionItem = null;
            if (this.cbSearchCondition != null)
            {
                selectedSearchConditionItem = this.cbSearchCondition.SelectedItem as ComboBoxItem;
            }
            // The selected entry's Content is the condition name the auto-reservation is keyed by;
            // without it nothing is done.
            if ((selectedSearchConditionItem == null) || (selectedSearchConditionItem.Content) == null)
            {
                e.Handled = true;
                AppTrace.Debug("Exit btnAutoReserve_Click : 選択アイテム不正" , "[V:ProgramSearchUserControl]");
                return;
            }

            // Registration only calls the view model. If it then raises PropertyChanged for
            // AutoRecordReserveConditions, the list is rebuilt and the reselection reruns
            // HandleSearchConditionChanged, which sets the button's new mode, unless filter
            // changes are blocked at that moment.
            if (m_autoRsvState == AutoReservationState.Regist)
            {
                
                // 選択されている検索条件名を取得
                string searchName = selectedSearchConditionItem.Content as string;
                AppTrace.Debug("btnAutoReserve_Click : AutoRsvRegist : SearchName = " + searchName , "[V:ProgramSearchUserControl]");
                
                // おまかせ予約登録処理
                //詳細検索条件とおまかせ予約条件の操作で同一のものを参照するため、
                //ProgramListViewModelのAutoRecordReserveViewModelを使用する。
                (this.DataContext as ProgramListViewModel).AutoRecordReserveViewModel.RegistAutoRecordReserveCondition(searchName);
            }
            else if (m_autoRsvState == AutoReservationState.Delete)
            {
                // 選択されている検索条件名を取得
                string searchName = selectedSearchConditionItem.Content as string;
                AppTrace.Debug("btnAutoReserve_Click : AutoRsvDelete : SearchName = " + selectedSearchConditionItem.Content.ToString() , "[V:ProgramSearchUserControl]");

                // The condition is looked up by name first; when none has that name only a trace
                // is written.
                AutoRecordReserveCondition autoRecordReserveCondition = (this.DataContext as ProgramListViewModel).AutoRecordReserveViewModel.GetAutoRecordReserveCondition(searchName);
                if (autoRecordReserveCondition != null)
                {
                    // おまかせ予約削除処理
                    (this.DataContext as ProgramListViewModel).AutoRecordReserveViewModel.DeleteAutoRecordReserveCondition(autoRecordReserveCondition);
                }
                else
                {
                    AppTrace.Debug("btnAutoReserve_Click : autoRecordReserveCondition == null" , "[V:ProgramSearchUserControl]");

                }
            }
            else
            {
                // Neutral has already returned and the other two modes are handled above, so with
                // the current enum this branch only logs.
                AppTrace.Debug("btnAutoReserve_Click : ありえない" , "[V:ProgramSearchUserControl]");
            }

            AppTrace.Debug("Exit btnAutoReserve_Click" , "[V:ProgramSearchUserControl]");
            e.Handled = true;
        }
        #endregion
        #region Header Event Handlers
        private void mitmPrefer_Click(object sender, RoutedEventArgs e)
        {
            // Reuses a PreferView that App already has open, otherwise creates one bound to the
            // main window's view model; the remote window hides while it is shown.
            PreferView preferView = (Application.Current as App).FindExistingWindow<PreferView>() ?? new PreferView((Window.GetWindow(this).DataContext as MainWindowViewModel));
            
            preferView.Show();
            preferView.Activate();
            Window.GetWindow(this).Hide();
        }

        private void mitmGoToWaitMode_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Close();
        }
        #endregion
        #region Footer Event Handlers
        /// <summary>
        /// ScrollViewer がロードされた時の処理を実行する。
        /// </summary>
        /// <param name="sender">イベントソース。</param>
        /// <param name="e">イベント引数。</param>
        private void scvwrReservationList_Loaded(object sender, RoutedEventArgs e)
        {
            m_scrollViewer = sender as ScrollViewer;
        }

        /// <summary>
        /// [前頁] ボタンを押下した時の処理を実行する。
        /// </summary>
        /// <param name="sender">イベントソース。</param>
        /// <param name="e">イベント引数。</param>
        private void btnPrevPage_Click(object sender, RoutedEventArgs e)
        {
            // The ChannelUp and ChannelDown shortcuts are routed to this handler and the next one.
            this.lbRecordList.PageUp();
            e.Handled = true;
        }

        /// <summary>
        /// [次頁] ボタンを押下した時の処理を実行する。
        /// </summary>
        /// <param name="sender">イベントソース。</param>
        /// <param name="e">イベント引数。</param>
        private void btnNextPage_Click(object sender, RoutedEventArgs e)
        {
            this.lbRecordList.PageDown();
            e.Handled = true;
        }
        #endregion

        #region Content Event Handlers
        /// <summary>
        /// ListBox がターゲットプロパティを更新した時の処理を実行する。
        /// </summary>
        /// <param name="sender">イベントソース。</param>
        /// <param name="e">イベント引数。</param>
        private void lbRecordList_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            // Only a new ItemsSource binding triggers refocusing, and only when the new list has
            // items.
            if (e.Property == ListBox.ItemsSourceProperty)
            {
                ListBox listBox = sender as ListBox;
                if (listBox.HasItems)
                {
                    this.FocusPreviousItem();
                }
            }
        }
        #endregion

        #region Header Combobox Event Handlers
        /// <summary>
        /// ソートOrder ComboBoxがすでにItemsSourceに設定されていて
        /// Load以外の場面で初期化する必要がない場合
        /// 前回終了前のソートだったらソートOrder ComboBoxの表示を切り替える
        /// </summary>
        /// <param name="sender">イベントソース。</param>
        /// <param name="e">イベント引数。</param>
        private void cbSort_Loaded(object sender, EventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            if (cb.HasItems)
            {
                // Restores the sort index saved before a reboot; -1 or an index past the last item
                // is ignored. Setting SelectedIndex raises cbSort_SelectionChanged, so a saved 2
                // sorts by event name, then start time, then duration, all ascending.
                int selecteIndex = GetSelectedSortItemBeforeReboot();
                if (selecteIndex != -1 && cb.Items.Count > selecteIndex)
                {
                    cb.SelectedIndex = selecteIndex;
                }
            }
        }
        /// <summary>
        /// Tabキーが押下された場合にフォーカスを移動するために
        /// ComboBoxのドロップダウンを閉じた時の処理を実行する。
        /// </summary>
        /// <param name="sender">イベントソース。</param>
        /// <param name="e">イベント引数。</param>
        private void cbSort_DropDownClosed(object sender, EventArgs e)
        {
            // After the sort drop-down closes, focus goes to the selected item so it is scrolled
            // into view in its new position, or to the list itself when nothing is selected.
            ContentMetadata item = this.lbRecordList.SelectedItem as ContentMetadata;
            if (item != null)
            {
                FocusItem(item);
            }
            else
            {
                this.lbRecordList.Focus();
            }
        }

        /// <summary>
        /// ソートの条件が変更された時の処理を実行する。
        /// </summary>
        /// <param name="sender">イベントソース。</param>
        /// <param name="e">イベント引数。</param>
        private void cbSort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // m_listingDataView is assigned only after InitializeComponent, so a selection change
            // raised before that returns here.
            if (m_listingDataView == null)
            {
                return;
            }

            // Each case clears and rebuilds all keys inside one DeferRefresh, so the view re-sorts
            // once. Later keys break ties: with index 2, two programs of the same name order by
            // start time, then by duration. Indexes 1 and 3 reverse every key, tie-breakers
            // included. Any other index, -1 included, returns without changing the sort or marking
            // the event handled; leaving the using block still ends the deferral.
            using (m_listingDataView.DeferRefresh())
            {
                switch ((sender as ComboBox).SelectedIndex)
                {
                    case 0:
                        m_listingDataView.SortDescriptions.Clear();
                        m_listingDataView.SortDescriptions.Add(
                            new SortDescription
                            {
                                PropertyName = "ProgramStartTime",
                                Direction = ListSortDirection.Ascending,
                            });

                        m_listingDataView.SortDescriptions.Add(
                            new SortDescription
                            {
                                PropertyName = "ProgramDuration",
                                Direction = ListSortDirection.Ascending,
                            });
                        break;

                    case 1:
                        m_listingDataView.SortDescriptions.Clear();
                        m_listingDataView.SortDescriptions.Add(
                            new SortDescription
                            {
                                PropertyName = "ProgramStartTime",
                                Direction = ListSortDirection.Descending,
                            });

                        m_listingDataView.SortDescriptions.Add(
                            new SortDescription
                            {
                                PropertyName = "ProgramDuration",
                                Direction = ListSortDirection.Descending,
                            });
                        break;

                    case 2:
                        m_listingDataView.SortDescriptions.Clear();
                        m_listingDataView.SortDescriptions.Add(
                            new SortDescription
                            {
                                PropertyName = "EventName",
                                Direction = ListSortDirection.Ascending,
                            });

                        m_listingDataView.SortDescriptions.Add(
                            new SortDescription
                            {
                                PropertyName = "ProgramStartTime",
                                Direction = ListSortDirection.Ascending,
                            });

                        m_listingDataView.SortDescriptions.Add(
                            new SortDescription
                            {
                                PropertyName = "ProgramDuration",
                                Direction = ListSortDirection.Ascending,
                            });
                        break;

                    case 3:
                        m_listingDataView.SortDescriptions.Clear();
                        m_listingDataView.SortDescriptions.Add(
                            new SortDescription
                            {
                                PropertyName = "EventName",
                                Direction = ListSortDirection.Descending,
                            });

                        m_listingDataView.SortDescriptions.Add(
                            new SortDescription
                            {
                                PropertyName = "ProgramStartTime",
                                Direction = ListSortDirection.Descending,
                            });

                        m_listingDataView.SortDescriptions.Add(
                            new SortDescription
                            {
                                PropertyName = "ProgramDuration",
                                Direction = ListSortDirection.Descending,
                            });
                        break;

                    default:
                        return;
                }
            }

            e.Handled = true;
        }
        #endregion

        #region Body Combobox Event Handlers
        /// <summary>
        /// Itemがロードされたとき、絞込み条件プルダウンにリストを設定する。
        /// </summary>
        /// <param name="sender">イベントソース。</param>
        /// <param name="e">イベント引数。</param>
        private void cbSearchCondition_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            object selectableItem = cb.SelectedItem;
            bool isAutoRsvListCountChange = false;

            // The conditions are copied to a list so the count check and the helper work on one
            // snapshot. The list is cleared and rebuilt when the count differs from the last
            // build, e.g. 2 at the last build and 3 now.
            var autoRecordReserveConditions = new List<AutoRecordReserveCondition>((this.DataContext as ProgramListViewModel).AutoRecordReserveViewModel.AutoRecordReserveConditions);
            if (m_autoRsvCount != autoRecordReserveConditions.Count())
            {
                cb.Items.Clear();
                isAutoRsvListCountChange = true;
                m_autoRsvCount = autoRecordReserveConditions.Count();
            }

            // Builds one item per DisplayList entry from the registered search conditions, copied
            // into a new dictionary, and the auto-reservation snapshot. Each item shows the Name,
            // keeps the Id in Tag and is enabled by CanSelect.
            if (!cb.HasItems)
            {
                //USER CUSTOM
                m_conditionSearchItems = new SearchProgramListHelper();
                m_conditionSearchItems.CreateUserCustomItemsList((this.DataContext as ProgramListViewModel).SearchProgramListViewModel.RegisteredSearchConditions.Values.ToDictionary(pair => pair.Key, pair => pair.Value), autoRecordReserveConditions);

                List<SearchConditionListHelper.ConditionItem> cotentsList = m_conditionSearchItems.DisplayList;
                foreach (SearchConditionListHelper.ConditionItem item in cotentsList)
                {
                    var cbi = new ComboBoxItem();
                    cbi.Content = item.Name;
                    cbi.Tag = item.Id;
                    cbi.Content = item.Name;
                    cbi.IsEnabled = item.CanSelect;

                    // おまかせ予約ブロック--------------------------------------
                    if (item.Division == (byte)MenuType.ID_REGISTER)
                    {
                        // An auto-reserved entry is red even if disabled, and
                        // cbSearchCondition_SelectionChanged reads that red to show
                        // RegisterdLabel; other enabled entries are black, and disabled ones keep
                        // the default foreground.
                        if (item.IsAutoReserved)
                        {
                            cbi.Foreground = Brushes.Red;
                        }
                        else
                        {
                            if (cbi.IsEnabled)
                            {
                                cbi.Foreground = Brushes.Black;
                            }
                        }
                    }
                    else
                    {
                        if (cbi.IsEnabled)
                        {
                            cbi.Foreground = Brushes.Black;
                        }
                    }
                    //-----------------------------------------------------------
                    cbi.Margin = new Thickness(item.Level * cb.FontSize, 0, 0, 0);
                    // The left margin above is Level times the font size: Level 2 at FontSize 12
                    // gives an indent of 24.
                    cb.Items.Add(cbi);
                }

                //アプリ再起動対応ここから
                int selectIndex = GetSelectedSearchConditionBeforeReboot();
                // Restores the filter index saved before a reboot when it is in range. If that
                // entry is the detail-search entry, the key is set to NotSelectedKey first, so the
                // next ShowSetDetailSearchConditionWindow call passes it once and then clears it.
                if (selectIndex != -1 && cbSearchCondition.Items.Count > selectIndex)
                {
                    ComboBoxItem item = (ComboBoxItem)cbSearchCondition.Items[selectIndex];
                    if (item.Content.Equals("詳細検索/おまかせ予約"))
                    {
                        m_lastestSearchKey = CommonSearchCondition.NotSelectedKey;
                    }
                    this.cbSearchCondition.SelectedIndex = selectIndex;
                }
                //アプリ再起動対応ここまで
            }

            if (isAutoRsvListCountChange)
            {
                // After a count-driven rebuild the earlier selection is matched by ToString, which
                // for a ComboBoxItem includes its content, so the entry with the same name is
                // selected again; the restore flag stops HandleSearchConditionChanged from opening
                // the detail-search window for it. With nothing selected before, index 0 is
                // chosen.
                if (selectableItem != null)
                {
                    int selectIndex = 0;
                    foreach (object item in cb.Items)
                    {
                        if (item.ToString().Equals(selectableItem.ToString()))
                        {
                            this.m_isRestoreSearchCondition = true;
                            cb.SelectedIndex = selectIndex;
                            break;
                        }
                        selectIndex++;
                    }
                }
                else
                {
                    cb.SelectedIndex = 0;
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Tabキーが押下された場合にフォーカスを移動するために
        /// ComboBoxのドロップダウンを閉じた時の処理を実行する。
        /// </summary>
        /// <param name="sender">イベントソース。</param>
        /// <param name="e">イベント引数。</param>
        private void cbSearchCondition_DropDownClosed(object sender, EventArgs e)
        {
            // Focus returns to the list once the filter drop-down closes.
            this.lbRecordList.Focus();
        }

        /// <summary>
        /// ComboBoxの選択が変更されたとき検索結果を更新する。
        /// </summary>
        /// <param name="sender">イベントソース。</param>
        /// <param name="e">イベント引数。</param>
        private void cbSearchCondition_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            if (cb == null)
            {
                return;
            }

            //再起動対応のため表示を初期化
            RegisterdLabel.Visibility = Visibility.Hidden;

            //再起動中に表示したい項目が削除されていた場合
            List<SearchConditionListHelper.ConditionItem> cotentsList = m_conditionSearchItems.DisplayList;
            // During a rebuild Items.Clear runs while the previous helper is still held, and the
            // new items are added one by one, so the combo box holds fewer items than DisplayList;
            // selection changes raised meanwhile are ignored until the final SelectedIndex
            // assignment.
            if (cotentsList != null)
            {
                if (cotentsList.Count() > cb.Items.Count)
                {
                    return;
                }
            }

            // エラーメッセージ表示中は検索条件変更動作を「一旦」無効化
            if (((this.m_searchListState == SearchListState.Search) ||
                (this.m_searchListState == SearchListState.Clear)))
            {
                // While a condition search is settling (Clear, then Search) the change is dropped;
                // this also covers GetSearchResult selecting the detail-search entry just after it
                // sets Clear.
                return;
            }

            int selectedIndex = (sender as ComboBox).SelectedIndex;
            // The search runs inside HandleSearchConditionChanged, whose result marks the event
            // handled.
            e.Handled = HandleSearchConditionChanged(selectedIndex);

            //文字を赤くするかしないか
            ComboBoxItem selectItem = (ComboBoxItem)(sender as ComboBox).SelectedItem;
            if (selectItem != null)
            {
                // Red is given during the rebuild only to auto-reserved entries, so the registered
                // label shows only for those; it was hidden above for every other selection.
                if (selectItem.Foreground.Equals(Brushes.Red))
                {
                    RegisterdLabel.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// おまかせ予約状態をニュートラルにする
        /// 
        /// ニュートラルにする事で、おまかせ予約登録・削除を行わない状態となる。
        /// 呼び出す事で、おまかせ予約状態を初期化する。
        /// </summary>
        private void NeutralAutoRsvState()
        {
            // おまかせ予約ボタンを非表示にする
            btnAutoReserve.Visibility = Visibility.Hidden;
            //おまかせ予約表示用ステータスを「ボタン非表示」に更新
            m_autoRsvState = AutoReservationState.Neutral;
        }

        /// <summary>
        /// 絞込み条件が変更された場合の処理
        /// </summary>
        /// <param name="index">選択インデックス</param>
        /// <returns>(handled判定用のフラグ)</returns>
        private bool HandleSearchConditionChanged(int index)
        {
            ProgramListViewModel viewModel = this.DataContext as ProgramListViewModel;
            CommonSearchCondition condition = new CommonSearchCondition();
            // A missing view model or index -1, as after Items.Clear, does nothing and reports
            // unhandled. The fresh condition created above is what any entry whose Division
            // matches no case searches with.
            if ((viewModel == null) || (index < 0))
            {
                return false;
            }

            // おまかせ予約ステータスを初期化
            NeutralAutoRsvState();

            // Index 0 is the all-programs entry; a null condition also makes GetSearchResult hide
            // the clear button.
            if (index == 0)
            {
                // 全件表示
                condition = null;
            }
            else
            {
                // プログラム検索
                SearchConditionListHelper.ConditionItem selectedItem =
                    m_conditionSearchItems.GetItemAt((ushort)(((ComboBoxItem)(cbSearchCondition.Items[index])).Tag));
                // The helper entry, found through the Id kept in Tag, chooses the kind of search
                // by its Division.
                switch (selectedItem.Division)
                {
                    // ジャンル選択
                    case SearchConditionListHelper.Division.Genre:
                        // A genre entry fills only the genre part of the fresh condition; all
                        // other fields keep their defaults.
                        condition.Genre.GenreCode = selectedItem.Code;
                        condition.Genre.SubGenreCode = 0xff;
                        break;
                    // おまかせ予約条件選択
                    case (byte)MenuType.ID_REGISTER:
                        // The entry searches with the registered condition of the same name; if
                        // the name is not registered, the fresh empty condition is used and the
                        // button stays hidden. With the auto-reservation UI enabled, the button is
                        // shown in Delete mode when an auto-reservation already exists for the
                        // name, else in Regist mode.
                        string autoRsvtName = selectedItem.Name;
                        // おまかせ予約は条件登録済
                        if (viewModel.SearchProgramListViewModel.IsRegisteredCondition(selectedItem.Name, out _))
                        {
                            //おまかせ予約条件を取得
                            condition = viewModel.SearchProgramListViewModel.GetRegisteredSearchCondition(autoRsvtName);
                            //おまかせ予約
                            if (viewModel.IsEnableAutoRsvUI)
                            {
                                //おまかせ予約条件が登録済である場合
                                if (viewModel.CheckIsAutoReservationRegistered(autoRsvtName))
                                {
                                    //おまかせ予約表示用テキストを「おまかせ予約削除」に更新する。
                                    txt_btnAutoReserve.Text = this.m_strAutoRsvDelete;
                                    //内部状態を「おまかせ予約削除」に更新
                                    m_autoRsvState = AutoReservationState.Delete;
                                }
                                //おまかせ予約条件が未登録の場合
                                else
                                {
                                    //おまかせ予約表示用テキストを「おまかせ予約登録」に更新する。
                                    txt_btnAutoReserve.Text = this.m_strAutoRsvRegist;
                                    //内部状態を「おまかせ予約登録」に更新
                                    m_autoRsvState = AutoReservationState.Regist;
                                }
                                //おまかせ予約ボタンを表示
                                this.btnAutoReserve.Visibility = Visibility.Visible;
                            }
                        }
                        break;
                    // 詳細検索選択
                    case (byte)MenuType.ID_BROADCASTINGSTATION:
                        // 復元中でなければ詳細検索条件設定画面を開く
                        if (!m_isRestoreSearchCondition)
                        {
                            ShowSetDetailSearchConditionWindow();
                        }
                        // The detail-search entry only opens the condition window, unless a
                        // restore is in progress, and issues no search, so the status text and
                        // results stay as they were.
                        return true;
                    default:
                        break;
                }
            }

            // The searching message shows at once, before the asynchronous search answers.
            this.tbRecordList.Text = DialogManager.MSG09_14;

            // With isPreset true, this search neither replaces m_lastestDetailSearchCondition nor
            // moves the selection to the detail-search entry.
            this.GetSearchResult(condition, true);

            // The restore flag covers a single selection change.
            m_isRestoreSearchCondition = false;
            return true;
        }
        #endregion

        #region(COMBOBOX) 絞込み条件変更処理関連
        /// <summary>
        /// 絞込み条件にリストを再表示する。
        /// </summary>
        /// <param name="updateFlag">更新フラグ (AddDelete or AutoRsvListUpdate)</param>
        private void cbSearchCondition_Update(SearchCondtionUpdate updateFlag)
        {
            if (cbSearchCondition != null)
            {
                // For AddDelete this starts as a fresh item that is not in the list, so if no
                // detail-search entry is built, IndexOf below gives -1.
                ComboBoxItem selectableItem = new ComboBoxItem();
                if (updateFlag == SearchCondtionUpdate.AutoRsvListUpdate)
                {
                    // A null SelectedItem leaves selectableItem null, and the loop then matches
                    // no item.
                    selectableItem = cbSearchCondition.SelectedItem as ComboBoxItem;
                }

                //リストを作り直すため、Itemをクリアする。
                cbSearchCondition.Items.Clear();

                //USER CUSTOM
                m_conditionSearchItems = new SearchProgramListHelper();
                // Recording the count here means the next cbSearchCondition_Loaded sees no change
                // and keeps this list.
                var autoRecordReserveConditions = new List<AutoRecordReserveCondition>((this.DataContext as ProgramListViewModel).AutoRecordReserveViewModel.AutoRecordReserveConditions);
                m_autoRsvCount = autoRecordReserveConditions.Count();

                m_conditionSearchItems.CreateUserCustomItemsList((this.DataContext as ProgramListViewModel).SearchProgramListViewModel.RegisteredSearchConditions.Values.ToDictionary(pair => pair.Key, pair => pair.Value), autoRecordReserveConditions);
                List<SearchConditionListHelper.ConditionItem> cotentsList = m_conditionSearchItems.DisplayList;
                foreach (SearchConditionListHelper.ConditionItem item in cotentsList)
                {
                    var cbi = new ComboBoxItem();
                    cbi.Content = item.Name;
                    cbi.Tag = item.Id;
                    cbi.Content = item.Name;
                    cbi.IsEnabled = item.CanSelect;

                    // おまかせ予約ブロック--------------------------------------
                    if (item.Division == (byte)MenuType.ID_REGISTER)
                    {
                        if (item.IsAutoReserved)
                        {
                            cbi.Foreground = Brushes.Red;
                        }
                        else
                        {
                            if (cbi.IsEnabled)
                            {
                                cbi.Foreground = Brushes.Black;
                            }
                        }
                    }
                    else
                    {
                        if (cbi.IsEnabled == true)
                        {
                            cbi.Foreground = Brushes.Black;
                        }
                    }
                    //-----------------------------------------------------------

                    //絞込みリストを作り替えているので、選択されているアイテムを再登録
                    if (updateFlag == SearchCondtionUpdate.AddDelete)
                    {
                        // AddDelete selects the fixed detail-search entry by its display text,
                        // whatever was selected before.
                        if (item.Name.Equals("詳細検索/おまかせ予約"))
                        {
                            selectableItem = cbi;
                        }
                    }
                    else if (updateFlag == SearchCondtionUpdate.AutoRsvListUpdate)
                    {
                        // おまかせ予約を登録したらリストが更新されると選択状態が「-1」になるので、
                        // 切り替える事で表示を反映する。。
                        if ((selectableItem != null) && (selectableItem.Tag != null) && (item.Id == (ushort)selectableItem.Tag))
                        {
                            // The old Tag must hold a ushort for this comparison; the matching new
                            // item becomes the one to select.
                            selectableItem = cbi;
                        }
                    }

                    // Same indentation rule as in cbSearchCondition_Loaded.
                    cbi.Margin = new Thickness(item.Level * cbSearchCondition.FontSize, 0, 0, 0);
                    cbSearchCondition.Items.Add(cbi);
                }

                // -1 leaves the combo box with no selection; any other index raises
                // SelectionChanged, which reruns HandleSearchConditionChanged unless filter
                // changes are blocked. After an auto-reservation is registered, the rebuilt entry
                // with the same Id is selected again, red if IsAutoReserved, and the button
                // switches to Delete mode if CheckIsAutoReservationRegistered reports it.
                int selectIndex = cbSearchCondition.Items.IndexOf(selectableItem);
                this.cbSearchCondition.SelectedIndex = selectIndex;
            }
        }
        #endregion

        #region(COMBOBOX) 再検索依頼処理関連
        /// <summary>
        /// 検索条件を指定して、再検索を要求する。
        /// </summary>
        /// <param name="condition">検索条件</param>
        private void GetSearchResult(CommonSearchCondition condition)
        {
            // Delegate BeginInvoke runs GetSearchResultProc on a thread-pool thread and calls
            // GetSearchResultCallback when it ends. The view model is read here on the UI thread
            // and passed in, since DataContext may only be read on the thread that owns the
            // control.
            Func<ProgramListViewModel, CommonSearchCondition, bool> searchFunc = GetSearchResultProc;
            searchFunc.BeginInvoke(this.DataContext as ProgramListViewModel, condition, new AsyncCallback(GetSearchResultCallback), null);
        }

        private bool GetSearchResultProc(ProgramListViewModel viewModel, CommonSearchCondition condition)
        {
            // Returns false, after logging, for a missing view model, a result code PixResult does
            // not count as success, or any exception; catching everything keeps EndInvoke in the
            // callback from rethrowing.
            if (viewModel == null)
            {
                return false;
            }

            try
            {
                int resultCode = viewModel.SearchProgramListViewModel.GetSearchResult(condition);
                if (!Model.PixResult.IsSuccess(resultCode))
                {
                    AppTrace.Error("GetSearchResultProc failed", "[V:ContentsList]");
                    return false;
                }
            }
            catch (Exception ex)
            {
                AppTrace.Error("GetSearchResultProc Exception : " + ex.ToString(), "[V:ContentsList]");
                return false;
            }
            return true;
        }

        private void GetSearchResultCallback(IAsyncResult ar)
        {
            // The callback arrives on the worker thread and re-posts itself to the dispatcher
            // before touching controls.
            if (!this.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new AsyncCallback(GetSearchResultCallback), ar);
                return;
            }

            // The delegate is recovered from the AsyncResult because EndInvoke must be called on
            // the same delegate that began the call; it returns the proc's bool.
            Func<ProgramListViewModel, CommonSearchCondition, bool> searchFunc =
                (Func<ProgramListViewModel, CommonSearchCondition, bool>)((System.Runtime.Remoting.Messaging.AsyncResult)ar).AsyncDelegate;

            bool ret = searchFunc.EndInvoke(ar);
            // Only a failed search changes the status here, back to Idle and its message; a
            // successful one shows through the ProgramMetadatas notification.
            if (!ret)
            {
                UpdateSearchResultListVisibility(SearchListState.Idle);
            }
        }
        #endregion

        #region 検索結果表示の制御

        /// <summary>
        /// Shows the text for the state and records it; this is the only place m_searchListState
        /// changes after construction. In Result, 0 hits gives MSG10_05 and 5 hits an empty string,
        /// so only the list shows.
        /// </summary>
        private void UpdateSearchResultListVisibility(SearchListState state)
        {
            ProgramListViewModel viewModel = this.DataContext as ProgramListViewModel;
            string text = string.Empty;
            if (state == SearchListState.Search)
            {
                text = DialogManager.MSG09_14;
            }
            else if (state == SearchListState.Result)
            {
                if (viewModel.SearchProgramListViewModel.SearchResultCount == 0)
                {
                    text = DialogManager.MSG10_05;
                }
            }
            else if (state == SearchListState.Clear)
            {
                text = DialogManager.MSG09_14;
            }
            else //SearchListState.Idle      
            {
                text = DialogManager.MSG10_04;
            }

            this.tbRecordList.Text = text;
            m_searchListState = state;
        }
        #endregion

        #region Temporarily Private Event Handlers

        /// <summary>
        /// サーチ結果のListBoxItemのGotFocusEventを処理
        /// </summary>
        /// <param name="sender">イベントソース。</param>
        /// <param name="e">イベント引数。</param>
        private void ListBoxItem_GotFocus(object sender, RoutedEventArgs e)
        {
            // GotFocus and LostFocus both go through OnFocusEvent, which marks the event handled
            // whenever the sender is a ListBoxItem.
            e.Handled = this.OnFocusEvent(sender, true);
        }

        /// <summary>
        /// サーチ結果のListBoxItemのLostFocusEventを処理
        /// </summary>
        /// <param name="sender">イベントソース。</param>
        /// <param name="e">イベント引数</param>
        private void ListBoxItem_LostFocus(object sender, RoutedEventArgs e)
        {
            e.Handled = this.OnFocusEvent(sender, false);
        }

        /// <summary>
        /// フォーカスイベントの登録
        /// </summary>
        /// <param name="sender">イベントソース</param>
        /// <param name="isFocused">Focusイベントの判定</param>
        /// <returns>ハンドラのHandled判定用デリゲートを結果で返す</returns>
        private bool OnFocusEvent(object sender, bool isFocused)
        {
            ListBoxItem item = sender as ListBoxItem;
            if (item == null)
            {
                return false;
            }

            // Only gaining focus updates the remembered item, so it survives focus moving on to a
            // button or menu.
            if (isFocused)
            {
                m_previousFocusedContentMetadata = item.Content as ContentMetadata;
            }
            return true;
        }

        /// <summary>
        /// より前のアイテムにフォーカスを移動する。
        /// </summary>
        private void FocusPreviousItem()
        {
            ContentMetadata metadata = null;
            ContentMetadata preData = GetFocusedContentBeforeReboot();
            // A focused item saved before a reboot takes precedence and replaces the in-memory
            // one.
            if (preData != null)
            {
                m_previousFocusedContentMetadata = preData;
            }
            preData = m_previousFocusedContentMetadata;
            if (preData != null)
            {
                // Items match on EventId and BroadcastingType, not on reference, so an equal
                // program in a newly bound list is found even as a different object; the first
                // match wins. Cast requires every list item to be a ContentMetadata.
                metadata = lbRecordList.Items.Cast<ContentMetadata>()
                    .Select(data => new { data, broadcast = preData.BroadcastingType })
                    .Select(a => new { eventId = preData.EventId, item = a })
                    .Where(a => (a.item.data.EventId == a.eventId && a.item.data.BroadcastingType == a.item.broadcast))
                    .Select(a => a.item.data)
                    .FirstOrDefault();
            }

            // Without a match, focus goes to the first item in the current sort order.
            if (metadata != null)
            {
                this.FocusItem(metadata);
            }
            else
            {
                FocusFirstItem();
            }
        }

        /// <summary>
        /// 先頭のアイテムにフォーカスを移動する。
        /// </summary>
        private void FocusFirstItem()
        {
            if (lbRecordList.HasItems)
            {
                FocusItem(lbRecordList.Items[0] as ContentMetadata);
            }
        }

        /// <summary>
        /// 指定のアイテムにフォーカスを移動する。
        /// </summary>
        /// <param name="contentMetadata">フォーカスを移動するアイテム。</param>
        private void FocusItem(ContentMetadata contentMetadata)
        {
            // Callers pass a non-null item; null throws.
            if (contentMetadata == null)
            {
                throw new ArgumentNullException("contentMetadata");
            }

            // Scrolling first lets a virtualized item get a container. If the container is still
            // missing or refuses focus, focusing is tried once more at Loaded priority, after
            // layout has produced containers; that retry looks the container up again and does
            // nothing if it is still absent.
            this.lbRecordList.ScrollIntoView(contentMetadata);
            this.lbRecordList.SelectedItem = contentMetadata;

            ItemContainerGenerator generator = this.lbRecordList.ItemContainerGenerator;
            ListBoxItem listBoxItem = generator.ContainerFromItem(contentMetadata) as ListBoxItem;
            if (listBoxItem == null || !listBoxItem.Focus())
            {
                this.Dispatcher.BeginInvoke(
                    new Action<ContentMetadata>(contentMetadata_ =>
                    {
                        var container = generator.ContainerFromItem(contentMetadata_) as ListBoxItem;
                        if (container != null)
                        {
                            container.Focus();
                        }
                        return;
                    }),
                    DispatcherPriority.Loaded,
                    contentMetadata);
            }
        }

        /// <summary>
        /// ショートカットキーを登録する。
        /// </summary>
        /// <param name="sender">イベントソース。</param>
        /// <param name="e">イベント引数。</param>
        private void ctlProgramSearchUserControl_Initialized(object sender, EventArgs e)
        {
            // Remote-control and keyboard commands arrive as routed events and are mapped to the
            // same handlers the buttons and menus use; each handler decides whether to mark the
            // event handled.
            this.AddHandler(STVCommand.RecordCommandInput,
                (RoutedEventHandler)((sdr, args) =>
                {
                    this.btnReserve_Click(sdr, args);
                })
            );
            this.AddHandler(STVCommand.ChannelUpCommandInput,
                (RoutedEventHandler)((sdr, args) =>
                {
                    this.btnPrevPage_Click(sdr, args);
                })
            );
            this.AddHandler(STVCommand.ChannelDownCommandInput,
                (RoutedEventHandler)((sdr, args) =>
                {
                    this.btnNextPage_Click(sdr, args);
                })
            );
            this.AddHandler(STVCommand.BlueCommandInput,
                (RoutedEventHandler)((sdr, args) =>
                {
                    // Blue toggles the sort drop-down, Red the filter drop-down, and both menu
                    // commands the options menu; Yellow and both channel-info commands show
                    // details.
                    this.ChangeSortOpenSate(args);
                })
            );
            this.AddHandler(STVCommand.RedCommandInput,
                (RoutedEventHandler)((sdr, args) =>
                {
                    this.ChangeSearchConditionOpenSate(args);
                })
            );
            this.AddHandler(STVCommand.YellowCommandInput,
                (RoutedEventHandler)((sdr, args) =>
                {
                    this.ShowDetail(sdr, args);
                })
            );
            this.AddHandler(STVCommand.MenuCommandInput,
                (RoutedEventHandler)((sdr, args) =>
                {
                    this.ChangeMenuOpenSate(args);
                })
            );
            this.AddHandler(STVCommand.KbdMenuCommandInput,
                (RoutedEventHandler)((sdr, args) =>
                {
                    this.ChangeMenuOpenSate(args);
                })
            );
            this.AddHandler(STVCommand.BackCommandInput,
                (RoutedEventHandler)((sdr, args) =>
                {
                    this.Back(sdr, args);
                }));
            this.AddHandler(STVCommand.SwitchViewerCommandInput,
                (RoutedEventHandler)((sdr, args) =>
                {
                    this.mitmViewer_Click(sdr, args);
                }));
            this.AddHandler(STVCommand.ChannelInfoCommandInput,
                (RoutedEventHandler)((sdr, args) =>
                {
                    this.ShowDetail(sdr, args);
                }));
            this.AddHandler(STVCommand.KbdChannelInfoCommandInput,
                (RoutedEventHandler)((sdr, args) =>
                {
                    this.ShowDetail(sdr, args);
                }));
            this.AddHandler(STVCommand.GreenCommandInput,
                (RoutedEventHandler)((sdr, args) =>
                {
                    // Green clears the filter and Stop opens the detail-search window.
                    this.ShowAllProgramList(sdr, args);
                }));
            this.AddHandler(STVCommand.StopCommandInput,
                (RoutedEventHandler)((sdr, args) =>
                {
                    this.ShowDetaiSearchWindow(sdr, args);
                }));
            //おまかせ登録削除ボタンのハンドラ
            this.AddHandler(STVCommand.FastForwardCommandInput,
                (RoutedEventHandler)((sdr, args) =>
                {
                    // FastForward reaches btnAutoReserve_Click even while the button is hidden;
                    // Neutral mode makes it return at once.
                    this.btnAutoReserve_Click(sdr, args);
                }));

            // Initial status text, the same one Idle shows, until the first search.
            this.tbRecordList.Text = DialogManager.MSG10_04;
        }

        /// <summary>
        /// 戻るボタン押下により開いているドロップダウン・メニューを閉じる。
        /// </summary>
        /// <param name="sender">イベントソース。</param>
        /// <param name="e">イベント引数。</param>
        private void Back(object sender, RoutedEventArgs e)
        {
            // One press closes only one element, checked in this order: sort drop-down, filter
            // drop-down, menu; when none is open, the event stays unhandled.
            if (this.cbSort.IsDropDownOpen)
            {
                this.ChangeSortOpenSate(e);
            }
            else if (this.cbSearchCondition.IsDropDownOpen)
            {
                this.ChangeSearchConditionOpenSate(e);
            }
            else if (mitmRoot.IsSubmenuOpen)
            {
                this.ChangeMenuOpenSate(e);
            }
        }

        /// <summary>
        /// ソート条件ComboBoxを開閉する。
        /// </summary>
        /// <param name="e">イベント引数。</param>
        private void ChangeSortOpenSate(RoutedEventArgs e)
        {
            // Each toggle also moves focus to the control so remote navigation works inside it,
            // and marks the event handled.
            this.cbSort.IsDropDownOpen = !this.cbSort.IsDropDownOpen;
            this.cbSort.Focus();
            e.Handled = true;
        }

        /// <summary>
        /// 絞込み条件ComboBoxを開閉する。
        /// </summary>
        /// <param name="e">イベント引数。</param>
        private void ChangeSearchConditionOpenSate(RoutedEventArgs e)
        {
            this.cbSearchCondition.IsDropDownOpen = !this.cbSearchCondition.IsDropDownOpen;
            this.cbSearchCondition.Focus();
            e.Handled = true;
        }

        /// <summary>
        /// オプションメニューを開閉する。
        /// </summary>
        /// <param name="e">イベント引数。</param>
        private void ChangeMenuOpenSate(RoutedEventArgs e)
        {
            this.mitmRoot.IsSubmenuOpen = !this.mitmRoot.IsSubmenuOpen;
            this.mitmRoot.Focus();
            e.Handled = true;
        }

        /// <summary>
        /// 詳細検索画面を開く。
        /// </summary>
        /// <param name="sender">イベントソース。</param>
        /// <param name="e">イベント引数。</param>
        private void ShowDetaiSearchWindow(object sender, RoutedEventArgs e)
        {
            btnDetailSearch_Click(sender, e);
            e.Handled = true;
        }

        //詳細検索の検索条件設定画面をひらく
        private void ShowSetDetailSearchConditionWindow()
        {
            // SetSearchConditions runs on the view model before the window is shown; the window
            // manager singleton receives the last detail-search condition and key.
            SearchProgramListViewModel searchProgramListViewModel = (this.DataContext as ProgramListViewModel).SearchProgramListViewModel;
            searchProgramListViewModel.SetSearchConditions();
            Ixtevik.DTV_X.View.SearchConditionWindow.SearchConditionWindowManager.GetInstance().ShowProgramSearchWindow(searchProgramListViewModel, this, m_lastestDetailSearchCondition, m_lastestSearchKey);

            //前回の検索キーを初期化
            if (m_lastestSearchKey == CommonSearchCondition.NotSelectedKey)
            {
                // NotSelectedKey is passed once and then cleared; any other key stays for later
                // openings until a non-preset search resets it.
                m_lastestSearchKey = null;
            }
        }

        private void MainWindowViewModel_AppRebooted(object sender, EventArgs args)
        {
            ProgramListViewModel viewModel = this.DataContext as ProgramListViewModel;
            if (viewModel == null)
            {
                return;
            }
            // Saves the focused item, the sort index and the filter index to the view model; the
            // item is skipped when none has been focused. Indexes are stored as they are, -1
            // included, and the restore code ignores -1 or out-of-range values.
            ContentMetadata metadata = m_previousFocusedContentMetadata;
            if (metadata != null)
            {
                viewModel.SetFocusedContentMetadataBeforeReboot(metadata);
            }
            viewModel.SetSelectedSortItemBeforeReboot(this.cbSort.SelectedIndex);
            viewModel.SetSelectedSearchConditionBeforeReboot(this.cbSearchCondition.SelectedIndex);
        }

        private ContentMetadata GetFocusedContentBeforeReboot()
        {
            // These three readers return null or -1 when DataContext is not a
            // ProgramListViewModel, which callers read as nothing to restore.
            ProgramListViewModel viewModel = this.DataContext as ProgramListViewModel;
            if (viewModel == null)
            {
                AppTrace.Warn("DataContext is not SearchProgramListViewModel", "[V:ContentsList]");
                return null;
            }

            return viewModel.GetFocusedContentMetadataBeforeReboot();
        }

        private int GetSelectedSortItemBeforeReboot()
        {
            ProgramListViewModel viewModel = this.DataContext as ProgramListViewModel;
            if (viewModel == null)
            {
                AppTrace.Warn("DataContext is not ProgramListViewModel", "[V:ContentsList]");
                return -1;
            }

            return viewModel.GetSelectedSortItemBeforeReboot();
        }

        private int GetSelectedSearchConditionBeforeReboot()
        {
            ProgramListViewModel viewModel = this.DataContext as ProgramListViewModel;
            if (viewModel == null)
            {
                AppTrace.Warn("DataContext is not ProgramListViewModel", "[V:ContentsList]");
                return -1;
            }

            return viewModel.GetSelectedSearchConditionBeforeReboot();
        }

        #endregion

        #endregion Event Handlers

        #region Methods
        /// <summary>
        /// 指定の条件検索を実施する。
        /// </summary>
        /// <param name="condition"></param>
        public void GetDetailSearchResult(CommonSearchCondition condition, string registKey)
        {
            // When registKey equals a filter entry's content, that entry is selected instead of
            // searching directly: the selection change then searches through
            // HandleSearchConditionChanged, and the key is kept for the next opening of the
            // condition window. Otherwise the given condition is searched as a non-preset search.
            if (registKey != null)
            {
                if (this.cbSearchCondition != null)
                {
                    ComboBoxItem targetItem = null;

                    for (int i = 0; i < (this.cbSearchCondition.Items.Count - 1); i++)
                    {
                        ComboBoxItem item = (ComboBoxItem)(this.cbSearchCondition.Items[i]);
                        if (registKey.Equals(item.Content))
                        {
                            targetItem = item;
                            break;
                        }
                    }

                    if (targetItem != null)
                    {
                        int searchIndex = this.cbSearchCondition.Items.IndexOf(targetItem);

                        if (searchIndex != -1)
                        {
                            this.m_lastestSearchKey = registKey;
                            this.cbSearchCondition.SelectedIndex = searchIndex;
                            return;
                        }
                    }
                }
            }
            this.GetSearchResult(condition, false);
        }

        public void GetSearchResult(CommonSearchCondition condition, bool isPreset)
        {
            // クリアボタン表示判定
            if (condition == null)
            {
                // A null condition means all programs, so the clear button is hidden;
                // IsEnableAutoRsvUI picks which of the two clear buttons applies.
                if ((this.DataContext as ProgramListViewModel).IsEnableAutoRsvUI)
                {
                    // クリアボタンを非表示にする。
                    this.btnClear_isAutoReservationEnable.Visibility = Visibility.Hidden;
                }
                else
                {
                    // クリアボタンを非表示にする。
                    this.btnClear.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                // エラーメッセージ表示状態に遷移
                UpdateSearchResultListVisibility(SearchListState.Clear);

                if ((this.DataContext as ProgramListViewModel).IsEnableAutoRsvUI)
                {
                    this.btnClear_isAutoReservationEnable.Visibility = Visibility.Visible;
                }
                else
                {
                    this.btnClear.Visibility = Visibility.Visible;
                }

                // 全件検索、基本検索、プリセット未選択検索
                GetSearchResult(null);
            }

            // 検索条件を記録する
            if (!isPreset)
            {
                if (m_lastestDetailSearchCondition == null)
                {
                    m_lastestDetailSearchCondition = new CommonSearchCondition();
                }

                // A non-preset search becomes the condition the detail-search window opens with
                // next time.
                m_lastestDetailSearchCondition = condition;

                //詳細検索同士を連続して検索している間に、プリセットの選択状態になってしまうことを防止するためにリセット
                m_lastestSearchKey = null;

                // 「詳細検索」を絞込み条件のリストから探して表示を切り替える。
                if (this.cbSearchCondition != null)
                {
                    // Selects the detail-search entry, found by its fixed display text, so the
                    // combo box shows where the results came from; with a non-null condition that
                    // selection is dropped by the blocked SelectionChanged handler.
                    int index = 0;
                    bool searchFlag = false;
                    foreach (ComboBoxItem item in cbSearchCondition.Items)
                    {
                        // 「詳細検索/おまかせ予約」
                        if (item.Content.Equals("詳細検索/おまかせ予約"))
                        {
                            searchFlag = true;
                            break;
                        }
                        index++;
                    }
                    if (searchFlag)
                    {
                        cbSearchCondition.SelectedIndex = index;
                    }
                }
                // Every non-preset search hides the auto-reservation button and resets its mode.
                NeutralAutoRsvState();
            }

            // 検索要求発行開始
            GetSearchResult(condition);
        }
        #endregion

        #region IViewPanel Members

        /// <summary>
        /// このパネルにトランジションメディエータを設定する。
        /// </summary>
        /// <param name="mediator">登録するトランジションメディエータ。</param>
        public void SetMediator(ITransitionMediator mediator)
        {
            // If this is not set before Loaded runs, the Loaded handler finds no controller and
            // opens the detail-search window.
            m_mediator = mediator;
        }

        /// <summary>
        /// このパネルを表示する。
        /// </summary>
        public void Show()
        {
            this.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// このパネルを非表示にする。
        /// </summary>
        public void Hide()
        {
            // Collapsed rather than Hidden, so the hidden panel takes no layout space.
            this.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// ビデオスクリーンを追加する。
        /// </summary>
        /// <param name="host">追加するビデオスクリーンのホスト。</param>
        public void AddVideoScreen(WindowsFormsHost host)
        {
            // ビデオ画面の場合(ビデオ画面の場合は表示する必要がある)
            VideoScreenView videoScreen = host.Child as VideoScreenView;
            // The picture-in-picture grid is shown only for a VideoScreenView child; any other
            // host is still added but the grid stays hidden.
            if (videoScreen != null)
            {
                // PinP を表示する
                this.grdPinP.Visibility = Visibility.Visible;
            }
            else
            {
                // PinP を非表示
                this.grdPinP.Visibility = Visibility.Hidden;
            }

            this.grdPinP.Children.Add(host);

            // NaN width and height mean automatic size in WPF, so the host is sized by the grid.
            host.Width = double.NaN;
            host.Height = double.NaN;
        }

        /// <summary>
        /// ビデオスクリーンを削除する。
        /// </summary>
        /// <returns>削除するビデオスクリーンのホスト。</returns>
        public WindowsFormsHost RemoveVideoScreen()
        {
            WindowsFormsHost host = null;
            // With several hosts present, the last one found is removed and returned; with none,
            // null is returned. The grid is hidden in both cases.
            foreach (UIElement element in this.grdPinP.Children)
            {
                if (element is WindowsFormsHost)
                {
                    host = element as WindowsFormsHost;
                }
            }

            if (host != null)
            {
                this.grdPinP.Children.Remove(host);
            }

            // PinP を非表示
            this.grdPinP.Visibility = Visibility.Hidden;

            return host;
        }

        /// <summary>
        /// ビデオサイズ変更イベント
        /// </summary>
        public event SizeChangedEventHandler VideoSizeChanged
        {
            add
            {
                // Subscriptions go to the first WindowsFormsHost found in the visual tree at the
                // time of the call; with no host the handler is dropped, and a host added later
                // gets none of the earlier handlers.
                WindowsFormsHost host = App.FindVisualChild<WindowsFormsHost>(this);
                if (host != null)
                {
                    host.SizeChanged += value;
                }
            }
            remove
            {
                WindowsFormsHost host = App.FindVisualChild<WindowsFormsHost>(this);
                if (host != null)
                {
                    host.SizeChanged -= value;
                }
            }
        }
        #endregion

        /// <summary>
        /// 詳細ボタンの押下処理を呼ぶ。
        /// </summary>
        /// <param name="sender">イベントソース。</param>
        /// <param name="e">イベント引数</param>
        private void ShowDetail(object sender, RoutedEventArgs e)
        {
            // Details open only when a list item is selected; the event is marked handled either
            // way.
            if (-1 != lbRecordList.SelectedIndex)
            {
                this.btnDetail_Click(sender, e);
            }
            e.Handled = true;
        }

        /// <summary>
        /// クリアボタンの処理を実施される。
        /// </summary>
        /// <param name="sender">イベントソース。</param>
        /// <param name="e">イベント引数</param>
        private void ShowAllProgramList(object sender, RoutedEventArgs e)
        {
            // Acts only while the clear button of the current layout is visible, which is after a
            // search with a non-null condition; clickClear then selects index 0, which searches
            // all programs.
            if ((this.DataContext as ProgramListViewModel).IsEnableAutoRsvUI)
            {
                if (this.btnClear_isAutoReservationEnable.IsVisible)
                {
                    this.clickClear(sender, e);
                }
            }
            else
            {
                if (this.btnClear.IsVisible)
                {
                    this.clickClear(sender, e);
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// 詳細検索押下イベント。
        /// </summary>
        /// <param name="sender">イベントソース。</param>
        /// <param name="e">イベント引数。</param>
        private void btnDetailSearch_Click(object sender, RoutedEventArgs e)
        {
            // 詳細検索条件取得画面を表示
            ShowSetDetailSearchConditionWindow();
        }
    }
}
