/*
 * Holds one card bet. The stake, bet type and chosen value are fixed at construction, while Win is
 * filled in later and then summed by CardTotalResult.
 */
namespace BRIVATIA.Bend.Admin
{
    public class CardBet
    {
        public CardBet(int value, int type, decimal bet)
        {
            Value = value;
            Type = type;
            Bet = bet;
        }

        public decimal Bet { get; }
        public int Value { get; }

        public int Type { get; }
        /// <summary>
        /// Null means the bet is not yet settled, and the totals count it as zero.
        /// </summary>
        public decimal? Win { get; set; }

        public virtual int WinIndex { get; set; }

        public void PrintCardBet()
        {
            Console.Write(Environment.NewLine);

            Console.WriteLine($"------------CardBet------------");
            Console.WriteLine($"Bet: {Bet}, Type: {Type}, Value: {Value}");
            Console.WriteLine($"Win: {Win}");
            Console.WriteLine("------------------------------");
        }
    }
}
