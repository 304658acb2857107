/*
 * Reel action whose constructor turns a per-reel index array into [reel, index] pairs and stores
 * the symbol, factor, multiplier and line metadata, while Win is computed from Bet, Factor and
 * Multiplier on each read.
 */
namespace BRIVATIA.Bend.Admin.Models.ReelActions;

using BRIVATIA.Games.Abstractions;

public class WinLine : IReelAction
{
    /// <summary>
    /// Only ever null; SpecialValue has no other source.
    /// </summary>
    private readonly decimal? _specialValue;

    public decimal? Bet { get; set; }

    public decimal? Win
    {
        get
        {
            // Null while Bet is unset, which the constructor leaves null; with Bet 0.5, Factor 4
            // and Multiplier 3 it returns 6.
            return Bet * Factor * Multiplier;
        }
    }

    public decimal? Factor { get; }

    public int? Symbol { get; }

    public int? Multiplier { get; }

    public string WinLineType { get; }

    public int? Length { get; }

    public int? LineIndex { get; }

    public ActionType Type { get; set; }

    public List<int[]> Slots { get; }

    public int? NumWilds { get; }

    public decimal? SpecialValue => _specialValue;

    /// <summary>
    /// slotsIndices is indexed by reel, with -1 marking a reel that is not part of the line.
    /// </summary>
    public WinLine(int symbol, decimal factor, int multiplier, int[] slotsIndices, int length, int lineIndex, string winLineType, int numWilds = 0)
    {
        // The converter may overwrite Type afterwards, e.g. with WIN_REGULAR or STICKY_WILD.
        Type = ActionType.WIN_LINE;
        Symbol = symbol;
        Factor = factor;
        Slots = new List<int[]>();
        // Example: {1, -1, 2} gives Slots [[0,1], [2,2]]; Length is taken from the argument, not
        // from this count.
        for (var reel = 0; reel < slotsIndices.Length; reel++)
        {
            if (slotsIndices[reel] != -1)
            {
                Slots.Add(new[] {reel, slotsIndices[reel]});
            }
        }

        LineIndex = lineIndex;
        Length = length;
        Multiplier = multiplier;
        WinLineType = winLineType;
        NumWilds = numWilds;
        _specialValue = null;
    }

    public void PrintReelAction()
    {
        Console.Write($"WinLine: {LineIndex} - " +
                      $"Win: {Win} " +
                      $"Factor: {Factor}, " +
                      $"Symbol: {Symbol}, " +
                      $"Length: {Length}, " +
                      $"Multiplier:{Multiplier}, " +
                      $"NumWilds: {NumWilds}, " +
                      $"Slots: ");
        foreach (var slot in Slots)
        {
            Console.Write("(" + string.Join(",", slot) + ")");
        }

        Console.WriteLine();
    }
}
