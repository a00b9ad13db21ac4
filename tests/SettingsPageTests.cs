/*
 * Exercises the settings page view models, each obtained through GetInstance, against a freshly
 * initialized ModelSession. A page loads its values from the model's IAppSetting on
 * ActiveWorkspace or ReadDB. Changes stay on the page with IsSettingChanged set until WriteDB
 * stores them, and RestoreDB brings back the stored value. Scan runs a scan page to its StopScan
 * event, optionally acting while the scan runs. The messages test stops one session and starts a
 * second over the same data file.
 */
using System;
using System.Linq;
using System.Threading;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.DTV_X.ViewModel;
using Xunit;

/// <summary>
/// The settings pages (002) over the model and the simulated receiver; only the pages that load without WPF.
/// </summary>
[Collection(DbFolder.Collection)]
public class SettingsPageTests
{
    public SettingsPageTests(DbFolder folder)
    {
        // The shared store folder is emptied before each test so stored settings do not carry
        // over.
        folder.Clear();
    }

    /// <summary>
    /// The caller owns the returned session and must dispose it; it is handed back only after
    /// initialization succeeded and InitializeComplete arrived.
    /// </summary>
    static ModelSession Start()
    {
        var session = new ModelSession();
        Assert.Equal(PixResult.EDTV_SUCCESS, session.InitializeResult);
        session.WaitFor(AppEvent.InitializeComplete);
        return session;
    }

    /// <summary>
    /// Starts the scan page's scan of the given type and waits for its StopScan
    /// </summary>
    static void Scan(ScanPreferViewModel scan, BroadcastTypes type, Action whileScanning = null)
    {
        // A ManualResetEventSlim stays set, so a StopScan raised before Wait begins is still seen.
        var stopped = new ManualResetEventSlim();
        EventHandler onStop = (sender, e) => stopped.Set();
        // The handler is attached before the scan starts, so a quick stop cannot be missed;
        // finally detaches it even when an assertion throws.
        scan.StopScan += onStop;
        try
        {
            scan.ScanBroadcastType = type;
            Assert.Equal(PixResult.EDTV_SUCCESS, scan.StartChannelScan());
            if (whileScanning != null)
            {
                // The action runs right after the start, while the scan is still expected to be
                // running.
                whileScanning();
            }
            // The stop must arrive within 10 seconds.
            Assert.True(stopped.Wait(10000));
        }
        finally
        {
            scan.StopScan -= onStop;
        }
        Assert.False(scan.IsScanning);
    }

    [Fact]
    public void APageKeepsItsChangeUntilWrittenAndCancelRestoresIt()
    {
        using (var session = Start())
        {
            var page = DigestPlayPreferViewModel.GetInstance();
            // The model is set before activation, so the page must show the stored Long.
            session.Model.IAppSetting.DigestPlaySetting = DigestPlaySetting.Long;
            page.ActiveWorkspace(null);
            Assert.Equal(DigestPlaySetting.Long, page.DigestPlaySetting);

            page.DigestPlaySetting = DigestPlaySetting.Shortish;
            Assert.True(page.IsSettingChanged);
            // The page's change does not reach the store until WriteDB, which returns 0 on success
            // and clears IsSettingChanged.
            Assert.Equal(DigestPlaySetting.Long, session.Model.IAppSetting.DigestPlaySetting);
            Assert.Equal(0, page.WriteDB());
            Assert.Equal(DigestPlaySetting.Shortish, session.Model.IAppSetting.DigestPlaySetting);
            Assert.False(page.IsSettingChanged);

            page.DigestPlaySetting = DigestPlaySetting.Short;
            // RestoreDB puts the page back to the stored Shortish and leaves the store untouched.
            page.RestoreDB();
            Assert.Equal(DigestPlaySetting.Shortish, page.DigestPlaySetting);
            Assert.Equal(DigestPlaySetting.Shortish, session.Model.IAppSetting.DigestPlaySetting);
        }
    }

