/*
 * Holds one roulette outcome: the drawn number and its multiplier, plus the number's colour,
 * parity, high/low, row and column as integer codes, and an integer list in Memory. PrintRoulette
 * writes every field except Memory to the console.
 */
using System;
using System.Collections.Generic;

namespace BRIVATIA.Bend.Admin
{
    public class RouletteResult : IRoulette
    {
        public int Multiplier { get; set; }
        public int RouletteNumber { get; set; }
        public int Color { get; set; }
        public int Parity { get; set; }
        public int HiLo { get; set; }
        public int Row { get; set; }
        public int Column { get; set; }
        public List<int> Memory { get; set; }

        public void PrintRoulette()
        {
            Console.Write(Environment.NewLine);
            Console.WriteLine("------------Roulette------------");
            Console.WriteLine($"Number: {RouletteNumber}, Multiplier: {Multiplier}");
            Console.WriteLine($"Color: {Color}, Parity: {Parity}, HiLo: {HiLo}, Row: {Row}, Column: {Column}");
            Console.WriteLine("------------------------------");
        }
    }
}
