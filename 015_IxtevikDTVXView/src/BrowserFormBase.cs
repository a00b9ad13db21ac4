/*
 * Hosts a CefSharp ChromiumWebBrowser inside a WPF window and wires it to a view model bound as
 * DataContext. InitializeBrowser stores the browser, applies its settings and subscribes to its
 * events; when the browser reports that it is initialized, LoadUrl loads the view model's URL. The
 * window's message hook keeps the width steady across title-bar drags, key messages are forwarded
 * to the browser host, and the view model's reload and deny-mode events trigger a reload or a
 * taskbar flash. Handlers that can run off the UI thread re-post themselves through the
 * Dispatcher, and the browser is disposed when the window closes.
 */
using CefSharp;
using CefSharp.WinForms;
using Ixtevik.Common.Win32API;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.Tracer;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Interop;
using System.Windows.Threading;

namespace Ixtevik.DTV_X.View
{
	/// <summary>
	/// ウィンドウフォームのベースになるクラス。
	/// </summary>
	public class BrowserFormBase : BrowserWindowBase
	{
		/// <summary>
		/// ウィンドウの移動・サイズ変更開始メッセージ。
		/// </summary>
		private const int WM_ENTERSIZEMOVE = 0x0231;

		/// <summary>
		/// システムメニューを表示するかどうか
		/// </summary>
		protected bool systemMenuEnable_ = true;

        /// <summary>
        /// カテゴリ文字列。
        /// </summary>
        private readonly string CATEGORY = "[V:FormBrowserBase]";

        /// <summary>
        /// フォームが表示されているブラウザインスタンスのホスト。
        /// </summary>
        protected WindowsFormsHost browserHost_;

        /// <summary>
        /// ブラウザインスタンス。
        /// </summary>
        protected ChromiumWebBrowser browser_;

		/// <summary>
        /// フォームウィンドウが移動中かどうかを示すフラグ。
        /// </summary>
        private bool moving_ = false;

		/// <summary>
        /// CEFブラウザの初期化の完了を示すフラグ。
        /// </summary>
		private bool IsBrowserInitialized
		{
			// Written only by browser_IsBrowserInitializedChanged; while it is false, LoadUrl does
			// nothing, so loading waits for the browser to report readiness.
			get;
			set;
		}

        #region Constructors
        /// <summary>
        /// デフォルト・コンストラクタ。
        /// </summary>
        public BrowserFormBase() : base()
        {
        }
        #endregion

        #region Functions
        /// <summary>
        /// ブラウザ処理を初期化する。
        /// </summary>
        /// <typeparam name="T">ブラウザインスタンスの型。</typeparam>
        /// <param name="browser">ブラウザインスタンス。</param>
        protected override void InitializeBrowser<T>(T browser)
        {
            // A null or non-Chromium instance is ignored silently and browser_ keeps its previous
            // value, so the members that check browser_ for null skip their work.
            if (browser == null)
            {
                return;
            }

            if (!(browser is ChromiumWebBrowser))
            {
                return;
            }

            browser_ = browser as ChromiumWebBrowser;
            browser_.MenuHandler = new BrowserContextMenu();
            // File pages may read other file URLs, universal access from file URLs stays off, and
            // web security stays on.
            browser_.BrowserSettings.ApplicationCache = CefSharp.CefState.Disabled;
            browser_.BrowserSettings.FileAccessFromFileUrls = CefSharp.CefState.Enabled;
            browser_.BrowserSettings.UniversalAccessFromFileUrls = CefSharp.CefState.Disabled;
            browser_.BrowserSettings.WebSecurity = CefSharp.CefState.Enabled;

            // These two subscriptions are the pair that RemoveBrowserEventHandler undoes;
            // unsubscribing with a new delegate works because delegate equality compares target
            // and method.
            browser_.IsBrowserInitializedChanged += new EventHandler<CefSharp.IsBrowserInitializedChangedEventArgs>(browser_IsBrowserInitializedChanged);
            browser_.FrameLoadEnd += new EventHandler<CefSharp.FrameLoadEndEventArgs>(browser_FrameLoadEnd);
        }

        /// <summary>
        /// ブラウザのイベントハンドラをアンバインドします。
        /// </summary>
        protected override void RemoveBrowserEventHandler()
		{
			// A null browser_ means no instance was accepted, so nothing was subscribed and there
			// is nothing to unbind.
			if (browser_ != null)
			{
				browser_.IsBrowserInitializedChanged -= new EventHandler<CefSharp.IsBrowserInitializedChangedEventArgs>(browser_IsBrowserInitializedChanged);
                browser_.FrameLoadEnd -= new EventHandler<CefSharp.FrameLoadEndEventArgs>(browser_FrameLoadEnd);
			}
		}

