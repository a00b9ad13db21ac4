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

/// <summary>
/// Starts LayerManager over the simulated receiver as the program does (Initialize, then wait for the
/// SDK's device detection) and stops it again with Dispose; a new LayerManager, EventManager and
/// DBManager instance stands for a new process.
/// </summary>
public sealed class ModelSession : IDisposable
{
    const string Data = @"<Receiver>
  <Device UniqueId='M1' Tuners='{0}' SupportBroadcast='TR BS CS' {1} />
  <Channel BroadcastType='TR' Area='Tokyo' PhysicalChannel='27' ServiceId='1024' ServiceType='TV' DigitalNumber='11' RemoteControlNumber='1' Signal='3100' Name='Tokyo One' />
  <Channel BroadcastType='TR' Area='Tokyo' PhysicalChannel='26' ServiceId='1032' ServiceType='TV' DigitalNumber='21' RemoteControlNumber='2' Signal='2900' Name='Tokyo Two' />
  <Channel BroadcastType='CS' PhysicalChannel='2' ServiceId='55' ServiceType='TV' DigitalNumber='55' RemoteControlNumber='5' Signal='1200' Name='CS All Day' />
  <Program BroadcastType='TR' ServiceId='1024' EventId='1' Day='1' Start='19:00' Duration='60' Genre='0x00' Name='News' Description='d' />
  <Program BroadcastType='TR' ServiceId='1024' EventId='2' Day='1' Start='20:00' Duration='30' Genre='0x60' Name='Drama' Description='d' />
  <Program BroadcastType='TR' ServiceId='1032' EventId='10' Day='1' Start='19:30' Duration='60' Genre='0x50' Name='Science' Description='d' />
  <Program BroadcastType='CS' ServiceId='55' EventId='200' Day='0' Start='00:00' Duration='1440' Genre='0x40' Name='Music' Description='d' />
</Receiver>";

    readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
    public readonly BlockingCollection<AppEventArgs> Events = new BlockingCollection<AppEventArgs>();
    public readonly LayerManager Model;
    public readonly int InitializeResult;

    public ModelSession(int tuners = 2, bool detached = false, bool isSlave = false)
    {
        File.WriteAllText(file, string.Format(Data, tuners, detached ? "Detached='true'" : ""));
        Environment.SetEnvironmentVariable("IXTEVIK_DTV_DATA", file);
        Model = NewProcess();
        Model.NotifyAppEvent += (sender, e) => Events.Add(e);
        InitializeResult = Model.Initialize(isSlave, new InitParameter(), true);
    }

    /// <summary>
    /// Drops the model's singletons, as a new process would start without them.
    /// </summary>
    static LayerManager NewProcess()
    {
        typeof(LayerManager).GetField("m_layerManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        DbFolder.NewInstance();
        return LayerManager.GetInstance();
    }

    /// <summary>
    /// Skips events until the one asked for; fails after ten seconds
    /// </summary>
    public AppEventArgs WaitFor(AppEvent appEvent)
    {
        AppEventArgs e;
        while (Events.TryTake(out e, 10000))
        {
            if (e.AppEvent == appEvent)
            {
                return e;
            }
        }
        throw new TimeoutException(appEvent.ToString());
    }

    public void Dispose()
    {
        Model.Dispose();
        Environment.SetEnvironmentVariable("IXTEVIK_DTV_DATA", null);
        File.Delete(file);
    }
}

[Collection(DbFolder.Collection)]
public class ModelTests
{
    public ModelTests(DbFolder folder)
    {
        folder.Clear();
    }

    [Fact]
    public void InitializeBringsTheSdkUpAndCreatesTheControllersOnDeviceDetection()
    {
        using (var session = new ModelSession())
        {
            Assert.Equal(PixResult.EDTV_SUCCESS, session.InitializeResult);
            session.WaitFor(AppEvent.DeviceDetectionComplete);
            Assert.True(SpinWait.SpinUntil(() => session.Model.IsSdkInitialized, 10000));

            var lm = session.Model;
            Assert.NotNull(lm.SdkRoot);
            Assert.All(new object[] { lm.IAppSetting, lm.IArib, lm.IContent, lm.IProgram, lm.IScan, lm.IReserve, lm.IRemoteReserve,
                lm.IPowerMode, lm.ISignalLevel, lm.IExtract, lm.IDetect, lm.IThumbnail, lm.IChapterEditor, lm.IWriter, lm.ISmartSpeaker },
                Assert.NotNull);
            Assert.Single(lm.AttachedDeviceInfoList);
        }
    }
}
