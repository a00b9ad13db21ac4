/*
 * Binds a Chromium browser to a BrowserWindowViewModelBase supplied as DataContext. A data-context
 * change moves the PropertyChanged subscription from the old model to the new one and copies the
 * title and minimum sizes. LoadUrl runs whenever the model, its URL or the browser's initialized
 * state changes, and it loads only when a browser exists and is initialized. The derived window
 * hands over its browser through InitializeBrowser, closing clears DataContext, and Dispose
 * releases the browser.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using CefSharp;
using CefSharp.Wpf;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.View
{
    /// <summary>
    /// ブラウザウインドウの基底クラス
    /// ビューモデル (BrowserWindowViewModelBase) の画面の URL (WebSocket サーバーのポート番号付き) を、
    /// ブラウザの初期化が済んだ時と URL が変わった時にブラウザに読み込む。
    /// </summary>
    public class BrowserWindowBase : Window, IDisposable
    {
        /// <summary>
        /// Tag passed to AppTrace with each log line from this class.
        /// </summary>
        private readonly string CATEGORY = "[V:BrowserBase]";

        /// <summary>
        /// Set only through InitializeBrowser; it is null before that, after Dispose, or when the
        /// given control is not a ChromiumWebBrowser.
        /// </summary>
        private ChromiumWebBrowser browser_;

        public BrowserWindowBase()
        {
            // Attached in the constructor, before a derived constructor sets DataContext.
            this.DataContextChanged += BrowserWindowBase_DataContextChanged;
            this.Activated += BrowserWindow_Activated;
            this.Closed += BrowserWindowBase_Closed;
        }

        #region 公開メソッド
        /// <summary>
        /// キーのウインドウメッセージをブラウザに送る
        /// </summary>
        /// <returns>ブラウザに送った場合 true</returns>
        public bool SendKeyEvent(int msg, IntPtr wParam, IntPtr lParam)
        {
            return this.SendKeyEventInternal(msg, wParam, lParam);
        }

        /// <summary>
        /// ブラウザを解放する
        /// </summary>
        public void Dispose()
        {
            // A second call does nothing further, since both steps check for null.
            this.RemoveBrowserEventHandler();
            if (this.browser_ != null)
            {
                this.browser_.Dispose();
                this.browser_ = null;
            }
        }
        #endregion

        #region 派生クラスが変える処理
        /// <summary>
        /// 画面を表示するブラウザを設定する
        /// </summary>
        protected virtual void InitializeBrowser<T>(T browser)
        {
            // The as cast leaves browser_ null for any other type, and every later member then
            // skips the browser.
            this.browser_ = browser as ChromiumWebBrowser;
            if (this.browser_ == null)
            {
                return;
            }
            this.browser_.IsBrowserInitializedChanged += browser_IsBrowserInitializedChanged;
            // Loads at once if the browser is already initialized; otherwise
            // browser_IsBrowserInitializedChanged loads it later.
            this.LoadUrl();
        }

        /// <summary>
        /// ブラウザのイベントを外す
        /// </summary>
        protected virtual void RemoveBrowserEventHandler()
        {
            if (this.browser_ != null)
            {
                this.browser_.IsBrowserInitializedChanged -= browser_IsBrowserInitializedChanged;
            }
        }

        /// <summary>
        /// ビューモデルの URL をブラウザに読み込む (ブラウザの初期化前は何もしない)
        /// </summary>
        protected virtual void LoadUrl()
        {
            // The call is queued with BeginInvoke, so a caller on another thread returns before
            // the load happens.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() => this.LoadUrl()));
                return;
            }

            var viewModel = this.DataContext as BrowserWindowViewModelBase;
            // All four conditions must hold; a skipped load runs again on the next URL change or
            // browser initialization.
            if (this.browser_ != null && this.browser_.IsBrowserInitialized && viewModel != null && viewModel.LoadUrl != null)
            {
                AppTrace.Debug("LoadUrl : " + viewModel.LoadUrl, CATEGORY);
                this.browser_.Load(viewModel.LoadUrl);
            }
        }

        /// <summary>
        /// キーのウインドウメッセージをブラウザに送る
        /// </summary>
        protected virtual bool SendKeyEventInternal(int msg, IntPtr wParam, IntPtr lParam)
        {
            if (this.browser_ == null)
            {
                return false;
            }
            try
            {
                // wParam and lParam are narrowed to int before they are passed to the host.
                this.browser_.GetBrowser().GetHost().SendKeyEvent(msg, (int)wParam.ToInt64(), (int)lParam.ToInt64());
            }
            catch (Exception ex)
            {
                AppTrace.Error("[EXCEPTION] SendKeyEvent, " + ex.ToString(), CATEGORY);
            }
            // Returns true even when the send threw, because the exception is only logged; it
            // returns false only when there is no browser.
            return true;
        }

        /// <summary>
        /// ウインドウメッセージの処理 (派生クラスがフックする。基底はどのメッセージも処理しない)
        /// </summary>
        protected virtual IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            return IntPtr.Zero;
        }

        protected virtual void BrowserWindow_Activated(object sender, EventArgs e)
        {
            if (this.browser_ != null)
            {
                // Gives the browser keyboard focus each time the window is activated.
                this.browser_.Focus();
            }
        }

        protected virtual void BrowserWindowBase_Closed(object sender, EventArgs e)
        {
            this.RemoveBrowserEventHandler();
            // Setting null fires DataContextChanged, which unsubscribes ViewModel_PropertyChanged
            // from the old model.
            this.DataContext = null;
        }
        #endregion

        #region イベント処理
        private void BrowserWindowBase_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldViewModel = e.OldValue as BrowserWindowViewModelBase;
            if (oldViewModel != null)
            {
                oldViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            }

            var newViewModel = e.NewValue as BrowserWindowViewModelBase;
            if (newViewModel != null)
            {
                newViewModel.PropertyChanged += ViewModel_PropertyChanged;
                if (newViewModel.WindowTitle != null)
                {
                    this.Title = newViewModel.WindowTitle;
                }
                // A zero or negative minimum keeps the window's own value.
                if (newViewModel.WindowMinWidth > 0)
                {
                    this.MinWidth = newViewModel.WindowMinWidth;
                }
                if (newViewModel.WindowMinHeight > 0)
                {
                    this.MinHeight = newViewModel.WindowMinHeight;
                }
                // This load is skipped while the browser is unset or not yet initialized.
                this.LoadUrl();
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // PropertyName is compared exactly; any other property is ignored.
            if (e.PropertyName == "LoadUrl")
            {
                this.LoadUrl();
            }
            else if (e.PropertyName == "WindowTitle")
            {
                // 一覧のウィンドウはモードを切り替えるとタイトルが変わる
                string title = ((BrowserWindowViewModelBase)sender).WindowTitle;
                // The title is read on the raising thread and assigned through the dispatcher, so
                // the assignment runs on the UI thread whichever thread raised the event.
                this.Dispatcher.BeginInvoke((Action)(() => this.Title = title));
            }
        }

        private void browser_IsBrowserInitializedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the change to initialized triggers a load; a change back to false is ignored.
            if ((bool)e.NewValue)
            {
                AppTrace.Debug("Browser initialized.", CATEGORY);
                this.LoadUrl();
            }
        }
        #endregion
    }
}
