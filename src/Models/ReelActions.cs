/*
 * Three reel-action types that implement IReelAction. Each constructor fixes its own Type and
 * fills only the properties that kind of action carries, and every other property stays null. Bet,
 * Win (on FreeSpinWin) and Type are the only settable members, so callers can change those after
 * construction. PrintReelAction writes a one-line console summary built from the stored fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Serialization;
using BRIVATIA.Games.Abstractions;

namespace BRIVATIA.Bend.Admin.Models
{
	namespace ReelActions
	{
		public class FreeSpinWin : IReelAction
		{
			public decimal? Bet { get; set; }

			public decimal? Win { get; set; } = null;
			public decimal? Factor { get; } = null;

			public int? Symbol { get; }

			public int? Multiplier { get; } = null;

			public string? WinLineType { get; }

			public int? Length { get; }

			public int? LineIndex { get; }

			public ActionType Type { get; set; }

			public List<int[]>? Slots { get; }

			public int? NumWilds { get; } = null;

			public decimal? SpecialValue { get; }


			/// <summary>
			/// The value argument is kept as SpecialValue, and Bet and Win stay null until a caller
			/// sets them.
			/// </summary>
			public FreeSpinWin(int symbol, decimal value, int multiplier, List<int[]> slotsIndices, int length, int lineIndex, string winLineType)
			{
				Type = ActionType.FreeSpinWin;
				Symbol = symbol;
				Slots = slotsIndices;
				WinLineType = winLineType;
				Length = length;
				LineIndex = lineIndex;
				SpecialValue = value;
			}




			public void PrintReelAction()
			{
				System.Console.Write($"FreeSpinWin: {Symbol} - " +
					$"Num Free Spins: {Factor}, " +
					$"Length: {Length}, " +
					$"Slots: ");

				// Each slot index array prints as a parenthesised comma list, so the arrays {0,2}
				// and {1,2} print as "(0,2)(1,2)".
				foreach (var item in Slots)
					System.Console.Write("(" + string.Join(",", item) + ")");

				System.Console.WriteLine();
			}
		}

		public class FullScreenMultiplier : IReelAction
		{
			public decimal? Bet { get; set; }

			public decimal? Win { get; } = null;

			public decimal? Factor { get; } = null;
			public int? Symbol { get; } = null;

			public int? Multiplier { get; }

			public string? WinLineType { get; } = null;

			public int? Length { get; }

			public int? LineIndex { get; } = null;

			public ActionType Type { get; set; }

			public List<int[]>? Slots { get; } = null;

			public int? NumWilds { get; } = null;

			public decimal? SpecialValue { get; } = null;

			/// <summary>
			/// Only Multiplier and Length carry data here; every other property keeps its null
			/// initializer.
			/// </summary>
			public FullScreenMultiplier(int multiplier, int length)
			{
				Multiplier = multiplier;
				Length = length;
				Type = ActionType.FullScreenMultiplier;
			}



			public void PrintReelAction()
			{
				// With length 3 and multiplier 2 this prints "FullScreenMultiplier : 3 Multiplier:
				// 2".
				System.Console.Write($"FullScreenMultiplier : {Length} " +
					$"Multiplier: " + Multiplier.ToString());
				System.Console.WriteLine();
			}
		}



		public class SymbolChoice : IReelAction
		{
			public decimal? Bet { get; set; }

			public decimal? Win { get; } = null;
			public decimal? Factor { get; } = null;

			public int? Symbol { get; }

			public int? Multiplier { get; } = null;

			public string? WinLineType { get; } = null;

			public int? Length { get; } = null;

			public int? LineIndex { get; } = null;

			public ActionType Type { get; set; }

			public List<int[]>? Slots { get; } = null;

			public int? NumWilds { get; } = null;

			public decimal? SpecialValue { get; }

			/// <summary>
			/// Only the chosen symbol is stored; SpecialValue has no initializer and is never
			/// assigned, so it is null.
			/// </summary>
			public SymbolChoice(int symbol)
			{
				Symbol = symbol;
				Type = ActionType.SymbolChoice;
			}




			public void PrintReelAction()
			{
				System.Console.Write($"Symbol Choice : {Symbol} ");
				System.Console.WriteLine();
			}
		}
	}
}
