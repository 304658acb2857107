using BRIVATIA.Bend.Admin.Pages;
using BRIVATIA.Bend.Admin.Pages.Bookkeeping;
using BRIVATIA.Bend.Admin.Pages.GamePages;
using Belvarel.Blazor.Components;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BRIVATIA.Bend.Admin.Tests;

/// <summary>
/// The statistics screens through their pages and API against two stand-ins, signed in on both:
/// figures the pages work out from the data, their interval parsing and zero denominators.
/// </summary>
public class StatisticsScreensTests : AppContext
{
    // The pickers' texts (js/app.js): with time on Players and Casinos, days only on the others.
    private const string Always = "1.1.2020 0:00 - 31.12.2030 23:59", AlwaysDays = "1.1.2020 - 31.12.2030";
    /// <summary>
    /// The dates the Always pickers start and end on, without their times.
    /// </summary>
    private static readonly DateTime From = new(2020, 1, 1), To = new(2030, 12, 31);

    /// <summary>
    /// Two endpoints, both signed in, so pages that sum over endpoints count each one.
    /// </summary>
    public StatisticsScreensTests() : base(endpoints: 2)
    {
        DefaultWaitTimeout = TimeSpan.FromSeconds(10);
        // A constructor cannot await, so the sign-in is waited on.
        API.Login("superadmin", "Super123!", null).Wait();
    }

    /// <summary>
    /// Currency text in the current culture, as the pages write it.
    /// </summary>
    private static string Money(decimal amount) => amount.ToString("C2");

    /// <summary>
    /// The last cell of the first row whose first cell reads the label.
    /// </summary>
    private static string Row<T>(IRenderedComponent<T> page, string label) where T : IComponent =>
        page.FindAll("tr").First(r => r.FirstElementChild.TextContent.Trim() == label).LastElementChild.TextContent;

    [Fact]
    public async Task DashboardAddsUpTheMonthsBetOfEveryGameInTheChosenCurrency()
    {
        // What the layout's currency choice stores, and what the reload after it reads.
        await API.SetChosenCurrencyToLocalStorage("EUR");
        // Reloading the token also rereads the chosen currency from local storage.
        await API.LoadTokenFromLocalStorage();
        // Summed in the base currency; the page's figure is this sum divided by 24.35.
        var bet = (await API.GetDailyBet()).Sum(g => g.BetThisMonth);

        var page = Render<Dashboard>();

        Assert.Equal("EUR", API.ChosenCurrency.Code);
        // The weekly chart loads last.
        page.WaitForAssertion(() =>
        {
            Assert.False(page.Instance.IsLoading10Weeks);
            Assert.Contains(Money(bet / 24.35m), page.FindAll("span.text-bold").Select(s => s.TextContent));
        });
    }

    [Fact]
    public async Task PlayerDetailShowsTheLoginAndWinOverTheChosenInterval()
    {
        var page = Render<Players>(p => p.Add(x => x.ChosenPlayer, "101"));
        page.WaitForAssertion(() => Assert.Equal("alice", page.Find("#playerID").GetAttribute("value")));

        Act(page, () => page.Find("#selectedInterval").Change(Always));

        // The picker's end of "23:59" turns into To plus 23 h 59 min.
        var detail = await API.GetPlayersDetailBendStats(From, To.AddHours(23).AddMinutes(59), "101");
        Assert.Equal((From, To.AddHours(23).AddMinutes(59)), (page.Instance.DateFrom, page.Instance.DateTo));
        // The retention loads last.
        page.WaitForAssertion(() =>
        {
            Assert.NotNull(page.Instance.PlayerRetentionData);
            // Win = Bet − Netto − Jackpot.
            Assert.Equal(Money(detail.Bet - detail.Netto - detail.Jackpot), Row(page, "Win"));
        });
    }

