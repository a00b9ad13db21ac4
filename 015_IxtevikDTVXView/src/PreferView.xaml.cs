/*
 * Window around the singleton PreferViewModel. The constructor links the view model to the main
 * window's view model and subscribes to RequestClose; OnClosed unsubscribes, so the long-lived
 * view model stops calling a window that has closed. The m_isClosingByViewModel flag makes sure
 * only one close path runs. A close that the view model requests skips the cancel action, while a
 * title-bar close runs CancelButtonAction unless a channel scan is in progress.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.DTV_X.View
{
    /// <summary>
    /// 設定画面 (設定ページのメニューと、選ばれたページ、OK / キャンセル)
    /// 開いた時に全ページの設定を読み込み、ビューモデルが閉じる (RequestClose) とウィンドウを閉じる。
    /// </summary>
    public partial class PreferView : Window
    {
        /// <summary>ビューモデルの閉じる要求でウィンドウを閉じている間 true</summary>
        private bool m_isClosingByViewModel;

        public PreferView(MainWindowViewModel mainWindowViewModel)
        {
            InitializeComponent();

            PreferViewModel viewModel = PreferViewModel.GetInstance();
            viewModel.MainWindowViewModel = mainWindowViewModel;
            viewModel.RequestClose += ViewModel_RequestClose;
            // 全ページの設定を読み込んで先頭のページを表示する (OpenWorkspace は表示済みなら読み込み直さない)
            if (!viewModel.IsVisible)
            {
                viewModel.show();
            }
            this.DataContext = viewModel;
        }

        private void ViewModel_RequestClose(object sender, EventArgs e)
        {
            if (m_isClosingByViewModel)
            {
                return;
            }
            // Set before Close so that OnClosing skips CancelButtonAction for a close the view
            // model asked for.
            m_isClosingByViewModel = true;
            this.Close();
        }

        private void WorkspaceList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var viewModel = this.DataContext as PreferViewModel;
            var workspace = WorkspaceList.SelectedItem as PreferWorkspaceViewModel;
            // Returns when the selected page is already the one on screen, so the show command
            // does not run again for the same page.
            if (viewModel == null || workspace == null || workspace == viewModel.SubWorkspace)
            {
                return;
            }
            viewModel.ShowWorkspaceCommand.Execute(workspace);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (!m_isClosingByViewModel)
            {
                var viewModel = PreferViewModel.GetInstance();
                // タイトルバーから閉じるのはキャンセルと同じ (スキャン中はキャンセルと同じく閉じない)
                if (viewModel.IsChannelScanning)
                {
                    e.Cancel = true;
                    return;
                }
                // Set before CancelButtonAction so that any RequestClose it raises returns at once
                // instead of calling Close again in the middle of this closing.
                m_isClosingByViewModel = true;
                viewModel.CancelButtonAction();
            }
            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            // Needed because the view model is a singleton that outlives this window; without it,
            // every closed window would stay subscribed.
            PreferViewModel.GetInstance().RequestClose -= ViewModel_RequestClose;
            base.OnClosed(e);
        }
    }
}
