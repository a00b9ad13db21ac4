/*
 * Exercises the SDK's interval list for recording edits, and its editor bridge against a simulated
 * receiver. SimulatedReceiver writes a one-channel data file and starts the SDK root with the
 * setting pointing at that file. It also queues every event the root raises and can run a channel
 * scan, and the bridge test builds on it to record, extract and detect. The interval-list tests
 * need no receiver: they check the minimum gap, the limit of 99 chapters, and how combining and
 * dividing change the chapter count. The bridge tests sit in the model tests' collection because
 * only one SDK root may exist in the process.
 */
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
    /// <summary>
    /// One device with two tuners and one TR channel in the Tokyo area, which Scan returns as the
    /// first service.
    /// </summary>
    const string Data = @"<Receiver>
  <Device UniqueId='B1' Tuners='2' SupportBroadcast='TR BS' />
  <Channel BroadcastType='TR' Area='Tokyo' PhysicalChannel='27' ServiceId='1024' ServiceType='TV' DigitalNumber='11' Signal='3100' Name='Tokyo One' />
</Receiver>";

    /// <summary>
    /// A unique temporary file for each receiver, deleted in Dispose.
    /// </summary>
    readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
    /// <summary>
    /// A thread-safe queue of every event the root raises, in the order raised; WaitFor takes
    /// events from it.
    /// </summary>
    public readonly BlockingCollection<DtvEventArgs> Events = new BlockingCollection<DtvEventArgs>();
    public readonly SdkRoot Root;

    public SimulatedReceiver()
    {
        File.WriteAllText(file, Data);
        // The setting only has to hold while Initialize runs. The finally block clears it even if
        // Initialize throws, so it does not leak into later tests.
        Environment.SetEnvironmentVariable("IXTEVIK_DTV_DATA", file);
        try
        {
            Root = SdkRoot.Initialize((sender, e) => Events.Add(e), false, new InitParameter());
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
        // Each TryTake waits up to five seconds, so the limit counts from the last event taken.
        // Events skipped on the way are removed from the queue for good.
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
        // Scans on device number 1 and deletes that device once the scan completes, before the
        // service list is read.
        Root.GetIDeviceControl().CreateChannelScanDevice(1, out scan);
        scan.StartChannelScan(types, area, true);
        WaitFor(DtvEvent.CHANNEL_SCAN_COMPLETE);
        Root.GetIDeviceControl().DeleteDevice(1);
        return Root.GetIProgramControl().GetServiceList(types);
    }

    public void Dispose()
    {
        // Disposes the root before deleting the file it was started on.
        Root.Dispose();
        File.Delete(file);
    }
}

public class DigitalTvIntervalListTests
{
    /// <summary>
    /// Copies one value out of each interval in enumeration order, so assertions can compare
    /// arrays; the bridge tests use it too.
    /// </summary>
    internal static T[] Each<T>(IntervalList list, Func<Interval, T> value)
    {
        var result = new System.Collections.Generic.List<T>();
        foreach (Interval interval in list)
        {
            result.Add(value(interval));
        }
        return result.ToArray();
    }

    [Fact]
    public void SegmentsKeepTheMinimumGapToTheirNeighboursAndTheEnd()
    {
        // The list holds an interval at 0 from the start, as the final positions show. The minimum
        // gap here is 2000, because 1999 is refused and 2000 accepted.
        var list = new IntervalList(10000);
        list.AddTail(new Interval(true, 4000, false));

        // Traced against the interval at 4000 and the end at 10000. 5999 is 1999 past 4000, and
        // 8001 leaves 1999 to the end. 3000 lies before the last interval and is out of range.
        // 1999 inserted after 0 is too close, and moving 4000 to 8500 leaves only 1500 to the end.
        // A list shorter than 2000 cannot be made at all.
        Assert.Throws<InvalidOperationException>(() => list.AddTail(new Interval(true, 5999, false)));
        Assert.Throws<InvalidOperationException>(() => list.AddTail(new Interval(true, 8001, false)));
        Assert.Throws<ArgumentOutOfRangeException>(() => list.AddTail(new Interval(true, 3000, false)));
        Assert.Throws<InvalidOperationException>(() => list.Insert(1, new Interval(true, 1999, false)));
        Assert.Throws<InvalidOperationException>(() => list.Move(1, 8500));
        Assert.Throws<ArgumentOutOfRangeException>(() => new IntervalList(1999));

        list.Insert(1, new Interval(true, 2000, false));
        // 8000 leaves exactly 2000 to the end, which is allowed, unlike 8001 above.
        list.Move(2, 8000);

        Assert.Equal(new uint[] { 0, 2000, 8000 }, DigitalTvIntervalListTests.Each(list, i => i.StartPosition));
    }

