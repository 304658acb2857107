/*
 * Tests that render admin screens with bUnit against the back-end that `AppContext` exposes as
 * `API`, after logging in as superadmin. Each test renders a page, and a `Modal` when dialogs or
 * errors matter, then drives inputs through `On` and `Click`. It waits for the UI, or reads the
 * back-end, to show the expected effect. `JackpotEqualRangeTests` writes its own data file and
 * hands its path to the base constructor, so it runs on a single flat jackpot instead of the
 * shared data.
 */
using Belvarel.Blazor.Components;
using BRIVATIA.Bend.Admin.Pages;
using BRIVATIA.Bend.Admin.Pages.RoyalJackpot;
using BRIVATIA.Bend.Admin.Shared;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BRIVATIA.Bend.Admin.Tests;

/// <summary>External id, unfinished rounds, royal jackpot and Trefa screens against the stand-in.</summary>
public class SupportScreensTests : AppContext
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test starts logged in; `.Wait()` is
    /// needed because a constructor can't await.
    /// </summary>
    public SupportScreensTests()
    {
        API.Login("superadmin", "Super123!", null).Wait();
    }

    // Finds and acts in one go on the renderer, so a render in between can't drop the handler.
    private static Task On<T>(IRenderedComponent<T> component, string selector, Action<AngleSharp.Dom.IElement> act) where T : IComponent
    {
        // Waits until the selector matches and throws after bUnit's timeout if it never does, so
        // `Find` inside the dispatcher always has an element.
        component.WaitForElement(selector);
        return component.InvokeAsync(() => act(component.Find(selector)));
    }

    private static Task Click<T>(IRenderedComponent<T> component, string selector) where T : IComponent =>
        On(component, selector, e => e.Click());

    /// <summary>
    /// `table` is any CSS selector, so a compound one such as `table:not(#playerDetailTable)`
    /// works; the result holds each body row's text.
    /// </summary>
    private static string[] Rows<T>(IRenderedComponent<T> page, string table) where T : IComponent =>
        page.FindAll($"{table} tbody tr").Select(r => r.TextContent).ToArray();

    [Fact]
    public async Task ExternalIdOpensItsRoundInSessionsHistoryAndAnUnknownOneStays()
    {
        // API errors show in this `Modal` with the `ApiError` tag, so the failed lookup is checked
        // in its markup rather than on the page.
        var errors = Render<Modal>(p => p.Add(x => x.Tag, "ApiError"));
        var navigation = Services.GetRequiredService<NavigationManager>();
        var page = Render<ExternalIdLookup>();
        // Kept so the test can prove that an unknown id leaves the browser where it was.
        var start = navigation.Uri;

        await On(page, "#externalId", e => e.Change("nonsense-1"));
        await Click(page, "#findExternalId");
        errors.WaitForAssertion(() => Assert.Contains("UnknownExternalId", errors.Markup));
        Assert.Equal(start, navigation.Uri);

        await On(page, "#externalId", e => e.Change("d0471cd9-2"));
        await Click(page, "#findExternalId");
        // The short id is expected to resolve to the full session id with the round number as the
        // last path segment.
        page.WaitForAssertion(() => Assert.EndsWith("/redirect/sessionsClosed/d0471cd9-b8af-43b8-9ce1-f4262d20c75f/2", navigation.Uri));
    }

    [Fact]
    public async Task UnfinishedRoundsFilterByPlayerAndGameWhereAllIsNoFilter()
    {
        var page = Render<UnhandledSpins>();
        // Two unfinished rounds at the start, one for erik and one for alice.
        page.WaitForAssertion(() => Assert.Equal(2, Rows(page, "#reconTable").Length));

        await On(page, "#gameFilter", e => e.Change("WildRocket"));
        // The game filter alone leaves erik's row.
        page.WaitForAssertion(() => Assert.StartsWith("erik", Assert.Single(Rows(page, "#reconTable"))));
        await On(page, "#playerFilter", e => e.Change("alice"));
        // Filters combine, so alice with WildRocket matches nothing.
        page.WaitForAssertion(() => Assert.Empty(Rows(page, "#reconTable")));
        await On(page, "#gameFilter", e => e.Change("All"));
        // `All` drops only the game filter; the player filter still selects alice.
        page.WaitForAssertion(() => Assert.StartsWith("alice", Assert.Single(Rows(page, "#reconTable"))));
    }

    [Fact]
    public async Task UnfinishedRoundIsDeletedOnlyAfterConfirmation()
    {
        var modal = Render<Modal>();
        var page = Render<UnhandledSpins>();
        page.WaitForAssertion(() => Assert.Equal(2, Rows(page, "#reconTable").Length));

        await Click(page, "#reconTable tbody tr:last-child button");
        // `btn-default` cancels, and both rows must survive.
        await Click(modal, "button.btn-default");
        page.WaitForAssertion(() => Assert.Equal(2, Rows(page, "#reconTable").Length));
        await Click(page, "#reconTable tbody tr:last-child button");
        // `btn-primary` confirms the delete of the last row.
        await Click(modal, "button.btn-primary");

        // The page reloads both on the dialog's close and after the delete, in either order, so
        // the queue is read from the back-end.
        WaitUntil(() => Assert.StartsWith("{\"username\":\"alice\"", Assert.Single(API.GetReconQueue().Result).Key));
    }

    [Fact]
    public void ContributionPercentIsScaledByTheMidpointOfTheRange()
    {
        // Both view models must map 10 % over the range 100–300 to 0.05.
        Assert.Equal(0.05m, new CreateJackpotVM().GetRealContrib(100, 300, 10));
        Assert.Equal(0.05m, new ChangeJackpotVM().GetRealContrib(100, 300, 10));
    }

    [Fact]
    public async Task JackpotChangeShowsTheStoredContributionAsPercentAndCreateAddsARow()
    {
        // Leaves out the player detail table so only jackpot configuration rows are counted.
        const string Configs = "table:not(#playerDetailTable)";
        var modal = Render<Modal>();
        var page = Render<RoyalJackpotIndex>();
        page.WaitForAssertion(() => Assert.Equal(2, Rows(page, Configs).Length));

        // Royal: min 10000, max 50000; the stored 0.01 is 1.5 %, which OK turns back into 0.01.
        await Click(page, "tbody tr:first-child button");
        // Parsed with the invariant culture so the check doesn't depend on the test machine's
        // culture.
        Assert.Equal(1.5m, decimal.Parse(modal.WaitForElement("#jackpotContrib").GetAttribute("value"), System.Globalization.CultureInfo.InvariantCulture));
        await On(modal, "#jackpotName", e => e.Change("Royal Big"));
        await Click(modal, "button.btn-primary");
        page.WaitForAssertion(() => Assert.Contains("Royal Big", page.Markup));
        var royal = (await API.GetJackpotConfigs()).Single(c => c.Id == 1);
        // Editing only the name must store the same 0.01, so the percent round-trips without
        // drift.
        Assert.Equal((0.01m, "Royal Big"), (royal.Contrib, royal.Name));

        await Click(page, "button.btn-success");
        await On(modal, "#jackpotName", e => e.Change("Weekly"));
        await On(modal, "#jackpotMin", e => e.Change("100"));
        await On(modal, "#jackpotMax", e => e.Change("300"));
        await On(modal, "#jackpotContrib", e => e.Change("10"));
        await Click(modal, "button.btn-primary");
        page.WaitForAssertion(() => Assert.Contains("Weekly", Rows(page, Configs).Last()));
        // The new row shows the entered 10 %, written with a decimal comma.
        Assert.Contains("10,00 %", Rows(page, Configs).Last());
    }

    [Fact]
    public async Task JackpotStatisticsSortCyclesAndExportTheMonthsWinners()
    {
        var modal = Render<Modal>();
        var page = Render<RoyalJackpotStatistics>();
        // Rows with ids 1 and 3 in the first table.
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll("table")[0].QuerySelectorAll("tbody tr").Length));

        await Click(page, "th");
        // After two clicks on the first header, row 3 is on top.
        await Click(page, "th");
        Assert.StartsWith("3", page.Find("tbody tr").TextContent);
        // Name: Mini (3) before Royal (1).
        await Click(page, "th:nth-child(3)");
        Assert.StartsWith("3", page.Find("tbody tr").TextContent);

        await Click(page, "button.btn-secondary");
        // The export is shown as semicolon-separated text in the modal body.
        modal.WaitForAssertion(() => Assert.Contains("FruitChain;20;101;260", modal.Find(".modal-body").TextContent));
    }

    [Fact]
    public async Task CreatedTrefaCampaignIsListed()
    {
        var page = Render<CreateTrefa>();
        // One campaign exists before the create.
        page.WaitForAssertion(() => Assert.Single(Rows(page, "#campaignTable")));

        // Entered in the ISO date-time form the input takes.
        await On(page, "#validFrom", e => e.Change("2027-02-01T10:00:00"));
        await On(page, "#validTo", e => e.Change("2027-02-28T22:30:00"));
        await Click(page, "#createCampaign");

        // The list shows the new end time in day.month.year form.
        page.WaitForAssertion(() => Assert.Contains("28.02.2027 22:30:00", Rows(page, "#campaignTable").Last()));
    }
}

