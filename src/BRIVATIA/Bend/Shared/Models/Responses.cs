/*
 * Reply shapes of the admin API. Each class wraps one named member that holds either a single row
 * or a sequence of rows from the Database, RoyalJackpot and Shared models, so a page reads its
 * data under a fixed name such as Players or Games. Several classes reuse the same member name for
 * different row types, so the wrapper type, not the member name, tells what a reply holds.
 */
using BRIVATIA.Bend.Database.Model;
using BRIVATIA.Bend.GameServer.Plugin.RoyalJackpot.Model;

namespace BRIVATIA.Bend.Shared.Models
{
    /// <summary>
    /// Answer to GetReplayLinkRequest.
    /// </summary>
    public class GetReplayLinkResponse
    {
        public string ReplayLink { get; set; }
    }

    public class LoginResponse
    {
        /// <summary>
        /// The login token; its claims are named after ClaimType members, and UserRole carries an
        /// AccessRole number.
        /// </summary>
        public string BearerToken { get; set; }

        /// <summary>
        /// Code of the server's currency.
        /// </summary>
        public string Currency { get; set; }
    }

    public class AdminUserResponse
    {
        public AdminUser User { get; set; }
    }

    public class UsersListResponse
    {
        public IEnumerable<AdminUser> Users { get; set; }
    }

    /// <summary>
    /// Player rows from the Database model, carrying IsBlocked beside the names.
    /// </summary>
    public class PlayersListResponse
    {
        public IEnumerable<Player> Players { get; set; }
    }

    public class ReconQueueResponse
    {
        public IEnumerable<ReconQueue> ReconQueues { get; set; }
    }

    /// <summary>
    /// Two constructors: the parameterless one lets a serializer create the object and set Plugins
    /// afterwards, while the other fills Plugins in one step.
    /// </summary>
    public class PluginListResponse
    {
        public PluginListResponse()
        {
        }

        public PluginListResponse(IEnumerable<Plugin> plugins)
        {
            Plugins = plugins;
        }

        public IEnumerable<Plugin> Plugins { get; set; }
    }

    public class GetFiltersResponse
    {
        public IEnumerable<string> Filters { get; set; }
    }

    public class RoyalJackpotConfigResponse
    {
        public IEnumerable<RoyalJackpotConfig> Jackpot_Configs { get; set; }
    }

    /// <summary>
    /// Base cycles only, without winner data; RoyalJackpotCyclePlusResponse carries cycles together
    /// with their winning round.
    /// </summary>
    public class RoyalJackpotCycleResponse
    {
        public IEnumerable<RoyalJackpotCycle> Jackpot_Cycles { get; set; }
    }

    public class RoyalJackpotCyclePlusResponse
    {
        public IEnumerable<RoyalJackpotCyclePlus> Jackpot_Cycles_Plus { get; set; }
    }

    /// <summary>
    /// A List, unlike most wrappers here, so the rows can be indexed, counted and changed in place.
    /// </summary>
    public class SessionResponse
    {
        public List<BendStats_session> Sessions { get; set; }
    }

    /// <summary>
    /// RoundPlus rows, each a Round plus its jackpot win, free bet and final credit.
    /// </summary>
    public class RoundResponse
    {
        public IEnumerable<RoundPlus> Rounds { get; set; }
    }

    /// <summary>
    /// One DeviceInfo, not a list, because the counts are already grouped by setting.
    /// </summary>
    public class DeviceResponse
    {
        public DeviceInfo Device { get; set; }
    }

    public class AgentsResponse
    {
        public IEnumerable<AgentSummary> Agents { get; set; }
    }

    /// <summary>
    /// A single row for the current day.
    /// </summary>
    public class TodayStatsResponse
    {
        public BendStats_TodayStats Today { get; set; }
    }

    public class GameDailyBetResponse
    {
        public IEnumerable<BendStats_GameDailyBet> Games { get; set; }
    }

