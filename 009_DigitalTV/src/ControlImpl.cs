/*
 * Three native-backed editor controls (extract, detect, thumbnail) that each hand a native control
 * pointer to EditorControlBase and add the same null-argument logging handler and disposal order.
 * On explicit disposal Free runs first and base disposal follows in a finally block, so the base
 * releases its part even when Free throws. DetectControlImpl also turns a native interval array
 * into a managed IntervalList, reporting every conversion failure as one exception type.
 */
using System;
using Ixtevik.DigitalTV;

internal sealed partial class ExtractControlImpl : EditorControlBase, IExtractControl {
	public unsafe ExtractControlImpl( XtControl__pNative* pXt ) : base( pXt ) {
	}

	/// <summary>
	/// Logs an error when the event arguments are null and does nothing else in either case, so the
	/// sender gets no signal back.
	/// </summary>
	private void ArthurEvent( Object sender, NativeEventArgs e ) {
	    if( null == e ) {
		Debug.LogError( @"LOG " + "Ixtevik::DigitalTV::ExtractControl::ArthurEvent" + " " +
				"invalid argument", "ExtractControl" );
	    }
	    // NOP.
	}

	/// <summary>
	/// Free runs only on explicit disposal; a finalizer-driven call (disp false) goes straight to
	/// the base with false.
	/// </summary>
	protected sealed override void Dispose( bool disp ) {
	    if( true == disp ) {
            try {
                Free();
            } finally {
                base.Dispose( true );
            }
	    } else {
	    	base.Dispose( false );
	    }
	}
}

internal sealed partial class DetectControlImpl : EditorControlBase, IDetectControl {
	public unsafe DetectControlImpl( XtControl__pNative* pXt ) : base( pXt ) {
	}

	private void ArthurEvent( Object sender, NativeEventArgs e ) {
	    if( null == e ) {
		Debug.LogError( @"LOG " + "Ixtevik::DigitalTV::DetectControl::ArthurEvent" + " " +
				"invalid argument", "DetectControl" );
	    }
	    // NOP.
	}

	/// <summary>
	/// Converts intervalCount native intervals starting at pIntervals into an IntervalList through
	/// NativeConverter.
	/// </summary>
	private unsafe IntervalList Convert( ValraTroInterval__pNative* pIntervals, UInt32 intervalCount ) {
	    IntervalList result = null;
	    try {
		result = NativeConverter.ToIntervalList( pIntervals, intervalCount );
		
	    } catch( ArgumentNullException error ) {
		Debug.LogError( @"EXCEPTION with message '" + error.Message + @"' from " + error.TargetSite,
				"Convert::ToIntervalList" );
		
	    } catch( ArgumentOutOfRangeException error ) {
		Debug.LogError( @"EXCEPTION with message '" + error.Message + @"' from " + error.TargetSite,
				"Convert::ToIntervalList" );
		
	    } catch( InvalidOperationException error ) {
		Debug.LogError( @"EXCEPTION with message '" + error.Message + @"' from " + error.TargetSite,
				"Convert::ToIntervalList" );
	    }

	    // Reached with null when a listed exception was caught or the converter returned null;
	    // either way callers see one InvalidOperationException carrying InternalMethodError.
	    if( null == result ) {
		throw new InvalidOperationException( StatusMessages.InternalMethodError );
	    }
	    return result;
	}
	
	protected sealed override void Dispose( bool disp ) {
	    if( true == disp ) {
            try {
                Free();
            } finally {
                base.Dispose( true );
            }
	    } else {
	    	base.Dispose( false );
	    }
	}
}

internal sealed partial class ThumbnailCreatorImpl : EditorControlBase, IThumbnailCreator {
	public unsafe ThumbnailCreatorImpl( XtControl__pNative* pXt ) : base( pXt ) {
	}

	private void ArthurEvent( Object sender, NativeEventArgs e ) {
	    if( null == e ) {
		Debug.LogError( @"LOG " + "Ixtevik::DigitalTV::ThumbnailCreator::ArthurEvent" + " " +
				"invalid argument", "ThumbnailCreator" );
	    }
	    // NOP.
	}

	protected sealed override void Dispose( bool disp ) {
	    if( true == disp ) {
            try {
                Free();
            } finally {
                base.Dispose( true );
            }
	    } else {
	    	base.Dispose( false );
	    }
	}
}
