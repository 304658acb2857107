/*
 * Renders the admin page for multiplayer tables from three values the page inherits: TableCards
 * (one card per table), SittedPlayers, and Tables (overview rows). The page first shows two
 * summary boxes, then one card per table, then a sortable grid of overview rows drawn by
 * RichTable. The static helpers near the end turn table and player state into CSS class names for
 * colours and icons. The render tree is built by hand, so every OpenElement needs a matching
 * CloseElement in reverse order, and each sequence number is a fixed literal per call site.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Collections.Concurrent;
using System.Linq;
using BRIVATIA.Bend.Database.Model;
using Belvarel.Blazor.Components;

namespace BRIVATIA.Bend.Admin.Pages
{
    /// <summary>
    /// The Route attribute makes this component a routable page at the given path. It adds no state
    /// of its own; all displayed data comes from the base page.
    /// </summary>
    [Route("/multiplayerTables")]
    public class MultiplayerTables : MultiplayerTablesPage
    {
        /// <summary>
        /// Builds the page in three blocks inside one outer section, which is closed only at the
        /// very end. Sequence numbers stay constant per source location, even inside loops, so
        /// Blazor's diff can pair frames across renders. Renumbering them or adding calls with
        /// duplicate numbers in one frame makes the diff less reliable.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "content");

            // Summary boxes
            builder.OpenElement(2, "div");
            // The summary card holds one row with two half-width info boxes, one for table count
            // and one for seated players.
            builder.AddAttribute(3, "class", "card card-default");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card-body");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "row");

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "col-xl-6 col-lg-6 col-md-12 col-sm-12");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "info-box");
            // Static markup for the icon badge. It never changes between renders, so it is emitted
            // as raw markup rather than as elements.
            builder.AddMarkupContent(12, "<span class=\"info-box-icon bg-info\"><i class=\"fas fa-map-pin\"></i></span>\n\n                        ");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "info-box-content");
            builder.AddMarkupContent(15, "<div class=\"row\"><div class=\"col-12\"><span class=\"info-box-text\">Total Tables</span></div></div>\n                            ");
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "row");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "col-12");
            builder.OpenElement(20, "span");
            builder.AddAttribute(21, "class", "text-right; ");
            builder.AddAttribute(22, "style", "float:right; font-size:x-large;");
            // The overview has a row per seat; its tables are the cards ParseTables made.
            builder.AddContent(23, TableCards.Count);
            // These six closes unwind span, col-12, row, info-box-content, info-box and the
            // column, in that order, which leaves the row open for the second box.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(24, "\n                \n                ");

            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "col-xl-6 col-lg-6 col-md-12 col-sm-12");
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "info-box");
            builder.AddMarkupContent(29, "<span class=\"info-box-icon bg-warning\"><i class=\"fas fa-users\"></i></span>\n                        ");
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "info-box-content");
            builder.AddMarkupContent(32, "<div class=\"row\"><div class=\"col-12\"><span class=\"info-box-text\">Sitted Players</span></div></div>\n                            ");
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "row");
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "col-12");
            builder.OpenElement(37, "span");
            builder.AddAttribute(38, "class", "text-right; ");
            builder.AddAttribute(39, "style", "float:right; font-size:x-large;");
            // SittedPlayers is shown exactly as the base page provides it; no counting is done
            // here.
            builder.AddContent(40, SittedPlayers);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // These close the row, card-body and card of the summary block; the outer section
            // stays open.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(41, "\n    ");

            // Table cards
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "row");
            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "col-12");
            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "card");
            builder.AddMarkupContent(48, "<div class=\"card-header\"><div class=\"card-title\">\n                        Multiplayer Tables Visualisation\n                    </div>\n                    <div class=\"card-tools\"><button type=\"button\" class=\"btn btn-tool\" data-toggle=\"fullscreen\" data-target=\"#table-overview\"><i class=\"fas fa-expand\"></i></button></div></div>\n                ");
            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "card-body");
            // This id is the target of the fullscreen button in the card header markup just above,
            // so the two strings must stay identical.
            builder.AddAttribute(51, "id", "table-overview");
            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "class", "row");

            // Each TableCards value becomes a quarter-width column (col-md-3). Cards are drawn in
            // whatever order the collection enumerates its values.
            foreach (var table in TableCards.Values)
            {
                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "class", "col-md-3");
                builder.OpenElement(56, "div");
                builder.AddAttribute(57, "class", "card card-widget widget-multiplayer-table");

                builder.OpenElement(58, "div");
                // The header colour depends on whether the table has anyone seated and how far its
                // NextTimer lies in the past; see GetTableColor.
                builder.AddAttribute(59, "class", "card-header " + GetTableColor(table));
                builder.OpenElement(60, "h3");
                builder.AddAttribute(61, "class", "card-title");
                builder.AddContent(62, table.Name);
                builder.CloseElement();
                builder.AddMarkupContent(63, "\n                                        ");
                builder.OpenElement(64, "div");
                builder.AddAttribute(65, "class", "card-tools");

                builder.OpenElement(66, "span");
                builder.AddAttribute(67, "data-toggle", "tooltip");
                builder.AddAttribute(68, "title", "Table round number");
                builder.AddAttribute(69, "class", "badge bg-light");
                builder.AddMarkupContent(70, "<i class=\"fas fa-hashtag\"></i> ");
                builder.AddContent(71, table.TableRoundNumber);
                builder.CloseElement();
                builder.AddMarkupContent(72, "\n                                            ");

                builder.OpenElement(73, "span");
                builder.AddAttribute(74, "data-toggle", "tooltip");
                builder.AddAttribute(75, "title", "Table queue length");
                // The queue-length badge background grows more alarming as the queue gets longer;
                // see GetTableQLenBg.
                builder.AddAttribute(76, "class", "badge " + GetTableQLenBg(table.QLength));
                builder.AddMarkupContent(77, "<i class=\"fas fa-stream\"></i> ");
                builder.AddContent(78, table.QLength);
                builder.CloseElement();
                builder.AddMarkupContent(79, "\n                                            ");

                builder.OpenElement(80, "span");
                builder.AddAttribute(81, "class", "btn-tool");
                builder.OpenElement(82, "i");
                // This call can throw for an action other than Deal or Shuffle while a timer is
                // set, which would abort rendering of the page.
                builder.AddAttribute(83, "class", GetTableStateIcon(table.NextTimerAction, table.NextTimer));
                builder.CloseElement();
                builder.CloseElement();

                // These close card-tools and card-header, so the footer that follows is a sibling
                // of the header inside the card widget.
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(84, "\n                                    ");

                builder.OpenElement(85, "div");
                builder.AddAttribute(86, "class", "card-footer");
                builder.OpenElement(87, "div");
                builder.AddAttribute(88, "class", "row");

                // Seat is a 1-based counter over table.Players. Null entries still advance it, so
                // an empty seat keeps its column position.
                var seat = 0;
                foreach (var player in table.Players)
                {
                    seat++;
                    builder.OpenElement(89, "div");
                    // The col-sm-3 cells fit four to a 12-column row. Only the fourth seat drops
                    // the right border, so a table with four seats has no border after its last
                    // cell.
                    builder.AddAttribute(90, "class", "col-sm-3 " + (seat == 4 ? "" : "border-right"));
                    builder.OpenElement(91, "div");
                    builder.AddAttribute(92, "class", "description-block");
                    builder.OpenElement(93, "h5");
                    builder.AddAttribute(94, "class", "d-none d-xl-block description-header");
                    // An empty seat (null player) renders a single space, so the header element is
                    // still created with content.
                    builder.AddContent(95, player?.Nick ?? " ");
                    builder.CloseElement();
                    builder.AddMarkupContent(96, "\n                                                        ");
                    builder.OpenElement(97, "span");
                    builder.AddAttribute(98, "class", "description-text");

                    // The status is null both for an empty seat and for a player without a status.
                    // In either case no icons are drawn and the span stays empty.
                    var status = player?.Status;
                    if (status.HasValue)
                    {
                        builder.OpenElement(99, "i");
                        // The status can only have a value here if the player is non-null, which
                        // is what the null-forgiving operator relies on. Example: player Idle with
                        // LastActiveRound 7 at table round 7 gives a check icon.
                        builder.AddAttribute(100, "class", GetPlayerStatusIcon(status, player!.LastActiveRound, table.TableRoundNumber));
                        builder.CloseElement();
                        builder.AddMarkupContent(101, "\n                                                                ");
                        builder.OpenElement(102, "i");
                        // The null-conditional is redundant at this point, but passing int?
                        // matches GetPlayerActivityIcon's signature.
                        builder.AddAttribute(103, "class", GetPlayerActivityIcon(player?.LastActiveRound, table.TableRoundNumber));
                        builder.CloseElement();
                    }

                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }

                // These close the footer row, card-footer, card widget and the col-md-3 column for
                // this table.
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // These close the cards row, card-body, card, col-12 and row of the visualisation
            // block.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(104, "\n    ");

            // Overview grid
            builder.OpenElement(105, "div");
            builder.AddAttribute(106, "class", "row");
            builder.OpenElement(107, "div");
            builder.AddAttribute(108, "class", "col-12");
            builder.OpenElement(109, "div");
            builder.AddAttribute(110, "class", "card");
            builder.AddMarkupContent(111, "<div class=\"card-header\"><div class=\"card-title\">Multiplayer Tables Overview</div></div>\n                ");
            builder.OpenElement(112, "div");
            builder.AddAttribute(113, "class", "card-body");

            // Tables is only checked for being non-empty. When it is empty, the grid component is
            // not created at all and a plain message is shown instead.
            if (Tables.Any())
            {
                builder.OpenElement(114, "div");
                builder.AddAttribute(115, "class", "fc-view-container");
                builder.OpenComponent<RichTable<MultiplayerTableOverview>>(116);
                // Headers, SortBy and the cells in RowTemplate are written in the same order, 16
                // entries each. Header i, sort key i and cell i all describe the same field, so
                // adding or moving a column means changing all three in step.
                builder.AddAttribute(117, "Headers", new[]
                {
                    "TableId", "TableName", "ServicedBy", "Changed", "TableRoundNumber", "Full Seats", "NextTimer", "NextTimerAction",
                    "QLength", "PlayerNick", "PlayerId", "SessionId", "PlayerRound", "LastActiveRound", "Status", "SeatPosition"
                });
                // Items is handed to RichTable as is; any sorting done by the component uses the
                // SortBy selectors below.
                builder.AddAttribute(118, "Items", Tables);
                // Each selector boxes its field to object, so value types such as round numbers
                // and dates are compared through their boxed form.
                builder.AddAttribute(119, "SortBy", new Func<MultiplayerTableOverview, object>[]
                {
                    u => u.TableId,
                    u => u.tableName,
                    u => u.servicedBy,
                    u => u.changed,
                    u => u.TableRoundNumber,
                    u => u.FullSeats,
                    u => u.NextTimer,
                    u => u.NextTimerAction,
                    u => u.QLength,
                    u => u.PlayerNick,
                    u => u.PlayerId,
                    u => u.SessionId,
                    u => u.PlayerRound,
                    u => u.LastActiveRound,
                    u => u.Status,
                    u => u.SeatPosition
                });
                // The RowTemplate is a RenderFragment<T> that RichTable invokes once per item. Its
                // rowBuilder has its own sequence space, so the numbers in it only need to be
                // unique within the template.
                builder.AddAttribute(120, "RowTemplate", (RenderFragment<MultiplayerTableOverview>)(context => rowBuilder =>
                {
                    rowBuilder.OpenElement(121, "tr");
                    rowBuilder.OpenElement(122, "td");
                    rowBuilder.AddContent(123, context.TableId);
                    rowBuilder.CloseElement();
                    rowBuilder.AddMarkupContent(124, "\n                                        ");
                    rowBuilder.OpenElement(125, "td");
                    rowBuilder.AddContent(126, context.tableName);
                    rowBuilder.CloseElement();
                    rowBuilder.AddMarkupContent(127, "\n                                        ");
                    rowBuilder.OpenElement(128, "td");
                    rowBuilder.AddContent(129, context.servicedBy);
                    rowBuilder.CloseElement();
                    rowBuilder.AddMarkupContent(130, "\n                                        ");
                    rowBuilder.OpenElement(131, "td");
                    rowBuilder.AddContent(132, context.changed);
                    rowBuilder.CloseElement();
                    rowBuilder.AddMarkupContent(133, "\n                                        ");
                    rowBuilder.OpenElement(134, "td");
                    rowBuilder.AddContent(135, context.TableRoundNumber);
                    rowBuilder.CloseElement();
                    rowBuilder.AddMarkupContent(136, "\n                                        ");
                    rowBuilder.OpenElement(137, "td");
                    rowBuilder.AddContent(138, context.FullSeats);
                    rowBuilder.CloseElement();
                    rowBuilder.AddMarkupContent(139, "\n                                        ");
                    rowBuilder.OpenElement(140, "td");
                    rowBuilder.AddContent(141, context.NextTimer);
                    rowBuilder.CloseElement();
                    rowBuilder.AddMarkupContent(142, "\n                                        ");
                    rowBuilder.OpenElement(143, "td");
                    rowBuilder.AddContent(144, context.NextTimerAction);
                    rowBuilder.CloseElement();
                    rowBuilder.AddMarkupContent(145, "\n                                        ");
                    rowBuilder.OpenElement(146, "td");
                    rowBuilder.AddContent(147, context.QLength);
                    rowBuilder.CloseElement();
                    rowBuilder.AddMarkupContent(148, "\n                                        ");
                    rowBuilder.OpenElement(149, "td");
                    rowBuilder.AddContent(150, context.PlayerNick);
                    rowBuilder.CloseElement();
                    rowBuilder.AddMarkupContent(151, "\n                                        ");
                    rowBuilder.OpenElement(152, "td");
                    rowBuilder.AddContent(153, context.PlayerId);
                    rowBuilder.CloseElement();
                    rowBuilder.AddMarkupContent(154, "\n                                        ");
                    rowBuilder.OpenElement(155, "td");
                    rowBuilder.AddContent(156, context.SessionId);
                    rowBuilder.CloseElement();
                    rowBuilder.AddMarkupContent(157, "\n                                        ");
                    rowBuilder.OpenElement(158, "td");
                    rowBuilder.AddContent(159, context.PlayerRound);
                    rowBuilder.CloseElement();
                    rowBuilder.AddMarkupContent(160, "\n                                        ");
                    rowBuilder.OpenElement(161, "td");
                    rowBuilder.AddContent(162, context.LastActiveRound);
                    rowBuilder.CloseElement();
                    rowBuilder.AddMarkupContent(163, "\n                                        ");
                    rowBuilder.OpenElement(164, "td");
                    rowBuilder.AddContent(165, context.Status);
                    rowBuilder.CloseElement();
                    rowBuilder.AddMarkupContent(166, "\n                                        ");
                    rowBuilder.OpenElement(167, "td");
                    rowBuilder.AddContent(168, context.SeatPosition);
                    rowBuilder.CloseElement();
                    // This closes the tr. Each row has exactly 16 td cells, matching the header
                    // count.
                    rowBuilder.CloseElement();
                }));
                // The component is closed before the fc-view-container div that wraps it.
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                // The else branch emits only this paragraph, so the card-body still gets closed by
                // the shared closes below.
                builder.AddMarkupContent(169, "<p>There Are No Multiplayer Tables</p>");
            }

            // These close the overview card-body, card, col-12 and row, and finally the outer
            // section opened at the start of the method.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Checks run in order, so the first match wins. An all-empty table is light no matter what
        /// its timer says.
        /// </summary>
        private static string GetTableColor(TableInfo table)
        {
            // All returns true for an empty Players collection too, so a table with no seat
            // entries is also shown as bg-light.
            if (table.Players.All(x => x is null))
            {
                return "bg-light";
            }

            // A NextTimer more than 25 seconds in the past means danger. Example: a timer 30 s ago
            // gives bg-danger, 20 s ago gives bg-warning, and 10 s ago or any future time gives
            // bg-success. A null NextTimer compares false in both lifted comparisons and ends at
            // bg-success.
            if (table.NextTimer < DateTime.Now.AddSeconds(-25))
            {
                return "bg-danger";
            }

            if (table.NextTimer < DateTime.Now.AddSeconds(-15))
            {
                return "bg-warning";
            }

            return "bg-success";
        }

        /// <summary>
        /// The null arm is never reached from BuildRenderTree, which calls this only when the
        /// status has a value. An Idle player counts as done only if they were last active in the
        /// current table round.
        /// </summary>
        private static string? GetPlayerStatusIcon(PlayerInfo.PositionStatus? playerStatus, int playerLastActiveRound, int tableRoundNumber)
        {
            return playerStatus switch
            {
                null => null,
                PlayerInfo.PositionStatus.Idle => playerLastActiveRound == tableRoundNumber ? "fas fa-check" : "far fa-comment-dots",
                PlayerInfo.PositionStatus.BetConfirmed => "fas fa-check",
                PlayerInfo.PositionStatus.LeaveRequested => "fas fa-sign-out-alt",
                _ => "fas fa-question"
            };
        }

        /// <summary>
        /// Maps how many rounds ago the player was last active to a battery level. Example: table
        /// round 10 with last active 8 gives a difference of 2, which is three-quarters.
        /// </summary>
        private static string? GetPlayerActivityIcon(int? playerLastActiveRound, int tableRoundNumber)
        {
            if (playerLastActiveRound is null)
            {
                return null;
            }

            // A difference of 0 or 1 both show full. Five or more rounds, or a negative difference
            // where last active is ahead of the table round, fall to empty.
            return (tableRoundNumber - playerLastActiveRound) switch
            {
                0 or 1 => "fas fa-battery-full",
                2 => "fas fa-battery-three-quarters",
                3 => "fas fa-battery-half",
                4 => "fas fa-battery-quarter",
                _ => "fas fa-battery-empty"
            };
        }

        /// <summary>
        /// A missing timer shows pause before the action is looked at, so a stopped table never
        /// throws here.
        /// </summary>
        private static string GetTableStateIcon(TableInfo.ActionType tableNextTimerAction, DateTime? tableNextTimer)
        {
            if (tableNextTimer is null)
            {
                return "fas fa-pause";
            }

            // Only Deal and Shuffle have icons. Any other action with a timer set throws
            // ArgumentOutOfRangeException, carrying the offending value.
            return tableNextTimerAction switch
            {
                TableInfo.ActionType.Deal => "fas fa-hourglass-half",
                TableInfo.ActionType.Shuffle => "fas fa-exchange-alt",
                _ => throw new ArgumentOutOfRangeException("tableNextTimerAction", tableNextTimerAction, null)
            };
        }

        /// <summary>
        /// Example mapping: a queue of 3 or more gives bg-danger, exactly 2 gives bg-warning, and
        /// 0, 1 or a negative value gives bg-light.
        /// </summary>
        private static string GetTableQLenBg(int tableQLength)
        {
            return tableQLength switch
            {
                >= 3 => "bg-danger",
                2 => "bg-warning",
                _ => "bg-light"
            };
        }

        /// <summary>
        /// Both properties are set by Blazor's property injection when the component is created,
        /// before its lifecycle methods run.
        /// </summary>
        [Inject]
        private API API { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }
    }
}
