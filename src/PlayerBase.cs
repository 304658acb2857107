/*
 * Holds a player's hand, hand value, winner and pair flags, and the bets the player placed.
 */
using System.Collections.Generic;

namespace BRIVATIA.Bend.Admin
{
    public class PlayerBase
    {
        public List<Card> Cards { get; set; }
        public int PlayerIndex { get; }
        public int Value { get; set; }
        public bool IsWinner { get; set; }
        public bool HasPair { get; set; }

        public List<CardBet> CardBets { get; set; }
    }
}
