/*
 * Drives the settings window. Its page list is built on first access to Workspaces from build
 * flags and the board count, and one page at a time is shown through SetActiveSubWorkspace.
 * Opening with show reads every page, OK writes every page, and Cancel rereads every page; both OK
 * and Cancel then close the window. While the window is open, it listens to the scan page's start
 * and stop events, and the OK, Cancel and page-switch commands do nothing during a scan.
 * GetInstance hands out the single shared instance.
 */
namespace Ixtevik.DTV_X.ViewModel {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using Ixtevik.DTV_X.Config;
    using Ixtevik.DTV_X.Model;
    using Ixtevik.Tracer;

    /// <summary>
    /// 環境設定画面を表現した VM です
    /// 設定ページ (Workspaces) をメニューに並べ、選ばれたページを SubWorkspace に表示する。
    /// 開いた時に全ページの設定を読み込み、OK で全ページを書き込み、キャンセルで読み込み直す。
    /// </summary>
    public class PreferViewModel : PreferWorkspaceViewModel {
        /// <summary>
        /// Lets only the first OnDispose call detach from the scan events.
        /// </summary>
        private bool isDisposed = false;

        private static PreferViewModel s_preferViewModel;

        /// <summary>
        /// Built once from the configured application name when the type is first used.
        /// </summary>
        private static readonly string _displayName = AppConfig.AppName + " 設定";

        private ObservableCollection<PreferWorkspaceViewModel> m_workspaces;
        private RelayCommand m_okCommand;
        private RelayCommand m_cancelCommand;
        private RelayCommand m_showWorkspaceCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="PreferViewModel"/> class.
        /// </summary>
        private PreferViewModel ()
            : base() {
            this.DisplayName = _displayName;
        }

        public static PreferViewModel GetInstance() {
            if (s_preferViewModel == null) {
                s_preferViewModel = new PreferViewModel();
            }
            return s_preferViewModel;
        }

        /// <summary>
        /// 破棄時に呼び出す処理を記述します
        /// </summary>
        /// <param name="disposing">直接破棄かどうか</param>
        protected override void OnDispose(bool disposing) {
            base.OnDispose(disposing);

            // The base dispose runs on every call, but the unsubscribe runs only once.
            if (!this.isDisposed) {
                this.SubscribeChannelScan(false);
            }

            this.isDisposed = true;
        }

        #region プロパティ

        /// <summary>
        /// メニューに並べる設定ページ
        /// </summary>
        public ObservableCollection<PreferWorkspaceViewModel> Workspaces {
            get {
                if (m_workspaces == null) {
                    // Created on first access; ResetWorkspaces sets the field back to null so the
                    // next access rebuilds the list for the current receiver.
                    m_workspaces = new ObservableCollection<PreferWorkspaceViewModel>(CreateWorkspaceList());
                }
                return m_workspaces;
            }
        }

        /// <summary>
        /// OK ボタン: 全ページの設定を保存して閉じる (スキャン中は何もしない)
        /// </summary>
        public ICommand OkCommand {
            get {
                if (m_okCommand == null) {
                    // The scan check sits inside the action, so a press during a scan is silently
                    // ignored.
                    m_okCommand = new RelayCommand(param => { if (!this.IsChannelScanning) { this.OkButtonAction(); } });
                }
                return m_okCommand;
            }
        }

        /// <summary>
        /// キャンセルボタン: 変更を破棄して閉じる (スキャン中は何もしない)
        /// </summary>
        public ICommand CancelCommand {
            get {
                if (m_cancelCommand == null) {
                    m_cancelCommand = new RelayCommand(param => { if (!this.IsChannelScanning) { this.CancelButtonAction(); } });
                }
                return m_cancelCommand;
            }
        }

        /// <summary>
        /// メニューで選んだページを表示する (パラメータはページ)
        /// </summary>
        public ICommand ShowWorkspaceCommand {
            get {
                if (m_showWorkspaceCommand == null) {
                    m_showWorkspaceCommand = new RelayCommand(param => {
                        if (!this.IsChannelScanning) {
                            // A parameter that is not a page becomes null through the as cast,
                            // which hides the current page without showing another.
                            this.ShowWorkspace(param as PreferWorkspaceViewModel);
                        }
                    });
                }
                return m_showWorkspaceCommand;
            }
        }

        #endregion

