/*
 * Answers questions about the running Windows: version thresholds, service pack, process bitness
 * and desktop edition. The IsMore checks compare Environment.OSVersion against a major.minor
 * threshold through IsSupportedOS, and each caches its answer in a nullable static so later calls
 * reuse the first result. Windows 10 is detected from the registry instead. Edition checks go
 * through GetVersionEx and then GetProductInfo.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Ixtevik.Install.Platform
{
	public class OSChecker
	{
		/// <summary>
		/// Field order and sizes must follow the Win32 OSVERSIONINFOEXA layout, because
		/// GetVersionExA fills the struct in place; the 128-character buffer marshals as 128 bytes
		/// under the default ANSI char set.
		/// </summary>
		public struct OSVERSIONINFOEX
		{
			public int dwOSVersionInfoSize;
			public int dwMajorVersion;
			public int dwMinorVersion;
			public int dwBuildNumber;
			public int dwPlatformId;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
			public string szCSDVersion;
			public short wServicePackMajor;
			public short wServicePackMinor;
			public short wSuiteMask;
			public byte wProductType;
			public byte wReserved;
		}

		// 以下、Win32 の定義より。
		private const uint PRODUCT_UNDEFINED = 0;
		private const uint PRODUCT_ULTIMATE = 1;
		private const uint PRODUCT_HOME_BASIC = 2;
		private const uint PRODUCT_HOME_PREMIUM = 3;
		private const uint PRODUCT_BUSINESS = 6;
		private const uint PRODUCT_PROFESSIONAL = 48;
		private const uint PRODUCT_CORE = 101;
		private const uint PRODUCT_PROFESSIONAL_WMC = 103;

		/// <summary>
		/// WINDOWS7 stands for Windows 7 or later, VISTA for Vista, and XP for anything older.
		/// </summary>
		public enum OSMode : int
		{
			NONE = 0,
			WINDOWS7,
			VISTA,
			XP
		}
		/// <summary>
		/// Filled by GetOS on its first call and returned unchanged afterwards.
		/// </summary>
		public static OSMode	OS = OSMode.NONE;

		static private Nullable<bool> isWindows10 = null;
		static private Nullable<bool> isWindows8 = null;
		static private Nullable<bool> isWindows7 = null;
		static private Nullable<bool> isVista = null;
		static private Nullable<bool> isXP = null;

		[DllImport("kernel32.dll", EntryPoint = "IsWow64Process",
			CallingConvention = CallingConvention.StdCall)]
		public static extern bool IsWow64Process(
			IntPtr hProcess,
			out bool Wow64Process);

		/// <summary>
		/// OSのエディションを取得する
		/// </summary>
		/// <param name="dwOSMajorVersion">OSのメジャーバージョン</param>
		/// <param name="dwOSMinorVersion">OSのマイナーバージョン</param>
		/// <param name="dwSpMajorVersion">サービスパックのメジャーバージョン</param>
		/// <param name="dwSpMinorVersion">サービスパックのマイナーバージョン</param>
		/// <param name="pdwReturnedProductType">エディションの格納先</param>
		/// <returns>取得できたらTRUE。</returns>
		[DllImport("kernel32.dll", EntryPoint = "GetProductInfo")]
		public static extern bool GetProductInfo(
			int dwOSMajorVersion,
			int dwOSMinorVersion,
			int dwSpMajorVersion,
			int dwSpMinorVersion,
			out uint pdwReturnedProductType);

        /// <summary>
        /// OSのバージョン情報を取得する。
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetVersionExA")]
		public static extern int GetVersionEx(
			ref OSVERSIONINFOEX os);

		public static OSMode GetOS()
		{
			if (OS == OSMode.NONE)
			{
				// Thresholds are tested from newest to oldest, so any later Windows also maps to
				// WINDOWS7.
				if (IsMoreWindows7())
				{
					OS = OSMode.WINDOWS7;
				}
				else if (IsMoreVista())
				{
					OS = OSMode.VISTA;
				}
				else
				{
					OS = OSMode.XP;
				}
 
			}
			return OS;
		}

		/// <summary>
		/// OSがWindows10以降であるかを調べる。
		/// CurrentMajorVersionNumber は Windows10 から書かれ、Environment.OSVersion と違い
		/// マニフェストで頭打ちにならない。
		/// </summary>
		/// <returns>Windows10以降ならTRUE。</returns>
		public static bool IsWin10OrOver()
		{
			if (isWindows10 == null)
			{
				object major = null;
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
				{
					if (key != null)
					{
						major = key.GetValue("CurrentMajorVersionNumber");
					}
				}
				// The value is a DWORD, which the registry API returns as an int; a missing key or
				// value gives false.
				isWindows10 = (major is int) && ((int)major >= 10);
			}

			return (bool)isWindows10;
		}

		public static bool IsMoreWindows8()
		{
			if (isWindows8 == null)
			{
				OperatingSystem winId = new OperatingSystem(PlatformID.Win32NT, new Version(6, 2));
				isWindows8 = IsSupportedOS(winId);
				return (bool)isWindows8;
			}

			return (bool)isWindows8;
		}

		/// <summary>
		/// OSがWindows7以降であるかを調べる。
		/// </summary>
		/// <returns>Windows7以降ならTRUE。</returns>
		public static bool IsMoreWindows7()
		{
			if (isWindows7 == null)
			{
				OperatingSystem winId = new OperatingSystem(PlatformID.Win32NT, new Version(6, 1));
				isWindows7 = IsSupportedOS(winId);
				return (bool)isWindows7;
			}

			return (bool)isWindows7;
		}

		public static bool IsMoreVista()
		{
			if (isVista == null)
			{
				OperatingSystem winId = new OperatingSystem(PlatformID.Win32NT, new Version(6, 0));
				isVista = IsSupportedOS(winId);
				return (bool)isVista;
			}

			return (bool)isVista;
		}

		/// <summary>
		/// OSがVista SP2以降であるかを調べる。
		/// </summary>
		/// <returns>Vista SP2以降ならTRUE。</returns>
		public static bool IsStrictVista()
		{
			// Any OS at 6.0 or above passes the first test, so this is also true on a later
			// Windows whose service pack string yields 2 or more.
			return IsMoreVista() && IsMoreSP2();
		}

		public static bool IsMoreXP()
		{
			if (isXP == null)
			{
				OperatingSystem winId = new OperatingSystem(PlatformID.Win32NT, new Version(5, 1));
				isXP = IsSupportedOS(winId);
				return (bool)isXP;
			}

			return (bool)isXP;
		}

        /// <summary>
        /// WoW64=サポート外
        /// </summary>
        /// <returns>WoW64上で動作していればTRUE。</returns>
        public static bool IsWoW64()
        {
            bool is64bitOS = false;
            // IsWow64Process sets its flag only for a 32-bit process on 64-bit Windows, and a
            // failed call is reported as false.
            bool ret = IsWow64Process(
                System.Diagnostics.Process.GetCurrentProcess().Handle
                , out is64bitOS);
            if (!ret)
            {
                return false;
            }
            if (is64bitOS)
            {
                return true;
            }
            return false;
        }

		/// <summary>
		/// ディスクトップOSのエディションが適切であるかを調べる。
		/// </summary>
		/// <returns>適切なエディションならTRUE。</returns>
		public static bool IsValidOSEdition()
		{
			bool ret = false;
			uint type = GetOSEdition();

			switch (type)
			{
				// PRODUCT_UNDEFINED is accepted, and GetOSEdition returns it before Vista and
				// whenever either API call fails, so those cases pass.
				case PRODUCT_UNDEFINED:
					ret = true;
					break;
				case PRODUCT_ULTIMATE:
					ret = true;
					break;
				// Home Basic is the only listed edition that is rejected, and every unlisted
				// edition is rejected by default.
				case PRODUCT_HOME_BASIC:
					break;
				case PRODUCT_HOME_PREMIUM:
					ret = true;
					break;
				case PRODUCT_BUSINESS:
					ret = true;
					break;
				case PRODUCT_PROFESSIONAL:
					ret = true;
					break;
				case PRODUCT_CORE:
					ret = true;
					break;
				case PRODUCT_PROFESSIONAL_WMC:
					ret = true;
					break;
				default:
					ret = false;
					break;
			}
			return ret;
		}

		private static bool IsSupportedOS(OperatingSystem targetOS)
		{
			if (targetOS == null)
			{
				return false;
			}

			OperatingSystem osi = Environment.OSVersion;
			if (osi.Platform != targetOS.Platform)
			{
				return false;
			}

			// Only major and minor are compared. For target 6.1, a reported 6.2 passes on minor,
			// 10.0 passes on major, and 6.0 fails.
			if (osi.Version.Major < targetOS.Version.Major)
			{
				return false;
			}

			if (osi.Version.Major > targetOS.Version.Major)
			{
				return true;
			}

			if (osi.Version.Minor < targetOS.Version.Minor)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// 32bitOSであるかを調べる。
		/// </summary>
		/// <returns>32bitOSならTRUE。</returns>
		private static bool Is32BitOS()
		{
			if (IsWoW64())
			{
				return false;
			}
			// A 4-byte pointer means a 32-bit process, and with WoW64 already excluded, the OS
			// itself is 32-bit.
			if (System.IntPtr.Size == 4)
			{
				return true;
			}
			return false;
		}

		private static bool IsMoreSP2()
		{
			string svrpack = Environment.OSVersion.ServicePack;
			if (string.IsNullOrEmpty(svrpack))
			{
				return false;
			}

			// Skips as many characters as 'Service Pack' has (12) without checking them, so
			// 'Service Pack 2' leaves '2' and passes, while 'Service Pack 1' fails.
			int offset = "Service Pack".Length;
			if (svrpack.Length < offset)
			{
				return false;
			}

			string svrnum = svrpack.Substring(offset).Trim();
			if (string.IsNullOrEmpty(svrnum))
			{
				return false;
			}
			int num = 0;
			if (!int.TryParse(svrnum, out num))
			{
				return false;
			}

			if (num < 2)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// OSのエディション情報を取得します
		/// </summary>
		/// <returns>エディション。取得できなければPRODUCT_UNDEFINED。</returns>
		private static uint GetOSEdition()
		{
			if (!IsMoreVista())
			{
				return PRODUCT_UNDEFINED;
			}

			// 156 is the marshaled OSVERSIONINFOEXA size: five ints (20 bytes), 128 characters,
			// three shorts (6 bytes) and two bytes. 148 stops after the character buffer and is
			// the older OSVERSIONINFOA size.
			short VERSIONINFOEX_SIZE = 156;
			short VERSIONINFOEX_SIZE_OLD = 148;

			OSVERSIONINFOEX info = new OSVERSIONINFOEX();
			info.dwOSVersionInfoSize = VERSIONINFOEX_SIZE;

			int ret = GetVersionEx(ref info);

			// XP以前では拡張されたデータ構造サイズでは呼び出せないため、
			// もしも失敗したら構造サイズ変更して取り直す。
			if (ret == 0) // ret==0 ・・・失敗
			{
				info.dwOSVersionInfoSize = VERSIONINFOEX_SIZE_OLD;
				ret = GetVersionEx(ref info);
				if (ret == 0)
				{
					return PRODUCT_UNDEFINED;
				}
			}

			uint type = PRODUCT_UNDEFINED;
			// The version and service-pack numbers passed here come from a successful GetVersionEx
			// call.
			bool gotInfo = GetProductInfo(info.dwMajorVersion, info.dwMinorVersion,
				info.wServicePackMajor, info.wServicePackMinor, out type);

			if (!gotInfo)
			{
				return PRODUCT_UNDEFINED;
			}
			return type;
		}
	}
}
