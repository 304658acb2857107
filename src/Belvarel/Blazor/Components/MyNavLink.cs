using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;

namespace Belvarel.Blazor.Components;

/// <summary>
/// A NavLink whose href carries a prefix the current address lacks ("/redirect/users" while
/// "/users" is shown): the link is active when its href without IgnoredPrefix matches.
/// </summary>
public class MyNavLink : NavLink
{
    [Inject] private NavigationManager NavigationManager { get; set; }

    [Parameter] public string IgnoredPrefix { get; set; }

    protected override bool ShouldMatch(string uriAbsolute)
    {
        if (string.IsNullOrEmpty(IgnoredPrefix)) return base.ShouldMatch(uriAbsolute);
        // Put the prefix into the current address and compare that with the href.
        string prefixed = NavigationManager.BaseUri + IgnoredPrefix.Trim('/') + "/" + NavigationManager.ToBaseRelativePath(uriAbsolute);
        return base.ShouldMatch(prefixed);
    }
}
