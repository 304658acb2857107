/*
 * Collects the roulette bets, the drawn result and the player of one round, and derives the totals
 * from the bets on every read. The constructor creates an empty bet list and a blank
 * RouletteResult, so the sums and printing work before a round is filled in. The bad-win, bonus
 * and feature flags are fixed to false.
 */
using BRIVATIA.Games.Abstractions;

namespace BRIVATIA.Bend.Admin
{
    public class RouletteTotalResult : TotalResultBase
    {
        public override decimal TotalWin
        {
            // Unsettled bets (Win null) count as zero. For example, bets of 10 and 5 with wins of
            // 20 and null give TotalBet 15 and TotalWin 20.
            get => RouletteBets.Sum(r => r.Win ?? decimal.Zero);
        }

        public override decimal TotalBet
        {
            get => RouletteBets.Sum(r => r.Bet);
        }

        public List<RouletteBet> RouletteBets { get; set; }

        public override bool BadWin { get => false; }

        public override bool isBonus { get => false; }
        public override bool isFeature { get => false; }

        public RouletteResult RouletteResult { get; set; }
        public PlayerBase Player { get; set; }

        public string PlayerId { get; set; }

        public RouletteTotalResult()
        {
            RouletteBets = new List<RouletteBet>();
            RouletteResult = new RouletteResult();
        }

        public void PrintTotalResult()
        {
            Console.Write(Environment.NewLine);

            Console.WriteLine("------------Total Result------------");
            Console.WriteLine($"TotalBet: {TotalBet}, TotalWin: {TotalWin}");

            Console.WriteLine($@"Results: ");
            Console.WriteLine("Number of card bets: " + RouletteBets.Count.ToString());
            // A null Win compares as false, so only settled wins above zero are counted.
            Console.WriteLine("Number of winning Results: " + RouletteBets.Count(res => res.Win > decimal.Zero).ToString());

            foreach (RouletteBet rouletteBet in RouletteBets)
            {
                rouletteBet.PrintRouletteBet();
            }
            Console.WriteLine("------------------------------");
            Console.WriteLine($"TotalBet: {TotalBet}, TotalWin: {TotalWin}");

            Console.WriteLine("------------------------------");
        }
    }
}
