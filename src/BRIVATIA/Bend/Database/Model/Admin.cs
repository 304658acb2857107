namespace BRIVATIA.Bend.Database.Model
{
    public class Player
    {
        public int Id { get; set; }
        public string Login { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool IsBlocked { get; set; }
    }

    public class Transaction
    {
        public int PlayerId { get; set; }
        public decimal Amount { get; set; }
    }

    public class ReconQueue
    {
        /// <summary>
        /// JSON text with at least "username" and "providergameid".
        /// </summary>
        public string Key { get; set; }
    }

    /// <summary>
    /// One seat of a multiplayer table; a table's fields repeat on each of its rows.
    /// </summary>
    public class MultiplayerTableOverview
    {
        public Guid TableId { get; set; }
        public string tableName { get; set; }
        public Guid servicedBy { get; set; }
        public bool changed { get; set; }
        public int QLength { get; set; }
        public int TableRoundNumber { get; set; }

        /// <summary>
        /// 0 = deal, 1 = shuffle.
        /// </summary>
        public int NextTimerAction { get; set; }
        public DateTime? NextTimer { get; set; }
        public int FullSeats { get; set; }
        public int? PlayerId { get; set; }
        public string PlayerNick { get; set; }
        public int? SeatPosition { get; set; }
        public Guid? SessionId { get; set; }
        public int? PlayerRound { get; set; }
        public int? LastActiveRound { get; set; }

        /// <summary>
        /// 0 = idle, 1 = bet confirmed, 2 = leave requested.
        /// </summary>
        public int? Status { get; set; }
    }
}
