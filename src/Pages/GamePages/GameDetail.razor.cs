/*
 * Renders the game-detail admin page as a Blazor component tree. The header binds a hidden
 * interval input and three selects (game, time interval, statistic type) to properties from
 * GameDetailPage through onchange binders, so each user change writes the property and triggers a
 * re-render. The body switches between spinners and content using IsLoadingGraph and
 * IsLoadingTotal. It then shows a totals table from ChosenGameSummary and a sortable per-cluster
 * table from BendStats_GameDetailClusters. Money values are converted from API.ServerCurrency to
 * API.ChosenCurrency for display, and the unconverted server-currency amount is kept in each
 * cell's tooltip.
 */
using System;

using AsyncAwaitBestPractices;

using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

using BRIVATIA.Bend.Database.Model;
using BRIVATIA.Bend.Shared.Models;

using static BRIVATIA.Bend.Admin.Pages.GameDetailPage;

namespace BRIVATIA.Bend.Admin.Pages.GamePages
{

    /// <summary>
    /// Two routes make the game segment optional: /gameDetail/Foo passes "Foo" as SelectedGame,
    /// while plain /gameDetail leaves it unset, so no game option below gets the selected
    /// attribute.
    /// </summary>
    [Route("/gameDetail")]
    [Route("/gameDetail/{SelectedGame}")]
    public class GameDetail : GameDetailPage
    {
        
