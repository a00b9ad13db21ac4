/*
 * Runs the first-time setup wizard as a singleton view model that walks an ordered list of setting
 * pages. PreferPages holds page factories and a current index, and each page shown is added to the
 * observable Workspaces collection and made the active sub-workspace. Next writes the database for
 * some pages and runs page-specific checks before advancing. Previous calls RestoreDB on the
 * active page and steps back. The exit command is OK on the last page, which writes every setting
 * and starts the application, and Cancel on the others; both end in HandleClosed, which hides the
 * page and executes CloseCommand. The RequestClose handler skips SDKInactivate when the close came
 * from OK, and the title shows the page position unless multi-board mode is on.
 */
#region NameSpaces

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

using Ixtevik.DTV_X.Config;
using Ixtevik.DTV_X.Types;
using Ixtevik.DTV_X.Model;

using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.Tracer;
#endregion

namespace Ixtevik.DTV_X.ViewModel
{
    public class FirstPreferViewModel : PreferWorkspaceViewModel
    {
        #region シングルトン
        /// <summary>
        /// The single instance, created on the first GetInstance call.
        /// </summary>
        private static FirstPreferViewModel s_firstPreferViewModel = null;
        /// <summary>
        /// Becomes true on the first RequestClose and is never reset in this class.
        /// </summary>
        public bool HadFirstPreferViewModelShown
        {
            get
            {
                return m_hadFirstPreferViewModelShown;
            }
        }

        /// <summary>
        /// UpdateTitleName reads Pages, which builds the standard page list here. That sets
        /// _displayNameClose before the title is composed.
        /// </summary>
        private FirstPreferViewModel()
        {
            this.DisplayName = _displayName;
            UpdateTitleName();

            this.RequestClose += new EventHandler(FirstPreferViewModel_RequestClose);
            this.PropertyChanged += new PropertyChangedEventHandler(FirstPreferViewModel_PropertyChanged);
        }

        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call.
        /// </summary>
        public static FirstPreferViewModel GetInstance()
        {
            if (s_firstPreferViewModel == null)
            {
                s_firstPreferViewModel = new FirstPreferViewModel();
            }
            return s_firstPreferViewModel;
        }
        #endregion

        #region コマンド
        #region private フィールド
        RelayCommand _previousButtonCommand;
        RelayCommand _nextButtonCommand;
        RelayCommand _exitButtonCommand;
        #endregion

        #region プロパティ
        public ICommand PreviousButtonCommand
        {
            get
            {
                if (_previousButtonCommand == null)
                {
                    // All three commands are created on the first read, and each ignores its
                    // parameter.
                    _previousButtonCommand = new RelayCommand(param => this.OnPreviousButtonCommand());
                }
                return _previousButtonCommand;
            }
        }

        public ICommand NextButtonCommand
        {
            get
            {
                if (_nextButtonCommand == null)
                {
                    _nextButtonCommand = new RelayCommand(param => this.OnNextButtonCommand());
                }
                return _nextButtonCommand;
            }
        }

        public ICommand ExitButtonCommand
        {
            get
            {
                if (_exitButtonCommand == null)
                {
                    _exitButtonCommand = new RelayCommand(param => this.OnExitButtonCommand());
                }
                return _exitButtonCommand;
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// A close not started by OkButtonAction is reported through SDKInactivate. The flag is
        /// then reset, so the next close is judged afresh.
        /// </summary>
        void FirstPreferViewModel_RequestClose(object sender, EventArgs e)
        {
            if (!m_isSelfOkClosing)
            {
                MainWindowViewModel.SDKInactivate(isShowCloseInform: true);
            }
            m_isSelfOkClosing = false;
            m_hadFirstPreferViewModelShown = true;
            UpdateTitleName();
        }

        /// <summary>
        /// Forwards only IsVisible changes to LayerManager, and only when an instance is available.
        /// </summary>
        void FirstPreferViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("IsVisible"))
            {
                var layerManager = LayerManager.GetInstance();
                if (layerManager != null)
                {
                    layerManager.NotifyFirstPreferViewVisibleChanged(IsVisible);
                }
            }
        }

