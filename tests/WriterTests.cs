/*
 * Runs a real write through LayerManager: the writer program copies a recording's files to a
 * medium folder. The constructor writes receiver data with one device and a recording on partition
 * folder "D", pointing IXTEVIK_DTV_DATA at it and IXTEVIK_WRITER_MEDIUM at a "medium" folder. The
 * test clears LayerManager's static instance through reflection so GetInstance builds a new model
 * after the variables are set. Dispose disposes that model, clears both variables and deletes the
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Ixtevik.DigitalTV;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Xunit;

/// <summary>
/// Writing through the model: WriterController starts the writing program (stubs/STVXWriter) beside
/// the model over a receiver whose data file puts a recording on a partition folder.
/// </summary>
[Collection(DbFolder.Collection)]
public class WriterTests : IDisposable
{
    /// <summary>
    /// Each test instance gets a unique folder under the temp directory.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

    public WriterTests(DbFolder store)
    {
        store.Clear();
        Directory.CreateDirectory(Path.Combine(folder, "D"));
        // The partition path 'D' is the "D" folder created inside this folder.
        File.WriteAllText(Path.Combine(folder, "receiver.xml"), "<Receiver><Device UniqueId='A' /><Partition Path='D'><Content Title='rec' /></Partition></Receiver>");
        Environment.SetEnvironmentVariable("IXTEVIK_DTV_DATA", Path.Combine(folder, "receiver.xml"));
        Environment.SetEnvironmentVariable("IXTEVIK_WRITER_MEDIUM", Path.Combine(folder, "medium"));
    }

    public void Dispose()
    {
        LayerManager.GetInstance().Dispose();
        // The variables are cleared so later tests do not pick up this receiver data.
        Environment.SetEnvironmentVariable("IXTEVIK_DTV_DATA", null);
        Environment.SetEnvironmentVariable("IXTEVIK_WRITER_MEDIUM", null);
        Directory.Delete(folder, true);
    }

    [Fact]
    public void StartWriterCopiesTheRecordingsFilesToTheMediumAndIsActiveWhileItRuns()
    {
        // This file in the partition folder is the one expected on the medium afterwards.
        File.WriteAllText(Path.Combine(folder, "D", "rec1.ts"), "recording");
        typeof(LayerManager).GetField("m_layerManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        DbFolder.NewInstance();
        LayerManager model = LayerManager.GetInstance();
        var terminated = new ManualResetEvent(false);
        // The handler is attached before Initialize and signals when the writer process
        // terminates.
        model.NotifyAppEvent += (sender, e) => { if (e.AppEvent == AppEvent.WriterProcessTerminated) terminated.Set(); };
        Assert.Equal(PixResult.EDTV_SUCCESS, model.Initialize(false, new InitParameter(), true));
        // Waits up to 10 seconds for the SDK to finish initializing.
        Assert.True(SpinWait.SpinUntil(() => model.IsSdkInitialized, 10000));

        List<RecordInfo> records;
        Assert.Equal(0, model.IContent.GetRecordInfoList(null, null, out records));
        Assert.Equal(PixResult.EDTV_SUCCESS, model.IWriter.StartWriter(new[] { Assert.Single(records).ContentId }));
        // Right after StartWriter the writer is both active and writing.
        Assert.True(model.IWriter.IsWriterActive() && model.IWriter.IsWriting);
        Assert.True(terminated.WaitOne(30000));
        // After termination, within 30 seconds, both flags are false and the medium holds a copy
        // with the same text.
        Assert.False(model.IWriter.IsWriterActive() || model.IWriter.IsWriting);
        Assert.Equal("recording", File.ReadAllText(Path.Combine(folder, "medium", "rec1.ts")));
    }
}
