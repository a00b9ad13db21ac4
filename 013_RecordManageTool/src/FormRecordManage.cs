/*
 * Runs the recording-data maintenance window for restoring, deleting, moving and clearing
 * recording information. InitializeComponent reads the version from the application config file,
 * and that version decides whether the device-clear controls exist and where the other controls
 * sit. Load fills the move source and destination lists through a short-lived RecordManager.
 * Restore goes through the installed service or a local RecordDataRestorer, shows a result and
 * exits the application. A move keeps its RecordManager in m_RecordManager for its whole run, and
 * that field is the busy flag read by the click handlers, UpdateButtons and FormClosing.
 */
using Ixtevik.DigitalTV;
using Ixtevik.DTV_X.Config;
using Ixtevik.DTV_X.DB;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

/// <summary>
/// リカバリーメインフォーム
/// </summary>
public partial class FormRecordManage : System.Windows.Forms.Form
{
	/// <summary>
	/// Closed, disposed and set to null in FormMain_Shown, so a waiting form assigned before the
	/// window appears is closed only once.
	/// </summary>
	public static FormWaiting g_FormWaiting;

	/// <summary>
	/// The constructor fills this with seven fixed pairs. Dictionary.Add throws on a repeated key,
	/// so any new entry needs a distinct key.
	/// </summary>
	public Dictionary<string, string> g_Md5;

	/// <summary>
	/// Composite format with one placeholder. BtnRestoreRec_Click fills it with one of m_MsgError,
	/// m_Code or m_DefaultCode.
	/// </summary>
	public string m_format;

	public string m_MsgInfo;

	/// <summary>
	/// Formatted with the backup time that the restore reports when the result is 1.
	/// </summary>
	public string m_MsgAbNormal;

	public string m_MsgError;

	public string m_Code;

	public string m_DefaultCode;

	/// <summary>
	/// Service name used by IsServiceInstalled, IsServiceStarted and IsConfiguredService.
	/// </summary>
	public string m_ServiceName;

	/// <summary>
	/// Name of the service that ResetPreview sends its custom command to.
	/// </summary>
	public string m_strSetPreviewState;

	/// <summary>
	/// Only IsServiceRunning compares against this, as an exact service name.
	/// </summary>
	public static string SVCNAME_PROC = "PxDMSService";

	public static string SVCNAME_STVX = "StationTV_X";

	public static string APPNAME_DBEDITOR = "DBManageTool";

	/// <summary>
	/// Callers append ".exe" before passing it to ProcessUtility.ActivatePreviewProcess.
	/// </summary>
	public static string APPNAME_PREVIEW = "STVLauncher";

	public static string APPNAME_PXDMSCONFIG = "PxDMSConfig";

	public static string SVCNAME_ACM = "PxDMS\\";

	public static string APPARG_RECMANAGE = "/RecordManageTool";

	public static string APPARG_PXDMSCONFIG = "/PxDMSConfig";

	public static string APPNAME_ANALYZER = "STVXAnalyzer";

	public static string APPNAME_WIRELESS = "WirelessTVUnitUpdateTool";

	/// <summary>
	/// Set in FormMain_Shown only when a non-empty legacy device list loads, and left null
	/// otherwise.
	/// </summary>
	private Dictionary<uint, DeviceInfo> deviceList;

	/// <summary>Button Moving Record Information</summary>
	private System.Windows.Forms.Button m_btnMoveRec;

	/// <summary>ComboBox for source path of Moving Record Information</summary>
	private System.Windows.Forms.ComboBox m_cbSrcMoveRecPath;

	/// <summary>ComboBox for destination path of Moving Record Information</summary>
	private System.Windows.Forms.ComboBox m_cbDstMoveRecPath;

	/// <summary>Label for text of ComboBox for source path of Moving Record Information</summary>
	private System.Windows.Forms.Label m_lblMovSrc;

	/// <summary>Label for text of ComboBox for destination path of Moving Record Information</summary>
	private System.Windows.Forms.Label m_lblMovDst;

	/// <summary>Label for text of Moving Record Information</summary>
	private System.Windows.Forms.Label m_lblMoveRec;

	/// <summary>Button for deleting bad data table</summary>
	private System.Windows.Forms.Button m_btnClearTable;

	/// <summary>Text for deleting bad data table</summary>
	private System.Windows.Forms.Label m_lblClearTable;

	/// <summary>Text for restoring Record Information</summary>
	private System.Windows.Forms.Label m_lblRestore;

	/// <summary>Button for deleting Record Information</summary>
	private System.Windows.Forms.Button m_btnDeleteRec;

	/// <summary>Button for restoring Record Information</summary>
	private System.Windows.Forms.Button m_btnRestoreRec;

	/// <summary>Text for deleting Record Information</summary>
	private System.Windows.Forms.Label m_lblDeleteRec;

	/// <summary>Progress Bar</summary>
	private System.Windows.Forms.ProgressBar m_pbProgress;

	/// <summary>Text Percentage</summary>
	private System.Windows.Forms.Label m_lblProgress;

	/// <summary>Button End</summary>
	private System.Windows.Forms.Button m_btnEnd;

	/// <summary>
	/// Required designer variable.
	/// </summary>
	private Container components;

	/// <summary>Restore Result</summary>
	private uint m_nRestoreResult;

	/// <summary>
	/// Same value as the literal 8196 in BtnRestoreRec_Click, which selects m_MsgError.
	/// </summary>
	private static int RETURNCODE_DEVICELIST_NG = 8196;

	/// <summary>
	/// Same value as the literal 8198 in BtnRestoreRec_Click, which selects m_Code.
	/// </summary>
	private static int RETURNCODE_DEVICELIST_BROKEN = 8198;

	/// <summary>
	/// Same value as the 8197 stored when a local restore throws. It matches no special branch, so
	/// it is shown with m_DefaultCode.
	/// </summary>
	private static int RETURNCODE_ABNORMAL = 8197;

	/// <summary>
	/// Number of one-second polls in IsSTVXServiceRunning, so the lock wait lasts at most about 120
	/// seconds.
	/// </summary>
	private static int TIMEOUT = 120;

	/// <summary>
	/// Named-pipe path on the local machine, used for the request in IsConfiguredService.
	/// </summary>
	private static string PIPENAME = "\\\\.\\pipe\\STVXServiceCollaborationPipe";

	/// <summary>
	/// Looked up in the application base directory by RetrieveAppName and RetrieveVersionType.
	/// </summary>
	private static string CONFIGFILENAME = "StationTV_X.exe.config";

	/// <summary>
	/// Default returned by RetrieveAppName when the config file holds no ApplicationName setting.
	/// </summary>
	private static string APPALIASNAME = "StationTV X";

	private static string DRVNAME_LEGACY = "PIX-DTV H5x Filter SideA";

