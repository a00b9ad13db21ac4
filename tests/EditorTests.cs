/*
 * Starts the chapter editor through the model and checks that its started and terminated
 * application events arrive in that order, each carrying the content ID. The constructor gives the
 * model a minimal one-device data file. The test resets the LayerManager singleton and the store
 * before initializing, and Dispose disposes the model and removes the file and the setting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Ixtevik.DigitalTV;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Xunit;

/// <summary>
/// The chapter editor's start through the model: IChapterEditor starts the editor program (STVXEditor.exe beside the
/// model, built from 017) with the content ID. Under Mono the program stops at once (no WPF), which is its stop.
/// </summary>
[Collection(DbFolder.Collection)]
public class EditorTests : IDisposable
{
    readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

    public EditorTests(DbFolder store)
    {
        store.Clear();
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "receiver.xml"), "<Receiver><Device UniqueId='A' /></Receiver>");
        Environment.SetEnvironmentVariable("IXTEVIK_DTV_DATA", Path.Combine(folder, "receiver.xml"));
    }

    public void Dispose()
    {
        LayerManager.GetInstance().Dispose();
        Environment.SetEnvironmentVariable("IXTEVIK_DTV_DATA", null);
        Directory.Delete(folder, true);
    }

    [Fact]
    public void StartEditorRaisesItsStartedAndStoppedEventsWithTheContentId()
    {
        // Clears the private static m_layerManager, so the model from an earlier test is dropped
        // before GetInstance is called.
        typeof(LayerManager).GetField("m_layerManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        DbFolder.NewInstance();
        LayerManager model = LayerManager.GetInstance();
        var events = new List<AppEventArgs>();
        var stopped = new ManualResetEvent(false);
        // Keeps only the two editor events. The list is locked because the handler and the test
        // thread both touch it.
        model.NotifyAppEvent += (sender, e) =>
        {
            if (e.AppEvent == AppEvent.EditorProcessStarted || e.AppEvent == AppEvent.EditorProcessTerminated)
            {
                lock (events) events.Add(e);
                if (e.AppEvent == AppEvent.EditorProcessTerminated) stopped.Set();
            }
        };
        Assert.Equal(PixResult.EDTV_SUCCESS, model.Initialize(false, new InitParameter(), true));
        // A successful Initialize is not enough, so the test waits up to ten seconds for
        // IsSdkInitialized before starting the editor.
        Assert.True(SpinWait.SpinUntil(() => model.IsSdkInitialized, 10000));

        Assert.Equal(PixResult.EDTV_SUCCESS, model.IChapterEditor.StartEditor(7));
        Assert.True(stopped.WaitOne(30000));
        Assert.Equal(new[] { AppEvent.EditorProcessStarted, AppEvent.EditorProcessTerminated }, events.Select(e => e.AppEvent).ToArray());
        // The content ID 7 comes back as a uint, the single argument of each event.
        Assert.All(events, e => Assert.Equal((object)7u, Assert.Single(e.Args)));
        Assert.False(model.IChapterEditor.IsEditorActive());
    }
}
