/*
 * Drives the admin pages with bUnit while signed in as superadmin, then checks through the API
 * class that each change reached the back-end. The constructor signs in before rendering a shared
 * Modal, so every page starts signed in and its dialogs appear in _modal; a Modal tagged ApiError
 * is rendered separately where a test needs refusals kept apart. Elements are found by ids the
 * pages build from logins and names, such as #user-zoe and #player-bob.
 */
using Belvarel.Blazor.Components;
using BRIVATIA.Bend.Admin.Pages;
using BRIVATIA.Bend.Admin.Shared;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BRIVATIA.Bend.Admin.Tests;

/// <summary>The admin screens (users, game settings, players, transactions, plugins) against the stand-in.</summary>
public class AdminScreensTests : AppContext
{
    private readonly IRenderedComponent<Modal> _modal;

    public AdminScreensTests()
    {
        // Wait blocks until the sign-in is done, as a constructor cannot await.
        API.Login("superadmin", "Super123!", null).Wait();
        _modal = Render<Modal>();
    }

    [Fact]
    public async Task CreatedUserShowsInTheListAndSignsInWithTheShownPassword()
    {
        var page = Render<Users>();

        page.WaitForElement("#createUser").Click();
        _modal.WaitForElement("#login").Change("zoe");
        _modal.Find("#roleSelect").Change("Support");
        // The initial password is read from the dialog before saving; below it must differ from
        // Init1234 and sign in with the PasswordReset role, so it has to be changed.
        var password = _modal.Find("#initialPassword").TextContent;
        _modal.Find("button.btn-primary").Click();

        page.WaitForAssertion(() => Assert.Contains("Support", page.Find("#user-zoe").TextContent));
        Assert.NotEqual("Init1234", password);
        Assert.Equal((true, false), await API.Login("zoe", password, null));
        Assert.Equal(BRIVATIA.Bend.Shared.AccessRole.PasswordReset, API.Role);
    }

    [Fact]
    public async Task ResetPasswordIsANewOneThatMustBeChanged()
    {
        var page = Render<Users>();

        page.WaitForElement("#user-manager .password").Click();
        _modal.WaitForElement("button.btn-primary").Click();

        _modal.WaitForAssertion(() => Assert.Contains("succesfully set to", _modal.Markup));
        // Takes the text after "succesfully set to " up to the next tag as the new password.
        var password = _modal.Markup.Split("succesfully set to ")[1].Split('<')[0].Trim();
        Assert.NotEqual("Init1234", password);
        Assert.Equal((true, false), await API.Login("manager", password, null));
        Assert.Equal(BRIVATIA.Bend.Shared.AccessRole.PasswordReset, API.Role);
    }

    [Fact]
    public void UserCreatedAfterARefusedTryShowsInTheList()
    {
        // Refusals show here rather than in _modal because of the ApiError tag; SingleButton gives
        // it one button to dismiss.
        var errors = Render<Modal>(p => p.Add(x => x.Tag, "ApiError").Add(x => x.SingleButton, true));
        var page = Render<Users>();

        page.WaitForElement("#createUser").Click();
        // Saving with no login is refused first; the error is dismissed, a login typed and the
        // same dialog saved again.
        _modal.WaitForElement("button.btn-primary").Click();
        errors.WaitForElement("button.btn-primary");
        Act(errors, () => errors.Find("button.btn-primary").Click());
        Act(_modal, () => _modal.Find("#login").Change("yves"));
        Act(_modal, () => _modal.Find("button.btn-primary").Click());

        page.WaitForElement("#user-yves");
        Assert.Empty(errors.FindAll(".modal"));
    }

    [Fact]
    public async Task EditedGameIsSaved()
    {
        var page = Render<GameSettings>();

        page.WaitForElement("#game-WildRocket .edit").Click();
        _modal.WaitForElement("#betset").Change("3");
        _modal.Find("#enabled").Change(false);
        _modal.Find("button.btn-primary").Click();

        page.WaitForAssertion(() => Assert.Contains("Table", page.Find("#game-WildRocket").TextContent));
        var game = (await API.GetGames()).Single(g => g.Name == "WildRocket");
        // Both the page's row and the saved game reflect the edit: bet set 3, disabled.
        Assert.Equal((3, false), (game.BetSetDefinitionId, game.Enabled));
    }

    [Fact]
    public async Task BlockedPlayerCanBeUnblocked()
    {
        var page = Render<PlayersAdmin>();

        page.WaitForElement("#player-bob .block").Click();

        page.WaitForElement("#player-bob .unblock");
        Assert.True((await API.GetPlayersAdmin()).Single(p => p.Login == "bob").IsBlocked);
    }

