/*
 * Checks the remote UI's conversions and wrappers against a running model over the simulated
 * receiver. WithModel starts a ModelSession with a new temporary partition folder, waits for
 * initialization, scans the channels of one broadcast type and area, then hands the session, the
 * scanned channels and the folder to a check and deletes the folder afterwards. Most tests build
 * ContentMetadata from model data the way a view model does, convert it with Convert, and compare
 * the remote UI fields with the model's values. The wrapper tests call ContentManageWrapper and
 * ReservationWrapper directly, and ReservationWrapper is fed the model's events through
 * EventDispatcher.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.WebSocket.Data;
using Xunit;
using Convert = Ixtevik.DTV_X.ViewModel.Utility.Convert;
using RecordInfo = Ixtevik.DTV_X.Model.RecordInfo;
using RecordType = Ixtevik.WebSocket.Data.RecordType;
using ReservationState = Ixtevik.WebSocket.Data.ReservationState;
using RepeatParameter = Ixtevik.WebSocket.Data.RepeatParameter;
using ExtractState = Ixtevik.WebSocket.Data.ExtractState;
using Genre = Ixtevik.WebSocket.Data.Genre;

/// <summary>
/// The remote UI's side of the view models (002) over the model and the simulated receiver: model data converted
/// to the remote UI's data types (Utility/Convert), and the wrappers' calls that load without WPF.
/// </summary>
[Collection(DbFolder.Collection)]
public class RemoteUiTests
{
    /// <summary>
    /// Success code that every model call is compared against.
    /// </summary>
    const int Ok = PixResult.EDTV_SUCCESS;

    public RemoteUiTests(DbFolder folder)
    {
        // Clears the shared store so that reservations and recordings from earlier tests in the
        // collection do not appear here.
        folder.Clear();
    }

    /// <summary>
    /// Runs the check over a started model with a partition folder of its own, its channels of one broadcast scanned
    /// </summary>
    static void WithModel(BroadcastTypes types, AreaCode area, Action<ModelSession, List<ChannelInfo>, string> check)
    {
        // A GUID-named temporary folder gives each run its own partition folder, so recordings
        // made in one test cannot be seen by another.
        string drive = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(drive);
        try
        {
            // The Partition element is added to the receiver description, making this folder the
            // model's recording partition.
            using (var session = new ModelSession(extra: "<Partition Path='" + drive + "' />"))
            {
                Assert.Equal(Ok, session.InitializeResult);
                // Initialization and the channel scan both finish through app events, so each is
                // awaited before the next call depends on it.
                session.WaitFor(AppEvent.InitializeComplete);
                Assert.Equal(Ok, session.Model.IScan.StartChannelScan(types, area, true));
                session.WaitFor(AppEvent.ChannelScanComplete);
                List<ChannelInfo> channels;
                Assert.Equal(Ok, session.Model.IProgram.GetServiceList(types, out channels));
                check(session, channels, drive);
            }
        }
        finally
        {
            // Runs in finally, after the session is disposed, so a failing check still removes the
            // folder.
            Directory.Delete(drive, true);
        }
    }

    /// <summary>
    /// Converts a time to Unix seconds. DateTimeOffset reads a Local or Unspecified DateTime as
    /// local time, so two times one hour apart give values 3600 apart.
    /// </summary>
    static long Unix(DateTime time)
    {
        return new DateTimeOffset(time).ToUnixTimeSeconds();
    }

    /// <summary>
    /// The record qualities a terrestrial service lists. AssertTokyoOne compares them as an array,
    /// so the order matters.
    /// </summary>
    static readonly RecordQuality[] TerrestrialQualities = { RecordQuality.RecordQualityStandard, RecordQuality.RecordQualityEco1,
        RecordQuality.RecordQualityEco2, RecordQuality.RecordQualityAdvanced, RecordQuality.RecordQualityAdvancedEco1 };

    /// <summary>
    /// Checks the fields of the converted service for the first Tokyo channel. objectId is the
    /// model's ChannelServiceId, serviceId is 1024, digitalNumber is 11 and there is no branch
    /// number.
    /// </summary>
    static void AssertTokyoOne(ChannelInfo channel, Service service)
    {
        Assert.Equal(channel.ChannelServiceId, service.objectId);
        Assert.Equal((uint)BroadcastType.BroadcastingTypeTR, service.broadcastType);
        Assert.Equal(1024, service.serviceId);
        Assert.Equal(11u, service.digitalNumber);
        Assert.Null(service.branchNumber);
        Assert.Equal("Tokyo One", service.serviceName);
        Assert.Equal(TerrestrialQualities, service.supportRecordQuality.ToArray());
    }

    [Fact]
    public void AProgrammeOfTheModelGoesToTheRemoteUiWithItsChannel()
    {
        WithModel(BroadcastTypes.TR, AreaCode.Tokyo, (session, channels, drive) =>
        {
            // as ProgramWrapper.GetProgramInfo builds it
            ProgramInfo info;
            // Asks for the programme airing at 19:00 tomorrow on the first scanned channel.
            Assert.Equal(Ok, session.Model.IProgram.GetProgramInfoIncludingTime(DateTime.Today.AddDays(1).AddHours(19), channels[0].ChannelServiceId, out info));
            ChannelInfo channel;
            Assert.Equal(Ok, session.Model.IProgram.GetChannelInfo(info.BroadcastTypes, info.ServiceId, out channel));
            // The programme goes into the metadata first and its channel second. Convert takes
            // serviceInfo from the channel part.
            var metadata = new ContentMetadata(info);
            metadata.UpdateContentMetadata(channel);

            Program program = Convert.ToProgram(metadata);
            Assert.Equal(info.ProgramId, program.objectId);
            Assert.Equal(1u, program.eventId);
            Assert.Equal("News", program.eventName);
            Assert.Equal("d", program.eventDescription);
            // The simulated News runs from 19:00 to 20:00, so the start and end Unix seconds
            // differ by 3600.
            Assert.Equal(Unix(DateTime.Today.AddDays(1).AddHours(19)), program.startDate);
            Assert.Equal(Unix(DateTime.Today.AddDays(1).AddHours(20)), program.endDate);
            Assert.Equal(Unix(info.RegisterTime), program.registerTime);
            // Exactly one genre entry, with both the main and sub levels at 0.
            Genre genre = Assert.Single(program.genre);
            Assert.Equal(0, genre.main);
            Assert.Equal(0, genre.sub);
            Assert.Equal(false, program.recording);
            Assert.Equal(false, program.freeCA);
            Assert.Equal((byte?)0, program.parentalRate);
            Assert.Equal(false, program.program8K);
            AssertTokyoOne(channel, program.serviceInfo);
        });
    }

    [Fact]
    public void AReservationOfTheModelGoesToTheRemoteUiWithItsProgrammeOrWithoutOne()
    {
        WithModel(BroadcastTypes.TR, AreaCode.Tokyo, (session, channels, drive) =>
        {
            ProgramInfo news;
            Assert.Equal(Ok, session.Model.IProgram.GetProgramInfoIncludingTime(DateTime.Today.AddDays(1).AddHours(19), channels[0].ChannelServiceId, out news));
            uint id;
            // A weekly programme reservation recorded in AVC_M, which converts to
            // RecordQualityEco2 further down.
            Assert.Equal(Ok, session.Model.IReserve.SetProgramReservation(AppReservationType.ProgramRecord, news, AppRepeatType.EveryWeek,
                RecordMode.AVC_M, true, true, 0, true, out id));

            // as the reservation list fills in a reservation's details before ReservationWrapper converts it
            ReservationInfoEx info;
            Assert.Equal(Ok, session.Model.IReserve.GetReservationInfo(id, out info));
            var metadata = new ContentMetadata(info);
            ProgramInfo programInfo;
            // For a programme reservation, TargetId is the programme's id, so it is used to fetch
            // the programme details.
            Assert.Equal(Ok, session.Model.IProgram.GetProgramInfo(metadata.ReserveRecordParameter.TargetId, out programInfo));
            metadata.UpdateContentMetadata(programInfo);
            ChannelInfo channel;
            Assert.Equal(Ok, session.Model.IProgram.GetChannelInfo(BroadcastTypes.TR, metadata.ServiceId, out channel));
            metadata.UpdateContentMetadata(channel);
            // Marks the metadata as holding the fetched details, as the reservation list does
            // before conversion.
            metadata.IsGetDetailReserveInfo = true;

            Reservation reservation = Convert.ToReservation(metadata);
            Assert.Equal(id, reservation.objectId);
            Assert.Equal(0u, reservation.autoRecordConditionId);
            Assert.Equal(ReservationState.ReservationStateReserved, reservation.reservationState);
            Assert.Equal(RecordType.RecordTypeEvent, reservation.recordType);
            Assert.Equal(news.ProgramId, reservation.recordTargetId);
            Assert.Equal(RecordQuality.RecordQualityEco2, reservation.recordQuality);
            Assert.Equal(Unix(news.StartTime), reservation.startDate);
            // Duration in seconds: the one-hour programme gives 3600.
            Assert.Equal(3600, reservation.duration);
            Assert.Equal(false, reservation.duplication);
            Assert.True(reservation.detachable);
            Assert.True(reservation.followRelayProgram);
            AssertTokyoOne(channel, reservation.serviceInfo);
            Assert.Equal(news.ProgramId, reservation.programInfo.objectId);
            Assert.Equal("News", reservation.programInfo.eventName);
            RepeatParameter repeat = reservation.repeatParam;
            Assert.Equal(id, repeat.objectId);
            Assert.Equal(Unix(news.StartTime), repeat.startDate);
            Assert.Equal(3600, repeat.duration);
            // The weekly repeat lists a single day, the weekday the programme starts on.
            Assert.Equal(new List<DayOfWeek> { news.StartTime.DayOfWeek }, repeat.reserveDayOfWeek);

            // a timer reservation has no programme: its channel only
            DateTime start = DateTime.Today.AddDays(2).AddHours(6);
            // A one-time, 30-minute timer reservation at 06:00 two days from now, in DR mode.
            Assert.Equal(Ok, session.Model.IReserve.SetTimerReservation(AppReservationType.TimerRecord, channels[0].ChannelServiceId,
                start, TimeSpan.FromMinutes(30), AppRepeatType.Once, RecordMode.DR, false, "morning", false, 0, out id));
            Assert.Equal(Ok, session.Model.IReserve.GetReservationInfo(id, out info));
            metadata = new ContentMetadata(info);
            // For a timer reservation, TargetId is the channel's service id, so the channel is
            // fetched by it and no programme is added to the metadata.
            Assert.Equal(Ok, session.Model.IProgram.GetChannelInfo(metadata.ReserveRecordParameter.TargetId, out channel));
            metadata.UpdateContentMetadata(channel);

            reservation = Convert.ToReservation(metadata);
            Assert.Equal(RecordType.RecordTypeTime, reservation.recordType);
            Assert.Equal(channels[0].ChannelServiceId, reservation.recordTargetId);
            // DR converts to RecordQualityStandard.
            Assert.Equal(RecordQuality.RecordQualityStandard, reservation.recordQuality);
            Assert.Equal(Unix(start), reservation.startDate);
            // 30 minutes gives 1800 seconds.
            Assert.Equal(1800, reservation.duration);
            // With no programme and no repeat, programInfo, repeatParam and duplication all stay
            // null.
            Assert.Null(reservation.programInfo);
            Assert.Null(reservation.repeatParam);
            Assert.Null(reservation.duplication);
            AssertTokyoOne(channel, reservation.serviceInfo);
        });
    }

    [Fact]
    public void ARecordingOfAReservationGoesToTheRemoteUiAsAContent()
    {
        // Uses CS with no area, so the recording comes from a CS channel.
        WithModel(BroadcastTypes.CS, AreaCode.None, (session, channels, drive) =>
        {
            // Starts one second from now and lasts one second, so the recording finishes quickly.
            // WaitFor blocks until StopRecord is raised.
            DateTime start = DateTime.Now.AddSeconds(1);
            uint id;
            Assert.Equal(Ok, session.Model.IReserve.SetTimerReservation(AppReservationType.TimerRecord, channels[0].ChannelServiceId,
                start, TimeSpan.FromSeconds(1), AppRepeatType.Once, RecordMode.AVC_L, false, "music", false, 0, out id));
            session.WaitFor(AppEvent.StopRecord);

            // as the contents list makes its entries before ContentManageWrapper converts them
            List<RecordInfo> records;
            Assert.Equal(Ok, session.Model.IContent.GetRecordInfoList(null, null, out records));
            // Builds the entry through ContentsListViewModel with a null argument, and exactly one
            // record must come out.
            ContentMetadata metadata = Assert.Single(new ContentsListViewModel(null).CreateContentMetadataList(records));

            Content content = Convert.ToContent(metadata);
            RecordInfo record = records[0];
            Assert.Equal(record.ContentId, content.objectId);
            Assert.Equal(Unix(record.StartTime), content.recStartDate);
            // The duration's seconds are cast to long, which truncates any fraction.
            Assert.Equal((long)record.Duration.TotalSeconds, content.recDuration);
            Assert.Equal((uint)PlaybackState.PlaybackStateNotComplete, content.playbackState);
            Assert.Equal(0u, content.resumeOffset);
            // reservaionId, spelled as in the data type, matches both the record's ReservationId
            // and the id of the reservation that made the recording.
            Assert.Equal(record.ReservationId, content.reservaionId);
            Assert.Equal(id, content.reservaionId);
            Assert.False(content.deleteProtected);
            Assert.Equal((uint)RecordStateCode.RecordStateCodeCompletion, content.recordState);
            // AVC_L converts to RecordQualityAdvanced.
            Assert.Equal(RecordQuality.RecordQualityAdvanced, content.recordQuality);
            Assert.Equal(-1, content.copyRemain);
            Assert.Equal(ExtractState.ExtractStateWaiting, content.extractState);
            Assert.Equal(ChapterEditState.ChapterEditStateNotStarted, content.editState);
            // The recording lands on the model's first partition, which is the folder WithModel
            // created.
            Assert.Equal(session.Model.IAppSetting.PartitionList[0].PartitionId, content.partitionId);
            Assert.True(content.partitionConnected);
            Assert.False(content.playingState);
            Assert.True(content.writableInfo.writable);
            Assert.True(content.editableInfo.editable);
            Assert.Equal(0, content.fileSize);
            Assert.Equal("Music", content.programInfo.eventName);
            Assert.Equal(record.ProgramInfo.ProgramId, content.programInfo.objectId);
            Assert.Equal("CS All Day", content.programInfo.serviceInfo.serviceName);
            Assert.Equal((uint)BroadcastType.BroadcastingTypeCS, content.programInfo.serviceInfo.broadcastType);
        });
    }

    [Fact]
    public void ContentManageWrapperListsTheModelsPartitionsWithTheirRecordableTimes()
    {
        WithModel(BroadcastTypes.TR, AreaCode.Tokyo, (session, channels, drive) =>
        {
            IAppSetting setting = session.Model.IAppSetting;
            // AVC_M is set as the current mode, so every recordable time entry reports
            // RecordQualityEco2.
            setting.RecordMode = RecordMode.AVC_M;
            using (var wrapper = new ContentManageWrapper(null))
            {
                List<Partition> partitions;
                string errorInfo;
                Assert.True(wrapper.GetPartitionList(out partitions, out errorInfo));
                // On success errorInfo is an empty string, not null.
                Assert.Equal(string.Empty, errorInfo);

                Partition partition = Assert.Single(partitions);
                Assert.Equal(setting.PartitionList[0].PartitionId, partition.objectId);
                // The wrapper's path may end with '/', which is trimmed before comparing it with
                // the folder.
                Assert.Equal(drive, partition.path.TrimEnd('/'));
                // One entry per broadcast type, in the order TR, BS, CS.
                Assert.Equal(new[] { BroadcastType.BroadcastingTypeTR, BroadcastType.BroadcastingTypeBS, BroadcastType.BroadcastingTypeCS },
                    partition.recordableTimeList.Select(t => t.broadcastType).ToArray());
                Assert.All(partition.recordableTimeList, t => Assert.Equal(RecordQuality.RecordQualityEco2, t.recordQuality));
                TimeSpan time;
                Assert.Equal(Ok, setting.GetAvailableRecordingTime(BroadcastTypes.TR, RecordMode.AVC_M, setting.PartitionList[0], out time));
                // The top-level recordableTime must fall within 60 seconds either side of the
                // model's own TR figure for AVC_M on this partition.
                Assert.InRange(partition.recordableTime, (long)time.TotalSeconds - 60, (long)time.TotalSeconds + 60);
                // It also equals the list's last entry, which is the CS one.
                Assert.Equal(partition.recordableTime, partition.recordableTimeList.Last().recordableTime);
            }
        });
    }

    [Fact]
    public void ReservationWrapperTellsOfEachReservationTheModelAddsOrDeletes()
    {
        WithModel(BroadcastTypes.TR, AreaCode.Tokyo, (session, channels, drive) =>
        {
            // Collects updates so that TryTake can wait up to 10000 ms for each one, even when an
            // update is raised from another thread.
            var updates = new BlockingCollection<ReservationUpdateInfo>();
            // The model's app events are routed to EventDispatcher, through which the wrapper
            // receives them. The handler is removed in finally so it does not stay attached after
            // this session.
            EventHandler<AppEventArgs> dispatch = EventDispatcher.ModelEventHandler<AppEventArgs>;
            session.Model.NotifyAppEvent += dispatch;
            using (var wrapper = new ReservationWrapper(null, new CognitiveWrapper()))
            {
                // Each update event must carry exactly one item, a ReservationUpdateInfo.
                wrapper.ReservationUpdate += (sender, args) => updates.Add((ReservationUpdateInfo)Assert.Single(args));
                try
                {
                    uint id;
                    Assert.Equal(Ok, session.Model.IReserve.SetTimerReservation(AppReservationType.TimerRecord, channels[0].ChannelServiceId,
                        DateTime.Today.AddDays(2).AddHours(6), TimeSpan.FromMinutes(30), AppRepeatType.Once, RecordMode.DR, false, "morning", false, 0, out id));
                    ReservationUpdateInfo update;
                    Assert.True(updates.TryTake(out update, 10000));
                    // Adding a reservation gives an Add update that lists only the new id.
                    Assert.Equal(UpdateType.Add, update.updateType);
                    Assert.Equal(new List<uint> { id }, update.reservationIds);

                    Assert.Equal(Ok, session.Model.IReserve.DeleteReservation(id));
                    Assert.True(updates.TryTake(out update, 10000));
                    // Deleting it gives a Remove update for the same id.
                    Assert.Equal(UpdateType.Remove, update.updateType);
                    Assert.Equal(new List<uint> { id }, update.reservationIds);
                }
                finally
                {
                    session.Model.NotifyAppEvent -= dispatch;
                }
            }
        });
    }
}
