using System;
using System.Collections.ObjectModel;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DigitalTV
{
    /// <summary>
    /// Programme (event) information
    /// </summary>
    public class ProgramInfo
    {
        public uint ProgramId { get; internal set; }

        public uint ChannelServiceId { get; internal set; }

        public BroadcastTypes BroadcastTypes { get; internal set; }

        public ushort ServiceId { get; internal set; }

        public ushort EventId { get; internal set; }

        public DateTime StartTime { get; internal set; }

        public TimeSpan Duration { get; internal set; }

        public string EventName { get; internal set; }

        public string EventDescription { get; internal set; }

        public ReadOnlyCollection<ExtendItemInfo> ExtendItems { get; internal set; }

        /// <summary>
        /// Genre (content descriptor)
        /// </summary>
        public EventContent EventContent { get; internal set; }

        public ReadOnlyCollection<AudioComponent> AudioComponents { get; internal set; }

        public ReadOnlyCollection<VideoComponent> VideoComponents { get; internal set; }

        /// <summary>
        /// Events shared with other services (empty when none)
        /// </summary>
        public ReadOnlyCollection<SharedEvent> SharedEvents { get; internal set; }

        /// <summary>
        /// digital_recording_control_data of the digital copy control descriptor
        /// </summary>
        public byte DigitalCopyControl { get; internal set; }

        public bool FreeCAMode { get; internal set; }

        public byte ParentalRate { get; internal set; }

        /// <summary>
        /// Time the receiver stored this programme
        /// </summary>
        public DateTime RegisterTime { get; internal set; }

        /// <summary>
        /// A copy without the description and the extended items
        /// </summary>
        internal ProgramInfo ToSimple()
        {
            ProgramInfo simple = (ProgramInfo)MemberwiseClone();
            simple.EventDescription = null;
            simple.ExtendItems = new ReadOnlyCollection<ExtendItemInfo>(new ExtendItemInfo[0]);
            return simple;
        }
    }

    /// <summary>
    /// Content descriptor: genre nibbles, one entry per genre
    /// </summary>
    public class EventContent
    {
        public ReadOnlyCollection<byte> NibbleLevel1 { get; internal set; }

        public ReadOnlyCollection<byte> NibbleLevel2 { get; internal set; }

        public ReadOnlyCollection<byte> UserNibble { get; internal set; }
    }

    /// <summary>
    /// Event shared by another service
    /// </summary>
    public class SharedEvent
    {
        public ushort ServiceId { get; internal set; }

        public ushort EventId { get; internal set; }
    }

    /// <summary>
    /// Extended event item
    /// </summary>
    public class ExtendItemInfo
    {
        public string ItemName { get; internal set; }

        public string ExtendText { get; internal set; }
    }

    /// <summary>
    /// Audio component of a programme
    /// </summary>
    public class AudioComponent
    {
        public byte ComponentTag { get; internal set; }

        public byte ComponentType { get; internal set; }

        public LanguageCode LanguageCode1 { get; internal set; }

        public LanguageCode LanguageCode2 { get; internal set; }
    }

    /// <summary>
    /// Video component of a programme
    /// </summary>
    public class VideoComponent
    {
        public byte ComponentTag { get; internal set; }
        /// <summary>
        /// component_type (its upper four bits give the resolution: 0x9_ 2160p, 0xA_ 4320p)
        /// </summary>
        public byte ComponentType { get; internal set; }
    }

    /// <summary>
    /// Genre code pair (the view models set the codes of a search condition's genre and store it)
    /// </summary>
    [Serializable]
    public class Genre
    {
        public Genre()
        {
        }

        public Genre(byte genreCode, byte subGenreCode)
        {
            this.GenreCode = genreCode;
            this.SubGenreCode = subGenreCode;
        }

        public byte GenreCode { get; set; }

        public byte SubGenreCode { get; set; }

        public string GenreName { get; set; }
    }
}
