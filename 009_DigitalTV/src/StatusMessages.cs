/*
 * Fixed English message strings used as exception text in this layer. ToManagedString throws with
 * OutOfMemoryGcnew and DetectControlImpl.Convert throws with InternalMethodError. The class is
 * abstract and holds only constants, so it is never instantiated and is used only through its
 * names.
 */
using System;
using System.Data.Common;
using Ixtevik.DigitalTV.Type;

internal abstract class StatusMessages {
	/// <summary>
	/// Const values are copied into each place that uses them at compile time, so changing one
	/// takes effect only where that code is rebuilt.
	/// </summary>
	public const String NotFoundFeatureValue							=
									"Not found feature value.";

	public const String ExtractInProgress										=
									"Extract in progress.";
	
	public const String WithoutVideoAndAudioStreams										=
									"Without video and audio streams.";

	public const String BlockedExtract										=
									"Blocked extract.";

	public const String MainStreamDeleted										=
									"Main stream deleted.";

	public const String AlreadyExtracting										=
									"Already extracting.";

	public const String AlreadyStartBatchExtract									=
									"Already start batch extract.";

	public const String NotStartExtract										=
									"Not start extract.";

	public const String NotStartBatchExtract									=
									"Not start batch extract.";

	public const String OnlyOneObjectInstantiated						=
									"Only one object can be instantiated.";

	/// <summary>
	/// Text of the InvalidOperationException that ToManagedString throws in place of
	/// OutOfMemoryException.
	/// </summary>
	public const String OutOfMemoryGcnew						=
									"Out of memory occurred while gcnew.";

	/// <summary>
	/// Text of the single exception DetectControlImpl.Convert throws for every failed or null
	/// interval conversion.
	/// </summary>
	public const String InternalMethodError						=
									"Error occurred while internal method.";

	public const String InternalMethodException						=
									"Exception occurred while internal method.";

	public const String InitializationFailed											=
									"Initialization Failed.";
	
	public const String WithoutVideoStream                        					=
									"Without video stream.";

	public const String CaptureDeviceDetached									=
									"Capture Device is detached.";
	
	public const String AlreadyThumbnailCreating									=
									 "Already thumbnail creating.";

	public const String NotStartThumbnailCreate									=
									"Not start thumbnail create.";

	public const String WithoutVideoStreams                        					=
									"Without video streams.";
}
