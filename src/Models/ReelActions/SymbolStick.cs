/*
 * Reel action holding only a list of integer-array slots, with Type set to SYMBOL_STICK; every
 * other IReelAction value, Symbol included, is null. PrintReelAction writes each slot to the
 * console as a parenthesised tuple.
 */
namespace BRIVATIA.Bend.Admin.Models.ReelActions;

using BRIVATIA.Games.Abstractions;

public class SymbolStick : IReelAction
{
    /// <summary>
    /// Only ever set to null; being expression-bodied, the matching properties cannot be filled
    /// from JSON by the converter, unlike Slots and Type.
    /// </summary>
    private readonly decimal? _win;
    private readonly decimal? _factor;
    private readonly int? _symbol;
    private readonly int? _multiplier;
    private readonly int? _length;
    private readonly int? _lineIndex;
    private readonly int? _numWilds;
    private readonly decimal? _specialValue;

    /// <summary>
    /// Bet has a public setter, so callers and the converter can assign it after construction.
    /// </summary>
    public decimal? Bet { get; set; }

    public decimal? Win => _win;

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

    public SymbolStick(List<int[]> slotsIndices)
    {
        Slots = slotsIndices;
        Type = ActionType.SYMBOL_STICK;
        _win = null;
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
        Console.Write("SymbolStick : " +
                      "Slots: ");
        foreach (var slot in Slots)
        {
            Console.Write("(" + string.Join(",", slot) + ")");
        }

        Console.WriteLine();
    }
}
