using System;
using System.Collections.Generic;
using BRIVATIA.Games.Abstractions;

namespace BRIVATIA.Bend.Admin;

/// <summary>
/// Phase event carrying only the chosen value and slots; every other field starts empty.
/// </summary>
public class ChooseFreeSpinNumber : IReelAction
{
    private readonly Nullable<decimal> factor;
    
    private readonly Nullable<int> symbol;
    
    private readonly Nullable<int> multiplier;
    
    private readonly Nullable<int> length;
    
    private readonly Nullable<int> lineIndex;
    
    private readonly Nullable<int> numWilds;
    
    public Nullable<decimal> Bet
    {
        get;
        set;
    }

    /// <summary>
    /// The only settable result besides Bet; it starts null and nothing here fills it.
    /// </summary>
    public Nullable<decimal> Win
    {
        get;
        set;
    }

    public Nullable<decimal> Factor => factor;

    public Nullable<int> Symbol => symbol;

    public Nullable<int> Multiplier => multiplier;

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

    public ChooseFreeSpinNumber(decimal value, List<int[]> slotsIndices)
    {
        Type = ActionType.PHASE;
        SpecialValue = value;
        Slots = slotsIndices;
        symbol = default(Int32?);
        WinLineType = null;
        length = default(Int32?);
        lineIndex = default(Int32?);
        multiplier = default(Int32?);
        Win = default(Decimal?);
        factor = default(Decimal?);
        Bet = default(Decimal?);
        numWilds = default(Int32?);
    }

    public void PrintReelAction()
    {
        Console.Write($"Value: {SpecialValue} - " +
                      $"Slots: ");
        // Slots is not checked here, so a null list passed to the constructor throws when
        // printing.
        foreach (int[] slot in Slots)
        {
            Console.Write("(" + string.Join(",", slot) + ")");
        }

        Console.WriteLine();
    }
}
