/*
 * Shows competing programs in a list box filtered by the view model's ProgramListType, and keeps
 * the previewed program selected, scrolled into view and focused. The view model is created in the
 * constructor, given the main window's view model and activated on Loaded, then unsubscribed,
 * disposed and set to null on Unloaded until the next Loaded creates a new one. Left and Right
 * change ProgramListType, and its PropertyChanged notification leads to
 * UpdateCompetitiveProgramList, which swaps the filter with the selection handler detached and
 * then reselects. Enter or a double-click on an item asks the view model to select that channel.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.DTV_X.View.MenuWindow
{
    /// <summary>
    /// CompetitiveProgramListPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class CompetitiveProgramListPanel : UserControl
    {
        #region public property

        /// <summary>
        /// スケール倍率取得・設定依存プロパティ．
        /// </summary>
        public static readonly DependencyProperty ScaleMagnificationProperty
            = DependencyProperty.Register(
                  "ScaleMagnification", typeof(double), typeof(CompetitiveProgramListPanel),
                  new FrameworkPropertyMetadata(1.0, ScaleMagnificationPropertyChanged));

        /// <summary>
        /// スケール倍率取得・設定プロパティ．
        /// </summary>
        public double ScaleMagnification {
            get { return (double)GetValue(ScaleMagnificationProperty); }
            set { SetValue(ScaleMagnificationProperty, value); }
        }

        #endregion

        #region contructor
        
        /// <summary>
        /// コンストラクタ．
        /// </summary>
        public CompetitiveProgramListPanel()
        {
            InitializeComponent();
            // Assigns one instance to both DataContext and the field, so bindings and the
            // code-behind share the same view model.
            DataContext = m_viewModel = new CompetitiveProgramListViewModel();
        }
        
        #endregion

        #region private method

        
        /// <summary>
        /// 競合番組表を更新する処理．
        /// </summary>
        private void UpdateCompetitiveProgramList()
        {
            // A call from another thread is re-run on the UI thread with Invoke, which waits for
            // the update to finish before returning.
            if (CheckAccess() == false) {
                Dispatcher.Invoke(new Action(UpdateCompetitiveProgramList));
                return;
            }

            var viewModel = m_viewModel;
            if (viewModel == null) {
                throw new InvalidOperationException("CompetitiveProgramListViewModelがnullです．");
            }

            SelectionChangedEventHandler eventHandler = ListBoxSelectionChanged;
            try {
                // Detaching stops ListBoxSelectionChanged from picking its own substitute while
                // the new filter drops the old selection; SelectPreviewingProgramData chooses the
                // selection instead.
                LBCompetitivePrgList.SelectionChanged -= eventHandler;

                LBCompetitivePrgList.Items.Filter = CreateFilter(viewModel.ProgramListType);

                SelectPreviewingProgramData();
            }
            finally {
                // Reattached in finally, so the handler is restored even if filtering or selection
                // throws.
                LBCompetitivePrgList.SelectionChanged += eventHandler;
            }
        }

        /// <summary>
        /// プレビュー中の番組データを選択する処理．
        /// </summary>
        private void SelectPreviewingProgramData()
        {
            var viewModel = m_viewModel;
            if (viewModel == null) {
                throw new InvalidOperationException("CompetitiveProgramListViewModelがnullです．");
            }

            var prgData = viewModel.GetPreviewingProgramData();
            // The TR, BS and CS filters pass only head programs, so there a non-head preview is
            // replaced by its head program; the Favorite filter has no head check, so the
            // previewed item itself is kept.
            if (prgData != null && prgData.IsHead == false && viewModel.ProgramListType != ProgramListType.Favorite) {
                prgData = viewModel.GetPreviewingHeadProgramData();
            }

            // If the chosen program is null or filtered out, the first visible item is selected
            // instead.
            if (LBCompetitivePrgList.Items.Contains(prgData)) {
                LBCompetitivePrgList.SelectedItem = prgData;
            }
            else {
                LBCompetitivePrgList.SelectedIndex = 0;
                prgData = LBCompetitivePrgList.SelectedItem as CompetitiveProgramData;
            }

            // Null here when the list has no item that could be selected, so there is nothing to
            // scroll to or focus.
            if (prgData == null) {
                return;
            }
            LBCompetitivePrgList.ScrollIntoView(prgData);

            // ListBoxのアイテムが未生成または未構成の場合には，
            // 構成完了を待ってからキーボードフォーカスを設定する
            if (LBCompetitivePrgList.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated) {
                System.Windows.Input.FocusManager.SetFocusedElement(
                    LBCompetitivePrgList, LBCompetitivePrgList.ItemContainerGenerator.ContainerFromItem(prgData) as IInputElement);
            }
            else {
                // Loaded priority runs the focus call after the containers have been generated;
                // the list and item are passed as arguments rather than captured.
                LBCompetitivePrgList.Dispatcher.BeginInvoke(
                    new Action<ItemsControl, object>((element, item) => {
                        FocusManager.SetFocusedElement(
                         element, element.ItemContainerGenerator.ContainerFromItem(item) as IInputElement);
                    }),
                    DispatcherPriority.Loaded,
                    LBCompetitivePrgList, prgData);
            }

            // Moves keyboard focus to the list once the item is selected and scrolled into view.
            LBCompetitivePrgList.Focus();
        }

        /// <summary>
        /// 競合サービスを選択する処理．
        /// </summary>
        /// <param name="prgData">競合番組データ</param>
        private void SelectCompetitiveChannel(CompetitiveProgramData prgData)
        {
            // A double-click or Enter on an element whose DataContext is not
            // CompetitiveProgramData ends here with ArgumentNullException.
            if (prgData == null) {
                throw new ArgumentNullException("prgData");
            }

            var viewModel = m_viewModel;
            if (viewModel == null) {
                throw new InvalidOperationException("CompetitiveProgramListViewModelがnullです．");
            }

            viewModel.SelectCompetitiveChannel(prgData);
        }

        /// <summary>
        /// 指定した番組表種別のフィルタを生成する．
        /// </summary>
        /// <param name="prgListType"></param>
        /// <returns></returns>
        private Predicate<object> CreateFilter(ProgramListType prgListType)
        {
            var viewModel = m_viewModel;
            if (viewModel == null) {
                throw new InvalidOperationException("CompetitiveProgramListViewModelがnullです．");
            }

            switch (prgListType)
            {
                case ProgramListType.TR:
                case ProgramListType.BS:
                case ProgramListType.CS:
                    // The broadcast type is computed once when the filter is built, so a filter
                    // never follows later list-type changes; UpdateCompetitiveProgramList builds a
                    // new filter instead.
                    var broadcastType = CompetitiveProgramListViewModel.ConvertProgramListType(prgListType);
                    return obj => {
                        var item = obj as CompetitiveProgramData;
                        // Keeps only head services of the broadcast type that matches the list
                        // type.
                        return item.BroadCastingType == broadcastType && item.IsHead;
                    };

                case ProgramListType.Favorite:
                    // Favorites are shown whether or not they are head services.
                    return obj => (obj as CompetitiveProgramData).IsFavorite;

                default:
                    // A null filter shows every item of the source collection.
                    return null;
            }
        }
        #endregion

        #region event handler

        /// <summary>
        /// 競合チャンネルリストローイベントハンドラ．
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CompetitiveProgramListLoaded(object sender, RoutedEventArgs e)
        {
            // m_viewModel is null after Unloaded, so a panel shown again gets a fresh view model
            // and DataContext.
            var viewModel = m_viewModel;
            if (viewModel == null) {
                DataContext = m_viewModel = new CompetitiveProgramListViewModel();
                viewModel = m_viewModel;
            }

            // The filter is set before SelectPreviewingProgramData, so the previewed program is
            // looked up among the visible items.
            LBCompetitivePrgList.Items.Filter = CreateFilter(viewModel.ProgramListType);

            // This subscription, paired with the unsubscribe in Unloaded, lets later
            // ProgramListType changes refresh the list; the main window's view model comes from
            // the hosting window's DataContext and is null if that is of another type.
            viewModel.PropertyChanged += ViewModelPropertyChanged;
            viewModel.SetMainWindowViewModel(Window.GetWindow(this).DataContext as MainWindowViewModel);
            viewModel.Activate();

            SelectPreviewingProgramData();
        }

        /// <summary>
        /// 競合チャンネルリストアンロードイベントハンドラ．
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CompetitiveProgramListUnloaded(object sender, RoutedEventArgs e)
        {
            // Clears the filter and the binding source first, so the list no longer reads from the
            // view model that is disposed below.
            LBCompetitivePrgList.Items.Filter = null;
            DataContext = null;

            var viewModel = m_viewModel;
            if (viewModel != null) {
                // The field is cleared before disposal, so later calls to the update, selection
                // and filter methods throw InvalidOperationException until Loaded creates a new
                // view model.
                m_viewModel = null;
                viewModel.PropertyChanged -= ViewModelPropertyChanged;
                viewModel.Dispose();
            }
        }

        /// <summary>
        /// ListBoxキーアップ押下のイベントハンドラ．
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBoxKeyUp(object sender, KeyEventArgs e)
        {
            // Right gives +1 and Left gives -1; every other key, Up included, returns with the
            // event left unhandled.
            int offset = 0;
            switch (e.Key)
            {
                case Key.Right:
                    ++offset;
                    break;
                case Key.Left:
                    --offset;
                    break;
                case Key.Up:
                    return;
                default:
                    return;
            }

            // Reads the view model from the sender's DataContext rather than m_viewModel, and does
            // nothing if it is missing or of another type.
            var viewModel = (sender as FrameworkElement).DataContext as CompetitiveProgramListViewModel;
            if (viewModel == null) {
                return;
            }

            if (viewModel.IsSupportBS) {
                // Steps the list type by its numeric value; an index that is out of range is
                // wrapped as 4 - |index|, so -1 gives 3 and 4 gives 0.
                var index = (int)viewModel.ProgramListType;
                index += offset;
                if (index < 0 || (int)ProgramListType.Favorite < index) {
                    index = 4 - Math.Abs(index);
                }

                viewModel.ProgramListType = (ProgramListType)index;
            }
            else {
                // ProgramListTypeの値変更でフィルタを更新する．
                if (viewModel.ProgramListType == ProgramListType.TR) {
                    // Without BS support the keys toggle between TR and Favorite only; any current
                    // type other than TR, such as CS, also leads to TR.
                    viewModel.ProgramListType = ProgramListType.Favorite;
                }
                else {
                    viewModel.ProgramListType = ProgramListType.TR;
                }
            }

            // Marked handled only when the list type was changed.
            e.Handled = true;
        }

        /// <summary>
        /// ListBoxセレクション変更のイベントハンドラ．
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only a selection lost with no replacement is handled; this handler is detached
            // during UpdateCompetitiveProgramList, so it covers losses from other causes.
            if (0 < e.RemovedItems.Count && e.AddedItems.Count <= 0) {
                // 選択済みのフィルタされたアイテムが，フィルタに引っかからなくなった場合，
                // 代替アイテムを選択する．
                var listBox = sender as Selector;
                if (listBox.HasItems == false) {
                    return;
                }

                // The removed item's service id is looked up in the unfiltered source collection,
                // which still holds the hidden items.
                var removedId = (e.RemovedItems[0] as CompetitiveProgramData).ChannelServiceId;
                var item = listBox.Items.SourceCollection.Cast<CompetitiveProgramData>().FirstOrDefault(arg => arg.ChannelServiceId == removedId);
                if (item != null && listBox.Items.PassesFilter(item) == false) {
                    // 代替アイテムを選択する
                    var headBroadcast = item.BroadCastingType;
                    var headId = item.HeadSerrviceID;
                    // The search runs over the filtered view for the visible service whose
                    // ServiceId equals the hidden item's HeadSerrviceID with the same broadcasting
                    // type, and yields null if none is shown.
                    item = listBox.Items.Cast<CompetitiveProgramData>().FirstOrDefault(arg => arg.ServiceId == headId && arg.BroadCastingType == headBroadcast);
                }
                if (item == null) {
                    return;
                }

                // Setting SelectedItem raises this handler again, but with an added item, so the
                // outer condition stops it from recursing.
                listBox.SelectedItem = item;

                // ContainerFromItem is null while the item's container is not generated, and focus
                // is then left unchanged.
                var containerElement = listBox.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
                if (containerElement != null && containerElement.IsFocused == false) {
                    // フォーカス制御が異常になることがあるので強制的でもフォーカスを当てる
                    System.Windows.Input.FocusManager.SetFocusedElement(listBox, containerElement);
                }
            }
        }

        private void ListBoxTargetUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            // Only a transfer to ItemsSource reselects the previewed program; transfers to other
            // properties are ignored.
            if (e.Property == Selector.ItemsSourceProperty) {
                SelectPreviewingProgramData();
            }
        }

        /// <summary>
        /// ListBoxアイテムのダブルクリックのイベントハンドラ．
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBoxItemMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var element = sender as FrameworkElement;
            if (element == null) {
                throw new ArgumentException("イベントソースが無効です．", "sender");
            }

            SelectCompetitiveChannel(element.DataContext as CompetitiveProgramData);
            // Marked handled so the double-click is not processed further up the tree.
            e.Handled = true;
        }

        /// <summary>
        /// ListBoxアイテムの決定キー押下のイベントハンドラ．
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBoxItemKeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter selects the channel; other keys pass through unhandled.
            if (Key.Return != e.Key) {
                return;
            }

            var element = sender as FrameworkElement;
            if (element == null) {
                throw new ArgumentException("イベントソースが無効です．", "sender");
            }

            SelectCompetitiveChannel(element.DataContext as CompetitiveProgramData);
            e.Handled = true;
        }

        /// <summary>
        /// ViewModelプロパティ変更のイベントハンドラ．
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // ProgramListType changes, such as those made in ListBoxKeyUp, arrive here and
                // rebuild the filter and the selection.
                case "ProgramListType":
                    UpdateCompetitiveProgramList();
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region dependency proeprty

        /// <summary>
        /// スケール倍率変更依存プロパティ変更時の振る舞い．
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void ScaleMagnificationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Example: 1.5 becomes ScaleTransform(1.5, 1.5), scaling both axes equally.
            var magnification = (double)e.NewValue;
            var element = d as FrameworkElement;

            var XLTransform = new ScaleTransform(magnification, magnification);
            if (XLTransform.CanFreeze) {
                // Freezing makes the transform read-only, so each change stores a new transform
                // instead of altering the old one.
                XLTransform.Freeze();
            }
            // Replaces the resource under the key CompetitivePrgListScale on the panel, so lookups
            // of that key see the new scale.
            element.Resources["CompetitivePrgListScale"] = XLTransform;
        }
        #endregion

        #region private field

        /// <summary>
        /// Null between Unloaded and the next Loaded; the methods copy it into a local variable
        /// before checking for null.
        /// </summary>
        private CompetitiveProgramListViewModel m_viewModel;

        #endregion
    }
}
