/*
 * Carries a roulette bet request: a stake, the list of roulette bets, and the chosen colour and
 * values.
 */
namespace BRIVATIA.Bend.Admin
{
    public class RouletteBetRequest
    {
        public decimal Bet { get; set; }

        public List<RouletteBet> RouletteBets { get; set; }
        public int Color { get; set; }

        public int[] Values { get; set; }
    }
}
