/*
 * Code-behind for the buttons under the editor's slider. Each handler acts on the interval list
 * reached through the MainWindowViewModel in DataContext and does nothing when DataContext is not
 * one. The GOP buttons shift the start of a single target interval. Auto-chapter runs only when
 * extraction has not been done yet. Save checks the intervals and asks for confirmation, writes
 * the list, marks the recording edited and force-closes the window.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.DTV_X.View.Dialog;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.STVXEditor.View
{
    /// <summary>
    /// 区間のスライダー (combSlider) と、区間の開始の GOP 送り・戻し、オートチャプター、保存
    /// </summary>
    public partial class EditorChapterControlPanel : UserControl
    {
        private const string CATEGORY = "[Edit][Chapter]";

        public EditorChapterControlPanel()
        {
            InitializeComponent();
        }

        private MainWindowViewModel ViewModel
        {
            get { return DataContext as MainWindowViewModel; }
        }

        private IntervalsListViewModel Intervals
        {
            get
            {
                MainWindowViewModel vm = ViewModel;
                // Null when either the view model or its tab is missing, so callers test a single
                // value.
                return vm == null || vm.TabViewModel == null ? null : vm.TabViewModel.IntervalsListViewModel;
            }
        }

        /// <summary>操作の対象の区間: 注目しているマーカー、無ければ最後に選んだ区間</summary>
        private IntervalMetadata Target
        {
            get
            {
                // The interest element wins even when the list selection differs; a non-interval
                // interest counts as none, and with several selected markers the last entry of
                // SelectedItems is used.
                return InterestElementManager.Interest as IntervalMetadata
                    ?? combSlider.lbBlock.SelectedItems.OfType<IntervalMetadata>().LastOrDefault();
            }
        }

        private void MoveGop(bool isForward)
        {
            IntervalMetadata target = Target;
            if (target == null)
            {
                return;
            }
            // The result code is only traced; the user sees no message either way.
            int result = isForward ? target.GopForwardStartPosition() : target.GopBackStartPosition();
            AppTrace.Debug("MoveGop: forward=" + isForward + ", result=" + result, CATEGORY);
        }

        private void btnGopBack_Click(object sender, RoutedEventArgs e)
        {
            MoveGop(false);
        }

        private void btnGopForward_Click(object sender, RoutedEventArgs e)
        {
            MoveGop(true);
        }

        /// <summary>番組を解析して区間を作り直す (済んでいれば、そう伝える)</summary>
        private void btnAutoChapter_Click(object sender, RoutedEventArgs e)
        {
            MainWindowViewModel vm = ViewModel;
            if (vm == null)
            {
                return;
            }
            // Once extraction has been done, only a notice is shown and the analysis is not
            // restarted.
            if (vm.IsExtracted())
            {
                DialogManager.GetInstance().ShowOKDialogForView(DialogManager.MSG16_12, DialogType.Yes_Modal, true);
                return;
            }
            int result = vm.StartAutoChapter();
            AppTrace.Info("StartAutoChapter: result=" + result, CATEGORY);
        }

        /// <summary>
        /// 確かめてから区間一覧を録画に保存し、編集済みにして閉じる (再生する区間が一つも無ければ保存しない)。
        /// 閉じるときの破棄の確認は、保存したので出さない
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            MainWindowViewModel vm = ViewModel;
            IntervalsListViewModel intervals = Intervals;
            if (vm == null || intervals == null)
            {
                return;
            }
            // At least one interval must be enabled; with none enabled, or an empty list, a notice
            // is shown and nothing is written.
            if (!intervals.IntervalMetadatas.Any(interval => interval.IsIntervalEnabled))
            {
                DialogManager.GetInstance().ShowOKDialogForView(DialogManager.MSG16_10, DialogType.Yes_Modal, true);
                return;
            }
            if (!DialogManager.GetInstance().ShowOKCancelDialogForView(DialogManager.MSG16_08, DialogType.YesNo_Modal, true))
            {
                return;
            }
            int result = intervals.SaveIntervalsList();
            AppTrace.Info("SaveIntervalsList: result=" + result, CATEGORY);
            // On failure the window stays open and the editorial state is left as it was.
            if (!PixResult.IsSuccess(result))
            {
                return;
            }
            vm.TabViewModel.ContentMetadata.SetEditorialState(EditorialState.Edited);
            // 閉じるとき (ForceClose: FinishApplication(true)) に書き戻す状態も編集済みにする
            vm.SetEditingContentPreviousEditorialState(EditorialState.Edited);
            EditorWindow window = Window.GetWindow(this) as EditorWindow;
            if (window != null)
            {
                window.ForceClose();
            }
        }
    }
}
