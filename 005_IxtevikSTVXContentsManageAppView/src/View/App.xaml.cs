/*
 * Starts the SDK in this process, shows the main window only if initialization returns 0, and
 * shuts the app down when that window closes. On exit, the root ViewModel is disposed before the
 * SDK is uninitialized.
 */
using Ixtevik.DTV_X.Model.Utility;
using Ixtevik.MvvmToolkit;
using Ixtevik.STVXContentsManageApp.ViewModel;
using System.Windows;

namespace Ixtevik.STVXContentsManageApp
{
    /// <summary>
    /// 録画番組管理の起動: このプロセスでモデル (SDK) を起動し、メインウィンドウを出す。閉じたら終わる
    /// </summary>
    public partial class App : Application
    {
        private ContentMoveTool m_sdk;
        private ContentsManageViewModel m_viewModel;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Set before any ViewModel exists, because they post collection changes through
            // DispatcherHelper.Run.
            DispatcherHelper.UIDispatcher = Dispatcher;

            // 録画情報ツールと同じく、SDK を起動して初期化の完了を待つ
            m_sdk = new ContentMoveTool();
            if (m_sdk.Initialize() != 0)
            {
                // Exits with code 1 and no window; OnExit still runs, and its null checks cover
                // the unset ViewModel.
                Shutdown(1);
                return;
            }

            m_viewModel = new ContentsManageViewModel();
            var window = new MainWindow { DataContext = m_viewModel };
            window.Closed += (sender, args) => Shutdown();
            window.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            m_viewModel?.Dispose();
            m_sdk?.Uninitialize(true);
            base.OnExit(e);
        }
    }
}
