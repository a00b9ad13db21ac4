/*
 * Implements the extract, detect and thumbnail calls as thin wrappers over the native editor,
 * reached through NativeControl. The start and delete calls first check the current state, so a
 * clash is reported without a native call. A native failure comes back as an error code that
 * NativeConverter maps to a StatusMessages text, thrown as InvalidOperationException so callers
 * can compare messages. Detection copies the native segment array into a managed IntervalList and
 * then releases the native array.
 */
using System;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;

/// <summary>
/// The calls of the editor controls: state checks here, the work in the native editor, native
/// error codes turned into the status texts callers compare against.
/// </summary>
internal sealed partial class ExtractControlImpl {
	/// <summary>
	/// A second start is refused here with AlreadyExtracting. The native side can also report
	/// AlreadyExtracting, and ToStatusMessage maps that to the same text.
	/// </summary>
	public unsafe void StartExtract( UInt32 contentId, ExtractMode mode ) {
	    if( ExtractState.Extracting == GetExtractState( contentId ) ) {
		throw new InvalidOperationException( StatusMessages.AlreadyExtracting );
	    }
	    Ixtevik_DigitalTV_Type__ExtractErrorCode error;
	    if( !NativeMethods.StartExtract( NativeControl, contentId, NativeConverter.ToNativeExtractMode( mode ), out error ) ) {
		throw new InvalidOperationException( NativeConverter.ToStatusMessage( NativeConverter.ToExtractErrorCode( error ) ) );
	    }
	}

	public unsafe void AbortExtract( UInt32 contentId ) {
	    // Every native failure is reported as NotStartExtract, whatever its cause.
	    if( !NativeMethods.AbortExtract( NativeControl, contentId ) ) {
		throw new InvalidOperationException( StatusMessages.NotStartExtract );
	    }
	}

	public unsafe void AbortAllExtract() {
	    // The result of each abort is ignored, so a failed abort neither throws nor stops the loop
	    // over the remaining contents.
	    foreach( UInt32 contentId in NativeMethods.GetExtractingContents( NativeControl ) ) {
		NativeMethods.AbortExtract( NativeControl, contentId );
	    }
	}

	public unsafe ExtractState GetExtractState( UInt32 contentId ) {
	    return NativeConverter.ToExtractState( NativeMethods.GetExtractState( NativeControl, contentId ) );
	}

	public unsafe ExtractMode GetExtractMode( UInt32 contentId ) {
	    return NativeConverter.ToExtractMode( NativeMethods.GetExtractMode( NativeControl, contentId ) );
	}

	public unsafe bool HasFeatureValue( UInt32 contentId ) {
	    return NativeMethods.HasFeatureValue( NativeControl, contentId );
	}

	public unsafe void DeleteFeatureValue( UInt32 contentId ) {
	    // Deletion is refused while extracting, so the feature value is not removed under a
	    // running extraction.
	    if( ExtractState.Extracting == GetExtractState( contentId ) ) {
		throw new InvalidOperationException( StatusMessages.ExtractInProgress );
	    }
	    if( !NativeMethods.DeleteFeatureValue( NativeControl, contentId ) ) {
		throw new InvalidOperationException( StatusMessages.NotFoundFeatureValue );
	    }
	}
}

internal sealed partial class DetectControlImpl {
	public unsafe IntervalList DetectCmInterval( UInt32 contentId ) {
	    return Detect( contentId, 0, 0 );
	}

	public unsafe IntervalList DetectDigestInterval( UInt32 contentId, Byte constraint, UInt32 digestTime ) {
	    // 0 is refused because Detect reads it as a CM request; DetectDigestInterval(id, c, 0)
	    // would otherwise return CM intervals instead of a digest.
	    if( 0 == digestTime ) {
		throw new ArgumentOutOfRangeException( "digestTime" );
	    }
	    return Detect( contentId, constraint, digestTime );
	}

	/// <summary>
	/// A digest time of 0 asks for CM detection; the constraint names the scenes a digest leaves
	/// out. The native interval array is released here whether or not it converts.
	/// </summary>
	private unsafe IntervalList Detect( UInt32 contentId, Byte constraint, UInt32 digestTime ) {
	    // This is checked first, so a missing feature value gives NotFoundFeatureValue rather than
	    // a mapped native error code.
	    if( !NativeMethods.HasFeatureValue( NativeControl, contentId ) ) {
		throw new InvalidOperationException( StatusMessages.NotFoundFeatureValue );
	    }
	    ValraTroInterval__pNative* pIntervals = null;
	    UInt32 intervalCount = 0;
	    Ixtevik_DigitalTV_Type__ExtractErrorCode error;
	    if( !NativeMethods.DetectInterval( NativeControl, contentId, constraint, digestTime, &pIntervals, &intervalCount, out error ) ) {
		throw new InvalidOperationException( NativeConverter.ToStatusMessage( NativeConverter.ToExtractErrorCode( error ) ) );
	    }
	    try {
		return Convert( pIntervals, intervalCount );
	    } finally {
		NativeMethods.Release( pIntervals );
	    }
	}
}

internal sealed partial class ThumbnailCreatorImpl {
	public unsafe void StartCreate( UInt32 contentId ) {
	    // Follows the same pattern as StartExtract: a running creation is refused before the
	    // native call, and native error codes map through ToThumbnailCreateErrorCode.
	    if( ThumbnailState.TS_CREATING == GetState( contentId ) ) {
		throw new InvalidOperationException( StatusMessages.AlreadyThumbnailCreating );
	    }
	    Ixtevik_DigitalTV_Type__ThumbnailCreateErrorCode error;
	    if( !NativeMethods.StartCreateThumbnail( NativeControl, contentId, out error ) ) {
		throw new InvalidOperationException( NativeConverter.ToStatusMessage( NativeConverter.ToThumbnailCreateErrorCode( error ) ) );
	    }
	}

	public unsafe void AbortCreate( UInt32 contentId ) {
	    // Every native failure becomes NotStartThumbnailCreate.
	    if( !NativeMethods.AbortCreateThumbnail( NativeControl, contentId ) ) {
		throw new InvalidOperationException( StatusMessages.NotStartThumbnailCreate );
	    }
	}

	public unsafe bool IsCreatable( UInt32 contentId ) {
	    // Asks only whether the content is available; it does not look at the thumbnail state.
	    return NativeMethods.IsContentAvailable( NativeControl, contentId );
	}

	public unsafe ThumbnailState GetState( UInt32 contentId ) {
	    return NativeConverter.ToThumbnailState( NativeMethods.GetThumbnailState( NativeControl, contentId ) );
	}
}
