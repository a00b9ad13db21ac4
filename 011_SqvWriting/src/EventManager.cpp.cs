/*
 * Connects native notifications to managed events. The constructor sets up a native context bound
 * to this instance and registers the caller's EventHandler<DtvEventArgs>, and InvokeHandler fans
 * DtvEvents out to that handler asynchronously. Raise delivers Notification objects to
 * NotificationReceived subscribers under a ReaderWriterLock, and setting Denied stops that
 * delivery. Disposal runs d().
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using Ixtevik.SqvWriting;

internal partial class EventManager : IDisposable
{
	private unsafe NativeContext* nativeContext;

	private EventHandler<DtvEventArgs> eventHandler;

	private DeletedHandler notificationHandler;

	private ReaderWriterLock handlerLock;

	private bool denied;

	public unsafe EventManager(EventHandler<DtvEventArgs> handler)
	{
		try
		{
			NativeContext* context;
			// If Module1.b(memory) throws, constructed stays false and the finally hands the raw
			// memory to Module1.c before the exception propagates.
			NativeContext* memory = (NativeContext*)Module1.b(8u);
			bool constructed = false;
			try
			{
				if (memory != null)
				{
					context = Module1.b(memory);
				}
				else
				{
					context = null;
				}
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					Module1.c((void*)memory);
				}
			}
			nativeContext = context;
			Module1.a(context, this);
			eventHandler = (EventHandler<DtvEventArgs>)Delegate.Combine(eventHandler, handler);
			handlerLock = new ReaderWriterLock();
			denied = false;
		}
		catch (OutOfMemoryException e)
		{
			// The exception is only traced, so the object can be returned with eventHandler and
			// handlerLock still null.
			Ixtevik.Tracer.DtvTrace.Debug("EXCEPTION with message '" + e.ToString() + "'", "EventManager");
		}
	}

	private void Destroy()
	{
		Ixtevik.Tracer.DtvTrace.Debug("ENTER " + "Ixtevik::SqvWriting::EventManager::~EventManager", "EventManager");
		d();
		Ixtevik.Tracer.DtvTrace.Debug("LEAVE " + "Ixtevik::SqvWriting::EventManager::~EventManager", "EventManager");
	}

	/// <summary>
	/// Raise owns the notification and disposes it in the finally in every case: when it was
	/// delivered, when Denied skipped delivery, or when a handler threw.
	/// </summary>
	public void Raise(object sender, Notification notification)
	{
		try
		{
			if (!denied)
			{
				handlerLock.AcquireReaderLock(-1);
				try
				{
					DeletedHandler handler = notificationHandler;
					if (handler != null)
					{
						handler(this, notification);
					}
				}
				finally
				{
					if (handlerLock.IsReaderLockHeld)
					{
						handlerLock.ReleaseReaderLock();
					}
				}
			}
		}
		finally
		{
			if (notification != null)
			{
				notification.Dispose();
			}
		}
	}

	public unsafe NativeContext* Context
	{
		get
		{
			return nativeContext;
		}
	}

	public event DeletedHandler NotificationReceived
	{
		// If the calling thread already holds the reader lock, for example a handler subscribing
		// from inside Raise, the lock is upgraded rather than waiting on itself. Both branches end
		// by releasing the writer lock.
		add
		{
			if (handlerLock.IsReaderLockHeld)
			{
				handlerLock.UpgradeToWriterLock(-1);
				notificationHandler = (DeletedHandler)Delegate.Combine(notificationHandler, value);
			}
			else
			{
				handlerLock.AcquireWriterLock(-1);
				notificationHandler = (DeletedHandler)Delegate.Combine(notificationHandler, value);
			}
			handlerLock.ReleaseWriterLock();
		}

		remove
		{
			if (handlerLock.IsReaderLockHeld)
			{
				handlerLock.UpgradeToWriterLock(-1);
				notificationHandler = (DeletedHandler)Delegate.Remove(notificationHandler, value);
			}
			else
			{
				handlerLock.AcquireWriterLock(-1);
				notificationHandler = (DeletedHandler)Delegate.Remove(notificationHandler, value);
			}
			handlerLock.ReleaseWriterLock();
		}
	}

	/// <summary>
	/// Returns false without raising anything when no handler is registered or when an
	/// OutOfMemoryException occurs. Each subscriber is started with BeginInvoke, so true means the
	/// calls were queued, not that they finished, and their exceptions never reach this method.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool InvokeHandler(DtvEvent dtvEvent, params object[] args)
	{
		bool result = false;
		if (eventHandler == null)
		{
			Ixtevik.Tracer.DtvTrace.Debug("LOG " + "Ixtevik::SqvWriting::EventManager::InvokeHandler" + " " + "invalid status", "EventManager");
			return false;
		}
		try
		{
			DtvEventArgs e = new DtvEventArgs(dtvEvent, Array.AsReadOnly<object>(args));
			object[] array = new object[] { (int)dtvEvent, dtvEvent };
			// The trace text is the numeric value and the name, followed by each argument; an
			// event with value 3 and args "a" and null gives "3(Name), a, (null)".
			string text = string.Format(NumberFormatInfo.InvariantInfo, "{0}({1})", array);
			foreach (object arg in args)
			{
				text = text + ", " + ((arg != null) ? arg.ToString() : "(null)");
			}
			Ixtevik.Tracer.DtvTrace.Debug("BEGIN " + text, "DtvEvent");
			foreach (EventHandler<DtvEventArgs> handler in eventHandler.GetInvocationList())
			{
				handler.BeginInvoke(this, e, null, null);
			}
			Ixtevik.Tracer.DtvTrace.Debug("AFTER " + text, "DtvEvent");
			result = true;
		}
		catch (OutOfMemoryException e2)
		{
			Ixtevik.Tracer.DtvTrace.Debug("EXCEPTION with message '" + e2.ToString() + "'", "EventManager");
		}
		return result;
	}

	public bool Denied
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return denied;
		}

		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			denied = value;
		}
	}

	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			Destroy();
			return;
		}
		d();
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}
