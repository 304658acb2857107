/*
 * Plain rows of statistics queries with no logic of their own; each reaches the admin pages inside
 * a response class of Responses.cs, either alone or as a sequence. A row with an IntervalStartDate
 * stands for one interval, so a list of such rows forms a series. Three *Ratio classes repeat the
 * measures of a series row one for one, with every member decimal. CasinoStatisticsRatio matches
 * Casinos_Summary, GameStatisticsRatio matches GameDetail_Statistics and playersRetentionRatio
 * matches playerRetention, so counts such as Spins may be fractional in them.
 */
namespace BRIVATIA.Bend.Database.Model
{
    // Statistics rows of the back-end. Money is decimal; RTP/wRTP/WRTP and *Ratio are ratios
    // (0.95 = 95 %). Rows whose members no caller reads are left empty.

    public class BendStats_casino
    {
        public int idCasino { get; set; }
        public string casinoName { get; set; }
    }

    /// <summary>
    /// Carries CasinoName beside the interval, so one list (Casinos_StatisticsResponse) can hold
    /// the series of several casinos, which the name tells apart.
    /// </summary>
    public class BendStats_Casino_Statistics
    {
        public string CasinoName { get; set; }
        public DateTime IntervalStartDate { get; set; }
        public decimal Bet { get; set; }
        public decimal Win { get; set; }
        public decimal Jackpot { get; set; }
        public decimal Netto { get; set; }
        public decimal AvgBet { get; set; }
        public decimal RTP { get; set; }
        public decimal WRTP { get; set; }
        public int Spins { get; set; }
        public int Sessions { get; set; }
    }

    /// <summary>
    /// Has no casino key, so its rows differ only by IntervalStartDate; Players appears here but
    /// not in the per-casino rows.
    /// </summary>
    public class BendStats_Casinos_Summary
    {
        public DateTime IntervalStartDate { get; set; }
        public decimal Bet { get; set; }
        public decimal Netto { get; set; }
        public int Spins { get; set; }
        public int Players { get; set; }
        public int Sessions { get; set; }
    }

    /// <summary>
    /// Every member is decimal, unlike the int Spins, Players and Sessions of Casinos_Summary, so a
    /// value such as 1.25 fits.
    /// </summary>
    public class BendStats_CasinoStatisticsRatio
    {
        public decimal Bet { get; set; }
        public decimal Netto { get; set; }
        public decimal Spins { get; set; }
        public decimal Players { get; set; }
        public decimal Sessions { get; set; }
    }

    public class BendStats_CasinoOfTheMonth
    {
    }

    public class BendStats_CasinoBestPerform
    {
    }

    public class BendStats_CasinoGrowth
    {
    }

    /// <summary>
    /// One row, sent alone in TodayStatsResponse.
    /// </summary>
    public class BendStats_TodayStats
    {
        public decimal Bet { get; set; }
        public decimal Netto { get; set; }
        public int Sessions { get; set; }
    }

    /// <summary>
    /// Holds one game's bet for two months side by side in a single row.
    /// </summary>
    public class BendStats_GameDailyBet
    {
        public string GameName { get; set; }
        public decimal BetThisMonth { get; set; }
        public decimal BetLastMonth { get; set; }
    }

    public class BendStats_GameSummaryBet
    {
    }

    public class BendStats_GameSummaryNetto
    {
    }

    public class BendStats_GameSummarySpins
    {
    }

    /// <summary>
    /// One bet range per row, bounded by ClusterMin and ClusterMax, with the measures for that
    /// range; the rows travel in GameDetail_ClusterResponse.
    /// </summary>
    public class BendStats_GameDetail_Cluster
    {
        public decimal ClusterMin { get; set; }
        public decimal ClusterMax { get; set; }
        public int Spins { get; set; }
        public decimal Bet { get; set; }
        public decimal Netto { get; set; }
        public decimal RTP { get; set; }
        public decimal wRTP { get; set; }
    }

    /// <summary>
    /// Players, Sessions and Spins are decimal here, the same types as in GameStatisticsRatio,
    /// while the summary rows count them as int.
    /// </summary>
    public class BendStats_GameDetail_Statistics
    {
        public string GameName { get; set; }
        public DateTime IntervalStartDate { get; set; }
        public decimal Bet { get; set; }
        public decimal Netto { get; set; }
        public decimal Players { get; set; }
        public decimal Sessions { get; set; }
        public decimal Spins { get; set; }
    }

