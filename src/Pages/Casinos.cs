/*
 * Renders the casinos admin page as a Blazor component written by hand against RenderTreeBuilder
 * rather than Razor markup. BuildRenderTree lays out a weekly card and a monthly card, each with a
 * statistic dropdown, a total and a chart slot, and below them a sortable summary table with one
 * row per casino. Each helper opens at sequence 0 inside its own region, so the numbers stay
 * stable for diffing. The loading flags, chosen statistics, data series, month ratio, interval and
 * casino totals are read here but only the two dropdowns and the hidden interval input write back
 * to them. Amounts go through CurrencyCalculator, converting from API.ServerCurrency to
 * API.ChosenCurrency.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using BRIVATIA.Games.Abstractions;
using BRIVATIA.Bend.Database.Model;
using Belvarel.Blazor.Components;
using static BRIVATIA.Bend.Admin.API;

namespace BRIVATIA.Bend.Admin.Pages
{
    [Route("/casinos")]
    public class Casinos : CasinosPage
	{
		[Inject]
		private API API { get; set; }

		[Inject]
		private NavigationManager NavigationManager { get; set; }

		/// <summary>
		/// Dropdown entries for the weekly card, in display order; the enum value becomes each
		/// option's value and the label its text.
		/// </summary>
		private static readonly (CasinoStatisticsType Type, string Label)[] WeekOptions =
		{
			(CasinoStatisticsType.Bet, "Bet"),
			(CasinoStatisticsType.Netto, "Netto Total"),
			(CasinoStatisticsType.Players, "Players"),
			(CasinoStatisticsType.Sessions, "Sessions"),
			(CasinoStatisticsType.Spins, "Spins")
		};

		private static readonly (CasinoStatisticsType Type, string Label)[] MonthOptions =
		{
			(CasinoStatisticsType.Netto, "Netto Total"),
			(CasinoStatisticsType.Players, "Players"),
			(CasinoStatisticsType.Bet, "Bet"),
			(CasinoStatisticsType.Sessions, "Sessions"),
			(CasinoStatisticsType.Spins, "Spins")
		};

		/// <summary>
		/// Column titles for the summary table; the entry at each index lines up with the key at
		/// the same index in SummarySortKeys, 11 of each.
		/// </summary>
		private static readonly string[] SummaryHeaders =
		{
			"Casino", "Netto Total", "Spins", "Bet", "Win", "Jackpot", "RTP", "wRTP", "Sessions", "Avg. Bet", "SpS"
		};

		/// <summary>
		/// Sort selectors matched by position to SummaryHeaders. The last one rebuilds the SpS
		/// value with a floor of one session, so a casino with 0 sessions sorts by its spin count.
		/// </summary>
		private static readonly Func<BendStats_Casino_Statistics, object>[] SummarySortKeys =
		{
			u => u.CasinoName,
			u => u.Netto,
			u => u.Spins,
			u => u.Bet,
			u => u.Win,
			u => u.Jackpot,
			u => u.RTP,
			u => u.WRTP,
			u => u.Sessions,
			u => u.AvgBet,
			u => u.Spins / Math.Max(1, u.Sessions)
		};

		/// <summary>
		/// Looked up again on every access, so a change of API.ChosenCurrency shows up on the next
		/// render without extra state.
		/// </summary>
		private string CurrencyFormat => CurrencyCalculator.GetCurrencyString(API.ChosenCurrency);

		/// <summary>
		/// Each helper call is wrapped in its own region so the helper can restart its sequence
		/// numbers at 0 without clashing with the numbers used here.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "section");
			builder.AddAttribute(1, "class", "content");

			builder.OpenElement(2, "div");
			builder.AddAttribute(3, "class", "row");

			builder.OpenRegion(4);
			RenderWeekCard(builder);
			builder.CloseRegion();

			builder.OpenRegion(5);
			RenderMonthCard(builder);
			builder.CloseRegion();

			builder.CloseElement();

			builder.OpenRegion(6);
			RenderSummary(builder);
			builder.CloseRegion();

			builder.CloseElement();
		}

		/// <summary>
		/// Builds the weekly card: dropdown, then the total once the 10-week data has loaded, then
		/// the chart slot or a spinner.
		/// </summary>
		private void RenderWeekCard(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "col-xl-6 col-lg-12 col-md-12 col-sm-12");
			builder.OpenElement(2, "div");
			builder.AddAttribute(3, "class", "card");
			builder.OpenElement(4, "div");
			builder.AddAttribute(5, "class", "card-body");
			builder.OpenElement(6, "div");
			builder.AddAttribute(7, "class", "d-flex");

			builder.OpenRegion(8);
			// The lambda writes the dropdown choice back into CasinoStatisticSelectWeek when the
			// select raises onchange.
			RenderStatisticSelect(builder, "casinoStatisticsSelectWeek", CasinoStatisticSelectWeek, value => CasinoStatisticSelectWeek = value, WeekOptions);
			builder.CloseRegion();

			if (!IsLoading10Weeks)
			{
				builder.OpenRegion(9);
				RenderTotal(builder, chosenStatisticWeek, CasinoStatisticsDataWeek, "In Last 10 Weeks");
				builder.CloseRegion();
			}

			// Empty placeholder that sits where the monthly card shows its ratio block, so both
			// card headers keep a similar flex layout.
			builder.AddMarkupContent(10, "<p class=\"ml-auto d-flex flex-column text-right\"><div class=\"col-md-1\"></div></p>");
			builder.CloseElement();

			builder.OpenRegion(11);
			RenderChart(builder, IsLoading10Weeks, "chart-casinos-summary-week");
			builder.CloseRegion();

			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
		}

		/// <summary>
		/// Builds the monthly card in the same shape as the weekly one, plus a block comparing the
		/// two previous months.
		/// </summary>
		private void RenderMonthCard(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "col-xl-6 col-lg-12 col-md-12 col-sm-12");
			builder.OpenElement(2, "div");
			builder.AddAttribute(3, "class", "card");
			builder.OpenElement(4, "div");
			builder.AddAttribute(5, "class", "card-body");
			builder.OpenElement(6, "div");
			builder.AddAttribute(7, "class", "d-flex");

			builder.OpenRegion(8);
			RenderStatisticSelect(builder, "casinoStatisticsSelectMonth", CasinoStatisticSelectMonth, value => CasinoStatisticSelectMonth = value, MonthOptions);
			builder.CloseRegion();

			if (!IsLoadingMonths)
			{
				builder.OpenRegion(9);
				// Skip(18) drops the first 18 entries, so if the series holds 24 monthly values,
				// only the last six are summed for "In Last 6 Months".
				RenderTotal(builder, chosenStatisticMonth, CasinoStatisticsDataMonth.Skip(18), "In Last 6 Months");
				builder.CloseRegion();
			}

			builder.OpenElement(10, "p");
			builder.AddAttribute(11, "class", "ml-auto d-flex flex-column text-right");
			builder.OpenElement(12, "span");
			// A ratio of exactly zero counts as non-negative and gets the green up arrow.
			builder.AddAttribute(13, "class", MonthStatisticsRatio < 0 ? "text-danger" : "text-success");
			builder.OpenElement(14, "i");
			builder.AddAttribute(15, "class", MonthStatisticsRatio < 0 ? "fas fa-arrow-down" : "fas fa-arrow-up");
			builder.CloseElement();
			builder.AddContent(16, " ");
			// For Netto the ratio is shown as a currency amount; for every other statistic it is
			// shown as a percentage with one decimal, so 0.125 reads 12.5 %.
			builder.AddContent(17, chosenStatisticMonth == CasinoStatisticsType.Netto
				? MonthStatisticsRatio.ToString(CurrencyFormat)
				: MonthStatisticsRatio.ToString("P1"));
			builder.CloseElement();
			builder.OpenElement(18, "span");
			builder.AddAttribute(19, "class", "text-muted");
			builder.AddContent(20, "Between ");
			// Names the two months before ThisMonth; if ThisMonth falls in March, the label reads
			// "Between January - February".
			builder.AddContent(21, MonthName(ThisMonth.AddMonths(-2)));
			builder.AddContent(22, " - ");
			builder.AddContent(23, MonthName(ThisMonth.AddMonths(-1)));
			builder.CloseElement();
			builder.CloseElement();

			builder.CloseElement();

			builder.OpenRegion(24);
			RenderChart(builder, IsLoadingMonths, "chart-casinos-summary-month");
			builder.CloseRegion();

			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
		}

		/// <summary>
		/// Emits a select bound both ways: the current value is written as a string, and the binder
		/// parses the changed string back to the enum before calling setValue.
		/// SetUpdatesAttributeName tells the renderer that onchange updates "value", so the element
		/// stays in sync.
		/// </summary>
		private void RenderStatisticSelect(RenderTreeBuilder builder, string id, CasinoStatisticsType value, Action<CasinoStatisticsType> setValue, (CasinoStatisticsType Type, string Label)[] options)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "d-flex flex-column float-left");
			builder.OpenElement(2, "select");
			builder.AddAttribute(3, "class", "form-control");
			builder.AddAttribute(4, "id", id);
			builder.AddAttribute(5, "value", BindConverter.FormatValue(value));
			builder.AddAttribute(6, "onchange", EventCallback.Factory.CreateBinder(this, setValue, value));
			builder.SetUpdatesAttributeName("value");

			// Sequence numbers 7 to 9 repeat on each pass, which Blazor allows for loop bodies.
			foreach (var option in options)
			{
				builder.OpenElement(7, "option");
				builder.AddAttribute(8, "value", option.Type);
				builder.AddContent(9, option.Label);
				builder.CloseElement();
			}

			builder.CloseElement();
			builder.CloseElement();
		}

		/// <summary>
		/// Sums the given series and formats it as currency for Netto and Bet, or as a whole number
		/// with separators for the other statistics. An empty series sums to 0.
		/// </summary>
		private void RenderTotal(RenderTreeBuilder builder, CasinoStatisticsType chosen, IEnumerable<decimal> data, string period)
		{
			var total = data.Sum();
			var isAmount = chosen == CasinoStatisticsType.Netto || chosen == CasinoStatisticsType.Bet;

			builder.OpenElement(0, "p");
			builder.AddAttribute(1, "class", "ml-auto d-flex flex-column text-center");
			builder.OpenElement(2, "span");
			builder.AddAttribute(3, "class", "text-bold text-lg");
			builder.AddContent(4, isAmount ? total.ToString(CurrencyFormat) : total.ToString("N0"));
			builder.CloseElement();
			builder.OpenElement(5, "span");
			builder.AddContent(6, period);
			builder.CloseElement();
			builder.CloseElement();
		}

		/// <summary>
		/// The two branches use different sequence numbers, so switching between spinner and chart
		/// container replaces the frame instead of patching it.
		/// </summary>
		private static void RenderChart(RenderTreeBuilder builder, bool isLoading, string chartId)
		{
			if (isLoading)
			{
				builder.AddMarkupContent(0, "<div class=\"ml-auto d-flex flex-column  text-center\"><div class=\"spinner-border\"></div></div>");
			}
			else
			{
				// Only the empty container with chartId and a data-height is rendered here;
				// nothing in this class fills it.
				builder.AddMarkupContent(1, "<div class=\"fc-view-container\"><div class=\"card-body\"><div class=\"position-relative mb-4\" id=\"" + chartId + "\" data-height=\"200\"></div></div></div>");
			}
		}

		/// <summary>
		/// Builds the summary card: header with title, hidden interval input and range button, then
		/// the table component fed with the casino totals.
		/// </summary>
		private void RenderSummary(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "row");
			builder.OpenElement(2, "div");
			builder.AddAttribute(3, "class", "col-12");
			builder.OpenElement(4, "div");
			builder.AddAttribute(5, "class", "card");

			builder.OpenElement(6, "div");
			builder.AddAttribute(7, "class", "card-header");
			builder.AddMarkupContent(8, "<h3 class=\"card-title\">Summary</h3>");
			// A hidden input gets no user input, so SelectedInterval only changes when script
			// raises a change event on this element.
			builder.OpenElement(9, "input");
			builder.AddAttribute(10, "type", "hidden");
			builder.AddAttribute(11, "id", "selectedInterval");
			builder.AddAttribute(12, "value", BindConverter.FormatValue(SelectedInterval));
			builder.AddAttribute(13, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => SelectedInterval = value, SelectedInterval));
			builder.SetUpdatesAttributeName("value");
			builder.CloseElement();
			// The span inside this button is left empty in the markup.
			builder.AddMarkupContent(14, "<button type=\"button\" class=\"btn btn-default float-right\" id=\"daterange-btn-casinos\"><i class=\"far fa-calendar-alt\"></i>&nbsp;\n                        <span></span>\n                        <i class=\"fas fa-caret-down\"></i></button>");
			builder.CloseElement();

			builder.OpenElement(15, "div");
			builder.AddAttribute(16, "class", "fc-view-container");
			// The component receives headers, items, sort keys and a row template; the two arrays
			// must keep the same length and order.
			builder.OpenComponent<RichTableGames<BendStats_Casino_Statistics>>(17);
			builder.AddAttribute(18, "Headers", SummaryHeaders);
			builder.AddAttribute(19, "Items", BendStats_CasinoTotal);
			builder.AddAttribute(20, "Title", "Game Summaries");
			builder.AddAttribute(21, "Id", "summaryGames");
			builder.AddAttribute(22, "SortBy", SummarySortKeys);
			builder.AddAttribute(23, "RowTemplate", (RenderFragment<BendStats_Casino_Statistics>)RenderSummaryRow);
			builder.CloseComponent();
			builder.CloseElement();

			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
		}

		/// <summary>
		/// Returns a fragment for one casino; clicking anywhere on the row calls NavigateToDetail
		/// with that row's casino name.
		/// </summary>
		private RenderFragment RenderSummaryRow(BendStats_Casino_Statistics casino) => builder =>
		{
			builder.OpenElement(0, "tr");
			builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateToDetail(casino.CasinoName)));

			builder.OpenRegion(2);
			RenderTextCell(builder, casino.CasinoName);
			builder.CloseRegion();

			builder.OpenRegion(3);
			// Netto, Bet, Win, Jackpot and AvgBet go through RenderAmountCell for currency
			// conversion; counts and ratios are plain text.
			RenderAmountCell(builder, casino.Netto);
			builder.CloseRegion();

			builder.OpenRegion(4);
			RenderTextCell(builder, casino.Spins.ToString("N0"));
			builder.CloseRegion();

			builder.OpenRegion(5);
			RenderAmountCell(builder, casino.Bet);
			builder.CloseRegion();

			builder.OpenRegion(6);
			RenderAmountCell(builder, casino.Win);
			builder.CloseRegion();

			builder.OpenRegion(7);
			RenderAmountCell(builder, casino.Jackpot);
			builder.CloseRegion();

			builder.OpenRegion(8);
			RenderTextCell(builder, casino.RTP.ToString("P1"));
			builder.CloseRegion();

			builder.OpenRegion(9);
			RenderTextCell(builder, casino.WRTP.ToString("P1"));
			builder.CloseRegion();

			builder.OpenRegion(10);
			RenderTextCell(builder, casino.Sessions.ToString("N0"));
			builder.CloseRegion();

			builder.OpenRegion(11);
			RenderAmountCell(builder, casino.AvgBet);
			builder.CloseRegion();

			builder.OpenRegion(12);
			// Sessions of 0 is replaced by 1 to avoid dividing by zero, so SpS then equals Spins.
			RenderTextCell(builder, (casino.Spins / (casino.Sessions == 0 ? 1 : casino.Sessions)).ToString("N0"));
			builder.CloseRegion();

			builder.CloseElement();
		};

		private static void RenderTextCell(RenderTreeBuilder builder, string text)
		{
			builder.OpenElement(0, "td");
			builder.AddContent(1, text);
			builder.CloseElement();
		}

		/// <summary>
		/// The cell text is the amount converted from the server currency into the chosen one and
		/// formatted with CurrencyFormat. The tooltip keeps the raw amount with the server currency
		/// code, so both values can be compared.
		/// </summary>
		private void RenderAmountCell(RenderTreeBuilder builder, decimal amount)
		{
			builder.OpenElement(0, "td");
			builder.AddAttribute(1, "data-toggle", "tooltip");
			builder.AddAttribute(2, "data-placement", "top");
			builder.AddAttribute(3, "title", amount.ToString() + " " + API.ServerCurrency.Code);
			builder.AddContent(4, CurrencyCalculator.RecalculateCurrencyCZK(amount, API.ServerCurrency, API.ChosenCurrency).ToString(CurrencyFormat));
			builder.CloseElement();
		}

		/// <summary>
		/// A fixed en-US culture keeps month names in English whatever the current culture is.
		/// </summary>
		private static string MonthName(DateTime month)
		{
			return month.ToString("MMMM", new CultureInfo("en-US"));
		}
	}
}
