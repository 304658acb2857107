namespace BRIVATIA.Games.Abstractions
{
    /// <summary>
    /// Common part of a round's result: reel, roulette and card games.
    /// </summary>
    public abstract class TotalResultBase
    {
        public string GameName { get; set; }
        public virtual decimal TotalBet { get; set; }
        public virtual decimal TotalWin { get; set; }
        public decimal JackpotWin { get; set; }
        public virtual bool BadWin { get; set; }
        public virtual bool isBonus { get; set; }
        public virtual bool isFeature { get; set; }
    }

    /// <summary>
    /// Result of a reel game's round: the base spin first, then each free spin.
    /// </summary>
    public class TotalResult : TotalResultBase
    {
        public List<Result> Results { get; set; } = new();
    }

    public class TotalResultWithMemory : TotalResult
    {
        public decimal Balance { get; set; }
        public string Memory { get; set; }
    }

    public class Result
    {
        public List<PartResult> PartResults { get; set; } = new();

        public decimal GetTotalFactorFromPartResults()
        {
            return PartResults.Sum(x => x.GetTotalFactorFromLines());
        }
    }

    public class PartResult
    {
        public int[][] SpinMatrix { get; set; }
        public List<IReelAction> ReelActions { get; set; } = new();
        public List<IReelAction> SpinActions { get; set; } = new();

        /// <summary>
        /// Sum of the factors of the part's reel actions.
        /// </summary>
        public decimal GetTotalFactorFromLines()
        {
            return ReelActions.Sum(x => x.Factor ?? decimal.Zero);
        }
    }
}
