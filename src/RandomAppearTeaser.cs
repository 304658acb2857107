/*
 * Describes a random-appear teaser as a reel action typed RANDOM_APPEAR_TEASER. It records which
 * symbol appears, the slot indices where it lands and a win-line type. Every payout field is left
 * null, so Win, Factor and Multiplier read as null. Only Bet and Type can change after
 * construction.
 */
using System;
using System.Collections.Generic;
using BRIVATIA.Games.Abstractions;

namespace BRIVATIA.Bend.Admin;

public class RandomAppearTeaser : IReelAction
{
    private readonly decimal? win;
    
    private readonly decimal? factor;
    
    private readonly int? multiplier;
    
    private readonly int? length;
    
    private readonly int? lineIndex;
    
    private readonly int? numWilds;
    
    private readonly decimal? specialValue;
    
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

    public int? Multiplier => multiplier;

    public string WinLineType
    {
        get;
    }

    public int? Length => length;

    public int? LineIndex => lineIndex;

    public ActionType Type { get; set; }

    public List<int[]> Slots { get; }

    public int? NumWilds => numWilds;

    /// <summary>
    /// Backed by a field set to null in the constructor, so it always reads null.
    /// </summary>
    public decimal? SpecialValue => specialValue;

    public RandomAppearTeaser(string winLineType, int symbol, List<int[]> slots)
    {
        Symbol = symbol;
        Type = ActionType.RANDOM_APPEAR_TEASER;
        win = null;
        factor = null;
        multiplier = null;
        WinLineType = winLineType;
        length = null;
        lineIndex = null;
        Bet = null;
        numWilds = null;
        Slots = slots;
        specialValue = null;
    }

    public void PrintReelAction()
    {
        Console.WriteLine("Random Appear Teaser");
        Console.Write("Slots: ");
        // Slots is the list given to the constructor; each entry prints as a group in parentheses,
        // e.g. {1,4} as (1,4).
        foreach (int[] slot in Slots)
        {
            Console.Write("(" + string.Join(",", slot) + ")");
        }

        Console.WriteLine();
    }
}
