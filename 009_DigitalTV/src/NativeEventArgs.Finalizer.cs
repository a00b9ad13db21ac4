/*
 * Finalizer path of the event args: on collection it calls Dispose(false), and a private step
 * frees the native message.
 */
using System;

internal sealed unsafe partial class NativeEventArgs {
	~NativeEventArgs() {
	    Dispose( false );
	}

	/// <summary>
	/// Releases the native message once.
	/// </summary>
	private void _InternalLocalFinalize() {
	    ValraTroMessages__pNative* message = nativeMessage__;
	    // The field is cleared before the release, so a repeated call finds null and releases
	    // nothing.
	    nativeMessage__ = null;
	    if( message != null ) {
		NativeMethods.Release( message );
	    }
	}
}
