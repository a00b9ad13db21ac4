/*
 * P/Invoke declarations for the Win32 functions the model calls: process shutdown order, WOW64
 * file-system redirection, memory status, wave-out volume, screen metrics, event creation and
 * waiting, and child-window enumeration. With SetLastError set, callers can read the Win32 error
 * through Marshal.GetLastWin32Error after a failure. Return values marked MarshalAs Bool are the
 * 4-byte Win32 BOOL.
 */
using System;
using System.Runtime.InteropServices;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// モデルが使う Win32 API
	/// </summary>
	public static class WinApi
	{
		/// <summary>
		/// The field order must match the native structure. dwLength must be set to Marshal.SizeOf
		/// of this struct before GlobalMemoryStatusEx is called.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct MEMORYSTATUSEX
		{
			public uint dwLength;
			public uint dwMemoryLoad;
			public ulong ullTotalPhys;
			public ulong ullAvailPhys;
			public ulong ullTotalPageFile;
			public ulong ullAvailPageFile;
			public ulong ullTotalVirtual;
			public ulong ullAvailVirtual;
			public ulong ullAvailExtendedVirtual;
		}

		[DllImport("kernel32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool SetProcessShutdownParameters(uint dwLevel, uint dwFlags);

		/// <summary>
		/// The value written to ptr must be passed back to Wow64RevertWow64FsRedirection on the
		/// same thread.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern int Wow64DisableWow64FsRedirection(ref IntPtr ptr);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern int Wow64RevertWow64FsRedirection(IntPtr ptr);

		[DllImport("kernel32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool GlobalMemoryStatusEx(ref MEMORYSTATUSEX lpBuffer);

		/// <summary>
		/// Returns 0 on success. The low word of dwVolume is the left channel and the high word is
		/// the right, each 0 to 0xFFFF.
		/// </summary>
		[DllImport("winmm.dll")]
		public static extern int waveOutGetVolume(IntPtr hwo, out uint dwVolume);

		public const int SM_CXSCREEN = 0;
		public const int SM_CYSCREEN = 1;

		[DllImport("user32.dll")]
		public static extern int GetSystemMetrics(int nIndex);

		/// <summary>
		/// WaitForMultipleObjects returns WAIT_OBJECT_0 plus the index of the signalled handle, or
		/// WAIT_TIMEOUT when none is signalled in time.
		/// </summary>
		public const uint WAIT_OBJECT_0 = 0x00000000;
		public const uint WAIT_TIMEOUT = 0x00000102;

		/// <summary>
		/// CharSet.Unicode binds to CreateEventW. IntPtr.Zero is returned on failure.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		public static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);

		[DllImport("kernel32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ResetEvent(IntPtr hEvent);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern uint WaitForMultipleObjects(uint nCount, IntPtr[] lpHandles, bool bWaitAll, uint dwMilliseconds);

		/// <summary>EnumChildWindows が子ウィンドウごとに呼ぶ (false で列挙を止める)</summary>
		public delegate bool EnumWindowsProc(IntPtr hWnd, int lParam);

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool EnumChildWindows(IntPtr hWndParent, EnumWindowsProc lpEnumFunc, int lParam);
	}
}
