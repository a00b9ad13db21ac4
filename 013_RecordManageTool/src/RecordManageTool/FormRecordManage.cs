/*
 * Windows Forms window for managing recordings. It can restore recordings from a backup, delete
 * all recording information, move recorded content from one partition to another and, in every
 * build except the Sapporo one, reinitialize capture devices listed in a bad group table. The
 * build is read from the fourth dot-separated field of the Version setting in the application
 * config file, and it decides which controls exist and where they sit. A ContentMoveTool kept in
 * runningContentMoveTool_ marks a move in progress: while it is set, the other controls are
 * disabled and closing the window aborts the move. Progress from worker threads reaches the UI
 * thread through SetProgressValue. A restore or a device reinitialization ends by starting the
 * launcher and exiting the application.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using Ixtevik.DigitalTV;
using Ixtevik.DTV_X.Collaboration;
using Ixtevik.DTV_X.Config;
using Ixtevik.DTV_X.DB;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Model.Utility;

namespace RecordManageTool
{
    public partial class FormRecordManage : Form
    {
        /// <summary>
        /// Splash window left open at startup; FormRecordManage_Shown closes it, disposes it and
        /// sets this static to null, so it is handled only once.
        /// </summary>
        public static SplashForm sprashForm;
        /// <summary>
        /// Maps fixed string keys to capture device model names. The constructor fills it, and a
        /// duplicate key would make Add throw during construction.
        /// </summary>
        public Dictionary<string, string> deviceAlphaDic_;
        public string MSG15_02;
        public string MSG15_03;
        public string MSG15_11;
        public string MSG_ERRCODE_001;
        public string MSG_ERRCODE_002;
        public string MSG_ERRCODE_003;
        public string STV_SERVICE_NAME;
        public string STV_COLLABO_SERVICE;
        public static string DMS_SERVICE_NAME = "PxDMSService";
        public static string APPLICATION_FILE_NAME = "StationTV_X";
        public static string DB_MANAGE_TOOL_FILE_NAME = "DBManageTool";
        public static string LAUNCHER_FILE_NAME = "STVLauncher";
        public static string MEDIA_SERVER_TOOL_FILE_NAME = "PxDMSConfig";
        public static string DMS_CONFIG_TOOL_PATH6432 = "PxDMS\\";
        public static string DMS_CONFIG_TOOL_LAUNCH_ARG = "/RecordManageTool";
        public static string LAUNCH_FROM_DMS_CONFIG_TOOL_ARG = "/PxDMSConfig";
        public static string STVX_ANALYSER_FILE_NAME = "STVXAnalyzer";
        /// <summary>
        /// Devices reported by GetBadGroupTableDeviceList, stored in FormRecordManage_Shown only
        /// when that call returns 0 and the list is non-empty; otherwise it stays null.
        /// </summary>
        private Dictionary<uint, DeviceInfo> bgtList_;
        private System.Windows.Forms.Button buttonMoveRec;
        private System.Windows.Forms.ComboBox comboBoxMoveRecSrc;
        private System.Windows.Forms.ComboBox comboBoxMoveRecDst;
        private System.Windows.Forms.Label labelMoveRecSrc;
        private System.Windows.Forms.Label labelMoveRecDst;
        private System.Windows.Forms.Label labelMoveRec;
        private System.Windows.Forms.Button buttonClearBadTable;
        private System.Windows.Forms.Label labelClearBadTable;
        private System.Windows.Forms.Label labelRestore;
        public static string WIRELESSTUNER_UPDATETOOL_FILE_NAME = "WirelessTVUnitUpdateTool";
        private System.Windows.Forms.Button buttonDeleteRec;
        private System.Windows.Forms.Button buttonRestore;
        private System.Windows.Forms.Label labelDeleteRec;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label labelProgress;
        private System.Windows.Forms.Button buttonEnd;
        private System.ComponentModel.Container components;
        /// <summary>
        /// Result code of the last restore: 0 means success, 1 means the restore used an older
        /// backup (a warning), and any other value is an error mapped to ER001, ER002 or ER003.
        /// </summary>
        private uint result_;
        /// <summary>
        /// These three restore error codes pick the text shown in the restore error dialog:
        /// INVALID_FILE_STATE gives ER001, DECOMPRESS gives ER002 and OTHER gives ER003. OTHER is
        /// also set when RestoreTool throws.
        /// </summary>
        private static int RESTORE_ERROR_INVALID_FILE_STATE = 8196;
        private static int RESTORE_ERROR_DECOMPRESS = 8198;
        private static int RESTORE_ERROR_OTHER = 8197;
        /// <summary>
        /// Number of one-second polls DeleteSdkInfo makes while waiting for the SDK to finish
        /// initializing, which gives a wait of about 120 seconds.
        /// </summary>
        private static int SDK_INIT_TIMEOUT = 120;
        /// <summary>
        /// Named pipe that IsServiceSDKActive uses to send its XML request to the service.
        /// </summary>
        private static string SERVICE_COLLABORATION_PIPE_NAME = "\\\\.\\pipe\\STVXServiceCollaborationPipe";
        /// <summary>
        /// Config file read from the application base directory by GetApplicationName and
        /// GetAppDestination on every call; neither caches the result.
        /// </summary>
        private static string APP_CONFIG_FILE_NAME = "StationTV_X.exe.config";
        private static string APP_DEFAULT_NAME = "StationTV X";
        private static string PIXDTV_H5X_PRIMARY_FILTER_NAME = "PIX-DTV H5x Filter SideA";
        private static string PIXDTV_M0X_PRIMARY_FILTER_NAME = "PIX-DTV MB86M0x Filter SideA System1";
        private static string MEDIA_SERVER_TOOL_NAME = "Digital MediaServer設定ツール";
        /// <summary>
        /// Non-null only while a content move is running. Button handlers skip their work and
        /// FormClosing aborts instead of closing when it is set; FormRecordManage_Load uses it only
        /// briefly and resets it to null.
        /// </summary>
        private ContentMoveTool runningContentMoveTool_;

        /// <summary>
        /// InitializeComponent runs first because it creates every control that InitializeMessage
        /// and later handlers use. On any exception the form disposes itself and rethrows, so a
        /// half-built form does not keep its components.
        /// </summary>
        public FormRecordManage()
        {
            try
            {
                this.InitializeComponent();

                // 4桁アルファベット文字列とデバイス名を対応させるためのディクショナリ
                deviceAlphaDic_ = new Dictionary<string, string>();

                // Keys must stay distinct: a repeated key makes Add throw, and the catch below
                // then disposes the form and rethrows.
                deviceAlphaDic_.Add("50313632", "PIX-DT230");

                deviceAlphaDic_.Add("50313739", "PIX-DT260");

                deviceAlphaDic_.Add("46313930", "PIX-DT410");

                deviceAlphaDic_.Add("54313931", "PIX-DT420");

                deviceAlphaDic_.Add("50313932", "PIX-DT460");

                deviceAlphaDic_.Add("50313934", "PIX-DT295");

                deviceAlphaDic_.Add("50313935", "PIX-DT295W");

                deviceAlphaDic_.Add("50313941", "XIT-BRD100W");

                deviceAlphaDic_.Add("50313942", "XIT-BRK100W");

                deviceAlphaDic_.Add("57313938", "PIX-DT410-HP0");

                deviceAlphaDic_.Add("46313939", "PIX-DT510-FG0");

                // メッセージの初期化(UI表示用)
                this.InitializeMessage();
            }
            catch (Exception)
            {
                // 初期化に失敗した場合はリソースを開放する
                this.Dispose();

                // 例外を再送出
                throw;
            }
        }

        /// <summary>
        /// Returns the value of the appSettings entry whose key matches "ApplicationName", compared
        /// case-insensitively. If the file, the configuration root or the entry is missing, it
        /// falls back to APP_DEFAULT_NAME; a file that exists but is malformed makes
        /// XmlDocument.Load throw.
        /// </summary>
        public static string GetApplicationName()
        {
            string appName = APP_DEFAULT_NAME;
            string xmlFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, APP_CONFIG_FILE_NAME);

            if (File.Exists(xmlFileName))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(xmlFileName);

                const string xmlElementNameConfiguration = "configuration";
                const string xmlElementNameAppSettings = "appSettings";
                const string xmlAttributeKey = "key";
                const string xmlAttributeValue = "value";
                const string elementAppName = "ApplicationName";

                if ((null != xmlDoc.DocumentElement) &&
                    (0 == String.Compare(xmlDoc.DocumentElement.Name, xmlElementNameConfiguration, true)))
                {
                    // The break below leaves only the inner loop. If there are several appSettings
                    // sections, a later one containing the key overwrites the earlier value.
                    foreach (XmlNode appSettingsNode in xmlDoc.DocumentElement.ChildNodes)
                    {
                        if (0 == String.Compare(appSettingsNode.Name, xmlElementNameAppSettings, true))
                        {
                            foreach (XmlNode appNode in appSettingsNode.ChildNodes)
                            {
                                // An entry is accepted only when it has both a key and a value
                                // attribute; a matching key without a value is skipped and the
                                // search goes on.
                                if ((null != appNode.Attributes[xmlAttributeKey]) &&
                                    (0 == String.Compare(appNode.Attributes[xmlAttributeKey].Value, elementAppName, true)) &&
                                    (null != appNode.Attributes[xmlAttributeValue]))
                                {
                                    appName = appNode.Attributes[xmlAttributeValue].Value;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return appName;
        }

        public static AppDestination GetAppDestination()
        {
            string AppVersion = string.Empty;
            string xmlFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, APP_CONFIG_FILE_NAME);

            if (File.Exists(xmlFileName))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(xmlFileName);

                const string xmlElementNameConfiguration = "configuration";
                const string xmlElementNameAppSettings = "appSettings";
                const string xmlAttributeKey = "key";
                const string xmlAttributeValue = "value";
                const string elementAppName = "Version";

                if ((null != xmlDoc.DocumentElement) &&
                    (0 == String.Compare(xmlDoc.DocumentElement.Name, xmlElementNameConfiguration, true)))
                {
                    foreach (XmlNode appSettingsNode in xmlDoc.DocumentElement.ChildNodes)
                    {
                        if (0 == String.Compare(appSettingsNode.Name, xmlElementNameAppSettings, true))
                        {
                            foreach (XmlNode appNode in appSettingsNode.ChildNodes)
                            {
                                if ((null != appNode.Attributes[xmlAttributeKey]) &&
                                    (0 == String.Compare(appNode.Attributes[xmlAttributeKey].Value, elementAppName, true)) &&
                                    (null != appNode.Attributes[xmlAttributeValue]))
                                {
                                    AppVersion = appNode.Attributes[xmlAttributeValue].Value;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            if (string.IsNullOrEmpty(AppVersion))
            {
                return AppDestination.Invalid;
            }
            else
            {
                string[] items = AppVersion.Split('.');
                if ((items != null) && (items.Length >= 4))
                {
                    try
                    {
                        // Fields past the fourth are ignored: "1.0.0.2.9" still parses "2" and
                        // returns Nagoya.
                        int iDestination = int.Parse(items[3]);
                        switch (iDestination)
                        {
                            case 1:
                                {
                                    return AppDestination.Sapporo;
                                }
                            case 2:
                                {
                                    return AppDestination.Nagoya;
                                }
                            case 3:
                                {
                                    return AppDestination.Fukuoka;
                                }
                            case 4:
                                {
                                    return AppDestination.Honpo;
                                }
                            case 5:
                                {
                                    return AppDestination.FOMA;
                                }
                            default:
                                {
                                    break;
                                }
                        }
                        // Reached only for integers outside 1 to 5; the method then falls through
                        // to return Invalid below.
                        Debug.WriteLine($"Invalid AppVersion: {AppVersion}");
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine($"ex: {ex.ToString()}");
                    }
                    return AppDestination.Invalid;
                }
                else
                {
                    return AppDestination.Invalid;
                }
            }
        }

        /// <summary>
        /// Returns the user-facing text for a message ID. An ID without a case leaves the result as
        /// the empty string. Only ALREADY_RUN_DIGITALTV reads the config file, through
        /// GetApplicationName; the media-server messages insert MEDIA_SERVER_TOOL_NAME.
        /// </summary>
        public static string GetAppDefinedMessage(APPLICATION_DEFINED_MESSAGE messageId)
        {
            string retStr = "";
            switch (messageId)
            {
                case APPLICATION_DEFINED_MESSAGE.DEVICE_NO_START_UP:
                    retStr = string.Format("録画情報管理ツール を起動できません。キャプチャーボードの接続とドライバーのインストールが正しく行われているか確認してください。");
                    break;
                case APPLICATION_DEFINED_MESSAGE.DEVICE_TOO_MUCH_START_UP:
                    retStr = string.Format("2枚以上のキャプチャーボードが接続されているため、録画情報管理ツール を起動できません。");
                    break;
                case APPLICATION_DEFINED_MESSAGE.DEVICE_TOO_MUCH_START_UP_3:
                    retStr = string.Format("3枚以上のキャプチャーボードが接続されているため、録画情報管理ツール を起動できません。");
                    break;
                case APPLICATION_DEFINED_MESSAGE.ALREADY_RUN_DIGITALTV:
                    retStr = string.Format("{0} が起動中のため、録画情報管理ツールを起動できません。\n起動するには、{0} を終了してください。", GetApplicationName());
                    break;
                case APPLICATION_DEFINED_MESSAGE.ALREADY_LAUNCH_PXTOOL:
                    retStr = string.Format("{0}が起動中のため、録画情報管理ツールを起動できません。\n起動するには、{0}を終了してください。", MEDIA_SERVER_TOOL_NAME);
                    break;
                case APPLICATION_DEFINED_MESSAGE.CONTENT_SHARING:
                    retStr = string.Format("コンテンツを共有しているため、録画情報管理ツールを起動できません。\n" +
                        "{0}で「コンテンツを共有する」のチェックを外してください。", MEDIA_SERVER_TOOL_NAME);
                    break;
                case APPLICATION_DEFINED_MESSAGE.REC_INFO_DEL_FAILD_SDKERROR:
                    retStr = string.Format("ワイヤレスTVユニットに接続できないため削除できません。");
                    break;
                case APPLICATION_DEFINED_MESSAGE.REC_INFO_DEL_FAILD_RUN_WIRELESSTUNERTOOL:
                    retStr = string.Format("ワイヤレスTVユニットアップデートツールが起動中のため、録画情報管理ツールを起動できません。\n" +
                        "起動するには、ワイヤレスTVユニットアップデートツールを終了してください。");
                    break;
                case APPLICATION_DEFINED_MESSAGE.REC_INFO_DEL_FAILD_DETACH_WIRELESSTUNER:
                    retStr = string.Format("ワイヤレスTVユニットとの通信が切断されたため、削除できなかった可能性があります。\n" +
                        "もう一度、[録画情報削除]を実行してください。");
                    break;
                case APPLICATION_DEFINED_MESSAGE.REC_INFO_DEL_FAILD_ERROR:
                    retStr = string.Format("エラーが発生したため削除できません。");
                    break;
                case APPLICATION_DEFINED_MESSAGE.REC_INFO_DEL_START_CONFIRM:
                    retStr = string.Format("すべての録画情報を削除します。\n録画情報が削除された番組は、録画番組一覧に表示されていても利用できなくなります。\nよろしいですか？");
                    break;
                case APPLICATION_DEFINED_MESSAGE.TOOL_END_MSG:
                    retStr = "成功しました。";
                    break;
                case APPLICATION_DEFINED_MESSAGE.TOOL_MOVE_CONFIRM_MSG:
                    retStr = "移動を中止しますか？";
                    break;
                case APPLICATION_DEFINED_MESSAGE.TOOL_MOVE_CANCELED_MSG:
                    retStr = "中止しました。";
                    break;
                case APPLICATION_DEFINED_MESSAGE.TOOL_MOVE_SAME_SRC_DST:
                    retStr = "移動先と移動元が同じです。";
                    break;
                case APPLICATION_DEFINED_MESSAGE.TOOL_MOVE_CANCEL_FAILED_MSG:
                    retStr = "失敗しました。";
                    break;
                case APPLICATION_DEFINED_MESSAGE.TOOL_CLEAR_BADTABLE_CONFIRM_MSG:
                    retStr = "他のパソコンで利用されたか、システムリカバリー等により録画情報が消失した以下のキャプチャデバイスを初期化します。\n初期化を行ったデバイスで録画された番組は、録画番組一覧に表示されていても利用できなくなります。また、初期化されたデバイスを元に戻すことはできません。\nよろしいですか？";
                    break;
                case APPLICATION_DEFINED_MESSAGE.REC_INFO_DEL_ALERT_RUN_DB_MANAGE_TOOL:
                    retStr = "データベース管理ツールが起動中のため、録画情報管理ツールを起動できません。\n起動するには、データベース管理ツールを終了してください。";
                    break;
                case APPLICATION_DEFINED_MESSAGE.STOPDMS_FAILD_AND_CLOSE_MEDIASERVERTOOL:
                    retStr = string.Format("{0} が起動できませんでした。{0} を起動して「コンテンツを共有する」のチェックを外してください。", MEDIA_SERVER_TOOL_NAME);
                    break;
            }
            return retStr;
        }

        // ハードウェア デバイスの数を取得します Gets the number of hardware devices
        public static unsafe int GetDeviceCount()
        {
            // Counts the matching native filters by name. The H5x filter is counted only when
            // legacy capture devices are supported, and the M0x filter count is always added. For
            // example, 1 legacy and 1 M0x filter give 2.
            int retValue = 0;

            if (AppConfig.SupportLegacyCaptureDevice)
            {
                IntPtr pName = IntPtr.Zero;
                // The filter name is copied into unmanaged memory for the native call and freed
                // right after it; StringToHGlobalAuto produces a wide string, which matches the
                // char* cast.
                pName = Marshal.StringToHGlobalAuto(PIXDTV_H5X_PRIMARY_FILTER_NAME);
                retValue = NativeMethod.pxgdl_GetNumOfActualFilter((char*)pName.ToPointer());
                Marshal.FreeHGlobal(pName);
            }

            IntPtr pPxName = IntPtr.Zero;
            pPxName = Marshal.StringToHGlobalAuto(PIXDTV_M0X_PRIMARY_FILTER_NAME);
            retValue += NativeMethod.pxgdl_GetNumOfActualFilter((char*)pPxName.ToPointer());
            Marshal.FreeHGlobal(pPxName);

            return retValue;
        }

        // DMSService稼動確認
        public static bool DMSServiceRunning()
        {
            // Returns true only when a service named exactly DMS_SERVICE_NAME (case-sensitive ==)
            // is in the Running state; a service that is stopped, starting or missing gives false.
            ServiceController[] services = ServiceController.GetServices();
            if (services != null)
            {
                for (int i = 0; i < services.Length; i++)
                {
                    if (services[i].ServiceName == DMS_SERVICE_NAME &&
                        services[i].Status == ServiceControllerStatus.Running)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// When disposing, the designer components are released first. The finally block makes sure
        /// base.Dispose still runs if that throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }
        #region デザイナの生成したコード
        /// <summary>
        /// Takes the container into a local and null-checks it; the container is null when no
        /// designer components were created.
        /// </summary>
        private void DisposeComponents()
        {
            // リソースをクリーンアップする
            System.ComponentModel.Container tmp = this.components;
            if (tmp != null)
            {
                tmp.Dispose();
            }
        }

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// このメソッドの内容をコード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            // アプリの種類を取得する
            AppDestination destination = GetAppDestination();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormRecordManage));
            this.buttonRestore = new System.Windows.Forms.Button();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.labelProgress = new System.Windows.Forms.Label();
            this.buttonEnd = new System.Windows.Forms.Button();
            this.buttonDeleteRec = new System.Windows.Forms.Button();
            this.labelDeleteRec = new System.Windows.Forms.Label();
            this.buttonMoveRec = new System.Windows.Forms.Button();
            this.comboBoxMoveRecSrc = new System.Windows.Forms.ComboBox();
            this.comboBoxMoveRecDst = new System.Windows.Forms.ComboBox();
            this.labelMoveRecSrc = new System.Windows.Forms.Label();
            this.labelMoveRecDst = new System.Windows.Forms.Label();
            this.labelMoveRec = new System.Windows.Forms.Label();
            if (destination != AppDestination.Sapporo)
            {
                this.buttonClearBadTable = new System.Windows.Forms.Button();
                this.labelClearBadTable = new System.Windows.Forms.Label();
            }
            this.labelRestore = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonRestore
            // 
            this.buttonRestore.Location = new System.Drawing.Point(26, 14);
            this.buttonRestore.Name = "buttonRestore";
            this.buttonRestore.Size = new System.Drawing.Size(112, 44);
            this.buttonRestore.TabIndex = 0;
            this.buttonRestore.Text = "復元開始";
            this.buttonRestore.UseVisualStyleBackColor = true;
            this.buttonRestore.Click += new System.EventHandler(this.buttonRestore_Click);
            // 
            // progressBar1
            // 
            if (destination != AppDestination.Sapporo)
            {
                this.progressBar1.Location = new System.Drawing.Point(26, 236);
            }
            else
            {
                this.progressBar1.Location = new System.Drawing.Point(26, 183);
            }
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(531, 36);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar1.TabIndex = 10;
            // 
            // labelProgress
            // 
            this.labelProgress.AutoSize = true;
            if (destination != AppDestination.Sapporo)
            {
                this.labelProgress.Location = new System.Drawing.Point(579, 249);
            }
            else
            {
                this.labelProgress.Location = new System.Drawing.Point(579, 196);
            }
            this.labelProgress.Name = "labelProgress";
            this.labelProgress.Size = new System.Drawing.Size(23, 12);
            this.labelProgress.TabIndex = 11;
            this.labelProgress.Text = "0％";
            // 
            // buttonEnd
            // 
            if (destination != AppDestination.Sapporo)
            {
                this.buttonEnd.Location = new System.Drawing.Point(490, 278);
            }
            else
            {
                this.buttonEnd.Location = new System.Drawing.Point(490, 225);
            }
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.Size = new System.Drawing.Size(112, 44);
            this.buttonEnd.TabIndex = 12;
            this.buttonEnd.Text = "終了";
            this.buttonEnd.UseVisualStyleBackColor = true;
            this.buttonEnd.Click += new System.EventHandler(this.buttonEnd_Click);
            // 
            // buttonDeleteRec
            // 
            if (destination != AppDestination.Sapporo)
            {
                this.buttonDeleteRec.Location = new System.Drawing.Point(26, 119);
            }
            else
            {
                this.buttonDeleteRec.Location = new System.Drawing.Point(26, 66);
            }
            this.buttonDeleteRec.Name = "buttonDeleteRec";
            this.buttonDeleteRec.Size = new System.Drawing.Size(112, 44);
            this.buttonDeleteRec.TabIndex = 2;
            this.buttonDeleteRec.Text = "録画情報削除";
            this.buttonDeleteRec.UseVisualStyleBackColor = true;
            this.buttonDeleteRec.Click += new System.EventHandler(this.buttonDeleteRec_Click);
            // 
            // labelDeleteRec
            // 
            this.labelDeleteRec.AutoSize = true;
            if (destination != AppDestination.Sapporo)
            {
                this.labelDeleteRec.Location = new System.Drawing.Point(165, 130);
            }
            else
            {
                this.labelDeleteRec.Location = new System.Drawing.Point(165, 77);
            }
            this.labelDeleteRec.Name = "labelDeleteRec";
            this.labelDeleteRec.Size = new System.Drawing.Size(361, 24);
            this.labelDeleteRec.TabIndex = 3;
            this.labelDeleteRec.Text = "すべての録画番組データと\r\nキャプチャーデバイスに記録されているすべての録画情報データを削除します。";
            // 
            // buttonMoveRec
            // 
            if (destination != AppDestination.Sapporo)
            {
                this.buttonMoveRec.Location = new System.Drawing.Point(26, 171);
            }
            else
            {
                this.buttonMoveRec.Location = new System.Drawing.Point(26, 119);
            }
            this.buttonMoveRec.Name = "buttonMoveRec";
            this.buttonMoveRec.Size = new System.Drawing.Size(112, 44);
            this.buttonMoveRec.TabIndex = 4;
            this.buttonMoveRec.Text = "録画情報移動";
            this.buttonMoveRec.UseVisualStyleBackColor = true;
            this.buttonMoveRec.Click += new System.EventHandler(this.buttonMoveRec_Click);
            // 
            // comboBoxMoveRecSrc
            // 
            this.comboBoxMoveRecSrc.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxMoveRecSrc.FormattingEnabled = true;
            if (destination != AppDestination.Sapporo)
            {
                this.comboBoxMoveRecSrc.Location = new System.Drawing.Point(213, 204);
            }
            else
            {
                this.comboBoxMoveRecSrc.Location = new System.Drawing.Point(213, 151);
            }
            this.comboBoxMoveRecSrc.Name = "comboBoxMoveRecSrc";
            this.comboBoxMoveRecSrc.Size = new System.Drawing.Size(121, 20);
            this.comboBoxMoveRecSrc.TabIndex = 7;
            // 
            // comboBoxMoveRecDst
            // 
            this.comboBoxMoveRecDst.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxMoveRecDst.FormattingEnabled = true;
            if (destination != AppDestination.Sapporo)
            {
                this.comboBoxMoveRecDst.Location = new System.Drawing.Point(387, 204);
            }
            else
            {
                this.comboBoxMoveRecDst.Location = new System.Drawing.Point(387, 151);
            }
            this.comboBoxMoveRecDst.Name = "comboBoxMoveRecDst";
            this.comboBoxMoveRecDst.Size = new System.Drawing.Size(121, 20);
            this.comboBoxMoveRecDst.TabIndex = 9;
            // 
            // labelMoveRecSrc
            // 
            this.labelMoveRecSrc.AutoSize = true;
            if (destination != AppDestination.Sapporo)
            {
                this.labelMoveRecSrc.Location = new System.Drawing.Point(166, 207);
            }
            else
            {
                this.labelMoveRecSrc.Location = new System.Drawing.Point(166, 154);
            }
            this.labelMoveRecSrc.Name = "labelMoveRecSrc";
            this.labelMoveRecSrc.Size = new System.Drawing.Size(41, 12);
            this.labelMoveRecSrc.TabIndex = 6;
            this.labelMoveRecSrc.Text = "移動元";
            // 
            // labelMoveRecDst
            // 
            this.labelMoveRecDst.AutoSize = true;
            if (destination != AppDestination.Sapporo)
            {
                this.labelMoveRecDst.Location = new System.Drawing.Point(340, 207);
            }
            else
            {
                this.labelMoveRecDst.Location = new System.Drawing.Point(340, 154);
            }
            this.labelMoveRecDst.Name = "labelMoveRecDst";
            this.labelMoveRecDst.Size = new System.Drawing.Size(41, 12);
            this.labelMoveRecDst.TabIndex = 8;
            this.labelMoveRecDst.Text = "移動先";
            // 
            // labelMoveRec
            // 
            this.labelMoveRec.AutoSize = true;
            if (destination != AppDestination.Sapporo)
            {
                this.labelMoveRec.Location = new System.Drawing.Point(165, 171);
            }
            else
            {
                this.labelMoveRec.Location = new System.Drawing.Point(165, 118);
            }
            this.labelMoveRec.Name = "labelMoveRec";
            this.labelMoveRec.Size = new System.Drawing.Size(286, 24);
            this.labelMoveRec.TabIndex = 5;
            this.labelMoveRec.Text = "録画番組の保存先ドライブにあるすべての録画番組データを\r\n別のドライブに移動します。";
            // 
            // buttonClearBadTable
            // 
            if (destination != AppDestination.Sapporo)
            {
                // デバイスを初期化
                this.buttonClearBadTable.Enabled = false;
                this.buttonClearBadTable.Location = new System.Drawing.Point(26, 66);
                this.buttonClearBadTable.Name = "buttonClearBadTable";
                this.buttonClearBadTable.Size = new System.Drawing.Size(112, 44);
                this.buttonClearBadTable.TabIndex = 13;
                this.buttonClearBadTable.Text = "デバイス初期化";
                this.buttonClearBadTable.UseVisualStyleBackColor = true;
                this.buttonClearBadTable.Click += new System.EventHandler(this.buttonClearBadTable_Click);
                // 
                // labelClearBadTable
                // 
                this.labelClearBadTable.AutoSize = true;
                this.labelClearBadTable.Enabled = false;
                this.labelClearBadTable.Location = new System.Drawing.Point(165, 77);
                this.labelClearBadTable.Name = "labelClearBadTable";
                this.labelClearBadTable.Size = new System.Drawing.Size(433, 24);
                this.labelClearBadTable.TabIndex = 14;
                this.labelClearBadTable.Text = "他のパソコンで利用、または録画情報が失われたキャプチャデバイスを初期化します。\r\nこのパソコンで録画が可能になりますが、他のパソコン上の録画番組は再生できなくなります。";
            }
            // 
            // labelRestore
            // 
            this.labelRestore.AutoSize = true;
            this.labelRestore.Location = new System.Drawing.Point(166, 24);
            this.labelRestore.Name = "labelRestore";
            this.labelRestore.Size = new System.Drawing.Size(350, 24);
            this.labelRestore.TabIndex = 15;
            this.labelRestore.Text = "録画番組保存先フォルダ内の録画番組を復元します。\r\nシステムリカバリー等で失われた録画番組を復元できる可能性があります。";
            // 
            // FormRecordManage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            if (destination != AppDestination.Sapporo)
            {
                this.ClientSize = new System.Drawing.Size(614, 333);
            }
            else
            {
                this.ClientSize = new System.Drawing.Size(614, 280);
            }
            this.Controls.Add(this.labelRestore);
            if (destination != AppDestination.Sapporo)
            {
                this.Controls.Add(this.labelClearBadTable);
                this.Controls.Add(this.buttonClearBadTable);
            }
            this.Controls.Add(this.labelMoveRec);
            this.Controls.Add(this.labelMoveRecDst);
            this.Controls.Add(this.labelMoveRecSrc);
            this.Controls.Add(this.comboBoxMoveRecDst);
            this.Controls.Add(this.comboBoxMoveRecSrc);
            this.Controls.Add(this.buttonMoveRec);
            this.Controls.Add(this.buttonDeleteRec);
            this.Controls.Add(this.buttonEnd);
            this.Controls.Add(this.labelProgress);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.labelDeleteRec);
            this.Controls.Add(this.buttonRestore);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormRecordManage";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "録画情報管理ツール";
            this.Load += new System.EventHandler(this.FormRecordManage_Load);
            this.Shown += new System.EventHandler(this.FormRecordManage_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormRecordManage_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion デザイナの生成したコード

        /// <summary>
        /// InitializeMessage runs again here after the constructor and resets the same strings. A
        /// short-lived ContentMoveTool is created only to list the partitions and is released in
        /// the finally block, so runningContentMoveTool_ is null again once the load finishes.
        /// </summary>
        private void FormRecordManage_Load(object sender, EventArgs e)
        {
            this.InitializeMessage();

            // 録画番組用パーティション一覧の取得
            this.runningContentMoveTool_ = new ContentMoveTool();
            this.runningContentMoveTool_.Initialize();

            try
            {
                List<PartitionInfo> dstPartitionInfoList = null;
                List<PartitionInfo> srcPartitionInfoList = null;
                // Both lists are used only when errCode is 0; on any other code the combo boxes
                // stay empty and UpdateControlStatus disables the move controls.
                int errCode = this.runningContentMoveTool_.GetRecordPartitionList(out dstPartitionInfoList, out srcPartitionInfoList);
                if (errCode == 0)
                {
                    // A move needs a destination other than the source, so more than one
                    // destination partition and at least one source are required. With exactly one
                    // destination the combo boxes stay empty.
                    if ((dstPartitionInfoList.Count > 1) && (srcPartitionInfoList.Count > 0))
                    {
                        this.comboBoxMoveRecSrc.DataSource = srcPartitionInfoList;
                        this.comboBoxMoveRecSrc.DisplayMember = "Path";
                        this.comboBoxMoveRecSrc.SelectedIndex = 0;
                        this.comboBoxMoveRecDst.DataSource = dstPartitionInfoList;
                        this.comboBoxMoveRecDst.DisplayMember = "Path";
                        this.comboBoxMoveRecDst.SelectedIndex = 0;
                    }
                }
            }
            finally
            {
                // Uninitialize(false) runs even if listing the partitions throws, which releases
                // the temporary tool.
                this.runningContentMoveTool_.Uninitialize(false);
                this.runningContentMoveTool_ = null;
            }

            // Called after the combo boxes are filled because it disables the move controls when
            // either box has no items.
            this.UpdateControlStatus();
        }

        /// <summary>
        /// After the window is first shown, it enables device initialization when the SDK reports
        /// devices in the bad group table, then releases the splash screen.
        /// </summary>
        private void FormRecordManage_Shown(object sender, EventArgs e)
        {
            LayerManager layerManager = LayerManager.GetInstance();

            // BGT位置不正ボタンの活性化 START
            Dictionary<uint, DeviceInfo> bgtList = null;
            // buttonClearBadTable and labelClearBadTable are created only for builds other than
            // Sapporo, so this check must match the one in InitializeComponent or the lines below
            // would dereference null.
            if (GetAppDestination() != AppDestination.Sapporo)
            {
                // キャプチャデバイスの情報を取得
                bgtList = null;
                // A return value of 0 is treated as success; any other code leaves the buttons
                // disabled and bgtList_ unchanged.
                if (layerManager.GetBadGroupTableDeviceList(out bgtList) == 0)
                {
                    // ボタンの活性化
                    if (bgtList != null && bgtList.Count > 0)
                    {
                        buttonClearBadTable.Enabled = true;
                        labelClearBadTable.Enabled = true;

                        bgtList_ = bgtList;
                    }
                }
            }
            // BGT位置不正ボタンの活性化 END

            // スプラッシュスクリーンが閉じられていないなら削除する
            if (sprashForm != null)
            {
                // Close comes before Dispose, and the static field is cleared so that a later
                // Shown event does not touch a disposed form.
                sprashForm.Close();

                // スプラッシュスクリーンを使用し終えた場合は、リソースを開放する
                IDisposable spr = sprashForm as IDisposable;
                if (spr != null)
                {
                    spr.Dispose();
                }

                sprashForm = null;
            }
        }

        /// <summary>
        /// Runs only when no move is in progress. The progress bar maximum is 10 and the form is
        /// disabled during the restore. If the collaborating service exists and is running,
        /// RestoreProc does the restore; otherwise RestoreTool extracts the archive in this
        /// process. Either way the method shows a result dialog and exits the application.
        /// </summary>
        private void buttonRestore_Click(object sender, EventArgs e)
        {
            if (runningContentMoveTool_ == null)
            {
                int initialValue = 10;
                this.InitProgressBar(10);
                this.Enabled = false;
                // 再描画しなければ，セットさせたプログレスバーが表示されない
                Application.DoEvents();
                DateTime latestTime = default(DateTime);

                // ServiceExists is checked first because ServiceRunning builds a ServiceController
                // by name, and reading Status of a service that does not exist throws
                // InvalidOperationException; && skips the second call.
                if (this.ServiceExists() && this.ServiceRunning())
                {
                    this.RestoreProc(this, out latestTime);
                }
                else
                {
                    try
                    {
                        RestoreTool tool = new RestoreTool();
                        result_ = (uint)tool.ExtractTarArchive(out latestTime);
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine(ex.ToString());
                        // Any exception from the direct extraction is reported as the generic
                        // restore error, ER003.
                        result_ = (uint)RESTORE_ERROR_OTHER;
                    }
                }

                // 復元処理が終わったら、キャンセルできないように
                // プログレスバーを強制的に100パーセントにする
                this.Enabled = true;
                // initialValue equals the maximum of 10 set above, so the bar shows full whatever
                // the outcome.
                this.progressBar1.Value = initialValue;
                this.labelProgress.Text = "100％";
                int tmp = (int)result_;
                if (tmp == 0)
                {
                    MessageBox.Show(this.MSG15_03, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else if (tmp == 1)
                {
                    // Result 1 fills the {0} in MSG15_11 with latestTime, the time of the backup
                    // that was actually used.
                    MessageBox.Show(string.Format(this.MSG15_11, latestTime), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    // ER003 is the default, so an error code outside the three known constants
                    // also shows ER003.
                    string str = this.MSG_ERRCODE_003;

                    if (tmp == RESTORE_ERROR_INVALID_FILE_STATE)
                    {
                        str = this.MSG_ERRCODE_001;
                    }
                    else if (tmp == RESTORE_ERROR_DECOMPRESS)
                    {
                        str = this.MSG_ERRCODE_002;
                    }
                    else if (tmp == RESTORE_ERROR_OTHER)
                    {
                        str = this.MSG_ERRCODE_003;
                    }

                    MessageBox.Show(string.Format(this.MSG15_02, str), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // 復元に成功した場合はランチャーを起動する
                uint ret = this.result_;
                // The launcher is started only after a success (0) or a warning (1).
                // Application.Exit runs in every case and raises FormClosing with
                // ApplicationExitCall, which lets the window close because no move is running.
                if (ret == 0 || ret == 1)
                {
                    bool succeeded;
                    ProcessUtility.Run(LAUNCHER_FILE_NAME + ".exe", "Preview", false, out succeeded);
                }
                Application.Exit();
            }
        }

        /// <summary>
        /// Close raises FormClosing with UserClosing. While a move runs, this button reads "キャンセル"
        /// and FormClosing asks for confirmation and aborts instead of closing.
        /// </summary>
        private void buttonEnd_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Starts a move only when none is running. The same partition path for source and
        /// destination is rejected before any work starts.
        /// </summary>
        private void buttonMoveRec_Click(object sender, EventArgs e)
        {
            if (this.runningContentMoveTool_ == null)
            {
                // UpdateControlStatus disables this button when either combo box is empty, and
                // this code relies on that, since both selected items are dereferenced without a
                // null check.
                PartitionInfo srcPartitionInfo = (PartitionInfo)this.comboBoxMoveRecSrc.SelectedItem;
                PartitionInfo dstPartitionInfo = (PartitionInfo)this.comboBoxMoveRecDst.SelectedItem;
                // Check whether the same drive is selected
                if (srcPartitionInfo.Path == dstPartitionInfo.Path)
                {
                    MessageBox.Show(GetAppDefinedMessage(APPLICATION_DEFINED_MESSAGE.TOOL_MOVE_SAME_SRC_DST));
                    return;
                }

                // The move reports percentages, so the bar maximum is 100.
                InitProgressBar(100);

                RunWorkerCompletedEventHandler bgWorkerComplete = new RunWorkerCompletedEventHandler(this.BackgroundWorker_RunWorkerCompleted);
                ProgressChangedEventHandler bgWorkerProcessChanged = new ProgressChangedEventHandler(this.BackgroundWorker_ProgressChanged);

                this.runningContentMoveTool_ = new ContentMoveTool();
                this.runningContentMoveTool_.Initialize();
                // UpdateControlStatus is called before StartMoveContent so that every other
                // control is disabled while the tool is non-null.
                this.UpdateControlStatus();
                // A non-zero start result is treated as failure: a message is shown, the tool is
                // uninitialized and cleared, and the application exits. Progress and completion
                // are reported through the two handlers passed in.
                if (this.runningContentMoveTool_.StartMoveContent(srcPartitionInfo, dstPartitionInfo, bgWorkerProcessChanged, bgWorkerComplete) != 0)
                {
                    MessageBox.Show(GetAppDefinedMessage(APPLICATION_DEFINED_MESSAGE.TOOL_MOVE_CANCEL_FAILED_MSG));
                    this.runningContentMoveTool_.Uninitialize(true);
                    this.runningContentMoveTool_ = null;
                    Application.Exit();
                    return;
                }
            }
        }

        /// <summary>
        /// While a move runs, closing is always cancelled and turned into an abort request. For
        /// system or programmatic close reasons, ClosePending is also set on the tool and abort is
        /// requested unless a cancel is already pending. For a user close, the user must confirm;
        /// if a cancel is already pending, nothing more happens. Only when no move is running does
        /// the method go on to shut down.
        /// </summary>
        private void FormRecordManage_FormClosing(object sender, FormClosingEventArgs e)
        {
            switch (e.CloseReason)
            {
                case CloseReason.None:
                case CloseReason.WindowsShutDown:
                case CloseReason.MdiFormClosing:
                case CloseReason.FormOwnerClosing:
                case CloseReason.ApplicationExitCall:
                case CloseReason.TaskManagerClosing:
                    {
                        e.Cancel = true;
                        if (this.runningContentMoveTool_ != null)
                        {
                            // ClosePending is set before the abort so the tool can tell that this
                            // abort comes from a close request and not only from a user cancel.
                            this.runningContentMoveTool_.ClosePending = true;
                            if (this.runningContentMoveTool_.CancellationPending == false)
                            {
                                this.runningContentMoveTool_.AbortMoveContent();
                            }
                            return;
                        }
                        e.Cancel = false;
                    }
                    break;
                case CloseReason.UserClosing:
                    {
                        e.Cancel = true;
                        if (this.runningContentMoveTool_ != null)
                        {
                            // When a cancel is already pending, the confirmation dialog is not
                            // shown again because || short-circuits.
                            if ((this.runningContentMoveTool_.CancellationPending) ||
                                (MessageBox.Show(GetAppDefinedMessage(APPLICATION_DEFINED_MESSAGE.TOOL_MOVE_CONFIRM_MSG), "", MessageBoxButtons.OKCancel) != DialogResult.OK))
                            {
                                return;
                            }
                            if (this.runningContentMoveTool_ != null)
                            {
                                this.runningContentMoveTool_.AbortMoveContent();
                                return;
                            }
                        }
                        e.Cancel = false;
                    }
                    break;
            }

            // 終了時の砂時計表示
            this.Enabled = false;
            this.Cursor = Cursors.WaitCursor;
            LayerManager layerManager = LayerManager.GetInstance();
            if (layerManager != null)
            {
                layerManager.Dispose();
            }
        }

        /// <summary>
        /// Resets the bar and label to 0 for a new operation. Maximum is set before Value so that 0
        /// is always in range.
        /// </summary>
        private void InitProgressBar(int maxinum)
        {
            this.progressBar1.Visible = true;
            this.progressBar1.Maximum = maxinum;
            this.progressBar1.Value = 0;
            this.progressBar1.Step = 1;
            this.labelProgress.Text = "0％";
        }

        /// <summary>
        /// Safe to call from any thread: off the UI thread it queues itself with BeginInvoke and
        /// returns at once. The label shows value*100/Maximum using integer division, for example
        /// 37 of 100 gives "37％" and 3 of 10 gives "30％". When denominator is positive a second
        /// line "n/d" is added, with n capped at d, so 6 and 5 give "5/5". The value must lie
        /// within 0 to Maximum, or ProgressBar throws.
        /// </summary>
        private void SetProgressValue(int value, bool repaint, int numerator, int denominator)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new SetProgressValueDelegate(SetProgressValue), value, repaint, numerator, denominator);
            }
            else
            {
                this.progressBar1.Visible = true;
                this.progressBar1.Value = value;

                if (repaint)
                {
                    // 進行度を目視できるようプログレスバーを強制的に再描画する
                    this.progressBar1.Refresh();
                }

                StringBuilder builder = new StringBuilder();
                builder.Append((value * 100) / this.progressBar1.Maximum);
                builder.Append("％");
                if (denominator > 0)
                {
                    builder.AppendLine();
                    builder.Append(Math.Min(numerator, denominator));
                    builder.Append("/");
                    builder.Append(denominator);
                }
                this.labelProgress.Text = builder.ToString();
            }
        }

        /// <summary>
        /// Shows the percentage only; passing 0 as denominator leaves out the file-count line.
        /// </summary>
        private void SetProgressValue(int value, bool repaint)
        {
            SetProgressValue(value, repaint, 0, 0);
        }

        /// <summary>
        /// Sets the message strings and service names. MSG15_02 and MSG15_11 contain {0}
        /// placeholders that buttonRestore_Click fills with an error code or a backup time.
        /// </summary>
        private void InitializeMessage()
        {
            this.MSG15_02 = "以下の情報の復元に失敗しました。【コード:{0}】\r\n・予約\r\n・録画番組\r\n・設定\r\nご利用前に、再確認を行ってください。";
            this.MSG15_03 = "終了しました。";
            this.MSG15_11 = "最新のバックアップデータに問題が見つかりました。\n{0} 時点のバックアップで復元を行いました。\n\n以下の情報が最新の状態に復元できなかった可能性があります。\r\n・予約\r\n・録画番組\r\n・設定\r\nご利用前に、再確認を行ってください。";
            this.MSG_ERRCODE_001 = "ER001";
            this.MSG_ERRCODE_002 = "ER002";
            this.MSG_ERRCODE_003 = "ER003";
            this.STV_SERVICE_NAME = "STVXService";
            this.STV_COLLABO_SERVICE = "STVXCollaborateService";
        }

        /// <summary>
        /// Enumerates all installed services and matches the name exactly (case-sensitive); the
        /// first match returns true.
        /// </summary>
        private bool ServiceExists()
        {
            ServiceController[] services = ServiceController.GetServices();

            if (services != null)
            {
                for (int i = 0; i < services.Length; i++)
                {
                    if (services[i].ServiceName == this.STV_SERVICE_NAME)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reading Status throws for a service that is not installed, so callers check
        /// ServiceExists first, as buttonRestore_Click does.
        /// </summary>
        private bool ServiceRunning()
        {
            ServiceController sc = new ServiceController(this.STV_SERVICE_NAME);
            if (sc != null && sc.Status == ServiceControllerStatus.Running)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends the ACTIVATE_SDK or DEACTIVATE_SDK custom command code to the collaboration
        /// service, but only while that service is running; otherwise it does nothing.
        /// </summary>
        private void ChangeServiceSDKStatus(bool activate)
        {
            COLLABOSERVICE_CUSTOM_COMMAND command = (activate == false) ? COLLABOSERVICE_CUSTOM_COMMAND.DEACTIVATE_SDK : COLLABOSERVICE_CUSTOM_COMMAND.ACTIVATE_SDK;

            ServiceController sc = new ServiceController(this.STV_COLLABO_SERVICE);
            if ((null != sc) && (ServiceControllerStatus.Running == sc.Status))
            {
                sc.ExecuteCommand((int)command);
            }
        }

        /// <summary>
        /// Asks the running service over the named pipe whether its SDK is active. The request
        /// carries a new Program.commandId_, shared and incremented for each request, and the same
        /// ID is passed to Write. It returns true only when the response is received (WaitResponse
        /// returns 0) and the first Active element's text is exactly "1". "0", a missing element, a
        /// stopped service or a failed wait all give false.
        /// </summary>
        private bool IsServiceSDKActive()
        {
            ServiceController sc = new ServiceController(STV_SERVICE_NAME);
            if ((null != sc) && (ServiceControllerStatus.Running == sc.Status))
            {
                DualNamedPipeWrapper collabopipe = new DualNamedPipeWrapper(PipeManagerType.COLLABORATION_CLIENT, SERVICE_COLLABORATION_PIPE_NAME);
                ++Program.commandId_;
                string commandXml = string.Format(
                    "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                    "<IsSDKActive commandId=\"{0}\" type=\"request\">" +
                    "</IsSDKActive>", Program.commandId_);
                collabopipe.Write(commandXml, Program.commandId_);
                string res = null;
                if (collabopipe.WaitResponse(ref res) == 0)
                {
                    XmlDocument document = new XmlDocument();
                    document.LoadXml(res);
                    XmlNodeList nodelist = document.DocumentElement.GetElementsByTagName("Active");

                    if ((null != nodelist) && (0 < nodelist.Count))
                    {
                        XmlNode node = nodelist[0];
                        if ("1" == node.InnerText)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// すべての録画情報を削除する
        /// </summary>
        /// <param name="startProgress">経過表示の開始値</param>
        /// <param name="endProgress">経過表示の終了値</param>
        /// <param name="keepAlive">sdkの初期化処理が継続している場合true</param>
        /// <returns>処理の結果</returns>
        private unsafe bool DeleteAllContents(int startProgress, int endProgress, bool* keepAlive)
        {
            // 経過表示の変化値
            int progressVariation = (endProgress - startProgress) / 10;

            // DLLの生成、SDKの初期化、コンテンツ情報テーブルの削除
            if (this.DeleteSdkInfo(startProgress, progressVariation * 8 + startProgress, keepAlive) == false)
            {
                // 削除に失敗した場合は処理を終了する
                return false;
            }

            // バックアップファイルの削除
            new BackupTool().ClearBackup();
            
            // Progress is split into tenths of the range. With start 0 and end 100 the step is 10:
            // DeleteSdkInfo covers 0 to 80, clearing backups reaches 90 here, and the database
            // reset reaches 100. Integer division can stop short of the end: with start 0 and end
            // 95 the step is 9 and the final value is 90.
            SetProgressValue(progressVariation * 9 + startProgress, true);

            // 番組編集情報ファイルの削除
            DBManager.GetInstance().ResetDBInfo(DBInfo.RecordInfo);

            // Set after the record-info database reset, which is the last step.
            SetProgressValue(progressVariation * 10 + startProgress, true);

            // Returns true only when DeleteSdkInfo succeeded; the backup and database steps that
            // follow it have no failure path here.
            return true;
        }

        /// <summary>
        /// SDKの初期化、録画情報データの削除を行う
        /// </summary>
        /// <param name="startProgress">経過表示の開始値</param>
        /// <param name="endProgress">経過表示の終了値</param>
        /// <param name="keepAlive">sdkの初期化処理が継続している場合true</param>
        /// <returns>処理の結果</returns>
        private unsafe bool DeleteSdkInfo(int startProgress, int endProgress, bool* keepAlive)
        {
            // Stays false until every step has passed, so each early return inside the try block
            // reports failure.
            bool retValue = false;

            // 経過表示の変化値
            int progressVariation = (endProgress - startProgress) / 10;

            // DLLの生成
            LayerManager layerManager = LayerManager.GetInstance();
            // This early return happens before the try block, so Dispose is not called on this
            // path.
            if (null == layerManager)
            {
                // 取得に失敗した場合
                MessageBox.Show(GetAppDefinedMessage(APPLICATION_DEFINED_MESSAGE.REC_INFO_DEL_FAILD_ERROR));
                return false;
            }

            // The finally block disposes the LayerManager on every path from here, including the
            // early returns after error dialogs.
            try
            {
                // 不正な状態と判断された場合の初期化処理を、録画情報削除のために抑止する
                layerManager.DoBadGroupTableNumCheck = false;

                // SDKの初期化を行う
                if (layerManager.IsLayerManagerInitialized)
                {
                    // An already initialized manager is activated; otherwise it is initialized for
                    // this tool. In both cases the SDK finishes asynchronously, so the loop below
                    // waits for it.
                    layerManager.ActivateForRecordMangerTool();
                }
                else
                {
                    layerManager.InitializeForRecordMangerTool();
                }

                // 初期化処理が完了するまで待機(合計120秒待機)
                for (int i = SDK_INIT_TIMEOUT; i > 0; --i)
                {
                    // Checks once a second for at most SDK_INIT_TIMEOUT seconds. With start 0 and
                    // end 80 the step is 8, so the bar jumps to 8 once the SDK is ready.
                    if (layerManager.IsSdkInitialized)
                    {
                        SetProgressValue(progressVariation + startProgress, true);
                        break;
                    }

                    // This blocks the calling thread for one second on each poll.
                    Thread.Sleep(1000);
                }

                // 120秒経っても初期化が完了しない場合
                if (layerManager.IsSdkInitialized == false)
                {
                    // Still not initialized after the last poll, so deletion is abandoned with the
                    // generic error message.
                    MessageBox.Show(GetAppDefinedMessage(APPLICATION_DEFINED_MESSAGE.REC_INFO_DEL_FAILD_ERROR));
                    return false;
                }

                #region ワイヤレスTUが切断されていたら削除できない

                // Applies only to wireless-tuner configurations: deletion is refused when the SDK
                // reports the tuner as detached.
                if (AppConfig.IsWirelessTuner
                    && LayerManager.GetInstance().IsSdkTunerDetached)
                {
                    MessageBox.Show(GetAppDefinedMessage(APPLICATION_DEFINED_MESSAGE.REC_INFO_DEL_FAILD_SDKERROR));
                    return false;
                }

                #endregion ワイヤレスTUが切断されていたら削除できない

                // データベースの初期化
                int result = layerManager.InitializeAllDevice();
                if (PixResult.IsSuccess(result) == false)
                {
                    // Code 81 is the one failure that sets *keepAlive and shows the detach
                    // message; any other failure code shows the generic error. The caller must
                    // pass a valid pointer, because only this path writes through it.
                    if (result == 81)
                    {
                        // 初期化処理は継続されたことを呼び出し元へ通知する
                        *keepAlive = true;

                        MessageBox.Show(GetAppDefinedMessage(APPLICATION_DEFINED_MESSAGE.REC_INFO_DEL_FAILD_DETACH_WIRELESSTUNER));
                        return false;
                    }
                    else
                    {
                        MessageBox.Show(GetAppDefinedMessage(APPLICATION_DEFINED_MESSAGE.REC_INFO_DEL_FAILD_ERROR));
                        return false;
                    }
                }

                retValue = true;

                // progressVariation*10 + startProgress reaches endProgress when the range divides
                // evenly, for example start 0 and end 80 give 80.
                SetProgressValue(progressVariation * 10 + startProgress, true);
            }
            finally
            {
                layerManager.Dispose();
            }

            return retValue;
        }

        /// <summary>
        /// Receives move progress from the worker. Off the UI thread it reposts itself with
        /// BeginInvoke and returns. UserState must be a ContentMoveProgressData. The counter shows
        /// NumberTransferred + 1, the file currently in progress, so 0 of 5 transferred displays
        /// "1/5", and SetProgressValue caps the last one at "5/5".
        /// </summary>
        private void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (this.InvokeRequired)
            {
                // デリゲートを使ってメインスレッドでイベントを発生させる
                this.BeginInvoke(new ProgressChangedEventHandler(this.BackgroundWorker_ProgressChanged), sender, e);

                return;
            }

            ContentMoveProgressData progData = (ContentMoveProgressData)e.UserState;
            this.SetProgressValue(e.ProgressPercentage, true, progData.NumberTransferred + 1, progData.NumberOfFiles);
        }

        /// <summary>
        /// Only ever disables controls and never enables them again. Move controls are disabled
        /// while a move runs or when either combo box is empty. During a move, restore, delete and
        /// device initialization are disabled as well, and the End button becomes Cancel.
        /// </summary>
        private void UpdateControlStatus()
        {
            if ((this.runningContentMoveTool_ != null) ||
                (this.comboBoxMoveRecSrc.Items.Count == 0) ||
                (this.comboBoxMoveRecDst.Items.Count == 0))
            {
                this.buttonMoveRec.Enabled = false;
                this.labelMoveRec.Enabled = false;
                this.labelMoveRecSrc.Enabled = false;
                this.labelMoveRecDst.Enabled = false;
                this.comboBoxMoveRecSrc.Enabled = false;
                this.comboBoxMoveRecDst.Enabled = false;
            }

            if (this.runningContentMoveTool_ != null)
            {
                this.buttonRestore.Enabled = false;
                this.labelRestore.Enabled = false;
                this.buttonDeleteRec.Enabled = false;
                this.labelDeleteRec.Enabled = false;
                // The device initialization controls exist only outside the Sapporo build,
                // matching InitializeComponent.
                if (GetAppDestination() != AppDestination.Sapporo)
                {
                    this.buttonClearBadTable.Enabled = false;
                    this.labelClearBadTable.Enabled = false;
                }
                this.buttonEnd.Text = "キャンセル";
            }
        }

        /// <summary>
        /// Blocks the UI thread while a thread-pool worker initializes the given devices.
        /// ClearBadTableThreadProc must signal CompleteEvent, because the wait loop below has no
        /// overall timeout. The bar shows time-based progress, not real progress, and the method
        /// ends by starting the launcher and exiting.
        /// </summary>
        private void ClearBadTable(Dictionary<uint, DeviceInfo> bgtList)
        {
            // 経過表示の初期化
            this.InitProgressBar(100);
            this.Enabled = false;

            // 再描画しなければ，セットさせたプログレスバーが表示されない
            Application.DoEvents();

            // タスクを作成
            ClearBadTableTaskInfo taskInfo = new ClearBadTableTaskInfo(bgtList, new AutoResetEvent(false), this);
            // taskInfo carries the device list, the completion event and this form to the worker,
            // and it returns the outcome in Failed.
            ThreadPool.QueueUserWorkItem(new WaitCallback(ClearBadTableThreadProc), taskInfo);

            // バッドテーブル初期化中
            int progress = 0;
            // If the work finishes within the first 500 ms the loop is skipped. Otherwise each
            // further 500 ms timeout shows the counter and then adds 1, capped at 99, so about 50
            // seconds of waiting shows roughly 99％. Because this runs on the UI thread,
            // SetProgressValue updates directly and Refresh repaints the bar.
            if (taskInfo.CompleteEvent.WaitOne(500) == false)
            {
                // ある程度時間がかかるとき
                while (taskInfo.CompleteEvent.WaitOne(500) == false)
                {
                    // 進捗表示更新
                    progress = (99 < progress) ? 99 : progress;
                    this.SetProgressValue(progress, true);
                    ++progress;
                }
            }

            // バッドテーブル初期化完了
            this.progressBar1.Value = 100;
            this.labelProgress.Text = "100％";
            // Failed picks the failure text; otherwise the common "finished" message is shown.
            MessageBox.Show(taskInfo.Failed ? GetAppDefinedMessage(APPLICATION_DEFINED_MESSAGE.TOOL_MOVE_CANCEL_FAILED_MSG) : this.MSG15_03);
            this.SetProgressValue(0, true);

            // ツール起動
            bool succeeded = false;
            // The launcher is started whether or not the initialization failed, and then the
            // application exits.
            ProcessUtility.Run(LAUNCHER_FILE_NAME + ".exe", "Preview", false, out succeeded);

            Application.Exit();
        }
    }
}
