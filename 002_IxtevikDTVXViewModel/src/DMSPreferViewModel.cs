/*
 * Backs the distribution settings page, whose one action launches the external media server
 * configuration tool. ConfigCommand runs OnConfigCommand, which calls LaunchDMSConfigTool. That
 * method skips launching when the tool is already running, tries the bare executable name, then
 * falls back to a relative path. It shows a message only when neither executable is found. The
 * preface gains a note about 4K programs when the main window reports ADTV support.
 */
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.ViewModel.Properties;
using Ixtevik.Tracer;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 配信設定のビューモデル
    /// </summary>
    public class DMSPreferViewModel : PreferWorkspaceViewModel
    {
        private static DMSPreferViewModel _dmsPreferViewModel;

        /// <summary>表示名</summary>
        private const string _displayName = "配信";

        /// <summary>冒頭文</summary>
        private const string _preface = "録画番組を配信するかどうかを設定します。\nホームネットワークに接続している機器に録画番組を配信することができます。\n[設定]ボタンをクリックすると、Digital MediaServer設定ツールが起動します。";
        /// <summary>
        /// Appended to the preface only when MainWindowViewModel.IsSupportADTV is true; Preface
        /// rebuilds the text on each read.
        /// </summary>
        private const string _prefaceADTV = "\n※BS/CS 4K 番組の配信には対応していません。";

        #region 定数
        /// <summary>
        /// メディアサーバ設定ツール実行ファイル名
        /// </summary>
        const string DMS_CONFIG_TOOL_EXE_NAME = "PxDMSConfig";

        /// <summary>
        /// メディアサーバ設定ツールの相対パス
        /// </summary>
        const string DMS_CONFIG_TOOL_PATH6432 = "PxDMS\\";
        #endregion

        #region メッセージ
        /// <summary>
        /// DMS設定ツールがインストールされていない時のメッセージ
        /// </summary>
        private const string MSG13_58 = "Digital MediaServer設定ツールがインストールされていないため起動できません。";
        #endregion

        #region コマンド(WPFパターン)
        private RelayCommand _configCommand;
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private DMSPreferViewModel()
        {
        }

        /// <summary>
        /// インスタンス取得メソッド
        /// </summary>
        /// <returns>インスタンス</returns>
        public static DMSPreferViewModel GetInstance()
        {
            if (_dmsPreferViewModel == null)
            {
                _dmsPreferViewModel = new DMSPreferViewModel();
            }

            return _dmsPreferViewModel;
        }

        public override string DisplayName => _displayName;

        public string Preface {
            get 
            {
                string prefaceText = _preface;
                if (this.MainWindowViewModel.IsSupportADTV)
                {
                    prefaceText += _prefaceADTV;
                }
                return prefaceText; 
            }
        }

        public WorkspaceViewModel Workspace
        {
            get { return DMSPreferViewModel._dmsPreferViewModel; }
        }

        #region 39.Commands

        public ICommand ConfigCommand 
        { 
            get 
            {
                if (this._configCommand == null)
                {
                    // Created on first access and reused, so the view binds one command instance;
                    // the command parameter is ignored.
                    this._configCommand = new RelayCommand(param=>this.OnConfigCommand());
                }
                return this._configCommand;
            }
        }

        public void OnConfigCommand()
        {
            AppTrace.Debug("Enter OnConfigCommand", "[Setting] [DMS]");

            // メディアサーバ設定ツールを実行
            LaunchDMSConfigTool();

            AppTrace.Debug("Exit OnConfigCommand", "[Setting] [DMS]");
        }
        #endregion

        /// <summary>
        /// メディアサーバ設定ツールの起動
        /// </summary>
        private void LaunchDMSConfigTool()
        {
            AppTrace.Debug("Enter LaunchDMSConfigTool", "[Setting] [DMS]");

            // メディアサーバ設定ツールが既に起動中である場合、何もしない
            if (ProcessUtility.IsRunning(DMS_CONFIG_TOOL_EXE_NAME))
            {
                AppTrace.Debug("LaunchDMSConfigTool: メディアサーバ設定ツールが起動中", "[Setting] [DMS]");
                return;
            }

            AppTrace.Debug("LaunchDMSConfigTool: メディアサーバ設定ツールを起動する", "[Setting] [DMS]");
            // Set by ProcessUtility.Run to tell a missing executable apart from a start that
            // failed. Only a missing executable leads to the fallback and the message.
            bool resultDMSPreferExeFileExist = false;

            // 下記の構成で起動する
            // C:\Program Files (x86)\PxDTViewerApp\DTViewerApp.exe
            // C:\Program Files (x86)\PxDMS\PxDMSConfig.exe
            if (ProcessUtility.Run(DMS_CONFIG_TOOL_EXE_NAME + ".exe", null, true, out resultDMSPreferExeFileExist))
            {
                AppTrace.Debug("LaunchDMSConfigTool: メディアサーバ設定ツールの起動 成功", "[Setting] [DMS]");
            }
            else
            {
                AppTrace.Debug("LaunchDMSConfigTool: メディアサーバ設定ツールの起動 失敗, existExe = " + resultDMSPreferExeFileExist, "[Setting] [DMS]");

                // コマンドが存在しなかった場合、パスを含めて再度実行する
                if (!resultDMSPreferExeFileExist)
                {
                    // The fallback prefixes the relative folder to the executable name. A failure
                    // where the file exists ends here without a message.
                    if (ProcessUtility.Run(DMS_CONFIG_TOOL_PATH6432 + DMS_CONFIG_TOOL_EXE_NAME + ".exe", null, true,
                        out resultDMSPreferExeFileExist))
                    {
                        AppTrace.Debug("LaunchDMSConfigTool: メディアサーバ設定ツール(6432)の起動 成功", "[Setting] [DMS]");
                    }
                    else
                    {
                        AppTrace.Debug("LaunchDMSConfigTool: メディアサーバ設定ツール(6432)の起動 失敗, existExe = " + resultDMSPreferExeFileExist, "[Setting] [DMS]");

                        // コマンドが存在しなかった場合、メッセージ表示
                        if (!resultDMSPreferExeFileExist)
                        {
                            this.ShowOKMessage(MSG13_58);
                        }
                    }
                }
            }

            AppTrace.Debug("Exit LaunchDMSConfigTool", "[Setting] [DMS]");
        }

        /// <summary>
        /// OKダイアログのみ表示する
        /// </summary>
        /// <param name="msg">メッセージ</param>
        private void ShowOKMessage(string msg)
        {
            // On the UI thread the box is shown directly. From any other thread, Invoke runs it on
            // the dispatcher and blocks the caller until the box is closed.
            if (Application.Current.Dispatcher.Thread == Thread.CurrentThread)
            {
                System.Windows.MessageBox.Show(msg);
            }
            else
            {
                Application.Current.Dispatcher.Invoke(delegate { System.Windows.MessageBox.Show(msg); });
            }
        }
    }
}
