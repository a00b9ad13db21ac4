// Stand-in for the receiver's native editor library that 009's bridge calls (the native side of
// the extract, detect and thumbnail controls). The native types are plain structs; the editor
// works on the contents of the simulated receiver (Receiver.Current) and posts its events
// through the bridge's EventManager.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Stub;

internal struct XtControl__pNative {
	public int Id;
}

internal struct ValraTroEventMgr__pNative {
	public int Id;
}

internal struct ValraTroMessages__pNative {
	public uint Code;
}

internal unsafe struct ValraTroString__pNative {
	public char* Chars;
}

/// <summary>
/// One segment of a native interval list (positions in milliseconds).
/// </summary>
internal struct ValraTroInterval__pNative {
	public uint StartPosition;
	public uint EndPosition;
	public byte Enabled;
	public byte Chapter;
}

internal enum Ixtevik_DigitalTV_Type__ExtractMode {
	Ixtevik_DigitalTV_Type__ExtractMode__EM_ALL,
	Ixtevik_DigitalTV_Type__ExtractMode__EM_ONLY_DEMUX,
}

internal enum Ixtevik_DigitalTV_Type__ExtractState {
	Ixtevik_DigitalTV_Type__ExtractState__XS_NOT_EXTRACTING,
	Ixtevik_DigitalTV_Type__ExtractState__XS_EXTRACTING,
	Ixtevik_DigitalTV_Type__ExtractState__XS_COMPLETED,
}

internal enum Ixtevik_DigitalTV_Type__ExtractErrorCode {
	Ixtevik_DigitalTV_Type__ExtractErrorCode__XE_ERROR,
	Ixtevik_DigitalTV_Type__ExtractErrorCode__XE_INTERNAL_ERROR,
	Ixtevik_DigitalTV_Type__ExtractErrorCode__XE_EXCEPTION,
	Ixtevik_DigitalTV_Type__ExtractErrorCode__XE_NO_VIDEO_AUDIO_STREAM,
	Ixtevik_DigitalTV_Type__ExtractErrorCode__XE_NG_BLOCK_SETTED,
	Ixtevik_DigitalTV_Type__ExtractErrorCode__XE_MAIN_STREAM_DELETED,
	Ixtevik_DigitalTV_Type__ExtractErrorCode__XE_CAPTURE_DEV_DETACH,
	Ixtevik_DigitalTV_Type__ExtractErrorCode__XE_STORAGE_FULL,
}

internal enum Ixtevik_DigitalTV_Type__BatchExtractErrorCode {
	Ixtevik_DigitalTV_Type__BatchExtractErrorCode__XBE_ERROR,
	Ixtevik_DigitalTV_Type__BatchExtractErrorCode__XBE_ERROR_INTERNAL_1,
	Ixtevik_DigitalTV_Type__BatchExtractErrorCode__XBE_ERROR_INTERNAL_2,
}

internal enum Ixtevik_DigitalTV_Type__ThumbnailState {
	Ixtevik_DigitalTV_Type__ThumbnailState__TS_NOT_CREATING,
	Ixtevik_DigitalTV_Type__ThumbnailState__TS_CREATING,
	Ixtevik_DigitalTV_Type__ThumbnailState__TS_CREATED,
}

internal enum Ixtevik_DigitalTV_Type__ThumbnailCreateErrorCode {
	Ixtevik_DigitalTV_Type__ThumbnailCreateErrorCode__TCE_ERROR,
	Ixtevik_DigitalTV_Type__ThumbnailCreateErrorCode__TCE_NO_VIDEO_STREAM,
	Ixtevik_DigitalTV_Type__ThumbnailCreateErrorCode__TCE_CAPTURE_DATA_DETECH,
	Ixtevik_DigitalTV_Type__ThumbnailCreateErrorCode__TCE_CAPTURE_DEV_DETACH,
	Ixtevik_DigitalTV_Type__ThumbnailCreateErrorCode__TCE_RECORD_VIDEO_STREAM_DETECH,
	Ixtevik_DigitalTV_Type__ThumbnailCreateErrorCode__TCE_MAIN_STREAM_DELETED,
	Ixtevik_DigitalTV_Type__ThumbnailCreateErrorCode__TCE_STORAGE_FULL,
}

internal static unsafe class NativeMethods {
	/// <summary>Simulated work time of one extraction or thumbnail.</summary>
	private const int WorkMilliseconds = 200;