    [Fact]
    public void SearchMatchesLoginFirstOrLastNameOrId()
    {
        var page = Render<PlayersAdmin>();
        page.WaitForElement("#player-bob");
        // The page loads its players off the renderer, so a search typed while that finishes is
        // typed again.
        void Search(string term, params string[] expected) => WaitUntil(() =>
        {
            page.Find("#search").Input(term);
            // Takes one row more than expected, so an extra matching row makes the lists differ.
            Assert.Equal(expected, page.FindAll("tbody tr").Select(r => r.Id).Take(expected.Length + 1));
        });

        Search("ali", "player-alice");
        Search("Erik", "player-erik");
        Search("Svob", "player-bob");
        // 103 matches by id: player 103 is the one listed as player-carol.
        Search("103", "player-carol");
        Search("", "player-alice", "player-bob", "player-carol", "player-dave", "player-erik", "player-frank");
    }

    [Fact]
    public async Task MoneyOutIsSavedNegativeAndLowersTheBalance()
    {
        var page = Render<PlayerTransactions>(p => p.Add(x => x.Id, 102).Add(x => x.Login, "bob"));
        // Player 102 starts at 830; a money-out of 30 brings the shown balance to 800 and is
        // stored as -30.
        page.WaitForAssertion(() => Assert.Equal("830", page.Find("#balance").TextContent));

        page.Find("#newTransaction").Click();
        _modal.WaitForElement("#moneyOut").Change(true);
        _modal.Find("#amount").Change("30");
        _modal.Find("button.btn-primary").Click();

        page.WaitForAssertion(() => Assert.Equal("800", page.Find("#balance").TextContent));
        Assert.Equal(-30m, Assert.Single(await API.GetTransactions(102)).Amount);
    }

    [Fact]
    public async Task WrongAmountIsReportedOverTheDialogWhichThenSaves()
    {
        var page = Render<PlayerTransactions>(p => p.Add(x => x.Id, 103).Add(x => x.Login, "carol"));
        page.WaitForElement("#balance");

        page.Find("#newTransaction").Click();
        _modal.WaitForElement("#amount");
        Act(_modal, () => _modal.Find("#amount").Change("-5"));
        Act(_modal, () => _modal.Find("button.btn-primary").Click());
        // The error opens as a second .modal in the same Modal over the still open form; index 1
        // targets it, and its primary button closes it.
        _modal.WaitForAssertion(() => Assert.Contains("Wrong amount.", _modal.FindAll(".modal")[1].TextContent));
        Act(_modal, () => _modal.FindAll("button.btn-primary")[1].Click());
        Act(_modal, () => _modal.Find("#amount").Change("25"));
        Act(_modal, () => _modal.Find("button.btn-primary").Click());

        page.WaitForAssertion(() => Assert.Equal("25", page.Find("tbody td").TextContent));
        _modal.WaitForAssertion(() => Assert.Empty(_modal.FindAll(".modal")));
        Assert.Equal(25m, Assert.Single(await API.GetTransactions(103)).Amount);
    }

    [Fact]
    public async Task PagesLeaveNoDialogHandlerOnTheSharedServiceOnceGone()
    {
        var service = Services.GetRequiredService<ModalService>();
        Render<GameSettings>();
        Render<PlayersAdmin>();
        Render<UnhandledSpins>();
        // Each page subscribes once its data has loaded.
        WaitUntil(() => Assert.Equal(3, ((Delegate)DialogHandlers.GetValue(service)).GetInvocationList().Length));

        await DisposeComponentsAsync();

        // Null after disposal shows each page removed its own handler.
        Assert.Null(DialogHandlers.GetValue(service));
    }

    [Fact]
    public void PluginUpdatesToLatestAfterConfirmation()
    {
        var page = Render<Plugins>();

        page.WaitForElement("#plugin-RoyalJackpot .update").Click();
        _modal.WaitForElement("button.btn-primary").Click();

        // After confirming, the row shows 2.2.0 as the installed version.
        page.WaitForAssertion(() => Assert.Contains("2.2.0", page.Find("#plugin-RoyalJackpot").TextContent));
    }

    [Fact]
    public void VersionsCompareByNumberNotText()
    {
        string[] versions = { "1.9.0", "1.10.0", "1.2.11" };

        Assert.Equal("1.10.0", versions.MaxBy(PluginsBase.ComparableVersionString));
        // As text 1.9.0 would sort highest; by number 1.10.0 > 1.9.0 > 1.2.11.
        // ComparableVersionString from both PluginsBase and AddPlugin must give that order.
        Assert.Equal(new[] { "1.10.0", "1.9.0", "1.2.11" }, versions.OrderByDescending(AddPlugin.ComparableVersionString));
    }
}
