/*
 * Runs the contents manager's list manager and writing list against a throwaway receiver data file
 * holding three recordings in partition P. The constructor gives each test a fresh temporary
 * folder and a cleared store, drops the LayerManager singleton and starts the SDK through
 * ContentMoveTool.Initialize. Dispose disposes the model and removes the folder and the setting,
 * so tests in the shared collection do not see each other's data. The tests check filtering by
 * preset and by detailed conditions, how a typed keyword combines with a condition, saving of
 * conditions across a new store instance, and handing items to the writer.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Model.Utility;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.STVXContentsManageApp.ViewModel;
using Xunit;

/// <summary>
/// The contents manager's list manager (over the view models' recordings search) and writing list over the
/// recordings of the simulated receiver's data file, with the SDK started as its App does (ContentMoveTool.Initialize).
/// Its list view model holds WPF drag types and its search window reads MainWindowViewModel's lock: checked by reading.
/// </summary>
[Collection(DbFolder.Collection)]
public class ContentsManagerTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so every test gets its own folder name.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

    public ContentsManagerTests(DbFolder db)
    {
        db.Clear();
        // Made before the data file is written, because that file names a partition whose Path is
        // P.
        Directory.CreateDirectory(Path.Combine(folder, "P"));
        File.WriteAllText(Path.Combine(folder, "receiver.xml"), "<Receiver><Device UniqueId='A' /><Partition Path='P'>"
            + "<Content Title='Evening News' /><Content Title='Night News' /><Content Title='Drama' /></Partition></Receiver>");
        // The data file is found through this setting, and Dispose clears it again.
        Environment.SetEnvironmentVariable("IXTEVIK_DTV_DATA", Path.Combine(folder, "receiver.xml"));
        // Clears LayerManager's private static m_layerManager by reflection before the store is
        // renewed, so the model kept from an earlier test in the collection is dropped before
        // GetInstance is called below.
        typeof(LayerManager).GetField("m_layerManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        DbFolder.NewInstance();
        LayerManager.GetInstance().DoBadGroupTableNumCheck = false;
        // Initialize reports success as 0, and every test below relies on the SDK being up.
        Assert.Equal(0, new ContentMoveTool().Initialize());
    }

    public void Dispose()
    {
        // Disposes the model the constructor started, then clears the setting and deletes the
        // folder with its contents.
        LayerManager.GetInstance().Dispose();
        Environment.SetEnvironmentVariable("IXTEVIK_DTV_DATA", null);
        Directory.Delete(folder, true);
    }

    /// <summary>
    /// The recordings' search of the view models, which the contents manager's root makes
    /// </summary>
    static SearchContentsListViewModel Search()
    {
        return new Ixtevik.DTV_X.ViewModel.ContentsListViewModel(null).SearchContentsListViewModel;
    }

    static string[] Titles(ContentsListManager list)
    {
        // Sorted, so the assertions do not depend on the order FilteredContents holds.
        return list.FilteredContents.Select(c => c.RecordTitle).OrderBy(t => t).ToArray();
    }

    [Fact]
    public void RecordingsAreListedAndFoundByAPresetAndADetailedSearch()
    {
        var search = Search();
        var list = new ContentsListManager(search);
        string changed = null;
        // Keeps the name of the last property change raised, so the test can check that
        // UpdateSearchCondition announces FilteredContents.
        list.PropertyChanged += (sender, e) => changed = e.PropertyName;

        // "すべての録画番組": an empty condition
        list.UpdateSearchCondition(new CommonSearchCondition(), string.Empty);
        Assert.Equal("FilteredContents", changed);
        Assert.Equal(new[] { "Drama", "Evening News", "Night News" }, Titles(list));
        // a row follows its recording's watched mark, which the recordings' store keeps
        var row = new ContentsListItemViewModel(list.FilteredContents.Single(c => c.RecordTitle == "Night News"));
        Assert.True(row.IsNew);
        // SetFileWatchedFlag returns 0 on success. Night News stays watched for the rest of this
        // test, and the watched-state searches below rely on that.
        Assert.Equal(0, row.Content.SetFileWatchedFlag(true));
        Assert.False(row.IsNew);

        // a registered preset
        Assert.Equal(0, search.RegistSearchCondition("ニュース", new CommonSearchCondition { KeyWords = { "news" } }));
        list.UpdateSearchCondition(search.GetRegisteredSearchCondition("ニュース"), string.Empty);
        Assert.Equal(new[] { "Evening News", "Night News" }, Titles(list));

        // a detailed search: keyword, exclusion and watched state
        list.UpdateSearchCondition(new CommonSearchCondition { KeyWords = { "News" }, IsWatchingtype = CommonSearchCondition.IsWatchingType.BeforeWatch }, string.Empty);
        Assert.Equal(new[] { "Evening News" }, Titles(list));
        // A keyword with a leading minus excludes titles that contain it, and of the unwatched
        // recordings only Drama lacks News.
        list.UpdateSearchCondition(new CommonSearchCondition { KeyWords = { "-News" }, IsWatchingtype = CommonSearchCondition.IsWatchingType.BeforeWatch }, string.Empty);
        Assert.Equal(new[] { "Drama" }, Titles(list));
        list.UpdateSearchCondition(new CommonSearchCondition { IsWatchingtype = CommonSearchCondition.IsWatchingType.AfterWatch }, string.Empty);
        Assert.Equal(new[] { "Night News" }, Titles(list));
        // No recording in the data file matches a failed record result, so the list comes out
        // empty.
        list.UpdateSearchCondition(new CommonSearchCondition { RecordResulttype = CommonSearchCondition.RecordResultType.Fail }, string.Empty);
        Assert.Empty(Titles(list));
    }

    [Fact]
    public void EmptyKeywordsAreSkippedAndTheTypedKeywordNarrowsTheSelectedCondition()
    {
        var list = new ContentsListManager(Search());
        var news = new CommonSearchCondition { KeyWords = { "News" } };

        list.UpdateSearchCondition(new CommonSearchCondition(), null);
        Assert.Equal(3, list.FilteredContents.Count);
        // consecutive and trailing spaces (ASCII and full-width) give empty keywords, which are not searched for
        list.UpdateSearchCondition(new CommonSearchCondition { KeyWords = { "", "News" } }, "Evening　 ");
        Assert.Equal(new[] { "Evening News" }, Titles(list));
        // No title contains both News and Drama, so the typed keyword narrows the preset to
        // nothing instead of replacing it.
        list.UpdateSearchCondition(news, "Drama");
        Assert.Empty(Titles(list));
        // the preset's own condition is left as it was
        Assert.Equal(new[] { "News" }, news.KeyWords);
    }

    [Fact]
    public void SearchConditionsAreSavedReadBackOverwrittenAndDeleted()
    {
        var search = Search();
        var condition = new CommonSearchCondition
        {
            KeyWords = { "News", "-Night" },
            Broadcasttype = CommonSearchCondition.BroadcastType.BS,
            IsWatchingtype = CommonSearchCondition.IsWatchingType.BeforeWatch,
        };
        condition.Genre.GenreCode = 3;
        condition.BroadcastStaionEx.ServiceId = 101;
        condition.BroadcastStaionEx.ServiceName = "BS 1";
        Assert.Equal(0, search.RegistSearchCondition("mine", condition));
        Assert.Equal(0, search.RegistSearchCondition("other", new CommonSearchCondition()));

        // Reading goes through a new store instance and a new search view model, so the values
        // below come back through the store and not from the object that saved them.
        DbFolder.NewInstance();
        CommonSearchCondition read = Search().GetRegisteredSearchCondition("mine");
        Assert.Equal(new[] { "News", "-Night" }, read.KeyWords);
        Assert.Equal(CommonSearchCondition.BroadcastType.BS, read.Broadcasttype);
        Assert.Equal(CommonSearchCondition.IsWatchingType.BeforeWatch, read.IsWatchingtype);
        Assert.Equal(3, read.Genre.GenreCode);
        // The sub-genre was never set, and it reads back as 255.
        Assert.Equal(255, read.Genre.SubGenreCode);
        Assert.Equal(101, read.BroadcastStaionEx.ServiceId);
        Assert.Equal("BS 1", read.BroadcastStaionEx.ServiceName);

        // the same name overwrites in place; up to 20 are kept
        Assert.Equal(0, search.RegistSearchCondition("mine", new CommonSearchCondition { KeyWords = { "Drama" } }));
        // With mine and other already stored, this loop adds c2 to c19, eighteen more, which makes
        // twenty in all, so the next name is refused.
        for (int i = 2; i < 20; i++)
        {
            Assert.Equal(0, search.RegistSearchCondition("c" + i, new CommonSearchCondition()));
        }
        Assert.NotEqual(0, search.RegistSearchCondition("one too many", new CommonSearchCondition()));
        // Deleting other brings the count to 19, and deleting it a second time reports a non-zero
        // failure.
        Assert.Equal(0, search.DeleteRegisteredSearchCondition("other"));
        Assert.NotEqual(0, search.DeleteRegisteredSearchCondition("other"));

        DbFolder.NewInstance();
        var names = Search().RegisteredSearchConditions.Values.ToList();
        Assert.Equal(19, names.Count);
        // The overwritten mine keeps first place and holds only its new keyword.
        Assert.Equal("mine", names[0].Key);
        Assert.Equal(new[] { "Drama" }, names[0].Value.KeyWords);
        Assert.DoesNotContain(names, p => p.Key == "other");
    }

    [Fact]
    public void ItemsPutOnTheWritingListAreHandedToTheWriter()
    {
        var list = new ContentsListManager(Search());
        list.UpdateSearchCondition(new CommonSearchCondition(), string.Empty);
        var writer = new WriterViewModel(null);

        writer.AddContents(list.FilteredContents);
        // Adding the first recording again still leaves three items, so an item already on the
        // list is not added twice.
        writer.AddContents(list.FilteredContents.Take(1));
        Assert.Equal(3, writer.WriteItems.Count);
        writer.SelectedWriteItems = writer.WriteItems.Where(item => item.Title == "Drama").ToList();
        writer.RemoveContentsCommand.Execute(null);
        Assert.Equal(new[] { "Evening News", "Night News" }, writer.WriteItems.Select(item => item.Title).OrderBy(t => t));

        // Once items are listed the command can run, and writing hands them over and leaves the
        // list empty.
        Assert.True(writer.WriteCommand.CanExecute(null));
        writer.WriteCommand.Execute(null);
        Assert.Empty(writer.WriteItems);
    }
}
