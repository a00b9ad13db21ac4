/*
 * Takes a name for the search condition entered in a condition window and registers it through the
 * search view model. An empty name or the not-selected key is rejected, and an existing name needs
 * the user's consent to overwrite. A failed registration shows a message and leaves the window
 * open. After success, an auto reservation using the name is updated for programme search, the
 * owning condition window is told the name so it can select it, and the window closes.
 */
using System.Windows;

namespace Ixtevik.DTV_X.View.SearchConditionWindow
{
    using Ixtevik.DTV_X.Model;
    using Ixtevik.DTV_X.View.Dialog;
    using Ixtevik.DTV_X.ViewModel;

    /// <summary>
    /// 検索条件の登録名を入力して、条件ウインドウの検索条件を登録するウインドウ
    /// 同じ登録名があれば上書きを確認し、登録後は条件ウインドウでその登録名を選ぶ。
    /// </summary>
    public partial class RegistSearchConditionKeyWindow : Window
    {
        private readonly SearchCommonViewModel m_viewModel;
        private readonly BaseSearchConditionWindow m_conditionWindow;
        private readonly CommonSearchCondition m_searchCondition;

        /// <param name="viewModel">検索のビューモデル (番組検索、録画一覧検索)</param>
        /// <param name="conditionWindow">登録する条件を入力した条件ウインドウ</param>
        /// <param name="searchCondition">登録する検索条件</param>
        public RegistSearchConditionKeyWindow(SearchCommonViewModel viewModel, BaseSearchConditionWindow conditionWindow, CommonSearchCondition searchCondition)
        {
            m_viewModel = viewModel;
            m_conditionWindow = conditionWindow;
            m_searchCondition = searchCondition;

            InitializeComponent();

            // Owning the dialog to the condition window keeps it in front of that window, and the
            // title is copied from it.
            this.Owner = conditionWindow;
            this.Title = conditionWindow.Title;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtSearchKey.Focus();
        }

        private void btnRegist_Click(object sender, RoutedEventArgs e)
        {
            string searchKey = txtSearchKey.Text.Trim();
            // Input is trimmed first, so a name made only of spaces counts as empty.
            if (searchKey.Length == 0 || searchKey == CommonSearchCondition.NotSelectedKey)
            {
                DialogManager.GetInstance().ShowOKDialogForView(DialogManager.MSG09_04, DialogType.Yes, this);
                return;
            }

            uint index;
            // The index found is not used. Declining the overwrite prompt leaves the dialog open.
            if (m_viewModel.IsRegisteredCondition(searchKey, out index) &&
                DialogManager.GetInstance().ShowOKCancelDialogForView(this, DialogManager.MSG09_06, DialogType.YesNo, false) == false)
            {
                return;
            }

            if (!PixResult.IsSuccess(m_viewModel.RegistSearchCondition(searchKey, m_searchCondition)))
            {
                // 登録できるのは上書きを除いて最大件数まで
                DialogManager.GetInstance().ShowOKDialogForView(DialogManager.MSG09_05, DialogType.Yes, this);
                return;
            }

            // 自動予約に使っている条件を上書きした時は、その予約を新しい条件で更新する
            var programViewModel = m_viewModel as SearchProgramListViewModel;
            // Only programme search has auto reservations, so for other view models this step is
            // skipped.
            if (programViewModel != null && programViewModel.CheckIsAutoReservationRegistered(searchKey))
            {
                programViewModel.UpdateAutoReservation(searchKey);
            }

            // 作り直された登録名のリストで、登録した名前を選ぶ
            if (m_conditionWindow is ProgramSearchConditionWindow)
            {
                ((ProgramSearchConditionWindow)m_conditionWindow).AfterRegistSearchCondition(searchKey);
            }
            else if (m_conditionWindow is RecordListSearchConditionWindow)
            {
                ((RecordListSearchConditionWindow)m_conditionWindow).AfterRegistSearchCondition(searchKey);
            }

            // Every failure path above returns before this, keeping the dialog open for another
            // name.
            this.Close();
        }
    }
}
