/*
 * Shows a warning banner with an estimated time left while the user agent cache still has entries
 * to parse. It subscribes to the cache's change event on initialization and unsubscribes on
 * dispose. Each change queues a re-render and also passes the banner's element ids to Js, so those
 * ids must match the ones set in the render tree.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BRIVATIA.Bend.Admin.Shared
{
    public class UserAgentCacheStatus : ComponentBase, IDisposable
    {
        [Inject] private JS Js { get; set; }
        [Inject] private UserAgentCache Cache { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.AddAttribute(2, "id", "UserAgentCacheStatus-main");
            // Hidden while the cache has nothing left to parse.
            builder.AddAttribute(3, "style", Cache.GetToParseCount() == 0 ? "display:none;" : "");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "col-12");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "alert alert-warning ");
            builder.AddMarkupContent(8,
                "<h5><i class=\"icon fas fa-exclamation-triangle\"></i> Incomplete results!</h5>\n" +
                "                User agents are still being parsed. Until all user agents are parsed, results below may be incomplete.\n" +
                "                <br>\n" +
                "                Estimated time left: ");

            builder.OpenElement(9, "b");
            builder.AddAttribute(10, "id", "UserAgentCacheStatus-ETA");
            // The escaped colons give fixed fields, so a TimeSpan of 1 h 5 min 9 s shows as
            // 01:05:09, and whole days are not shown.
            builder.AddContent(11, Cache.GetParseETA().ToString("hh\\:mm\\:ss"));
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            Cache.OnChange += HandleOnChange;
            base.OnInitialized();
        }

        private void HandleOnChange()
        {
            // Re-rendered on each change; a render compares only with the style it rendered last,
            // not with what Show set, so the banner is hidden again here once nothing is left to parse.
            InvokeAsync(StateHasChanged);
            if (Cache.GetToParseCount() == 0)
            {
                Js.Hide("#UserAgentCacheStatus-main");
                return;
            }

            Js.SetText("#UserAgentCacheStatus-ETA", Cache.GetParseETA().ToString("hh\\:mm\\:ss"));
            Js.Show("#UserAgentCacheStatus-main");
        }

        /// <summary>
        /// Removes the handler added in OnInitialized, so the cache no longer calls into a disposed
        /// component.
        /// </summary>
        public void Dispose() => Cache.OnChange -= HandleOnChange;
    }
}
