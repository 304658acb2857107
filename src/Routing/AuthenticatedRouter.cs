using System;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Components;

namespace BRIVATIA.Bend.Admin.Routing;

public class MatchResult
{
    public MatchResult(bool isMatch, Route matchedRoute)
    {
        IsMatch = isMatch;
        MatchedRoute = matchedRoute;
    }
    public bool IsMatch { get; set; }
    public Route MatchedRoute { get; set; }

    public static MatchResult Match(Route matchedRoute)
    {
        return new MatchResult(isMatch: true, matchedRoute);
    }
    public static MatchResult NoMatch()
    {
        return new MatchResult(isMatch: false, matchedRoute: null);
    }
}
public class Route
{
    class Segment
    {
        public Type ParamType { get; set; }
        public string Name { get; set; }
        public SegmentType Type { get; set; }

        public enum SegmentType
        {
            Literal,
            Parameter
        }
        public Segment(string s, Type handler)
        {
            var reg = new System.Text.RegularExpressions.Regex(@"\{([0-9A-Za-z_]+)\}");
            var match = reg.Match(s);
            if (match.Success)
            {
                Type = SegmentType.Parameter;
                Name = match.Groups[1].Value;
                var member = handler.GetMember(Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.IgnoreCase).Single();
                ParamType = (member as System.Reflection.PropertyInfo)?.PropertyType;
            }
            else
            {
                Type = SegmentType.Literal;
                Name = s;
            }
        }
    }
    Segment[] UriSegments { get; set; }
    public Type Handler { get; private set; }
    public Route(string template, Type handler)
    {
        UriSegments = template.Split("/", StringSplitOptions.RemoveEmptyEntries).Select(x => new Segment(x, handler)).ToArray();
        Handler = handler;
    }
    public MatchResult Match(string[] segments, System.Collections.Generic.Dictionary<string, object> parameters)
    {
        if (segments.Length != UriSegments.Length)
        {
            return MatchResult.NoMatch();
        }

        for (var i = 0; i < UriSegments.Length; i++)
        {
            bool ret;
            switch (UriSegments[i].Type)
            {
                case Segment.SegmentType.Literal:
                    ret = string.Compare(segments[i], UriSegments[i].Name, StringComparison.OrdinalIgnoreCase) == 0;
                    break;
                case Segment.SegmentType.Parameter:
                    ret = TryParseValue(segments[i], UriSegments[i], parameters);
                    break;
                default:
                    throw new System.Exception("Unknown SegmentType");
            }
            if (!ret)
                return MatchResult.NoMatch();
        }
        return MatchResult.Match(this);
    }

    bool TryParseValue(string val, Segment seg, System.Collections.Generic.Dictionary<string, object> parameters)
    {
        try
        {
            parameters.Add(seg.Name, Convert.ChangeType(val, seg.ParamType));
            return true;
        }
        catch
        {
            return false;
        }
    }
}
public class RouteManager
{
    public Route[] Routes { get; private set; }


    public void Initialise()
    {
        var pageTypes = Assembly.GetExecutingAssembly()?.ExportedTypes?
        .Where(t => t.IsSubclassOf(typeof(ComponentBase)) && t.Namespace.Contains(".Pages"));

        var routeList = new System.Collections.Generic.List<Route>();
        foreach (var type in pageTypes)
        {
            var routeAttributes = type.GetCustomAttributes()
            .Where(a => a.GetType()
                .IsAssignableFrom(typeof(RouteAttribute)))
            .Select(x => x as RouteAttribute);
            foreach (var templateItem in routeAttributes)
            {
                routeList.Add(new Route(templateItem.Template, type));
            }
        }

        Routes = routeList.ToArray();
    }

    public MatchResult Match(string[] segments, out System.Collections.Generic.Dictionary<string, object> parameters)
    {
        parameters = new System.Collections.Generic.Dictionary<string, object>();

        if (segments.Length == 0)
        {
            var index = Routes.FirstOrDefault(x => x.Handler.FullName.ToLower().EndsWith("index"));
            return index is null ? MatchResult.NoMatch() : MatchResult.Match(index);
        }
        else
        {
            foreach (var route in Routes)
            {
                var match = route.Match(segments, parameters);
                if (match.IsMatch)
                    return match;
                parameters.Clear();
            }
        }

        return MatchResult.NoMatch();
    }
}

/// <summary>
/// Routes over RouteManager. Before the first page it loads the saved token and refreshes it, which
/// restores the user's name, role and currencies, so a reload keeps the user signed in; a user who
/// is not signed in is sent to /login. The "/redirect" prefix of the sidebar's links is left out of
/// the match. Like Blazor's own Router, it has the links followed inside the app.
/// </summary>
public class AuthenticatedRouter : ComponentBase, IDisposable
{
    private const string RedirectPrefix = "/redirect";

    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] private RouteManager RouteManager { get; set; }
    [Inject] private API API { get; set; }
    [Inject] private Microsoft.AspNetCore.Components.Routing.INavigationInterception NavigationInterception { get; set; }

    [Parameter] public RenderFragment<RouteData> Found { get; set; }
    [Parameter] public RenderFragment NotFound { get; set; }

    private bool _tokenLoaded;
    private RouteData _routeData;

    protected override async Task OnInitializedAsync()
    {
        RouteManager.Initialise();
        NavigationManager.LocationChanged += OnLocationChanged;
        await API.LoadTokenFromLocalStorage();
        if (API.IsLoggedIn)
        {
            await API.RefreshToken();
        }
        _tokenLoaded = true;
        Resolve();
    }

    private void OnLocationChanged(object sender, Microsoft.AspNetCore.Components.Routing.LocationChangedEventArgs e)
    {
        if (_tokenLoaded)
        {
            Resolve();
            InvokeAsync(StateHasChanged);
        }
    }

    private void Resolve()
    {
        var path = "/" + NavigationManager.ToBaseRelativePath(NavigationManager.Uri).Split('?', '#')[0];
        if (path.StartsWith(RedirectPrefix + "/", StringComparison.OrdinalIgnoreCase))
        {
            path = path.Substring(RedirectPrefix.Length);
        }
        var segments = path.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();

        _routeData = null;
        if (!API.IsLoggedIn && !(segments.Length == 1 && segments[0].Equals("login", StringComparison.OrdinalIgnoreCase)))
        {
            NavigationManager.NavigateTo("/login");
            return;
        }

        var match = RouteManager.Match(segments, out var parameters);
        if (match.IsMatch && match.MatchedRoute is not null)
        {
            _routeData = new RouteData(match.MatchedRoute.Handler, parameters);
        }
    }

    protected override Task OnAfterRenderAsync(bool firstRender)
    {
        return firstRender ? NavigationInterception.EnableNavigationInterceptionAsync() : Task.CompletedTask;
    }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
    {
        if (!_tokenLoaded)
        {
            return;
        }
        if (_routeData is not null)
        {
            // Keyed by the signed-in user, so the layout and its sidebar are built anew for
            // another user or role.
            builder.OpenComponent<CascadingValue<string>>(0);
            builder.SetKey($"{API.Username} {API.Role}");
            builder.AddAttribute(1, "Value", API.Username);
            builder.AddAttribute(2, "IsFixed", true);
            builder.AddAttribute(3, "ChildContent", Found(_routeData));
            builder.CloseComponent();
        }
        else
        {
            builder.AddContent(4, NotFound);
        }
    }

    public void Dispose()
    {
        NavigationManager.LocationChanged -= OnLocationChanged;
    }
}
