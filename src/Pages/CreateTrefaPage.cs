/*
 * Backs a campaign-creation form. On initialization it loads all campaigns through JawsAPI, and
 * form input is bound to ModelCampaign, which SubmitAsync sends through TrefaCreate. The component
 * re-renders whenever the modal service raises OnClose, and Dispose removes that same handler so a
 * disposed page is not re-rendered.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using BRIVATIA.Bend.Admin.Models.Jaws;
using Belvarel.Blazor.Components;

namespace BRIVATIA.Bend.Admin.Pages
{
    public class CreateTrefaPage : ComponentBase, IDisposable
    {
        [Inject] protected NavigationManager NavigationManager { get; set; }
        [Inject] protected API API { get; set; }
        [Inject] protected JawsAPI JawsAPI { get; set; }
        [Inject] protected IJSRuntime JsInterop { get; set; }
        [Inject] protected ModalService ModalService { get; set; }
        public List<Campaign> AllCampaigns { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Yielding first lets the component render once before the campaign list arrives, so
            // the markup must cope with AllCampaigns still being null.
            await Task.Yield();
            await RefreshData().ConfigureAwait(false);

            ModalService.OnClose += StateHasChanged;

            await base.OnInitializedAsync();
        }

        protected async Task TODO()
        {
            await JsInterop.InvokeVoidAsync("alert", "TODO");
        }

        protected async Task RefreshData()
        {
            AllCampaigns = await JawsAPI.GetAllCampaigns();

            InvokeAsync(StateHasChanged).SafeFireAndForget();
        }

        public Task<bool> SubmitAsync()
        {
            return JawsAPI.TrefaCreate(ModelCampaign);
        }

        private void ModalService_OnClose()
        {
            ModalService.OnClose -= ModalService_OnClose;

            RefreshData().SafeFireAndForget();
        }

        public void Dispose() => ModalService.OnClose -= StateHasChanged;

        /// <summary>
        /// Created once per component, so repeated submits send the same instance with whatever
        /// values the form left in it.
        /// </summary>
        protected Campaign ModelCampaign { get; } = new Campaign();
    }
}
