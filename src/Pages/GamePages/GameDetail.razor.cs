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
    /// SelectedGame is optional. On the bare route it stays unset, so no game option gets the
    /// selected attribute and the list shows the first "Choose game" entry.
    /// </summary>
    [Route("/gameDetail")]
    [Route("/gameDetail/{SelectedGame}")]
    public class GameDetail : GameDetailPage
    {
        
        /// <summary>
        /// Builds the page by hand against the render tree. Sequence numbers must stay constant for
        /// each source position so the diff can match nodes between renders. Reusing or renumbering
        /// them makes elements get replaced instead of updated.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
    __builder.OpenElement(0, "section");
    __builder.AddAttribute(1, "class", "content");
    __builder.OpenElement(2, "div");
    __builder.AddAttribute(3, "class", "row");
    __builder.OpenElement(4, "div");
    __builder.AddAttribute(5, "class", "col-12");
    __builder.OpenElement(6, "div");
    __builder.AddAttribute(7, "class", "card");
    __builder.OpenElement(8, "div");
    __builder.AddAttribute(9, "class", "card-header");
    __builder.OpenElement(10, "input");
    __builder.AddAttribute(11, "type", "hidden");
    __builder.AddAttribute(12, "id", "selectedIntervalNoTime");
    // This hidden input has no visible control of its own. Selectedinterval only changes when a
    // change event fires on this input, so code that writes the value must also raise that event.
    __builder.AddAttribute(13, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(Selectedinterval));
    __builder.AddAttribute(14, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => Selectedinterval = __value, Selectedinterval));
    // Tells the diff that the "value" attribute is updated by the element itself. This keeps user
    // or script edits from being overwritten until the bound property changes.
    __builder.SetUpdatesAttributeName("value");
    __builder.CloseElement();
    __builder.AddMarkupContent(15, "\n                    ");
    __builder.AddMarkupContent(16, "<button type=\"button\" class=\"btn btn-default float-right\" id=\"daterange-btn-games-no-time\"><i class=\"far fa-calendar-alt\"></i>&nbsp;\n                        <span></span>\n                        <i class=\"fas fa-caret-down\"></i></button>\n                    ");
    __builder.OpenElement(17, "div");
    __builder.AddAttribute(18, "class", "d-flex flex-column float-left");
    __builder.OpenElement(19, "select");
    __builder.AddAttribute(20, "class", "form-control");
    __builder.AddAttribute(21, "id", "gameDetailSelect");
    __builder.AddAttribute(22, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(GameNameSelect));
    __builder.AddAttribute(23, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => GameNameSelect = __value, GameNameSelect));
    __builder.SetUpdatesAttributeName("value");
    __builder.OpenElement(24, "option");
    __builder.AddAttribute(25, "value", "ChooseGame");
    __builder.AddContent(26, "Choose game");
    __builder.CloseElement();

                                    // GamesList must not be null here, or the loop throws during
                                    // render. An empty list leaves only the "Choose game" option.
                                    foreach (Game c in GamesList)
                                    {
                                        // Only the entry equal to SelectedGame gets the selected
                                        // attribute. If no name matches exactly (case-sensitive),
                                        // nothing is preselected.
                                        if (c.Name != SelectedGame)
                                        {
    __builder.OpenElement(27, "option");
    __builder.AddAttribute(28, "value", c.Name);
    // The option value keeps the raw name, which GameNameSelect receives. Only the visible label
    // is reformatted by FromCamelCase.
    __builder.AddContent(29, Belvarel.Blazor.Components.Extensions.FromCamelCase(c.Name));
    __builder.CloseElement();
                                            }
                                            else
                                            {
    __builder.OpenElement(30, "option");
    __builder.AddAttribute(31, "selected", "selected");
    __builder.AddAttribute(32, "value", SelectedGame);
    __builder.AddContent(33, Belvarel.Blazor.Components.Extensions.FromCamelCase(SelectedGame));
    __builder.CloseElement();
                                            }
                                        }

    __builder.CloseElement();
    __builder.CloseElement();
    __builder.AddMarkupContent(34, "\n                    ");
    __builder.OpenElement(35, "div");
    __builder.AddAttribute(36, "class", "d-flex flex-column float-right");
    __builder.OpenElement(37, "select");
    __builder.AddAttribute(38, "class", "form-control");
    __builder.AddAttribute(39, "id", "playerStatisticsTimeIntervalSelect");
    __builder.AddAttribute(40, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(GameStatisticsTimeIntervalSelect));
    __builder.AddAttribute(41, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => GameStatisticsTimeIntervalSelect = __value, GameStatisticsTimeIntervalSelect));
    __builder.SetUpdatesAttributeName("value");
    __builder.OpenElement(42, "option");
    __builder.AddAttribute(43, "value", GameTimeInterval.Date);
    __builder.AddContent(44, "Per Day");
    __builder.CloseElement();
    __builder.AddMarkupContent(45, "\n                            ");
    __builder.OpenElement(46, "option");
    __builder.AddAttribute(47, "value", GameTimeInterval.Week);
    __builder.AddContent(48, "Per Week");
    __builder.CloseElement();
    __builder.AddMarkupContent(49, "\n                            ");
    __builder.OpenElement(50, "option");
    __builder.AddAttribute(51, "value", GameTimeInterval.Month);
    __builder.AddContent(52, "Per Month");
    __builder.CloseElement();
    __builder.CloseElement();
    __builder.CloseElement();
    __builder.AddMarkupContent(53, "\n                    \n                    ");
    __builder.OpenElement(54, "div");
    __builder.AddAttribute(55, "class", "d-flex flex-column float-right");
    __builder.OpenElement(56, "select");
    __builder.AddAttribute(57, "class", "form-control");
    __builder.AddAttribute(58, "id", "playerStatisticsSelect");
    __builder.AddAttribute(59, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(GameStatisticsSelect));
    __builder.AddAttribute(60, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => GameStatisticsSelect = __value, GameStatisticsSelect));
    __builder.SetUpdatesAttributeName("value");
    __builder.OpenElement(61, "option");
    __builder.AddAttribute(62, "value", GameStatisticsType.Bet);
    __builder.AddContent(63, "Bet");
    __builder.CloseElement();
    __builder.AddMarkupContent(64, "\n                            ");
    __builder.OpenElement(65, "option");
    __builder.AddAttribute(66, "value", GameStatisticsType.Netto);
    __builder.AddContent(67, "Netto");
    __builder.CloseElement();
    __builder.AddMarkupContent(68, "\n                            ");
    __builder.OpenElement(69, "option");
    __builder.AddAttribute(70, "value", GameStatisticsType.Sessions);
    __builder.AddContent(71, "Sessions");
    __builder.CloseElement();
    __builder.AddMarkupContent(72, "\n                            ");
    __builder.OpenElement(73, "option");
    __builder.AddAttribute(74, "value", GameStatisticsType.Players);
    __builder.AddContent(75, "Players");
    __builder.CloseElement();
    __builder.AddMarkupContent(76, "\n                            ");
    __builder.OpenElement(77, "option");
    __builder.AddAttribute(78, "value", GameStatisticsType.Spins);
    __builder.AddContent(79, "Spins");
    __builder.CloseElement();
    __builder.CloseElement();
    __builder.CloseElement();
    __builder.CloseElement();
    __builder.AddMarkupContent(80, "\n                ");
    __builder.OpenElement(81, "div");
    __builder.AddAttribute(82, "class", "fc-view-container");
    __builder.OpenElement(83, "div");
    __builder.AddAttribute(84, "class", "card-body");
    __builder.OpenElement(85, "div");
    __builder.AddAttribute(86, "class", "row");
    __builder.OpenElement(87, "h3");
    __builder.AddContent(88, chosenStatistic);
    __builder.CloseElement();
    __builder.CloseElement();

                                    // The chart container exists in the DOM only while
                                    // IsLoadingGraph is false. Anything that draws into
                                    // "chart-games" has to run after the render that clears the
                                    // flag, because setting the flag again removes the element and
                                    // the drawn chart with it.
                                    if (IsLoadingGraph)
                                    {
    __builder.AddMarkupContent(89, "<div class=\"ml-auto d-flex flex-column  text-center\"><div class=\"spinner-border\"></div></div>");
                                    }
                                    else
                                    {
    __builder.AddMarkupContent(90, "<div class=\"position-relative mb-4\" id=\"chart-games\" data-height=\"220\"></div>");
    __builder.OpenElement(91, "div");
    __builder.AddAttribute(92, "class", "d-flex flex-row justify-content-end");
    __builder.OpenElement(93, "span");
    __builder.AddAttribute(94, "class", "mr-2");
    __builder.AddContent(95, SelectedGame);
    __builder.CloseElement();
    __builder.CloseElement();
                                    }

    __builder.CloseElement();
    __builder.CloseElement();
    __builder.CloseElement();
    __builder.CloseElement();
    __builder.AddMarkupContent(96, "\n        ");
    __builder.OpenElement(97, "div");
    __builder.AddAttribute(98, "class", "col-xl-3 col-lg-12 col-md-12 col-sm-12");
    __builder.OpenElement(99, "div");
    __builder.AddAttribute(100, "class", "card");
    __builder.AddMarkupContent(101, "<div class=\"card-header\"><div class=\"card-title\">Total</div></div>");

                            if (IsLoadingTotal)
                            {
    __builder.AddMarkupContent(102, "<row><div class=\"ml-auto d-flex flex-column  text-center\"><div class=\"spinner-border\"></div></div></row>");
                            }
                            else
                            {
    __builder.OpenElement(103, "div");
    __builder.AddAttribute(104, "class", "card-body");
    __builder.OpenElement(105, "table");
    __builder.AddAttribute(106, "id", "gameDetailTable");
    __builder.AddAttribute(107, "class", "table table-responsive table-bordered table-striped table-wraplastcol");
    __builder.OpenElement(108, "tbody");
    __builder.OpenElement(109, "tr");
    __builder.AddMarkupContent(110, "<td class=\"text-bold\">Netto</td>\n                                ");
    __builder.OpenElement(111, "td");
    __builder.AddAttribute(112, "data-toggle", "tooltip");
    __builder.AddAttribute(113, "data-placement", "top");
    // The tooltip shows the unconverted amount in the server currency. The cell text shows the
    // same amount converted to the chosen currency, so staff can compare the two.
    __builder.AddAttribute(114, "title", ChosenGameSummary.Netto.ToString()+" "+API.ServerCurrency.Code);
    __builder.AddContent(115, this.CurrencyCalculator.RecalculateCurrencyCZK(ChosenGameSummary.Netto, API.ServerCurrency, API.ChosenCurrency).ToString(this.CurrencyCalculator.GetCurrencyString(API.ChosenCurrency)));
    __builder.CloseElement();
    __builder.CloseElement();
    __builder.AddMarkupContent(116, "\n                            ");
    __builder.OpenElement(117, "tr");
    __builder.AddMarkupContent(118, "<td class=\"text-bold\">Bet</td>\n                                ");
    __builder.OpenElement(119, "td");
    __builder.AddAttribute(120, "data-toggle", "tooltip");
    __builder.AddAttribute(121, "data-placement", "top");
    __builder.AddAttribute(122, "title", ChosenGameSummary.Bet.ToString()+" "+API.ServerCurrency.Code);
    __builder.AddContent(123, this.CurrencyCalculator.RecalculateCurrencyCZK(ChosenGameSummary.Bet, API.ServerCurrency, API.ChosenCurrency).ToString(this.CurrencyCalculator.GetCurrencyString(API.ChosenCurrency)));
    __builder.CloseElement();
    __builder.CloseElement();
    __builder.AddMarkupContent(124, "\n                            ");
    __builder.OpenElement(125, "tr");
    __builder.AddMarkupContent(126, "<td class=\"text-bold\">Win</td>\n                                ");
    __builder.OpenElement(127, "td");
    __builder.AddAttribute(128, "data-toggle", "tooltip");
    __builder.AddAttribute(129, "data-placement", "top");
    // Win is not stored. It is derived as Bet minus Netto, for example Bet 1000 and Netto 50 give
    // Win 950. The sign convention of Netto therefore decides this value.
    __builder.AddAttribute(130, "title", (ChosenGameSummary.Bet-ChosenGameSummary.Netto).ToString()+" "+API.ServerCurrency.Code);
    __builder.AddContent(131, this.CurrencyCalculator.RecalculateCurrencyCZK(ChosenGameSummary.Bet-ChosenGameSummary.Netto, API.ServerCurrency, API.ChosenCurrency).ToString(this.CurrencyCalculator.GetCurrencyString(API.ChosenCurrency)));
    __builder.CloseElement();
    __builder.CloseElement();
    __builder.AddMarkupContent(132, "\n                            ");
    __builder.OpenElement(133, "tr");
    __builder.AddMarkupContent(134, "<td class=\"text-bold\">Jackpot</td>\n                                ");
    __builder.OpenElement(135, "td");
    __builder.AddAttribute(136, "data-toggle", "tooltip");
    __builder.AddAttribute(137, "data-placement", "top");
    __builder.AddAttribute(138, "title", ChosenGameSummary.Jackpot.ToString()+" "+API.ServerCurrency.Code);
    __builder.AddContent(139, this.CurrencyCalculator.RecalculateCurrencyCZK(ChosenGameSummary.Jackpot, API.ServerCurrency, API.ChosenCurrency).ToString(this.CurrencyCalculator.GetCurrencyString(API.ChosenCurrency)));
    __builder.CloseElement();
    __builder.CloseElement();
    __builder.AddMarkupContent(140, "\n                            ");
    __builder.OpenElement(141, "tr");
    __builder.AddMarkupContent(142, "<td class=\"text-bold\">Spins</td>\n                                ");
    __builder.OpenElement(143, "td");
    __builder.AddContent(144, ChosenGameSummary.Spins.ToString("N0"));
    __builder.CloseElement();
    __builder.CloseElement();
    __builder.AddMarkupContent(145, "\n                            ");
    __builder.OpenElement(146, "tr");
    __builder.AddMarkupContent(147, "<td class=\"text-bold\"><div data-toggle=\"tooltip\" data-placement=\"top\" title=\"Return To Player\">RTP</div></td>\n                                ");
    __builder.OpenElement(148, "td");
    __builder.AddContent(149, ChosenGameSummary.RTP.ToString("P1"));
    __builder.CloseElement();
    __builder.CloseElement();
    __builder.AddMarkupContent(150, "\n                            ");
    __builder.OpenElement(151, "tr");
    __builder.AddMarkupContent(152, "<td class=\"text-bold\"><div data-toggle=\"tooltip\" data-placement=\"top\" title=\"Weighted Return To Player\">W.RTP</div></td>\n                                ");
    __builder.OpenElement(153, "td");
    // Colour bands on wRTP use exclusive bounds. Strictly between 0.93 and 0.97 is success.
    // Otherwise strictly between 0.90 and 1.0 is warning, and everything else is danger. Worked
    // edges: 0.93 and 0.97 give warning, while 0.90 and 1.00 give danger.
    __builder.AddAttribute(154, "class", 
                                 ChosenGameSummary.wRTP<0.97m &&
                                            ChosenGameSummary.wRTP>0.93m
                                     ? "table-success"
                                     :
                                    ChosenGameSummary.wRTP<1.0m &&
                                    ChosenGameSummary.wRTP>0.90m
                                    ?"table-warning":
                                    "table-danger"
    );
    __builder.AddContent(155, ChosenGameSummary.wRTP.ToString("P1"));
    __builder.CloseElement();
    __builder.CloseElement();
    __builder.AddMarkupContent(156, "\n                            ");
    __builder.OpenElement(157, "tr");
    __builder.AddMarkupContent(158, "<td class=\"text-bold\">Sessions</td>\n                                ");
    __builder.OpenElement(159, "td");
    __builder.AddContent(160, ChosenGameSummary.Sessions.ToString("N0"));
    __builder.CloseElement();
    __builder.CloseElement();
    __builder.AddMarkupContent(161, "\n                            ");
    __builder.OpenElement(162, "tr");
    __builder.AddMarkupContent(163, "<td class=\"text-bold\"><div data-toggle=\"tooltip\" data-placement=\"top\" title=\"Average Bet\">Avg.Bet</div></td>\n                                ");
    __builder.OpenElement(164, "td");
    __builder.AddAttribute(165, "data-toggle", "tooltip");
    __builder.AddAttribute(166, "data-placement", "top");
    __builder.AddAttribute(167, "title", ChosenGameSummary.AvgBet.ToString()+" "+API.ServerCurrency.Code);
    __builder.AddContent(168, this.CurrencyCalculator.RecalculateCurrencyCZK(ChosenGameSummary.AvgBet, API.ServerCurrency, API.ChosenCurrency).ToString(this.CurrencyCalculator.GetCurrencyString(API.ChosenCurrency)));
    __builder.CloseElement();
    __builder.CloseElement();
    __builder.AddMarkupContent(169, "\n                            ");
    __builder.OpenElement(170, "tr");
    __builder.AddMarkupContent(171, "<td class=\"text-bold\">Spins per Session</td>\n                                ");
    __builder.OpenElement(172, "td");
    // A session count of zero is replaced by 1 to avoid dividing by zero. For example, 1000 spins
    // with 0 sessions displays 1000 rather than failing.
    __builder.AddContent(173, (ChosenGameSummary.Spins/(ChosenGameSummary.Sessions == 0 ? 1 : ChosenGameSummary.Sessions)).ToString("N0"));
    __builder.CloseElement();
    __builder.CloseElement();
    __builder.CloseElement();
    __builder.CloseElement();
    __builder.CloseElement();
                            }

    __builder.CloseElement();
    __builder.CloseElement();
    __builder.AddMarkupContent(174, "\n        \n\n        \n        \n        \n        ");
    __builder.OpenElement(175, "div");
    __builder.AddAttribute(176, "class", "col-xl-9 col-lg-12 col-md-12 col-sm-12");
    __builder.OpenElement(177, "div");
    __builder.AddAttribute(178, "class", "card");
    __builder.OpenElement(179, "div");
    __builder.AddAttribute(180, "class", "card-header");
    __builder.AddMarkupContent(181, "<div class=\"card-title\">Cluster Statistics</div>\n                    \n                    ");
    __builder.OpenElement(182, "div");
    __builder.AddAttribute(183, "class", "float-right");
    __builder.AddContent(184, "Up to ");
    // The label is yesterday's date from the browser's local clock, always formatted with en-US
    // month names, for example "March 04". It does not follow the selected interval.
    __builder.AddContent(185, (DateTime.Now.AddDays(-1).Date).ToString("MMMM dd",new System.Globalization.CultureInfo("en-US")));
    __builder.CloseElement();
    __builder.CloseElement();

                            // The cluster table shares IsLoadingTotal with the totals card, so
                            // both show a spinner and both reappear together.
                            if (IsLoadingTotal)
                    {
    __builder.AddMarkupContent(186, "<row><div class=\"ml-auto d-flex flex-column  text-center\"><div class=\"spinner-border\"></div></div></row>");
                    }
                    else
                    {
    __builder.OpenElement(187, "div");
    __builder.AddAttribute(188, "class", "fc-view-container");
    __builder.OpenComponent<Belvarel.Blazor.Components.EasyDataTableSortable<BRIVATIA.Bend.Database.Model.BendStats_GameDetail_Cluster>>(189);
    // Headers and SortFunctions are matched by position. Adding, removing or reordering a column
    // means changing both arrays and the RowTemplate cells in the same order.
    __builder.AddAttribute(190, "Headers", new string[]{"Bet Cluster", "Spins", "Netto", "Bet", "Win","RTP","W.RTP"});
    __builder.AddAttribute(191, "Items", BendStats_GameDetailClusters);
    __builder.AddAttribute(192, "Title", "Game Clusters");
    __builder.AddAttribute(193, "Id", "clusterTable");
    // The cluster column sorts by ClusterMin only. Win is sorted by the same Bet minus Netto
    // expression that the cell displays, so sorting and display agree.
    __builder.AddAttribute(194, "SortBy", new System.Func<BRIVATIA.Bend.Database.Model.BendStats_GameDetail_Cluster, object>[]{
              (u) => u.ClusterMin,(u) => u.Spins,(u) => u.Netto,(u) => u.Bet,(u) => u.Bet-u.Netto,(u) => u.RTP,(u) => u.wRTP
    });
    __builder.AddAttribute(195, "RowTemplate", new Microsoft.AspNetCore.Components.RenderFragment<BRIVATIA.Bend.Database.Model.BendStats_GameDetail_Cluster>((context) => (__builder2) => {
    __builder2.OpenElement(196, "tr");
    __builder2.OpenElement(197, "td");
    // Writes the bucket as "(min;max]". Each bound is converted to the chosen currency but
    // formatted with "C2", which takes its symbol from the current culture rather than from
    // GetCurrencyString as the other money cells do.
    __builder2.AddMarkupContent(198, "\n                                    (");
    __builder2.AddContent(199, this.CurrencyCalculator.RecalculateCurrencyCZK(context.ClusterMin, API.ServerCurrency, API.ChosenCurrency).ToString("C2"));
    __builder2.AddContent(200, ";");
    __builder2.AddContent(201, this.CurrencyCalculator.RecalculateCurrencyCZK(context.ClusterMax, API.ServerCurrency, API.ChosenCurrency).ToString("C2"));
    __builder2.AddMarkupContent(202, "]\n                                ");
    __builder2.CloseElement();
    __builder2.AddMarkupContent(203, "\n                                ");
    __builder2.OpenElement(204, "td");
    __builder2.AddContent(205, context.Spins.ToString("N0"));
    __builder2.CloseElement();
    __builder2.AddMarkupContent(206, "\n                                ");
    __builder2.OpenElement(207, "td");
    __builder2.AddAttribute(208, "data-toggle", "tooltip");
    __builder2.AddAttribute(209, "data-placement", "top");
    __builder2.AddAttribute(210, "title", context.Netto.ToString()+" "+API.ServerCurrency.Code);
    __builder2.AddContent(211, this.CurrencyCalculator.RecalculateCurrencyCZK(context.Netto, API.ServerCurrency, API.ChosenCurrency).ToString(this.CurrencyCalculator.GetCurrencyString(API.ChosenCurrency)));
    __builder2.CloseElement();
    __builder2.AddMarkupContent(212, "\n                                ");
    __builder2.OpenElement(213, "td");
    __builder2.AddAttribute(214, "data-toggle", "tooltip");
    __builder2.AddAttribute(215, "data-placement", "top");
    __builder2.AddAttribute(216, "title", context.Bet.ToString()+" "+API.ServerCurrency.Code);
    __builder2.AddContent(217, this.CurrencyCalculator.RecalculateCurrencyCZK(context.Bet, API.ServerCurrency, API.ChosenCurrency).ToString(this.CurrencyCalculator.GetCurrencyString(API.ChosenCurrency)));
    __builder2.CloseElement();
    __builder2.AddMarkupContent(218, "\n                                ");
    __builder2.OpenElement(219, "td");
    __builder2.AddAttribute(220, "data-toggle", "tooltip");
    __builder2.AddAttribute(221, "data-placement", "top");
    __builder2.AddAttribute(222, "title", (context.Bet-context.Netto).ToString()+" "+API.ServerCurrency.Code);
    __builder2.AddContent(223, this.CurrencyCalculator.RecalculateCurrencyCZK(context.Bet-context.Netto, API.ServerCurrency, API.ChosenCurrency).ToString(this.CurrencyCalculator.GetCurrencyString(API.ChosenCurrency)));
    __builder2.CloseElement();
    __builder2.AddMarkupContent(224, "\n                                \n                                ");
    __builder2.OpenElement(225, "td");
    // In cluster rows the bands colour plain RTP, while in the totals table they colour wRTP. The
    // thresholds and exclusive bounds are the same. The wRTP cell in cluster rows is not coloured.
    __builder2.AddAttribute(226, "class", 
                                 context.RTP<0.97m &&
                                            context.RTP>0.93m
                                     ? "table-success"
                                     :
                                    context.RTP<1.0m &&
                                    context.RTP>0.90m
                                    ?"table-warning":
                                    "table-danger"
    );
    __builder2.AddContent(227, context.RTP.ToString("P1"));
    __builder2.CloseElement();
    __builder2.AddMarkupContent(228, "\n                                ");
    __builder2.OpenElement(229, "td");
    __builder2.AddContent(230, context.wRTP.ToString("P1"));
    __builder2.CloseElement();
    __builder2.CloseElement();
}
));
    __builder.CloseComponent();
    __builder.CloseElement();
                    }

    __builder.CloseElement();
    __builder.CloseElement();
    __builder.CloseElement();
    __builder.CloseElement();
        }
        /// <summary>
        /// Supplies ServerCurrency and ChosenCurrency for every conversion and tooltip on the page.
        /// Both are read at render time, so changing the chosen currency only shows up after a
        /// re-render.
        /// </summary>
        [global::Microsoft.AspNetCore.Components.InjectAttribute] private API API { get; set; }
        [global::Microsoft.AspNetCore.Components.InjectAttribute] private NavigationManager NavigationManager { get; set; }
    }
}
