/*
 * Keeps one browser window per list or program-guide view model in step with the show and hide
 * notifications of a DtvControlWrapper. FollowWindowControl stores the wrapper in a static field
 * and queues each notification on the UI dispatcher. Windows are created on the first show and
 * reused from a static dictionary afterwards. Several window types may share one view model, so a
 * window closes only when none of its types is still open. Closing from the window side asks the
 * wrapper to close every open type, and the close is cancelled if any type refuses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.WebSocket.Data;

namespace Ixtevik.DTV_X.View
{
    /// <summary>
    /// BrowserWindow.xaml の相互作用ロジック。一覧(録画一覧・予約一覧・検索結果一覧)と番組表のブラウザウィンドウで、
    /// ウィンドウ制御(DtvControlWrapper)の表示・非表示の通知に合わせて作られ、表示され、閉じられる
    /// </summary>
    public partial class BrowserWindow : BrowserWindowBase
    {
        /// <summary>ウィンドウ制御</summary>
        private static DtvControlWrapper s_windowControl;

        /// <summary>表示中のウィンドウ(ビューモデルごとに一つ)</summary>
        private static readonly Dictionary<BrowserWindowViewModelBase, BrowserWindow> s_windows = new Dictionary<BrowserWindowViewModelBase, BrowserWindow>();

        public BrowserWindow(BrowserWindowViewModelBase viewModel)
        {
            InitializeComponent();
            // DataContext is set before InitializeBrowser, so the base's load on
            // DataContextChanged finds no browser yet. The URL is loaded in InitializeBrowser or
            // once the browser reports that it is initialized.
            DataContext = viewModel;
            base.InitializeBrowser(browser);
        }

        /// <summary>
        /// ウィンドウ制御の表示・非表示の通知に合わせて、ウィンドウを作って表示し、閉じる
        /// </summary>
        public static void FollowWindowControl(DtvControlWrapper windowControl)
        {
            // Every other static member reads this field, so this call must come first. The
            // notification's args array holds the window type, the visible flag and the activate
            // flag, in that order.
            s_windowControl = windowControl;
            // 通知は WebSocket の呼び出しのスレッドからも来るので、UI スレッドで順に処理する
            windowControl.IsVisibleChanged += (sender, args) => Application.Current.Dispatcher.BeginInvoke(
                (Action)(() => WindowControl_IsVisibleChanged((WindowType)args[0], (bool)args[1], (bool)args[2])));
        }

        private static void WindowControl_IsVisibleChanged(WindowType type, bool visible, bool activate)
        {
            // 共通ブラウザは視聴ウィンドウが持つ
            BrowserWindowViewModelBase viewModel = s_windowControl.GetWindowViewModel(type);
            BrowserWindow window;
            // Types for which the wrapper returns no view model are ignored.
            if (viewModel == null)
            {
                return;
            }
            if (visible)
            {
                // Reusing the dictionary entry means repeated show notifications never open a
                // second window for one view model.
                if (!s_windows.TryGetValue(viewModel, out window))
                {
                    window = new BrowserWindow(viewModel);
                    s_windows.Add(viewModel, window);
                }
                window.Show();
                // Activate is called only when the notification asks for it.
                if (activate)
                {
                    window.Activate();
                }
            }
            else if (s_windows.TryGetValue(viewModel, out window) && OpenTypes(viewModel).Count == 0)
            {
                // 一覧のウィンドウはモードを切り替えたときは閉じない
                window.Close();
            }
        }

        /// <summary>
        /// ビューモデルのウィンドウとして表示中のウィンドウ種別
        /// </summary>
        private static List<WindowType> OpenTypes(BrowserWindowViewModelBase viewModel)
        {
            // Checks every WindowType value. Example: if two types map to this view model and one
            // is still open, the list has one entry, so hiding the other type leaves the window
            // open.
            return Enum.GetValues(typeof(WindowType)).Cast<WindowType>()
                .Where(type => s_windowControl.GetWindowViewModel(type) == viewModel && s_windowControl.IsOpenWindow(type)).ToList();
        }

        /// <summary>
        /// 閉じるときはウィンドウ制御でも閉じる(閉じられないウィンドウ種別を表示しているときは閉じない)
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            BrowserWindowViewModelBase viewModel = (BrowserWindowViewModelBase)DataContext;
            // Removed before asking the wrapper to close, and added back below if the close is
            // cancelled.
            s_windows.Remove(viewModel);
            string errorInfo;
            foreach (WindowType type in OpenTypes(viewModel))
            {
                // Using |= keeps any single refusal, while every open type is still asked to
                // close.
                e.Cancel |= !s_windowControl.CloseWindow(type, out errorInfo);
            }
            if (e.Cancel)
            {
                s_windows.Add(viewModel, this);
            }
            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Releases the browser once the window has closed.
            Dispose();
        }
    }
}
