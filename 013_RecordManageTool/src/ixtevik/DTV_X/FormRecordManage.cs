/*
 * Runs a small Windows Forms tool that restores recorded programs or stops recording and deletes
 * recording information, and holds static helpers that check system state and build user messages.
 * A restore goes through STVXService when that service is registered and running, and otherwise
 * runs RecordRestoreExecutor in-process. The numeric result is mapped to an ER code for the
 * failure message, and the application exits afterward. Deletion runs through
 * RecordInfoDeleteExecution, which calls RecordStop, then the deleter, then database
 * re-initialization; each step advances one shared progress bar. Content-sharing state is queried
 * over a named pipe using the shared NativeModule.nSendID counter, and the application name is
 * read from the config file next to the executable.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using ATL_SERVICE;
using AppModel;
using AppModel.Controllers;
using AppModel.ComLib.Xml;
using System.Runtime.InteropServices;
using Ixtevik.DTV_X.DB;
using Ixtevik.DTV_X.Config;
using System.ServiceProcess;
using System.Xml;
using System.Diagnostics;

namespace ixtevik.DTV_X
{
	/// <summary>
	/// 録画情報管理ツール画面
	/// </summary>
	public partial class FormRecordManage : System.Windows.Forms.Form
	{
		//---------------------------------------------------------//
		//           変数                                          //
		//---------------------------------------------------------//

		/// <summary>
		/// 録画復元メッセージ
		/// </summary>
		public string strRestoreMes;

		/// <summary>
		/// 録画復元終了メッセージ
		/// </summary>
		public string strEndMes;
		
		/// <summary>
		/// ER001 コード
		/// </summary>
		public string strER001;

		/// <summary>
		/// ER002 コード
		/// </summary>
		public string strER002;

		/// <summary>
		/// ER003 コード
		/// </summary>
		public string strER003;

		/// <summary>
		/// STVXService サービス名
		/// </summary>
		public string strStvxService;

		/// <summary>
		/// 共用モニタリングサービス名
		/// </summary>
		public string strCollaborateService;

		/// <summary>
		/// DTVMediaServer サービス名
		/// </summary>
		public static string strPxDMSService = "PxDMSService";

		/// <summary>
		/// StationTV_X.exe実行中プロセス名
		/// </summary>
		public static string strStationTVX = "StationTV_X";

		/// <summary>
		/// PxDMSConfig プロセス名
		/// </summary>
		public static string strPxDMSConfig = "PxDMSConfig";


		/// <summary>
		/// ワイヤレスTVユニットアップデートツール プロセス名
		/// </summary>
		public static string strWirelessTVUnitUpdateTool = "WirelessTVUnitUpdateTool";

		//---------------------------------------------------------//
		//           コントロール                                  //
		//---------------------------------------------------------//

		/// <summary>
		/// 録画情報削除ボタン
		/// </summary>
		private System.Windows.Forms.Button buttonDeleteRec;

		/// <summary>
		/// 録画復元ボタン
		/// </summary>
		private System.Windows.Forms.Button buttonRestore;

		/// <summary>
		/// 録画復元ラベル
		/// </summary>
		private System.Windows.Forms.Label labelRestore;

		/// <summary>
		/// 録画情報削除ラベル
		/// </summary>
		private System.Windows.Forms.Label labelDeleteRec;

		/// <summary>
		/// プログレスバー
		/// </summary>
		private System.Windows.Forms.ProgressBar progressBar1;

		/// <summary>
		/// プログレスラベル
		/// </summary>
		private System.Windows.Forms.Label labelProgress;

		/// <summary>
		/// 終了ボタン
		/// </summary>
		private System.Windows.Forms.Button buttonEnd;

		/// <summary>
		/// デザイン時の必須コンポーネント変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// 録画復元完了フラグ
		/// </summary>
		private uint uiRecordRetoreFlag = 0;

		/// <summary>
		/// 録画復元結果：ER001
		/// </summary>
		private static int nRestoreResult_ER001 = 8196;

		/// <summary>
		/// 録画復元結果：ER002
		/// </summary>
		private static int nRestoreResult_ER002 = 8198;

		/// <summary>
		/// 録画復元結果：例外発生
		/// </summary>
		private static int nRestoreResult_Exception = 8197;

		/// <summary>
		/// 録画停止待機回数
		/// </summary>
		private static int nStopWaitCount = 120;

		/// <summary>
		/// 連携名前付きパイプ
		/// </summary>
		private static string strCollaborationPipeName = @"\\.\pipe\STVXServiceCollaborationPipe";

		/// <summary>
		/// 設定ファイル名
		/// </summary>
		private static string strConfigFileName = "StationTV_X.exe.config";

		/// <summary>
		/// アプリケーション名（既定値）
		/// </summary>
		private static string strDefaultApplicationName = "StationTV X";

		/// <summary>
		/// フィルタ名：SideA
		/// </summary>
		private static string strFilterNameSideA = "PIX-DTV H5x Filter SideA";

		/// <summary>
		/// フィルタ名：SideB
		/// </summary>
		private static string strFilterNameSideB = "PIX-DTV H5x Filter SideB";

		/// <summary>
		/// コンテンツ共有アプリ 設定ツール名
		/// </summary>
		private static string strContentSharingAppName = "Digital MediaServer設定ツール";

		//---------------------------------------------------------//
		//           関数定義                                      //
		//---------------------------------------------------------//

		#region コンストラクタ群

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public FormRecordManage()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			// Fills the message and service-name fields right after the controls are built, so
			// they are usable before Load fires. The Load handler calls this again and assigns the
			// same values.
			InitInstance();
		}
		#endregion

		#region 終了処理：Dispose(bool disposing)
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing)
		{
			// Only an explicit Dispose call releases the designer container; a finalizer call
			// (disposing false) goes straight to the base class.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region ｺﾝﾎﾟｰﾈﾝﾄ生成：InitializeComponent()

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormRecordManage));
            this.buttonRestore = new System.Windows.Forms.Button();
            this.labelRestore = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.labelProgress = new System.Windows.Forms.Label();
            this.buttonEnd = new System.Windows.Forms.Button();
            this.buttonDeleteRec = new System.Windows.Forms.Button();
            this.labelDeleteRec = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonRestore
            // 
            this.buttonRestore.Location = new System.Drawing.Point(26, 6);
            this.buttonRestore.Name = "buttonRestore";
            this.buttonRestore.Size = new System.Drawing.Size(112, 44);
            this.buttonRestore.TabIndex = 0;
            this.buttonRestore.Text = "復元開始";
            this.buttonRestore.UseVisualStyleBackColor = true;
            this.buttonRestore.Click += new System.EventHandler(this.buttonRestore_Click);
            // 
            // labelRestore
            // 
            this.labelRestore.AutoSize = true;
            this.labelRestore.Location = new System.Drawing.Point(169, 21);
            this.labelRestore.Name = "labelRestore";
            this.labelRestore.Size = new System.Drawing.Size(263, 12);
            this.labelRestore.TabIndex = 1;
            this.labelRestore.Text = "録画番組保存先フォルダ内の録画番組を復元します。";
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(26, 112);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(450, 36);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar1.TabIndex = 2;
            // 
            // labelProgress
            // 
            this.labelProgress.AutoSize = true;
            this.labelProgress.Location = new System.Drawing.Point(504, 122);
            this.labelProgress.Name = "labelProgress";
            this.labelProgress.Size = new System.Drawing.Size(17, 12);
            this.labelProgress.TabIndex = 3;
            this.labelProgress.Text = "0%";
            // 
            // buttonEnd
            // 
            this.buttonEnd.Location = new System.Drawing.Point(416, 154);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.Size = new System.Drawing.Size(112, 44);
            this.buttonEnd.TabIndex = 4;
            this.buttonEnd.Text = "終了";
            this.buttonEnd.UseVisualStyleBackColor = true;
            this.buttonEnd.Click += new System.EventHandler(this.buttonEnd_Click);
            // 
            // buttonDeleteRec
            // 
            this.buttonDeleteRec.Location = new System.Drawing.Point(26, 58);
            this.buttonDeleteRec.Name = "buttonDeleteRec";
            this.buttonDeleteRec.Size = new System.Drawing.Size(112, 44);
            this.buttonDeleteRec.TabIndex = 5;
            this.buttonDeleteRec.Text = "録画情報削除";
            this.buttonDeleteRec.UseVisualStyleBackColor = true;
            this.buttonDeleteRec.Click += new System.EventHandler(this.buttonDeleteRec_Click);
            // 
            // labelDeleteRec
            // 
            this.labelDeleteRec.AutoSize = true;
            this.labelDeleteRec.Location = new System.Drawing.Point(169, 62);
            this.labelDeleteRec.Name = "labelDeleteRec";
            this.labelDeleteRec.Size = new System.Drawing.Size(352, 24);
            this.labelDeleteRec.TabIndex = 1;
            this.labelDeleteRec.Text = "すべての録画番組データと\r\nキャプチャーボードに記録されているすべての録画情報データを削除します。";
            // 
            // FormRecordManage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(554, 210);
            this.Controls.Add(this.buttonDeleteRec);
            this.Controls.Add(this.buttonEnd);
            this.Controls.Add(this.labelProgress);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.labelDeleteRec);
            this.Controls.Add(this.labelRestore);
            this.Controls.Add(this.buttonRestore);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormRecordManage";
            this.Text = "録画情報管理ツール";
            this.Load += new System.EventHandler(this.FormRecordManage_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

		#region 初期化処理

		/// <summary>
		/// 名称  : InitInstance プロセス
		/// 機能  : メッセージ・サービス名の初期化
		/// 引数  : なし
		/// 戻り値: void：なし
		/// </summary>
		private void InitInstance()
		{
			////--------------------------------//
			////       メッセージ初期化         ///
			////--------------------------------//
			/// <summary>
			/// 録画復元メッセージ
			/// </summary>
			strRestoreMes = "録画番組の復元に失敗しました。コード:{0}";

			/// <summary>
			/// 録画復元終了メッセージ
			/// </summary>
			strEndMes = "終了しました。";
			
			/// <summary>
			/// ER001 コード
			/// </summary>
			strER001 = "ER001";

			/// <summary>
			/// ER002 コード
			/// </summary>
			strER002 = "ER002";

			/// <summary>
			/// ER003 コード
			/// </summary>
			strER003 = "ER003";

			////--------------------------------//
			////        サービス名初期化        ///
			////--------------------------------//

			/// <summary>
			///	STVXService サービス名
			/// </summary>
			strStvxService = "STVXService";

			/// <summary>
			///	共用モニタリングサービス名
			/// </summary>
			strCollaborateService = "STVXCollaborateService";

		}
		#endregion

		#region 文字列返却処理

		/// <summary>
		/// 設定ファイルからアプリケーション名取得
		/// </summary>
		public static string GetApplicationName()
		{
			System.Xml.XmlDocument xmlDocument;
			System.Xml.XmlNode xmlChild;
            System.Xml.XmlNode xmlGrandChild;
            // Starts as the default name, so the method returns "StationTV X" when the file is
            // missing, the root is not configuration, no ApplicationName key exists, or that entry
            // has no value attribute.
            string  strProcessPath                  = strDefaultApplicationName;
            string  strFilePath;
            string  strConfiguration                = "configuration";
            string  strAppSettings                  = "appSettings";
            string  strKey                          = "key";
            string  strValue                        = "value";
            string  strApplicationName              = "ApplicationName";
			// ファイルパスの生成
			strFilePath = Path.Combine( System.AppDomain.CurrentDomain.BaseDirectory, strConfigFileName );

			// Exceptions from loading a malformed file are not caught here and reach the caller.
			if( File.Exists( strFilePath ) )
			{
				xmlDocument = new System.Xml.XmlDocument( );
				// With no resolver, external resources such as DTDs referenced by the file are not
				// fetched while loading.
				xmlDocument.XmlResolver = null;
				// XMLの読込
				xmlDocument.Load( strFilePath );
				if( xmlDocument.DocumentElement != null )
				{
					// Element names and the key are compared case-insensitively, so "AppSettings"
					// or "applicationname" also match.
					if( 0 == string.Compare( xmlDocument.DocumentElement.Name, strConfiguration, true ) )
					{
						// Configurationチェック
						foreach( XmlNode node in xmlDocument.DocumentElement.ChildNodes )
						{
							xmlChild = node;
							if( 0 == string.Compare( xmlChild.Name, strAppSettings, true ) )
							{
								// appSettingsチェック
								foreach( XmlNode node2 in xmlChild.ChildNodes )
								{
									xmlGrandChild = node2;
                                    // The Attributes null check covers child nodes such as
                                    // comments or text, which carry no attribute collection.
                                    if (xmlGrandChild.Attributes != null && xmlGrandChild.Attributes[strKey] != null && 0 == string.Compare(xmlGrandChild.Attributes[strKey].Value, strApplicationName, true))
									{
										// keyチェック
                                        if (xmlGrandChild.Attributes[strValue] != null)
										{
											// ApplicationName 項目の値取得
                                            strProcessPath = xmlGrandChild.Attributes[strValue].Value;
											// This break leaves only the inner loop. If a later
											// appSettings element also holds ApplicationName, its
											// value replaces this one.
											break;
										}
									}
								}
							}
						}

					}
				}
			}

			// Example: with <add key="ApplicationName" value="ABC"/> under appSettings, this
			// returns "ABC".
			return strProcessPath;
		}

		/// <summary>
		/// 以下の条件のメッセージを返却する
		/// ユニットが１枚も挿入されていない
		/// ユニットが２枚以上入っている
		/// 視聴アプリケーションが起動している
		/// コンテンツ共有アプリ 設定ツールが起動している
		/// その他
		/// </summary>
		public static string GetMessage( RecordManageStatus errorCode ) 
		{
			// A status not listed in the switch leaves this empty, so the caller gets an empty
			// string.
			string	errMessage	= "";
            switch (errorCode)
            {
                // ユニットが１枚も挿入されていない場合

                case RecordManageStatus.Ps_NO_UNIT:
                    errMessage = string.Format("録画情報管理ツール を起動できません。キャプチャーボードの接続とドライバーのインストールが正しく行われているか確認してください。");
                    break;

                // ユニットが２枚以上入っている場合

                case RecordManageStatus.Ps_ANOTHER_UNIT:
                    errMessage = string.Format("2枚以上のキャプチャーボードが接続されているため、録画情報管理ツール を起動できません。");
                    break;

                // 視聴アプリケーションが起動中の場合

                case RecordManageStatus.Ps_TVVIEWER:
                    // The name is read from the config file on every call for this case. It fills
                    // both {0} places in the message.
                    errMessage = string.Format("{0} が起動中のため、録画情報管理ツールを起動できません。\n起動するには、{0} を終了してください。", GetApplicationName());		// Sample:StationTV X
                    break;

                // 設定ツールが起動中の場合

                case RecordManageStatus.Ps_SETUPTOOL:
                    errMessage = string.Format("{0}が起動中のため、録画情報管理ツールを起動できません。\n起動するには、{0}を終了してください。", strContentSharingAppName);            // Sample:Digital MediaServer設定ツール
                    break;

                // コンテンツ共有中の場合

                case RecordManageStatus.Ps_CONTENT_SHARING:
                    errMessage = string.Format("コンテンツを共有しているため、録画情報管理ツールを起動できません。\n" + "{0}で「コンテンツを共有する」のチェックを外してから起動してください。", strContentSharingAppName);  // Sample:Digital MediaServer設定ツール
                    break;

                // ワイヤレスTVユニットに接続できない場合

                case RecordManageStatus.Ps_WTTU_DISCONNECTED:
                    errMessage = string.Format("ワイヤレスTVユニットに接続できないため削除できません。");
                    break;

                // ワイヤレスTVユニットアップデートツール起動中

                case RecordManageStatus.Ps_WTTU_UPDATING:
                    errMessage = string.Format("ワイヤレスTVユニットアップデートツールが起動中のため、録画情報管理ツールを起動できません。\n" + "起動するには、ワイヤレスTVユニットアップデートツールを終了してください。");
                    break;

                // ワイヤレスTVユニットとの通信が切断された場合

                case RecordManageStatus.Ps_WTTU_CONNECTION_LOST:
                    errMessage = string.Format("ワイヤレスTVユニットとの通信が切断されたため、削除できなかった可能性があります。\n" + "もう一度、[録画情報削除]を実行してください。");
                    break;

                // その他の場合

                case RecordManageStatus.Ps_ERROR:
                    errMessage = string.Format("エラーが発生したため削除できません。");
                    break;

                // 削除確認の場合

                case RecordManageStatus.Ps_SUCCESS:
                    errMessage = string.Format("すべての録画情報を削除します。\n録画情報が削除された番組は、録画番組一覧に表示されていても利用できなくなります。\nよろしいですか？");
                    break;
            }
			// For Ps_SUCCESS the text is a delete confirmation prompt rather than an error.
			return errMessage;
		}

		/// <summary>
		/// SideA・SideB フィルタのデバイス数の大きい方を返却する
		/// </summary>
		/// <returns>デバイス数</returns>
		public static unsafe int GetMaxDeviceCount()
		{
			// The filter names are copied to unmanaged memory because GetDeviceCount takes a raw
			// char pointer. Both blocks are freed before the counts are compared.
			IntPtr ptrSideA = Marshal.StringToHGlobalAuto( strFilterNameSideA );
			IntPtr ptrSideB = Marshal.StringToHGlobalAuto( strFilterNameSideB );
			int nCountA = NativeModule.GetDeviceCount( (char*)ptrSideA.ToPointer() );
			int nCountB = NativeModule.GetDeviceCount( (char*)ptrSideB.ToPointer() );
			Marshal.FreeHGlobal( ptrSideA );
			Marshal.FreeHGlobal( ptrSideB );

			// On a tie the SideA count is returned, which equals the SideB count anyway.
			if( nCountA >= nCountB )
			{
				return nCountA;
			}
			return nCountB;
		}
		#endregion

		#region サービス確認処理

        /// <summary>
        /// DTVMediaServer サービス実行チェック
        /// </summary>
        /// <returns>True:DTVMediaServer サービス実行中、False:DTVMediaServer サービス起動してない</returns>
		public static bool CheckDTVMSService()
		{
			ServiceController [] serviceCtlArray;
			ServiceController	serviceCtl;

			// Scans every installed service with an exact, case-sensitive name match. A service
			// that exists but is not in the Running state counts as not running.
			serviceCtlArray = ServiceController.GetServices();
			if( serviceCtlArray != null )
			{
				for( int i = 0; i < serviceCtlArray.Length; i++ ) 
				{
					serviceCtl = serviceCtlArray[i];
					// Only PxDMSService is matched; other services are skipped.
					if( serviceCtl.ServiceName == strPxDMSService )
					{
						if( serviceCtl.Status == System.ServiceProcess.ServiceControllerStatus.Running )
						{
							return true;
						}
					}
				}
			}
			return false;
		}

        /// <summary>
        /// STVXService 存在チェック
        /// </summary>
        /// <returns>true:STVXService 登録済み、false:STVXService 未登録</returns>
		private bool CheckStvxServiceExists()
		{
			ServiceController [] serviceCtlArray;

			// Only checks that the service is registered, not its state. buttonRestore_Click calls
			// this before CheckStvxServiceRunning through &&, so Status is read only for a
			// registered service.
			serviceCtlArray = ServiceController.GetServices();
			if( serviceCtlArray != null )
			{
				for( int i = 0; i < serviceCtlArray.Length; i++ ) 
				{
					if( serviceCtlArray[i].ServiceName == strStvxService )
					{
						return true;
					}
				}
			}
			return false;
		}

        /// <summary>
        /// STVXService 起動チェック
        /// </summary>
        /// <returns>false:STVXService 起動してない、true:STVXService 実行中</returns>
		private bool CheckStvxServiceRunning()
		{
			// The constructor always returns an object, so the null check never fails; the result
			// depends only on Status being Running.
			ServiceController serviceCtl = new ServiceController( strStvxService );

			if( null != serviceCtl ) 
			{
				if( serviceCtl.Status == System.ServiceProcess.ServiceControllerStatus.Running ) 
				{
					return true;
				}
			}
			return false;
		}

        /// <summary>
        /// 共用モニタリングサービス起動制御
        /// </summary>
        /// <param name="bSwitch">
        ///		true     : 実行
        ///		false    : 停止
        /// </param>
		private void ContentSharingMonitoringProcessSwitch( bool bSwitch )
		{
			ServiceCommand nCommand;

			// The Stop/Start value is sent as a custom command number through ExecuteCommand, not
			// through ServiceController.Stop or Start.
			if( false == bSwitch )	// 停止
			{
                nCommand = ServiceCommand.Stop;
			}
			else	// 実行
			{
                nCommand = ServiceCommand.Start;
			}

			// サービス起動制御
			ServiceController serviceCtl = new ServiceController( strCollaborateService );
			// When the collaboration service is not running, nothing is sent, for either bSwitch
			// value.
			if( ( null != serviceCtl ) && ( ServiceControllerStatus.Running == serviceCtl.Status ) )
			{
				serviceCtl.ExecuteCommand( (int)nCommand );
			}
		}

        /// <summary>
        /// コンテンツ共有状態確認
        /// </summary>
        /// <returns>真：共有中、偽：共有していない</returns>
		private bool CheckContentSharing()
		{
            string strRequest;
            string strRead = null;
            // STVXService 起動確認
			ServiceController serviceCtl = new ServiceController( strStvxService );
			// If STVXService is not running, sharing is reported as off without any pipe traffic.
			if( ( null != serviceCtl ) && ( ServiceControllerStatus.Running == serviceCtl.Status ) )
			{
                PipeCommunicator clsSendReceiveNonBlockCom = new PipeCommunicator(PipeMode.Client,
                                                                            strCollaborationPipeName);

                // The shared counter is incremented before use, so each request gets a new
                // commandId that is also passed to Send.
                NativeModule.nSendID++;
                strRequest = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                                "<IsSDKActive commandId=\"" + NativeModule.nSendID + "\" type=\"request\">" +
                                "</IsSDKActive>";

                clsSendReceiveNonBlockCom.Send(strRequest, NativeModule.nSendID);

                // Only a Receive result of 0 is treated as a reply. Any other result falls through
                // to false.
                if (0 == clsSendReceiveNonBlockCom.Receive(ref strRead))
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.XmlResolver = null;
                    xmlDocument.LoadXml(strRead);

                    // Only the first Active element counts, and only an exact inner text of "1"
                    // means sharing is active; "true" or " 1" do not.
                    XmlNodeList activeNodeList = xmlDocument.DocumentElement.GetElementsByTagName("Active");
                    if (activeNodeList != null && 0 < activeNodeList.Count)
                    {
                        XmlNode activeNode = activeNodeList[0];
                        if ("1" == activeNode.InnerText)
                        {
                            return true;
                        }
                    }
                }
                return false;
			}
			return false;
		}
        #endregion

		#region 録画停止・録画情報削除処理

        /// <summary>
        /// 録画情報削除実行処理
        /// </summary>
        /// <param name="nOldValue">数値：現在値</param>
        /// <param name="nNewValue">数値：終了値</param>
        /// <param name="pbCommunicationLost">通信切断発生フラグ</param>
        /// <returns>真または偽</returns>
		unsafe bool RecordInfoDeleteExecution( int nOldValue, int nNewValue, bool *pbCommunicationLost )
		{
			// Splits the caller's range into tenths: RecordStop gets the first eight, deletion the
			// ninth, and re-initialization the tenth. Example: old 0, new 100 gives nValue 10,
			// RecordStop covers 0–80, then progress 90, then 100.
			int nValue = ( nNewValue - nOldValue ) / 10;

			// 録画停止
            if (!RecordStop(nOldValue, nOldValue + ((nValue) * 8), pbCommunicationLost))
			{
					return false;
			}

			// 録画情報削除
            new RecordInfoDeleter().Delete();
			// Deletion runs only after RecordStop returned true; a failed stop has already shown
			// its own message and returned.
			SetProgress( nValue * 9 + nOldValue, true );

			// ユニット抜き差し対策
			RecordDatabase.GetInstance().Initialize( DBInfo.DBWizardInfo );
			// Integer division can leave the final value short of nNewValue. Example: old 0, new
			// 95 gives nValue 9, so the last value set is 90.
			SetProgress( nValue * 10 + nOldValue, true );
			
			return true;
		}

        /// <summary>
        /// 録画停止
        /// </summary>
        /// <param name="nOldValue">数値：現在値</param>
        /// <param name="nNewValue">数値：終了値</param>
        /// <param name="pbCommunicationLost">通信切断発生フラグ</param>
        /// <returns>真または偽</returns>
		unsafe bool RecordStop( int nOldValue, int nNewValue, bool *pbCommunicationLost )
		{
			// Uses the same tenth split as the caller. Example: range 0–80 gives nValue 8, so
			// progress is 8 when the recorder stops and 80 when the stop completes.
			int nValue		= ( nNewValue - nOldValue ) / 10;

			bool bRecordStop = false;
			RecordController ixtevikRecord = RecordController.GetInstance();
			if( null == ixtevikRecord ) 
			{
                System.Windows.Forms.MessageBox.Show(GetMessage(RecordManageStatus.Ps_ERROR));
				return false;
			}
			// The using block disposes the controller on every return inside it, including the
			// error returns.
			using( ixtevikRecord ) 
			{
				// The exclusive flag is cleared before stopping, ahead of both the recording and
				// preparation branches.
				ixtevikRecord.SetExclusive(false);	// 排他フラグ最初閉じる
				if( ixtevikRecord.IsRecording() )
				{
					ixtevikRecord.StopRecording();		// 録画中
				}
				else
				{
					ixtevikRecord.StopPreparation();		// 録画準備
				}

				// Polls up to 120 times with Sleep(1000) between checks, the same count as
				// nStopWaitCount.
				int cou = 120;
				while ( cou-- > 0 ) 
				{
					if( ixtevikRecord.IsStopped() ) 
					{
						SetProgress( nValue + nOldValue, true );
						break;
					}
					NativeModule.Sleep( 1000 );
				}
				
				// Checked again after the loop so a stop that never completed is reported even
				// after every poll ran out.
				if( !ixtevikRecord.IsStopped() ) 
				{
                    System.Windows.Forms.MessageBox.Show(GetMessage(RecordManageStatus.Ps_ERROR));
					return false;
				}

				// ワイヤレスTVユニット判定
				if( AppConfig.IsWirelessTuner )
				{	
					// This calls GetInstance again rather than using ixtevikRecord, and applies
					// only when the config marks a wireless tuner.
					if( RecordController.GetInstance().IsWirelessDisconnected() )
					{
                        System.Windows.Forms.MessageBox.Show(GetMessage(RecordManageStatus.Ps_WTTU_DISCONNECTED));
						return false;
					}		
				}		
		
                // 録画停止完了処理
                int retVal = ixtevikRecord.CompleteStop();
                // A successful stop must be confirmed by CompleteStop before deletion may proceed;
                // any non-success code aborts with a message.
                if (!ResultCode.IsSuccess(retVal))
				{					
					// 録画停止失敗
					RecordManageStatus nStatus = RecordManageStatus.Ps_WTTU_CONNECTION_LOST;
			
					// Return code 81 keeps the connection-lost message and sets the caller's flag.
					// Every other failure code shows the generic error. The pointer must be valid
					// because it is written through directly.
					switch ( retVal )
					{
					// Only this case writes the communication-lost flag; the flag is never reset
					// to false here.
					case 81:				
						*pbCommunicationLost = true;
						break;
					default:
						nStatus = RecordManageStatus.Ps_ERROR;
						break;
					}

					System.Windows.Forms.MessageBox.Show( GetMessage( nStatus ) );
					return false;
				}
				
				// 録画停止正常終了
				bRecordStop = true;

				// Reached only when every stop step succeeded; moves the bar to the end of this
				// method's range.
				SetProgress( nValue * 10 + nOldValue, true );
			}
			return bRecordStop;
		}
		#endregion

        #region イベント処理

        /// <summary>
        /// 名称  : FormRecordManage_Load <br />
        /// 機能  : FormRecordManage_Load イベント処理<br />
        /// 引数  : object sender：イベントソース　　EventArgs e：イベント引数<br />
        /// 戻り値: void：なし<br />
        /// </summary>
        private void FormRecordManage_Load(object sender, System.EventArgs e)
		{
	        ////--------------------------------//
	        ////         初期化処理             //
	        ////--------------------------------//
	        InitInstance();
		}

		/// <summary>
		/// 名称  : buttonRestore_Click	プロセス
		/// 機能  : buttonRestore_Click イベント処理
		/// 引数  : object sender：イベントソース　　EventArgs e：イベント引数
		/// 戻り値: void：なし
		/// </summary>
		private void buttonRestore_Click(object sender, System.EventArgs e)
		{
			// 10 becomes the bar's Maximum. Setting Value back to 10 at the end fills the bar,
			// which is why "100%" is written directly.
			int nProgressVal = 10;
            string strMes;
            uint uiRet;

			// プロセスバー設定
			SetProgress( nProgressVal );

			// Disabling the whole form blocks further clicks during the restore, and DoEvents lets
			// it repaint before the blocking work starts.
			this.Enabled = false;
			System.Windows.Forms.Application.DoEvents();

			// STVXService 存在・起動中
			if( CheckStvxServiceExists() && CheckStvxServiceRunning() )
			{
				// サービス経由で録画復元
				RestoreRecordWithService( this );
			}
			else
			{
				// 録画情報復元
				try
				{
					RecordRestoreExecutor cExec = new RecordRestoreExecutor();
					// The executor's return value is stored as the restore result; 0 means success
					// in the check below.
					uiRecordRetoreFlag = (uint)cExec.Execute();
				}
				catch( System.Exception e1 )
				{
					Debug.WriteLine( e1.ToString() );
					// Any exception maps to the same value as nRestoreResult_Exception. It has no
					// case of its own below, so it is shown as ER003.
					uiRecordRetoreFlag = 8197u;
				}
			}

			// On the service path, the result is whatever value uiRecordRetoreFlag holds after
			// RestoreRecordWithService returns.
			this.Enabled = true;
			this.progressBar1.Value = nProgressVal;
			this.labelProgress.Text = "100%";

			// Mapping: 8196 (nRestoreResult_ER001) gives ER001, 8198 (nRestoreResult_ER002) gives
			// ER002, and 258 or any other non-zero value gives ER003.
			uiRet = uiRecordRetoreFlag;
			if( uiRet == 0u )
			{
				// OK
				System.Windows.Forms.MessageBox.Show( strEndMes);
			}
			else
			{
				// NG
				strMes = strER003;
				// strMes already defaults to ER003, so the 258 branch sets the same code as an
				// unmatched value.
				if( uiRet == 8196u )
				{
					strMes = strER001;
				}
				else if( uiRet == 8198u )
				{					
					strMes = strER002;
				}
				else if( uiRet == 258u )
				{
					strMes = strER003;
				}

				System.Windows.Forms.MessageBox.Show( string.Format( strRestoreMes, strMes ) );
			}

			// The tool exits after one restore, whether it succeeded or failed.
			System.Windows.Forms.Application.Exit();
		}


		/// <summary>
		/// 名称  : buttonEnd_Click	プロセス
		/// 機能  : buttonEnd_Click イベント処理
		/// 引数  : object sender：イベントソース　　EventArgs e：イベント引数
		/// 戻り値: void：なし
		/// </summary>
		private void buttonEnd_Click(object sender, System.EventArgs e)
		{
			// Ends the message loop and so closes the tool.
			System.Windows.Forms.Application.Exit();
		}

		/// <summary>
		/// プログレスバーを初期化する。
		/// </summary>
		/// <param name="nPro">数値：プログレスバー</param>
		private void SetProgress( int nPro )
		{
			progressBar1.Visible = true;
			// Sets the Maximum that the two-argument overload divides by, so call this first when
			// starting a new range of work.
			progressBar1.Maximum = nPro;
			progressBar1.Value = 0;
			progressBar1.Step = 1;
			labelProgress.Text = "0％";
		}

		/// <summary>
		/// プログレスバーを設定する。
		/// </summary>
		/// <param name="nPro">数値：プログレスバー</param>
		/// <param name="b">真または偽：更新</param>
		private void SetProgress( int nPro, bool b )
		{
			progressBar1.Visible = true;
			// Value must lie between 0 and Maximum, or the ProgressBar throws.
			progressBar1.Value = nPro;
			if( b == true )
			{
				progressBar1.Refresh();
			}
			// Integer division truncates the percentage. Example: Maximum 100 and nPro 45 gives
			// "45％"; Maximum 30 and nPro 10 gives "33％".
			int n = ( nPro * 100 ) / progressBar1.Maximum;
			labelProgress.Text = n + "％";
		}
		#endregion
	}
}
