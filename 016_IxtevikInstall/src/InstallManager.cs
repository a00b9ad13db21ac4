/*
 * Drives the installation. VerifyPlatform checks the OS and its edition, finds the boards the
 * native probe recognizes, and fills the task list with one driver installer per board followed by
 * the application installer. Install then runs DoInstall through a delegate on a thread-pool
 * thread and waits for it. DoInstall shuts down the running application once and works through the
 * tasks in list order, reporting progress, errors and confirmations through the MessageManager.
 * VerifyPlatform must run first, because with an empty list DoInstall does nothing and returns
 * true.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using Microsoft.Win32;
using System.IO;
using Ixtevik.Install.Common;
using Ixtevik.Install.Settings;
using Ixtevik.Install.Platform;
using Ixtevik.Install.Install;

namespace Ixtevik.Install
{
	/// <summary>
	/// インストール処理を受け持つマネージャクラス。
	/// </summary>
	internal class InstallManager
	{
		private delegate bool InstallDelegate();
		/// <summary>
		/// 再起動の必要があるかどうかのフラグ。<br/>
		/// TRUEで再起動が必要、FALSEで不要。
		/// </summary>
		public static bool rebootFlag = false;
		/// <summary>
		/// StationTV_Xのプロセス名（拡張子なしのファイル名）。
		/// </summary>
		private static string STVX_PROCESS_NAME = "StationTV_X";

		private MessageManager messageManager;
		/// <summary>
		/// Filled only by VerifyPlatform, which appends on every call, so calling it twice repeats
		/// every task.
		/// </summary>
		private List<BaseInstaller> taskList = new List<BaseInstaller>();

		/// <summary>
		/// インストール処理に関するメッセージ処理や確認処理を
		/// 行うクラスを指定して、インストールマネージャを構築。
		/// </summary>
		/// <param name="messageManager">
		/// インストール処理に関するメッセージ処理や確認処理を行うクラスオブジェクト。
		/// </param>
		public InstallManager(MessageManager messageManager)
		{
			this.messageManager = messageManager;
		}

		/// <summary>
		/// インストールする環境（OS・ドライバ対象となるデバイス）を確認する。
		/// </summary>
		/// <returns>
		/// 環境を確認OKならTRUE、問題があればFALSE。
		/// </returns>
		public bool VerifyPlatform()
		{
			if (!OSChecker.IsMoreWindows7())
			{ // 動作OSのバージョンを確認
				NotifyError(MessageManager.UNSUPPORTED_OS_MESSAGE_NOXP_NOVISTA);
				return false;
			}
			if (!OSChecker.IsValidOSEdition())
			{ // 動作デスクトップOSのエディションを確認
				NotifyError(MessageManager.UNSUPPORTED_OS_MESSAGE_NOXP_NOVISTA);
				return false;
			}
			BoardType[] checkTypeList = ProductSettings.SupportedBoards;
			if (checkTypeList == null || checkTypeList.Length == 0)
			{
				// With no supported board types the check fails without raising any error message.
				return false;
			}
			// 搭載ボード情報を取得。
			Dictionary<BoardType, BoardStatus> validBoards = BoardUtility.GetRecognizedBoard(checkTypeList);
			if (validBoards == null || validBoards.Count == 0)
			{ // 搭載ボードがなければ
				NotifyError(MessageManager.NOT_EXIST_BOARD_MESSAGE);
				return false;
			}
			// ボードの存在可否に応じて、ドライバインストーラのタスクリストを作成。
			foreach (KeyValuePair<BoardType, BoardStatus> validBoard in validBoards)
			{
				DigtalDriverInstaller dInstaller = new DigtalDriverInstaller(validBoard.Key);
				dInstaller.BoardStatus = validBoard.Value;
				taskList.Add(dInstaller);
			}
			// The application installer is added last, so the drivers install before it.
			taskList.Add(new AppInstaller());
			return true;
		}

		/// <summary>
		/// 非同期からの戻りを調整して、インストール処理を行う。
		/// </summary>
		/// <param name="msTimeout">タイムアウト時間。</param>
		/// <returns>
		/// インストール完了時はTRUE、失敗時はFALSE。
		/// </returns>
		public bool Install(int msTimeout)
		{
			IAsyncResult ar = this.BeginInstall(null);
			// A negative timeout waits without limit, and zero only tests whether DoInstall has
			// already finished.
			if (msTimeout < 0)
			{
				ar.AsyncWaitHandle.WaitOne();
			}
			else
			{
				ar.AsyncWaitHandle.WaitOne(msTimeout, false);
			}
			if (!ar.IsCompleted)
			{ // タイムアウト
				// On timeout false is returned, but DoInstall is not stopped and keeps running on
				// its thread.
				return false;
			}
			return this.EndInstall(ar);
		}

		/// <summary>
		/// インストール処理を非同期で実行。
		/// </summary>
		/// <param name="callback">
		/// インストール処理が完了したときに呼ぶコールバック関数。<br/>
		/// インストール完了を待たずに返る。
		/// </param>
		/// <returns>
		/// 非同期結果（完了しているかどうか、戻り値を取得可否）。
		/// </returns>
		public IAsyncResult BeginInstall(AsyncCallback callback)
		{
			InstallDelegate del = new InstallDelegate(this.DoInstall);
			// BeginInvoke runs DoInstall on a thread-pool thread, and the callback, if one is
			// given, runs there when DoInstall finishes.
			return del.BeginInvoke(callback, null);
		}

		/// <summary>
		/// インストール処理の非同期結果を取得。
		/// </summary>
		/// <param name="ar">BeginInstallから戻された非同期結果オブジェクト。</param>
		/// <returns>インストール完了ならTRUE、失敗ならFALSE。</returns>
		public bool EndInstall(IAsyncResult ar)
		{
			if (ar == null)
			{
				return false;
			}
			// ar must come from BeginInstall, because the delegate is recovered from the remoting
			// AsyncResult. EndInvoke blocks until DoInstall returns and then yields its result.
			InstallDelegate del = (InstallDelegate)((AsyncResult)ar).AsyncDelegate;
			return del.EndInvoke(ar);
		}

		/// <summary>
		/// 指定したプロセス名のプロセスが存在するかを確認する。
		/// </summary>
		/// <param name="proc">プロセス名。</param>
		/// <returns>
		/// プロセスを存在している場合：true<br/>
		/// プロセスを存在しない場合：false
		/// </returns>
		private static bool IsProcessExists(string proc)
		{
			Process[] prs = Process.GetProcessesByName(proc);
			if (prs != null && prs.Length > 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// STVXのランチャーへのパスを取得する。
		/// </summary>
		/// <param name="launcherPath">
		/// STVXのランチャーへのパスの格納先。
		/// </param>
		/// <returns>
		/// STVXのランチャーパスが取得できたら：true<br/>
		/// STVXのランチャーパスが取得できなかったら：false
		/// </returns>
		private static bool GetSTVLauncherPath(out string launcherPath)
		{
			const string STVX_REGISTRY_KEY = @"SOFTWARE\IXTEVIK\StationTV_X";
			string appPath = String.Empty;
			string launcherName = string.Empty;
			launcherPath = string.Empty;
			try
			{
				// A missing key leaves rkey null, and a missing value makes Path.Combine throw;
				// both end in the catch and return false.
				RegistryKey rkey = Registry.LocalMachine.OpenSubKey(STVX_REGISTRY_KEY);
				appPath = rkey.GetValue("AppPath") as string;
				launcherName = rkey.GetValue("STVLauncherName") as string;
				rkey.Close();
				launcherPath = Path.Combine(appPath, launcherName);
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// StationTVXを構成実行ファイルを終了させる。
		/// </summary>
		/// <param name="stvLauncherPath">
		/// STVXのランチャーへのパス。
		/// </param>
		/// <returns>
		/// STVXを終了できたら：true<br/>
		/// STVXを終了できなかったら：false
		/// </returns>
		private static bool FinishStationTVX(string stvLauncherPath)
		{
			try
			{
				Process proc = new Process();
				// ランチャーのファイル名とコマンドライン引数を指定する
				proc.StartInfo.FileName = stvLauncherPath;
				// The launcher is asked to shut the application down and is given 15 seconds. A
				// negative exit code counts as failure, and on timeout the launcher process itself
				// is killed.
				proc.StartInfo.Arguments = "FINISHSTVX";
				proc.Start();
				if (proc.HasExited || proc.WaitForExit(15000))
				{
					if (proc.ExitCode < 0)
					{
						return false;
					}
				}
				else
				{
					proc.Kill();
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// 起動しているアプリケーションを終了させる。
		/// </summary>
		/// <returns>
		/// アプリケーションを終了できたら：true<br/>
		/// アプリケーションを終了できなかったら：false
		/// </returns>
		private static bool FinishApplication()
		{
			// When no process with this name is running, nothing is read from the registry and the
			// result is true.
			if (IsProcessExists(InstallManager.STVX_PROCESS_NAME))
			{
				string stvLauncher = string.Empty;
				if (!GetSTVLauncherPath(out stvLauncher))
				{
					return false;
				}
				if (!FinishStationTVX(stvLauncher))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// インストール処理を行う。
		/// </summary>
		/// <returns>
		/// 必要なインストールがすべて完了したらTRUE、
		/// 失敗か中止されたらFALSE。
		/// </returns>
		private bool DoInstall()
		{
			if (taskList == null)
			{
				return false;
			}
			try
			{
				bool appFinished = false;
				foreach (BaseInstaller installer in taskList)
				{
					// 起動中のアプリケーションを最初に一度だけ終了させる。
					if (!appFinished)
					{
						// appFinished stays true after the first pass, so the shutdown runs once,
						// and a failure aborts before any task installs.
						appFinished = FinishApplication();
						if (!appFinished)
						{
							NotifyStatus(installer.AddPrefixMessage(MessageManager.ERROR_MESSAGE));
							NotifyError(installer.AddPrefixMessage(MessageManager.CANNOT_FINISH_APPLICATION));
							return false;
						}
					}
					if (installer is AppInstaller)
					{
						NotifyStatus(MessageManager.STARTUP_MESSAGE_FOR_APP);
					}
					else if (installer is DriverInstaller)
					{
						NotifyStatus(MessageManager.STARTUP_MESSAGE_FOR_DRIVER);
					}
					bool result = false;
					// A conflicting product stops the whole run, including the tasks after this
					// one.
					if (installer.ExistOtherProduct())
					{ // 競合するバージョンがインストール済み
						NotifyStatus(installer.AddPrefixMessage(MessageManager.ERROR_MESSAGE));
						NotifyError(installer.AddPrefixMessage(MessageManager.OTHER_EXIST_MESSAGE));
						return false;
					}
					// When ExistLatestVersion(true) holds, driver tasks are skipped. The
					// application task is skipped only if ExistLatestVersion(false) is false;
					// otherwise the run aborts with the already-installed message.
					if (installer.ExistLatestVersion(true))
					{ // 最新バージョンがインストール済み
						if (!(installer is AppInstaller))
						{
							continue;
						}
						if (!installer.ExistLatestVersion(false))
						{
							continue;
						}
						NotifyStatus(installer.AddPrefixMessage(MessageManager.ERROR_MESSAGE));
						NotifyError(installer.AddPrefixMessage(MessageManager.ALREADY_EXIST_MESSAGE));
						return false;
					}
					bool isUpdate = false;
					// Only the application task can update. An earlier version prompts the user,
					// and a refusal or a missing handler aborts with a status message but no error
					// dialog.
					if (installer is AppInstaller)
					{
						if (installer.ExistEarlierVersion())
						{ // 古いバージョンがインストール済みならアップデートを確認
							result = Confirm(installer.AddPrefixMessage(MessageManager.UPDATE_OKCANCEL_MESSAGE));
							if (result)
							{
								isUpdate = true;
							}
							else
							{
								NotifyStatus(installer.AddPrefixMessage(MessageManager.ERROR_MESSAGE));
								return false;
							}
						}
					}
					if (isUpdate)
					{
						result = installer.Update();
					}
					else
					{
						result = installer.Install();
					}
					if (!result)
					{
						NotifyStatus(installer.AddPrefixMessage(MessageManager.ERROR_MESSAGE));
						return false;
					}
					NotifyStatus(installer.AddPrefixMessage(MessageManager.FINISH_MESSAGE));
					// Set after any successful task and never reset here; the field is static, so
					// all instances share it.
					rebootFlag = true;
					// A stop request is honoured only after a task completes, and it ends the run
					// with true.
					if (InstallForm.stopInstallFlag)
					{
						break;
					}
					// The three-second pause also follows the last task. Skipped tasks reach
					// neither this pause nor the stop check.
					System.Threading.Thread.Sleep(3000);
				}
			}
			catch (Exception)
			{
				// Any exception thrown by an installer ends the run with false and no message.
				return false;
			}
			return true;
		}

		/// <summary>
		/// These helpers do nothing when no MessageManager was given. Confirm then returns false,
		/// which DoInstall treats as a refusal.
		/// </summary>
		private void NotifyError(string message)
		{
			if (this.messageManager != null)
			{
				this.messageManager.NotifyError(message);
			}
		}

		private void NotifyStatus(string message)
		{
			if (this.messageManager != null)
			{
				this.messageManager.NotitfyStatus(message);
			}
		}

		private bool Confirm(string message)
		{
			if (this.messageManager != null)
			{
				return this.messageManager.Confirm(message);
			}
			return false;
		}
	}
}
