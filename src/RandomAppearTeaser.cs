using System;
using System.Collections.Generic;
using BRIVATIA.Games.Abstractions;

namespace BRIVATIA.Bend.Admin;

/// <summary>
/// Random-symbol teaser event: only the symbol, win line type and slots carry values.
/// </summary>
public class RandomAppearTeaser : IReelAction
{
    private readonly Nullable<decimal> win;
    
    private readonly Nullable<decimal> factor;
    
    private readonly Nullable<int> multiplier;
    
    private readonly Nullable<int> length;
    
    private readonly Nullable<int> lineIndex;
    
    private readonly Nullable<int> numWilds;
    
    private readonly Nullable<decimal> specialValue;
    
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

    public Nullable<int> Multiplier => multiplier;

    public string WinLineType
    {
        get;
    }

    public Nullable<int> Length => length;

    public Nullable<int> LineIndex => lineIndex;

    public ActionType Type { get; set; }

    public List<int[]> Slots { get; }

    public Nullable<int> NumWilds => numWilds;

    public Nullable<decimal> SpecialValue => specialValue;

    public RandomAppearTeaser(string winLineType, int symbol, List<int[]> slots)
    {
        Symbol = symbol;
        Type = ActionType.RANDOM_APPEAR_TEASER;
        win = default(Decimal?);
        factor = default(Decimal?);
        multiplier = default(Int32?);
        WinLineType = winLineType;
        length = default(Int32?);
        lineIndex = default(Int32?);
        Bet = default(Decimal?);
        numWilds = default(Int32?);
        Slots = slots;
        specialValue = default(Decimal?);
    }

    public void PrintReelAction()
    {
        Console.WriteLine("Random Appear Teaser");
        Console.Write("Slots: ");
        // Slots is not checked, so a null list given to the constructor throws here.
        foreach (int[] slot in Slots)
        {
            Console.Write("(" + string.Join(",", slot) + ")");
        }

        Console.WriteLine();
    }
}