	private static readonly object sync = new object();
	private static readonly Dictionary<IntPtr, EventManager> owners = new Dictionary<IntPtr, EventManager>();
	private static readonly Dictionary<IntPtr, IntPtr> controlManagers = new Dictionary<IntPtr, IntPtr>();
	// Editor state per content: extraction, its mode, the feature value and the thumbnail.
	private static readonly Dictionary<uint, Ixtevik_DigitalTV_Type__ExtractState> extractStates = new Dictionary<uint, Ixtevik_DigitalTV_Type__ExtractState>();
	private static readonly Dictionary<uint, Ixtevik_DigitalTV_Type__ExtractMode> extractModes = new Dictionary<uint, Ixtevik_DigitalTV_Type__ExtractMode>();
	private static readonly HashSet<uint> featureValues = new HashSet<uint>();
	private static readonly Dictionary<uint, Ixtevik_DigitalTV_Type__ThumbnailState> thumbnailStates = new Dictionary<uint, Ixtevik_DigitalTV_Type__ThumbnailState>();
	private static readonly Dictionary<uint, Timer> work = new Dictionary<uint, Timer>();
	// The receiver whose contents the state above is about.
	private static Receiver stateReceiver;

	public static void* Allocate( ulong size ) {
	    IntPtr memory = Marshal.AllocHGlobal( (IntPtr)(long)size );
	    byte* p = (byte*)memory;
	    for( ulong i = 0; i < size; i++ ) {
		p[i] = 0;
	    }
	    return p;
	}

	public static void Release( void* memory ) {
	    if( memory != null ) {
		Marshal.FreeHGlobal( (IntPtr)memory );
	    }
	}

	public static ValraTroEventMgr__pNative* ConstructEventManager( ValraTroEventMgr__pNative* memory ) {
	    memory->Id = 1;
	    return memory;
	}

	public static void DestructEventManager( ValraTroEventMgr__pNative* manager ) {
	    lock( sync ) {
		owners.Remove( (IntPtr)manager );
	    }
	}

	public static void SetOwner( ValraTroEventMgr__pNative* manager, EventManager owner ) {
	    if( manager == null ) {
		return;
	    }
	    lock( sync ) {
		owners[(IntPtr)manager] = owner;
	    }
	}

	public static char* GetWideChars( ValraTroString__pNative* text ) {
	    return text->Chars;
	}

	/// <summary>
	/// A control of the editor, bound to the event manager its events go to.
	/// </summary>
	public static XtControl__pNative* CreateControl( ValraTroEventMgr__pNative* manager ) {
	    XtControl__pNative* control = (XtControl__pNative*)Allocate( (ulong)sizeof( XtControl__pNative ) );
	    lock( sync ) {
		controlManagers[(IntPtr)control] = (IntPtr)manager;
	    }
	    return control;
	}

	public static void ReleaseControl( XtControl__pNative* control ) {
	    lock( sync ) {
		controlManagers.Remove( (IntPtr)control );
	    }
	    Release( control );
	}

	public static bool StartExtract( XtControl__pNative* control, uint contentId, Ixtevik_DigitalTV_Type__ExtractMode mode, out Ixtevik_DigitalTV_Type__ExtractErrorCode error ) {
	    ForgetOtherReceiver();
	    if( !CheckContent( contentId, out error ) ) {
		return false;
	    }
	    EventManager owner = OwnerOf( control );
	    lock( sync ) {
		extractStates[contentId] = Ixtevik_DigitalTV_Type__ExtractState.Ixtevik_DigitalTV_Type__ExtractState__XS_EXTRACTING;
		extractModes[contentId] = mode;
		StartWork( contentId, () => {
		    lock( sync ) {
			extractStates[contentId] = Ixtevik_DigitalTV_Type__ExtractState.Ixtevik_DigitalTV_Type__ExtractState__XS_COMPLETED;
			if( mode == Ixtevik_DigitalTV_Type__ExtractMode.Ixtevik_DigitalTV_Type__ExtractMode__EM_ALL ) {
			    featureValues.Add( contentId );
			}
		    }
		    Post( owner, EditorEvent.EXTRACT_COMPLETE, contentId, Ixtevik.DigitalTV.Type.ExtractErrorCode.Success );
		} );
	    }
	    Post( owner, EditorEvent.START_EXTRACT, contentId );
	    return true;
	}

	public static bool AbortExtract( XtControl__pNative* control, uint contentId ) {
	    ForgetOtherReceiver();
	    lock( sync ) {
		if( GetExtractState( control, contentId ) != Ixtevik_DigitalTV_Type__ExtractState.Ixtevik_DigitalTV_Type__ExtractState__XS_EXTRACTING ) {
		    return false;
		}
		StopWork( contentId );
		extractStates[contentId] = Ixtevik_DigitalTV_Type__ExtractState.Ixtevik_DigitalTV_Type__ExtractState__XS_NOT_EXTRACTING;
	    }
	    Post( OwnerOf( control ), EditorEvent.EXTRACT_COMPLETE, contentId, Ixtevik.DigitalTV.Type.ExtractErrorCode.Abort );
	    return true;
	}

