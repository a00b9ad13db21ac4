using System;

namespace Ixtevik.DigitalTV.Type {
    /// <summary>
    /// What an extraction produces
    /// </summary>
    public enum ExtractMode {
	/// <summary>Demultiplex and analyse (feature value for CM and digest detection)</summary>
	EM_ALL,
	/// <summary>Demultiplex only</summary>
	EM_ONLY_DEMUX,
    }

    /// <summary>
    /// Extraction state of a content
    /// </summary>
    public enum ExtractState {
	NotExtracted,
	Extracting,
	/// <summary>Extraction completed</summary>
	Extracted,
    }

    /// <summary>
    /// Thumbnail state of a content
    /// </summary>
    public enum ThumbnailState {
	TS_NOT_CREATING,
	TS_CREATING,
	TS_CREATED,
    }
}
