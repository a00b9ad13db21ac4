/*
 * Runs the record manage tool's backup, restore, verify, delete-all, content move and
 * bad-group-table reset against a store and a simulated receiver that the tests build. Each test
 * starts with a cleared store and an empty backup folder beside the store's root. Dispose disposes
 * the LayerManager singleton, clears the receiver data variable and deletes that folder. StartTool
 * resets the singleton by reflection and points the simulator at a receiver XML file before
 * initializing, so a test that needs devices or partitions must call it before touching the model.
 * Backup writes tar archives named by time, and the restore and verify calls look for them in that
 * folder.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.Tar;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.DB;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Model.Utility;
using RecordManageTool;
using Xunit;
using Record = Ixtevik.DTV_X.DB.Record;

/// <summary>
/// RecordManageTool's jobs over a settings store the tests make (DbFolder), the backup folder
/// beside it (emptied before and removed after each test) and the simulated receiver.
/// </summary>
[Collection(DbFolder.Collection)]
public class RecordManageToolTests : IDisposable
{
    /// <summary>
    /// Shared store fixture of the collection. Backup archives every file under its Root.
    /// </summary>
    readonly DbFolder folder;
    /// <summary>
    /// Sits in Root's parent under DBManager.BACKUP_DIRECTORY_NAME, which is where the restore and
    /// verify tools find the archives that Backup writes.
    /// </summary>
    readonly string backupFolder;

    public RecordManageToolTests(DbFolder folder)
    {
        this.folder = folder;
        // The fixture is shared by every test in the collection, so it is cleared first and no
        // earlier test's settings or recordings remain.
        folder.Clear();
        backupFolder = Path.Combine(Path.GetDirectoryName(folder.Root), DBManager.BACKUP_DIRECTORY_NAME);
        // Deleting and recreating the folder gives each test an empty one, so an archive from an
        // earlier test can never be picked as the newest backup.
        if (Directory.Exists(backupFolder))
        {
            Directory.Delete(backupFolder, true);
        }
        Directory.CreateDirectory(backupFolder);
    }

    public void Dispose()
    {
        // Disposes whatever model StartTool created, so the next StartTool builds a new one
        // instead of reusing this test's.
        LayerManager.GetInstance().Dispose();
        // Cleared so that later tests do not read this test's receiver file.
        Environment.SetEnvironmentVariable("IXTEVIK_DTV_DATA", null);
        // Recursive, because the move tests create partition folders D and E inside it.
        Directory.Delete(backupFolder, true);
    }

    /// <summary>
    /// Starts the SDK over the receiver the data file describes (devices and partitions in the
    /// backup folder) as the tool does: Program lets a bad group table through, the form's Load
    /// starts the SDK through ContentMoveTool.
    /// </summary>
    LayerManager StartTool(string receiver)
    {
        // Kept in the backup folder so that Dispose removes it. Backup only archives the store's
        // root, so this file is never packed into an archive.
        string data = Path.Combine(backupFolder, "receiver.xml");
        File.WriteAllText(data, "<Receiver>" + receiver + "</Receiver>");
        Environment.SetEnvironmentVariable("IXTEVIK_DTV_DATA", data);
        // Nulls the private static m_layerManager so that GetInstance builds a new model that
        // reads the receiver file just written, rather than returning the model from an earlier
        // test.
        typeof(LayerManager).GetField("m_layerManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        DbFolder.NewInstance();

        // Set on the fresh instance before Initialize runs, which must return 0 even for a
        // receiver whose device has a full bad group table.
        LayerManager.GetInstance().DoBadGroupTableNumCheck = false;
        Assert.Equal(0, new ContentMoveTool().Initialize());
        return LayerManager.GetInstance();
    }

    /// <summary>
    /// Invokes a private instance method of the form by name and returns its result, or null for a
    /// void method. An exception thrown inside arrives wrapped in TargetInvocationException.
    /// </summary>
    static object Call(FormRecordManage form, string method, params object[] args)
    {
        return typeof(FormRecordManage).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
    }

    /// <summary>
    /// Stores a marker string in the DBBackupTime record of model setting row 0. The restore tests
    /// use it as a tag showing which archive a restore put back.
    /// </summary>
    static void SetBackupTime(string value)
    {
        Assert.Equal(0, DBManager.GetInstance().SetValue(DBInfo.ModelSettingInfo, 0, Record.DBBackupTime, new object[] { value }));
    }

    /// <summary>
    /// Reads back the DBBackupTime marker. The array needs one slot, which GetValue fills and which
    /// is cast to string as SetBackupTime stored it.
    /// </summary>
    static string GetBackupTime()
    {
        object[] values = new object[1];
        Assert.Equal(0, DbFolder.NewInstance().GetValue(DBInfo.ModelSettingInfo, 0, Record.DBBackupTime, ref values));
        return (string)values[0];
    }

    /// <summary>
    /// Archives the store's files as the backup of the given time and returns the archive's path.
    /// </summary>
    string Backup(DateTime time)
    {
        // The name is the application backup prefix, then the time as fourteen digits from year to
        // second, then the backup extension. The restore tests expect this time back as
        // latestTime, so it must be read from the name.
        string path = Path.Combine(backupFolder, DBManager.APPLICATION_BACKUP_FILENAME + time.ToString("yyyyMMddHHmmss") + DBManager.BACKUP_FILE_EXT);
        using (var tar = new TarOutputStream(File.Create(path), Encoding.UTF8))
        {
            // Every file under the root, including subfolders, goes into the archive.
            foreach (string file in Directory.GetFiles(folder.Root, "*", SearchOption.AllDirectories))
            {
                byte[] data = File.ReadAllBytes(file);
                // Substring drops the root and its separator, and backslashes become slashes, so
                // each entry holds a forward-slash path relative to the root.
                var entry = TarEntry.CreateTarEntry(file.Substring(folder.Root.Length + 1).Replace('\\', '/'));
                // The size must be set before PutNextEntry, because that call writes the header
                // that carries it, and it must equal the bytes written next.
                entry.Size = data.Length;
                tar.PutNextEntry(entry);
                tar.Write(data, 0, data.Length);
                // Closes the entry and pads its data to the tar's 512-byte block boundary before
                // the next header.
                tar.CloseEntry();
            }
        }
        return path;
    }

    /// <summary>
    /// Overwrites the first 100 bytes with zeros. OpenWrite keeps the file's length and starts at
    /// offset 0, so only the first entry's header is spoiled, which makes the archive unreadable to
    /// the restore.
    /// </summary>
    static void Damage(string archive)
    {
        using (var stream = File.OpenWrite(archive))
        {
            stream.Write(new byte[512], 0, 100);
        }
    }

    [Fact]
    public void RestoreExtractsTheNewestGoodBackupAndFallsBackWhenItIsDamaged()
    {
        // Two backup times, the second one later, so the restore has to choose by time.
        var older = new DateTime(2026, 1, 2, 3, 4, 5);
        var newer = new DateTime(2026, 2, 3, 4, 5, 6);
        // Each archive carries its own marker and the live store is left with a third, so the
        // marker read after a restore names the archive it came from.
        SetBackupTime("older");
        string olderArchive = Backup(older);
        SetBackupTime("newer");
        string newerArchive = Backup(newer);
        SetBackupTime("lost");

        DateTime latestTime;
        // Restoring the newest good archive returns 0 and reports that archive's time.
        Assert.Equal(0, new RestoreTool().ExtractTarArchive(out latestTime));
        Assert.Equal(newer, latestTime);
        Assert.Equal("newer", GetBackupTime());

        Damage(newerArchive);
        // With the newest archive damaged, the restore falls back to the older one. It returns 1
        // instead of 0 but still restores the store.
        Assert.Equal(1, new RestoreTool().ExtractTarArchive(out latestTime));
        Assert.Equal(older, latestTime);
        Assert.Equal("older", GetBackupTime());

        // No readable backup gives ER002, no backup at all ER001.
        Damage(olderArchive);
        Assert.Equal(8198, new RestoreTool().ExtractTarArchive(out latestTime));
        // ClearBackup removes both archives, so the next restore finds no backup at all.
        new BackupTool().ClearBackup();
        Assert.Empty(Directory.GetFiles(backupFolder));
        Assert.Equal(8196, new RestoreTool().ExtractTarArchive(out latestTime));
    }

    [Fact]
    public void ARestoreOutlastsTheToolsExit()
    {
        // The model is running while the restore happens, as it is behind the tool's Restore
        // button.
        LayerManager model = StartTool("<Device UniqueId='A' />");
        SetBackupTime("backup");
        // DateTime.Now gives the only archive in the emptied folder.
        Backup(DateTime.Now);
        SetBackupTime("lost");

        // The Restore button: the store is restored, then the form's closing disposes the model.
        DateTime latestTime;
        Assert.Equal(0, new RestoreTool().ExtractTarArchive(out latestTime));
        // The reads that follow check that the restored marker survives the model being disposed
        // after the restore.
        model.Dispose();
        Assert.Equal("backup", GetBackupTime());
        object[] values = new object[1];
        // After the dispose the model settings can still be read, and IsMasterModeOperation is
        // true.
        Assert.Equal(0, DBManager.GetInstance().GetValue(DBInfo.ModelSettingInfo, 0, Record.IsMasterModeOperation, ref values));
        Assert.True((bool)values[0]);
    }

    [Fact]
    public void TheStoresBackupTimeIsVerifiedAgainstTheNewestBackup()
    {
        // With no archive yet, verification passes.
        Assert.True(new BackupTool().VerifyDBBackupTime());
        // The store's marker equals the newest archive's fourteen-digit time. The second archive
        // is written later but carries an earlier time, so it does not count as newest and
        // verification still passes.
        Backup(new DateTime(2026, 1, 2, 3, 4, 5));
        SetBackupTime("20260102030405");
        Backup(new DateTime(2026, 1, 1, 0, 0, 0));
        Assert.True(new BackupTool().VerifyDBBackupTime());

        SetBackupTime("20260101000000");
        // A marker naming the older archive's time fails, since only the newest archive counts.
        Assert.False(new BackupTool().VerifyDBBackupTime());
    }

    [Fact]
    public void DeviceCountIsTheExitCodeOfTheToolStartedAsTheMainProgramStartsIt()
    {
        string data = Path.Combine(backupFolder, "receiver.xml");
        // The commented-out device must not be counted, and the Tuners attribute does not add
        // devices, so the expected count is 2.
        File.WriteAllText(data, "<Receiver><Device UniqueId=\"A\" /><!-- <Device UniqueId=\"C\" /> --><Device UniqueId=\"B\" Tuners=\"2\" /></Receiver>");
        Environment.SetEnvironmentVariable("IXTEVIK_DTV_DATA", data);
        try
        {
            int count;
            // Runs the executable as its own process with the /DeviceCount switch and takes its
            // exit code in count.
            Assert.True(ProcessUtility.Run("RecordManageTool.exe", "/DeviceCount", out count));
            Assert.Equal(2, count);
        }
        finally
        {
            // Cleared in finally so that a failing assertion does not leave the receiver path set
            // for the next test.
            Environment.SetEnvironmentVariable("IXTEVIK_DTV_DATA", null);
        }
    }

    /// <summary>
    /// Matches the signature of the form's private DeleteAllContents so that a typed delegate can
    /// bind to it. The bool pointer lets the method write keepAlive back into the caller's local
    /// variable.
    /// </summary>
    unsafe delegate bool DeleteAllContents(int startProgress, int endProgress, bool* keepAlive);

    [Fact]
    public unsafe void DeleteAllClearsTheRecordingsDBAndTheBackup()
    {
        StartTool("<Device UniqueId='46313930000000000000000000000001' />");
        // Marks record row 3 as watched, so the recordings store holds written data before the
        // delete.
        Assert.Equal(0, DBManager.GetInstance().SetValue(DBInfo.RecordInfo, 3, Record.IsWatched, new object[] { true }));
        // An archive exists as well, so the test can check that delete-all removes it.
        Backup(DateTime.Now);

        bool keepAlive = false;
        using (var form = new FormRecordManage())
        {
            // A typed delegate lets the pointer argument be passed directly, which Call's object
            // array could not carry.
            var deleteAll = (DeleteAllContents)Delegate.CreateDelegate(typeof(DeleteAllContents), form, "DeleteAllContents");
            // Asks for progress across 0 to 100. The method returns true when the whole delete
            // succeeds.
            Assert.True(deleteAll(0, 100, &keepAlive));
        }
        Assert.False(keepAlive);
        // Both the recordings' store folder and the tar archives in the backup folder end up
        // empty.
        Assert.Empty(Directory.GetFiles(DBManager.GetInstance().RecordInfoDir));
        Assert.Empty(Directory.GetFiles(backupFolder, "*.tar"));
    }

    /// <summary>
    /// Starts an asynchronous move and blocks until its completed callback runs, for at most 30000
    /// ms (30 seconds). Progress events go into a concurrent queue because they are raised from the
    /// move's worker. completed is assigned before done is set, so it is visible after WaitOne.
    /// With abort set, AbortMoveContent is called right after StartMoveContent returns.
    /// </summary>
    static RunWorkerCompletedEventArgs Move(ContentMoveTool tool, PartitionInfo src, PartitionInfo dst, ConcurrentQueue<ProgressChangedEventArgs> progress, bool abort)
    {
        RunWorkerCompletedEventArgs completed = null;
        var done = new ManualResetEvent(false);
        Assert.Equal(0, tool.StartMoveContent(src, dst, (s, e) => progress.Enqueue(e), (s, e) => { completed = e; done.Set(); }));
        if (abort)
        {
            tool.AbortMoveContent();
        }
        Assert.True(done.WaitOne(30000));
        return completed;
    }

    [Fact]
    public void MoveCarriesTheRecordingFilesToTheOtherPartitionReportingProgressAndACancelStopsIt()
    {
        // Both partition folders sit inside the backup folder, so Dispose removes them. The
        // receiver's relative paths D and E resolve against the data file's folder, as the path
        // check below shows.
        string src = Path.Combine(backupFolder, "D");
        string dst = Path.Combine(backupFolder, "E");
        Directory.CreateDirectory(src);
        Directory.CreateDirectory(dst);
        LayerManager model = StartTool("<Device UniqueId='A' /><Partition Path='D'><Content Title='rec' /></Partition><Partition Path='E' />");
        // 3 * 1024 * 1024 + 5 = 3145733 bytes. The exact length is checked at the destination
        // after the move.
        File.WriteAllBytes(Path.Combine(src, "rec1.ts"), new byte[3 * 1024 * 1024 + 5]);

        // The form's Load: every recording partition is a destination, the one with recordings a source.
        List<PartitionInfo> dstList, srcList;
        Assert.Equal(0, new ContentMoveTool().GetRecordPartitionList(out dstList, out srcList));
        // TrimEnd drops a trailing separator the partition paths may carry, and OrderBy makes the
        // comparison independent of list order.
        Assert.Equal(new[] { src, dst }, dstList.Select(p => p.Path.TrimEnd(Path.DirectorySeparatorChar)).OrderBy(p => p));
        PartitionInfo from = Assert.Single(srcList);
        Assert.Equal(src, from.Path.TrimEnd(Path.DirectorySeparatorChar));
        // from must be the same object as its entry in dstList, or both entries would pass the !=
        // test and Single would throw.
        PartitionInfo to = dstList.Single(p => p != from);

        var progress = new ConcurrentQueue<ProgressChangedEventArgs>();
        var tool = new ContentMoveTool();
        // The aborted move reports Cancelled, and afterwards the source file is still present and
        // the destination is empty.
        Assert.True(Move(tool, from, to, progress, true).Cancelled);
        tool.Uninitialize(false);
        Assert.Single(Directory.GetFiles(src));
        Assert.Empty(Directory.GetFiles(dst));
        // A second file with the same base name is added before the real move. The progress check
        // below expects 2 files transferred.
        File.WriteAllText(Path.Combine(src, "rec1.chapter"), "chapters");

        tool = new ContentMoveTool();
        // The same progress queue is reused, so events from the aborted move are still in it. The
        // checks below therefore look for any matching event, not the last one.
        RunWorkerCompletedEventArgs result = Move(tool, from, to, progress, false);
        tool.Uninitialize(false);
        Assert.False(result.Cancelled);
        Assert.Equal(0, result.Result);
        Assert.Empty(Directory.GetFiles(src));
        Assert.Equal(3 * 1024 * 1024 + 5, new FileInfo(Path.Combine(dst, "rec1.ts")).Length);
        Assert.Equal("chapters", File.ReadAllText(Path.Combine(dst, "rec1.chapter")));
        List<Ixtevik.DTV_X.Model.RecordInfo> records;
        // The model's only record now carries the destination's PartitionId, so the move also
        // updated the content database, not only the files.
        Assert.Equal(0, model.IContent.GetRecordInfoList(null, null, out records));
        Assert.Equal(to.PartitionId, Assert.Single(records).Metadata.PartitionId);
        // Polls for up to 5000 ms for a report at 100 percent with both files counted, since
        // progress events are raised asynchronously.
        Assert.True(SpinWait.SpinUntil(() => progress.Any(e => e.ProgressPercentage == 100 && ((ContentMoveProgressData)e.UserState).NumberTransferred == 2), 5000));
        // At least one report falls strictly between 0 and 100.
        Assert.Contains(progress, e => e.ProgressPercentage > 0 && e.ProgressPercentage < 100);
    }

    [Fact]
    public void AMoveThatMeetsAFileOfTheSameNameLeavesBothDrivesFilesInPlace()
    {
        string src = Path.Combine(backupFolder, "D");
        string dst = Path.Combine(backupFolder, "E");
        Directory.CreateDirectory(src);
        Directory.CreateDirectory(dst);
        StartTool("<Device UniqueId='A' /><Partition Path='D'><Content Title='rec' /></Partition><Partition Path='E' />");
        // The same file name is on both partitions with different text, so each file can be told
        // apart after the move.
        File.WriteAllText(Path.Combine(src, "rec1.ts"), "moved");
        File.WriteAllText(Path.Combine(dst, "rec1.ts"), "destination's own");

        List<PartitionInfo> dstList, srcList;
        Assert.Equal(0, new ContentMoveTool().GetRecordPartitionList(out dstList, out srcList));
        PartitionInfo from = Assert.Single(srcList);
        var tool = new ContentMoveTool();
        RunWorkerCompletedEventArgs result = Move(tool, from, dstList.Single(p => p != from), new ConcurrentQueue<ProgressChangedEventArgs>(), false);
        tool.Uninitialize(false);
        // The move completes with an IOException as its Error, and neither file is overwritten or
        // removed.
        Assert.IsType<IOException>(result.Error);
        Assert.Equal("moved", File.ReadAllText(Path.Combine(src, "rec1.ts")));
        Assert.Equal("destination's own", File.ReadAllText(Path.Combine(dst, "rec1.ts")));
    }

    [Fact]
    public void DeviceResetClearsTheDeviceWhoseBadGroupTableIsFull()
    {
        // Device A's bad group table count equals its maximum of 8, while B has 3 of 8.
        LayerManager model = StartTool("<Device UniqueId='A' BadGroupTableNumber='8' MaxGroupTableNumber='8' /><Device UniqueId='B' BadGroupTableNumber='3' MaxGroupTableNumber='8' />");

        // The form's Shown finds the device, the reset's task clears it.
        Dictionary<uint, DeviceInfo> bgtList;
        Assert.Equal(0, model.GetBadGroupTableDeviceList(out bgtList));
        // Only one device is listed, under key 1.
        Assert.Equal(new uint[] { 1 }, bgtList.Keys);
        using (var form = new FormRecordManage())
        {
            // The AutoResetEvent becomes the task's CompleteEvent, which the thread procedure sets
            // when it finishes.
            var task = new ClearBadTableTaskInfo(bgtList, new AutoResetEvent(false), form);
            // The thread procedure runs synchronously on the test thread, so the event must
            // already be set when it returns, and WaitOne(0) checks without waiting.
            Call(form, "ClearBadTableThreadProc", task);
            Assert.True(task.CompleteEvent.WaitOne(0));
            Assert.False(task.Failed);
        }
        // After the reset, no device is listed.
        Assert.Equal(0, model.GetBadGroupTableDeviceList(out bgtList));
        Assert.Empty(bgtList);
    }
}
