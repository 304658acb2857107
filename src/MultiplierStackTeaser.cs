using System;
using System.Collections.Generic;
using BRIVATIA.Games.Abstractions;

namespace BRIVATIA.Bend.Admin;

/// <summary>
/// Multiplier-stack event; the reel number travels in SpecialValue.
/// </summary>
public class MultiplierStackTeaser : IReelAction
{
    private readonly Nullable<decimal> win;
    
    private readonly Nullable<decimal> factor;
    
    private readonly Nullable<int> length;
    
    private readonly Nullable<int> lineIndex;
    
    private readonly Nullable<int> numWilds;
    
    public Nullable<decimal> Bet
    {
        get;
        set;
    }

    public Nullable<decimal> Win => win;

    public Nullable<decimal> Factor => factor;

    public Nullable<int> Symbol
    {
        get;
    }

    public Nullable<int> Multiplier
    {
        get;
    }

    public string WinLineType
    {
        get;
    }

    public Nullable<int> Length => length;

    public Nullable<int> LineIndex => lineIndex;

    public ActionType Type { get; set; }

    public List<int[]> Slots { get; }

    public Nullable<int> NumWilds => numWilds;

    public Nullable<decimal> SpecialValue
    {
        get;
    }

    public MultiplierStackTeaser(string winLineType, int symbol, int multiplier, int reel)
    {
        Symbol = symbol;
        Type = ActionType.MULTIPLIERSTACK_ACTIVATOR;
        win = default(Decimal?);
        factor = default(Decimal?);
        Multiplier = multiplier;
        WinLineType = winLineType;
        length = default(Int32?);
        lineIndex = default(Int32?);
        Bet = default(Decimal?);
        numWilds = default(Int32?);
        // No slots, so anything reading Slots must handle null.
        Slots = null;
        // The reel index is stored as a decimal SpecialValue; read it back as a whole number.
        SpecialValue = reel;
    }

    public void PrintReelAction()
    {
        // Prints the same heading as RandomAppearTeaser, so its output is told apart only by the
        // Multiplier and Reel fields that follow.
        Console.WriteLine("Random Appear Teaser");
        Console.Write($"Multiplier:{Multiplier}");
        Console.Write($"Reel:{SpecialValue}");
        Console.WriteLine();
    }
}
