/*
 * Holds agent and keyed statistic rows. AgentParsedSummary fills the inherited AgentSummary totals
 * and adds a ClientInfo parsed from the agent string through the given UserAgentCache.
 * StatsSummary is a plain row of nullable totals under a key.
 */
#nullable enable
using BRIVATIA.Bend.Database.Model;
using UAParser;

namespace BRIVATIA.Bend.Admin.Pages;

public class AgentParsedSummary : AgentSummary
{
    public AgentParsedSummary(UserAgentCache uaCache, string agent, float? spins, float? bet, float? win, float? netto, float? sessions)
    {
        Agent = agent;
        // A null agent is parsed as an empty string, so ParseAgent is never handed null.
        Client = uaCache.ParseAgent(Agent ?? "");
        Spins = spins;
        Bet = bet;
        Win = win;
        Netto = netto;
        Sessions = sessions;
    }

    public ClientInfo Client { get; set; }
}

public class StatsSummary
{
    public string? Key { get; set; }
    public float? Spins { get; set; }
    public float? Bet { get; set; }
    public float? Win { get; set; }
    public float? Netto { get; set; }
    public float? Sessions { get; set; }
}
