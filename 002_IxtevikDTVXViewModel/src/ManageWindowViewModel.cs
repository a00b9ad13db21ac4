/*
 * Drives a browser window that shows one of three management pages. The mode picks the window
 * title and the URL to load, both taken from resources. The constructor starts on the
 * recorded-content list, which matches the initial mode, and fixes a minimum window size of 1000
 * by 550.
 */
using System.Windows;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// ManageWindowのViewModelです。
    /// </summary>
    public class ManageWindowViewModel : BrowserWindowViewModelBase
    {
        public ManageWindowViewModel(int port) : base(port)
        {
            WindowTitle = Properties.Resources.ContentListWindowTitle;
            LoadUrl = Properties.Resources.ContentListUrl;
            // 最小サイズは実験的に決める、かつ指定されているサイズにとらわれなく、BrowserWindow.xamlでは指定できない
            WindowMinWidth = 1000;
            WindowMinHeight = 550;
        }

        /// <summary>ウィンドウモード /// </summary>
        internal ManageWindowMode WindowMode
        {
            get
            {
                return mode_;
            }
            set
            {
                // An unchanged mode returns early, with no reload and no notification. Because
                // mode_ starts as RecordContentList, setting that mode first does nothing.
                if (mode_ == value)
                {
                    return;
                }
                mode_ = value;
                WindowModeChanged();
            }
        }

        /// <summary>ウィンドウモード /// </summary>
        private ManageWindowMode mode_ = ManageWindowMode.RecordContentList;

        /// <summary>ウィンドウモード変更時の処理 /// </summary>
        private void WindowModeChanged()
        {
            // Each known mode sets title and URL together. An unknown mode returns before the
            // notification and leaves both unchanged.
            switch (mode_)
            {
                case ManageWindowMode.RecordContentList:
                    WindowTitle = Properties.Resources.ContentListWindowTitle;
                    LoadUrl = Properties.Resources.ContentListUrl;
                    break;

                case ManageWindowMode.ReservationList:
                    WindowTitle = Properties.Resources.ReservationListWindowTitle;
                    LoadUrl = Properties.Resources.ReservationListUrl;
                    break;

                case ManageWindowMode.SearchResultList:
                    WindowTitle = Properties.Resources.SearchResultListWindowTitle;
                    LoadUrl = Properties.Resources.SearchResultListUrl;
                    break;

                default:
                    return;
            }
            // Only WindowTitle is announced here; this method raises nothing for LoadUrl.
            OnPropertyChanged("WindowTitle");
        }
    }
}