    [Fact]
    public async Task GameCompareSumsAMultigamesGamesAndShowsSpinsPerSession()
    {
        var summaries = await API.GetGameDetailSummaries(From, To);
        var page = Render<GameCompare>();
        page.WaitForAssertion(() => Assert.Contains("Fruit Pack", page.Find("#modal-select-games").TextContent));

        Act(page, () => page.Find("#selectedInterval").Change(AlwaysDays));
        page.WaitForAssertion(() => Assert.Equal((summaries[0].Spins / summaries[0].Sessions).ToString("N0"), page.Find("#summaryGames tbody td:last-child").TextContent));
        Act(page, () => page.FindAll("#modal-select-games label").Single(l => l.TextContent == "Fruit Pack").PreviousElementSibling.Change(true));
        // Kept by reference, so the reload after the click shows as a new object.
        var summary = page.Instance.BendStats_GameCompareSummary;
        Act(page, () => page.Find("#modal-select-games .modal-footer button").Click());

        // The summary loads last.
        page.WaitForAssertion(() => Assert.NotSame(summary, page.Instance.BendStats_GameCompareSummary));
        // The Fruit Pack multigame groups LuckyReels and FruitChain, and its chart label is
        // written without the space.
        var fruitPack = summaries.Where(s => s.GameName is "LuckyReels" or "FruitChain").Sum(s => s.Netto);
        Assert.Equal(fruitPack, page.Instance.GameStatisticsData.Single().Sum());
        Assert.Equal("FruitPack", page.Instance.GameStatisticsDataLabels.Single());

        // Unticked again, the next statistic has no series to draw.
        Act(page, () => page.FindAll("#modal-select-games label").Single(l => l.TextContent == "Fruit Pack").PreviousElementSibling.Change(false));
        Act(page, () => page.Find("#playerStatisticsSelect").Change("Bet"));
        page.WaitForAssertion(() => Assert.Empty(page.Instance.GameStatisticsData));
    }

    [Fact]
    public async Task GameCompareReloadsItsGamesWhenADialogClosesKeepingTheTicksAndNotOnceLeft()
    {
        var modal = Services.GetRequiredService<Belvarel.Blazor.Components.ModalService>();
        var left = Render<GameCompare>();
        WaitForDialogHandlerOf(left.Instance);
        var (leftPage, leftGames) = (left.Instance, left.Instance.GamesList);
        await DisposeComponentsAsync();

        var page = Render<GameCompare>();
        page.WaitForAssertion(() => Assert.Contains("Fruit Pack", page.Find("#modal-select-games").TextContent));
        WaitForDialogHandlerOf(page.Instance);
        Act(page, () => page.FindAll("#modal-select-games label").Single(l => l.TextContent == "Fruit Pack").PreviousElementSibling.Change(true));
        var multigames = page.Instance.MultigamesList;
        // Shown and closed inside Act, so the close handlers run on the renderer's dispatcher.
        Act(page, () => { modal.ShowMessage("Note", ""); modal.Close(); });

        page.WaitForAssertion(() =>
        {
            Assert.NotSame(multigames, page.Instance.MultigamesList);
            // The values are keyed by the reloaded list, not by the earlier one.
            Assert.Equal(page.Instance.MultigamesList, page.Instance.MultigamesValues.Keys);
            Assert.True(page.FindAll("#modal-select-games label").Single(l => l.TextContent == "Fruit Pack").PreviousElementSibling.HasAttribute("checked"));
        });
        Assert.Same(leftGames, leftPage.GamesList);
    }

    [Fact]
    public async Task GameDetailReloadsTheTotalForTheChosenDaysAndAGameWithoutSessionsDividesByOne()
    {
        var page = Render<GameDetail>(p => p.Add(x => x.SelectedGame, "LuckyReels"));
        page.WaitForElement("#gameDetailTable");

        Act(page, () => page.Find("#selectedIntervalNoTime").Change(AlwaysDays));
        // With days only, DateTo is the last tick of the end day: 31.12.2030 23:59:59.9999999.
        Assert.Equal(To.AddDays(1).AddTicks(-1), page.Instance.DateTo);

        var total = await API.GetGameDetailSummary(From, To, "LuckyReels");
        page.WaitForAssertion(() => Assert.Equal(Money(total.Bet - total.Netto), Row(page, "Win")));

        var unplayed = Render<GameDetail>(p => p.Add(x => x.SelectedGame, "OldSlot"));
        // OldSlot has no sessions; dividing by one instead of zero gives "0".
        unplayed.WaitForAssertion(() => Assert.Equal("0", Row(unplayed, "Spins per Session")));
    }

