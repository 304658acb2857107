/*
 * Page showing the current admin user, with modals to toggle two-factor authentication and change
 * the password. User starts as an empty AdminUser and is replaced by the API result in
 * RefreshData. Each modal attaches a one-shot close handler that detaches itself and reloads the
 * user. StateHasChanged stays subscribed so the page rerenders on any modal close.
 */
using AsyncAwaitBestPractices;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using BRIVATIA.Bend.Admin.Shared;
using BRIVATIA.Bend.Shared.Models;
using Belvarel.Blazor.Components;

namespace BRIVATIA.Bend.Admin.Pages
{
    public class ProfilePage : ComponentBase
    {
        [Inject] protected NavigationManager NavigationManager { get; set; }
        [Inject] protected API API { get; set; }
        [Inject] protected IJSRuntime JsInterop { get; set; }
        [Inject] protected ModalService ModalService { get; set; }

        public AdminUser User { get; private set; }

        protected override async Task OnInitializedAsync()
        {
            // This gives the first render a non-null User before the API call completes.
            User = new AdminUser();

            await Task.Yield();

            await RefreshData().ConfigureAwait(false);

            ModalService.OnClose += StateHasChanged;

            await base.OnInitializedAsync();
        }

        protected void DisplayTwoFA()
        {
            ModalService.OnClose += ModalService_OnClose;
            // The title follows the current TotpEnabled: true shows "Disable…" and false shows
            // "Enable…". The modal receives this same User instance.
            ModalService.Show(User.TotpEnabled ? "Disable 2-Factor Authentication" : "Enable 2-Factor Authentication", new EnableTwoFA()
            {
                API = API,
                User = User
            });
        }

        protected void ChangePassword()
        {
            ModalService.OnClose += ModalService_OnClose;
            ModalService.Show("Change Password", new ChangePassword()
            {
                API = API,
                User = User
            });
        }

        private void ModalService_OnClose()
        {
            // Removing the handler before reloading keeps it to one reload per opened modal.
            ModalService.OnClose -= ModalService_OnClose;
            RefreshData().SafeFireAndForget();
        }

        private async Task RefreshData()
        {
            // This assigns a new object, so modals created earlier keep a reference to the
            // previous User.
            User = await API.GetUserData().ConfigureAwait(false);
            
            InvokeAsync(StateHasChanged).SafeFireAndForget();
        }
    }
}
