/*
 * Wraps a native event manager created on construction and fans out two kinds of events. Native
 * notifications reach Notified subscribers through DispatchNotification, which disposes each
 * NativeEventArgs once delivery is done. Editor events go through PostEditorEvent to the handlers
 * passed to the constructor, each started asynchronously. The Disposed flag stops notification
 * delivery, and both Dispose paths release the native side through _InternalLocalFinalize.
 */
using System;
using System.Runtime.CompilerServices;

using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;

unsafe partial class EventManager : IDisposable {
	public EventManager( EventHandler<EditorEventArgs> eventHandlers ) {
	    try {
		// The native manager is constructed in place in this freshly allocated block; the
		// constructed flag lets the finally release the block only when ConstructEventManager
		// throws, and that exception then keeps propagating.
		ValraTroEventMgr__pNative* memory = (ValraTroEventMgr__pNative*)NativeMethods.Allocate( 16UL );
		ValraTroEventMgr__pNative* native;
		bool constructed = false;
		try {
		    native = ( memory != null ) ? NativeMethods.ConstructEventManager( memory ) : null;
		    constructed = true;
		} finally {
		    if( !constructed ) {
			NativeMethods.Release( memory );
		    }
		}
		this.__Handle = native;
		// Registers this object as the owner of the native manager; when the allocation returned
		// null, native is null here as well.
		NativeMethods.SetOwner( native, this );

		this.editorEvent__  += eventHandlers;
		this.__disposed__ = false;
	    } catch( OutOfMemoryException error ) {
		Debug.LogError( @"EXCEPTION with message '" + error.Message + @"' from " + error.TargetSite,
				"EventManager" );
	    }
	}

	private void Free() {
	    _InternalLocalFinalize();
	}

	// This method is, at one and the same time, the unique tab to be used to drive the event of multicast.
	public void DispatchNotification( Object sender, NativeEventArgs e ) {
	    // Delivery is skipped once Disposed is true, but the arguments below are still disposed.
	    if( !__disposed__ ) {
		NotificationHandler eventTreat = this.notified__;
		if( eventTreat != null ) {
		    eventTreat( this, e );
		}
	    }

	    // The dispatcher owns the arguments: they are disposed after every handler returns, so
	    // handlers must not keep e for later use.
	    if( e != null ) {
		e.Dispose();
	    }
	}

	public ValraTroEventMgr__pNative* NativeManager {
	    get {
		return __Handle;
	    }
	}

	public event NotificationHandler Notified {
	    // Synchronized accessors lock on this instance, so concurrent add and remove calls cannot
	    // lose a subscriber.
	    [MethodImpl( MethodImplOptions.Synchronized )]
	    add {
		notified__ = (NotificationHandler)Delegate.Combine( notified__, value );
	    }
	    [MethodImpl( MethodImplOptions.Synchronized )]
	    remove {
		notified__ = (NotificationHandler)Delegate.Remove( notified__, value );
	    }
	}

	protected void RaiseNotified( Object sender, NativeEventArgs e ) {
	    // Copying the delegate to a local first means a concurrent remove cannot null it between
	    // the check and the call. Unlike DispatchNotification, this neither checks Disposed nor
	    // disposes e.
	    NotificationHandler eventTreat = this.notified__;
	    if( eventTreat != null ) {
		eventTreat( sender, e );
	    }
	}
	
	/// <summary>
	/// Returns false when no editor handlers were given or building the log text ran out of memory;
	/// true means every handler was started, not that any has finished.
	/// </summary>
	public virtual bool PostEditorEvent( EditorEvent Id, params Object[] args ) {
	    bool result = false;
	    String opts;
	    
	    if( this.editorEvent__ == null ) {
		Debug.LogError( "LOG " + "Ixtevik::DigitalTV::EventManager::InvokeHandler" + " " +
				"invalid status", "EventManager" );
		return false;
	    }
	    
	    try {
		// Every handler receives this same EditorEventArgs, which wraps args rather than copying
		// it.
		EditorEventArgs Args = new  EditorEventArgs( Id, Array.AsReadOnly( args ) );
		
		// Builds the log text as the numeric id, the enum name in parentheses, then each argument.
		// For example, an id of 3 with arguments "a" and 5 gives "3(<name>), a, 5". A null args
		// array or a null element throws here, since only OutOfMemoryException is caught.
		opts = String.Format( System.Globalization.NumberFormatInfo.InvariantInfo, "{0}({1})", (int)Id, Id );
		foreach( Object arg in args ) {
		    opts += ", " + arg.ToString();
		}
		Debug.LogError( @"BEGIN " + opts, "EditorEvent" );

		// Added Multi-Thread.
		foreach( EventHandler<EditorEventArgs> handler in this.editorEvent__.GetInvocationList() ) {
		    // Each handler runs asynchronously with no callback and no EndInvoke, so this loop
		    // does not wait for handlers and does not see their exceptions.
		    handler.BeginInvoke( this, Args, null, null );
		}

		Debug.LogError( @"AFTER " + opts, "EditorEvent" );
		
		result = true;
		
	    } catch( OutOfMemoryException error ) {
		Debug.LogError( @"EXCEPTION with message '" + error.Message + @"' from " + error.TargetSite,
				"EventManager" );
	    }

	    
	    return result;
	}
	
	public bool Disposed {
	    get {
		return __disposed__;
	    }
	    
	    // A public setter lets outside code switch notification delivery off or back on without
	    // releasing anything.
	    set {
		__disposed__ = value;
	    }
	}

	/// <summary>
	/// Both branches do the same cleanup, so explicit disposal and finalizer-driven disposal
	/// release the native side in the same way.
	/// </summary>
	protected virtual void Dispose( bool disposing ) {
	    if( true == disposing ) {
		_InternalLocalFinalize();
	    } else {
		_InternalLocalFinalize();
	    }
	}

	public void Dispose() {
	    Dispose( true );
	    GC.SuppressFinalize( this );	// If call from Dispose(bool), MUST Suppress.
	}

	// Data members.
	private ValraTroEventMgr__pNative* __Handle;
	private EventHandler<EditorEventArgs> editorEvent__;
	private NotificationHandler notified__;
	private bool __disposed__;
}
