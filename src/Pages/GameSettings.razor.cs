/*
 * Loads the game list and bet set definitions from the server and opens an edit modal for a chosen
 * game. Data is fetched once during initialization, while a loader is shown. Closing any modal
 * re-renders the page through the shared ModalService, and disposing the page detaches that
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Components;

using AsyncAwaitBestPractices;
using Belvarel.Blazor.Components;
using Microsoft.JSInterop;
using BRIVATIA.Bend.Admin.Shared;
using BRIVATIA.Bend.Shared.Models;


namespace BRIVATIA.Bend.Admin.Pages
{
    public class GameSettingsBase : ComponentBase, IDisposable
    {
        [Inject] protected NavigationManager NavigationManager { get; set; }

        [Inject] protected API API { get; set; }

        [Inject] protected IJSRuntime JsInterop { get; set; }

        [Inject] protected ModalService ModalService { get; set; }

        JS Js { get; set; }

        public List<Game> Games { get; private set; }        

        public List<BetSetDefinition> BetSetDefinitions { get; private set; }
             
        protected async override Task OnInitializedAsync()
        {
            Js = new JS(JsInterop);
            // Returns an incomplete task to Blazor so the page renders once before the data
            // requests run.
            await Task.Yield();

            // Re-renders the page whenever a modal closes, for example after a game edit. Dispose
            // removes this handler.
            ModalService.OnClose += StateHasChanged;
            await RefreshData().ConfigureAwait(false);

            await base.OnInitializedAsync();
        }

        protected async Task EditGame(Game game)
        {
            // Create the list of filters that can be selected by this game.
            var filters = (await API.GetFilters()).Filters;
            var model = new GameEdit
            {
                BetSets = BetSetDefinitions,
                Model = game,
                API = API,
                // List of possible filters to be used by the games.
                Filters = filters,
                // Key/value map of all the filters an indication of if it is enable.
                EnabledFilters = new(filters.Select(x => new KeyValuePair<string, bool>(x, (game.EnabledFilters ?? "").Split(',').Contains(x))).ToList())
            };

            ModalService.Show($"Edit Game '{game.Name}'", model);
        }

        // Load Game and BetSetDefinition from the server.
        async Task RefreshData()
        {
            // The loader is disposed when the block ends, including when either request throws.
            using (var loader = await Js.ShowLoader())
            {
                Games = await API.GetGames().ConfigureAwait(false);
                BetSetDefinitions = await API.GetBetSetDefinitions().ConfigureAwait(false);
                // Because of ConfigureAwait(false) the code may no longer be on the renderer's
                // context, so the re-render is queued through InvokeAsync and not awaited.
                InvokeAsync(StateHasChanged).SafeFireAndForget();
            }
        }

        public void Dispose() => ModalService.OnClose -= StateHasChanged;
    }
}