		/// <summary>
		/// 設定されたURLをロードする。
		/// </summary>
		protected override void LoadUrl()
		{
			// Called from the browser's initialization event, which may arrive on another thread;
			// DataContext is a dependency property and must be read on the Dispatcher thread.
			if (!this.Dispatcher.CheckAccess())
			{
				this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
					(Action)(() =>
					{
						this.LoadUrl();
					}));
				return;
			}

			// Until the browser reports it is initialized, this call does nothing; the
			// initialization handler calls LoadUrl again once the flag is true.
			if (browser_ != null &&
				this.IsBrowserInitialized &&
				this.DataContext is BrowserWindowViewModelBase)
			{
				// The URL is read from the view model at the moment of the call, so the view
				// model's current value is the one loaded.
				browser_.Load((this.DataContext as BrowserWindowViewModelBase).LoadUrl);
			}
		}

		#region イベントハンドラ
		/// <summary>
        /// ウィンドウのハンドルが準備できたイベントを通知する。
        /// </summary>
        /// <param name="e">通知するイベントデータ。</param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // 基本処理を呼び出す。
            base.OnSourceInitialized(e);

            // このウィンドウのハンドルを取得する。
            IntPtr hWnd = new WindowInteropHelper(this).Handle;

			// システムメニュー表示が無効な場合
            if (!this.systemMenuEnable_)
			{
				// 現在のウィンドウスタイルを取得する。
				int wndStyle = Win32API.GetWindowLong(hWnd, Win32API.GWL_STYLE);

				// システムメニューを持たないよう指示する。
				wndStyle = (wndStyle & ~Win32API.WS_SYSMENU);

				// ウィンドウスタイルを更新する。
				Win32API.SetWindowLong(hWnd, Win32API.GWL_STYLE, wndStyle);
			}