    public class GameSummaryNettoResponse
    {
        public IEnumerable<BendStats_GameSummaryNetto> Games { get; set; }
    }

    public class GameSummarySpinsResponse
    {
        public IEnumerable<BendStats_GameSummarySpins> Games { get; set; }
    }

    public class GameSummaryBetResponse
    {
        public IEnumerable<BendStats_GameSummaryBet> Games { get; set; }
    }

    /// <summary>
    /// A single casino row with its id and name.
    /// </summary>
    public class CasinoResponse
    {
        public BendStats_casino Casino { get; set; }
    }

    public class CasinoOfTheMonthResponse
    {
        public BendStats_CasinoOfTheMonth Casino { get; set; }
    }

    public class CasinoBestPerformResponse
    {
        public BendStats_CasinoBestPerform Casino { get; set; }
    }

    public class CasinoGrowthResponse
    {
        public IEnumerable<BendStats_CasinoGrowth> Casinos { get; set; }
    }

    /// <summary>
    /// This List holds the rows of several casinos, told apart by CasinoName; the summary list that
    /// follows tells its rows apart by IntervalStartDate only.
    /// </summary>
    public class Casinos_StatisticsResponse
    {
        public List<BendStats_Casino_Statistics> Casino_Statistics { get; set; }
    }

    public class Casinos_SummaryResponse
    {
        public List<BendStats_Casinos_Summary> Casino_Summary { get; set; }
    }

    /// <summary>
    /// A single detail row; the player it belongs to is not in the row.
    /// </summary>
    public class PlayerDetailListResponse
    {
        public BendStats_playerDetail Player { get; set; }
    }

    public class PlayersSummaryListResponse
    {
        public IEnumerable<BendStats_playerSummary> Players { get; set; }
    }

    public class PlayersStatisticsListResponse
    {
        public IEnumerable<BendStats_playersStatistics> Players { get; set; }
    }

    public class PlayersRetentionListResponse
    {
        public IEnumerable<BendStats_playerRetention> Players { get; set; }
    }

    public class PlayerOfTheMonthResponse
    {
        public BendStats_PlayerOfTheMonth Player { get; set; }
    }

    public class PlayerMostSpinsResponse
    {
        public BendStats_PlayerMostSpins Player { get; set; }
    }

    public class PlayerMaxWinResponse
    {
        public BendStats_PlayerMaxWin Player { get; set; }
    }

    public class PlayerMaxFactorResponse
    {
        public BendStats_PlayerMaxFactor Player { get; set; }
    }

    public class Game_GameOfTheMonthResponse
    {
        public BendStats_Game_GameOfTheMonth Game { get; set; }
    }

    public class Game_MostPlayedResponse
    {
        public BendStats_Game_MostPlayed Game { get; set; }
    }

    public class Game_MaxBetResponse
    {
        public BendStats_Game_MaxBet Game { get; set; }
    }

    public class Game_LooserResponse
    {
        public BendStats_Game_Looser Game { get; set; }
    }

    public class Game_GrowthResponse
    {
        public IEnumerable<BendStats_Game_Growth> Games { get; set; }
    }

    /// <summary>
    /// One row per bet range of a game.
    /// </summary>
    public class GameDetail_ClusterResponse
    {
        public IEnumerable<BendStats_GameDetail_Cluster> Games { get; set; }
    }

    public class GameDetail_SummaryResponse
    {
        public BendStats_GameDetail_Summary Game { get; set; }
    }

    public class GameDetail_StatisticsResponse
    {
        public IEnumerable<BendStats_GameDetail_Statistics> Games { get; set; }
    }

    /// <summary>
    /// The same row type as GameDetail_SummaryResponse, but in a List so that several games sit
    /// side by side.
    /// </summary>
    public class GameCompare_SummariesResponse
    {
        public List<BendStats_GameDetail_Summary> Games { get; set; }
    }
}
