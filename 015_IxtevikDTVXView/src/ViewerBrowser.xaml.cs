/*
 * Keeps a browser-hosting window laid over a BaseViewer owner, sized to the owner's RootGrid and
 * placed at its screen position. Assigning OwnerViewer moves the location, size and state handlers
 * from the old owner to the new one, and each of those events runs FollowOwnerViewer.
 * BrowserResize nudges the window width to make the embedded browser lay out again.
 * Browser_IdleDetected forwards idle detection to the owner's MainWindowViewModel.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.DTV_X.View.RemoconWindow;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.View
{
    /// <summary>
    /// ViewerBrowserWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewerBrowserWindow : BrowserWindowBase
    {
        /// <summary>ログカテゴリ</summary>
        private readonly string CATEGORY = "[V:Browser]";
        /// <summary>ブラウザを内包したWindow(オーナー)</summary>
        private BaseViewer owner_ = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="port"></param>
        public ViewerBrowserWindow(int port)
        {
            InitializeComponent();

            //ViewModelを作成してデータコンテキストに渡す
            DataContext = new ViewerBrowserWindowViewModel(port);

            // Called after InitializeComponent, because browser is an element defined in XAML.
            base.InitializeBrowser(browser);
        }

        /// <summary>
        /// ブラウザを内包したWindow(オーナー)
        /// </summary>
        public BaseViewer OwnerViewer
        {
            get { return this.owner_; }

            set
            {
                // Assigning the same owner again returns early, so its handlers are not attached
                // twice.
                if (this.owner_ == value)
                    return;

                if (this.owner_ != null)
                {
                    owner_.LocationChanged -= owner_LocationChanged;
                    owner_.SizeChanged -= owner_SizeChanged;
                    owner_.StateChanged -= owner_StateChanged;
                }

                this.owner_ = value;

                if (this.owner_ != null)
                {
                    // Owner and the first position sync are applied only if this window is already
                    // visible. Otherwise the position is only synced at the owner's next event.
                    if (IsVisible)
                    {
                        this.Owner = owner_;
                        this.FollowOwnerViewer();
                    }

                    owner_.LocationChanged += owner_LocationChanged;
                    owner_.SizeChanged += owner_SizeChanged;
                    owner_.StateChanged += owner_StateChanged;
                }
            }
        }

        #region 公開メソッド
        /// <summary>
        /// ブラウザ再描画
        /// </summary>
        public void BrowserResize()
        {
            if (!Dispatcher.CheckAccess())
            {
                // Calls from another thread are reposted to the UI thread, and the method returns
                // before the resize happens.
                Action a = () => { this.BrowserResize(); };
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, a);
                return;
            }
            // CEF仕様 : Browser 本体のリサイズでなく、Browser の内包 Window のresize()を呼ぶ
            Width += 1.0;
            // The net width is unchanged, but the two assignments still run the containing
            // window's resize.
            Width -= 1.0;
        }
        #endregion

        #region イベント処理
        private void owner_LocationChanged(object sender, EventArgs e)
        {
            this.FollowOwnerViewer();
        }

        private void owner_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.FollowOwnerViewer();
        }

        private void owner_StateChanged(object sender, EventArgs e)
        {
            if (owner_ == null)
                return;

            // Of the state changes, only maximizing triggers a sync here.
            if (owner_.WindowState == WindowState.Maximized)
            {
                this.FollowOwnerViewer();
            }
        }

        /// <summary>
        /// ViewerWindowの座標/サイズと同期する
        /// </summary>
        private void FollowOwnerViewer()
        {
            if (this.OwnerViewer == null)
            {
                AppTrace.Error("[ERROR] OwnerViewer is null.", CATEGORY);
                return;
            }

            if (this.OwnerViewer.RootGrid != null)
            {
                // The window takes the size of the owner's RootGrid content area, not the owner's
                // outer frame.
                this.Width = this.OwnerViewer.RootGrid.ActualWidth;
                this.Height = this.OwnerViewer.RootGrid.ActualHeight;
            }
            else
            {
                AppTrace.Error("[ERROR] OwnerViewer.RootGird is null.", CATEGORY);
                return;
            }

            // DPIスケーリング率を取得する。
            PresentationSource source = PresentationSource.FromVisual(this);
            // Before this window has a presentation source, the size has been applied but the
            // position has not.
            if (source == null || source.CompositionTarget == null)
                return;
            const int DPI = 96;
            Point p = new Point(0, 0);
            Point pOwner = this.OwnerViewer.PointToScreen(p);
            // PointToScreen returns device pixels, and this converts them to device-independent
            // units. For example, at 144 DPI M22 is 1.5, so an owner at Y=300 px gives Top =
            // 300*96/(96*1.5) = 200.
            this.Top = pOwner.Y * DPI / (DPI * source.CompositionTarget.TransformToDevice.M22);
            this.Left = pOwner.X * DPI / (DPI * source.CompositionTarget.TransformToDevice.M11);

            AppTrace.Info(string.Format("FollowOwnerViewer T:{0}, L:{1}, W:{2}, H:{3}", this.Top, this.Left, this.Width, this.Height), CATEGORY);
        }

        /// <summary>
        /// Windowの動き終了を検知
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Browser_IdleDetected(object sender, EventArgs e)
        {
            if (this.OwnerViewer != null)
            {
                // If the owner's DataContext is not a MainWindowViewModel, the notification is
                // dropped.
                MainWindowViewModel ow = this.OwnerViewer.DataContext as MainWindowViewModel;
                if (ow != null)
                {
                     ow.MainWindow_StartSizeChanging();
                }
            }
        }
        #endregion イベント処理
    }
}
