/*
 * Records a count of one symbol: the symbol, the slots where it sits and the number found, kept in
 * SpecialValue and tagged ActionType.SymbolCount. Factor and Multiplier are fixed at null, so Win
 * reads null whatever Bet holds.
 */
using System;
using System.Collections.Generic;
using BRIVATIA.Bend.Shared;
using BRIVATIA.Games.Abstractions;

namespace BRIVATIA.Bend.Admin
{
    public class SymbolCollect : IReelAction
    {
        readonly decimal? factor;
        readonly int? multiplier;
        readonly int? length;
        readonly int? lineIndex;
        readonly int? numWilds;
        public decimal? Bet { get; set; }
        public decimal? Win => Bet * Factor * Multiplier;
        public decimal? Factor => factor;
        public int? Symbol { get; }
        public int? Multiplier => multiplier;
        public string WinLineType { get; }
        public int? Length => length;
        public int? LineIndex => lineIndex;
        public ActionType Type { get; set; }
        public List<int[]> Slots { get; }
        public int? NumWilds => numWilds;
        public decimal? SpecialValue { get; }

        public SymbolCollect(int symbol, List<int[]> slotsIndices, int specialValue)
        {
            this.Type = ActionType.SymbolCount;
            this.Symbol = symbol;
            this.factor = null;
            this.Slots = slotsIndices;
            this.lineIndex = null;
            this.length = null;
            this.multiplier = null;
            this.WinLineType = null;
            this.numWilds = null;
            this.Bet = null;
            this.SpecialValue = specialValue;
        }
        /// <summary>
        /// Prints the symbol, the count and each slot array in parentheses. For example, symbol 7,
        /// count 3 and slots [[0,1],[2,1],[4,0]] give "SymbolCount: 7 - Number:3, Slots:
        /// (0,1)(2,1)(4,0)". Slots must be non-null.
        /// </summary>
        public void PrintReelAction()
        {
            Console.Write($"SymbolCount: {Symbol} - "
                            + $"Number:{SpecialValue}, "
                            + $"Slots: ");
            foreach (var index in Slots)
            {
                Console.Write("(" + string.Join(",", index) + ")");
            }
            Console.WriteLine();
        }
    }
}
