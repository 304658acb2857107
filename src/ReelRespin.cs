/*
 * Three action records that fill the shared IReelAction property set, leave every member they do
 * not carry as null, and print themselves to the console. One holds a list of dimension arrays and
 * a win line type for an expand teaser. One holds a single reel value with a length and line index
 * for a one-reel respin. One holds two reel index arrays that split the reels into stuck and
 * respun ones. None of them computes a win, so Win, Factor and Multiplier stay null on all three.
 */
using System;
using System.Collections.Generic;
using BRIVATIA.Bend.Shared;
using BRIVATIA.Games.Abstractions;

namespace BRIVATIA.Bend.Admin
{
    /// <summary>
    /// After construction only WinLineType, Slots and Type carry values, and Bet and Type are the
    /// only settable members.
    /// </summary>
    public class ReelExpandTeaser : IReelAction
    {
        readonly decimal? win;
        readonly decimal? factor;
        readonly int? symbol;
        readonly int? multiplier;
        readonly int? length;
        readonly int? lineIndex;
        readonly int? numWilds;
        readonly decimal? specialValue;
        public decimal? Bet { get; set; }
        public decimal? Win => win;
        public decimal? Factor => factor;
        public int? Symbol => symbol;
        public int? Multiplier => multiplier;
        public string WinLineType { get; }
        public int? Length => length;
        public int? LineIndex => lineIndex;
        public ActionType Type { get; set; }
        public List<int[]> Slots { get; }
        public int? NumWilds => numWilds;
        public decimal? SpecialValue => specialValue;

        public ReelExpandTeaser(string winLineType, List<int[]> dimension)
        {
            this.symbol = null;
            this.Type = ActionType.ReelExpandTeaser;
            this.win = null;
            this.factor = null;
            this.multiplier = null;
            this.WinLineType = winLineType;
            this.length = null;
            this.lineIndex = null;
            this.Bet = null;
            this.numWilds = null;
            this.Slots = dimension;
            this.specialValue = null;
        }
        /// <summary>
        /// Prints only the first array in Slots, joined with commas: a dimension of [[3,4,5]] gives
        /// "Expand Teaser Dimension : 3,4,5". Slots must be non-null with at least one entry, or
        /// the indexing throws.
        /// </summary>
        public void PrintReelAction()
        {
            Console.Write($"Expand Teaser Dimension : " + string.Join(",", Slots[0]));
            Console.WriteLine();
        }
    }

    public class ReelRespin : IReelAction
    {
        readonly decimal? win;
        readonly decimal? factor;
        readonly int? symbol;
        readonly int? multiplier;
        readonly int? numWilds;


        public decimal? Bet { get; set; }
        public decimal? Win => win;
        public decimal? Factor => factor;
        public int? Symbol => symbol;
        public int? Multiplier => multiplier;
        public string WinLineType { get; }
        public int? Length { get; }
        public int? LineIndex { get; }
        public ActionType Type { get; set; }
        public List<int[]> Slots { get; }
        public int? NumWilds => numWilds;
        public decimal? SpecialValue { get; }

        /// <summary>
        /// The reel argument is a non-nullable decimal kept in SpecialValue, so SpecialValue is
        /// never null here. The length and lineIndex arguments pass through unchanged and may be
        /// null.
        /// </summary>
        public ReelRespin(decimal reel, int? length, int? lineIndex)
        {
            this.symbol = null;
            this.Type = ActionType.ReelRespin;
            this.win = null;
            this.factor = null;
            this.multiplier = null;
            this.WinLineType = null;
            this.Length = length;
            this.LineIndex = lineIndex;
            this.Bet = null;
            this.numWilds = null;
            this.Slots = null;
            this.SpecialValue = reel;
        }
        /// <summary>
        /// Shows only SpecialValue, so reel 2 prints "ReelRespin : 2 "; Length and LineIndex are
        /// not printed.
        /// </summary>
        public void PrintReelAction()
        {
            Console.Write($"ReelRespin : {SpecialValue} ");
            Console.WriteLine();
        }
    }

    public class ReelsRespin : IReelAction
    {
        readonly decimal? win;
        readonly decimal? factor;
        readonly int? symbol;
        readonly int? multiplier;
        readonly int? length;
        readonly int? lineIndex;
        readonly int? numWilds;
        readonly decimal? specialValue;
        public decimal? Bet { get; set; }
        public decimal? Win => win;
        public decimal? Factor => factor;
        public int? Symbol => symbol;
        public int? Multiplier => multiplier;
        public string WinLineType { get; }
        public int? Length => length;
        public int? LineIndex => lineIndex;
        public ActionType Type { get; set; }
        public List<int[]> Slots { get; }
        public int? NumWilds => numWilds;
        public decimal? SpecialValue => specialValue;
        public int[] StickReels { get; }
        public int[] RespinReels { get; }

        public ReelsRespin(int[] stickReels, int[] respinReels)
        {
            this.symbol = null;
            this.Type = ActionType.ReelsRespin;
            this.win = null;
            this.factor = null;
            this.multiplier = null;
            this.WinLineType = null;
            this.length = null;
            this.lineIndex = null;
            this.Bet = null;
            this.numWilds = null;
            this.Slots = null;
            this.specialValue = null;
            this.StickReels = stickReels;
            this.RespinReels = respinReels;
        }
        /// <summary>
        /// Writes both reel arrays as comma-joined lists on one line. string.Join throws on a null
        /// array, so both constructor arguments must be non-null before this is called.
        /// </summary>
        public void PrintReelAction()
        {
            Console.Write($"ReelsRespin :  ");
            Console.Write($"StickReels : " + string.Join(",", StickReels));
            Console.Write($"RespinReels : " + string.Join(",", RespinReels));
            Console.WriteLine();
        }
    }
}
