/*
 * Renders the admin's session screens and the router against the test back end after signing in,
 * and checks what they show from its data. Most steps run inside WaitForAssertion because pages
 * load and re-render asynchronously, and a click or change meeting a render from a load is simply
 * tried again. Some tests watch side effects instead: the dialog service's close handlers, the
 * navigation URI and the saved token. Two classes write their own data file and pass it to
 * AppContext, so their back end serves only that data.
 */
using Belvarel.Blazor.Components;
using BRIVATIA.Bend.Admin.Pages;
using BRIVATIA.Bend.Admin.Pages.Sessions;
using BRIVATIA.Bend.Admin.Routing;
using BRIVATIA.Bend.Admin.Shared.Cards;
using BRIVATIA.Bend.Shared;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BRIVATIA.Bend.Admin.Tests;

/// <summary>Devices, session, table and access-denied screens against the stand-in's data.</summary>
public class SessionScreensTests : AppContext
{
    [Fact]
    public async Task DevicesGroupParsedAgentsAndKeepAndroidAndIosOutOfDesktop()
    {
        await API.Login("superadmin", "Super123!", null);
        var cache = Services.GetRequiredService<UserAgentCache>();
        var page = Render<Device>();
        // The first load finds the agents unparsed; the cache parses them in the background.
        page.WaitForAssertion(() => Assert.Contains("Other", page.Find("#desktop_devices").TextContent));
        // The cache is polled until nothing is left to parse, for at most 100 × 100 ms, before the
        // page is submitted again.
        for (var i = 0; i < 100 && cache.GetToParseCount() > 0; i++)
        {
            await Task.Delay(100);
        }

        // Submit reloads the statistics, this time with the parsed agents.
        page.WaitForAssertion(() => page.FindAll("button").First(b => b.TextContent.Trim() == "Submit").Click());

        // Three Windows Chrome sessions (22 rounds); the Android and iPhone ones are mobile.
        page.WaitForAssertion(() => Assert.Equal(new[] { "Windows 10_Chrome", "22", "9" },
            page.FindAll("#desktop_devices tbody td").Take(3).Select(td => td.TextContent)), TimeSpan.FromSeconds(5));
        Assert.Equal(2, page.FindAll("#mobile_devices tbody tr").Count);
    }

    [Fact]
    public async Task SessionsHistoryRoundShowsTheSessionSharesAndTheReelResult()
    {
        await API.Login("superadmin", "Super123!", null);

        // sid and roundid open that session and round directly, without a search.
        var page = Render<SessionsClosed>(p => p.Add(x => x.sid, "8218d877-35f9-4722-bb73-8293b3f04703").Add(x => x.roundid, "3"));

        // Desktop only; RTP 45 won of 40 bet; autostart on in 2 of 4 rounds; no acceleration; skip always.
        page.WaitForAssertion(() => Assert.Equal(new[] { "100", "112", "50", "0", "100" },
            page.FindAll("input.knob").Select(k => k.GetAttribute("value"))));
        // The round's winning line shows in the win-lines table.
        page.WaitForAssertion(() => Assert.Contains("WinLine", page.Find(".WinlinesTable tbody").TextContent));
    }

    [Fact]
    public async Task SessionsHistoryFindsTheSessionOfARoundExternalIdAndReportsAnUnknownOne()
    {
        // The ApiError modal is rendered first, so the back end's error message has somewhere to
        // appear.
        var errors = Render<Modal>(p => p.Add(x => x.Tag, "ApiError"));
        await API.Login("superadmin", "Super123!", null);
        var page = Render<SessionsClosed>();
        // A search before the first load has ended would be overwritten by it.
        WaitForDialogHandlerOf(page.Instance);
        // Each search sets the external id and submits inside WaitForAssertion, so a render in
        // between makes it try again.
        void Search(string externalId) => page.WaitForAssertion(() =>
        {
            page.Find("#externalId").Change(externalId);
            page.FindAll("button").First(b => b.TextContent.Trim() == "Submit").Click();
        });
        // The interval is widened so that the sessions' dates fall inside it.
        page.WaitForAssertion(() => page.Find("#selectedInterval").Change("1.1.2020 0:00 - 31.12.2099 23:59"));

        Search("d6e50254-2");
        // The round's external id leads to exactly one session row, the one whose id starts with
        // d6e50254-3777.
        page.WaitForAssertion(() => Assert.StartsWith("d6e50254-3777", Assert.Single(page.FindAll("#summaryGames tbody tr")).TextContent.Trim()));

        Search("nope-1");
        // An unknown external id is reported through the ApiError modal with this message.
        errors.WaitForAssertion(() => Assert.Contains("No round with external id 'nope-1'.", errors.Markup));
    }

