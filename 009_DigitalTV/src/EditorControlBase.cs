using System;

/// <summary>
/// Base of the editor controls: owns the native control and releases it once, from Dispose or
/// from finalisation.
/// </summary>
internal abstract unsafe class EditorControlBase : IDisposable {
	protected EditorControlBase( XtControl__pNative* pXt ) {
	    if( null == pXt ) {
		throw new InvalidOperationException( StatusMessages.InitializationFailed );
	    }
	    pXt__ = pXt;
	}

	~EditorControlBase() {
	    Dispose( false );
	}

	/// <summary>
	/// Native control; throws once the control is released, so no call reaches freed memory.
	/// </summary>
	protected XtControl__pNative* NativeControl {
	    get {
		if( null == pXt__ ) {
		    throw new ObjectDisposedException( GetType().Name );
		}
		return pXt__;
	    }
	}

	protected void Free() {
	    if( null != pXt__ ) {
		NativeMethods.ReleaseControl( pXt__ );
		pXt__ = null;
	    }
	}

	protected virtual void Dispose( bool disp ) {
	    if( false == disp ) {
		Free();
	    }
	    disposed__ = true;
	}

	public void Dispose() {
	    Dispose( true );
	    GC.SuppressFinalize( this );
	}

	// Data members.
	private XtControl__pNative* pXt__;
	private bool disposed__;
}
