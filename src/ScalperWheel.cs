/*
 * Describes one wheel result as a symbol index, a list of starting slots and a win flag kept in
 * SpecialValue. Factor and Multiplier are set to null and never change. So Win, although defined
 * as Bet times Factor times Multiplier, reads null even after Bet is set.
 */
using System;
using System.Collections.Generic;
using BRIVATIA.Bend.Shared;
using BRIVATIA.Games.Abstractions;

namespace BRIVATIA.Bend.Admin
{
    public class ScalperWheel : IReelAction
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

        public ScalperWheel(int symbol, List<int[]> slotsIndices, int specialValue)
        {
            this.Type = ActionType.ScalperWheel;
            SpecialValue = specialValue;
            Slots = slotsIndices;
            this.Symbol = symbol;
            this.factor = null;
            this.lineIndex = null;
            this.length = null;
            this.multiplier = null;
            this.WinLineType = null;
            this.numWilds = null;
            this.Bet = null;
        }
        public void PrintReelAction()
        {
            // Only a SpecialValue of exactly 1 prints "Winning"; 0, 2 or any other value prints
            // "Losing". Symbol is shown as the result index, and Slots must be non-null for the
            // loop below.
            Console.Write($"Scalper: Is "+ (SpecialValue == 1 ?"Winning | " : "Losing | ")
                            + $"Index of result: {Symbol} "
                            + "Starting Slots: ");
            foreach (var index in Slots)
            {
                Console.Write("(" + string.Join(",", index) + ")");
            }
            Console.WriteLine();
        }
    }
}
