/*
 * Runs a settings page whose one command launches an external head-mounted display configuration
 * tool, or brings its window forward if a process with that name is already running. ConfigCommand
 * wraps OnConfigCommand, which calls LaunchHMDConfigTool. A second launch is attempted only when
 * the first reports that the executable is missing. The not-installed message appears only if both
 * attempts report it missing. ShowOKMessage moves the message box onto the UI dispatcher thread
 * when it is called from another thread.
 */
using Ixtevik.DTV_X.Config;
using Ixtevik.DTV_X.Model;
using Ixtevik.Tracer;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.VisualBasic;

namespace Ixtevik.DTV_X.ViewModel
{
    public class HMDPreferViewModel : PreferWorkspaceViewModel
    {
        #region シングルトン
        /// <summary>
        /// コンストラクタ
        /// </summary>
        private HMDPreferViewModel()
        {
        }

        /// <summary>
        /// ヘッドマウントディスプレイ設定画面のViewModelのインスタンス
        /// </summary>
        private static HMDPreferViewModel _hmdPreferViewModel = null;

        /// <summary>
        /// インスタンスの取得
        /// </summary>
        /// <returns></returns>
        public static HMDPreferViewModel GetInstance()
        {
            // The instance is created on the first call and the same object is returned
            // afterwards.
            if (_hmdPreferViewModel == null)
            {
                _hmdPreferViewModel = new HMDPreferViewModel();
            }
            return _hmdPreferViewModel;
        }

        #endregion

        #region 画面
        /// <summary>
        /// 総合設定画面に表示される名称
        /// </summary>
        private const string _displayName = "HMD設定ツール";
        public override string DisplayName { get { return _displayName; } }

        /// <summary>
        /// 設定項目の説明文
        /// </summary>
        private const string _preface = "本アプリとヘッドマウントディスプレイの連携を設定します。\n[設定]ボタンをクリックすると、ヘッドマウントディスプレイ設定ツールが起動します。";
        public string Preface { get { return _preface; } }

        /// <summary>
        /// Workspaceのインスタンス
        /// </summary>
        public WorkspaceViewModel Workspace { get { return _hmdPreferViewModel; } }
        #endregion
        #region 項目
        /// <summary>
        /// ヘッドマウントディスプレイ設定ツールexe名
        /// </summary>
        private const string HMD_CONFIG_TOOL_EXE_NAME = "PxHMDConfig";

        /// <summary>
        /// ヘッドマウントディスプレイ設定ツール未インストールメッセージ
        /// </summary>
        private const string MSG13_61 = "ヘッドマウントディスプレイ設定ツールがインストールされていないため起動できません。";

        #endregion

        #region コマンド
        private RelayCommand _configCommand;
        #region 設定ボタン押下
        /// <summary>
        /// 設定ボタン押下時のコマンド。
        /// </summary>
        public ICommand ConfigCommand
        {
            get
            {
                // The command is created on first access and the same object is returned on later
                // reads.
                if (_configCommand == null)
                {
                    _configCommand = new RelayCommand(param => OnConfigCommand());
                }
                return _configCommand;
            }
        }

        /// <summary>
        /// 設定ボタン押下時のコマンド。
        /// </summary>
        public void OnConfigCommand()
        {
            AppTrace.Debug("Enter OnConfigCommand", "[Setting] [DMS]");

            // ヘッドマウントディスプレイ設定ツールを起動する
            LaunchHMDConfigTool();

            AppTrace.Debug("Exit OnConfigCommand", "[Setting] [DMS]");
        }
        #endregion
        #endregion

        #region 連携設定

        private void LaunchHMDConfigTool()
        {
            AppTrace.Debug("Enter LaunchHMDConfigTool", "[Setting] [DMS]");

            // 既に起動中かどうかを確認する
            if (ProcessUtility.IsRunning(HMD_CONFIG_TOOL_EXE_NAME))
            {
                // 起動中の場合は、ツール画面をアクティブにして終了する
                Task.Run(() =>
                {
                    // Activation runs on a thread-pool task, so this method does not wait for it.
                    // Any exception from the process lookup or from AppActivate is discarded.
                    try
                    {
                        //起動しているプロセスからプロセスIDを取得してからウインドウをアクティブにする
                        Interaction.AppActivate(ProcessUtility.GetProcessId(HMD_CONFIG_TOOL_EXE_NAME));
                    }
                    catch (Exception)
                    {
                        // ダイアログがすべて処理中で拒否された場合は 5 の実行時エラーが発生する。
                    }
                });
                // This is logged right away, before the background activation has finished or
                // failed.
                AppTrace.Debug("LaunchHMDConfigTool: ヘッドマウントディスプレイ設定ツールが起動中", "[Setting] [DMS]");
            }
            else
            {
                bool existExe = false;
                AppTrace.Debug("LaunchHMDConfigTool: ヘッドマウントディスプレイ設定ツールを起動する", "[Setting] [DMS]");

                // Through its out parameter, existExe reports whether the executable was found,
                // which is separate from whether the launch succeeded.
                if (ProcessUtility.Run("PxHMDConfig.exe", null, true, out existExe))
                {
                    AppTrace.Debug("LaunchHMDConfigTool: ヘッドマウントディスプレイ設定ツールの起動 成功", "[Setting] [DMS]");
                }
                else
                {
                    AppTrace.Debug("LaunchHMDConfigTool: ヘッドマウントディスプレイ設定ツールの起動 失敗, existExe = " + existExe, "[Setting] [DMS]");
                    // 実行ファイルが存在しなかったら再度起動を試みる。
                    if (!existExe)
                    {
                        // The second attempt uses the same arguments and runs only when the first
                        // attempt reported the file missing.
                        if (ProcessUtility.Run("PxHMDConfig.exe", null, true, out existExe))
                        {
                            AppTrace.Debug("LaunchHMDConfigTool: ヘッドマウントディスプレイ設定ツール(6432)の起動 成功", "[Setting] [DMS]");
                        }
                        else
                        {
                            AppTrace.Debug("LaunchHMDConfigTool: ヘッドマウントディスプレイ設定ツール(6432)の起動 失敗, existExe = " + existExe, "[Setting] [DMS]");
                            // 実行ファイルが存在しなかったら 未インストールのメッセージ。
                            if (!existExe)
                            {
                                // The message appears only when both attempts reported the file
                                // missing. A failed launch with the file present shows nothing.
                                ShowOKMessage(MSG13_61);
                            }
                        }
                    }
                }
            }

            AppTrace.Debug("Exit LaunchHMDConfigTool", "[Setting] [DMS]");
        }

        private void ShowOKMessage(string msg)
        {
            // On the dispatcher's own thread the box is shown directly, which avoids calling
            // Invoke from that thread.
            if (Application.Current.Dispatcher.Thread == System.Threading.Thread.CurrentThread)
            {
                MessageBox.Show(msg);   // OKだけのメッセージボックス
                return;
            }

            // 別スレッドから呼ばれたとき
            Application.Current.Dispatcher.Invoke(() => { MessageBox.Show(msg); });
        }
        #endregion

    }
}
