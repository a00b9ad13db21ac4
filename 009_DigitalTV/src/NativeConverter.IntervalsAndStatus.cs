using System;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;

internal static partial class NativeConverter {
	/// <summary>
	/// Builds the list from the native segments, the first of which must start at 0; the end of
	/// the last segment is the end of the list. The list's own rules apply, so segments that
	/// break them throw ArgumentOutOfRangeException or InvalidOperationException.
	/// </summary>
	public unsafe static IntervalList ToIntervalList( ValraTroInterval__pNative* pIntervals, UInt32 intervalCount ) {
	    if( null == pIntervals ) {
		throw new ArgumentNullException( "pIntervals" );
	    }
	    if( 0 == intervalCount || 0 != pIntervals[0].StartPosition ) {
		throw new ArgumentOutOfRangeException( "intervalCount" );
	    }

	    IntervalList result = new IntervalList( pIntervals[intervalCount - 1].EndPosition );
	    result.EnableInterval( 0, 0 != pIntervals[0].Enabled );
	    result.EnableChapter( 0, 0 != pIntervals[0].Chapter );
	    for( UInt32 i = 1; i < intervalCount; i++ ) {
		result.AddTail( new Interval( 0 != pIntervals[i].Enabled, pIntervals[i].StartPosition, 0 != pIntervals[i].Chapter ) );
	    }
	    return result;
	}

	/// <summary>
	/// The status text callers compare against for an editor failure.
	/// </summary>
	public static String ToStatusMessage( ExtractErrorCode errorCode ) {
	    switch( errorCode ) {
	    case ExtractErrorCode.BlockedContent :
		return StatusMessages.BlockedExtract;
	    case ExtractErrorCode.MainStreamDeleted :
		return StatusMessages.MainStreamDeleted;
	    case ExtractErrorCode.WithoutVideoAndAudio :
		return StatusMessages.WithoutVideoAndAudioStreams;
	    case ExtractErrorCode.AlreadyExtracting :
		return StatusMessages.AlreadyExtracting;
	    case ExtractErrorCode.TunerDetached :
		return StatusMessages.CaptureDeviceDetached;
	    default :
		return StatusMessages.InternalMethodError;
	    }
	}

	public static String ToStatusMessage( ThumbnailCreateErrorCode errorCode ) {
	    switch( errorCode ) {
	    case ThumbnailCreateErrorCode.MainStreamDeleted :
		return StatusMessages.MainStreamDeleted;
	    case ThumbnailCreateErrorCode.WithoutVideo :
		return StatusMessages.WithoutVideoStream;
	    case ThumbnailCreateErrorCode.AlreadyCreating :
		return StatusMessages.AlreadyThumbnailCreating;
	    case ThumbnailCreateErrorCode.TunerDetached :
		return StatusMessages.CaptureDeviceDetached;
	    default :
		return StatusMessages.InternalMethodError;
	    }
	}
}
