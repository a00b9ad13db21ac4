// Stand-in for the receiver's device layer (IDeviceControl and the controls of a device in use):
// simulated tuners that select channels of the scanned list, record into the receiver's contents
// and play them back on virtual devices.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DigitalTV.Stub
{
    internal sealed class DeviceControl : IDeviceControl
    {
        private readonly Receiver receiver;
        private readonly Dictionary<uint, ICasControl> casControls = new Dictionary<uint, ICasControl>();
        private readonly Dictionary<uint, List<IDisposable>> deviceParts = new Dictionary<uint, List<IDisposable>>();

        public DeviceControl(Receiver receiver)
        {
            this.receiver = receiver;
        }

        internal bool ProgramScanRestrict { get; private set; }

        internal bool ScheduleInfoCollect { get; private set; }

        public Dictionary<uint, DeviceInfo> GetDeviceList()
        {
            lock (receiver.Sync)
            {
                return new Dictionary<uint, DeviceInfo>(receiver.Devices);
            }
        }

        public DeviceInfo GetDeviceInfo(uint deviceId)
        {
            lock (receiver.Sync)
            {
                return receiver.GetDevice(deviceId);
            }
        }

        /// <summary>
        /// Ends what the tuner does (a recording ends as partial), leaves it idle and empties the
        /// receiver's recording database (the recordings still in progress on other tuners stay)
        /// </summary>
        public void InitializeDevice(uint deviceId)
        {
            lock (receiver.Sync)
            {
                receiver.RefuseInSlaveMode();
                DeviceInfo device = receiver.GetDevice(deviceId);
                if (device.IsDetached)
                {
                    throw new InvalidOperationException(Receiver.DeviceDetached);
                }
                Release(deviceId);
                foreach (uint contentId in receiver.Contents.Keys.Where(id => !receiver.ContentStates[id].IsRecording).ToList())
                {
                    receiver.Contents.Remove(contentId);
                    receiver.ContentStates.Remove(contentId);
                }
            }
        }

        /// <summary>
        /// Initialization ends within InitializeDevice, so no tuner is ever left initializing
        /// </summary>
        public bool IsInitializingDevice(uint deviceId)
        {
            lock (receiver.Sync)
            {
                receiver.GetDevice(deviceId);
                return false;
            }
        }

        public void ClearBadGroupTable(uint deviceId)
        {
            lock (receiver.Sync)
            {
                // The table is the board's: every tuner of the board is cleared
                string uniqueId = receiver.GetDevice(deviceId).UniqueId;
                foreach (DeviceInfo device in receiver.Devices.Values.Where(d => d.UniqueId == uniqueId))
                {
                    device.BadGroupTableNumber = 0;
                }
            }
        }

        public void CreatePreviewRecordDevice(uint deviceId, OutputParameter parameter, out IOutputControl outputControl,
            out IChannelControl channelControl, out IRecordControl recordControl, out ICasControl casControl)
        {
            CheckOutputParameter(parameter);
            lock (receiver.Sync)
            {
                receiver.RefuseInSlaveMode();
                receiver.TakeDevice(deviceId, DeviceMode.PreviewRecord);
                ChannelControl channel = new ChannelControl(receiver, deviceId);
                outputControl = new OutputControl(parameter, () => receiver.ProgramAt(channel.CurrentChannelServiceId, DateTime.Now));
                channelControl = channel;
                recordControl = new RecordControl(receiver, deviceId);
                casControl = AddCasControl(deviceId);
                Keep(deviceId, channel, (IDisposable)recordControl);
            }
        }

        public void CreateContentPreviewDevice(out uint deviceId, OutputParameter parameter, out IOutputControl outputControl,
            out IContentPlayControl contentPlayControl, out ICasControl casControl)
        {
            CheckOutputParameter(parameter);
            lock (receiver.Sync)
            {
                deviceId = receiver.AddVirtualDevice();
                ContentPlayControl play = new ContentPlayControl(receiver, deviceId);
                outputControl = new OutputControl(parameter, () => play.ContentId == 0 ? null : receiver.GetContentInfo(play.ContentId).ProgramInfo);
                contentPlayControl = play;
                casControl = AddCasControl(deviceId);
                Keep(deviceId, play);
            }
        }

        public void CreateChannelScanDevice(uint deviceId, out IChannelScanControl channelScanControl)
        {
            lock (receiver.Sync)
            {
                receiver.RefuseInSlaveMode();
                receiver.TakeDevice(deviceId, DeviceMode.ChannelScan);
                ChannelScanControl scan = new ChannelScanControl(receiver, deviceId);
                channelScanControl = scan;
                Keep(deviceId, scan);
            }
        }

        public void CreateProgramScanDevice(uint deviceId, out IProgramScanControl programScanControl)
        {
            lock (receiver.Sync)
            {
                receiver.RefuseInSlaveMode();
                if (ProgramScanRestrict)
                {
                    throw new InvalidOperationException(Receiver.DeviceNotAvailable);
                }
                receiver.TakeDevice(deviceId, DeviceMode.ProgramScan);
                ProgramScanControl scan = new ProgramScanControl(receiver, deviceId);
                programScanControl = scan;
                Keep(deviceId, scan);
            }
        }

        public void CreateSignalLevelDevice(uint deviceId, out ISignalLevelControl signalLevelControl, out ICasControl casControl)
        {
            lock (receiver.Sync)
            {
                receiver.RefuseInSlaveMode();
                receiver.TakeDevice(deviceId, DeviceMode.SignalLevel);
                signalLevelControl = new SignalLevelControl(receiver);
                casControl = AddCasControl(deviceId);
            }
        }

        public void CreateBoardScanDevice(uint deviceId, out IBoardScanControl boardScanControl)
        {
            lock (receiver.Sync)
            {
                receiver.RefuseInSlaveMode();
                receiver.TakeDevice(deviceId, DeviceMode.BoardScan);
                BoardScanControl scan = new BoardScanControl(receiver, deviceId);
                boardScanControl = scan;
                Keep(deviceId, scan);
            }
        }

        public void DeleteDevice(uint deviceId)
        {
            lock (receiver.Sync)
            {
                DeviceInfo device = receiver.GetDevice(deviceId);
                Release(deviceId);
                if (device.DeviceType == DeviceType.Virtual)
                {
                    receiver.Devices.Remove(deviceId);
                }
                receiver.Raise(DtvEvent.DEVICE_DELETED, deviceId);
            }
        }

        public ICasControl GetICasControl(uint deviceId)
        {
            lock (receiver.Sync)
            {
                receiver.GetDevice(deviceId);
                ICasControl casControl;
                if (!casControls.TryGetValue(deviceId, out casControl))
                {
                    throw new InvalidOperationException(Receiver.DeviceNotAvailable);
                }
                return casControl;
            }
        }

        public void SetProgramScanRestrict(bool isEnabled)
        {
            lock (receiver.Sync)
            {
                receiver.RefuseInSlaveMode();
                ProgramScanRestrict = isEnabled;
            }
        }

        public void SetScheduleInfoCollect(bool isEnabled)
        {
            lock (receiver.Sync)
            {
                receiver.RefuseInSlaveMode();
                ScheduleInfoCollect = isEnabled;
            }
        }

        /// <summary>
        /// Runs the reservations that are due now
        /// </summary>
        public void StartBackgroundTask()
        {
            receiver.RefuseInSlaveMode();
            receiver.RunReservations(DateTime.Now);
        }

        /// <summary>
        /// The broadcast time is this machine's clock, so there is nothing to wait for
        /// </summary>
        public void StartTotReceive()
        {
            receiver.RefuseInSlaveMode();
        }

        private static void CheckOutputParameter(OutputParameter parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException("parameter");
            }
            if (parameter.LowerWindowHandle == IntPtr.Zero)
            {
                throw new ArgumentException("parameter.LowerWindowHandle");
            }
        }

        private ICasControl AddCasControl(uint deviceId)
        {
            string uniqueId = receiver.GetDevice(deviceId).UniqueId;
            CasControl casControl = new CasControl(receiver.Data.Boards.FirstOrDefault(b => b.UniqueId == uniqueId && b.Card != null && b.CardInserted));
            casControls[deviceId] = casControl;
            return casControl;
        }

        private void Keep(uint deviceId, params IDisposable[] parts)
        {
            deviceParts[deviceId] = parts.ToList();
        }

        /// <summary>
        /// Stops what the device's controls do and returns a tuner to idle
        /// </summary>
        private void Release(uint deviceId)
        {
            List<IDisposable> parts;
            if (deviceParts.TryGetValue(deviceId, out parts))
            {
                deviceParts.Remove(deviceId);
                foreach (IDisposable part in parts)
                {
                    part.Dispose();
                }
            }
            casControls.Remove(deviceId);
            receiver.GetDevice(deviceId).DeviceMode = DeviceMode.Idle;
        }
    }

    /// <summary>
    /// The card inserted in the device's board (the data file's Card): its number is the body
    /// (fifteen digits) and the check code (five)
    /// </summary>
    internal sealed class CasControl : ICasControl
    {
        private readonly CatalogueBoard board;

        /// <param name="board">the board with its card inserted (null: no card)</param>
        public CasControl(CatalogueBoard board)
        {
            this.board = board;
        }

        public CasInfo GetCasInfo()
        {
            if (board == null)
            {
                throw new InvalidOperationException("Card is not inserted.");
            }
            return new CasInfo
            {
                CasId = new CasId { Body = ulong.Parse(board.Card.Substring(0, 15)), CheckCode = ushort.Parse(board.Card.Substring(15)) },
                GroupIds = Array.AsReadOnly(new CasId[0]),
            };
        }

        public CasState GetCasState()
        {
            return board == null ? CasState.NotInsert : CasState.Valid;
        }
    }

    /// <summary>
    /// Output of a device; what it plays is the programme currentProgram gives (null: nothing)
    /// </summary>
    internal sealed class OutputControl : IOutputControl
    {
        private readonly OutputParameter parameter;
        private readonly Func<ProgramInfo> currentProgram;
        private bool videoDecode = true;
        private bool parentalControlSuspended;

        public OutputControl(OutputParameter parameter, Func<ProgramInfo> currentProgram)
        {
            this.parameter = parameter;
            this.currentProgram = currentProgram;
            this.Subtitle = new CaptionParameter();
            this.TextSuper = new CaptionParameter();
        }

        public byte VideoComponent { get; set; }

        public byte AudioComponent { get; set; }

        /// <summary>
        /// From the component type of the audio played (the first one when none is chosen)
        /// </summary>
        public AudioChannel SourceAudioChannel
        {
            get
            {
                ProgramInfo program = currentProgram();
                if (program == null || program.AudioComponents == null || program.AudioComponents.Count == 0)
                {
                    return AudioChannel.Unknown;
                }
                AudioComponent audio = program.AudioComponents.FirstOrDefault(a => a.ComponentTag == AudioComponent) ?? program.AudioComponents[0];
                switch (audio.ComponentType)
                {
                    case 0x01: return AudioChannel.Monoral;
                    case 0x02: return AudioChannel.DualMonoral;
                    case 0x03: return AudioChannel.Stereo;
                    case 0x09: return AudioChannel.ch_5_1;
                    default: return AudioChannel.Unknown;
                }
            }
        }

        /// <summary>
        /// The simulated broadcast carries no captions
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<CaptionLanguage> GetSubtitleList()
        {
            return new List<CaptionLanguage>().AsReadOnly();
        }

        public void SuspendParentalControl()
        {
            parentalControlSuspended = true;
        }

        /// <summary>
        /// The simulated broadcast has no data broadcast to answer
        /// </summary>
        public void SetBmlConfirmation(bool isOk)
        {
            throw new InvalidOperationException("No BML data.");
        }

        public void SetTextInput(string text, bool isCanceled)
        {
            throw new InvalidOperationException("No BML data.");
        }

        /// <summary>
        /// Keys need a programme being received; the simulated broadcast then has no BML page
        /// </summary>
        public void SetKeyDown(KeyCode keyCode)
        {
            if (currentProgram() == null)
            {
                throw new InvalidOperationException("Key is not available.");
            }
            throw new InvalidOperationException("No BML data.");
        }

        public void SetKeyUp(KeyCode keyCode)
        {
            SetKeyDown(keyCode);
        }

        public uint Volume
        {
            get { return parameter.Volume; }
            set { parameter.Volume = value; }
        }

        public bool IsMute
        {
            get { return parameter.IsMute; }
            set { parameter.IsMute = value; }
        }

        public DxvaMode DxvaMode
        {
            get { return parameter.DxvaMode; }
            set { parameter.DxvaMode = value; }
        }

        public VideoWideMode VideoWideMode { get; set; }

        public DualMono DualMono { get; set; }

        public AudioDecodeMode AudioDecodeMode
        {
            get { return parameter.AudioDecodeMode; }
            set { parameter.AudioDecodeMode = value; }
        }

        public bool EnableDownMix
        {
            get { return parameter.EnableDownMix; }
            set { parameter.EnableDownMix = value; }
        }

        public CaptionParameter Subtitle { get; set; }

        public CaptionParameter TextSuper { get; set; }

        public void EnableVideoDecode(bool enable)
        {
            videoDecode = enable;
        }
    }

    internal sealed class ChannelControl : IChannelControl, IDisposable
    {
        private readonly Receiver receiver;
        private readonly uint deviceId;

        public ChannelControl(Receiver receiver, uint deviceId)
        {
            this.receiver = receiver;
            this.deviceId = deviceId;
        }

        public uint CurrentChannelServiceId { get; private set; }

        public bool IsPreview { get; private set; }

        /// <summary>
        /// Only channels of the scanned list that the tuner receives can be selected
        /// </summary>
        public void SelectChannel(uint channelServiceId)
        {
            lock (receiver.Sync)
            {
                DeviceInfo device = receiver.GetDevice(deviceId);
                if (device.IsDetached)
                {
                    throw new InvalidOperationException(Receiver.DeviceDetached);
                }
                ChannelInfo channel = receiver.GetChannel(channelServiceId);
                if ((device.SupportBroadcast & (uint)channel.BroadcastTypes) == 0)
                {
                    receiver.Raise(DtvEvent.CHANNEL_SELECT_FAILED, deviceId, channelServiceId);
                    throw new ArgumentOutOfRangeException("channelServiceId");
                }
                CurrentChannelServiceId = channelServiceId;
                receiver.Raise(DtvEvent.CHANNEL_SELECT_COMPLETE, deviceId, channelServiceId);
            }
        }

        public void StartPreview()
        {
            lock (receiver.Sync)
            {
                if (CurrentChannelServiceId == 0)
                {
                    throw new InvalidOperationException("Channel is not selected.");
                }
                IsPreview = true;
            }
        }

        public void StopPreview()
        {
            lock (receiver.Sync)
            {
                IsPreview = false;
            }
        }

        /// <summary>
        /// The level of the selected channel in the data file; nothing selected is no signal
        /// </summary>
        public SignalParameter GetSignalParameter()
        {
            lock (receiver.Sync)
            {
                ChannelInfo channel;
                if (CurrentChannelServiceId == 0 || !receiver.Channels.TryGetValue(CurrentChannelServiceId, out channel))
                {
                    return new SignalParameter();
                }
                return SignalLevelControl.SignalOf(receiver.FindCatalogueChannel(channel.BroadcastTypes, channel.PhysicalChannel));
            }
        }

        public void Dispose()
        {
            IsPreview = false;
        }
    }

    internal sealed class RecordControl : IRecordControl, IDisposable
    {
        private readonly Receiver receiver;
        private ContentInfo content;
        private DeviceMode modeBeforeRecord;

        public RecordControl(Receiver receiver, uint deviceId)
        {
            this.receiver = receiver;
            this.DeviceId = deviceId;
        }

        public uint DeviceId { get; private set; }

        public bool IsRecording
        {
            get { return content != null; }
        }

        public uint StartRecord(uint channelServiceId, ServiceType serviceType, bool dmsRecord)
        {
            lock (receiver.Sync)
            {
                ContentInfo started = Start(channelServiceId, UInt32.MaxValue, null);
                started.ServiceType = serviceType;
                started.IsDmsRecord = dmsRecord;
                return started.ContentId;
            }
        }

        public void StopRecord()
        {
            lock (receiver.Sync)
            {
                if (content == null)
                {
                    throw new InvalidOperationException("Not recording.");
                }
                Stop(RecordErrorState.UserAbort);
            }
        }

        internal ContentInfo Start(uint channelServiceId, uint reservationId, string title)
        {
            DeviceInfo device = receiver.GetDevice(DeviceId);
            if (device.IsDetached)
            {
                throw new InvalidOperationException(Receiver.DeviceDetached);
            }
            if (content != null)
            {
                throw new InvalidOperationException("Already recording.");
            }
            content = receiver.StartContent(channelServiceId, reservationId, title);
            device.RemainRecordNumber = 0;
            modeBeforeRecord = device.DeviceMode;
            device.DeviceMode = DeviceMode.Record;
            receiver.Raise(DtvEvent.START_RECORD, DeviceId, reservationId == UInt32.MaxValue ? 0u : reservationId, content.ContentId);
            receiver.Raise(DtvEvent.CONTENT_ADD, content.ContentId);
            return content;
        }

        internal void Stop(RecordErrorState errorState)
        {
            if (content == null)
            {
                return;
            }
            ContentInfo ended = content;
            content = null;
            receiver.EndContent(ended, errorState);
            receiver.GetDevice(DeviceId).RemainRecordNumber = 1;
            receiver.GetDevice(DeviceId).DeviceMode = modeBeforeRecord;
            receiver.Raise(DtvEvent.STOP_RECORD, DeviceId, ended.ContentId, ended.RecordState, errorState);
            receiver.Raise(DtvEvent.CONTENT_UPDATE, ended.ContentId);
        }

        public void Dispose()
        {
            lock (receiver.Sync)
            {
                Stop(RecordErrorState.ApplicationError);
            }
        }
    }

    /// <summary>
    /// Plays a content of the receiver: the position moves with the clock at the play rate, skips
    /// the disabled intervals and stops at the end with END_OF_STREAM
    /// </summary>
    internal sealed class ContentPlayControl : IContentPlayControl, IDisposable
    {
        private const int TickMilliseconds = 100;
        private readonly Receiver receiver;
        private readonly uint deviceId;
        private readonly Timer timer;
        private IntervalList intervals;
        private bool playing;
        private double position;
        private int playRate = 100;

        public ContentPlayControl(Receiver receiver, uint deviceId)
        {
            this.receiver = receiver;
            this.deviceId = deviceId;
            this.timer = new Timer(state => Tick(), null, TickMilliseconds, TickMilliseconds);
        }

        public uint ContentId { get; private set; }

        public uint Duration { get; private set; }

        public uint CurrentPosition
        {
            get
            {
                lock (receiver.Sync)
                {
                    return (uint)position;
                }
            }
            set
            {
                lock (receiver.Sync)
                {
                    if (ContentId == 0)
                    {
                        throw new InvalidOperationException("Not playing.");
                    }
                    if (value > Duration)
                    {
                        throw new ArgumentOutOfRangeException("value");
                    }
                    position = value;
                }
            }
        }

        public int PlayRate
        {
            get
            {
                return playRate;
            }
            set
            {
                lock (receiver.Sync)
                {
                    if (value == 0)
                    {
                        throw new ArgumentOutOfRangeException("value");
                    }
                    playRate = value;
                    receiver.Raise(DtvEvent.PLAY_RATE_CHANGED, deviceId, value);
                }
            }
        }

        public void Play(uint contentId, uint startPosition)
        {
            Play(contentId, startPosition, null);
        }

        public void Play(uint contentId, uint startPosition, IntervalList intervalList)
        {
            lock (receiver.Sync)
            {
                if (!receiver.HasContent(contentId))
                {
                    throw new ArgumentOutOfRangeException("contentId");
                }
                ContentInfo content = receiver.GetContentInfo(contentId);
                uint duration = (uint)(receiver.ContentStates[contentId].IsRecording ? DateTime.Now - content.StartTime : content.Duration).TotalMilliseconds;
                if (startPosition > duration)
                {
                    throw new ArgumentOutOfRangeException("startPosition");
                }
                ContentId = contentId;
                Duration = duration;
                intervals = intervalList;
                position = startPosition;
                playRate = 100;
                playing = true;
            }
        }

        public void Stop()
        {
            lock (receiver.Sync)
            {
                playing = false;
                ContentId = 0;
                Duration = 0;
                position = 0;
            }
        }

        public void Pause()
        {
            lock (receiver.Sync)
            {
                if (ContentId == 0)
                {
                    throw new InvalidOperationException("Not playing.");
                }
                playing = false;
            }
        }

        public void Resume()
        {
            lock (receiver.Sync)
            {
                if (ContentId == 0)
                {
                    throw new InvalidOperationException("Not playing.");
                }
                playing = true;
            }
        }

        /// <summary>
        /// GOPs are 500 ms long
        /// </summary>
        public uint GetGopPosition(SearchDirection direction, uint position)
        {
            const uint gop = 500;
            uint current = position / gop * gop;
            switch (direction)
            {
                case SearchDirection.Next:
                    return Math.Min(current + gop, Duration);
                case SearchDirection.Previous:
                    return current >= gop ? current - gop : 0;
                default:
                    return current;
            }
        }

        private void Tick()
        {
            lock (receiver.Sync)
            {
                if (!playing)
                {
                    return;
                }
                position += TickMilliseconds * playRate / 100.0;
                position = SkipDisabled(position);
                if (position >= Duration || position <= 0 && playRate < 0)
                {
                    playing = false;
                    position = position <= 0 ? 0 : Duration;
                    receiver.Raise(DtvEvent.END_OF_STREAM, deviceId, ContentId);
                }
            }
        }

        /// <summary>
        /// A position inside a disabled interval moves to the start of the next enabled one (or
        /// the end)
        /// </summary>
        private double SkipDisabled(double at)
        {
            if (intervals == null || playRate < 0)
            {
                return at;
            }
            for (int i = 0; i < intervals.Count; i++)
            {
                uint start = intervals[i].StartPosition;
                uint end = i + 1 < intervals.Count ? intervals[i + 1].StartPosition : intervals.EndPosition;
                if (start <= at && at < end && !intervals[i].Enabled)
                {
                    at = end;
                }
            }
            return at;
        }

        public void Dispose()
        {
            timer.Dispose();
            Stop();
        }
    }
}
