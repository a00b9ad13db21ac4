/*
 * Stops and starts one Windows service by name through ServiceController, waiting up to 30 seconds
 * for it to reach the target state. Stop and Run treat a state that is already reached as success.
 * When a transition is already pending, they wait for it without sending the command again.
 * Whether the service is installed is checked by walking the full service list. Failures are
 * logged through AppTrace and turned into a bool or a StartupStatus instead of being thrown.
 */
using System;
using System.ServiceProcess;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// 受信機サービス (Windows サービス) の停止と起動 (設定の初期化後の再起動に使う)
	/// </summary>
	public static class ServiceUtility
	{
		/// <summary>
		/// 起動の結果
		/// </summary>
		public enum StartupStatus
		{
			/// <summary>起動した (既に起動していた)</summary>
			Started,
			/// <summary>サービスがインストールされていない</summary>
			NotInstalled,
			/// <summary>待ち時間内に起動しなかった</summary>
			Timeout,
			/// <summary>起動に失敗した</summary>
			Failed,
		}

		/// <summary>
		/// 受信機サービスの名前 (RecordManageTool が止めるサービスと同じ)
		/// </summary>
		public const string SERVICE_NAME = "STVXService";

		/// <summary>
		/// 停止・起動を待つ時間
		/// </summary>
		private static readonly TimeSpan WAIT_TIME = TimeSpan.FromSeconds(30);

		/// <summary>
		/// サービスを停止する
		/// </summary>
		/// <returns>停止した (インストールされていない、既に停止していた場合も true)</returns>
		public static bool Stop()
		{
			try
			{
				using (ServiceController service = new ServiceController(SERVICE_NAME))
				{
					if (service.Status == ServiceControllerStatus.Stopped)
					{
						return true;
					}
					if (service.Status != ServiceControllerStatus.StopPending)
					{
						service.Stop();
					}
					// If the state is not reached within WAIT_TIME, this throws
					// System.ServiceProcess.TimeoutException, which the catch below turns into
					// false.
					service.WaitForStatus(ServiceControllerStatus.Stopped, WAIT_TIME);
					return true;
				}
			}
			catch (InvalidOperationException ex)
			{
				// サービスが無い
				AppTrace.Error("ServiceUtility.Stop: " + ex.Message, "[M:Service]");
				// A service that cannot be opened counts as stopped when it is not installed. If
				// it is installed, the failure stands and false is returned.
				return !IsInstalled();
			}
			catch (System.ServiceProcess.TimeoutException ex)
			{
				AppTrace.Error("ServiceUtility.Stop: " + ex.Message, "[M:Service]");
				return false;
			}
			catch (Exception ex)
			{
				AppTrace.Error("ServiceUtility.Stop: " + ex.ToString(), "[M:Service]");
				return false;
			}
		}

		/// <summary>
		/// サービスを起動して起動するまで待つ
		/// </summary>
		public static StartupStatus Run()
		{
			// Checking first lets a missing service be reported as NotInstalled instead of falling
			// into the Failed branch.
			if (!IsInstalled())
			{
				AppTrace.Error("ServiceUtility.Run: not installed", "[M:Service]");
				return StartupStatus.NotInstalled;
			}
			try
			{
				using (ServiceController service = new ServiceController(SERVICE_NAME))
				{
					if (service.Status == ServiceControllerStatus.Running)
					{
						return StartupStatus.Started;
					}
					if (service.Status != ServiceControllerStatus.StartPending)
					{
						service.Start();
					}
					service.WaitForStatus(ServiceControllerStatus.Running, WAIT_TIME);
					return StartupStatus.Started;
				}
			}
			catch (System.ServiceProcess.TimeoutException ex)
			{
				AppTrace.Error("ServiceUtility.Run: " + ex.Message, "[M:Service]");
				return StartupStatus.Timeout;
			}
			catch (Exception ex)
			{
				AppTrace.Error("ServiceUtility.Run: " + ex.ToString(), "[M:Service]");
				return StartupStatus.Failed;
			}
		}

		/// <summary>
		/// サービスがインストールされているか
		/// </summary>
		private static bool IsInstalled()
		{
			try
			{
				foreach (ServiceController service in ServiceController.GetServices())
				{
					// Each enumerated controller is disposed, including the matching one on the
					// early return.
					using (service)
					{
						if (string.Equals(service.ServiceName, SERVICE_NAME, StringComparison.OrdinalIgnoreCase))
						{
							return true;
						}
					}
				}
			}
			catch (Exception ex)
			{
				AppTrace.Error("ServiceUtility.IsInstalled: " + ex.Message, "[M:Service]");
			}
			// An enumeration failure is treated as not installed, so Run then reports NotInstalled
			// and Stop's InvalidOperationException branch returns true.
			return false;
		}
	}
}