	public static uint[] GetExtractingContents( XtControl__pNative* control ) {
	    ForgetOtherReceiver();
	    lock( sync ) {
		List<uint> result = new List<uint>();
		foreach( KeyValuePair<uint, Ixtevik_DigitalTV_Type__ExtractState> pair in extractStates ) {
		    if( pair.Value == Ixtevik_DigitalTV_Type__ExtractState.Ixtevik_DigitalTV_Type__ExtractState__XS_EXTRACTING ) {
			result.Add( pair.Key );
		    }
		}
		return result.ToArray();
	    }
	}

	public static bool IsContentAvailable( XtControl__pNative* control, uint contentId ) {
	    Ixtevik_DigitalTV_Type__ExtractErrorCode error;
	    return CheckContent( contentId, out error );
	}

	public static Ixtevik_DigitalTV_Type__ExtractState GetExtractState( XtControl__pNative* control, uint contentId ) {
	    ForgetOtherReceiver();
	    lock( sync ) {
		Ixtevik_DigitalTV_Type__ExtractState state;
		return extractStates.TryGetValue( contentId, out state ) ? state : Ixtevik_DigitalTV_Type__ExtractState.Ixtevik_DigitalTV_Type__ExtractState__XS_NOT_EXTRACTING;
	    }
	}

	public static Ixtevik_DigitalTV_Type__ExtractMode GetExtractMode( XtControl__pNative* control, uint contentId ) {
	    ForgetOtherReceiver();
	    lock( sync ) {
		Ixtevik_DigitalTV_Type__ExtractMode mode;
		return extractModes.TryGetValue( contentId, out mode ) ? mode : Ixtevik_DigitalTV_Type__ExtractMode.Ixtevik_DigitalTV_Type__ExtractMode__EM_ONLY_DEMUX;
	    }
	}

	public static bool HasFeatureValue( XtControl__pNative* control, uint contentId ) {
	    ForgetOtherReceiver();
	    lock( sync ) {
		return featureValues.Contains( contentId );
	    }
	}

	public static bool DeleteFeatureValue( XtControl__pNative* control, uint contentId ) {
	    ForgetOtherReceiver();
	    lock( sync ) {
		extractStates.Remove( contentId );
		return featureValues.Remove( contentId );
	    }
	}

	/// <summary>
	/// The recordings of the simulated receiver carry no picture, so no CM is found: CM
	/// detection gives one enabled segment over the whole content, and a digest of digestTime
	/// milliseconds is the opening of that length, the rest disabled. Both segments keep the
	/// minimum interval of a list; a digest that leaves no room for the rest is the whole content.
	/// With no CM found, the constraint (the scenes a digest leaves out: CM) leaves nothing out.
	/// </summary>
	public static bool DetectInterval( XtControl__pNative* control, uint contentId, byte constraint, uint digestTime, ValraTroInterval__pNative** intervals, uint* count, out Ixtevik_DigitalTV_Type__ExtractErrorCode error ) {
	    if( !CheckContent( contentId, out error ) ) {
		return false;
	    }
	    uint duration = (uint)Receiver.Current.GetContentInfo( contentId ).Duration.TotalMilliseconds;
	    uint cut = Math.Max( digestTime, IntervalList.MinInterval );
	    bool digest = digestTime != 0 && cut + IntervalList.MinInterval <= duration;
	    uint n = digest ? 2u : 1u;
	    ValraTroInterval__pNative* p = (ValraTroInterval__pNative*)Allocate( (ulong)(sizeof( ValraTroInterval__pNative ) * n) );
	    p[0].StartPosition = 0;
	    p[0].EndPosition = digest ? cut : duration;
	    p[0].Enabled = 1;
	    if( digest ) {
		p[1].StartPosition = cut;
		p[1].EndPosition = duration;
		p[1].Enabled = 0;
	    }
	    *intervals = p;
	    *count = n;
	    return true;
	}

