/*
 * Contract exposing a roulette number, a multiplier and a print method.
 */
namespace BRIVATIA.Bend.Admin;

public interface IRoulette
{
    public int Multiplier { get; set; }
    public int RouletteNumber { get; set; }
    void PrintRoulette();
}
