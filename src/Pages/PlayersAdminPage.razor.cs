/*
 * Admin page that loads all players, narrows them by a search term, and lets the user block or
 * unblock a player or open that player's transactions. Initialization creates a JS helper, loads
 * the list under a loader, then subscribes to the modal service's close event so that any modal
 * closing reloads the list; Dispose removes that subscription. Players keeps the full result,
 * while FilteredPlayers is what the search replaces.
 */
using AsyncAwaitBestPractices;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using BRIVATIA.Bend.Database.Model;
using Belvarel.Blazor.Components;

namespace BRIVATIA.Bend.Admin.Pages;

public class PlayersAdminPage : ComponentBase, IDisposable
{
    [Inject] protected NavigationManager NavigationManager { get; set; }
    [Inject] protected API API { get; set; }
    [Inject] protected IJSRuntime JsInterop { get; set; }
    [Inject] protected ModalService ModalService { get; set; }

    private JS Js { get; set; }
    public List<Player> Players { get; private set; }
    public List<Player> FilteredPlayers { get; set; }
    public string searchTerm;

    public async Task SearchPlayer()
    {
        // A non-numeric term leaves id at 0. For example, "ann" matches logins and names
        // containing "ann", plus any player with Id 0, while "42" also matches Id 42.
        int.TryParse(searchTerm, out var id);
        FilteredPlayers =
            Players.Where(x => x.Login.Contains(searchTerm) || x.Id == id || x.FirstName.Contains(searchTerm) || x.LastName.Contains(searchTerm)).ToList();
    }

    protected override async Task OnInitializedAsync()
    {
        // Yielding lets the component render once before the slower data load starts.
        await Task.Yield();

        Js = new JS(JsInterop);
        await RefreshData().ConfigureAwait(false);

        ModalService.OnClose += ModalService_OnClose;

        await base.OnInitializedAsync();
    }

    protected async Task TODO()
    {
        await JsInterop.InvokeVoidAsync("alert", "TODO");
    }

    private async Task RefreshData()
    {
        using (await Js.ShowLoader())
        {
            // The filtered list is rebuilt as a copy of the full list, so a reload drops any
            // earlier search result.
            FilteredPlayers = new();
            Players = await API.GetPlayersAdmin().ConfigureAwait(false);
            foreach (var p in Players)
                FilteredPlayers.Add(p);
            // After ConfigureAwait(false) this may not be on the renderer's context, so the
            // rerender is dispatched through InvokeAsync.
            InvokeAsync(StateHasChanged).SafeFireAndForget();
        }
    }

    private async void ModalService_OnClose()
    {
        await RefreshData();
    }

    public void Dispose() => ModalService.OnClose -= ModalService_OnClose;

    protected void GoToTransactions(Player player)
    {
        NavigationManager.NavigateTo($"/playersadmin/{player.Id}/transactions/{player.Login}");
    }

    protected async Task BlockPlayer(Player player, bool block)
    {
        if (await API.BlockPlayer(player.Id, block))
        {
            // The local flag changes only when the API reports success.
            player.IsBlocked = block;
        }
    }
}
