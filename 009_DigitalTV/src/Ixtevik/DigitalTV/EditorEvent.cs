using System;

namespace Ixtevik.DigitalTV {
    /// <summary>
    /// Editor events given to the handler of EditorRoot.Initialize. Each name is the upper snake
    /// case of the application event it becomes; Args[0] is the content ID.
    /// </summary>
    public enum EditorEvent {
	/// <summary>Extraction started (contentId)</summary>
	START_EXTRACT,
	/// <summary>Extraction progress (contentId, percent)</summary>
	EXTRACT_PROGRESS,
	/// <summary>Extraction ended (contentId, ExtractErrorCode)</summary>
	EXTRACT_COMPLETE,
	/// <summary>Batch extraction started (contentId)</summary>
	START_BATCH_EXTRACT,
	/// <summary>Batch extraction progress (contentId, percent)</summary>
	BATCH_EXTRACT_PROGRESS,
	/// <summary>Batch extraction ended (contentId, BatchExtractErrorCode)</summary>
	BATCH_EXTRACT_COMPLETE,
    }
}
