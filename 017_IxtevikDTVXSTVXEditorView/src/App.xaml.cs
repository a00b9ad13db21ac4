/*
 * Starts the chapter editor for one recording whose content ID is the first command-line argument.
 * The window hosts a WinForms surface whose native handle is given to the screen view model before
 * the view model is initialized with the layer manager's startup parameters. A missing or
 * non-numeric argument, or a failed initialization result, ends the process with exit code 1, and
 * closing the window ends it normally.
 */
using System.Windows;
using Ixtevik.DTV_X.Config;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.View;
using Ixtevik.DTV_X.View.Dialog;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.STVXEditor.View
{
    /// <summary>
    /// チャプター編集プログラムの起動・終了。引数は編集する録画のコンテンツID。
    /// 起動順: ViewModel (編集モード) に録画を渡し、DialogManager、EditorWindow (映像の画面を載せる)、
    /// ViewModel の初期化。SDK の初期化が済むと ViewModel が再生の画面を求め (ShowWindowChanged)、窓が出る
    /// </summary>
    public partial class App : Application, IAppHasName
    {
        private const string CATEGORY = "[Edit][App]";

        /// <summary>表示名</summary>
        public string AppName
        {
            get { return AppConfig.AppName; }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            AppTrace.Initialize();
            uint contentId;
            // uint.TryParse rejects negatives and non-numbers, so an argument such as "-5" or
            // "abc" exits with code 1.
            if (e.Args.Length < 1 || !uint.TryParse(e.Args[0], out contentId))
            {
                AppTrace.Error("STVXEditor: no content ID in the arguments", CATEGORY);
                Shutdown(1);
                return;
            }
            AppTrace.Info("STVXEditor start: contentId=" + contentId, CATEGORY);

            MainWindowViewModel viewModel = new MainWindowViewModel(ApplicationMode.EditApplicationMode);
            viewModel.SetContentIdForEdit(contentId);
            DialogManager.GetInstance().MainWindow = viewModel;

            EditorWindow window = new EditorWindow { DataContext = viewModel };
            MainWindow = window;
            window.Closed += (s, args) => Shutdown();
            // 映像を出す画面: 再生はタブのウィンドウに描く
            VideoScreenView videoScreen = new VideoScreenView();
            window.wfh.Child = videoScreen;
            // Reading Handle forces the control's window to be created, so the player has a real
            // handle before Initialize runs below.
            viewModel.TabViewModel.ScreenViewModel.VideoWindowHandle = videoScreen.Handle;
            window.Initialize();

            int result = viewModel.Initialize(LayerManager.GetInstance().GetInitParameterForApplication(), true);
            AppTrace.Info("MainWindowViewModel.Initialize: " + result, CATEGORY);
            if (!PixResult.IsSuccess(result))
            {
                Shutdown(1);
            }
        }
    }
}
