/*
 * Integer result codes returned by model operations: 0 means success, 1 means general failure, and
 * 1001 to 1006 mark specific unsupported or missing cases.
 */
namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// モデル内部処理の結果コード
	/// </summary>
	public static class AppConst
	{
		public const int kProcSucceeded = 0;
		public const int kProcFailed = 1;
		public const int kProcNotSupported = 1001;
		public const int kProcSlaveNotSupport = 1002;
		public const int kProcNotDetect = 1003;
		public const int kProcNoData = 1004;
		public const int kProcRemotenoNoExist = 1005;
		public const int kProcOffAirTimeManagement = 1006;
	}
}
