/*
 * Lists admin users and offers blocking, password reset, role change and user creation through the
 * modal service. RefreshData loads the users under a loading indicator. Opening the create dialog
 * subscribes a one-shot OnClose handler, which clears the list and fetches it again once the
 * dialog closes. A separate StateHasChanged handler re-renders the page on every modal close, and
 * Dispose removes both handlers.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using BRIVATIA.Bend.Shared.Models;
using Belvarel.Blazor.Components;

namespace BRIVATIA.Bend.Admin.Pages
{
    public class UsersPage : ComponentBase, IDisposable
    {
        [Inject] protected NavigationManager NavigationManager { get; set; }
        [Inject] protected API API { get; set; }
        [Inject] protected IJSRuntime JsInterop { get; set; }
        [Inject] protected ModalService ModalService { get; set; }

        private JS Js { get; set; }
        public List<AdminUser> Users { get; private set; }

        protected override async Task OnInitializedAsync()
        {
            Js = new JS(JsInterop);

            await Task.Yield();
            await RefreshData().ConfigureAwait(false);

            ModalService.OnClose += StateHasChanged;

            await base.OnInitializedAsync();
        }

        protected async Task TODO()
        {
            await JsInterop.InvokeVoidAsync("alert", "TODO");
        }

        private async Task RefreshData()
        {
            using ((await Js.ShowLoader()))
            {
                Users = await API.GetUsers().ConfigureAwait(false);

                InvokeAsync(StateHasChanged).SafeFireAndForget();
            }
        }

        protected async Task BlockUser(AdminUser user, bool block)
        {
            // Only the local flag is updated, and only after the API succeeds, so the row reflects
            // the change without reloading the whole list.
            if (await API.BlockUser(user.Id, block))
            {
                user.IsBlocked = block;
            }
        }

        protected async Task SetPasswordModal(AdminUser user)
        {
            if (!await ModalService.ShowConfirmation("Set Password", $"Are you sure you want to set password to init for '{user.Login}'?").ConfigureAwait(false))
                return;

            // Resets the password to a new random initial one, and the success message shows that
            // value to the operator.
            var password = API.NewInitialPassword();
            if (await API.UserSetPasswordDefault(user.Login, true, password))
            {
                await ModalService.ShowMessage("Set Password", $"Password for user '{user.Login}' succesfully set to {password}");
            }
        }

        protected void ChangeRoleModal(AdminUser user)
        {
            // Unlike CreateUser, this attaches no reload handler, so closing this dialog only
            // re-renders the list rather than fetching it again.
            ModalService.Show("Change Role", new Shared.RoleSelect
            {
                API = API,
                User = user
            });
        }

        protected void CreateUser()
        {
            // Subscribed each time the dialog opens and removed by the handler itself, so each
            // creation dialog causes exactly one reload.
            ModalService.OnClose += ModalService_OnClose;

            ModalService.Show("Create User", new Shared.CreateUser
            {
                API = API
            });
        }

        private void ModalService_OnClose()
        {
            // Unsubscribing first keeps later, unrelated modal closes from reloading the list.
            ModalService.OnClose -= ModalService_OnClose;

            //ensures a reload
            Users = null;

            RefreshData().SafeFireAndForget();
        }

        public void Dispose()
        {
            ModalService.OnClose -= StateHasChanged;
            // Also drops the one-shot handler in case the page is disposed while the creation
            // dialog is still open.
            ModalService.OnClose -= ModalService_OnClose;
        }
    }
}
