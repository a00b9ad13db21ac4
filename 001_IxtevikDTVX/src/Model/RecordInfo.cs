/*
 * Wraps the SDK content metadata for one recording. Its fields are exposed as read-only properties
 * that read the wrapped object each time they are accessed. Settable app-side state sits beside
 * them: reservation type, record and extraction states, editing state, record mode, watched flag,
 * resume position, layer-switch time, delivery flag and delete protection.
 */
using System;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Types;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// 録画コンテンツの情報 (SDK のメタデータとアプリの状態)
	/// </summary>
	public class RecordInfo
	{
		public RecordInfo(ContentInfo metadata)
		{
			this.Metadata = metadata;
		}

		public ContentInfo Metadata { get; private set; }

		/// <summary>
		/// Each pass-through getter dereferences Metadata, so a RecordInfo built with null metadata
		/// throws on any of these reads.
		/// </summary>
		public uint ContentId { get { return Metadata.ContentId; } }
		public string Title { get { return Metadata.Title; } }
		public DateTime StartTime { get { return Metadata.StartTime; } }
		public TimeSpan Duration { get { return Metadata.Duration; } }
		public ProgramInfo ProgramInfo { get { return Metadata.ProgramInfo; } }
		public RecordState RecordState { get { return Metadata.RecordState; } }
		public uint ReservationId { get { return Metadata.ReservationId; } }
		public RecordParameter RecordParameter { get { return Metadata.RecordParameter; } }

		/// <summary>
		/// The app-side properties start at their type defaults and have no link to Metadata, so
		/// whoever builds the object must fill them in.
		/// </summary>
		public AppReservationType AppReservationType { get; set; }
		public AppRecordState AppRecordState { get; set; }
		public AppExtractionState AppExtractionState { get; set; }
		public EditorialState EditorialState { get; set; }
		public RecordMode RecordMode { get; set; }
		public bool IsWatched { get; set; }
		/// <summary>続きから再生する位置 (ms)</summary>
		public uint ResumePosition { get; set; }
		/// <summary>アップデート後に再生したか</summary>
		public bool IsPlayedAfterUpdate { get; set; }
		/// <summary>下位階層 (降雨対応) に切り替わった再生位置</summary>
		public TimeSpan LowerLayerSwitchTime { get; set; }
		/// <summary>配信 (DMS) 用の録画か</summary>
		public bool IsDelivery { get; set; }
		public bool DeleteProtected { get; set; }
	}
}
