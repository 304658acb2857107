using System;
using System.Collections.Generic;
using BRIVATIA.Games.Abstractions;

namespace BRIVATIA.Bend.Admin;

/// <summary>
/// Bonus start event; the win comes from bet, factor and multiplier rather than being stored.
/// </summary>
public class BonusWheel : IReelAction
{
    private readonly Nullable<int> symbol;
    
    private readonly Nullable<int> length;
    
    private readonly Nullable<int> lineIndex;
    
    private readonly Nullable<int> numWilds;
    
    public Nullable<decimal> Bet
    {
        get;
        set;
    }

    /// <summary>
    /// Null until Bet is set, since any null operand makes the product null; e.g. Bet 2, Factor 5,
    /// Multiplier 1 gives 10.
    /// </summary>
    public Nullable<decimal> Win => Bet * Factor * Multiplier;

    public Nullable<decimal> Factor { get; }

    public Nullable<int> Symbol => symbol;
    public Nullable<int> Multiplier { get; }
    public string WinLineType { get; }
    public Nullable<int> Length => length;

    public Nullable<int> LineIndex => lineIndex;

    public ActionType Type { get; set; }

    public List<int[]> Slots { get; }

    public Nullable<int> NumWilds => numWilds;

    public Nullable<decimal> SpecialValue
    {
        get;
    }

    public BonusWheel(decimal factor, int specialValue, List<int[]> slotsIndices, string winLineType)
    {
        Type = ActionType.BONUS_STARTED;
        symbol = default(Int32?);
        Factor = factor;
        Slots = slotsIndices;
        lineIndex = default(Int32?);
        length = default(Int32?);
        // Fixed at 1, so Win equals Bet times Factor.
        Multiplier = 1;
        WinLineType = winLineType;
        numWilds = default(Int32?);
        Bet = default(Decimal?);
        // The int special value is kept as a decimal to fit the shared interface.
        SpecialValue = specialValue;
    }

    public void PrintReelAction()
    {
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
