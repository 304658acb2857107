/*
 * Builds an admin page for closed game sessions in code, as three stacked cards: a filter bar with
 * a sortable session list, a session-detail card with device dials and that session's rounds, and
 * a round-detail card with result components for each kind of game. Every value shown is read from
 * state kept on the page, such as the session lists, ChosenSession, ChosenRoundNumber and the
 * parsed round totals. User actions are passed on to SessionDetail, RoundDetail, RefreshData,
 * GetReplayLink and CloseAndDeleteOthers. Small helpers emit repeated markup (table cells, amount
 * cells, filter inputs, knob dials), each from a base sequence number plus fixed offsets, so
 * callers leave gaps wide enough for each helper's block. Amounts are shown converted to the
 * user's chosen currency, with the raw server-currency amount in a tooltip.
 */
using AsyncAwaitBestPractices;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using BRIVATIA.Bend.Admin.Shared.Cards;
using BRIVATIA.Bend.Admin.Shared.Components;
using BRIVATIA.Bend.Database.Model;
using BRIVATIA.Bend.GameServer.Plugin.RoyalJackpot.Model;
using BRIVATIA.Bend.Shared;
using BRIVATIA.Bend.Shared.Models;
using BRIVATIA.Games.Abstractions;
using Microsoft.JSInterop;
using Belvarel.Blazor.Components;
using TextExtensions = Belvarel.Blazor.Components.Extensions;

namespace BRIVATIA.Bend.Admin.Pages.Sessions
{
    /// <summary>
    /// The page answers on three paths: the bare list, one with a sid segment, and one with both
    /// sid and roundid segments.
    /// </summary>
    [Route("/sessionsClosed")]
    [Route("/sessionsClosed/{sid}")]
    [Route("/sessionsClosed/{sid}/{roundid}")]
    public class SessionsClosed : SessionsClosedPage
    {
        /// <summary>
        /// Names of games whose round results carry a Memory value; only for these is
        /// RoundTotalResult.Memory passed to each ResultCard. The lookup is against
        /// RoundTotalResult.GameName with the default ordinal comparer, so names must match that
        /// value exactly, including case.
        /// </summary>
        private static readonly HashSet<string> GamesWithMemory = new()
        {
            "Multichain81",
            "100FruitChain",
            "81MultiGold",
            "5DragonHearts",
            "BlackFriday",
            "HyperWheels",
            "81Panther",
            "ExtraJoker40",
            "RichSpin",
            "WildRocket",
            "ValasskaCesta",
            "MultiChilli81"
        };

        /// <summary>
        /// Roles allowed to see the replay column and the replay link; any other role gets the
        /// round table without them.
        /// </summary>
        private static readonly List<AccessRole> ReplayRoles = new() { AccessRole.SuperAdmin, AccessRole.Admin };

        [Inject] API API { get; set; } = default!;

        [Inject] CurrencyCalculator CurrencyCalculator { get; set; } = default!;

        [Inject]
        NavigationManager NavigationManager { get; set; } = default!;

        /// <summary>
        /// Checked against the current API.Role on every render, so a role change shows or hides
        /// the replay parts on the next render.
        /// </summary>
        private bool CanSeeReplay => ReplayRoles.Contains(API.Role);

        /// <summary>
        /// Converts from the server currency to the chosen currency through RecalculateCurrencyCZK,
        /// then formats with the format string that GetCurrencyString returns for the chosen
        /// currency. This is the visible text of every amount cell.
        /// </summary>
        private string FormatAmount(decimal amount) =>
            CurrencyCalculator.RecalculateCurrencyCZK(amount, API.ServerCurrency, API.ChosenCurrency)
                .ToString(CurrencyCalculator.GetCurrencyString(API.ChosenCurrency));

        /// <summary>
        /// Tooltip text: the unconverted amount, a space, then the server currency's Code, so
        /// hovering shows the stored value beside the converted one.
        /// </summary>
        private string AmountTitle(decimal amount) => amount.ToString() + " " + API.ServerCurrency.Code;

        /// <summary>
        /// Opens a td with tooltip attributes and leaves it open, so callers can add their own
        /// content before closing it. It uses offsets 0 to 4; offset 1 is skipped when cssClass is
        /// null, while an empty string still adds an empty class attribute.
        /// </summary>
        private void OpenAmountCell(RenderTreeBuilder builder, int sequence, decimal titleAmount, string? cssClass = null)
        {
            builder.OpenElement(sequence, "td");
            if (cssClass != null)
            {
                builder.AddAttribute(sequence + 1, "class", cssClass);
            }
            builder.AddAttribute(sequence + 2, "data-toggle", "tooltip");
            builder.AddAttribute(sequence + 3, "data-placement", "top");
            builder.AddAttribute(sequence + 4, "title", AmountTitle(titleAmount));
        }

