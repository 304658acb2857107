/*
 * Renders an admin page for browsing sessions. The top card lists sessions through a filter row
 * for session ID, player ID, start-time range, game and casino. Below it are a detail card for one
 * chosen session with its table of rounds, and a detail card for one chosen round with a per-game
 * result view. Submit calls RefreshData, a session row calls SessionDetail and a round row or the
 * Previous/Next buttons call RoundDetail. Each render then reads the chosen session, round list
 * and round result objects that live on the base page. Visible amounts are converted to the chosen
 * currency, and most tooltips keep the stored value.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using BRIVATIA.Bend.Admin.Shared.Cards;
using BRIVATIA.Bend.Database.Model;
using BRIVATIA.Bend.Admin.Shared.Components;
using System.Text.Json;
using System.IO;
using BRIVATIA.Bend.Shared.Models;
using Newtonsoft.Json.Linq;
using Belvarel.Blazor.Components;
using BRIVATIA.Games.Abstractions;
using Round = BRIVATIA.Bend.Database.Model.Round;

namespace BRIVATIA.Bend.Admin.Pages.Sessions
{
    /// <summary>
    /// Three routes let the page open bare, with a session segment, or with a session and a round
    /// segment. Blazor assigns each segment to the component parameter of the same name, and the
    /// segments carry no type constraint, so they arrive as strings.
    /// </summary>
    [Route("/sessionsOpen")]
    [Route("/sessionsOpen/{sid}")]
    [Route("/sessionsOpen/{sid}/{roundid}")]
    public class SessionsOpen : SessionsOpenPage
    {
        /// <summary>
        /// Supplies ServerCurrency and ChosenCurrency, which every amount conversion and tooltip
        /// below reads.
        /// </summary>
        [Inject] private API API { get; set; }

        [Inject] private CurrencyCalculator CurrencyCalculator { get; set; }

        [Inject] private NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Blazor calls this on every render and the whole tree is rebuilt from current state each
        /// time. The currency conversions, casino lookups and JSON parsing below therefore repeat
        /// on every render, not once per data load.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Converts an amount stored in the server currency into API.ChosenCurrency with
            // RecalculateCurrencyCZK. It then formats the result with the format string that
            // GetCurrencyString returns for the chosen currency. Every amount shown in a cell goes
            // through this, so the cell text can differ from the stored number when the two
            // currencies differ.
            string Money(decimal value) =>
                CurrencyCalculator.RecalculateCurrencyCZK(value, API.ServerCurrency, API.ChosenCurrency)
                    .ToString(CurrencyCalculator.GetCurrencyString(API.ChosenCurrency));

            // Shows the amount without conversion, using decimal's default ToString followed by a
            // space and the server currency code. Only the round detail tooltips use it. The
            // session card and round table tooltips pass the bare decimal with no currency code.
            string ServerMoney(decimal value) => value.ToString() + " " + API.ServerCurrency.Code;

            // This section stays open until the final CloseElement of the method. Each OpenElement
            // and OpenComponent needs a matching close, or everything after it nests one level
            // off. The integer before each frame is a fixed sequence number per source position
            // that the diffing uses. A loop may reuse one, but two different positions must never
            // share a number.
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "content");

            // Session list card
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card card-default");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card-header");
            builder.AddMarkupContent(6, "<div class=\"card-title\">Sessions</div>\n            ");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "card-tools");
            builder.OpenElement(9, "button");
            builder.AddAttribute(10, "id", "widget-session-list");
            builder.AddAttribute(11, "type", "button");
            builder.AddAttribute(12, "class", "btn btn-tool");
            builder.AddAttribute(13, "data-card-widget", "collapse");
            // The data-card-widget attribute is left to the page's card script for the collapse
            // itself. The Blazor onclick additionally calls CloseAndDeleteOthers on the same
            // click.
            builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CloseAndDeleteOthers()));
            builder.AddMarkupContent(15, "<i class=\"fas fa-minus\"></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(16, "\n        \n        ");
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "card-body");
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "row");
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "col-12");
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "card");
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "card-header");
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "row");

            // Session filter
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "col-md-3");
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "form-group");
            builder.AddMarkupContent(33, "<label>Session ID</label>\n                                        ");
            builder.OpenElement(34, "input");
            builder.AddAttribute(35, "class", "form");
            builder.AddAttribute(36, "style", "width: 100%;");
            builder.AddAttribute(37, "id", "sessionID");
            builder.AddAttribute(38, "placeholder", "Session ID");
            // Hand-written two-way binding. The value attribute renders the current SessionSelect
            // and the onchange binder writes the typed text back. SetUpdatesAttributeName tells
            // the renderer that this handler owns value, so it keeps the DOM and the field in
            // step. The field updates on change, not on each keystroke.
            builder.AddAttribute(39, "value", BindConverter.FormatValue(SessionSelect));
            builder.AddAttribute(40, "onchange", EventCallback.Factory.CreateBinder(this, value => SessionSelect = value, SessionSelect));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(41, "\n                                \n                                ");

            // Player filter
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "col-md-2");
            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "form-group");
            builder.AddMarkupContent(46, "<label>Player ID</label>\n                                        ");
            builder.OpenElement(47, "input");
            builder.AddAttribute(48, "class", "form");
            builder.AddAttribute(49, "style", "width: 100%;");
            builder.AddAttribute(50, "id", "playerID");
            builder.AddAttribute(51, "placeholder", "Player ID");
            // Binds as text, so a non-numeric player ID is stored exactly as typed and no parse
            // error can arise at this point.
            builder.AddAttribute(52, "value", BindConverter.FormatValue(PlayerSelectString));
            builder.AddAttribute(53, "onchange", EventCallback.Factory.CreateBinder(this, value => PlayerSelectString = value, PlayerSelectString));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(54, "\n                                \n                                \n                                ");

            // Start time range
            builder.AddMarkupContent(55, "<div class=\"d-flex flex-column float-left\"><label>Time Start</label>\n\n                                    <button type=\"button\" class=\"btn btn-default float-right\" id=\"daterange-btn-sessions-open\"><i class=\"far fa-calendar-alt\"></i>&nbsp;\n                                        <span></span>\n                                        <i class=\"fas fa-caret-down\"></i></button></div>\n                                ");
            builder.OpenElement(56, "input");
            builder.AddAttribute(57, "type", "hidden");
            builder.AddAttribute(58, "id", "selectedInterval");
            builder.AddAttribute(59, "value", BindConverter.FormatValue(SelectedInterval));
            // SelectedInterval changes only when a change event fires on this hidden input.
            // Assigning an input's value from script raises no event, so whatever sets it has to
            // dispatch change itself.
            builder.AddAttribute(60, "onchange", EventCallback.Factory.CreateBinder(this, value => SelectedInterval = value, SelectedInterval));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(61, "\n\n\n                                ");

            // Game filter
            builder.OpenElement(62, "div");
            builder.AddAttribute(63, "class", "d-flex flex-column float-left");
            builder.AddMarkupContent(64, "<label>Game</label>\n                                    ");
            builder.OpenElement(65, "select");
            builder.AddAttribute(66, "class", "form-control");
            builder.AddAttribute(67, "id", "sessionGameSelect");
            builder.AddAttribute(68, "value", BindConverter.FormatValue(GameNameSelect));
            builder.AddAttribute(69, "onchange", EventCallback.Factory.CreateBinder(this, value => GameNameSelect = value, GameNameSelect));
            builder.SetUpdatesAttributeName("value");
            builder.OpenElement(70, "option");
            // Unlike the casino list's "0", the All option carries a value attribute with no
            // content. Choosing it binds an empty string into GameNameSelect.
            builder.AddAttribute(71, "value");
            builder.AddContent(72, "All");
            builder.CloseElement();
            // Each option's value is the raw game Name and only its label goes through
            // FromCamelCase. GameNameSelect therefore always holds the raw name, never the
            // displayed text.
            foreach (var game in GamesList)
            {
                builder.OpenElement(73, "option");
                builder.AddAttribute(74, "value", game.Name);
                builder.AddContent(75, Belvarel.Blazor.Components.Extensions.FromCamelCase(game.Name));
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(76, "\n\n                                ");

            // Casino filter
            builder.OpenElement(77, "div");
            builder.AddAttribute(78, "class", "d-flex flex-column float-left");
            builder.AddMarkupContent(79, "<label>Casino</label>\n                                    ");
            builder.OpenElement(80, "select");
            builder.AddAttribute(81, "class", "form-control");
            builder.AddAttribute(82, "id", "sessionCasinoSelect");
            builder.AddAttribute(83, "value", BindConverter.FormatValue(CasinoNameSelect));
            // The binder parses the selected option's value as int, so "0" from the All option
            // becomes 0. The options below use idCasino as their value, so CasinoNameSelect holds
            // a casino id, not a name.
            builder.AddAttribute(84, "onchange", EventCallback.Factory.CreateBinder(this, (int value) => CasinoNameSelect = value, CasinoNameSelect));
            builder.SetUpdatesAttributeName("value");
            builder.OpenElement(85, "option");
            builder.AddAttribute(86, "value", "0");
            builder.AddContent(87, "All");
            builder.CloseElement();
            foreach (var casino in CasinosList)
            {
                builder.OpenElement(88, "option");
                builder.AddAttribute(89, "value", casino.idCasino);
                // The label is the camel-case-split casinoName. The table rows below show the
                // plain casinoName from the same list.
                builder.AddContent(90, Belvarel.Blazor.Components.Extensions.FromCamelCase(casino.casinoName));
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(91, "\n\n\n                                ");

            builder.OpenElement(92, "div");
            builder.AddAttribute(93, "class", "col-md-1");
            builder.OpenElement(94, "button");
            builder.AddAttribute(95, "type", "button");
            // Submit is the only place in this markup that calls RefreshData. Changing a filter
            // only updates the bound property until the button is pressed.
            builder.AddAttribute(96, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RefreshData()));
            builder.AddAttribute(97, "class", "btn btn-primary");
            builder.AddAttribute(98, "style", "margin-left:0.5em; margin-top:2em");
            builder.AddMarkupContent(99, "\n                                        Submit\n                                    ");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(100, "\n                        ");

            // Session table
            builder.OpenElement(101, "div");
            builder.AddAttribute(102, "class", "card-body");
            builder.OpenElement(103, "div");
            builder.AddAttribute(104, "class", "row");
            builder.OpenElement(105, "div");
            builder.AddAttribute(106, "class", "col-12");
            builder.OpenElement(107, "div");
            builder.AddAttribute(108, "class", "card");
            builder.AddMarkupContent(109, "<div class=\"card-header\"><h3 class=\"card-title\">Summary</h3></div>\n                                        ");
            builder.OpenElement(110, "div");
            builder.AddAttribute(111, "class", "fc-view-container");
            builder.OpenComponent<RichTableGames<BendStats_session>>(112);
            // Headers and SortBy pair by position: five headers and five selectors in the same
            // order, matching the five td cells in RowTemplate. A column change needs all three
            // updated together. Player ID displays Login but sorts by idPlayer, and Casino
            // displays the name but sorts by idCasino.
            builder.AddAttribute(113, "Headers", new string[] { "Session ID", "Player ID", "Casino", "Game", "Time Start" });
            builder.AddAttribute(114, "Items", BendStats_Sessions);
            builder.AddAttribute(115, "Title", "Game Summaries");
            builder.AddAttribute(116, "Id", "summaryGames");
            builder.AddAttribute(117, "SortBy", new Func<BendStats_session, object>[]
            {
                u => u.idSession,
                u => u.idPlayer,
                u => u.idCasino,
                u => u.gameName,
                u => u.datetimeCreated
            });
            // RowTemplate is a RenderFragment of the session type. The table invokes it with each
            // item as context, and the lambda builds one tr into the rowBuilder it is given. The
            // sequence numbers only need to be unique within this fragment.
            builder.AddAttribute(118, "RowTemplate", (RenderFragment<BendStats_session>)(context => rowBuilder =>
            {
                rowBuilder.OpenElement(119, "tr");
                // The whole row is clickable. The lambda captures this row's context, so each row
                // passes its own idSession to SessionDetail.
                rowBuilder.AddAttribute(120, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SessionDetail(context.idSession)));
                rowBuilder.OpenElement(121, "td");
                rowBuilder.AddContent(122, context.idSession);
                rowBuilder.CloseElement();
                rowBuilder.AddMarkupContent(123, "\n                                                        ");
                rowBuilder.OpenElement(124, "td");
                rowBuilder.AddContent(125, context.Login);
                rowBuilder.CloseElement();
                rowBuilder.AddMarkupContent(126, "\n                                                        ");
                rowBuilder.OpenElement(127, "td");
                // Searches CasinosList for each row. A session whose idCasino is not in the list
                // gets a null name, and the cell renders empty instead of failing.
                rowBuilder.AddContent(128, CasinosList.FirstOrDefault(x => x.idCasino == context.idCasino)?.casinoName);
                rowBuilder.CloseElement();
                rowBuilder.AddMarkupContent(129, "\n                                                        ");
                rowBuilder.OpenElement(130, "td");
                rowBuilder.AddContent(131, Belvarel.Blazor.Components.Extensions.FromCamelCase(context.gameName));
                rowBuilder.CloseElement();
                rowBuilder.AddMarkupContent(132, "\n                                                        ");
                rowBuilder.OpenElement(133, "td");
                rowBuilder.AddContent(134, context.datetimeCreated);
                rowBuilder.CloseElement();
                rowBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(135, "\n    \n\n\n    ");

            // Session detail card
            builder.OpenElement(136, "div");
            builder.AddAttribute(137, "class", "card collapsed-card");
            builder.OpenElement(138, "div");
            builder.AddAttribute(139, "class", "card-header");
            builder.AddMarkupContent(140, "<div class=\"card-tools\"><button id=\"widget-session\" type=\"button\" class=\"btn btn-tool\" data-card-widget=\"collapse\"><i class=\"fas fa-plus\"></i></button></div>");
            // The detail table renders only when ChosenSessionId is not the empty string, and
            // otherwise the header shows just a title. Every cell in the table dereferences
            // ChosenSession, so ChosenSession has to be set whenever ChosenSessionId is non-empty.
            if (ChosenSessionId != "")
            {
                builder.OpenElement(141, "div");
                builder.AddAttribute(142, "class", "col-11");
                builder.OpenElement(143, "table");
                builder.AddAttribute(144, "id", "example3");
                builder.AddAttribute(145, "class", "table table-responsive table-bordered table-striped table-wraplastcol");
                builder.AddMarkupContent(146, "<thead class=\"text-bold\"><tr><td>Session ID</td>\n                                <td>Player ID</td>\n                                <td>Casino</td>\n                                <td>Game</td>\n                                <td>Rounds</td>\n                                <td>Bet</td>\n                                <td>Win</td>\n                                <td>Jackpot</td>\n                                <td>Netto</td>\n                                <td>Time Start</td></tr></thead>\n                        ");
                builder.OpenElement(147, "tbody");
                builder.OpenElement(148, "tr");
                builder.OpenElement(149, "td");
                builder.AddContent(150, ChosenSession.idSession);
                builder.CloseElement();
                builder.AddMarkupContent(151, "\n                                ");
                builder.OpenElement(152, "td");
                builder.AddContent(153, ChosenSession.Login);
                builder.CloseElement();
                builder.AddMarkupContent(154, "\n                                ");
                builder.OpenElement(155, "td");
                builder.AddContent(156, CasinosList.FirstOrDefault(x => x.idCasino == ChosenSession.idCasino)?.casinoName);
                builder.CloseElement();
                builder.AddMarkupContent(157, "\n                                ");
                builder.OpenElement(158, "td");
                builder.AddContent(159, Belvarel.Blazor.Components.Extensions.FromCamelCase(ChosenSession.gameName));
                builder.CloseElement();
                builder.AddMarkupContent(160, "\n                                ");
                builder.OpenElement(161, "td");
                builder.AddContent(162, ChosenSession.rounds);
                builder.CloseElement();
                builder.AddMarkupContent(163, "\n                                ");
                builder.OpenElement(164, "td");
                builder.AddAttribute(165, "data-toggle", "tooltip");
                builder.AddAttribute(166, "data-placement", "top");
                // The tooltip shows the stored decimal with no currency code, while the cell shows
                // the converted, formatted amount.
                builder.AddAttribute(167, "title", ChosenSession.bet);
                builder.AddContent(168, Money(ChosenSession.bet));
                builder.CloseElement();
                builder.AddMarkupContent(169, "\n                                ");
                builder.OpenElement(170, "td");
                builder.AddAttribute(171, "data-toggle", "tooltip");
                builder.AddAttribute(172, "data-placement", "top");
                // Win here excludes the jackpot, which has its own column. A session with win 150
                // and jackpotWin 50 shows 100 under Win and 50 under Jackpot, each converted by
                // Money.
                builder.AddAttribute(173, "title", ChosenSession.win - ChosenSession.jackpotWin);
                builder.AddContent(174, Money(ChosenSession.win - ChosenSession.jackpotWin));
                builder.CloseElement();
                builder.AddMarkupContent(175, "\n                                ");
                builder.OpenElement(176, "td");
                builder.AddAttribute(177, "data-toggle", "tooltip");
                builder.AddAttribute(178, "data-placement", "top");
                builder.AddAttribute(179, "title", ChosenSession.jackpotWin);
                builder.AddContent(180, Money(ChosenSession.jackpotWin));
                builder.CloseElement();
                builder.AddMarkupContent(181, "\n                                ");
                builder.OpenElement(182, "td");
                // Netto is bet minus total win, jackpot included, so it is seen from the house
                // side. With bet 100 and win 150 it shows -50 and gets table-danger because bet is
                // less than win. With bet and win both 100 it shows 0 and still gets
                // table-success, since the test is strict.
                builder.AddAttribute(183, "class", ChosenSession.bet < ChosenSession.win ? "table-danger" : "table-success");
                builder.AddAttribute(184, "data-toggle", "tooltip");
                builder.AddAttribute(185, "data-placement", "top");
                builder.AddAttribute(186, "title", ChosenSession.bet - ChosenSession.win);
                builder.AddContent(187, Money(ChosenSession.bet - ChosenSession.win));
                builder.CloseElement();
                builder.AddMarkupContent(188, "\n                                ");
                builder.OpenElement(189, "td");
                builder.AddContent(190, ChosenSession.datetimeCreated);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(191, "<div class=\"col-11\"><div class=\"card-title\">Session Detail</div></div>");
            }
            builder.CloseElement();
            builder.AddMarkupContent(192, "\n        \n        ");

            // Round table
            builder.OpenElement(193, "div");
            builder.AddAttribute(194, "class", "card-body");
            builder.OpenElement(195, "div");
            builder.AddAttribute(196, "class", "row");
            builder.OpenElement(197, "div");
            builder.AddAttribute(198, "class", "col-12");
            builder.OpenElement(199, "div");
            builder.AddAttribute(200, "class", "card");
            builder.AddMarkupContent(201, "<div class=\"card-header\"><h3 class=\"card-title\">Summary</h3></div>\n                        ");
            builder.OpenElement(202, "div");
            builder.AddAttribute(203, "class", "fc-view-container");
            builder.OpenComponent<RichTableGames<RoundPlus>>(204);
            // Headers and Sorters pair by position here as well.
            builder.AddAttribute(205, "Headers", new string[] { "Round", "GameName", "Bet", "Win", "Jackpot", "Date Started", "Date Confirmed" });
            builder.AddAttribute(206, "Items", BendStats_Session_Rounds);
            builder.AddAttribute(207, "Title", "Rounds");
            builder.AddAttribute(208, "Id", "RoundsList");
            // Pairs by position with the seven headers above. The GameName column sorts by the
            // whole Resultdata string, not by the name parsed out of it.
            builder.AddAttribute(209, "SortBy", new Func<RoundPlus, object>[]
            {
                u => u.RoundNumber,
                u => u.Resultdata,
                u => u.Bet,
                u => u.Win,
                u => u.JackpotWin,
                u => u.Started,
                u => u.Confirmed
            });
            builder.AddAttribute(210, "RowTemplate", (RenderFragment<RoundPlus>)(context => rowBuilder =>
            {
                rowBuilder.OpenElement(211, "tr");
                // RoundNumber is zero-based. The cell below adds one for display, so the row
                // showing 1 passes 0 to RoundDetail.
                rowBuilder.AddAttribute(212, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RoundDetail(context.RoundNumber)));
                rowBuilder.OpenElement(213, "td");
                rowBuilder.AddContent(214, context.RoundNumber + 1);
                rowBuilder.CloseElement();
                rowBuilder.AddMarkupContent(215, "\n                                        ");
                rowBuilder.OpenElement(216, "td");
                // Parses the round's Resultdata JSON on every render of every row and shows its
                // GameName property as text.
                rowBuilder.AddContent(217, JObject.Parse(context.Resultdata)["GameName"].ToString());
                rowBuilder.CloseElement();
                rowBuilder.AddMarkupContent(218, "\n                                        ");
                rowBuilder.OpenElement(219, "td");
                // Free-bet rounds are marked green in the Bet column; the amount shown is still
                // context.Bet.
                rowBuilder.AddAttribute(220, "class", context.FreeBet > decimal.Zero ? "text-success" : "");
                rowBuilder.AddAttribute(221, "data-toggle", "tooltip");
                rowBuilder.AddAttribute(222, "data-placement", "top");
                rowBuilder.AddAttribute(223, "title", context.Bet);
                rowBuilder.AddContent(224, Money(context.Bet));
                rowBuilder.CloseElement();
                rowBuilder.AddMarkupContent(225, "\n                                        ");
                rowBuilder.OpenElement(226, "td");
                rowBuilder.AddAttribute(227, "data-toggle", "tooltip");
                rowBuilder.AddAttribute(228, "data-placement", "top");
                rowBuilder.AddAttribute(229, "title", context.Win - context.JackpotWin);
                rowBuilder.AddContent(230, Money(context.Win - context.JackpotWin));
                rowBuilder.CloseElement();
                rowBuilder.AddMarkupContent(231, "\n                                        ");
                rowBuilder.OpenElement(232, "td");
                rowBuilder.AddAttribute(233, "data-toggle", "tooltip");
                rowBuilder.AddAttribute(234, "data-placement", "top");
                rowBuilder.AddAttribute(235, "title", context.JackpotWin);
                rowBuilder.AddContent(236, Money(context.JackpotWin));
                rowBuilder.CloseElement();
                rowBuilder.AddMarkupContent(237, "\n                                        ");
                rowBuilder.OpenElement(238, "td");
                rowBuilder.AddContent(239, context.Started);
                rowBuilder.CloseElement();
                rowBuilder.AddMarkupContent(240, "\n                                        ");
                rowBuilder.OpenElement(241, "td");
                // Confirmed is nullable. Without a value the cell turns red and reads Not
                // Confirmed; with a value it shows that value's default string form.
                rowBuilder.AddAttribute(242, "class", !context.Confirmed.HasValue ? "text-danger" : "");
                rowBuilder.AddContent(243, !context.Confirmed.HasValue ? "Not Confirmed" : context.Confirmed.ToString());
                rowBuilder.CloseElement();
                rowBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(244, "\n\n\n    ");

            // Round detail card
            builder.OpenElement(245, "div");
            builder.AddAttribute(246, "class", "card collapsed-card");
            builder.OpenElement(247, "div");
            builder.AddAttribute(248, "class", "card-header");
            builder.AddMarkupContent(249, "<div class=\"card-tools\"><button id=\"widget-round\" type=\"button\" class=\"btn btn-tool\" data-card-widget=\"collapse\"><i class=\"fas fa-plus\"></i></button></div>");
            // The value -1 marks that no round is chosen. ChosenRoundNumber is nullable, and the
            // GetValueOrDefault calls below turn it into a plain index.
            if (ChosenRoundNumber != -1)
            {
                // Three games, picked by the session's gameName, get an eight-column layout that
                // swaps the Jackpot column for GameResult and CashoutAt. Every other game uses the
                // seven-column layout in the else branch.
                if (ChosenSession.gameName == "Raketa" || ChosenSession.gameName == "CernyPetr" || ChosenSession.gameName == "TokyoSkyfall")
                {
                    builder.OpenElement(250, "div");
                    builder.AddAttribute(251, "class", "col-11");
                    builder.OpenElement(252, "table");
                    builder.AddAttribute(253, "id", "SessionDetailTable");
                    builder.AddAttribute(254, "class", "table table-bordered table-striped table-wraplastcol table-responsive");
                    builder.AddMarkupContent(255, "<thead class=\"text-bold\"><tr><td>Round</td>\n                                <td>GameName</td>\n                                <td>Bet</td>\n                                <td>Win</td>\n                                <td>GameResult</td>\n                                <td>CashoutAt</td>\n                                <td>Started</td>\n                                <td>Confirmed</td></tr></thead>\n                            ");
                    builder.OpenElement(256, "tbody");
                    builder.OpenElement(257, "tr");
                    builder.OpenElement(258, "td");
                    // Prints the one-based position over the session's round count.
                    // ChosenRoundNumber 4 in a 20-round session reads 5 / 20.
                    builder.AddContent(259, ChosenRoundNumber + 1);
                    builder.AddContent(260, " / ");
                    builder.AddContent(261, ChosenSession.rounds);
                    builder.CloseElement();
                    builder.AddMarkupContent(262, "\n                                ");
                    builder.OpenElement(263, "td");
                    // Indexes BendStats_Session_Rounds by the chosen round number, so position i
                    // of that list has to hold round number i. A Resultdata without a GameName
                    // property yields a null token, and the cell renders empty.
                    var gameNameToken = JObject.Parse(BendStats_Session_Rounds[ChosenRoundNumber.GetValueOrDefault()].Resultdata)["GameName"];
                    builder.AddContent(264, gameNameToken == null
                        ? ""
                        : JObject.Parse(BendStats_Session_Rounds[ChosenRoundNumber.GetValueOrDefault()].Resultdata)["GameName"].ToString());
                    builder.CloseElement();
                    builder.AddMarkupContent(265, "\n                                ");
                    builder.OpenElement(266, "td");
                    builder.AddAttribute(267, "data-toggle", "tooltip");
                    builder.AddAttribute(268, "data-placement", "top");
                    // Unlike the session card, these tooltips use ServerMoney, so the hover text
                    // carries the server currency code.
                    builder.AddAttribute(269, "title", ServerMoney(BendStats_Session_Rounds[ChosenRoundNumber.GetValueOrDefault()].Bet));
                    builder.AddContent(270, Money(BendStats_Session_Rounds[ChosenRoundNumber.GetValueOrDefault()].Bet));
                    builder.CloseElement();
                    builder.AddMarkupContent(271, "\n                                ");
                    builder.OpenElement(272, "td");
                    builder.AddAttribute(273, "data-toggle", "tooltip");
                    builder.AddAttribute(274, "data-placement", "top");
                    builder.AddAttribute(275, "title", ServerMoney(BendStats_Session_Rounds[ChosenRoundNumber.GetValueOrDefault()].Win));
                    builder.AddContent(276, Money(BendStats_Session_Rounds[ChosenRoundNumber.GetValueOrDefault()].Win));
                    builder.CloseElement();
                    builder.AddMarkupContent(277, "\n                                ");
                    builder.OpenElement(278, "td");
                    // Parses the JSON Result property as a decimal. Anything below 1 is shown as
                    // 1, and otherwise the raw string is shown: "0.4" displays 1 and "3.2"
                    // displays 3.2. This reads ChosenRound while the Bet and Win cells read the
                    // indexed list entry, so both must describe the same round for the row to
                    // agree.
                    builder.AddContent(279, decimal.Parse(JObject.Parse(ChosenRound.Resultdata)["Result"].ToString()) < decimal.One
                        ? (object)1
                        : JObject.Parse(ChosenRound.Resultdata)["Result"].ToString());
                    builder.CloseElement();
                    builder.AddMarkupContent(280, "\n                                ");
                    builder.OpenElement(281, "td");
                    // An empty CashoutAt string is shown as a dash, and any other value is shown
                    // unchanged.
                    builder.AddContent(282, JObject.Parse(ChosenRound.Resultdata)["CashoutAt"].ToString().Length == 0
                        ? "-"
                        : JObject.Parse(ChosenRound.Resultdata)["CashoutAt"].ToString());
                    builder.CloseElement();
                    builder.AddMarkupContent(283, "\n                                ");
                    builder.OpenElement(284, "td");
                    builder.AddContent(285, ChosenRoundStarted);
                    builder.CloseElement();
                    builder.AddMarkupContent(286, "\n                                ");
                    builder.OpenElement(287, "td");
                    builder.AddContent(288, ChosenRoundConfirmed);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(289, "div");
                    builder.AddAttribute(290, "class", "col-11");
                    builder.OpenElement(291, "table");
                    builder.AddAttribute(292, "id", "SessionDetailTable");
                    builder.AddAttribute(293, "class", "table table-bordered table-striped table-wraplastcol table-responsive");
                    builder.AddMarkupContent(294, "<thead class=\"text-bold\"><tr><td>Round</td>\n                                <td>GameName</td>\n                                <td>Bet</td>\n                                <td>Win</td>\n                                <td>Jackpot</td>\n                                <td>Started</td>\n                                <td>Confirmed</td></tr></thead>\n                            ");
                    builder.OpenElement(295, "tbody");
                    builder.OpenElement(296, "tr");
                    builder.OpenElement(297, "td");
                    builder.AddContent(298, ChosenRoundNumber + 1);
                    builder.AddContent(299, " / ");
                    builder.AddContent(300, ChosenSession.rounds);
                    builder.CloseElement();
                    // The first result object with a non-null GameName picks the cells:
                    // RoundTotalResult, then RoundRouletteTotalResult, then RoundCardTotalResult
                    // as the fallback. Each branch emits exactly four cells, so Round, these four,
                    // Started and Confirmed line up with the seven headers.
                    if (RoundTotalResult.GameName != null)
                    {
                        builder.OpenElement(301, "td");
                        builder.AddContent(302, RoundTotalResult.GameName);
                        builder.CloseElement();
                        builder.AddMarkupContent(303, "\n                                    ");
                        builder.OpenElement(304, "td");
                        builder.AddAttribute(305, "data-toggle", "tooltip");
                        builder.AddAttribute(306, "data-placement", "top");
                        builder.AddAttribute(307, "title", ServerMoney(RoundTotalResult.TotalBet));
                        builder.AddContent(308, Money(RoundTotalResult.TotalBet));
                        builder.CloseElement();
                        builder.AddMarkupContent(309, "\n                                    ");
                        builder.OpenElement(310, "td");
                        builder.AddAttribute(311, "data-toggle", "tooltip");
                        builder.AddAttribute(312, "data-placement", "top");
                        // As on the session card, Win excludes the jackpot, which is shown in the
                        // next cell.
                        builder.AddAttribute(313, "title", ServerMoney(RoundTotalResult.TotalWin - RoundTotalResult.JackpotWin));
                        builder.AddContent(314, Money(RoundTotalResult.TotalWin - RoundTotalResult.JackpotWin));
                        builder.CloseElement();
                        builder.AddMarkupContent(315, "\n                                    ");
                        builder.OpenElement(316, "td");
                        builder.AddAttribute(317, "data-toggle", "tooltip");
                        builder.AddAttribute(318, "data-placement", "top");
                        builder.AddAttribute(319, "title", ServerMoney(RoundTotalResult.JackpotWin));
                        builder.AddContent(320, Money(RoundTotalResult.JackpotWin));
                        builder.CloseElement();
                    }
                    else if (RoundRouletteTotalResult.GameName != null)
                    {
                        builder.OpenElement(321, "td");
                        builder.AddContent(322, RoundRouletteTotalResult.GameName);
                        builder.CloseElement();
                        builder.AddMarkupContent(323, "\n                                    ");
                        builder.OpenElement(324, "td");
                        builder.AddAttribute(325, "data-toggle", "tooltip");
                        builder.AddAttribute(326, "data-placement", "top");
                        builder.AddAttribute(327, "title", ServerMoney(RoundRouletteTotalResult.TotalBet));
                        builder.AddContent(328, Money(RoundRouletteTotalResult.TotalBet));
                        builder.CloseElement();
                        builder.AddMarkupContent(329, "\n                                    ");
                        builder.OpenElement(330, "td");
                        builder.AddAttribute(331, "data-toggle", "tooltip");
                        builder.AddAttribute(332, "data-placement", "top");
                        builder.AddAttribute(333, "title", ServerMoney(RoundRouletteTotalResult.TotalWin));
                        builder.AddContent(334, Money(RoundRouletteTotalResult.TotalWin));
                        builder.CloseElement();
                        builder.AddMarkupContent(335, "\n                                    ");
                        // Roulette rounds show TotalWin in full and a fixed 0 in the Jackpot
                        // column.
                        builder.AddMarkupContent(336, "<td>0</td>");
                    }
                    else
                    {
                        // The fallback branch also runs when the card result's GameName is null.
                        // The name cell then renders empty and the amounts show whatever the card
                        // result holds.
                        builder.OpenElement(337, "td");
                        builder.AddContent(338, RoundCardTotalResult.GameName);
                        builder.CloseElement();
                        builder.AddMarkupContent(339, "\n                                    ");
                        builder.OpenElement(340, "td");
                        builder.AddAttribute(341, "data-toggle", "tooltip");
                        builder.AddAttribute(342, "data-placement", "top");
                        builder.AddAttribute(343, "title", ServerMoney(RoundCardTotalResult.TotalBet));
                        builder.AddContent(344, Money(RoundCardTotalResult.TotalBet));
                        builder.CloseElement();
                        builder.AddMarkupContent(345, "\n                                    ");
                        builder.OpenElement(346, "td");
                        builder.AddAttribute(347, "data-toggle", "tooltip");
                        builder.AddAttribute(348, "data-placement", "top");
                        builder.AddAttribute(349, "title", ServerMoney(RoundCardTotalResult.TotalWin));
                        builder.AddContent(350, Money(RoundCardTotalResult.TotalWin));
                        builder.CloseElement();
                        builder.AddMarkupContent(351, "\n                                    ");
                        builder.AddMarkupContent(352, "<td>0</td>");
                    }
                    builder.OpenElement(353, "td");
                    builder.AddContent(354, ChosenRoundStarted);
                    builder.CloseElement();
                    builder.AddMarkupContent(355, "\n                                ");
                    builder.OpenElement(356, "td");
                    builder.AddContent(357, ChosenRoundConfirmed);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.OpenElement(358, "button");
                builder.AddAttribute(359, "type", "button");
                // The disabled class marks the first round. The handler clamps with Math.Max
                // anyway, so from round index 3 it goes to 2 and from 0 it stays at 0.
                builder.AddAttribute(360, "class", "btn btn-primary " + (ChosenRoundNumber == 0 ? "disabled" : ""));
                builder.AddAttribute(361, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                    () => RoundDetail(Math.Max(ChosenRoundNumber.GetValueOrDefault() - 1, 0))));
                builder.AddMarkupContent(362, "\n                    Previous Spin\n                ");
                builder.CloseElement();
                builder.AddMarkupContent(363, "\n                ");
                builder.OpenElement(364, "button");
                builder.AddAttribute(365, "type", "button");
                // The disabled class marks the last round, at index rounds minus one. Math.Min
                // clamps the step: in a 10-round session at index 9, Min(10, 9) keeps it at 9.
                // This assumes ChosenSession.rounds matches the length of the round list indexed
                // above.
                builder.AddAttribute(366, "class", "btn btn-primary " + (ChosenRoundNumber == ChosenSession.rounds - 1 ? "disabled" : "") + " ");
                builder.AddAttribute(367, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                    () => RoundDetail(Math.Min(ChosenRoundNumber.GetValueOrDefault() + 1, ChosenSession.rounds - 1))));
                builder.AddMarkupContent(368, "\n                    Next Spin\n                ");
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(369, "<div class=\"card-title\">Round Detail</div>");
            }
            // Closes the round card's header. The body chosen below is rendered outside it, still
            // inside the card.
            builder.CloseElement();

            // The bodies are tested in order: the first branch needs a GameName on
            // RoundTotalResult, but the roulette branch tests TotalBet above zero, not a name. A
            // roulette round whose total bet is zero therefore gets header cells but no body. The
            // card body renders only for one named game, so other card rounds also get only the
            // header.
            if (RoundTotalResult.GameName != null)
            {
                builder.OpenElement(370, "div");
                builder.AddAttribute(371, "class", "card-body");
                builder.OpenElement(372, "div");
                builder.AddAttribute(373, "class", "row");
                builder.OpenElement(374, "div");
                builder.AddAttribute(375, "class", "col-12");
                // Renders one ResultCard per entry in Results. Index 0 is typed Result and every
                // later entry FreeSpin, and ResultID is one-based, so three entries give IDs 1, 2
                // and 3 typed Result, FreeSpin, FreeSpin.
                for (int i = 0; i < RoundTotalResult.Results.Count(); i++)
                {
                    // The listed game names additionally pass Memory to the card, and all other
                    // names get the same card without it. The two branches use different sequence
                    // numbers, so switching games makes the diff treat them as distinct component
                    // frames.
                    switch (RoundTotalResult.GameName)
                    {
                        case "Multichain81":
                        case "100FruitChain":
                        case "81MultiGold":
                        case "5DragonHearts":
                        case "BlackFriday":
                        case "HyperWheels":
                        case "81Panther":
                        case "ExtraJoker40":
                        case "RichSpin":
                        case "WildRocket":
                        case "ValasskaCesta":
                        case "MultiChilli81":
                            builder.OpenComponent<ResultCard>(376);
                            builder.AddAttribute(377, "ResultData", RoundTotalResult.Results[i]);
                            builder.AddAttribute(378, "ResultID", i + 1);
                            builder.AddAttribute(379, "ResultType", i == 0 ? "Result" : "FreeSpin");
                            builder.AddAttribute(380, "Game", ChosenSession.gameName);
                            builder.AddAttribute(381, "GameName", RoundTotalResult.GameName);
                            builder.AddAttribute(382, "Memory", RoundTotalResult.Memory);
                            builder.CloseComponent();
                            break;
                        default:
                            builder.OpenComponent<ResultCard>(383);
                            builder.AddAttribute(384, "ResultData", RoundTotalResult.Results[i]);
                            builder.AddAttribute(385, "ResultID", i + 1);
                            builder.AddAttribute(386, "ResultType", i == 0 ? "Result" : "FreeSpin");
                            builder.AddAttribute(387, "Game", ChosenSession.gameName);
                            builder.AddAttribute(388, "GameName", RoundTotalResult.GameName);
                            builder.CloseComponent();
                            break;
                    }
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else if (RoundRouletteTotalResult.TotalBet > decimal.Zero)
            {
                builder.OpenElement(389, "div");
                builder.AddAttribute(390, "class", "card-body");
                builder.OpenElement(391, "div");
                builder.AddAttribute(392, "class", "row");
                builder.OpenElement(393, "div");
                builder.AddAttribute(394, "class", "col-12");
                // The roulette view gets the round totals plus the roulette result and bets, all
                // taken from RoundRouletteTotalResult.
                builder.OpenComponent<CardResultRoulette>(395);
                builder.AddAttribute(396, "TotalBet", RoundRouletteTotalResult.TotalBet);
                builder.AddAttribute(397, "TotalWin", RoundRouletteTotalResult.TotalWin);
                builder.AddAttribute(398, "RouletteResult", RoundRouletteTotalResult.RouletteResult);
                builder.AddAttribute(399, "RouletteBets", RoundRouletteTotalResult.RouletteBets);
                builder.AddAttribute(400, "GameName", RoundRouletteTotalResult.GameName);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else if (RoundCardTotalResult.GameName != null && RoundCardTotalResult.GameName == "PlatynkoMultiplayer")
            {
                builder.OpenElement(401, "div");
                builder.AddAttribute(402, "class", "card-body");
                builder.OpenElement(403, "div");
                builder.AddAttribute(404, "class", "row");
                builder.OpenElement(405, "div");
                builder.AddAttribute(406, "class", "col-12");
                // The card-game view gets totals, the dealer data and card bets from
                // RoundCardTotalResult.
                builder.OpenComponent<CardResultPlatynko>(407);
                builder.AddAttribute(408, "TotalBet", RoundCardTotalResult.TotalBet);
                builder.AddAttribute(409, "TotalWin", RoundCardTotalResult.TotalWin);
                builder.AddAttribute(410, "Dealer", RoundCardTotalResult.Dealer);
                builder.AddAttribute(411, "CardBets", RoundCardTotalResult.CardBets);
                builder.AddAttribute(412, "GameName", RoundCardTotalResult.GameName);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            // These closes end the round detail card and then the section opened at the top of the
            // method.
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
