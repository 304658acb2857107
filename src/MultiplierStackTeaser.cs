/*
 * Describes a multiplier-stack activation as a reel action typed MULTIPLIERSTACK_ACTIVATOR. It
 * holds a symbol, a multiplier, a win-line type and the reel index. Win, factor, length, line,
 * wild count and slots are all null. Only Bet and Type can change after construction.
 */
using System;
using System.Collections.Generic;
using BRIVATIA.Games.Abstractions;

namespace BRIVATIA.Bend.Admin;

public class MultiplierStackTeaser : IReelAction
{
    private readonly decimal? win;
    
    private readonly decimal? factor;
    
    private readonly int? length;
    
    private readonly int? lineIndex;
    
    private readonly int? numWilds;
    
    public decimal? Bet
    {
        get;
        set;
    }

    public decimal? Win => win;

    public decimal? Factor => factor;

    public int? Symbol
    {
        get;
    }

    public int? Multiplier
    {
        get;
    }

    public string WinLineType
    {
        get;
    }

    public int? Length => length;

    public int? LineIndex => lineIndex;

    public ActionType Type { get; set; }

    public List<int[]> Slots { get; }

    public int? NumWilds => numWilds;

    public decimal? SpecialValue
    {
        get;
    }

    public MultiplierStackTeaser(string winLineType, int symbol, int multiplier, int reel)
    {
        Symbol = symbol;
        Type = ActionType.MULTIPLIERSTACK_ACTIVATOR;
        win = null;
        factor = null;
        Multiplier = multiplier;
        WinLineType = winLineType;
        length = null;
        lineIndex = null;
        Bet = null;
        numWilds = null;
        Slots = null;
        // The reel index is kept in SpecialValue, converted from int to decimal, since the action
        // has no field of its own for it.
        SpecialValue = reel;
    }

    public void PrintReelAction()
    {
        Console.WriteLine("Random Appear Teaser");
        // Multiplier 3 on reel 2 prints as Multiplier:3Reel:2 on one line.
        Console.Write($"Multiplier:{Multiplier}");
        Console.Write($"Reel:{SpecialValue}");
        Console.WriteLine();
    }
}