        /// <summary>
        /// A complete amount cell: OpenAmountCell, then the formatted amount at offset 5, then the
        /// close. The block spans six numbers, which is why callers step their base by 10 (150,
        /// 160, 170).
        /// </summary>
        private void AddAmountCell(RenderTreeBuilder builder, int sequence, decimal amount, string? cssClass = null)
        {
            OpenAmountCell(builder, sequence, amount, cssClass);
            builder.AddContent(sequence + 5, FormatAmount(amount));
            builder.CloseElement();
        }

        /// <summary>
        /// Uses offsets 0 and 1, which is why callers step by 2 (137, 139, 141). The content is an
        /// object, so numbers and dates are rendered as their text form.
        /// </summary>
        private static void AddTextCell(RenderTreeBuilder builder, int sequence, object? content)
        {
            builder.OpenElement(sequence, "td");
            builder.AddContent(sequence + 1, content);
            builder.CloseElement();
        }

        /// <summary>
        /// Builds one labelled text filter bound both ways: the value attribute shows the current
        /// string, and the onchange binder hands the new text to setter. SetUpdatesAttributeName
        /// marks value as changed by the browser, so a re-render does not overwrite typed text.
        /// Offsets run from 0 to 11, and callers step by 15.
        /// </summary>
        private void AddTextFilter(RenderTreeBuilder builder, int sequence, string label, string id, string placeholder, string value, Action<string> setter)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", "col-md-2");
            builder.OpenElement(sequence + 2, "div");
            builder.AddAttribute(sequence + 3, "class", "form-group");
            builder.AddMarkupContent(sequence + 4, "<label>" + label + "</label>");
            builder.OpenElement(sequence + 5, "input");
            builder.AddAttribute(sequence + 6, "class", "form");
            builder.AddAttribute(sequence + 7, "style", "width: 100%;");
            builder.AddAttribute(sequence + 8, "id", id);
            builder.AddAttribute(sequence + 9, "placeholder", placeholder);
            builder.AddAttribute(sequence + 10, "value", BindConverter.FormatValue(value));
            builder.AddAttribute(sequence + 11, "onchange", EventCallback.Factory.CreateBinder(this, setter, value));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Emits a read-only dial input marked with the knob class and data-* settings, followed by
        /// a label. When maxValue is null, data-min and data-max (offsets 6 and 7) are left out.
        /// The block spans offsets 0 to 12, and callers step by 20.
        /// </summary>
        private static void AddKnob(RenderTreeBuilder builder, int sequence, object? value, string color, string label, object? maxValue = null)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", "col-2 col-md-2 text-center");
            builder.OpenElement(sequence + 2, "input");
            builder.AddAttribute(sequence + 3, "type", "text");
            builder.AddAttribute(sequence + 4, "class", "knob");
            builder.AddAttribute(sequence + 5, "value", value);
            if (maxValue != null)
            {
                builder.AddAttribute(sequence + 6, "data-min", "0");
                builder.AddAttribute(sequence + 7, "data-max", maxValue);
            }
            builder.AddAttribute(sequence + 8, "data-width", "90");
            builder.AddAttribute(sequence + 9, "data-height", "90");
            builder.AddAttribute(sequence + 10, "data-readOnly", "true");
            builder.AddAttribute(sequence + 11, "data-fgColor", color);
            builder.CloseElement();
            builder.AddMarkupContent(sequence + 12, "<div class=\"knob-label\">" + label + "</div>");
            builder.CloseElement();
        }

        /// <summary>
        /// Opens three nested divs (card-body, row, col-12) on offsets 0 to 5, so the caller's next
        /// number is the base plus 6, as with 17 followed by 23.
        /// </summary>
        private static void OpenCardBodyColumn(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", "card-body");
            builder.OpenElement(sequence + 2, "div");
            builder.AddAttribute(sequence + 3, "class", "row");
            builder.OpenElement(sequence + 4, "div");
            builder.AddAttribute(sequence + 5, "class", "col-12");
        }

        /// <summary>
        /// Closes whatever three elements are innermost, so each call must pair with exactly one
        /// earlier OpenCardBodyColumn.
        /// </summary>
        private static void CloseCardBodyColumn(RenderTreeBuilder builder)
        {
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Sequence numbers are fixed per source position so Blazor can diff one render against the
        /// next. They rise block by block through the page, and loops and row templates reuse the
        /// same numbers on each pass.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // This section stays open until the last line. The three cards below are its children:
            // session list, session detail, round detail.
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "content");