    [Fact]
    public async Task CardRoundAfterARouletteRoundShowsTheCardResult()
    {
        await API.Login("superadmin", "Super123!", null);
        var page = Render<SessionsClosed>(p => p.Add(x => x.sid, "d6e50254-3777-476d-b0d9-89c66e318322").Add(x => x.roundid, "2"));
        // Round 2 of this session is a roulette round, shown by its number.
        page.WaitForAssertion(() => Assert.Contains("Number: <b>9</b>", page.Markup));

        // A click may meet a render still coming from the load: then it is tried again.
        page.WaitForAssertion(() => page.Find("#selectedInterval").Change("1.1.2020 0:00 - 31.12.2099 23:59"));
        page.WaitForAssertion(() => page.FindAll("button").First(b => b.TextContent.Trim() == "Submit").Click());
        // Opens the session list, picks session 95de211b from it and then its first round, which
        // is a card round.
        page.WaitForAssertion(() => page.Find("#widget-session-list").Click());
        page.WaitForAssertion(() => page.FindAll("#summaryGames tbody tr").First(r => r.TextContent.Contains("95de211b")).Click());
        page.WaitForAssertion(() => page.FindAll("#RoundsList tbody tr")[0].Click());

        page.WaitForAssertion(() => Assert.Contains("Dealer: Q_Hearts, J_Bells", page.Markup));
        // Once the card round shows, nothing of the roulette result stays on the page.
        Assert.DoesNotContain("Number:", page.Markup);
    }

    [Fact]
    public async Task ActiveSessionTotalsComeFromItsRounds()
    {
        await API.Login("superadmin", "Super123!", null);

        // Only sid is given, so the active session opens straight away.
        var page = Render<SessionsOpen>(p => p.Add(x => x.sid, "f31ff093-17f2-491a-ab81-853a73ab4616"));

        // Bets 3 x 10, one win of 35: the house is 5 down.
        page.WaitForAssertion(() => Assert.Equal("-5", page.Find("#example3 td.table-danger").GetAttribute("title")));
    }

    [Fact]
    public async Task ActiveSessionsLeftForAnotherVisitNoLongerReloadOnADialogClose()
    {
        await API.Login("superadmin", "Super123!", null);
        var modal = Services.GetRequiredService<ModalService>();
        var first = Render<SessionsOpen>();
        // The first page must have subscribed to dialog closes before it is left; otherwise the
        // test would check nothing.
        WaitForDialogHandlerOf(first.Instance);
        var left = first.Instance;
        var leftSessions = left.BendStats_Sessions;
        // Disposing the rendered components is how the page is left; its instance and session list
        // are kept so they can be watched afterwards.
        await DisposeComponentsAsync();
        var second = Render<SessionsOpen>();
        WaitForDialogHandlerOf(second.Instance);
        var shownSessions = second.Instance.BendStats_Sessions;

        // The message's task is not awaited, so Close runs at once and raises the close handlers.
        _ = modal.ShowMessage("Note", "Closed at once.");
        modal.Close();

        // A reload of the left page, had it started with the open one's, lands within a second.
        second.WaitForAssertion(() => Assert.NotSame(shownSessions, second.Instance.BendStats_Sessions));
        await Task.Delay(1000);
        // The left page's session list is still the same object, so it did not reload.
        Assert.Same(leftSessions, left.BendStats_Sessions);
    }