    [Fact]
    public async Task GameDetailShowsItsGamesReloadedWhenADialogClosesAndNotOnceLeft()
    {
        var modal = Services.GetRequiredService<Belvarel.Blazor.Components.ModalService>();
        var left = Render<GameDetail>(p => p.Add(x => x.SelectedGame, "LuckyReels"));
        WaitForDialogHandlerOf(left.Instance);
        var (leftPage, leftGames) = (left.Instance, left.Instance.GamesList);
        await DisposeComponentsAsync();

        var page = Render<GameDetail>(p => p.Add(x => x.SelectedGame, "LuckyReels"));
        page.WaitForAssertion(() => Assert.False(page.Instance.IsLoadingTotal));
        WaitForDialogHandlerOf(page.Instance);
        // Read on the renderer's dispatcher, after the renders the loading asked for.
        var (games, renders) = (page.Instance.GamesList, 0);
        // The render count is read on the dispatcher just before the dialog, so any later render
        // is one caused by the close.
        Act(page, () => { renders = page.RenderCount; modal.ShowMessage("Note", ""); modal.Close(); });

        page.WaitForAssertion(() => Assert.True(page.Instance.GamesList != games && page.RenderCount > renders));
        Assert.Same(leftGames, leftPage.GamesList);
    }

    [Fact]
    public async Task CasinosAddUpEverySignedInEndpointAndARowOpensItsBookkeeping()
    {
        // The sign-in on the second endpoint is saved after Login has returned.
        SpinWait.SpinUntil(() => Endpoints.All(e => Storage.GetValueOrDefault("PrevSessions", "").Contains(e)), 10000);
        // One endpoint's weekly bet; the page adds up both endpoints, so it is expected twice.
        var weekBet = (await API.GetCasinoSummaryWeek()).Sum(w => w.Bet);
        var page = Render<Casinos>();

        page.WaitForAssertion(() =>
        {
            Assert.False(page.Instance.IsLoadingMonths);
            Assert.Equal(Money(2 * weekBet), page.Find("span.text-bold").TextContent);
        });
        Act(page, () => page.Find("#selectedInterval").Change(Always));
        // The wide interval lists six rows.
        page.WaitForAssertion(() => Assert.Equal(6, page.FindAll("#summaryGames tbody tr").Count));

        var navigation = Services.GetRequiredService<NavigationManager>();
        // Row 1 is SilverMoon's.
        Act(page, () => page.FindAll("#summaryGames tbody tr")[1].Click());
        // The test double applies a navigation on the renderer's dispatcher.
        SpinWait.SpinUntil(() => navigation.Uri.EndsWith("/bookkeeping/summary/SilverMoon"), 5000);
        Assert.EndsWith("/bookkeeping/summary/SilverMoon", navigation.Uri);
    }

    [Fact]
    public async Task BookkeepingSummaryTotalsTheLastSixMonthsOfTheChosenCasino()
    {
        // The first day of the month five back: together with the current month, six months.
        var start = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-5);
        var bet = (await API.GetCasinoSummaryMonth(2)).Where(m => m.IntervalStartDate >= start).Sum(m => m.Bet);

        var page = Render<Summary>(p => p.Add(x => x.SelectedCasino, "SilverMoon"));

