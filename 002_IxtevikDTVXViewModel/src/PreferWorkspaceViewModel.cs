/*
 * Base for every settings page and for the settings window that hosts them. A page loads values
 * through ReadDB into its own members, keeps edits until WriteDB writes them back, and RestoreDB
 * rereads to discard them; WriteDB and RestoreDB skip pages that were never read. A host shows one
 * sub-page and switches it with SetActiveSubWorkspace, which hides the old page before showing the
 * new one. Scan start and stop notifications swap the scan page for its progress page and back on
 * the UI thread.
 */
using System;
using System.Windows;

using Ixtevik.DTV_X.Model;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 設定ページ (サブワークスペース) の基底クラス
    /// 設定値は ReadDB で IAppSetting からページのメンバへ読み込み、OK (WriteDB) まで保持して
    /// IAppSetting へ書き戻し、キャンセル (RestoreDB) で読み込み直して変更を破棄する。
    /// </summary>
    public abstract class PreferWorkspaceViewModel : WorkspaceViewModel
    {
        /// <summary>トレースのカテゴリ</summary>
        protected const string CATEGORY = "[VM:Settings]";

        /// <summary>設定値を読み込み済みか (読み込んでいないページは書き込まない)</summary>
        private bool m_isRead = false;

        /// <summary>
        /// Set when the user edits and cleared after a read or a successful write; WriteDB does not
        /// check it, so read pages are written even when unchanged.
        /// </summary>
        private bool m_isSettingChanged = false;
        private bool m_isSimplePrefer = false;
        private bool m_isChannelScanning = false;
        /// <summary>
        /// Changed only through SetActiveSubWorkspace, so the hide and show calls stay paired.
        /// </summary>
        private PreferWorkspaceViewModel m_subWorkspace = null;

        protected PreferWorkspaceViewModel()
        {
        }

        #region プロパティ

        /// <summary>
        /// メインウィンドウのビューモデル (設定画面を開いた側が設定する)
        /// </summary>
        public MainWindowViewModel MainWindowViewModel { get; set; }

        /// <summary>
        /// アプリ設定 (モデル層)。表示される時と読み込む時に LayerManager から取得する。
        /// </summary>
        public IAppSetting AppSetting { get; protected set; }

        /// <summary>
        /// 画面で設定が変更されたか
        /// </summary>
        public bool IsSettingChanged
        {
            get { return m_isSettingChanged; }
            set
            {
                // A same-value set returns early, so no change notification fires.
                if (m_isSettingChanged == value)
                {
                    return;
                }
                m_isSettingChanged = value;
                OnPropertyChanged("IsSettingChanged");
            }
        }

        /// <summary>
        /// 初回設定 (かんたん設定) の中で表示されているか
        /// </summary>
        public bool IsSimplePrefer
        {
            get { return m_isSimplePrefer; }
            set
            {
                if (m_isSimplePrefer == value)
                {
                    return;
                }
                m_isSimplePrefer = value;
                OnPropertyChanged("IsSimplePrefer");
            }
        }

        /// <summary>
        /// 表示中のサブワークスペース
        /// </summary>
        public PreferWorkspaceViewModel SubWorkspace
        {
            get { return m_subWorkspace; }
        }

        /// <summary>
        /// このワークスペースからチャンネルスキャンを実行中か
        /// </summary>
        public bool IsChannelScanning
        {
            get { return m_isChannelScanning; }
            // Private: only the scan notifications below change it.
            private set
            {
                if (m_isChannelScanning == value)
                {
                    return;
                }
                m_isChannelScanning = value;
                OnPropertyChanged("IsChannelScanning");
            }
        }

        #endregion

        #region 設定の読み書き

        /// <summary>
        /// IAppSetting から設定を読み込んでページのメンバに反映する
        /// </summary>
        /// <returns>0:成功, 0以外:エラー</returns>
        protected virtual int ReadSettings()
        {
            // Default for pages with nothing to load; overrides fill their members from
            // AppSetting, which ReadDB sets beforehand.
            return (int)Result.SUCCESS;
        }

        /// <summary>
        /// ページのメンバの設定を IAppSetting に書き込む
        /// </summary>
        /// <returns>0:成功, 0以外:エラー</returns>
        protected virtual int WriteSettings()
        {
            return (int)Result.SUCCESS;
        }

        /// <summary>
        /// 設定を読み込む (画面の変更は破棄される)
        /// </summary>
        /// <returns>0:成功, 0以外:エラー</returns>
        public int ReadDB()
        {
            // Fetched here only if missing; ActiveWorkspace fetches it again each time the page is
            // shown.
            if (AppSetting == null)
            {
                AppSetting = LayerManager.GetInstance().IAppSetting;
            }
            int result = ReadSettings();
            if (result != (int)Result.SUCCESS)
            {
                AppTrace.Error(GetType().Name + ".ReadSettings: " + result, CATEGORY);
            }
            // The page counts as read even when ReadSettings fails, so a later WriteDB still
            // writes its members.
            m_isRead = true;
            // Cleared after loading, so only edits made afterwards set the flag.
            IsSettingChanged = false;
            return result;
        }

        /// <summary>
        /// 画面の設定を保存する (OK ボタン)。読み込んでいないページは何も書かない。
        /// </summary>
        /// <returns>0:成功, 0以外:エラー</returns>
        public virtual int WriteDB()
        {
            // Pages never read report success without writing, so their stored settings stay as
            // they are.
            if (!m_isRead)
            {
                return (int)Result.SUCCESS;
            }
            int result = WriteSettings();
            if (result != (int)Result.SUCCESS)
            {
                AppTrace.Error(GetType().Name + ".WriteSettings: " + result, CATEGORY);
                // On failure the change flag stays set, so HasChangedWorkspace still reports this
                // page.
                return result;
            }
            IsSettingChanged = false;
            return result;
        }

        /// <summary>
        /// 保存されている設定を読み直して画面の変更を取り消す (キャンセル)
        /// </summary>
        public virtual void RestoreDB()
        {
            // Unread pages have no edits to discard; read pages reload through ReadDB, which also
            // clears the change flag.
            if (!m_isRead)
            {
                return;
            }
            ReadDB();
        }

        #endregion

        #region サブワークスペース

        /// <summary>
        /// 表示される時の処理。まだ読み込んでいなければ設定を読み込む。
        /// </summary>
        /// <param name="oldSubWorkspace">それまで表示していたワークスペース</param>
        public virtual void ActiveWorkspace(PreferWorkspaceViewModel oldSubWorkspace)
        {
            // AppSetting is fetched again on every showing, but values load only on the first one
            // and are not reread here.
            AppSetting = LayerManager.GetInstance().IAppSetting;
            if (!m_isRead)
            {
                ReadDB();
            }
            IsVisible = true;
        }

        /// <summary>
        /// 非表示になる時の処理
        /// </summary>
        /// <param name="newSubWorkspace">次に表示するワークスペース</param>
        public virtual void InactiveWorkspace(PreferWorkspaceViewModel newSubWorkspace)
        {
            IsVisible = false;
        }

        /// <summary>
        /// 表示するサブワークスペースを切り替える
        /// </summary>
        /// <param name="workspace">表示するワークスペース (null: 表示しない)</param>
        /// <returns>非表示にしたワークスペース (切り替えなかったときは null)</returns>
        public PreferWorkspaceViewModel SetActiveSubWorkspace(PreferWorkspaceViewModel workspace)
        {
            PreferWorkspaceViewModel oldWorkspace = m_subWorkspace;
            // Asking for the page already shown does nothing and returns null; for example,
            // showing A while A is active does not call A's ActiveWorkspace again.
            if (oldWorkspace == workspace)
            {
                return null;
            }
            if (oldWorkspace != null)
            {
                // The old page learns which page replaces it before the field changes, and the new
                // page learns which page it replaced afterwards.
                oldWorkspace.InactiveWorkspace(workspace);
            }
            m_subWorkspace = workspace;
            if (workspace != null)
            {
                workspace.ActiveWorkspace(oldWorkspace);
            }
            OnPropertyChanged("SubWorkspace");
            return oldWorkspace;
        }

        #endregion

        #region チャンネルスキャン

        /// <summary>
        /// チャンネルスキャン開始の通知 (ScanPreferViewModel.StartScan): スキャンページの代わりに進捗ページを表示する
        /// </summary>
        protected virtual void OnStartChannelScan(object sender, EventArgs e)
        {
            AppTrace.Debug("チャンネルスキャン開始: " + GetType().Name, CATEGORY);
            IsChannelScanning = true;
            // Any subscriber records the scan state, but only a host currently showing the scan
            // page swaps to the progress page.
            if (SubWorkspace is ScanPreferViewModel)
            {
                // SetActiveSubWorkspace raises property changes bound to the view, so it runs
                // through the dispatcher.
                InvokeOnDispatcher(() => SetActiveSubWorkspace(ScanPreferProgressViewModel.GetInstance()));
            }
        }

        /// <summary>
        /// チャンネルスキャン終了の通知 (ScanPreferViewModel.StopScan): 進捗ページからスキャンページに戻る
        /// </summary>
        protected virtual void OnStopChannelScan(object sender, EventArgs e)
        {
            AppTrace.Debug("チャンネルスキャン終了: " + GetType().Name, CATEGORY);
            IsChannelScanning = false;
            // Returns to the scan page and restarts its signal updates explicitly, because
            // SetActiveSubWorkspace does not start them itself.
            if (SubWorkspace is ScanPreferProgressViewModel)
            {
                InvokeOnDispatcher(() =>
                {
                    ScanPreferViewModel scan = ScanPreferViewModel.GetInstance();
                    SetActiveSubWorkspace(scan);
                    scan.StartUpdateSignalParameterCommand.Execute(null);
                });
            }
        }

        /// <summary>
        /// 表示の切り替えは UI スレッドで行う (スキャンの通知はモデルのスレッドから来る)
        /// </summary>
        private static void InvokeOnDispatcher(Action action)
        {
            // Runs inline when there is no WPF Application or the caller is already on the
            // dispatcher thread; otherwise the action is queued, so the switch can happen after
            // the handler returns.
            if (Application.Current == null || Application.Current.Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(action);
            }
        }

        #endregion
    }
}
