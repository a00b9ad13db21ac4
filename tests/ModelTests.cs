/*
 * Runs LayerManager end to end over a simulated receiver whose device, channels, programmes and
 * remote service come from an XML file that each ModelSession writes to a temp path and publishes
 * through an environment variable before the model is made. ModelSession resets the LayerManager
 * singleton and the store instances, queues every app event from NotifyAppEvent before calling
 * Initialize, and tests block on that queue with WaitFor. Most tests Start a session, Scan one
 * broadcast type so channels exist, call RegisterPartition before recording, and then drive
 * players, reservations, settings or sync while checking result codes, content state and the
 * settings store. Restart tests Stop one session and open another over the same data file, so
 * anything written to the store or the receiver's side files has to survive a new LayerManager.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Xunit;
using DBInfo = Ixtevik.DTV_X.DB.DBInfo;
using DBManager = Ixtevik.DTV_X.DB.DBManager;
using Record = Ixtevik.DTV_X.DB.Record;

/// <summary>
/// Starts LayerManager over the simulated receiver as the program does (Initialize, then wait for the
/// SDK's device detection) and stops it again with Dispose; a new LayerManager, EventManager and
/// DBManager instance stands for a new process.
/// </summary>
public sealed class ModelSession : IDisposable
{
    /// <summary>
    /// Format template: {0} is the tuner count, {1} is either the Detached attribute or nothing,
    /// {2} is the space-separated list of supported broadcasts, and {3} holds extra elements placed
    /// after the device. Day counts from today, as the tests bear out: Day='1' programmes are found
    /// through Tomorrow, and Day='2' in the remote test maps to today plus two days. Science
    /// (19:30–20:30) overlaps both News (19:00–20:00) and Drama (20:00–20:30), which the
    /// competing-reservation test relies on. The CS programme starts at 00:00 on day 0 and lasts
    /// 1440 minutes, so live tuning at any hour of today finds it.
    /// </summary>
    const string Data = @"<Receiver>
  <Device UniqueId='M1' Tuners='{0}' SupportBroadcast='{2}' {1} />{3}
  <Channel BroadcastType='TR' Area='Tokyo' PhysicalChannel='27' ServiceId='1024' ServiceType='TV' DigitalNumber='11' RemoteControlNumber='1' Signal='3100' Name='Tokyo One' />
  <Channel BroadcastType='TR' Area='Tokyo' PhysicalChannel='26' ServiceId='1032' ServiceType='TV' DigitalNumber='21' RemoteControlNumber='2' Signal='2900' Name='Tokyo Two' />
  <Channel BroadcastType='CS' PhysicalChannel='2' ServiceId='55' ServiceType='TV' DigitalNumber='55' RemoteControlNumber='5' Signal='1200' Name='CS All Day' />
  <Program BroadcastType='TR' ServiceId='1024' EventId='1' Day='1' Start='19:00' Duration='60' Genre='0x00' Name='News' Description='d' />
  <Program BroadcastType='TR' ServiceId='1024' EventId='2' Day='1' Start='20:00' Duration='30' Genre='0x60' Name='Drama' Description='d' />
  <Program BroadcastType='TR' ServiceId='1032' EventId='10' Day='1' Start='19:30' Duration='60' Genre='0x50' Name='Science' Description='d' />
  <Program BroadcastType='CS' ServiceId='55' EventId='200' Day='0' Start='00:00' Duration='1440' Genre='0x40' Name='Music' Description='d' />
</Receiver>";

    /// <summary>
    /// The GUID in "N" format is 32 hex digits with no hyphens, which gives every session its own
    /// file unless the constructor is handed an earlier one.
    /// </summary>
    readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
    /// <summary>
    /// Filled from NotifyAppEvent on whatever thread raises it. Events stay queued until WaitFor
    /// takes them, so an event raised before the test asks for it is not lost.
    /// </summary>
    public readonly BlockingCollection<AppEventArgs> Events = new BlockingCollection<AppEventArgs>();
    public readonly LayerManager Model;
    /// <summary>
    /// Initialize returns before device detection has finished, so a success here does not mean the
    /// SDK is up; callers still wait for InitializeComplete.
    /// </summary>
    public readonly int InitializeResult;

    /// <param name="extra">more elements of the data file (partitions with recordings)</param>
    /// <param name="dataFile">the data file of an earlier session, to start again over it</param>
    public ModelSession(int tuners = 2, bool detached = false, bool isSlave = false, string support = "TR BS CS", string extra = "", string dataFile = null)
    {
        // A reused file is still rewritten from the template below, so a restart can change the
        // extra elements. The side files derived from its name are left as the earlier session
        // wrote them.
        file = dataFile ?? file;
        // The file has to exist, and the variable has to be set, before the model is created and
        // initialized, because that is when the simulated receiver reads them.
        File.WriteAllText(file, string.Format(Data, tuners, detached ? "Detached='true'" : "", support, extra));
        // This is process-wide, which is one reason sessions must not overlap; Stop clears it
        // again.
        Environment.SetEnvironmentVariable("IXTEVIK_DTV_DATA", file);
        Model = NewProcess();
        // Subscribing before Initialize means the detection and initialize events raised during
        // start-up are already captured in the queue.
        Model.NotifyAppEvent += (sender, e) => Events.Add(e);
        InitializeResult = Model.Initialize(isSlave, new InitParameter(), true);
    }

    /// <summary>
    /// Drops the model's singletons, as a new process would start without them.
    /// </summary>
    static LayerManager NewProcess()
    {
        // Nulls the private static singleton field through reflection so that GetInstance builds a
        // fresh instance. If the field were renamed, GetField would return null and SetValue would
        // throw NullReferenceException.
        typeof(LayerManager).GetField("m_layerManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // Called before GetInstance so the LayerManager built next starts over the new store
        // instances rather than the previous session's.
        DbFolder.NewInstance();
        return LayerManager.GetInstance();
    }

    /// <summary>
    /// Skips events until the one asked for; fails after thirty seconds without one
    /// </summary>
    public AppEventArgs WaitFor(AppEvent appEvent)
    {
        AppEventArgs e;
        // Each TryTake waits up to 30000 ms, so the limit restarts after every skipped event, and
        // a steady stream of other events can stretch the wait. Skipped events are discarded, so
        // when waiting for A and then B, A must arrive first. If B comes first, it is thrown away
        // and the later wait for it times out.
        while (Events.TryTake(out e, 30000))
        {
            if (e.AppEvent == appEvent)
            {
                return e;
            }
        }
        // The message names the event that never arrived.
        throw new TimeoutException(appEvent.ToString());
    }

    /// <summary>
    /// Lets a later session start over this session's file after Stop, which leaves the file in
    /// place.
    /// </summary>
    public string DataFile { get { return file; } }

    /// <summary>
    /// Restart tests call Stop on the first session rather than Dispose, so the files survive until
    /// the last session over the same path is disposed.
    /// </summary>
    public void Dispose()
    {
        Stop();
        File.Delete(file);
        // ChangeExtension turns "x.xml" into "x.reservations.xml", which gives the side file
        // names. File.Delete does not throw when a file is already absent.
        File.Delete(Path.ChangeExtension(file, ".reservations.xml"));
        File.Delete(Path.ChangeExtension(file, ".remote.xml"));
    }

    /// <summary>
    /// Stops the model as the process's end does; the data file and the receiver's reservation file stay
    /// </summary>
    public void Stop()
    {
        // AppSettingController sets up the antenna on a pool thread when it is made (and writes the
        // settings store there); give it time to finish before the store goes to the next test.
        Thread.Sleep(300);
        Model.Dispose();
        // A session stopped before its SDK came up still releases it, so the next session can start.
        Model.SdkDispose();
        // Cleared last so that a later session cannot inherit this session's data file by
        // accident.
        Environment.SetEnvironmentVariable("IXTEVIK_DTV_DATA", null);
    }
}

/// <summary>
/// xUnit runs the tests of one collection one after another. That matters here because every
/// session shares a static singleton and a process-wide environment variable, and the constructor
/// receives the DbFolder from that collection.
/// </summary>
[Collection(DbFolder.Collection)]
public class ModelTests
{
    /// <summary>
    /// The video window handle the view would pass
    /// </summary>
    static readonly IntPtr Window = new IntPtr(0x10);

    /// <summary>
    /// DeviceManager's code for "Capture Device is detached."
    /// </summary>
    const int DeviceDetached = 81;

    /// <summary>
    /// DeviceManager's code for "Not supported by slave mode." when it makes a player
    /// </summary>
    const int SlaveNotSupported = 5;

    /// <summary>
    /// DeviceManager's code for a player without a video window ("parameter.LowerWindowHandle")
    /// </summary>
    const int NoVideoWindow = 9;

    public ModelTests(DbFolder folder)
    {
        // xUnit builds a new class instance for every test, so each test starts with an empty
        // store. Restart tests keep both of their sessions inside one test, so nothing is cleared
        // between those sessions.
        folder.Clear();
    }

    /// <summary>
    /// Starts a session and waits until LayerManager reports the SDK up
    /// </summary>
    static ModelSession Start(int tuners = 2, bool detached = false, string support = "TR BS CS")
    {
        var session = new ModelSession(tuners, detached, support: support);
        Assert.Equal(PixResult.EDTV_SUCCESS, session.InitializeResult);
        // Uses the queue instead of polling IsSdkInitialized, so the assertion below only runs
        // after the model reports that the SDK is up.
        session.WaitFor(AppEvent.InitializeComplete);
        Assert.True(session.Model.IsSdkInitialized);
        return session;
    }

    static List<ChannelInfo> Scan(ModelSession session, BroadcastTypes types, AreaCode area)
    {
        // Waits for ChannelScanComplete before reading the service list; asking earlier could
        // return the list from before the scan. For TR in Tokyo the list comes back in data-file
        // order ("Tokyo One", "Tokyo Two"), and CS with AreaCode.None gives the single CS channel.
        Assert.Equal(PixResult.EDTV_SUCCESS, session.Model.IScan.StartChannelScan(types, area, true));
        session.WaitFor(AppEvent.ChannelScanComplete);
        List<ChannelInfo> channels;
        Assert.Equal(PixResult.EDTV_SUCCESS, session.Model.IProgram.GetServiceList(types, out channels));
        return channels;
    }

    /// <summary>
    /// Gives the receiver a partition to record on, as the partition preference page does
    /// </summary>
    static void RegisterPartition(LayerManager model)
    {
        // Only the first partition found is used. When none is found, an empty list is assigned
        // and the assertion below fails the test.
        model.IAppSetting.PartitionList = model.IAppSetting.SearchPartition().Take(1).ToList();
        Assert.NotEmpty(model.IAppSetting.PartitionList);
    }

    /// <summary>
    /// A flag of the content in the settings store (IsRecording, IsPlaying, ...)
    /// </summary>
    static bool Flag(uint contentId, Record flag)
    {
        object[] value = new object[1];
        // GetValue returns 0 on success and fills value[0] through the ref array. A failed lookup,
        // a non-bool value and false all read as false, so a content with no record in the store
        // looks unflagged.
        return DBManager.GetInstance().GetValue(DBInfo.RecordInfo, contentId, flag, ref value) == 0 && value[0] is bool && (bool)value[0];
    }

    static ProgramInfo Tomorrow(LayerManager model, uint channelServiceId, int hour, int minute)
    {
        ProgramInfo info;
        // For example, hour 19 and minute 30 give 19:30 tomorrow, which falls inside News
        // (19:00–20:00), so the programme returned is the one running at that time, not only one
        // starting then.
        Assert.Equal(PixResult.EDTV_SUCCESS, model.IProgram.GetProgramInfoIncludingTime(DateTime.Today.AddDays(1).AddHours(hour).AddMinutes(minute), channelServiceId, out info));
        return info;
    }

    [Fact]
    public void InitializeBringsTheSdkUpAndCreatesTheControllersOnDeviceDetection()
    {
        // ADTV is added to the supported list so that IsSupportADTV and the ADTV quality list can
        // be checked.
        using (var session = new ModelSession(support: "TR BS CS ADTV"))
        {
            Assert.Equal(PixResult.EDTV_SUCCESS, session.InitializeResult);
            // The two waits are ordered: detection has to be reported before initialization
            // completes, or WaitFor drops it and the second wait times out.
            session.WaitFor(AppEvent.DeviceDetectionComplete);
            session.WaitFor(AppEvent.InitializeComplete);

            var lm = session.Model;
            Assert.True(lm.IsSdkInitialized);
            Assert.NotNull(lm.SdkRoot);
            Assert.All(new object[] { lm.IAppSetting, lm.IArib, lm.IContent, lm.IProgram, lm.IScan, lm.IReserve, lm.IRemoteReserve,
                lm.IPowerMode, lm.ISignalLevel, lm.IExtract, lm.IDetect, lm.IThumbnail, lm.IChapterEditor, lm.IWriter, lm.ISmartSpeaker },
                Assert.NotNull);
            // The data has a single Device element, so exactly one attached device is expected.
            Assert.Single(lm.AttachedDeviceInfoList);
            Assert.True(lm.IsSupportADTV());
            // With ADTV supported, its only record quality is DR.
            Assert.Equal(new[] { RecordMode.DR }, lm.GetSupportRecordQualityList(BroadcastTypes.ADTV).ToArray());
            // A second Initialize on the same instance is refused with EDTV_ALREADY_INITIALIZED
            // rather than restarting the SDK.
            Assert.Equal(PixResult.EDTV_ALREADY_INITIALIZED, lm.Initialize(false, new InitParameter(), true));
        }
    }

    [Fact]
    public void ChannelScanStoresTheChannelsOfTheAreaAndTheProgrammeListComesBack()
    {
        using (var session = Start())
        {
            var channels = Scan(session, BroadcastTypes.TR, AreaCode.Tokyo);
            // The TR scan for Tokyo excludes the CS channel, and the order is that of the data
            // file.
            Assert.Equal(new[] { "Tokyo One", "Tokyo Two" }, channels.Select(c => c.ServiceName).ToArray());

            uint one = channels[0].ChannelServiceId;
            ProgramInfo news = Tomorrow(session.Model, one, 19, 30);
            Assert.Equal("News", news.EventName);
            ProgramInfo next;
            // News starts at 19:00 and lasts 60 minutes, so StartTime + Duration is 20:00. At that
            // boundary the lookup returns the programme that starts there, Drama, not the one that
            // ends there.
            Assert.Equal(PixResult.EDTV_SUCCESS, session.Model.IProgram.GetProgramInfoIncludingTime(news.StartTime + news.Duration, one, out next));
            Assert.Equal("Drama", next.EventName);

            ProgramInfo byEvent;
            // Looks up the same programme by broadcast type, service id 1024 and event id 2, and
            // expects the same ProgramId as the time lookup.
            Assert.Equal(PixResult.EDTV_SUCCESS, session.Model.IProgram.GetProgramInfo(BroadcastTypes.TR, 1024, 2, out byEvent));
            Assert.Equal(next.ProgramId, byEvent.ProgramId);
        }
    }

    [Fact]
    public void ProgrammeReservationIsSetFoundAsDuplicateWhenSetTwiceAndDeleted()
    {
        using (var session = Start())
        {
            var channels = Scan(session, BroadcastTypes.TR, AreaCode.Tokyo);
            IReserve reserve = session.Model.IReserve;
            ProgramInfo news = Tomorrow(session.Model, channels[0].ChannelServiceId, 19, 0);

            uint id;
            Assert.Equal(PixResult.EDTV_SUCCESS, reserve.SetProgramReservation(AppReservationType.ProgramRecord, news, AppRepeatType.Once,
                RecordMode.AVC_H, true, false, -1, 0, out id));
            // The reservation is reported through the event queue as well as the result code.
            session.WaitFor(AppEvent.ReservationAdd);
            ReservationInfoEx info;
            Assert.Equal(PixResult.EDTV_SUCCESS, reserve.GetReservationInfo(id, out info));
            Assert.Equal(news.StartTime, info.StartTime);
            Assert.Equal(AppReservationType.ProgramRecord, info.AppReservationType);
            Assert.Equal(RecordMode.AVC_H, info.RecordMode);
            Assert.Equal(id, reserve.GetNearestReservation().ReservationId);

            uint second;
            // An identical second request fails with E_RESERVATION_ALREADY_EXISTS, and its out id
            // carries the existing reservation's id instead of a new one.
            Assert.Equal(PixResult.E_RESERVATION_ALREADY_EXISTS, reserve.SetProgramReservation(AppReservationType.ProgramRecord, news,
                AppRepeatType.Once, RecordMode.AVC_H, true, false, -1, 0, out second));
            Assert.Equal(id, second);

            Assert.Equal(PixResult.EDTV_SUCCESS, reserve.DeleteReservation(id));
            Assert.NotEqual(PixResult.EDTV_SUCCESS, reserve.GetReservationInfo(id, out info));
            // With no reservation left, GetNearestReservation returns null rather than a stale
            // entry.
            Assert.Null(reserve.GetNearestReservation());
        }
    }

    [Fact]
    public void LiveViewPlayerTunesAChannelAndRecordsIt()
    {
        using (var session = Start())
        {
            var lm = session.Model;
            // CS is scanned because its one programme covers the whole day, so the player always
            // has a current programme to report.
            var channels = Scan(session, BroadcastTypes.CS, AreaCode.None);
            RegisterPartition(lm);

            ViewRecPlayer player;
            // A zero window handle is refused with DeviceManager's code 9 before any tuning
            // happens, and no player is made.
            Assert.Equal(NoVideoWindow, lm.CreateViewRecPlayer(IntPtr.Zero, out player, false, false, false, false, false));
            Assert.Equal(PixResult.EDTV_SUCCESS, lm.CreateViewRecPlayer(Window, out player, false, false, false, false, false));
            Assert.Equal(PixResult.EDTV_SUCCESS, player.ITuner.SelectDirectChannel(channels[0].ChannelServiceId));
            ChannelInfo tuned;
            Assert.Equal(PixResult.EDTV_SUCCESS, player.IOutput.GetChannelInfo(out tuned));
            Assert.Equal("CS All Day", tuned.ServiceName);
            // Tuning a CS channel directly also stores it as the last CS channel in the settings.
            Assert.Equal(tuned.ChannelServiceId, lm.IAppSetting.LastCSChannel.ChannelServiceId);
            ProgramInfo current, next;
            Assert.Equal(PixResult.EDTV_SUCCESS, player.IOutput.GetProgramInfo(out current, out next));
            Assert.Equal("Music", current.EventName);

            // Set before StartRecord; the check after stopping shows that the recording keeps the
            // quality that was in effect when it started.
            lm.IAppSetting.RecordMode = RecordMode.AVC_L;
            Assert.Equal(PixResult.EDTV_SUCCESS, player.IRecord.StartRecord(tuned.ChannelServiceId, ServiceType.TV, false));
            uint contentId;
            Assert.Equal(PixResult.EDTV_SUCCESS, player.IRecord.GetContentId(out contentId));
            Assert.True(lm.IContent.GetContentState(contentId).IsRecording);
            // The recording state is mirrored in the settings store as well as in the content
            // state.
            Assert.True(Flag(contentId, Record.IsRecording));
            // A running recording blocks inactivation.
            Assert.False(lm.CanInactivate(false));
            Assert.Equal(PixResult.EDTV_SUCCESS, player.IRecord.StopRecord());
            Assert.False(lm.IContent.GetContentState(contentId).IsRecording);
            Assert.False(Flag(contentId, Record.IsRecording));
            RecordInfo recorded;
            Assert.Equal(PixResult.EDTV_SUCCESS, lm.IContent.GetRecordDetailInfo(contentId, out recorded));
            Assert.Equal(RecordMode.AVC_L, recorded.RecordMode);
            Assert.Equal(PixResult.EDTV_SUCCESS, lm.DeleteViewRecPlayer(player.DeviceID, true));
        }
    }

    [Fact]
    public void RecordedContentIsListedTrickPlayedAndGoneAfterTheDevicesAreInitialized()
    {
        using (var session = Start())
        {
            var lm = session.Model;
            var channels = Scan(session, BroadcastTypes.CS, AreaCode.None);
            RegisterPartition(lm);
            ViewRecPlayer recorder;
            Assert.Equal(PixResult.EDTV_SUCCESS, lm.CreateViewRecPlayer(Window, out recorder, false, false, false, false, false));
            Assert.Equal(PixResult.EDTV_SUCCESS, recorder.ITuner.SelectDirectChannel(channels[0].ChannelServiceId));
            Assert.Equal(PixResult.EDTV_SUCCESS, recorder.IRecord.StartRecord(channels[0].ChannelServiceId, ServiceType.TV, false));
            uint contentId;
            recorder.IRecord.GetContentId(out contentId);
            // Gives the simulated recording several seconds, so that the length checks against
            // 2000 below pass.
            Thread.Sleep(5000);
            // a recording in progress with no saved chapters plays as one interval over what is recorded so far
            int made;
            var soFar = new IntervalsListModel(contentId, true, out made);
            // RESULT_INFO_IGNORED_DATA marks that no saved chapters were found and the interval
            // was built from the recording itself.
            Assert.Equal(PixResult.RESULT_INFO_IGNORED_DATA, made);
            Assert.True(soFar.IntervalList.EndPosition >= 2000);
            Assert.Equal(PixResult.EDTV_SUCCESS, recorder.IRecord.StopRecord());
            lm.DeleteViewRecPlayer(recorder.DeviceID, true);

            List<RecordInfo> list;
            // Null filter and null sort list every recording; a single one is expected because
            // only one was made.
            Assert.Equal(PixResult.EDTV_SUCCESS, lm.IContent.GetRecordInfoList(null, null, out list));
            RecordInfo recorded = Assert.Single(list);
            Assert.Equal(contentId, recorded.ContentId);
            Assert.Equal("Music", recorded.ProgramInfo.EventName);
            Assert.Equal(PixResult.EDTV_SUCCESS, lm.IContent.SetAppExtractionState(contentId, AppExtractionState.Extracted));
            RecordInfo detail;
            Assert.Equal(PixResult.EDTV_SUCCESS, lm.IContent.GetRecordDetailInfo(contentId, out detail));
            Assert.Equal(AppExtractionState.Extracted, detail.AppExtractionState);

            // With the recorder deleted and nothing playing, inactivation is allowed again;
            // playback below turns it off.
            Assert.True(lm.CanInactivate(false));
            FilePlayer player;
            Assert.Equal(PixResult.EDTV_SUCCESS, lm.CreateFilePlayer(Window, out player, false));
            ITricPlay trick = player.ITricPlay;
            Assert.Equal(PixResult.EDTV_SUCCESS, trick.Play(contentId, false, null));
            // Playback sets IsPlaying in the store, just as recording sets IsRecording.
            Assert.True(Flag(contentId, Record.IsPlaying));
            Assert.False(lm.CanInactivate(false));
            uint playing, position, duration;
            Assert.Equal(PixResult.EDTV_SUCCESS, trick.GetPlaytimeInfo(out playing, out position, out duration));
            Assert.Equal(contentId, playing);
            Assert.True(duration >= 2000, "duration " + duration);
            Assert.Equal(PixResult.EDTV_SUCCESS, trick.SetCurrentPosition(duration / 2));
            trick.PlayRate = PlayRateType.FastForward_10;
            Assert.Equal(PlayRateType.FastForward_10, trick.PlayRate);
            // Reads the value handed to the SDK's play control, which for FastForward_10 is 1000.
            Assert.Equal(1000, PlayRateOf(player));
            Assert.Equal(PixResult.EDTV_SUCCESS, trick.Pause());
            Assert.Equal(PixResult.EDTV_SUCCESS, trick.Play());
            // Resuming with Play after Pause returns the rate to Normal instead of keeping fast
            // forward.
            Assert.Equal(PlayRateType.Normal, trick.PlayRate);
            Assert.Equal(PixResult.EDTV_SUCCESS, trick.Stop());
            Assert.False(Flag(contentId, Record.IsPlaying));

            // chapters: none saved yet, so one interval over the recording; a second chapter in the middle of it
            var chapters = new IntervalsListModel(contentId, false, out made);
            Assert.Equal(PixResult.RESULT_INFO_IGNORED_DATA, made);
            // With no saved chapters, the whole recording is a single interval at this point.
            Assert.Equal(1u, chapters.IntervalList.Count);
            // Splits interval 0 at half the duration, which gives the second interval that
            // EnableChapter marks as a chapter.
            chapters.IntervalList.Divide(0, duration / 2);
            chapters.IntervalList.EnableChapter(1, true);
            Assert.Equal(PixResult.EDTV_SUCCESS, trick.Play(contentId, false, chapters));
            Assert.Equal(PixResult.EDTV_SUCCESS, trick.Pause());
            Assert.Equal(PixResult.EDTV_SUCCESS, trick.SetNextChapterPosition());
            // Reuses the out variables, so duration is overwritten here with the value reported
            // during chapter playback.
            trick.GetPlaytimeInfo(out playing, out position, out duration);
            Assert.Equal(chapters.IntervalList[1].StartPosition, position);
            Assert.Equal(PixResult.EDTV_SUCCESS, trick.SetPreviousChapterPosition());
            trick.GetPlaytimeInfo(out playing, out position, out duration);
            // Stepping back from the second chapter lands on the start of the first, at position
            // 0.
            Assert.Equal(0u, position);
            Assert.Equal(PixResult.EDTV_SUCCESS, trick.Stop());
            // the edited chapters are what the content opens with next time
            Assert.Equal(PixResult.EDTV_SUCCESS, chapters.Save());
            var reopened = new IntervalsListModel(contentId, false, out made);
            // EDTV_SUCCESS here, where the earlier opens gave RESULT_INFO_IGNORED_DATA, shows that
            // the saved chapters were loaded.
            Assert.Equal(PixResult.EDTV_SUCCESS, made);
            Assert.True(reopened.IntervalList[1].Chapter);
            Assert.Equal(PixResult.EDTV_SUCCESS, lm.DeleteFilePlayer(player.DeviceID, true));

            Assert.True(lm.CanInactivate(false));

            // RecordManageTool's "delete all": initializing the devices empties their recordings
            Assert.Equal(0, lm.InitializeAllDevice());
            Assert.Equal(PixResult.EDTV_SUCCESS, lm.IContent.GetRecordInfoList(null, null, out list));
            Assert.Empty(list);
        }
    }

    /// <summary>
    /// The rate the player handed to the SDK's play control
    /// </summary>
    static int PlayRateOf(FilePlayer player)
    {
        // Reads the player's private play-control field by reflection, because the rate handed to
        // the SDK is not exposed publicly.
        var control = (IContentPlayControl)typeof(FilePlayer).GetField("m_playControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(player);
        return control.PlayRate;
    }

    [Fact]
    public void RepeatingTimerReservationRecordsAtItsQualityAndWaitsForItsNextDay()
    {
        using (var session = Start())
        {
            var channels = Scan(session, BroadcastTypes.CS, AreaCode.None);
            RegisterPartition(session.Model);
            IReserve reserve = session.Model.IReserve;
            // Starts one second from now and lasts one second, so the first daily run completes
            // within a few seconds of the test.
            DateTime start = DateTime.Now.AddSeconds(1);
            uint id;
            Assert.Equal(PixResult.EDTV_SUCCESS, reserve.SetTimerReservation(AppReservationType.TimerRecord, channels[0].ChannelServiceId,
                start, TimeSpan.FromSeconds(1), AppRepeatType.EveryDay, RecordMode.AVC_L, false, "daily", false, 0, out id));
            ReservationInfoEx info;
            // Polls every 200 ms until StartTime moves away from the first start, giving up after
            // 10 seconds. If it never moves, the loop ends anyway and the assertion below fails.
            do
            {
                Thread.Sleep(200);
                Assert.Equal(PixResult.EDTV_SUCCESS, reserve.GetReservationInfo(id, out info));
            } while (info.StartTime == start && DateTime.Now < start.AddSeconds(10));
            // Once the run is over, an EveryDay reservation moves forward by exactly one day and
            // goes back to Waiting.
            Assert.Equal(start.AddDays(1), info.StartTime);
            Assert.Equal(ReservationState.Waiting, info.ReservationState);

            // the recording keeps the reservation's quality
            session.WaitFor(AppEvent.StopRecord);
            List<RecordInfo> recorded;
            Assert.Equal(PixResult.EDTV_SUCCESS, session.Model.IContent.GetRecordInfoList(null, null, out recorded));
            // The recording carries the reservation's AVC_L quality, whatever the global record
            // mode is.
            Assert.Equal(RecordMode.AVC_L, Assert.Single(recorded).RecordMode);
        }
    }

    [Fact]
    public void SettingWrittenThroughIAppSettingReadsBackAfterRestart()
    {
        using (var session = Start())
        {
            // Written in the first session and read back in a second one built over a new
            // LayerManager; the store is not cleared between them because both run inside this
            // test.
            session.Model.IAppSetting.SkipForwardSec = 45;
            session.Model.IAppSetting.RecordMode = RecordMode.AVC_M;
            session.Model.IAppSetting.IsShowRecommend = false;
            session.Model.IAppSetting.IsCheckedNtv4kService = true;
        }
        using (var session = Start())
        {
            // The literal is 45u because SkipForwardSec is unsigned and Assert.Equal compares the
            // types.
            Assert.Equal(45u, session.Model.IAppSetting.SkipForwardSec);
            Assert.Equal(RecordMode.AVC_M, session.Model.IAppSetting.RecordMode);
            Assert.False(session.Model.IAppSetting.IsShowRecommend);
            Assert.True(session.Model.IAppSetting.IsCheckedNtv4kService);
        }
    }

    [Fact]
    public void InactivateActivateAndDisposeBringTheSdkDownAndUp()
    {
        using (var session = Start())
        {
            var lm = session.Model;
            // Kept so the test can show that Activate builds a new thumbnail controller rather
            // than reusing the old one.
            IThumbnail thumbnail = lm.IThumbnail;
            Assert.Equal(PixResult.EDTV_SUCCESS, lm.Inactivate());
            Assert.False(lm.IsSdkInitialized);
            Assert.Null(lm.SdkRoot);
            Assert.Null(lm.IProgram);
            // The thumbnail controller goes with the editor SDK it was made over, and comes back new.
            Assert.Null(lm.IThumbnail);
            // A second Inactivate is refused with STATE_NOT_ACTIVATED instead of being ignored.
            Assert.Equal(AppResult.STATE_NOT_ACTIVATED, lm.Inactivate());

            Assert.Equal(PixResult.EDTV_SUCCESS, lm.Activate(new InitParameter()));
            // Activate, like Initialize, completes asynchronously, so the test waits again for
            // InitializeComplete.
            session.WaitFor(AppEvent.InitializeComplete);
            Assert.True(lm.IsSdkInitialized);
            Assert.NotNull(lm.IProgram);
            Assert.NotNull(lm.IThumbnail);
            Assert.NotSame(thumbnail, lm.IThumbnail);
            // Activating an SDK that is already up returns EDTV_ALREADY_INITIALIZED.
            Assert.Equal(PixResult.EDTV_ALREADY_INITIALIZED, lm.Activate(new InitParameter()));

            // When the using block ends, the session's Stop calls Dispose and then SdkDispose
            // again on this already disposed model.
            lm.Dispose();
            session.WaitFor(AppEvent.SdkDisposed);
            Assert.False(lm.IsSdkInitialized);
            Assert.Null(lm.SdkRoot);
        }
    }

    [Fact]
    public void SlaveModeStartsWithoutMasterOnlyControlsAndRefusesPlayers()
    {
        // Built directly rather than through Start, so a slave start is not held to the same
        // initialization checks.
        using (var session = new ModelSession(isSlave: true))
        {
            Assert.Equal(PixResult.EDTV_SUCCESS, session.InitializeResult);
            session.WaitFor(AppEvent.InitializeComplete);
            var lm = session.Model;
            Assert.True(lm.IsSlave);
            Assert.False(lm.IsSupportADTV());

            List<ReceiverMessage> messages;
            // Receiver messages are not available to a slave, which gets kProcSlaveNotSupport
            // instead.
            Assert.Equal(AppConst.kProcSlaveNotSupport, lm.IArib.GetMessageList(out messages));
            ViewRecPlayer player;
            // Player creation is refused with DeviceManager's code 5 and the out player stays
            // null.
            Assert.Equal(SlaveNotSupported, lm.CreateViewRecPlayer(Window, out player, false, false, false, false, false));
            Assert.Null(player);
        }
    }

    [Fact]
    public void DetachedTunerGivesNoPlayerAndNoRecording()
    {
        // The Detached attribute still lets the SDK come up; only the tuner is unusable.
        using (var session = Start(detached: true))
        {
            var lm = session.Model;
            Assert.True(lm.IsSdkTunerDetached);
            ViewRecPlayer player;
            Assert.Equal(DeviceDetached, lm.CreateViewRecPlayer(Window, out player, false, false, false, false, false));
            Assert.Null(player);
            // Channel scanning is refused with the same detached code as player creation.
            Assert.Equal(DeviceDetached, lm.IScan.StartChannelScan(BroadcastTypes.TR, AreaCode.Tokyo, true));
        }
    }

    [Fact]
    public void WithTheOnlyTunerRecordingNoSecondPlayerIsCreated()
    {
        // With a single tuner, a recording in progress occupies it completely.
        using (var session = Start(tuners: 1))
        {
            var lm = session.Model;
            var channels = Scan(session, BroadcastTypes.CS, AreaCode.None);
            RegisterPartition(lm);
            Assert.True(lm.CanCreatePlayer(PlayerType.ViewRec, false));
            ViewRecPlayer first;
            Assert.Equal(PixResult.EDTV_SUCCESS, lm.CreateViewRecPlayer(Window, out first, false, false, false, false, false));
            Assert.Equal(PixResult.EDTV_SUCCESS, first.IRecord.StartRecord(channels[0].ChannelServiceId, ServiceType.TV, false));

            ViewRecPlayer second;
            // The second player is refused with code 1 while the first one records.
            Assert.Equal(1, lm.CreateViewRecPlayer(Window, out second, false, false, false, false, false));
            Assert.Null(second);
            // Ends the recording so that the session stops with the tuner free.
            Assert.Equal(PixResult.EDTV_SUCCESS, first.IRecord.StopRecord());
        }
    }

    [Fact]
    public void PlayersAndRecordQualitiesFollowTheBroadcastsTheBoardReceives()
    {
        // Only TR is supported, which decides both the player resolutions and the record qualities
        // below.
        using (var session = Start(support: "TR"))
        {
            var lm = session.Model;
            Assert.True(lm.CanCreatePlayer(PlayerType.ViewRec, BroadcastResolution.S_ALL, false));
            // A board that receives only TR allows a player for S_ALL but not for S_HIGH, and
            // creating one with S_HIGH fails with code 1.
            Assert.False(lm.CanCreatePlayer(PlayerType.ViewRec, BroadcastResolution.S_HIGH, false));
            ViewRecPlayer player;
            Assert.Equal(1, lm.CreateViewRecPlayer(Window, out player, false, false, false, false, false, BroadcastResolution.S_HIGH));
            Assert.Null(player);

            // TR offers five qualities in this order, and broadcasts the board does not receive
            // offer none.
            Assert.Equal(new[] { RecordMode.DR, RecordMode.AVC_H, RecordMode.AVC_M, RecordMode.AVC_L, RecordMode.AVC_LL },
                lm.GetSupportRecordQualityList(BroadcastTypes.TR).ToArray());
            Assert.Empty(lm.GetSupportRecordQualityList(BroadcastTypes.BS));
            Assert.Empty(lm.GetSupportRecordQualityList(BroadcastTypes.ADTV));
        }
    }

    [Fact]
    public void OverlappingReservationsAreMarkedAsCompetingAndPastOnesAreRefused()
    {
        using (var session = Start())
        {
            var channels = Scan(session, BroadcastTypes.TR, AreaCode.Tokyo);
            IReserve reserve = session.Model.IReserve;
            ProgramInfo news = Tomorrow(session.Model, channels[0].ChannelServiceId, 19, 0);
            ProgramInfo science = Tomorrow(session.Model, channels[1].ChannelServiceId, 19, 30);
            // News (19:00–20:00, first channel), Science (19:30–20:30, second channel) and Drama
            // (20:00–20:30, first channel, entered as a timer) are all tomorrow, so Science
            // overlaps both of the others.
            ProgramInfo drama = Tomorrow(session.Model, channels[0].ChannelServiceId, 20, 0);

            uint newsId, scienceId, dramaId;
            Assert.Equal(PixResult.EDTV_SUCCESS, reserve.SetProgramReservation(AppReservationType.ProgramRecord, news, AppRepeatType.Once, RecordMode.DR, true, false, -1, 0, out newsId));
            Assert.Equal(PixResult.EDTV_SUCCESS, reserve.SetProgramReservation(AppReservationType.ProgramRecord, science, AppRepeatType.Once, RecordMode.DR, true, false, -1, 0, out scienceId));
            Assert.Equal(PixResult.EDTV_SUCCESS, reserve.SetTimerReservation(AppReservationType.TimerRecord, channels[0].ChannelServiceId,
                drama.StartTime, drama.Duration, AppRepeatType.Once, RecordMode.DR, false, "timer", false, 0, out dramaId));

            List<uint> competing;
            Assert.Equal(PixResult.EDTV_SUCCESS, reserve.GetDuplicatedReservation(scienceId, out competing));
            // Sorted because the order of the competing ids is not fixed; Science competes with
            // both News and Drama.
            Assert.Equal(new[] { newsId, dramaId }, competing.OrderBy(i => i).ToArray());
            Assert.Equal(PixResult.EDTV_SUCCESS, reserve.GetDuplicatedReservation(newsId, out competing));
            // News and Drama only touch at 20:00 on the same channel and are not counted as
            // competing, so News competes with Science alone.
            Assert.Equal(new[] { scienceId }, competing.ToArray());
            ReservationInfoEx info;
            reserve.GetReservationInfo(newsId, out info);
            Assert.True(info.IsDuplicatedReservation);

            List<ReservationInfoEx> onOne;
            // Filters on ServiceId (1024 for the first channel), not on ChannelServiceId.
            var byChannel = new System.Collections.ObjectModel.Collection<SearchItem> {
                new SearchItem { SearchLogic = SearchLogic.And, SearchKey = SearchKey.ServiceId, ConditionType = ConditionType.Equal, Value = channels[0].ServiceId } };
            var latestFirst = new System.Collections.ObjectModel.Collection<SortItem> { new SortItem { SearchKey = SearchKey.StartTime, OrderType = OrderType.Descending } };
            Assert.Equal(PixResult.EDTV_SUCCESS, reserve.GetReservationList(byChannel, latestFirst, out onOne));
            // Descending start time puts Drama (20:00) before News (19:00); Science is left out
            // because it is on the other channel.
            Assert.Equal(new[] { dramaId, newsId }, onOne.Select(r => r.ReservationId).ToArray());
            Assert.Equal(AppReservationType.TimerRecord, onOne[0].AppReservationType);

            Assert.Equal(PixResult.EDTV_SUCCESS, reserve.DeleteReservation(scienceId));
            reserve.GetReservationInfo(newsId, out info);
            // Deleting Science clears News's competing flag, so the flag is recalculated when a
            // reservation is removed.
            Assert.False(info.IsDuplicatedReservation);

            uint pastId;
            // Starts two hours ago and lasts one hour, so it ended an hour ago and is refused with
            // INVALID_ENDTIME.
            Assert.Equal(PixResult.E_PIXERROR_INVALID_ENDTIME, reserve.SetTimerReservation(AppReservationType.TimerRecord, channels[0].ChannelServiceId,
                DateTime.Now.AddHours(-2), TimeSpan.FromHours(1), AppRepeatType.Once, RecordMode.DR, false, "past", false, 0, out pastId));
        }
    }

    [Fact]
    public void AReservationSetInOneStartIsThereAfterANewStart()
    {
        // 22:00 tomorrow has no programme, so this is a plain timer reservation.
        DateTime start = DateTime.Today.AddDays(1).AddHours(22);
        uint id;
        // Not wrapped in using: Stop in the finally block keeps the data file and the reservation
        // file for the second session, whose Dispose deletes them later.
        var first = Start();
        try
        {
            var channels = Scan(first, BroadcastTypes.TR, AreaCode.Tokyo);
            Assert.Equal(PixResult.EDTV_SUCCESS, first.Model.IReserve.SetTimerReservation(AppReservationType.TimerRecord, channels[0].ChannelServiceId,
                start, TimeSpan.FromMinutes(30), AppRepeatType.Once, RecordMode.DR, false, "kept", false, 0, out id));
            first.WaitFor(AppEvent.ReservationAdd);
        }
        finally
        {
            first.Stop();
        }

        // The second session reuses the same path and its existing side files, and no scan is
        // needed to read the reservation back.
        using (var second = new ModelSession(dataFile: first.DataFile))
        {
            second.WaitFor(AppEvent.InitializeComplete);
            ReservationInfoEx info;
            Assert.Equal(PixResult.EDTV_SUCCESS, second.Model.IReserve.GetReservationInfo(id, out info));
            // The reservation reloaded from the side file keeps both its start time and its title.
            Assert.Equal(start, info.StartTime);
            Assert.Equal("kept", info.Title);
        }
    }

    [Fact]
    public void SignalLevelIsMeasuredOnAPhysicalChannel()
    {
        using (var session = Start())
        {
            ISignalLevel level = session.Model.ISignalLevel;
            // "M1" is the UniqueId of the data file's device.
            Assert.Equal(PixResult.EDTV_SUCCESS, level.Start("M1", BroadcastTypes.TR));
            Assert.True(level.IsStart());
            Assert.False(level.IsSelectChannel());
            // While a measurement is running, another Start is refused with ALREADY_PROCESSING.
            Assert.Equal(AppResult.ALREADY_PROCESSING, level.Start(BroadcastTypes.TR));

            // Physical channel 27 is Tokyo One, whose Signal in the data is 3100, the level read
            // back below.
            Assert.Equal(PixResult.EDTV_SUCCESS, level.SelectChannel(BroadcastTypes.TR, 27));
            Assert.True(level.IsSelectChannel());
            SignalParameter signal;
            Assert.Equal(PixResult.EDTV_SUCCESS, level.GetSignalParameter(out signal));
            Assert.Equal(3100u, signal.SignalLevel);

            Assert.Equal(PixResult.EDTV_SUCCESS, level.Stop());
            Assert.False(level.IsStart());
            // After Stop, asking for an unknown board returns kProcNotDetect.
            Assert.Equal(AppConst.kProcNotDetect, level.Start("no such board", BroadcastTypes.TR));
        }
    }

    [Fact]
    public void TheRemoteServiceTakesItsAccountOnlyAndASyncHandsOverItsReservationsOnceAcrossStarts()
    {
        // Appended through the template's extra slot. It defines the account and two reservations:
        // one by event (service 1024, event 2, Drama tomorrow at 20:00) and one by time (service
        // 1032, two days ahead at 21:00 for 45 minutes).
        const string service = @"
  <RemoteService UserName='viewer' Password='secret'>
    <Reservation BroadcastType='TR' ServiceId='1024' EventId='2' />
    <Reservation BroadcastType='TR' ServiceId='1032' Day='2' Start='21:00' Duration='45' Title='Late Science' />
  </RemoteService>";
        var session = new ModelSession(extra: service);
        try
        {
            session.WaitFor(AppEvent.InitializeComplete);
            var channels = Scan(session, BroadcastTypes.TR, AreaCode.Tokyo);
            // Starts with a wrong password, so the first setting sync fails authentication.
            var account = new ICommandParameter { Enable = true, UserName = "viewer", Password = "guess" };
            Assert.Equal(PixResult.EDTV_SUCCESS, session.Model.IAppSetting.SetICommandParameter(account));
            Assert.Equal(PixResult.EDTV_SUCCESS, session.Model.IRemoteReserve.StartSettingSync());
            // The error arrives as an event whose first argument is the error code.
            Assert.Equal(ICommandErrorCode.AuthenticateFailed, session.WaitFor(AppEvent.SettingSyncError).Args[0]);

            account.Password = "secret";
            Assert.Equal(PixResult.EDTV_SUCCESS, session.Model.IAppSetting.SetICommandParameter(account));
            Assert.Equal(PixResult.EDTV_SUCCESS, session.Model.IRemoteReserve.StartSettingSync());
            session.WaitFor(AppEvent.SettingSyncComplete);
            // Reservation sync is started only after a successful setting sync.
            Assert.Equal(PixResult.EDTV_SUCCESS, session.Model.IRemoteReserve.StartSync(false));

            // Both reservations arrive in one SyncReservationAdd event as ReservationInfo values,
            // in the order the service file lists them.
            var added = session.WaitFor(AppEvent.SyncReservationAdd).Args.Cast<ReservationInfo>().ToList();
            Assert.Equal(2, added.Count);
            Assert.Equal(RecordType.Event, added[0].RecordParameter.RecordType);
            // The event reservation is resolved to Drama's ProgramId, while the time reservation
            // below targets the channel's service id.
            Assert.Equal(Tomorrow(session.Model, channels[0].ChannelServiceId, 20, 0).ProgramId, added[0].RecordParameter.TargetId);
            Assert.Equal(RecordType.DateTime, added[1].RecordParameter.RecordType);
            Assert.Equal(channels[1].ChannelServiceId, added[1].RecordParameter.TargetId);
            Assert.Equal(DateTime.Today.AddDays(2).AddHours(21), added[1].StartTime);
            Assert.Equal(TimeSpan.FromMinutes(45), added[1].Duration);
            Assert.Equal("Late Science", added[1].Title);
            session.WaitFor(AppEvent.ReservationSyncComplete);
        }
        finally
        {
            // Stop rather than Dispose keeps the data file and its side files for the next
            // session.
            session.Stop();
        }

        // A new start over the same data file: the minute poll syncs without a login and hands over only the new one
        string more = service.Replace("</RemoteService>", "<Reservation BroadcastType='TR' ServiceId='1024' Day='3' Start='06:00' Duration='15' Title='Early' /></RemoteService>");
        // No account is set in this session, and the two reservations already handed over are not
        // repeated, so only "Early" arrives.
        using (var second = new ModelSession(extra: more, dataFile: session.DataFile))
        {
            second.WaitFor(AppEvent.InitializeComplete);
            Assert.Equal(PixResult.EDTV_SUCCESS, second.Model.IRemoteReserve.StartSync(false));
            Assert.Equal("Early", Assert.Single(second.WaitFor(AppEvent.SyncReservationAdd).Args.Cast<ReservationInfo>()).Title);
        }
    }
}