        page.WaitForAssertion(() => Assert.Equal(Money(bet), page.FindAll("span.text-bold")[1].TextContent));
        Assert.Equal("SilverMoon", page.Find("h3.card-title").TextContent);
    }

    [Fact]
    public async Task FreeRoundsListTheCasinosMonthsAndEachGamesReturn()
    {
        var lastMonth = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-1);
        var months = await API.GetCasinoTotalFreeSpins(1);
        // From the first day of last month to the last tick of today.
        var game = (await API.GetGameDetailSummariesFreeRounds(lastMonth, DateTime.Now.Date.AddDays(1).AddTicks(-1))).First();

        var page = Render<FreeRounds>(p => p.Add(x => x.SelectedCasino, "GoldenStar"));

        page.WaitForAssertion(() => Assert.Equal(months.Count, page.FindAll("table")[1].QuerySelectorAll("tbody tr").Length));
        // RTP = Win / Bet, written with one decimal place as a percentage.
        Assert.Equal((game.Win / game.Bet).ToString("P1"), page.Find("#summaryGames tbody td:nth-child(5)").TextContent);

        // The RTP header sorts the months by their RTP, a second click the other way round.
        IEnumerable<string> Rtps() => page.FindAll("table")[1].QuerySelectorAll("tbody td:nth-child(5)").Select(td => td.TextContent);
        // Header 4 is the fifth column, RTP.
        Act(page, () => page.FindAll("table")[1].QuerySelectorAll("th")[4].Click());
        Assert.Equal(months.OrderBy(m => m.RTP).Select(m => m.RTP.ToString("P1")), Rtps());
        Act(page, () => page.FindAll("table")[1].QuerySelectorAll("th")[4].Click());
        Assert.Equal(months.OrderByDescending(m => m.RTP).Select(m => m.RTP.ToString("P1")), Rtps());
    }

    [Fact]
    public async Task PlayerRetentionChartsTheAverageBetInTheChosenCurrency()
    {
        await API.SetChosenCurrencyToLocalStorage("EUR");
        await API.LoadTokenFromLocalStorage();
        var page = Render<Players>(p => p.Add(x => x.ChosenPlayer, "101"));
        page.WaitForAssertion(() => Assert.Equal("alice", page.Find("#playerID").GetAttribute("value")));
        Act(page, () => page.Find("#selectedInterval").Change(Always));
        page.WaitForAssertion(() => Assert.NotNull(page.Instance.PlayerRetentionData));

        Act(page, () => page.Find("#playerRetentionSelect").Change(nameof(PlayersPage.PlayerRetentionType.AvgBet)));

        var weeks = await API.GetPlayersRetentionBendStats(From, To.AddHours(23).AddMinutes(59), "Week", "101");
        // The retention shows each week's average bet divided by 24.35, compared exactly as
        // decimals.
        page.WaitForAssertion(() => Assert.Equal(weeks.Max(w => w.AvgBet) / 24.35m, page.Instance.PlayerRetentionData.Max()));
    }

    [Fact]
    public async Task PagesLeftBehindNoLongerReloadWhenADialogCloses()
    {
        IRenderedComponent<Summary> Summary() => Render<Summary>(p => p.Add(x => x.SelectedCasino, "SilverMoon"));
        var (left, leftDashboard) = (Summary(), Render<Dashboard>());
        left.WaitForAssertion(() => Assert.False(left.Instance.IsLoadingMonths));
        leftDashboard.WaitForAssertion(() => Assert.False(leftDashboard.Instance.IsLoading10Weeks));
        var (summary, dashboard) = (left.Instance, leftDashboard.Instance);
        await DisposeComponentsAsync();
        var (openSummary, openDashboard) = (Summary(), Render<Dashboard>());
        openSummary.WaitForAssertion(() => Assert.False(openSummary.Instance.IsLoadingMonths));
        openDashboard.WaitForAssertion(() => Assert.False(openDashboard.Instance.IsLoading10Weeks));
        // Marker values a reload overwrites, set on the left pages and the open ones alike.
        summary.chosenCasino = openSummary.Instance.chosenCasino = null;
        dashboard.ActiveSessions = openDashboard.Instance.ActiveSessions = -1;

        var modal = Services.GetRequiredService<ModalService>();
        _ = modal.ShowMessage("Saved", "");
        modal.Close();

        // The pages still open reload; those left behind, whose handlers would run first, do not.
        openSummary.WaitForAssertion(() => Assert.NotNull(openSummary.Instance.chosenCasino));
        openDashboard.WaitForAssertion(() => Assert.NotEqual(-1, openDashboard.Instance.ActiveSessions));
        Assert.Null(summary.chosenCasino);
        Assert.Equal(-1, dashboard.ActiveSessions);
    }
}

/// <summary>A player's weekly rounds with a week between that has none.</summary>
public class PlayerRetentionTests : AppContext
{
    public PlayerRetentionTests() : base(dataPath: WriteData())
    {
    }

    // Rounds on Monday noon of last week (bet 10 and 20, nothing won) and of the week three back.
    private static string WriteData()
    {
        // weeksBack 1 and 3 leave the week two back without rounds.
        string Session(int weeksBack) => $$"""
            {"idSession": "{{Guid.NewGuid()}}", "idCasino": 1, "idPlayer": 103, "gameName": "LuckyReels",
             "datetimeCreated": "{{PlayersPage.ThisWeek.AddDays(1 - 7 * weeksBack).AddHours(12):s}}", "datetimeClosed": "{{PlayersPage.ThisWeek.AddDays(1 - 7 * weeksBack).AddHours(13):s}}",
             "Rounds": [{"Bet": 10, "Win": 0}, {"Bet": 20, "Win": 0}]}
            """;
        var path = Path.Combine(Path.GetTempPath(), "player-retention.json");
        File.WriteAllText(path, $$"""
            {"Users": [{"Id": 1, "Login": "superadmin", "Password": "Super123!", "Role": 2}], "Casinos": [{"idCasino": 1, "casinoName": "C"}],
             "Players": [{"Id": 103, "Login": "carol"}], "Currencies": [{"Code": "CZK", "Rate": 1, "Amount": 1}], "Sessions": [{{Session(1)}}, {{Session(3)}}]}
            """);
        return path;
    }