        /// <summary>
        /// 前へボタンのDescriptionを取得する
        /// </summary>
        public string PreviousButtonText
        {
            get
            {
                // Blank on the first page, matching ToPrev, which throws there.
                if (!Pages.IsFirst)
                {
                    return _descriptionPrev;
                }
                return _descriptionNull;
            }
        }
        /// <summary>
        /// 次へボタンのDescriptionを取得する
        /// </summary>
        public string NextButtonText
        {
            get
            {
                // Blank on the last page, matching ToNext, which throws there.
                if (!Pages.IsLast)
                {
                    return _descriptionNext;
                }
                return _descriptionNull;
            }
        }
        /// <summary>
        /// キャンセルボタンのDescriptionを取得する
        /// </summary>
        public string ExitButtonText
        {
            get
            {
                // Reads Cancel until the last page and OK on it, mirroring the branch in
                // OnExitButtonCommand.
                if (!Pages.IsLast)
                {
                    return _descriptionCancel;
                }
                return _descriptionOk;
            }
        }

        #region private フィールド
        private static readonly string _displayName = AppConfig.AppName + " ";
        const string _displayNameFirst = "[初回設定 ";
        const string _descriptionNull = "";
        const string _descriptionOk = "OK";
        const string _descriptionCancel = "キャンセル";
        const string _descriptionNext = "次へ";
        const string _descriptionPrev = "戻る";
        /// <summary>
        /// Suffix such as "/7]", written by whichever page-list builder ran last and used by
        /// UpdateTitleName.
        /// </summary>
        private string _displayNameClose;
        #endregion

        #region イベント
        /// <summary>
        /// ワークスペースコレクションが追加・削除された
        /// イベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWorkspacesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // 追加したら
            if ((e.NewItems != null)
             && (0 < e.NewItems.Count))
            {
                // Each added page gets a RequestClose subscription so that closing it removes it
                // from Workspaces.
                foreach (PreferWorkspaceViewModel workspace in e.NewItems)
                {
                    workspace.RequestClose += this.OnWorkspaceRequestClose;
                }
            }
            // 削除したら
            if ((e.OldItems != null)
             && (0 < e.OldItems.Count))
            {
                // Removed pages lose the subscription, so a page removed and later re-added does
                // not end up with two handlers.
                foreach (PreferWorkspaceViewModel workspace in e.OldItems)
                {
                    workspace.RequestClose -= this.OnWorkspaceRequestClose;
                }
            }
        }
        /// <summary>
        /// ワークスペースビューモデルから閉じるリクエストを受け取った時の
        /// イベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWorkspaceRequestClose(object sender, EventArgs e)
        {
            // Disposes the page before removing it; the removal then fires OnWorkspacesChanged,
            // which detaches this handler.
            var subWorkspase = sender as PreferWorkspaceViewModel;
            subWorkspase.Dispose();
            this.Workspaces.Remove(subWorkspase);
        }
        #endregion

        #region ページメソッド
        public void OnPreviousButtonCommand()
        {
            // Runs RestoreDB on the active page before leaving it. ToPrev throws on the first
            // page, and this method does not check IsFirst itself.
            SubWorkspace.RestoreDB();
            Pages.ToPrev();
            ShowPrefer(Pages.Current);
            OnPropertyChanged("PreviousButtonText");
            OnPropertyChanged("NextButtonText");
            OnPropertyChanged("ExitButtonText");
            UpdateTitleName();
        }

        public void OnNextButtonCommand()
        {
            // ワークスペースのDB書き込み
            if (Pages.Current is TunerPreferViewModel ||
                Pages.Current is PartitionPreferViewModel ||
                Pages.Current is LoginInformationPreferViewModel)
            {
                Pages.Current.WriteDB();
            }
            // Page-specific checks run on the page being left, before the index moves.
            if (Pages.Current is ScanPreferViewModel)
            {
                (Pages.Current as ScanPreferViewModel).CheckValidInsertedBCASCard();
            }

            if (Pages.Current is CognitivePreferViewModel)
            {
                (Pages.Current as CognitivePreferViewModel).UpdateSettingChanged();
            }

            // Throws InvalidOperationException on the last page.
            Pages.ToNext();
            ShowPrefer(Pages.Current);
            OnPropertyChanged("PreviousButtonText");
            OnPropertyChanged("NextButtonText");
            OnPropertyChanged("ExitButtonText");
            UpdateTitleName();
        }

        public void OnExitButtonCommand()
        {
            // On the last page the button means OK, which matches ExitButtonText.
            if (Pages.IsLast)
            {
                OkButtonAction();
                return;
            }
            // 途中で中断した場合
            CancelButtonAction();
        }
        #endregion