    [Fact]
    public void ChaptersStopAtNinetyNine()
    {
        // Intervals at 0 and at every multiple of MinInterval up to 99 fill the list to its end.
        // Every added interval but the last is a chapter, which gives 98 before interval 0 is made
        // one.
        var list = new IntervalList(100 * IntervalList.MinInterval);
        for (uint i = 1; i <= 99; i++)
        {
            list.AddTail(new Interval(true, i * IntervalList.MinInterval, i != 99));
        }
        Assert.Equal(98u, list.ChapterCount);
        list.EnableChapter(0, true);

        Assert.Equal(99u, list.ChapterCount);
        // At 99 chapters, turning on chapter 99 is refused, and so is a divide of interval 98.
        Assert.Throws<InvalidOperationException>(() => list.EnableChapter(99, true));
        Assert.Throws<InvalidOperationException>(() => list.Divide(98, 98 * IntervalList.MinInterval + 1));
        // Enabling a chapter that is already on adds nothing and is not refused.
        list.EnableChapter(0, true);
        Assert.Equal(99u, list.ChapterCount);
    }

    [Fact]
    public void CombineAndDivideKeepTheChapterCount()
    {
        // Four intervals: 0, 4000 (a chapter), 8000 (disabled, a chapter) and 12000.
        var list = new IntervalList(20000);
        list.AddTail(new Interval(true, 4000, true));
        list.AddTail(new Interval(false, 8000, true));
        list.AddTail(new Interval(true, 12000, false));

        // Afterwards only 0 and 4000 remain, as the divide below shows, and one chapter is
        // counted.
        list.Combine(1, -1);

        Assert.Equal(2u, list.Count);
        Assert.Equal(1u, list.ChapterCount);

        // The new interval at 10000 is an enabled chapter, which brings the count to two.
        list.Divide(1, 10000);

        Assert.Equal(new uint[] { 0, 4000, 10000 }, DigitalTvIntervalListTests.Each(list, i => i.StartPosition));
        Assert.True(list[2].Chapter && list[2].Enabled);
        Assert.Equal(2u, list.ChapterCount);
        // 19000 would leave only 1000 before the end at 20000, which is under the minimum gap.
        Assert.Throws<InvalidOperationException>(() => list.Divide(2, 19000));
    }
}

// One SdkRoot per process: these run in the collection of the model tests, which start one too.
[Collection(DbFolder.Collection)]
public class DigitalTvEditorBridgeTests
{
    /// <summary>
    /// Calls a converter of the bridge (internal, in the global namespace of the SDK assembly)
    /// with a native code given by its number
    /// </summary>
    static object Convert(string method, string nativeType, int code)
    {
        // NativeConverter and the native enum types are not public. Both are found by name in the
        // SDK assembly, and the method is invoked by reflection with the code boxed as that enum.
        var assembly = typeof(EditorRoot).Assembly;
        var native = Enum.ToObject(assembly.GetType(nativeType), code);
        return assembly.GetType("NativeConverter").GetMethod(method).Invoke(null, new[] { native });
    }

    [Fact]
    public void NativeCodesMapToTheManagedVocabulary()
    {
        Assert.Equal(ExtractErrorCode.BlockedContent, Convert("ToExtractErrorCode", "Ixtevik_DigitalTV_Type__ExtractErrorCode", 4));
        Assert.Equal(ExtractErrorCode.TunerDetached, Convert("ToExtractErrorCode", "Ixtevik_DigitalTV_Type__ExtractErrorCode", 6));
        Assert.Equal(ExtractErrorCode.StorageFull, Convert("ToExtractErrorCode", "Ixtevik_DigitalTV_Type__ExtractErrorCode", 99));
        Assert.Equal(ThumbnailCreateErrorCode.WithoutVideo, Convert("ToThumbnailCreateErrorCode", "Ixtevik_DigitalTV_Type__ThumbnailCreateErrorCode", 1));
        Assert.Equal(ThumbnailCreateErrorCode.StorageFull, Convert("ToThumbnailCreateErrorCode", "Ixtevik_DigitalTV_Type__ThumbnailCreateErrorCode", 99));
        Assert.Equal(ExtractState.NotExtracted, Convert("ToExtractState", "Ixtevik_DigitalTV_Type__ExtractState", 99));
        Assert.Equal(ExtractMode.EM_ALL, Convert("ToExtractMode", "Ixtevik_DigitalTV_Type__ExtractMode", 0));
    }

