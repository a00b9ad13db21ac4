/*
 * Event arguments that carry a numeric event code alongside a pointer to a native message.
 * EventManager.DispatchNotification disposes each instance after its handlers run.
 */
using System;

internal sealed unsafe partial class NativeEventArgs : EventArgs, IDisposable {
	public NativeEventArgs( UInt32 eventCode ) {
	    eventCode__ = eventCode;
	}

	private void Free() {
	    _InternalLocalFinalize();
	}

	public UInt32 EventCode {
	    set { eventCode__ = value; }
	    get { return eventCode__; }
	}

	public ValraTroMessages__pNative* NativeMessage { get { return nativeMessage__; } }

	/// <summary>
	/// Both branches reach _InternalLocalFinalize, the true branch through Free, so explicit
	/// disposal and finalizer-driven disposal clean up in the same way.
	/// </summary>
	protected void Dispose( bool disposing ) {
	    if( true == disposing ) {
		Free();
	    } else {
		_InternalLocalFinalize();
	    }
	}

	public void Dispose() {
	    Dispose( true );
	    GC.SuppressFinalize( this );
	}

	// Data members.
	private UInt32 eventCode__;
	private UInt32 secondCode__;
	private ValraTroMessages__pNative* nativeMessage__;
	private UInt32 thirdCode__;
}
