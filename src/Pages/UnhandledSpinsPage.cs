/*
 * Lists recon queue entries, whose keys are JSON strings, and lets an operator filter them by
 * player and game and delete entries after confirming. RefreshData reloads the whole queue under a
 * loading indicator. It rebuilds the game list from the unfiltered data, then reapplies any
 * current player and game selections. Initialization, a modal close and a successful delete all go
 * through RefreshData, and Dispose detaches the modal handler.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Newtonsoft.Json.Linq;
using BRIVATIA.Bend.Database.Model;
using Belvarel.Blazor.Components;

namespace BRIVATIA.Bend.Admin.Pages
{
    public class UnhandledSpinsPage : ComponentBase, IDisposable
    {
        [Inject] protected NavigationManager NavigationManager { get; set; }
        [Inject] protected API API { get; set; }
        [Inject] protected IJSRuntime JsInterop { get; set; }
        [Inject] protected ModalService ModalService { get; set; }
        private JS Js { get; set; }
        public List<ReconQueue> Recons { get; private set; }
        public string PlayerSelectString { get; set; }
        public string GameNameSelect { get; set; }
        public List<string> GamesList { get; set; }

        protected override async Task OnInitializedAsync()
        {
            Js = new JS(JsInterop);
            // Set before the first refresh, because RefreshData treats an empty string as no
            // filter.
            GameNameSelect = "";
            PlayerSelectString = "";
            GamesList = new List<string>();

            await Task.Yield();
            await RefreshData().ConfigureAwait(false);

            ModalService.OnClose += ModalService_OnClose;

            await base.OnInitializedAsync();
        }

        protected async Task TODO()
        {
            await JsInterop.InvokeVoidAsync("alert", "TODO");
        }

        public async Task RefreshData()
        {
            using ((await Js.ShowLoader()))
            {
                Recons = await API.GetReconQueue().ConfigureAwait(false);

                // Built from the full queue before any filtering, so picking a game never shrinks
                // the list of games to choose from.
                GamesList = Recons
                    .Select(x => JObject.Parse(x.Key)["providergameid"].ToString())
                    .Distinct()
                    .ToList();

                //if a player is already selected filter on that
                if (PlayerSelectString != "")
                {
                    Recons = Recons.Where(x => JObject.Parse(x.Key)["username"].ToString() == PlayerSelectString)
                    .ToList();
                }
                //and a game is already selected filter on that
                if (GameNameSelect != "" && GameNameSelect != "All")
                {
                    Recons = Recons.Where(x => JObject.Parse(x.Key)["providergameid"].ToString() == GameNameSelect)
                    .ToList();
                }
                InvokeAsync(StateHasChanged).SafeFireAndForget();
            }
        }

        /// <summary>
        /// Declared async void to match the event's void handler shape, so the code raising OnClose
        /// does not wait for the refresh to finish.
        /// </summary>
        private async void ModalService_OnClose() { await RefreshData(); }

        public void Dispose() => ModalService.OnClose -= ModalService_OnClose;

        protected async Task DeleteRequest(ReconQueue recon)
        {
            if (!await ModalService.ShowConfirmation("Confirmation", $"Are you sure you want to delete '{recon.Key}' from recon queue ?").ConfigureAwait(false))
                return;

            // The list is reloaded only when the API reports success; a failed delete leaves the
            // current list unchanged.
            if (await API.ReconQueueDelete(recon).ConfigureAwait(false))
            {
                await RefreshData();
            }
        }
    }
}
