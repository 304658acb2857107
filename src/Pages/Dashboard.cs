/*
 * Builds the admin dashboard page by hand with a Blazor RenderTreeBuilder instead of Razor markup.
 * BuildRenderTree opens the outer section and row, then calls the card helpers in a fixed order.
 * The first column holds today's figures and the ten-week chart, and the second holds the daily
 * bet card. Every helper uses its own block of sequence numbers, so the diff stays stable across
 * renders. The values and loading flags it reads are members of the page that are set outside this
 * rendering code, and each render shows their current state.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Globalization;
using System.Linq;
using BRIVATIA.Bend.Shared;

namespace BRIVATIA.Bend.Admin.Pages
{
    /// <summary>
    /// The page answers the /dashboard route. The members it displays, such as Infobox_TodayStats,
    /// RoyalJackpot and the loading flags, are read as they stand, not declared in this rendering
    /// code.
    /// </summary>
    [Route("/dashboard")]
    public class Dashboard : DashboardPage
    {
        /// <summary>
        /// Supplies the role, the server capabilities, the server currency and the user's chosen
        /// currency that the cards read on each render.
        /// </summary>
        [Inject]
        private API API { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// The output is section.content &gt; div.row, and that row holds two columns. The Today
        /// column is opened and closed inside RenderTodayCard, and the daily bet column inside
        /// RenderDailyBetCard. Sequence numbers run 0–3 here, 4–149 for the Today column with its
        /// nested parts, 150 for the separator and 151–185 for the daily bet card. They must stay
        /// unique and fixed per call site, or the renderer will mismatch elements between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "content");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row");

            // Must come before the separator and the daily bet card, because the column it opens
            // is closed again before it returns.
            RenderTodayCard(builder);

            builder.AddMarkupContent(150, "\n\n");

            RenderDailyBetCard(builder);

            // These two closes match the row and section opened at sequence 2 and 0. Any extra or
            // missing Open/Close in a helper would shift this nesting.
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Recomputed on every access from API.ChosenCurrency, so a change of chosen currency shows
        /// up in all money values on the next render.
        /// </summary>
        private string ChosenCurrencyFormat => CurrencyCalculator.GetCurrencyString(API.ChosenCurrency);

        /// <summary>
        /// Opens the col-xl-6 column, the card and its body. It closes the body and the card, then
        /// places the weeks card in the same column, under the Today card, before closing that
        /// column.
        /// </summary>
        private void RenderTodayCard(RenderTreeBuilder builder)
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "col-xl-6");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "card card-default");
            builder.AddMarkupContent(8, "<div class=\"card-header\"><div class=\"card-title\">Today</div>\n        <div class=\"card-tools\"><button id=\"game-compare-info-box\" type=\"button\" class=\"btn btn-tool\" data-card-widget=\"collapse\"><i class=\"fas fa-minus\"></i></button></div></div>\n    ");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "card-body");

            // Users with the Accountant role see only the Bet/Netto row. Any other role also gets
            // the sessions and jackpot row above it.
            if (API.Role != AccessRole.Accountant)
            {
                RenderSessionsAndJackpotRow(builder);
            }

            RenderBetAndNettoRow(builder);

            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(102, "\n\n");

            // Called while the column div from sequence 4 is still open. That is why the ten-week
            // card stacks inside the left column and not beside it.
            RenderWeeksCard(builder);

            builder.CloseElement();
        }

        /// <summary>
        /// Emits one row with two half-width info boxes. The left box shows active sessions, and
        /// the right box shows either the jackpot or today's session count. After the first box,
        /// its six closes return to the row, and the three closes at the end match the info box,
        /// the column and the row.
        /// </summary>
        private void RenderSessionsAndJackpotRow(RenderTreeBuilder builder)
        {
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "row");

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "col-xl-6 col-lg-6 col-md-12 col-sm-12");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "info-box");
            builder.AddMarkupContent(17, "<span class=\"info-box-icon bg-danger\"><i class=\"fas fa-fire\"></i></span>\n                        ");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "info-box-content");
            builder.AddMarkupContent(20, "<div class=\"row\"><div class=\"col-12\"><a href=\"/redirect/sessionsOpen\" style=\"float:right; font-size:x-small;\" class=\"text-muted\">More info <i class=\"fas fa-arrow-circle-right\"></i></a>\n                                    <span class=\"info-box-text\">Active Sessions</span></div></div>\n                            ");
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "row");
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "col-12");
            builder.OpenElement(25, "span");
            builder.AddAttribute(26, "class", "text-right; ");
            builder.AddAttribute(27, "style", "float:right; font-size:x-large;");
            // The N0 format groups thousands and drops decimals. For example, 12345 shows as
            // "12,345" under an English culture.
            builder.AddContent(28, ActiveSessions.ToString("N0"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(29, "\n                \n\n                ");

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "col-xl-6 col-lg-6 col-md-12 col-sm-12");
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "info-box");
            // The two branches use separate sequence ranges (34–48 and 49–60). When the capability
            // answer changes, the differ then replaces the box content and does not patch one
            // layout into the other.
            if (API.IsServerCapabilitySupported(API.ServerCapability.RoyalJackpot))
            {
                builder.AddMarkupContent(34, "<span class=\"info-box-icon bg-success\"><i class=\"fas fa-umbrella-beach\"></i></span>");
                builder.OpenElement(35, "div");
                builder.AddAttribute(36, "class", "info-box-content");
                builder.AddMarkupContent(37, "<div class=\"row\"><div class=\"col-12\"><a style=\"float:right; font-size:small;\" class=\"text-danger\"></a>\n                                        <span class=\"info-box-text\">Jackpot</span></div></div>\n                                ");
                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "class", "row");
                builder.OpenElement(40, "div");
                builder.AddAttribute(41, "class", "col-12");
                builder.OpenElement(42, "span");
                builder.AddAttribute(43, "class", "text-right; ");
                builder.AddAttribute(44, "style", "float:right; font-size:x-large;");
                builder.AddAttribute(45, "data-toggle", "tooltip");
                builder.AddAttribute(46, "data-placement", "top");
                // The tooltip shows the unconverted amount followed by the server currency's code.
                // The visible text below shows the same amount converted to the chosen currency.
                builder.AddAttribute(47, "title", RoyalJackpot.CurrentValue.ToString() + " " + API.ServerCurrency.Code);
                // Converts from the server currency to the chosen currency and then formats with
                // the chosen currency's format string.
                builder.AddContent(48, CurrencyCalculator.RecalculateCurrencyCZK(RoyalJackpot.CurrentValue, API.ServerCurrency, API.ChosenCurrency).ToString(ChosenCurrencyFormat));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                // Four closes return to the info-box div. The shared closes after the if/else then
                // end the info box and its column for both branches.
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(49, "<span class=\"info-box-icon bg-success\"><i class=\"fas fa-chart-bar\"></i></span>");
                builder.OpenElement(50, "div");
                builder.AddAttribute(51, "class", "info-box-content");
                builder.AddMarkupContent(52, "<div class=\"row\"><div class=\"col-12\"><span class=\"info-box-text\">Sessions</span></div></div>\n                                ");
                builder.OpenElement(53, "div");
                builder.AddAttribute(54, "class", "row");
                builder.OpenElement(55, "div");
                builder.AddAttribute(56, "class", "col-12");
                builder.OpenElement(57, "span");
                builder.AddAttribute(58, "class", "text-right; ");
                builder.AddAttribute(59, "style", "float:right; font-size:x-large;");
                builder.AddContent(60, Infobox_TodayStats.Sessions.ToString("N0"));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Emits the Bet and Netto boxes, built the same way. Each has a tooltip with the raw
        /// server-currency amount and visible text converted to the chosen currency.
        /// </summary>
        private void RenderBetAndNettoRow(RenderTreeBuilder builder)
        {
            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "row");

            builder.OpenElement(63, "div");
            builder.AddAttribute(64, "class", "col-xl-6 col-lg-6 col-md-12 col-sm-12");
            builder.OpenElement(65, "div");
            builder.AddAttribute(66, "class", "info-box");
            builder.AddMarkupContent(67, "<span class=\"info-box-icon bg-warning\"><i class=\"fas fa-chart-bar\"></i></span>\n\n                    ");
            builder.OpenElement(68, "div");
            builder.AddAttribute(69, "class", "info-box-content");
            builder.AddMarkupContent(70, "<div class=\"row\"><div class=\"col-12\"><span class=\"info-box-text\">Bet</span></div></div>\n                        ");
            builder.OpenElement(71, "div");
            builder.AddAttribute(72, "class", "row");
            builder.OpenElement(73, "div");
            builder.AddAttribute(74, "class", "col-12");
            builder.OpenElement(75, "span");
            builder.AddAttribute(76, "class", "text-right; ");
            builder.AddAttribute(77, "style", " float:right; font-size:x-large;");
            builder.AddAttribute(78, "data-toggle", "tooltip");
            builder.AddAttribute(79, "data-placement", "top");
            builder.AddAttribute(80, "title", Infobox_TodayStats.Bet.ToString() + " " + API.ServerCurrency.Code);
            builder.AddContent(81, CurrencyCalculator.RecalculateCurrencyCZK(Infobox_TodayStats.Bet, API.ServerCurrency, API.ChosenCurrency).ToString(ChosenCurrencyFormat));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(82, "\n            \n\n            ");

            builder.OpenElement(83, "div");
            builder.AddAttribute(84, "class", "col-xl-6 col-lg-6 col-md-12 col-sm-12");
            builder.OpenElement(85, "div");
            builder.AddAttribute(86, "class", "info-box");
            builder.AddMarkupContent(87, "<span class=\"info-box-icon bg-info\"><i class=\"fas fa-chart-bar\"></i></span>\n\n                    ");
            builder.OpenElement(88, "div");
            builder.AddAttribute(89, "class", "info-box-content");
            builder.AddMarkupContent(90, "<div class=\"row\"><div class=\"col-12\"><span class=\"info-box-text\">Netto</span></div></div>\n                        ");
            builder.OpenElement(91, "div");
            builder.AddAttribute(92, "class", "row");
            builder.OpenElement(93, "div");
            builder.AddAttribute(94, "class", "col-12");
            builder.OpenElement(95, "span");
            // Only a value strictly below zero turns red. For example, -250 gets text-danger,
            // while 0 or 300 gets text-success.
            builder.AddAttribute(96, "class", Infobox_TodayStats.Netto < decimal.Zero ? "text-danger" : "text-success");
            builder.AddAttribute(97, "style", "float:right; font-size:x-large;");
            builder.AddAttribute(98, "data-toggle", "tooltip");
            builder.AddAttribute(99, "data-placement", "top");
            builder.AddAttribute(100, "title", Infobox_TodayStats.Netto.ToString() + " " + API.ServerCurrency.Code);
            builder.AddContent(101, CurrencyCalculator.RecalculateCurrencyCZK(Infobox_TodayStats.Netto, API.ServerCurrency, API.ChosenCurrency).ToString(ChosenCurrencyFormat));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Closes the row opened at sequence 61.
            builder.CloseElement();
        }

        /// <summary>
        /// Emits a full-width row with the "Last 10 Weeks" card. The card has a statistic selector,
        /// a total for the period when data is present, and either a spinner or the chart
        /// placeholder.
        /// </summary>
        private void RenderWeeksCard(RenderTreeBuilder builder)
        {
            builder.OpenElement(103, "div");
            builder.AddAttribute(104, "class", "row");
            builder.OpenElement(105, "div");
            builder.AddAttribute(106, "class", "col-xl-12 col-lg-12 col-md-12 col-sm-12");
            builder.OpenElement(107, "div");
            builder.AddAttribute(108, "class", "card");
            builder.AddMarkupContent(109, "<div class=\"card-header\"><div class=\"card-title\">Last 10 Weeks</div>\n                <div class=\"card-tools\"><button id=\"game-compare-info-box\" type=\"button\" class=\"btn btn-tool\" data-card-widget=\"collapse\"><i class=\"fas fa-minus\"></i></button></div></div>\n            ");
            builder.OpenElement(110, "div");
            builder.AddAttribute(111, "class", "card-body");
            builder.OpenElement(112, "div");
            builder.AddAttribute(113, "class", "d-flex");
            builder.OpenElement(114, "div");
            builder.AddAttribute(115, "class", "d-flex flex-column float-left");

            builder.OpenElement(116, "select");
            builder.AddAttribute(117, "class", "form-control");
            builder.AddAttribute(118, "id", "casinoStatisticsSelectWeek");
            // Two-way binding by hand. The value attribute is the formatted current selection, and
            // the onchange binder parses the chosen option back into a CasinoStatisticsType and
            // assigns it to CasinoStatisticSelectWeek.
            builder.AddAttribute(119, "value", BindConverter.FormatValue(CasinoStatisticSelectWeek));
            builder.AddAttribute(120, "onchange", EventCallback.Factory.CreateBinder<CasinoStatisticsType>(this, value => CasinoStatisticSelectWeek = value, CasinoStatisticSelectWeek));
            // Tells the renderer that the preceding onchange handler updates the value attribute.
            // The stored attribute then follows what the browser already shows, and the next diff
            // does not reset the select.
            builder.SetUpdatesAttributeName("value");
            builder.OpenElement(121, "option");
            // Each option's value is an enum member, so the binder can turn the selected text back
            // into a CasinoStatisticsType.
            builder.AddAttribute(122, "value", CasinoStatisticsType.Bet);
            builder.AddContent(123, "Bet");
            builder.CloseElement();
            builder.AddMarkupContent(124, "\n                            ");
            builder.OpenElement(125, "option");
            builder.AddAttribute(126, "value", CasinoStatisticsType.Netto);
            builder.AddContent(127, "Netto");
            builder.CloseElement();
            builder.AddMarkupContent(128, "\n                            ");
            builder.OpenElement(129, "option");
            builder.AddAttribute(130, "value", CasinoStatisticsType.Players);
            builder.AddContent(131, "Players");
            builder.CloseElement();
            builder.AddMarkupContent(132, "\n                            ");
            builder.OpenElement(133, "option");
            builder.AddAttribute(134, "value", CasinoStatisticsType.Sessions);
            builder.AddContent(135, "Sessions");
            builder.CloseElement();
            builder.AddMarkupContent(136, "\n                            ");
            builder.OpenElement(137, "option");
            builder.AddAttribute(138, "value", CasinoStatisticsType.Spins);
            builder.AddContent(139, "Spins");
            builder.CloseElement();
            builder.CloseElement();

            // Closes the flex-column div holding the select. The total paragraph that follows sits
            // beside it in the d-flex row.
            builder.CloseElement();

            // The total is shown only when the ten-week data has finished loading.
            if (!IsLoading10Weeks)
            {
                // This flag reads chosenStatisticWeek, not the bound CasinoStatisticSelectWeek. It
                // decides the formatting: Netto and Bet count as money, and every other statistic
                // counts as a plain number.
                var isMoney = chosenStatisticWeek == CasinoStatisticsType.Netto || chosenStatisticWeek == CasinoStatisticsType.Bet;
                // Sums the weekly values. An empty sequence gives 0, so the card then shows a zero
                // total.
                var total = CasinoStatisticsDataWeek.Sum();

                builder.OpenElement(140, "p");
                builder.AddAttribute(141, "class", "ml-auto d-flex flex-column text-center");
                builder.OpenElement(142, "span");
                builder.AddAttribute(143, "class", "text-bold text-lg");
                // Money totals use the chosen currency format. Counts use N0, so Players summing
                // to 4200 shows as "4,200" under an English culture.
                builder.AddContent(144, isMoney ? total.ToString(ChosenCurrencyFormat) : total.ToString("N0"));
                builder.CloseElement();
                builder.AddMarkupContent(145, "\n                            ");
                builder.AddMarkupContent(146, "<span>In Last 10 Weeks</span>");
                builder.CloseElement();
            }
            builder.AddMarkupContent(147, "<p class=\"ml-auto d-flex flex-column text-right\"><div class=\"col-md-1\"></div></p>");
            // Closes the d-flex container from sequence 112.
            builder.CloseElement();

            // While loading, a spinner takes the chart's place. Once loading ends, an empty div
            // with the id chart-casinos-summary-week is rendered as the chart's placeholder.
            if (IsLoading10Weeks)
            {
                builder.AddMarkupContent(148, "<div class=\"ml-auto d-flex flex-column  text-center\"><div class=\"spinner-border\"></div></div>");
            }
            else
            {
                builder.AddMarkupContent(149, "<div class=\"fc-view-container\"><div class=\"card-body\"><div class=\"position-relative mb-4\" id=\"chart-casinos-summary-week\" data-height=\"400    \"></div></div></div>");
            }
            // The four closes match the card body, the card, the full-width column and the row, in
            // that order.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Emits the second half-width column with the daily bet card. It shows this month's daily
        /// average, the change since last month and a spinner or chart placeholder.
        /// </summary>
        private void RenderDailyBetCard(RenderTreeBuilder builder)
        {
            builder.OpenElement(151, "div");
            builder.AddAttribute(152, "class", "col-xl-6 col-lg-12 col-md-12 col-sm-12");
            builder.OpenElement(153, "div");
            builder.AddAttribute(154, "class", "card");
            builder.OpenElement(155, "div");
            builder.AddAttribute(156, "class", "card-body");
            builder.OpenElement(157, "div");
            builder.AddAttribute(158, "class", "row");
            builder.OpenElement(159, "div");
            builder.AddAttribute(160, "class", "col-12");
            builder.OpenElement(161, "div");
            builder.AddAttribute(162, "class", "d-flex");
            builder.AddMarkupContent(163, "<h3> Daily Bet</h3>\n                        ");

            builder.OpenElement(164, "p");
            builder.AddAttribute(165, "class", "ml-auto d-flex flex-column text-center");
            builder.OpenElement(166, "span");
            builder.AddAttribute(167, "class", "text-bold text-lg");
            // Shown in the chosen currency format. Unlike the info boxes, no conversion call is
            // made here, so ThisMonthAverage is shown as it stands.
            builder.AddContent(168, ThisMonthAverage.ToString(ChosenCurrencyFormat));
            builder.CloseElement();
            builder.AddMarkupContent(169, "\n                            ");
            builder.OpenElement(170, "span");
            builder.AddContent(171, "Daily Average - ");
            // The month name uses the en-US culture whatever the current culture is, so a
            // ThisMonth in March always prints "March".
            builder.AddContent(172, ThisMonth.ToString("MMMM", new CultureInfo("en-US")));
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(173, "\n                        ");

            // A strict comparison. An unchanged average counts as not down and gets the green up
            // arrow.
            var isDown = ThisMonthAverage < LastMonthAverage;

            builder.OpenElement(174, "p");
            builder.AddAttribute(175, "class", "ml-auto d-flex flex-column text-right");
            builder.OpenElement(176, "span");
            builder.AddAttribute(177, "class", isDown ? "text-danger" : "text-success");
            builder.OpenElement(178, "i");
            builder.AddAttribute(179, "class", isDown ? "fas fa-arrow-down" : "fas fa-arrow-up");
            builder.CloseElement();
            builder.AddMarkupContent(180, "\n                                ");
            // The signed difference. For example, a this-month average of 800 against 1000 last
            // month gives -200, shown in red with a down arrow, in the chosen currency format.
            builder.AddContent(181, (ThisMonthAverage - LastMonthAverage).ToString(ChosenCurrencyFormat));
            builder.CloseElement();
            builder.AddMarkupContent(182, "\n                            ");
            builder.AddMarkupContent(183, "<span class=\"text-muted\">\n                                Since Last Month\n                            </span>");
            builder.CloseElement();

            // These three closes end the d-flex, col-12 and row divs. The spinner or chart below
            // then sits directly in the card body.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Same pattern as the weekly card. While loading, a spinner is shown, and afterwards
            // an empty div with the id chart-daily-bet is rendered as the placeholder.
            if (IsLoadingDailyBet)
            {
                builder.AddMarkupContent(184, "<div class=\"ml-auto d-flex flex-column  text-center\"><div class=\"spinner-border\"></div></div>");
            }
            else
            {
                builder.AddMarkupContent(185, "<div class=\"fc-view-container\"><div class=\"card-body\"><div class=\"position-relative mb-4\" id=\"chart-daily-bet\" data-height=\"1000\"></div></div></div>");
            }
            // Closes the card body, the card and the column from sequence 151. This returns to the
            // row that BuildRenderTree closes.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
