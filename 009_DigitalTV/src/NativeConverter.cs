/*
 * Translates between native and managed values: a native wide string into a managed string, and
 * native enum codes into managed enums and back. Each enum mapping starts from a fallback value
 * and changes it in a switch, so a code that no case lists returns that fallback instead of
 * throwing. Several native error codes collapse into one managed code, so those mappings do not
 * round-trip back to the native codes.
 */
using System;
using Ixtevik.DigitalTV.Type;

internal static partial class NativeConverter {
	public unsafe static System.String ToManagedString( ValraTroString__pNative* pString ) {
	    System.String result;
	    try {
		// The String(char*) constructor reads characters up to the first null terminator.
		result = new System.String( NativeMethods.GetWideChars( pString ) );
	    } catch ( System.OutOfMemoryException Error ) {
		Debug.LogError( @"EXCEPTION with message '" + Error.Message + @"' from " + Error.TargetSite,
				"Converter" );
		// Out-of-memory is rethrown as InvalidOperationException with a fixed message, so callers
		// handle one exception type.
		throw new InvalidOperationException( StatusMessages.OutOfMemoryGcnew );
	    }

	    return result;
	}

	public static ExtractMode ToExtractMode( Ixtevik_DigitalTV_Type__ExtractMode pMode ) {
	    // Any native mode outside the two listed cases returns EM_ONLY_DEMUX.
	    ExtractMode mode = ExtractMode.EM_ONLY_DEMUX;

	    switch( pMode ) {
	    case Ixtevik_DigitalTV_Type__ExtractMode.Ixtevik_DigitalTV_Type__ExtractMode__EM_ALL :
		mode = ExtractMode.EM_ALL;
		break;
	    case Ixtevik_DigitalTV_Type__ExtractMode.Ixtevik_DigitalTV_Type__ExtractMode__EM_ONLY_DEMUX :
		mode = ExtractMode.EM_ONLY_DEMUX;
		break;
	    }

	    return mode;
	}
	
	/// <summary>
	/// Mirrors ToExtractMode: for the two listed modes, converting to native and back returns the
	/// starting value, and any other managed value becomes the native ONLY_DEMUX.
	/// </summary>
	public static Ixtevik_DigitalTV_Type__ExtractMode ToNativeExtractMode( ExtractMode Mode ) {
	    Ixtevik_DigitalTV_Type__ExtractMode pMode = Ixtevik_DigitalTV_Type__ExtractMode.Ixtevik_DigitalTV_Type__ExtractMode__EM_ONLY_DEMUX;

	    switch( Mode ) {
	    case ExtractMode.EM_ALL :
		pMode = Ixtevik_DigitalTV_Type__ExtractMode.Ixtevik_DigitalTV_Type__ExtractMode__EM_ALL;
		break;
	    case ExtractMode.EM_ONLY_DEMUX :
		pMode = Ixtevik_DigitalTV_Type__ExtractMode.Ixtevik_DigitalTV_Type__ExtractMode__EM_ONLY_DEMUX;
		break;
	    }

	    return pMode;
	}

	/// <summary>
	/// An unrecognised native state falls back to NotExtracted, so callers cannot tell it
	/// apart from a genuine idle state.
	/// </summary>
	public static ExtractState ToExtractState( Ixtevik_DigitalTV_Type__ExtractState State ) {
	    ExtractState state = ExtractState.NotExtracted;
	    switch( State ) {
	    case Ixtevik_DigitalTV_Type__ExtractState.Ixtevik_DigitalTV_Type__ExtractState__XS_NOT_EXTRACTING :
		state = ExtractState.NotExtracted;
		break;
	    case Ixtevik_DigitalTV_Type__ExtractState.Ixtevik_DigitalTV_Type__ExtractState__XS_EXTRACTING :
		state = ExtractState.Extracting;
		break;
	    case Ixtevik_DigitalTV_Type__ExtractState.Ixtevik_DigitalTV_Type__ExtractState__XS_COMPLETED :
		state = ExtractState.Extracted;
		break;
	    }

	    return state;
	}

	/// <summary>
	/// Every unlisted native code, including any added later on the native side, maps to
	/// StorageFull rather than to UndefinedError.
	/// </summary>
	public unsafe static ExtractErrorCode ToExtractErrorCode( Ixtevik_DigitalTV_Type__ExtractErrorCode ErrorCode ) {
	    // Every native code is either listed or caught by the default, so this initial value is
	    // always overwritten. The three native error, internal error and exception codes all
	    // become UndefinedError, and the original native code cannot be recovered from it.
	    ExtractErrorCode err = ExtractErrorCode.UndefinedError;
	    switch( ErrorCode ) {
	    case Ixtevik_DigitalTV_Type__ExtractErrorCode.Ixtevik_DigitalTV_Type__ExtractErrorCode__XE_ERROR :
		err = ExtractErrorCode.UndefinedError;
		break;
	    case Ixtevik_DigitalTV_Type__ExtractErrorCode.Ixtevik_DigitalTV_Type__ExtractErrorCode__XE_INTERNAL_ERROR :
		err = ExtractErrorCode.UndefinedError;
		break;
	    case Ixtevik_DigitalTV_Type__ExtractErrorCode.Ixtevik_DigitalTV_Type__ExtractErrorCode__XE_EXCEPTION :
		err = ExtractErrorCode.UndefinedError;
		break;

	    case Ixtevik_DigitalTV_Type__ExtractErrorCode.Ixtevik_DigitalTV_Type__ExtractErrorCode__XE_NO_VIDEO_AUDIO_STREAM :
		err = ExtractErrorCode.WithoutVideoAndAudio;
		break;
	    case Ixtevik_DigitalTV_Type__ExtractErrorCode.Ixtevik_DigitalTV_Type__ExtractErrorCode__XE_NG_BLOCK_SETTED     :
		err = ExtractErrorCode.BlockedContent;
		break;
	    case Ixtevik_DigitalTV_Type__ExtractErrorCode.Ixtevik_DigitalTV_Type__ExtractErrorCode__XE_MAIN_STREAM_DELETED :
		err = ExtractErrorCode.MainStreamDeleted;
		break;
	    case Ixtevik_DigitalTV_Type__ExtractErrorCode.Ixtevik_DigitalTV_Type__ExtractErrorCode__XE_CAPTURE_DEV_DETACH :
		err = ExtractErrorCode.TunerDetached;
		break;

	    default :
		err = ExtractErrorCode.StorageFull;
		break;
	    }

	    return err;
	}

