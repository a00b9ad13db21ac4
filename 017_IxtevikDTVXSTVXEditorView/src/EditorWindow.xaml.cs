/*
 * Hosts the editor's main window around a MainWindowViewModel taken from DataContext: when the
 * view model asks to show the window it brings it to the front and starts playback, and on closing
 * it may ask the user to confirm, delete data extracted in this session, save the window bounds
 * and dispose the view model. Initialize must be called once DataContext is set; it subscribes to
 * the view model's events and starts a 30-second timer that sends empty mouse input. After
 * loading, a Win32 message hook watches session, end-session, power and minimize/restore messages,
 * pausing and resuming playback and closing on suspend. The same hook turns off full-window
 * dragging while a non-client drag runs and restores it afterwards. A selection sync manager built
 * at initialization keeps the slider's block list and the chapter list selections in step.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Text;
using AppTrace = Ixtevik.Tracer.AppTrace;
using VM = Ixtevik.DTV_X.ViewModel;
using Ixtevik.DTV_X.Model;
using System.ComponentModel;
using Ixtevik.DTV_X.View.Dialog;
using System.Windows.Forms.Integration;
using Ixtevik.DTV_X.Utility;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.DTV_X.View;
using Ixtevik.Common.Win32API;
using static Ixtevik.Common.Win32API.Win32API;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows.Input;
using Ixtevik.Common;
using Ixtevik.DTV_X.Types;

namespace Ixtevik.DTV_X.STVXEditor.View
{
    /// <summary>
    /// EditorWindow.xaml の相互作用ロジック
    /// </summary>

    public partial class EditorWindow : Window
    {

        #region Dependency Property: SelectionSyncManager<IntervalMetadata>
        /// <summary>
        /// Exposes the manager built in Window_Initialized so XAML bindings can reach it;
        /// Grid_MouseDown clears the selection through this property, so it must be set before the
        /// grid gets a click.
        /// </summary>
        public SelectionSyncManager<VM.IntervalMetadata> SelectionSyncMan {
            get { return (SelectionSyncManager<VM.IntervalMetadata>)this.GetValue(SelectionSyncManProp); }
            set { this.SetValue(SelectionSyncManProp, value); }
        }
        /// <summary>
        /// Registered without metadata, so the property reads null until Window_Initialized assigns
        /// it.
        /// </summary>
        public static readonly DependencyProperty SelectionSyncManProp =
            DependencyProperty.Register("SelectionSyncMan", typeof(SelectionSyncManager<VM.IntervalMetadata>),
            typeof(EditorWindow));
        #endregion

        #region Dependency Property : IsMarkerPseudoFocused

        /// <summary>
        /// Driven by the InterestChanged subscription in the constructor: true while a non-null
        /// interest element is reported, false once it becomes null.
        /// </summary>
        public bool IsMarkerPseudoFocused {
            get { return (bool)this.GetValue(IsMarkerPseudoFocusedProp); }
            set { this.SetValue(IsMarkerPseudoFocusedProp, value); }
        }

        /// <summary>
        /// Registered without metadata, so a bool dependency property starts at false.
        /// </summary>
        public static readonly DependencyProperty IsMarkerPseudoFocusedProp =
            DependencyProperty.Register("IsMarkerPseudoFocused", typeof(bool), typeof(EditorWindow));

        #endregion

        #region Dependency Property : IsMarkerGopBack
        /// <summary>
        /// Like the other marker flags, registered without metadata, so it reads false until set.
        /// </summary>
        public bool IsMarkerGopBack {
            get { return (bool)this.GetValue(IsMarkerGopBackProp); }
            set { this.SetValue(IsMarkerGopBackProp, value); }
        }

        public static readonly DependencyProperty IsMarkerGopBackProp =
            DependencyProperty.Register("IsMarkerGopBack", typeof(bool), typeof(EditorWindow));
        #endregion

        #region Dependency Property : IsMarkerGopForward
        public bool IsMarkerGopForward {
            get { return (bool)this.GetValue(IsMarkerGopForwardProp); }
            set { this.SetValue(IsMarkerGopForwardProp, value); }
        }

        public static readonly DependencyProperty IsMarkerGopForwardProp =
            DependencyProperty.Register("IsMarkerGopForward", typeof(bool), typeof(EditorWindow));
        #endregion
        #region 外部指定プロパティ

        /// <summary>
        /// 指定無しでウィンドウを閉じるかのフラグ
        /// </summary>
        public bool IsQuietlyClosing { get; set; }
        public bool DidExtraction {
            get {
                VM.MainWindowViewModel mwVM = this.DataContext as VM.MainWindowViewModel;
                // Any missing link in the view model chain gives false, so closing before content
                // metadata exists never prompts or deletes extraction data.
                if (mwVM == null || mwVM.TabViewModel == null || mwVM.TabViewModel.ContentMetadata == null)
                    return false;
                bool didExtraction = (mwVM.TabViewModel.ContentMetadata.AppExtractionState == AppExtractionState.Extracted);
                // True only when extraction finished during this session. If extraction was
                // already Extracted when playback started, m_isInitiallyExtracted is set and this stays
                // false, so closing does not prompt for or delete data that existed before.
                return (m_isInitiallyExtracted == true) ? false : didExtraction;
            }
        }

        /// <summary>
        /// m_intervalListsに変更がはいっているかどうかを返す
        /// </summary>
        public bool IsIntervalListModified {
            get {
                VM.MainWindowViewModel mwVM = this.DataContext as VM.MainWindowViewModel;
                // Returns false when no file-play view model exists, so an editor that never
                // opened content closes without the confirmation dialog.
                if (mwVM == null || mwVM.TabViewModel == null || mwVM.TabViewModel.FilePlayViewModel == null)
                    return false;
                // The modification state is kept by the view model; this property only forwards it
                // for Window_Closing.
                return mwVM.TabViewModel.FilePlayViewModel.IsIntervalsListModified();
            }
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// Centered default bounds used by InitializeWindowPosition when no usable saved position
        /// exists.
        /// </summary>
        protected Rect DefaultRect {
            get { return this.m_defaultRect; }
        }
        private static readonly double DEFAULT_WIN_WIDTH = 896;
        private static readonly double DEFAULT_WIN_HEIGHT = 533;
        /// <summary>
        /// Computed once from the primary screen when the window is created. Example: on a 1920 x
        /// 1080 screen this gives Left (1920 - 896) / 2 = 512, Top (1080 - 533) / 2 = 273.5, size
        /// 896 x 533; a screen narrower than 896 gives a negative Left.
        /// </summary>
        private readonly Rect m_defaultRect = new Rect(
                    (SystemParameters.PrimaryScreenWidth - DEFAULT_WIN_WIDTH) / 2,
                    (SystemParameters.PrimaryScreenHeight - DEFAULT_WIN_HEIGHT) / 2,
                    DEFAULT_WIN_WIDTH,
                    DEFAULT_WIN_HEIGHT);
        /// <summary>
        /// Equals DEFAULT_WIN_WIDTH cast to int, that is 896.
        /// </summary>
        protected readonly int MINIMUM_CLIENTAREA_WIDTH = (int)DEFAULT_WIN_WIDTH;

        #endregion

        /// <summary>
        /// Same instance as the SelectionSyncMan dependency property; the field keeps the event
        /// subscriptions made in Window_Initialized reachable from code.
        /// </summary>
        private SelectionSyncManager<VM.IntervalMetadata> m_selectionSyncMan;

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EditorWindow()
        {
            // Builds the XAML tree, creating the named panels (chapterCtrlPanel, chapterListPanel)
            // that the forwarding methods and Window_Initialized use.
            InitializeComponent();

            // Each change of interest element updates IsMarkerPseudoFocused: a non-null element
            // sets it true, null sets it false.
            InterestElementManager.InterestChanged +=
                (elem) => {
                    IsMarkerPseudoFocused = (elem != null);
                };
        }
        #endregion

        #region パブリック メソッド

        /// <summary>
        /// ViewModelと初期化処理を行う
        /// </summary>
        /// <returns>初期化成功or失敗</returns>
        public bool Initialize()
        {
            // DataContext must already be a MainWindowViewModel; otherwise nothing is subscribed,
            // no timer starts, and false tells the caller the window cannot be used.
            VM.MainWindowViewModel vmMainWindow = this.DataContext as VM.MainWindowViewModel;
            if (vmMainWindow == null)
            {
                return false;
            }

            // View model events raised before this call are not seen by the window, since these
            // are the only places the handlers are attached.
            vmMainWindow.ShowWindowChanged += Window_ShowWindowChanged;
            vmMainWindow.CloseViewDialogRequest += Window_CloseViewDialogRequest;
            vmMainWindow.IsVisible = true;

            // Due time 0 makes CancelScreenSaver run at once on a thread-pool thread, then every
            // 30000 ms; Window_StateChanged stops and restarts this timer on minimize and restore.
            m_timerBlockScreenSaver = new System.Threading.Timer(CancelScreenSaver, null, 0, INTERVAL_TIMER_BLOCK_SCREEN_SAVER);

            return true;
        }

        #endregion

        #region パブリック メソッド（分割後のコードに渡す場必要があるもの)
        /// <summary>
        /// GopSlider.csのコードが移動した後、こちらへ渡すためのメソッド。
        /// </summary>
        /// <param name="lb"></param>
        /// <param name="e"></param>
        public void MoveSliderForSelectionChanged(System.Windows.Controls.ListBox lb, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Selection handling lives in the slider control; this window only passes the list box
            // and event arguments through.
            this.chapterCtrlPanel.combSlider.MoveSliderForSelectionChanged(lb, e);
        }
        /// <summary>
        /// GopSlider.csのコードが移動した後、こちらへ渡すためのメソッド。
        /// </summary>
        /// <param name="lb"></param>
        /// <param name="e"></param>
        public void UpdateMostFrontSelectedItem(System.Windows.Controls.ListBox lb, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Only the list box is forwarded; the event arguments are not used by the slider's
            // method.
            this.chapterCtrlPanel.combSlider.UpdateMostFrontSelectedItem(lb);
        }
        /// <summary>
        /// GopSlider.csのコードが移動した後、こちらへ渡すためのメソッド。
        /// </summary>
        /// <param name="lb"></param>
        /// <param name="e"></param>
        public void PauseOnSelectionChaged(System.Windows.Controls.ListBox lb, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Forwards to the slider so it can pause playback in response to a list selection
            // change.
            this.chapterCtrlPanel.combSlider.PauseOnSelectionChanged(lb, e);
        }
        #endregion

        /// <summary>
        /// Windowを強制的に閉じる
        /// </summary>
        public void ForceClose()
        {
            // The flag must be set before Close: Window_Closing reads it to skip the confirmation
            // dialog and extraction-data deletion, and passes it to FinishApplication.
            IsQuietlyClosing = true;
            this.Close();
        }

        /// <summary>
        /// 初期化処理イベントハンドラ
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void Window_Initialized(object sender, EventArgs e)
        {
            // Side A is the slider's block list and side B the chapter list; this runs from the
            // Initialized event, after InitializeComponent has created both named lists and before
            // Loaded.
            m_selectionSyncMan = new SelectionSyncManager<VM.IntervalMetadata>(chapterCtrlPanel.combSlider.lbBlock, chapterListPanel.LBItems);
            m_selectionSyncMan.SelChangedHandlerForA += chapterCtrlPanel.combSlider.lbBlock_SelectionChanged;
            m_selectionSyncMan.SelChangedHandlerForB += chapterListPanel.LBItems_SelectionChanged;
            // Publishing the manager through the dependency property lets bindings and
            // Grid_MouseDown use it.
            this.SelectionSyncMan = m_selectionSyncMan;
        }

        /// <summary>
        /// ダイアログクローズ要求のイベントハンドラ
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void Window_CloseViewDialogRequest(object sender, VM.CloseDialogEventArgs e)
        {
            // When called from a worker thread, this entry line is logged once there and again
            // after marshalling, while the exit line is logged only on the UI thread.
            AppTrace.Debug("Enter : Window_CloseViewDialogRequest", "[V:ViewModel_Event]");

            // このイベントハンドラの中では、GUIコンポーネントへのアクセスを行うので、GUIのスレッドにてコードを実行する
            if (!this.CheckAccess())
            {
                // BeginInvoke queues the call and returns at once, so the raising thread does not
                // wait for the dialogs to close.
                this.Dispatcher.BeginInvoke(new Action<object, VM.CloseDialogEventArgs>(Window_CloseViewDialogRequest), sender, e);
                return;
            }

            // ViewModelからメッセージを受けるのは「Editorモード」のみ、他の場合はここで処理を終了
            if (e.AppMode != VM.ApplicationMode.EditApplicationMode)
            {
                // Messages for any other application mode are ignored.
                return;
            }

            // Only MSG01_10 has an action; any other message ID falls through to the exit log
            // without effect.
            switch (e.MessageID)
            {
                // ViewModelからメッセージを受けてダイアログを解放する場合
                case VM.MessageID.MSG01_10:
                    {
                        DialogManager.GetInstance().CloseAllDialogForView();
                        break;
                    }
            }

            AppTrace.Debug("Exit : Window_CloseViewDialogRequest", "[V:ViewModel_Event]");
        }

        /// <summary>
        /// Window表示のイベントハンドラ
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void Window_ShowWindowChanged(object sender, VM.ShowWindowChangedEventArgs e)
        {
            AppTrace.Debug("Enter Window_ShowWindowChanged(Mouse) : WindowMode = " + e.WindowMode, "[V:ViewModel_Event]");

            // このイベントハンドラの中では、GUIコンポーネントへのアクセスを行うので、GUIのスレッドにてコードを実行する
            if (!this.CheckAccess())
            {
                // Unlike the close-request handler this uses synchronous Invoke, so the raising
                // thread waits until the window is shown and playback has been started.
                this.Dispatcher.Invoke(new Action<object, VM.ShowWindowChangedEventArgs>(Window_ShowWindowChanged), sender, e);
                return;
            }

            switch (e.WindowMode)
            {
                case VM.ShowWindowChangedEventArgs.ShowWindowMode.Viewer:
                    {
                        // The try/finally makes sure Topmost is cleared on every exit path,
                        // including the early return when the view model is missing, so the window
                        // comes to the front once but does not stay above other windows.
                        try
                        {
                            // 一時的に最前面にして表示する
                            this.Topmost = true;
                            // Show runs before the view model check, so the window becomes visible
                            // even when the error path returns.
                            this.Show();

                            VM.MainWindowViewModel vmMainWindow = this.DataContext as VM.MainWindowViewModel;
                            // On this error path Activate is skipped and playback is not started;
                            // the finally block still resets Topmost.
                            if (vmMainWindow == null || vmMainWindow.TabViewModel == null || vmMainWindow.TabViewModel.ContentMetadata == null)
                            {
                                AppTrace.Error("null ViewModel", "[V:ViewModel_Event]");
                                return; // viewmodelがない時のエラー処理に入るので、即returnしちゃう。
                            }

                            if (e.FilePlayParameter != null)
                            {
                                // StartPlayPause blocks on the UI thread while StartPlay runs,
                                // with a progress dialog displayed.
                                StartPlayPause(e.FilePlayParameter.ContentId, e.FilePlayParameter.ResumePlay);
                                // Read after StartPlay so it reflects the content just opened;
                                // DidExtraction returns false whenever this was already Extracted,
                                // so pre-existing extraction data is never offered for deletion.
                                m_isInitiallyExtracted = (vmMainWindow.TabViewModel.ContentMetadata.AppExtractionState == AppExtractionState.Extracted);
                            }
                            else
                                AppTrace.Error("想定外のShowWindowChanged", "[V:ViewModel_Event]");

                            this.Activate();
                        }
                        finally
                        {
                            this.Topmost = false;
                        }
                        break;
                    }
                // In this editor, the FinishApp request ends the whole application rather than
                // only hiding the window.
                case VM.ShowWindowChangedEventArgs.ShowWindowMode.FinishApp:
                    {
                        // STVXEditorはアプリケーションを終了する。
                        App.Current.Shutdown();
                        break;
                    }
            }

        }

        /// <summary>
        /// 動画再生する（通常はContentId指定してレジューム再生します。）
        /// </summary>
        /// <param name="contentId"></param>
        private void StartPlayPause(uint contentId, bool isResumePlay)
        {
            // Without a view model nothing is played and no dialog is shown.
            var vmMainWindow = this.DataContext as VM.MainWindowViewModel;
            if (vmMainWindow == null)
                return;

            DialogViewModel dialogVM = null;
            try
            {
                // The MSG01_05 dialog is shown asynchronously as a non-child dialog so it stays on
                // screen while StartPlay runs synchronously below.
                dialogVM = vmMainWindow.CreateDialog(MessageID.MSG01_05, DialogType.None);
                if (dialogVM != null)
                {
                    dialogVM.IsChild = false;
                    dialogVM.ShowMessageAsync();
                }

                int result = vmMainWindow.StartPlay(contentId, isResumePlay, PlayType.Normal, true);
                // A failure code is only logged; the window stays open, and the finally block
                // still closes the dialog.
                if (!PixResult.IsSuccess(result))
                {
                    AppTrace.Error("StartPlayPause: StartPlayに失敗：err = " + result, "[V:ViewModel_Event]");
                    return;
                }
            }
            finally
            {
                // ダイアログ破棄
                if (dialogVM != null)
                    dialogVM.CloseDialog();
            }
        }

        /// <summary>
        /// Closingイベントハンドラ
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Without a view model the window closes without prompting, saving bounds or disposing
            // anything.
            VM.MainWindowViewModel vmMainWindow = this.DataContext as VM.MainWindowViewModel;
            if (vmMainWindow == null)
                return;

            #region CloseViewDialogRequestでダイアログがクローズ後、Windowが閉じる前にClosingイベントが発生しているので、フェーズ1と2に分けて処理

            // ForceClose, including the power-suspend path in WndProc, sets IsQuietlyClosing,
            // which skips the prompt and the deletion of extraction data.
            if (!IsQuietlyClosing)
            {
                // フェーズ1：ユーザーにキャンセルさせる機会を与える段階
                if (IsIntervalListModified || DidExtraction)
                {
                    // Example: after editing the interval list, answering No sets e.Cancel and
                    // returns, so the window stays open and nothing is saved or disposed.
                    bool dialogResult = DialogManager.GetInstance().ShowOKCancelDialogForView(DialogManager.MSG16_07, DialogType.YesNo_Modal, false);
                    if (!dialogResult)
                    {
                        AppTrace.Info("STVXEditor cancel closing.", "[Edit] [Cancel]");

                        e.Cancel = true;
                        return;
                    }

                    //  ※抽出後抽出データをDB削除
                    if ((DidExtraction) && (vmMainWindow.TabViewModel != null) && (vmMainWindow.TabViewModel.FilePlayViewModel != null))
                    {
                        vmMainWindow.DeleteFeatureValue(vmMainWindow.TabViewModel.FilePlayViewModel.IntervalsListViewModel.ContentId);
                    }
                }
            }

            // フェーズ2：アプリ終了のメインロジック
            // Editorウィンドウの表示位置をDBに保存
            vmMainWindow.SetEditWindowInfoinDB(new Point(this.Left, this.Top), new Size(this.Width, this.Height));
            vmMainWindow.IsVisible = false;

            // ここでユーザー属性を反映してオブジェクトを閉じる
            vmMainWindow.FinishApplication(IsQuietlyClosing);
            // After Dispose the window's DataContext still refers to the disposed view model; only
            // the local variable is cleared below.
            vmMainWindow.Dispose();
            vmMainWindow = null;
            #endregion

            // Explicitly lets the close go ahead once phase 2 has run.
            e.Cancel = false;
        }

        // リストの選択解除
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clearing the manager's shared collection removes the selection that the two
            // synchronized lists share.
            this.SelectionSyncMan.SelectedItems.Clear();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Bounds are applied at Loaded, from the database or the centered default.
            InitializeWindowPosition();

            // IsLoaded is already true during Loaded, so the hook is registered directly rather
            // than deferred.
            AddHookWindowMessage();
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Pairs with the Loaded registration so the session notification and hook are removed
            // while the handle still exists.
            RemoveHookWindowMessage();
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // ウィンドウの表示位置を変更したときのイベント

            // ユーザーの操作でウィンドウ位置が変わった場合
            FrameworkElement elm = sender as FrameworkElement;
            // Uses the sender's DataContext, which for this window's own event is the same
            // MainWindowViewModel.
            VM.MainWindowViewModel vmMainWindow = elm.DataContext as VM.MainWindowViewModel;
            if (vmMainWindow == null)
                return;

            VM.TabViewModel tab = vmMainWindow.TabViewModel;
            if (tab == null)
                return;

            // Same lock as the WM_SIZE handling in WndProc, so resume logic from both paths does
            // not interleave.
            lock (VM.MainWindowViewModel.s_syncModel)
            {
                // 更正・保護動画(VideoProtection)エラー中なら
                if (tab.IsIgnoreVideoProtectionError == false)
                {
                    return;
                }

                // VideoProtectionエラーが出ることがなくなるので再検出は行わない
                tab.IsIgnoreVideoProtectionError = false;
                VM.TabViewModel.State tabState = tab.TabViewModelState;

                if (tabState == VM.TabViewModel.State.FilePlayState)
                {
                    // 再生だった時は、もう一度再生（再生ボタンを押し直す）
                    tab.RestartPlay(null);
                    // After RestartPlay the play/pause command is executed, as if the play button
                    // were pressed again.
                    tab.PausePlayCommand.Execute(null);
                }
                else if (vmMainWindow.CheckSameDialogCreated(VM.MessageID.MSG01_15))
                {
                    // 停止だった場合は、MSG01_15のダイアログがあれば閉じる
                    VM.DialogViewModel dialogVM = vmMainWindow.GetDialogViewModelInstance(VM.MessageID.MSG01_15);
                    // CheckSameDialogCreated guards this lookup, so the instance is expected to
                    // exist when fetched.
                    dialogVM.CloseDialog();
                }
            }
        }

        private void InitializeWindowPosition()
        {
            VM.MainWindowViewModel vmMainWindow = this.DataContext as VM.MainWindowViewModel;
            if (vmMainWindow == null)
                return;

            // Starts true and is cleared only when the saved bounds pass every check below.
            bool IsDeafultRect = true;
            Point defaultPosition;
            Size defaultSize;

            // 前回ユーザーが指定した位置を読み込んで初期化
            int result = vmMainWindow.GetEditWindowInfofromDB(out defaultPosition, out defaultSize);
            // DBからのデータ取得が成功し、画面内にDBから取得したポジション情報が内包されている
            if (result == 0 && defaultSize.IsEmpty == false && PixUtility.IntersectsWithScreens(defaultPosition, defaultSize))
                IsDeafultRect = false;

            // それ以外の場合はデフォルト位置に配置
            if (IsDeafultRect)
            {
                // デフォルト匡体位置を画面中央に設定
                Rect rect = this.DefaultRect;
                // Replaces both position and size, so a saved position is never combined with the
                // default size.
                defaultPosition = rect.Location;
                defaultSize = this.DefaultRect.Size;
            }

            // Applied in pixels as stored; no further clamping to the screen is done here.
            this.Left = defaultPosition.X;
            this.Top = defaultPosition.Y;
            this.Width = defaultSize.Width;
            this.Height = defaultSize.Height;
        }

        /// <summary>
        /// ウィンドウ状態変更のイベントハンドラ
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            Window window = sender as Window;
            if (window == null)
                return;

            VM.MainWindowViewModel vmMainWindow = this.DataContext as VM.MainWindowViewModel;
            // Minimizing marks the view model not visible and stops screen-saver blocking.
            if (window.WindowState == WindowState.Minimized)
            {
                // 最小化中はスクリーンセーバー抑止を止める
                vmMainWindow.IsVisible = false;
                // Infinite due time and period stop the timer without disposing it, so it can be
                // restarted below.
                m_timerBlockScreenSaver.Change(Timeout.Infinite, Timeout.Infinite);
                return;
            }

            vmMainWindow.IsVisible = true;
            // Normal and Maximized both restore visibility; due time 0 sends an input at once,
            // then every 30 seconds.
            m_timerBlockScreenSaver.Change(0, INTERVAL_TIMER_BLOCK_SCREEN_SAVER);
        }

        /// <summary>
        /// Set in Window_ShowWindowChanged after playback starts; true means the content was
        /// already extracted before this session.
        /// </summary>
        private bool m_isInitiallyExtracted;

        protected IntPtr Handle
        {
            // A new helper is created on each call; before the native window exists its Handle is
            // IntPtr.Zero, which is why the hook methods check IsLoaded first.
            get { return new WindowInteropHelper(this).Handle; }
        }

        /// <summary>
        /// Can be called before or after loading; before loading it defers itself to the Loaded
        /// event.
        /// </summary>
        public void AddHookWindowMessage()
        {
            // ウィンドウがロードされていないときは
            if (this.IsLoaded == false)
            {
                // EditorWindowロード時にもう１回呼ばれる用に登録して終了
                this.Loaded += new RoutedEventHandler(EditorWindow_HandlesLoadedOnce);
                // The one-shot handler calls back into this method after loading and then removes
                // itself.
                return;
            }

            IntPtr hwnd = Handle;

            // ユーザーのセッション変化を監視
            SessionUtility.WTSRegisterSessionNotification(hwnd, (int)NotifyType.NotifyForThisSession);

            // ウィンドウメッセージのフックを登録
            HwndSource hs = HwndSource.FromHwnd(hwnd);
            // WndProc then sees every message for this window before WPF handles it.
            hs.AddHook(new HwndSourceHook(WndProc));
        }

        public void RemoveHookWindowMessage()
        {
            // ウィンドウがロードされていないときは
            if (this.IsLoaded == false)
            {
                // Before loading there is no handle, so there is nothing to unregister.
                return;
            }

            IntPtr hwnd = Handle;

            // ユーザーのセッション変化監視を解除
            SessionUtility.WTSUnRegisterSessionNotification(hwnd);

            HwndSource hs = HwndSource.FromHwnd(hwnd);
            // Removes the WndProc hook added in AddHookWindowMessage.
            hs.RemoveHook(new HwndSourceHook(WndProc));
        }

        /// <summary>
        /// Called on a non-client left-button press; turns full-window dragging off for the
        /// duration of the drag.
        /// </summary>
        protected void StartWindowDragging()
        {
            if (!isSizeMoving)
            {
                // The system setting is saved only on the first start; repeated presses while
                // already moving would otherwise save the already-disabled value and lose the
                // user's setting.
                wasDragFullWindows = IsDragFullWindows();
            }
            DragFullWindows(false);
            isSizeMoving = true;
        }
        protected void FinishWindowDragging()
        {
            if (isSizeMoving)
            {
                // Restores the saved setting once and clears isSizeMoving; further calls do
                // nothing until the next start.
                DragFullWindows(wasDragFullWindows);
                isSizeMoving = false;
            }
        }
        /// <summary>
        /// Tracks the start and end of a drag from window messages; it always returns IntPtr.Zero
        /// and never sets handled, so WndProc continues with its own switch.
        /// </summary>
        protected IntPtr ProcessDragFullMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            IntPtr retVal = IntPtr.Zero;

            switch (msg)
            {
                // When capture changes, the drag is treated as finished only if the cursor is
                // outside the window rectangle.
                case Win32MessageBox.WM_CAPTURECHANGED:
                    {
                        RECT rect;
                        Win32API.GetWindowRect(Handle, out rect);
                        System.Drawing.Point pos = new System.Drawing.Point();

                        if (Win32API.GetCursorPos(out pos))
                        {
                            // マウスの位置がウィンドウ内か
                            bool isMouseInsideX = (rect.Left <= pos.X && pos.X <= rect.Right);
                            bool isMouseInsideY = (rect.Top <= pos.Y && pos.Y <= rect.Bottom);

                            // ウィンドウ外にマウスがある場合は、ウィンドウ移動終了
                            if (!isMouseInsideX || !isMouseInsideY)
                            {
                                FinishWindowDragging();
                            }
                        }
                        break;
                    }
                // Any of these four messages ends the drag; WM_SIZE is also handled again by
                // WndProc's own switch afterwards.
                case Win32MessageBox.WM_SIZE:
                case Win32MessageBox.WM_CLOSE:
                case Win32MessageBox.WM_SETCURSOR:
                case Win32MessageBox.WM_EXITSIZEMOVE:
                    {
                        FinishWindowDragging();
                        break;
                    }
                // A press on the icon area does not start a drag, since that press opens the
                // system menu rather than moving the window.
                case Win32MessageBox.WM_NCLBUTTONDOWN:
                    {
                        // Icon上にマウスがある場合は、ウィンドウ移動を開始しない
                        if (!IsMouseInsideIcon(Handle))
                        {
                            StartWindowDragging();
                        }
                        break;
                    }
                default:
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// FullDragWindowのON/OFFを設定、設定済み状態でtrue
        /// </summary>
        protected bool DragFullWindows(bool isFullWindow)
        {
            // Returns true if the requested setting is in effect afterwards or if the set call
            // reported success; it returns false only when the call failed and the read-back does
            // not match.
            int val = 0;
            int bFullWindow = isFullWindow ? 1 : 0;
            int ret;
            ret = Win32API.SystemParametersInfo(
                Win32MessageBox.SPI_SETDRAGFULLWINDOWS,
                bFullWindow,
                ref val,
                Win32MessageBox.SPIF_SENDCHANGE);

            // Verifies by reading the setting back, so a nonzero result code alone is not relied
            // on when the value already matches.
            if (IsDragFullWindows() == isFullWindow)
                return true;

            if (ret == 0)
            {
                // API呼び出し失敗時、失敗コードを出力する
                int errCode = Marshal.GetLastWin32Error();

                // FormatMessage writes at most the builder's capacity of 255 characters into the
                // message.
                StringBuilder strMsg = new StringBuilder(255);
                Win32API.FormatMessage(
                    Win32MessageBox.FORMAT_MESSAGE_FROM_SYSTEM,
                    IntPtr.Zero,
                    (uint)errCode,
                    0,      // LANGIDに対応する文字言語版入力メッセージを返す "0=デフォルト言語"
                    strMsg,
                    strMsg.Capacity,
                    IntPtr.Zero);

                // Only logged; the caller continues with the setting as it is.
                AppTrace.Error("SystemParametersInfo 失敗。 エラーメッセージ:" + strMsg.ToString(), "[Edit][WM_MESSAGE]");

                return false;
            }

            return true;
        }

        /// <summary>
        /// FullDragWindowが設定されているかの確認
        /// </summary>
        protected bool IsDragFullWindows()
        {
            // val receives the current system flag; any nonzero value counts as enabled.
            int val = 0;
            Win32API.SystemParametersInfo(
                Win32MessageBox.SPI_GETDRAGFULLWINDOWS,
                0,
                ref val,
                Win32MessageBox.SPIF_SENDCHANGE);

            // OSからの値が1の場合は有効となっているので、設定をtrueで返す
            return !(val == 0);
        }

        /// <summary>
        /// Saved system setting, restored by FinishWindowDragging.
        /// </summary>
        protected bool wasDragFullWindows;
        /// <summary>
        /// True between StartWindowDragging and FinishWindowDragging; guards against saving or
        /// restoring twice.
        /// </summary>
        protected bool isSizeMoving;

        /// <summary>
        /// Windowsハンドルがロードされていた時の「Loaded」用のイベントハンドラ
        /// </summary>
        private void EditorWindow_HandlesLoadedOnce(object sender, RoutedEventArgs e)
        {
            // After loading, IsLoaded is true, so this call registers the hook instead of
            // deferring again.
            AddHookWindowMessage();

            // イベントハンドラの登録解除
            this.Loaded -= new RoutedEventHandler(EditorWindow_HandlesLoadedOnce);
        }

        /// <summary>
        /// ウィンドウメッセージのフック
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // セッションの強制切り替えが起きていないかどうか
            SessionUtility.CheckChangeSession(hwnd, (UInt32)msg, wParam, lParam);

            // Session checks run first on every message, before drag tracking and the switch
            // below.
            IntPtr retVal = IntPtr.Zero;

            // Drag tracking sees every message; because it never sets handled, this early return
            // only applies if the incoming handled flag was already true.
            retVal = ProcessDragFullMessage(hwnd, msg, wParam, lParam, ref handled);
            if (handled)
            {
                // このメッセージで処理を終了
                return retVal;
            }

            switch (msg)
            {
                // ユーザーがログオフしようとしたとき
                case (int)Win32MessageBox.WM_QUERYENDSESSION:
                    {
                        // Logged on each end-session query, whichever branch follows.
                        AppTrace.Info("QueryEndSession", "[Edit][WM_MESSAGE]");

                        // LPARAM
                        // 値が1(ENDSESSION_CLOSEAPP)であるとき、アプリケーションの終了が要求されている

                        // 認めるメッセージの場合は戻り値をTRUE
                        if ((int)lParam == Win32MessageBox.ENDSESSION_CLOSEAPP)
                        {
                            AppTrace.Info("ENDSESSION_CLOSEAPP", "[Edit][WM_MESSAGE]");
                            // handled stays false here, so the message continues to default
                            // processing and this value is not what the system receives.
                            retVal = (IntPtr)1;
                        }
                        else
                        {
                            // プロンプトを表示できないので何もしない。
                            retVal = (IntPtr)1;
                            // For other end-session queries the window answers 1 itself, allowing
                            // the session to end without showing any prompt.
                            handled = true;
                        }

                        break;
                    }
                case (int)Win32MessageBox.WM_ENDSESSION:
                    {
                        // wParam is logged as received, without being interpreted.
                        AppTrace.Info("EndSession: wParam = " + (int)wParam, "[Edit][WM_MESSAGE]");

                        // LPARAM
                        // 値が1(ENDSESSION_CLOSEAPP)であるとき、アプリケーションの終了が要求されている

                        if ((int)lParam == Win32MessageBox.ENDSESSION_CLOSEAPP)
                        {
                            AppTrace.Info("ENDSESSION_CLOSEAPP", "[Edit][WM_MESSAGE]");
                            // Only the close-application case resets the return value; the message
                            // is marked handled in either case.
                            retVal = (IntPtr)0;
                        }

                        handled = true;

                        break;
                    }
                case (int)Win32MessageBox.WM_POWERBROADCAST:
                    {
                        // For WM_POWERBROADCAST, wParam carries the power event code.
                        Win32API.PowerState powerstate = (Win32API.PowerState)(int)wParam;

                        AppTrace.Info("PowerBroadcast: PowerState = " + powerstate, "[Edit][WM_MESSAGE]");

                        switch (powerstate)
                        {
                            // 電源設定の変更通知
                            case PowerState.PBT_POWERSETTINGCHANGE:
                                {
                                    // lParam points to a POWERBROADCAST_SETTING structure for
                                    // setting-change events, so it is copied out before its fields
                                    // are read.
                                    POWERBROADCAST_SETTING setting = (POWERBROADCAST_SETTING)Marshal.PtrToStructure(lParam, typeof(POWERBROADCAST_SETTING));

                                    // Only a 4-byte payload for the away-mode setting is
                                    // processed; any other setting breaks out of the inner switch,
                                    // though the message is still marked handled below.
                                    if (((long)setting.DataLength == Marshal.SizeOf(typeof(Int32))) &&
                                        (setting.PowerSetting == Win32API.GUID_SYSTEM_AWAYMODE))
                                    {
                                        AppTrace.Debug("AWAYMODE:" + (int)setting.Data, "[Edit][WM_MESSAGE]");
                                    }
                                    else
                                    {
                                        break;
                                    }

                                    // A data value of 1 is away mode turning on; any other value
                                    // leaves the window as it is.
                                    if (((int)setting.Data) == 1)    // AWAYMODE_ON
                                    {
                                        // System.Away_Mode
                                        VM.MainWindowViewModel vmMainWindow = this.DataContext as VM.MainWindowViewModel;
                                        // IsInitializeBlock is raised only around the minimize and
                                        // lowered right after, so the view model sees the flag
                                        // while the window state changes.
                                        if (vmMainWindow != null)
                                            vmMainWindow.IsInitializeBlock = true;

                                        // Minimizing raises WM_SIZE with SIZE_MINIMIZED, which
                                        // pauses playback below, and fires StateChanged, which
                                        // stops the screen-saver timer.
                                        this.WindowState = WindowState.Minimized;

                                        if (vmMainWindow != null)
                                            vmMainWindow.IsInitializeBlock = false;

                                    }

                                    break;
                                }
                            case PowerState.PBT_APMSUSPEND:
                                {
                                    // IsInitializeBlock is set and not cleared, since the window
                                    // closes right after.
                                    VM.MainWindowViewModel vmMainWindow = this.DataContext as VM.MainWindowViewModel;
                                    if (vmMainWindow != null)
                                        vmMainWindow.IsInitializeBlock = true;

                                    // S3/S4開始。STVXEditorを終了させる。
                                    ForceClose();
                                    break;
                                }
                            default:
                                break;
                        }

                        // Every power broadcast, including unlisted events, is marked handled.
                        handled = true;

                        break;
                    }
                case Win32MessageBox.WM_SIZE:
                    
                    AppTrace.Info("WM_SIZE: wParam = " + (int)wParam, "[Edit][WM_MESSAGE]");

                    // WM_SIZE can arrive many times; m_isMinimized turns each run of minimized
                    // messages into one pause and each return into one resume.
                    if ((int)wParam == Win32MessageBox.SIZE_MINIMIZED)
                    {
                        if (m_isMinimized == false)
                        {
                            // アプリが再生中なら、一時停止する
                            VM.MainWindowViewModel vmMainWindow = this.DataContext as VM.MainWindowViewModel;
                            if (vmMainWindow != null)
                            {
                                // Same lock as Window_LocationChanged, which also resumes playback
                                // based on IsIgnoreVideoProtectionError.
                                lock (VM.MainWindowViewModel.s_syncModel)
                                {
                                    // Only active playback is suspended; the protection-error flag
                                    // below is set whatever the play state.
                                    if (vmMainWindow.TabViewModel.TabViewModelState == VM.TabViewModel.State.FilePlayState)
                                        vmMainWindow.TabViewModel.SuspendPlay();

                                    // VideoProtectionエラーが出ないので再検出しない対処を行う
                                    vmMainWindow.TabViewModel.IsIgnoreVideoProtectionError = true;
                                }
                            }

                            // Set outside the view-model check, so the next non-minimized WM_SIZE
                            // runs the restore branch even without a view model.
                            m_isMinimized = true;
                        }

                    }
                    else
                    {
                        // Runs on the first non-minimized size message after a minimize, such as a
                        // restore or a maximize.
                        if (m_isMinimized)
                        {
                            VM.MainWindowViewModel vmMainWindow = this.DataContext as VM.MainWindowViewModel;
                            if (vmMainWindow != null)
                            {
                                // Clearing the flag here means a later Window_LocationChanged
                                // returns early and does not resume a second time.
                                lock (VM.MainWindowViewModel.s_syncModel)
                                {
                                    // VideoProtectionエラーが出ることがなくなるので再検出は行わない
                                    vmMainWindow.TabViewModel.IsIgnoreVideoProtectionError = false;

                                    // Playback that was suspended on minimize is restarted and the
                                    // play/pause command executed, as in Window_LocationChanged.
                                    if (vmMainWindow.TabViewModel.TabViewModelState == VM.TabViewModel.State.FilePlayState)
                                    {
                                        // 再生だった時は、もう一度再生（再生ボタンを押し直す）
                                        vmMainWindow.TabViewModel.RestartPlay(null);
                                        vmMainWindow.TabViewModel.PausePlayCommand.Execute(null);
                                    }
                                    else if (vmMainWindow.CheckSameDialogCreated(VM.MessageID.MSG01_15))
                                    {
                                        // 停止だった場合は、MSG01_15のダイアログがあれば閉じる
                                        VM.DialogViewModel dialogVM = vmMainWindow.GetDialogViewModelInstance(VM.MessageID.MSG01_15);
                                        dialogVM.CloseDialog();
                                    }
                                }
                            }

                            m_isMinimized = false;
                        }
                    }

                    // WM_SIZE is not marked handled, so default processing still follows.
                    break;
            }

            // ハンドルされたメッセージのみをここに記入してください。
            // ここに記入されていないメッセージはすべて「Handled = false」
            // でハンドルされ、既定の動作が実行されます

            return retVal;
        }

        /// <summary>
        /// Edge flag for the WM_SIZE minimize/restore handling; starts false because the window
        /// opens in a non-minimized state.
        /// </summary>
        private bool m_isMinimized = false;

        #region // ウィンドウ移動で使用
        /// <summary>
        /// アイコンの領域上にマウスがあるかどうかを判定する
        /// </summary>
        /// <param name="hwnd">Window Handle</param>
        /// <returns>判定結果</returns>
        private bool IsMouseInsideIcon(IntPtr hwnd)
        {
            // Only windows with a standard title bar are checked; with any other style the icon
            // test is false and every non-client press starts a drag.
            if (this.WindowStyle == WindowStyle.SingleBorderWindow ||
                this.WindowStyle == WindowStyle.ThreeDBorderWindow)
            {
                RECT rect;
                Win32API.GetWindowRect(hwnd, out rect);
                System.Drawing.Point pos = new System.Drawing.Point();

                if (Win32API.GetCursorPos(out pos))
                {
                    int borderWidth = Win32API.GetSystemMetrics(Win32MessageBox.SM_CXFRAME);
                    // The icon area is a 16-pixel square just inside the frame, left edge
                    // inclusive and right edge exclusive. Example: with left 100 and a frame width
                    // of 4, x from 104 to 119 counts as inside.
                    bool isMouseInsideX = ((rect.Left + borderWidth) <= pos.X && pos.X < (rect.Left + borderWidth + 16));
                    bool isMouseInsideY = ((rect.Top + borderWidth) <= pos.Y && pos.Y < (rect.Top + borderWidth + 16));

                    if (isMouseInsideX && isMouseInsideY)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Created in Initialize and paused or restarted by Window_StateChanged.
        /// </summary>
        private Timer m_timerBlockScreenSaver;
        /// <summary>
        /// Period in milliseconds: 30000 ms is 30 seconds.
        /// </summary>
        private const int INTERVAL_TIMER_BLOCK_SCREEN_SAVER = 30000;     // 30秒間隔
        /// <summary>
        /// スクリーンセーバー抑止処理
        /// </summary>
        /// <param name="state"></param>
        private void CancelScreenSaver(object state)
        {
            // Runs on a thread-pool thread, so it touches no WPF objects, only the logger and the
            // input API.
            AppTrace.Debug("スクリーンセーバー抑止", "[Edit][PowerManagement]");

            // A mouse input with zero dx and dy and the move flag is synthesized, which the system
            // counts as user activity without moving the cursor.
            Win32API.INPUT input = new Win32API.INPUT();
            input.type = 0;
            input.mi = new Win32API.MOUSEINPUT();
            input.mi.dwExtraInfo = IntPtr.Zero;
            input.mi.dx = 0;
            input.mi.dy = 0;
            input.mi.time = 0;
            input.mi.mouseData = 0;
            input.mi.dwFlags = Win32API.MOUSEEVENTF_MOVE;

            int cbSize = Marshal.SizeOf(typeof(Win32API.INPUT));
            // One input is sent; the logged count shows whether it was accepted.
            UInt32 nInputs = Win32API.SendInput(1, ref input, cbSize);
            AppTrace.Debug("入力できたイベントの数 = " + nInputs, "[Edit][PowerManagement]");
        }

    }
}