	private static string DRVNAME = "PIX-DTV MB86M0x Filter SideA System1";

	private static string CONFIGTOOL_DISPLAYNAME = "Digital MediaServer設定ツール";

	/// <summary>
	/// Non-null while a move runs. Load also holds one briefly for the partition query and clears
	/// it in its finally block.
	/// </summary>
	private RecordManager m_RecordManager;

	/// <summary>
	/// FormRecordManage
	/// </summary>
	public FormRecordManage()
	{
		// Success flag for the try/finally. If anything below throws, the base form is disposed so
		// the half-built controls are released, and the exception still reaches the caller.
		bool isSuccess = false;
		try
		{
			InitializeComponent();
			g_Md5 = new Dictionary<string, string>();
			g_Md5.Add("50313632", "PIX-DT230");
			g_Md5.Add("50313739", "PIX-DT260");
			g_Md5.Add("46313930", "PIX-DT410");
			g_Md5.Add("54313931", "PIX-DT420");
			g_Md5.Add("50313932", "PIX-DT460");
			g_Md5.Add("50313934", "PIX-DT295");
			g_Md5.Add("50313935", "PIX-DT295W");
			// ModifyStrings only assigns fixed values, so FormMain_Load calling it again is
			// harmless.
			ModifyStrings();
			isSuccess = true;
		}
		finally
		{
			if (!isSuccess)
			{
				base.Dispose(true);
			}
		}
	}

