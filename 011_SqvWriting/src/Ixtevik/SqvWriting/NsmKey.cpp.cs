/*
 * Static entry points for a key. HasKey compares Module1.a(0, 0) with DmxError.Success.
 * BeginDownloadKey starts one KeyDownload and returns it both as the IAsyncResult and as the out
 * monitor, and callers pass it back to EndDownloadKey.
 */
using System;
using System.Runtime.InteropServices;

namespace Ixtevik.SqvWriting
{
	public static class NsmKey
	{
		internal static byte[] keyData;

		public static bool HasKey
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return Module1.a(0, 0) == DmxError.Success;
			}
		}

		public static IAsyncResult BeginDownloadKey(ProxyInfo proxy, AsyncCallback userCallback, object stateObject, out IAsyncMonitor asyncMonitor)
		{
			KeyDownload download = new KeyDownload(ProxyKind.KeyDownload, proxy, null, null, false, userCallback, stateObject);
			asyncMonitor = download;
			return download;
		}

		public static void EndDownloadKey(IAsyncResult result)
		{
			Module1.a(result);
		}
	}
}