/// <summary>A running jackpot whose max value equals its min value.</summary>
public class JackpotEqualRangeTests : AppContext
{
    /// <summary>
    /// Each instance rewrites the same temp file before the base class loads it.
    /// </summary>
    public JackpotEqualRangeTests() : base(dataPath: WriteData())
    {
    }

    private static string WriteData()
    {
        var path = Path.Combine(Path.GetTempPath(), "jackpot-equal-range.json");
        // One cycle whose `MinValue`, `MaxValue` and `CurrentValue` are all 500, with `Contrib` 0.
        File.WriteAllText(path, """
            {"Users": [{"Id": 1, "Login": "superadmin", "Password": "Super123!", "Role": 2}], "Casinos": [{"idCasino": 1, "casinoName": "C"}],
             "Currencies": [{"Code": "CZK", "Rate": 1, "Amount": 1}],
             "JackpotCycles": [{"Id": 1, "Name": "Flat", "CurrentValue": 500, "MinValue": 500, "MaxValue": 500, "Contrib": 0, "ValidFrom": "now-1.00:00", "ValidTo": "now+1.00:00"}]}
            """);
        return path;
    }

    [Fact]
    public void JackpotStatisticsShowAZeroContributionForAnEqualRange()
    {
        // This class's constructor doesn't log in, so the test does.
        API.Login("superadmin", "Super123!", null).Wait();

        var page = Render<RoyalJackpotStatistics>();

        page.WaitForAssertion(() => Assert.Contains("Flat", page.Find("tbody tr").TextContent));
        // An equal range must still render as a 0,00 % contribution.
        Assert.Contains("0,00 %", page.Find("tbody tr").TextContent);
    }
}
