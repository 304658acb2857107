using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BRIVATIA.Bend.Admin.Shared
{
    public class UserAgentCacheStatus : ComponentBase
    {
        [Inject] private JS Js { get; set; }
        [Inject] private UserAgentCache Cache { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.AddAttribute(2, "id", "UserAgentCacheStatus-main");
            // Starts hidden; HandleOnChange reveals it when the cache reports work left.
            builder.AddAttribute(3, "style", "display:none;");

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
            // Custom TimeSpan format needs escaped colons. "hh" is the hours component (0–23), so
            // days are dropped: 1 day 2 h 5 min shows as 02:05:00.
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
            // Nothing left to parse, so re-render the component instead of updating the ETA.
            if (Cache.GetToParseCount() == 0)
            {
                StateHasChanged();
                return;
            }

            Js.SetText("#UserAgentCacheStatus-ETA", Cache.GetParseETA().ToString("hh\\:mm\\:ss"));
            // The banner only becomes visible here, and only while entries remain to parse; the
            // ETA text is updated in place through JS rather than by re-rendering the component.
            Js.Show("#UserAgentCacheStatus-main");
        }
    }
}