    [Fact]
    public void WeekToWeekChangeCountsAWeekWithoutRoundsAsZero()
    {
        API.Login("superadmin", "Super123!", null).Wait();
        var page = Render<Players>(p => p.Add(x => x.ChosenPlayer, "103"));
        page.WaitForElement("#selectedInterval");

        Act(page, () => page.Find("#selectedInterval").Change("1.1.2020 0:00 - 31.12.2030 23:59"));

        // From nothing two weeks back to last week's rounds: its whole netto, and +100 % spins.
        page.WaitForAssertion(() => Assert.Equal((30m, 100m), (page.Instance.PreviousWeekProgressRetention.Netto, page.Instance.PreviousWeekProgressRetention.Spins)));
    }
}

/// <summary>Rounds in the last two weeks and months, but none yet in the current week or month.</summary>
public class SummaryProgressTests : AppContext
{
    public SummaryProgressTests() : base(dataPath: WriteData())
    {
        API.Login("superadmin", "Super123!", null).Wait();
    }

    // Casino A: one round in the month two back, three in the last month; casino B: one round in the
    // week two back, two in the last week; each a bet of 10 that won nothing.
    private static string WriteData()
    {
        // Each session runs from noon to one o'clock of the given day.
        string Session(int casino, DateTime day, int rounds) => $$"""
            {"idSession": "{{Guid.NewGuid()}}", "idCasino": {{casino}}, "idPlayer": 101, "gameName": "LuckyReels",
             "datetimeCreated": "{{day.AddHours(12):s}}", "datetimeClosed": "{{day.AddHours(13):s}}",
             "Rounds": [{{string.Join(", ", Enumerable.Repeat("""{"Bet": 10, "Win": 0}""", rounds))}}]}
            """;
        var path = Path.Combine(Path.GetTempPath(), "summary-progress.json");
        File.WriteAllText(path, $$"""
            {"Users": [{"Id": 1, "Login": "superadmin", "Password": "Super123!", "Role": 2}],
             "Casinos": [{"idCasino": 1, "casinoName": "A"}, {"idCasino": 2, "casinoName": "B"}],
             "Players": [{"Id": 101, "Login": "alice"}], "Currencies": [{"Code": "CZK", "Rate": 1, "Amount": 1}],
             "Sessions": [{{Session(1, CasinosPage.ThisMonth.AddMonths(-2).AddDays(1), 1)}}, {{Session(1, CasinosPage.ThisMonth.AddMonths(-1).AddDays(1), 3)}},
                          {{Session(2, CasinosPage.ThisWeek.AddDays(-13), 1)}}, {{Session(2, CasinosPage.ThisWeek.AddDays(-6), 2)}}]}
            """);
        return path;
    }

    [Fact]
    public void BookkeepingComparesTheLastMonthWithTheOneBeforeWhicheverWeekStatisticIsChosen()
    {
        var page = Render<Summary>(p => p.Add(x => x.SelectedCasino, "A"));
        // Bet from 10 to 30: +200 %.
        page.WaitForAssertion(() => Assert.Equal(2m, page.Instance.MonthStatisticsRatio));

        Act(page, () => page.Find("#casinoStatisticsSelectWeek").Change(nameof(BookkeepingSummaryPage.CasinoStatisticsType.Netto)));

        page.WaitForAssertion(() => Assert.Equal("Netto", page.Instance.ChosenStatisticVisual));
        // The month ratio ignores the week statistic chosen.
        Assert.Equal(2m, page.Instance.MonthStatisticsRatio);
    }

    [Fact]
    public void CasinosAndDashboardCompareTheLastWeekWithTheOneBeforeAtFirstView()
    {
        // Bet from 10 to 20: +100 %.
        var casinos = Render<Casinos>();
        // A ratio of 1 is +100 %.
        casinos.WaitForAssertion(() => Assert.Equal(1m, casinos.Instance.WeekStatisticsRatio));
        var dashboard = Render<Dashboard>();
        dashboard.WaitForAssertion(() => Assert.Equal(1m, dashboard.Instance.WeekStatisticsRatio));
    }
}
