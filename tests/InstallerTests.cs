using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Ixtevik.Install;
using Ixtevik.Install.Common;
using Ixtevik.Install.Install;
using Ixtevik.Install.Platform;
using Ixtevik.Install.Settings;
using Microsoft.Win32;
using Xunit;

// The installer's rules that its Install job rests on. Its Windows host calls go to stubs/WindowsHost
// through the dllmap of IxtevikInstall.exe.config, which the build copies beside the tests.
public class InstallerTests
{
    static readonly string AppKey = (string)typeof(VersionChecker).GetField("APP_KEY_NAME", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

    static ProductVersion Ver(string text)
    {
        return ProductVersion.ConvertFromString(text, new VersionFormat("*-*-*-*"));
    }

    [Fact]
    public void VersionsParseByFormatAndComparePartByPartAsNumbers()
    {
        Assert.True(Ver("1.10.0.2").CompareTo(Ver("1.9.9.2")) > 0);
        Assert.True(Ver("1.0.0.9").CompareTo(Ver("2.0.0.0")) < 0);
        Assert.True(Ver("1.0.0.3").CompareTo(Ver("1.0.0.2")) > 0);
        Assert.Equal(0, Ver("1.2.3.4beta").CompareTo(Ver("1.2.3.4")));
        Assert.Equal(1, Ver("0.0.0.0").CompareTo(null));
        Assert.Null(Ver("1.2.3"));
        Assert.Null(Ver("1.-2.3.4"));
    }

    [Fact]
    public void ASecondCopyOfTheInstallerIsRefused()
    {
        Assert.True(Ixtevik.Install.Mutex.Create());
        Assert.False(Ixtevik.Install.Mutex.Create());
    }

    [Fact]
    public void BoardsAreRecognizedByTheHardwareIdsTheDriverCheckerAccepts()
    {
        Environment.SetEnvironmentVariable("WINHOST_BOARDS",
            @"pci\ven_10cf&dev_2036&subsys_18941718&rev_00;USB\VID_06B8&PID_103C&REV_0100");
        Dictionary<BoardType, BoardStatus> found = BoardUtility.GetRecognizedBoard(ProductSettings.SupportedBoards);
        Assert.Equal(new List<BoardType> { BoardType.PIX_DT230, BoardType.PIX_DT295W }, found.Keys);
        Assert.True(BoardUtility.IsSettingBoardType(BoardType.PIX_DT295W));
        Assert.False(BoardUtility.IsSettingBoardType(BoardType.PIX_DT260));

        Environment.SetEnvironmentVariable("WINHOST_BOARDS", null);
        Assert.Empty(BoardUtility.GetRecognizedBoard(ProductSettings.SupportedBoards));
    }

    // The driver step of the Install job for a board whose package needs Windows 10, which this host
    // is not: the step fails, so the installer shows its error status.
    [Fact]
    public void TheDriverStepForABoardWithoutAPackageForThisSystemFails()
    {
        Assert.False(new DigtalDriverInstaller(BoardType.XIT_BRD110W).Install());
    }

    // The application step of the Install job: the version registered in HKLM against the bundled one
    // decides between install, update (after confirmation), skip and abort. No setup.exe lies beside the
    // test host, so a step that reaches setup fails with the error status.
    [Fact]
    public void TheApplicationStepInstallsUpdatesSkipsOrAborts()
    {
        ProductVersion bundled = ProductSettings.AppVersion;
        string app = "アプリケーションの";
        string started = "status:" + MessageManager.STARTUP_MESSAGE_FOR_APP;
        string failed = "status:" + app + MessageManager.ERROR_MESSAGE;

        Assert.Equal(new[] { started, failed }, RunApplicationStep(null));
        Assert.Equal(new[] { started, "confirm:" + app + MessageManager.UPDATE_OKCANCEL_MESSAGE, failed },
            RunApplicationStep("0.0.0.2"));
        Assert.Equal(new[] { started, "done" }, RunApplicationStep(bundled.ToString()));
        Assert.Equal(new[] { started, failed, "error:" + app + MessageManager.ALREADY_EXIST_MESSAGE },
            RunApplicationStep((bundled.Mejor + 1) + ".0.0.2"));
        Assert.Equal(new[] { started, failed, "error:" + app + MessageManager.OTHER_EXIST_MESSAGE },
            RunApplicationStep(bundled.Mejor + "." + bundled.Minor + "." + bundled.Build + ".1"));
    }

    // Runs InstallManager's install over the application step alone with `installed` as the registered
    // version (null: none) and returns the messages it gave, then "done" if it succeeded.
    static List<string> RunApplicationStep(string installed)
    {
        RegistryKey key = Registry.LocalMachine.CreateSubKey(AppKey);
        if (installed != null)
        {
            key.SetValue("Version", installed);
        }
        key.Close();
        typeof(VersionChecker).GetField("appVersion", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

        var log = new List<string>();
        var messages = new MessageManager();
        messages.StatusNotified += m => { log.Add("status:" + m); return true; };
        messages.ErrorNotified += m => { log.Add("error:" + m); return DialogResult.OK; };
        messages.ConfirmRequired += m => { log.Add("confirm:" + m); return DialogResult.OK; };
        var manager = new InstallManager(messages);
        // VerifyPlatform fills this list on Windows; under mono its OS check (Environment.OSVersion) stops first.
        var tasks = (List<BaseInstaller>)typeof(InstallManager).GetField("taskList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
        tasks.Add(new AppInstaller());
        try
        {
            if (manager.Install(60000))
            {
                log.Add("done");
            }
            return log;
        }
        finally
        {
            key = Registry.LocalMachine.CreateSubKey(AppKey);
            key.DeleteValue("Version", false);
            key.Close();
            // Leaves no key behind that was not there.
            foreach (string path in new[] { AppKey, AppKey.Substring(0, AppKey.LastIndexOf('\\')) })
            {
                key = Registry.LocalMachine.OpenSubKey(path);
                bool empty = key != null && key.ValueCount == 0 && key.SubKeyCount == 0;
                key?.Close();
                if (empty)
                {
                    Registry.LocalMachine.DeleteSubKey(path, false);
                }
            }
        }
    }
}