        /// <summary>
        /// 環境設定ウインドウを表示します
        /// </summary>
        public void show() {
            AppTrace.Debug("設定画面を開く", CATEGORY);
            // Subscribes before reading so a later scan can swap in the progress page;
            // SubscribeChannelScan removes the handlers first, so calling show again does not
            // attach them twice.
            this.SubscribeChannelScan(true);
            foreach (PreferWorkspaceViewModel workspace in this.Workspaces) {
                // Each page gets the main window, leaves simple mode and rereads its settings,
                // which discards any unsaved edits from an earlier opening.
                workspace.MainWindowViewModel = this.MainWindowViewModel;
                workspace.IsSimplePrefer = false;
                workspace.ReadDB();
            }
            this.IsVisible = true;
            // Shows the first page in menu order; if that page is already active,
            // SetActiveSubWorkspace changes nothing.
            this.ShowWorkspace(this.Workspaces.FirstOrDefault());
        }

        /// <summary>
        /// 初期設定画面を表示する (かんたん設定のページ)
        /// </summary>
        public void InitialSetting() {
            // Opening with None shows the first menu page, or keeps the current page if the window
            // is already open, and then switches to the easy-setup page.
            this.OpenWorkspace(PreferWorkspace.None);
            this.ShowWorkspace(EasyPreferViewModel.GetInstance());
        }

        /// <summary>
        /// 設定画面を開いて指定のページを表示する
        /// </summary>
        /// <param name="workspace">最初に表示するページ (None: メニューの先頭)</param>
        public void OpenWorkspace(PreferWorkspace workspace) {
            // Opens and rereads all pages only when the window is hidden; an already visible
            // window keeps its unsaved edits and only switches page.
            if (!this.IsVisible) {
                this.show();
            }
            switch (workspace) {
                case PreferWorkspace.Scan:
                    this.ShowWorkspace(ScanPreferViewModel.GetInstance());
                    break;
                case PreferWorkspace.CasContractInfo:
                    this.ShowWorkspace(CasContractInfoPreferViewModel.GetInstance());
                    break;
            }
        }

        /// <summary>
        /// ページを表示する (スキャンページでは受信レベルの更新を始める)
        /// </summary>
        /// <param name="workspace">表示するページ (null: どのページも表示しない)</param>
        public void ShowWorkspace(PreferWorkspaceViewModel workspace) {
            if (workspace != null) {
                workspace.IsSimplePrefer = false;
                if (workspace.MainWindowViewModel == null) {
                    workspace.MainWindowViewModel = this.MainWindowViewModel;
                }
            }
            // inactive is the page just hidden, or null when the requested page was already shown;
            // in that case the start command below still runs again for the scan page.
            PreferWorkspaceViewModel inactive = this.SetActiveSubWorkspace(workspace);
            // Signal-parameter updates follow the shown page: they stop for a scan page being
            // hidden and start for a scan page being shown.
            if (inactive is ScanPreferViewModel) {
                ((ScanPreferViewModel)inactive).StopUpdateSignalParameterCommand.Execute(null);
            }
            if (workspace is ScanPreferViewModel) {
                ((ScanPreferViewModel)workspace).StartUpdateSignalParameterCommand.Execute(null);
            }
        }

        /// <summary>
        /// OK: 全ページを書き込んで閉じる
        /// </summary>
        public void OkButtonAction() {
            AppTrace.Debug("OKボタン押下", CATEGORY);
            foreach (PreferWorkspaceViewModel workspace in this.Workspaces) {
                // A failing page is logged and the loop goes on, so the other pages are still
                // saved and the window closes anyway.
                int result = workspace.WriteDB();
                if (result != (int)Result.SUCCESS) {
                    AppTrace.Error("設定保存失敗: " + workspace.GetType().Name + " = " + result, CATEGORY);
                }
            }
            this.HandleClosed();
        }

        /// <summary>
        /// キャンセル: 全ページの変更を破棄して閉じる
        /// </summary>
        public void CancelButtonAction() {
            AppTrace.Debug("キャンセルボタン押下", CATEGORY);
            // Rereads only pages that were read before, because RestoreDB skips unread ones, and
            // then closes.
            this.RestoreDB();
            this.HandleClosed();
        }

        /// <summary>
        /// 全ページの変更を破棄する
        /// </summary>
        public override void RestoreDB() {
            foreach (PreferWorkspaceViewModel workspace in this.Workspaces) {
                workspace.RestoreDB();
            }
        }

        /// <summary>
        /// 保存していない変更があるページがあるか
        /// </summary>
        public bool HasChangedWorkspace {
            // True if any page is flagged as changed; reading Workspaces here builds the page list
            // if it does not exist yet.
            get { return this.Workspaces.Any(workspace => workspace.IsSettingChanged); }
        }

        /// <summary>
        /// スキャンを止め、変更を破棄して設定画面を閉じる (デバイスの取り外し、初期化など)
        /// </summary>
        public void ForceClose() {
            // A window that is neither visible nor showing a page is left alone.
            if (!this.IsVisible && this.SubWorkspace == null) {
                return;
            }
            AppTrace.Debug("設定画面を強制的に閉じる", CATEGORY);
            // Aborts the scan first; calling CancelButtonAction directly bypasses the command's
            // scanning check.
            ScanPreferViewModel.GetInstance().AbortChannelScan();
            this.CancelButtonAction();
        }