    [Fact]
    public void AScanOfEveryTypeInTheTunerPagesAreaRegistersItsChannels()
    {
        using (var session = Start())
        {
            var tuner = TunerPreferViewModel.GetInstance();
            tuner.ActiveWorkspace(null);
            // The area is written through the tuner page; the scan that follows registers the
            // channels of that area.
            tuner.AreaCode = AreaCode.Tokyo;
            Assert.Equal(0, tuner.WriteDB());

            var scan = ScanPreferViewModel.GetInstance();
            // BroadcastTypes.None starts the scan of every type, and the expected names include
            // both the CS service and the Tokyo services.
            Scan(scan, BroadcastTypes.None);
            Assert.Equal(ScanPreferViewModel.AllScanState.NotScanning, scan.GetAllScanState());
            Assert.Equal(new[] { "CS All Day", "Tokyo One", "Tokyo Two" },
                scan.ChannelScanInfoList.Select(c => c.ServiceName).OrderBy(n => n).ToArray());
        }
    }

    [Fact]
    public void AnAbortedScanEndsAndAbortsTheReceiversScan()
    {
        using (var session = Start())
        {
            // Here the area is set on the model directly, without the tuner page.
            session.Model.IAppSetting.AreaCode = AreaCode.Tokyo;
            var scan = ScanPreferViewModel.GetInstance();
            Scan(scan, BroadcastTypes.TR, () =>
            {
                Assert.True(scan.IsScanning);
                // A second start while scanning is refused with ALREADY_PROCESSING; the abort
                // raises StopScan, which ends Scan's wait.
                Assert.Equal(AppResult.ALREADY_PROCESSING, scan.StartChannelScan());
                scan.AbortChannelScan();
            });
            // Aborting the page's scan also aborts the model's scan, shown by ChannelScanAbort.
            session.WaitFor(AppEvent.ChannelScanAbort);
        }
    }

    [Fact]
    public void TheWizardRegistersARecordingDriveWhenNoneWasChosen()
    {
        using (var session = Start())
        {
            var page = PartitionPreferViewModel.GetInstance();
            page.ActiveWorkspace(null);
            Assert.NotEmpty(page.PartitionList);
            // No drive is selected at first, which is the case the wizard's automatic registration
            // covers.
            Assert.DoesNotContain(page.PartitionList, p => p.IsSelected);

            // The first listed partition is chosen, and WriteDB stores it as the only partition.
            page.FirstPreferAutoRegisterPartitionIfNeed();
            Assert.Equal(0, page.WriteDB());
            string path = page.PartitionList.First().Path;
            Assert.Equal(path, session.Model.IAppSetting.PartitionList.Single().Path);

            int count = page.PartitionList.Count;
            // Reloading from the store neither adds nor drops entries and marks the stored path as
            // selected.
            page.ReadDB();
            Assert.Equal(count, page.PartitionList.Count);
            Assert.Equal(path, page.PartitionList.Single(p => p.IsSelected).Path);
        }
    }

    [Fact]
    public void TheMessagesPageListsTheReceiversMessagesAndOneMarkedReadStaysRead()
    {
        // The first start over an empty store deletes the receiver's messages; the messages are
        // kept from the second start on
        var first = Start();
        // Stop ends the first session while its data file is handed to the second, which adds the
        // two mails through extra.
        first.Stop();
        using (var session = new ModelSession(extra: "<Mail Text='First' /><Mail Text='Second' />", dataFile: first.DataFile))
        {
            session.WaitFor(AppEvent.InitializeComplete);
            var page = TeleMsgPreferViewModel.GetInstance();
            // ReadDB returns 0, and the messages come in the order of the data file, none read
            // yet.
            Assert.Equal(0, page.ReadDB());
            Assert.Equal(new[] { "First", "Second" }, page.ReceiverMessageList.Select(m => m.Message).ToArray());
            Assert.DoesNotContain(page.ReceiverMessageList, m => m.HasRead);

            // Marking the second message by its id and reloading flags only that one as read.
            page.ReadMessage = page.ReceiverMessageList[1].MessageId;
            page.ReadDB();
            Assert.Equal(new[] { false, true }, page.ReceiverMessageList.Select(m => m.HasRead).ToArray());
        }
    }

    [Fact]
    public void TheSolidModePageTurnsAStoredFlatModeIntoHalf()
    {
        using (var session = Start())
        {
            // A stored FlatMode is replaced by HalfMode on activation, in both the page and the
            // store, leaving no pending change.
            session.Model.IAppSetting.AppSolidMode = AppSolidMode.FlatMode;
            var page = SolidModePreferViewModel.GetInstance();
            page.ActiveWorkspace(null);
            Assert.Equal(AppSolidMode.HalfMode, page.AppSolidMode);
            Assert.Equal(AppSolidMode.HalfMode, session.Model.IAppSetting.AppSolidMode);
            Assert.False(page.IsSettingChanged);
        }
    }
}
