using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Xunit;

/// <summary>
/// Starts the simulated receiver over a data file of the test's own (named by the
/// IXTEVIK_DTV_DATA setting) and collects the events it raises.
/// </summary>
public sealed class SimulatedReceiver : IDisposable
{
    const string Data = @"<Receiver>
  <Device UniqueId='B1' Tuners='2' SupportBroadcast='TR BS' {0} />
  <Channel BroadcastType='TR' Area='Tokyo' PhysicalChannel='27' ServiceId='1024' ServiceType='TV' DigitalNumber='11' Signal='3100' Name='Tokyo One' />
  <Channel BroadcastType='TR' Area='Tokyo' PhysicalChannel='26' ServiceId='1032' ServiceType='TV' DigitalNumber='21' Signal='2900' Name='Tokyo Two' />
  <Channel BroadcastType='TR' Area='Osaka' PhysicalChannel='24' ServiceId='1048' ServiceType='TV' DigitalNumber='11' Signal='2600' Name='Osaka One' />
  <Channel BroadcastType='BS' PhysicalChannel='1' ServiceId='101' ServiceType='TV' DigitalNumber='101' Signal='1400' Name='BS One' />
  <Program BroadcastType='TR' ServiceId='1024' EventId='1' Day='1' Start='19:00' Duration='60' Genre='0x00' Name='News' Description='d' />
  <Program BroadcastType='TR' ServiceId='1024' EventId='2' Day='1' Start='20:00' Duration='30' Genre='0x60' Name='Drama' Description='d' />
</Receiver>";

    readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
    public readonly BlockingCollection<DtvEventArgs> Events = new BlockingCollection<DtvEventArgs>();
    public readonly SdkRoot Root;

    public SimulatedReceiver(bool detached = false, bool isSlave = false)
    {
        File.WriteAllText(file, string.Format(Data, detached ? "Detached='true'" : ""));
        Environment.SetEnvironmentVariable("IXTEVIK_DTV_DATA", file);
        try
        {
            Root = SdkRoot.Initialize((sender, e) => Events.Add(e), isSlave, new InitParameter());
        }
        finally
        {
            Environment.SetEnvironmentVariable("IXTEVIK_DTV_DATA", null);
        }
    }

    /// <summary>
    /// Skips events until the one asked for; fails after five seconds
    /// </summary>
    public DtvEventArgs WaitFor(DtvEvent dtvEvent)
    {
        DtvEventArgs e;
        while (Events.TryTake(out e, 5000))
        {
            if (e.DtvEvent == dtvEvent)
            {
                return e;
            }
        }
        throw new TimeoutException(dtvEvent.ToString());
    }

    public ReadOnlyCollection<ChannelInfo> Scan(BroadcastTypes types, AreaCode area)
    {
        IChannelScanControl scan;
        Root.GetIDeviceControl().CreateChannelScanDevice(1, out scan);
        scan.StartChannelScan(types, area, true);
        WaitFor(DtvEvent.CHANNEL_SCAN_COMPLETE);
        Root.GetIDeviceControl().DeleteDevice(1);
        return Root.GetIProgramControl().GetServiceList(types);
    }

    public void Dispose()
    {
        Root.Dispose();
        File.Delete(file);
    }
}

// One SdkRoot per process: these run in the collection of the model tests, which start one too.
[Collection(DbFolder.Collection)]
public class DigitalTvReceiverTests
{
    [Fact]
    public void InitializeRaisesDeviceDetectionCompleteAndHandsOutWorkingControls()
    {
        using (var receiver = new SimulatedReceiver())
        {
            receiver.WaitFor(DtvEvent.DEVICE_DETECTION_COMPLETE);

            var devices = receiver.Root.GetIDeviceControl().GetDeviceList();
            Assert.Equal(new uint[] { 1, 2 }, devices.Keys.OrderBy(k => k).ToArray());
            Assert.All(devices.Values, d => Assert.Equal(DeviceMode.Idle, d.DeviceMode));

            receiver.Root.GetIConfig().SetZipCode(1000001);
            Assert.Equal(1000001u, receiver.Root.GetIConfig().GetZipCode());

            var ex = Assert.Throws<InvalidOperationException>(() => SdkRoot.Initialize((s, e) => { }, false, new InitParameter()));
            Assert.Equal("Only one object can be instantiated.", ex.Message);
        }
    }

    [Fact]
    public void ChannelScanRegistersTheChannelsOfTheDataFileInTheArea()
    {
        using (var receiver = new SimulatedReceiver())
        {
            Assert.Empty(receiver.Root.GetIProgramControl().GetServiceList(BroadcastTypes.None));

            var channels = receiver.Scan(BroadcastTypes.TR, AreaCode.Tokyo);

            Assert.Equal(new[] { "Tokyo One", "Tokyo Two" }, channels.Select(c => c.ServiceName).ToArray());
            var programs = receiver.Root.GetIProgramControl().GetProgramList(
                new Collection<SearchItem> { new SearchItem { SearchKey = SearchKey.ServiceId, ConditionType = ConditionType.Equal, Value = (ushort)1024 } },
                new Collection<SortItem> { new SortItem { SearchKey = SearchKey.StartTime, OrderType = OrderType.Descending } });
            Assert.Equal(new[] { "Drama", "News" }, programs.Select(p => p.EventName).ToArray());
            Assert.Equal(DateTime.Today.AddDays(1).AddHours(19), programs[1].StartTime);
        }
    }

