/*
 * Switches one window among seven panels, one per PanelType, and keeps a History of visited panel
 * types so Back can return through them. Transit hides the sending panel, prepares the target from
 * MainWindowViewModel, hands the shared video-screen host from the old panel to the new one, shows
 * it, pushes it onto the history and raises PropertyChanged for CurrentPanel. Back steps the
 * history back, or falls back to the viewer, and repeats the hide, hand-over, show and notify
 * steps without preparing the target. Both point RcKbdManager's current element at the target
 * panel, and both need MainWindowViewModel set beforehand.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms.Integration;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.DTV_X.View.RemoconKeyboard;
using Ixtevik.DTV_X.View.RemoconWindow.ContentsList;
using Ixtevik.DTV_X.View.RemoconWindow.DetailInfo;
using Ixtevik.DTV_X.View.RemoconWindow.ReservationInfo;
using Ixtevik.DTV_X.View.RemoconWindow.ProgramSearch;
using Ixtevik.DTV_X.View.RemoconWindow.ReservationList;
using Ixtevik.DTV_X.View.RemoconWindow.Viewer;
using Ixtevik.DTV_X.View.SearchConditionWindow;

using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.View.RemoconWindow
{
	/// <summary>
	/// 画面主導型で使用できる特殊な UserControl をつくるための遷移アシストヘルパクラス.
	/// 
	/// パネルを遷移するときには
	/// Transit() を呼び出す. 引数には遷移先パネルの参照を必ず指定する.
	/// 
	/// 画面のビューモデルを関連付けるには
	/// MainWindowViewModel を
	/// Initialize() に指定して初期化する必要がある.
	/// </summary>
    internal class PanelTransitionController : ITransitionMediator, INotifyPropertyChanged
	{
        /// <summary>
        /// Set through the MainWindowViewModel property; the Initialize methods and
        /// SwitchToMouseViewerInMouseMode dereference it, so it must be assigned before the first
        /// successful Transit or Back.
        /// </summary>
        private MainWindowViewModel m_mainWinViewModel;
        /// <summary>
        /// The host last given to AddVideoScreen; TransitVideoScreen falls back to it when the
        /// panel being left hands back no host.
        /// </summary>
        private WindowsFormsHost m_videoScreenForm;
        private PropertyChangedEventHandler m_propertyChangedHandler;
        /// <summary>
        /// Each panel instance is created once in the constructor and reused on every visit, so a
        /// panel keeps whatever state it had when it was left.
        /// </summary>
        private Dictionary<PanelType, IViewPanel> m_panels;

        /// <summary>
        /// Holds MainViewer from the end of the constructor onward until Reset empties it.
        /// </summary>
        private History<PanelType> m_history = new History<PanelType>();

        public PanelTransitionController()
        {
			// パネル作成
            m_panels =
                new Dictionary<PanelType, IViewPanel>(5)
                    {
                        { PanelType.MainViewer, new RemoconViewer() },

                        {
                            PanelType.DetailInfo,
                            new RemoconDetailInfoView() { }
                        },

                        {
                            PanelType.ContentsList, new RemoconContentsList()
                        },

                        {
                            PanelType.ProgramSearch, new ProgramSearchUserControl()
                        },

                        {
                            PanelType.ReservationList, new RemoconReservationList()
                        },

                        {
                            PanelType.ProgramList, new PrgRemoteControl()
                        },

                        {
                            PanelType.TimerReservationInfo,
                            new RemoconCustomReservationInfo()
                        },
                    };

            // Every panel gets this controller as its ITransitionMediator before the first panel
            // is made current.
            foreach (IViewPanel panel in m_panels.Values)
			{
				// 視聴ビューには反映しないように常に control 側を指定
				// パネル作成後でないと処理できない
				panel.SetMediator(this);
			}

			// はじめは視聴ビュー
			m_history.Push(PanelType.MainViewer);
			OnCurrentPanelChanged();
            //カレントパネルに入力イベントを向ける
            RcKbdManager.GetInstance().CurrentElement = m_panels[PanelType.MainViewer] as IInputElement;
		}

        /// <summary>
        /// Null when the history is empty, as after Reset, or when the panel is not a UserControl.
        /// </summary>
        public UserControl CurrentPanel
        {
            get { return CurrentIViewPanel as UserControl; }
        }

        /// <summary>
        /// Reports MainViewer when the history is empty, so an empty history and being on the
        /// viewer read the same here.
        /// </summary>
        public PanelType CurrentPanelType
        {
            get
            {
                return !this.m_history.HasCurrent
                           ? PanelType.MainViewer
                           : this.m_history.GetCurrent();
            }
        }

        /// <summary>
        /// Reads the last entry of History's earlier-panels list, not the Back stack, so it can
        /// differ from where Back would go; MainViewer when that list is empty.
        /// </summary>
        public PanelType PreviousPanelType
        {
            get
            {
                return !this.m_history.CanGoPrevious
                           ? PanelType.MainViewer
                           : this.m_history.GetPrevious();
            }
        }

        public MainWindowViewModel MainWindowViewModel
        {
            get
            {
                return m_mainWinViewModel;
            }
            // A non-null model binds the viewer panel's DataContext one way to its TabViewModel
            // property; null clears every binding on that panel instead.
            set
            {
                var dependencyObj = m_panels[PanelType.MainViewer] as DependencyObject;
                if (value == null)
                {
                    BindingOperations.ClearAllBindings(dependencyObj);
                }
                else
                {
                    BindingOperations.SetBinding(
                        dependencyObj,
                        FrameworkElement.DataContextProperty,
                        new Binding("TabViewModel")
                        {
                            Source = value,
                            Mode = BindingMode.OneWay,
                        });
                }
                m_mainWinViewModel = value;
            }
        }

		/// <summary>
		/// 現在表示中のパネルを取得する
		/// </summary>
		private IViewPanel CurrentIViewPanel
		{
			get { return m_history.HasCurrent ? m_panels[m_history.GetCurrent()] : null; }
		}

		/// <summary>
		/// ビデオスクリーンを現在のパネルに付け外しする仕組み
		/// </summary>
        public void AddVideoScreen(WindowsFormsHost host)
		{
			// The host is stored even with no current panel, so a later transition can still hand
			// it over.
			m_videoScreenForm = host;
			// 重複登録確認
			if (m_history.HasCurrent)
			{
				m_panels[m_history.GetCurrent()].AddVideoScreen(host);
			}
		}

        /// <summary>
        /// Returns the stored host, not the one the current panel gives back, and forgets the
        /// stored reference.
        /// </summary>
        public WindowsFormsHost RemoveVideoScreen()
		{
            WindowsFormsHost result = m_videoScreenForm;
			m_videoScreenForm = null;

			// 重複登録確認
			if (m_history.HasCurrent)
			{
				m_panels[m_history.GetCurrent()].RemoveVideoScreen();
			}
			return result;
		}

        /// <summary>
        /// 過去のパネルの階層をクリアする
        /// </summary>
        public void CleaerHistory()
        {
            // Drops the Back stack and the earlier-panels list but keeps the current panel, so the
            // next Back goes to MainViewer.
            this.m_history.ClearPast();
        }

		/// <summary>
		/// 表示の準備をする
		/// </summary>
		public void Reset()
		{
			// Does nothing on an empty history; otherwise the current panel only loses its video
			// screen and is not hidden, after which CurrentPanel reads null and the next Transit
			// has no sender.
			if (m_history.HasCurrent)
			{

				m_panels[m_history.GetCurrent()].RemoveVideoScreen();
                m_history.Clear();
                this.OnCurrentPanelChanged();
			}
		}

        /// <summary>
        /// The sender is the current panel, or null on an empty history, which skips the hide step
        /// and sends DetailInfo down its default branch.
        /// </summary>
        public bool Transit(PanelType nextPanelType, object param)
        {
            IViewPanel currentPanel = m_history.HasCurrent ? m_panels[m_history.GetCurrent()] : null;

            return Transit(currentPanel, nextPanelType, param);
        }

		/// <summary>
		/// パネルを遷移する.
		/// </summary>
		/// <param name="sender">前のパネル</param>
		/// <param name="nextPanel">遷移先のパネル</param>
		/// <returns>ビューが変わるなら true、同じなら false</returns>
		public bool Transit(IViewPanel sender, PanelType nextPanel, object param)
		{
			AppTrace.Debug("Enter Transit : nextPanel = " + nextPanel, "[V:Transit]");
            // The keyboard target moves before any other check, so it changes even when the target
            // is already current and false is returned.
            if (m_panels.ContainsKey(nextPanel))
            {
                RcKbdManager.GetInstance().CurrentElement = m_panels[nextPanel] as IInputElement;
            }
            // Re-selecting the current panel neither pushes history nor moves the video screen:
            // ProgramList only calls Init(false), ContentsList only calls
            // ShowContentsListWithoutLoad, any other type does nothing, and false is returned.
            if (m_history.HasCurrent &&
				m_history.GetCurrent() == nextPanel)
			{
				// 現在のパネルと、Transit 先が同じ
				AppTrace.Debug("遷移先と現在のパネルが同じ", "[V:Transit]");
				if (nextPanel == PanelType.ProgramList)
				{
					AppTrace.Debug("Transit : nextPanel = PanelType.ProgramListのときは、番組情報の更新だけ行う", "[V:Transit]");
					PrgRemoteControl prgRemoteCtrl = m_panels[PanelType.ProgramList] as PrgRemoteControl;
					if (prgRemoteCtrl == null)
					{
						throw new System.InvalidOperationException("番組表パネルが登録されていません");
					}
					prgRemoteCtrl.Init(false);
				}
				else if (nextPanel == PanelType.ContentsList)
				{
					AppTrace.Debug("Transit : nextPanel = PanelType.ContentsListのときは、フォーカス処理だけ行う", "[V:Transit]");
					RemoconContentsList remoconContentsList = m_panels[PanelType.ContentsList] as RemoconContentsList;
					if (remoconContentsList == null)
					{
						throw new System.InvalidOperationException("録画一覧パネルが登録されていません");
					}
					remoconContentsList.ShowContentsListWithoutLoad();
				}
				return false;
			}

            // The sender is hidden before the target is prepared; if an Initialize method throws,
            // the sender stays hidden and the history is not pushed.
            if (sender != null)
            {
                // 各検索条件WIndowを閉じる
                SearchConditionWindowManager.GetInstance().CloseAllSearchWindow();
                sender.Hide();
            }

            // 遷移先のパネルを初期化する
            switch (nextPanel)
            {
                case PanelType.MainViewer:
                    InitializeMainView(sender);
                    break;
                case PanelType.DetailInfo:
                    // A param that is not a ContentMetadata becomes null through as, and
                    // InitializeDetailInfoView then throws ArgumentNullException.
                    InitializeDetailInfoView(sender, param as ContentMetadata);
                    break;
                case PanelType.ContentsList:
                    InitializeContentsListView(sender);
                    break;
                case PanelType.ReservationList:
                    InitializeReservationListView(sender);
                    break;
                case PanelType.ProgramList:
                    InitializeProgramListView(sender);
                    break;
                case PanelType.ProgramSearch:
                    InitializeProgramSearchView(sender);
                    break;
                case PanelType.TimerReservationInfo:
                    // A param of another type reaches the panel as null; nothing checks it here.
                    InitializeTimerReservationView(sender, param as CustomReservationInfoOpeningParam);
                    break;
                // Reached only for a PanelType without a case above; the sender has already been
                // hidden and nothing is pushed.
                default:
                    // 不明な行き先が指定された
                    return false;
            }

            // 前のパネルからビデオスクリーンを取り外す
            TransitVideoScreen(sender, m_panels[nextPanel]);

            // 新しいパネルを表示
            m_panels[nextPanel].Show();

			// 依存関係があるので順番には注意
            m_history.Push(nextPanel);
			// The push has to precede the notification, because CurrentPanel reads the top of the
			// history; the mouse-mode check runs last with the new panel already current.
			OnCurrentPanelChanged();
			SwitchToMouseViewerInMouseMode(nextPanel);

			return true;
		}

		/// <summary>
		/// パネルを戻る
		/// </summary>
        public void Back()
		{
            // ひとつ戻る
            PanelType nextPanel;

			// The panel being left is captured before the history moves, since GetCurrent
			// afterwards returns the target.
			IViewPanel sender = null;
			if (m_history.HasCurrent)
			{
				sender = m_panels[m_history.GetCurrent()];
			}

			// With no older entry, MainViewer is pushed on top of the current panel, so the panel
			// being left lands on the Back stack and a second Back returns to it; on an empty
			// history the push only makes MainViewer current and sender stays null. History.Back
			// does not touch the earlier-panels list, so PreviousPanelType is not stepped back.
			if (m_history.CanBack)
			{
                m_history.Back();
                nextPanel = m_history.GetCurrent();
			}
			else
			{
				// 視聴パネル
                m_history.Push(PanelType.MainViewer);
                nextPanel = PanelType.MainViewer;
			}

			// 前のパネルを非表示にする
			if (sender != null)
			{
				sender.Hide();
			}

            // 前のパネルからビデオスクリーンを取り外す
            IViewPanel nextPanelControl = m_panels[nextPanel];
            // Same video-screen hand-over as in Transit, but no Initialize method runs and search
            // windows are not closed, so the target is shown as it was left.
            TransitVideoScreen(sender, nextPanelControl);

            nextPanelControl.Show();
			
			// 依存関係があるので順番には注意
			OnCurrentPanelChanged();
            //カレントパネルに入力イベントを向ける
            RcKbdManager.GetInstance().CurrentElement = nextPanelControl as IInputElement;
            SwitchToMouseViewerInMouseMode(nextPanel);
		}

        /// <summary>
        /// マウスモードで視聴パネルに移ったら、マウスビューに遷移させる (視聴パネルは出して今のパネルにしてある)
        /// </summary>
        private void SwitchToMouseViewerInMouseMode(PanelType nextPanel)
        {
            // MainWindowViewModel is dereferenced for every target type, not only MainViewer, so a
            // null model throws here.
            MainWindowViewModel.WindowMode windowMode;
            this.MainWindowViewModel.GetWindowMode(out windowMode);
            if (windowMode == MainWindowViewModel.WindowMode.MOUSE_MODE && nextPanel == PanelType.MainViewer)
            {
                // マウスモードの場合は、マウスビューに遷移させる
                (Application.Current as App).SwitchViewerType(App.ViewerType.MouseViewer);
            }
        }

		/// <summary>
		/// パネルの複数を選択モードのリセットをする
		/// </summary>
		public void ResetMultipleSelectMode()
		{
			AppTrace.Debug("Enter ResetMultipleSelectMode", "[V:Transit]");
			if (!m_history.HasCurrent)
			{
				AppTrace.Debug("Exit ResetMultipleSelectMode : HasCurrent = false", "[V:Transit]");
				return;
			}

			// Only the reservation list and contents list have a multi-select mode reset here; any
			// other current panel is left as it is.
			PanelType tagetPanel = m_history.GetCurrent();
			if (tagetPanel == PanelType.ReservationList)
			{
				RemoconReservationList reservationListPanel = m_panels[PanelType.ReservationList] as RemoconReservationList;
				if (reservationListPanel != null)
				{
					reservationListPanel.ResetMultipleSelectMode();
				}
			}
			else if (tagetPanel == PanelType.ContentsList)
			{
				RemoconContentsList contentsListPanel = m_panels[PanelType.ContentsList] as RemoconContentsList;
				if (contentsListPanel != null)
				{
					contentsListPanel.ResetMultipleSelectMode();
				}
			}
			
			AppTrace.Debug("Exit ResetMultipleSelectMode : tagetPanel = " + tagetPanel, "[V:Transit]");
		}
		/// <summary>
		/// プロパティ変更通知
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			// Backed by an explicit delegate field that OnCurrentPanelChanged invokes, always with
			// the property name CurrentPanel.
			add { m_propertyChangedHandler += value; }
			remove { m_propertyChangedHandler -= value; }
		}

        /// <summary>
        /// ビデオスクリーンを挿抜する
        /// </summary>
        /// <param name="previousPanel">前のパネル</param>
        /// <param name="nextPanel">次のパネル</param>
        private void TransitVideoScreen(IViewPanel previousPanel, IViewPanel nextPanel)
        {
            // Both steps are wrapped so a failure is logged and the transition still continues.
            WindowsFormsHost vsPanelHost = null;
            try
            {
                if (previousPanel != null)
                {
                    vsPanelHost = previousPanel.RemoveVideoScreen();
                }
            }
            catch (System.Exception exp)
            {
                AppTrace.Error(exp.Message + "\n" + exp.Source + "\n" + exp.StackTrace,
                               "[V:Transit]");
            }

            // Used when the panel being left returns no host, when it throws, or when there is no
            // previous panel; with no stored host either, null is passed to the next panel.
            if (vsPanelHost == null)
            {
                AppTrace.Info("TransitVideoScreen : host = null", "[V:Transit]");
                vsPanelHost = m_videoScreenForm;
            }
            try
            {
                // 次のパネルにビデオスクリーンを付加する
                AppTrace.Info("Add VideoScreen", "[V:Transit]");
                (nextPanel as IViewPanel).AddVideoScreen(vsPanelHost);
            }
            catch (System.Exception exp2)
            {
                AppTrace.Error(exp2.Message + "\n" + exp2.Source + "\n" + exp2.StackTrace,
                               "[V:Transit]");
            }
        }

        /// <summary>
        /// 視聴ビューの初期化
        /// </summary>
        private void InitializeMainView(IViewPanel sender)
        {
            // ビューの初期化に失敗する可能性は無いものと仮定
            // MVVMの考えに基づくと、ViewModelを通して
            // データ供給してくれるはずなので
            RemoconViewer control = m_panels[PanelType.MainViewer] as RemoconViewer;
            // Only checks the viewer panel's type; sender is not used.
            if (control == null)
            {
                throw new System.InvalidOperationException("視聴パネルが登録されていません");
            }
        }

        /// <summary>
        /// 番組情報詳細振る舞い
        /// </summary>
        /// <param name="sender">前のパネル</param>
        /// <param name="metaData">詳細を取得したいコンテンツ情報</param>
        private void InitializeDetailInfoView(IViewPanel sender, ContentMetadata metaData)
        {
            if (metaData == null)
            {
                throw new System.ArgumentNullException("metaData");
            }
			// パネルを取得
            RemoconDetailInfoView control = m_panels[PanelType.DetailInfo] as RemoconDetailInfoView;
            if (control == null)
            {
                throw new System.InvalidOperationException("詳細パネルが登録されていません");
            }

            // The sender's type picks which part of metaData feeds the view: IsPlaying for the
            // viewer and for null or other senders, ContentId for the contents list, ReservationId
            // for the reservation list, and the whole metadata for the program list and program
            // search. Each branch first initialises the panel with DetailInfoWindowViewModel.
            if (sender is RemoconViewer)
            {
                control.Initialize(this.MainWindowViewModel.DetailInfoWindowViewModel);
                control.CreateDetailViewingInfo(metaData.IsPlaying);
            }
            else if (sender is RemoconContentsList)
            {
				control.Initialize(this.MainWindowViewModel.DetailInfoWindowViewModel);
                control.CreateDetailRecordInfo(metaData.ContentId);
            }
            else if (sender is RemoconReservationList)
            {
                control.Initialize(this.MainWindowViewModel.DetailInfoWindowViewModel);
                control.CreateDetailInfoReserve(metaData.ReservationId);
            }
            else if (sender is PrgRemoteControl)
            {
                control.Initialize(this.MainWindowViewModel.DetailInfoWindowViewModel);
                control.CreateDetailInfoEPG(metaData);
            }
            else if (sender is ProgramSearchUserControl)
            {
                control.Initialize(this.MainWindowViewModel.DetailInfoWindowViewModel);
                control.CreateDetailInfoEPG(metaData);
            }
            else
            {
				control.Initialize(this.MainWindowViewModel.DetailInfoWindowViewModel);
                control.CreateDetailViewingInfo(metaData.IsPlaying);
            }
        }

        /// <summary>
        /// 録画一覧の初期化
        /// </summary>
        private void InitializeContentsListView(IViewPanel sender)
        {
			AppTrace.Debug("Enter : InitializeContentsListView", "[V:Transit]");

			// パネルを取得
			RemoconContentsList control = m_panels[PanelType.ContentsList] as RemoconContentsList;
            if (control == null)
            {
                throw new System.InvalidOperationException("録画一覧パネルが登録されていません");
            }
            // Reached through SubWindowViewModel; no other setup call is made for this panel here.
            control.DataContext = this.MainWindowViewModel.SubWindowViewModel.ContentsListViewModel;
			
			AppTrace.Debug("Exit : InitializeContentsListView", "[V:Transit]");
        }

        /// <summary>
        /// 予約一覧の初期化
        /// </summary>
        private void InitializeReservationListView(IViewPanel sender)
        {
            // パネルを取得
			RemoconReservationList control = m_panels[PanelType.ReservationList] as RemoconReservationList;
            if (control == null)
            {
                throw new System.InvalidOperationException("予約一覧パネルが登録されていません");
            }
            control.DataContext = this.MainWindowViewModel.SubWindowViewModel.ReservationListViewModel;
			// Init runs on every transition into this panel, after DataContext is assigned.
			control.Init();
        }

        /// <summary>
        /// 番組検索の初期化
        /// </summary>
        private void InitializeProgramSearchView(IViewPanel sender)
        {
            // パネルを取得
            ProgramSearchUserControl control = m_panels[PanelType.ProgramSearch] as ProgramSearchUserControl;
            if (control == null)
            {
                throw new System.InvalidOperationException("番組検索パネルが登録されていません");
            }
            // The search panel is given the ProgramListViewModel from SubWindowViewModel.
            control.DataContext = this.MainWindowViewModel.SubWindowViewModel.ProgramListViewModel;
        }


        /// <summary>
        /// 番組表振る舞い
        /// </summary>
        private void InitializeProgramListView(IViewPanel sender)
        {
			AppTrace.Debug("Enter : InitializeProgramListView", "[V:Transit]");
			
			// パネルを取得
            PrgRemoteControl control = m_panels[PanelType.ProgramList] as PrgRemoteControl;
            if (control == null)
            {
                throw new System.InvalidOperationException("番組表パネルが登録されていません");
            }
            // Unlike the other panels, the program list gets the whole MainWindowViewModel;
            // Init(true) runs here, whereas a Transit to the already current program list calls
            // Init(false).
            control.DataContext = this.MainWindowViewModel;
            control.Init(true);

            AppTrace.Debug("Exit : InitializeProgramListView", "[V:Transit]");
        }

        private void InitializeTimerReservationView(IViewPanel sender, CustomReservationInfoOpeningParam param)
        {
            // パネルを取得
			RemoconCustomReservationInfo control = m_panels[PanelType.TimerReservationInfo] as RemoconCustomReservationInfo;
            if (control == null)
            {
                throw new System.InvalidOperationException("カスタム予約パネルが登録されていません");
            }
            control.DataContext = this.MainWindowViewModel.SubWindowViewModel.CustomReservationViewModel;

            // DataContext is assigned first, then initialize receives the opening param, which may
            // be null.
            control.initialize(param);
        }

        /// <summary>
        /// Only CurrentPanel is named, so listeners that need CurrentPanelType or PreviousPanelType
        /// must read them again on this event.
        /// </summary>
        private void OnCurrentPanelChanged()
		{
			if (m_propertyChangedHandler != null)
			{
				m_propertyChangedHandler(this, new PropertyChangedEventArgs("CurrentPanel"));
			}
		}
	}

    /// <summary>
    /// 過去の履歴
    /// </summary>
    /// <typeparam name="T">要素の型</typeparam>
    class History<T> : IEnumerable<T>, IEnumerable // IEnumerable を実装しているおかげで他の機能を使える
    {
        /// <summary>
        /// Meaningful only while m_isEmpty is false.
        /// </summary>
        private T m_current;
        /// <summary>
        /// Older elements, newest on top; Back pops from here.
        /// </summary>
        private Stack<T> m_oldStack;
        /// <summary>
        /// Push appends the outgoing current element here as well, but Back never removes from it,
        /// so it follows pushes rather than the Back path; only GetPrevious reads it.
        /// </summary>
        private List<T> m_panelHistory;
        //  List<T> は Stack と異なり、現在の位置より古い要素を削除できる

        private bool m_isEmpty = true;

        // 以下= 公開メンバーと委譲メンバー ==================
        /// <summary>
        /// 空の History を作成します。
        /// </summary>
        public History()
        {
            m_oldStack = new Stack<T>();
            m_panelHistory = new List<T>();
        }

        /// <summary>
        /// 指定されているコレクションから要素をコピーする History のインスタンスを初期化し、読み込み位置を、最も古い要素の前に設定します。
        /// </summary>
        /// <param name="collection">コピー元のコレクション</param>
        public History(IEnumerable<T> collection)
        {
            if (collection == null)
            {
                throw new System.ArgumentNullException("collection");
            }

            // Stack<T>(collection) pushes in enumeration order, so the last element ends on top
            // and becomes current: {A, B, C} gives current C and Back order B, then A; the
            // earlier-panels list still starts empty.
            m_oldStack = new Stack<T>(collection);
            m_panelHistory = new List<T>();

            if (0 < m_oldStack.Count)
            {
                m_current = m_oldStack.Pop();
                m_isEmpty = false;
            }
        }
        /// <summary>
        /// この History が格納している要素数を取得します。
        /// </summary>
        public int Count
        {
            get
            {
                // Counts the current element plus the Back stack; the earlier-panels list is not
                // included.
                return (m_isEmpty) ? 0 : 1 + m_oldStack.Count;
            }
        }

        /// <summary>
        /// 1つ前の要素に戻れるか？
        /// </summary>
        public bool CanBack
        {
            get
            {
                return 0 < m_oldStack.Count;
            }
        }

        /// <summary>
        /// 前の要素が存在するか?
        /// </summary>
        public bool CanGoPrevious
        {
            get
            {
                return 0 < m_panelHistory.Count;
            }
        }

        /// <summary>
        /// 要素が存在するか
        /// </summary>
        public bool HasCurrent
        {
            get
            {
                return false == m_isEmpty;
            }
        }

        /// <summary>
        /// 現在を含む要素を全部消す
        /// </summary>
        public void Clear()
        {
            this.ClearPast();
            // After Clear, GetCurrent, Back and GetPrevious throw until the next Push.
            m_current = default(T);
            m_isEmpty = true;
        }

        /// <summary>
        /// Keeps the current element, and CanBack and CanGoPrevious both become false.
        /// </summary>
        public void ClearPast()
        {
            m_oldStack.Clear();
            m_panelHistory.Clear();
        }
        /// <summary>
        /// 現在の要素を取得する
        /// </summary>
        public T GetCurrent()
        {
            if (m_isEmpty)
            {
                throw new System.InvalidOperationException("History<T> が空です");
            }
            return m_current;
        }

        /// <summary>
        /// 古い方に移動する
        /// </summary>
        public void Back()
        {
            if (m_isEmpty)
            {
                throw new System.InvalidOperationException("History<T> が空です");
            }
            if (m_oldStack.Count <= 0)
            {
                throw new System.InvalidOperationException("戻る過去履歴が存在しません");
            }

            // The element being left is dropped; there is no forward stack to return to it.
            m_current = m_oldStack.Pop();
        }

        /// <summary>
        /// 過去の要素を取得する
        /// </summary>
        public T GetPrevious()
        {
            if (m_isEmpty)
            {
                throw new System.InvalidOperationException("History<T> が空です");
            }
            if (m_panelHistory.Count == 0)
            {
                throw new System.InvalidOperationException("戻る過去履歴が存在しません");
            }

            // The element that was current just before the most recent Push; Back calls do not
            // change it.
            return m_panelHistory[m_panelHistory.Count - 1];
        }


        /// <summary>
        /// 新しい要素を積む
        /// </summary>
        /// <param name="item">積む要素</param>
        public void Push(T item)
        {
            // The first Push into an empty History only sets the current element; later pushes
            // move the old current onto both the Back stack and the earlier-panels list.
            if (false == m_isEmpty)
            {
                m_oldStack.Push(m_current);

                const int max = 10;
                // The trim runs before the add and only above 10, so the list settles at 11:
                // holding 11, it drops the oldest and adds one, giving 11 again. The Back stack
                // has no cap.
                if (m_panelHistory.Count > max)
                {
                    m_panelHistory.RemoveAt(0);
                }
                m_panelHistory.Add(m_current);
            }

            m_isEmpty = false;
            m_current = item;
        }

        // 以下= インターフェース IEnumerable<T> を実装 =============

        /// <summary>
        /// コレクションを反復処理する列挙子を返します。
        /// </summary>
        /// <returns>コレクションを反復処理するために使用できる IEnumerator<T> オブジェクト。</returns>
        public IEnumerator<T> GetEnumerator()
        {
            // ビューからの見栄えとしては typeT の順
            if (false == m_isEmpty)
            {
                // Yields newest first: the current element, then the Back stack from top down; the
                // earlier-panels list is not enumerated.
                yield return m_current;
            }

            foreach (T old in m_oldStack)
            {
                yield return old;
            }
        }

        // 以下= インターフェース IEnumerable を実装 ============

        /// <summary>
        /// IEnumerator<T> のみを使用する
        /// foreach などの便利な IEnumerable 向けの機能が使えるようになる。
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
