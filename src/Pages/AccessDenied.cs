/*
 * Renders a fixed access-denied notice at /accessDenied by emitting one static markup block,
 * taking all other page behaviour from its base class.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BRIVATIA.Bend.Admin.Pages
{
    [Route("/accessDenied")]
    public class AccessDenied : AccessDeniedPage
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<section class=\"content\"><div class=\"row\"><div class=\"col-12\"><div class=\"card\"><div class=\"card-body\"><h2>Unauthorized Access</h2></div></div></div></div></section>");
        }
    }
}
