/*
 * Scoped wrapper around Monitor for use in a using block. Every constructor enters the monitor on
 * its target with an infinite wait, and Exit or Dispose leaves it. The held flag turns repeated
 * Enter or TryEnter calls into no-ops, so a single Exit releases the one entry this wrapper took.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;

internal class MonitorLock : IDisposable
{
	private object target;

	private bool held;

	/// <summary>
	/// Monitor.Exit throws SynchronizationLockException when the calling thread does not own the
	/// lock, so Exit and Dispose must run on the thread that entered.
	/// </summary>
	private void Release()
	{
		if (held)
		{
			held = false;
			Monitor.Exit(target);
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsHeld()
	{
		return held;
	}

	/// <summary>
	/// Returns StringDefaults.EmptyValue while the lock is held and StringDefaults.NullValue
	/// otherwise.
	/// </summary>
	[SpecialName]
	public string StatusText()
	{
		string result;
		if (held)
		{
			result = StringDefaults.EmptyValue;
		}
		else
		{
			result = StringDefaults.NullValue;
		}
		return result;
	}

	/// <summary>
	/// Throws ApplicationException if the lock is not obtained within the timeout; TryEnter reports
	/// the same case by returning false.
	/// </summary>
	public void Enter(TimeSpan timeout)
	{
		if (!held)
		{
			if (!Monitor.TryEnter(target, timeout))
			{
				ApplicationException ex = new ApplicationException("lock timeout");
				throw ex;
			}
			held = true;
		}
	}

	/// <summary>
	/// Passes -1, the infinite timeout, to Monitor.TryEnter.
	/// </summary>
	public void EnterInfinite()
	{
		if (!held)
		{
			if (!Monitor.TryEnter(target, -1))
			{
				ApplicationException ex = new ApplicationException("lock timeout");
				throw ex;
			}
			held = true;
		}
	}

	public void Enter(int millisecondsTimeout)
	{
		if (!held)
		{
			if (!Monitor.TryEnter(target, millisecondsTimeout))
			{
				ApplicationException ex = new ApplicationException("lock timeout");
				throw ex;
			}
			held = true;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool TryEnter(TimeSpan timeout)
	{
		if (!held)
		{
			if (!Monitor.TryEnter(target, timeout))
			{
				return false;
			}
			held = true;
		}
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool TryEnter(int millisecondsTimeout)
	{
		if (!held)
		{
			if (!Monitor.TryEnter(target, millisecondsTimeout))
			{
				return false;
			}
			held = true;
		}
		return true;
	}

	public void Exit()
	{
		Release();
	}

	/// <summary>
	/// Only the disposing path releases the lock; Dispose(false) leaves the monitor as it is.
	/// </summary>
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			Release();
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	public MonitorLock(KeyDownload lockTarget)
	{
		target = lockTarget;
		held = false;
		if (!held)
		{
			if (!Monitor.TryEnter(target, -1))
			{
				ApplicationException ex = new ApplicationException("lock timeout");
				throw ex;
			}
			held = true;
		}
	}

	public MonitorLock(object lockTarget)
	{
		target = lockTarget;
		held = false;
		if (!held)
		{
			if (!Monitor.TryEnter(target, -1))
			{
				ApplicationException ex = new ApplicationException("lock timeout");
				throw ex;
			}
			held = true;
		}
	}

	public MonitorLock(ContentRecord lockTarget)
	{
		target = lockTarget;
		held = false;
		if (!held)
		{
			if (!Monitor.TryEnter(target, -1))
			{
				ApplicationException ex = new ApplicationException("lock timeout");
				throw ex;
			}
			held = true;
		}
	}
}
