/*
 * Describes a symbol pop reel action. It records only the affected slots, each given as an int
 * array, and fixes Type to SymbolPop. Symbol, win, factor and the other payout fields stay null.
 * Bet and Type remain settable, and everything else is set once in the constructor.
 */
using BRIVATIA.Games.Abstractions;

namespace BRIVATIA.Bend.Admin
{
    public class SymbolPop : IReelAction
    {
        public decimal? Bet { get; set; }

        public decimal? Win => _winAmount;
        public decimal? Factor => _factor;
        public int? Symbol => _symbol;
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
        private readonly int? _symbol;
        private readonly int? _multiplier;
        private readonly int? _length;
        private readonly int? _lineIndex;
        private readonly int? _numWilds;
        private readonly decimal? _specialValue;

        public SymbolPop(List<int[]> slotsIndices)
        {
            // The caller's list reference is stored as is, so later changes to that list show up
            // in Slots.
            Slots = slotsIndices;
            Type = ActionType.SymbolPop;
            _winAmount = null;
            _factor = null;
            _multiplier = null;
            WinLineType = null;
            _length = null;
            _lineIndex = null;
            Bet = null;
            _numWilds = null;
            _symbol = null;
            _specialValue = null;
        }

        public void PrintReelAction()
        {
            Console.Write($"SymbolPop : " + "Slots: ");

            // Each slot prints in parentheses with no separator. For example, slots {0,2} and
            // {1,3} print as "(0,2)(1,3)". Slots must not be null here.
            foreach (int[] slot in Slots)
            {
                Console.Write("(" + string.Join(",", slot) + ")");
            }
            Console.WriteLine();
        }


    }
}
