/*
 * Builds an admin view of royal jackpot cycles. It splits the cycles into running ones with no win
 * time and won ones sorted by win time. It then groups the won cycles into per-month summaries,
 * newest first. RefreshData does this under a browser loader and then requests a re-render.
 * ExportMonthlyStats turns one summary's month into semicolon-separated text, fetching each win's
 * game name through its session, and shows it in a message dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BRIVATIA.Bend.Database.Model;
using BRIVATIA.Bend.GameServer.Plugin.RoyalJackpot.Model;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Belvarel.Blazor.Components;
using AsyncAwaitBestPractices;

namespace BRIVATIA.Bend.Admin.Pages
{
    public partial class RoyalJackpotStatisticsPage : ComponentBase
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

        public List<RoyalJackpotCyclePlus> Jackpots { get; private set; } // all originaly fetched jackpot data

        public List<RoyalJackpotCyclePlus> CurrentJackpots { get; set; } // Jackpot.WinTime IS NOT ASSIGNED 
        public List<RoyalJackpotCyclePlus> HistoryJackpots { get; set; } // Jackpot.WinTime IS ASSIGNED 

        public List<RoyalJackpotSummary> JackpotSummaries { get; set; } // HistoryJackpots grouped by winning month and sorted by date 

        private JS Js { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await Task.Yield();
            // Js must exist before RefreshData runs, as RefreshData opens its loader through it.
            Js = new Admin.JS(JsInterop);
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
            // The loader is disposed when RefreshData leaves, also when a fetch throws.
            using var loader = await Js.ShowLoader();
            Jackpots = await API.GetJackpotCyclesPlus().ConfigureAwait(false);
            CurrentJackpots = Jackpots.Where(x => !x.WinTime.HasValue).ToList();
            HistoryJackpots = Jackpots.Where(x => x.WinTime.HasValue).ToList();
            // Oldest wins come first, so the export rows for a month follow win-time order.
            HistoryJackpots = HistoryJackpots.OrderBy(x => x.WinTime).ToList();
            // The summaries read HistoryJackpots, so they are built only after it is filled.
            JackpotSummaries = GetJackpotSummaries();

            // Posted through InvokeAsync because ConfigureAwait(false) above may leave this off
            // the renderer's context.
            InvokeAsync(StateHasChanged).SafeFireAndForget();
        }

        private void ModalService_OnClose()
        {
            ModalService.OnClose -= ModalService_OnClose;
            Jackpots = null;
            RefreshData().SafeFireAndForget();
            return;
        }

        protected async Task ExportMonthlyStats(RoyalJackpotSummary summary)
        {
            Console.WriteLine(summary.Month);
            Console.WriteLine(summary.Year);

            // WinTime.Value holds because HistoryJackpots keeps only cycles with a win time.
            // Matching both month and year keeps the same month of different years apart.
            var monthJackpots = HistoryJackpots.Where(x => x.WinTime.Value.Month == summary.Month && x.WinTime.Value.Year == summary.Year).ToList();

            // Fields are separated by ';' and rows by CR LF (a bare CR shows no line break in the dialog).
            string output = "WinTime;GameName;Bet;PlayerId;Value;\r\n";
            foreach (var jackpot in monthJackpots)
            {
                // Calls the API once per win, one after another. First takes the game name of the
                // first session record returned, and throws if the session lookup returns nothing.
                var gameName = (await API.GetSession(jackpot.SessionId.ToString())).First().gameName;

                // WinTime is formatted with the current culture's default date and time format.
                output += jackpot.WinTime.ToString() + ";" +
                            gameName + ";" +
                            jackpot.Bet.ToString() + ";" +
                            jackpot.WinnerPlayerId.ToString() + ";" +
                            jackpot.CurrentValue.ToString() + "\r\n";
            }

            // The title is the month name, a dash and the four-digit year, taken from the
            // summary's first day of that month.
            await ModalService.ShowMessage(summary.DateStamp.ToString("MMMM-yyyy"), output).ConfigureAwait(false);


        }

        private List<RoyalJackpotSummary> GetJackpotSummaries()
        {
            // The ?? 0 fallbacks do not occur here, as every history entry has a win time. Count
            // is the number of wins in that month and TotalValue sums their CurrentValue. With
            // wins in months 1 and 12 of one year and month 6 of the next year, the order is 6 of
            // the next year, then 12, then 1.
            return HistoryJackpots
                .GroupBy(
                    x => new { month = x.WinTime?.Month ?? 0, year = x.WinTime?.Year ?? 0 },
                    (key, jackpots) =>
                    new RoyalJackpotSummary
                    {
                        Month = key.month,
                        Count = jackpots.Count(),
                        TotalValue = jackpots.Sum(x => x.CurrentValue),
                        Year = key.year
                    }
                )
                .OrderByDescending(x => x.Year)
                .ThenByDescending(x => x.Month)
                .ToList();
        }
    }
}
