/*
 * Records a chosen symbol and the slot positions it applies to, as an IReelAction of type
 * SymbolChoice. Every win-related member is null, and printing shows only the symbol, not the
 * slots.
 */
using System;
using System.Collections.Generic;
using BRIVATIA.Bend.GameServer.Plugin.RoyalJackpot.Model;
using BRIVATIA.Games.Abstractions;

namespace BRIVATIA.Bend.Admin
{
    public class SymbolChoiceOnPosition : IReelAction
    {
        readonly decimal? win;
        readonly decimal? factor;
        readonly int? multiplier;
        readonly int? length;
        readonly int? lineIndex;
        readonly int? numWilds;
        readonly decimal? specialValue;


        public decimal? Bet { get; set; }
        public decimal? Win => win;
        public decimal? Factor => factor;
        public int? Symbol { get; }
        public int? Multiplier => multiplier;
        public string WinLineType { get; }
        public int? Length => length;
        public int? LineIndex => lineIndex;
        public ActionType Type { get; set; }
        public List<int[]> Slots { get; }
        public int? NumWilds => numWilds;
        public decimal? SpecialValue => specialValue;


        /// <summary>
        /// Slots keeps the caller's list reference as given, null included. Since PrintReelAction
        /// never reads Slots, a null list does not fail there. Bet stays settable for callers that
        /// assign it later.
        /// </summary>
        public SymbolChoiceOnPosition(int symbol, List<int[]> slots)
        {
            this.Symbol = symbol;
            this.Type = ActionType.SymbolChoice;
            this.win = null;
            this.factor = null;
            this.multiplier = null;
            this.WinLineType = null;
            this.length = null;
            this.lineIndex = null;
            this.Bet = null;
            this.numWilds = null;
            this.Slots = slots;
            this.specialValue = null;
        }

        public void PrintReelAction()
        {
            Console.Write($"Symbol Choice : {Symbol} ");
            Console.WriteLine();
        }

    }
}
