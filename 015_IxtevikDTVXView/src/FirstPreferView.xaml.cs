/*
 * Runs the first-time setup window over the shared FirstPreferViewModel. The view model receives
 * the main window's view model before Restore is called, and is told each time the window's
 * visibility changes. The exit button may ask for confirmation, then runs ExitButtonCommand and
 * closes the window itself. Any other close, such as one from the title bar, calls HandleClosed on
 * the view model instead.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.DTV_X.View
{
    /// <summary>
    /// Logic of FirstPreferView.xaml
    /// </summary>
    public partial class FirstPreferView : Window
    {
        private const string MSG13_14 = "初回設定をキャンセルすると、地上デジタル放送を受信できない場合や、番組を録画ができない場合があります。よろしいですか？";
        private const string MSG13_59 = "キャンセルすると、地上デジタル放送を受信できない場合や、番組を録画ができない場合があります。よろしいですか？";

        private const string ExitButtonCancelText = "キャンセル";

        /// <summary>
        /// Set just before Close in OnExitButtonClick and cleared in OnClosing after every check.
        /// Only a close started by the exit button therefore skips HandleClosed.
        /// </summary>
        private bool m_isSelfClosing;

        public FirstPreferView(MainWindowViewModel mainWindowViewModel)
        {
            InitializeComponent();

            FirstPreferViewModel viewModel = FirstPreferViewModel.GetInstance();
            viewModel.MainWindowViewModel = mainWindowViewModel; // データ取得できないので無理矢理させる（汗）
            viewModel.Restore();
            this.DataContext = viewModel;

            this.IsVisibleChanged += FirstPreferView_IsVisibleChanged;
        }

        void FirstPreferView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var vm = this.DataContext as FirstPreferViewModel;
            if (vm != null)
            {
                vm.IsVisible = (bool)e.NewValue;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (!m_isSelfClosing)
            {
                Tracer.AppTrace.Debug("初回設定画面(かんたん設定画面)が閉じられようとしている", "[V:Setting]");
                FirstPreferViewModel.GetInstance().HandleClosed();
            }
            m_isSelfClosing = false;

            base.OnClosing(e);
        }

        public void OnExitButtonClick(object sender, RoutedEventArgs e)
        {
            FirstPreferViewModel viewModel = FirstPreferViewModel.GetInstance();
            // The confirmation appears only when the button's caption equals ExitButtonCancelText.
            // With any other caption the button exits without asking.
            if ((sender as Button).Content.ToString() == ExitButtonCancelText)
            {
                if (viewModel.IsMultiBoardsMode == true)
                {
                    // Multi-board mode uses MSG13_59 and single mode uses MSG13_14. No is the
                    // default answer, and answering No returns without running the command or
                    // closing the window.
                    if (MessageBox.Show(MSG13_59, "", MessageBoxButton.YesNo, MessageBoxImage.None,
                        MessageBoxResult.No) == MessageBoxResult.No)
                    {
                        return;
                    }
                }
                else
                {
                    if (MessageBox.Show(MSG13_14, "", MessageBoxButton.YesNo, MessageBoxImage.None,
                        MessageBoxResult.No) == MessageBoxResult.No)
                    {
                        return;
                    }
                }
            }

            viewModel.ExitButtonCommand.Execute(null);

            // The flag must be set before Close, because Close raises OnClosing, and that handler
            // reads the flag.
            m_isSelfClosing = true;
            this.Close();
        }
    }
}