    [Fact]
    public async Task MultiplayerTablesCountTablesAndSeatedPlayersFromSeatRows()
    {
        await API.Login("superadmin", "Super123!", null);

        var page = Render<MultiplayerTables>();

        // Three rows: two seats at one table, one empty table.
        page.WaitForAssertion(() => Assert.Equal(new[] { "2", "2" },
            page.FindAll(".info-box-content span[style*='x-large']").Select(s => s.TextContent)));
    }

    [Fact]
    public async Task MultiplayerTablesStopPollingOnceGone()
    {
        await API.Login("superadmin", "Super123!", null);
        var navigation = Services.GetRequiredService<NavigationManager>();
        var page = Render<MultiplayerTables>();
        // The first poll has answered before the page is left.
        page.WaitForAssertion(() => Assert.Equal("2", page.Find(".info-box-content span[style*='x-large']").TextContent));

        // The page is disposed and the user signed out, and the navigation to the dashboard gives
        // a URI that any later poll would change.
        await DisposeComponentsAsync();
        await API.Logout();
        navigation.NavigateTo("/dashboard");

        // A poll (every 5 s) after the page went would be refused without a token and lead to the login page.
        await Task.Delay(6000);
        // Still on the dashboard, so no poll ran after disposal.
        Assert.EndsWith("/dashboard", navigation.Uri);
    }

    [Fact]
    public async Task RefusedStatisticsLeadToAccessDenied()
    {
        // The support login succeeds, but the back end refuses the statistics the devices page
        // asks for.
        await API.Login("support", "Support123!", null);

        Render<Device>();

        var navigation = Services.GetRequiredService<NavigationManager>();
        // SpinUntil polls the URI for up to 5 s; the assertion after it reports a timeout.
        await Task.Run(() => SpinWait.SpinUntil(() => navigation.Uri.EndsWith("/accessDenied"), 5000));
        Assert.EndsWith("/accessDenied", navigation.Uri);
    }

    [Fact]
    public async Task ReloadedAppTakesTheRoleFromTheSavedToken()
    {
        await API.Login("superadmin", "Super123!", null);
        // The superadmin token is kept from storage, overwritten by the support login and then
        // written back, so storage and the API's state disagree.
        var saved = Storage["APIToken"];
        await API.Login("support", "Support123!", null);
        Storage["APIToken"] = saved;

        // Rendering the router makes the app read the saved token, and the role and name must
        // follow that token, not the last login.
        var router = Render<AuthenticatedRouter>(p => p.Add(x => x.Found, data => b => { }).Add(x => x.NotFound, b => { }));

        router.WaitForAssertion(() => Assert.Equal((AccessRole.SuperAdmin, "superadmin"), (API.Role, API.Username)));
    }
}

/// <summary>Sessions History over 1001 sessions of today without rounds or counted device use.</summary>
public class SessionsHistoryLimitTests : AppContext
{
    /// <summary>
    /// The base constructor gets the path of the data written below.
    /// </summary>
    public SessionsHistoryLimitTests() : base(dataPath: WriteData())
    {
    }

    private static string WriteData()
    {
        // 1001 sessions, one past the screen's limit of 1000, each with a new id, no rounds and
        // zero autostart counts.
        var sessions = Enumerable.Range(0, 1001).Select(_ => $$"""
            {"idSession": "{{Guid.NewGuid()}}", "idCasino": 1, "idPlayer": 1, "gameName": "LuckyReels", "datetimeCreated": "now-0.00:00",
             "datetimeClosed": "now-0.00:00", "deviceInfo": {"AutostartInfo": {"on": 0, "off": 0} } }
            """);
        // A fixed file in the temp folder, rewritten on each construction.
        var path = Path.Combine(Path.GetTempPath(), "sessions-history-1001.json");
        File.WriteAllText(path, $$"""
            {"Users": [{"Id": 1, "Login": "superadmin", "Password": "Super123!", "Role": 2}], "Casinos": [{"idCasino": 1, "casinoName": "C"}],
             "Currencies": [{"Code": "CZK", "Rate": 1, "Amount": 1}], "Sessions": [{{string.Join(",", sessions)}}]}
            """);
        return path;
    }

