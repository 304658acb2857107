/*
 * Reel action holding one symbol and a list of integer-array slots, with Type set to
 * SYMBOL_EXPANSION; its other IReelAction values are null. PrintReelAction writes the symbol and
 * each slot to the console.
 */
namespace BRIVATIA.Bend.Admin.Models.ReelActions;

using BRIVATIA.Games.Abstractions;

public class SymbolExpansion : IReelAction
{
    /// <summary>
    /// These fields are only set to null, and their expression-bodied properties have no backing
    /// field the converter could fill, so Win, Factor and the rest stay null even after JSON
    /// reading.
    /// </summary>
    private readonly decimal? _win;
    private readonly decimal? _factor;
    private readonly int? _multiplier;
    private readonly int? _length;
    private readonly int? _lineIndex;
    private readonly int? _numWilds;
    private readonly decimal? _specialValue;

    public int? Symbol { get; }
    public List<int[]> Slots { get; }
    public ActionType Type { get; set; }

    public decimal? Win => _win;
    public decimal? Factor => _factor;
    public int? Multiplier => _multiplier;
    public string WinLineType { get; }
    public int? Length => _length;
    public int? LineIndex => _lineIndex;
    public decimal? Bet { get; set; }
    public int? NumWilds => _numWilds;
    public decimal? SpecialValue => _specialValue;

    public SymbolExpansion(int symbol, List<int[]> slotsIndices)
    {
        Symbol = symbol;
        Slots = slotsIndices;
        Type = ActionType.SYMBOL_EXPANSION;
        _win = null;
        _factor = null;
        _multiplier = null;
        WinLineType = null;
        _length = null;
        _lineIndex = null;
        Bet = null;
        _numWilds = null;
        _specialValue = null;
    }

    public void PrintReelAction()
    {
        Console.Write($"SymbolExpansion : {Symbol} " +
                      $"Slots: ");
        foreach (var slot in Slots)
        {
            // A slot {0,2} prints as (0,2).
            Console.Write("(" + string.Join(",", slot) + ")");
        }

        Console.WriteLine();
    }
}
