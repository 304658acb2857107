/*
 * Describes a symbol evolution teaser reel action. It records the symbol, the win line type and
 * the affected slots, fixes Type to SymbolEvolutionTeaser, and leaves every payout field null.
 * Only Bet and Type can change after construction. The other members come from readonly fields or
 * getter-only properties that the constructor sets once.
 */
using BRIVATIA.Games.Abstractions;

namespace BRIVATIA.Bend.Admin
{
    public class SymbolEvolutionTeaser : IReelAction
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

        public SymbolEvolutionTeaser(string winLineType, int symbol, List<int[]> slots)
        {
            Symbol = symbol;
            Type = ActionType.SymbolEvolutionTeaser;
            _winAmount = null;
            _factor = null;
            _multiplier = null;
            WinLineType = winLineType;
            _length = null;
            _lineIndex = null;
            Bet = null;
            _numWilds = null;
            Slots = slots;
            _specialValue = null;
        }

        public void PrintReelAction()
        {
            // The constructor sets SpecialValue to null and nothing else changes it, so the value
            // printed after the label is empty.
            Console.Write("SymbolEvolutionTeaser : " + $"{SpecialValue} ");
            Console.WriteLine();
        }
    }
}
