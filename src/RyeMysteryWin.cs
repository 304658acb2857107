/*
 * Two win records, a mystery win and a bonus, are built the same way. Symbol, factor, multiplier,
 * slot list, length, line index and win line type go straight into get-only properties, Bet starts
 * null, and Win is recomputed on each read as Bet times Factor times Multiplier. The two differ in
 * Type and in SpecialValue: the mystery win takes it from an optional integer that defaults to 0,
 * while the bonus leaves it null. NumWilds is null on both.
 */
using System;
using System.Collections.Generic;
using BRIVATIA.Bend.Shared;
using BRIVATIA.Games.Abstractions;

namespace BRIVATIA.Bend.Admin
{
    public class RyeMysteryWin : IReelAction
    {
        readonly int? numWilds;
        public decimal? Bet { get; set; }
        /// <summary>
        /// Because Bet is null after construction, Win reads null until Bet is set; with Bet 1,
        /// Factor 5 and Multiplier 2 it reads 10.
        /// </summary>
        public decimal? Win => Bet * Factor * Multiplier;
        public decimal? Factor { get; }
        public int? Symbol { get; }
        public int? Multiplier { get; }
        public string WinLineType { get; }
        public int? Length { get; }
        public int? LineIndex { get; }
        public ActionType Type { get; set; }
        public List<int[]> Slots { get; }
        public int? NumWilds => numWilds;
        public decimal? SpecialValue { get; }

        public RyeMysteryWin(int symbol, decimal factor,
            int multiplier,
            List<int[]> slotsIndices, int length, int lineIndex, string winLineType, int specialValue = 0)
        {
            this.Type = ActionType.RyeMysteryWin;
            this.Symbol = symbol;
            this.Factor = factor;
            this.Slots = slotsIndices;
            this.LineIndex = lineIndex;
            this.Length = length;
            this.Multiplier = multiplier;
            this.WinLineType = winLineType;
            this.numWilds = null;
            this.Bet = null;
            // The int converts implicitly to decimal, so omitting the argument leaves SpecialValue
            // at 0 rather than null.
            this.SpecialValue = specialValue;
        }
        /// <summary>
        /// Win is evaluated at call time, so Bet must be set first or the Win field prints empty.
        /// Slots must be non-null, and each array prints as a parenthesised comma list:
        /// [[0,2],[1,2]] gives "(0,2)(1,2)". SpecialValue is not shown.
        /// </summary>
        public void PrintReelAction()
        {
            Console.Write($"RyeMysteryWin: {Symbol} - "
                            + $"Win: {Win} "
                            + $"Factor: {Factor}, "
                            + $"Length: {Length}, "
                            + $"Multiplier:{Multiplier}, "
                            + $"Slots: ");
            foreach (var index in Slots)
            {
                Console.Write("(" + string.Join(",", index) + ")");
            }
            Console.WriteLine();
        }
    }

    public class RyeBonus : IReelAction
    {
        readonly int? numWilds;
        readonly decimal? specialValue;
        public decimal? Bet { get; set; }
        public decimal? Win => Bet * Factor * Multiplier;
        public decimal? Factor { get; }
        public int? Symbol { get; }
        public int? Multiplier { get; }
        public string WinLineType { get; }
        public int? Length { get; }
        public int? LineIndex { get; }
        public ActionType Type { get; set; }
        public List<int[]> Slots { get; }
        public int? NumWilds => numWilds;
        public decimal? SpecialValue => specialValue;

        public RyeBonus(int symbol, decimal factor,
            int multiplier,
            List<int[]> slotsIndices, int length, int lineIndex, string winLineType)
        {
            this.Type = ActionType.RyeBonus;
            this.Symbol = symbol;
            this.Factor = factor;
            this.Slots = slotsIndices;
            this.LineIndex = lineIndex;
            this.Length = length;
            this.Multiplier = multiplier;
            this.WinLineType = winLineType;
            this.numWilds = null;
            this.Bet = null;
            // Unlike RyeMysteryWin there is no special value parameter, so SpecialValue always
            // reads null for this type.
            this.specialValue = null;
        }
        public void PrintReelAction()
        {
            Console.Write($"RyeBonus: {Symbol} - "
                            + $"Win: {Win} "
                            + $"Factor: {Factor}, "
                            + $"Length: {Length}, "
                            + $"Multiplier:{Multiplier}, "
                            + $"Slots: ");
            foreach (var index in Slots)
            {
                Console.Write("(" + string.Join(",", index) + ")");
            }
            Console.WriteLine();
        }
    }
}
