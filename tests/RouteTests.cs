using BRIVATIA.Bend.Admin.Routing;
using Microsoft.AspNetCore.Components;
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

        var match = route.Match(new[] { "Players", "42" }, parameters);

        Assert.True(match.IsMatch);
        Assert.Same(route, match.MatchedRoute);
        Assert.Equal(42, parameters["Id"]);
        Assert.False(route.Match(new[] { "players", "abc" }, new()).IsMatch);
        Assert.False(route.Match(new[] { "players" }, new()).IsMatch);
        Assert.False(route.Match(new[] { "games", "1" }, new()).IsMatch);
    }
}