	public static bool StartCreateThumbnail( XtControl__pNative* control, uint contentId, out Ixtevik_DigitalTV_Type__ThumbnailCreateErrorCode error ) {
	    ForgetOtherReceiver();
	    Ixtevik_DigitalTV_Type__ExtractErrorCode contentError;
	    error = Ixtevik_DigitalTV_Type__ThumbnailCreateErrorCode.Ixtevik_DigitalTV_Type__ThumbnailCreateErrorCode__TCE_MAIN_STREAM_DELETED;
	    if( !CheckContent( contentId, out contentError ) ) {
		return false;
	    }
	    Receiver receiver = Receiver.Current;
	    lock( sync ) {
		thumbnailStates[contentId] = Ixtevik_DigitalTV_Type__ThumbnailState.Ixtevik_DigitalTV_Type__ThumbnailState__TS_CREATING;
		StartWork( contentId + 0x80000000u, () => {
		    // The picture is written when the work ends (Receiver.WriteThumbnail)
		    bool written = receiver.WriteThumbnail( contentId );
		    lock( sync ) {
			thumbnailStates[contentId] = written ? Ixtevik_DigitalTV_Type__ThumbnailState.Ixtevik_DigitalTV_Type__ThumbnailState__TS_CREATED
			    : Ixtevik_DigitalTV_Type__ThumbnailState.Ixtevik_DigitalTV_Type__ThumbnailState__TS_NOT_CREATING;
		    }
		} );
	    }
	    return true;
	}

	public static bool AbortCreateThumbnail( XtControl__pNative* control, uint contentId ) {
	    ForgetOtherReceiver();
	    lock( sync ) {
		if( GetThumbnailState( control, contentId ) != Ixtevik_DigitalTV_Type__ThumbnailState.Ixtevik_DigitalTV_Type__ThumbnailState__TS_CREATING ) {
		    return false;
		}
		StopWork( contentId + 0x80000000u );
		thumbnailStates.Remove( contentId );
		return true;
	    }
	}

	public static Ixtevik_DigitalTV_Type__ThumbnailState GetThumbnailState( XtControl__pNative* control, uint contentId ) {
	    ForgetOtherReceiver();
	    lock( sync ) {
		Ixtevik_DigitalTV_Type__ThumbnailState state;
		return thumbnailStates.TryGetValue( contentId, out state ) ? state : Ixtevik_DigitalTV_Type__ThumbnailState.Ixtevik_DigitalTV_Type__ThumbnailState__TS_NOT_CREATING;
	    }
	}

	/// <summary>
	/// Content IDs start again with each receiver, so the state of an earlier one is dropped.
	/// </summary>
	private static void ForgetOtherReceiver() {
	    lock( sync ) {
		Receiver current = Receiver.Current;
		if( current != stateReceiver ) {
		    foreach( Timer timer in work.Values ) {
			timer.Dispose();
		    }
		    work.Clear();
		    extractStates.Clear();
		    extractModes.Clear();
		    featureValues.Clear();
		    thumbnailStates.Clear();
		    stateReceiver = current;
		}
	    }
	}

	/// <summary>
	/// The content must exist in the receiver and not be deleted.
	/// </summary>
	private static bool CheckContent( uint contentId, out Ixtevik_DigitalTV_Type__ExtractErrorCode error ) {
	    error = Ixtevik_DigitalTV_Type__ExtractErrorCode.Ixtevik_DigitalTV_Type__ExtractErrorCode__XE_MAIN_STREAM_DELETED;
	    Receiver receiver = Receiver.Current;
	    return receiver != null && receiver.HasContent( contentId );
	}

	private static EventManager OwnerOf( XtControl__pNative* control ) {
	    lock( sync ) {
		IntPtr manager;
		EventManager owner;
		if( controlManagers.TryGetValue( (IntPtr)control, out manager ) && owners.TryGetValue( manager, out owner ) ) {
		    return owner;
		}
		return null;
	    }
	}

	private static void Post( EventManager owner, EditorEvent id, params object[] args ) {
	    if( owner != null && !owner.Disposed ) {
		owner.PostEditorEvent( id, args );
	    }
	}

	/// <summary>
	/// Runs the end of a job after the work time; called under sync.
	/// </summary>
	private static void StartWork( uint key, Action done ) {
	    StopWork( key );
	    Timer timer = null;
	    timer = new Timer( state => {
		lock( sync ) {
		    Timer current;
		    if( !work.TryGetValue( key, out current ) || current != timer ) {
			return;
		    }
		    work.Remove( key );
		}
		timer.Dispose();
		done();
	    } );
	    work[key] = timer;
	    timer.Change( WorkMilliseconds, Timeout.Infinite );
	}

	private static void StopWork( uint key ) {
	    Timer timer;
	    if( work.TryGetValue( key, out timer ) ) {
		work.Remove( key );
		timer.Dispose();
	    }
	}
}
