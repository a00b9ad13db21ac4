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

		public uint ContentId { get { return Metadata.ContentId; } }
		public string Title { get { return Metadata.Title; } }
		public DateTime StartTime { get { return Metadata.StartTime; } }
		public TimeSpan Duration { get { return Metadata.Duration; } }
		public ProgramInfo ProgramInfo { get { return Metadata.ProgramInfo; } }
		public RecordState RecordState { get { return Metadata.RecordState; } }
		public uint ReservationId { get { return Metadata.ReservationId; } }

		public AppReservationType AppReservationType { get; set; }
		public AppRecordState AppRecordState { get; set; }
		public AppExtractionState AppExtractionState { get; set; }
		public EditorialState EditorialState { get; set; }
		public RecordMode RecordMode { get; set; }
		public bool IsWatched { get; set; }
		public bool DeleteProtected { get; set; }
	}
}
