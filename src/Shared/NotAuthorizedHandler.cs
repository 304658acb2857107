/*
 * Decides what to show when a page denies access. On init it reads the authentication state.
 * Anonymous users are sent to sign-in with the current path and query URL-encoded as `returnUrl`,
 * so `/games?id=5` becomes `returnUrl=%2Fgames%3Fid%3D5`. Signed-in users instead get a flag that
 * renders the not-authorized section.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;

namespace BRIVATIA.Bend.Admin.Shared
{
    public class NotAuthorizedHandler : ComponentBase
    {
        [Inject] private NavigationManager navigationManager { get; set; }
        [Inject] private AuthenticationStateProvider authenticationStateProvider { get; set; }
        private bool showNotAuthorizedMessage = false;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The flag starts false, so any render before `OnInitializedAsync` finishes outputs
            // nothing.
            if (showNotAuthorizedMessage)
            {
                builder.AddMarkupContent(0, "<section class=\"section\" id=\"not-authorized-message\"><div class=\"container\"><div class=\"notification is-danger\"></div></div></section>");
            }
        }

        protected override async Task OnInitializedAsync()
        {
            AuthenticationState userState = await authenticationStateProvider.GetAuthenticationStateAsync();
            if (!userState.User.Identity.IsAuthenticated)
            {
                navigationManager.NavigateTo("/account/signin?returnUrl=" + System.Net.WebUtility.UrlEncode(new Uri(navigationManager.Uri).PathAndQuery));
            }
            else
            {
                showNotAuthorizedMessage = true;
            }
        }
    }
}
