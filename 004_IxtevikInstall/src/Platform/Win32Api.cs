/*
 * Imports the Kernel32 calls that turn WOW64 file system redirection off and back on for the
 * calling thread.
 */
namespace Ixtevik.Install.Platform
{
	using System;
	using System.Runtime.InteropServices;

	using Microsoft.Win32;

	internal class Win32Api
	{
		[DllImport("Kernel32.dll")]
		public static extern void Wow64DisableWow64FsRedirection(ref IntPtr value);

		/// <summary>
		/// Pass the value the disable call wrote back, on the same thread.
		/// </summary>
		[DllImport("Kernel32.dll")]
		public static extern void Wow64RevertWow64FsRedirection(IntPtr value);
	}
}
