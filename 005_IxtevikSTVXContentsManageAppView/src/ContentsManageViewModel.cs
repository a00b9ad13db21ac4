/*
 * Root ViewModel that builds the search manager, the filtered list, and the detail, write list and
 * content list ViewModels, and hands itself to the children so they can reach each other through
 * RootViewModel. Its two commands open the search window for the selected condition and run a
 * keyword-filtered search on a background task.
 */
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.MvvmToolkit.Commands;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Ixtevik.STVXContentsManageApp.ViewModel
{
    /// <summary>
    /// 録画番組管理のルート ViewModel (検索と一覧の管理、一覧、詳細、書き込みリスト)
    /// モデル (LayerManager) の SDK が起動してから作る
    /// </summary>
    public class ContentsManageViewModel : ViewModel
    {
        public ContentsManageViewModel()
        {
            // 一覧は作られるとすぐ登録済み検索条件を読み、最初の検索をするので最後に作る
            ContentsSearchManager = new Ixtevik.DTV_X.ViewModel.ContentsListViewModel(null).SearchContentsListViewModel;
            ContentsListManager = new ContentsListManager(ContentsSearchManager);
            DetailedInfoViewModel = new DetailedInfoViewModel(this);
            // The write list reads RootViewModel.ContentListViewModel only when its add command
            // runs, so creating it before the content list works.
            WriterViewModel = new WriterViewModel(this);
            ContentListViewModel = new ContentsListViewModel(this);

            ShowSearchWindowCommand = new DelegateCommand(ShowSearchWindowCommandExecute);
            KeywordSearchCommand = new DelegateCommand(KeywordSearchCommandExecute);
        }

        /// <summary>
        /// 録画番組の検索 (本体の録画一覧と同じ検索と登録済み検索条件)
        /// </summary>
        public SearchContentsListViewModel ContentsSearchManager { get; private set; }

        public ContentsListManager ContentsListManager { get; private set; }

        public DetailedInfoViewModel DetailedInfoViewModel { get; private set; }

        public WriterViewModel WriterViewModel { get; private set; }

        public ContentsListViewModel ContentListViewModel { get; private set; }

        /// <summary>
        /// 選んでいる検索条件から検索ウィンドウを開く
        /// </summary>
        public ICommand ShowSearchWindowCommand { get; private set; }

        /// <summary>
        /// 入力したキーワードで、選んでいる検索条件の結果を絞り込む
        /// </summary>
        public ICommand KeywordSearchCommand { get; private set; }

        private void ShowSearchWindowCommandExecute()
        {
            SearchItemViewModel selected = ContentListViewModel.SelectedSearchItemViewModel;
            // Assigning SearchWindowViewModel makes MainWindow close any open search window and
            // open a new one; with nothing selected, the window starts from an empty condition.
            ContentListViewModel.SearchWindowViewModel = new SearchWindowViewModel(this, selected == null ? new CommonSearchCondition() : selected.SearchCondigion);
        }

        private void KeywordSearchCommandExecute()
        {
            ContentsListViewModel list = ContentListViewModel;
            // A null edit box becomes an empty keyword, which UpdateSearchCondition treats as no
            // keyword filter.
            list.SearchKeyword = list.EditableSearchKeyword ?? string.Empty;
            SearchItemViewModel selected = list.SelectedSearchItemViewModel;
            string keyword = list.SearchKeyword;
            // The selection and the keyword are captured before Task.Run, so later UI edits don't
            // change the running search.
            Task.Run(() => ContentsListManager.UpdateSearchCondition(selected.SearchCondigion, keyword));
        }

        protected override void OnDispose(bool disposing)
        {
            base.OnDispose(disposing);
            // Disposing the write list detaches it from the writer's PropertyChanged event.
            WriterViewModel.Dispose();
        }
    }
}
