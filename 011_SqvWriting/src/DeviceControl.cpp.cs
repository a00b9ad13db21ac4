/*
 * Device-side control that holds lookup maps with their lock objects, plus the IContentControl2
 * exposed through ContentInterface.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Ixtevik.SqvWriting;

internal partial class DeviceControl : BaseControl, IDeviceControl
{
	protected uint Counter;

	protected object SyncRoot;

	protected Dictionary<uint, uint> ValueMap;

	protected Dictionary<uint, ContentRecord> ContentMap;

	protected object MapLock;

	protected IContentControl2 ContentHandle;

	public const uint InitialCapacity = 8u;

	public const uint MaxItems = 100u;

	public const uint ErrorLimit = 107u;

	/// <summary>
	/// Creates both maps and their lock objects, with ValueMap starting at capacity 8. An
	/// OutOfMemoryException is traced and rethrown as InvalidOperationException, so callers only
	/// ever see that type.
	/// </summary>
	private void CreateMaps()
	{
		try
		{
			ValueMap = new Dictionary<uint, uint>(8);
			SyncRoot = new object();
			ContentMap = new Dictionary<uint, ContentRecord>();
			MapLock = new object();
		}
		catch (OutOfMemoryException e)
		{
			Ixtevik.Tracer.DtvTrace.Debug("EXCEPTION with message '" + e.ToString() + "'", "DeviceControl");
			string text = "Out of memory occurred while gcnew.";
			InvalidOperationException ex = new InvalidOperationException(text);
			throw ex;
		}
	}

	internal IContentControl2 ContentInterface
	{
		get
		{
			return ContentHandle;
		}
	}

	/// <summary>
	/// e() runs first, and the finally still lets the base clear the controller pointer if e()
	/// throws.
	/// </summary>
	protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			try
			{
				e();
				return;
			}
			finally
			{
				base.Dispose(true);
			}
		}
		base.Dispose(false);
	}
}
