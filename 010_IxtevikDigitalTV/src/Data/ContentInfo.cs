using System;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DigitalTV
{
    /// <summary>
    /// Recorded content
    /// </summary>
    public class ContentInfo
    {
        public uint ContentId { get; internal set; }

        public string Title { get; internal set; }

        public uint ChannelServiceId { get; internal set; }

        public BroadcastTypes BroadcastTypes { get; internal set; }

        public ushort ServiceId { get; internal set; }

        public string ServiceName { get; internal set; }

        public ServiceType ServiceType { get; internal set; }

        /// <summary>
        /// Recorded for the media server
        /// </summary>
        public bool IsDmsRecord { get; internal set; }

        public DateTime StartTime { get; internal set; }

        public TimeSpan Duration { get; internal set; }

        /// <summary>
        /// Programme being broadcast when the recording started (null when unknown)
        /// </summary>
        public ProgramInfo ProgramInfo { get; internal set; }

        /// <summary>
        /// Reservation that recorded it (UInt32.MaxValue: none)
        /// </summary>
        public uint ReservationId { get; internal set; }

        public uint PartitionId { get; internal set; }

        public RecordState RecordState { get; internal set; }

        public RecordErrorState RecordErrorState { get; internal set; }

        public DeleteState DeleteState { get; internal set; }

        /// <summary>
        /// What it was recorded with (PartitionId1: the partition it is on)
        /// </summary>
        public RecordParameter RecordParameter { get; internal set; }

        public bool DeleteProtected { get; internal set; }

        /// <summary>
        /// Copies left (-1: no limit)
        /// </summary>
        public int CopyRemainCount { get; internal set; }

        /// <summary>
        /// File names in its partition's folder (empty: none)
        /// </summary>
        public string ContentFileName { get; internal set; }

        public string ThumbnailFileName { get; internal set; }

        /// <summary>
        /// Bytes of the content file, its checkout information and its thumbnail
        /// </summary>
        public long ContentSize { get; internal set; }

        public long CheckoutSize { get; internal set; }

        public long ThumbnailSize { get; internal set; }

        /// <summary>
        /// Data broadcast (DSM-CC) recorded with it
        /// </summary>
        public bool IsExistDsmcc { get; internal set; }
    }

    /// <summary>
    /// What is being done with a content now
    /// </summary>
    public class ContentState
    {
        public bool IsRecording { get; internal set; }

        public bool IsTranscoding { get; internal set; }

        public bool IsWriting { get; internal set; }
    }
}
