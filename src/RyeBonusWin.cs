/*
 * Holds one bonus win whose payout is derived on each read as Bet times Factor times Multiplier.
 * Slots wraps the single line index array passed in, and the result type is kept in SpecialValue.
 * Bet is never assigned in the constructor, so Win stays null until a caller sets Bet.
 */
using System;
using System.Collections.Generic;
using BRIVATIA.Bend.Shared;
using BRIVATIA.Games.Abstractions;

namespace BRIVATIA.Bend.Admin
{
    public class RyeBonusWin : IReelAction
    {
        public decimal? Bet { get; set; }
        /// <summary>
        /// Uses lifted nullable arithmetic: Bet 2, Factor 1.5 and Multiplier 3 give 9, and any null
        /// operand gives null.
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
        public int? NumWilds { get; }
        public decimal? SpecialValue { get; }
        public RyeBonusWin(int symbol, decimal factor, int multiplier, int[] linesIndices, string winLineType, decimal resultType, int lineIndex)
        {
            this.Type = ActionType.RyeBonusWin;
            this.Symbol = symbol;
            this.Factor = factor;
            this.Slots = new List<int[]> { linesIndices };
            this.Multiplier = multiplier;
            this.WinLineType = winLineType;
            this.SpecialValue = resultType;
            this.LineIndex = lineIndex;
        }
        public void PrintReelAction()
        {
            Console.Write($"RyeBonusWin: "
                            + $"Win: {Win} "
                            + $"Factor: {Factor}, "
                            + $"Symbol: {Symbol}, "
                            + $"Multiplier:{Multiplier}, "
                            + $"Special Value:{SpecialValue}, "
                            + $"Slots: ");
            // Slots holds exactly one array here, so this prints one parenthesised group such as
            // "(0,1,2)".
            foreach (var index in Slots)
            {
                Console.Write("(" + string.Join(",", index) + ")");
            }
            Console.WriteLine();
        }
    }
}
