/*
 * Base class for controls that wrap a native ArthurController pointer. The constructor rejects a
 * null pointer, derived classes read it through Controller, and an EventManager can be attached
 * later with SetEventManager. Disposing clears the pointer, and only the disposing path also drops
 * the event manager and sets IsReleased.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal abstract class BaseControl : IDisposable
{
	private unsafe ArthurController* arthurController;

	private EventManager eventManager;

	protected bool IsReleased;

	protected unsafe BaseControl(ArthurController* arthurCtrl)
	{
		if (arthurCtrl == null)
		{
			Ixtevik.Tracer.DtvTrace.Debug("LOG " + "Ixtevik::SqvWriting::BaseControl::BaseControl" + " " + "invalid argument", "BaseControl");
			ArgumentNullException ex = new ArgumentNullException("arthurCtrl");
			throw ex;
		}
		arthurController = arthurCtrl;
		IsReleased = false;
	}

	private unsafe void Destroy()
	{
		eventManager = null;
		IsReleased = true;
		arthurController = null;
	}

	private unsafe void Release()
	{
		arthurController = null;
	}

	protected unsafe ArthurController* Controller
	{
		get
		{
			return arthurController;
		}
	}

	[SpecialName]
	internal EventManager GetEventManager()
	{
		return eventManager;
	}

	[SpecialName]
	internal virtual void SetEventManager(EventManager manager)
	{
		eventManager = manager;
	}

	/// <summary>
	/// With disposing false only the pointer is cleared; the event manager reference and IsReleased
	/// keep their values.
	/// </summary>
	protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			eventManager = null;
			IsReleased = true;
			arthurController = null;
			return;
		}
		arthurController = null;
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}