	/// <summary>
	/// Every native code is an error and becomes UndefinedError, the one failure the managed code
	/// has.
	/// </summary>
	public unsafe static BatchExtractErrorCode ToBatchExtractErrorCode( Ixtevik_DigitalTV_Type__BatchExtractErrorCode ErrorCode ) {
	    // The argument is ignored, so every call returns the same value whatever the native code.
	    return BatchExtractErrorCode.UndefinedError;
	}

	public unsafe static ThumbnailState ToThumbnailState( Ixtevik_DigitalTV_Type__ThumbnailState State ) {
	    // A native state outside the three listed cases returns TS_NOT_CREATING, the same as a
	    // real idle state.
	    ThumbnailState state = ThumbnailState.TS_NOT_CREATING;
	    switch( State ) {
	    case Ixtevik_DigitalTV_Type__ThumbnailState.Ixtevik_DigitalTV_Type__ThumbnailState__TS_NOT_CREATING :
		state = ThumbnailState.TS_NOT_CREATING;
		break;
	    case Ixtevik_DigitalTV_Type__ThumbnailState.Ixtevik_DigitalTV_Type__ThumbnailState__TS_CREATING :
		state = ThumbnailState.TS_CREATING;
		break;
	    case Ixtevik_DigitalTV_Type__ThumbnailState.Ixtevik_DigitalTV_Type__ThumbnailState__TS_CREATED :
		state = ThumbnailState.TS_CREATED;
		break;
	    }

	    return state;
	}

	/// <summary>
	/// As with extract errors, any unmatched native code becomes StorageFull.
	/// </summary>
	public unsafe static ThumbnailCreateErrorCode ToThumbnailCreateErrorCode( Ixtevik_DigitalTV_Type__ThumbnailCreateErrorCode ErrorCode ) {
	    // Pairs merge here: both detach codes become TunerDetached, and the no-video and
	    // record-stream codes both become WithoutVideo. A native TCE_CAPTURE_DEV_DETACH code
	    // therefore comes back as TunerDetached, the same as TCE_CAPTURE_DATA_DETECH.
	    ThumbnailCreateErrorCode err = ThumbnailCreateErrorCode.UndefinedError;
	    switch( ErrorCode ) {
	    case Ixtevik_DigitalTV_Type__ThumbnailCreateErrorCode.Ixtevik_DigitalTV_Type__ThumbnailCreateErrorCode__TCE_ERROR :
		err = ThumbnailCreateErrorCode.UndefinedError;
		break;
	    case Ixtevik_DigitalTV_Type__ThumbnailCreateErrorCode.Ixtevik_DigitalTV_Type__ThumbnailCreateErrorCode__TCE_NO_VIDEO_STREAM :
		err = ThumbnailCreateErrorCode.WithoutVideo;
		break;
	    case Ixtevik_DigitalTV_Type__ThumbnailCreateErrorCode.Ixtevik_DigitalTV_Type__ThumbnailCreateErrorCode__TCE_CAPTURE_DATA_DETECH :
		err = ThumbnailCreateErrorCode.TunerDetached;
		break;
	    case Ixtevik_DigitalTV_Type__ThumbnailCreateErrorCode.Ixtevik_DigitalTV_Type__ThumbnailCreateErrorCode__TCE_CAPTURE_DEV_DETACH :
		err = ThumbnailCreateErrorCode.TunerDetached;
		break;
	    case Ixtevik_DigitalTV_Type__ThumbnailCreateErrorCode.Ixtevik_DigitalTV_Type__ThumbnailCreateErrorCode__TCE_RECORD_VIDEO_STREAM_DETECH :
		err = ThumbnailCreateErrorCode.WithoutVideo;
		break;
	    case Ixtevik_DigitalTV_Type__ThumbnailCreateErrorCode.Ixtevik_DigitalTV_Type__ThumbnailCreateErrorCode__TCE_MAIN_STREAM_DELETED :
		err = ThumbnailCreateErrorCode.MainStreamDeleted;
		break;

	    default :
		err = ThumbnailCreateErrorCode.StorageFull;
		break;
	    }

	    return err;
	}
}
