using System;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Tar;
using Ixtevik.DTV_X.DB;
using Ixtevik.DTV_X.Model;
using Xunit;
using Record = Ixtevik.DTV_X.DB.Record;

/// <summary>
/// RecordManageTool's jobs over a settings store the tests make (DbFolder) and the backup folder
/// beside it, which these tests empty before and remove after each test.
/// </summary>
[Collection(DbFolder.Collection)]
public class RecordManageToolTests : IDisposable
{
    readonly DbFolder folder;
    readonly string backupFolder;

    public RecordManageToolTests(DbFolder folder)
    {
        this.folder = folder;
        folder.Clear();
        backupFolder = Path.Combine(Path.GetDirectoryName(folder.Root), DBManager.BACKUP_DIRECTORY_NAME);
        if (Directory.Exists(backupFolder))
        {
            Directory.Delete(backupFolder, true);
        }
        Directory.CreateDirectory(backupFolder);
    }

    public void Dispose()
    {
        Directory.Delete(backupFolder, true);
    }

    static void SetBackupTime(string value)
    {
        Assert.Equal(0, DBManager.GetInstance().SetValue(DBInfo.ModelSettingInfo, 0, Record.DBBackupTime, new object[] { value }));
    }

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
        string path = Path.Combine(backupFolder, DBManager.APPLICATION_BACKUP_FILENAME + time.ToString("yyyyMMddHHmmss") + DBManager.BACKUP_FILE_EXT);
        using (var tar = new TarOutputStream(File.Create(path), Encoding.UTF8))
        {
            foreach (string file in Directory.GetFiles(folder.Root, "*", SearchOption.AllDirectories))
            {
                byte[] data = File.ReadAllBytes(file);
                var entry = TarEntry.CreateTarEntry(file.Substring(folder.Root.Length + 1).Replace('\\', '/'));
                entry.Size = data.Length;
                tar.PutNextEntry(entry);
                tar.Write(data, 0, data.Length);
                tar.CloseEntry();
            }
        }
        return path;
    }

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
        var older = new DateTime(2026, 1, 2, 3, 4, 5);
        var newer = new DateTime(2026, 2, 3, 4, 5, 6);
        SetBackupTime("older");
        string olderArchive = Backup(older);
        SetBackupTime("newer");
        string newerArchive = Backup(newer);
        SetBackupTime("lost");

        DateTime latestTime;
        Assert.Equal(0, new RestoreTool().ExtractTarArchive(out latestTime));
        Assert.Equal(newer, latestTime);
        Assert.Equal("newer", GetBackupTime());

        Damage(newerArchive);
        Assert.Equal(1, new RestoreTool().ExtractTarArchive(out latestTime));
        Assert.Equal(older, latestTime);
        Assert.Equal("older", GetBackupTime());

        // No readable backup gives ER002, no backup at all ER001.
        Damage(olderArchive);
        Assert.Equal(8198, new RestoreTool().ExtractTarArchive(out latestTime));
        new BackupTool().ClearBackup();
        Assert.Empty(Directory.GetFiles(backupFolder));
        Assert.Equal(8196, new RestoreTool().ExtractTarArchive(out latestTime));
    }

    [Fact]
    public void DeviceCountIsTheExitCodeOfTheToolStartedAsTheMainProgramStartsIt()
    {
        string data = Path.Combine(backupFolder, "receiver.xml");
        File.WriteAllText(data, "<Receiver><Device UniqueId=\"A\" /><!-- <Device UniqueId=\"C\" /> --><Device UniqueId=\"B\" Tuners=\"2\" /></Receiver>");
        Environment.SetEnvironmentVariable("IXTEVIK_DTV_DATA", data);
        try
        {
            int count;
            Assert.True(ProcessUtility.Run("RecordManageTool.exe", "/DeviceCount", out count));
            Assert.Equal(2, count);
        }
        finally
        {
            Environment.SetEnvironmentVariable("IXTEVIK_DTV_DATA", null);
        }
    }
}
