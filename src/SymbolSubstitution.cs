/*
 * Describes a symbol substitution reel action: a symbol and the slots it applies to. Type is fixed
 * to SubstituteSymbols, and win, factor, multiplier and the other payout fields stay null. Only
 * Bet and Type can change after construction.
 */
using BRIVATIA.Games.Abstractions;

namespace BRIVATIA.Bend.Admin
{
    public class SymbolSubstitution : IReelAction
    {
        public decimal? Bet { get; set; }

        public decimal? Win => _winAmount;
        public decimal? Factor => _factor;
        public int? Symbol { get; }
        public int? Multiplier => _multiplier;
        public string WinLineType { get; }
        public int? Length => _length;
        public int? LineIndex => _lineIndex;
        public ActionType Type { get; set; }
        public List<int[]> Slots { get; }
        public int? NumWilds => _numWilds;
        public decimal? SpecialValue => _specialValue;

        private readonly decimal? _winAmount;
        private readonly decimal? _factor;
        private readonly int? _multiplier;
        private readonly int? _length;
        private readonly int? _lineIndex;
        private readonly int? _numWilds;
        private readonly decimal? _specialValue;

        public SymbolSubstitution(int symbol, List<int[]> slotsIndices)
        {
            Symbol = symbol;
            Type = ActionType.SubstituteSymbols;
            _winAmount = null;
            _factor = null;
            _multiplier = null;
            WinLineType = null;
            _length = null;
            _lineIndex = null;
            Bet = null;
            _numWilds = null;
            // The caller's list reference is stored as is, so later changes to that list show up
            // in Slots.
            Slots = slotsIndices;
            _specialValue = null;
        }

        public void PrintReelAction()
        {
            // Prints the symbol, then each slot array in parentheses. For example, symbol 4 with
            // slots {1,2} gives "Symbol Substitution : 4, Slots: (1,2)". Slots must not be null.
            Console.Write($"Symbol Substitution : {Symbol}, " + $"Slots: ");

            foreach (int[] slot in Slots)
            {
                Console.Write("(" + string.Join(",", slot) + ")");
            }
            Console.WriteLine();
        }
    }
}
