/*
 * Tests routing in two ways. A Route matches URL segments against its template and fills typed
 * parameters. AuthenticatedRouter renders the found page for a signed-in user, drops the redirect
 * prefix, and sends a signed-out user to the login page.
 */
using BRIVATIA.Bend.Admin.Routing;
using Microsoft.AspNetCore.Components;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BRIVATIA.Bend.Admin.Tests;

public class RouteTests
{
    class PlayerPage : ComponentBase
    {
        public int Id { get; set; }
    }

    [Fact]
    public void RouteMatchesLiteralsCaseInsensitivelyAndConvertsParameters()
    {
        var route = new Route("/players/{Id}", typeof(PlayerPage));
        var parameters = new Dictionary<string, object>();

        // The literal segment matches in another case, and "42" is converted to the int type of
        // PlayerPage.Id.
        var match = route.Match(new[] { "Players", "42" }, parameters);

        Assert.True(match.IsMatch);
        Assert.Same(route, match.MatchedRoute);
        Assert.Equal(42, parameters["Id"]);
        // A value that does not convert, too few segments or another literal each fail the match.
        Assert.False(route.Match(new[] { "players", "abc" }, new()).IsMatch);
        Assert.False(route.Match(new[] { "players" }, new()).IsMatch);
        Assert.False(route.Match(new[] { "games", "1" }, new()).IsMatch);
        // A parameter written in other letters than its property still binds to it.
        Assert.True(new Route("/players/{id}", typeof(PlayerPage)).Match(new[] { "players", "7" }, new()).IsMatch);
    }
}

public class AuthenticatedRouterTests : AppContext
{
    /// <summary>
    /// Navigates first and then renders the router, whose Found content prints the page type name
    /// and its route values, so a test can compare one string.
    /// </summary>
    private string Routed(string uri)
    {
        Services.GetRequiredService<NavigationManager>().NavigateTo(uri);
        var router = Render<AuthenticatedRouter>(p => p
            .Add(x => x.Found, data => b => b.AddContent(0, $"{data.PageType.Name} {string.Join(",", data.RouteValues.Values)}"))
            .Add(x => x.NotFound, b => b.AddContent(0, "not found")));
        // Only a signed-in render is waited on; a signed-out one is checked through the navigation
        // instead.
        if (API.IsLoggedIn)
        {
            router.WaitForAssertion(() => Assert.NotEmpty(router.Markup));
        }
        return router.Markup;
    }

    [Fact]
    public async Task SignedInUserGetsThePageOfTheAddressWithoutTheRedirectPrefix()
    {
        await API.Login("superadmin", "Super123!", null);

        Assert.Equal("Players carol", Routed("/players/carol"));
        Assert.Equal("SessionsClosed abc,3", Routed("/redirect/sessionsClosed/abc/3"));
        Assert.Equal("not found", Routed("/noSuchPage"));
    }

    [Fact]
    public void SignedOutUserIsSentToLogin()
    {
        Routed("/dashboard");

        Assert.EndsWith("/login", Services.GetRequiredService<NavigationManager>().Uri);
    }
}
