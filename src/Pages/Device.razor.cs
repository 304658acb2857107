/*
 * Renders the devices statistics page at /devices by building the Blazor render tree by hand
 * rather than from markup. BuildRenderTree lays out the page and hands each repeated block to a
 * helper: a games-selection modal, a filter header, paired pie-chart cards per setting, and two
 * sortable device tables. Every helper wraps its output in a region, so its own sequence numbers
 * start at zero without clashing with the caller's. Filter inputs, checkboxes and sort selects
 * write back into page state through binders, while the Submit and Ok buttons call RefreshData and
 * SetChosenGames. Money figures pass through CurrencyCalculator, from the API's server currency to
 * the chosen one, before display.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using Belvarel.Blazor.Components;
using Belvarel.Blazor.Components.Grids;
using BRIVATIA.Bend.Admin.Shared;

namespace BRIVATIA.Bend.Admin.Pages
{
    /// <summary>
    /// Routable at /devices; members such as GamesList, CasinosList, SelectedInterval and the
    /// choice sequences are not declared in this class, so they are inherited from DevicesPage.
    /// </summary>
    [Route("/devices")]
    public class Device : DevicesPage
    {
        /// <summary>
        /// Api
        /// </summary>
        [Inject]
        private API API { get; set; }

        /// <summary>
        /// Currency calculator
        /// </summary>
        [Inject]
        private CurrencyCalculator CurrencyCalculator { get; set; }

        /// <summary>
        /// Navigation Manager
        /// </summary>
        [Inject]
        private NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Column captions for both device tables. Their order must match the SortBy selectors in
        /// AddDeviceTable and the cells in RenderDeviceRow, so index 0, "Device", both sorts by and
        /// shows Key.
        /// </summary>
        private static readonly string[] DeviceTableHeaders = { "Device", "Spins", "Sessions", "Bet", "Win", "Netto" };

        /// <summary>
        /// Sort choices offered in each device table's select, in display order; each enum member
        /// is both the option value and, by name, its visible text.
        /// </summary>
        private static readonly AgentSortType[] SortOptions = { AgentSortType.Netto, AgentSortType.Sessions, AgentSortType.Bet, AgentSortType.Spins };

        /// <summary>
        /// Opens nested containers, fills them with the modal, filters, setting cards and device
        /// tables, then closes them all at the end; any new wrapper needs a matching CloseElement
        /// or the tree becomes unbalanced.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "content");
            // The modal is emitted inside the section but before the cards; the Select Games
            // button in the filter header opens it by its id through its data-toggle attribute.
            AddGamesModal(builder, 2);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card card-default");
            // Static header markup; the collapse button is driven by the card widget script
            // through data-card-widget, not by a Blazor handler.
            builder.AddMarkupContent(5, "<div class=\"card-header\"><div class=\"card-title\">Devices</div>\n"
                + "<div class=\"card-tools\"><button id=\"widget-session-list\" type=\"button\" class=\"btn btn-tool\" data-card-widget=\"collapse\"><i class=\"fas fa-minus\"></i></button></div></div>");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "card-body");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "row");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "col-12");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "card");
            AddFilterHeader(builder, 14);

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "card-body");

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "row");
            // Each AddChoiceCard call takes one sequence number because its region restarts
            // numbering inside; only Style passes true, so only its bet table gets the extra
            // wrapper.
            AddChoiceCard(builder, 19, "Style", "Style", "style", "Style", StyleLabels, ChoiceStyle, StyleLabels, ChoiceBetStyle, true);
            AddChoiceCard(builder, 20, "Autostart", "Autostart", "autostart", "Autostart", OnOffLabels, ChoiceAutostart, OnOffLabels, ChoiceBetAutostart);
            builder.CloseElement();

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "row");
            AddChoiceCard(builder, 23, "Mode", "Mode", "mode", "Mode", ModeLabels, ChoiceMode, ModeLabels, ChoiceBetMode);
            AddChoiceCard(builder, 24, "Quality", "Quality", "quality", "Quality", QualityLabels, ChoiceQuality, QualityLabels, ChoiceBetQuality);
            builder.CloseElement();

            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "row");
            AddChoiceCard(builder, 27, "Accelerate", "Accelerate", "accelerate", "Accelerate", OnOffLabels, ChoiceAccelerate, OnOffLabels, ChoiceBetAccelerate);
            AddChoiceCard(builder, 28, "Skip", "Skip", "skip", "Skip", OnOffLabels, ChoiceSkip, OnOffLabels, ChoiceBetSkip);
            builder.CloseElement();

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "row");
            AddChoiceCard(builder, 31, "Sound", "Sound", "sound", "Sound", OnOffLabels, ChoiceSound, OnOffLabels, ChoiceBetSound);
            builder.CloseElement();

            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "row");
            builder.OpenComponent<UserAgentCacheStatus>(34);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "row");
            // Browser and OS pass separate label lists for the bet chart, unlike the setting cards
            // above, which reuse one label list for both charts; so here the two charts can list
            // different categories.
            AddChoiceCard(builder, 37, "Browser", "Browser", "browser", "Browsers", BrowserSummaryLabels, BrowserSummary, BrowserSummaryBetLabels, BrowserSummaryBet);
            AddChoiceCard(builder, 38, "OS", "OS", "os", "OS", OSSummaryLabels, OSSummary, OSSummaryBetLabels, OSSummaryBet);
            builder.CloseElement();

            // Both tables share one layout; the lambda is how the helper writes a new sort choice
            // back into the page's own field, since the helper receives only the current value.
            AddDeviceTable(builder, 39, "Mobile Devices", "agentSelect", "mobile_devices", AgentTypeSelect, value => AgentTypeSelect = value, AgentsMobileSummary);
            AddDeviceTable(builder, 40, "Desktop Devices", "agentSelectDesktop", "desktop_devices", AgentTypeSelectDesktop, value => AgentTypeSelectDesktop = value, AgentsDesktopSummary);

            // These seven closes match, in reverse, the section, outer card, card-body, row,
            // col-12, inner card and inner card-body opened above.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Builds the modal that lists each entry of GamesList as a checkbox bound to GamesValues.
        /// Ticking a box only updates GamesValues; the Ok button then calls SetChosenGames to act
        /// on the current selection.
        /// </summary>
        private void AddGamesModal(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "modal fade");
            builder.AddAttribute(2, "id", "modal-select-games-device");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "modal-dialog");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "modal-content");
            builder.AddMarkupContent(7, "<div class=\"modal-header\"><h4 class=\"modal-title\">Choose Games To Compare</h4>\n"
                + "<button type=\"button\" class=\"close\" data-dismiss=\"modal\" aria-label=\"Close\"><span aria-hidden=\"true\">&times;</span></button></div>");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "modal-body");
            builder.OpenElement(10, "form");
            builder.AddAttribute(11, "role", "form");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "card-body");
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "form-group");
            // Each pass reuses sequence numbers 16 to 25, as loops normally do. The foreach
            // variable is captured fresh on each pass, so each binder writes to its own game's
            // entry.
            foreach (var game in GamesList)
            {
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "form-check");
                builder.OpenElement(18, "input");
                builder.AddAttribute(19, "class", "form-check-input");
                builder.AddAttribute(20, "type", "checkbox");
                // FormatValue passes the bool through, so false leaves the checked attribute off
                // and the box renders unticked.
                builder.AddAttribute(21, "checked", BindConverter.FormatValue(GamesValues[game]));
                builder.AddAttribute(22, "onchange", EventCallback.Factory.CreateBinder(this, (bool value) => GamesValues[game] = value, GamesValues[game]));
                // Tells the renderer that the onchange handler updates "checked", so a click that
                // changes the DOM is reconciled with GamesValues on the next render.
                builder.SetUpdatesAttributeName("checked");
                builder.CloseElement();
                builder.OpenElement(23, "label");
                builder.AddAttribute(24, "class", "form-check-label");
                builder.AddContent(25, Belvarel.Blazor.Components.Extensions.FromCamelCase(game.Name));
                builder.CloseElement();
                builder.CloseElement();
            }
            // Closes form-group, card-body, form and modal-body, so the footer below sits in
            // modal-content beside the body.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "modal-footer justify-content-between");
            builder.OpenElement(28, "button");
            builder.AddAttribute(29, "type", "button");
            builder.AddAttribute(30, "class", "btn btn-default");
            builder.AddAttribute(31, "data-dismiss", "modal");
            // data-dismiss closes the modal through the modal script, while this click handler
            // separately calls SetChosenGames.
            builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetChosenGames()));
            builder.AddContent(33, "Ok");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Builds the filter card header. The date range, session and player text inputs, casino
        /// select and Submit sit inside a col-10 row, with the Select Games button as a col-2
        /// sibling. Changing an input only updates its field; RefreshData is called from the Submit
        /// button.
        /// </summary>
        private void AddFilterHeader(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card-header");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "col-10");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "row");
            builder.AddMarkupContent(8, "<div class=\"d-flex flex-column float-left\"><label>Time Finish</label>\n"
                + "<button type=\"button\" class=\"btn btn-default float-right\" id=\"daterange-btn-sessions\"><i class=\"far fa-calendar-alt\"></i>&nbsp;\n"
                + "<span></span>\n<i class=\"fas fa-caret-down\"></i></button></div>");
            // Hidden input that carries the picked time interval; the date range button fills it
            // from outside Blazor, and onchange copies it into SelectedInterval.
            builder.OpenElement(9, "input");
            // Script that sets this value must also raise a change event on the input, because
            // assigning a value from script fires none and the binder would not see the new
            // interval.
            builder.AddAttribute(10, "type", "hidden");
            builder.AddAttribute(11, "id", "selectedInterval");
            builder.AddAttribute(12, "value", BindConverter.FormatValue(SelectedInterval));
            builder.AddAttribute(13, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => SelectedInterval = value, SelectedInterval));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();

            AddTextFilter(builder, 14, "Session ID", "sessionID", SessionSelect, value => SessionSelect = value);
            AddTextFilter(builder, 15, "Player ID", "playerID", PlayerSelectString, value => PlayerSelectString = value);

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "d-flex flex-column float-left");
            builder.AddMarkupContent(18, "<label style=\"margin-left:0.5em;\">Casino</label>");
            builder.OpenElement(19, "select");
            builder.AddAttribute(20, "class", "form-control");
            builder.AddAttribute(21, "style", "margin-left:0.5em;");
            builder.AddAttribute(22, "id", "sessionCasinoSelect");
            builder.AddAttribute(23, "value", BindConverter.FormatValue(CasinoNameSelect));
            // The int binder parses the selected option's value: "0" is the All entry, and every
            // other option carries a casino's idCasino.
            builder.AddAttribute(24, "onchange", EventCallback.Factory.CreateBinder(this, (int value) => CasinoNameSelect = value, CasinoNameSelect));
            builder.SetUpdatesAttributeName("value");
            builder.OpenElement(25, "option");
            builder.AddAttribute(26, "value", "0");
            builder.AddContent(27, "All");
            builder.CloseElement();
            foreach (var casino in CasinosList)
            {
                builder.OpenElement(28, "option");
                // The option value is idCasino, the number the binder above stores in
                // CasinoNameSelect; the visible text is the casino name split from camel case.
                builder.AddAttribute(29, "value", casino.idCasino);
                builder.AddContent(30, Belvarel.Blazor.Components.Extensions.FromCamelCase(casino.casinoName));
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            // This col-2 holding Submit sits inside the inner row of col-10, next to the filters,
            // not beside col-10.
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "col-2");
            builder.OpenElement(33, "button");
            builder.AddAttribute(34, "type", "button");
            builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RefreshData()));
            builder.AddAttribute(36, "class", "btn btn-primary float-left");
            builder.AddAttribute(37, "style", "margin-left:1em; margin-top:2em");
            builder.AddContent(38, "Submit");
            builder.CloseElement();
            builder.CloseElement();
            // Closes the inner row and col-10; the Select Games markup that follows is therefore a
            // sibling of col-10 inside the outer row.
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(39, "<div class=\"col-2\"><button type=\"button\" data-target=\"#modal-select-games-device\" data-toggle=\"modal\" class=\"btn btn-info float-right\" style=\"margin-left:0.5em; margin-top:2em\">\n"
                + "Select Games\n</button></div>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Emits a labelled text input whose value is the caller's current string and whose
        /// onchange passes the new text to setValue; the caller's lambda does the actual field
        /// assignment. label goes into raw markup and also serves as the placeholder.
        /// </summary>
        private void AddTextFilter(RenderTreeBuilder builder, int sequence, string label, string id, string value, Action<string> setValue)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");
            builder.AddMarkupContent(2, $"<label style=\"margin-left:0.5em;\">{label}</label>");
            builder.OpenElement(3, "input");
            builder.AddAttribute(4, "class", "form float-left");
            builder.AddAttribute(5, "style", "width: 95%;margin-left:0.5em;");
            builder.AddAttribute(6, "id", id);
            builder.AddAttribute(7, "placeholder", label);
            builder.AddAttribute(8, "value", BindConverter.FormatValue(value));
            builder.AddAttribute(9, "onchange", EventCallback.Factory.CreateBinder(this, setValue, value));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders one half-width card with two pie columns: spins exactly as given, and bets
        /// converted to the chosen currency item by item. Ids derive from the names: for chartName
        /// "Style" and tableName "style", the chart divs are pieChartStyle and pieChartBetStyle,
        /// and the tables are table_style_choice and table_style_bet_choice.
        /// </summary>
        private void AddChoiceCard(RenderTreeBuilder builder, int sequence, string title, string chartName, string tableName, string label,
            IEnumerable<string> spinLabels, IEnumerable<int> spins, IEnumerable<string> betLabels, IEnumerable<int> bets, bool wrapBetTable = false)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-12 col-md-6");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card");
            builder.AddMarkupContent(4, $"<div class=\"card-header\"><div class=\"card-title\">{title}</div></div>");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "card-body");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "row");
            AddPieColumn(builder, 9, $"pieChart{chartName}", "Spins", spinLabels, spins.ToList(),
                $"table_{tableName}_choice", label, "Spins", false);
            // Conversion runs on every render and truncates each converted bet to int, so a bet of
            // 12.9 after conversion shows as 12.
            AddPieColumn(builder, 10, $"pieChartBet{chartName}", "Bet", betLabels, bets.Select(ToChosenCurrency).ToList(),
                $"table_{tableName}_bet_choice", label, "Bet", wrapBetTable);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Static, so the RowColors it passes must be a static member. Writes an empty chart div
        /// with the given id and a data-height of 200, followed by a PieGraphTable with the labels
        /// and data. When wrapTable is true, the table is nested in an extra fc-view-container div.
        /// </summary>
        private static void AddPieColumn(RenderTreeBuilder builder, int sequence, string chartId, string heading, IEnumerable<string> labels,
            List<int> data, string tableId, string label, string value, bool wrapTable)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-6");
            builder.AddMarkupContent(2, $"<div class=\"fc-view-container\"><h5 align=\"center\"> {heading}</h5>\n"
                + $"<div class=\"position-relative mb-4\" id=\"{chartId}\" data-height=\"200\"></div></div>");
            // The wrapper keeps fixed sequence numbers 3 and 4 whether or not it is emitted, so
            // the diff still matches the component at 5 across renders.
            if (wrapTable)
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "fc-view-container");
            }
            builder.OpenComponent<PieGraphTable>(5);
            builder.AddAttribute(6, "HeaderLabels", labels.ToList());
            builder.AddAttribute(7, "Data", data);
            builder.AddAttribute(8, "RowColors", RowColors);
            builder.AddAttribute(9, "TableId", tableId);
            builder.AddAttribute(10, "Label", label);
            builder.AddAttribute(11, "Value", value);
            builder.CloseComponent();
            // Same condition as the opening, so the wrapper is closed exactly when it was opened.
            if (wrapTable)
            {
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Builds a card with a title, a sort select bound through setSortType, and an
        /// EasyDataTable over items. The select only stores the chosen AgentSortType through the
        /// caller's lambda; the table itself receives items as given, plus per-column SortBy
        /// selectors.
        /// </summary>
        private void AddDeviceTable(RenderTreeBuilder builder, int sequence, string title, string selectId, string tableId,
            AgentSortType sortType, Action<AgentSortType> setSortType, IEnumerable<StatsSummary> items)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-12 col-12");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "card-header");
            builder.AddMarkupContent(8, $"<div class=\"card-title\">{title}</div>");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "d-flex flex-column float-right");
            builder.OpenElement(11, "select");
            builder.AddAttribute(12, "class", "form-control");
            builder.AddAttribute(13, "id", selectId);
            builder.AddAttribute(14, "value", BindConverter.FormatValue(sortType));
            builder.AddAttribute(15, "onchange", EventCallback.Factory.CreateBinder(this, setSortType, sortType));
            builder.SetUpdatesAttributeName("value");
            foreach (var sortOption in SortOptions)
            {
                builder.OpenElement(16, "option");
                // The enum member is the option's value and its name is the text, which lets the
                // enum binder above parse the selection back.
                builder.AddAttribute(17, "value", sortOption);
                builder.AddContent(18, sortOption.ToString());
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "card-body");
            builder.OpenComponent<EasyDataTable<StatsSummary>>(21);
            builder.AddAttribute(22, "Headers", DeviceTableHeaders);
            builder.AddAttribute(23, "Items", items);
            builder.AddAttribute(24, "Title", title);
            builder.AddAttribute(25, "Id", tableId);
            // Six selectors, one per entry in DeviceTableHeaders and in the same order; dropping
            // or reordering one would sort a column by another column's value.
            builder.AddAttribute(26, "SortBy", new Func<StatsSummary, object>[]
            {
                u => u.Key,
                u => u.Spins,
                u => u.Sessions,
                u => u.Bet,
                u => u.Win,
                u => u.Netto
            });
            // Each item is turned into a row by RenderDeviceRow, whose cell order must also follow
            // the headers.
            builder.AddAttribute(27, "RowTemplate", new RenderFragment<StatsSummary>(RenderDeviceRow));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Returns a fragment for one table row: the key; then spins and sessions as whole numbers
        /// with group separators; then bet, win and netto, converted and formatted by FormatMoney.
        /// Null counts or amounts display as zero through GetValueOrDefault; for example, Spins of
        /// 12345 renders as 12,345 under an en-US culture.
        /// </summary>
        private RenderFragment RenderDeviceRow(StatsSummary summary) => rowBuilder =>
        {
            rowBuilder.OpenElement(0, "tr");
            rowBuilder.OpenElement(1, "td");
            rowBuilder.AddContent(2, summary.Key);
            rowBuilder.CloseElement();
            rowBuilder.OpenElement(3, "td");
            rowBuilder.AddContent(4, summary.Spins.GetValueOrDefault().ToString("N0"));
            rowBuilder.CloseElement();
            rowBuilder.OpenElement(5, "td");
            rowBuilder.AddContent(6, summary.Sessions.GetValueOrDefault().ToString("N0"));
            rowBuilder.CloseElement();
            rowBuilder.OpenElement(7, "td");
            rowBuilder.AddContent(8, FormatMoney((decimal)summary.Bet.GetValueOrDefault()));
            rowBuilder.CloseElement();
            rowBuilder.OpenElement(9, "td");
            rowBuilder.AddContent(10, FormatMoney((decimal)summary.Win.GetValueOrDefault()));
            rowBuilder.CloseElement();
            rowBuilder.OpenElement(11, "td");
            rowBuilder.AddContent(12, FormatMoney((decimal)summary.Netto.GetValueOrDefault()));
            rowBuilder.CloseElement();
            rowBuilder.CloseElement();
        };

        /// <summary>
        /// Converts an amount from API.ServerCurrency to API.ChosenCurrency and drops the
        /// fractional part through the int cast; used for the pie chart bet data, which is a list
        /// of int.
        /// </summary>
        private int ToChosenCurrency(int amount)
        {
            return (int)CurrencyCalculator.RecalculateCurrencyCZK(amount, API.ServerCurrency, API.ChosenCurrency);
        }

        /// <summary>
        /// Same conversion as ToChosenCurrency but keeps the fraction, then applies the format
        /// string that GetCurrencyString returns for the chosen currency; used for the money cells
        /// of the device tables.
        /// </summary>
        private string FormatMoney(decimal amount)
        {
            return CurrencyCalculator.RecalculateCurrencyCZK(amount, API.ServerCurrency, API.ChosenCurrency)
                .ToString(CurrencyCalculator.GetCurrencyString(API.ChosenCurrency));
        }
    }
}
