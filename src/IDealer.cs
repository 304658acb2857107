/*
 * Contract for a dealer: cards, an integer value, winner and pair flags, printing.
 */
namespace BRIVATIA.Bend.Admin;

public interface IDealer
{
    List<Card> Cards { get; set; }
    int Value { get; set; }
    void PrintDealer();
    bool IsWinner { get; set; }
    bool HasPair { get; set; }
}