        public void OkButtonAction()
        {
            Ixtevik.Tracer.AppTrace.Debug("OKボタン押下", "[V:Setting]");

            /////////////////////////////////////////
            // 各設定ワークスペースのDB書込み
            //
            Ixtevik.Tracer.AppTrace.Debug("設定保存", "[V:Setting]");
            // Writes every page's settings through their singletons, whether or not the page was
            // in the current list. PartitionPreferViewModel, which is not in either list,
            // auto-registers before its own write.
            ScanPreferViewModel.GetInstance().WriteDB();
            TunerPreferViewModel.GetInstance().WriteDB();
            CasContractInfoPreferViewModel.GetInstance().WriteDB();
            DetachableContentsPreferViewModel.GetInstance().WriteDB();
            CognitivePreferViewModel.GetInstance().WriteDB();
            ProgramThumbnailPreferViewModel.GetInstance().WriteDB();
            PartitionPreferViewModel.GetInstance().FirstPreferAutoRegisterPartitionIfNeed();
            PartitionPreferViewModel.GetInstance().WriteDB();
            // 終了処理
            m_isSelfOkClosing = true;
            Ixtevik.Tracer.AppTrace.Debug("初回設定画面終了", "[V:Setting]");
            MainWindowViewModel.SetIsFinishFirstSetting(true);
            MainWindowViewModel.StartApplication(isFirst: true);
            // For the restricted destination, automatic program collection is switched off after
            // the application has started.
            if (AppConfig.AppDestination == AppDestination.DigitalTvRestricted)
            {
                // 初回設定完了時 番組情報自動収集 を False に変更
                Ixtevik.Tracer.AppTrace.Debug("初回設定完了時 番組情報自動収集デフォルトをFalseに変更", "[V:Setting]");
                LayerManager.GetInstance().IAppSetting.IsProgramScanEnableResumeSuspend = false;
            }
            HandleClosed();
        }

        public void CancelButtonAction()
        {
            Ixtevik.Tracer.AppTrace.Debug("キャンセルボタン押下", "[V:Setting]");
            HandleClosed();
        }

        public void HandleClosed()
        {
            Ixtevik.Tracer.AppTrace.Debug("中断", "[V:Setting]");

            // サブワークスペースへの引用を解除
            Ixtevik.Tracer.AppTrace.Debug("ページを非表示へ", "[V:Setting]");
            // Passing null makes no page active, and the text properties and SubWorkspace are
            // re-raised so the view clears them.
            ShowPrefer(null);
            OnPropertyChanged("PreviousButtonText");
            OnPropertyChanged("NextButtonText");
            OnPropertyChanged("ExitButtonText");
            OnPropertyChanged("SubWorkspace");

            // 閉じるコマンド
            Ixtevik.Tracer.AppTrace.Debug("閉じるコマンド実行", "[V:Setting]");
            CloseCommand.Execute(null);
        }

        public void Restore()
        {
            Ixtevik.Tracer.AppTrace.Debug("中断", "[V:Setting]");

            var layerManager = LayerManager.GetInstance();

            // 最初に戻す
            Ixtevik.Tracer.AppTrace.Debug("ページを最初に戻す", "[V:Setting]");
            // The list is rebuilt because its contents depend on the mode and on the current
            // LayerManager and AppConfig values. Rebuilding also updates _displayNameClose.
            Pages = IsMultiBoardsMode ? CreatePreferPageListForMultiBoards() : CreatePreferPageList();
            Pages.ToFirst();
            ShowPrefer(Pages.Current);
            UpdateTitleName();

            // In multi-board mode the existing service list is cleared.
            if (IsMultiBoardsMode)
            {
                layerManager.IProgram.ClearServiceList();
            }

            OnPropertyChanged("PreviousButtonText");
            OnPropertyChanged("NextButtonText");
            OnPropertyChanged("ExitButtonText");
            OnPropertyChanged("SubWorkspace");
        }

        #region プロパティ
        /// <summary>
        /// ページ
        /// </summary>
        private PreferPages Pages
        {
            // When no list exists, builds the standard list, never the multi-board one; Restore
            // replaces it for multi-board mode.
            get
            {
                if (_pages == null)
                {
                    _pages = CreatePreferPageList();
                }
                return _pages;
            }
            set
            {
                _pages = value;
            }
        }

