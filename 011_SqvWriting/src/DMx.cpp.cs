/*
 * Owns a native session pointer and a ResourceHolder. Dispose(true) passes the session to
 * Module1.c and then disposes the holder, even if that call throws; Dispose(false) only passes the
 * session to Module1.c.
 */
using System;
using System.Runtime.InteropServices;

internal class NativeResource : ResourceBase, IDisposable
{
	private unsafe NativeSession* session;

	private readonly ResourceHolder holder;

	private unsafe void Destroy()
	{
		Module1.c((void*)session);
	}

	private unsafe void Release()
	{
		Module1.c((void*)session);
	}

	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			try
			{
				Destroy();
				return;
			}
			finally
			{
				((IDisposable)holder).Dispose();
			}
		}
		Release();
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}
