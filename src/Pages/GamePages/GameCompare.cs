/*
 * Builds the game comparison page by writing the Blazor render tree directly, without markup. It
 * renders a modal of checkboxes for picking games, a card with a hidden date-interval input, a
 * sortable summary table and a graph card with statistic and interval dropdowns. The page state
 * comes from the GameComparePage base class: the game lists and their tick dictionaries,
 * SelectedInterval, the two dropdown values, ChosenGames and the summary items. This class reads
 * that state and writes user input back through binders. Each Build and Add helper wraps its
 * output in OpenRegion, so it can number its frames from 0 no matter which sequence number the
 * caller passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using BRIVATIA.Bend.Shared;
using BRIVATIA.Bend.Shared.Models;
using BRIVATIA.Bend.Database.Model;
using Belvarel.Blazor.Components;

namespace BRIVATIA.Bend.Admin.Pages.GamePages;

[Route("/gameCompare")]
public class GameCompare : GameComparePage
{
    /// <summary>
    /// Supplies ServerCurrency and ChosenCurrency. AddCurrencyCell reads both on every render to
    /// convert and label money values.
    /// </summary>
    [Inject] private API API { get; set; }
    [Inject] private NavigationManager NavigationManager { get; set; }

    /// <summary>
    /// The position of each header must match the same index in the sortKeys array of
    /// BuildSummaryRow's caller and the cell order in BuildSummaryRow. All three have 11 entries,
    /// so adding a column means editing all three together.
    /// </summary>
    private static readonly string[] SummaryHeaders =
    {
        "Game", "Netto", "Spins", "Bet", "Win", "Jackpot", "wRTP", "RTP", "Sessions", "AvgBet", "SpS"
    };

    /// <summary>
    /// The children are numbered 2 and 4 because each helper opens its own region. Their inner
    /// frames therefore never clash with the section's own sequence numbers.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "content");
        BuildSelectGamesModal(builder, 2);
        builder.AddMarkupContent(3, "\n");
        BuildCompareCard(builder, 4);
        builder.CloseElement();
    }

    private void BuildSelectGamesModal(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "modal fade");
        builder.AddAttribute(2, "id", "modal-select-games");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "modal-dialog");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "modal-content");
        builder.AddMarkupContent(7, "<div class=\"modal-header\"><h4 class=\"modal-title\">Choose Games To Compare</h4>\n"
            + "<button type=\"button\" class=\"close\" data-dismiss=\"modal\" aria-label=\"Close\"><span aria-hidden=\"true\">&times;</span></button></div>\n");

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "modal-body");
        builder.OpenElement(10, "form");
        builder.AddAttribute(11, "role", "form");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "card-body");
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "row");
        // Two col-6 columns side by side: single games on the left and multigames on the right.
        // Each column ticks into its own dictionary.
        BuildGameCheckboxes(builder, 16, GamesList, GamesValues);
        builder.AddMarkupContent(17, "\n");
        BuildGameCheckboxes(builder, 18, MultigamesList, MultigamesValues);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(19, "\n");
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "modal-footer justify-content-between");
        builder.OpenElement(22, "button");
        builder.AddAttribute(23, "type", "button");
        builder.AddAttribute(24, "class", "btn btn-default");
        builder.AddAttribute(25, "data-dismiss", "modal");
        // The checkboxes write into GamesValues and MultigamesValues as soon as they change. When
        // Ok calls SetChosenGames, it sees the latest ticks, while Bootstrap's data-dismiss closes
        // the modal.
        builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetChosenGames()));
        builder.AddContent(27, "Ok");
        builder.CloseElement();
        builder.AddMarkupContent(28, "\n");
        builder.OpenElement(29, "button");
        builder.AddAttribute(30, "class", "btn btn-default float-right");
        builder.AddAttribute(31, "type", "button");
        // This button has no data-dismiss, so the modal stays open after it clears the selection.
        builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeselectAll()));
        builder.AddContent(33, "Deselect All");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseRegion();
    }

    /// <summary>
    /// Precondition: values must hold a key for every game in games. The indexer at both the
    /// checked and onchange attributes throws KeyNotFoundException for a missing game.
    /// </summary>
    private void BuildGameCheckboxes(RenderTreeBuilder builder, int sequence, IEnumerable<Game> games, IDictionary<Game, bool> values)
    {
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "col-6");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "form-group");
        // Every iteration reuses sequence numbers 4 to 14 with no key. The diff therefore matches
        // rows by position, and reordering games reuses the existing checkbox elements.
        foreach (var game in games)
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "form-check");
            builder.OpenElement(6, "input");
            builder.AddAttribute(7, "class", "form-check-input");
            builder.AddAttribute(8, "type", "checkbox");
            builder.AddAttribute(9, "checked", BindConverter.FormatValue(values[game]));
            // The binder converts the checkbox change to a bool and stores it under this
            // iteration's game. The foreach variable is captured fresh on each pass, so each
            // checkbox updates its own entry.
            builder.AddAttribute(10, "onchange", EventCallback.Factory.CreateBinder(this, value => { values[game] = value; }, values[game]));
            // Tells the renderer that the onchange handler owns the checked attribute. The
            // browser's own toggle is then not reverted by the next diff.
            builder.SetUpdatesAttributeName("checked");
            builder.CloseElement();
            builder.AddMarkupContent(11, "\n");
            builder.OpenElement(12, "label");
            builder.AddAttribute(13, "class", "form-check-label");
            builder.AddContent(14, game.Name.FromCamelCase());
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseRegion();
    }

    private void BuildCompareCard(RenderTreeBuilder builder, int sequence)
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
        builder.AddMarkupContent(8, "<div class=\"card-title\">Compare Games</div>\n<div class=\"d-flex flex-column float-right\"></div>\n");
        // The hidden input is the hook for the date-range picker; its script is expected to set
        // the value and raise change, which updates SelectedInterval.
        builder.OpenElement(9, "input");
        builder.AddAttribute(10, "type", "hidden");
        builder.AddAttribute(11, "id", "selectedInterval");
        // BindConverter formats SelectedInterval into the string the hidden input carries. The
        // binder below parses the posted string back.
        builder.AddAttribute(12, "value", BindConverter.FormatValue(SelectedInterval));
        // SelectedInterval only changes through this binder, so an element without this id never
        // updates the interval.
        builder.AddAttribute(13, "onchange", EventCallback.Factory.CreateBinder(this, value => { SelectedInterval = value; }, SelectedInterval));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.AddMarkupContent(14, "\n");
        builder.AddMarkupContent(15, "<button type=\"button\" class=\"btn btn-default float-right\" id=\"daterange-btn-games\"><i class=\"far fa-calendar-alt\"></i>&nbsp;\n"
            + "<span></span>\n<i class=\"fas fa-caret-down\"></i></button>");
        builder.CloseElement();

        builder.AddMarkupContent(16, "\n");
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "card-body");
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "row");
        BuildSummaryCard(builder, 21);
        builder.AddMarkupContent(22, "\n");
        BuildGraphCard(builder, 23);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseRegion();
    }

    private void BuildSummaryCard(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "col-12");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "card");
        builder.AddMarkupContent(4, "<div class=\"card-header\"><div class=\"card-title\">Summary</div></div>\n");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "fc-view-container");

        // A template that takes one summary and returns a fragment rendering that summary's row
        // through BuildSummaryRow. It is passed to the table as RowTemplate.
        RenderFragment<BendStats_GameDetail_Summary> rowTemplate = summary => rowBuilder => BuildSummaryRow(rowBuilder, summary);
        // Sort selectors in header order. The last one recomputes the SpS column, guarding against
        // zero sessions: Spins 1200 with Sessions 4 gives 1200 / 4 = 300, and Sessions 0 divides
        // by 1, so the result equals Spins.
        var sortKeys = new Func<BendStats_GameDetail_Summary, object>[]
        {
            u => u.GameName,
            u => u.Netto,
            u => u.Spins,
            u => u.Bet,
            u => u.Win,
            u => u.Jackpot,
            u => u.wRTP,
            u => u.RTP,
            u => u.Sessions,
            u => u.AvgBet,
            u => u.Spins / Math.Max(1, u.Sessions)
        };

        builder.OpenComponent<RichTableGames<BendStats_GameDetail_Summary>>(7);
        builder.AddAttribute(8, "Headers", SummaryHeaders);
        // The summary rows come from the base class's BendStats_GameCompareSummary. This method
        // does no filtering by the selected games or the interval.
        builder.AddAttribute(9, "Items", BendStats_GameCompareSummary);
        builder.AddAttribute(10, "Title", "Game Summaries");
        builder.AddAttribute(11, "Id", "summaryGames");
        builder.AddAttribute(12, "SortBy", sortKeys);
        builder.AddAttribute(13, "RowTemplate", rowTemplate);
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseRegion();
    }

    private void BuildSummaryRow(RenderTreeBuilder builder, BendStats_GameDetail_Summary summary)
    {
        builder.OpenElement(0, "tr");
        // Clicking anywhere in the row calls NavigateToDetail with the raw GameName, not the
        // display form produced by FromCamelCase.
        builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateToDetail(summary.GameName)));
        builder.OpenElement(2, "td");
        builder.AddContent(3, summary.GameName.FromCamelCase());
        builder.CloseElement();
        AddCurrencyCell(builder, 4, summary.Netto);
        AddTextCell(builder, 5, summary.Spins.ToString("N0"));
        AddCurrencyCell(builder, 6, summary.Bet);
        AddCurrencyCell(builder, 7, summary.Win);
        AddCurrencyCell(builder, 8, summary.Jackpot);
        builder.OpenElement(9, "td");
        // Only the wRTP cell is coloured. The RTP cell next to it is plain text.
        builder.AddAttribute(10, "class", GetRtpClass(summary.wRTP));
        builder.AddContent(11, summary.wRTP.ToString("P1"));
        builder.CloseElement();
        AddTextCell(builder, 12, summary.RTP.ToString("P1"));
        AddTextCell(builder, 13, summary.Sessions.ToString("N0"));
        AddCurrencyCell(builder, 14, summary.AvgBet);
        // Must use the same formula as the last sort key, or the column would sort by different
        // values from those it shows.
        AddTextCell(builder, 15, (summary.Spins / Math.Max(1, summary.Sessions)).ToString("N0"));
        builder.CloseElement();
    }

    /// <summary>
    /// All bounds are exclusive. 0.95 gives table-success. 0.92 misses (0.93, 0.97) but falls in
    /// (0.90, 1.0), so it gives table-warning, as do exactly 0.93 and 0.97. Exactly 0.90, 1.0 or
    /// 1.05 give table-danger.
    /// </summary>
    private static string GetRtpClass(decimal rtp)
    {
        if (rtp < 0.97m && rtp > 0.93m)
            return "table-success";
        if (rtp < 1.0m && rtp > 0.90m)
            return "table-warning";
        return "table-danger";
    }

    /// <summary>
    /// Emits a newline and a td holding the pre-formatted text. The region keeps these fixed
    /// sequence numbers apart from the caller's.
    /// </summary>
    private static void AddTextCell(RenderTreeBuilder builder, int sequence, string text)
    {
        builder.OpenRegion(sequence);
        builder.AddMarkupContent(0, "\n");
        builder.OpenElement(1, "td");
        builder.AddContent(2, text);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// The tooltip shows the stored amount with the server currency code. The cell shows the amount
    /// converted by RecalculateCurrencyCZK from ServerCurrency to ChosenCurrency and formatted with
    /// that currency's format string.
    /// </summary>
    private void AddCurrencyCell(RenderTreeBuilder builder, int sequence, decimal amount)
    {
        builder.OpenRegion(sequence);
        builder.AddMarkupContent(0, "\n");
        builder.OpenElement(1, "td");
        builder.AddAttribute(2, "data-toggle", "tooltip");
        builder.AddAttribute(3, "data-placement", "top");
        // amount.ToString() uses the current culture's number format, so the tooltip's decimal
        // separator follows the browser or server culture.
        builder.AddAttribute(4, "title", amount.ToString() + " " + API.ServerCurrency.Code);
        builder.AddContent(5, CurrencyCalculator.RecalculateCurrencyCZK(amount, API.ServerCurrency, API.ChosenCurrency)
            .ToString(CurrencyCalculator.GetCurrencyString(API.ChosenCurrency)));
        builder.CloseElement();
        builder.CloseRegion();
    }

    private void BuildGraphCard(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "col-12");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "card");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "card-header");
        builder.AddMarkupContent(6, "<div class=\"card-title\">Graph</div>\n");
        // Opens the modal built by BuildSelectGamesModal through Bootstrap's data-target. It
        // depends on the id modal-select-games staying identical in both places.
        builder.AddMarkupContent(7, "<button type=\"button\" class=\"btn btn-info float-right\" data-toggle=\"modal\" data-target=\"#modal-select-games\" style=\"margin-left:0.5em\">\n"
            + "Select Games\n</button>\n");

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "d-flex flex-column float-right");
        builder.OpenElement(10, "select");
        builder.AddAttribute(11, "class", "form-control");
        builder.AddAttribute(12, "id", "playerStatisticsTimeIntervalSelect");
        builder.AddAttribute(13, "value", BindConverter.FormatValue(GameStatisticsTimeIntervalSelect));
        // Binds the interval dropdown to GameStatisticsTimeIntervalSelect. Each option's value is
        // a GameTimeInterval member, so it must convert back through the binder to the property's
        // type.
        builder.AddAttribute(14, "onchange", EventCallback.Factory.CreateBinder(this, value => { GameStatisticsTimeIntervalSelect = value; }, GameStatisticsTimeIntervalSelect));
        // Lets the binder own the select's value. A user's pick is then not reset to the old value
        // on the next render.
        builder.SetUpdatesAttributeName("value");
        AddOption(builder, 15, GameTimeInterval.Date, "Per Day");
        AddOption(builder, 16, GameTimeInterval.Week, "Per Week");
        AddOption(builder, 17, GameTimeInterval.Month, "Per Month");
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(18, "\n");
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "d-flex flex-column float-right");
        builder.OpenElement(21, "select");
        builder.AddAttribute(22, "class", "form-control");
        builder.AddAttribute(23, "id", "playerStatisticsSelect");
        builder.AddAttribute(24, "value", BindConverter.FormatValue(GameStatisticsSelect));
        // Same binding pattern for the statistic type. The element id keeps its playerStatistics
        // name even though it drives GameStatisticsSelect.
        builder.AddAttribute(25, "onchange", EventCallback.Factory.CreateBinder(this, value => { GameStatisticsSelect = value; }, GameStatisticsSelect));
        builder.SetUpdatesAttributeName("value");
        AddOption(builder, 26, GameStatisticsType.Netto, "Netto");
        AddOption(builder, 27, GameStatisticsType.Bet, "Bet");
        AddOption(builder, 28, GameStatisticsType.Sessions, "Sessions");
        AddOption(builder, 29, GameStatisticsType.Players, "Players");
        AddOption(builder, 30, GameStatisticsType.Spins, "Spins");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(31, "\n");
        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "fc-view-container");
        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "class", "card-body");
        builder.OpenElement(36, "div");
        builder.AddAttribute(37, "class", "row");
        builder.OpenElement(38, "h3");
        // The heading shows chosenStatistic rather than the live GameStatisticsSelect value. It is
        // left blank while ChosenGames is empty.
        builder.AddContent(39, ChosenGames.Any() ? chosenStatistic.ToString() : "");
        builder.CloseElement();
        builder.CloseElement();
        // The chart container is rendered empty with a data-height of 550. Nothing in this class
        // draws into it.
        builder.AddMarkupContent(40, "\n<div class=\"position-relative mb-4\" id=\"chart-games-compare\" data-height=\"550\"></div>");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        builder.CloseRegion();
    }

    /// <summary>
    /// Each option gets its own region, so a list of options built in a row can all use sequence
    /// numbers 0 to 3.
    /// </summary>
    private static void AddOption(RenderTreeBuilder builder, int sequence, object value, string text)
    {
        builder.OpenRegion(sequence);
        builder.AddMarkupContent(0, "\n");
        builder.OpenElement(1, "option");
        builder.AddAttribute(2, "value", value);
        builder.AddContent(3, text);
        builder.CloseElement();
        builder.CloseRegion();
    }
}