            // First card: a header with a collapse button, then a body holding the filter card and
            // the session summary table.
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card card-default");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card-header");
            builder.AddMarkupContent(6, "<div class=\"card-title\">Sessions</div>");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "card-tools");
            builder.OpenElement(9, "button");
            builder.AddAttribute(10, "id", "widget-session-list");
            builder.AddAttribute(11, "type", "button");
            builder.AddAttribute(12, "class", "btn btn-tool");
            builder.AddAttribute(13, "data-card-widget", "collapse");
            // Besides the collapse driven by data-card-widget, a click also calls
            // CloseAndDeleteOthers.
            builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CloseAndDeleteOthers()));
            builder.AddMarkupContent(15, "<i class=\"fas fa-minus\"></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            OpenCardBodyColumn(builder, 17);
            // Inner card: its header carries the filters and its body holds the session list.
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "card");
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "card-header");
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "row");

            // Each filter's base is 15 above the previous one, which clears AddTextFilter's
            // 12-number block.
            AddTextFilter(builder, 30, "Session ID", "sessionID", "Session ID", SessionSelect, value => SessionSelect = value);
            AddTextFilter(builder, 45, "Round External Id", "externalId", "ExternalId", ExternalId, value => ExternalId = value);
            AddTextFilter(builder, 60, "Player ID", "playerID", "Player ID", PlayerSelectString, value => PlayerSelectString = value);

            // The date button has no handler bound here. Its id is the hook for picking the
            // interval, and the chosen value reaches the page only through the hidden
            // selectedInterval input below.
            builder.AddMarkupContent(75, "<div class=\"d-flex flex-column float-left\"><label>Time Finish</label>\n<button type=\"button\" class=\"btn btn-default float-right\" id=\"daterange-btn-sessions\"><i class=\"far fa-calendar-alt\"></i>&nbsp;\n<span></span>\n<i class=\"fas fa-caret-down\"></i></button></div>");
            builder.OpenElement(76, "input");
            builder.AddAttribute(77, "type", "hidden");
            builder.AddAttribute(78, "id", "selectedInterval");
            builder.AddAttribute(79, "value", BindConverter.FormatValue(SelectedInterval));
            // Hidden input is the only binding for SelectedInterval. The value is kept as a string
            // here.
            builder.AddAttribute(80, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => SelectedInterval = value, SelectedInterval));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();

            builder.OpenElement(81, "div");
            builder.AddAttribute(82, "class", "d-flex flex-column float-left");
            builder.AddMarkupContent(83, "<label>Game</label>");
            builder.OpenElement(84, "select");
            builder.AddAttribute(85, "class", "form-control");
            builder.AddAttribute(86, "id", "sessionGameSelect");
            builder.AddAttribute(87, "value", BindConverter.FormatValue(GameNameSelect));
            // The game filter binds as a string. The All option comes first, and each game option
            // uses the raw Name as its value and the FromCamelCase form as its label.
            builder.AddAttribute(88, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => GameNameSelect = value, GameNameSelect));
            builder.SetUpdatesAttributeName("value");
            builder.OpenElement(89, "option");
            builder.AddAttribute(90, "value");
            builder.AddContent(91, "All");
            builder.CloseElement();
            foreach (var game in GamesList)
            {
                builder.OpenElement(92, "option");
                builder.AddAttribute(93, "value", game.Name);
                builder.AddContent(94, TextExtensions.FromCamelCase(game.Name));
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(95, "div");
            builder.AddAttribute(96, "class", "d-flex flex-column float-left");
            builder.AddMarkupContent(97, "<label>Casino</label>");
            builder.OpenElement(98, "select");
            builder.AddAttribute(99, "class", "form-control");
            builder.AddAttribute(100, "id", "sessionCasinoSelect");
            builder.AddAttribute(101, "value", BindConverter.FormatValue(CasinoNameSelect));
            // The casino filter binds as an int, so the All option's value "0" sets
            // CasinoNameSelect to 0. Every other option carries the casino's idCasino.
            builder.AddAttribute(102, "onchange", EventCallback.Factory.CreateBinder(this, (int value) => CasinoNameSelect = value, CasinoNameSelect));
            builder.SetUpdatesAttributeName("value");
            builder.OpenElement(103, "option");
            builder.AddAttribute(104, "value", "0");
            builder.AddContent(105, "All");
            builder.CloseElement();
            foreach (var casino in CasinosList)
            {
                builder.OpenElement(106, "option");
                builder.AddAttribute(107, "value", casino.idCasino);
                builder.AddContent(108, TextExtensions.FromCamelCase(casino.casinoName));
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(109, "div");
            builder.AddAttribute(110, "class", "col-md-1");
            builder.OpenElement(111, "button");
            builder.AddAttribute(112, "type", "button");
            // The bindings above only store filter values on the page. Nothing here reloads data
            // until this Submit click calls RefreshData.
            builder.AddAttribute(113, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RefreshData()));
            builder.AddAttribute(114, "class", "btn btn-primary");
            builder.AddAttribute(115, "style", "margin-left:0.5em; margin-top:2em");
            builder.AddContent(116, "Submit");
            builder.CloseElement();
            builder.CloseElement();

            // Closes the filter row and the inner card's header, so the session list that follows
            // becomes that card's body.
            builder.CloseElement();
            builder.CloseElement();

            OpenCardBodyColumn(builder, 117);
            builder.OpenElement(123, "div");
            builder.AddAttribute(124, "class", "card");
            builder.AddMarkupContent(125, "<div class=\"card-header\"><div class=\"card-title\">Summary</div></div>");
            builder.OpenElement(126, "div");
            builder.AddAttribute(127, "class", "fc-view-container");
            // Generic table over the session rows. Headers and SortBy each hold 11 entries in the
            // same order, so entry i of SortBy is the key for column i.
            builder.OpenComponent<RichTableGames<BendStats_session>>(128);
            builder.AddAttribute(129, "Headers", new[] { "Session ID", "Player ID", "Casino", "Game", "Rounds", "Bet", "Win", "Jackpot", "Netto Total", "Time Start", "Time Finish" });
            builder.AddAttribute(130, "Items", BendStats_Sessions);
            builder.AddAttribute(131, "Title", "Game Summaries");
            builder.AddAttribute(132, "Id", "summaryGames");
            builder.AddAttribute(133, "SortBy", new Func<BendStats_session, object>[]
            {
                u => u.idSession,
                u => u.idPlayer,
                u => u.idCasino,
                u => u.gameName,
                u => u.rounds,
                u => u.bet,
                u => u.win,
                u => u.jackpotWin,
                u => u.netto,
                u => u.datetimeCreated,
                u => u.datetimeClosed
            });
            // For each session, the row template gets its own builder, row, and numbers from 135
            // upward.
            builder.AddAttribute(134, "RowTemplate", (RenderFragment<BendStats_session>)(session => row =>
            {
                row.OpenElement(135, "tr");
                // Clicking a row passes its idSession to SessionDetail.
                row.AddAttribute(136, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SessionDetail(session.idSession)));
                AddTextCell(row, 137, session.idSession);
                AddTextCell(row, 139, session.Login);
                // The casino name is found by matching idCasino in CasinosList. With no match,
                // FirstOrDefault yields null and ?. keeps it null, so the cell gets no text
                // instead of throwing.
                AddTextCell(row, 141, CasinosList.FirstOrDefault(x => x.idCasino == session.idCasino)?.casinoName);
                AddTextCell(row, 143, TextExtensions.FromCamelCase(session.gameName));
                AddTextCell(row, 145, session.rounds);
                AddAmountCell(row, 150, session.bet);
                // Win excludes the jackpot, so the jackpot is counted only in the next column: for
                // win 150 and jackpotWin 100 the two cells read 50 and 100.
                AddAmountCell(row, 160, session.win - session.jackpotWin);
                AddAmountCell(row, 170, session.jackpotWin);
                // Netto shows the stored netto value, but its colour comes from bet against win:
                // bet 10 with win 12 gives table-danger, and an equal or lower win gives
                // table-success.
                AddAmountCell(row, 180, session.netto, session.bet < session.win ? "table-danger" : "table-success");
                AddTextCell(row, 190, session.datetimeCreated);
                AddTextCell(row, 192, session.datetimeClosed);
                row.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            // Closing order here: the summary body column, then the inner filter card, then the
            // first card-body column, then the first card itself.
            CloseCardBodyColumn(builder);

            builder.CloseElement();
            CloseCardBodyColumn(builder);
            builder.CloseElement();

            // Second card, which starts collapsed. It holds the session detail and device dials in
            // its header area, and the session's round list in its body.
            builder.OpenElement(200, "div");
            builder.AddAttribute(201, "class", "card collapsed-card");
            builder.OpenElement(202, "div");
            builder.AddAttribute(203, "class", "card-header");
            builder.AddMarkupContent(204, "<div class=\"card-tools\"><button id=\"widget-session\" type=\"button\" class=\"btn btn-tool\" data-card-widget=\"collapse\"><i class=\"fas fa-plus\"></i></button></div>");

            // An empty ChosenSessionId means no session is selected yet, and only the card
            // title is shown.
            if (!string.IsNullOrEmpty(ChosenSessionId))
            {
                builder.OpenElement(205, "div");
                builder.AddAttribute(206, "class", "col-11");
                builder.OpenElement(207, "table");
                builder.AddAttribute(208, "id", "example3");
                builder.AddAttribute(209, "class", "table table-responsive table-bordered table-striped table-wraplastcol");
                builder.AddMarkupContent(210, "<thead class=\"text-bold\"><tr><td>Session ID</td>\n<td>Player ID</td>\n<td>Casino</td>\n<td>Game</td>\n<td>Rounds</td>\n<td>Bet</td>\n<td>Win</td>\n<td>Jackpot</td>\n<td>Netto</td>\n<td>Time Start</td>\n<td>Time Finish</td></tr></thead>");
                builder.OpenElement(211, "tbody");
                builder.OpenElement(212, "tr");
                AddTextCell(builder, 213, ChosenSession.idSession);
                AddTextCell(builder, 215, ChosenSession.Login);
                AddTextCell(builder, 217, CasinosList.FirstOrDefault(x => x.idCasino == ChosenSession.idCasino)?.casinoName);
                AddTextCell(builder, 219, TextExtensions.FromCamelCase(ChosenSession.gameName));

                builder.OpenElement(221, "td");
                builder.OpenElement(222, "span");
                builder.AddContent(223, ChosenSession.rounds);
                // Free rounds are appended only when freeRounds is above zero; 20 rounds with 5
                // free ones read "20 (real) + 5 (free)".
                if (ChosenSession.freeRounds > 0)
                {
                    builder.AddContent(224, " (real) + ");
                    builder.AddContent(225, ChosenSession.freeRounds);
                    builder.AddContent(226, " (free)");
                }
                builder.CloseElement();
                builder.CloseElement();

                // Cells with extra text are built from OpenAmountCell plus a span, so the tooltip
                // still shows the raw bet. Free amounts are appended whenever freeRounds is not
                // zero.
                OpenAmountCell(builder, 230, ChosenSession.bet);
                builder.OpenElement(236, "span");
                builder.AddContent(237, FormatAmount(ChosenSession.bet));
                if (ChosenSession.freeRounds != 0)
                {
                    builder.AddContent(238, " (real) + ");
                    builder.AddContent(239, FormatAmount((decimal)ChosenSession.freeBet));
                    builder.AddContent(240, " (free)");
                }
                builder.CloseElement();
                builder.CloseElement();

                // As in the list, the jackpot is subtracted from win here and shown in its own
                // cell.
                OpenAmountCell(builder, 250, ChosenSession.win - ChosenSession.jackpotWin);
                builder.OpenElement(256, "span");
                builder.AddContent(257, FormatAmount(ChosenSession.win - ChosenSession.jackpotWin));
                if (ChosenSession.freeRounds != 0)
                {
                    builder.AddContent(258, " (real) + ");
                    builder.AddContent(259, FormatAmount((decimal)ChosenSession.freeWin));
                    builder.AddContent(260, " (free)");
                }
                builder.CloseElement();
                builder.CloseElement();

                AddAmountCell(builder, 270, ChosenSession.jackpotWin);

                // Here netto is computed as bet minus win instead of read from netto: bet 100 with
                // win 80 gives 20, shown with table-success.
                OpenAmountCell(builder, 280, ChosenSession.bet - ChosenSession.win, ChosenSession.bet < ChosenSession.win ? "table-danger" : "table-success");
                builder.OpenElement(286, "span");
                builder.AddContent(287, FormatAmount(ChosenSession.bet - ChosenSession.win));
                if (ChosenSession.freeRounds != 0)
                {
                    builder.AddContent(288, " (real) + ");
                    builder.AddContent(289, FormatAmount((decimal)ChosenSession.freeWin));
                    builder.AddContent(290, " (free)");
                }
                builder.CloseElement();
                builder.CloseElement();

                AddTextCell(builder, 295, ChosenSession.datetimeCreated);
                AddTextCell(builder, 297, ChosenSession.datetimeClosed);
                // These four closes end the row, tbody, table and col-11 wrapper, in that order.
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(299, "<div class=\"col-11\"><div class=\"card-title\">Session Detail</div></div>");
            }

            // The device dials depend only on ChosenSessionDeviceSet, not on whether a session id
            // is chosen.
            if (ChosenSessionDeviceSet)
            {
                builder.OpenElement(300, "div");
                builder.AddAttribute(301, "class", "col-12");
                builder.OpenElement(302, "div");
                builder.AddAttribute(303, "class", "row");
                // When desktop equals 100, only a Desktop dial is drawn. Any other value shows the
                // landscape and portrait dials instead, and the desktop value itself is not drawn.
                if (ChosenSessionDevice.desktop == 100)
                {
                    AddKnob(builder, 310, ChosenSessionDevice.desktop, "#ffc107", "Desktop");
                }
                else
                {
                    AddKnob(builder, 330, ChosenSessionDevice.mobile_landscape, "#ffc107", "Landscape");
                    AddKnob(builder, 350, ChosenSessionDevice.mobile_portrait, "#17a2b8", "Portrait");
                }
                // An RTP above 100 is drawn red with its own value as the maximum, so the dial
                // reads full. Otherwise it is green against a maximum of 100: rtp 120 gets a range
                // of 0 to 120, and rtp 95 gets 0 to 100.
                if (ChosenSessionDevice.rtp > 100)
                {
                    AddKnob(builder, 370, ChosenSessionDevice.rtp, "#dc3545", "RTP", ChosenSessionDevice.rtp);
                }
                else
                {
                    AddKnob(builder, 390, ChosenSessionDevice.rtp, "#28a745", "RTP", "100");
                }
                AddKnob(builder, 410, ChosenSessionDevice.autostart, "#3c8dbc", "Autostart");
                AddKnob(builder, 430, ChosenSessionDevice.accelerate, "#bbae17", "Accelerate");
                AddKnob(builder, 450, ChosenSessionDevice.skip, "#6f42c1", "Skip Anim");
                builder.CloseElement();
                builder.CloseElement();
            }
            // Closes only the card header. The card div stays open, so the round list becomes its
            // body.
            builder.CloseElement();

            // Body of the session-detail card: the chosen session's rounds.
            OpenCardBodyColumn(builder, 470);
            builder.OpenElement(476, "div");
            builder.AddAttribute(477, "class", "card");
            builder.AddMarkupContent(478, "<div class=\"card-header\"><h3 class=\"card-title\">Summary</h3></div>");
            builder.OpenElement(479, "div");
            builder.AddAttribute(480, "class", "fc-view-container");
            builder.OpenComponent<RichTableGames<RoundPlus>>(481);
            // Eight headers and eight sort keys, matched by position. The GameName column sorts by
            // the whole Resultdata string, not by the game name shown.
            builder.AddAttribute(482, "Headers", new[] { "Round", "GameName", "Bet", "Win", "Jackpot", "Balance", "Date Started", "Date Confirmed" });
            builder.AddAttribute(483, "Items", BendStats_Session_Rounds);
            builder.AddAttribute(484, "Title", "Rounds");
            builder.AddAttribute(485, "Id", "RoundsList");
            builder.AddAttribute(486, "SortBy", new Func<RoundPlus, object>[]
            {
                u => u.RoundNumber,
                u => u.Resultdata,
                u => u.Bet,
                u => u.Win,
                u => u.JackpotWin,
                u => u.FinalCredit,
                u => u.Started,
                u => u.Confirmed
            });
            builder.AddAttribute(487, "RowTemplate", (RenderFragment<RoundPlus>)(round => row =>
            {
                row.OpenElement(488, "tr");
                // Clicking passes the zero-based RoundNumber to RoundDetail. The cell shows it
                // plus one, so round 0 appears as 1.
                row.AddAttribute(489, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RoundDetail(round.RoundNumber)));
                AddTextCell(row, 490, round.RoundNumber + 1);
                // Resultdata is parsed as JSON on every row render. A missing GameName gives an
                // empty cell, and text that is not a JSON object makes JObject.Parse throw.
                AddTextCell(row, 492, JObject.Parse(round.Resultdata)["GameName"]?.ToString() ?? "");
                // Rounds with a FreeBet above zero get the text-success class on the bet cell;
                // other rounds get an empty class.
                AddAmountCell(row, 500, round.Bet, round.FreeBet > decimal.Zero ? "text-success" : "");
                AddAmountCell(row, 510, round.Win - round.JackpotWin);
                AddAmountCell(row, 520, round.JackpotWin);
                AddAmountCell(row, 530, round.FinalCredit);
                AddTextCell(row, 540, round.Started);
                row.OpenElement(542, "td");
                // A round whose Confirmed is null shows "Not Confirmed" in red; any other round
                // shows its confirmation time.
                row.AddAttribute(543, "class", !round.Confirmed.HasValue ? "text-danger" : "");
                row.AddContent(544, !round.Confirmed.HasValue ? "Not Confirmed" : round.Confirmed.ToString());
                row.CloseElement();
                row.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            CloseCardBodyColumn(builder);
            // Closes the session-detail card.
            builder.CloseElement();

            // Third card, which starts collapsed. It holds the round detail and navigation buttons
            // in its header and the result components in its body.
            builder.OpenElement(600, "div");
            builder.AddAttribute(601, "class", "card collapsed-card");
            builder.OpenElement(602, "div");
            builder.AddAttribute(603, "class", "card-header");
            builder.AddMarkupContent(604, "<div class=\"card-tools\"><button id=\"widget-round\" type=\"button\" class=\"btn btn-tool\" data-card-widget=\"collapse\"><i class=\"fas fa-plus\"></i></button></div>");

            // ChosenRoundNumber is nullable, so null also passes this test. The index reads below
            // use GetValueOrDefault, which turns null into 0.
            if (ChosenRoundNumber != -1)
            {
                // These three games get a table built from the Result and CashoutAt fields of the
                // chosen round's Resultdata, in place of jackpot and balance columns.
                if (ChosenSession.gameName == "Raketa" || ChosenSession.gameName == "CernyPetr" || ChosenSession.gameName == "TokyoSkyfall")
                {
                    builder.OpenElement(605, "div");
                    builder.AddAttribute(606, "class", "col-11");
                    builder.OpenElement(607, "table");
                    builder.AddAttribute(608, "id", "SessionDetailTable");
                    builder.AddAttribute(609, "class", "table table-bordered table-striped table-wraplastcol table-responsive");
                    builder.AddMarkupContent(610, "<thead class=\"text-bold\"><tr><td>Round</td>\n<td>GameName</td>\n<td>Bet</td>\n<td>Win</td>\n<td>GameResult</td>\n<td>CashoutAt</td>\n<td>Started</td>\n<td>Confirmed</td></tr></thead>");
                    builder.OpenElement(611, "tbody");
                    builder.OpenElement(612, "tr");

                    // Shown as a one-based position over the session's round count: index 2 in a
                    // 10-round session reads "3 / 10".
                    builder.OpenElement(613, "td");
                    builder.AddContent(614, ChosenRoundNumber + 1);
                    builder.AddContent(615, " / ");
                    builder.AddContent(616, ChosenSession.rounds);
                    builder.CloseElement();

                    // Game name, bet and win come from the round list at ChosenRoundNumber, while
                    // the result and cashout below come from ChosenRound.
                    AddTextCell(builder, 617, JObject.Parse(BendStats_Session_Rounds[ChosenRoundNumber.GetValueOrDefault()].Resultdata)["GameName"]?.ToString() ?? "");
                    AddAmountCell(builder, 620, BendStats_Session_Rounds[ChosenRoundNumber.GetValueOrDefault()].Bet);
                    AddAmountCell(builder, 630, BendStats_Session_Rounds[ChosenRoundNumber.GetValueOrDefault()].Win);

                    var chosenResultData = JObject.Parse(ChosenRound.Resultdata);
                    // The ! only silences the nullability warning. A missing Result key leaves a
                    // null token, and ToString on it throws.
                    var gameResult = chosenResultData["Result"]!.ToString();
                    // Results below one are shown as 1: "0.5" shows "1", and "2.35" is shown
                    // unchanged. decimal.Parse throws on text that is not a number.
                    AddTextCell(builder, 640, decimal.Parse(gameResult) < decimal.One ? "1" : gameResult);
                    var cashoutAt = chosenResultData["CashoutAt"]!.ToString();
                    // An empty CashoutAt is shown as "-".
                    AddTextCell(builder, 642, cashoutAt.Length == 0 ? "-" : cashoutAt);
                    AddTextCell(builder, 644, ChosenRoundStarted);
                    AddTextCell(builder, 646, ChosenRoundConfirmed);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(650, "div");
                    builder.AddAttribute(651, "class", "col-11");
                    builder.OpenElement(652, "table");
                    builder.AddAttribute(653, "id", "SessionDetailTable");
                    builder.AddAttribute(654, "class", "table table-bordered table-striped table-wraplastcol table-responsive");
                    builder.OpenElement(655, "thead");
                    builder.AddAttribute(656, "class", "text-bold");
                    builder.OpenElement(657, "tr");
                    builder.AddMarkupContent(658, "<td>Round</td>\n<td>GameName</td>\n<td>Bet</td>\n<td>Win</td>\n<td>Jackpot</td>\n<td>Balance</td>\n<td>Started</td>\n<td>Confirmed</td>\n<td>ExternalId</td>");
                    // Header and body both check CanSeeReplay, so the replay column is added or
                    // left out in both together.
                    if (CanSeeReplay)
                    {
                        builder.AddMarkupContent(659, "<td>ReplayLink</td>");
                    }
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(660, "tbody");
                    builder.OpenElement(661, "tr");
                    builder.OpenElement(662, "td");
                    builder.AddContent(663, ChosenRoundNumber + 1);
                    builder.AddContent(664, " / ");
                    builder.AddContent(665, ChosenSession.rounds);
                    builder.CloseElement();

                    // Picks the first total with a GameName: the plain result totals, then the
                    // roulette totals, otherwise the card totals. The roulette and card branches
                    // have no jackpot, so a literal 0 cell without a tooltip keeps the columns
                    // aligned.
                    if (RoundTotalResult.GameName != null)
                    {
                        AddTextCell(builder, 670, RoundTotalResult.GameName);
                        AddAmountCell(builder, 680, RoundTotalResult.TotalBet);
                        AddAmountCell(builder, 690, RoundTotalResult.TotalWin - RoundTotalResult.JackpotWin);
                        AddAmountCell(builder, 700, RoundTotalResult.JackpotWin);
                        AddAmountCell(builder, 710, RoundTotalResult.Balance);
                    }
                    else if (RoundRouletteTotalResult.GameName != null)
                    {
                        AddTextCell(builder, 720, RoundRouletteTotalResult.GameName);
                        AddAmountCell(builder, 730, RoundRouletteTotalResult.TotalBet);
                        AddAmountCell(builder, 740, RoundRouletteTotalResult.TotalWin);
                        builder.AddMarkupContent(750, "<td>0</td>");
                        AddAmountCell(builder, 760, RoundTotalResult.Balance);
                    }
                    else
                    {
                        AddTextCell(builder, 770, RoundCardTotalResult.GameName);
                        AddAmountCell(builder, 780, RoundCardTotalResult.TotalBet);
                        AddAmountCell(builder, 790, RoundCardTotalResult.TotalWin);
                        builder.AddMarkupContent(800, "<td>0</td>");
                        AddAmountCell(builder, 810, RoundTotalResult.Balance);
                    }

                    AddTextCell(builder, 820, ChosenRoundStarted);
                    AddTextCell(builder, 822, ChosenRoundConfirmed);
                    AddTextCell(builder, 824, ChosenRoundExternalId);
                    if (CanSeeReplay)
                    {
                        builder.OpenElement(826, "td");
                        builder.OpenElement(827, "button");
                        builder.AddAttribute(828, "type", "button");
                        builder.AddAttribute(829, "class", "btn btn-primary");
                        // Passes the current round index to GetReplayLink. The resulting
                        // ReplayLink is shown under the table.
                        builder.AddAttribute(830, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GetReplayLink(ChosenRoundNumber)));
                        builder.AddContent(831, "Get Link");
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();

                    if (CanSeeReplay)
                    {
                        builder.OpenElement(832, "div");
                        builder.AddContent(833, "Replay Link: ");
                        builder.AddContent(834, ReplayLink);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }

                // Previous and Next are rendered for every chosen round, whichever table appears
                // above them.
                builder.OpenElement(840, "button");
                builder.AddAttribute(841, "type", "button");
                // At index 0 the button gets the disabled class, and Math.Max still clamps the
                // request to 0 rather than -1. From index 3 it requests 2; with a null index, ?? 1
                // makes it request 0.
                builder.AddAttribute(842, "class", "btn btn-primary " + (ChosenRoundNumber == 0 ? "disabled" : ""));
                builder.AddAttribute(843, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RoundDetail(Math.Max((ChosenRoundNumber ?? 1) - 1, 0))));
                builder.AddContent(844, "Previous Round");
                builder.CloseElement();
                builder.AddMarkupContent(845, " ");
                builder.OpenElement(846, "button");
                builder.AddAttribute(847, "type", "button");
                // The last index, rounds minus one, gets the disabled class, and Math.Min keeps
                // requests in range: with 5 rounds, index 4 requests 4 again. With a null index,
                // ?? -1 makes it request 0, or -1 when the session has no rounds.
                builder.AddAttribute(848, "class", "btn btn-primary " + (ChosenRoundNumber == ChosenSession.rounds - 1 ? "disabled" : "") + " ");
                builder.AddAttribute(849, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RoundDetail(Math.Min((ChosenRoundNumber ?? -1) + 1, ChosenSession.rounds - 1))));
                builder.AddContent(850, "Next Round");
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(851, "<div class=\"card-title\">Round Detail</div>");
            }
            // Closes the round-detail header; the card stays open for the result body.
            builder.CloseElement();

            // The round-detail body is chosen in this order: result cards when RoundTotalResult
            // has a GameName, a roulette card when its TotalBet is above zero, or a Platynko card
            // for that one card game. Otherwise the body stays empty.
            if (RoundTotalResult.GameName != null)
            {
                OpenCardBodyColumn(builder, 860);
                // One ResultCard per entry in Results. The first is labelled Result and the rest
                // FreeSpin, each with a one-based ResultID: three entries give Result 1, FreeSpin
                // 2 and FreeSpin 3.
                for (int i = 0; i < RoundTotalResult.Results.Count(); i++)
                {
                    builder.OpenComponent<ResultCard>(870);
                    builder.AddAttribute(871, "ResultData", RoundTotalResult.Results[i]);
                    builder.AddAttribute(872, "ResultID", i + 1);
                    builder.AddAttribute(873, "ResultType", i == 0 ? "Result" : "FreeSpin");
                    builder.AddAttribute(874, "Game", ChosenSession.gameName);
                    builder.AddAttribute(875, "GameName", RoundTotalResult.GameName);
                    // Memory is passed only for games in GamesWithMemory. For any other game the
                    // parameter is not set at all.
                    if (GamesWithMemory.Contains(RoundTotalResult.GameName))
                    {
                        builder.AddAttribute(876, "Memory", RoundTotalResult.Memory);
                    }
                    builder.AddAttribute(877, "BonusMatrix", BonusMatrix);
                    builder.CloseComponent();
                }
                CloseCardBodyColumn(builder);
            }
            else if (RoundRouletteTotalResult.TotalBet > decimal.Zero)
            {
                OpenCardBodyColumn(builder, 880);
                builder.OpenComponent<CardResultRoulette>(890);
                builder.AddAttribute(891, "TotalBet", RoundRouletteTotalResult.TotalBet);
                builder.AddAttribute(892, "TotalWin", RoundRouletteTotalResult.TotalWin);
                builder.AddAttribute(893, "RouletteResult", RoundRouletteTotalResult.RouletteResult);
                builder.AddAttribute(894, "RouletteBets", RoundRouletteTotalResult.RouletteBets);
                builder.AddAttribute(895, "GameName", RoundRouletteTotalResult.GameName);
                builder.CloseComponent();
                CloseCardBodyColumn(builder);
            }
            else if (RoundCardTotalResult.GameName != null && RoundCardTotalResult.GameName == "PlatynkoMultiplayer")
            {
                OpenCardBodyColumn(builder, 900);
                builder.OpenComponent<CardResultPlatynko>(910);
                builder.AddAttribute(911, "TotalBet", RoundCardTotalResult.TotalBet);
                builder.AddAttribute(912, "TotalWin", RoundCardTotalResult.TotalWin);
                builder.AddAttribute(913, "Dealer", RoundCardTotalResult.Dealer);
                builder.AddAttribute(914, "CardBets", RoundCardTotalResult.CardBets);
                builder.AddAttribute(915, "GameName", RoundCardTotalResult.GameName);
                builder.CloseComponent();
                CloseCardBodyColumn(builder);
            }
            // Closes the round-detail card; the final close ends the section.
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
