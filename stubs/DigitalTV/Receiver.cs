// Stand-in for the receiver hardware and the native DTV SDK under the Ixtevik.DigitalTV
// interfaces: one simulated receiver per SdkRoot. It keeps devices, channels, programmes,
// reservations (also in a file: ReservationFile.cs), contents, partitions and settings in memory, takes what it receives and holds
// (devices, partitions and their recordings) from its data file (ReceiverData) and raises the SDK events, in order, on its own event thread.
// The only files it writes for a content are the blank thumbnails it makes (WriteThumbnail), in the content's partition folder.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DigitalTV.Stub
{
    internal sealed partial class Receiver : IDisposable
    {
        /// <summary>Device IDs of virtual (content play) devices start here</summary>
        public const uint FirstVirtualDeviceId = 100;

        public const string NotSupportedBySlave = "Not supported by slave mode.";
        public const string DeviceDetached = "Capture Device is detached.";
        public const string DeviceNotAvailable = "Capture Resources are not available.";

        /// <summary>The receiver of the SdkRoot in use (null when none)</summary>
        public static Receiver Current { get; private set; }

        public readonly object Sync = new object();
        public readonly ReceiverData Data;
        public readonly bool IsSlave;
        public readonly InitParameter Parameter;

        private readonly EventHandler<DtvEventArgs> handler;
        private readonly BlockingCollection<DtvEventArgs> events = new BlockingCollection<DtvEventArgs>();
        private readonly Thread eventThread;
        private readonly Timer clock;

        internal readonly Dictionary<uint, DeviceInfo> Devices = new Dictionary<uint, DeviceInfo>();
        internal readonly Dictionary<uint, ChannelInfo> Channels = new Dictionary<uint, ChannelInfo>();
        internal readonly Dictionary<uint, ProgramInfo> Programs = new Dictionary<uint, ProgramInfo>();
        internal readonly Dictionary<uint, ReservationInfo> Reservations = new Dictionary<uint, ReservationInfo>();
        internal readonly Dictionary<uint, ContentInfo> Contents = new Dictionary<uint, ContentInfo>();
        internal readonly Dictionary<uint, ContentState> ContentStates = new Dictionary<uint, ContentState>();
        internal readonly Dictionary<uint, PartitionInfo> Partitions = new Dictionary<uint, PartitionInfo>();
        internal readonly Dictionary<uint, MailInfo> Mails = new Dictionary<uint, MailInfo>();
        internal readonly List<BoardInfo> CollectedBoards = new List<BoardInfo>();
        /// <summary>Reservations being recorded, with the device recording them</summary>
        internal readonly Dictionary<uint, RecordControl> ReservationRecorders = new Dictionary<uint, RecordControl>();

        private uint nextProgramId = 1;
        private uint nextReservationId = 1;
        private uint nextContentId = 1;
        private uint nextVirtualDeviceId = FirstVirtualDeviceId;
        private bool disposed;

        public Receiver(EventHandler<DtvEventArgs> handler, bool isSlave, InitParameter parameter, ReceiverData data)
        {
            this.handler = handler;
            this.IsSlave = isSlave;
            this.Parameter = parameter;
            this.Data = data;
            this.Config = new Config(this);
            this.DeviceControl = new DeviceControl(this);
            this.ProgramControl = new ProgramControl(this);
            this.ReservationControl = new ReservationControl(this);
            this.ContentControl = new ContentControl(this);
            this.SystemControl = new SystemControl(this);
            this.MailControl = new MailControl(this);
            this.CommandControl = new CommandControl(this);

            uint deviceId = 1;
            foreach (CatalogueBoard board in data.Boards)
            {
                for (int tuner = 1; tuner <= board.Tuners; tuner++, deviceId++)
                {
                    Devices.Add(deviceId, new DeviceInfo
                    {
                        DeviceId = deviceId,
                        UniqueId = board.UniqueId,
                        TunerId = (uint)tuner,
                        DeviceType = DeviceType.Capture,
                        DeviceMode = DeviceMode.Idle,
                        CaptureDeviceType = CaptureDeviceType.MB86H5x,
                        Capability = CaptureDeviceCapability.LowerLayerSwitch,
                        SupportBroadcast = board.SupportBroadcast,
                        IsDetected = true,
                        IsDetached = board.Detached,
                        RemainRecordNumber = 1,
                        MaxRecordNumber = 1,
                        BadGroupTableNumber = board.BadGroupTableNumber,
                        MaxGroupTableNumber = board.MaxGroupTableNumber,
                        DriverVersion = board.DriverVersion,
                    });
                }
                if (board.Card != null)
                {
                    // A card not inserted keeps its contract, with no device
                    uint contractId = (uint)Config.CasContracts.Count + 1;
                    Config.CasContracts.Add(contractId, new CasContractInfo
                    {
                        CasContractInfoId = contractId,
                        CasId = board.Card,
                        IsInserted = board.CardInserted,
                        Status = board.Contract,
                        DeviceIds = Devices.Values.Where(d => board.CardInserted && d.UniqueId == board.UniqueId).Select(d => d.DeviceId).ToList().AsReadOnly(),
                    });
                }
            }
            foreach (CataloguePartition partition in data.Partitions)
            {
                uint partitionId = Partitions.Values.First(p => p.Path == partition.Path).PartitionId;
                foreach (string title in partition.Contents)
                {
                    Contents.Add(nextContentId, new ContentInfo
                    {
                        ContentId = nextContentId,
                        Title = title,
                        PartitionId = partitionId,
                        RecordState = RecordState.Success,
                        RecordErrorState = RecordErrorState.Success,
                        DeleteState = DeleteState.Existing,
                        RecordParameter = new RecordParameter { RecordType = RecordType.DateTime, PartitionId1 = partitionId },
                        CopyRemainCount = -1,
                        ContentFileName = string.Empty,
                        ThumbnailFileName = string.Empty,
                    });
                    ContentStates.Add(nextContentId++, new ContentState());
                }
            }
            uint mailId = 1;
            foreach (string text in data.Mails)
            {
                Mails.Add(mailId, new MailInfo { MailId = mailId, Message = text });
                mailId++;
            }

            LoadReservations(ReceiverData.FilePath);

            this.eventThread = new Thread(RaiseEvents);
            this.eventThread.IsBackground = true;
            this.eventThread.Name = "DtvEvent";
            this.eventThread.Start();

            Raise(DtvEvent.DEVICE_DETECTION_START);
            foreach (uint id in Devices.Keys)
            {
                Raise(DtvEvent.DEVICE_DETECTED, id);
            }
            Raise(DtvEvent.DEVICE_DETECTION_COMPLETE);
            foreach (uint id in Mails.Keys)
            {
                Raise(DtvEvent.NEW_MAIL, id);
            }

            this.clock = new Timer(state => RunReservations(DateTime.Now), null, 1000, 1000);
            Current = this;
        }

        internal Config Config { get; private set; }
        internal DeviceControl DeviceControl { get; private set; }
        internal ProgramControl ProgramControl { get; private set; }
        internal ReservationControl ReservationControl { get; private set; }
        internal ContentControl ContentControl { get; private set; }
        internal SystemControl SystemControl { get; private set; }
        internal MailControl MailControl { get; private set; }
        internal CommandControl CommandControl { get; private set; }

        /// <summary>
        /// Queues an event; the event thread hands the events to the handler in order
        /// </summary>
        public void Raise(DtvEvent dtvEvent, params object[] args)
        {
            if (dtvEvent == DtvEvent.RESERVATION_ADDED || dtvEvent == DtvEvent.RESERVATION_UPDATED || dtvEvent == DtvEvent.RESERVATION_DELETED)
            {
                // Each change of a reservation raises one of these: the reservation file follows it
                SaveReservations();
            }
            if (!events.IsAddingCompleted)
            {
                events.Add(new DtvEventArgs(dtvEvent, Array.AsReadOnly(args)));
            }
        }

        private void RaiseEvents()
        {
            foreach (DtvEventArgs e in events.GetConsumingEnumerable())
            {
                try
                {
                    handler(this, e);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine("[DtvEvent] " + e.DtvEvent + ": " + ex);
                }
            }
        }

        public void RefuseInSlaveMode()
        {
            if (IsSlave)
            {
                throw new InvalidOperationException(NotSupportedBySlave);
            }
        }

        /// <exception cref="ArgumentOutOfRangeException">unknown device</exception>
        public DeviceInfo GetDevice(uint deviceId)
        {
            DeviceInfo device;
            if (!Devices.TryGetValue(deviceId, out device))
            {
                throw new ArgumentOutOfRangeException("deviceId");
            }
            return device;
        }

        /// <summary>
        /// Takes a tuner for a mode: it must be attached and idle (or already in that mode)
        /// </summary>
        public DeviceInfo TakeDevice(uint deviceId, DeviceMode mode)
        {
            DeviceInfo device = GetDevice(deviceId);
            if (device.DeviceType != DeviceType.Capture)
            {
                throw new ArgumentOutOfRangeException("deviceId");
            }
            if (device.IsDetached)
            {
                throw new InvalidOperationException(DeviceDetached);
            }
            if (device.DeviceMode != DeviceMode.Idle && device.DeviceMode != mode)
            {
                throw new InvalidOperationException(DeviceNotAvailable);
            }
            device.DeviceMode = mode;
            return device;
        }

        public uint AddVirtualDevice()
        {
            uint deviceId = nextVirtualDeviceId++;
            Devices.Add(deviceId, new DeviceInfo
            {
                DeviceId = deviceId,
                UniqueId = string.Empty,
                DeviceType = DeviceType.Virtual,
                DeviceMode = DeviceMode.FilePlay,
                IsDetected = true,
                DriverVersion = string.Empty,
            });
            return deviceId;
        }

        /// <exception cref="ArgumentOutOfRangeException">unknown channel</exception>
        public ChannelInfo GetChannel(uint channelServiceId)
        {
            ChannelInfo channel;
            if (!Channels.TryGetValue(channelServiceId, out channel))
            {
                throw new ArgumentOutOfRangeException("channelServiceId");
            }
            return channel;
        }

        public CatalogueChannel FindCatalogueChannel(BroadcastTypes broadcastTypes, uint physicalChannel)
        {
            return Data.Channels.FirstOrDefault(c => (c.Channel.BroadcastTypes & broadcastTypes) != 0 && c.Channel.PhysicalChannel == physicalChannel);
        }

        /// <summary>
        /// Registers a scanned channel and stores its programmes of the data file, dated from today
        /// </summary>
        public void RegisterChannel(ChannelInfo channel)
        {
            Channels[channel.ChannelServiceId] = channel;
            StorePrograms(channel);
        }

        public int StorePrograms(ChannelInfo channel)
        {
            int stored = 0;
            DateTime today = DateTime.Today;
            foreach (CatalogueProgram p in Data.Programs.Where(p => p.BroadcastTypes == channel.BroadcastTypes && p.ServiceId == channel.ServiceId))
            {
                ProgramInfo existing = Programs.Values.FirstOrDefault(i => i.ChannelServiceId == channel.ChannelServiceId && i.EventId == p.EventId);
                uint programId = existing != null ? existing.ProgramId : nextProgramId++;
                Programs[programId] = new ProgramInfo
                {
                    ProgramId = programId,
                    ChannelServiceId = channel.ChannelServiceId,
                    BroadcastTypes = channel.BroadcastTypes,
                    ServiceId = channel.ServiceId,
                    EventId = p.EventId,
                    StartTime = today.AddDays(p.Day).Add(p.Start),
                    Duration = p.Duration,
                    EventName = p.Name,
                    EventDescription = p.Description,
                    ExtendItems = new ReadOnlyCollection<ExtendItemInfo>(new ExtendItemInfo[0]),
                    EventContent = p.Genre == 0xff ? null : new EventContent
                    {
                        NibbleLevel1 = Array.AsReadOnly(new byte[] { (byte)(p.Genre >> 4) }),
                        NibbleLevel2 = Array.AsReadOnly(new byte[] { (byte)(p.Genre & 0x0f) }),
                        UserNibble = Array.AsReadOnly(new byte[] { 0xff }),
                    },
                    AudioComponents = Array.AsReadOnly(new AudioComponent[] { new AudioComponent { ComponentTag = 0x10, ComponentType = 3, LanguageCode1 = LanguageCode.JPN } }),
                    VideoComponents = Array.AsReadOnly(new VideoComponent[] { new VideoComponent { ComponentTag = 0x00 } }),
                    SharedEvents = new ReadOnlyCollection<SharedEvent>(new SharedEvent[0]),
                    FreeCAMode = !channel.IsContract,
                    RegisterTime = DateTime.Now,
                };
                stored++;
            }
            if (stored > 0)
            {
                Raise(DtvEvent.EVENT_UPDATE, channel.ChannelServiceId);
            }
            return stored;
        }

        /// <summary>
        /// The programme on the channel at the time (null when none)
        /// </summary>
        public ProgramInfo ProgramAt(uint channelServiceId, DateTime time)
        {
            return Programs.Values.FirstOrDefault(p => p.ChannelServiceId == channelServiceId && p.StartTime <= time && time < p.StartTime + p.Duration);
        }

        /// <summary>
        /// Starts a recording of the channel to the primary partition
        /// </summary>
        public ContentInfo StartContent(uint channelServiceId, uint reservationId, string title)
        {
            ChannelInfo channel = GetChannel(channelServiceId);
            uint primary, secondary;
            Config.GetSelectedRecordPartitionId(out primary, out secondary);
            if (!Partitions.ContainsKey(primary))
            {
                throw new InvalidOperationException("Partition is not connected.");
            }
            DateTime now = DateTime.Now;
            ProgramInfo program = ProgramAt(channelServiceId, now);
            // A reservation's recording keeps what the reservation asked for; a direct one records the channel.
            ReservationInfo reservation;
            RecordParameter asked = Reservations.TryGetValue(reservationId, out reservation) && reservation.RecordParameter != null
                ? reservation.RecordParameter : new RecordParameter { RecordType = RecordType.DateTime, TargetId = channelServiceId };
            ContentInfo content = new ContentInfo
            {
                ContentId = nextContentId++,
                Title = title ?? (program != null ? program.EventName : channel.ServiceName),
                ChannelServiceId = channelServiceId,
                BroadcastTypes = channel.BroadcastTypes,
                ServiceId = channel.ServiceId,
                ServiceName = channel.ServiceName,
                ServiceType = channel.ServiceType,
                StartTime = now,
                Duration = TimeSpan.Zero,
                ProgramInfo = program,
                ReservationId = reservationId,
                PartitionId = primary,
                RecordState = RecordState.Progress,
                RecordErrorState = RecordErrorState.Success,
                DeleteState = DeleteState.Existing,
                RecordParameter = new RecordParameter
                {
                    RecordType = asked.RecordType,
                    TargetId = asked.TargetId,
                    TrackingEvent = asked.TrackingEvent,
                    IsDetachable = asked.IsDetachable,
                    PartitionId1 = primary,
                    VideoParameter = new VideoParameter
                    {
                        VideoEncodeType = channel.BroadcastTypes == BroadcastTypes.ADTV ? VideoEncodeType.Uhd : VideoEncodeType.Through,
                    },
                },
                CopyRemainCount = -1,
                ContentFileName = string.Empty,
                ThumbnailFileName = string.Empty,
            };
            Contents.Add(content.ContentId, content);
            ContentStates.Add(content.ContentId, new ContentState { IsRecording = true });
            return content;
        }

        public void EndContent(ContentInfo content, RecordErrorState errorState)
        {
            content.Duration = DateTime.Now - content.StartTime;
            content.RecordState = errorState == RecordErrorState.Success ? RecordState.Success : RecordState.Partial;
            content.RecordErrorState = errorState;
            ContentStates[content.ContentId].IsRecording = false;
        }

        public bool HasContent(uint contentId)
        {
            lock (Sync)
            {
                ContentInfo content;
                return Contents.TryGetValue(contentId, out content) && content.DeleteState == DeleteState.Existing;
            }
        }

        public ContentInfo GetContentInfo(uint contentId)
        {
            lock (Sync)
            {
                ContentInfo content;
                if (!Contents.TryGetValue(contentId, out content))
                {
                    throw new ArgumentOutOfRangeException("contentId");
                }
                return content;
            }
        }

        /// <summary>
        /// Ends a thumbnail creation: a blank picture (a 160x90 bitmap) beside the content, in its partition's folder,
        /// named in the content's information (false when the content or its folder is gone)
        /// </summary>
        public bool WriteThumbnail(uint contentId)
        {
            const int Width = 160, Height = 90, Header = 54, Pixels = Width * 3 * Height;
            lock (Sync)
            {
                ContentInfo content;
                PartitionInfo partition;
                if (disposed || !Contents.TryGetValue(contentId, out content) || content.DeleteState != DeleteState.Existing
                    || !Partitions.TryGetValue(content.PartitionId, out partition))
                {
                    return false;
                }
                string name = "thumbnail" + contentId + ".bmp";
                try
                {
                    using (BinaryWriter file = new BinaryWriter(File.Create(Path.Combine(partition.Path, name))))
                    {
                        file.Write(new[] { (byte)'B', (byte)'M' });
                        // file size, reserved, offset of the pixels; info header size, width, height, planes, bits, no compression, pixel bytes
                        foreach (int value in new[] { Header + Pixels, 0, Header, 40, Width, Height, 1 | (24 << 16), 0, Pixels, 0, 0, 0, 0 })
                        {
                            file.Write(value);
                        }
                        file.Write(new byte[Pixels]);
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    return false;
                }
                content.ThumbnailFileName = name;
                content.ThumbnailSize = Header + Pixels;
            }
            Raise(DtvEvent.CONTENT_UPDATE, contentId);
            return true;
        }

        public uint AddReservation(ReservationInfo reservation)
        {
            reservation.ReservationId = nextReservationId++;
            reservation.ReservationState = ReservationState.Waiting;
            Reservations.Add(reservation.ReservationId, reservation);
            return reservation.ReservationId;
        }

        /// <summary>
        /// Starts the reservations whose time has come and ends the recordings whose time is over
        /// </summary>
        internal void RunReservations(DateTime now)
        {
            lock (Sync)
            {
                if (disposed)
                {
                    return;
                }
                foreach (ReservationInfo reservation in Reservations.Values.ToList())
                {
                    if (reservation.ReservationState == ReservationState.Waiting && reservation.StartTime <= now)
                    {
                        StartReservation(reservation);
                    }
                    else if (reservation.ReservationState == ReservationState.Execute && reservation.StartTime + reservation.Duration <= now)
                    {
                        EndReservation(reservation, RecordErrorState.Success);
                    }
                }
            }
        }

        private void StartReservation(ReservationInfo reservation)
        {
            reservation.ReservationState = ReservationState.Execute;
            Raise(DtvEvent.START_UP_FOR_RESERVATION, reservation.ReservationId);
            Raise(DtvEvent.RESERVATION_UPDATED, reservation.ReservationId);
            if (reservation.ReservationType != ReservationType.Record)
            {
                return;
            }

            uint channelServiceId = ChannelOfReservation(reservation);
            DeviceInfo device = Devices.Values.FirstOrDefault(d => d.DeviceType == DeviceType.Capture && !d.IsDetached && d.DeviceMode == DeviceMode.Idle
                && (d.SupportBroadcast & (uint)(Channels.ContainsKey(channelServiceId) ? Channels[channelServiceId].BroadcastTypes : BroadcastTypes.None)) != 0);
            if (device == null)
            {
                EndReservation(reservation, RecordErrorState.AbsentDevice);
                return;
            }
            RecordControl recorder = new RecordControl(this, device.DeviceId);
            try
            {
                recorder.Start(channelServiceId, reservation.ReservationId, reservation.Title);
            }
            catch (InvalidOperationException)
            {
                EndReservation(reservation, RecordErrorState.AbsentPartition);
                return;
            }
            ReservationRecorders.Add(reservation.ReservationId, recorder);
        }

        /// <summary>
        /// A repeating reservation waits for its next time (NextStart); any other one is done
        /// </summary>
        internal void EndReservation(ReservationInfo reservation, RecordErrorState errorState)
        {
            RecordControl recorder;
            if (ReservationRecorders.TryGetValue(reservation.ReservationId, out recorder))
            {
                ReservationRecorders.Remove(reservation.ReservationId);
                recorder.Stop(errorState);
            }
            if (reservation.RepeatType != RepeatType.DateTime)
            {
                reservation.StartTime = NextStart(reservation);
                reservation.ReservationState = ReservationState.Waiting;
            }
            else
            {
                reservation.ReservationState = ReservationState.CompleteExecute;
            }
            Raise(DtvEvent.RESERVATION_UPDATED, reservation.ReservationId);
        }

        /// <summary>
        /// The next start of a repeating reservation: a week later (Series), or the next day that
        /// its repeat takes (EveryDay, Weekday: Monday to Friday, ExceptSunday)
        /// </summary>
        public static DateTime NextStart(ReservationInfo reservation)
        {
            DateTime next = reservation.StartTime.AddDays(reservation.RepeatType == RepeatType.Series ? 7 : 1);
            while ((reservation.RepeatType == RepeatType.Weekday && (next.DayOfWeek == DayOfWeek.Saturday || next.DayOfWeek == DayOfWeek.Sunday))
                || (reservation.RepeatType == RepeatType.ExceptSunday && next.DayOfWeek == DayOfWeek.Sunday))
            {
                next = next.AddDays(1);
            }
            return next;
        }

        public uint ChannelOfReservation(ReservationInfo reservation)
        {
            if (reservation.RecordParameter.RecordType == RecordType.Event)
            {
                ProgramInfo program;
                return Programs.TryGetValue(reservation.RecordParameter.TargetId, out program) ? program.ChannelServiceId : 0;
            }
            return reservation.RecordParameter.TargetId;
        }

        public void Dispose()
        {
            lock (Sync)
            {
                if (disposed)
                {
                    return;
                }
                disposed = true;
                clock.Dispose();
                foreach (ReservationInfo reservation in ReservationRecorders.Keys.ToList().Select(id => Reservations[id]))
                {
                    EndReservation(reservation, RecordErrorState.ProcessClose);
                }
                if (Current == this)
                {
                    Current = null;
                }
            }
            events.CompleteAdding();
            if (Thread.CurrentThread != eventThread)
            {
                eventThread.Join(5000);
            }
        }
    }
}
