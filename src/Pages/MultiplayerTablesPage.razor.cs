/*
 * Polls the API every five seconds for a flat list of table rows and turns it into one card per
 * table, each with up to four seats. Initialization starts the loop without awaiting it, so the
 * page first renders with an empty list. Each pass swaps in the new rows, rebuilds TableCards,
 * recounts the seated players and asks for a re-render. Dispose cancels the token, which stops the
 * loop at its next check or ends the current wait early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using Microsoft.AspNetCore.Components;
using BRIVATIA.Bend.Database.Model;

namespace BRIVATIA.Bend.Admin.Pages
{
	public class MultiplayerTablesPage : ComponentBase, IDisposable
    {
        [Inject] private API API { get; set; }

        protected List<MultiplayerTableOverview> Tables { get; private set; }

        protected int SittedPlayers { get; private set; }

        protected class PlayerInfo
        {
            public string Nick { get; set; }
            public int LastActiveRound { get; set; }
            public enum PositionStatus
            {
                Idle,
                BetConfirmed,
                LeaveRequested
            }
            public PositionStatus Status { get; set; }
        }

        protected class TableInfo
        {
            public Guid Id { get; set; }
            public string Name { get; set; }
            public Guid ServicedBy { get; set; }

            public int TableRoundNumber { get; set; }
            public int QLength { get; set; }

            public enum ActionType
            {
                ResolveBets,
                /// <summary>
                /// Deal shares the number of ResolveBets, so casting that number gives ResolveBets
                /// and the two names compare equal.
                /// </summary>
                Deal = ResolveBets,
                Shuffle
            }

            public ActionType NextTimerAction { get; set; }
            public DateTime? NextTimer { get; set; }

            /// <summary>
            /// Indexed by seat position; a seat with no player row stays null.
            /// </summary>
            public PlayerInfo[] Players { get; } = new PlayerInfo[4];
        }

        protected Dictionary<Guid, TableInfo> TableCards { get; private set; } = new Dictionary<Guid, TableInfo>();

        // Cancelled when the page goes, which ends the polling loop.
        private readonly CancellationTokenSource _stopPolling = new CancellationTokenSource();

        private void ParseTables()
        {
            // Cleared so that each poll rebuilds the cards from scratch; a table found in several
            // rows takes its card fields from its first row only.
            TableCards.Clear();
            foreach (var row in Tables)
            {
                if (!TableCards.ContainsKey(row.TableId))
                    TableCards.Add(row.TableId, new TableInfo()
                    {
                        Id = row.TableId,
                        Name = row.tableName,
                        QLength = row.QLength,
                        ServicedBy = row.servicedBy,

                        NextTimerAction = (TableInfo.ActionType)row.NextTimerAction,
                        NextTimer = row.NextTimer,

                        TableRoundNumber = row.TableRoundNumber
                    });
                // A row without a player only makes sure the table's card exists.
                if (row.PlayerId.HasValue)
                    TableCards[row.TableId].Players[row.SeatPosition.Value] = new PlayerInfo()
                    {
                        Nick = row.PlayerNick,
                        Status = (PlayerInfo.PositionStatus)row.Status.Value,
                        LastActiveRound = row.LastActiveRound.Value
                    };
            }
            // Sorts fullest tables first: a table with three players (one null seat) comes before
            // one with a single player (three null seats), and ties go by Id.
            TableCards = TableCards.OrderBy(x => x.Value.Players.Count(p => p == null)).ThenBy(x => x.Value.Id).ThenBy(x => x.Key).ToDictionary(x => x.Value.Id, x => x.Value);
        }

        protected async override Task OnInitializedAsync()
        {
            Tables = new List<MultiplayerTableOverview>();
            SittedPlayers = 0;
            DoPeriodicUpdate().SafeFireAndForget();
            
            await base.OnInitializedAsync();
        }

        private async Task DoPeriodicUpdate()
        {
            // Makes the method hand its task back at once, so OnInitializedAsync returns before
            // the first API call.
            await Task.Yield();
            while (!_stopPolling.IsCancellationRequested)
            {
                var tables = await API.GetMultiplayerTablesOverview(true).ConfigureAwait(false);
                // The loop resumes off the UI context after ConfigureAwait(false), so the lists the
                // render reads are rebuilt, and the page re-rendered, through InvokeAsync.
                await InvokeAsync(() =>
                {
                    Tables = tables;
                    ParseTables();
                    // Counts the rows that carry a player, so occupied seats across all tables.
                    SittedPlayers = Tables.Count(x => x.PlayerId.HasValue);
                    StateHasChanged();
                }).ConfigureAwait(false);

                // A cancel during this wait ends it with a cancellation exception, which leaves
                // the loop.
                await Task.Delay(5000, _stopPolling.Token).ConfigureAwait(false);
            }
        }

        public void Dispose() => _stopPolling.Cancel();
    }
}