    /// <summary>
    /// Sent alone in GameDetail_SummaryResponse and as a list in GameCompare_SummariesResponse,
    /// where GameName tells the rows apart.
    /// </summary>
    public class BendStats_GameDetail_Summary
    {
        public string GameName { get; set; }
        public decimal Bet { get; set; }
        public decimal Win { get; set; }
        public decimal Jackpot { get; set; }
        public decimal Netto { get; set; }
        public decimal AvgBet { get; set; }
        public decimal RTP { get; set; }
        public decimal wRTP { get; set; }
        public int Spins { get; set; }
        public int Sessions { get; set; }
    }

    public class BendStats_GameStatisticsRatio
    {
        public decimal Bet { get; set; }
        public decimal Netto { get; set; }
        public decimal Players { get; set; }
        public decimal Sessions { get; set; }
        public decimal Spins { get; set; }
    }

    public class BendStats_Game_GameOfTheMonth
    {
    }

    public class BendStats_Game_MostPlayed
    {
    }

    public class BendStats_Game_MaxBet
    {
    }

    public class BendStats_Game_Looser
    {
    }

    public class BendStats_Game_Growth
    {
    }

    /// <summary>
    /// Has no player key, so a row only has meaning next to the player it was fetched for.
    /// </summary>
    public class BendStats_playerDetail
    {
        public decimal Bet { get; set; }
        public decimal Jackpot { get; set; }
        public decimal Netto { get; set; }
        public decimal AvgBet { get; set; }
        public decimal RTP { get; set; }
        public decimal wRTP { get; set; }
        public int Spins { get; set; }
        public int Sessions { get; set; }
        public string TopGame { get; set; }
        public decimal TopGameRatio { get; set; }
    }

    public class BendStats_playerSummary
    {
    }

    public class BendStats_playersStatistics
    {
        public DateTime IntervalStartDate { get; set; }
    }

    public class BendStats_playersStatisticsRatio
    {
    }

    public class BendStats_playerRetention
    {
        public DateTime IntervalStartDate { get; set; }
        public decimal Bet { get; set; }
        public decimal Netto { get; set; }
        public decimal AvgBet { get; set; }
        public int Spins { get; set; }
        public int Sessions { get; set; }
    }

    public class BendStats_playersRetentionRatio
    {
        public decimal Bet { get; set; }
        public decimal Netto { get; set; }
        public decimal AvgBet { get; set; }
        public decimal Spins { get; set; }
        public decimal Sessions { get; set; }
    }

    public class BendStats_PlayerOfTheMonth
    {
    }

    public class BendStats_PlayerMostSpins
    {
    }

    public class BendStats_PlayerMaxWin
    {
    }

    public class BendStats_PlayerMaxFactor
    {
    }

    /// <summary>
    /// One game session per row, as listed in SessionResponse; idSession is text, not a Guid, while
    /// idCasino and idPlayer are numeric keys.
    /// </summary>
    public class BendStats_session
    {
        public string idSession { get; set; }
        public int idCasino { get; set; }
        public int idPlayer { get; set; }
        public string Login { get; set; }
        public string gameName { get; set; }
        public DateTime datetimeCreated { get; set; }
        /// <summary>
        /// Nullable, unlike datetimeCreated, so a session may have no close time.
        /// </summary>
        public DateTime? datetimeClosed { get; set; }
        public int rounds { get; set; }
        public decimal bet { get; set; }
        public decimal win { get; set; }
        public decimal jackpotWin { get; set; }
        public decimal netto { get; set; }
        public int freeRounds { get; set; }
        /// <summary>
        /// Nullable while freeRounds is not, so a session with free rounds may still have no free
        /// bet or win recorded; read these with a fallback such as ?? 0.
        /// </summary>
        public decimal? freeBet { get; set; }
        public decimal? freeWin { get; set; }

        /// <summary>
        /// DeviceInfo as JSON text.
        /// </summary>
        public string deviceInfo { get; set; }
    }
}
