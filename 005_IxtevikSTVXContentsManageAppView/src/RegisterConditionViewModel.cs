/*
 * Panel model for saving the current search condition under a name. Register is enabled only for a
 * non-blank name; it trims the name, starts the save on a background task and closes the panel,
 * while Cancel only closes it. Closing means clearing the search window's
 * RegisterConditionViewModel.
 */
using Ixtevik.MvvmToolkit.Commands;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Ixtevik.STVXContentsManageApp.ViewModel
{
    /// <summary>
    /// 検索ウィンドウの「名前をつけて登録」パネル
    /// </summary>
    public class RegisterConditionViewModel : ViewModel
    {
        private readonly SearchWindowViewModel m_searchWindowViewModel;

        public RegisterConditionViewModel(SearchWindowViewModel searchWindowViewModel)
        {
            m_searchWindowViewModel = searchWindowViewModel;
            m_name = string.Empty;
            m_registerCommand = new DelegateCommand(RegisterCommandExecute, () => !string.IsNullOrWhiteSpace(Name));
            CancelCommand = new DelegateCommand(() => m_searchWindowViewModel.RegisterConditionViewModel = null);
        }

        private string m_name;
        /// <summary>
        /// 登録する名前
        /// </summary>
        public string Name
        {
            get { return m_name; }
            set
            {
                if (SetProperty(ref m_name, value))
                {
                    // Re-evaluates the register button after every real change; for example,
                    // typing only spaces keeps it disabled.
                    m_registerCommand.RaiseCanExecuteChanged();
                }
            }
        }

        private readonly DelegateCommand m_registerCommand;
        /// <summary>
        /// 今の検索条件をこの名前で登録してパネルを閉じる
        /// </summary>
        public ICommand RegisterCommand
        {
            get { return m_registerCommand; }
        }

        public ICommand CancelCommand { get; private set; }

        private void RegisterCommandExecute()
        {
            string name = Name.Trim();
            // The panel closes right after the task starts, without waiting for the save to
            // finish; the trimmed name is captured, so later edits don't affect it.
            Task.Run(() => m_searchWindowViewModel.RegisterSearchCondition(name));
            m_searchWindowViewModel.RegisterConditionViewModel = null;
        }
    }
}
