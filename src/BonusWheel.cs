/*
 * Describes a bonus-wheel start as a reel action typed BONUS_STARTED. The constructor fixes the
 * factor, slots, win-line type and special value, and leaves the symbol, line, length and wild
 * data null. Win is computed each time it is read from Bet, so Bet must be set before Win yields a
 * number.
 */
using System;
using System.Collections.Generic;
using BRIVATIA.Games.Abstractions;

namespace BRIVATIA.Bend.Admin;

public class BonusWheel : IReelAction
{
    private readonly int? symbol;
    
    private readonly int? length;
    
    private readonly int? lineIndex;
    
    private readonly int? numWilds;
    
    public decimal? Bet
    {
        get;
        set;
    }

    /// <summary>
    /// Uses lifted nullable arithmetic: while Bet is null, Win is null. With Bet 2, Factor 1.5 and
    /// the fixed Multiplier 1, Win is 3.
    /// </summary>
    public decimal? Win => Bet * Factor * Multiplier;

    public decimal? Factor { get; }

    public int? Symbol => symbol;
    public int? Multiplier { get; }
    public string WinLineType { get; }
    public int? Length => length;

    public int? LineIndex => lineIndex;

    public ActionType Type { get; set; }

    public List<int[]> Slots { get; }

    public int? NumWilds => numWilds;

    public decimal? SpecialValue
    {
        get;
    }

    public BonusWheel(decimal factor, int specialValue, List<int[]> slotsIndices, string winLineType)
    {
        Type = ActionType.BONUS_STARTED;
        symbol = null;
        Factor = factor;
        Slots = slotsIndices;
        lineIndex = null;
        length = null;
        // Kept at 1, so Win reduces to Bet times Factor.
        Multiplier = 1;
        WinLineType = winLineType;
        numWilds = null;
        Bet = null;
        SpecialValue = specialValue;
    }

    public void PrintReelAction()
    {
        // Symbol and Length are always null here, so they print as empty text.
        Console.Write($"Bonus Wheel: {Symbol} - " +
                      $"Win: {Win} " +
                      $"Factor: {Factor}, " +
                      $"Length: {Length}, " +
                      $"Multiplier:{Multiplier}, " +
                      $"Slots: ");
        if (Slots != null)
        {
            foreach (var slot in Slots)
            {
                Console.Write("(" + string.Join(",", slot) + ")");
            }
        }

        Console.WriteLine();
    }
}
