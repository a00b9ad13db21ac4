/*
 * Backs the remote reservation login settings page. It keeps the user ID and password, and loads
 * and saves them in the ICommand parameter through AppSetting when AppConfig.IsIEPG is true. On
 * the connect command it asks for confirmation. Then, under MainWindowViewModel.s_syncModel, it
 * merges pending frequency, login and client fields into the stored parameter, refreshes the
 * storage spaces and starts a sync through RemoteReserveViewModel. Outside the lock it shows a
 * modal progress window. The sync event handlers, subscribed only while the page is active, clear
 * isConnecting, close that window through RequestToCloseDialog and show the result on the UI
 * thread.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Ixtevik.DTV_X.Config;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Model;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// リモート予約ログイン設定画面ビューモデルクラス
    /// </summary>
    public class RemoteReservationLoginPreferViewModel: PreferWorkspaceViewModel
    {
        /// <summary>
        /// 画面名
        /// </summary>
        private const string _displayName = "ログイン";
        #region 概要文字列
        /// <summary>
        /// 特定出荷先向け概要文字列
        /// </summary>
        private const string _prefaceForPelvitia = "Gガイド.テレビ王国のユーザーIDとパスワードを入力します。\n\nユーザーIDとパスワードを入力して、[OK]または[適用]ボタンをクリックすると、電源投入時、スリープ、" +
            "\n休止状態からの復帰時、DigitalTVboxの起動時、接続頻度の設定時にリモート予約の同期が行われます。" +
            "\n画質や接続頻度の設定をすぐにGガイド.テレビ王国に適用したい場合は、[接続]ボタンをクリックしてください。";
        /// <summary>
        /// 概要文字列
        /// </summary>
        private const string _preface = "Gガイド.テレビ王国のユーザーIDとパスワードを入力します。\n\nユーザーIDとパスワードを入力して、[OK]または[適用]ボタンをクリックすると、電源投入時、スリープ、" +
            "\n休止状態からの復帰時、StationTV Xの起動時、接続頻度の設定時にリモート予約の同期が行われます。" +
            "\n画質や接続頻度の設定をすぐにGガイド.テレビ王国に適用したい場合は、[接続]ボタンをクリックしてください。";
        #endregion 概要文字列
        /// <summary>
        /// クライアント種別
        /// </summary>
        private const string CLIENT_TYPE = "//IXTEVIK CORPORATION//StationTV IC 4.0//JA";
        /// <summary>
        /// クライアント名 特定出荷先向け
        /// </summary>
        private const string CLIENT_NAME_FOR_PELVITIA = "DigitalTVbox";
        /// <summary>
        /// クライアント名
        /// </summary>
        private const string CLIENT_NAME = "StationTV X";
        /// <summary>
        /// トレース名
        /// </summary>
        private const string TRACE_NAME = "[Setting] [RemoteRsvLogin]";
        /// <summary>
        /// スペース作成中エラーダイアログのメッセージ
        /// </summary>
        private const string MSG01_10 = "チャンネルスキャンが完了していません。[メニュー]-[設定]-[テレビ設定]-[地域/チャンネルスキャン]から実行してください。";
        #region メッセージ
        /// <summary>
        /// 接続確認ダイアログのメッセージ。
        /// </summary>
        private const string MSG13_52 = "設定内容を登録するために、インターネット経由で" +
            "Gガイド.テレビ王国のサーバーに接続します。\n接続を開始してよろしいですか？";
        /// <summary>
        /// 入力ミスメッセージ
        /// </summary>
        private const string MSG13_53 = "ユーザーIDまたはパスワードに誤りがあります。";
        /// <summary>
        /// 接続成功メッセージ
        /// </summary>
        private const string MSG13_54 = "サーバーとの接続に成功しました。";
        /// <summary>
        /// 接続失敗メッセージ
        /// </summary>
        private const string MSG13_55 = "サーバーとの接続に失敗しました。";
        /// <summary>
        /// 接続処理中メッセージ
        /// </summary>
        private const string MSG13_56 = "サーバーに接続しています…";

        /// <summary>
        /// OnConnectCommand shows this when the effective frequency setting leaves no connection
        /// enabled. It only warns; the connect carries on after it.
        /// </summary>
        private const string MSG13_57 = "接続頻度が設定されていません。\n[一定時間毎に接続する]を選ぶか、[指定時刻に接続する]で時刻を指定してください。";
        #endregion メッセージ
        /// <summary>
        /// シングルトンインスタンス
        /// </summary>
        private static RemoteReservationLoginPreferViewModel _remoteReservationLoginPreferViewModel = null;
        /// <summary>
        /// 接続処理中に終了させる場合に発生するイベントのデリゲートオブジェクト
        /// </summary>
        private event Action RequestToCloseDialog = null;
        /// <summary>
        /// コネクトコマンド
        /// </summary>
        private RelayCommand _connectCommand;

        /// <summary>
        /// Set to true just before StartSettingSync. It is cleared by either sync handler, or at
        /// once if the start fails. ShowProgressWindow reads it to decide whether to block in
        /// ShowDialog, so it must not stay true when no handler will clear it and close the window.
        /// </summary>
        private bool isConnecting = false;
        /// <summary>
        /// シングルトンコンストラクタ。
        /// </summary>
        private RemoteReservationLoginPreferViewModel()
        {
        }
        /// <summary>
        /// リモート予約ログイン設定画面のインスタンスを返す。
        /// </summary>
        /// <returns>コンフィグのインスタンス</returns>
        public static RemoteReservationLoginPreferViewModel GetInstance()
        {
            // The instance is created lazily on the first call, and every later call returns that
            // same object. Each caller and the Workspace property therefore share its fields,
            // including isConnecting and the pending login values.
            if (_remoteReservationLoginPreferViewModel == null)
            {
                _remoteReservationLoginPreferViewModel = new RemoteReservationLoginPreferViewModel();
            }
            return _remoteReservationLoginPreferViewModel;
        }
        #region PreferWorkspaceViewModel (ライフサイクルメソッド)
        /// <summary>
        /// ワークスペースをアクティブにする
        /// </summary>
        public override void ActiveWorkspace(PreferWorkspaceViewModel oldSubWorkspace)
        {
            AppTrace.Debug("リモート予約ログイン設定画面 アクティブ処理開始", TRACE_NAME);

            // Each activation adds one subscription per event, and InactiveWorkspace removes one.
            // Activation and deactivation must therefore alternate. Two activations in a row would
            // run every handler twice per sync event, showing the result message twice.
            EventDispatcher.SettingSyncStart += new EventDispatcherHandler(this.EventDispatcher_SettingSyncStart);
            EventDispatcher.SettingSyncComplete += new EventDispatcherHandler(this.EventDispatcher_SettingSyncComplete);
            EventDispatcher.SettingSyncError += new EventDispatcherHandler(this.EventDispatcher_SettingSyncError);

            // AppSetting is taken from LayerManager again on every activation. ReadSettings,
            // WriteSettings and OnConnectCommand all read and write the ICommand parameter through
            // it.
            this.AppSetting = LayerManager.GetInstance().IAppSetting;

            // The handlers and AppSetting are already in place when the base activation runs.
            base.ActiveWorkspace(oldSubWorkspace);
        }

        /// <summary>
        /// ワークスペースを非アクティブにする
        /// </summary>
        public override void InactiveWorkspace(PreferWorkspaceViewModel newSubWorkspace)
        {
            AppTrace.Debug("リモート予約ログイン設定画面 非アクティブ処理開始", TRACE_NAME);

            // Once removed, a sync that ends after the page is left neither clears isConnecting
            // nor closes a progress window through this view model.
            EventDispatcher.SettingSyncStart -= this.EventDispatcher_SettingSyncStart;
            EventDispatcher.SettingSyncComplete -= this.EventDispatcher_SettingSyncComplete;
            EventDispatcher.SettingSyncError -= this.EventDispatcher_SettingSyncError;

            base.InactiveWorkspace(newSubWorkspace);
        }

        #endregion

        #region PreferWorkspaceViewModel (パブリックメソッドの実装、および抽象メソッドと同じ型と引数とを持ったメソッドの定義)
        /// <summary>
        /// 画面名
        /// </summary>
        public override string DisplayName
        { get { return _displayName; } }
        /// <summary>
        /// 概要文字列の前文
        /// </summary>
        public string Preface
        {
            get
            {
                // ClientName branches on the same flag, so the preface text and the client name
                // sent with the parameter always match.
                if (AppConfig.IsPelvitiaDest)
                {
                    return _prefaceForPelvitia;
                }

                return _preface;
            }
        }
        /// <summary>
        /// 実際に画面を表示するためのViewに対して公開しているプロパティ。
        /// </summary>
        public WorkspaceViewModel Workspace
        { get { return _remoteReservationLoginPreferViewModel; } }

        /// <summary>
        /// ユーザーID
        /// </summary>
        private string m_userID = string.Empty;
        /// <summary>
        /// ユーザーIDの取得または設定
        /// </summary>
        public string UserID
        {
            get
            {
                return m_userID;
            }
            set
            {
                // Only a real change sets IsSettingChanged. OnConnectCommand copies the ID and
                // password into the parameter only when that flag is set. ReadSettings also
                // assigns through this setter, so loading a stored ID that differs from the
                // current one sets the flag too.
                if (m_userID != value)
                {
                    m_userID = value;
                    IsSettingChanged = true;
                    OnPropertyChanged("UserID");
                }
            }
        }
        /// <summary>
        /// ログインパスワード
        /// </summary>
        private string m_loginPassword = string.Empty;
        /// <summary>
        /// ログインパスワードの取得または設定
        /// </summary>
        public string LoginPassword
        {
            get
            {
                return m_loginPassword;
            }
            set
            {
                // Uses the same change check as UserID, but raises no PropertyChanged. A view
                // bound here is therefore not told when ReadSettings loads a stored password.
                if (m_loginPassword != value)
                {
                    m_loginPassword = value;
                    IsSettingChanged = true;
                }
            }
        }
        /// <summary>
        /// Gガイド.テレビ王国のサーバーにログインしてみるコマンド
        /// </summary>
        public ICommand ConnectCommand
        {
            get
            {
                // The command is created once, on the first read. Its parameter is ignored, and
                // OnConnectCommand does all the work.
                if (_connectCommand == null)
                {
                    _connectCommand = new RelayCommand(param => this.OnConnectCommand());
                }
                return _connectCommand;
            }
        }
        /// <summary>
        /// 接続コマンドを実行する
        /// </summary>
        public void OnConnectCommand()
        {
            AppTrace.Debug("Enter OnConnectCommand", TRACE_NAME);
            
            // The default button is No. Any answer other than Yes ends the method before the
            // parameter is read, so nothing is saved and no sync starts.
            MessageBoxResult messageBoxResult = MessageBox.Show(MSG13_52,
                "",
                MessageBoxButton.YesNo,
                MessageBoxImage.None,
                MessageBoxResult.No);
            if (messageBoxResult != MessageBoxResult.Yes)
            {
                AppTrace.Debug("OnConnectCommand: \"No\" button on MSG13_52 was selected", TRACE_NAME);
                return;
            }
            // 設定の登録<SettingPortalから呼ぶ場合と同様>
            lock (MainWindowViewModel.s_syncModel)
            {
                // Everything from here to the sync start runs inside the lock. Reading, merging
                // and writing the ICommand parameter and starting the sync are therefore not
                // interleaved with other code that locks MainWindowViewModel.s_syncModel. The
                // progress window is shown only after the lock is released.
                int result;
                // 現在のICommandパラメータを取得する
                ICommandParameter iCommandParameter = new ICommandParameter();
                // On a read failure the method returns with only a trace: nothing is saved, no
                // message is shown and isConnecting stays false.
                result = AppSetting.GetICommandParameter(out iCommandParameter);
                if (!PixResult.IsSuccess(result))
                {
                    AppTrace.Error("OnConnectCommand: AppSetting.GetICommandParameter was failed", TRACE_NAME);
                    return;
                }

                // 接続頻度による接続可否判定する
                bool isEnabledConnectRequestbasedSetting = false;
                // Filled only in the stored-setting branch, and used only for the empty-list check
                // there.
                Collection<TimeSpan> timeSetTimeListbasedSetting = new Collection<TimeSpan>();    // 指定時刻に接続するの接続時刻
                // 接続頻度の設定が更新されているかどうか
                if (RemoteReservationFrequencyPreferViewModel.GetInstance().IsSettingChanged)
                {
                    // 変更された設定内容で接続可否判定する
                    AppTrace.Debug("OnConnectCommand: RemoteReservationFrequencyPreferViewModel.IsSettingChanged == true", TRACE_NAME);

                    // When the frequency page has unsaved edits, its state decides: NoConnection
                    // gives false, and every other state starts as true.
                    RemoteReservationFrequencyPreferViewModel.ConnectionFreguencyState state =
                    RemoteReservationFrequencyPreferViewModel.GetInstance().ConnectionFrequencySetting;
                    // 接続の有無を設定
                    isEnabledConnectRequestbasedSetting =
                        (state == RemoteReservationFrequencyPreferViewModel.ConnectionFreguencyState.NoConnection) ? false : true;
                    // AssignedTime with all three times equal to UInt32.MaxValue is also treated
                    // as disabled. If any one of the three differs from MaxValue, the connection
                    // stays enabled. The pending frequency settings are copied into
                    // iCommandParameter only when the result is enabled.
                    if ((state == RemoteReservationFrequencyPreferViewModel.ConnectionFreguencyState.AssignedTime)
                        && (RemoteReservationFrequencyPreferViewModel.GetInstance().AssignedTime1 == System.UInt32.MaxValue)
                        && (RemoteReservationFrequencyPreferViewModel.GetInstance().AssignedTime2 == System.UInt32.MaxValue)
                        && (RemoteReservationFrequencyPreferViewModel.GetInstance().AssignedTime3 == System.UInt32.MaxValue))
                    {
                        isEnabledConnectRequestbasedSetting = false;
                    }
                    // 接続頻度の設定で有効なのは接続にチェックした場合だけ
                    if (isEnabledConnectRequestbasedSetting)
                    {
                        // 接続時の設定を更新する-------------------
                        RemoteReservationFrequencyPreferViewModel.GetInstance().RefreshICommandParameter(ref iCommandParameter);
                    }
                }
                else
                {
                    // 登録してある設定内容で接続可否判定する
                    isEnabledConnectRequestbasedSetting = iCommandParameter.Enable;
                    // 接続する場合
                    if (isEnabledConnectRequestbasedSetting)
                    {
                        // Without pending frequency edits, the stored parameter decides. Enable
                        // must be true, and in TimeSet mode the time list must be non-null and
                        // non-empty. Other access modes need only Enable.
                        if (iCommandParameter.AccessMode == ICommandAccessMode.TimeSet)
                        {
                            // 指定時刻に接続する場合
                            timeSetTimeListbasedSetting = iCommandParameter.TimeSetTimeList;
                            // 指定時刻に異常が無いかチェック
                            if ((timeSetTimeListbasedSetting == null) || (timeSetTimeListbasedSetting.Count == 0))
                            {
                                isEnabledConnectRequestbasedSetting = false;
                            }
                        }
                    }
                }

                // 接続フラグがfalseであればエラーメッセージを出力する
                if (!isEnabledConnectRequestbasedSetting)
                {
                    // The method does not return here. The login and client fields are still
                    // saved, the storage spaces updated and the sync started.
                    MessageBox.Show(MSG13_57);
                    AppTrace.Debug("OnConnectCommand: isEnabledConnection == false", TRACE_NAME);
                }

                // Only edits made on this page replace the user name and password. Otherwise the
                // values already stored in the parameter are sent as they are.
                if (this.IsSettingChanged)
                {
                    // 設定が変更されていた場合
                    AppTrace.Debug("OnConnectCommand: this.IsSettingChanged == true", TRACE_NAME);

                    //userIDとpasswordを使用の状況にかかわらず入力されたものとする
                    // （設定版StationTVで入力されたユーザーIDとパスワードにおかしな値が入ることの対策）
                    iCommandParameter.UserName = UserID;//サーバーへ接続するために読みだしたユーザー情報を登録
                    iCommandParameter.Password = LoginPassword;//サーバーへ接続するために読みだしたパスワード情報を登録
                }

                // Client type and name are written on every connect, whether or not anything else
                // changed.
                iCommandParameter.ClientType = CLIENT_TYPE;
                iCommandParameter.ClientName = this.ClientName;
                // The merged parameter is saved before the sync starts, so a connect also commits
                // the pending frequency and login values. A failure returns with only a trace.
                result = AppSetting.SetICommandParameter(iCommandParameter);
                if (!PixResult.IsSuccess(result))
                {
                    AppTrace.Error("OnConnectCommand: AppSetting.SetICommandParameter was failed", TRACE_NAME);
                    return;
                }
                // The RemoteReserveViewModel reached through the main window's sub-window chain
                // performs both the storage update and the sync.
                RemoteReserveViewModel remoteReserveViewModel = this.MainWindowViewModel.SubWindowViewModel.ProgramListViewModel.RemoteReserveViewModel;
                if (CapturePreferViewModel.GetInstance().IsSettingChanged)
                {
                    // 録画画質の設定が更新されていた場合
                    AppTrace.Debug("OnConnectCommand: CapturePreferViewModel.IsSettingChanged == true", TRACE_NAME);
                    // Pending capture-quality edits are passed as the record mode. Without them,
                    // the overload with no arguments is used.
                    result = remoteReserveViewModel.UpdateICommandStorageSpaces(CapturePreferViewModel.GetInstance().RecordMode);
                }
                else
                {
                    // デフォルトの設定で保存領域一覧を取得する
                    result = remoteReserveViewModel.UpdateICommandStorageSpaces();
                }
                // A failure here returns before isConnecting is set, so no progress window
                // appears.
                if (!PixResult.IsSuccess(result))
                {
                    AppTrace.Error("OnConnectCommand: remoteReserveViewModel.UpdateICommandStorageSpaces was failed", TRACE_NAME);
                    return;
                }
                // 接続中フラグを立てる
                isConnecting = true;

                // isConnecting is set before the call because a sync handler may clear it as soon
                // as the sync ends. Setting it afterwards could leave it true after completion,
                // and ShowProgressWindow would then open a window that nothing closes.
                result = remoteReserveViewModel.StartSettingSync();
                if (!PixResult.IsSuccess(result))
                {
                    // Cleared at once, because this path returns without showing the progress
                    // window. Only result code 31 brings up the channel-scan dialog MSG01_10; any
                    // other failure is only traced.
                    isConnecting = false;
                    // スペース未作成の場合
                    if (result == 31)
                    {
                        MessageBox.Show(MSG01_10);
                    }
                    AppTrace.Error("OnConnectCommand: RemoteReserveViewModel.StartSettingSync was failed", TRACE_NAME);
                    return;
                }
            }
            // Reached only after a successful start. It blocks until a sync handler closes the
            // window, or returns at once if a handler has already cleared isConnecting.
            ShowProgressWindow();

            AppTrace.Debug("Exit OnConnectCommand", TRACE_NAME);
        }

        /// <summary>
        /// 設定情報を格納する。
        /// </summary>
        /// <returns>正常終了 0/0以外 エラー発生</returns>
        protected override int WriteSettings()
        {
            // When AppConfig.IsIEPG is false, this returns 0 without reading or writing the
            // parameter, so saving the page changes nothing.
            int result = 0;

            // IEPGを使用する場合のみ登録する
            if (!AppConfig.IsIEPG)
            {
                AppTrace.Debug("WriteSettings : AppConfig.IsIEPG == false", TRACE_NAME);
                return result;
            }

            try
            {
                ICommandParameter iCommandParameter = new ICommandParameter();
                // Read-modify-write: the stored parameter is loaded first, so only the four fields
                // assigned below are changed by this save.
                result = AppSetting.GetICommandParameter(out iCommandParameter);
                if (!PixResult.IsSuccess(result))
                {
                    AppTrace.Error("WriteSettings: AppSetting.GetICommandParameter was failed", TRACE_NAME);
                    return result;
                }
                // A successful read can still yield null. That case is reported as 1, the same
                // value returned for any exception caught below.
                if (iCommandParameter == null)
                {
                    AppTrace.Error("WriteSettings: iCommandParameter == null", TRACE_NAME);
                    return 1;
                }

                // Unlike OnConnectCommand, the ID and password are written here whether or not
                // IsSettingChanged is set.
                iCommandParameter.UserName = UserID;
                iCommandParameter.Password = LoginPassword;
                iCommandParameter.ClientType = CLIENT_TYPE;
                iCommandParameter.ClientName = this.ClientName;

                // The method returns the result of the write.
                result = AppSetting.SetICommandParameter(iCommandParameter);
            }
            catch (Exception exception)
            {
                AppTrace.Error("WriteSettings: " + exception.Message, TRACE_NAME);
                return 1;
            }

            return result;
        }

        /// <summary>
        /// TVAppの設定マネージャを参照して設定情報としてビューモデルが保持しているすべてのプロパティに値を読み込む。
        /// </summary>
        /// <returns>処理結果 0:正常終了 0以外:エラー発生</returns>
        protected override int ReadSettings()
        {
            // IEPGを使用しない場合は何もせず終了する
            if (!AppConfig.IsIEPG)
            {
                AppTrace.Debug("ReadSettings : AppConfig.IsIEPG == false", TRACE_NAME);
                return 0;
            }
            // 現在のICommandパラメータを読みだし、設定値を反映する
            ICommandParameter iCommandParameter = new ICommandParameter();
            // A failed read or a null parameter is not reported. The method still returns 0, and
            // UserID and LoginPassword keep their previous values.
            int result = AppSetting.GetICommandParameter(out iCommandParameter);
            if (PixResult.IsSuccess(result))
            {
                if (iCommandParameter != null)
                {
                    // Assigned through the properties, so a value that differs from the current
                    // one also sets IsSettingChanged. Only the UserID assignment raises
                    // PropertyChanged.
                    this.UserID = iCommandParameter.UserName;
                    this.LoginPassword = iCommandParameter.Password;
                }
            }

            return 0;
        }
        #endregion

        /*--------------------------------------------------------
         * EventDispatcher ハンドラ
         *------------------------------------------------------*/
        #region EventDispathcer ハンドラ

        /// <summary>
        /// SettingSyncStart発生時ハンドラ
        /// </summary>
        /// <param name="sender">オブジェクトの参照(EventDispatcher)</param>
        /// <param name="args">object配列(空データ)</param>
        private void EventDispatcher_SettingSyncStart(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug("EventDispatcher_SettingSyncStart", TRACE_NAME);
        }

        /// <summary>
        /// SettingSyncComplete発生時ハンドラ
        /// </summary>
        /// <param name="sender">オブジェクトの参照(EventDispatcher)</param>
        /// <param name="args">object配列(空データ)</param>
        private void EventDispatcher_SettingSyncComplete(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug("Enter EventDispatcher_SettingSyncComplete", TRACE_NAME);

            // Cleared before the close request, so a ShowProgressWindow that has not yet reached
            // its isConnecting check returns without showing the window.
            isConnecting = false;
            // Null when no progress window has registered a close handler. A registered handler
            // moves the close onto the UI thread.
            this.RequestToCloseDialog?.Invoke();
            // 接続成功メッセージを表示する
            ShowOKMessage(MSG13_54);

            AppTrace.Debug("Exit EventDispatcher_SettingSyncComplete", TRACE_NAME);
        }

        /// <summary>
        /// SettingSyncError発生時ハンドラ
        /// </summary>
        /// <param name="sender">オブジェクトの参照(EventDispatcher)</param>
        /// <param name="args">object配列(ICommandErrorCode)</param>
        private void EventDispatcher_SettingSyncError(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug("Enter EventDispatcher_SettingSyncError", TRACE_NAME);
            isConnecting = false;
            this.RequestToCloseDialog?.Invoke();
            // args must hold an ICommandErrorCode as its first element; an empty collection or
            // another type throws here. AuthenticateFailed gets MSG13_53, and every other code
            // gets MSG13_55.
            ICommandErrorCode errorCode = (ICommandErrorCode)args[0];
            if (errorCode == ICommandErrorCode.AuthenticateFailed)
            {
                // ユーザーIDまたはパスワードに誤りがある場合はメッセージを表示する。
                ShowOKMessage(MSG13_53);
            }
            else
            {
                // 接続失敗メッセージを表示する
                ShowOKMessage(MSG13_55);
            }

            AppTrace.Debug("Exit EventDispatcher_SettingSyncError: errorCode = " + errorCode.ToString(), TRACE_NAME);
        }
        #endregion EventDispatcher ハンドラ
        /*--------------------------------------------------------
	     * プライベートメソッド
	     *------------------------------------------------------*/
        #region プライベートメソッド
        /// <summary>
        /// 接続中のプログレスバーを表示するウィンドウを表示する。
        /// </summary>
        void ShowProgressWindow()
        {
            AppTrace.Debug("Enter ShowProgressWindow", TRACE_NAME);
            // The window is built in code: a borderless window centred on screen, fixed at 300 by
            // 70, with the connecting text above a progress bar.
            StackPanel stackPanel = new StackPanel();
            stackPanel.Children.Add(new TextBlock()
            {
                Text = MSG13_56,
                Margin = new Thickness(4),
            });
            // Because IsIndeterminate is true, the bar animates continuously instead of showing a
            // measured value.
            stackPanel.Children.Add(new ProgressBar()
            {
                IsIndeterminate = true,
                Maximum = 50,
                Height = 20,
                Margin = new Thickness(4),
            });
            Window window = new Window()
            {
                Title = "Gガイド.テレビ王国のサーバーへの接続",
                WindowStyle = WindowStyle.None,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                MaxHeight = 70,
                MinHeight = 70,
                MaxWidth = 300,
                MinWidth = 300,
                Content = stackPanel,
            };

            
            // Closing the window ends the blocking ShowDialog call below, and ShowProgressWindow
            // then removes its handler in the finally block.
            Action closeHandler = new Action(() => {
                window.Hide();
                window.Close();
            });

            Action requestToCloseHandler = new Action(() => {
                // The close request may arrive on any thread. On the dispatcher thread the close
                // runs directly; otherwise it is sent there with Dispatcher.Invoke, which waits
                // until the close has run.
                if (Application.Current.Dispatcher.Thread == System.Threading.Thread.CurrentThread)
                {
                    closeHandler();
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(closeHandler);
                }
            });

            // 接続中表示ウィンドウを閉じる要求を受取る準備
            // The handler is subscribed before the connecting check, and is always removed
            // in finally so later syncs cannot close a dead window.
            this.RequestToCloseDialog += requestToCloseHandler;
            try
            {
                // If a sync handler has already cleared isConnecting, the sync ended before this
                // window existed and no later event would close it, so the window is not shown.
                if (!isConnecting)
                {
                    AppTrace.Debug("ShowProgressWindow: this.isConnecting == false", TRACE_NAME);
                    return;
                }
                // Blocks here until requestToCloseHandler closes the window, while WPF keeps
                // dispatching messages for the rest of the UI.
                window.ShowDialog();
            }
            finally
            {
                this.RequestToCloseDialog -= requestToCloseHandler;
            }

            AppTrace.Debug("Exit ShowProgressWindow", TRACE_NAME);
        }

        private void ShowOKMessage(string msg)
        {
            // MessageBox must be shown on the dispatcher thread. From any other thread,
            // Dispatcher.Invoke waits until the user dismisses the box.
            if (Application.Current.Dispatcher.Thread == System.Threading.Thread.CurrentThread)
            {
                MessageBox.Show(msg);
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBox.Show(msg);
                }));
            }
        }

        string ClientName
        {
            get
            {
                // Both OnConnectCommand and WriteSettings send this as the ClientName. Only
                // AppConfig.IsPelvitiaDest decides which constant is returned.
                if (AppConfig.IsPelvitiaDest)
                {
                    return RemoteReservationLoginPreferViewModel.CLIENT_NAME_FOR_PELVITIA;
                }
                return RemoteReservationLoginPreferViewModel.CLIENT_NAME;
            }
        }

        #endregion プライベートメソッド
    }
}