    [Fact]
    public void ReservationThatIsSetIsListedAndCanBeDeleted()
    {
        using (var receiver = new SimulatedReceiver())
        {
            var channel = receiver.Scan(BroadcastTypes.TR, AreaCode.Tokyo)[0];
            var program = receiver.Root.GetIProgramControl().GetProgramList(null, null)[0];
            var reservations = receiver.Root.GetIReservationControl();

            uint id = reservations.AddReservation(new ReservationInfo
            {
                ReservationType = ReservationType.Record,
                RecordParameter = new RecordParameter { RecordType = RecordType.Event, TargetId = program.ProgramId },
            });

            Assert.Equal(id, (uint)receiver.WaitFor(DtvEvent.RESERVATION_ADDED).Args[0]);
            var listed = Assert.Single(reservations.GetReservationList());
            Assert.Equal(program.StartTime, listed.StartTime);
            Assert.Equal(program.EventName, listed.Title);
            Assert.Equal(ReservationState.Waiting, listed.ReservationState);

            reservations.DeleteReservation(id);

            Assert.Equal(id, (uint)receiver.WaitFor(DtvEvent.RESERVATION_DELETED).Args[0]);
            Assert.Empty(reservations.GetReservationList());
            Assert.Throws<ArgumentOutOfRangeException>(() => reservations.DeleteReservation(id));
            Assert.Throws<ArgumentOutOfRangeException>(() => reservations.AddReservation(new ReservationInfo
            {
                Duration = TimeSpan.FromMinutes(10),
                StartTime = DateTime.Now.AddHours(1),
                RecordParameter = new RecordParameter { RecordType = RecordType.DateTime, TargetId = channel.ChannelServiceId + 999 },
            }));
        }
    }

    [Fact]
    public void ReservationThatComesDueRecordsItsChannelIntoAContent()
    {
        using (var receiver = new SimulatedReceiver())
        {
            var channel = receiver.Scan(BroadcastTypes.TR, AreaCode.Tokyo)[0];
            var config = receiver.Root.GetIConfig();
            config.RegisterPartition(config.SearchPartition()[0].Path[0]);

            uint id = receiver.Root.GetIReservationControl().AddReservation(new ReservationInfo
            {
                ReservationType = ReservationType.Record,
                StartTime = DateTime.Now,
                Duration = TimeSpan.FromSeconds(2),
                Title = "Timer",
                RecordParameter = new RecordParameter { RecordType = RecordType.DateTime, TargetId = channel.ChannelServiceId },
            });

            Assert.Equal(id, (uint)receiver.WaitFor(DtvEvent.START_UP_FOR_RESERVATION).Args[0]);
            uint contentId = (uint)receiver.WaitFor(DtvEvent.START_RECORD).Args[1];
            Assert.True(receiver.Root.GetIContentControl().GetContentState(contentId).IsRecording);
            var stop = receiver.WaitFor(DtvEvent.STOP_RECORD);

            Assert.Equal(RecordErrorState.Success, stop.Args[2]);
            var content = receiver.Root.GetIContentControl().GetContentInfo(contentId);
            Assert.Equal("Timer", content.Title);
            Assert.Equal(id, content.ReservationId);
            Assert.Equal(RecordState.Success, content.RecordState);
            Assert.Equal(ReservationState.CompleteExecute, receiver.Root.GetIReservationControl().GetReservationInfo(id).ReservationState);
        }
    }

    [Fact]
    public void ReceiverRefusesWithTheSdkTexts()
    {
        using (var receiver = new SimulatedReceiver(detached: true))
        {
            IChannelScanControl scan;
            var ex = Assert.Throws<InvalidOperationException>(() => receiver.Root.GetIDeviceControl().CreateChannelScanDevice(1, out scan));
            Assert.Equal("Capture Device is detached.", ex.Message);
        }
        using (var receiver = new SimulatedReceiver(isSlave: true))
        {
            var ex = Assert.Throws<InvalidOperationException>(() => receiver.Root.GetISystemControl());
            Assert.Equal("Not supported by slave mode.", ex.Message);
            Assert.NotNull(receiver.Root.GetIProgramControl());
        }
        using (var receiver = new SimulatedReceiver())
        {
            IOutputControl output; IChannelControl channel; IRecordControl record; ICasControl cas;
            var ex = Assert.Throws<ArgumentException>(() => receiver.Root.GetIDeviceControl().CreatePreviewRecordDevice(
                1, new OutputParameter(IntPtr.Zero), out output, out channel, out record, out cas));
            Assert.Equal("parameter.LowerWindowHandle", ex.Message);
        }
    }
}
