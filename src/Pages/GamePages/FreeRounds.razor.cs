/*
 * Renders an admin page with two sortable tables: summary figures per game, and statistics per
 * month for the current casino. BuildRenderTree writes the whole layout by hand. It passes each
 * table a header list, its items, a matching list of sort keys and a row template. Both row
 * templates share AddCurrencyCell, which shows each money amount converted from the API's server
 * currency into its chosen currency, with the unconverted amount in a tooltip. Clicking a game row
 * hands that game's name to NavigateToDetail.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Globalization;
using BRIVATIA.Bend.Database.Model;
using Belvarel.Blazor.Components;
using static BRIVATIA.Bend.Admin.API;

namespace BRIVATIA.Bend.Admin.Pages.GamePages;

[Route("/freeRounds/summary/{SelectedCasino}")]
public class FreeRounds : FreeRoundsPage
{
    [Inject]
    private API API { get; set; }

    [Inject]
    private NavigationManager NavigationManager { get; set; }

    /// <summary>
    /// Evaluated on every access, so each currency cell picks up the format string of the currency
    /// chosen at the moment of rendering.
    /// </summary>
    private string CurrencyFormat => CurrencyCalculator.GetCurrencyString(API.ChosenCurrency);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "content");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "row");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "col-12");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "card");

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "card-header");
        builder.AddMarkupContent(10, "<div class=\"card-title\">Free Rounds</div>\n<div class=\"d-flex flex-column float-right\"></div>\n");
        builder.OpenElement(11, "input");
        builder.AddAttribute(12, "type", "hidden");
        builder.AddAttribute(13, "id", "selectedInterval");
        // The hidden input holds the selected interval as a string. A change event raised on it
        // writes the new value back into SelectedInterval.
        builder.AddAttribute(14, "value", BindConverter.FormatValue(SelectedInterval));
        builder.AddAttribute(15, "onchange", EventCallback.Factory.CreateBinder(this, value => SelectedInterval = value, SelectedInterval));
        // Tells the renderer that the onchange handler changes the value attribute, so the
        // rendered value stays in step with SelectedInterval after each change.
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        // The button is static markup with no Blazor handler, and a hidden input cannot be edited
        // by the user, so a new interval only reaches SelectedInterval when a change event is
        // raised on that input from outside this render code.
        builder.AddMarkupContent(16, "<button type=\"button\" class=\"btn btn-default float-right\" id=\"daterange-btn-games\"><i class=\"far fa-calendar-alt\"></i>&nbsp;\n<span></span>\n<i class=\"fas fa-caret-down\"></i></button>");
        builder.CloseElement();

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "card-body");
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "row");
        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "col-12");
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "card");
        builder.AddMarkupContent(25, "<div class=\"card-header\"><div class=\"card-title\">Summary</div></div>\n");
        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "fc-view-container");

        builder.OpenComponent<RichTableGames<BendStats_GameDetail_Summary>>(28);
        // Headers, SortBy and the cells in RenderGameSummaryRow keep the same column order: the
        // sort key at index i sorts the column titled by header i, so adding a column means
        // changing all three together.
        builder.AddAttribute(29, "Headers", new string[] { "Game", "Spins", "Bet", "Win", "RTP", "Sessions", "AvgBet" });
        builder.AddAttribute(30, "Items", BendStats_FreeRoundsSummary);
        builder.AddAttribute(31, "Title", "Game Summaries");
        builder.AddAttribute(32, "Id", "summaryGames");
        builder.AddAttribute(33, "SortBy", new Func<BendStats_GameDetail_Summary, object>[]
        {
            u => u.GameName,
            u => u.Spins,
            u => u.Bet,
            u => u.Win,
            u => u.RTP,
            u => u.Sessions,
            u => u.AvgBet
        });
        builder.AddAttribute(34, "RowTemplate", (RenderFragment<BendStats_GameDetail_Summary>)RenderGameSummaryRow);
        builder.CloseComponent();

        // Closes fc-view-container, the inner card, col-12, the row, card-body, the outer card,
        // col-12 and the first row. Only the section stays open, so the casino table below becomes
        // a second row inside it.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "row");
        builder.OpenElement(37, "div");
        builder.AddAttribute(38, "class", "col-12");
        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "card");
        builder.OpenElement(41, "div");
        builder.AddAttribute(42, "class", "card-header");
        builder.OpenElement(43, "h3");
        builder.AddAttribute(44, "class", "card-title");
        // The heading uses the API's casino name, not the SelectedCasino route value.
        builder.AddContent(45, API.CasinoName);
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(46, "div");
        builder.AddAttribute(47, "class", "fc-view-container");

        builder.OpenComponent<RichTableCasinos<BendStats_Casino_Statistics>>(48);
        builder.AddAttribute(49, "Headers", new string[] { "Month", "Spins", "Bet", "Win", "RTP", "Sessions", "Avg. Bet" });
        builder.AddAttribute(50, "Items", BendStats_CasinoTotal);
        builder.AddAttribute(51, "Title", "Game Summaries");
        builder.AddAttribute(52, "Id", "summaryGames");
        builder.AddAttribute(53, "SortBy", new Func<BendStats_Casino_Statistics, object>[]
        {
            u => u.IntervalStartDate,
            u => u.Spins,
            u => u.Bet,
            u => u.Win,
            u => u.RTP,
            u => u.Sessions,
            u => u.AvgBet
        });
        builder.AddAttribute(54, "RowTemplate", (RenderFragment<BendStats_Casino_Statistics>)RenderCasinoStatisticsRow);
        builder.CloseComponent();

        // Closes fc-view-container, the card, col-12, the second row and finally the section
        // opened at the start.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private RenderFragment RenderGameSummaryRow(BendStats_GameDetail_Summary context) => rowBuilder =>
    {
        rowBuilder.OpenElement(0, "tr");
        // The lambda captures this row's context, so each row navigates with its own game name.
        rowBuilder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateToDetail(context.GameName)));

        rowBuilder.OpenElement(2, "td");
        rowBuilder.AddContent(3, Extensions.FromCamelCase(context.GameName));
        rowBuilder.CloseElement();

        rowBuilder.OpenElement(4, "td");
        rowBuilder.AddContent(5, context.Spins.ToString("N0"));
        rowBuilder.CloseElement();

        // AddCurrencyCell uses five sequence numbers: the cell, three attributes and the content.
        // The currency cells therefore start at 6, 11 and 20, and the RTP and Sessions cells use
        // 16 to 19 in between.
        AddCurrencyCell(rowBuilder, 6, context.Bet,
            CurrencyCalculator.RecalculateCurrencyCZK(context.Bet, API.ServerCurrency, API.ChosenCurrency).ToString(CurrencyFormat));
        AddCurrencyCell(rowBuilder, 11, context.Win,
            CurrencyCalculator.RecalculateCurrencyCZK(context.Win, API.ServerCurrency, API.ChosenCurrency).ToString(CurrencyFormat));

        rowBuilder.OpenElement(16, "td");
        // RTP is recomputed here as Win divided by Bet, and a zero bet shows 0 instead of
        // dividing. A ratio of 0.95 prints with format P1 as 95.0 percent.
        rowBuilder.AddContent(17, (context.Bet == 0 ? 0 : context.Win / context.Bet).ToString("P1"));
        rowBuilder.CloseElement();

        rowBuilder.OpenElement(18, "td");
        rowBuilder.AddContent(19, context.Sessions.ToString("N0"));
        rowBuilder.CloseElement();

        AddCurrencyCell(rowBuilder, 20, context.AvgBet,
            CurrencyCalculator.RecalculateCurrencyCZK(context.AvgBet, API.ServerCurrency, API.ChosenCurrency).ToString(CurrencyFormat));

        rowBuilder.CloseElement();
    };

    private RenderFragment RenderCasinoStatisticsRow(BendStats_Casino_Statistics context) => rowBuilder =>
    {
        rowBuilder.OpenElement(0, "tr");

        rowBuilder.OpenElement(1, "td");
        // Prints the month name and four-digit year in English through the en-US culture, whatever
        // the current culture is.
        rowBuilder.AddContent(2, GetFirstDayOfMonth(context.IntervalStartDate).ToString("MMMM yyyy", new CultureInfo("en-US")));
        rowBuilder.CloseElement();

        rowBuilder.OpenElement(3, "td");
        rowBuilder.AddContent(4, context.Spins.ToString("N0"));
        rowBuilder.CloseElement();

        // Sequences here run 5, 10 and 19, which again reserves five numbers per currency cell
        // around the RTP and Sessions cells at 15 to 18.
        AddCurrencyCell(rowBuilder, 5, context.Bet,
            CurrencyCalculator.RecalculateCurrencyCZK(context.Bet, API.ServerCurrency, API.ChosenCurrency).ToString(CurrencyFormat));
        AddCurrencyCell(rowBuilder, 10, context.Win,
            CurrencyCalculator.RecalculateCurrencyCZK(context.Win, API.ServerCurrency, API.ChosenCurrency).ToString(CurrencyFormat));

        rowBuilder.OpenElement(15, "td");
        // Unlike the game rows, the stored RTP is shown as it is rather than recomputed from Win
        // and Bet.
        rowBuilder.AddContent(16, context.RTP.ToString("P1"));
        rowBuilder.CloseElement();

        rowBuilder.OpenElement(17, "td");
        rowBuilder.AddContent(18, context.Sessions.ToString("N0"));
        rowBuilder.CloseElement();

        AddCurrencyCell(rowBuilder, 19, context.AvgBet,
            CurrencyCalculator.RecalculateCurrencyCZK(context.AvgBet, API.ServerCurrency, API.ChosenCurrency).ToString(CurrencyFormat));

        rowBuilder.CloseElement();
    };

    /// <summary>
    /// Writes one cell whose text is the already converted displayValue and whose title tooltip is
    /// the raw serverValue followed by the server currency code. Callers must reserve sequence
    /// through sequence+4 and must not give those numbers to other frames in the same row.
    /// </summary>
    private void AddCurrencyCell(RenderTreeBuilder rowBuilder, int sequence, object serverValue, string displayValue)
    {
        rowBuilder.OpenElement(sequence, "td");
        rowBuilder.AddAttribute(sequence + 1, "data-toggle", "tooltip");
        rowBuilder.AddAttribute(sequence + 2, "data-placement", "top");
        rowBuilder.AddAttribute(sequence + 3, "title", serverValue + " " + API.ServerCurrency.Code);
        rowBuilder.AddContent(sequence + 4, displayValue);
        rowBuilder.CloseElement();
    }
}
