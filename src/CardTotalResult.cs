/*
 * Collects the card bets, played card indices, dealer and player of one round, and derives its
 * totals from the bets. TotalWin and TotalBet are computed on every read, so they follow the
 * current CardBets list. The constructor creates empty lists so that both sums and
 * PrintTotalResult work before anything is added. The bad-win, bonus and feature flags are fixed
 * to false.
 */
using BRIVATIA.Games.Abstractions;

namespace BRIVATIA.Bend.Admin
{
    public class CardTotalResult : TotalResultBase
    {
        public override decimal TotalWin
        {
            // Unsettled bets (Win null) count as zero. For example, wins of 5, null and 2 sum to
            // 7.
            get => CardBets.Sum(r => r.Win ?? decimal.Zero);
        }

        public override decimal TotalBet
        {
            get => CardBets.Sum(r => r.Bet);
        }

        public List<CardBet> CardBets { get; set; }

        public override bool BadWin { get => false; }

        public override bool isBonus { get => false; }
        public override bool isFeature { get => false; }

        public List<int> PlayedCards { get; set; }

        public DealerBase Dealer { get; set; }
        public PlayerBase Player { get; set; }

        public string PlayerId { get; set; }

        public CardTotalResult()
        {
            CardBets = new List<CardBet>();
            PlayedCards = new List<int>();
        }

        public void PrintTotalResult()
        {
            Console.Write(Environment.NewLine);

            Console.WriteLine("------------Total Result------------");
            Console.WriteLine($"TotalBet: {TotalBet}, TotalWin: {TotalWin}");

            Console.WriteLine($@"Results: ");
            Console.WriteLine("Number of card bets: " + CardBets.Count.ToString());
            // A null Win compares as false, so unsettled bets are not counted as winning.
            Console.WriteLine("Number of winning Results: " + CardBets.Count(res => res.Win > decimal.Zero).ToString());

            foreach (CardBet cardBet in CardBets)
            {
                cardBet.PrintCardBet();
            }
            Console.WriteLine("------------------------------");
            Console.WriteLine($"TotalBet: {TotalBet}, TotalWin: {TotalWin}");
            // PlayedCards holds card indices, so numbers are printed rather than card names.
            Console.WriteLine("Played Cards: " + string.Join(",", PlayedCards));

            Console.WriteLine("------------------------------");
        }
    }
}
