/*
 * Checks view model classes that load without WPF, over a ModelSession on the simulated receiver.
 * One test follows a reservation from the model's NotifyAppEvent through EventDispatcher to its
 * ReservationAdd event and then into a ContentMetadata. WithRecording puts one recording named
 * "rec" on a temporary partition, loads it into a ContentMetadata through UpdateContentMetadata
 * and hands the session and the metadata to a check. The other tests read the recording back to
 * see which marks are kept and ask why it can or cannot be written or edited.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.DTV_X.ViewModel;
using Xunit;

/// <summary>
/// The view models' own classes (002) over the model and the simulated receiver; only what loads without WPF.
/// </summary>
[Collection(DbFolder.Collection)]
public class ViewModelTests
{
    public ViewModelTests(DbFolder folder)
    {
        // The shared store folder is emptied before each test.
        folder.Clear();
    }

    static ModelSession Start(string extra = "")
    {
        var session = new ModelSession(extra: extra);
        Assert.Equal(PixResult.EDTV_SUCCESS, session.InitializeResult);
        session.WaitFor(AppEvent.InitializeComplete);
        return session;
    }

    [Fact]
    public void AReservationReachesTheViewModelsThroughTheDispatcherAsAProgrammeReservationEndingWithItsProgramme()
    {
        // A BlockingCollection lets the test wait for the event, whichever thread raises it.
        var added = new BlockingCollection<ReadOnlyCollection<object>>();
        EventDispatcherHandler onAdd = (sender, args) => added.Add(args);
        // The generic ModelEventHandler is hooked to the model, so the dispatcher receives the
        // model's app events.
        EventHandler<AppEventArgs> dispatch = EventDispatcher.ModelEventHandler<AppEventArgs>;
        // ReservationAdd is a static event, so both handlers are removed in finally; otherwise
        // they would stay attached after the test.
        EventDispatcher.ReservationAdd += onAdd;
        using (var session = Start())
        {
            session.Model.NotifyAppEvent += dispatch;
            try
            {
                Assert.Equal(PixResult.EDTV_SUCCESS, session.Model.IScan.StartChannelScan(BroadcastTypes.TR, AreaCode.Tokyo, true));
                session.WaitFor(AppEvent.ChannelScanComplete);
                List<ChannelInfo> channels;
                Assert.Equal(PixResult.EDTV_SUCCESS, session.Model.IProgram.GetServiceList(BroadcastTypes.TR, out channels));
                ProgramInfo news;
                // The programme on the first channel at 19:00 tomorrow is looked up by time.
                Assert.Equal(PixResult.EDTV_SUCCESS, session.Model.IProgram.GetProgramInfoIncludingTime(
                    DateTime.Today.AddDays(1).AddHours(19), channels[0].ChannelServiceId, out news));

                uint id;
                Assert.Equal(PixResult.EDTV_SUCCESS, session.Model.IReserve.SetProgramReservation(AppReservationType.ProgramRecord, news,
                    AppRepeatType.Once, RecordMode.AVC_H, true, false, -1, 0, out id));
                ReadOnlyCollection<object> args;
                // Waits up to 10 seconds for the dispatched ReservationAdd.
                Assert.True(added.TryTake(out args, 10000));

                ReservationInfoEx info;
                Assert.Equal(PixResult.EDTV_SUCCESS, session.Model.IReserve.GetReservationInfo(id, out info));
                // Metadata built from the reservation info marks a programme reservation, keeps
                // the ProgramId and ends at start plus duration.
                var entry = new ContentMetadata(info);
                Assert.True(entry.IsProgramReservation);
                Assert.Equal(news.ProgramId, entry.ProgramId);
                Assert.Equal(news.StartTime + news.Duration, entry.ReserveEndTime);
                Assert.Equal(AppReservationType.ProgramRecord, entry.AppReservationType);
            }
            finally
            {
                session.Model.NotifyAppEvent -= dispatch;
                EventDispatcher.ReservationAdd -= onAdd;
            }
        }
    }

    /// <summary>
    /// Runs the check over one recording ("rec") on a partition of its own
    /// </summary>
    static void WithRecording(Action<ModelSession, ContentMetadata> check)
    {
        string drive = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(drive);
        try
        {
            using (var session = Start("<Partition Path='" + drive + "'><Content Title='rec' /></Partition>"))
            {
                List<RecordInfo> records;
                // Assert.Single makes sure exactly one recording is listed before it is loaded.
                Assert.Equal(PixResult.EDTV_SUCCESS, session.Model.IContent.GetRecordInfoList(null, null, out records));
                var content = new ContentMetadata();
                content.UpdateContentMetadata(Assert.Single(records));
                check(session, content);
            }
        }
        finally
        {
            Directory.Delete(drive, true);
        }
    }

    [Fact]
    public void WatchedAndEditedMarksOfARecordingAreKeptForIt()
    {
        WithRecording((session, content) =>
        {
            Assert.False(content.IsFileWatched);
            Assert.Equal(EditorialState.NotEdited, content.EditorialState);

            // The marks are set on the metadata and then read back through a fresh record list;
            // watched, edited state, resume position 90000 and played-after-update all persist.
            Assert.Equal(PixResult.EDTV_SUCCESS, content.SetFileWatchedFlag(true));
            Assert.Equal(PixResult.EDTV_SUCCESS, content.SetEditorialState(EditorialState.Edited));
            content.ResumePosition = 90000;
            content.IsPlayedAfterUpdate = true;

            List<RecordInfo> records;
            Assert.Equal(PixResult.EDTV_SUCCESS, session.Model.IContent.GetRecordInfoList(null, null, out records));
            var reread = new ContentMetadata();
            reread.UpdateContentMetadata(Assert.Single(records));
            Assert.True(reread.IsFileWatched);
            Assert.Equal(EditorialState.Edited, reread.EditorialState);
            Assert.Equal("rec", reread.RecordTitle);
            Assert.Equal(90000u, reread.ResumePosition);
            Assert.True(reread.IsPlayedAfterUpdate);
        });
    }

    [Fact]
    public void ARecordingIsWritableAndEditableUnlessItsStateSaysWhyNot()
    {
        WithRecording((session, content) =>
        {
            List<NotWritableInfo> notWritable;
            List<NotEditableInfo> notEditable;
            Assert.True(content.IsPartitionConnected);
            // On a connected partition, and neither playing nor writing, the recording is writable
            // with no reasons listed.
            Assert.True(content.IsWritable(out notWritable, true, false));
            Assert.Empty(notWritable);
            Assert.True(content.IsEditable(out notEditable, true));

            content.IsPlaying = true;
            content.IsWriting = true;
            // With the arguments true, false the Playing and Writing flags give two temporary
            // reasons in that order.
            Assert.False(content.IsWritable(out notWritable, true, false));
            Assert.Equal(new[] { NotWritableReason.Playing, NotWritableReason.Writing }, notWritable.ConvertAll(i => i.reason).ToArray());
            Assert.All(notWritable, i => Assert.Equal(NotWritableStatus.Temporary, i.status));
            // With the arguments false, true only Writing is reported.
            Assert.False(content.IsWritable(out notWritable, false, true));
            Assert.Equal(NotWritableReason.Writing, Assert.Single(notWritable).reason);
            // Editing with false reports only Playing.
            Assert.False(content.IsEditable(out notEditable, false));
            Assert.Equal(NotEditableReason.Playing, Assert.Single(notEditable).reason);

            // A blank metadata, not stored in the database, gets NotStoredInDB among its reasons,
            // as a permanent one.
            Assert.False(new ContentMetadata().IsWritable(out notWritable, true, false));
            Assert.Equal(NotWritableStatus.Permanent, Assert.Single(notWritable, i => i.reason == NotWritableReason.NotStoredInDB).status);
        });
    }
}