        /// <summary>
        /// Sequence numbers passed to the builder identify each frame's position for diffing
        /// between renders, so they must stay constant literals and unique within this method.
        /// Numbers inside the foreach repeat on every iteration, which is fine because rows are
        /// matched by position.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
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
    builder.OpenElement(10, "input");
    builder.AddAttribute(11, "type", "hidden");
    builder.AddAttribute(12, "id", "selectedIntervalNoTime");
    // This hidden input has no visible control of its own. SelectedInterval only changes when a
    // change event fires on this input, so code that writes the value must also raise that event.
    builder.AddAttribute(13, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(SelectedInterval));
    // The binder parses the posted string back into SelectedInterval and then lets the component
    // re-render, so whatever loads data for a new interval runs off that property change.
    builder.AddAttribute(14, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, value => SelectedInterval = value, SelectedInterval));
    // Marks value as the attribute the browser edits, so the renderer updates it in place rather
    // than treating the user's edit as a conflicting diff.
    builder.SetUpdatesAttributeName("value");
    builder.CloseElement();
    builder.AddMarkupContent(15, "\n                    ");
    // Fixed markup is emitted as one string and has no Blazor bindings. The empty span gets no
    // text from this method, so any label shown in it is written from outside the render tree.
    builder.AddMarkupContent(16, "<button type=\"button\" class=\"btn btn-default float-right\" id=\"daterange-btn-games-no-time\"><i class=\"far fa-calendar-alt\"></i>&nbsp;\n                        <span></span>\n                        <i class=\"fas fa-caret-down\"></i></button>\n                    ");
    builder.OpenElement(17, "div");
    builder.AddAttribute(18, "class", "d-flex flex-column float-left");
    builder.OpenElement(19, "select");
    builder.AddAttribute(20, "class", "form-control");
    builder.AddAttribute(21, "id", "gameDetailSelect");
    // GameNameSelect is the bound value of the game dropdown, and "ChooseGame" is the placeholder
    // value it holds before a real game is picked.
    builder.AddAttribute(22, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(GameNameSelect));
    builder.AddAttribute(23, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, value => GameNameSelect = value, GameNameSelect));
    builder.SetUpdatesAttributeName("value");
    builder.OpenElement(24, "option");
    builder.AddAttribute(25, "value", "ChooseGame");
    builder.AddContent(26, "Choose game");
    builder.CloseElement();

                                    // GamesList is enumerated directly, so it must be non-null
                                    // before the first render or this loop throws. An empty list
                                    // leaves only the placeholder option.
                                    foreach (Game game in GamesList)
                                    {
                                        // Only the entry whose raw name equals SelectedGame is
                                        // marked selected. If two games share that name, both
                                        // options carry the attribute.
                                        if (game.Name != SelectedGame)
                                        {
    builder.OpenElement(27, "option");
    builder.AddAttribute(28, "value", game.Name);
    // The option value keeps the raw game name for binding, and only the visible label passes
    // through FromCamelCase.
    builder.AddContent(29, Belvarel.Blazor.Components.Extensions.FromCamelCase(game.Name));
    builder.CloseElement();
                                            }
                                            else
                                            {
    builder.OpenElement(30, "option");
    builder.AddAttribute(31, "selected", "selected");
    builder.AddAttribute(32, "value", SelectedGame);
    builder.AddContent(33, Belvarel.Blazor.Components.Extensions.FromCamelCase(SelectedGame));
    builder.CloseElement();
                                            }
                                        }

    builder.CloseElement();
    builder.CloseElement();
    builder.AddMarkupContent(34, "\n                    ");
    builder.OpenElement(35, "div");
    builder.AddAttribute(36, "class", "d-flex flex-column float-right");
    builder.OpenElement(37, "select");
    builder.AddAttribute(38, "class", "form-control");
    builder.AddAttribute(39, "id", "playerStatisticsTimeIntervalSelect");
    // Whatever GameTimeInterval.Date, Week and Month render as becomes the string stored in
    // GameStatisticsTimeIntervalSelect when the user picks an option.
    builder.AddAttribute(40, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(GameStatisticsTimeIntervalSelect));
    builder.AddAttribute(41, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, value => GameStatisticsTimeIntervalSelect = value, GameStatisticsTimeIntervalSelect));
    builder.SetUpdatesAttributeName("value");
    builder.OpenElement(42, "option");
    builder.AddAttribute(43, "value", GameTimeInterval.Date);
    builder.AddContent(44, "Per Day");
    builder.CloseElement();
    builder.AddMarkupContent(45, "\n                            ");
    builder.OpenElement(46, "option");
    builder.AddAttribute(47, "value", GameTimeInterval.Week);
    builder.AddContent(48, "Per Week");
    builder.CloseElement();
    builder.AddMarkupContent(49, "\n                            ");
    builder.OpenElement(50, "option");
    builder.AddAttribute(51, "value", GameTimeInterval.Month);
    builder.AddContent(52, "Per Month");
    builder.CloseElement();
    builder.CloseElement();
    builder.CloseElement();
    builder.AddMarkupContent(53, "\n                    \n                    ");
    builder.OpenElement(54, "div");
    builder.AddAttribute(55, "class", "d-flex flex-column float-right");
    builder.OpenElement(56, "select");
    builder.AddAttribute(57, "class", "form-control");
    builder.AddAttribute(58, "id", "playerStatisticsSelect");
    // GameStatisticsSelect receives the rendered value of one of the five GameStatisticsType
    // members below, and the labels are fixed English text.
    builder.AddAttribute(59, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(GameStatisticsSelect));
    builder.AddAttribute(60, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, value => GameStatisticsSelect = value, GameStatisticsSelect));
    builder.SetUpdatesAttributeName("value");
    builder.OpenElement(61, "option");
    builder.AddAttribute(62, "value", GameStatisticsType.Bet);
    builder.AddContent(63, "Bet");
    builder.CloseElement();
    builder.AddMarkupContent(64, "\n                            ");
    builder.OpenElement(65, "option");
    builder.AddAttribute(66, "value", GameStatisticsType.Netto);
    builder.AddContent(67, "Netto");
    builder.CloseElement();
    builder.AddMarkupContent(68, "\n                            ");
    builder.OpenElement(69, "option");
    builder.AddAttribute(70, "value", GameStatisticsType.Sessions);
    builder.AddContent(71, "Sessions");
    builder.CloseElement();
    builder.AddMarkupContent(72, "\n                            ");
    builder.OpenElement(73, "option");
    builder.AddAttribute(74, "value", GameStatisticsType.Players);
    builder.AddContent(75, "Players");
    builder.CloseElement();
    builder.AddMarkupContent(76, "\n                            ");
    builder.OpenElement(77, "option");
    builder.AddAttribute(78, "value", GameStatisticsType.Spins);
    builder.AddContent(79, "Spins");
    builder.CloseElement();
    builder.CloseElement();
    builder.CloseElement();
    builder.CloseElement();
    builder.AddMarkupContent(80, "\n                ");
    builder.OpenElement(81, "div");
    builder.AddAttribute(82, "class", "fc-view-container");
    builder.OpenElement(83, "div");
    builder.AddAttribute(84, "class", "card-body");
    builder.OpenElement(85, "div");
    builder.AddAttribute(86, "class", "row");
    builder.OpenElement(87, "h3");
    // chosenStatistic is shown as plain text in the graph heading, and Blazor HTML-encodes it as
    // content.
    builder.AddContent(88, chosenStatistic);
    builder.CloseElement();
    builder.CloseElement();

                                    // The chart-games container exists in the DOM only when
                                    // IsLoadingGraph is false. Anything that draws into it must
                                    // run after a render in which loading has finished, or the
                                    // element will not be found.
                                    if (IsLoadingGraph)
                                    {
    builder.AddMarkupContent(89, "<div class=\"ml-auto d-flex flex-column  text-center\"><div class=\"spinner-border\"></div></div>");
                                    }
                                    else
                                    {
    builder.AddMarkupContent(90, "<div class=\"position-relative mb-4\" id=\"chart-games\" data-height=\"220\"></div>");
    builder.OpenElement(91, "div");
    builder.AddAttribute(92, "class", "d-flex flex-row justify-content-end");
    builder.OpenElement(93, "span");
    builder.AddAttribute(94, "class", "mr-2");
    builder.AddContent(95, SelectedGame);
    builder.CloseElement();
    builder.CloseElement();
                                    }

    builder.CloseElement();
    builder.CloseElement();
    builder.CloseElement();
    builder.CloseElement();
    builder.AddMarkupContent(96, "\n        ");
    builder.OpenElement(97, "div");
    builder.AddAttribute(98, "class", "col-xl-3 col-lg-12 col-md-12 col-sm-12");
    builder.OpenElement(99, "div");
    builder.AddAttribute(100, "class", "card");
    builder.AddMarkupContent(101, "<div class=\"card-header\"><div class=\"card-title\">Total</div></div>");

                            // ChosenGameSummary is only dereferenced in the else branch, so it may
                            // be null while IsLoadingTotal is true but must be set before the flag
                            // clears.
                            if (IsLoadingTotal)
                            {
    builder.AddMarkupContent(102, "<row><div class=\"ml-auto d-flex flex-column  text-center\"><div class=\"spinner-border\"></div></div></row>");
                            }
                            else
                            {
    builder.OpenElement(103, "div");
    builder.AddAttribute(104, "class", "card-body");
    builder.OpenElement(105, "table");
    builder.AddAttribute(106, "id", "gameDetailTable");
    builder.AddAttribute(107, "class", "table table-responsive table-bordered table-striped table-wraplastcol");
    builder.OpenElement(108, "tbody");
    builder.OpenElement(109, "tr");
    builder.AddMarkupContent(110, "<td class=\"text-bold\">Netto</td>\n                                ");
    builder.OpenElement(111, "td");
    builder.AddAttribute(112, "data-toggle", "tooltip");
    builder.AddAttribute(113, "data-placement", "top");
    // The tooltip shows the raw Netto with the server currency code. The cell shows Netto
    // converted into the chosen currency and formatted with that currency's format string from
    // GetCurrencyString.
    builder.AddAttribute(114, "title", ChosenGameSummary.Netto.ToString()+" "+API.ServerCurrency.Code);
    builder.AddContent(115, this.CurrencyCalculator.RecalculateCurrencyCZK(ChosenGameSummary.Netto, API.ServerCurrency, API.ChosenCurrency).ToString(this.CurrencyCalculator.GetCurrencyString(API.ChosenCurrency)));
    builder.CloseElement();
    builder.CloseElement();
    builder.AddMarkupContent(116, "\n                            ");
    builder.OpenElement(117, "tr");
    builder.AddMarkupContent(118, "<td class=\"text-bold\">Bet</td>\n                                ");
    builder.OpenElement(119, "td");
    builder.AddAttribute(120, "data-toggle", "tooltip");
    builder.AddAttribute(121, "data-placement", "top");
    builder.AddAttribute(122, "title", ChosenGameSummary.Bet.ToString()+" "+API.ServerCurrency.Code);
    builder.AddContent(123, this.CurrencyCalculator.RecalculateCurrencyCZK(ChosenGameSummary.Bet, API.ServerCurrency, API.ChosenCurrency).ToString(this.CurrencyCalculator.GetCurrencyString(API.ChosenCurrency)));
    builder.CloseElement();
    builder.CloseElement();
    builder.AddMarkupContent(124, "\n                            ");
    builder.OpenElement(125, "tr");
    builder.AddMarkupContent(126, "<td class=\"text-bold\">Win</td>\n                                ");
    builder.OpenElement(127, "td");
    builder.AddAttribute(128, "data-toggle", "tooltip");
    builder.AddAttribute(129, "data-placement", "top");
    // Win is not stored but derived as Bet minus Netto. For example, Bet 1000 and Netto 50 give a
    // Win of 950, and that difference is both shown raw in the tooltip and converted for the cell.
    builder.AddAttribute(130, "title", (ChosenGameSummary.Bet-ChosenGameSummary.Netto).ToString()+" "+API.ServerCurrency.Code);
    builder.AddContent(131, this.CurrencyCalculator.RecalculateCurrencyCZK(ChosenGameSummary.Bet-ChosenGameSummary.Netto, API.ServerCurrency, API.ChosenCurrency).ToString(this.CurrencyCalculator.GetCurrencyString(API.ChosenCurrency)));
    builder.CloseElement();
    builder.CloseElement();
    builder.AddMarkupContent(132, "\n                            ");
    builder.OpenElement(133, "tr");
    builder.AddMarkupContent(134, "<td class=\"text-bold\">Jackpot</td>\n                                ");
    builder.OpenElement(135, "td");
    builder.AddAttribute(136, "data-toggle", "tooltip");
    builder.AddAttribute(137, "data-placement", "top");
    builder.AddAttribute(138, "title", ChosenGameSummary.Jackpot.ToString()+" "+API.ServerCurrency.Code);
    builder.AddContent(139, this.CurrencyCalculator.RecalculateCurrencyCZK(ChosenGameSummary.Jackpot, API.ServerCurrency, API.ChosenCurrency).ToString(this.CurrencyCalculator.GetCurrencyString(API.ChosenCurrency)));
    builder.CloseElement();
    builder.CloseElement();
    builder.AddMarkupContent(140, "\n                            ");
    builder.OpenElement(141, "tr");
    builder.AddMarkupContent(142, "<td class=\"text-bold\">Spins</td>\n                                ");
    builder.OpenElement(143, "td");
    // N0 formats the count with group separators and no decimals, following the current culture.
    builder.AddContent(144, ChosenGameSummary.Spins.ToString("N0"));
    builder.CloseElement();
    builder.CloseElement();
    builder.AddMarkupContent(145, "\n                            ");
    builder.OpenElement(146, "tr");
    builder.AddMarkupContent(147, "<td class=\"text-bold\"><div data-toggle=\"tooltip\" data-placement=\"top\" title=\"Return To Player\">RTP</div></td>\n                                ");
    builder.OpenElement(148, "td");
    // P1 multiplies by 100 and keeps one decimal, so an RTP of 0.955 displays as about 95.5%, with
    // spacing and symbol set by the current culture.
    builder.AddContent(149, ChosenGameSummary.RTP.ToString("P1"));
    builder.CloseElement();
    builder.CloseElement();
    builder.AddMarkupContent(150, "\n                            ");
    builder.OpenElement(151, "tr");
    builder.AddMarkupContent(152, "<td class=\"text-bold\"><div data-toggle=\"tooltip\" data-placement=\"top\" title=\"Weighted Return To Player\">W.RTP</div></td>\n                                ");
    builder.OpenElement(153, "td");
    // Both bands use strict comparisons. wRTP 0.95 falls in (0.93, 0.97) and gets table-success;
    // 0.93 or 0.97 exactly fail that test but lie in (0.90, 1.0), so they get table-warning; 0.90,
    // 1.0 and anything outside get table-danger.
    builder.AddAttribute(154, "class", 
                                 ChosenGameSummary.wRTP<0.97m &&
                                            ChosenGameSummary.wRTP>0.93m
                                     ? "table-success"
                                     :
                                    ChosenGameSummary.wRTP<1.0m &&
                                    ChosenGameSummary.wRTP>0.90m
                                    ?"table-warning":
                                    "table-danger"
    );
    builder.AddContent(155, ChosenGameSummary.wRTP.ToString("P1"));
    builder.CloseElement();
    builder.CloseElement();
    builder.AddMarkupContent(156, "\n                            ");
    builder.OpenElement(157, "tr");
    builder.AddMarkupContent(158, "<td class=\"text-bold\">Sessions</td>\n                                ");
    builder.OpenElement(159, "td");
    builder.AddContent(160, ChosenGameSummary.Sessions.ToString("N0"));
    builder.CloseElement();
    builder.CloseElement();
    builder.AddMarkupContent(161, "\n                            ");
    builder.OpenElement(162, "tr");
    builder.AddMarkupContent(163, "<td class=\"text-bold\"><div data-toggle=\"tooltip\" data-placement=\"top\" title=\"Average Bet\">Avg.Bet</div></td>\n                                ");
    builder.OpenElement(164, "td");
    builder.AddAttribute(165, "data-toggle", "tooltip");
    builder.AddAttribute(166, "data-placement", "top");
    builder.AddAttribute(167, "title", ChosenGameSummary.AvgBet.ToString()+" "+API.ServerCurrency.Code);
    builder.AddContent(168, this.CurrencyCalculator.RecalculateCurrencyCZK(ChosenGameSummary.AvgBet, API.ServerCurrency, API.ChosenCurrency).ToString(this.CurrencyCalculator.GetCurrencyString(API.ChosenCurrency)));
    builder.CloseElement();
    builder.CloseElement();
    builder.AddMarkupContent(169, "\n                            ");
    builder.OpenElement(170, "tr");
    builder.AddMarkupContent(171, "<td class=\"text-bold\">Spins per Session</td>\n                                ");
    builder.OpenElement(172, "td");
    // A zero Sessions count is replaced by 1, so the row shows Spins itself instead of dividing by
    // zero. Spins 1000 over 3 sessions shows 333.
    builder.AddContent(173, (ChosenGameSummary.Spins/(ChosenGameSummary.Sessions == 0 ? 1 : ChosenGameSummary.Sessions)).ToString("N0"));
    builder.CloseElement();
    builder.CloseElement();
    builder.CloseElement();
    builder.CloseElement();
    builder.CloseElement();
                            }

    builder.CloseElement();
    builder.CloseElement();
    builder.AddMarkupContent(174, "\n        \n\n        \n        \n        \n        ");
    builder.OpenElement(175, "div");
    builder.AddAttribute(176, "class", "col-xl-9 col-lg-12 col-md-12 col-sm-12");
    builder.OpenElement(177, "div");
    builder.AddAttribute(178, "class", "card");
    builder.OpenElement(179, "div");
    builder.AddAttribute(180, "class", "card-header");
    builder.AddMarkupContent(181, "<div class=\"card-title\">Cluster Statistics</div>\n                    \n                    ");
    builder.OpenElement(182, "div");
    builder.AddAttribute(183, "class", "float-right");
    builder.AddContent(184, "Up to ");
    // The cutoff label is yesterday by the server's local clock. It is always formatted with en-US
    // month names as the full month and two-digit day, whatever the page culture is.
    builder.AddContent(185, (DateTime.Now.AddDays(-1).Date).ToString("MMMM dd",new System.Globalization.CultureInfo("en-US")));
    builder.CloseElement();
    builder.CloseElement();

                            // The cluster card reuses IsLoadingTotal, so the totals card and this
                            // one show and hide their spinners together.
                            // BendStats_GameDetailClusters must be ready whenever
                            // ChosenGameSummary is.
                            if (IsLoadingTotal)
                    {
    builder.AddMarkupContent(186, "<row><div class=\"ml-auto d-flex flex-column  text-center\"><div class=\"spinner-border\"></div></div></row>");
                    }
                    else
                    {
    builder.OpenElement(187, "div");
    builder.AddAttribute(188, "class", "fc-view-container");
    // The generic argument fixes the row type, so Items, SortBy and RowTemplate must all use
    // BendStats_GameDetail_Cluster.
    builder.OpenComponent<Belvarel.Blazor.Components.EasyDataTableSortable<BRIVATIA.Bend.Database.Model.BendStats_GameDetail_Cluster>>(189);
    // The seven headers are in the same order as the seven SortBy selectors and the seven cells
    // the row template emits. Adding or moving a column means changing all three together.
    builder.AddAttribute(190, "Headers", new string[]{"Bet Cluster", "Spins", "Netto", "Bet", "Win","RTP","W.RTP"});
    builder.AddAttribute(191, "Items", BendStats_GameDetailClusters);
    builder.AddAttribute(192, "Title", "Game Clusters");
    builder.AddAttribute(193, "Id", "clusterTable");
    // The Win selector computes Bet minus Netto just like the displayed cell. Bet Cluster sorts by
    // ClusterMin only, so clusters that share a lower bound are not ordered by their upper bound.
    builder.AddAttribute(194, "SortBy", new System.Func<BRIVATIA.Bend.Database.Model.BendStats_GameDetail_Cluster, object>[]{
              (u) => u.ClusterMin,(u) => u.Spins,(u) => u.Netto,(u) => u.Bet,(u) => u.Bet-u.Netto,(u) => u.RTP,(u) => u.wRTP
    });
    // RowTemplate runs once per item, with context as the current cluster. Its sequence numbers
    // belong to the row fragment's own frames and do not clash with the outer builder's.
    builder.AddAttribute(195, "RowTemplate", new Microsoft.AspNetCore.Components.RenderFragment<BRIVATIA.Bend.Database.Model.BendStats_GameDetail_Cluster>((context) => (rowBuilder) => {
    rowBuilder.OpenElement(196, "tr");
    rowBuilder.OpenElement(197, "td");
    rowBuilder.AddMarkupContent(198, "\n                                    (");
    // Bounds are converted to the chosen currency but formatted with C2, the current culture's
    // currency pattern, rather than GetCurrencyString. The interval prints as open at the minimum
    // and closed at the maximum, e.g. bounds 10 and 20 print as (10.00;20.00] with the culture's
    // symbol.
    rowBuilder.AddContent(199, this.CurrencyCalculator.RecalculateCurrencyCZK(context.ClusterMin, API.ServerCurrency, API.ChosenCurrency).ToString("C2"));
    rowBuilder.AddContent(200, ";");
    rowBuilder.AddContent(201, this.CurrencyCalculator.RecalculateCurrencyCZK(context.ClusterMax, API.ServerCurrency, API.ChosenCurrency).ToString("C2"));
    rowBuilder.AddMarkupContent(202, "]\n                                ");
    rowBuilder.CloseElement();
    rowBuilder.AddMarkupContent(203, "\n                                ");
    rowBuilder.OpenElement(204, "td");
    rowBuilder.AddContent(205, context.Spins.ToString("N0"));
    rowBuilder.CloseElement();
    rowBuilder.AddMarkupContent(206, "\n                                ");
    rowBuilder.OpenElement(207, "td");
    rowBuilder.AddAttribute(208, "data-toggle", "tooltip");
    rowBuilder.AddAttribute(209, "data-placement", "top");
    rowBuilder.AddAttribute(210, "title", context.Netto.ToString()+" "+API.ServerCurrency.Code);
    // As in the totals table, the tooltip keeps the unconverted server-currency Netto, and the
    // cell shows the converted value.
    rowBuilder.AddContent(211, this.CurrencyCalculator.RecalculateCurrencyCZK(context.Netto, API.ServerCurrency, API.ChosenCurrency).ToString(this.CurrencyCalculator.GetCurrencyString(API.ChosenCurrency)));
    rowBuilder.CloseElement();
    rowBuilder.AddMarkupContent(212, "\n                                ");
    rowBuilder.OpenElement(213, "td");
    rowBuilder.AddAttribute(214, "data-toggle", "tooltip");
    rowBuilder.AddAttribute(215, "data-placement", "top");
    rowBuilder.AddAttribute(216, "title", context.Bet.ToString()+" "+API.ServerCurrency.Code);
    rowBuilder.AddContent(217, this.CurrencyCalculator.RecalculateCurrencyCZK(context.Bet, API.ServerCurrency, API.ChosenCurrency).ToString(this.CurrencyCalculator.GetCurrencyString(API.ChosenCurrency)));
    rowBuilder.CloseElement();
    rowBuilder.AddMarkupContent(218, "\n                                ");
    rowBuilder.OpenElement(219, "td");
    rowBuilder.AddAttribute(220, "data-toggle", "tooltip");
    rowBuilder.AddAttribute(221, "data-placement", "top");
    rowBuilder.AddAttribute(222, "title", (context.Bet-context.Netto).ToString()+" "+API.ServerCurrency.Code);
    // The cluster's Win is derived here as Bet minus Netto, matching the sort selector for that
    // column.
    rowBuilder.AddContent(223, this.CurrencyCalculator.RecalculateCurrencyCZK(context.Bet-context.Netto, API.ServerCurrency, API.ChosenCurrency).ToString(this.CurrencyCalculator.GetCurrencyString(API.ChosenCurrency)));
    rowBuilder.CloseElement();
    rowBuilder.AddMarkupContent(224, "\n                                \n                                ");
    rowBuilder.OpenElement(225, "td");
    // This per-cluster RTP cell uses the same strict bands as the totals W.RTP cell: (0.93, 0.97)
    // for success, (0.90, 1.0) for warning, and otherwise danger. The W.RTP cell next to it gets
    // no colour class.
    rowBuilder.AddAttribute(226, "class", 
                                 context.RTP<0.97m &&
                                            context.RTP>0.93m
                                     ? "table-success"
                                     :
                                    context.RTP<1.0m &&
                                    context.RTP>0.90m
                                    ?"table-warning":
                                    "table-danger"
    );
    rowBuilder.AddContent(227, context.RTP.ToString("P1"));
    rowBuilder.CloseElement();
    rowBuilder.AddMarkupContent(228, "\n                                ");
    rowBuilder.OpenElement(229, "td");
    rowBuilder.AddContent(230, context.wRTP.ToString("P1"));
    rowBuilder.CloseElement();
    rowBuilder.CloseElement();
}
));
    builder.CloseComponent();
    builder.CloseElement();
                    }

    builder.CloseElement();
    builder.CloseElement();
    builder.CloseElement();
    builder.CloseElement();
        }
        /// <summary>
        /// API supplies ServerCurrency, the currency the stored amounts are in, and ChosenCurrency,
        /// the display currency. Every converted money value on the page depends on both being set
        /// at render time.
        /// </summary>
        [global::Microsoft.AspNetCore.Components.InjectAttribute] private API API { get; set; }
        [global::Microsoft.AspNetCore.Components.InjectAttribute] private NavigationManager NavigationManager { get; set; }
    }
}
