/*
 * Holds the dealer's hand, hand value, and winner and pair flags, and prints them. PrintDealer
 * lists the cards by Name, so Cards must be set, and its cards named through SetCardProperties,
 * before it is called.
 */
using System.Collections.Generic;

namespace BRIVATIA.Bend.Admin
{
    public class DealerBase : IDealer
    {
        public List<Card> Cards { get; set; }
        public int Value { get; set; }
        public bool IsWinner { get ; set; }
        public bool HasPair  { get ; set ; }

        public void PrintDealer()
        {
            Console.Write(Environment.NewLine);
            Console.WriteLine("------------Dealer------------");
            Console.WriteLine($"Value: {Value}, IsWinner: {IsWinner}, HasPair: {HasPair}");
            Console.WriteLine("Cards: " + string.Join(",", Cards.Select(c => c.Name)));
            Console.WriteLine("------------------------------");
        }
    }
}
