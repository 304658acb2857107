/*
 * Renders the player admin page by hand with a RenderTreeBuilder. It draws a time-interval card, a
 * player ID field, a statistics table for the chosen player and a retention card with two
 * selectors, a week-over-week figure and an empty chart container. Shown values such as
 * ChosenPlayerDetail, WeekRetentionRatio and ChosenRetentionVisual are read from the PlayersPage
 * base class. The four inputs write back to its SelectedInterval, ChosenPlayerSelect,
 * PlayerRetentionTimeIntervalSelect and PlayerRetentionSelect members through change binders.
 * Money passes through FormatCurrency, which reads the injected API's currencies, and two static
 * helpers build table rows and select options as separate fragments.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Belvarel.Blazor.Components;

namespace BRIVATIA.Bend.Admin.Pages
{
    /// <summary>
    /// With the second route, Blazor assigns the URL segment to the ChosenPlayer parameter, so
    /// /players/42 sets ChosenPlayer to "42"; the first route leaves ChosenPlayer unset by the URL.
    /// </summary>
    [Route("/players")]
    [Route("/players/{ChosenPlayer}")]
    public class Players : PlayersPage
    {
        /// <summary>
        /// FormatCurrency reads ServerCurrency and ChosenCurrency from this on every render. The
        /// null! initializer only silences the nullable warning, because injection sets the
        /// property before the first render.
        /// </summary>
        [Inject]
        private API API { get; set; } = null!;

        [Inject]
        private NavigationManager NavigationManager { get; set; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals rising through the method, and Blazor diffs
            // frames by them. New elements need new unique literals, not computed numbers. This
            // section stays open until the last CloseElement of the method.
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
            builder.AddMarkupContent(10, "<div class=\"card-title\">Time Interval</div>");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "d-flex flex-column float-right");
            // A hidden input gets no user interaction and fires no change event of its own.
            // SelectedInterval only updates when something else sets the value and dispatches
            // "change" on #selectedInterval.
            builder.OpenElement(13, "input");
            builder.AddAttribute(14, "type", "hidden");
            builder.AddAttribute(15, "id", "selectedInterval");
            // The current value is formatted into the attribute, and the binder on the next line
            // parses the posted string back into SelectedInterval.
            builder.AddAttribute(16, "value", BindConverter.FormatValue(SelectedInterval));
            builder.AddAttribute(17, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => SelectedInterval = value, SelectedInterval));
            // This tells the renderer that the preceding change binder updates the "value"
            // attribute, so the diff accounts for the browser already holding the new value.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            // The button is static markup; nothing in this method fills its empty span.
            builder.AddMarkupContent(18, "<button class=\"btn btn-default float-right\" id=\"daterange-Player\"><i class=\"far fa-calendar-alt\"></i>&nbsp;\n<span></span>\n<i class=\"fas fa-caret-down\"></i></button>");
            // These five calls close the flex container, card header, card, column and row,
            // leaving only the section open.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "row");
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "col-12");
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "card");

            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "card-header");
            builder.AddMarkupContent(27, "<h6>Player Detail </h6>");
            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "row");
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "col-2");
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "form-group");
            builder.OpenElement(34, "input");
            builder.AddAttribute(35, "class", "form-control float-left ");
            builder.AddAttribute(36, "id", "playerID");
            builder.AddAttribute(37, "placeholder", "Enter Player ID");
            builder.AddAttribute(38, "value", BindConverter.FormatValue(ChosenPlayerSelect));
            // Typing here changes only ChosenPlayerSelect; the PlayerId row in the table below
            // shows ChosenPlayer, a separate member.
            builder.AddAttribute(39, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => ChosenPlayerSelect = value, ChosenPlayerSelect));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(40, "<small id=\"playerHelp\" class=\"form-text text-muted\">Enter player id.</small>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "card-body");
            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "row");

            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "col-xl-4 col-lg-12 col-md-12 col-sm-12");
            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "card");
            builder.AddMarkupContent(49, "<div class=\"card-header\"><div class=\"card-title\">Statistics</div></div>");
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "card-body");
            builder.OpenElement(52, "table");
            builder.AddAttribute(53, "id", "playerDetailTable");
            builder.AddAttribute(54, "class", "table table-bordered table-striped ");
            builder.OpenElement(55, "tbody");
            // Each row is its own RenderFragment from StatisticRow, so its inner sequence numbers
            // start again at 0 without clashing with these.
            builder.AddContent(56, StatisticRow("PlayerId", ChosenPlayer));
            builder.AddContent(57, StatisticRow("Netto Total", FormatCurrency(ChosenPlayerDetail.Netto)));
            builder.AddContent(58, StatisticRow("Bet", FormatCurrency(ChosenPlayerDetail.Bet)));
            // Win is derived before conversion: with Bet 1000, Netto 200 and Jackpot 50 it is 1000
            // - 200 - 50 = 750, and only that result is converted and formatted.
            builder.AddContent(59, StatisticRow("Win", FormatCurrency(ChosenPlayerDetail.Bet - ChosenPlayerDetail.Netto - ChosenPlayerDetail.Jackpot)));
            builder.AddContent(60, StatisticRow("Jackpot", FormatCurrency(ChosenPlayerDetail.Jackpot)));
            // "N0" gives group separators and no decimals, and "P" multiplies by 100, so 0.955
            // shows as 95.50 % under an en-US culture. Both outputs depend on the current culture.
            builder.AddContent(61, StatisticRow("Spins", ChosenPlayerDetail.Spins.ToString("N0")));
            // Tooltip returns markup, and StatisticRow inserts labels with AddMarkupContent, so
            // the wrapping div renders as an element rather than as text.
            builder.AddContent(62, StatisticRow(Tooltip("Return To Player", "RTP"), ChosenPlayerDetail.RTP.ToString("P")));
            builder.AddContent(63, StatisticRow(Tooltip("Weighted Return To Player", "W.RTP"), ChosenPlayerDetail.wRTP.ToString("P")));
            builder.AddContent(64, StatisticRow("Sessions", ChosenPlayerDetail.Sessions.ToString("N0")));
            builder.AddContent(65, StatisticRow(Tooltip("Average Bet", "Avg.Bet"), FormatCurrency(ChosenPlayerDetail.AvgBet)));
            builder.AddContent(66, StatisticRow("Top Game", ChosenPlayerDetail.TopGame.FromCamelCase()));
            builder.AddContent(67, StatisticRow("Top Game Ratio", ChosenPlayerDetail.TopGameRatio.ToString("P")));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(68, "div");
            builder.AddAttribute(69, "class", "col-xl-8 col-lg-12 col-md-12 col-sm-12");
            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "class", "card");
            builder.OpenElement(72, "div");
            builder.AddAttribute(73, "class", "card-header");
            builder.AddMarkupContent(74, "<div class=\"card-title\">Retention</div>");

            builder.OpenElement(75, "div");
            builder.AddAttribute(76, "class", "d-flex flex-column float-right");
            builder.OpenElement(77, "select");
            builder.AddAttribute(78, "class", "form-control");
            builder.AddAttribute(79, "id", "playerRetentionTimeIntervalSelect");
            builder.AddAttribute(80, "value", BindConverter.FormatValue(PlayerRetentionTimeIntervalSelect));
            // The generic binder parses the posted option string back into the enum. SelectOption
            // writes each enum value as the option's value, so the two forms match.
            builder.AddAttribute(81, "onchange", EventCallback.Factory.CreateBinder<PlayersPage.PlayerTimeInterval>(this, value => PlayerRetentionTimeIntervalSelect = value, PlayerRetentionTimeIntervalSelect));
            builder.SetUpdatesAttributeName("value");
            // The option order here sets the order shown in the dropdown: day, week, month.
            builder.AddContent(82, SelectOption(PlayersPage.PlayerTimeInterval.Date, "Per Day"));
            builder.AddContent(83, SelectOption(PlayersPage.PlayerTimeInterval.Week, "Per Week"));
            builder.AddContent(84, SelectOption(PlayersPage.PlayerTimeInterval.Month, "Per Month"));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(85, "div");
            builder.AddAttribute(86, "class", "d-flex flex-column float-right");
            builder.OpenElement(87, "select");
            builder.AddAttribute(88, "class", "form-control");
            builder.AddAttribute(89, "id", "playerRetentionSelect");
            builder.AddAttribute(90, "value", BindConverter.FormatValue(PlayerRetentionSelect));
            builder.AddAttribute(91, "onchange", EventCallback.Factory.CreateBinder<PlayersPage.PlayerRetentionType>(this, value => PlayerRetentionSelect = value, PlayerRetentionSelect));
            builder.SetUpdatesAttributeName("value");
            builder.AddContent(92, SelectOption(PlayersPage.PlayerRetentionType.Netto, "Netto Total"));
            builder.AddContent(93, SelectOption(PlayersPage.PlayerRetentionType.Sessions, "Sessions"));
            builder.AddContent(94, SelectOption(PlayersPage.PlayerRetentionType.Bet, "Bet"));
            builder.AddContent(95, SelectOption(PlayersPage.PlayerRetentionType.AvgBet, "Average Bet"));
            builder.AddContent(96, SelectOption(PlayersPage.PlayerRetentionType.Spins, "Spins"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(97, "div");
            builder.AddAttribute(98, "class", "fc-view-container");
            builder.OpenElement(99, "div");
            builder.AddAttribute(100, "class", "card-body");
            builder.OpenElement(101, "div");
            builder.AddAttribute(102, "class", "row");
            builder.OpenElement(103, "h3");
            builder.AddContent(104, ChosenRetentionVisual);
            builder.CloseElement();
            builder.OpenElement(105, "p");
            builder.AddAttribute(106, "class", "ml-auto d-flex flex-column text-right");
            builder.OpenElement(107, "span");
            // Only a negative ratio gets red text and a down arrow. Zero and positive values both
            // get green text and an up arrow.
            builder.AddAttribute(108, "class", WeekRetentionRatio < 0 ? "text-danger" : "text-success");
            builder.OpenElement(109, "i");
            builder.AddAttribute(110, "class", WeekRetentionRatio < 0 ? "fas fa-arrow-down" : "fas fa-arrow-up");
            builder.CloseElement();
            builder.AddContent(111, " ");
            builder.AddContent(112, WeekRetentionRatio);
            builder.AddContent(113, " ");
            // Netto is shown without a percent sign and every other type with "%". The check reads
            // chosenRetention, not PlayerRetentionSelect.
            builder.AddContent(114, chosenRetention == PlayersPage.PlayerRetentionType.Netto ? "" : "%");
            builder.CloseElement();
            builder.OpenElement(115, "span");
            builder.AddAttribute(116, "class", "text-muted");
            builder.AddContent(117, "Between Weeks ");
            // PreviousWeek and LastWeek are read as static members of PlayersPage, so they do not
            // depend on the chosen player.
            builder.AddContent(118, PlayersPage.PreviousWeek);
            builder.AddContent(119, " - ");
            builder.AddContent(120, PlayersPage.LastWeek);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            // The chart container is emitted empty with a data-height of 200; nothing in this
            // method draws into it.
            builder.AddMarkupContent(121, "<div class=\"position-relative mb-4\" id=\"chart-players-retention\" data-height=\"200\"></div>");
            // These nine calls close, in order, the card body, view container, retention card, its
            // column, the inner row, the outer card body, the player card, its column and the
            // outer row.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // This closes the section opened first, balancing every OpenElement above.
            builder.CloseElement();
        }

        /// <summary>
        /// Converts the amount from API.ServerCurrency to API.ChosenCurrency with
        /// CurrencyCalculator. It then formats the result with the format string that
        /// GetCurrencyString returns for the chosen currency. Changing the chosen currency changes
        /// both the amount and its format on the next render.
        /// </summary>
        private string FormatCurrency(decimal amount)
        {
            return CurrencyCalculator.RecalculateCurrencyCZK(amount, API.ServerCurrency, API.ChosenCurrency)
                .ToString(CurrencyCalculator.GetCurrencyString(API.ChosenCurrency));
        }

        /// <summary>
        /// The title and text are interpolated as given into a div carrying Bootstrap tooltip
        /// attributes. The result is meant to be inserted as markup, not as text.
        /// </summary>
        private static string Tooltip(string title, string text)
        {
            return $"<div data-toggle=\"tooltip\" data-placement=\"top\" title=\"{title}\">{text}</div>";
        }

        /// <summary>
        /// The label goes in as raw markup, so it can be plain text or Tooltip output, while the
        /// value goes through AddContent and renders as text. Each call yields a fragment with its
        /// own sequence numbers.
        /// </summary>
        private static RenderFragment StatisticRow(string labelMarkup, object? value) => builder =>
        {
            builder.OpenElement(0, "tr");
            builder.AddMarkupContent(1, $"<td class=\"text-bold\">{labelMarkup}</td>");
            builder.OpenElement(2, "td");
            builder.AddContent(3, value);
            builder.CloseElement();
            builder.CloseElement();
        };

        /// <summary>
        /// The value attribute takes the object's text form, which the select's typed binder later
        /// parses back. The text is the visible label of the option.
        /// </summary>
        private static RenderFragment SelectOption(object value, string text) => builder =>
        {
            builder.OpenElement(0, "option");
            builder.AddAttribute(1, "value", value);
            builder.AddContent(2, text);
            builder.CloseElement();
        };
    }
}
