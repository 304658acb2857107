/*
 * Holds one roulette bet. The stake, bet type and chosen value are fixed at construction, while
 * Factor, Multiplier and Win are filled in later. RouletteTotalResult sums the stakes and wins.
 */
namespace BRIVATIA.Bend.Admin
{
    public class RouletteBet
    {
        public RouletteBet(int value, int type, decimal bet)
        {
            Value = value;
            Type = type;
            Bet = bet;
            // Multiplier stays 0 until something sets it.
            Multiplier = 0;
        }

        public decimal Bet { get; }
        public decimal Factor { get; set; }
        public int Multiplier { get; set; }
        public int Value { get; }

        public int Type { get; }
        /// <summary>
        /// Null until the bet is settled; the totals count it as zero.
        /// </summary>
        public decimal? Win { get; set; }

        public virtual int WinIndex { get; set; }

        public void PrintRouletteBet()
        {
            Console.Write(Environment.NewLine);

            Console.WriteLine($"------------CardBet------------");
            Console.WriteLine($"Bet: {Bet}, Type: {Type}, Value: {Value}");
            Console.WriteLine($"Win: {Win}");
            Console.WriteLine($"Multiplier: {Multiplier}");
            Console.WriteLine("------------------------------");
        }
    }
}
