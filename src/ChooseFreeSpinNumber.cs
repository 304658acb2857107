/*
 * Carries a chosen free-spin value as a reel action typed PHASE. The constructor keeps only that
 * value, stored in SpecialValue, and the slot indices, and sets every other field to null. Bet and
 * Win stay settable so later code can fill them; the rest are fixed once built.
 */
using System;
using System.Collections.Generic;
using BRIVATIA.Games.Abstractions;

namespace BRIVATIA.Bend.Admin;

public class ChooseFreeSpinNumber : IReelAction
{
    private readonly decimal? factor;
    
    private readonly int? symbol;
    
    private readonly int? multiplier;
    
    private readonly int? length;
    
    private readonly int? lineIndex;
    
    private readonly int? numWilds;
    
    public decimal? Bet
    {
        get;
        set;
    }

    public decimal? Win
    {
        get;
        set;
    }

    public decimal? Factor => factor;

    public int? Symbol => symbol;

    public int? Multiplier => multiplier;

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

    public ChooseFreeSpinNumber(decimal value, List<int[]> slotsIndices)
    {
        Type = ActionType.PHASE;
        // The value passed in is the only number this action holds; Factor and Multiplier stay
        // null.
        SpecialValue = value;
        Slots = slotsIndices;
        symbol = null;
        WinLineType = null;
        length = null;
        lineIndex = null;
        multiplier = null;
        Win = null;
        factor = null;
        Bet = null;
        numWilds = null;
    }

    public void PrintReelAction()
    {
        Console.Write($"Value: {SpecialValue} - " +
                      $"Slots: ");
        // Each slot array prints as one comma-joined group in parentheses, e.g. {0,2} as (0,2).
        foreach (int[] slot in Slots)
        {
            Console.Write("(" + string.Join(",", slot) + ")");
        }

        Console.WriteLine();
    }
}
