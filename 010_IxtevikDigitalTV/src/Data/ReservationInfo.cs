using System;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DigitalTV
{
    /// <summary>
    /// Reservation held by the receiver
    /// </summary>
    public class ReservationInfo
    {
        /// <summary>
        /// Given by IReservationControl.AddReservation
        /// </summary>
        public uint ReservationId { get; set; }

        public ReservationType ReservationType { get; set; }

        public RepeatType RepeatType { get; set; }

        public DateTime StartTime { get; set; }

        public TimeSpan Duration { get; set; }

        public string Title { get; set; }

        public RecordParameter RecordParameter { get; set; }

        public ReservationState ReservationState { get; set; }

        /// <summary>
        /// When the receiver registered it
        /// </summary>
        public DateTime RegisterTime { get; set; }
    }

    /// <summary>
    /// What a reservation records
    /// </summary>
    public class RecordParameter
    {
        /// <summary>
        /// How the video is recorded (the receiver records an advanced BS/CS service as UHD)
        /// </summary>
        public VideoParameter VideoParameter { get; set; } = new VideoParameter();

        /// <summary>
        /// Event: TargetId is a programme ID; DateTime: TargetId is a channel service ID
        /// </summary>
        public RecordType RecordType { get; set; }

        public uint TargetId { get; set; }

        /// <summary>
        /// Follow the programme when its time changes
        /// </summary>
        public bool TrackingEvent { get; set; }

        /// <summary>
        /// Reservation ID on the remote reservation server (0: none)
        /// </summary>
        public long ICommandReservationId { get; set; }

        /// <summary>
        /// Recording quality chosen on the remote reservation server (-1: none)
        /// </summary>
        public int ICommandRecordingQualityIndex { get; set; }

        /// <summary>
        /// Partition recorded to (a recorded content's: where it is now)
        /// </summary>
        public uint PartitionId1 { get; set; }

        /// <summary>
        /// Recorded so that it stays playable with the capture device detached
        /// </summary>
        public bool IsDetachable { get; set; }

        /// <summary>
        /// Recorded into several files
        /// </summary>
        public bool DivideRecordFile { get; set; }
    }

    /// <summary>
    /// Video of a recording
    /// </summary>
    public class VideoParameter
    {
        public VideoEncodeType VideoEncodeType { get; set; }
    }
}