    [Fact]
    public async Task MoreThan1000SessionsAreCutWithANoticeAndEmptySessionsHaveZeroShares()
    {
        var modal = Render<Modal>();
        await API.Login("superadmin", "Super123!", null);
        var page = Render<SessionsClosed>();
        // The first load shows all 1001 rows; only a Submit applies the cut.
        page.WaitForAssertion(() => Assert.Equal(1001, page.FindAll("#summaryGames tbody tr").Count), TimeSpan.FromSeconds(10));

        page.WaitForAssertion(() => page.FindAll("button").First(b => b.TextContent.Trim() == "Submit").Click());

        // The cut is announced in the modal rendered at the start.
        modal.WaitForAssertion(() => Assert.Contains("Showing 1000 newest sessions.", modal.Markup), TimeSpan.FromSeconds(10));
        page.WaitForAssertion(() => Assert.Equal(1000, page.FindAll("#summaryGames tbody tr").Count));

        // No bet and no counted autostart: 0, not NaN.
        page.WaitForAssertion(() => page.FindAll("#summaryGames tbody tr")[0].Click());
        page.WaitForAssertion(() => Assert.Equal(new[] { "0", "0", "0", "0", "0", "0" },
            page.FindAll("input.knob").Select(k => k.GetAttribute("value"))));
    }
}

/// <summary>Sessions History over one closed Abrakadabra session of two rounds, each with its own bonus matrix.</summary>
public class AbrakadabraRoundTests : AppContext
{
    /// <summary>
    /// The same id names the session in the data and opens it on the page.
    /// </summary>
    private const string Sid = "a0a0a0a0-1111-4222-8333-944444444444";

    public AbrakadabraRoundTests() : base(dataPath: WriteData())
    {
    }

    private static string WriteData()
    {
        // Three dollar signs are needed because the JSON holds runs of two braces, which $$ would
        // read as interpolation; {{{matrix}}} puts each round's bonus matrix into RyeMatrix.
        var rounds = new[] { "[[1,2],[3,4]]", "[[5,6],[7,8]]" }.Select(matrix => $$$"""
            {"Bet": 10, "Win": 0, "Result": {"GameName": "Abrakadabra", "Results": [{"PartResults": [{"SpinMatrix": [[1,2],[3,4]], "RyeMatrix": {{{matrix}}}, "ReelActions": [], "SpinActions": []}]}]}}
            """);
        var path = Path.Combine(Path.GetTempPath(), "sessions-abrakadabra.json");
        File.WriteAllText(path, $$"""
            {"Users": [{"Id": 1, "Login": "superadmin", "Password": "Super123!", "Role": 2}], "Casinos": [{"idCasino": 1, "casinoName": "C"}],
             "Currencies": [{"Code": "CZK", "Rate": 1, "Amount": 1}], "Sessions": [{"idSession": "{{Sid}}", "idCasino": 1, "idPlayer": 1,
             "gameName": "Abrakadabra", "datetimeCreated": "now-0.01:00", "datetimeClosed": "now-0.00:30", "Rounds": [{{string.Join(",", rounds)}}]}]}
            """);
        return path;
    }

    [Fact]
    public async Task ClickedRoundHandsOnItsOwnBonusMatrix()
    {
        await API.Login("superadmin", "Super123!", null);
        var page = Render<SessionsClosed>(p => p.Add(x => x.sid, Sid).Add(x => x.roundid, "1"));
        // roundid 1 shows the first round, whose bonus matrix begins [1,2].
        page.WaitForAssertion(() => Assert.Equal(new[] { 1, 2 }, page.FindComponent<ResultCard>().Instance.BonusMatrix[0]));

        page.WaitForAssertion(() => page.FindAll("#RoundsList tbody tr")[1].Click());

        // Clicking the second row hands the card the second round's matrix.
        page.WaitForAssertion(() => Assert.Equal(new[] { 5, 6 }, page.FindComponent<ResultCard>().Instance.BonusMatrix[0]));
    }
}
