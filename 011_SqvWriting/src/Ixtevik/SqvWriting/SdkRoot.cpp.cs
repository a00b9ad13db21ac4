/*
 * Top-level SDK object. The Initialize overloads fill an InitParameter, defaulting
 * InhibitStandbyControl to true and CharacterSet to AribCompatible, and all of them route to
 * a(...). The instance owns the native ArthurController pointer, the EventManager, and the device
 * and content controls that GetIDeviceControl and GetIContentControl hand out. Dispose tears them
 * down through Destroy, then Cleanup, then Fin.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Ixtevik.SqvWriting
{
	public sealed partial class SdkRoot : IDisposable
	{
		private static int instanceCount;

		private bool disposed;

		private unsafe ArthurController* arthurController;

		private EventManager eventManager;

		private DeviceControl deviceControl;

		private ContentControl contentControl;

		private SdkRoot(EventHandler<DtvEventArgs> eventHandler, InitParameter parameter)
		{
			b(eventHandler, parameter);
		}

		/// <summary>
		/// Tears down in a fixed order. The ArthurEvent handler is removed and Denied is set first,
		/// so Raise stops dispatching. The content and device controls are then disposed, which
		/// clears their copies of the controller pointer, before the pointer goes to Module1.a. The
		/// event manager is disposed last.
		/// </summary>
		private unsafe void Fin()
		{
			Ixtevik.Tracer.DtvTrace.Debug("ENTER " + "Ixtevik::SqvWriting::SdkRoot::Fin", "SdkRoot");
			if (eventManager != null)
			{
				Ixtevik.Tracer.DtvTrace.Debug("LOG " + "Ixtevik::SqvWriting::SdkRoot::Fin" + " " + "Remove event handler, deny arthur message.", "SdkRoot");
				eventManager.NotificationReceived -= new DeletedHandler(ArthurEvent);
				eventManager.Denied = true;
			}
			ContentControl content = contentControl;
			if (content != null)
			{
				content.Dispose();
				contentControl = null;
			}
			DeviceControl device = deviceControl;
			if (device != null)
			{
				device.Dispose();
				deviceControl = null;
			}
			try
			{
				Ixtevik.Tracer.DtvTrace.Debug("LOG " + "Ixtevik::SqvWriting::SdkRoot::Fin" + " " + "Deleting arthurController.", "SdkRoot");
				Module1.a(arthurController);
				Ixtevik.Tracer.DtvTrace.Debug("LOG " + "Ixtevik::SqvWriting::SdkRoot::Fin" + " " + "Deleted arthurController.", "SdkRoot");
				arthurController = null;
			}
			catch (AccessViolationException e)
			{
				// Failures from Module1.a are only traced, not rethrown, so teardown goes on to
				// the event manager, and arthurController keeps its old value.
				Ixtevik.Tracer.DtvTrace.Debug("EXCEPTION with message '" + e.ToString() + "'", "SdkRoot");
			}
			catch (Exception ex)
			{
				object wrapped = ex is RuntimeWrappedException ? ((RuntimeWrappedException)ex).WrappedException : ex;
				Ixtevik.Tracer.DtvTrace.Debug("non-CLR EXCEPTION with message '" + wrapped.ToString() + "'", "SdkRoot");
			}
			EventManager manager = eventManager;
			if (manager != null)
			{
				manager.Dispose();
				eventManager = null;
			}
			Ixtevik.Tracer.DtvTrace.Debug("LEAVE " + "Ixtevik::SqvWriting::SdkRoot::Fin", "SdkRoot");
		}

		/// <summary>
		/// Only traces when the notification is null. Raise disposes the notification after this
		/// handler returns, so it must not be kept.
		/// </summary>
		private void ArthurEvent(object sender, Notification notification)
		{
			if (notification == null)
			{
				Ixtevik.Tracer.DtvTrace.Debug("LOG " + "Ixtevik::SqvWriting::SdkRoot::ArthurEvent" + " " + "invalid argument", "SdkRoot");
			}
		}

		/// <summary>
		/// Setting disposed first stops Cleanup from tracing "Not called Dispose". Fin already
		/// nulls eventManager, so the check below normally finds nothing. instanceCount is reset to
		/// 0, not decremented.
		/// </summary>
		private void Destroy()
		{
			Ixtevik.Tracer.DtvTrace.Debug("ENTER " + "Ixtevik::SqvWriting::SdkRoot::~SdkRoot", "SdkRoot");
			disposed = true;
			Cleanup();
			EventManager manager = eventManager;
			if (manager != null)
			{
				manager.Dispose();
				eventManager = null;
			}
			instanceCount = 0;
			Ixtevik.Tracer.DtvTrace.Debug("LEAVE " + "Ixtevik::SqvWriting::SdkRoot::~SdkRoot", "SdkRoot");
		}

		/// <summary>
		/// Reached directly only through Dispose(false), where disposed is still false, so that
		/// path is traced before Fin runs.
		/// </summary>
		private void Cleanup()
		{
			if (!disposed)
			{
				Ixtevik.Tracer.DtvTrace.Debug("LOG " + "Ixtevik::SqvWriting::SdkRoot::!SdkRoot" + " " + "Not called Dispose", "SdkRoot");
			}
			Fin();
		}

		public static SdkRoot Initialize(EventHandler<DtvEventArgs> eventHandler, InitParameter parameter)
		{
			return a(eventHandler, parameter);
		}

		public static SdkRoot Initialize(EventHandler<DtvEventArgs> eventHandler, [MarshalAs(UnmanagedType.U1)] bool inhibitStandbyControl, Ixtevik.SqvWriting.Type.CharacterSet characterSet)
		{
			InitParameter initParameter = new InitParameter();
			initParameter.InhibitStandbyControl = inhibitStandbyControl;
			initParameter.CharacterSet = characterSet;
			return a(eventHandler, initParameter);
		}

		public static SdkRoot Initialize(EventHandler<DtvEventArgs> eventHandler, [MarshalAs(UnmanagedType.U1)] bool inhibitStandbyControl)
		{
			InitParameter initParameter = new InitParameter();
			initParameter.InhibitStandbyControl = inhibitStandbyControl;
			initParameter.CharacterSet = Ixtevik.SqvWriting.Type.CharacterSet.AribCompatible;
			return a(eventHandler, initParameter);
		}

		public static SdkRoot Initialize(EventHandler<DtvEventArgs> eventHandler)
		{
			InitParameter initParameter = new InitParameter();
			initParameter.InhibitStandbyControl = true;
			initParameter.CharacterSet = Ixtevik.SqvWriting.Type.CharacterSet.AribCompatible;
			return a(eventHandler, initParameter);
		}

		/// <summary>
		/// Both getters return null after Dispose, because Fin clears the controls.
		/// </summary>
		public IDeviceControl GetIDeviceControl()
		{
			Ixtevik.Tracer.DtvTrace.Debug("ENTER " + "Ixtevik::SqvWriting::SdkRoot::GetIDeviceControl", "SdkRoot");
			Ixtevik.Tracer.DtvTrace.Debug("LEAVE " + "Ixtevik::SqvWriting::SdkRoot::GetIDeviceControl", "SdkRoot");
			return deviceControl;
		}

		public IContentControl GetIContentControl()
		{
			Ixtevik.Tracer.DtvTrace.Debug("ENTER " + "Ixtevik::SqvWriting::SdkRoot::GetIContentControl", "SdkRoot");
			Ixtevik.Tracer.DtvTrace.Debug("LEAVE " + "Ixtevik::SqvWriting::SdkRoot::GetIContentControl", "SdkRoot");
			return contentControl;
		}

		protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				Destroy();
				return;
			}
			Cleanup();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
