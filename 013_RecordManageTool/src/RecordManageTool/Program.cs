/*
 * Decides whether the tool may start, then runs the record management form. A /DeviceCount
 * argument returns only the device count as the exit code. Otherwise GetStartUpError checks the
 * running applications, the board count and content sharing. Its result leads to a warning and
 * exit code -1, to a silent exit, or to the splash screen followed by the form's message loop.
 * While contents are shared, it hands the work over to the media server tool.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

using Ixtevik.DTV_X.Config;
using Ixtevik.DTV_X.Model;

namespace RecordManageTool
{
    /// <summary>
    /// 録画情報管理ツールの開始
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// 連携サービスへ送るコマンドの通し番号
        /// </summary>
        public static int commandId_ = 0;

        /// <summary>
        /// デバイス数だけを終了コードで返す引数(メインアプリがSDKを使わずにデバイス数を得る)
        /// </summary>
        public const string DEVICE_COUNT_ARG = "/DeviceCount";

        /// <summary>
        /// メインアプリの終了直後に起動された(メインアプリの終了を待つ)
        /// </summary>
        public const string RETRY_ARG = "/retry";

        /// <summary>
        /// /retry のとき、メインアプリの終了を待つ回数(1秒ごと)
        /// </summary>
        private const int RETRY_WAIT_COUNT = 30;

        /// <summary>
        /// Returns -1 when start-up is refused and 0 once the form's message loop ends.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            // デバイス数を終了コードで返す(画面は出さない)
            if (HasArgument(args, DEVICE_COUNT_ARG))
            {
                // Checked before any visual setup, so this mode shows nothing.
                return FormRecordManage.GetDeviceCount();
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            string startUpError = GetStartUpError(args);
            if (startUpError != null)
            {
                // An empty text stops the tool without a message (the media server tool takes over).
                if (startUpError.Length > 0)
                {
                    MessageBox.Show(startUpError, FormRecordManage.GetApplicationName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                return -1;
            }

            // 録画情報管理ツールはBGT不正のデバイスを初期化するためのツールなので、その検出で起動を止めない
            LayerManager.GetInstance().DoBadGroupTableNumCheck = false;

            // SDKの起動を待つ間スプラッシュスクリーンを表示する(フォームのShownで閉じる)
            FormRecordManage.sprashForm = new SplashForm();
            // DoEvents lets the splash paint before the form's constructor and Application.Run
            // take over the thread.
            FormRecordManage.sprashForm.Show();
            Application.DoEvents();

            Application.Run(new FormRecordManage());
            return 0;
        }

        /// <summary>
        /// 起動条件の確認
        /// </summary>
        /// <param name="args">起動引数</param>
        /// <returns>起動できる場合null、できない場合はその理由のメッセージ</returns>
        internal static string GetStartUpError(string[] args)
        {
            // Null means start, an empty string means stop quietly, and any other text is the
            // warning to show.
            bool fromDmsConfigTool = HasArgument(args, FormRecordManage.LAUNCH_FROM_DMS_CONFIG_TOOL_ARG);

            // 視聴アプリの起動確認(/retry のときは視聴アプリの終了を待つ)
            int wait = HasArgument(args, RETRY_ARG) ? RETRY_WAIT_COUNT : 0;
            // With /retry, wait starts at 30. Each pass tests wait-- <= 0, so the tool sleeps 30
            // times, about 30 seconds, before the 31st test returns ALREADY_RUN_DIGITALTV. Without
            // /retry, wait is 0 and a running app is refused at once.
            while (ProcessUtility.IsRunning(FormRecordManage.APPLICATION_FILE_NAME))
            {
                if (wait-- <= 0)
                {
                    return FormRecordManage.GetAppDefinedMessage(APPLICATION_DEFINED_MESSAGE.ALREADY_RUN_DIGITALTV);
                }
                Thread.Sleep(1000);
            }

            // データベース管理ツールの起動確認
            if (ProcessUtility.IsRunning(FormRecordManage.DB_MANAGE_TOOL_FILE_NAME))
            {
                return FormRecordManage.GetAppDefinedMessage(APPLICATION_DEFINED_MESSAGE.REC_INFO_DEL_ALERT_RUN_DB_MANAGE_TOOL);
            }

            // ワイヤレスTVユニットアップデートツールの起動確認
            if (ProcessUtility.IsRunning(FormRecordManage.WIRELESSTUNER_UPDATETOOL_FILE_NAME))
            {
                return FormRecordManage.GetAppDefinedMessage(APPLICATION_DEFINED_MESSAGE.REC_INFO_DEL_FAILD_RUN_WIRELESSTUNERTOOL);
            }

            // メディアサーバ設定ツールの起動確認(そのツールから起動された場合は除く)
            if (fromDmsConfigTool == false && ProcessUtility.IsRunning(FormRecordManage.MEDIA_SERVER_TOOL_FILE_NAME))
            {
                return FormRecordManage.GetAppDefinedMessage(APPLICATION_DEFINED_MESSAGE.ALREADY_LAUNCH_PXTOOL);
            }

            // キャプチャーボードの枚数確認(ワイヤレスTVユニットはボードを持たない)
            if (AppConfig.IsWirelessTuner == false)
            {
                int deviceCount = FormRecordManage.GetDeviceCount();
                int maxBoardCount = LayerManager.GetInstance().MaxBoardCount;
                if (deviceCount == 0)
                {
                    return FormRecordManage.GetAppDefinedMessage(APPLICATION_DEFINED_MESSAGE.DEVICE_NO_START_UP);
                }
                // Zero devices is refused before the limit is compared. Above the limit, the
                // message depends on maxBoardCount: with a limit of 1, two devices get
                // DEVICE_TOO_MUCH_START_UP; with a limit of 2, three devices get
                // DEVICE_TOO_MUCH_START_UP_3.
                if (deviceCount > maxBoardCount)
                {
                    return FormRecordManage.GetAppDefinedMessage((maxBoardCount < 2) ? APPLICATION_DEFINED_MESSAGE.DEVICE_TOO_MUCH_START_UP : APPLICATION_DEFINED_MESSAGE.DEVICE_TOO_MUCH_START_UP_3);
                }
            }

            // コンテンツ共有中の確認
            bool sharing = false;
            try
            {
                sharing = FormRecordManage.DMSServiceRunning();
            }
            catch (Exception ex)
            {
                // サービス一覧を読めない(サービス管理の無い環境)ときは共有していないものとする
                Debug.WriteLine(ex.ToString());
            }
            if (sharing)
            {
                if (fromDmsConfigTool)
                {
                    // メディアサーバ設定ツールから戻っても共有が止まっていない
                    return FormRecordManage.GetAppDefinedMessage(APPLICATION_DEFINED_MESSAGE.CONTENT_SHARING);
                }

                // メディアサーバ設定ツールに共有の停止を任せる(このツールはそこから /PxDMSConfig で起動し直される)
                bool existExe;
                // The media server tool is first run by name. If that fails and existExe is false,
                // the DMS_CONFIG_TOOL_PATH6432 path is tried. The error message is returned when
                // the first run fails with existExe true, or when both runs fail.
                if ((ProcessUtility.Run(FormRecordManage.MEDIA_SERVER_TOOL_FILE_NAME + ".exe", FormRecordManage.DMS_CONFIG_TOOL_LAUNCH_ARG, true, out existExe) == false) &&
                    ((existExe == true) ||
                     (ProcessUtility.Run(FormRecordManage.DMS_CONFIG_TOOL_PATH6432 + FormRecordManage.MEDIA_SERVER_TOOL_FILE_NAME + ".exe", FormRecordManage.DMS_CONFIG_TOOL_LAUNCH_ARG, true, out existExe) == false)))
                {
                    return FormRecordManage.GetAppDefinedMessage(APPLICATION_DEFINED_MESSAGE.STOPDMS_FAILD_AND_CLOSE_MEDIASERVERTOOL);
                }

                // A successful hand-over returns empty, so Main exits with -1 and shows no
                // message.
                return string.Empty;
            }

            return null;
        }

        /// <summary>
        /// Looks for an exact, case-insensitive match of any argument; a null args array yields
        /// false.
        /// </summary>
        private static bool HasArgument(string[] args, string name)
        {
            if (args != null)
            {
                foreach (string arg in args)
                {
                    if (string.Compare(arg, name, true) == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
