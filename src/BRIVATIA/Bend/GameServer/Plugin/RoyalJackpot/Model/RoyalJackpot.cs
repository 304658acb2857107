namespace BRIVATIA.Bend.GameServer.Plugin.RoyalJackpot.Model
{
    /// <summary>
    /// Settings of a jackpot: its value grows by Contrib of each bet from MinValue to MaxValue.
    /// </summary>
    public class RoyalJackpotConfig
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public decimal MinValue { get; set; }
        public decimal MaxValue { get; set; }
        public decimal Contrib { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime ValidTo { get; set; }
    }

    /// <summary>
    /// One run of a jackpot, from its start to its win; WinTime is null while it runs.
    /// </summary>
    public class RoyalJackpotCycle
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public decimal CurrentValue { get; set; }
        public decimal MinValue { get; set; }
        public decimal MaxValue { get; set; }
        public decimal Contrib { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime ValidTo { get; set; }
        public DateTime? WinTime { get; set; }
    }

    /// <summary>
    /// A cycle with the round that won it; those are null while the cycle runs.
    /// </summary>
    public class RoyalJackpotCyclePlus : RoyalJackpotCycle
    {
        public int? WinnerPlayerId { get; set; }
        public Guid? SessionId { get; set; }

        /// <summary>
        /// Zero-based.
        /// </summary>
        public int? RoundNumber { get; set; }
        public decimal? Bet { get; set; }
    }
}
