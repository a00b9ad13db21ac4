/*
 * Maps each supported board type to the hardware ID strings passed to the driver-status check.
 * Each known type yields a one-element array, and any other type yields null, which callers must
 * handle.
 */
namespace Ixtevik.Install.Common
{
	/// <summary>
	/// 搭載しているボードの種類ごとにボードのハードウェアIDを持つクラス。
	/// </summary>
	internal class BoardHWID
	{
		public static string[] GetHWIDString(BoardType type)
		{
			switch (type)
			{
				case BoardType.PIX_DT230:
					return new string[] { HWID_PIX_DT230 };
				case BoardType.PIX_DT260:
					return new string[] { HWID_PIX_DT260 };
				case BoardType.PIX_DT460:
					return new string[] { HWID_PIX_DT460 };
				case BoardType.PIX_DT295:
					return new string[] { HWID_PIX_DT295 };
				case BoardType.PIX_DT295W:
					return new string[] { HWID_PIX_DT295W };
				default:
					return null;
			}
		}

		/// <summary>
		/// PCI IDs follow the Windows VEN/DEV/SUBSYS/REV hardware ID form, and USB IDs follow the
		/// VID/PID/REV form.
		/// </summary>
		private static readonly string HWID_PIX_DT230 = @"PCI\VEN_10CF&DEV_2036&SUBSYS_18941718&REV_00";
		private static readonly string HWID_PIX_DT260 = @"PCI\VEN_10CF&DEV_2036&SUBSYS_193C1718&REV_00";
		private static readonly string HWID_PIX_DT460 = @"PCI\VEN_10CF&DEV_2038&SUBSYS_9ABC1718&REV_00";
		private static readonly string HWID_PIX_DT295 = @"USB\VID_06B8&PID_103B&REV_0100";
		private static readonly string HWID_PIX_DT295W = @"USB\VID_06B8&PID_103C&REV_0100";
	}
}
