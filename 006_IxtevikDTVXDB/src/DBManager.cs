/*
 * Persists application settings and per-id records for receiver messages, reservations and
 * recordings as BinaryFormatter files under the machine-wide application data folder, through one
 * lazily created instance per process. The constructor sets the two settings objects to defaults
 * for the configured destination, creates the folders, then loads every store, each under its own
 * global named mutex. SetValue and GetValue take the mutex for the chosen store, re-read its file
 * so that writes by other processes are seen, and then touch one field picked by the Record value.
 * SetValue then writes the whole object back, keeping the previous file as .bak, and raises
 * NotifyRecordUpdated. Reads fall back to the .bak when the main file is missing or unreadable,
 * and a restricted binder limits which types a file may produce. Static helpers widen folder and
 * file ACLs, list usable fixed drives through WMI, and wrap the backup and SDK database mutexes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.IO;
using System.Windows;
using System.Threading;
using Ixtevik.Tracer;
using Ixtevik.DigitalTV;
using Ixtevik.DTV_X.Config;

namespace Ixtevik.DTV_X.DB
{
    /// <summary>
    /// 設定情報管理クラス
    /// </summary>
    public class DBManager : IDisposable
    {
        #region 定数

        /* DB ファイル名 */
		/// <summary>
		/// 局名情報ファイル名
		/// </summary>
        public const string STATIONTV_DB_FILE = "StationTV.db";
        /// <summary>
        /// 番組情報データベースファイル名
        /// </summary>
        public const string PROGRAM_DB_FILE = "programs.db";

        /// <summary>
        /// 局名情報ファイル名(STV3 Ver3.x互換)
        /// </summary>
        public const string STATIONTV_DAT_FILE = "StationTV.dat";
        /// <summary>
        /// 無線LAN設定情報ファイル名(STV3 Ver3.0.X Professional Services専用)
        /// </summary>
        public const string WLANSETTING_DAT_FILE = "WLANSetting.dat";

        /// <summary>
        /// Key folder names offered to other code. As public const values they are copied into each
        /// referencing assembly at build time, so a change here reaches callers only after those
        /// callers are rebuilt.
        /// </summary>
        public const string AK_KEY_FOLDER = "AK";
        public const string CK_KEY_FOLDER = "CK";
        public const string SK_KEY_FOLDER = "SK";

        /// <summary>
        /// Group name parts. The prefixes end in an underscore so that a suffix can be appended
        /// directly, and the queue file then takes GROUP_QUEUE_FILE_EXT, e.g. GROUP_QUEUE_FILE +
        /// suffix + ".dat".
        /// </summary>
        public const string BE_KEYS_FOLDER = "BEKeys";
        public const string GROUP_TABLE_FOLDER = "GroupTable_";
        public const string GROUP_FILE = "Group_";
        public const string GROUP_QUEUE_FILE = "GroupQueue_";
        public const string GROUP_QUEUE_FILE_EXT = ".dat";

        /// <summary>
        /// Prefix and extension for detachable key files, kept as a pair so that an identifier can
        /// be placed between them.
        /// </summary>
        public const string DETACHABLE_KEY_FILE = "Kredlex_";
        public const string DETACHABLE_KEY_FILE_EXT = ".dat";
        /// <summary>
        /// モデル設定情報ファイル名
        /// </summary>
        public const string MODEL_SETTING_FILE = "MSettingInfo.db";
        /// <summary>
        /// ビューモデル設定情報ファイル名
        /// </summary>
        public const string VIEWMODEL_SETTING_FILE = "VMSettingInfo.db";
        /// <summary>
        /// 受信機メッセージ情報ディレクトリ名
        /// </summary>
        public const string RECEIVE_MESSEGE_DIR = "ReceiveMessageInfo";
        /// <summary>
        /// 録画情報ディレクトリ名
        /// </summary>
        public const string RECORD_INFO_DIR = "RecordInfo";
        /// <summary>
        /// 予約情報ディレクトリ名
        /// </summary>
        public const string RESERVATION_INFO_DIR = "ReservationInfo";

        /// <summary>
        /// デシリアライズ対象文字列
        /// </summary>
        public const string APP_DBFILE_EXT = ".db";

        /// <summary>
        /// バックアップファイル拡張子
        /// </summary>
        public const string APP_DBFILE_BAK_EXT = ".bak";

        /// <summary>
        /// デシリアライズ対象検索パターン
        /// </summary>
        public const string APP_DBFILE_EXT_PATTERN = "*db";

        /// <summary>
        /// 古い形式のSDKバックアップファイル(XA5以前)の接頭辞
        /// </summary>
        public const string SDK_BACKUP_FILENAME = "PxDTVSDK_backup_";

        /// <summary>
        /// StationTV_X DBファイルバックアップファイルの接頭辞
        /// </summary>
        public const string APPLICATION_BACKUP_FILENAME = "StationTV_X_backup_";

        /// <summary>
        /// バックアップファイルの拡張子
        /// </summary>
        public const string BACKUP_FILE_EXT = ".tar";

        /// <summary>
        /// SDK DBファイルバックアップファイルのパターン
        /// </summary>
        public const string SDK_BACKUP_FILE_PATTERN = "^" + SDK_BACKUP_FILENAME + @"[0-9]{14}" + BACKUP_FILE_EXT + "$";

        /// <summary>
        /// StationTV_X DBファイルバックアップファイルのパターン
        /// </summary>
        public const string APPLICATION_BACKUP_FILE_PATTERN = "^" + APPLICATION_BACKUP_FILENAME + @"[0-9]{14}" + BACKUP_FILE_EXT + "$";

        /// <summary>
        /// バックアップファイル格納先ディレクトリ名
        /// </summary>
        public const string BACKUP_DIRECTORY_NAME = "StationTV_X_Bk";

        /// <summary>
		/// アプリDB書き込まれるバックアップ処理が行われているか否かの情報保持するミューテックス(Global)
		/// </summary>
		public const string BACKUP_MUTEX_NAME = @"Global\AppDB_Backup";
		/// <summary>
		/// バックアップミューテックス待機時間
		/// </summary>
		public const int BACKUP_MUTEX_WAIT_TIME = 30000;		// ms
		/// <summary>
		/// SDKデータベース開封中か否かの情報保持するミューテックス(Global)
		/// </summary>
		public const string SDK_DATABASE_OPEN_MUTEX_NAME = @"Global\Arthur_Database_Open_Sync";

        /// <summary>
        /// 編集完了判定ミューテックス
        /// </summary>
        public const string EDIT_MUTEX_NAME = @"Global\AppDB_Edit";
        /// <summary>
        /// 編集完了ミューテックス待機時間
        /// </summary>
        public const int EDIT_MUTEX_WAIT_TIME = 30000; // ms

        /// <summary>
        /// 会社名(共有フォルダ名)
        /// </summary>
        public const string COMPANY_NAME = "Ixtevik";
        /// <summary>
        /// アプリケーション名(共有フォルダ名)
        /// </summary>
        public const string APPLI_NAME = "StationTV_LE";
        /// <summary>
        /// 録画フォルダ名
        /// </summary>
        public const string RECFOLDER_NAME = "STVLERec";
        /// <summary>
        /// SDK DLL名
        /// </summary>
        public const string SDK_DLL_NAME = "Ixtevik.PxDTVSDK.dll";
        /// <summary>
        /// システムドライブ環境変数名
        /// </summary>
        public const string ENV_SYSTEM_DRIVE = "SystemDrive";

        #endregion

        #region パブリックメソッド

        /// <summary>
        /// プロセス間でDBのシリアライズ処理の排他を行うためのミューテックス。
        /// VMSettingInfoのみで利用しているが、(Global)であり、また、VMSettingInfoのシリアライズはRecorderから行わないため、
        /// 全体に対して行っている。
        /// </summary>
        private const string VM_SETTING_MUTEX_NAME = @"Global\VMSetting_9E3D8E22-F977-4E7A-8FC5-A1A2760F7A23";
        /// <summary>
        /// プロセス間でDBのシリアライズ処理の排他を行うためのミューテックス。
        /// MSettingInfoのみで利用しているが、(Global)であり、また MSettingInfoのシリアライズはRecorderから行わないため、
        /// 全体に対して行っている。
        /// </summary>
        private const string M_SETTING_MUTEX_NAME = @"Global\MSetting_DCF57A6B-56D9-4465-96BA-337F0A05F69C";

        /// <summary>
        /// プロセス間でDBのシリアライズ処理の排他を行うためのミューテックス。
        /// ReceiveMessageInfoのみで利用しているが、(Global)であり、
        /// 全体に対して行っている。
        /// </summary>
        private const string RECEIVE_MESSAGE_MUTEX_NAME = @"Global\ReceiveMessage_4B8E9A3C-1D12-433D-8CF7-0D0A826C7B19";

        /// <summary>
        /// プロセス間でDBのシリアライズ処理の排他を行うためのミューテックス。
        /// ReservationInfoのみで利用しているが、(Global)であり、
        /// 全体に対して行っている。
        /// </summary>
        private const string RESERVATION_INFO_MUTEX_NAME = @"Global\ReservationInfo_6BFEACD2-DBEE-4F89-AC82-4E36FA63E525";

        /// <summary>
        /// プロセス間でDBのシリアライズ処理の排他を行うためのミューテックス。
        /// RecordInfoのみで利用しているが、(Global)であり、
        /// 全体に対して行っている。
        /// </summary>
        private const string RECORD_INFO_MUTEX_NAME = @"Global\ReservationInfo_122EF3A1-EA70-410C-A95C-270353C52D29";

        /// <summary>
        /// インスタンス
        /// </summary>
        private static DBManager m_dbManager;

        /// <summary>
        /// 共有データフォルダパス
        /// </summary>
        private string m_rootPathName;

        /// <summary>
        /// ビューモデル設定情報
        /// </summary>
        private ViewModelSettingInfo m_vMSettingInfo;

        /// <summary>
        /// モデル設定情報
        /// </summary>
        private ModelSettingInfo m_mSettingInfo;

        /// <summary>
        /// 受信機メッセージ情報
        /// </summary>
        private Dictionary<uint, ReceiveMessageInfo> m_receiveMessageInfo;

        /// <summary>
        /// 予約情報
        /// </summary>
        private Dictionary<uint, ReservationInfo> m_reservationInfo;

        /// <summary>
        /// 録画情報
        /// </summary>
        private Dictionary<uint, RecordInfo> m_recordInfo;

        /// <summary>
        /// ドライブ種別取得
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetDriveType", CharSet = CharSet.Auto)]
        private static extern int GetDriveType([MarshalAs(UnmanagedType.LPTStr)] string nDrive);

        /// <summary>
        /// [イベント] 通知制御：録画情報更新通知
        /// </summary>
        public event EventHandler<DBEventArgs> NotifyRecordUpdated;

        /// <summary>
        /// [プロパティ] 受信機メッセージ情報ディレクトリパス
        /// </summary>
        private string ReceiveMessageInfoDir
        {
            get
            {
                // Computed from m_rootPathName on every read, so it gives a usable path only after
                // Initialize has set the root. Per-message files in this folder are named by the
                // decimal id plus APP_DBFILE_EXT.
                return Path.Combine(m_rootPathName, RECEIVE_MESSEGE_DIR);
            }
        }

        /// <summary>
        /// [プロパティ] 予約情報ディレクトリパス
        /// </summary>
        private string ReservationInfoDir
        {
            get
            {
                // Folder for per-reservation files. Each file is named by its id plus
                // APP_DBFILE_EXT, with an optional .bak beside it made by Serialize.
                return Path.Combine(m_rootPathName, RESERVATION_INFO_DIR);
            }
        }

        /// <summary>
        /// [プロパティ] 録画情報ディレクトリパス
        /// </summary>
        public string RecordInfoDir
        {
            get
            {
                // Public so that other code can find the per-recording files. For example, id 42
                // gives RecordInfo\42.db under the root, and after a second save also
                // RecordInfo\42.db.bak.
                return Path.Combine(m_rootPathName, RECORD_INFO_DIR);
            }
        }

        /// <summary>
        /// [プロパティ] 仕向け先に応じた会社種別
        /// </summary>
        private Company CompanyName
        {
            get
            {
                // This value is used when AppDestination matches none of the cases below. It
                // equals the first case, so an unlisted destination is treated like that one.
                Company company = Company.Pelvitia;
                // Evaluated on every access, so a change to AppConfig.AppDestination affects the
                // next ResetDB, the next trace line and the next deserialization context without
                // restarting the instance.
                switch (AppConfig.AppDestination)
                {
                    case AppDestination.Pelvitia:
                        company = Company.Pelvitia;
                        break;
                    case AppDestination.Retail:
                        company = Company.Retail;
                        break;
                    case AppDestination.HP:
                        company = Company.HP;
                        break;
                    case AppDestination.VELROMEX:
                        company = Company.VELROMEX;
                        break;
                    case AppDestination.SOLVIMEX:
                        company = Company.SOLVIMEX;
                        break;
                    default:
                        break;
                }
                return company;
            }
        }

        /// <summary>
        /// [コンストラクタ]
        /// </summary>
        private DBManager()
        {
            // Every store gets an empty object before any disk work starts. If Initialize or a
            // load fails and only logs, later calls still find these fields non-null.
            m_vMSettingInfo = new ViewModelSettingInfo();

            m_mSettingInfo = new ModelSettingInfo();

            m_receiveMessageInfo = new Dictionary<uint, ReceiveMessageInfo>();

            m_reservationInfo = new Dictionary<uint, ReservationInfo>();

            m_recordInfo = new Dictionary<uint, RecordInfo>();

			/* アプリ間で共通の内容以外は初期化しない */
			m_vMSettingInfo.ResetDB(CompanyName);
            // Both settings objects are reset to destination defaults first. Those defaults
            // survive only when neither the file nor its .bak can be read, because a successful
            // load replaces the whole object.
            m_mSettingInfo.ResetDB(CompanyName);

            // Must run before Deserialize, because it sets m_rootPathName, which every load path
            // is combined with, and creates the three record folders. Its return code is ignored,
            // so a failure shows up only in the trace.
            Initialize();

            // Loads all five stores from disk, each under its own global mutex, so the first
            // instance starts with what any process last wrote.
            Deserialize();

        }

        /// <summary>
        /// [メソッド] インスタンス取得
        /// </summary>
        public static DBManager GetInstance()
        {
            // Lazy creation. The first call pays for folder creation and for loading every store;
            // later calls return that same object.
            if ( m_dbManager == null )
            {
                m_dbManager = new DBManager();
            }

            return m_dbManager;
        }

        /// <summary>
		/// [メソッド] リソース解放
		/// </summary>
		public void Dispose()
		{
            // Only in-memory references are released here. Files on disk stay as they are and no
            // mutex is held or released.
            m_vMSettingInfo = null;
            m_mSettingInfo = null;
            if ( m_reservationInfo != null )
            {
                m_reservationInfo.Clear();
                m_reservationInfo = null;
            }
            if ( m_reservationInfo != null )
            {
                m_reservationInfo.Clear();
                m_reservationInfo = null;
            }
            return;
		}

        /// <summary>
        /// [メソッド] 通知制御：録画情報更新通知
        /// </summary>
        protected void OnNotifyRecordUpdated(DBEventArgs e)
        {
            // The null check skips raising when no handler is subscribed. Subscribed handlers run
            // synchronously on the calling thread, after SetValue has released its store mutex.
            if (NotifyRecordUpdated != null)
            {
                NotifyRecordUpdated(this, e);
            }
            return;
        }
        #endregion

        #region パブリックメソッド

        /// <summary>
		/// [メソッド] DB情報設定
		/// </summary>
		public int SetValue(DBInfo info, uint id, Record record, object[] obj)
		{
            // Holds whichever store mutex the chosen branch acquires. It stays null for a DBInfo
            // value that matches no case, and the finally below passes it to ExtNamedMutex on
            // every exit, including the early 'return 1' paths.
            Mutex isPutConfigMutex = null;
			try {
				// Each branch follows the same order: take the store's global mutex, re-read from
				// disk, change one field chosen by record, then write the whole object back.
				// Reading first keeps this process from overwriting, with a stale copy, a value
				// another process saved since our last load.
				switch ( info )
				{
					case DBInfo.ViewModelSettingInfo:
						// Timeout.Infinite waits without limit, so while another process holds
						// this mutex, the call blocks until that process releases it.
						MutexHelper.EntNamedMutex(out isPutConfigMutex, VM_SETTING_MUTEX_NAME, Timeout.Infinite);
						// 他のアプリのシリアライズによりIsDBInitializedがfalseになっている可能性があるので、DBを再取得する
						this.DeserializeVMSettingInfo();
						// obj[0] carries the new value and is unboxed to the field's exact type. A
						// different boxed type, such as an int for IsTopmost, throws
						// InvalidCastException; an empty obj array throws
						// IndexOutOfRangeException. The outer catch turns either into return 1,
						// before this field is written.
						switch( record )
						{
							case Record.NearestReservationStartTime :
								AppTrace.Debug("SetValue: VMSettingInfo: NearestReservationStartTime: " + obj[0],
									"[DB] [Setting]");
                                // DateTime is a value type, so the unboxed copy is stored and
                                // later changes to the caller's variable do not reach the
                                // settings.
                                m_vMSettingInfo.NearestReservationStartTime = (DateTime)obj[0];
                                break;
							case Record.IsTopmost :
								AppTrace.Debug("SetValue: VMSettingInfo: IsTopmost: " + obj[0],
									"[DB] [Setting]");
                                m_vMSettingInfo.IsTopmost = (bool)obj[0];
                                break;
                            case Record.FirstLaunchApp:
                                AppTrace.Debug("SetValue: VMSettingInfo: IsFirstLaunchApp: " + obj[0],
                                    "[DB] [Setting]");
                                m_vMSettingInfo.IsFirstLaunchApp = (bool)obj[0];
                                break;
                            case Record.FinishFirstSetting:
                                AppTrace.Debug("SetValue: VMSettingInfo: IsFinishFirstSetting: " + obj[0],
                                    "[DB] [Setting]");
                                m_vMSettingInfo.IsFinishFirstSetting = (bool)obj[0];
                                break;
                            case Record.AfterFinishFilePlayType:
                                AppTrace.Debug("SetValue: VMSettingInfo: AfterFinishFilePlayType: " + obj[0],
                                    "[DB] [Setting]");
                                m_vMSettingInfo.AfterFinishFilePlayType = (int)obj[0];
                                break;
                            case Record.ForwardTimeSkipRange :
                                AppTrace.Debug("SetValue: VMSettingInfo: ForwardTimeSkipRange: " + obj[0],
                                    "[DB] [Setting]");
                                m_vMSettingInfo.ForwardTimeSkipRange = (int)obj[0];
                                break;
                            case Record.BackwardTimeSkipRange :
                                AppTrace.Debug("SetValue: VMSettingInfo: BackwardTimeSkipRange: " + obj[0],
                                    "[DB] [Setting]");
                                m_vMSettingInfo.BackwardTimeSkipRange = (int)obj[0];
								break;
							case Record.LastWidnowMode :
								AppTrace.Debug("SetValue: VMSettingInfo: LastWindowMode: " + obj[0],
									"[DB] [Setting]");
								m_vMSettingInfo.LastWindowMode = (int)obj[0];
								break;
							case Record.LastMainWindowPoint :
								AppTrace.Debug("SetValue: VMSettingInfo: LastMainWindowPoint: " + obj[0],
									"[DB] [Setting]");
								m_vMSettingInfo.LastMainWindowPoint = (Point)obj[0];
								break;
							case Record.LastMainWindowSize :
								AppTrace.Debug("SetValue: VMSettingInfo: LastMainWindowSize: " + obj[0],
									"[DB] [Setting]");
								m_vMSettingInfo.LastMainWindowSize = (Size)obj[0];
								break;
							case Record.LastWindowState :
								AppTrace.Debug("SetValue: VMSettingInfo: LastWindowState: " + obj[0],
									"[DB] [Setting]");
								m_vMSettingInfo.LastWindowState = (int)obj[0];
								break;
							case Record.LastSubWindowPoint :
								AppTrace.Debug("SetValue: VMSettingInfo: LastSubWindowPoint: " + obj[0],
									"[DB] [Setting]");
								m_vMSettingInfo.LastSubWindowPoint = (Point)obj[0];
								break;
							case Record.LastSubWindowSize :
								AppTrace.Debug("SetValue: VMSettingInfo: LastSubWindowSize: " + obj[0],
									"[DB] [Setting]");
								m_vMSettingInfo.LastSubWindowSize = (Size)obj[0];
								break;
							case Record.LastPreferWindowPoint :
								AppTrace.Debug("SetValue: VMSettingInfo: LastPreferWindowSize: " + obj[0],
									"[DB] [Setting]");
								m_vMSettingInfo.LastPreferWindowPoint = (Point)obj[0];
								break;
							case Record.LastWritingWindowPoint :
								AppTrace.Debug("SetValue: VMSettingInfo: LastWriteWindowSize: " + obj[0],
									"[DB] [Setting]");
								m_vMSettingInfo.LastWritingWindowPoint = (Point)obj[0];
								break;
							case Record.LastEditWindowPoint :
								AppTrace.Debug("SetValue: VMSettingInfo: LastEditWindowPoint: " + obj[0],
									"[DB] [Setting]");
								m_vMSettingInfo.LastEditWindowPoint = (Point)obj[0];
								break;
							case Record.LastEditWindowSize :
								AppTrace.Debug("SetValue: VMSettingInfo: LastEditWindowSize: " + obj[0],
									"[DB] [Setting]");
								m_vMSettingInfo.LastEditWindowSize = (Size)obj[0];
								break;
							case Record.SearchContentsConditions :
								AppTrace.Debug("SetValue: VMSettingInfo: SearchContentsConditions: " + obj[0],
									"[DB] [Setting]");
								// Reference types such as this dictionary are stored as the
								// caller's own instance. Changes the caller makes to it afterwards
								// also show in memory until the next re-read replaces the object
								// from disk.
								m_vMSettingInfo.SearchContentsConditions = (Dictionary<string, object>)obj[0];
								break;
							case Record.SearchReservationConditions :
								AppTrace.Debug("SetValue: VMSettingInfo: SearchReservationConditions: " + obj[0],
									"[DB] [Setting]");
								m_vMSettingInfo.SearchReservationConditions = (Dictionary<string, object>)obj[0];
								break;
							case Record.SearchProgramConditions :
								AppTrace.Debug("SetValue: VMSettingInfo: SearchProgramConditions: " + obj[0],
									"[DB] [Setting]");
								m_vMSettingInfo.SearchProgramConditions = (Dictionary<string, object>)obj[0];
								break;
							case Record.ShowWritingProgress :
								AppTrace.Debug("SetValue: VMSettingInfo: ShowWritingProgress: " + obj[0],
									"[DB] [Setting]");
								m_vMSettingInfo.ShowWritingProgress = (bool)obj[0];
								break;
							case Record.IsRPL1 :
								AppTrace.Debug("SetValue: VMSettingInfo: IsRPL1: " + obj[0],
									"[DB] [Setting]");
								m_vMSettingInfo.IsRPL1 = (bool)obj[0];
								break;
							case Record.RemainWritingComplete :
								AppTrace.Debug("SetValue: VMSettingInfo: RemainWritingComplete: " + obj[0],
									"[DB] [Setting]");
								m_vMSettingInfo.RemainWritingComplete = (bool)obj[0];
								break;
							case Record.ContentIdForEdit :
                                // 編集情報編集ミューテックス
                                Mutex editMutex = null;
                                // ContentIdForEdit also takes EDIT_MUTEX_NAME, nested inside the
                                // view-model mutex, so that it is ordered against other writers of
                                // edit state. If that mutex is not obtained within
                                // EDIT_MUTEX_WAIT_TIME (30000 ms), the assignment is skipped but
                                // the file is still rewritten and the call returns 0.
                                try
                                {
                                    if (MutexHelper.EntNamedMutex(out editMutex, EDIT_MUTEX_NAME, EDIT_MUTEX_WAIT_TIME))
                                    {
                                        AppTrace.Debug("SetValue: VMSettingInfo: ContentIdForEdit: " + obj[0],
                                            "[DB] [Setting]");

                                        m_vMSettingInfo.ContentIdForEdit = (uint)obj[0];
                                    }
                                }
                                finally
                                {
                                    // ミューテックス解放
                                    if (editMutex != null)
                                    {
                                        // Released only when a handle was obtained. The enclosing
                                        // settings mutex stays held until SetValue's own finally
                                        // runs.
                                        MutexHelper.ExtNamedMutex(ref editMutex);
                                    }
                                }
                                break;
							case Record.IsEditVolumePrior :
								AppTrace.Debug("SetValue: VMSettingInfo: IsEditVolumePrior: " + obj[0],
									"[DB] [Setting]");
								m_vMSettingInfo.IsEditVolumePrior = (bool)obj[0];
								break;
							case Record.AutoRecordReserveConditions :
								AppTrace.Debug("SetValue: VMSettingInfo: AutoRecordReserveConditions: " + obj[0],
									"[DB] [Setting]");
								m_vMSettingInfo.AutoRecordReserveConditions = (List<object>)obj[0];
								break;
							case Record.AutoRecordReserveTasks :
								AppTrace.Debug("SetValue: VMSettingInfo: AutoRecordReserveTasks: " + obj[0],
									"[DB] [Setting]");
								m_vMSettingInfo.AutoRecordReserveTasks = (List<object>)obj[0];
								break;
							case Record.UserDeleteAutoRecordReserveProgramIdAndEndTimes :
								AppTrace.Debug("SetValue: VMSettingInfo: UserDeleteAutoRecordReserveProgramIdAndEndTimes: " + obj[0],
									"[DB] [Setting]");
								m_vMSettingInfo.UserDeleteAutoRecordReserveProgramIdAndEndTimes = (Dictionary<uint, DateTime>)obj[0];
								break;
							case Record.RemoteRsvAssainTimeList :
								AppTrace.Debug("SetValue: VMSettingInfo: RemoteRsvAssainTimeList: " + obj[0],
									"[DB] [Setting]");
								m_vMSettingInfo.RemoteRsvAssainTimeList = (List<object>)obj[0];
								break;
							case Record.DummySyncReservationInfos :
								AppTrace.Debug("SetValue: VMSettingInfo: DummySyncReservationInfos: " + obj[0],
									"[DB][Setting]");
								m_vMSettingInfo.DummySyncReservationInfos = (List<object>)obj[0];
								break;
							case Record.IsConfirmedPxDMSConfig :
								AppTrace.Debug("SetValue: VMSettingInfo: IsConfirmedPxDMSConfig: " + obj[0],
									"[DB][Setting]");
								m_vMSettingInfo.IsConfirmedPxDMSConfig = (bool)obj[0];
								break;
							case Record.IsLaunchedWithoutSDK :
								AppTrace.Debug("SetValue: VMSettingInfo: IsLaunchedWithoutSDK: " + obj[0],
										"[DB][Setting]");
								m_vMSettingInfo.IsLaunchedWithoutSDK = (bool)obj[0];
								break;
							case Record.FocusedContentIdOnContentsList :
								AppTrace.Debug("SetValue: VMSettingInfo: FocusedContentIdOnContentsList: " + obj[0],
									"[DB][Setting]");
								m_vMSettingInfo.FocusedContentIdOnContentsList = (uint)obj[0];
								break;
							case Record.SelectedSortItemOnContentsList :
								AppTrace.Debug("SetValue: VMSettingInfo: SelectedSortItemOnContentsList: " + obj[0],
									"[DB][Setting]");
								m_vMSettingInfo.SelectedSortItemOnContentsList = (int)obj[0];
								break;
							case Record.SelectedSearchConditionOnContentsList :
								AppTrace.Debug("SetValue: VMSettingInfo: SelectedSearchConditionOnContentsList: " + obj[0],
									"[DB][Setting]");
								m_vMSettingInfo.SelectedSearchConditionOnContentsList = (int)obj[0];
								break;
							case Record.FocusedReservationIdOnReservationList :
								AppTrace.Debug("SetValue: VMSettingInfo: FocusedReservationIdOnReservationList: " + obj[0],
									"[DB][Setting]");
								m_vMSettingInfo.FocusedReservationIdOnReservationList = (uint)obj[0];
								break;
							case Record.SelectedSortItemOnReservationList :
								AppTrace.Debug("SetValue: VMSettingInfo: SelectedSortItemOnReservationList: " + obj[0],
									"[DB][Setting]");
								m_vMSettingInfo.SelectedSortItemOnReservationList = (int)obj[0];
								break;
							case Record.SelectedSearchConditionOnReservationList :
								AppTrace.Debug("SetValue: VMSettingInfo: SelectedSearchConditionOnReservationList: " + obj[0],
									"[DB][Setting]");
								m_vMSettingInfo.SelectedSearchConditionOnReservationList = (int)obj[0];
								break;
							case Record.FocusedProgramIdOnProgramSearchList :
								AppTrace.Debug("SetValue: VMSettingInfo: FocusedProgramIdOnProgramSearchList: " + obj[0],
									"[DB][Setting]");
								m_vMSettingInfo.FocusedProgramIdOnProgramSearchList = (uint)obj[0];
								break;
							case Record.SelectedSortItemOnProgramSearchList :
								AppTrace.Debug("SetValue: VMSettingInfo: SelectedSortItemOnProgramSearchList: " + obj[0],
									"[DB][Setting]");
								m_vMSettingInfo.SelectedSortItemOnProgramSearchList = (int)obj[0];
								break;
							case Record.SelectedSearchConditionOnProgramSearchList :
								AppTrace.Debug("SetValue: VMSettingInfo: SelectedSearchConditionOnProgramSearchList: " + obj[0],
									"[DB][Setting]");
								m_vMSettingInfo.SelectedSearchConditionOnProgramSearchList = (int)obj[0];
								break;
							case Record.DisplayingWriteEndBalloon :
								AppTrace.Debug("SetValue: VMSettingInfo: DisplayingWriteEndBalloon: " + obj[0],
									"[DB][Setting]");
								m_vMSettingInfo.DisplayingWriteEndBalloon = (bool)obj[0];
								break;
							case Record.IsLnbSupportedFromCollaboApp :
								AppTrace.Debug("SetValue: VMSettingInfo: IsLnbSupportedFromCollaboApp: " + obj[0],
									"[DB][Setting]");
								// The Record name has an Is prefix but the property does not.
								// GetValue maps the same pair back, so the two stay symmetric.
								m_vMSettingInfo.LnbSupportedFromCollaboApp = (bool)obj[0];
								break;
							case Record.IsLEDSupportedFromCollaboApp :
								AppTrace.Debug("SetValue: VMSettingInfo: IsLEDSupportedFromCollaboApp: " + obj[0],
									"[DB][Setting]");
								m_vMSettingInfo.LEDSupportedFromCollaboApp = (bool)obj[0];
								break;
							case Record.DetectedCaptureBoardList :
								AppTrace.Debug("SetValue: MSettingInfo: DetectedCaptureBoardList: " + obj[0],
									"[DB][Setting]");
								// This list lives on the view-model object, and GetValue reads it
								// from the same object and the same file, VMSettingInfo.db.
								m_vMSettingInfo.DetectedCaptureBoardList = (List<string>)obj[0];
								break;

							// A record this store does not know changes nothing here. Even so, the
							// file below is rewritten and the update event is still raised with
							// that record.
							default :
								break;
						}
						// Serialize first moves the existing file to .bak and then writes the
						// whole object. If the new write fails, Deserialize can still recover the
						// previous state from the backup.
						this.Serialize(Path.Combine(m_rootPathName, VIEWMODEL_SETTING_FILE), m_vMSettingInfo);
						break;

					// Same pattern as the view-model branch, but with its own mutex and the
					// MSettingInfo.db file. The two settings files are therefore locked and saved
					// independently.
					case DBInfo.ModelSettingInfo:
						MutexHelper.EntNamedMutex(out isPutConfigMutex, M_SETTING_MUTEX_NAME, Timeout.Infinite);
						// 他のアプリのシリアライズによりIsDBInitializedがfalseになっている可能性があるので、DBを再取得する
						this.DeserializeMSettingInfo();
						switch( record )
						{
							case Record.IsMasterModeOperation :
								AppTrace.Debug("SetValue: MSettingInfo: IsMasterModeOperation: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.IsMasterModeOperation = (bool)obj[0];
								break;

							case Record.IsDBInitialized :
								AppTrace.Debug("SetValue: MSettingInfo: IsDBInitialized: " + obj[0],
									"[DB] [Setting]");
								// Written to the shared model settings file, so other processes
								// see the new value on their next GetValue, because each call
								// re-reads that file.
								m_mSettingInfo.IsDBInitialized = (bool)obj[0];
								break;

							case Record.RecordMode :
								AppTrace.Debug("SetValue: MSettingInfo: RecordMode: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.RecordMode = (int)obj[0];
								break;

							case Record.VideoRenderer :
								AppTrace.Debug("SetValue: MSettingInfo: VideoRenderer: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.VideoRenderer = (int)obj[0];
								break;

							case Record.DxvaMode :
								AppTrace.Debug("SetValue: MSettingInfo: DxvaMode: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.DxvaMode = (int)obj[0];
								break;

							case Record.Volume :
								AppTrace.Debug("SetValue: MSettingInfo: Volume: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.Volume = (int)obj[0];
								break;

							case Record.Mute :
								AppTrace.Debug("SetValue: MSettingInfo: IsMute: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.IsMute = (bool)obj[0];
								break;

							case Record.EndPointId :
								AppTrace.Debug("SetValue: MSettingInfo: EndpointId: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.EndpointId = (string)obj[0];
								break;

							case Record.IldbControl :
								AppTrace.Debug("SetValue: MSettingInfo: IldbControl: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.IldbControl = (int)obj[0];
								break;

							case Record.SBR :
								AppTrace.Debug("SetValue: MSettingInfo: IsSBR: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.IsSBR = (bool)obj[0];
								break;

							case Record.DualMono :
								AppTrace.Debug("SetValue: MSettingInfo: DualMono: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.DualMono = (int)obj[0];
								break;

							case Record.AudioDecodeMode :
								AppTrace.Debug("SetValue: MSettingInfo: AudioDecodeMode: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.AudioDecodeMode = (int)obj[0];
								break;

							case Record.DownMix :
								AppTrace.Debug("SetValue: MSettingInfo: IsDownmix: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.IsDownmix = (bool)obj[0];
								break;

							case Record.VideoOutPosition :
								AppTrace.Debug("SetValue: MSettingInfo: VideoOutputPosition: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.VideoOutputPosition = (string)obj[0];
								break;

							case Record.VideoWideMode :
								AppTrace.Debug("SetValue: MSettingInfo: VideoWideMode: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.VideoWideMode = (int)obj[0];
								break;

							case Record.Subtitle :
								AppTrace.Debug("SetValue: MSettingInfo: Subtitle: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.Subtitle = (int)obj[0];
								break;

							case Record.SubtitleLanguage :
								AppTrace.Debug("SetValue: MSettingInfo: SubtitleLanguageTag: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.SubtitleLanguageTag = (int)obj[0];
								break;

							case Record.TextSuper :
								AppTrace.Debug("SetValue: MSettingInfo: TextSuper: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.TextSuper = (int)obj[0];
								break;

							case Record.TextSuperLanguage :
								AppTrace.Debug("SetValue: MSettingInfo: TextSuperLanguageTag: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.TextSuperLanguageTag = (int)obj[0];
								break;

							case Record.EventRelay :
								AppTrace.Debug("SetValue: MSettingInfo: IsEventRelay: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.IsEventRelay = (bool)obj[0];
								break;

							case Record.LastBroadcastType :
								AppTrace.Debug("SetValue: MSettingInfo: LastBroadcastType: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.LastBroadcastType = (int)obj[0];
								break;

							case Record.LastTRChannel :
								AppTrace.Debug("SetValue: MSettingInfo: LastTRChannel: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.LastTRChannel = (int)obj[0];
								break;

							case Record.LastBSChannel :
								AppTrace.Debug("SetValue: MSettingInfo: LastBSChannel: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.LastBSChannel = (int)obj[0];
								break;

							case Record.LastCSChannel :
								AppTrace.Debug("SetValue: MSettingInfo: LastCSChannel: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.LastCSChannel = (int)obj[0];
								break;

							case Record.LastADTVChannel :
								AppTrace.Debug("SetValue: MSettingInfo: LastADTVChannel: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.LastADTVChannel = (int)obj[0];
								break;

							case Record.AutoDataCollect :
								AppTrace.Debug("SetValue: MSettingInfo: IsAutoDataCollect: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.IsAutoDataCollect = (bool)obj[0];
								break;

							case Record.ChannelServiceId :
								AppTrace.Debug("SetValue: MSettingInfo: ChannelServiceID: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.ChannelServiceID = (int)obj[0];
								break;

							case Record.VideoComponent :
								AppTrace.Debug("SetValue: MSettingInfo: VideoComponent: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.VideoComponent = (int)obj[0];
								break;

							case Record.DateTimeAutoAdjust :
								AppTrace.Debug("SetValue: MSettingInfo: IsDateTimeAutoAdjust: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.IsDateTimeAutoAdjust = (bool)obj[0];
								break;

							case Record.ProgramInfoAutoCollect :
								AppTrace.Debug("SetValue: MSettingInfo: IsProgramInfoAutoCollect: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.IsProgramInfoAutoCollect = (bool)obj[0];
								break;

							case Record.AudioComponent :
								AppTrace.Debug("SetValue: MSettingInfo: AudioComponent: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.AudioComponent = (int)obj[0];
								break;

							case Record.SkipForwardSec :
								AppTrace.Debug("SetValue: MSettingInfo: SkipForwardSec: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.SkipForwardSec = (int)obj[0];
								break;

							case Record.SkipRewindSec :
								AppTrace.Debug("SetValue: MSettingInfo: SkipRewindSec: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.SkipRewindSec = (int)obj[0];
								break;

							case Record.AreaCode :
								AppTrace.Debug("SetValue: MSettingInfo: AreaCode: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.AreaCode = (int)obj[0];
								break;

							case Record.ShowDataCollectingMessage :
								AppTrace.Debug("SetValue: MSettingInfo: IsShowDataCollectingMessage: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.IsShowDataCollectingMessage = (bool)obj[0];
								break;

							case Record.RemoteControlNumberTR :
								AppTrace.Debug("SetValue: MSettingInfo: RemoteControlNumberTR: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.RemoteControlNumberTR = (string)obj[0];
								break;

							case Record.RemoteControlNumberBS :
								AppTrace.Debug("SetValue: MSettingInfo: RemoteControlNumberBS: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.RemoteControlNumberBS = (string)obj[0];
								break;

							case Record.RemoteControlNumberCS :
								AppTrace.Debug("SetValue: MSettingInfo: RemoteControlNumberCS: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.RemoteControlNumberCS = (string)obj[0];
								break;

							// The RemoconNumber* fields are separate properties from the
							// RemoteControlNumber* ones, even though their trace labels match.
							// Each Record value maps to its own property.
							case Record.RemoconNumberTR :
								AppTrace.Debug("SetValue: MSettingInfo: RemoteControlNumberTR: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.RemoconNumberTR = (string)obj[0];
								break;

							case Record.RemoconNumberBS :
								AppTrace.Debug("SetValue: MSettingInfo: RemoteControlNumberBS: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.RemoconNumberBS = (string)obj[0];
								break;

							case Record.RemoconNumberCS :
								AppTrace.Debug("SetValue: MSettingInfo: RemoteControlNumberCS: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.RemoconNumberCS = (string)obj[0];
								break;

							case Record.CollectDataWhileProgrammedRecording :
								AppTrace.Debug("SetValue: MSettingInfo: IsCollectDataWhileProgrammedRecording: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.IsCollectDataWhileProgrammedRecording = (bool)obj[0];
								break;

							case Record.MainWindowRect :
								AppTrace.Debug("SetValue: MSettingInfo: MainWindowRect: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.MainWindowRect = (string)obj[0];
								break;

							case Record.SubWindowRect :
								AppTrace.Debug("SetValue: MSettingInfo: SubWindowRect: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.SubWindowRect = (string)obj[0];
								break;

							case Record.SettingWindowRect :
								AppTrace.Debug("SetValue: MSettingInfo: SettingWindowRect: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.SettingWindowRect = (string)obj[0];
								break;

							case Record.WritingWindowRect :
								AppTrace.Debug("SetValue: MSettingInfo: WritingWindowRect: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.WritingWindowRect = (string)obj[0];
								break;

							case Record.FavoriteChannelList :
								AppTrace.Debug("SetValue: MSettingInfo: FavoriteChannelList: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.FavoriteChannelList = (string)obj[0];
								break;

							case Record.SkipType :
								AppTrace.Debug("SetValue: MSettingInfo: SkipType: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.SkipType = (int)obj[0];
								break;

							case Record.VideoBitrateHX :
								AppTrace.Debug("SetValue: MSettingInfo: VideoBitrateHX: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.VideoBitrateHX = (int)obj[0];
								break;

							case Record.VideoBitrateHS :
								AppTrace.Debug("SetValue: MSettingInfo: VideoBitrateHS: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.VideoBitrateHS = (int)obj[0];
								break;

							case Record.VideoBitrateHL :
								AppTrace.Debug("SetValue: MSettingInfo: VideoBitrateHL: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.VideoBitrateHL = (int)obj[0];
								break;

							case Record.VideoBitrateHE :
								AppTrace.Debug("SetValue: MSettingInfo: VideoBitrateHE: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.VideoBitrateHE = (int)obj[0];
								break;

							case Record.DBBackupTime :
								AppTrace.Debug("SetValue: MSettingInfo: DBBackupTime: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.DBBackupTime = (string)obj[0];
								break;

							case Record.BackupProcessState :
								AppTrace.Debug("SetValue: MSettingInfo: BackupProcessState: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.BackupProcessState = (int)obj[0];
								break;

							case Record.EnableLna:
								AppTrace.Debug("SetValue: MSettingInfo: EnableLna: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.EnableLna = (bool)obj[0];
								break;

							case Record.LnbPower:
								AppTrace.Debug("SetValue: MSettingInfo: LnbPower: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.LnbPower = (int)obj[0];
								break;

							case Record.EnableAttenuator:
								AppTrace.Debug("SetValue: MSettingInfo: EnableAttenuator: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.EnableAttenuator = (bool)obj[0];
								break;
							
							case Record.IsRecordingWithCheckout :
								AppTrace.Debug("SetValue: MSettingInfo: IsRecordingWithCheckout: " + obj[0],
									"[DB] [Setting]");
                                m_mSettingInfo.IsRecordingWithCheckout = (bool)obj[0];
								break;

							case Record.CheckoutType :
								AppTrace.Debug("SetValue: MSettingInfo: CheckoutType: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.CheckoutType = (int)obj[0];
								break;

							case Record.DigestPlaySetting :
								AppTrace.Debug("SetValue: MSettingInfo: DigestPlaySetting: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.DigestPlaySetting = (int)obj[0];
								break;

							case Record.RealtimeExtractEnabled :
								AppTrace.Debug("SetValue: MSettingInfo: RealtimeExtractEnabled: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.RealtimeExtractEnabled = (bool)obj[0];
								break;

							case Record.IsDetachableContents :
								AppTrace.Debug("SetValue: MSettingInfo: IsDetachableContents: " + obj[0],
										"[DB] [Setting]");
								m_mSettingInfo.IsDetachableContents = (bool)obj[0];
								break;

							case Record.AppSolidMode :
								AppTrace.Debug("SetValue: MSettingInfo: AppSolidMode: " + obj[0],
										"[DB] [Setting]");
								m_mSettingInfo.AppSolidMode = (int)obj[0];
								break;

							case Record.SolidModeReversalFlag :
								AppTrace.Debug("SetValue: MSettingInfo: SolidModeReversalFlag: " + obj[0],
										"[DB] [Setting]");
								m_mSettingInfo.SolidModeReversalFlag = (bool)obj[0];
								break;

							case Record.EPGViewSize :
								AppTrace.Debug("SetValue: MSettingInfo: IsDetachableContents: " + obj[0],
										"[DB] [Setting]");
								m_mSettingInfo.EPGViewSize = (int)obj[0];
								break;

							case Record.ProgramHourHeight :
								AppTrace.Debug("SetValue: MSettingInfo: ProgramHourHeight: " + obj[0], "[DB] [Setting]");
								m_mSettingInfo.ProgramHourHeight = (int)obj[0];
								break;

							case Record.IsPermitBrowserConnect :
								AppTrace.Debug("SetValue: MSettingInfo: IsPermitBrowserConnect: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.IsPermitBrowserConnect = (bool)obj[0];
								break;
                            case Record.LimitCountForAutoRsvContents:
                                AppTrace.Debug("SetValue: MSettingInfo: LimitCountForAutoRsvContents: " + obj[0],
                                    "[DB] [Setting]");
                                m_mSettingInfo.LimitCountForAutoRsvContents = (int)obj[0];
                                break;
                            case Record.LimitDurationForAutoRsvContents:
                                AppTrace.Debug("SetValue: MSettingInfo: LimitDurationForAutoRsvContents: " + obj[0],
                                    "[DB] [Setting]");
                                m_mSettingInfo.LimitDurationForAutoRsvContents = (int)obj[0];
                                break;

                            case Record.ContentIDFromDMS :
								AppTrace.Debug("SetValue: MSettingInfo: ContentIDFromDMS: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.ContentIDFromDMS = (uint)obj[0];
								break;

							case Record.IsRecordingLEDEnabled :
								AppTrace.Debug("SetValue: MSettingInfo: IsRecordingLEDEnabled: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.IsRecordingLEDEnabled = (bool)obj[0];
								break;

							case Record.IsLoginPasswordSaved :
								AppTrace.Debug("SetValue: MSettingInfo: IsLoginPasswordSaved: " + obj[0],
									"[DB] [Setting]");
								m_mSettingInfo.IsLoginPasswordSaved = (bool)obj[0];
								break;

                            case Record.IsFocusProgramPopup :
                                AppTrace.Debug("SetValue: MSettingInfo: IsFocusProgramPopup: " + obj[0],
                                    "[DB] [Setting]");
                                m_mSettingInfo.IsFocusProgramPopup = (bool)obj[0];
                                break;

                            case Record.IsCognitiveEnable :
                                AppTrace.Debug("SetValue: MSettingInfo: IsCognitiveEnable: " + obj[0],
                                    "[DB] [Setting]");
                                m_mSettingInfo.IsCognitiveEnable = (bool)obj[0];
                                break;

                            case Record.IsShowRecommend :
                                AppTrace.Debug("SetValue: MSettingInfo: IsShowRecommend: " + obj[0],
                                    "[DB] [Setting]");
                                m_mSettingInfo.IsShowRecommend = (bool)obj[0];
                                break;

                            case Record.IsSmartSpeakerEnable :
                                AppTrace.Debug("SetValue: MSettingInfo: IsSmartSpeakerEnable: " + obj[0],
                                    "[DB] [Setting]");
                                m_mSettingInfo.IsSmartSpeakerEnable = (bool)obj[0];
                                break;

                            case Record.SmartSpeakerDeviceID :
                                AppTrace.Debug("SetValue: MSettingInfo: SmartSpeakerDeviceID: " + obj[0],
                                    "[DB] [Setting]");
                                m_mSettingInfo.SmartSpeakerDeviceID = (string)obj[0];
                                break;

                            case Record.SmartSpeakerDeviceName :
                                AppTrace.Debug("SetValue: MSettingInfo: SmartSpeakerDeviceName: " + obj[0],
                                    "[DB] [Setting]");
                                m_mSettingInfo.SmartSpeakerDeviceName = (string)obj[0];
                                break;

                            case Record.SmartSpeakerDeviceText :
                                AppTrace.Debug("SetValue: MSettingInfo: SmartSpeakerDeviceText: " + obj[0],
                                    "[DB] [Setting]");
                                m_mSettingInfo.SmartSpeakerDeviceText = (string)obj[0];
                                break;

                            case Record.SmartSpeakerTokenCache :
                                // トークンはログに出力しない
                                AppTrace.Debug("SetValue: MSettingInfo: SmartSpeakerTokenCache: " + (obj[0] == null ? "null" : "(hidden)"),
                                    "[DB] [Setting]");
                                m_mSettingInfo.SmartSpeakerTokenCache = (string)obj[0];
                                break;

                            case Record.IsProgramThumbnailEnable :
                                AppTrace.Debug("SetValue: MSettingInfo: IsProgramThumbnailEnable: " + obj[0],
                                    "[DB] [Setting]");
                                m_mSettingInfo.IsProgramThumbnailEnable = (bool)obj[0];
                                break;

                            case Record.AutoBootSetting :
                                AppTrace.Debug("SetValue: MSettingInfo: AutoBootSetting: " + obj[0],
                                    "[DB] [Setting]");
                                m_mSettingInfo.AutoBootSetting = (bool)obj[0];
                                break;

                            case Record.IsCheckedNtv4kService :
                                AppTrace.Debug("SetValue: MSettingInfo: IsCheckedNtv4kService: " + obj[0],
                                    "[DB] [Setting]");
                                m_mSettingInfo.IsCheckedNtv4kService = (bool)obj[0];
                                break;

							default :
								break;
						}
						// Rewrites MSettingInfo.db with every field of the in-memory object,
						// including the one just changed and those re-read a moment ago.
						this.Serialize(Path.Combine(m_rootPathName, MODEL_SETTING_FILE), m_mSettingInfo);
						break;
					// Per-id stores re-read only the file for this id rather than scanning the
					// whole folder, so each call costs one file read (two if the .bak fallback is
					// used).
					case DBInfo.ReceiveMessageInfo:
						MutexHelper.EntNamedMutex(out isPutConfigMutex, RECEIVE_MESSAGE_MUTEX_NAME, Timeout.Infinite);
						this.DeserializeReceiveMessageInfo(id);
						// A missing id gets a new object. Unlike in GetValue, it is not passed
						// through ResetDB, so it starts from the type's constructor values.
						if( !m_receiveMessageInfo.ContainsKey(id) )
						{
							try
							{
								// Add cannot collide right after the ContainsKey check on this
								// thread. If it throws anyway, 1 is returned with no write and no
								// event, and the outer finally still releases the mutex.
								m_receiveMessageInfo.Add(id, new ReceiveMessageInfo());
							}
							catch(Exception e)
							{
								AppTrace.Error("SetValue: " + id + ": " + e.ToString(), "[DB] [ReceiveMessageInfo]");
								return 1;
							}
						}

						switch( record )
						{
							case Record.BroadcastTypes :
								AppTrace.Debug("SetValue: ReceiveMessageInfo: BroadcastTypes: " + id + ": " + obj[0],
									"[DB] [Setting]");
								m_receiveMessageInfo[id].BroadcastTypes = (int)obj[0];
								break;
							case Record.HasReadMail :
								AppTrace.Debug("SetValue: ReceiveMessageInfo: HasReadMail: " + id + ": " + obj[0],
									"[DB] [Setting]");
								m_receiveMessageInfo[id].HasReadMail = (bool)obj[0];
								break;
							case Record.Message :
								AppTrace.Debug("SetValue: ReceiveMessageInfo: Message: " + id + ": " + obj[0],
									"[DB] [Setting]");
								m_receiveMessageInfo[id].Message = (string)obj[0];
								break;
							case Record.MessageID :
								AppTrace.Debug("SetValue: ReceiveMessageInfo: MessageID: " + id + ": " + obj[0],
									"[DB] [Setting]");
								m_receiveMessageInfo[id].MessageID = (int)obj[0];
								break;
							case Record.ReceiveTime :
								AppTrace.Debug("SetValue: ReceiveMessageInfo: ReceiveTime: " + id + ": " + obj[0],
									"[DB] [Setting]");
								m_receiveMessageInfo[id].ReceiveTime = (DateTime)obj[0];
								break;
							case Record.Title :
								AppTrace.Debug("SetValue: ReceiveMessageInfo: Title: " + id + ": " + obj[0],
									"[DB] [Setting]");
								m_receiveMessageInfo[id].Title = (string)obj[0];
								break;
							default:
								break;
						}
						// The file name is the decimal id plus .db. For example, id 7 writes
						// ReceiveMessageInfo\7.db, and the old 7.db becomes 7.db.bak.
						this.Serialize(Path.Combine(ReceiveMessageInfoDir, id + APP_DBFILE_EXT), m_receiveMessageInfo[id]);
						break;

					// Reservations have no settable fields here. record and obj are ignored, so
					// the call only makes sure an entry exists, rewrites its file and raises the
					// update event.
					case DBInfo.ReservationInfo:
						MutexHelper.EntNamedMutex(out isPutConfigMutex, RESERVATION_INFO_MUTEX_NAME, Timeout.Infinite);
						this.DeserializeReservationInfo(id);
						if( !m_reservationInfo.ContainsKey(id) )
						{
							try
							{
								m_reservationInfo.Add(id, new ReservationInfo());
							}
							catch(Exception e)
							{
								AppTrace.Error("SetValue: " + id + ": " + e.ToString(), "[DB] [ReservationInfo]");
								return 1;
							}
						}
						this.Serialize(Path.Combine(ReservationInfoDir, id + APP_DBFILE_EXT), m_reservationInfo[id]);
						break;

					// The braces give editMutex its own scope inside this case, separate from the
					// variable of the same name in the view-model branch.
					case DBInfo.RecordInfo:
					{
						MutexHelper.EntNamedMutex(out isPutConfigMutex, RECORD_INFO_MUTEX_NAME, Timeout.Infinite);
						this.DeserializeRecordInfo(id);
						if( !m_recordInfo.ContainsKey(id) )
						{
							try
							{
								m_recordInfo.Add(id, new RecordInfo());
							}
							catch(Exception e)
							{
								AppTrace.Error("SetValue: " + id + ": " + e.ToString(), "[DB] [RecordInfo]");
								return 1;
							}
						}

						// 編集情報編集ミューテックス
                        Mutex editMutex = null;
						// AppExtractionState, EditorialState and IntervalList also take
						// EDIT_MUTEX_NAME for up to 30 s. On a timeout the value is skipped, but
						// the record file is still rewritten and 0 is returned.
						switch( record )
						{
							case Record.ContentId :
								AppTrace.Debug("SetValue: RecordInfo: ContentID: " + id + ": " + obj[0],
									"[DB] [Setting]");
								// ContentID inside the record is separate from the id key used for
								// the file name; nothing here makes the two agree.
								m_recordInfo[id].ContentID = (uint)obj[0];
								break;
							case Record.RecordInfo :
								AppTrace.Debug("SetValue: RecordInfo: RecordInfo: " + id + ": " + obj[0],
									"[DB] [Setting]");
								m_recordInfo[id].Info = (string)obj[0];
								break;
							case Record.IsWatched :
								AppTrace.Debug("SetValue: RecordInfo: IsWatched: " + id + ": " + obj[0],
									"[DB] [Setting]");
								m_recordInfo[id].IsWatched = (bool)obj[0];
								break;
							case Record.RecordMode :
								AppTrace.Debug("SetValue: RecordInfo: RecordMode: " + id + ": " + obj[0],
									"[DB] [Setting]");
								m_recordInfo[id].RecordMode = (int)obj[0];
								break;
							case Record.IsRecording :
								AppTrace.Debug("SetValue: RecordInfo: IsRecording: " + id + ": " + obj[0],
									"[DB] [Setting]");
								m_recordInfo[id].IsRecording = (bool)obj[0];
								break;
							case Record.IsPlaying :
								AppTrace.Debug("SetValue: RecordInfo: IsPlaying: " + id + ": " + obj[0],
									"[DB] [Setting]");
								m_recordInfo[id].IsPlaying = (bool)obj[0];
								break;
                            case Record.IsPlayingSlave :
                                AppTrace.Debug("SetValue: RecordInfo: IsPlayingSlave: " + id + ": " + obj[0],
                                    "[DB] [Setting]");
                                m_recordInfo[id].IsPlayingSlave = (bool)obj[0];
                                break;
							case Record.IsBuffering :
								AppTrace.Debug("SetValue: RecordInfo: IsBuffering: " + id + ": " + obj[0],
									"[DB] [Setting]");
								m_recordInfo[id].IsBuffering = (bool)obj[0];
								break;
							case Record.IsWriting :
								AppTrace.Debug("SetValue: RecordInfo: IsWriting: " + id + ": " + obj[0],
									"[DB] [Setting]");
								m_recordInfo[id].IsWriting = (bool)obj[0];
								break;
							case Record.IsTranscoding :
								AppTrace.Debug("SetValue: RecordInfo: IsTranscoding: " + id + ": " + obj[0],
									"[DB] [Setting]");
								m_recordInfo[id].IsTranscoding = (bool)obj[0];
								break;
							case Record.ServiceType :
								AppTrace.Debug("SetValue: RecordInfo: ServiceType: " + id + ": " + obj[0],
									"[DB] [Setting]");
								m_recordInfo[id].ServiceType = (int)obj[0];
								break;
							case Record.IsPartitionConnected :
								// Do not Debug
								m_recordInfo[id].IsPartitionConnected = (bool)obj[0];
								break;
							case Record.ReservationId :
								AppTrace.Debug("SetValue: RecordInfo: ReservationId: " + id + ": " + obj[0],
									"[DB] [Setting]");
								m_recordInfo[id].ReservationId = (uint)obj[0];
								break;
							case Record.ReservationStartTime :
								AppTrace.Debug("SetValue: RecordInfo: ReservationId: " + id + ": " + obj[0],
									"[DB] [Setting]");
								m_recordInfo[id].ReservationStartTime = (DateTime)obj[0];
								break;
							case Record.ReservationDuration :
								AppTrace.Debug("SetValue: RecordInfo: ReservationId: " + id + ": " + obj[0],
									"[DB] [Setting]");
								// TimeSpan is unboxed by value; passing a number of seconds
								// instead fails the cast and the call returns 1.
								m_recordInfo[id].ReservationDuration = (TimeSpan)obj[0];
								break;
							case Record.HideReservationInfoForDMS :
								AppTrace.Debug("SetValue: RecordInfo: ReservationId: " + id + ": " + obj[0],
									"[DB] [Setting]");
								m_recordInfo[id].HideReservationInfoForDMS = (bool)obj[0];
								break;
                            case Record.LowerLayerSwitchTime:
                                AppTrace.Debug("SetValue: RecordInfo: LowerLayerSwitchTime: " + id + ": " + obj[0],
                                    "[DB] [Setting]");
                                m_recordInfo[id].LowerLayerSwitchTime = (TimeSpan)obj[0];
                                break;
                            case Record.CopyControlType:
                                AppTrace.Debug("SetValue: RecordInfo: CopyControlType: " + id + ": " + obj[0],
                                    "[DB] [Setting]");
                                m_recordInfo[id].CopyControlType = (int)obj[0];
                                break;
							case Record.AppRecordState :
								AppTrace.Debug("SetValue: RecordInfo: AppRecordState: " + id + ": " + obj[0],
									"[DB] [Setting]");
								m_recordInfo[id].AppRecordState = (int)obj[0];
								break;
							case Record.AppReservationType :
								AppTrace.Debug("SetValue: RecordInfo: AppReservationType: " + id + ": " + obj[0],
									"[DB] [Setting]");
								m_recordInfo[id].AppReservationType = (int)obj[0];
								break;
                            case Record.AppExtractionState :
                                // 編集情報編集ミューテックス
                                editMutex = null;
                                try
                                {
                                    if (MutexHelper.EntNamedMutex(out editMutex, EDIT_MUTEX_NAME, EDIT_MUTEX_WAIT_TIME))
                                    {
                                        AppTrace.Debug("SetValue: RecordInfo: ExtractionState: " + id + ": " + obj[0],
                                            "[DB] [Setting]");
                                        // Record.AppExtractionState maps to the ExtractionState
                                        // property, and GetValue reads the same property back.
                                        m_recordInfo[id].ExtractionState = (int)obj[0];
                                    }
                                }
                                finally
                                {
                                    // ミューテックス解放
                                    if (editMutex != null)
                                    {
                                        MutexHelper.ExtNamedMutex(ref editMutex);
                                    }
                                }
                                break;
                            case Record.EditorialState :
                                // 編集情報編集ミューテックス
                                editMutex = null;
                                try
                                {
                                    if (MutexHelper.EntNamedMutex(out editMutex, EDIT_MUTEX_NAME, EDIT_MUTEX_WAIT_TIME))
                                    {
                                        AppTrace.Debug("SetValue: RecordInfo: EditorialState: " + id + ": " + obj[0],
                                            "[DB] [Setting]");
                                        m_recordInfo[id].EditorialState = (int)obj[0];
                                    }
                                }
                                finally
                                {
                                    // ミューテックス解放
                                    if (editMutex != null)
                                    {
                                        MutexHelper.ExtNamedMutex(ref editMutex);
                                    }
                                }
                                break;
                            case Record.IntervalList :
                                // 編集情報編集ミューテックス
                                editMutex = null;
                                try
                                {
                                    if (MutexHelper.EntNamedMutex(out editMutex, EDIT_MUTEX_NAME, EDIT_MUTEX_WAIT_TIME))
                                    {
                                        AppTrace.Debug("SetValue: RecordInfo: IntervalList: " + id + ": " + obj[0],
                                            "[DB] [Setting]");
                                        // IntervalList is stored as the caller's instance. It must
                                        // be serializable by BinaryFormatter, otherwise the
                                        // Serialize call below fails to write it.
                                        m_recordInfo[id].IntervalList = (IntervalList)obj[0];
                                    }
                                }
                                finally
                                {
                                    // ミューテックス解放
                                    if (editMutex != null)
                                    {
                                        MutexHelper.ExtNamedMutex(ref editMutex);
                                    }
                                }
                                break;
							case Record.AutoReservationName:
								AppTrace.Debug("SetValue: RecordInfo: AutoRsvCondtionName: " + id + ": " + obj[0],
									"[DB] [Setting]");
								m_recordInfo[id].AutoRsvCondtionName = (string)obj[0];
								break;
                            case Record.StopForDoubleBooking :
                                AppTrace.Debug("SetValue: RecordInfo: StopForDoubleBooking: " + id + ": " + obj[0],
                                    "[DB] [Setting]");
                                m_recordInfo[id].StopForDoubleBooking = (bool)obj[0];
                                break;
                            case Record.ResumePosition :
								AppTrace.Debug("SetValue: RecordInfo: ResumePosition: " + id + ": " + obj[0],
									"[DB][Setting]");
                                m_recordInfo[id].ResumePosition = (uint)obj[0];
                                break;
                            case Record.IsPlayedAfterUpdate :
								AppTrace.Debug("SetValue: RecordInfo: IsPlayedAfterUpdate: " + id + ": " + obj[0],
									"[DB][Setting]");
                                m_recordInfo[id].IsPlayedAfterUpdate = (bool)obj[0];
                                break;
							case Record.DeleteProtected :
								AppTrace.Debug("SetValue: RecordInfo: DeleteProtected: " + id + ": " + obj[0],
									"[DB][Setting]");
								m_recordInfo[id].DeleteProtected = (bool)obj[0];
								break;
							default :
								break;
						}
						// Saves the whole record object to RecordInfo\<id>.db, keeping the
						// previous version as .bak.
						this.Serialize(Path.Combine(RecordInfoDir, id + APP_DBFILE_EXT), m_recordInfo[id]);
						break;
					}
				}
			}
			catch(Exception e)
			{
                // Any exception from a cast, a dictionary lookup, the mutex or file work ends
                // here. The in-memory store may already hold the new value, but no update event is
                // raised for a call that returns 1.
                AppTrace.Error("SetValue: " + e.ToString(), "[DB] [Serialize]");
				return 1;
			}
			finally
			{
				// The store mutex is released on every path: success, early return and exception.
				MutexHelper.ExtNamedMutex(ref isPutConfigMutex);
			}

			// 更新通知
			DBEventArgs eventArgs = new DBEventArgs();
			// The event carries which store, id and record changed, but not the value. Handlers
			// that need the value call GetValue, which re-reads from disk.
			eventArgs.id = id;
			eventArgs.info = info;
			eventArgs.record = record;
			eventArgs.Message = "SetValue";
			// Raised after the mutex is released, so handlers do not run while this call still
			// holds the store lock, and other processes are not kept waiting on the handlers.
			OnNotifyRecordUpdated(eventArgs);

			return 0;
		}

		/// <summary>
		/// [メソッド] DB情報取得
		/// </summary>
		public int GetValue(DBInfo info, uint id, Record record, ref object[] obj)
		{
			// Mirrors SetValue with the same mutex and re-read per store, but nothing is written
			// and no event is raised. obj must have at least one slot; the array itself is never
			// replaced, and the value comes back in obj[0].
			Mutex isPutConfigMutex = null;
			try
			{
				// A store or record with no case here leaves obj[0] as the caller set it and still
				// returns 0. A caller that presets obj[0] can therefore detect that nothing was
				// read.
				switch (info)
				{
					case DBInfo.ViewModelSettingInfo:
						MutexHelper.EntNamedMutex(out isPutConfigMutex, VM_SETTING_MUTEX_NAME, Timeout.Infinite);
						this.DeserializeVMSettingInfo();
						switch (record)
						{
							// These records return 0 before any field is read, with obj[0]
							// unchanged. The return still passes through the finally, so the
							// view-model mutex is released.
							case Record.EPGViewSize:
							#region モバイル版
							case Record.IsPermitBrowserConnect:
							#endregion
							case Record.ContentIDFromDMS:
							case Record.StopForDoubleBooking:
							case Record.ResumePosition:
							case Record.IsPlayedAfterUpdate:
							case Record.IsRecordingLEDEnabled:
							case Record.IsLoginPasswordSaved:
							case Record.ReservationStartTime:
							case Record.ReservationDuration:
							case Record.HideReservationInfoForDMS:
							case Record.BackupProcessState:
							case Record.ProgramHourHeight:
								// 他アプリでの設定であり、明らかにSetもされないので何もしない。
								return 0;
							case Record.NearestReservationStartTime :
								obj[0] = m_vMSettingInfo.NearestReservationStartTime;
								AppTrace.Debug("GetValue: VMSettingInfo: NearestReservationStartTime: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.IsTopmost :
								obj[0] = m_vMSettingInfo.IsTopmost;
								AppTrace.Debug("GetValue: VMSettingInfo: IsTopmost: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.FirstLaunchApp :
								obj[0] = m_vMSettingInfo.IsFirstLaunchApp;
								AppTrace.Debug("GetValue: VMSettingInfo: IsFirstLaunchApp: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.FinishFirstSetting :
								obj[0] = m_vMSettingInfo.IsFinishFirstSetting;
								AppTrace.Debug("GetValue: VMSettingInfo: IsFinishFirstSetting: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.LastWidnowMode:
								obj[0] = m_vMSettingInfo.LastWindowMode;
								AppTrace.Debug("GetValue: VMSettingInfo: LastWindowMode: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.LastMainWindowPoint:
								obj[0] = m_vMSettingInfo.LastMainWindowPoint;
								AppTrace.Debug("GetValue: VMSettingInfo: LastMainWindowPoint: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.LastMainWindowSize:
								obj[0] = m_vMSettingInfo.LastMainWindowSize;
								AppTrace.Debug("GetValue: VMSettingInfo: LastMainWindowSize: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.LastWindowState:
								obj[0] = m_vMSettingInfo.LastWindowState;
								AppTrace.Debug("GetValue: VMSettingInfo: LastWindowState: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.LastSubWindowPoint :
								obj[0] = m_vMSettingInfo.LastSubWindowPoint;
								AppTrace.Debug("GetValue: VMSettingInfo: LastSubWindowPoint: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.LastSubWindowSize:
								obj[0] = m_vMSettingInfo.LastSubWindowSize;
								AppTrace.Debug("GetValue: VMSettingInfo: LastSubWindowSize: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.LastPreferWindowPoint :
								obj[0] = m_vMSettingInfo.LastPreferWindowPoint;
								AppTrace.Debug("GetValue: VMSettingInfo: LastPreferWindowSize: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.LastWritingWindowPoint:
								obj[0] = m_vMSettingInfo.LastWritingWindowPoint;
								AppTrace.Debug("GetValue: VMSettingInfo: LastWriteWindowSize: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.LastEditWindowPoint:
								obj[0] = m_vMSettingInfo.LastEditWindowPoint;
								AppTrace.Debug("GetValue: VMSettingInfo: LastEditWindowPoint: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.LastEditWindowSize:
								obj[0] = m_vMSettingInfo.LastEditWindowSize;
								AppTrace.Debug("GetValue: VMSettingInfo: LastEditWindowSize: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.SearchContentsConditions:
								obj[0] = m_vMSettingInfo.SearchContentsConditions;
								AppTrace.Debug("GetValue: VMSettingInfo: SearchContentsConditions: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.SearchReservationConditions:
								obj[0] = m_vMSettingInfo.SearchReservationConditions;
								AppTrace.Debug("GetValue: VMSettingInfo: SearchReservationConditions: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.SearchProgramConditions:
								obj[0] = m_vMSettingInfo.SearchProgramConditions;
								AppTrace.Debug("GetValue: VMSettingInfo: SearchProgramConditions: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.ShowWritingProgress:
								obj[0] = m_vMSettingInfo.ShowWritingProgress;
								AppTrace.Debug("GetValue: VMSettingInfo: ShowWritingProgress: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.IsRPL1:
								obj[0] = m_vMSettingInfo.IsRPL1;
								AppTrace.Debug("GetValue: VMSettingInfo: IsRPL1: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.RemainWritingComplete:
								obj[0] = m_vMSettingInfo.RemainWritingComplete;
								AppTrace.Debug("GetValue: VMSettingInfo: RemainWritingComplete: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.ContentIdForEdit:
								// Read without EDIT_MUTEX_NAME, unlike the setter; only the
								// view-model mutex is held while it is copied out.
								obj[0] = m_vMSettingInfo.ContentIdForEdit;
								AppTrace.Debug("GetValue: VMSettingInfo: ContentIdForEdit: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.IsEditVolumePrior:
								obj[0] = m_vMSettingInfo.IsEditVolumePrior;
								AppTrace.Debug("GetValue: VMSettingInfo: IsEditVolumePrior: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.AutoRecordReserveConditions:
								obj[0] = m_vMSettingInfo.AutoRecordReserveConditions;
								AppTrace.Debug("GetValue: VMSettingInfo: AutoRecordReserveConditions: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.AutoRecordReserveTasks:
								obj[0] = m_vMSettingInfo.AutoRecordReserveTasks;
								AppTrace.Debug("GetValue: VMSettingInfo: AutoRecordReserveTasks: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.UserDeleteAutoRecordReserveProgramIdAndEndTimes:
								obj[0] = m_vMSettingInfo.UserDeleteAutoRecordReserveProgramIdAndEndTimes;
								AppTrace.Debug("GetValue: VMSettingInfo: UserDeleteAutoRecordReserveProgramIdAndEndTimes: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.RemoteRsvAssainTimeList:
								obj[0] = m_vMSettingInfo.RemoteRsvAssainTimeList;
								AppTrace.Debug("GetValue: VMSettingInfo: RemoteRsvAssainTimeList: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.DummySyncReservationInfos:
								obj[0] = m_vMSettingInfo.DummySyncReservationInfos;
								AppTrace.Debug("GetValue: VMSettingInfo: DummySyncReservationInfos: " + obj[0],
									"[DB][Setting]");
								break;
							case Record.IsConfirmedPxDMSConfig:
								obj[0] = m_vMSettingInfo.IsConfirmedPxDMSConfig;
								AppTrace.Debug("GetValue: VMSettingInfo: IsConfirmedPxDMSConfig: " + obj[0],
									"[DB][Setting]");
								break;
							case Record.IsLaunchedWithoutSDK:
								obj[0] = m_vMSettingInfo.IsLaunchedWithoutSDK;
								AppTrace.Debug("GetValue: VMSettingInfo: IsLaunchedWithoutSDK: " + obj[0],
									"[DB][Setting]");
								break;
							case Record.FocusedContentIdOnContentsList:
								obj[0] = m_vMSettingInfo.FocusedContentIdOnContentsList;
								AppTrace.Debug("GetValue: VMSettingInfo: FocusedContentIdOnContentsList: " + obj[0],
									"[DB][Setting]");
								break;
							case Record.SelectedSortItemOnContentsList:
								obj[0] = m_vMSettingInfo.SelectedSortItemOnContentsList;
								AppTrace.Debug("GetValue: VMSettingInfo: SelectedSortItemOnContentsList: " + obj[0],
									"[DB][Setting]");
								break;
							case Record.SelectedSearchConditionOnContentsList:
								obj[0] = m_vMSettingInfo.SelectedSearchConditionOnContentsList;
								AppTrace.Debug("GetValue: VMSettingInfo: SelectedSearchConditionOnContentsList: " + obj[0],
									"[DB][Setting]");
								break;
							case Record.FocusedReservationIdOnReservationList:
								obj[0] = m_vMSettingInfo.FocusedReservationIdOnReservationList;
								AppTrace.Debug("GetValue: VMSettingInfo: FocusedReservationIdOnReservationList: " + obj[0],
									"[DB][Setting]");
								break;
							case Record.SelectedSortItemOnReservationList:
								obj[0] = m_vMSettingInfo.SelectedSortItemOnReservationList;
								AppTrace.Debug("GetValue: VMSettingInfo: SelectedSortItemOnReservationList: " + obj[0],
									"[DB][Setting]");
								break;
							case Record.SelectedSearchConditionOnReservationList:
								obj[0] = m_vMSettingInfo.SelectedSearchConditionOnReservationList;
								AppTrace.Debug("GetValue: VMSettingInfo: SelectedSearchConditionOnReservationList: " + obj[0],
									"[DB][Setting]");
								break;
							case Record.FocusedProgramIdOnProgramSearchList:
								obj[0] = m_vMSettingInfo.FocusedProgramIdOnProgramSearchList;
								AppTrace.Debug("GetValue: VMSettingInfo: FocusedProgramIdOnProgramSearchList: " + obj[0],
									"[DB][Setting]");
								break;
							case Record.SelectedSortItemOnProgramSearchList:
								obj[0] = m_vMSettingInfo.SelectedSortItemOnProgramSearchList;
								AppTrace.Debug("GetValue: VMSettingInfo: SelectedSortItemOnProgramSearchList: " + obj[0],
									"[DB][Setting]");
								break;
							case Record.SelectedSearchConditionOnProgramSearchList:
								obj[0] = m_vMSettingInfo.SelectedSearchConditionOnProgramSearchList;
								AppTrace.Debug("GetValue: VMSettingInfo: SelectedSearchConditionOnProgramSearchList: " + obj[0],
									"[DB][Setting]");
								break;
							case Record.DisplayingWriteEndBalloon:
								obj[0] = m_vMSettingInfo.DisplayingWriteEndBalloon;
								AppTrace.Debug("GetValue: VMSettingInfo: DisplayingWriteEndBalloon: " + obj[0],
									"[DB][Setting]");
								break;
							case Record.IsLnbSupportedFromCollaboApp:
								obj[0] = m_vMSettingInfo.LnbSupportedFromCollaboApp;
								AppTrace.Debug("GetValue: VMSettingInfo: IsLnbSupportedFromCollaboApp: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.IsLEDSupportedFromCollaboApp:
								obj[0] = m_vMSettingInfo.LEDSupportedFromCollaboApp;
								AppTrace.Debug("GetValue: VMSettingInfo: IsLEDSupportedFromCollaboApp: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.DetectedCaptureBoardList:
								obj[0] = m_vMSettingInfo.DetectedCaptureBoardList;
								// Read from the view-model object, the same place SetValue stores
								// it.
								AppTrace.Debug("GetValue: MSettingInfo: DetectedCaptureBoardList: " + obj[0],
									"[DB][Setting]");
								break;
							default:
								break;
						}
						break;

					// Same re-read-then-copy pattern for the model settings. Each read reflects
					// the file as it was when the mutex was taken.
					case DBInfo.ModelSettingInfo:
						MutexHelper.EntNamedMutex(out isPutConfigMutex, M_SETTING_MUTEX_NAME, Timeout.Infinite);
						this.DeserializeMSettingInfo();
						switch (record)
						{
							case Record.IsMasterModeOperation:
								obj[0] = m_mSettingInfo.IsMasterModeOperation;
								AppTrace.Debug("GetValue: MSettingInfo: IsMasterModeOperation: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.IsDBInitialized:
								obj[0] = m_mSettingInfo.IsDBInitialized;
								AppTrace.Debug("GetValue: MSettingInfo: IsDBInitialized: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.RecordMode:
								obj[0] = m_mSettingInfo.RecordMode;
								AppTrace.Debug("GetValue: MSettingInfo: RecordMode: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.VideoRenderer:
								obj[0] = m_mSettingInfo.VideoRenderer;
								AppTrace.Debug("GetValue: MSettingInfo: VideoRenderer: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.DxvaMode:
								obj[0] = m_mSettingInfo.DxvaMode;
								AppTrace.Debug("GetValue: MSettingInfo: DxvaMode: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.Volume:
								obj[0] = m_mSettingInfo.Volume;
								AppTrace.Debug("GetValue: MSettingInfo: Volume: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.Mute:
								obj[0] = m_mSettingInfo.IsMute;
								AppTrace.Debug("GetValue: MSettingInfo: IsMute: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.EndPointId:
								obj[0] = m_mSettingInfo.EndpointId;
								AppTrace.Debug("GetValue: MSettingInfo: EndpointId: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.IldbControl:
								obj[0] = m_mSettingInfo.IldbControl;
								AppTrace.Debug("GetValue: MSettingInfo: IldbControl: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.SBR:
								obj[0] = m_mSettingInfo.IsSBR;
								AppTrace.Debug("GetValue: MSettingInfo: IsSBR: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.DualMono:
								obj[0] = m_mSettingInfo.DualMono;
								AppTrace.Debug("GetValue: MSettingInfo: DualMono: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.AudioDecodeMode:
								obj[0] = m_mSettingInfo.AudioDecodeMode;
								AppTrace.Debug("GetValue: MSettingInfo: AudioDecodeMode: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.DownMix:
								obj[0] = m_mSettingInfo.IsDownmix;
								AppTrace.Debug("GetValue: MSettingInfo: IsDownmix: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.VideoOutPosition:
								obj[0] = m_mSettingInfo.VideoOutputPosition;
								AppTrace.Debug("GetValue: MSettingInfo: VideoOutputPosition: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.VideoWideMode:
								obj[0] = m_mSettingInfo.VideoWideMode;
								AppTrace.Debug("GetValue: MSettingInfo: VideoWideMode: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.Subtitle:
								obj[0] = m_mSettingInfo.Subtitle;
								AppTrace.Debug("GetValue: MSettingInfo: Subtitle: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.SubtitleLanguage:
								obj[0] = m_mSettingInfo.SubtitleLanguageTag;
								AppTrace.Debug("GetValue: MSettingInfo: SubtitleLanguageTag: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.TextSuper:
								obj[0] = m_mSettingInfo.TextSuper;
								AppTrace.Debug("GetValue: MSettingInfo: TextSuper: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.TextSuperLanguage:
								obj[0] = m_mSettingInfo.TextSuperLanguageTag;
								AppTrace.Debug("GetValue: MSettingInfo: TextSuperLanguageTag: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.EventRelay:
								obj[0] = m_mSettingInfo.IsEventRelay;
								AppTrace.Debug("GetValue: MSettingInfo: IsEventRelay: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.LastBroadcastType:
								obj[0] = m_mSettingInfo.LastBroadcastType;
								AppTrace.Debug("GetValue: MSettingInfo: LastBroadcastType: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.LastTRChannel:
								obj[0] = m_mSettingInfo.LastTRChannel;
								AppTrace.Debug("GetValue: MSettingInfo: LastTRChannel: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.LastBSChannel:
								obj[0] = m_mSettingInfo.LastBSChannel;
								AppTrace.Debug("GetValue: MSettingInfo: LastBSChannel: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.LastCSChannel:
								obj[0] = m_mSettingInfo.LastCSChannel;
								AppTrace.Debug("GetValue: MSettingInfo: LastCSChannel: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.LastADTVChannel:
								obj[0] = m_mSettingInfo.LastADTVChannel;
								AppTrace.Debug("GetValue: MSettingInfo: LastADTVChannel: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.AutoDataCollect:
								obj[0] = m_mSettingInfo.IsAutoDataCollect;
								AppTrace.Debug("GetValue: MSettingInfo: IsAutoDataCollect: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.ChannelServiceId:
								obj[0] = m_mSettingInfo.ChannelServiceID;
								AppTrace.Debug("GetValue: MSettingInfo: ChannelServiceID: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.VideoComponent:
								obj[0] = m_mSettingInfo.VideoComponent;
								AppTrace.Debug("GetValue: MSettingInfo: VideoComponent: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.DateTimeAutoAdjust:
								obj[0] = m_mSettingInfo.IsDateTimeAutoAdjust;
								AppTrace.Debug("GetValue: MSettingInfo: IsDateTimeAutoAdjust: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.ProgramInfoAutoCollect:
								obj[0] = m_mSettingInfo.IsProgramInfoAutoCollect;
								AppTrace.Debug("GetValue: MSettingInfo: IsProgramInfoAutoCollect: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.AudioComponent:
								obj[0] = m_mSettingInfo.AudioComponent;
								AppTrace.Debug("GetValue: MSettingInfo: AudioComponent: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.SkipForwardSec:
								obj[0] = m_mSettingInfo.SkipForwardSec;
								AppTrace.Debug("GetValue: MSettingInfo: SkipForwardSec: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.SkipRewindSec:
								obj[0] = m_mSettingInfo.SkipRewindSec;
								AppTrace.Debug("GetValue: MSettingInfo: SkipRewindSec: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.AreaCode:
								obj[0] = m_mSettingInfo.AreaCode;
								AppTrace.Debug("GetValue: MSettingInfo: AreaCode: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.ShowDataCollectingMessage:
								obj[0] = m_mSettingInfo.IsShowDataCollectingMessage;
								AppTrace.Debug("GetValue: MSettingInfo: IsShowDataCollectingMessage: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.RemoteControlNumberTR:
								obj[0] = m_mSettingInfo.RemoteControlNumberTR;
								AppTrace.Debug("GetValue: MSettingInfo: RemoteControlNumberTR: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.RemoteControlNumberBS:
								obj[0] = m_mSettingInfo.RemoteControlNumberBS;
								AppTrace.Debug("GetValue: MSettingInfo: RemoteControlNumberBS: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.RemoteControlNumberCS:
								obj[0] = m_mSettingInfo.RemoteControlNumberCS;
								AppTrace.Debug("GetValue: MSettingInfo: RemoteControlNumberCS: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.RemoconNumberTR:
								obj[0] = m_mSettingInfo.RemoconNumberTR;
								AppTrace.Debug("GetValue: MSettingInfo: RemoconNumberTR: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.RemoconNumberBS:
								obj[0] = m_mSettingInfo.RemoconNumberBS;
								AppTrace.Debug("GetValue: MSettingInfo: RemoconNumberBS: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.RemoconNumberCS:
								obj[0] = m_mSettingInfo.RemoconNumberCS;
								AppTrace.Debug("GetValue: MSettingInfo: RemoconNumberCS: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.CollectDataWhileProgrammedRecording:
								obj[0] = m_mSettingInfo.IsCollectDataWhileProgrammedRecording;
								AppTrace.Debug("GetValue: MSettingInfo: IsCollectDataWhileProgrammedRecording: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.MainWindowRect:
								obj[0] = m_mSettingInfo.MainWindowRect;
								AppTrace.Debug("GetValue: MSettingInfo: MainWindowRect: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.SubWindowRect:
								obj[0] = m_mSettingInfo.SubWindowRect;
								AppTrace.Debug("GetValue: MSettingInfo: SubWindowRect: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.SettingWindowRect:
								obj[0] = m_mSettingInfo.SettingWindowRect;
								AppTrace.Debug("GetValue: MSettingInfo: SettingWindowRect: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.WritingWindowRect:
								obj[0] = m_mSettingInfo.WritingWindowRect;
								AppTrace.Debug("GetValue: MSettingInfo: WritingWindowRect: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.FavoriteChannelList:
								obj[0] = m_mSettingInfo.FavoriteChannelList;
								AppTrace.Debug("GetValue: MSettingInfo: FavoriteChannelList: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.SkipType:
								obj[0] = m_mSettingInfo.SkipType;
								AppTrace.Debug("GetValue: MSettingInfo: SkipType: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.VideoBitrateHX:
								obj[0] = m_mSettingInfo.VideoBitrateHX;
								AppTrace.Debug("GetValue: MSettingInfo: VideoBitrateHX: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.VideoBitrateHS:
								obj[0] = m_mSettingInfo.VideoBitrateHS;
								AppTrace.Debug("GetValue: MSettingInfo: VideoBitrateHS: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.VideoBitrateHL:
								obj[0] = m_mSettingInfo.VideoBitrateHL;
								AppTrace.Debug("GetValue: MSettingInfo: VideoBitrateHL: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.VideoBitrateHE:
								obj[0] = m_mSettingInfo.VideoBitrateHE;
								AppTrace.Debug("GetValue: MSettingInfo: VideoBitrateHE: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.DBBackupTime:
								obj[0] = m_mSettingInfo.DBBackupTime;
								AppTrace.Debug("GetValue: MSettingInfo: DBBackupTime: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.BackupProcessState:
								obj[0] = m_mSettingInfo.BackupProcessState;
								AppTrace.Debug("GetValue: MSettingInfo: BackupProcessState: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.EnableLna:
								obj[0] = m_mSettingInfo.EnableLna;
								AppTrace.Debug("GetValue: MSettingInfo: EnableLna: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.LnbPower:
								obj[0] = m_mSettingInfo.LnbPower;
								AppTrace.Debug("GetValue: MSettingInfo: LnbPower: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.EnableAttenuator:
								obj[0] = m_mSettingInfo.EnableAttenuator;
								AppTrace.Debug("GetValue: MSettingInfo: EnableAttenuator: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.IsRecordingWithCheckout:
								obj[0] = m_mSettingInfo.IsRecordingWithCheckout;
								AppTrace.Debug("GetValue: MSettingInfo: IsRecordingWithCheckout: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.CheckoutType:
								obj[0] = m_mSettingInfo.CheckoutType;
								AppTrace.Debug("GetValue: MSettingInfo: CheckoutType: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.DigestPlaySetting:
								obj[0] = m_mSettingInfo.DigestPlaySetting;
								AppTrace.Debug("GetValue: MSettingInfo: DigestPlaySetting: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.RealtimeExtractEnabled:
								obj[0] = m_mSettingInfo.RealtimeExtractEnabled;
								AppTrace.Debug("GetValue: MSettingInfo: RealtimeExtractEnabled: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.IsDetachableContents:
								obj[0] = m_mSettingInfo.IsDetachableContents;
								AppTrace.Debug("GetValue: MSettingInfo: IsDetachableContents: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.AppSolidMode:
								obj[0] = m_mSettingInfo.AppSolidMode;
								AppTrace.Debug("GetValue: MSettingInfo: AppSolidMode: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.SolidModeReversalFlag:
								obj[0] = m_mSettingInfo.SolidModeReversalFlag;
								AppTrace.Debug("GetValue: MSettingInfo: SolidModeReversalFlag: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.EPGViewSize:
								obj[0] = m_mSettingInfo.EPGViewSize;
								AppTrace.Debug("GetValue: MSettingInfo: EPGViewSize: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.ProgramHourHeight:
								obj[0] = m_mSettingInfo.ProgramHourHeight;
								AppTrace.Debug("GetValue: MSettingInfo: ProgramHourHeight: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.IsPermitBrowserConnect:
								obj[0] = m_mSettingInfo.IsPermitBrowserConnect;
								AppTrace.Debug("GetValue: MSettingInfo: IsPermitBrowserConnect: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.LimitCountForAutoRsvContents:
								obj[0] = m_mSettingInfo.LimitCountForAutoRsvContents;
								AppTrace.Debug("GetValue: MSettingInfo: LimitCountForAutoRsvContents: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.LimitDurationForAutoRsvContents:
								obj[0] = m_mSettingInfo.LimitDurationForAutoRsvContents;
								AppTrace.Debug("GetValue: MSettingInfo: LimitDurationForAutoRsvContents: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.ContentIDFromDMS:
								obj[0] = m_mSettingInfo.ContentIDFromDMS;
								AppTrace.Debug("GetValue: MSettingInfo: ContentIDFromDMS: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.IsRecordingLEDEnabled:
								obj[0] = m_mSettingInfo.IsRecordingLEDEnabled;
								AppTrace.Debug("GetValue: MSettingInfo: IsRecordingLEDEnabled: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.IsLoginPasswordSaved:
								obj[0] = m_mSettingInfo.IsLoginPasswordSaved;
								AppTrace.Debug("GetValue: MSettingInfo: IsLoginPasswordSaved: " + obj[0],
									"[DB] [Setting]");
								break;
							case Record.IsFocusProgramPopup:
								obj[0] = m_mSettingInfo.IsFocusProgramPopup;
								AppTrace.Debug("GetValue: MSettingInfo: IsFocusProgramPopup: " + obj[0],
									"[DB] [Setting]");
								break;
                            case Record.IsCognitiveEnable:
                                obj[0] = m_mSettingInfo.IsCognitiveEnable;
                                AppTrace.Debug("GetValue: MSettingInfo: IsCognitiveEnable: " + obj[0],
                                    "[DB] [Setting]");
                                break;
                            case Record.IsShowRecommend:
                                obj[0] = m_mSettingInfo.IsShowRecommend;
                                AppTrace.Debug("GetValue: MSettingInfo: IsShowRecommend: " + obj[0],
                                    "[DB] [Setting]");
                                break;
                            case Record.IsSmartSpeakerEnable:
                                obj[0] = m_mSettingInfo.IsSmartSpeakerEnable;
                                AppTrace.Debug("GetValue: MSettingInfo: IsSmartSpeakerEnable: " + obj[0],
                                    "[DB] [Setting]");
                                break;
                            case Record.SmartSpeakerDeviceID:
                                obj[0] = m_mSettingInfo.SmartSpeakerDeviceID;
                                AppTrace.Debug("GetValue: MSettingInfo: SmartSpeakerDeviceID: " + obj[0],
                                    "[DB] [Setting]");
                                break;
                            case Record.SmartSpeakerDeviceName:
                                obj[0] = m_mSettingInfo.SmartSpeakerDeviceName;
                                AppTrace.Debug("GetValue: MSettingInfo: SmartSpeakerDeviceName: " + obj[0],
                                    "[DB] [Setting]");
                                break;
                            case Record.SmartSpeakerDeviceText:
                                obj[0] = m_mSettingInfo.SmartSpeakerDeviceText;
                                AppTrace.Debug("GetValue: MSettingInfo: SmartSpeakerDeviceText: " + obj[0],
                                    "[DB] [Setting]");
                                break;
                            case Record.SmartSpeakerTokenCache:
                                // Only the null-or-hidden marker is traced; the token itself goes
                                // to the caller in obj[0].
                                obj[0] = m_mSettingInfo.SmartSpeakerTokenCache;
                                // トークンはログに出力しない
                                AppTrace.Debug("GetValue: MSettingInfo: SmartSpeakerTokenCache: " + (obj[0] == null ? "null" : "(hidden)"),
                                    "[DB] [Setting]");
                                break;
                            case Record.IsProgramThumbnailEnable:
                                obj[0] = m_mSettingInfo.IsProgramThumbnailEnable;
                                AppTrace.Debug("GetValue: MSettingInfo: IsProgramThumbnailEnable: " + obj[0],
                                    "[DB] [Setting]");
                                break;
                            case Record.AutoBootSetting:
                                obj[0] = m_mSettingInfo.AutoBootSetting;
                                AppTrace.Debug("GetValue: MSettingInfo: AutoBootSetting: " + obj[0],
                                    "[DB] [Setting]");
                                break;
                            case Record.IsCheckedNtv4kService:
                                obj[0] = m_mSettingInfo.IsCheckedNtv4kService;
                                AppTrace.Debug("GetValue: MSettingInfo: IsCheckedNtv4kService: " + obj[0],
                                    "[DB] [Setting]");
                                break;
							default:
								break;
						}
						break;

					// A missing id gets an in-memory entry with ResetDB defaults, but it is not
					// written to disk. If the file is still absent on the next call, this
					// in-memory entry is kept and read again.
					case DBInfo.ReceiveMessageInfo:
						MutexHelper.EntNamedMutex(out isPutConfigMutex, RECEIVE_MESSAGE_MUTEX_NAME, Timeout.Infinite);
						this.DeserializeReceiveMessageInfo(id);
						if (!m_receiveMessageInfo.ContainsKey(id))
						{
							ReceiveMessageInfo dbInfoReceive = new ReceiveMessageInfo();
							dbInfoReceive.ResetDB(CompanyName);
							m_receiveMessageInfo.Add(id, dbInfoReceive);
						}
						switch (record)
						{
							// Receiver message reads are not traced, unlike the settings stores.
							case Record.BroadcastTypes:
								obj[0] = m_receiveMessageInfo[id].BroadcastTypes;
								break;
							case Record.HasReadMail:
								obj[0] = m_receiveMessageInfo[id].HasReadMail;
								break;
							case Record.Message:
								obj[0] = m_receiveMessageInfo[id].Message;
								break;
							case Record.MessageID:
								obj[0] = m_receiveMessageInfo[id].MessageID;
								break;
							case Record.ReceiveTime:
								obj[0] = m_receiveMessageInfo[id].ReceiveTime;
								break;
							case Record.Title:
								obj[0] = m_receiveMessageInfo[id].Title;
								break;
							default:
								break;
						}
						break;

					// No field is returned for reservations: obj stays as passed in, and the call
					// only makes sure an in-memory entry with defaults exists.
					case DBInfo.ReservationInfo:
						MutexHelper.EntNamedMutex(out isPutConfigMutex, RESERVATION_INFO_MUTEX_NAME, Timeout.Infinite);
						this.DeserializeReservationInfo(id);
						if (!m_reservationInfo.ContainsKey(id))
						{
							ReservationInfo dbInfoReservation = new ReservationInfo();
							dbInfoReservation.ResetDB(CompanyName);
							m_reservationInfo.Add(id, dbInfoReservation);
						}
						break;

					case DBInfo.RecordInfo:
						MutexHelper.EntNamedMutex(out isPutConfigMutex, RECORD_INFO_MUTEX_NAME, Timeout.Infinite);
						this.DeserializeRecordInfo(id);
						if (!m_recordInfo.ContainsKey(id))
						{
							RecordInfo dbInfoRecord = new RecordInfo();
							dbInfoRecord.ResetDB(CompanyName);
							m_recordInfo.Add(id, dbInfoRecord);
						}
						// These records belong to the settings stores. Asking the record store for
						// them returns 0 at once with obj[0] unchanged, and the mutex is still
						// released in the finally.
						switch (record)
						{
							case Record.ContentIdForEdit:
							case Record.IsEditVolumePrior:
							case Record.EPGViewSize:
							case Record.IsPermitBrowserConnect:
							case Record.AutoRecordReserveConditions:
							case Record.AutoRecordReserveTasks:
							case Record.UserDeleteAutoRecordReserveProgramIdAndEndTimes:
							case Record.ContentIDFromDMS:
							case Record.FocusedContentIdOnContentsList:
							case Record.SelectedSortItemOnContentsList:
							case Record.SelectedSearchConditionOnContentsList:
							case Record.FocusedReservationIdOnReservationList:
							case Record.SelectedSortItemOnReservationList:
							case Record.SelectedSearchConditionOnReservationList:
							case Record.FocusedProgramIdOnProgramSearchList:
							case Record.SelectedSortItemOnProgramSearchList:
							case Record.SelectedSearchConditionOnProgramSearchList:
							case Record.DisplayingWriteEndBalloon:
							case Record.IsRecordingLEDEnabled:
							case Record.IsLoginPasswordSaved:
								return 0;
							case Record.ContentId:
								obj[0] = m_recordInfo[id].ContentID;
								break;
							case Record.RecordInfo:
								obj[0] = m_recordInfo[id].Info;
								break;
							case Record.IsWatched:
								obj[0] = m_recordInfo[id].IsWatched;
								break;
							case Record.RecordMode:
								obj[0] = m_recordInfo[id].RecordMode;
								break;
							case Record.IsRecording:
								obj[0] = m_recordInfo[id].IsRecording;
								break;
							case Record.IsPlaying:
								obj[0] = m_recordInfo[id].IsPlaying;
								break;
							case Record.IsPlayingSlave:
								obj[0] = m_recordInfo[id].IsPlayingSlave;
								break;
							case Record.IsBuffering:
								obj[0] = m_recordInfo[id].IsBuffering;
								break;
							case Record.IsWriting:
								obj[0] = m_recordInfo[id].IsWriting;
								break;
							case Record.IsTranscoding:
								obj[0] = m_recordInfo[id].IsTranscoding;
								break;
							case Record.ServiceType:
								obj[0] = m_recordInfo[id].ServiceType;
								break;
							case Record.IsPartitionConnected:
								obj[0] = m_recordInfo[id].IsPartitionConnected;
								break;
							case Record.ReservationId:
								obj[0] = m_recordInfo[id].ReservationId;
								break;
							case Record.ReservationStartTime:
								obj[0] = m_recordInfo[id].ReservationStartTime;
								break;
							case Record.ReservationDuration:
								obj[0] = m_recordInfo[id].ReservationDuration;
								break;
							case Record.HideReservationInfoForDMS:
								obj[0] = m_recordInfo[id].HideReservationInfoForDMS;
								break;
							case Record.LowerLayerSwitchTime:
								obj[0] = m_recordInfo[id].LowerLayerSwitchTime;
								break;
							case Record.CopyControlType:
								obj[0] = m_recordInfo[id].CopyControlType;
								break;
							case Record.AppRecordState:
								obj[0] = m_recordInfo[id].AppRecordState;
								break;
							case Record.AppReservationType:
								obj[0] = m_recordInfo[id].AppReservationType;
								break;
							case Record.AppExtractionState:
								// Record.AppExtractionState reads the ExtractionState property,
								// matching the mapping used in SetValue.
								obj[0] = m_recordInfo[id].ExtractionState;
								break;
							case Record.EditorialState:
								obj[0] = m_recordInfo[id].EditorialState;
								break;
							case Record.IntervalList:
								obj[0] = m_recordInfo[id].IntervalList;
								break;
							case Record.AutoReservationName:
								obj[0] = m_recordInfo[id].AutoRsvCondtionName;
								break;
							case Record.StopForDoubleBooking:
								obj[0] = m_recordInfo[id].StopForDoubleBooking;
								break;
							case Record.ResumePosition:
								obj[0] = m_recordInfo[id].ResumePosition;
								break;
							case Record.IsPlayedAfterUpdate:
								obj[0] = m_recordInfo[id].IsPlayedAfterUpdate;
								break;
							case Record.DeleteProtected:
								obj[0] = m_recordInfo[id].DeleteProtected;
								break;
							default:
								break;
						}
						break;

					default:
						break;
				}
			}
			catch (Exception e)
			{
				// Exceptions, such as an obj array with no elements or a failed mutex call, are
				// logged and return 1. The finally still releases the store mutex.
				AppTrace.Error("GetValue: " + e.ToString(), "[DB] [Setting]");
				return 1;
			}
			finally
			{
				MutexHelper.ExtNamedMutex(ref isPutConfigMutex);
			}

			return 0;
		}

		/// <summary>
		/// [メソッド] 受信機メッセージ情報削除
		/// </summary>
		public int DeleteReceiveMessageInfo(uint receiveMessageID)
		{
			// Removes the entry from memory, then its file, then its .bak. Only the in-memory
			// dictionary and the two files are touched.
			AppTrace.Debug("受信機メッセージ削除開始: receiveMessageID: " + receiveMessageID,
				"[DB] [ReceiveMessageInfo]");
			// Memory is cleared first. If a file deletion then fails and 1 is returned, this
			// process no longer holds the entry, but a later SetValue or GetValue for the id would
			// load it again from whatever file remains.
			if( m_receiveMessageInfo.ContainsKey(receiveMessageID) )
			{
				AppTrace.Debug("受信機メッセージをメモリから破棄: receiveMessageID: " + receiveMessageID,
					"[DB] [ReceiveMessageInfo]");
				m_receiveMessageInfo.Remove(receiveMessageID);
			}

			string path = Path.Combine(ReceiveMessageInfoDir, receiveMessageID + APP_DBFILE_EXT);
			if (File.Exists(path))
			{
				AppTrace.Debug("受信機メッセージをファイルから破棄: receiveMessageID: " + receiveMessageID,
					"[DB] [ReceiveMessageInfo]");
				try
				{
					// Before deleting, full-control rules for Administrators, Users and
					// LocalSystem are added to the file's ACL. An exception from either the ACL
					// change or the delete is logged and returns 1.
					AddFileSecurity(path);

					File.Delete(path);
				}
				catch(Exception e)
				{
					AppTrace.Error("DeleteReceiveMessageInfo: " + e.ToString(), "[DB] [ReceiveMessageInfo]");
					return 1;
				}
			}

			// The backup must go too: Deserialize falls back to path + .bak when the main file is
			// missing, so a leftover backup would bring the message back on the next load.
			string backupPath = path + APP_DBFILE_BAK_EXT;
			if (File.Exists(backupPath))
			{
				AppTrace.Debug("受信機メッセージをバックアップファイルから破棄: receiveMessageID: " + receiveMessageID,
					"[DB] [ReceiveMessageInfo]");
				try
				{
					AddFileSecurity(backupPath);

					File.Delete(backupPath);
				}
				catch(Exception e)
				{
					AppTrace.Error("DeleteReceiveMessageInfo: " + e.ToString(), "[DB] [ReceiveMessageInfo]");
					return 1;
				}
			}

			AppTrace.Debug("受信機メッセージ削除成功: receiveMessageID: " + receiveMessageID,
				"[DB] [ReceiveMessageInfo]");

			return 0;
		}

		/// <summary>
		/// [メソッド] 予約情報削除
		/// </summary>
		public int DeleteReservationInfo(uint reservationID)
		{
			// Same three steps as the message delete: memory entry, main file, backup file. The
			// first failing file step returns 1 and skips the steps after it.
			AppTrace.Debug("Enter DeleteReservationInfo: reservationID = " + reservationID,
				"[DB] [ReservationInfo]");
			if( m_reservationInfo.ContainsKey(reservationID) )
			{
				AppTrace.Debug("予約情報をメモリから破棄: reservationID: " + reservationID,
					"[DB] [ReservationInfo]");
				m_reservationInfo.Remove(reservationID);
			}

			// Uses the same path scheme as SetValue. For example, id 1001 gives
			// ReservationInfo\1001.db and ReservationInfo\1001.db.bak.
			string path = Path.Combine(ReservationInfoDir, reservationID + APP_DBFILE_EXT);
			if (File.Exists(path))
			{
				try
				{
					AddFileSecurity(path);

					File.Delete(path);
				}
				catch(Exception e)
				{
					AppTrace.Error("DeleteReservationInfo: " + e.ToString(), "[DB] [ReservationInfo]");
					return 1;
				}
			}

			string backupPath = path + APP_DBFILE_BAK_EXT;
			// Without this step, a later DeserializeReservationInfo(1001) would read 1001.db.bak
			// and re-create the deleted reservation.
			if (File.Exists(backupPath))
			{
				try
				{
					AddFileSecurity(backupPath);

					File.Delete(backupPath);
				}
				catch(Exception e)
				{
					AppTrace.Error("DeleteReservationInfo: " + e.ToString(), "[DB] [ReservationInfo]");
					return 1;
				}
			}

			AppTrace.Debug("Exit DeleteReservationInfo: reservationID = " + reservationID,
				"[DB] [ReservationInfo]");

			return 0;
		}

		/// <summary>
		/// [メソッド] 録画情報削除
		/// </summary>
		public int DeleteRecordInfo(uint recordID)
		{
			// Deletes one recording's entry. An id that is neither in memory nor on disk is not an
			// error; the method just returns 0.
			AppTrace.Debug("Enter DeleteRecordInfo: recordID = " + recordID,
				"[DB] [RecordInfo]");
			if( m_recordInfo.ContainsKey(recordID) )
			{
				AppTrace.Debug("録画情報をメモリから破棄: recordID: " + recordID,
					"[DB] [RecordInfo]");
				m_recordInfo.Remove(recordID);
			}

			// RecordInfoDir is the same public path other code uses to find these files, so a file
			// removed here is gone for all processes.
			string path = Path.Combine(RecordInfoDir, recordID + APP_DBFILE_EXT);
			if (File.Exists(path))
			{
				try
				{
					AddFileSecurity(path);

					File.Delete(path);
				}
				catch(Exception e)
				{
					AppTrace.Error("DeleteRecordInfo: " + e.ToString(), "[DB] [RecordInfo]");
					return 1;
				}
			}

			string backupPath = path + APP_DBFILE_BAK_EXT;
			// The .bak is removed so that the .bak fallback in Deserialize cannot bring the record
			// back.
			if (File.Exists(backupPath))
			{
				try
				{
					AddFileSecurity(backupPath);

					File.Delete(backupPath);
				}
				catch(Exception e)
				{
					AppTrace.Error("DeleteRecordInfo: " + e.ToString(), "[DB] [RecordInfo]");
					return 1;
				}
			}

			AppTrace.Debug("Exit DeleteRecordInfo: recordID = " + recordID,
				"[DB] [RecordInfo]");

			return 0;
		}

		/// <summary>
		/// [メソッド] DB初期化
		/// </summary>
		public void ResetDBInfo(DBInfo dbinfo)
		{
			// Only RecordInfo, ModelSettingInfo and ViewModelSettingInfo are reset. The
			// ReceiveMessageInfo and ReservationInfo cases change nothing.
			switch (dbinfo)
			{
				case DBInfo.RecordInfo:
					// Clears memory, deletes the whole RecordInfo folder recursively including
					// every .bak, then recreates it with the widened ACL. Directory.Delete throws
					// when the folder is missing or a file is in use, and that exception is not
					// caught here, so it reaches the caller.
					m_recordInfo.Clear();
					Directory.Delete(RecordInfoDir, true);
					CreateDirectory(RecordInfoDir);
					break;

				case DBInfo.ReceiveMessageInfo:
					break;

				case DBInfo.ReservationInfo:
					break;

				case DBInfo.ModelSettingInfo:
					// Resets to destination defaults and saves at once. The old settings file
					// becomes the .bak, but a normal load prefers the new main file, so the reset
					// takes effect.
					m_mSettingInfo.ResetDB(CompanyName);
					Serialize(Path.Combine(m_rootPathName, MODEL_SETTING_FILE), m_mSettingInfo);
					break;

				case DBInfo.ViewModelSettingInfo:
					// Same reset-and-save for the view-model settings, using the same destination
					// from CompanyName.
					m_vMSettingInfo.ResetDB(CompanyName);
					Serialize(Path.Combine(m_rootPathName, VIEWMODEL_SETTING_FILE), m_vMSettingInfo);
					break;

				default:
					break;
			}

			return;
		}

		/// <summary>
		/// [メソッド] ディレクトリ用のSecurityを付加する
		/// </summary>
		public static bool CreateDirectory(string directoryName)
		{
			// Returns false instead of throwing, so that callers such as Initialize can decide
			// what a failed folder means. Directory.CreateDirectory does not fail when the folder
			// already exists, so calling this on one just adds the access rules again.
			bool result = true;

			try
			{
				Directory.CreateDirectory(directoryName);
				AddDirectorySecurity(directoryName);
			}
			catch (Exception e)
			{
				AppTrace.Error(e.ToString(), "[DB] [CreateDirectory]");
				result = false;
			}
			return result;
		}

		/// <summary>
		/// [メソッド] ディレクトリSecurity情報を付加する
		/// </summary>
		public static void AddDirectorySecurity(string directoryName)
		{
			// Adds allow-full-control rules for three well-known SIDs: Administrators, Users and
			// LocalSystem. Using SIDs rather than account names keeps this working on any Windows
			// display language.
			System.Security.AccessControl.DirectorySecurity Security = Directory.GetAccessControl( directoryName );

			// 受信機メッセージ保存ディレクトリは復番を行わないのでAdministratorにもFullAccess権限を付与する
			Security.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.BuiltinAdministratorsSid, null), System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit, System.Security.AccessControl.PropagationFlags.None, System.Security.AccessControl.AccessControlType.Allow));
			// ContainerInherit | ObjectInherit with PropagationFlags.None applies each rule to
			// this folder and to the subfolders and files below it, so files that Serialize
			// creates later inherit these rights.
			Security.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.BuiltinUsersSid, null), System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit, System.Security.AccessControl.PropagationFlags.None, System.Security.AccessControl.AccessControlType.Allow));
			Security.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.LocalSystemSid, null), System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit, System.Security.AccessControl.PropagationFlags.None, System.Security.AccessControl.AccessControlType.Allow));

			// Nothing changes on disk until the modified descriptor is written back here. If the
			// caller may not change the folder's ACL this throws, and CreateDirectory catches it
			// and returns false.
			Directory.SetAccessControl( directoryName, Security );
		}

		/// <summary>
        /// [メソッド] ファイル用のSecurityを付加する。
		/// </summary>
		public static void AddFileSecurity(string fileName)
		{
			// File rules carry no inheritance flags because a file has no children. Exceptions
			// propagate to the caller; Serialize and the Delete methods call this inside their own
			// try blocks.
			System.Security.AccessControl.FileSecurity Security = File.GetAccessControl( fileName );

			// 受信機メッセージ保存ディレクトリは復番を行わないのでAdministratorにもFullAccess権限を付与する
			Security.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.BuiltinAdministratorsSid, null), System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
			Security.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.BuiltinUsersSid, null), System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
			Security.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.LocalSystemSid, null), System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));

			File.SetAccessControl( fileName, Security );
		}

		/// <summary>
		/// [メソッド] サマリのデータを共有フォルダのパスを返す
		/// </summary>
		public static string GetCommonDataFolder()
		{
			// The path is built as CommonApplicationData, then COMPANY_NAME, then APPLI_NAME.
			// Nothing is created here; Initialize creates the folder.
			string commonDataFolderPath = "";

			try
			{
				commonDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData); // Example : C:\ProgramData

				commonDataFolderPath = Path.Combine(commonDataFolderPath, COMPANY_NAME);
				commonDataFolderPath = Path.Combine(commonDataFolderPath, APPLI_NAME);
			}
			catch (ArgumentException argumentException)
			{
				AppTrace.Error(argumentException.ToString(), "[DB] [GetCommonDataFolder]");
				// null signals failure. Callers that combine paths with the result must not use it
				// when it is null.
				return null;
			}
			return commonDataFolderPath;
		}

        /// <summary>
        /// 固定ドライブ名を取得する。
        /// FAT32ドライブと仮想ディスクドライブを除く。
        /// </summary>
        /// <param name="containsRemovable">取り外し可能なドライブを含める場合はtrue</param>
        /// <returns>ドライブレター（D等）</returns>
        public static string[] GetFixedDrives(bool containsRemovable)
        {
            // The three exclusion lists are gathered first, each by WMI. A failed query in
            // GetRemovableDrive or GetVirtualDiskDrive gives an empty list, so nothing is excluded
            // for that reason; GetFAT32Drive has no catch, so its exception leaves this method.
            List<string> drives = new List<string>();
            /* 取り外し可能なドライブ(USB HDD等) */
            string[] removableDrives = GetRemovableDrive();
            /* 仮想ディスクドライブ */
            string[] virtualDiskDrives = GetVirtualDiskDrive();
            /* FAT32 ファイルのドライブ */
            string[] fat32Drives = GetFAT32Drive();

            // 論理ドライブ文字列の配列を取得する
            string[] logicalDrive = Directory.GetLogicalDrives();
            // Directory.GetLogicalDrives returns an array, possibly empty. With no drives the loop
            // does not run and an empty array is returned.
            if (logicalDrive != null)
            {
                for (int index = 0; index < logicalDrive.Length; index++)
                {
                    // GetDriveType takes a root path such as "C:\" in the form GetLogicalDrives
                    // returns. Its int result is cast to System.IO.DriveType, whose numeric values
                    // match the Win32 drive type codes.
                    DriveType type = (DriveType)GetDriveType(logicalDrive[index]);
                    // Only the letter is kept, e.g. "D:\" becomes "D". That is the same form the
                    // three exclusion lists use, so Contains compares like with like.
                    string driveName = logicalDrive[index][0].ToString();

                    // ドライブ名がドライブタイプ種別Fixed以外は除外して返す
                    // ※NASなどで無事なデータがあるかもしれないのでドライブ容量0を除外しない
                    if (type == DriveType.Fixed
                        && !fat32Drives.Contains<string>(driveName)
                        && !virtualDiskDrives.Contains<string>(driveName))
                    {
                        // 取り外し可能ドライブの場合は非表示
                        if (containsRemovable || !removableDrives.Contains(driveName))
                        {
                            // Example: with C and D both fixed, D on a USB disk, and
                            // containsRemovable false, only "C" is added; with containsRemovable
                            // true, both are added. A FAT32 or virtual-disk drive is left out
                            // either way.
                            drives.Add(driveName);
                        }
                    }
                }
            }

            // 結果はドライブレター（Cとか）の配列
            drives.Sort();
            // The list is sorted by ordinal letter order before it is returned, so "C" comes
            // before "D" whatever order the drives were enumerated in.
            return drives.ToArray();
        }

		/// <summary>
		/// [メソッド] SDKデータベース開封中か否かの情報保持するミューテックスを取得する
		/// </summary>
		public static bool EnterSdkDatabaseOpenMutex(out Mutex mutex)
		{
			// Waits up to 30000 ms, the same span as the backup and edit waits, and returns
			// EntNamedMutex's result. On success the caller holds the mutex and must hand it back
			// through ReleaseSdkDatabaseOpenMutex.
			return MutexHelper.EntNamedMutex(out mutex, SDK_DATABASE_OPEN_MUTEX_NAME, 30000);
		}

		/// <summary>
		/// [メソッド] ミューテックスを解放する
		/// </summary>
		public static void ReleaseSdkDatabaseOpenMutex(ref Mutex mutex)
		{
			// Passes the mutex by ref to the shared helper, which releases it.
			MutexHelper.ExtNamedMutex(ref mutex);
		}

		/// <summary>
		/// [メソッド] バックアップミューテックスを取得する
		/// </summary>
		public static bool EnterBackupMutex(out Mutex mutex)
		{
			// Waits up to BACKUP_MUTEX_WAIT_TIME (30000 ms). The "Global\" prefix makes the name
			// shared across all sessions on the machine, so backups in any process exclude one
			// another.
			return MutexHelper.EntNamedMutex(out mutex, BACKUP_MUTEX_NAME, BACKUP_MUTEX_WAIT_TIME);
		}

		/// <summary>
		/// [メソッド] バックアップミューテックスを解放する
		/// </summary>
		public static void ReleaseBackupMutex(ref Mutex mutex)
		{
			// Gives back the backup mutex obtained through EnterBackupMutex.
			MutexHelper.ExtNamedMutex(ref mutex);
		}

		#endregion

		#region プライベートメソッド

		/// <summary>
		/// [メソッド] 初期化
		/// </summary>
		private int Initialize()
		{
			// A failure while building the root path or creating the root folder returns 1 at
			// once; CreateDirectory's own false result for the root is not checked.
			try
			{
                m_rootPathName = GetCommonDataFolder();
                CreateDirectory(m_rootPathName);
            }
			catch( Exception e )
			{
				AppTrace.Error("Initialize: " + e.ToString(), "[DB] [Setting]");
				return 1;
			}

			// Each subfolder is created only when missing. The first failure returns 1 and stops
			// the rest, so the folders after it may not exist.
			string path = Path.Combine(m_rootPathName, RECEIVE_MESSEGE_DIR);
			if( !Directory.Exists(path) )
			{
				if( !CreateDirectory(path) )
				{
					AppTrace.Error("Initialize: CreateDirectory Failed:" + path, "[DB] [ReceiveMessageInfo]");
					return 1;
				}
			}
			path = Path.Combine(m_rootPathName, RESERVATION_INFO_DIR);
			if( !Directory.Exists(path) )
			{
				if( !CreateDirectory(path) )
				{
					AppTrace.Error("Initialize: CreateDirectory Failed:" + path, "[DB] [ReservationInfo]");
					return 1;
				}
			}
			path = Path.Combine(m_rootPathName, RECORD_INFO_DIR);
			if( !Directory.Exists(path) )
			{
				if( !CreateDirectory(path) )
				{
					AppTrace.Error("Initialize: CreateDirectory Failed:" + path, "[DB] [RecordInfo]");
					return 1;
				}
			}

			// 0 means the root path is set and all three record folders exist or were created.
			return 0;
		}

		/// <summary>
		/// [メソッド] シリアライズ
		/// </summary>
		private int Serialize(string pathName, object obj)
		{
			// Trace lines are written only for the view-model file, matched by a substring test
			// anywhere in the path.
			if( pathName.Contains(VIEWMODEL_SETTING_FILE) )
			{
				AppTrace.Debug("DBSearch Enter Serialize : pathName = " + pathName + " , CompanyName = " + CompanyName,
					"[DB] [Setting]");
			}

			// Rotation step: the old .bak is deleted, then the current file is renamed to .bak. If
			// this fails, the error is only logged and the write below still goes ahead.
			if (File.Exists(pathName))
			{
				try
				{
					// 既存ファイルはバックアップとしてリネームする
					string path = pathName + APP_DBFILE_BAK_EXT;
					// File.Delete does nothing when the .bak is absent, so the first save needs no
					// check. File.Move throws when its target exists, which is why the delete
					// comes first.
					File.Delete(path);
					File.Move(pathName, path);
					// The renamed file keeps its ACL; adding the rules again lets Users and
					// Administrators replace or delete this backup later.
					AddFileSecurity(path);
				}
				catch(Exception e)
				{
					AppTrace.Error("Serialize: " + e.ToString(), "[DB] [Setting]");
				}
			}

			// A formatter with no binder: writing puts no limit on types, and only reading is
			// restricted.
			BinaryFormatter formatter = new BinaryFormatter();
			// FileMode.Create makes a new file or truncates an existing one. After a successful
			// rename the file is new and inherits the folder's ACL. An exception from this
			// constructor is outside the inner try and leaves the method.
			using (FileStream fileStream = new FileStream(pathName, FileMode.Create, FileAccess.Write))
			{
				// Only errors during writing are caught here and turned into return 1.
				try
				{
                    // シリアライズ
                    formatter.Serialize(fileStream, obj);

					if( pathName.Contains(VIEWMODEL_SETTING_FILE) )
					{
						AppTrace.Debug("DBSearch Serialize : FileStream.Length = " + fileStream.Length,
							"[DB] [Setting]");
					}
				}
				catch(Exception e)
				{
					AppTrace.Error("Serialize: " + e.ToString(), "[DB] [Setting]");
					// On a write error the partly written file stays in place. Reading it then
					// fails, and Deserialize falls back to the .bak made above.
					return 1;
				}
			}

			if( pathName.Contains(VIEWMODEL_SETTING_FILE) )
			{
				AppTrace.Debug("DBSearch Exit Serialize",
					"[DB] [Setting]");
			}

			return 0;
		}

		/// <summary>
		/// [メソッド] デシリアライズ
		/// </summary>
		private object Deserialize(string pathName)
		{
			// Trace lines, as in Serialize, appear only for the view-model file.
			if( pathName.Contains(VIEWMODEL_SETTING_FILE) )
			{
				AppTrace.Debug("DBSearch Enter Deserialize : pathName = " + pathName + " , CompanyName = " + CompanyName,
					"[DB] [Setting]");
			}

            object obj = null;

			// The context's additional field carries the current Company value, so stored types
			// can read it in their deserialization callbacks.
			StreamingContext context = new StreamingContext(StreamingContextStates.All, CompanyName);
			BinaryFormatter formatter = new BinaryFormatter(null, context);
			// StoredTypeBinder throws for any type outside the allowed set. That exception is
			// caught below like any read error, so such a file counts as unreadable and the .bak
			// is tried.
			formatter.Binder = new StoredTypeBinder();

			// A missing file leaves obj null without any exception, which leads straight to the
			// .bak fallback.
			if (File.Exists(pathName))
			{
				using (FileStream fileStream = new FileStream(pathName, FileMode.Open, FileAccess.Read))
				{
					try
					{
						if( pathName.Contains(VIEWMODEL_SETTING_FILE) )
						{
							AppTrace.Debug("DBSearch Deserialize : FileStream.Length = " + fileStream.Length,
								"[DB] [Setting]");
						}

						obj = formatter.Deserialize(fileStream);
					}
					catch(Exception e)
					{
						// Read errors are traced at Debug level, not Error, and leave obj null.
						AppTrace.Debug(e.ToString(), "[DB] [Setting]");
					}
				}
			}

			//bakからの読み込み
			if (obj == null && !pathName.EndsWith(APP_DBFILE_BAK_EXT))
			{
				// The fallback recursion goes one level only, because the .bak path ends with
				// APP_DBFILE_BAK_EXT. Example: if VMSettingInfo.db is missing,
				// VMSettingInfo.db.bak is read; if both are missing the result is null, and the
				// callers keep their current in-memory object.
				AppTrace.Debug("Deserialize: バックアップファイルでデシリアライズ" + pathName, "[DB] [Setting]");
				obj = Deserialize(pathName + APP_DBFILE_BAK_EXT);
			}

			if( pathName.Contains(VIEWMODEL_SETTING_FILE) )
			{
				AppTrace.Debug("DBSearch Exit Deserialize",
					"[DB] [Setting]");
			}

			// Callers cast the result with 'as', so an object of an unexpected type is handled the
			// same as null.
			return obj;
		}

		/// <summary>
		/// The DB files lie in a folder every user may write to, so a file is read back only into
		/// the types this store writes: the program's own, primitives, enums, strings, times,
		/// window points and sizes, lists, dictionaries and the comparers they carry. Any other
		/// type fails the read, as a damaged file does.
		/// </summary>
		private sealed class StoredTypeBinder : SerializationBinder
		{
			/// <summary>
			/// Non-generic types allowed besides primitives, enums and the program's own
			/// assemblies. The generic entries are open definitions, matched after IsStored reduces
			/// a closed type to its definition.
			/// </summary>
			private static readonly HashSet<Type> s_storedTypes = new HashSet<Type>
			{
				typeof(object), typeof(string), typeof(decimal), typeof(DateTime), typeof(TimeSpan), typeof(Guid),
				typeof(Point), typeof(Size), typeof(List<>), typeof(Dictionary<,>), typeof(KeyValuePair<,>),
			};

			public override Type BindToType(string assemblyName, string typeName)
			{
				// Type.GetType resolves the name recorded in the stream. A name that cannot be
				// loaded gives null and is rejected the same way as a disallowed type.
				Type type = Type.GetType(typeName + ", " + assemblyName);
				if (type == null || !IsStored(type))
				{
					// The exception stops Deserialize on this file, and the caller sees it as an
					// unreadable file.
					throw new SerializationException("Not a stored type: " + typeName + ", " + assemblyName);
				}
				return type;
			}

			private static bool IsStored(Type type)
			{
				// An array is allowed exactly when its element type is, e.g. byte[] or Point[].
				// The recursion also handles jagged arrays such as int[][].
				if (type.IsArray)
				{
					return IsStored(type.GetElementType());
				}
				if (type.IsGenericType)
				{
					// Every type argument must be allowed. For example, Dictionary<uint, DateTime>
					// passes because uint is primitive and DateTime is listed, while a list of an
					// unlisted type from another library fails.
					Type[] arguments = type.GetGenericArguments();
					if (!arguments.All(IsStored))
					{
						return false;
					}
					// A dictionary's key comparer (EqualityComparer<TKey>.Default's type)
					if (type.Assembly == typeof(object).Assembly && type.Namespace == "System.Collections.Generic"
						&& typeof(IEqualityComparer<>).MakeGenericType(arguments[0]).IsAssignableFrom(type))
					{
						// A dictionary stores its comparer. For keys such as string or uint that
						// comparer is a generic class in the core library's
						// System.Collections.Generic namespace implementing IEqualityComparer of
						// the key type, so such a type is let through once its arguments have
						// passed.
						return true;
					}
					// Otherwise the open definition is compared, e.g. List<string> becomes List<>,
					// which is in s_storedTypes, and Dictionary<string, object> becomes
					// Dictionary<,>.
					type = type.GetGenericTypeDefinition();
				}
				// IsPrimitive covers bool, char, the integer types, float, double and the
				// pointer-sized integers. The last test admits any type from an assembly whose
				// simple name starts with the program's own prefix, compared case-sensitively.
				return type.IsPrimitive || type.IsEnum || s_storedTypes.Contains(type)
					|| type.Assembly.GetName().Name.StartsWith("Ixtevik", StringComparison.Ordinal);
			}
		}

        /// <summary>
        /// [メソッド] ビューモデル設定情報デシリアライズ
        /// </summary>
        private void DeserializeVMSettingInfo()
        {
			// Traces entry and exit around the load, so the time spent reading the view-model file
			// can be seen in the log.
			AppTrace.Debug("DBSearch Enter DeserializeVMSettingInfo",
				"[DB] [Setting]");

			try
            {
                // The whole object is replaced only when the file or its .bak was read as a
                // ViewModelSettingInfo. Otherwise the previous in-memory settings, or the
                // constructor's defaults, are kept.
                ViewModelSettingInfo viewModelPattern = Deserialize(Path.Combine(m_rootPathName, VIEWMODEL_SETTING_FILE)) as ViewModelSettingInfo;
                if (viewModelPattern != null)
                {
                    m_vMSettingInfo = viewModelPattern;
                }
            }
            catch (Exception e)
            {
                AppTrace.Error("Deserialize: " + e.ToString(), "[DB] [VMSettingInfo]");
            }

			AppTrace.Debug("DBSearch Exit DeserializeVMSettingInfo",
				"[DB] [Setting]");
		}

        /// <summary>
        /// [メソッド] モデル設定情報デシリアライズ
        /// </summary>
        private void DeserializeMSettingInfo()
        {
            try
            {
                // Same replace-only-on-success rule for the model settings, so a damaged file
                // never blanks values already in memory.
                ModelSettingInfo modelPattern = Deserialize(Path.Combine(m_rootPathName, MODEL_SETTING_FILE)) as ModelSettingInfo;
                if (modelPattern != null)
                {
					// The trace message is empty; only the tag marks that a load succeeded.
					AppTrace.Debug("", "[DB] [MSettingInfo]");
                    m_mSettingInfo = modelPattern;
                }
            }
            catch (Exception e)
            {
                AppTrace.Error("Deserialize: " + e.ToString(), "[DB] [MSettingInfo]");
            }
        }

        /// <summary>
        /// [メソッド] 受信機メッセージ情報デシリアライズ
        /// </summary>
        private void DeserializeReceiveMessageInfo()
        {
            // Full-folder scan, run only from Deserialize() at construction. It adds or replaces
            // entries but never removes in-memory entries whose file has gone.
            string[] fpathList = null;
            try
            {
                // The "*db" pattern matches names ending in db, such as "12.db". A backup such as
                // "12.db.bak" does not end in db and is not listed; it is read only through the
                // fallback inside Deserialize.
                fpathList = Directory.GetFiles(Path.Combine(m_rootPathName, RECEIVE_MESSEGE_DIR), APP_DBFILE_EXT_PATTERN, SearchOption.TopDirectoryOnly);
                foreach (string fpath in fpathList)
                {
                    try
                    {
                        string fname = Path.GetFileNameWithoutExtension(fpath);
                        uint receiveMessageID = uint.MaxValue;
                        // Names that are not a valid uint, such as "abc.db" or "4294967296.db",
                        // are skipped. The uint.MaxValue start value is overwritten by TryParse
                        // either way.
                        if (uint.TryParse(fname, out receiveMessageID))
                        {
                            ReceiveMessageInfo receiveMessagePattern = Deserialize(fpath) as ReceiveMessageInfo;
                            if (receiveMessagePattern != null)
                            {
                                // The indexer assignment replaces an existing key instead of
                                // throwing, so a scan over an already-filled dictionary is safe.
                                m_receiveMessageInfo[receiveMessageID] = receiveMessagePattern;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // One failing file is logged and the scan continues with the next one.
                        AppTrace.Error("Deserialize: " + e.ToString(), "[DB] [ReceiveMessageInfo]");
                    }
                }
            }
            catch (Exception e)
            {
                // A missing or unreadable folder ends the scan here, and the store keeps whatever
                // it held before.
                AppTrace.Error("Deserialize: " + e.ToString(), "[DB] [ReceiveMessageInfo]");
            }
        }

		/// <summary>
		/// [メソッド] 受信機メッセージ情報デシリアライズ
		/// </summary>
		private void DeserializeReceiveMessageInfo(uint id)
		{
			try
			{
				// Reads only <id>.db, or its .bak. When neither can be read, any existing entry
				// for the id is left unchanged.
				string path = Path.Combine(m_rootPathName, RECEIVE_MESSEGE_DIR);
				path = Path.Combine(path, id + APP_DBFILE_EXT);

				ReceiveMessageInfo receiveMessagePattern = Deserialize(path) as ReceiveMessageInfo;
				if (receiveMessagePattern != null)
				{
					m_receiveMessageInfo[id] = receiveMessagePattern;
				}
			}
			catch (Exception e)
			{
				AppTrace.Error("Deserialize: " + e.ToString(), "[DB] [ReceiveMessageInfo]");
			}
			return;
		}

		/// <summary>
		/// [メソッド] 予約情報デシリアライズ
		/// </summary>
		private void DeserializeReservationInfo()
		{
			// Full scan of the reservation folder at construction, using the same "*db" filter and
			// uint file names as the message scan.
			string[] fpathList = null;
			try
			{
				fpathList = Directory.GetFiles(Path.Combine(m_rootPathName, RESERVATION_INFO_DIR), APP_DBFILE_EXT_PATTERN, SearchOption.TopDirectoryOnly);
				foreach (string fpath in fpathList)
				{
					try
					{
						string fname = Path.GetFileNameWithoutExtension(fpath);
						uint reservationID = uint.MaxValue;
						if (uint.TryParse(fname, out reservationID))
						{
							ReservationInfo reservationPattern = Deserialize(fpath) as ReservationInfo;
							if (reservationPattern != null)
							{
								// Keyed by the number in the file name, e.g. "305.db" becomes key
								// 305; what is inside the file does not affect the key.
								m_reservationInfo[reservationID] = reservationPattern;
							}
						}
					}
					catch (Exception e)
					{
						AppTrace.Error("Deserialize: " + e.ToString(), "[DB] [ReservationInfo]");
					}
				}
			}
			catch (Exception e)
			{
				AppTrace.Error("Deserialize: " + e.ToString(), "[DB] [ReservationInfo]");
			}
		}

		/// <summary>
		/// [メソッド] 予約情報デシリアライズ
		/// </summary>
		private void DeserializeReservationInfo(uint id)
		{
			try
			{
				// Single-file load used by SetValue and GetValue. For example, id 305 reads
				// ReservationInfo\305.db and falls back to 305.db.bak.
				string path = Path.Combine(m_rootPathName, RESERVATION_INFO_DIR);
				path = Path.Combine(path, id + APP_DBFILE_EXT);

				ReservationInfo reservationPattern = Deserialize(path) as ReservationInfo;
				if (reservationPattern != null)
				{
					m_reservationInfo[id] = reservationPattern;
				}
			}
			catch (Exception e)
			{
				AppTrace.Error("Deserialize: " + e.ToString(), "[DB] [ReservationInfo]");
			}
			return;
		}

		/// <summary>
		/// [メソッド] 録画情報デシリアライズ
		/// </summary>
		private void DeserializeRecordInfo()
		{
			// Full scan of the recording folder at construction; later reads go through the
			// single-id loader below.
			string[] fpathList = null;
			try
			{
				fpathList = Directory.GetFiles(Path.Combine(m_rootPathName, RECORD_INFO_DIR), APP_DBFILE_EXT_PATTERN, SearchOption.TopDirectoryOnly);
				foreach (string fpath in fpathList)
				{
					try
					{
						string fname = Path.GetFileNameWithoutExtension(fpath);
						uint recordID = uint.MaxValue;
						if (uint.TryParse(fname, out recordID))
						{
							RecordInfo recordPattern = Deserialize(fpath) as RecordInfo;
							if (recordPattern != null)
							{
								// A file that reads as null or as another type is skipped, so an
								// entry already in memory under that id is kept.
								m_recordInfo[recordID] = recordPattern;
							}
						}
					}
					catch (Exception e)
					{
						AppTrace.Error("Deserialize: " + e.ToString(), "[DB] [RecordInfo]");
					}
				}
			}
			catch (Exception e)
			{
				AppTrace.Error("Deserialize: " + e.ToString(), "[DB] [RecordInfo]");
			}
		}


		/// <summary>
		/// [メソッド] 録画情報デシリアライズ
		/// </summary>
		private void DeserializeRecordInfo(uint id)
		{
			try
			{
				// Builds RecordInfo\<id>.db from the root; the result matches RecordInfoDir
				// combined with the same name.
				string path = Path.Combine(m_rootPathName, RECORD_INFO_DIR);
				path = Path.Combine(path, id + APP_DBFILE_EXT);

				RecordInfo recordPattern = Deserialize(path) as RecordInfo;
				if (recordPattern != null)
				{
					m_recordInfo[id] = recordPattern;
				}
			}
			catch (Exception e)
			{
				AppTrace.Error("Deserialize: " + e.ToString(), "[DB] [RecordInfo]");
			}
			return;
		}

		/// <summary>
		/// [メソッド] ミューテックスを取得してデシリアライズを行う
		/// </summary>
		private void Deserialize(Action method, string name)
		{
			// Runs a loader while holding the named mutex. The loader runs only if EntNamedMutex
			// reports success, and the release in the finally runs either way.
			Mutex getConfigMutex = null;
			try
			{
				if (MutexHelper.EntNamedMutex(out getConfigMutex, name, Timeout.Infinite))
				{
					method.Invoke();
				}
			}
			catch (Exception e)
			{
				AppTrace.Error("[EXCEPTION] Deserialize: " + e.ToString(), "[DB] [RecordInfo]");
			}
			finally
			{
				MutexHelper.ExtNamedMutex(ref getConfigMutex);
			}
		}

		/// <summary>
		/// [メソッド] デシリアライズ
		/// </summary>
		private int Deserialize()
		{
			// Each store has its own mutex, so loading one store does not block processes that are
			// writing another.
			Deserialize(DeserializeVMSettingInfo, VM_SETTING_MUTEX_NAME);
			Deserialize(DeserializeMSettingInfo, M_SETTING_MUTEX_NAME);
			//  受信機メッセージはプロセス起動時のみデシリアライズ
			Deserialize(DeserializeReceiveMessageInfo, RECEIVE_MESSAGE_MUTEX_NAME);
			//  予約情報は予約完了通知アプリケーションでの利用を念頭に予約状況に関係なくデシリアライズが必要
			Deserialize(DeserializeReservationInfo, RESERVATION_INFO_MUTEX_NAME);
			//  録画情報はプロセス起動時のみデシリアライズ
			Deserialize(DeserializeRecordInfo, RECORD_INFO_MUTEX_NAME);

			// Always 0; errors from the loaders appear only in the trace.
			return 0;
		}

        /// <summary>
        /// [メソッド] 取り外し可能なドライブ一覧を取得
        /// </summary>
        /// <returns>取り外し可能なドライブ名リスト([C], [D], [E])</returns>
        /// <remarks> 参考URL: http://msdn.microsoft.com/ja-jp/library/windows/desktop/aa394608.aspx </remarks>
        private static string[] GetRemovableDrive()
        {
            // Two WMI passes: first, collect partitions whose physical disk has InterfaceType USB,
            // 1394 or none; then map those partitions to drive letters. Any WMI failure is logged,
            // and whatever letters were found before it are returned.
            List<string> list = new List<string>();

            try
            {
                // Holds partition DeviceID strings from the first pass. They are the join key for
                // the second pass.
                List<string> removable = new List<string>();

                // Win32_DiskDriveToDiskPartition クラスから結合しているDrive一覧を列挙
                {
                    // Win32_DiskDiveToDiskPartition(結合定義)
                    System.Management.ManagementClass driveClass = new System.Management.ManagementClass("Win32_DiskDriveToDiskPartition");
                    System.Management.ManagementObjectCollection drives = driveClass.GetInstances();
                    foreach (System.Management.ManagementObject deviceToPartition in drives)
                    {
                        // Win32_DiskDrive(DriveId)
                        System.Management.ManagementObject driveid = new System.Management.ManagementObject((string)deviceToPartition["Antecedent"]);
                        // Antecedent holds a WMI object path to the Win32_DiskDrive. Binding a
                        // ManagementObject to that path and reading a property loads the instance.
                        string driveInterface = (string)driveid["InterfaceType"];
                        // A disk that reports no interface type is treated as removable too.
                        if (driveInterface == "USB" || driveInterface == "1394" || driveInterface == null)
                        {
                            // Interfaceが対象なら Win32_DiskPartition(Partition) を追加
                            System.Management.ManagementObject partition = new System.Management.ManagementObject((string)deviceToPartition["Dependent"]);
                            // Partition DeviceID looks like "Disk #1, Partition #0", the same form
                            // that Win32_LogicalDiskToPartition refers to.
                            string path = (string)partition["DeviceID"];
                            removable.Add(path);
                        }
                    }
                }

                // Win32_LogicalDiskToPartition クラスから結合しているDrive一覧を列挙
                {
                    // Win32_LogicalDiskToPartition(結合定義)
                    System.Management.ManagementClass driveClass = new System.Management.ManagementClass("Win32_LogicalDiskToPartition");
                    System.Management.ManagementObjectCollection drives = driveClass.GetInstances();
                    foreach (System.Management.ManagementObject deviceToPartition in drives)
                    {
                        // Win32_DiskPartition(Partition)
                        System.Management.ManagementObject partition = new System.Management.ManagementObject((string)deviceToPartition["Antecedent"]);
                        string id = (string)partition["DeviceID"];
                        // Only partitions collected in the first pass continue. Dependent then
                        // points to a Win32_LogicalDisk, whose DeviceID looks like "E:".
                        if (removable.Contains(id))
                        {
                            // 取り外し可能パーティションであれば Win32 ドライブレターを追加
                            System.Management.ManagementObject logicalDrive = new System.Management.ManagementObject((string)deviceToPartition["Dependent"]);
                            string deviceID = (string)logicalDrive["DeviceID"];

                            if (!string.IsNullOrEmpty(deviceID))
                            {
                                // "E:" is reduced to "E", matching the letter form GetFixedDrives
                                // compares against.
                                list.Add(deviceID[0].ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AppTrace.Error("GetRemovableDrive: " + e.ToString(), "[DB][Drive]");
            }

            return list.ToArray();
        }

        /// <summary>
        /// [メソッド] 仮想ディスクドライブ一覧を取得
        /// </summary>
        /// <returns>仮想ディスクのドライブ名リスト([F])</returns>
        private static string[] GetVirtualDiskDrive()
        {
            // Also two WMI passes: first, collect disk indexes whose Model mentions a virtual
            // disk; then find logical drives on partitions of those disks.
            List<string> list = new List<string>();

            try
            {
                List<uint> indexes = new List<uint>();

                // Win32_DiskDrive クラスから Model で仮想ディスクを絞る
                {
                    // Win32_DiskDrive(DriveId)
                    System.Management.ManagementClass driveClass = new System.Management.ManagementClass("Win32_DiskDrive");
                    System.Management.ManagementObjectCollection drives = driveClass.GetInstances();
                    foreach (System.Management.ManagementObject driveid in drives)
                    {
                        // Model is compared in lower case, so "Virtual Disk" and "VIRTUAL DISK"
                        // both match the test below.
                        string model = (string)driveid["Model"];
                        if (model.ToLower().Contains("virtual disk"))
                        {
                            // 間接参照に使う内部Indexを保持しておく
                            indexes.Add((uint)driveid["Index"]);
                        }
                    }
                }

                // Win32_LogicalDiskToPartition クラスから結合しているDrive一覧を列挙
                {
                    // Win32_LogicalDiskToPartition(結合定義)
                    System.Management.ManagementClass driveClass = new System.Management.ManagementClass("Win32_LogicalDiskToPartition");
                    System.Management.ManagementObjectCollection drives = driveClass.GetInstances();
                    foreach (System.Management.ManagementObject deviceToPartition in drives)
                    {
                        // Win32_DiskPartition(Partition)
                        System.Management.ManagementObject partition = new System.Management.ManagementObject((string)deviceToPartition["Antecedent"]);
                        string id = (string)partition["DeviceID"];
                        // Splitting on ',' turns "Disk #4, Partition #2" into "Disk #4" and "
                        // Partition #2"; only the part containing "disk" is checked against the
                        // indexes.
                        string[] ids = id.Split(',');
                        foreach (string strid in ids)
                        {
                            // "Disk #4, Partition #2" 等が仮想ディスクデバイスのIDか判定する
                            if (strid.ToLower().Contains("disk"))
                            {
                                foreach (uint digit in indexes)
                                {
                                    // The match is a substring test of the index's decimal text,
                                    // e.g. index 4 against "Disk #4".
                                    if (strid.Contains(digit.ToString()))
                                    {
                                        // 仮想ディスクのパーティションであれば Win32 ドライブレターを追加
                                        System.Management.ManagementObject logicalDrive = new System.Management.ManagementObject((string)deviceToPartition["Dependent"]);
                                        string deviceID = (string)logicalDrive["DeviceID"];

                                        if (deviceID != null)
                                        {
                                            // The drive letter alone, e.g. "F" from "F:", is added
                                            // once for each index that matched this partition.
                                            list.Add(deviceID[0].ToString());
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AppTrace.Error("GetVirtualDiskDrive: " + e.ToString(), "[DB][Drive]");
            }

            return list.ToArray();
        }

        /// <summary>
        /// [メソッド] FAT32ファイルシステムのドライブを取得する
        /// </summary>
        public static string[] GetFAT32Drive()
        {
            // No try/catch here, so a WMI failure propagates to the caller, GetFixedDrives
            // included.
            List<string> list = new List<string>();

            // WMIを使用して以下の情報を取得する
            // Win32_LogicalDisk でファイルシステムをキーに対象データを抽出
            {
                System.Management.ManagementClass mc = new System.Management.ManagementClass("Win32_LogicalDisk");
                System.Management.ManagementObjectCollection moc = mc.GetInstances();
                foreach (System.Management.ManagementObject mo in moc)
                {
                    // FileSystem may be null or empty, for example on a drive without media; such
                    // drives are skipped.
                    string fileSystem = (string)mo["FileSystem"];
                    // ファイルシステムが FAT32 の場合
                    if (!string.IsNullOrEmpty(fileSystem) && string.Compare(fileSystem, "FAT32", false) == 0)
                    {
                        // ドライブレター部のみ抽出する
                        string id = (string)mo["DeviceID"];
                        // The comparison above is ordinal-style and case-sensitive against "FAT32"
                        // only, so "FAT" and "exFAT" drives are not listed.
                        if (!string.IsNullOrEmpty(id))
                        {
                            list.Add(id[0].ToString());
                        }
                    }
                }
            }
            // Letters only, e.g. ["G"] for a FAT32 stick mounted as G:.
            return list.ToArray();
        }
        #endregion
	}
}
