/*
 * Loads royal jackpot configs and this month's daily bet stats for an admin page, and opens modal
 * dialogs to change or create a config. OnInitializedAsync first fetches the daily bets and sums
 * them in the chosen currency, then calls RefreshData. RefreshData reloads the configs, derives
 * the try-out values from the first config and requests a re-render. Creating a jackpot hooks a
 * one-shot close handler that clears the list and reloads it.
 */
using System.Collections.Generic;
using System.Linq;
using BRIVATIA.Bend.Database.Model;
using System.Threading.Tasks;
using Belvarel.Blazor.Components;
using BRIVATIA.Bend.Admin.Shared;
using BRIVATIA.Bend.GameServer.Plugin.RoyalJackpot.Model;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using AsyncAwaitBestPractices;

namespace BRIVATIA.Bend.Admin.Pages
{
    public partial class RoyalJackpotPage : ComponentBase
    {
        [Inject]
        protected NavigationManager NavigationManager { get; set; }

        [Inject]
        protected API API { get; set; }

        [Inject]
        protected IJSRuntime JsInterop { get; set; }

        [Inject]
        protected ModalService ModalService { get; set; }

        [Inject]
        protected CurrencyCalculator CurrencyCalculator { get; set; }

        public List<RoyalJackpotConfig> Jackpots { get; private set; }

        public decimal RealContrib { get; set; } = 0;
        public decimal TryOutContrib { get; set; } = 0;
        public decimal TryOutMaxValue { get; set; } = 0;
        public decimal TryOutMinValue { get; set; } = 0;

        public List<BendStats_GameDailyBet> GameDailyBet { get; private set; }
        public decimal ThisMonthAverage { get; set; } = 0;

        protected override async Task OnInitializedAsync()
        {
            // Yielding lets Blazor render the page once before the awaited fetches finish.
            await Task.Yield();
            // The try-out values are reset so they stay zero when no config exists; RefreshData
            // only sets them for a non-empty list.
            TryOutContrib = 0;
            TryOutMaxValue = 0;
            TryOutMinValue = 0;

            var gameDailyBetTask = API.GetDailyBet();
            await Task.WhenAll(new Task[] { gameDailyBetTask }).ConfigureAwait(false);
            // The task has already finished after WhenAll, so this await only reads its result.
            GameDailyBet = await gameDailyBetTask;
            // Each day's BetThisMonth is converted from the server currency to the chosen one
            // before summing; an empty list gives 0.
            ThisMonthAverage = GameDailyBet.Sum(x => CurrencyCalculator.RecalculateCurrencyCZK(x.BetThisMonth, API.ServerCurrency, API.ChosenCurrency));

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
            Jackpots = await API.GetJackpotConfigs().ConfigureAwait(false);
            // On an empty list the try-out values keep what they had before.
            if (Jackpots.Count() > 0)
            {
                var first = Jackpots.FirstOrDefault();
                // Derived from the first config only. The contribution is scaled by the midpoint
                // over the half-range. Example: Min 100, Max 300, Contrib 0.01 gives half-range
                // 100 and midpoint 200, so 0.01 * 200 / 100 = 0.02. Equal Max and Min give 0, as
                // the dialogs store a zero Contrib for such a range.
                TryOutContrib = first.MaxValue == first.MinValue ? 0 : first.Contrib * ((first.MaxValue - first.MinValue) / 2 + first.MinValue) / ((first.MaxValue - first.MinValue) / 2);
                TryOutMaxValue = first.MaxValue;
                TryOutMinValue = first.MinValue;
            }
            // After ConfigureAwait(false) this may run off the renderer's context, so the
            // re-render is posted through InvokeAsync and not awaited.
            InvokeAsync(StateHasChanged).SafeFireAndForget();
        }

        protected void ChangeConfig(BRIVATIA.Bend.GameServer.Plugin.RoyalJackpot.Model.RoyalJackpotConfig jackpot)
        {
            // The dialog gets the same scaled contribution as TryOutContrib, but times 100:
            // Contrib 0.01 with Min 100 and Max 300 gives 2.
            ModalService.Show("Change Royal Jackpot Config", new ChangeJackpot()
            {
                API = API,
                Jackpot = jackpot,
                RealContrib = jackpot.MaxValue == jackpot.MinValue ? 0 : 100 * jackpot.Contrib * ((jackpot.MaxValue - jackpot.MinValue) / 2 + jackpot.MinValue) / ((jackpot.MaxValue - jackpot.MinValue) / 2)
            }, null);
        }

        protected void CreateJackpot()
        {
            // The handler is attached before Show so the closing dialog triggers a reload. It
            // removes itself, so each create dialog causes one reload.
            ModalService.OnClose += ModalService_OnClose;
            ModalService.Show("Create Jackpot", new CreateJackpot()
            {
                API = API
            }, null);
        }

        private void ModalService_OnClose()
        {
            ModalService.OnClose -= ModalService_OnClose;
            // The old list is dropped before the reload starts; RefreshData assigns the fresh one.
            Jackpots = null;
            RefreshData().SafeFireAndForget();
            return;
        }
    }
}
