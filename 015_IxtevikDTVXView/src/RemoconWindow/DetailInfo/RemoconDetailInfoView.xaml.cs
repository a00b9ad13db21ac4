/*
 * Program detail panel of the remote-control window. Its content comes from a
 * DetailInfoWindowViewModel set through Initialize, and the Create methods pass requests on to it.
 * As an IViewPanel it is shown and hidden by changing its visibility. It can take a
 * WindowsFormsHost video screen into its picture-in-picture grid, adding it at once if the panel
 * is loaded or later in its Loaded handler. The Back, Clear and switch-viewer commands are passed
 * to the main RemoconWindow together with the mediator set by SetMediator.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using Ixtevik.DTV_X.View.RemoconKeyboard;
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.DTV_X.View.RemoconWindow.DetailInfo
{
    /// <summary>
    /// 番組詳細パネル (視聴中・録画・予約・番組表の番組)
    /// </summary>
    public partial class RemoconDetailInfoView : UserControl, IViewPanel
    {
        /// <summary>
        /// Set by SetMediator and handed to the main window whenever this panel is left.
        /// </summary>
        private ITransitionMediator m_mediator;
        /// <summary>
        /// Video host kept from AddVideoScreen until RemoveVideoScreen, even before it has been
        /// placed in the grid.
        /// </summary>
        private WindowsFormsHost m_videoScreenForm;

        public RemoconDetailInfoView()
        {
            this.InitializeComponent();
            // Back and Clear both lead to btnBack_Click and return through the main window.
            AddHandler(STVCommand.BackCommandInput, new RoutedEventHandler(this.btnBack_Click));
            AddHandler(STVCommand.ClearCommandInput, new RoutedEventHandler(this.btnBack_Click));
            AddHandler(STVCommand.SwitchViewerCommandInput, new RoutedEventHandler(this.RemoconSwitchViewer));
        }

        /// <summary>
        /// Null until Initialize sets a DetailInfoWindowViewModel as DataContext, so Initialize
        /// must run before any Create method.
        /// </summary>
        private DetailInfoWindowViewModel ViewModel { get { return DataContext as DetailInfoWindowViewModel; } }

        /// <summary>
        /// 表示するビューモデルを関連付ける
        /// </summary>
        public void Initialize(DetailInfoWindowViewModel viewModel)
        {
            this.DataContext = viewModel;
        }

        public void CreateDetailViewingInfo(bool isPlaying)
        {
            this.ViewModel.CreateDetailViewingInfo(isPlaying);
        }

        public void CreateDetailRecordInfo(uint contentId)
        {
            this.ViewModel.CreateDetailRecordInfo(contentId);
        }

        public void CreateDetailInfoReserve(uint reservationId)
        {
            this.ViewModel.CreateDetailInfoReserve(reservationId);
        }

        public void CreateDetailInfoEPG(ContentMetadata program)
        {
            this.ViewModel.CreateDetailInfoEPG(program);
        }

        #region IViewPanel
        public void SetMediator(ITransitionMediator mediator)
        {
            m_mediator = mediator;
        }

        public void Show()
        {
            this.Visibility = Visibility.Visible;
        }

        public void Hide()
        {
            this.Visibility = Visibility.Collapsed;
        }

        public void AddVideoScreen(WindowsFormsHost host)
        {
            if (host == null)
            {
                return;
            }
            // The picture-in-picture area is shown only when the host carries a VideoScreenView.
            grdPinP.Visibility = host.Child is VideoScreenView ? Visibility.Visible : Visibility.Hidden;
            m_videoScreenForm = host;
            // 読み込み前は Loaded で取り付ける
            if (IsLoaded)
            {
                grdPinP.Children.Add(host);
            }
            // In WPF a NaN size means Auto, so the host takes its size from the layout of the
            // grid.
            host.Width = Double.NaN;
            host.Height = Double.NaN;
        }

        /// <summary>
        /// Returns the host it was holding, or null when none was added, and hides the
        /// picture-in-picture area in both cases.
        /// </summary>
        public WindowsFormsHost RemoveVideoScreen()
        {
            if (m_videoScreenForm != null)
            {
                grdPinP.Children.Remove(m_videoScreenForm);
            }
            WindowsFormsHost host = m_videoScreenForm;
            m_videoScreenForm = null;
            grdPinP.Visibility = Visibility.Hidden;
            return host;
        }

        public event SizeChangedEventHandler VideoSizeChanged
        {
            add
            {
                // Subscribes to the first WindowsFormsHost found in the visual tree at the moment
                // of subscribing. If none is there, the handler is not attached anywhere.
                WindowsFormsHost forms = App.FindVisualChild<WindowsFormsHost>(this);
                if (forms != null) forms.SizeChanged += value;
            }
            remove
            {
                WindowsFormsHost forms = App.FindVisualChild<WindowsFormsHost>(this);
                if (forms != null) forms.SizeChanged -= value;
            }
        }
        #endregion

        private void RemoconDetailInfoView_Loaded(object sender, RoutedEventArgs e)
        {
            // Adds a host that arrived before the panel loaded; the Contains check keeps it from
            // being added twice.
            if (m_videoScreenForm != null && !grdPinP.Children.Contains(m_videoScreenForm))
            {
                grdPinP.Children.Add(m_videoScreenForm);
            }
            // Gives keyboard focus to the detail scroll view once the panel has loaded.
            svDetail.Focus();
            Keyboard.Focus(svDetail);
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            RemoconWindow window = Application.Current.MainWindow as RemoconWindow;
            // The main window handles the return to the previous panel using this panel's
            // mediator.
            window.SetVideoSizeZeroAndBack(m_mediator);
            e.Handled = true;
        }

        private void RemoconSwitchViewer(object sender, RoutedEventArgs e)
        {
            RemoconWindow window = Application.Current.MainWindow as RemoconWindow;
            // Asks the main window to move from this panel to the MainViewer panel with the same
            // mediator.
            window.SetVideoSizeZeroAndTransit(m_mediator, this, PanelType.MainViewer, null);
            e.Handled = true;
        }
    }
}