        public PreferWorkspaceViewModel CurrentPageViewModel
        {
            get
            {
                // Returns null rather than building the list, unlike Pages.
                if (_pages == null)
                {
                    return null;
                }
                return _pages.Current;
            }
        }
        #endregion
        #region プライベートフィールド
        /// <summary>
        /// ページ
        /// </summary>
        PreferPages _pages;
        /// <summary>
        /// メインワークスペースのビューモデルのコレクション
        /// </summary>
        ObservableCollection<PreferWorkspaceViewModel> _workspaces;

        /// <summary>
        /// 編成設定から自動で[初回設定]を閉じる際にイベントが二重に実行されるのを防ぐ
        /// </summary>
        bool m_isSelfOkClosing = false;
        bool m_hadFirstPreferViewModelShown = false;
        bool m_isMultiBoardsMode = false;
        #endregion

        /// <summary>
        /// Ordered wizard pages kept as factories, invoked on each access, so every read fetches
        /// the page's singleton at that moment. The index starts at 0, and moving past either end
        /// throws.
        /// </summary>
        private class PreferPages
        {
            public PreferPages(IEnumerable<Func<PreferWorkspaceViewModel>> works)
            {
                if (works == null)
                {
                    throw new System.ArgumentNullException("works");
                }
                // Copied into an array, so later changes to the source list do not change the
                // pages.
                Pages = works.ToArray();
            }
            private Func<PreferWorkspaceViewModel>[] Pages;
            private int _nowIndex;
            public PreferWorkspaceViewModel this[int index]
            {
                // An index outside the array throws IndexOutOfRangeException.
                get { return Pages[index].Invoke(); }
            }
            public int CurrentIndex
            {
                get { return _nowIndex; }
            }

            public PreferWorkspaceViewModel Current
            {
                get { return Pages[_nowIndex].Invoke(); }
            }

            public bool IsFirst
            {
                get { return _nowIndex == 0; }
            }

            public bool IsLast
            {
                get
                {
                    return _nowIndex == Pages.Length - 1;
                }
            }

            public void ToPrev()
            {
                if (IsFirst)
                {
                    throw new InvalidOperationException("最初のページの前はありません．");
                }
                _nowIndex--;
            }

            public void ToNext()
            {
                if (IsLast)
                {
                    throw new InvalidOperationException("最後のページの次はありません．");
                }
                _nowIndex++;
            }

            public void ToFirst()
            {
                _nowIndex = 0;
            }
        }

        /// <summary>
        /// ページ一覧(表示順を作成する)
        /// </summary>
        /// <returns></returns>
        private PreferPages CreatePreferPageList()
        {
            // Fixed order with two optional pages, giving 5 to 7 pages. With both IsMultiBoards
            // and IsEnableOfflineRecord true there are 7, and the suffix becomes "/7]".
            var listSetting = new List<Func<PreferWorkspaceViewModel>>(8);
            listSetting.Add(() => TunerPreferViewModel.GetInstance());
            listSetting.Add(() => ScanPreferViewModel.GetInstance());
            if (LayerManager.GetInstance().IsMultiBoards)
            {
                listSetting.Add(() => CasContractInfoPreferViewModel.GetInstance());
            }
            if (AppConfig.IsEnableOfflineRecord)
            {
                listSetting.Add(() => DetachableContentsPreferViewModel.GetInstance());
            }
            listSetting.Add(() => CognitivePreferViewModel.GetInstance());
            listSetting.Add(() => ProgramThumbnailPreferViewModel.GetInstance());
            listSetting.Add(() => FinishPreferViewModel.GetInstance());
            _displayNameClose = string.Format("/{0}]", listSetting.Count);
            return new PreferPages(listSetting);
        }

        private PreferPages CreatePreferPageListForMultiBoards()
        {
            var listSetting = new List<Func<PreferWorkspaceViewModel>>(3);
            // Multi-board wizard with always three pages, so the suffix is "/3]".
            listSetting.Add(() => DetectedBoardNotificationPreferViewModel.GetInstance());
            listSetting.Add(() => ScanPreferViewModel.GetInstance());
            listSetting.Add(() => CasContractInfoPreferViewModel.GetInstance());
            _displayNameClose = string.Format("/{0}]", listSetting.Count);
            return new PreferPages(listSetting);
        }

        #region ページ表示メソッド
        /// <summary>
        /// ワークスペース一覧にページを設定し、アクティブにする
        /// </summary>
        /// <param name="workspaces"></param>
        void ShowPrefer(PreferWorkspaceViewModel workspace)
        {
            // すでにワークスペースに含まれる場合はスキップ
            if(workspace != null && !Workspaces.Contains(workspace))
            {
                Workspaces.Add(workspace);
            }
            SetActiveWorkspace(workspace);

        }

