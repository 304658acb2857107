/*
 * Blazor page for one casino's bookkeeping summary, with its markup built by hand in
 * BuildRenderTree. It renders a row of two cards (last 10 weeks and recent months), each with a
 * statistic select, a total and a chart placeholder, and then a sortable table of monthly
 * statistics. All the data, loading flags, the selected statistics, the month ratio and ThisMonth
 * come from the BookkeepingSummaryPage base class. This class only reads them and writes the
 * selections back through the select binders. Currency values are converted from
 * API.ServerCurrency to API.ChosenCurrency before display.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using BRIVATIA.Bend.Database.Model;
using Belvarel.Blazor.Components;


namespace BRIVATIA.Bend.Admin.Pages.Bookkeeping;

[Route("/bookkeeping/summary/{SelectedCasino}")]
public class Summary : BookkeepingSummaryPage
{
    [Inject]
    private API API { get; set; }
    [Inject]
    NavigationManager NavigationManager { get; set; }

    /// <summary>
    /// Fixed culture so that month names render in English whatever the server culture is.
    /// </summary>
    private static readonly CultureInfo English = new CultureInfo("en-US");

    /// <summary>
    /// The array order sets the option order in both statistic selects.
    /// </summary>
    private static readonly (CasinoStatisticsType Type, string Label)[] StatisticOptions =
    {
        (CasinoStatisticsType.Netto, "Netto Total"),
        (CasinoStatisticsType.Players, "Players"),
        (CasinoStatisticsType.Bet, "Bet"),
        (CasinoStatisticsType.Sessions, "Sessions"),
        (CasinoStatisticsType.Spins, "Spins"),
    };

    /// <summary>
    /// Parallel to TableSortKeys: the header at index i is sorted by the key at index i, and both
    /// hold 11 entries.
    /// </summary>
    private static readonly string[] TableHeaders =
    {
        "Month", "Netto Total", "Spins", "Bet", "Win", "Jackpot", "RTP", "wRTP", "Sessions", "Avg. Bet", "SpS"
    };

    private static readonly Func<BendStats_Casino_Statistics, object>[] TableSortKeys =
    {
        u => u.IntervalStartDate,
        u => u.Netto,
        u => u.Spins,
        u => u.Bet,
        u => u.Win,
        u => u.Jackpot,
        u => u.RTP,
        u => u.WRTP,
        u => u.Sessions,
        u => u.AvgBet,
        u => u.Spins / Math.Max(1, u.Sessions),
    };

    /// <summary>
    /// Sequence numbers 0–7 repeat inside the helpers. That works only because each helper opens
    /// its own region, which gives it a separate sequence space.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "content");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "row");
        RenderWeekCard(builder, 4);
        RenderMonthCard(builder, 5);
        builder.CloseElement();

        RenderCasinoTable(builder, 6);

        builder.CloseElement();
    }

    private void RenderWeekCard(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        OpenCardBody(builder);

        // Passes the select id, the current selection and a setter that writes the choice back to
        // the base-class property.
        RenderStatisticSelect(builder, 8, "casinoStatisticsSelectWeek", CasinoStatisticSelectWeek, value => CasinoStatisticSelectWeek = value);

        // The total is omitted while the 10-week data is still loading.
        if (!IsLoading10Weeks)
            RenderTotal(builder, 9, chosenStatisticWeek, CasinoStatisticsDataWeek, "In Last 10 Weeks");

        // Empty right-aligned paragraph in the position where the month card shows its trend.
        builder.AddMarkupContent(10, "<p class=\"ml-auto d-flex flex-column text-right\"><div class=\"col-md-1\"></div></p>");
        // Closes the d-flex div, the last of the four elements OpenCardBody left open.
        builder.CloseElement();

        RenderChart(builder, 11, IsLoading10Weeks, "chart-casino-summary-week");

        // These three closes end the card-body, card and column divs, in that order.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    private void RenderMonthCard(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        OpenCardBody(builder);

        RenderStatisticSelect(builder, 8, "casinoStatisticsSelectMonth", CasinoStatisticSelectMonth, value => CasinoStatisticSelectMonth = value);

        if (!IsLoadingMonths)
            RenderTotal(builder, 9, chosenStatisticMonth, CasinoStatisticsDataMonth.Skip(18), "In Last 6 Months");

        RenderMonthTrend(builder, 10);
        builder.CloseElement();

        RenderChart(builder, 11, IsLoadingMonths, "chart-casino-summary-month");

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Leaves four elements open (column, card, card-body, d-flex), and the caller must close all
    /// four. It uses sequences 0–7, so it must be called inside the caller's region.
    /// </summary>
    private static void OpenCardBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "col-xl-6 col-lg-12 col-md-12 col-sm-12");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "card");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "card-body");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "d-flex");
    }

    private void RenderStatisticSelect(RenderTreeBuilder builder, int sequence, string id, CasinoStatisticsType selected, Action<CasinoStatisticsType> setter)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex flex-column float-left");

        builder.OpenElement(2, "select");
        builder.AddAttribute(3, "class", "form-control");
        builder.AddAttribute(4, "id", id);
        // Two-way binding: the value attribute shows the current selection, and the onchange
        // binder parses the new value and passes it to setter. The existing value is the fallback,
        // and SetUpdatesAttributeName tells the renderer that the browser can change the value
        // attribute.
        builder.AddAttribute(5, "value", BindConverter.FormatValue(selected));
        builder.AddAttribute(6, "onchange", EventCallback.Factory.CreateBinder(this, setter, selected));
        builder.SetUpdatesAttributeName("value");

        // Loop iterations reuse sequences 7–9, which Blazor allows for elements emitted from a
        // loop.
        foreach (var option in StatisticOptions)
        {
            builder.OpenElement(7, "option");
            builder.AddAttribute(8, "value", option.Type);
            builder.AddContent(9, option.Label);
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Sums the given series, so an empty series shows 0.
    /// </summary>
    private void RenderTotal(RenderTreeBuilder builder, int sequence, CasinoStatisticsType chosen, IEnumerable<decimal> data, string caption)
    {
        var total = data.Sum();

        builder.OpenRegion(sequence);
        builder.OpenElement(0, "p");
        builder.AddAttribute(1, "class", "ml-auto d-flex flex-column text-center");

        builder.OpenElement(2, "span");
        builder.AddAttribute(3, "class", "text-bold text-lg");
        // Bet, like Netto, is formatted as currency. All other metrics show as whole numbers.
        builder.AddContent(4, chosen == CasinoStatisticsType.Netto || chosen == CasinoStatisticsType.Bet
            ? total.ToString(CurrencyCalculator.GetCurrencyString(API.ChosenCurrency))
            : total.ToString("N0"));
        builder.CloseElement();

        builder.OpenElement(5, "span");
        builder.AddContent(6, caption);
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseRegion();
    }

    private void RenderMonthTrend(RenderTreeBuilder builder, int sequence)
    {
        // Only a negative ratio counts as falling. A ratio of exactly 0 shows the green up arrow.
        var falling = MonthStatisticsRatio < 0;

        builder.OpenRegion(sequence);
        builder.OpenElement(0, "p");
        builder.AddAttribute(1, "class", "ml-auto d-flex flex-column text-right");

        builder.OpenElement(2, "span");
        builder.AddAttribute(3, "class", falling ? "text-danger" : "text-success");
        builder.OpenElement(4, "i");
        builder.AddAttribute(5, "class", falling ? "fas fa-arrow-down" : "fas fa-arrow-up");
        builder.CloseElement();
        builder.AddContent(6, " ");
        // For Netto the ratio is formatted as money, and for any other statistic as a one-decimal
        // percentage, so 0.125 shows as 12.5 percent.
        builder.AddContent(7, chosenStatisticMonth == CasinoStatisticsType.Netto
            ? MonthStatisticsRatio.ToString(CurrencyCalculator.GetCurrencyString(API.ChosenCurrency))
            : MonthStatisticsRatio.ToString("P1"));
        builder.CloseElement();

        builder.OpenElement(8, "span");
        builder.AddAttribute(9, "class", "text-muted");
        builder.AddContent(10, "Between ");
        // Labels the two months before ThisMonth; if ThisMonth is March, this reads "Between
        // January - February".
        builder.AddContent(11, ThisMonth.AddMonths(-2).ToString("MMMM", English));
        builder.AddContent(12, " - ");
        builder.AddContent(13, ThisMonth.AddMonths(-1).ToString("MMMM", English));
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Shows a spinner while loading, otherwise an empty div with the chart id. The two branches
    /// use different sequence numbers so the renderer treats them as different content.
    /// </summary>
    private static void RenderChart(RenderTreeBuilder builder, int sequence, bool isLoading, string chartId)
    {
        builder.OpenRegion(sequence);
        if (isLoading)
        {
            builder.AddMarkupContent(0, "<div class=\"ml-auto d-flex flex-column  text-center\"><div class=\"spinner-border\"></div></div>");
        }
        else
        {
            builder.AddMarkupContent(1, "<div class=\"fc-view-container\"><div class=\"card-body\"><div class=\"position-relative mb-4\" id=\""
                + chartId + "\" data-height=\"200\"></div></div></div>");
        }
        builder.CloseRegion();
    }

    private void RenderCasinoTable(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "col-12");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "card");

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "card-header");
        builder.OpenElement(8, "h3");
        builder.AddAttribute(9, "class", "card-title");
        builder.AddContent(10, SelectedCasino);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "fc-view-container");
        // Hands the generic table component the headers, the rows, the parallel sort keys and a
        // per-row template.
        builder.OpenComponent<RichTableCasinos<BendStats_Casino_Statistics>>(13);
        builder.AddAttribute(14, "Headers", TableHeaders);
        builder.AddAttribute(15, "Items", BendStats_CasinoTotal);
        builder.AddAttribute(16, "Title", "Game Summaries");
        builder.AddAttribute(17, "Id", "summaryGames");
        builder.AddAttribute(18, "SortBy", TableSortKeys);
        // The cast turns the method group into the RenderFragment<T> delegate type that
        // RowTemplate expects.
        builder.AddAttribute(19, "RowTemplate", (RenderFragment<BendStats_Casino_Statistics>)RenderRow);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Builds one table row whose cell order must match TableHeaders and TableSortKeys.
    /// </summary>
    private RenderFragment RenderRow(BendStats_Casino_Statistics row) => builder =>
    {
        builder.OpenElement(0, "tr");
        // The interval start is moved to the first day of its month and shown as the English month
        // name with a four-digit year.
        AddCell(builder, 1, GetFirstDayOfMonth(row.IntervalStartDate).ToString("MMMM yyyy", English));
        AddCurrencyCell(builder, 2, row.Netto);
        AddCell(builder, 3, row.Spins.ToString("N0"));
        AddCurrencyCell(builder, 4, row.Bet);
        AddCurrencyCell(builder, 5, row.Win);
        AddCurrencyCell(builder, 6, row.Jackpot);
        AddCell(builder, 7, row.RTP.ToString("P1"));
        AddCell(builder, 8, row.WRTP.ToString("P1"));
        AddCell(builder, 9, row.Sessions.ToString("N0"));
        AddCurrencyCell(builder, 10, row.AvgBet);
        // Spins per session, with the same divisor-of-at-least-1 rule as the matching sort key.
        AddCell(builder, 11, (row.Spins / Math.Max(1, row.Sessions)).ToString("N0"));
        builder.CloseElement();
    };

    /// <summary>
    /// Each cell gets its own region, so its inner sequences 0–1 do not clash with the row's
    /// sequence numbers.
    /// </summary>
    private static void AddCell(RenderTreeBuilder builder, int sequence, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "td");
        builder.AddContent(1, text);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// The tooltip shows the raw amount with the server currency code. The cell text is the amount
    /// converted to the chosen currency and formatted with that currency's format string.
    /// </summary>
    private void AddCurrencyCell(RenderTreeBuilder builder, int sequence, decimal amount)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "td");
        builder.AddAttribute(1, "data-toggle", "tooltip");
        builder.AddAttribute(2, "data-placement", "top");
        builder.AddAttribute(3, "title", amount.ToString() + " " + API.ServerCurrency.Code);
        builder.AddContent(4, CurrencyCalculator.RecalculateCurrencyCZK(amount, API.ServerCurrency, API.ChosenCurrency)
            .ToString(CurrencyCalculator.GetCurrencyString(API.ChosenCurrency)));
        builder.CloseElement();
        builder.CloseRegion();
    }
}