    [Fact]
    public void ExtractionOfARecordingFeedsDetectionAndFailsWithTheBridgeTexts()
    {
        var editorEvents = new BlockingCollection<EditorEventArgs>();
        using (var receiver = new SimulatedReceiver())
        using (var editor = EditorRoot.Initialize((s, e) => editorEvents.Add(e)))
        {
            // While the first editor root is alive, a second Initialize is refused with exactly
            // this text.
            var ex = Assert.Throws<InvalidOperationException>(() => EditorRoot.Initialize((s, e) => { }));
            Assert.Equal("Only one object can be instantiated.", ex.Message);
            var channel = receiver.Scan(BroadcastTypes.TR, AreaCode.Tokyo)[0];
            var config = receiver.Root.GetIConfig();
            // The first partition the config finds is registered before anything is recorded.
            config.RegisterPartition(config.SearchPartition()[0].Path[0]);
            IOutputControl output; IChannelControl tuner; IRecordControl record; ICasControl cas;
            // Device number 2, distinct from the scan's 1, gives the preview, tuner, record and
            // CAS controls.
            receiver.Root.GetIDeviceControl().CreatePreviewRecordDevice(2, new OutputParameter(new IntPtr(1)), out output, out tuner, out record, out cas);
            // This recording is stopped at once, so it is short. The second one runs for 4100 ms,
            // and after extraction it yields interval lists.
            uint contentId = record.StartRecord(channel.ChannelServiceId, ServiceType.TV, false);
            record.StopRecord();
            uint longId = record.StartRecord(channel.ChannelServiceId, ServiceType.TV, false);
            System.Threading.Thread.Sleep(4100);
            record.StopRecord();
            var extract = editor.GetIExtractControl();
            var detect = editor.GetIDetectControl();

            // Detection before any extraction fails with this bridge text.
            ex = Assert.Throws<InvalidOperationException>(() => detect.DetectCmInterval(contentId));
            Assert.Equal("Not found feature value.", ex.Message);
            // An ID one past the long recording names no recording, and the call fails with this
            // text.
            ex = Assert.Throws<InvalidOperationException>(() => extract.StartExtract(longId + 1, ExtractMode.EM_ALL));
            Assert.Equal("Main stream deleted.", ex.Message);

            extract.StartExtract(contentId, ExtractMode.EM_ALL);
            // A second start while the first extraction is running is refused.
            ex = Assert.Throws<InvalidOperationException>(() => extract.StartExtract(contentId, ExtractMode.EM_ALL));
            Assert.Equal("Already extracting.", ex.Message);
            EditorEventArgs done;
            // Skips other editor events until extraction completes; each wait fails the test after
            // five seconds without an event.
            do
            {
                Assert.True(editorEvents.TryTake(out done, 5000));
            } while (done.EditorEvent != EditorEvent.EXTRACT_COMPLETE);

            Assert.Equal(ExtractState.Extracted, extract.GetExtractState(contentId));
            // The recording is shorter than the minimum interval, so its intervals do not make a list.
            ex = Assert.Throws<InvalidOperationException>(() => detect.DetectCmInterval(contentId));
            Assert.Equal("Error occurred while internal method.", ex.Message);

            extract.StartExtract(longId, ExtractMode.EM_ALL);
            do
            {
                Assert.True(editorEvents.TryTake(out done, 5000));
            } while (done.EditorEvent != EditorEvent.EXTRACT_COMPLETE);
            // The CM list of the long recording is one enabled interval, and the digest list has
            // two intervals, the first enabled and the second not.
            var digest = detect.DetectDigestInterval(longId, 0, 1000);
            Assert.Equal(new[] { true }, DigitalTvIntervalListTests.Each(detect.DetectCmInterval(longId), i => i.Enabled));
            Assert.Equal(2u, digest.Count);
            Assert.Equal(new[] { true, false }, DigitalTvIntervalListTests.Each(digest, i => i.Enabled));
        }
    }
}
