/*
 * Tests the shared Blazor components and helpers on their own, with bUnit and only the modal
 * services registered: dialogs through ModalService and Modal, the loader's interop calls, table
 * sorting, nav link matching, Base32, and text and date helpers. EditView and FailingOnceRuntime
 * are test doubles that make dialog and interop behaviour visible.
 */
using Belvarel.Blazor.Components;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BRIVATIA.Bend.Admin.Tests;

/// <summary>
/// Built on BunitContext rather than AppContext, so no back-end or sign-in is involved.
/// </summary>
public class ComponentTests : BunitContext
{
    // A dialog view as the pages make them: created with new, plain properties, an [Inject]ed
    // service and its own event handler.
    class EditView : ModalComponentBase, ISubmittable
    {
        [Inject] private NavigationManager Navigation { get; set; }
        public string Text { get; set; }
        public bool Accept { get; set; }
        private int _clicks;

        public Task<bool> SubmitAsync() => Task.FromResult(Accept);

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "id", "inner");
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create(this, () => _clicks++));
            builder.AddContent(3, $"{Text} {_clicks} {Navigation.BaseUri}");
            builder.CloseElement();
        }
    }

    record Row(string Name, int Spins);

    public ComponentTests()
    {
        // AddBlazorModal registers the ModalService the dialog tests resolve.
        Services.AddBlazorModal();
    }

    // Its first showLoader call fails.
    class FailingOnceRuntime : Microsoft.JSInterop.IJSRuntime
    {
        public List<string> Calls { get; } = new();

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object[] args) => InvokeAsync<TValue>(identifier, CancellationToken.None, args);

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object[] args)
        {
            Calls.Add(identifier);
            return Calls.Count == 1 ? throw new Microsoft.JSInterop.JSException("disconnected") : ValueTask.FromResult<TValue>(default);
        }
    }

    [Fact]
    public async Task LoaderShowsAgainAfterAFailedShow()
    {
        // _loadingCount is static, so it is reset to 0 first; a count left by another test would
        // change which interop calls are made.
        typeof(JS).GetField("_loadingCount", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, 0);
        var runtime = new FailingOnceRuntime();
        var js = new JS(runtime);

        await Assert.ThrowsAsync<Microsoft.JSInterop.JSException>(() => js.ShowLoader());
        (await js.ShowLoader()).Dispose();

        // The failed show must not leave the count raised: the second show calls showLoader again
        // and its disposal calls hideLoader.
        Assert.Equal(new[] { "showLoader", "showLoader", "hideLoader" }, runtime.Calls);
    }

    [Fact]
    public async Task ConfirmationAnswersYesOnOkAndNoOnCancel()
    {
        var modal = Render<Modal>();
        var service = Services.GetRequiredService<ModalService>();

        // Both confirmations are open at once; OK answers the first true, the default button the
        // second false, and both dialogs close.
        var yes = service.ShowConfirmation("Confirmation", "Sure?");
        modal.WaitForElement("button.btn-primary").Click();
        var no = service.ShowConfirmation("Confirmation", "Sure?");
        modal.WaitForElement("button.btn-default").Click();

        Assert.True(await yes);
        Assert.False(await no);
        Assert.Empty(modal.FindAll(".modal"));
    }

    [Fact]
    public void TaggedDialogShowsOnlyInModalWithThatTag()
    {
        var general = Render<Modal>();
        var errors = Render<Modal>(p => p.Add(x => x.Tag, "ApiError").Add(x => x.SingleButton, true));

        // Only the ApiError Modal shows it, with one button from SingleButton; the untagged Modal
        // stays empty.
        Services.GetRequiredService<ModalService>().ShowContentConfirmation("API Error", new EditView { Text = "Fault" }, "ApiError");

        errors.WaitForAssertion(() => Assert.Contains("Fault", errors.Find(".modal-body").TextContent));
        Assert.Single(errors.FindAll("button.btn"));
        Assert.Empty(general.FindAll(".modal"));
    }

    [Fact]
    public void SubmittableDialogStaysOpenOnFalseAndClosesOnTrue()
    {
        var modal = Render<Modal>();
        var service = Services.GetRequiredService<ModalService>();
        int closed = 0;
        service.OnClose += () => closed++;
        var view = new EditView { Text = "Hello" };

        service.Show("Edit", view);
        modal.WaitForElement("#inner").Click();
        modal.Find("button.btn-primary").Click();

        // With Accept false the primary button keeps the dialog open and OnClose unfired, while
        // the inner click counted 1.
        Assert.Equal("Hello 1 http://localhost/", modal.Find("#inner").TextContent);
        Assert.Equal(0, closed);

        view.Accept = true;
        modal.Find("button.btn-primary").Click();

        Assert.Empty(modal.FindAll(".modal"));
        Assert.Equal(1, closed);
    }

    [Fact]
    public void RichTableGamesSortsByClickedHeaderAndReversesOnSecondClick()
    {
        var table = Render<RichTableGames<Row>>(p => p
            .Add(x => x.Headers, new[] { "Game", "Spins" })
            .Add(x => x.Items, new List<Row> { new("B", 1), new("C", 3), new("A", 2) })
            .Add(x => x.SortBy, new Func<Row, object>[] { u => u.Name, u => u.Spins })
            .Add(x => x.RowTemplate, row => $"<tr><td>{row.Name}</td></tr>"));
        string Names() => string.Concat(table.FindAll("tbody td").Select(x => x.TextContent));

        // Spins ascending gives B(1), A(2), C(3), so BAC; the second click reverses to CAB; the
        // Game header then sorts by name to ABC.
        table.FindAll("th")[1].Click();
        Assert.Equal("BAC", Names());
        table.FindAll("th")[1].Click();
        Assert.Equal("CAB", Names());
        table.FindAll("th")[0].Click();
        Assert.Equal("ABC", Names());
    }

    [Fact]
    public void NavLinkIsActiveWhenAddressMatchesHrefWithoutIgnoredPrefix()
    {
        Services.GetRequiredService<NavigationManager>().NavigateTo("/users");
        IRenderedComponent<MyNavLink> Link(string href) => Render<MyNavLink>(p => p
            .AddUnmatched("href", href).AddUnmatched("class", "nav-link").Add(x => x.IgnoredPrefix, "/redirect"));

        // At /users, an href of /redirect/users is active once the ignored prefix is removed;
        // /redirect/players is not.
        Assert.Contains("active", Link("/redirect/users").Find("a").ClassName);
        Assert.DoesNotContain("active", Link("/redirect/players").Find("a").ClassName);
    }

    /// <summary>
    /// RFC 4648 test vectors; without padding the trailing = signs are dropped.
    /// </summary>
    [Theory]
    [InlineData("", true, "")]
    [InlineData("f", true, "MY======")]
    [InlineData("fo", true, "MZXQ====")]
    [InlineData("foo", true, "MZXW6===")]
    [InlineData("foob", true, "MZXW6YQ=")]
    [InlineData("fooba", true, "MZXW6YTB")]
    [InlineData("foobar", true, "MZXW6YTBOI======")]
    [InlineData("foobar", false, "MZXW6YTBOI")]
    public void Base32MatchesRfc4648(string text, bool padding, string expected)
    {
        Assert.Equal(expected, Base32.ToBase32String(System.Text.Encoding.ASCII.GetBytes(text), padding));
    }

    /// <summary>
    /// Words split at a lower-to-upper change and between letters and digits, while a run of
    /// capitals such as VIP stays whole.
    /// </summary>
    [Theory]
    [InlineData("GameName", "Game Name")]
    [InlineData("MiniRouletteVIP", "Mini Roulette VIP")]
    [InlineData("ExtraJoker40", "Extra Joker 40")]
    [InlineData("81Panther", "81 Panther")]
    public void FromCamelCaseSplitsWords(string text, string expected)
    {
        Assert.Equal(expected, text.FromCamelCase());
    }

    [Fact]
    public void DayHelpersGiveFirstAndLastMomentOfTheDay()
    {
        var date = new DateTime(2024, 3, 5, 13, 45, 10);

        // End of day is one tick before the next midnight.
        Assert.Equal(new DateTime(2024, 3, 5), GlobalFunctions.GetStartOfDay(date));
        Assert.Equal(new DateTime(2024, 3, 6).AddTicks(-1), date.GetEndOfDay());
    }
}
