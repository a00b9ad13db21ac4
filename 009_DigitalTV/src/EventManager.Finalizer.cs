using System;

/// <summary>
/// Native notifications reach the managed side through this delegate.
/// </summary>
internal delegate void NotificationHandler( Object sender, NativeEventArgs e );

unsafe partial class EventManager {
	~EventManager() {
	    Dispose( false );
	}

	/// <summary>
	/// Destroys the native manager once; later calls find the handle cleared and do nothing
	/// more than mark the manager disposed.
	/// </summary>
	private void _InternalLocalFinalize() {
	    ValraTroEventMgr__pNative* native = this.__Handle;
	    this.__Handle = null;
	    this.__disposed__ = true;
	    if( native != null ) {
		NativeMethods.DestructEventManager( native );
		NativeMethods.Release( native );
	    }
	}
}
