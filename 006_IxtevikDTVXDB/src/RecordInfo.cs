/*
 * Holds the application's own data for one recording as a serializable object, and ResetDB gives
 * every field a fixed default. DefaultedInfo calls ResetDB before deserialization fills the
 * fields, so a field that a stored file does not contain reads the value assigned here.
 */
using System;
using Ixtevik.DigitalTV;

namespace Ixtevik.DTV_X.DB
{
    /// <summary>
    /// Application data of one recording (RecordInfo\<id>.db), beside what the SDK keeps.
    /// </summary>
    [Serializable]
    public class RecordInfo : DefaultedInfo
    {
        public uint ContentID;
        public string Info;
        public bool IsWatched;
        public int RecordMode;
        public bool IsRecording;
        public bool IsPlaying;
        public bool IsPlayingSlave;
        public bool IsBuffering;
        public bool IsWriting;
        public bool IsTranscoding;
        public int ServiceType;
        public bool IsPartitionConnected;
        public uint ReservationId;
        public DateTime ReservationStartTime;
        public TimeSpan ReservationDuration;
        public bool HideReservationInfoForDMS;
        public TimeSpan LowerLayerSwitchTime;
        public int CopyControlType;
        public int AppRecordState;
        public int AppReservationType;
        public int ExtractionState;
        public int EditorialState;
        /// <summary>
        /// The segment list type comes from Ixtevik.DigitalTV, and it is stored with the rest of
        /// the object because it is not marked NonSerialized.
        /// </summary>
        public IntervalList IntervalList;
        public string AutoRsvCondtionName;
        public bool StopForDoubleBooking;
        public uint ResumePosition;
        public bool IsPlayedAfterUpdate;
        /// <summary>
        /// Protected from deletion by the user
        /// </summary>
        public bool DeleteProtected;

        /// <summary>
        /// Sets every field to its default.
        /// </summary>
        public override void ResetDB(Company company)
        {
            // The company argument is not read, so every company gets the same recording defaults.
            ContentID = 0;
            Info = null;
            IsWatched = false;
            RecordMode = 0;
            IsRecording = false;
            IsPlaying = false;
            IsPlayingSlave = false;
            IsBuffering = false;
            IsWriting = false;
            IsTranscoding = false;
            ServiceType = 0;
            IsPartitionConnected = false;
            ReservationId = 0;
            ReservationStartTime = DateTime.MinValue;
            ReservationDuration = TimeSpan.Zero;
            HideReservationInfoForDMS = false;
            LowerLayerSwitchTime = TimeSpan.Zero;
            CopyControlType = 0;
            AppRecordState = 0;
            AppReservationType = 0;
            ExtractionState = 0;
            EditorialState = 0;
            // A reset recording has no segment list, so a reader must check for null before using
            // it.
            IntervalList = null;
            AutoRsvCondtionName = null;
            StopForDoubleBooking = false;
            ResumePosition = 0;
            IsPlayedAfterUpdate = false;
            // Starts as false, so a recording stays deletable until it is marked.
            DeleteProtected = false;
        }
    }
}