	/// <summary>
	/// Retrieve Application Name from config file
	/// </summary>
	public static string RetrieveAppName()
	{
		// The alias is kept when the file is missing, when its root is not "configuration", or
		// when no matching key is found.
		string ret = APPALIASNAME;
		string xmlPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CONFIGFILENAME);
		if (File.Exists(xmlPath))
		{
			XmlDocument doc = new XmlDocument();
			// A null resolver stops XmlDocument from fetching external DTDs or entities while
			// loading.
			doc.XmlResolver = null;
			// Malformed XML makes Load throw. The exception is not caught here and goes to the
			// caller.
			doc.Load(xmlPath);
			if (doc.DocumentElement != null && string.Compare(doc.DocumentElement.Name, "configuration", true) == 0)
			{
				IEnumerator enumerator = doc.DocumentElement.ChildNodes.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						XmlNode node = (XmlNode)enumerator.Current;
						// Element names are compared case-insensitively, so "AppSettings" also
						// matches.
						if (string.Compare(node.Name, "appSettings", true) != 0)
						{
							continue;
						}
						IEnumerator enumerator2 = node.ChildNodes.GetEnumerator();
						try
						{
							while (enumerator2.MoveNext())
							{
								XmlNode node2 = (XmlNode)enumerator2.Current;
								if (node2.Attributes["key"] != null && 0 == string.Compare(node2.Attributes["key"].Value, "ApplicationName", true) && null != node2.Attributes["value"])
								{
									ret = node2.Attributes["value"].Value;
									// The break leaves only the inner loop. A later appSettings
									// section with the same key therefore overwrites the value
									// found earlier.
									break;
								}
							}
						}
						finally
						{
							// These finally blocks dispose the enumerators, as a foreach loop
							// would.
							IDisposable disposable = enumerator2 as IDisposable;
							if (disposable != null)
							{
								disposable.Dispose();
							}
						}
					}
				}
				finally
				{
					IDisposable disposable2 = enumerator as IDisposable;
					if (disposable2 != null)
					{
						disposable2.Dispose();
					}
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Retrieve Version Type from config file
	/// </summary>
	public static AppVersion RetrieveVersionType()
	{
		// Same scan as RetrieveAppName, but for the "Version" key. An empty result maps to
		// AV_Unknown.
		string version = string.Empty;
		string xmlPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CONFIGFILENAME);
		if (File.Exists(xmlPath))
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(xmlPath);
			if (doc.DocumentElement != null && string.Compare(doc.DocumentElement.Name, "configuration", true) == 0)
			{
				IEnumerator enumerator = doc.DocumentElement.ChildNodes.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						XmlNode node = (XmlNode)enumerator.Current;
						if (string.Compare(node.Name, "appSettings", true) != 0)
						{
							continue;
						}
						IEnumerator enumerator2 = node.ChildNodes.GetEnumerator();
						try
						{
							while (enumerator2.MoveNext())
							{
								XmlNode xmlNode = (XmlNode)enumerator2.Current;
								if (xmlNode.Attributes["key"] != null && 0 == string.Compare(xmlNode.Attributes["key"].Value, "Version", true) && null != xmlNode.Attributes["value"])
								{
									version = xmlNode.Attributes["value"].Value;
									break;
								}
							}
						}
						finally
						{
							IDisposable disposable = enumerator2 as IDisposable;
							if (disposable != null)
							{
								disposable.Dispose();
							}
						}
					}
				}
				finally
				{
					IDisposable disposable2 = enumerator as IDisposable;
					if (disposable2 != null)
					{
						disposable2.Dispose();
					}
				}
			}
		}
		if (string.IsNullOrEmpty(version))
		{
			return AppVersion.AV_Unknown;
		}
		string[] splits = version.Split('.');
		if (splits != null && 4 <= splits.Length)
		{
			try
			{
				// A fourth part outside 1..5 hits the default branch and is logged. A non-numeric
				// part makes int.Parse throw, and the catch handles it. Both cases return
				// AV_Unknown.
				switch (int.Parse(splits[3]) - 1)
				{
				default:
					Debug.WriteLine("Invalid AppVersion: " + version);
					break;
				case 0:
					return AppVersion.AV_TV231_BD;
				case 1:
					return AppVersion.AV_TV231_DVR;
				case 2:
					return AppVersion.AV_TV231_5_BD;
				case 3:
					return AppVersion.AV_TV231_5_DVR;
				case 4:
					return AppVersion.AV_TV231_5_Store;
				}
			}
			catch (Exception ex)
			{
				Exception ex2 = ex;
				Debug.WriteLine("ex: " + ex2.ToString());
			}
			return AppVersion.AV_Unknown;
		}
		return AppVersion.AV_Unknown;
	}

	/// <summary>
	/// Get Message by kind of error
	/// </summary>
	/// <param name="errCode">kind of error</param>
	/// <returns>message</returns>
	public static string GetMessageFromErrorCode(ErrorCode errCode)
	{
		// Codes without a case return an empty string.
		string strValue = "";
		switch (errCode)
		{
		case ErrorCode.InvalidDevice:
			strValue = string.Format("録画情報管理ツール を起動できません。キャプチャーボードの接続とドライバーのインストールが正しく行われているか確認してください。");
			break;
		case ErrorCode.SecondDevice:
			strValue = string.Format("2枚以上のキャプチャーボードが接続されているため、録画情報管理ツール を起動できません。");
			break;
		case ErrorCode.ThirdDevice:
			strValue = string.Format("3枚以上のキャプチャーボードが接続されているため、録画情報管理ツール を起動できません。");
			break;
		case ErrorCode.LaunchApp:
			// Each call re-reads the config file through RetrieveAppName to get the displayed
			// name.
			strValue = string.Format("{0} が起動中のため、録画情報管理ツールを起動できません。\n起動するには、{0} を終了してください。", RetrieveAppName());
			break;
		case ErrorCode.LaunchPreview:
			strValue = string.Format("{0}が起動中のため、録画情報管理ツールを起動できません。\n起動するには、{0}を終了してください。", CONFIGTOOL_DISPLAYNAME);
			break;
		case ErrorCode.ACM:
			strValue = string.Format("コンテンツを共有しているため、録画情報管理ツールを起動できません。\n{0}で「コンテンツを共有する」のチェックを外してください。", CONFIGTOOL_DISPLAYNAME);
			break;
		case ErrorCode.WirelessUnitError:
			strValue = string.Format("ワイヤレスTVユニットに接続できないため削除できません。");
			break;
		case ErrorCode.LaunchWirelessTool:
			strValue = string.Format("ワイヤレスTVユニットアップデートツールが起動中のため、録画情報管理ツールを起動できません。\n起動するには、ワイヤレスTVユニットアップデートツールを終了してください。");
			break;
		case ErrorCode.AbnormallyCompletedAfterDeletion:
			strValue = string.Format("ワイヤレスTVユニットとの通信が切断されたため、削除できなかった可能性があります。\nもう一度、[録画情報削除]を実行してください。");
			break;
		case ErrorCode.DeletionFailure:
			strValue = string.Format("エラーが発生したため削除できません。");
			break;
		case ErrorCode.DeleteConfirmation:
			strValue = string.Format("すべての録画情報を削除します。\n録画情報が削除された番組は、録画番組一覧に表示されていても利用できなくなります。\nよろしいですか？");
			break;
		case ErrorCode.Restore_Completed:
			strValue = "成功しました。";
			break;
		case ErrorCode.Restore_Abort_Confirm:
			strValue = "移動を中止しますか？";
			break;
		case ErrorCode.MoveAbort:
			strValue = "中止しました。";
			break;
		case ErrorCode.Move_Same_Source:
			strValue = "移動先と移動元が同じです。";
			break;
		case ErrorCode.Failed:
			strValue = "失敗しました。";
			break;
		case ErrorCode.ClearBadTable:
			strValue = "他のパソコンで利用されたか、システムリカバリー等により録画情報が消失した以下のキャプチャデバイスを初期化します。\n初期化を行ったデバイスで録画された番組は、録画番組一覧に表示されていても利用できなくなります。また、初期化されたデバイスを元に戻すことはできません。\nよろしいですか？";
			break;
		case ErrorCode.LaunchDBEditor:
			strValue = "データベース管理ツールが起動中のため、録画情報管理ツールを起動できません。\n起動するには、データベース管理ツールを終了してください。";
			break;
		case ErrorCode.LaunchPxDMSConfig:
			strValue = string.Format("{0} が起動できませんでした。{0} を起動して「コンテンツを共有する」のチェックを外してください。", CONFIGTOOL_DISPLAYNAME);
			break;
		}
		return strValue;
	}

	/// <summary>
	/// Get the total mutex interval of the capture device filters.
	/// </summary>
	public static unsafe int GetMutexInterval()
	{
		// Sums the native interval for the current driver name and, when legacy capture devices
		// are supported, for the legacy name too. Example: legacy 3 plus current 5 returns 8.
		int value = 0;
		if (AppConfig.SupportLegacyCaptureDevice)
		{
			// StringToHGlobalAuto allocates unmanaged memory for the native call, and FreeHGlobal
			// releases it afterwards.
			IntPtr pLegacyParam = Marshal.StringToHGlobalAuto(DRVNAME_LEGACY);
			value = Module1.GetRecordManageMutexInterval((char*)pLegacyParam.ToPointer());
			Marshal.FreeHGlobal(pLegacyParam);
		}
		IntPtr pParam = Marshal.StringToHGlobalAuto(DRVNAME);
		value = Module1.GetRecordManageMutexInterval((char*)pParam.ToPointer()) + value;
		Marshal.FreeHGlobal(pParam);
		return value;
	}

	/// <summary>
	/// Check runtime of PxDMS Service.
	/// </summary>
	/// <returns>True:running, False:unrunning</returns>
	public static bool IsServiceRunning()
	{
		// True only when a service with exactly SVCNAME_PROC as its name is in the Running state.
		// Stopped or pending states return false.
		ServiceController[] serviceControllers = ServiceController.GetServices();
		if (serviceControllers != null)
		{
			for (int i = 0; i < serviceControllers.Length; i++)
			{
				if (serviceControllers[i].ServiceName == SVCNAME_PROC && serviceControllers[i].Status == ServiceControllerStatus.Running)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Releases the resources.
	/// </summary>
	private void ReleaseResources()
	{
		// Disposes the designer container if one exists. Dispose calls this method.
		Container tmpContainer = components;
		if (tmpContainer != null)
		{
			tmpContainer.Dispose();
		}
	}

	/// <summary>
	/// The method for necessary designer support
	/// </summary>
	private void InitializeComponent()
	{
		AppVersion version = RetrieveVersionType();
		ComponentResourceManager resources = new ComponentResourceManager(typeof(FormRecordManage));
		this.m_btnRestoreRec = new System.Windows.Forms.Button();
		this.m_pbProgress = new System.Windows.Forms.ProgressBar();
		this.m_lblProgress = new System.Windows.Forms.Label();
		this.m_btnEnd = new System.Windows.Forms.Button();
		this.m_btnDeleteRec = new System.Windows.Forms.Button();
		this.m_lblDeleteRec = new System.Windows.Forms.Label();
		this.m_btnMoveRec = new System.Windows.Forms.Button();
		this.m_cbSrcMoveRecPath = new System.Windows.Forms.ComboBox();
		this.m_cbDstMoveRecPath = new System.Windows.Forms.ComboBox();
		this.m_lblMovSrc = new System.Windows.Forms.Label();
		this.m_lblMovDst = new System.Windows.Forms.Label();
		this.m_lblMoveRec = new System.Windows.Forms.Label();
		if (version != AppVersion.AV_TV231_BD)
		{
			this.m_btnClearTable = new System.Windows.Forms.Button();
			this.m_lblClearTable = new System.Windows.Forms.Label();
		}
		this.m_lblRestore = new System.Windows.Forms.Label();
		SuspendLayout();
		this.m_btnRestoreRec.Location = new System.Drawing.Point(26, 14);
		this.m_btnRestoreRec.Name = "buttonRestore";
		this.m_btnRestoreRec.Size = new System.Drawing.Size(112, 44);
		this.m_btnRestoreRec.TabIndex = 0;
		this.m_btnRestoreRec.Text = "復元開始";
		this.m_btnRestoreRec.UseVisualStyleBackColor = true;
		this.m_btnRestoreRec.Click += new System.EventHandler(BtnRestoreRec_Click);
		if (version != AppVersion.AV_TV231_BD)
		{
			this.m_pbProgress.Location = new System.Drawing.Point(26, 236);
		}
		else
		{
			this.m_pbProgress.Location = new System.Drawing.Point(26, 183);
		}
		this.m_pbProgress.Name = "progressBar1";
		this.m_pbProgress.Size = new System.Drawing.Size(531, 36);
		this.m_pbProgress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
		this.m_pbProgress.TabIndex = 10;
		this.m_lblProgress.AutoSize = true;
		if (version != AppVersion.AV_TV231_BD)
		{
			this.m_lblProgress.Location = new System.Drawing.Point(579, 249);
		}
		else
		{
			this.m_lblProgress.Location = new System.Drawing.Point(579, 196);
		}
		this.m_lblProgress.Name = "labelProgress";
		this.m_lblProgress.Size = new System.Drawing.Size(23, 12);
		this.m_lblProgress.TabIndex = 11;
		this.m_lblProgress.Text = "0％";
		if (version != AppVersion.AV_TV231_BD)
		{
			this.m_btnEnd.Location = new System.Drawing.Point(490, 278);
		}
		else
		{
			this.m_btnEnd.Location = new System.Drawing.Point(490, 225);
		}
		this.m_btnEnd.Name = "buttonEnd";
		this.m_btnEnd.Size = new System.Drawing.Size(112, 44);
		this.m_btnEnd.TabIndex = 12;
		this.m_btnEnd.Text = "終了";
		this.m_btnEnd.UseVisualStyleBackColor = true;
		this.m_btnEnd.Click += new System.EventHandler(BtnEnd_Click);
		if (version != AppVersion.AV_TV231_BD)
		{
			this.m_btnDeleteRec.Location = new System.Drawing.Point(26, 119);
		}
		else
		{
			this.m_btnDeleteRec.Location = new System.Drawing.Point(26, 66);
		}
		this.m_btnDeleteRec.Name = "buttonDeleteRec";
		this.m_btnDeleteRec.Size = new System.Drawing.Size(112, 44);
		this.m_btnDeleteRec.TabIndex = 2;
		this.m_btnDeleteRec.Text = "録画情報削除";
		this.m_btnDeleteRec.UseVisualStyleBackColor = true;
		this.m_btnDeleteRec.Click += new System.EventHandler(BtnDeleteRec_Click);
		this.m_lblDeleteRec.AutoSize = true;
		if (version != AppVersion.AV_TV231_BD)
		{
			this.m_lblDeleteRec.Location = new System.Drawing.Point(165, 130);
		}
		else
		{
			this.m_lblDeleteRec.Location = new System.Drawing.Point(165, 77);
		}
		this.m_lblDeleteRec.Name = "labelDeleteRec";
		this.m_lblDeleteRec.Size = new System.Drawing.Size(361, 24);
		this.m_lblDeleteRec.TabIndex = 3;
		this.m_lblDeleteRec.Text = "すべての録画番組データと\r\nキャプチャーデバイスに記録されているすべての録画情報データを削除します。";
		if (version != AppVersion.AV_TV231_BD)
		{
			this.m_btnMoveRec.Location = new System.Drawing.Point(26, 171);
		}
		else
		{
			this.m_btnMoveRec.Location = new System.Drawing.Point(26, 119);
		}
		this.m_btnMoveRec.Name = "buttonMoveRec";
		this.m_btnMoveRec.Size = new System.Drawing.Size(112, 44);
		this.m_btnMoveRec.TabIndex = 4;
		this.m_btnMoveRec.Text = "録画情報移動";
		this.m_btnMoveRec.UseVisualStyleBackColor = true;
		this.m_btnMoveRec.Click += new System.EventHandler(BtnMoveRec_Click);
		this.m_cbSrcMoveRecPath.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.m_cbSrcMoveRecPath.FormattingEnabled = true;
		if (version != AppVersion.AV_TV231_BD)
		{
			this.m_cbSrcMoveRecPath.Location = new System.Drawing.Point(213, 204);
		}
		else
		{
			this.m_cbSrcMoveRecPath.Location = new System.Drawing.Point(213, 151);
		}
		this.m_cbSrcMoveRecPath.Name = "comboBoxMoveRecSrc";
		this.m_cbSrcMoveRecPath.Size = new System.Drawing.Size(121, 20);
		this.m_cbSrcMoveRecPath.TabIndex = 7;
		this.m_cbDstMoveRecPath.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.m_cbDstMoveRecPath.FormattingEnabled = true;
		if (version != AppVersion.AV_TV231_BD)
		{
			this.m_cbDstMoveRecPath.Location = new System.Drawing.Point(387, 204);
		}
		else
		{
			this.m_cbDstMoveRecPath.Location = new System.Drawing.Point(387, 151);
		}
		this.m_cbDstMoveRecPath.Name = "comboBoxMoveRecDst";
		this.m_cbDstMoveRecPath.Size = new System.Drawing.Size(121, 20);
		this.m_cbDstMoveRecPath.TabIndex = 9;
		this.m_lblMovSrc.AutoSize = true;
		if (version != AppVersion.AV_TV231_BD)
		{
			this.m_lblMovSrc.Location = new System.Drawing.Point(166, 207);
		}
		else
		{
			this.m_lblMovSrc.Location = new System.Drawing.Point(166, 154);
		}
		this.m_lblMovSrc.Name = "labelMoveRecSrc";
		this.m_lblMovSrc.Size = new System.Drawing.Size(41, 12);
		this.m_lblMovSrc.TabIndex = 6;
		this.m_lblMovSrc.Text = "移動元";
		this.m_lblMovDst.AutoSize = true;
		if (version != AppVersion.AV_TV231_BD)
		{
			this.m_lblMovDst.Location = new System.Drawing.Point(340, 207);
		}
		else
		{
			this.m_lblMovDst.Location = new System.Drawing.Point(340, 154);
		}
		this.m_lblMovDst.Name = "labelMoveRecDst";
		this.m_lblMovDst.Size = new System.Drawing.Size(41, 12);
		this.m_lblMovDst.TabIndex = 8;
		this.m_lblMovDst.Text = "移動先";
		this.m_lblMoveRec.AutoSize = true;
		if (version != AppVersion.AV_TV231_BD)
		{
			this.m_lblMoveRec.Location = new System.Drawing.Point(165, 171);
		}
		else
		{
			this.m_lblMoveRec.Location = new System.Drawing.Point(165, 118);
		}
		this.m_lblMoveRec.Name = "labelMoveRec";
		this.m_lblMoveRec.Size = new System.Drawing.Size(286, 24);
		this.m_lblMoveRec.TabIndex = 5;
		this.m_lblMoveRec.Text = "録画番組の保存先ドライブにあるすべての録画番組データを\r\n別のドライブに移動します。";
		if (version != AppVersion.AV_TV231_BD)
		{
			this.m_btnClearTable.Enabled = false;
			this.m_btnClearTable.Location = new System.Drawing.Point(26, 66);
			this.m_btnClearTable.Name = "buttonClearBadTable";
			this.m_btnClearTable.Size = new System.Drawing.Size(112, 44);
			this.m_btnClearTable.TabIndex = 13;
			this.m_btnClearTable.Text = "デバイス初期化";
			this.m_btnClearTable.UseVisualStyleBackColor = true;
			this.m_btnClearTable.Click += new System.EventHandler(BtnClearBadTables_Click);
			this.m_lblClearTable.AutoSize = true;
			this.m_lblClearTable.Enabled = false;
			this.m_lblClearTable.Location = new System.Drawing.Point(165, 77);
			this.m_lblClearTable.Name = "labelClearBadTable";
			this.m_lblClearTable.Size = new System.Drawing.Size(433, 24);
			this.m_lblClearTable.TabIndex = 14;
			this.m_lblClearTable.Text = "他のパソコンで利用、または録画情報が失われたキャプチャデバイスを初期化します。\r\nこのパソコンで録画が可能になりますが、他のパソコン上の録画番組は再生できなくなります。";
		}
		this.m_lblRestore.AutoSize = true;
		this.m_lblRestore.Location = new System.Drawing.Point(166, 24);
		this.m_lblRestore.Name = "labelRestore";
		this.m_lblRestore.Size = new System.Drawing.Size(350, 24);
		this.m_lblRestore.TabIndex = 15;
		this.m_lblRestore.Text = "録画番組保存先フォルダ内の録画番組を復元します。\r\nシステムリカバリー等で失われた録画番組を復元できる可能性があります。";
		base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
		base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		if (version != AppVersion.AV_TV231_BD)
		{
			base.ClientSize = new System.Drawing.Size(614, 333);
		}
		else
		{
			base.ClientSize = new System.Drawing.Size(614, 280);
		}
		base.Controls.Add(this.m_lblRestore);
		if (version != AppVersion.AV_TV231_BD)
		{
			base.Controls.Add(this.m_lblClearTable);
			base.Controls.Add(this.m_btnClearTable);
		}
		base.Controls.Add(this.m_lblMoveRec);
		base.Controls.Add(this.m_lblMovDst);
		base.Controls.Add(this.m_lblMovSrc);
		base.Controls.Add(this.m_cbDstMoveRecPath);
		base.Controls.Add(this.m_cbSrcMoveRecPath);
		base.Controls.Add(this.m_btnMoveRec);
		base.Controls.Add(this.m_btnDeleteRec);
		base.Controls.Add(this.m_btnEnd);
		base.Controls.Add(this.m_lblProgress);
		base.Controls.Add(this.m_pbProgress);
		base.Controls.Add(this.m_lblDeleteRec);
		base.Controls.Add(this.m_btnRestoreRec);
		base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
		base.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
		base.Name = "FormRecordManage";
		base.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		this.Text = "録画情報管理ツール";
		base.Load += new System.EventHandler(FormMain_Load);
		base.Shown += new System.EventHandler(FormMain_Shown);
		base.FormClosing += new System.Windows.Forms.FormClosingEventHandler(FormMain_FormClosing);
		ResumeLayout(false);
		PerformLayout();
	}

	/// <summary>
	/// Builds a temporary RecordManager only to list partitions. The finally block releases its
	/// mutex and clears the field so the form starts idle.
	/// </summary>
	private void FormMain_Load(object sender, EventArgs e)
	{
		List<PartitionInfo> recordDirectoryList = null;
		List<PartitionInfo> recordingDataDirectoryList = null;
		ModifyStrings();
		m_RecordManager = new RecordManager();
		m_RecordManager.Initialize();
		try
		{
			// The && short-circuit keeps Count from being read when the query fails. The lists are
			// bound only when there are at least two record directories and at least one
			// recording-data directory; otherwise both combo boxes stay empty.
			if (m_RecordManager.RetrievePartitionList(ref recordDirectoryList, ref recordingDataDirectoryList) == 0 && recordDirectoryList.Count > 1 && recordingDataDirectoryList.Count > 0)
			{
				// Binding the PartitionInfo lists with DisplayMember "Path" shows each item's
				// Path, while SelectedItem still returns the PartitionInfo.
				m_cbSrcMoveRecPath.DataSource = recordingDataDirectoryList;
				m_cbSrcMoveRecPath.DisplayMember = "Path";
				m_cbSrcMoveRecPath.SelectedIndex = 0;
				m_cbDstMoveRecPath.DataSource = recordDirectoryList;
				m_cbDstMoveRecPath.DisplayMember = "Path";
				m_cbDstMoveRecPath.SelectedIndex = 0;
			}
		}
		finally
		{
			m_RecordManager.ReleaseMutex(false);
			m_RecordManager = null;
		}
		// The field is null at this point, so UpdateButtons disables the move group only if a
		// combo box is empty.
		UpdateButtons();
	}

	/// <summary>
	/// The clear-table controls are created only when the version is not AV_TV231_BD. That is why
	/// the version is checked before they are touched.
	/// </summary>
	private void FormMain_Shown(object sender, EventArgs e)
	{
		Dictionary<uint, DeviceInfo> localDeviceList = null;
		IPCheck ipCheck = IPCheck.GetInstance();
		if (RetrieveVersionType() != AppVersion.AV_TV231_BD)
		{
			localDeviceList = null;
			// The controls are enabled only when the load returns 0 and the list has entries. The
			// list is kept for the clear operation.
			if (ipCheck.LoadLegacyDeviceList(ref localDeviceList) == 0 && localDeviceList != null && localDeviceList.Count > 0)
			{
				m_btnClearTable.Enabled = true;
				m_lblClearTable.Enabled = true;
				deviceList = localDeviceList;
			}
		}
		// The waiting form is closed once the main window has been shown.
		if (g_FormWaiting != null)
		{
			g_FormWaiting.Close();
			IDisposable disposable = g_FormWaiting;
			if (disposable != null)
			{
				disposable.Dispose();
			}
			g_FormWaiting = null;
		}
	}

	private void BtnRestoreRec_Click(object sender, EventArgs e)
	{
		// Ignored while a move is running.
		if (m_RecordManager == null)
		{
			int maxValue = 10;
			// Maximum 10. After the restore, the bar is set straight to that maximum and reads
			// 100%.
			ShowProgressBar(10);
			// Disabling the form blocks input during the blocking restore, and DoEvents lets the
			// progress bar paint first.
			Enabled = false;
			Application.DoEvents();
			DateTime backupTime = default(DateTime);
			// The && short-circuit matters. Reading Status of a ServiceController for a service
			// that does not exist throws, so the install check must come first. The outcome is
			// then read from m_nRestoreResult.
			if (IsServiceInstalled() && IsServiceStarted())
			{
				RequestServiceRestore(this, out backupTime);
			}
			else
			{
				try
				{
					RecordDataRestorer restorer = new RecordDataRestorer();
					m_nRestoreResult = (uint)restorer.Restore(ref backupTime);
				}
				catch (Exception ex)
				{
					Debug.WriteLine(ex.ToString());
					m_nRestoreResult = 8197u;
				}
			}
			Enabled = true;
			m_pbProgress.Value = maxValue;
			m_lblProgress.Text = "100％";
			uint nRestoreResult = m_nRestoreResult;
			// 0 shows the info message and 1 shows the backup-time warning. 8196 and 8198 pick
			// their own codes. 258, and any other value, keeps m_DefaultCode.
			if (nRestoreResult == 0)
			{
				MessageBox.Show(null, m_MsgInfo, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			else if (nRestoreResult == 1)
			{
				MessageBox.Show(null, string.Format(m_MsgAbNormal, backupTime), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			else
			{
				string Code = m_DefaultCode;
				string msg = Code;
				if (nRestoreResult == 8196)
				{
					msg = m_MsgError;
				}
				else if (nRestoreResult == 8198)
				{
					msg = m_Code;
				}
				else if (nRestoreResult == 258)
				{
					msg = Code;
				}
				MessageBox.Show(null, string.Format(m_format, msg), "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			// The preview process is reactivated only after success or the warning.
			if (m_nRestoreResult == 0 || m_nRestoreResult == 1)
			{
				bool isExit = false;
				ProcessUtility.ActivatePreviewProcess(APPNAME_PREVIEW + ".exe", "Preview", false, ref isExit);
			}
			// The application always exits. FormClosing then sees ApplicationExitCall with no
			// RecordManager and lets the close go ahead.
			Application.Exit();
		}
	}

	private void BtnEnd_Click(object sender, EventArgs e)
	{
		// Goes through FormMain_FormClosing as UserClosing, which turns a close during a move into
		// a cancel prompt.
		Close();
	}

	private void BtnMoveRec_Click(object sender, EventArgs e)
	{
		// A second move cannot start while one is running.
		if (m_RecordManager != null)
		{
			return;
		}
		// The casts rely on the combo boxes being filled, because UpdateButtons disables them when
		// they are empty.
		PartitionInfo srcMoveRecDirectory = (PartitionInfo)m_cbSrcMoveRecPath.SelectedItem;
		PartitionInfo dstMoveRecDirectory = (PartitionInfo)m_cbDstMoveRecPath.SelectedItem;
		// Paths are compared as exact strings, so the same folder written with different case
		// counts as different.
		if (srcMoveRecDirectory.Path == dstMoveRecDirectory.Path)
		{
			MessageBox.Show(GetMessageFromErrorCode(ErrorCode.Move_Same_Source));
			return;
		}
		// Maximum 100, because MoveProgress passes a percentage.
		ShowProgressBar(100);
		RunWorkerCompletedEventHandler completeEvent = MoveCompleted;
		ProgressChangedEventHandler progressEvent = MoveProgress;
		// The manager stays assigned for the whole move. UpdateButtons then disables the other
		// actions and relabels the End button as cancel.
		m_RecordManager = new RecordManager();
		m_RecordManager.Initialize();
		UpdateButtons();
		// A non-zero result means the move did not start. The mutex is released and the field
		// cleared before Application.Exit, otherwise FormClosing would cancel the exit.
		if (m_RecordManager.MoveRecordingDatafile(srcMoveRecDirectory, dstMoveRecDirectory, progressEvent, completeEvent) != 0)
		{
			MessageBox.Show(GetMessageFromErrorCode(ErrorCode.Failed));
			m_RecordManager.ReleaseMutex(true);
			m_RecordManager = null;
			Application.Exit();
		}
	}

	private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
	{
		// Every CloseReason value has a case. e.Cancel is set first, so a return leaves the form
		// open.
		switch (e.CloseReason)
		{
		case CloseReason.None:
		case CloseReason.WindowsShutDown:
		case CloseReason.MdiFormClosing:
		case CloseReason.TaskManagerClosing:
		case CloseReason.FormOwnerClosing:
		case CloseReason.ApplicationExitCall:
			// During a move, a non-user close does not close the form. It sets the force-cancel
			// flag and calls CancelMove once, unless the move is already cancelling.
			e.Cancel = true;
			if (m_RecordManager != null)
			{
				m_RecordManager.SetForceCancel(true);
				if (!m_RecordManager.IsCanceled())
				{
					m_RecordManager.CancelMove();
				}
				return;
			}
			e.Cancel = false;
			break;
		case CloseReason.UserClosing:
			{
				// A user close during a move asks for confirmation. If the move is already
				// cancelling, or the user declines, the form stays open.
				e.Cancel = true;
				RecordManager recordManagerStop = m_RecordManager;
				if (recordManagerStop != null)
				{
					if (recordManagerStop.IsCanceled() || MessageBox.Show(GetMessageFromErrorCode(ErrorCode.Restore_Abort_Confirm), "", MessageBoxButtons.OKCancel) != DialogResult.OK)
					{
						return;
					}
					// Re-read after the modal dialog, because the field may have changed while it
					// was open. If it is now null, the close proceeds.
					recordManagerStop = m_RecordManager;
					if (recordManagerStop != null)
					{
						recordManagerStop.CancelMove();
						return;
					}
				}
				e.Cancel = false;
				break;
			}
		}
		// Reached only when the close proceeds. The IPCheck instance is disposed here.
		Enabled = false;
		Cursor = Cursors.WaitCursor;
		IDisposable disposable = IPCheck.GetInstance();
		if (disposable != null)
		{
			disposable.Dispose();
		}
	}

	/// <summary>
	/// Resets the bar to zero under a new maximum: 10 for restore, 100 for move and clear.
	/// </summary>
	private void ShowProgressBar(int maxValue)
	{
		m_pbProgress.Visible = true;
		m_pbProgress.Maximum = maxValue;
		m_pbProgress.Value = 0;
		m_pbProgress.Step = 1;
		m_lblProgress.Text = "0％";
	}

	/// <summary>
	/// Can be called from any thread. BeginInvoke queues the update on the UI thread and does not
	/// wait for it.
	/// </summary>
	private void SetProgressBar(int intRate, bool reDisplay, int pos, int all)
	{
		if (InvokeRequired)
		{
			object[] objArray = new object[4]
			{
				intRate,
				reDisplay,
				pos,
				all
			};
			BeginInvoke(new ProgressCallback(SetProgressBar), objArray);
		}
		else
		{
			m_pbProgress.Visible = true;
			// Value must lie between 0 and Maximum, or the ProgressBar throws.
			m_pbProgress.Value = intRate;
			if (reDisplay)
			{
				m_pbProgress.Refresh();
			}
			StringBuilder sb = new StringBuilder();
			// Integer percentage of the maximum. Examples: 37 of 100 shows "37%", and 3 of 10
			// shows "30%".
			sb.Append(intRate * 100 / m_pbProgress.Maximum);
			sb.Append("％");
			// A second line "pos/all" appears only when all > 0, and pos is clamped to all.
			// Example: pos 12 with all 10 shows "10/10".
			if (all > 0)
			{
				sb.AppendLine();
				sb.Append(Math.Min(pos, all));
				sb.Append("/");
				sb.Append(all);
			}
			m_lblProgress.Text = sb.ToString();
		}
	}

	private void SetProgressBar(int intRate, bool reDisplay)
	{
		// Shows the percentage with no file count.
		SetProgressBar(intRate, reDisplay, 0, 0);
	}

	/// <summary>
	/// Modify constant strings such as Message.
	/// </summary>
	private void ModifyStrings()
	{
		// These fixed texts and codes are read by BtnRestoreRec_Click and ClearBadTablesFormMain.
		m_format = "録画番組の復元に失敗しました。コード:{0}";
		m_MsgInfo = "終了しました。";
		m_MsgAbNormal = "最新のバックアップデータに問題が見つかりました。\n{0} 時点のバックアップで復元を行いました。\n\n予約や録画番組が消失していたり、設定の一部が初期値に変更されているおそれがあります。ご利用前に設定の再確認を行ってください。";
		m_MsgError = "ER001";
		m_Code = "ER002";
		m_DefaultCode = "ER003";
		m_ServiceName = "STVXService";
		m_strSetPreviewState = "STVXCollaborateService";
	}

	/// <summary>
	/// Check the recording service is installed.
	/// </summary>
	/// <returns>True: installed, False: not installed</returns>
	private bool IsServiceInstalled()
	{
		// Scans every installed service for an exact name match.
		ServiceController[] serviceControllers = ServiceController.GetServices();
		if (serviceControllers != null)
		{
			for (int i = 0; i < serviceControllers.Length; i++)
			{
				if (serviceControllers[i].ServiceName == m_ServiceName)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Check the recording service is running.
	/// </summary>
	/// <returns>True: Run, False: Unrun</returns>
	private bool IsServiceStarted()
	{
		// Constructing the controller does not check that the service exists, but reading Status
		// of a missing service throws. Callers check installation first.
		ServiceController service = new ServiceController(m_ServiceName);
		if (service != null && service.Status == ServiceControllerStatus.Running)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Reset preview status.
	/// </summary>
	/// <param name="activate">True: activate, False: deactivate</param>
	private void ResetPreview(bool activate)
	{
		// 129 activates and 128 deactivates. Both lie in the 128–255 range that Windows allows for
		// custom service control codes.
		int commandValue = 129;
		if (!activate)
		{
			commandValue = 128;
		}
		else
		{
			commandValue = 129;
		}
		ServiceController service = null;
		ServicePreviewCommand type = (ServicePreviewCommand)commandValue;
		service = new ServiceController(m_strSetPreviewState);
		// The command is sent only when the service is running. Otherwise nothing happens.
		if (null != service && ServiceControllerStatus.Running == service.Status)
		{
			service.ExecuteCommand((int)type);
		}
	}

	/// <summary>
	/// Ask the running recording service whether the SDK is active.
	/// </summary>
	/// <returns>True: active, False: inactive</returns>
	private bool IsConfiguredService()
	{
		// Returns true only when the running service answers and the first "Active" element's text
		// is exactly "1". A missing service, a failed response or any other text returns false.
		XmlDocument xml = null;
		string requestXml = null;
		string responseXml = null;
		ServiceController service = null;
		service = new ServiceController(m_ServiceName);
		if (null != service && ServiceControllerStatus.Running == service.Status)
		{
			SendDataCommunicate ipcClient = new SendDataCommunicate(Data_Command.CommandDataCommunicate, PIPENAME);
			// The shared counter is incremented so each request carries a new command id. The same
			// id goes into the XML and the send call.
			Module1.g_iCommandCommunicate++;
			requestXml = string.Format("<?xml version=\"1.0\" encoding=\"UTF-8\"?><IsSDKActive commandId=\"{0}\" type=\"request\"></IsSDKActive>", Module1.g_iCommandCommunicate);
			ipcClient.SendNoninteractiveCommand(requestXml, Module1.g_iCommandCommunicate);
			if (0 == ipcClient.GetResponce(ref responseXml))
			{
				xml = new XmlDocument();
				xml.XmlResolver = null;
				// A malformed response makes LoadXml throw, and nothing here catches it.
				xml.LoadXml(responseXml);
				XmlNodeList nodes = xml.DocumentElement.GetElementsByTagName("Active");
				if (null != nodes && 0 < nodes.Count)
				{
					XmlNode node = nodes[0];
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
	/// Acquire the locks, merge the logs and reopen the database.
	/// </summary>
	/// <param name="index"></param>
	/// <param name="endRate"></param>
	/// <param name="shutdownSTVX"></param>
	/// <returns>True: success, False: failure</returns>
	private bool Restore(int index, int endRate, ref bool shutdownSTVX)
	{
		// Splits the range from index to endRate into tenths. Locking uses eight, log merging
		// reaches nine, and opening the database reaches ten. Example: index 0 and endRate 100
		// give steps 80, 90 and 100. Integer division means index 0 and endRate 15 end at 10.
		int timeout = (endRate - index) / 10;
		if (!IsSTVXServiceRunning(index, timeout * 8 + index, ref shutdownSTVX))
		{
			return false;
		}
		PxDMSLogMergeForMDM mergePxDMSLog = new PxDMSLogMergeForMDM();
		mergePxDMSLog.Execute();
		SetProgressBar(timeout * 9 + index, reDisplay: true);
		DBWrapper.GetInstance().OpenDB(DBInfo.Normal);
		SetProgressBar(timeout * 10 + index, reDisplay: true);
		return true;
	}

	/// <summary>
	/// Stop the analyzer and acquire the database and record data file locks.
	/// </summary>
	/// <param name="index"></param>
	/// <param name="endRate"></param>
	/// <param name="shutdownSTVX"></param>
	/// <returns>True: success, False: failure</returns>
	private bool IsSTVXServiceRunning(int index, int endRate, ref bool shutdownSTVX)
	{
		// Same tenth split. The first tenth is reported when the database lock arrives, and the
		// full range when every check passes.
		int timeout = (endRate - index) / 10;
		bool isServiceRunning = false;
		IPCheck _IPCheck = IPCheck.GetInstance();
		if (null == _IPCheck)
		{
			MessageBox.Show(GetMessageFromErrorCode(ErrorCode.DeletionFailure));
			return false;
		}
		try
		{
			// The analyzer is stopped first. If the record data file lock is taken, the database
			// file is locked too; otherwise the other application is asked to terminate.
			_IPCheck.KillSTVXAnalyzer(false);
			if (_IPCheck.LockRecordDataFile())
			{
				_IPCheck.LockDBFile();
			}
			else
			{
				_IPCheck.RequestSTVXTerm();
			}
			// Post-decrement loop. Starting from TIMEOUT, it checks at most 120 times with a
			// one-second sleep between checks.
			int count2 = TIMEOUT;
			while (true)
			{
				int num3 = count2;
				count2 = num3 - 1;
				if (num3 <= 0)
				{
					break;
				}
				if (_IPCheck.IsAcquireDBLock2())
				{
					SetProgressBar(timeout + index, reDisplay: true);
					break;
				}
				Module1.Sleep(1000u);
			}
			int recordDataFileMutexResult;
			// Checked again after the loop, so a timeout shows DeletionFailure and returns false.
			if (!_IPCheck.IsAcquireDBLock2())
			{
				MessageBox.Show(GetMessageFromErrorCode(ErrorCode.DeletionFailure));
			}
			else if (AppConfig.IsWirelessTuner && !IPCheck.GetInstance().HasWirelessUnitConnected())
			{
				MessageBox.Show(GetMessageFromErrorCode(ErrorCode.WirelessUnitError));
			}
			else
			{
				recordDataFileMutexResult = _IPCheck.GetRecordDataFileMutexResult();
				if (!MutexResult.IsAcquired(recordDataFileMutexResult))
				{
					ErrorCode tmpErrorCode = ErrorCode.AbnormallyCompletedAfterDeletion;
					// Only result 81 sets shutdownSTVX and shows AbnormallyCompletedAfterDeletion.
					// Any other unacquired result shows DeletionFailure.
					if (81 == recordDataFileMutexResult)
					{
						shutdownSTVX = true;
					}
					else
					{
						tmpErrorCode = ErrorCode.DeletionFailure;
					}
					MessageBox.Show(GetMessageFromErrorCode(tmpErrorCode));
				}
				else
				{
					isServiceRunning = true;
					SetProgressBar(timeout * 10 + index, reDisplay: true);
				}
			}
		}
		finally
		{
			// Once past the null check, the instance is disposed on every path, including
			// exceptions.
			IDisposable disposable = _IPCheck;
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}
		return isServiceRunning;
	}

	private void MoveProgress(object sender, ProgressChangedEventArgs e)
	{
		// Progress events can arrive off the UI thread, so this handler re-posts itself with
		// BeginInvoke.
		if (InvokeRequired)
		{
			object[] objArray = new object[2]
			{
				sender,
				e
			};
			BeginInvoke(new ProgressChangedEventHandler(MoveProgress), objArray);
		}
		else
		{
			// UserState must be a MoveProgressParam. Adding 1 turns the zero-based position into a
			// count, so position 0 of 5 shows "1/5".
			MoveProgressParam state = (MoveProgressParam)e.UserState;
			SetProgressBar(e.ProgressPercentage, reDisplay: true, state.GetCurrentPosition() + 1, state.GetTotalFiles());
		}
	}

	private void UpdateButtons()
	{
		// This method only disables controls and never re-enables them. The move group turns off
		// while busy or when either list is empty.
		if (m_RecordManager != null || m_cbSrcMoveRecPath.Items.Count == 0 || m_cbDstMoveRecPath.Items.Count == 0)
		{
			m_btnMoveRec.Enabled = false;
			m_lblMoveRec.Enabled = false;
			m_lblMovSrc.Enabled = false;
			m_lblMovDst.Enabled = false;
			m_cbSrcMoveRecPath.Enabled = false;
			m_cbDstMoveRecPath.Enabled = false;
		}
		// While busy, every other action is disabled and the End button reads as cancel. The
		// clear-table controls exist only for versions other than AV_TV231_BD.
		if (m_RecordManager != null)
		{
			m_btnRestoreRec.Enabled = false;
			m_lblRestore.Enabled = false;
			m_btnDeleteRec.Enabled = false;
			m_lblDeleteRec.Enabled = false;
			if (RetrieveVersionType() != AppVersion.AV_TV231_BD)
			{
				m_btnClearTable.Enabled = false;
				m_lblClearTable.Enabled = false;
			}
			m_btnEnd.Text = "キャンセル";
		}
	}

	private void ClearBadTablesFormMain(Dictionary<uint, DeviceInfo> deviceList)
	{
		// The clear runs on a thread-pool thread while the UI thread waits on doneEvent in 500 ms
		// slices.
		ShowProgressBar(100);
		Enabled = false;
		Application.DoEvents();
		ClearBadTablesParam param = new ClearBadTablesParam(deviceList, new AutoResetEvent(initialState: false), this);
		ThreadPool.QueueUserWorkItem(ClearBadTables, param);
		int intRate = 0;
		// Each slice adds one to a progress estimate capped at 99, so the bar reaches 99% after
		// about 50 seconds and stays there until the work signals.
		while (!param.doneEvent.WaitOne(500))
		{
			if (intRate > 99)
			{
				intRate = 99;
			}
			SetProgressBar(intRate, reDisplay: true);
			intRate++;
		}
		// The work has signalled, so the bar jumps to 100 before the message, the preview
		// reactivation and the exit.
		m_pbProgress.Value = 100;
		m_lblProgress.Text = "100％";
		MessageBox.Show(m_MsgInfo);
		SetProgressBar(0, reDisplay: true);
		bool isExit = false;
		ProcessUtility.ActivatePreviewProcess(APPNAME_PREVIEW + ".exe", "Preview", false, ref isExit);
		Application.Exit();
	}

	protected override void Dispose(bool disposing)
	{
		// The return inside try still runs the finally block, so base.Dispose(true) runs even if
		// releasing the container throws.
		if (disposing)
		{
			try
			{
				ReleaseResources();
				return;
			}
			finally
			{
				base.Dispose(disposing: true);
			}
		}
		// Finalizer path: only the base class cleanup runs, and the managed components are not
		// touched.
		base.Dispose(disposing: false);
	}
}