        /// <summary>
        /// Workspacesをスキャンし、渡されたワークスペースをアクティブにし
        /// そうでないワークスペースをアクティブ解除する
        /// </summary>
        /// <param name="workspaces"></param>
        void SetActiveWorkspace(PreferWorkspaceViewModel workspace)
        {
            if(workspace != null)
            {
                // 表示状態を設定
                workspace.IsSimplePrefer = true;
                // 残っている場合もあるので再設定する
                if (workspace.MainWindowViewModel == null)
                {
                    // Only filled when empty, so an existing reference is kept.
                    workspace.MainWindowViewModel = this.MainWindowViewModel;
                }
            }
            // The return value is treated as the workspace being deactivated, and the scan
            // clean-up below depends on it.
            var InactiveWorkspace = SetActiveSubWorkspace(workspace);

            // ビューソース取得
            var collectionView = CollectionViewSource.GetDefaultView(this.Workspaces);

            // ビューソースがnullではない場合
            if (collectionView != null)
            {
                // ワークスペースを設定
                collectionView.MoveCurrentTo(workspace);
            }

            if (workspace != null)
            {
                AppTrace.Info(workspace.GetType().FullName, CATEGORY);
                var scanInfo = workspace as ScanPreferViewModel;
                // Entering the scan page starts signal updates and attaches the scan handlers.
                // Leaving it detaches those handlers below, so revisits do not subscribe twice.
                if (scanInfo != null)
                {
                    scanInfo.StartUpdateSignalParameterCommand.Execute(null);
                    scanInfo.StartScan += OnStartChannelScan;
                    scanInfo.StopScan += OnStopChannelScan;
                }
            }

            var inactiveScanWorkspace = InactiveWorkspace as ScanPreferViewModel;
            if (inactiveScanWorkspace != null)
            {
                // 非表示ワークスペースはUI処理をブロックさせないように
                // スレッド化させて処理させる
                var updateSignal = new System.Threading.ThreadStart(() =>
                {
                    // Stopping signal updates runs on a new thread so the UI thread is not
                    // blocked.
                    inactiveScanWorkspace.StopUpdateSignalParameterCommand.Execute(null);
                });
                var thread = new System.Threading.Thread(updateSignal);
                thread.Start();
                inactiveScanWorkspace.StartScan -= OnStartChannelScan;
                inactiveScanWorkspace.StopScan -= OnStopChannelScan;
            }
        }
        #endregion
        /// <summary>
        /// Setting this refreshes the title only; the page list is rebuilt in Restore.
        /// </summary>
        public bool IsMultiBoardsMode
        {
            get { return m_isMultiBoardsMode; }
            set
            {
                m_isMultiBoardsMode = value;
                UpdateTitleName();
            }
        }

        #region プロパティー変更通知処理

        /// <summary>
        /// ワークスペース
        /// </summary>
        public ObservableCollection<PreferWorkspaceViewModel> Workspaces
        {
            get
            {
                // The handler is attached before the first page is added, so that page gets its
                // RequestClose subscription. ShowPrefer reads Workspaces again, but _workspaces is
                // already assigned, so the collection is not created twice.
                if (_workspaces == null)
                {
                    _workspaces = new ObservableCollection<PreferWorkspaceViewModel>();
                    // 初回設定画面時は、ワークスペース一覧に、最初の設定ページを追加しておく必要がある。
                    _workspaces.CollectionChanged += this.OnWorkspacesChanged;
                    ShowPrefer(Pages.Current);
                }
                return _workspaces;
            }
        }

        #endregion

        #region タイトル名
        // タイトル名書き換え
        private static readonly string m_displayNameMulti = AppConfig.AppName;
        /// <summary>
        /// Multi-board mode shows just the application name. Otherwise the title is the application
        /// name with "[初回設定 ", the page number and the suffix; page index 2 of 7 gives "[初回設定
        /// 3/7]". DisplayName is raised explicitly after the assignment.
        /// </summary>
        public void UpdateTitleName()
        {
            if (IsMultiBoardsMode)
            {
                this.DisplayName = m_displayNameMulti;
            }
            else
            {
                this.DisplayName = _displayName + _displayNameFirst + (Pages.CurrentIndex + 1).ToString() + _displayNameClose;
            }
            OnPropertyChanged("DisplayName");
        }
        #endregion
    } // FirstPreferViewModel
} // namespace Ixtevik.DTV_X.ViewModel
