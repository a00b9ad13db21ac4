// Stand-in for the receiver's scans: a channel scan registers the channels of the data file that
// the tuner receives, a programme scan stores their programmes, a board scan collects the bulletin
// boards, and the signal level is the one the data file gives the physical channel. Scans run on
// their own thread, one channel per step, and report through the SDK events; the tuner is idle
// again when a scan ends.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DigitalTV.Stub
{
    /// <summary>
    /// Runs the steps of a scan on a thread until they end or the scan is aborted
    /// </summary>
    internal abstract class ScanBase : IDisposable
    {
        /// <summary>Simulated time to tune one channel</summary>
        private const int StepMilliseconds = 20;

        protected readonly Receiver receiver;
        protected readonly uint deviceId;
        private Thread thread;
        private volatile bool aborted;

        protected ScanBase(Receiver receiver, uint deviceId)
        {
            this.receiver = receiver;
            this.deviceId = deviceId;
        }

        public bool IsScanning
        {
            get
            {
                Thread t = thread;
                return t != null && t.IsAlive;
            }
        }

        /// <param name="start">event at the start (null: none)</param>
        /// <param name="steps">work of each step, run under the receiver's lock</param>
        /// <param name="complete">event arguments of the end, after the last step</param>
        protected void Run(DtvEvent? start, DtvEvent? progress, DtvEvent complete, DtvEvent abort, List<Action> steps, Func<object> result)
        {
            lock (receiver.Sync)
            {
                DeviceInfo device = receiver.GetDevice(deviceId);
                if (device.IsDetached)
                {
                    throw new InvalidOperationException(Receiver.DeviceDetached);
                }
                if (IsScanning)
                {
                    throw new InvalidOperationException("Already scanning.");
                }
                aborted = false;
                if (start.HasValue)
                {
                    receiver.Raise(start.Value, deviceId);
                }
                thread = new Thread(() =>
                {
                    for (int i = 0; i < steps.Count; i++)
                    {
                        Thread.Sleep(StepMilliseconds);
                        lock (receiver.Sync)
                        {
                            if (aborted)
                            {
                                receiver.GetDevice(deviceId).DeviceMode = DeviceMode.Idle;
                                // Only a programme scan's abort tells why (the user here)
                                receiver.Raise(abort, abort == DtvEvent.PROGRAM_SCAN_ABORT ? new object[] { deviceId, ProgramScanAbortCode.User } : new object[] { deviceId });
                                return;
                            }
                            steps[i]();
                            if (progress.HasValue)
                            {
                                receiver.Raise(progress.Value, deviceId, (uint)steps.Count, (uint)(i + 1));
                            }
                        }
                    }
                    lock (receiver.Sync)
                    {
                        receiver.GetDevice(deviceId).DeviceMode = DeviceMode.Idle;
                        receiver.Raise(complete, deviceId, result());
                    }
                });
                thread.IsBackground = true;
                thread.Start();
            }
        }

        protected void Abort()
        {
            if (!IsScanning)
            {
                throw new InvalidOperationException("Not scanning.");
            }
            aborted = true;
        }

        public void Dispose()
        {
            aborted = true;
            Thread t = thread;
            if (t != null && t != Thread.CurrentThread && !Monitor.IsEntered(receiver.Sync))
            {
                t.Join(1000);
            }
        }
    }

    internal sealed class ChannelScanControl : ScanBase, IChannelScanControl
    {
        public ChannelScanControl(Receiver receiver, uint deviceId)
            : base(receiver, deviceId)
        {
        }

        /// <summary>
        /// Terrestrial channels are found only in their area (channels without one everywhere)
        /// </summary>
        public void StartChannelScan(BroadcastTypes broadcastTypes, AreaCode areaCode, bool isNewScan)
        {
            List<Action> steps = new List<Action>();
            int found = 0;
            lock (receiver.Sync)
            {
                DeviceInfo device = receiver.GetDevice(deviceId);
                if ((device.SupportBroadcast & (uint)broadcastTypes) == 0)
                {
                    throw new ArgumentOutOfRangeException("broadcastTypes");
                }
                if (isNewScan && !IsScanning)
                {
                    foreach (ChannelInfo old in receiver.Channels.Values.Where(c => (c.BroadcastTypes & broadcastTypes) != 0).ToList())
                    {
                        receiver.Channels.Remove(old.ChannelServiceId);
                    }
                }
                foreach (CatalogueChannel c in receiver.Data.Channels.Where(c => (c.Channel.BroadcastTypes & broadcastTypes) != 0
                    && (c.Channel.BroadcastTypes != BroadcastTypes.TR || c.Area == AreaCode.None || c.Area == areaCode)))
                {
                    ChannelInfo channel = c.Channel;
                    steps.Add(() => { receiver.RegisterChannel(channel); found++; });
                }
            }
            Run(DtvEvent.CHANNEL_SCAN_START, DtvEvent.CHANNEL_SCAN_PROGRESS, DtvEvent.CHANNEL_SCAN_COMPLETE, DtvEvent.CHANNEL_SCAN_ABORT,
                steps, () => (uint)found);
        }

        public void AbortChannelScan()
        {
            Abort();
        }
    }

    internal sealed class ProgramScanControl : ScanBase, IProgramScanControl
    {
        public ProgramScanControl(Receiver receiver, uint deviceId)
            : base(receiver, deviceId)
        {
        }

        public void StartProgramScan(BroadcastTypes broadcastTypes)
        {
            List<Action> steps = new List<Action>();
            int stored = 0;
            lock (receiver.Sync)
            {
                foreach (ChannelInfo channel in receiver.Channels.Values.Where(c => broadcastTypes == BroadcastTypes.None || (c.BroadcastTypes & broadcastTypes) != 0).ToList())
                {
                    ChannelInfo c = channel;
                    steps.Add(() => { stored += receiver.StorePrograms(c); });
                }
            }
            Run(DtvEvent.PROGRAM_SCAN_START, DtvEvent.PROGRAM_SCAN_PROGRESS, DtvEvent.PROGRAM_SCAN_COMPLETE, DtvEvent.PROGRAM_SCAN_ABORT,
                steps, () => (uint)stored);
        }

        public void AbortProgramScan()
        {
            Abort();
        }
    }

    internal sealed class BoardScanControl : ScanBase, IBoardScanControl
    {
        public BoardScanControl(Receiver receiver, uint deviceId)
            : base(receiver, deviceId)
        {
        }

        public void StartBoardScan()
        {
            List<Action> steps = new List<Action>();
            lock (receiver.Sync)
            {
                receiver.CollectedBoards.Clear();
                foreach (BoardInfo board in receiver.Data.BulletinBoards)
                {
                    BoardInfo b = board;
                    steps.Add(() => receiver.CollectedBoards.Add(new BoardInfo { Title = b.Title, Message = b.Message, ReceiveTime = DateTime.Now }));
                }
            }
            Run(null, null, DtvEvent.BOARD_SCAN_COMPLETE, DtvEvent.BOARD_SCAN_ABORT,
                steps, () => (uint)receiver.CollectedBoards.Count);
        }

        public void AbortBoardScan()
        {
            Abort();
        }

        public ReadOnlyCollection<BoardInfo> GetBoardList()
        {
            lock (receiver.Sync)
            {
                return receiver.CollectedBoards.ToList().AsReadOnly();
            }
        }
    }

    internal sealed class SignalLevelControl : ISignalLevelControl
    {
        private readonly Receiver receiver;
        private CatalogueChannel selected;

        public SignalLevelControl(Receiver receiver)
        {
            this.receiver = receiver;
        }

        public void SelectChannel(uint channelServiceId)
        {
            lock (receiver.Sync)
            {
                ChannelInfo channel = receiver.GetChannel(channelServiceId);
                selected = receiver.FindCatalogueChannel(channel.BroadcastTypes, channel.PhysicalChannel);
            }
        }

        /// <summary>
        /// A physical channel nothing is broadcast on has no signal
        /// </summary>
        public void SelectChannel(BroadcastTypes broadcastTypes, uint physicalChannel)
        {
            lock (receiver.Sync)
            {
                selected = receiver.FindCatalogueChannel(broadcastTypes, physicalChannel);
            }
        }

        public SignalParameter GetSignalParameter()
        {
            lock (receiver.Sync)
            {
                return SignalOf(selected);
            }
        }

        internal static SignalParameter SignalOf(CatalogueChannel channel)
        {
            return channel == null ? new SignalParameter() : new SignalParameter { SignalLevel = channel.Signal, IsLocked = channel.Signal > 0 };
        }
    }
}
