/*
 * Renders an admin page of three cards, Current, Summary and History, each wrapping a RichTable
 * fed from collections on the RoyalJackpotStatisticsPage base class. BuildRenderTree hands each
 * table renderer to BuildCard, which nests it inside the card markup. Row templates then emit
 * cells through AddCell and AddMoneyCell. Money cells show the raw value in a tooltip and a
 * currency-converted amount as text, using the injected API's currencies. Each Summary row's
 * Export button calls ExportMonthlyStats with that row's summary.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using BRIVATIA.Bend.Database.Model;
using BRIVATIA.Bend.GameServer.Plugin.RoyalJackpot.Model;
using BRIVATIA.Bend.Shared;
using Belvarel.Blazor.Components;

namespace BRIVATIA.Bend.Admin.Pages.RoyalJackpot
{
    [Route("/royalJackpotStatistics")]
    public class RoyalJackpotStatistics : RoyalJackpotStatisticsPage
    {
        /// <summary>
        /// Supplies ServerCurrency and ChosenCurrency to FormatMoney, so every money cell in all
        /// three tables reads it while rendering.
        /// </summary>
        [Inject] API API { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "content");

            // Each card gets its own region so the fixed sequence numbers 0 to 13 inside BuildCard
            // are scoped per card, letting the diff tell the three cards apart.
            builder.OpenRegion(2);
            BuildCard(builder, "Current", RenderCurrentTable);
            builder.CloseRegion();

            builder.OpenRegion(3);
            BuildCard(builder, "Summary", RenderSummaryTable);
            builder.CloseRegion();

            builder.OpenRegion(4);
            BuildCard(builder, "History", RenderHistoryTable);
            builder.CloseRegion();

            builder.CloseElement();
        }

        /// <summary>
        /// Wraps a table fragment in nested card, row, column, card-body and view-container divs.
        /// The six CloseElement calls must stay matched with the six OpenElement calls. The title
        /// goes in as raw markup, not as encoded text.
        /// </summary>
        private static void BuildCard(RenderTreeBuilder builder, string title, RenderFragment table)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card");
            builder.AddMarkupContent(2, $"<div class=\"card-header\"><h3 class=\"card-title\">{title}</h3></div>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "row");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "col-12");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "card");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "card-body");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "fc-view-container");
            builder.AddContent(13, table);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderCurrentTable(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RichTable<RoyalJackpotCycle>>(0);
            // Headers, items, sort selectors and the row template are handed to RichTable as named
            // parameters.
            builder.AddAttribute(1, "Headers", new[] { "Id", "Value", "Name", "MinValue", "MaxValue", "Contrib" });
            // CurrentJackpots is read from the base page each time this fragment renders.
            builder.AddAttribute(2, "Items", CurrentJackpots);
            builder.AddAttribute(3, "SortBy", new Func<RoyalJackpotCycle, object>[]
            {
                u => u.Id,
                u => u.CurrentValue,
                u => u.Name,
                u => u.MinValue
            });
            builder.AddAttribute(4, "RowTemplate", (RenderFragment<RoyalJackpotCycle>)(context => row =>
            {
                row.OpenElement(0, "tr");
                AddCell(row, 1, context.Id);
                AddMoneyCell(row, 2, context.CurrentValue);
                AddCell(row, 3, context.Name);
                AddMoneyCell(row, 4, context.MinValue);
                AddMoneyCell(row, 5, context.MaxValue);
                // MinValue and MaxValue are decimals, so the division does not truncate: a range
                // of 100 to 301 gives a halfRange of 100.5.
                var halfRange = (context.MaxValue - context.MinValue) / 2;
                // Shows Contrib scaled by (halfRange + MinValue) / halfRange. With MinValue 100,
                // MaxValue 300 and Contrib 0.01, halfRange is 100 and the cell shows 0.01 * 200 /
                // 100 = "2.00%". When MaxValue equals MinValue, halfRange is zero and the cell
                // shows 0, as the dialogs store a zero Contrib for such a range.
                AddCell(row, 6, (halfRange == 0 ? 0 : context.Contrib * (halfRange + context.MinValue) / halfRange).ToString("P2"));
                row.CloseElement();
            }));
            builder.CloseComponent();
        }

        private void RenderSummaryTable(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RichTable<RoyalJackpotSummary>>(0);
            builder.AddAttribute(1, "Headers", new[] { "Month", "Total Value", "Count", "" });
            builder.AddAttribute(2, "Items", JackpotSummaries);
            builder.AddAttribute(3, "RowTemplate", (RenderFragment<RoyalJackpotSummary>)(context => row =>
            {
                row.OpenElement(0, "tr");
                // Formats as the full month name, a hyphen and a four-digit year.
                AddCell(row, 1, context.DateStamp.ToString("MMMM-yyyy"));
                AddMoneyCell(row, 2, context.TotalValue);
                AddCell(row, 3, context.Count);
                row.OpenElement(4, "td");
                row.OpenElement(5, "button");
                row.AddAttribute(6, "type", "button");
                row.AddAttribute(7, "class", "btn btn-secondary");
                // Creating the callback with this page as receiver makes Blazor rerender the page
                // after ExportMonthlyStats runs. The lambda captures this row's context, so each
                // button exports its own month.
                row.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ExportMonthlyStats(context)));
                row.AddContent(9, "Export");
                row.CloseElement();
                row.CloseElement();
                row.CloseElement();
            }));
            builder.CloseComponent();
        }

        private void RenderHistoryTable(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RichTable<RoyalJackpotCyclePlus>>(0);
            builder.AddAttribute(1, "Headers", new[] { "Id", "Value", "WinTime", "Winner", "SessionId", "RoundNumber", "Bet", "Name" });
            builder.AddAttribute(2, "Items", HistoryJackpots);
            builder.AddAttribute(3, "SortBy", new Func<RoyalJackpotCyclePlus, object>[]
            {
                u => u.Id,
                u => u.CurrentValue,
                u => u.WinTime,
                u => u.WinnerPlayerId,
                u => u.SessionId,
                u => u.RoundNumber,
                u => u.Bet
            });
            builder.AddAttribute(4, "RowTemplate", (RenderFragment<RoyalJackpotCyclePlus>)(context => row =>
            {
                row.OpenElement(0, "tr");
                AddCell(row, 1, context.Id);
                AddMoneyCell(row, 2, context.CurrentValue);
                // WinTime is written with its default ToString, so its format follows the current
                // culture.
                AddCell(row, 3, context.WinTime);
                AddCell(row, 4, context.WinnerPlayerId);
                AddCell(row, 5, context.SessionId);
                // Shown plus one, so a RoundNumber of 0 displays as 1.
                AddCell(row, 6, context.RoundNumber + 1);
                AddCell(row, 7, context.Bet);
                AddCell(row, 8, context.Name);
                row.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The region lets every cell reuse sequence numbers 0 and 1, while the caller's sequence
        /// number keeps the cells of one row distinct.
        /// </summary>
        private static void AddCell(RenderTreeBuilder builder, int sequence, object content)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "td");
            builder.AddContent(1, content);
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void AddMoneyCell(RenderTreeBuilder builder, int sequence, decimal value)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "td");
            builder.AddAttribute(1, "data-toggle", "tooltip");
            builder.AddAttribute(2, "data-placement", "top");
            // The tooltip holds the unconverted value, while the cell text shows the amount
            // converted to the chosen currency.
            builder.AddAttribute(3, "title", value);
            builder.AddContent(4, FormatMoney(value));
            builder.CloseElement();
            builder.CloseRegion();
        }

        private string FormatMoney(decimal value)
        {
            // Converts from the server currency to the chosen currency, then formats with the
            // format string that CurrencyCalculator gives for the chosen currency. A change to
            // ChosenCurrency shows up in the cells only on the next render.
            return CurrencyCalculator.RecalculateCurrencyCZK(value, API.ServerCurrency, API.ChosenCurrency)
                .ToString(CurrencyCalculator.GetCurrencyString(API.ChosenCurrency));
        }
    }
}
