/*
 * Guards against a second installer instance by using a named kernel mutex in the Global
 * namespace, which spans all sessions.
 */
using System;
using System.Runtime.InteropServices;

namespace Ixtevik.Install
{
	/// <summary>
	/// インストーラーを多重起動を防ぐためのミューテックス。
	/// </summary>
	internal class Mutex
	{
		private static readonly string MUTEX_STRING = @"Global\InstallMenuMutex";
		private const int ERROR_ALREADY_EXISTS = 183;
		
		/// <summary>
		/// インストーラー起動時のミューテックスを作成する。
		/// </summary>
		/// <returns>成功：true、失敗：false</returns>
		public static bool Create()
		{
			IntPtr mutexAttr = new IntPtr(0);
			IntPtr mutexHandle = new IntPtr(0);
			mutexHandle = CreateMutex(mutexAttr, true, MUTEX_STRING);
			if (mutexHandle != IntPtr.Zero)
			{
				int errCode = Marshal.GetLastWin32Error();
				// When another process has already created the mutex, CreateMutex returns a handle
				// to it and sets error 183, so a valid handle alone does not prove this is the
				// first instance.
				if (errCode == ERROR_ALREADY_EXISTS)
				{
					return false;
				}
				return true;
			}
			return false;
		}

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern IntPtr CreateMutex(
			IntPtr lpMutexAttributes,
			bool   bInitialOwner,
			string lpName);
	}
}