            // Every message for this window then passes through WndProc below, which the
            // move-width handling depends on.
            HwndSource src = HwndSource.FromHwnd(hWnd);
            src.AddHook(new HwndSourceHook(WndProc));
        }

        /// <summary>
        /// ビュー {@link BrowserFormBase} のデータソースが変更されたことを通知する。
        /// </summary>
        /// <param name="sender">通知送信元のオブジェクト。</param>
        /// <param name="e">通知されたイベント情報。</param>
        protected void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A view model's handlers are attached when it becomes the DataContext and detached
            // from the old value only when the new DataContext is null.
            if (e.NewValue != null && e.NewValue is BrowserWindowViewModelBase)
            {
                BrowserWindowViewModelBase viewModelBase = e.NewValue as BrowserWindowViewModelBase;
                viewModelBase.DenyWindowModeChange += new EventHandler(ViewModel_DenyWindowModeChange);
                viewModelBase.ReloadRequest += new EventHandler(ViewModel_ReloadRequest);
            }
            else if (e.NewValue == null && e.OldValue is BrowserWindowViewModelBase)
            {
                BrowserWindowViewModelBase viewModelBase = e.OldValue as BrowserWindowViewModelBase;
                viewModelBase.DenyWindowModeChange -= new EventHandler(ViewModel_DenyWindowModeChange);
                viewModelBase.ReloadRequest -= new EventHandler(ViewModel_ReloadRequest);
            }
        }

        /// <summary>
        /// ビュー {@link BrowserFormBase} が閉じられたことを通知する。
        /// </summary>
        /// <param name="sender">通知送信元のオブジェクト。</param>
        /// <param name="e">通知されたイベント情報。</param>
        protected override void BrowserWindowBase_Closed(object sender, EventArgs e)
        {
            // Disposing and then clearing the field makes later key forwarding, focus and reload
            // calls see null and do nothing.
            if (browser_ != null)
            {
                browser_.Dispose();
                browser_ = null;
            }
        }

        /// <summary>
        /// ビュー {@link BrowserFormBase} に割り込み処理が発生したことを通知する。
        /// </summary>
        /// <param name="hwnd">メッセージパラメータ1。</param>
        /// <param name="msg">メッセージパラメータ2。</param>
        /// <param name="wParam">メッセージパラメータ3。</param>
        /// <param name="lParam">メッセージパラメータ4。</param>
        /// <param name="handled">イベントを送信済みかどうかを示す値。</param>
        /// <returns>処理の戻り値。</returns>
        protected override IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // The base handler runs first; if it marks the message handled, the width adjustment
            // below is skipped for that message.
            base.WndProc(hwnd, msg, wParam, lParam, ref handled);

            if (handled)
            {
                return IntPtr.Zero;
            }

            switch (msg)
            {
                // ウィンドウ移動開始の場合
                case WM_ENTERSIZEMOVE:
                    // Clearing the flag at the start of each move or size loop lets the next
                    // WM_MOVING widen the window exactly once.
                    this.moving_ = false;

                    break;

                // ウィンドウ移動中の場合
                case Win32API.WM_MOVING:
                    // Only the first WM_MOVING of a drag widens the window: for example, a width
                    // of 800 becomes 801 and stays at 801 for the rest of the drag.
                    if (!this.moving_)
                    {
                        // 移動開始時点で、逃げしろとしてウィンドウ幅を1pixel増やしておく。
                        // [tips:なぜこれが必要かというと、タイトルバードラッグでウィンドウを移動させる時に、
                        //        マウスカーソルが一瞬左右どちらかの境界にかかることがあって(特に画面左の場合だが)、
                        //        その瞬間ウィンドウ幅が1pixel広がってしまう。
                        //        そのままだとウィンドウ幅が広がった状態で保存処理になってしまうため、
                        //        どうにか押し込みたい。
                        //        しかし、マウスカーソルが画面左にあると、境界への入り込み具合から、
                        //        WM_WINDOWPOSCHANGINGで[Size]を修正しても[Position]までは修正してくれない（Win32APIの仕様っぽい）]
                        this.moving_ = true;
                        this.Width += 1;
                    }

                    break;

                // ウィンドウ移動終了の場合
                case Win32API.WM_EXITSIZEMOVE:
                    // The flag is true only if a WM_MOVING arrived during this loop, so a loop
                    // with no moves leaves the width as it is.
                    if (this.moving_)
                    {
                        // ウィンドウ幅の1pixel水増し分を元に戻す。
                        if (this.Width == this.MinWidth)
                        {
                            // 最小ウィンドウ幅の方がサイズ変更より強い上、
                            // サイズ変更前のWidthがデバイスの倍率を掛けたものと、変更後の値にズレがあるようなので、
                            // XGAの小窓以外(現時点において最小ウィンドウサイズ)はしれっと無視(´▽`*)。
                            this.Width += 1;
                        }
                        else
                        {
                            // Takes back the pixel added at the start of the drag, for example 801
                            // back to 800; the flag is cleared by the next WM_ENTERSIZEMOVE, not
                            // here.
                            this.Width -= 1;
                        }
                    }

                    break;
            }

            // Zero is returned whether or not a case matched, and handled is left as the base
            // handler set it.
            return IntPtr.Zero;
        }

        /// <summary>
        /// キーボードのイベントハンドラ。
        /// </summary>
        /// <param name="msg">メッセージパラメータ1。</param>
        /// <param name="wParam">メッセージパラメータ2。</param>
        /// <param name="lParam">メッセージパラメータ3。</param>
        /// <returns>処理済みなのか。</returns>
        protected override bool SendKeyEventInternal(int msg, IntPtr wParam, IntPtr lParam)
        {
            // Stays false only when there is no browser; with a browser the key counts as consumed
            // even if sending it threw.
            bool handled = false;

            if (browser_ != null)
            {
                // wParam and lParam are narrowed to int through Int64 before being passed to the
                // browser host's SendKeyEvent.
                try
                {
                    // キーイベントをブラウザに送る。
                    browser_.GetBrowser().GetHost().SendKeyEvent(msg, (int)wParam.ToInt64(), (int)lParam.ToInt64());
                }
                catch (Exception ex)
                {
                    // The failure is logged under the category tag and swallowed, so the key is
                    // not passed back to the caller.
                    AppTrace.Error("[EXCEPTION] SendKeyEvent, " + ex.ToString(), CATEGORY);
                }

                handled = true;
            }
            return handled;
        }

		/// <summary>
		/// Browserの状態を更新するイベントハンドラ。
		/// </summary>
		/// <param name="sender">送信元。</param>
		/// <param name="e">イベントデータ。</param>
		private void browser_IsBrowserInitializedChanged(object sender, CefSharp.IsBrowserInitializedChangedEventArgs e)
		{
			// The flag follows the event in both directions, but only a true value triggers
			// loading.
			this.IsBrowserInitialized = e.IsBrowserInitialized;
			if (this.IsBrowserInitialized)
			{
				AppTrace.Debug("Browser initialized.", CATEGORY);

				// LoadUrl handles the thread switch itself, so it is called directly from this
				// event.
				this.LoadUrl();
			}
		}

		/// <summary>
		/// ブラウザのコンテンツがロードされたときに呼び出されるイベントハンドラ。
		/// </summary>
		/// <param name="sender">イベント送信元。</param>
		/// <param name="e">イベントデータ。</param>
		private void browser_FrameLoadEnd(object sender, CefSharp.FrameLoadEndEventArgs e)
		{
			// Runs each time a frame finishes loading, so every completed load moves focus back to
			// the browser.
			this.SetBrowserFocus();
		}
		#endregion

		#region イベントハンドラ
		/// <summary>
		/// ビュー {@link BrowserFormBase} が有効化されたことを通知する。
		/// </summary>
		/// <param name="sender">通知送信元のオブジェクト。</param>
		/// <param name="e">通知されたイベント情報。</param>
		protected override void BrowserWindow_Activated(object sender, EventArgs e)
		{
			// The host element gets WPF focus first and then the browser control itself, so
			// keyboard input reaches the page after activation.
			base.BrowserWindow_Activated(sender, e);

			if (this.browserHost_ != null)
			{
				this.browserHost_.Focus();
			}

			this.SetBrowserFocus();
		}

		/// <summary>
		/// ブラウザフォームのフォーカスを設定する。
		/// </summary>
		private void SetBrowserFocus()
		{
			// 他スレッドからのアクセスの場合
			if (!this.Dispatcher.CheckAccess())
			{
				// メインウィンドウのスレッドを使用して
				// 処理を実行する。
				this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
					(Action)(() =>
					{
						// ブラウザフォームの
						// フォーカスを設定する。
						this.SetBrowserFocus();
					}));

				// 処理を終了する。
				return;
			}

			// ブラウザフォームが存在する場合
			if (this.browser_ != null)
			{
				// フォーカスを設定する。
				this.browser_.Focus();
			}
		}

		/// <summary>
        /// ビューモデル {@link BrowserWindowViewModelBase} がブラウザをリロードする要求を行ったことを通知する。
        /// </summary>
        /// <param name="sender">通知送信元のオブジェクト。</param>
        /// <param name="e">通知されたイベント情報。</param>
        private void ViewModel_ReloadRequest(object sender, EventArgs e)
        {
            // 他スレッドからのアクセスの場合
            if (!this.Dispatcher.CheckAccess())
            {
				// メインウィンドウのスレッドを使用して
				// 処理を実行する。
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                    (Action)(() =>
                    {
						// ブラウザのリロード要求通知を行う。
						ViewModel_ReloadRequest(sender, e);
                    }));

				// 処理を終了する。
                return;
            }

			// Reload failures are logged and not rethrown, so a failed reload leaves the window
			// usable.
			try
			{
                if (browser_ != null)
                {
                    browser_.Reload();
                }
			}
			catch (Exception ex)
			{
				AppTrace.Error("[EXCEPTION] ViewModel_ReloadRequest, " + ex.ToString(), CATEGORY);
			}
        }

        /// <summary>
        /// ビューモデル {@link BrowserWindowViewModelBase} がウィンドウモードの切り替えを拒否したことを通知する。
        /// </summary>
        /// <param name="sender">通知送信元のオブジェクト。</param>
        /// <param name="e">通知されたイベント情報。</param>
        private void ViewModel_DenyWindowModeChange(object sender, EventArgs e)
		{
            // A denied window mode change produces only a flash; the window's state is not
            // otherwise changed.
            FlashWindow();
        }

        /// <summary>
        /// ウィンドウをフラッシュする。
        /// </summary>
        private void FlashWindow()
		{
            // 他スレッドからのアクセスの場合
            if (!this.Dispatcher.CheckAccess())
			{
                // メインウィンドウのスレッドを使用して
                // 処理を実行する。
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                    (Action)(() =>
                    {
						// ウィンドウのフラッシュ化処理を行う。
						FlashWindow();
                    }));

                // 処理を終了する。
                return;
            }

            // フラッシュウィンドウ情報をインスタンス化する。
            Win32API.FLASHWINFO fi = new Win32API.FLASHWINFO();
            // FlashWindowEx requires cbSize to hold the structure's marshalled size.
            fi.cbSize = Convert.ToUInt32(Marshal.SizeOf(fi));
            fi.hwnd = new WindowInteropHelper(this).Handle;
            // FLASHW_ALL flashes both the caption and the taskbar button.
            fi.dwFlags = Win32API.FLASHW_ALL;
            fi.uCount = 4;
            // A timeout of zero makes FlashWindowEx use the default cursor blink rate between the
            // four flashes.
            fi.dwTimeout = 0;

            // ウィンドウを4回フラッシュする。
            Win32API.FlashWindowEx(ref fi);
        }
        #endregion
        #endregion
    }
}
