/*
 * Tests DBManager's file-backed settings store in its real common data folder. DbFolder is one
 * shared xUnit collection fixture. Its constructor moves aside any folder that is already there
 * and builds an empty store. The test classes here call Clear in their constructors so each test
 * starts from empty files. NewInstance resets the private singleton so the next GetInstance reads
 * the files again, which is how these tests check that values persist. Dispose deletes the test
 * folder and moves the set-aside one back.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using Ixtevik.DigitalTV;
using Ixtevik.DTV_X.DB;
using Xunit;
using Record = Ixtevik.DTV_X.DB.Record;

/// <summary>
/// DBManager keeps its files in the common application-data folder, which mono fixes at
/// /usr/share (no environment variable moves it), so the tests work in the real folder
/// under /usr/share (DBManager.GetCommonDataFolder()): a folder that is there before the tests is moved aside and
/// put back afterwards. Tests that use DBManager join this collection so that they run one by one.
/// </summary>
public sealed class DbFolder : IDisposable
{
    public const string Collection = "DBManager store";

    public readonly string Root = DBManager.GetCommonDataFolder();
    readonly string saved;

    public DbFolder()
    {
        // If a set-aside copy already exists, Root is not moved, so that copy is kept and
        // Directory.Move does not throw on an existing target.
        saved = Root + ".before-tests";
        if (Directory.Exists(Root) && !Directory.Exists(saved))
        {
            Directory.Move(Root, saved);
        }
        Clear();
    }

    /// <summary>
    /// Empties the folder and drops the DBManager instance, so the next GetInstance loads the files.
    /// The three sub-folders are made here: under mono DBManager.Initialize stops after the first
    /// folder it creates, because the ACL it then adds throws (see README).
    /// </summary>
    public void Clear()
    {
        NewInstance();
        if (Directory.Exists(Root))
        {
            Directory.Delete(Root, true);
        }
        foreach (var dir in new[] { DBManager.RECEIVE_MESSEGE_DIR, DBManager.RESERVATION_INFO_DIR, DBManager.RECORD_INFO_DIR })
        {
            Directory.CreateDirectory(Path.Combine(Root, dir));
        }
    }

    /// <summary>
    /// Drops the singleton, as a new process would start without one.
    /// </summary>
    public static DBManager NewInstance()
    {
        // The name must match DBManager's private static field. If it does not, GetField returns
        // null and this line throws a NullReferenceException.
        typeof(DBManager).GetField("m_dbManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        return DBManager.GetInstance();
    }

    public void Dispose()
    {
        NewInstance();
        // After the recursive delete, either the set-aside folder returns or, if there was none,
        // the parent (Path.GetDirectoryName(Root)) is removed when it is empty, so no new folder
        // stays behind.
        Directory.Delete(Root, true);
        if (Directory.Exists(saved))
        {
            Directory.Move(saved, Root);
        }
        else if (Directory.GetFileSystemEntries(Path.GetDirectoryName(Root)).Length == 0)
        {
            Directory.Delete(Path.GetDirectoryName(Root));
        }
    }
}

/// <summary>
/// Binds the collection name to the fixture, so xUnit creates one DbFolder for every class in the
/// collection and disposes it after the last one.
/// </summary>
[CollectionDefinition(DbFolder.Collection)]
public class DbFolderCollection : ICollectionFixture<DbFolder>
{
}

[Collection(DbFolder.Collection)]
public class DbTests
{
    readonly DbFolder folder;

    public DbTests(DbFolder folder)
    {
        this.folder = folder;
        folder.Clear();
    }

    /// <summary>
    /// Reads a single value through a one-slot array passed by ref and asserts that GetValue
    /// returned 0.
    /// </summary>
    static object Get(DBManager db, DBInfo info, uint id, Record record)
    {
        object[] values = new object[1];
        Assert.Equal(0, db.GetValue(info, id, record, ref values));
        return values[0];
    }

    [Fact]
    public void ValuesSetForAKeyReadBackAfterANewInstanceLoadsTheFiles()
    {
        var db = DBManager.GetInstance();
        DBEventArgs notified = null;
        db.NotifyRecordUpdated += (s, e) => notified = e;

        // Values never set read as defaults: Volume is int.MaxValue and FirstLaunchApp is true.
        Assert.Equal(int.MaxValue, Get(db, DBInfo.ModelSettingInfo, 0, Record.Volume));
        Assert.Equal(0, db.SetValue(DBInfo.ModelSettingInfo, 0, Record.Volume, new object[] { 12 }));
        Assert.Equal(Record.Volume, notified.record);
        Assert.Equal(0, db.SetValue(DBInfo.ModelSettingInfo, 0, Record.AutoBootSetting, new object[] { true }));
        Assert.Equal(true, Get(db, DBInfo.ViewModelSettingInfo, 0, Record.FirstLaunchApp));
        Assert.Equal(0, db.SetValue(DBInfo.ViewModelSettingInfo, 0, Record.FirstLaunchApp, new object[] { false }));
        Assert.Equal(0, db.SetValue(DBInfo.ReceiveMessageInfo, 4, Record.Title, new object[] { "mail" }));

        // A fresh instance has to load what SetValue wrote, which proves the values reached disk
        // rather than only memory.
        db = DbFolder.NewInstance();
        Assert.Equal(12, Get(db, DBInfo.ModelSettingInfo, 0, Record.Volume));
        Assert.Equal(true, Get(db, DBInfo.ModelSettingInfo, 0, Record.AutoBootSetting));
        Assert.Equal(false, Get(db, DBInfo.ViewModelSettingInfo, 0, Record.FirstLaunchApp));
        Assert.Equal("mail", Get(db, DBInfo.ReceiveMessageInfo, 4, Record.Title));
    }

    [Fact]
    public void ADamagedFileOrOneHoldingATypeTheStoreDoesNotWriteFallsBackToItsBackup()
    {
        var db = DBManager.GetInstance();
        // Writing 5 and then 7 leaves 5 in the backup, so after the main file is damaged the
        // reload reads 5, not 7.
        Assert.Equal(0, db.SetValue(DBInfo.ModelSettingInfo, 0, Record.Volume, new object[] { 5 }));
        Assert.Equal(0, db.SetValue(DBInfo.ModelSettingInfo, 0, Record.Volume, new object[] { 7 }));
        string file = Path.Combine(folder.Root, DBManager.MODEL_SETTING_FILE);
        File.WriteAllText(file, "damaged");

        db = DbFolder.NewInstance();
        Assert.Equal(5, Get(db, DBInfo.ModelSettingInfo, 0, Record.Volume));

        // A valid BinaryFormatter stream holding a StringBuilder, a type the store does not write,
        // is also rejected, and the value again falls back to 5.
        using (var stream = File.Create(file))
        {
            new BinaryFormatter().Serialize(stream, new StringBuilder("not a setting"));
        }
        db = DbFolder.NewInstance();
        Assert.Equal(5, Get(db, DBInfo.ModelSettingInfo, 0, Record.Volume));
    }

    [Fact]
    public void ResetDBInfoEmptiesOnlyTheStoreItNames()
    {
        var db = DBManager.GetInstance();
        Assert.Equal(0, db.SetValue(DBInfo.RecordInfo, 3, Record.IsWatched, new object[] { true }));
        Assert.Equal(0, db.SetValue(DBInfo.ModelSettingInfo, 0, Record.Volume, new object[] { 9 }));

        // Resetting RecordInfo empties RecordInfoDir and brings IsWatched back to false, while
        // Volume 9 in ModelSettingInfo survives.
        db.ResetDBInfo(DBInfo.RecordInfo);
        Assert.Empty(Directory.GetFiles(db.RecordInfoDir));
        Assert.Equal(false, Get(db, DBInfo.RecordInfo, 3, Record.IsWatched));
        Assert.Equal(9, Get(db, DBInfo.ModelSettingInfo, 0, Record.Volume));

        db.ResetDBInfo(DBInfo.ModelSettingInfo);
        // The reload reads the default int.MaxValue, so the reset cleared the model settings file
        // and its backup, not only memory.
        Assert.Equal(int.MaxValue, Get(DbFolder.NewInstance(), DBInfo.ModelSettingInfo, 0, Record.Volume));
    }

    [Fact]
    public void ARecordsIntervalListRoundTrips()
    {
        // Divide(0, 20000) splits the 60000 range into interval 0 and interval 1, which starts at
        // 20000. Interval 1 is disabled and made a chapter, so ChapterCount reads 1.
        var list = new IntervalList(60000);
        list.Divide(0, 20000);
        list.EnableInterval(1, false);
        list.EnableChapter(1, true);
        Assert.Equal(0, DBManager.GetInstance().SetValue(DBInfo.RecordInfo, 7, Record.IntervalList, new object[] { list }));

        var read = (IntervalList)Get(DbFolder.NewInstance(), DBInfo.RecordInfo, 7, Record.IntervalList);
        Assert.Equal(60000u, read.EndPosition);
        Assert.Equal(2u, read.Count);
        Assert.Equal(20000u, read[1].StartPosition);
        Assert.False(read[1].Enabled);
        Assert.True(read[1].Chapter);
        Assert.Equal(1u, read.ChapterCount);
    }
}
