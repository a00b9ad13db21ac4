using System;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DigitalTV {
    /// <summary>
    /// Extraction of the feature value of recorded contents
    /// </summary>
    public interface IExtractControl : IDisposable {
	/// <exception cref="InvalidOperationException">"Already extracting.", "Main stream deleted.", "Without video and audio streams."</exception>
	void StartExtract( UInt32 contentId, ExtractMode mode );

	/// <exception cref="InvalidOperationException">"Not start extract."</exception>
	void AbortExtract( UInt32 contentId );

	/// <summary>
	/// Abort every extraction in progress
	/// </summary>
	void AbortAllExtract();

	ExtractState GetExtractState( UInt32 contentId );

	/// <summary>
	/// Mode of the last extraction of the content
	/// </summary>
	ExtractMode GetExtractMode( UInt32 contentId );

	/// <summary>
	/// Whether the feature value of the content exists
	/// </summary>
	bool HasFeatureValue( UInt32 contentId );

	/// <exception cref="InvalidOperationException">"Not found feature value."</exception>
	void DeleteFeatureValue( UInt32 contentId );
    }

    /// <summary>
    /// Detection of CM and digest intervals from the feature value
    /// </summary>
    public interface IDetectControl : IDisposable {
	/// <summary>
	/// Intervals of the content with the CMs disabled
	/// </summary>
	/// <exception cref="InvalidOperationException">"Not found feature value."</exception>
	IntervalList DetectCmInterval( UInt32 contentId );

	/// <summary>
	/// Intervals of the content with only a digest of the given length enabled
	/// </summary>
	/// <param name="constraint">DigestConstraint flags of the scenes to leave out</param>
	/// <param name="digestTime">digest length (milliseconds)</param>
	IntervalList DetectDigestInterval( UInt32 contentId, Byte constraint, UInt32 digestTime );
    }

    /// <summary>
    /// Thumbnail creation of recorded contents
    /// </summary>
    public interface IThumbnailCreator : IDisposable {
	/// <exception cref="InvalidOperationException">"Already thumbnail creating.", "Without video stream."</exception>
	void StartCreate( UInt32 contentId );

	/// <exception cref="InvalidOperationException">"Not start thumbnail create."</exception>
	void AbortCreate( UInt32 contentId );

	ThumbnailState GetState( UInt32 contentId );

	/// <summary>
	/// Whether a thumbnail can be made of the content (it exists and is not deleted)
	/// </summary>
	bool IsCreatable( UInt32 contentId );
    }
}
