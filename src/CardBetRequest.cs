/*
 * Carries a card bet request: a stake, a list of card bets, and the chosen colour and values.
 */
namespace BRIVATIA.Bend.Admin
{
    public class CardBetRequest
    {
        public decimal Bet { get; set; }

        public List<CardBet> Bets { get; set; }
        public int Color { get; set; }

        public int[] Values { get; set; }
    }
}
