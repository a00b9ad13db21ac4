/*
 * Runs the command line tools inside the test process, loading each assembly by name and invoking
 * its entry point with an argument array, then checking the int it returns. NewFolder creates
 * unique folders under the temp directory and records them, and Dispose deletes them all after
 * each test. The tests cover moving and renaming shortcut files and killing a process by name,
 * including the -1 result when arguments are missing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Xunit;

public class CommandLineToolsTests : IDisposable
{
    readonly List<string> folders = new List<string>();

    public void Dispose()
    {
        // xUnit calls Dispose after each test; every recorded folder is removed with its contents.
        folders.ForEach(dir => Directory.Delete(dir, true));
    }

    static int RunMain(string assemblyName, params string[] args)
    {
        var main = Assembly.Load(assemblyName).EntryPoint;
        // Main is static, so the target is null; the array is wrapped in object[] so it is passed
        // as the single string[] parameter, and the result is cast to int.
        return (int)main.Invoke(null, new object[] { args });
    }

    string NewFolder()
    {
        var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        folders.Add(dir);
        return dir;
    }

    [Fact]
    public void MoveShortcutMovesAndReplacesTheShortcut()
    {
        const string name = "Digital MediaServer設定ツール.lnk";
        var from = NewFolder();
        // The target "sub" lies below a recorded folder, so deleting that folder removes it too.
        var to = Path.Combine(NewFolder(), "sub");
        File.WriteAllText(Path.Combine(from, name), "new");
        Directory.CreateDirectory(to);
        File.WriteAllText(Path.Combine(to, name), "old");

        // The existing shortcut in the target is replaced by the source one, and the source is
        // gone; a call without a target returns -1.
        Assert.Equal(0, RunMain("MoveShortcut", from, to));
        Assert.False(File.Exists(Path.Combine(from, name)));
        Assert.Equal("new", File.ReadAllText(Path.Combine(to, name)));
        Assert.Equal(-1, RunMain("MoveShortcut", from));
    }

    [Fact]
    public void ProcKillerKillsAProcessByName()
    {
        // A copy of sleep under a name of its own, so that no other process matches.
        var name = "pk" + Guid.NewGuid().ToString("N").Substring(0, 8);
        var exe = Path.Combine(NewFolder(), name);
        // Copying /bin/sleep ties this test to a system that has that file.
        File.Copy("/bin/sleep", exe);
        var sleeper = Process.Start(new ProcessStartInfo(exe, "60") { UseShellExecute = false });
        // The child takes its name only once it has exec'd.
        for (int i = 0; i < 100 && Process.GetProcessesByName(name).Length == 0; i++)
        {
            System.Threading.Thread.Sleep(50);
        }
        // A name with no running process sits beside the real one, and the tool still returns 0.
        Assert.Equal(0, RunMain("ProcKiller", "not-running-" + name, name));
        // The sleeper would run 60 seconds, so exiting within 10 shows it was killed.
        Assert.True(sleeper.WaitForExit(10000));
    }

    [Fact]
    public void RenameShortcutRenamesBothWaysAndSkipsMissingOnes()
    {
        var dir = NewFolder();
        File.WriteAllText(Path.Combine(dir, "RecordManageTool.lnk"), "");

        // JPN turns the English shortcut name into the Japanese one and ENG turns it back, with
        // the other shortcut names absent from the folder; a call without a folder returns -1.
        Assert.Equal(0, RunMain("RenameShortcut", "JPN", dir));
        Assert.Equal(new[] { "録画情報管理ツール.lnk" }, Array.ConvertAll(Directory.GetFiles(dir), Path.GetFileName));

        Assert.Equal(0, RunMain("RenameShortcut", "ENG", dir));
        Assert.Equal(new[] { "RecordManageTool.lnk" }, Array.ConvertAll(Directory.GetFiles(dir), Path.GetFileName));
        Assert.Equal(-1, RunMain("RenameShortcut", "JPN"));
    }
}
