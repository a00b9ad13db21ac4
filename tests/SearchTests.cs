/*
 * Drives the programme and recording searches of the view models against a ModelSession over the
 * simulated receiver, with a 07:00 drama for tomorrow added to the session's programmes.
 * WithSearch initializes the model, scans the terrestrial channels for Tokyo and stores the first
 * channels as favourites before building the ProgramListViewModel whose search view model each
 * check receives. Found turns a search into sorted event names, so assertions do not depend on the
 * order of the results. Condition builds conditions the way the search window does, and the
 * recording test builds and removes a partition folder of its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.DTV_X.ViewModel;
using Xunit;

/// <summary>
/// The programme search (SearchProgramListViewModel under ProgramListViewModel) over the model and the simulated
/// receiver, as the remote UI and the auto-reservation task call it; the list screen's GetSearchResult(condition)
/// shows its result under MainWindowViewModel's lock (WPF), which does not load under Mono.
/// </summary>
[Collection(DbFolder.Collection)]
public class SearchTests
{
    /// <summary>
    /// Tomorrow's programmes besides those of ModelSession: a morning drama on the first channel
    /// </summary>
    const string MorningDrama =
        "<Program BroadcastType='TR' ServiceId='1024' EventId='3' Day='1' Start='07:00' Duration='30' Genre='0x61' Name='Morning Drama' Description='d' />";

    public SearchTests(DbFolder folder)
    {
        // xUnit builds a new instance for each test, so the store folder shared by the collection
        // is emptied before every test.
        folder.Clear();
    }

    /// <summary>
    /// Scans the terrestrial channels, makes the first favourite ones and runs the check on the search view model
    /// </summary>
    static void WithSearch(int favourites, System.Action<SearchProgramListViewModel> check)
    {
        using (var session = new ModelSession(extra: MorningDrama))
        {
            Assert.Equal(PixResult.EDTV_SUCCESS, session.InitializeResult);
            session.WaitFor(AppEvent.InitializeComplete);
            // The scan must finish, signalled by ChannelScanComplete, before the service list is
            // read, because the favourites are taken from that list.
            Assert.Equal(PixResult.EDTV_SUCCESS, session.Model.IScan.StartChannelScan(BroadcastTypes.TR, AreaCode.Tokyo, true));
            session.WaitFor(AppEvent.ChannelScanComplete);
            List<ChannelInfo> channels;
            Assert.Equal(PixResult.EDTV_SUCCESS, session.Model.IProgram.GetServiceList(BroadcastTypes.TR, out channels));
            // Favourites are stored before the view model is built; the result list keeps only
            // their programmes, while the count covers every channel.
            session.Model.IAppSetting.FavoriteChannelList = channels.Take(favourites).ToList();
            check(new ProgramListViewModel(null).SearchProgramListViewModel);
        }
    }

    static string[] Found(SearchProgramListViewModel search, CommonSearchCondition condition)
    {
        List<ContentMetadata> found;
        Assert.Equal(ResultCode.SUCCESS, search.GetSearchResult(condition, out found));
        // Sorting the names makes each assertion independent of the order the search returns; a
        // duplicate would still show twice.
        return found.Select(c => c.EventName).OrderBy(t => t).ToArray();
    }

    /// <summary>
    /// The tests pass 255 for genre and sub-genre when nothing is to be narrowed, and they expect
    /// such a condition to match every genre.
    /// </summary>
    static CommonSearchCondition Condition(string keywords, byte genre = 255, CommonSearchCondition.TimeZone time = CommonSearchCondition.TimeZone.All, byte subGenre = 255)
    {
        // as the search window splits its free word
        return new CommonSearchCondition { KeyWords = keywords.Split(' ', '　').ToList(), Genre = new Genre(genre, subGenre), Timezone = time };
    }

    [Fact]
    public void ARegisteredConditionPicksTheProgrammesOfTheScannedListOnKeywordGenreAndTime()
    {
        WithSearch(2, search =>
        {
            // The condition is registered under a name and read back by that name; the Night time
            // zone leaves out the 07:00 Morning Drama.
            Assert.Equal(ErrorCode.ERR_SUCCESS, search.RegistSearchCondition("evening drama", Condition("drama", 6, CommonSearchCondition.TimeZone.Night)));
            Assert.Equal(new[] { "Drama" }, Found(search, search.GetRegisteredSearchCondition("evening drama")));

            // Matching ignores case and finds the word inside a title, so "DRAMA" picks both
            // "Drama" and "Morning Drama".
            Assert.Equal(new[] { "Drama", "Morning Drama" }, Found(search, Condition("DRAMA")));
            Assert.Equal(new[] { "Science" }, Found(search, Condition("", 5)));
            // Genre 6 with sub-genre 1 narrows the result to one of the two dramas.
            Assert.Equal(new[] { "Morning Drama" }, Found(search, Condition("", 6, subGenre: 1)));
            // The Morning time zone with any genre leaves only the programme starting at 07:00.
            Assert.Equal(new[] { "Morning Drama" }, Found(search, Condition("", 255, CommonSearchCondition.TimeZone.Morning)));
        });
    }

    [Fact]
    public void EmptyKeywordsAreSkippedAndALeadingMinusExcludesAWord()
    {
        WithSearch(2, search =>
        {
            // The single empty keyword from "" is skipped, so every programme on the two favourite
            // channels is found.
            Assert.Equal(new[] { "Drama", "Morning Drama", "News", "Science" }, Found(search, Condition("")));
            // The empty and null entries are dropped, leaving only "news" to match.
            Assert.Equal(new[] { "News" }, Found(search, new CommonSearchCondition { KeyWords = new List<string> { "news", "", null } }));
            // A leading minus turns the word into an exclusion, so both titles containing "drama"
            // go.
            Assert.Equal(new[] { "News", "Science" }, Found(search, Condition("-drama")));
        });
    }

    [Fact]
    public void TheListKeepsTheFavouriteChannelsWhileTheCountTakesAllAndANullConditionIsRefusedOnlyByTheCount()
    {
        WithSearch(1, search =>
        {
            // With one favourite channel the list holds that channel's three programmes, while the
            // count is 4, covering every channel.
            Assert.Equal(new[] { "Drama", "Morning Drama", "News" }, Found(search, Condition("")));
            uint count;
            Assert.Equal(ResultCode.SUCCESS, search.GetSearchCount(Condition(""), out count));
            Assert.Equal(4u, count);

            List<ContentMetadata> found;
            // A null condition is answered with SUCCESS and an empty list, while the count refuses
            // it with InvalidParameter.
            Assert.Equal(ResultCode.SUCCESS, search.GetSearchResult(null, out found));
            Assert.Empty(found);
            Assert.Equal(ResultCode.InvalidParameter, search.GetSearchCount(null, out count));
        });
    }

    [Fact]
    public void ARecordingSearchPicksTheRecordingsOnKeywordAndWatchedState()
    {
        // A unique folder under the temp directory serves as the partition path and is deleted in
        // finally, even when an assertion fails.
        string drive = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(drive);
        try
        {
            using (var session = new ModelSession(extra: "<Partition Path='" + drive + "'><Content Title='Evening News' /><Content Title='Drama' /></Partition>"))
            {
                session.WaitFor(AppEvent.InitializeComplete);
                var search = new ContentsListViewModel(null).SearchContentsListViewModel;
                Func<CommonSearchCondition, string[]> found = condition =>
                {
                    List<ContentMetadata> list;
                    // The recording search reports success as 0, not as a ResultCode.
                    Assert.Equal(0, search.GetSearchResult(condition, out list));
                    return list.Select(c => c.RecordTitle).OrderBy(t => t).ToArray();
                };

                Assert.Equal(new[] { "Evening News" }, found(Condition("news")));
                List<ContentMetadata> all;
                // An unfiltered search yields the Drama recording's metadata, which is then marked
                // as watched.
                search.GetSearchResult(Condition(""), out all);
                Assert.Equal(PixResult.EDTV_SUCCESS, all.Single(c => c.RecordTitle == "Drama").SetFileWatchedFlag(true));
                var unwatched = Condition("");
                // BeforeWatch keeps only recordings not yet watched, so the Drama marked above
                // drops out.
                unwatched.IsWatchingtype = CommonSearchCondition.IsWatchingType.BeforeWatch;
                Assert.Equal(new[] { "Evening News" }, found(unwatched));
            }
        }
        finally
        {
            Directory.Delete(drive, true);
        }
    }
}
