// Stand-in for the receiver's database controls: channel and programme lists, reservations,
// contents, receiver messages, remote reservation sync (with a stand-in for the remote reservation
// service) and the system control, all over the state of the simulated receiver.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DigitalTV.Stub
{
    internal sealed class ProgramControl : IProgramControl
    {
        private static readonly string[] GenreNames =
        {
            "News", "Sports", "Information", "Drama", "Music", "Variety", "Movies", "Animation",
            "Documentary", "Theater", "Hobby", "Welfare", "Reserved 1", "Reserved 2", "Extension", "Other",
        };

        private readonly Receiver receiver;

        public ProgramControl(Receiver receiver)
        {
            this.receiver = receiver;
        }

        public ReadOnlyCollection<ChannelInfo> GetServiceList(BroadcastTypes broadcastTypes)
        {
            lock (receiver.Sync)
            {
                return receiver.Channels.Values
                    .Where(c => broadcastTypes == BroadcastTypes.None || (c.BroadcastTypes & broadcastTypes) != 0)
                    .OrderBy(c => c.BroadcastTypes).ThenBy(c => c.DigitalNumber).ThenBy(c => c.ServiceId)
                    .ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// Every channel of the antenna, scanned or not
        /// </summary>
        public ReadOnlyCollection<ChannelInfo> GetEntireServiceList(bool inactiveOnly)
        {
            lock (receiver.Sync)
            {
                return receiver.Data.Channels.Select(c => c.Channel)
                    .Where(c => !inactiveOnly || !receiver.Channels.ContainsKey(c.ChannelServiceId))
                    .ToList().AsReadOnly();
            }
        }

        public ChannelInfo GetChannelInfo(uint channelServiceId)
        {
            lock (receiver.Sync)
            {
                return receiver.GetChannel(channelServiceId);
            }
        }

        public ReadOnlyCollection<ProgramInfo> GetProgramList(Collection<SearchItem> searchItems, Collection<SortItem> sortItems, bool isSimple)
        {
            lock (receiver.Sync)
            {
                return Search.Apply(receiver.Programs.Values, searchItems, sortItems, Field).Select(p => isSimple ? p.ToSimple() : p).ToList().AsReadOnly();
            }
        }

        public ProgramInfo GetProgramInfo(uint programId)
        {
            lock (receiver.Sync)
            {
                ProgramInfo program;
                if (!receiver.Programs.TryGetValue(programId, out program))
                {
                    throw new ArgumentOutOfRangeException("programId");
                }
                return program;
            }
        }

        /// <summary>
        /// The sixteen genres of the content descriptor, each name once (the search windows key on it); their subgenres are numbered
        /// </summary>
        public void GetGenreList(out string[] genreNames, out string[][] subgenreNames)
        {
            genreNames = (string[])GenreNames.Clone();
            subgenreNames = GenreNames.Select(g => Enumerable.Range(0, 16).Select(i => g + " " + i).ToArray()).ToArray();
        }

        /// <summary>
        /// The data file carries no logos
        /// </summary>
        public Stream GetServiceLogo(Logotype logotype, uint channelServiceId)
        {
            lock (receiver.Sync)
            {
                receiver.GetChannel(channelServiceId);
                return null;
            }
        }

        public void ClearServiceList()
        {
            lock (receiver.Sync)
            {
                receiver.RefuseInSlaveMode();
                receiver.Channels.Clear();
                receiver.Programs.Clear();
            }
        }

        private object Field(ProgramInfo program, SearchKey key)
        {
            ChannelInfo channel;
            receiver.Channels.TryGetValue(program.ChannelServiceId, out channel);
            switch (key)
            {
                case SearchKey.BroadcastType: return program.BroadcastTypes;
                case SearchKey.ServiceId: return program.ServiceId;
                case SearchKey.DigitalNumber: return channel == null ? (object)null : channel.DigitalNumber;
                case SearchKey.ServiceName: return channel == null ? null : channel.ServiceName;
                case SearchKey.StartTime: return program.StartTime;
                case SearchKey.EndTime: return program.StartTime + program.Duration;
                case SearchKey.EventId: return program.EventId;
                case SearchKey.Duration: return program.Duration;
                case SearchKey.ParentalRate: return program.ParentalRate;
                case SearchKey.Genre: return program.EventContent == null ? (object)null : program.EventContent.NibbleLevel1[0];
                case SearchKey.Subgenre: return program.EventContent == null ? (object)null : program.EventContent.NibbleLevel2[0];
                case SearchKey.EventName:
                case SearchKey.Title: return program.EventName;
                case SearchKey.EventDescription: return program.EventDescription;
                case SearchKey.Keyword: return program.EventName + "\n" + program.EventDescription;
                case SearchKey.PrimaryKey: return program.ProgramId;
                default: return null;
            }
        }
    }

    internal sealed class ReservationControl : IReservationControl
    {
        private readonly Receiver receiver;

        public ReservationControl(Receiver receiver)
        {
            this.receiver = receiver;
        }

        /// <summary>
        /// A programme reservation takes its time and title from the programme
        /// </summary>
        public uint AddReservation(ReservationInfo reservation)
        {
            lock (receiver.Sync)
            {
                ReservationInfo stored = Check(reservation);
                stored.RegisterTime = DateTime.Now;
                uint reservationId = receiver.AddReservation(stored);
                receiver.Raise(DtvEvent.RESERVATION_ADDED, reservationId);
                return reservationId;
            }
        }

        public void UpdateReservation(ReservationInfo reservation)
        {
            lock (receiver.Sync)
            {
                ReservationInfo old = Get(reservation.ReservationId);
                if (old.ReservationState == ReservationState.Execute)
                {
                    throw new InvalidOperationException("Reservation is executing.");
                }
                ReservationInfo stored = Check(reservation);
                stored.ReservationId = old.ReservationId;
                stored.ReservationState = ReservationState.Waiting;
                stored.RegisterTime = old.RegisterTime;
                receiver.Reservations[old.ReservationId] = stored;
                receiver.Raise(DtvEvent.RESERVATION_UPDATED, old.ReservationId);
            }
        }

        /// <summary>
        /// Deleting a reservation being recorded ends the recording
        /// </summary>
        public void DeleteReservation(uint reservationId)
        {
            lock (receiver.Sync)
            {
                ReservationInfo reservation = Get(reservationId);
                if (reservation.ReservationState == ReservationState.Execute)
                {
                    reservation.RepeatType = RepeatType.DateTime;
                    receiver.EndReservation(reservation, RecordErrorState.UserAbort);
                }
                receiver.Reservations.Remove(reservationId);
                receiver.Raise(DtvEvent.RESERVATION_DELETED, reservationId);
            }
        }

        public void SkipReservation(uint reservationId)
        {
            lock (receiver.Sync)
            {
                ReservationInfo reservation = Get(reservationId);
                if (reservation.RepeatType == RepeatType.DateTime || reservation.ReservationState != ReservationState.Waiting)
                {
                    throw new InvalidOperationException("Reservation cannot be skipped.");
                }
                reservation.StartTime = Receiver.NextStart(reservation);
                receiver.Raise(DtvEvent.RESERVATION_UPDATED, reservationId);
            }
        }

        public ReservationInfo GetReservationInfo(uint reservationId)
        {
            lock (receiver.Sync)
            {
                return Copy(Get(reservationId));
            }
        }

        public ReadOnlyCollection<ReservationInfo> GetReservationList()
        {
            lock (receiver.Sync)
            {
                return receiver.Reservations.Values.OrderBy(r => r.StartTime).ThenBy(r => r.ReservationId).Select(Copy).ToList().AsReadOnly();
            }
        }

        public ReadOnlyCollection<ReservationInfo> GetReservationList(Collection<SearchItem> searchItems, Collection<SortItem> sortItems)
        {
            lock (receiver.Sync)
            {
                return Search.Apply(receiver.Reservations.Values, searchItems, sortItems, Field).Select(Copy).ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// The value of a search key for a reservation; the channel keys come from the channel it records
        /// </summary>
        private object Field(ReservationInfo reservation, SearchKey key)
        {
            uint channelServiceId = reservation.RecordParameter.TargetId;
            ProgramInfo program;
            if (reservation.RecordParameter.RecordType == RecordType.Event && receiver.Programs.TryGetValue(channelServiceId, out program))
            {
                channelServiceId = program.ChannelServiceId;
            }
            ChannelInfo channel;
            receiver.Channels.TryGetValue(channelServiceId, out channel);
            switch (key)
            {
                case SearchKey.StartTime: return reservation.StartTime;
                case SearchKey.EndTime: return reservation.StartTime + reservation.Duration;
                case SearchKey.Duration: return reservation.Duration;
                case SearchKey.EventName:
                case SearchKey.Title: return reservation.Title;
                case SearchKey.PrimaryKey: return reservation.ReservationId;
                case SearchKey.ServiceId: return channel == null ? null : (object)channel.ServiceId;
                case SearchKey.BroadcastType: return channel == null ? null : (object)channel.BroadcastTypes;
                case SearchKey.ServiceName: return channel == null ? null : channel.ServiceName;
                default: return null;
            }
        }

        private ReservationInfo Get(uint reservationId)
        {
            ReservationInfo reservation;
            if (!receiver.Reservations.TryGetValue(reservationId, out reservation))
            {
                throw new ArgumentOutOfRangeException("reservationId");
            }
            return reservation;
        }

        /// <summary>
        /// Checks the reservation and returns the copy the receiver keeps
        /// </summary>
        private ReservationInfo Check(ReservationInfo reservation)
        {
            if (reservation == null)
            {
                throw new ArgumentNullException("reservation");
            }
            if (reservation.RecordParameter == null)
            {
                throw new ArgumentNullException("reservation.RecordParameter");
            }
            ReservationInfo stored = Copy(reservation);
            if (stored.RecordParameter.RecordType == RecordType.Event)
            {
                ProgramInfo program;
                if (!receiver.Programs.TryGetValue(stored.RecordParameter.TargetId, out program))
                {
                    throw new ArgumentOutOfRangeException("reservation.RecordParameter.TargetId");
                }
                stored.StartTime = program.StartTime;
                stored.Duration = program.Duration;
                stored.Title = string.IsNullOrEmpty(stored.Title) ? program.EventName : stored.Title;
            }
            else
            {
                receiver.GetChannel(stored.RecordParameter.TargetId);
            }
            if (stored.Duration <= TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException("reservation.Duration");
            }
            if (stored.StartTime + stored.Duration <= DateTime.Now)
            {
                throw new ArgumentOutOfRangeException("reservation.StartTime");
            }
            return stored;
        }

        private static ReservationInfo Copy(ReservationInfo r)
        {
            return new ReservationInfo
            {
                ReservationId = r.ReservationId,
                ReservationType = r.ReservationType,
                RepeatType = r.RepeatType,
                StartTime = r.StartTime,
                Duration = r.Duration,
                Title = r.Title,
                ReservationState = r.ReservationState,
                RecordParameter = new RecordParameter
                {
                    RecordType = r.RecordParameter.RecordType,
                    TargetId = r.RecordParameter.TargetId,
                    TrackingEvent = r.RecordParameter.TrackingEvent,
                    ICommandReservationId = r.RecordParameter.ICommandReservationId,
                    ICommandRecordingQualityIndex = r.RecordParameter.ICommandRecordingQualityIndex,
                    PartitionId1 = r.RecordParameter.PartitionId1,
                    IsDetachable = r.RecordParameter.IsDetachable,
                    DivideRecordFile = r.RecordParameter.DivideRecordFile,
                },
                RegisterTime = r.RegisterTime,
            };
        }
    }

    internal sealed class ContentControl : IContentControl
    {
        private readonly Receiver receiver;

        public ContentControl(Receiver receiver)
        {
            this.receiver = receiver;
        }

        public ReadOnlyCollection<ContentInfo> GetContentList(Collection<SearchItem> searchItems, Collection<SortItem> sortItems)
        {
            lock (receiver.Sync)
            {
                return Search.Apply(receiver.Contents.Values.Where(c => c.DeleteState == DeleteState.Existing), searchItems, sortItems, Field).AsReadOnly();
            }
        }

        public ContentInfo GetContentInfo(uint contentId)
        {
            return receiver.GetContentInfo(contentId);
        }

        public ContentState GetContentState(uint contentId)
        {
            lock (receiver.Sync)
            {
                receiver.GetContentInfo(contentId);
                return receiver.ContentStates[contentId];
            }
        }

        public void DeleteContent(uint contentId)
        {
            lock (receiver.Sync)
            {
                ContentInfo content = receiver.GetContentInfo(contentId);
                if (receiver.ContentStates[contentId].IsRecording)
                {
                    throw new InvalidOperationException("Content is recording.");
                }
                content.DeleteState = DeleteState.Deleted;
                receiver.Raise(DtvEvent.CONTENT_UPDATE, contentId);
            }
        }

        public void MoveContent(uint contentId, uint partitionId)
        {
            lock (receiver.Sync)
            {
                ContentInfo content = receiver.GetContentInfo(contentId);
                if (!receiver.Partitions.ContainsKey(partitionId))
                {
                    throw new ArgumentOutOfRangeException("partitionId");
                }
                if (receiver.ContentStates[contentId].IsRecording)
                {
                    throw new InvalidOperationException("Content is recording.");
                }
                content.PartitionId = partitionId;
                content.RecordParameter.PartitionId1 = partitionId;
                receiver.Raise(DtvEvent.CONTENT_UPDATE, contentId);
            }
        }

        private static object Field(ContentInfo content, SearchKey key)
        {
            switch (key)
            {
                case SearchKey.BroadcastType: return content.BroadcastTypes;
                case SearchKey.ServiceId: return content.ServiceId;
                case SearchKey.ServiceName: return content.ServiceName;
                case SearchKey.StartTime: return content.StartTime;
                case SearchKey.EndTime: return content.StartTime + content.Duration;
                case SearchKey.Duration: return content.Duration;
                case SearchKey.EventName:
                case SearchKey.Title: return content.Title;
                case SearchKey.Keyword: return content.Title;
                case SearchKey.PrimaryKey: return content.ContentId;
                default: return null;
            }
        }
    }

    internal sealed class SystemControl : ISystemControl
    {
        private readonly Receiver receiver;
        private uint lowThreshold = 2048;
        private uint veryLowThreshold = 512;

        public SystemControl(Receiver receiver)
        {
            this.receiver = receiver;
        }

        /// <summary>
        /// The simulated broadcast time is this machine's clock
        /// </summary>
        public DateTime GetCurrentTime()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// The simulated receiver has no sound output
        /// </summary>
        public SoundDevice[] GetSoundDeviceList()
        {
            return new SoundDevice[0];
        }

        /// <summary>
        /// Forgets the scanned channels, programmes and reservations
        /// </summary>
        public void InitializeReceiver()
        {
            lock (receiver.Sync)
            {
                receiver.RefuseInSlaveMode();
                foreach (uint reservationId in receiver.Reservations.Keys.ToList())
                {
                    receiver.ReservationControl.DeleteReservation(reservationId);
                }
                receiver.Channels.Clear();
                receiver.Programs.Clear();
            }
        }

        public void GetSystemDiskSpaceThreshold(out uint lowThreshold, out uint veryLowThreshold)
        {
            lock (receiver.Sync)
            {
                lowThreshold = this.lowThreshold;
                veryLowThreshold = this.veryLowThreshold;
            }
        }

        public void SetSystemDiskSpaceThreshold(uint lowThreshold, uint veryLowThreshold)
        {
            if (veryLowThreshold > lowThreshold)
            {
                throw new ArgumentOutOfRangeException("veryLowThreshold");
            }
            lock (receiver.Sync)
            {
                receiver.RefuseInSlaveMode();
                this.lowThreshold = lowThreshold;
                this.veryLowThreshold = veryLowThreshold;
            }
        }
    }

    internal sealed class MailControl : IMailControl
    {
        private readonly Receiver receiver;

        public MailControl(Receiver receiver)
        {
            this.receiver = receiver;
        }

        public ReadOnlyCollection<uint> GetMailIdList()
        {
            lock (receiver.Sync)
            {
                return receiver.Mails.Keys.OrderBy(id => id).ToList().AsReadOnly();
            }
        }

        public MailInfo GetMailInfo(uint mailId)
        {
            lock (receiver.Sync)
            {
                return Get(mailId);
            }
        }

        public void ReadMail(uint mailId)
        {
            lock (receiver.Sync)
            {
                Get(mailId).HasReadMail = true;
            }
        }

        public void DeleteMail(uint mailId)
        {
            lock (receiver.Sync)
            {
                Get(mailId);
                receiver.Mails.Remove(mailId);
            }
        }

        private MailInfo Get(uint mailId)
        {
            MailInfo mail;
            if (!receiver.Mails.TryGetValue(mailId, out mail))
            {
                throw new ArgumentOutOfRangeException("mailId");
            }
            return mail;
        }
    }

    /// <summary>
    /// Stand-in for the remote reservation service (a server that can't be had): the data file's RemoteService
    /// names its account and the reservations made there. A sync signs in with the setting's account; a reservation
    /// sync then hands over the reservations not handed over yet (SYNC_RESERVATION_ADD). Without RemoteService no
    /// server is found. A refusal is the sync's error event with its ICommandErrorCode. The service and the
    /// receiver outlive a process: the setting's account (IConfig.SetICommandParameter), the last sync and the
    /// reservations handed over are kept in a file beside the data file (receiver.xml: receiver.remote.xml), read when
    /// the receiver starts and written on each change, as the reservations are (ReservationFile.cs).
    /// </summary>
    internal sealed class CommandControl : ICommandControl
    {
        private readonly Receiver receiver;
        private readonly string stateFile = Path.ChangeExtension(ReceiverData.FilePath, ".remote.xml");
        private DateTime lastSync = DateTime.MinValue;
        /// <summary>The service's reservations handed over, by their ICommandReservationId</summary>
        private readonly HashSet<long> handedOver = new HashSet<long>();

        public CommandControl(Receiver receiver)
        {
            this.receiver = receiver;
            if (File.Exists(stateFile))
            {
                XElement kept = XDocument.Load(stateFile).Root;
                ICommandParameter parameter = new ICommandParameter
                {
                    Enable = (bool)kept.Attribute("Enable"),
                    AccessMode = (ICommandAccessMode)Enum.Parse(typeof(ICommandAccessMode), (string)kept.Attribute("AccessMode")),
                    UserName = (string)kept.Attribute("UserName"),
                    Password = (string)kept.Attribute("Password"),
                    ClientId = (long)kept.Attribute("ClientId"),
                    ClientName = (string)kept.Attribute("ClientName"),
                    ClientType = (string)kept.Attribute("ClientType"),
                    IntervalSpan = (TimeSpan)kept.Attribute("Interval"),
                };
                foreach (XElement time in kept.Elements("Time"))
                {
                    parameter.TimeSetTimeList.Add((TimeSpan)time);
                }
                receiver.Config.ICommandParameter = parameter;
                lastSync = (DateTime)kept.Attribute("LastSync");
                handedOver.UnionWith(kept.Elements("HandedOver").Select(e => (long)e));
            }
        }

        /// <summary>
        /// Writes the setting's account, the last sync and the reservations handed over to the service's file
        /// </summary>
        internal void SaveState()
        {
            ICommandParameter p = receiver.Config.ICommandParameter;
            new XElement("RemoteService",
                new XAttribute("Enable", p.Enable),
                new XAttribute("AccessMode", p.AccessMode),
                new XAttribute("UserName", p.UserName ?? string.Empty),
                new XAttribute("Password", p.Password ?? string.Empty),
                new XAttribute("ClientId", p.ClientId),
                new XAttribute("ClientName", p.ClientName ?? string.Empty),
                new XAttribute("ClientType", p.ClientType ?? string.Empty),
                new XAttribute("Interval", p.IntervalSpan),
                new XAttribute("LastSync", lastSync),
                p.TimeSetTimeList.Select(t => new XElement("Time", t)),
                handedOver.Select(id => new XElement("HandedOver", id))).Save(stateFile);
        }

        public void StartSync(bool isForce)
        {
            lock (receiver.Sync)
            {
                ICommandParameter parameter = EnabledParameter();
                // The next sync time is read first, so the "now" it gives before the first sync has come
                if (!isForce && GetNextSyncTime() > DateTime.Now)
                {
                    return;
                }
                lastSync = DateTime.Now;
                receiver.Raise(DtvEvent.RESERVATION_SYNC_START);
                ICommandErrorCode? refused = SignIn(parameter);
                if (refused.HasValue)
                {
                    SaveState();
                    receiver.Raise(DtvEvent.RESERVATION_SYNC_ERROR, refused.Value);
                    return;
                }
                // A programme reservation waits until the receiver knows the programme (after a scan)
                List<object> added = new List<object>();
                foreach (ReservationInfo reservation in receiver.Data.RemoteReservations.Select(ToReservation).ToList())
                {
                    if (reservation != null && handedOver.Add(reservation.RecordParameter.ICommandReservationId))
                    {
                        added.Add(reservation);
                    }
                }
                SaveState();
                if (added.Count > 0)
                {
                    receiver.Raise(DtvEvent.SYNC_RESERVATION_ADD, added.ToArray());
                }
                receiver.Raise(DtvEvent.RESERVATION_SYNC_COMPLETE);
            }
        }

        public void StartSettingSync()
        {
            lock (receiver.Sync)
            {
                ICommandErrorCode? refused = SignIn(EnabledParameter());
                receiver.Raise(DtvEvent.SETTING_SYNC_START);
                if (refused.HasValue)
                {
                    receiver.Raise(DtvEvent.SETTING_SYNC_ERROR, refused.Value);
                }
                else
                {
                    receiver.Raise(DtvEvent.SETTING_SYNC_COMPLETE);
                }
            }
        }

        private ICommandParameter EnabledParameter()
        {
            receiver.RefuseInSlaveMode();
            ICommandParameter parameter = receiver.Config.ICommandParameter;
            if (!parameter.Enable)
            {
                throw new InvalidOperationException("Remote reservation is disabled.");
            }
            return parameter;
        }

        /// <summary>
        /// Why the service refuses the setting's account (null: signed in)
        /// </summary>
        private ICommandErrorCode? SignIn(ICommandParameter parameter)
        {
            if (string.IsNullOrEmpty(receiver.Data.RemoteUserName))
            {
                return ICommandErrorCode.ConnectFailed;
            }
            if (parameter.UserName != receiver.Data.RemoteUserName || parameter.Password != receiver.Data.RemotePassword)
            {
                return ICommandErrorCode.AuthenticateFailed;
            }
            return null;
        }

        /// <summary>
        /// The service's reservation as the receiver hands it on: a programme reservation of the stored programme
        /// (null while there is none), or a timer reservation of the channel, dated from today
        /// </summary>
        private ReservationInfo ToReservation(CatalogueRemoteReservation remote)
        {
            uint channelServiceId = ReceiverData.ChannelServiceIdOf(remote.BroadcastTypes, remote.ServiceId);
            RecordParameter record = new RecordParameter { RecordType = RecordType.DateTime, TargetId = channelServiceId, ICommandReservationId = receiver.Data.RemoteReservations.IndexOf(remote) + 1, ICommandRecordingQualityIndex = -1 };
            ReservationInfo reservation = new ReservationInfo { ReservationType = ReservationType.Record, RepeatType = RepeatType.DateTime, RecordParameter = record,
                StartTime = DateTime.Today.AddDays(remote.Day).Add(remote.Start), Duration = remote.Duration, Title = remote.Title };
            if (remote.EventId.HasValue)
            {
                ProgramInfo program = receiver.Programs.Values.FirstOrDefault(p => p.ChannelServiceId == channelServiceId && p.EventId == remote.EventId.Value);
                if (program == null)
                {
                    return null;
                }
                record.RecordType = RecordType.Event;
                record.TargetId = program.ProgramId;
                reservation.StartTime = program.StartTime;
                reservation.Duration = program.Duration;
                reservation.Title = program.EventName;
            }
            return reservation;
        }

        /// <summary>
        /// Now before the first sync; then in interval mode the last sync plus the interval, in time set mode the
        /// first listed time of day after the last sync
        /// </summary>
        public DateTime GetNextSyncTime()
        {
            lock (receiver.Sync)
            {
                ICommandParameter parameter = receiver.Config.ICommandParameter;
                if (lastSync == DateTime.MinValue)
                {
                    return DateTime.Now;
                }
                if (parameter.AccessMode == ICommandAccessMode.TimeSet && parameter.TimeSetTimeList.Count > 0)
                {
                    return parameter.TimeSetTimeList
                        .Select(t => lastSync.Date + t > lastSync ? lastSync.Date + t : lastSync.Date.AddDays(1) + t)
                        .Min();
                }
                return lastSync + parameter.IntervalSpan;
            }
        }
    }
}
