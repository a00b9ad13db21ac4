using System;
using System.Collections.ObjectModel;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DigitalTV
{
    /// <summary>
    /// Remote reservation (iCommand) account and sync setting
    /// </summary>
    public class ICommandParameter
    {
        public ICommandParameter()
        {
            this.TimeSetTimeList = new Collection<TimeSpan>();
        }

        public bool Enable { get; set; }

        public ICommandAccessMode AccessMode { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public long ClientId { get; set; }

        public string ClientName { get; set; }

        public string ClientType { get; set; }

        /// <summary>
        /// Sync interval
        /// </summary>
        public TimeSpan IntervalSpan { get; set; }

        /// <summary>
        /// Fixed sync times of day
        /// </summary>
        public Collection<TimeSpan> TimeSetTimeList { get; private set; }
    }

    /// <summary>
    /// Recording qualities offered to the remote reservation server
    /// </summary>
    public class ICommandRecordingQualityParameter
    {
        public ICommandRecordingQualityParameter()
        {
            this.RecordingQualityNameList = new Collection<string>();
            this.StorageSpaceList = new Collection<TimeSpan>();
        }

        public int DefaultRecordingQualityIndex { get; set; }

        public Collection<string> RecordingQualityNameList { get; private set; }

        /// <summary>
        /// Recordable time left for each quality
        /// </summary>
        public Collection<TimeSpan> StorageSpaceList { get; private set; }
    }

    /// <summary>
    /// Bulletin board message of the broadcast
    /// </summary>
    public class BoardInfo
    {
        public string Title { get; internal set; }

        public string Message { get; internal set; }

        public DateTime ReceiveTime { get; internal set; }
    }

    /// <summary>
    /// Receiver message (mail)
    /// </summary>
    public class MailInfo
    {
        public uint MailId { get; internal set; }

        public string Message { get; internal set; }

        public bool HasReadMail { get; internal set; }
    }
}