        /// <summary>
        /// 表示中ならページを作り直して、全ページの設定を読み込み直す (受信機が変わった時: 使えるページが変わる)
        /// </summary>
        public void ResetWorkspaces() {
            if (!this.IsVisible) {
                return;
            }
            // Hides the current page first, so a scan page stops its signal updates before the
            // list is rebuilt.
            this.ShowWorkspace(null);
            // Dropping the field makes show rebuild the list from the current board count and
            // flags, and then read every page.
            m_workspaces = null;
            OnPropertyChanged("Workspaces");
            this.show();
        }

        /// <summary>
        /// ページを非表示にして閉じる
        /// </summary>
        public void HandleClosed() {
            // Hiding the page stops scan-page signal updates, and unsubscribing stops later scan
            // events from switching pages here.
            this.ShowWorkspace(null);
            this.SubscribeChannelScan(false);
            this.IsVisible = false;
            // IsVisible is already false, so a later OpenWorkspace will go through show and reread
            // everything.
            this.CloseCommand.Execute(null);
        }

        /// <summary>
        /// 設定画面を開いている間、スキャンページのスキャン開始・終了を受ける (スキャン中は進捗ページを表示する)
        /// </summary>
        private void SubscribeChannelScan(bool isSubscribe) {
            ScanPreferViewModel scan = ScanPreferViewModel.GetInstance();
            // Removing before adding keeps repeated subscriptions single; removing a handler that
            // is not attached has no effect on a C# event.
            scan.StartScan -= this.OnStartChannelScan;
            scan.StopScan -= this.OnStopChannelScan;
            if (isSubscribe) {
                scan.StartScan += this.OnStartChannelScan;
                scan.StopScan += this.OnStopChannelScan;
            }
        }

        /// <summary>
        /// メニューのページ (この受信機で使えるもの)
        /// </summary>
        private static IEnumerable<PreferWorkspaceViewModel> CreateWorkspaceList() {
            LayerManager layerManager = LayerManager.GetInstance();
            var list = new List<PreferWorkspaceViewModel>();
            list.Add(TunerPreferViewModel.GetInstance());
            list.Add(ScanPreferViewModel.GetInstance());
            list.Add(PartitionPreferViewModel.GetInstance());
            list.Add(CapturePreferViewModel.GetInstance());
            list.Add(EpgPreferViewModel.GetInstance());
            list.Add(ProgramTablePreferViewModel.GetInstance());
            list.Add(PlayPreferViewModel.GetInstance());
            list.Add(DigestPlayPreferViewModel.GetInstance());
            list.Add(RealtimeExtractPreferViewModel.GetInstance());
            list.Add(SubtitlePreferViewModel.GetInstance());
            list.Add(SuperPreferViewModel.GetInstance());
            list.Add(AutoReservationPreferViewModel.GetInstance());
            list.Add(RestrictPreferViewModel.GetInstance());
            // Several boards get the contract-info page and a single board gets the plain CAS
            // page; OpenWorkspace(CasContractInfo) shows that page even when it is not in this
            // list.
            if (layerManager.IsMultiBoards) {
                list.Add(CasContractInfoPreferViewModel.GetInstance());
            } else {
                list.Add(CasPreferViewModel.GetInstance());
            }
            list.Add(BoardPreferViewModel.GetInstance());
            list.Add(TeleDetailPreferViewModel.GetInstance());
            list.Add(TeleMsgPreferViewModel.GetInstance());
            // Flag-dependent pages are decided when the list is built, so a changed flag only
            // takes effect after Workspaces is rebuilt.
            if (AppConfig.IsEnableOfflineRecord) {
                list.Add(DetachableContentsPreferViewModel.GetInstance());
            }
            list.Add(ProgramThumbnailPreferViewModel.GetInstance());
            list.Add(CognitivePreferViewModel.GetInstance());
            list.Add(DMSPreferViewModel.GetInstance());
            list.Add(HMDPreferViewModel.GetInstance());
            // Both remote-reservation pages are added together or not at all.
            if (AppConfig.IsIEPG) {
                list.Add(RemoteReservationLoginPreferViewModel.GetInstance());
                list.Add(RemoteReservationFrequencyPreferViewModel.GetInstance());
            }
            // List order is menu order, and show opens the first entry.
            list.Add(EasyPreferViewModel.GetInstance());
            list.Add(InitPreferViewModel.GetInstance());
            list.Add(VersionPreferViewModel.GetInstance());
            return list;
        }
    }
}
