/*
 * Describes a symbol spread reel action: the spreading symbol, the slots it covers and a length,
 * with Type fixed to Spread. Unlike the sibling reel actions, its Win is computed on each read
 * instead of being stored. Bet and Type remain settable, and the other values are set once in the
 * constructor.
 */
using BRIVATIA.Games.Abstractions;

namespace BRIVATIA.Bend.Admin
{
    public class SymbolSpread : IReelAction
    {
        public decimal? Bet { get; set; }

        /// <summary>
        /// Win is the product Bet × Factor × Multiplier, and it is null while any of the three has
        /// no value.
        /// </summary>
        public decimal? Win => Bet.HasValue && Factor.HasValue && Multiplier.HasValue ? Bet.Value * Factor.Value * Multiplier.Value : null;
        public decimal? Factor => _factor;
        public int? Symbol { get; }
        public int? Multiplier => _multiplier;
        public string WinLineType { get; }
        public int? Length { get; }
        public int? LineIndex => _lineIndex;
        public ActionType Type { get; set; }
        public List<int[]> Slots { get; }
        public int? NumWilds => _numWilds;
        public decimal? SpecialValue => _specialValue;

        private readonly decimal? _factor;
        private readonly int? _lineIndex;
        private readonly int? _multiplier;
        private readonly int? _numWilds;
        private readonly decimal? _specialValue;

        //Symbol Spread 
        public SymbolSpread(int symbol, List<int[]> slotsIndices, int length)
        {
            Type = ActionType.Spread;

            Symbol = symbol;
            _factor = null;
            Slots = slotsIndices;
            _lineIndex = null;
            Length = length;
            _multiplier = null;
            WinLineType = null;
            _numWilds = null;
            Bet = null;
            _specialValue = null;
        }

        public void PrintReelAction()
        {
            // Prints the symbol, then each slot array in parentheses. For example, symbol 3 with
            // slots {0,1} gives "SymbolSpreadAction: 3 - Slots: (0,1)".
            Console.Write($"SymbolSpreadAction: {Symbol} - " + $"Slots: ");

            foreach (int[] slot in Slots)
            {
                Console.Write("(" + string.Join(",", slot) + ")");
            }
            Console.WriteLine();
        }
    }
}
