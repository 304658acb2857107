namespace BRIVATIA.Bend.Database.Model
{
    public class Round
    {
        /// <summary>
        /// Zero-based number of the round in its session.
        /// </summary>
        public int RoundNumber { get; set; }
        public DateTime Started { get; set; }
        public DateTime? Confirmed { get; set; }
        public string ExternalId { get; set; }

        /// <summary>
        /// Set (and not -1) only for card-table rounds.
        /// </summary>
        public int? TableRoundNumber { get; set; }

        /// <summary>
        /// The round's result as JSON text.
        /// </summary>
        public string Resultdata { get; set; }
        public decimal Bet { get; set; }
        public decimal Win { get; set; }
    }

    public class RoundPlus : Round
    {
        public decimal JackpotWin { get; set; }
        public decimal FreeBet { get; set; }
        public decimal FinalCredit { get; set; }
    }
}
