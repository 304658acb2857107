/*
 * Loads weekly and monthly summary statistics for one casino through the API and draws them as bar
 * charts through JS interop. Initialization first resolves the casino from SelectedCasino and
 * loads its totals. It then fetches the week and month summaries, builds a label list and a value
 * list for ten Sunday-started weeks and twenty-four calendar months, and hands them to the chart
 * scripts with a prediction for the rest of the current interval. Choosing another statistic
 * through the select properties rebuilds a chart from the cached summaries without fetching again.
 * chosenCasino must be set before either summary is fetched, and PreviousMonthProgress must be set
 * before the month values are built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Belvarel.Blazor.Components;
using BRIVATIA.Bend.Database.Model;
using System.Globalization;
using static Belvarel.Blazor.Components.GlobalFunctions;
using Newtonsoft.Json;
using AsyncAwaitBestPractices;

namespace BRIVATIA.Bend.Admin.Pages
{
	public class BookkeepingSummaryPage : ComponentBase, IDisposable
	{
		/// <summary>
		/// Week numbers use the en-US calendar with the first-four-day rule and the en-US first
		/// weekday, Sunday. The week labels, the displayed current week, PreviousWeek and LastWeek
		/// all share these settings.
		/// </summary>
		private static CultureInfo myCI = new CultureInfo("en-US");
		private static Calendar myCal = myCI.Calendar;
		private static CalendarWeekRule myCWR = CalendarWeekRule.FirstFourDayWeek;
		private static DayOfWeek myFirstDOW = myCI.DateTimeFormat.FirstDayOfWeek;

		[Inject] protected NavigationManager NavigationManager { get; set; }
		[Inject] protected API API { get; set; }
		[Inject] protected IJSRuntime JsInterop { get; set; }
		[Inject] protected ModalService ModalService { get; set; }
		[Inject] protected CurrencyCalculator CurrencyCalculator { get; set; }
		public bool IsLoading10Weeks { get; set; }
		public bool IsLoadingMonths { get; set; }

		[Parameter] public String SelectedCasino { get; set; }

		public List<BendStats_Casinos_Summary> BendStats_CasinoSummary_Week { get; private set; }
		public List<BendStats_Casinos_Summary> BendStats_CasinoSummary_Month { get; private set; }
		public List<BendStats_Casino_Statistics> BendStats_CasinoTotal { get; private set; }

		private JS Js { get; set; }
		public BendStats_CasinoStatisticsRatio PreviousMonthProgress { get; set; }

		//WEEK CHART
		public CasinoStatisticsType chosenStatisticWeek { get; set; }
		/// <summary>
		/// Worked out from the clock on each read, so they move forward while the application keeps
		/// running.
		/// </summary>
		public static DateTime ThisWeek => GetFirstDayOfWeek(DateTime.Now.Date);
		public static DateTime ThisMonth => GetFirstDayOfMonth(DateTime.Now.Date);
		/// <summary>
		/// Week numbers of the weeks starting 14 and 7 days before this week's Sunday, that is, two
		/// weeks back and one week back.
		/// </summary>
		public static int PreviousWeek => myCal.GetWeekOfYear(ThisWeek.AddDays(-14), myCWR, myFirstDOW);
		public static int LastWeek => myCal.GetWeekOfYear(ThisWeek.AddDays(-7), myCWR, myFirstDOW);
		public decimal WeekStatisticsRatio = 0.0m;
		public decimal MonthStatisticsRatio = 0.0m;

		public BendStats_casino chosenCasino;

		public CasinoStatisticsType chosenStatisticMonth { get; set; }
		public string ChosenStatisticVisual { get; set; }
		public List<String> CasinoStatisticsLabelsWeek { get; set; }
		public List<decimal> CasinoStatisticsDataWeek { get; set; }
		public List<String> CasinoStatisticsLabelsMonth { get; set; }
		public List<decimal> CasinoStatisticsDataMonth { get; set; }

		/// <summary>
		/// The setter starts the month chart rebuild without awaiting it, so the assignment returns
		/// before the chart is redrawn.
		/// </summary>
		public CasinoStatisticsType CasinoStatisticSelectMonth
		{
			get { return (chosenStatisticMonth); }
			set
			{
				chosenStatisticMonth = value;
				UpdateChangeCasinoStatisticsMonth();
			}
		}

		public CasinoStatisticsType CasinoStatisticSelectWeek
		{
			get { return (chosenStatisticWeek); }
			set
			{
				chosenStatisticWeek = value;
				UpdateChangeCasinoStatisticsWeek();
			}
		}

		public async Task UpdateChangeCasinoStatisticsMonth()
		{
			await RefreshDataMonth().ConfigureAwait(false);
		}

		public async Task UpdateChangeCasinoStatisticsWeek()
		{
			await RefreshDataWeek().ConfigureAwait(false);
		}

		/// <summary>
		/// Returns one normalized start date per interval from dateFrom through dateTo. Any
		/// interval name other than "Week" or "Month" gives an empty sequence.
		/// </summary>
		private IEnumerable<DateTime> GetCalendarList(DateTime dateFrom, DateTime dateTo, string timeInterval)
		{
			switch (timeInterval)
			{
				case "Week":
					// Whole days divided by 7, plus one. Across 63 days this gives 10 offsets,
					// each moved back to its Sunday.
					return Enumerable.Range(0, 1 + ((dateTo.Subtract(dateFrom).Days) / 7))
						.Select(offset => GetFirstDayOfWeek(dateFrom.AddDays(7 * offset)))
						.ToArray();
				case "Month":
					// Counts calendar months inclusively. Twenty-three months apart gives 24
					// first-of-month dates.
					return Enumerable.Range(0, 1 + ((dateTo.Year - dateFrom.Year) * 12) + (dateTo.Month - dateFrom.Month))
						.Select(offset => GetFirstDayOfMonth(dateFrom.AddMonths(offset)))
						.ToArray();
				default:
					return new List<DateTime>();
			}
		}

		protected static DateTime GetFirstDayOfMonth(DateTime date)
		{
			return (new DateTime(date.Year, date.Month, 1));
		}

		/// <summary>
		/// Steps back by the DayOfWeek number, where Sunday is 0. A Wednesday (3) moves back 3 days
		/// to Sunday. The time of day is kept.
		/// </summary>
		private static DateTime GetFirstDayOfWeek(DateTime date) =>
			date.AddDays(-(int)date.DayOfWeek);

		/// <summary>
		/// Finds the summary whose start date normalizes to the given interval start. If none is
		/// found, a new empty summary is returned so every chart slot still gets a value.
		/// </summary>
		private BendStats_Casinos_Summary GetCasinoDetailOfDate(DateTime date, IEnumerable<BendStats_Casinos_Summary> casinoStats, string timeString)
		{
			IEnumerable<BendStats_Casinos_Summary> matches = new List<BendStats_Casinos_Summary>();
			switch (timeString)
			{
				case "Week":
					// This equality includes the time of day. Calendar dates here are at midnight,
					// so a record matches only if its start also lands on midnight after
					// normalizing.
					matches = casinoStats.Where(x => GetFirstDayOfWeek(x.IntervalStartDate) == date);
					break;
				case "Month":
					matches = casinoStats.Where(x => GetFirstDayOfMonth(x.IntervalStartDate) == date);
					break;
			}

			if (!matches.Any())
			{
				return new BendStats_Casinos_Summary();
			}

			return matches.First();
		}

		private List<String> GetLabelsList(string timeInterval, IEnumerable<DateTime> labelsCalendar)
		{
			List<string> labelsList = new List<String>();

			switch (timeInterval)
			{
				case "Week":
					// A label is the week number, a slash and the four-digit year of that week's
					// starting Sunday.
					labelsList = labelsCalendar.Select(p => myCal.GetWeekOfYear(p, myCWR, myFirstDOW).ToString() + "/" + p.ToString("yyyy", new CultureInfo("en-US"))).ToList();
					break;
				case "Month":
					labelsList = labelsCalendar.Select(p => p.ToString("MMMM", new CultureInfo("en-US"))).ToList();
					break;
			}

			return (labelsList);
		}

		/// <summary>
		/// DateTime.Now is used without .Date, so the week result keeps the current time. Only
		/// FormatDateForDisplay reads it, and that uses just the week number, year or month name.
		/// </summary>
		private DateTime GetCurrentCalendarValue(string timeInterval)
		{
			DateTime currentDate = DateTime.Now;
			switch (timeInterval)
			{
				case "Week":
					return (GetFirstDayOfWeek(currentDate));
				case "Month":
					return (GetFirstDayOfMonth(currentDate));
				default:
					return (currentDate);
			}
		}

		private string FormatDateForDisplay(string timeInterval, DateTime chosenDate)
		{
			switch (timeInterval)
			{
				case "Week":
					return (myCal.GetWeekOfYear(chosenDate, myCWR, myFirstDOW).ToString() + "/" + chosenDate.ToString("yyyy", new CultureInfo("en-US")));
				case "Month":
					return (chosenDate.ToString("MMMM", new CultureInfo("en-US")));
				default:
					return ("");
			}

		}

		private BendStats_CasinoStatisticsRatio GetPreviousMonthProgressStatistics()
		{
			BendStats_CasinoStatisticsRatio currentMonthProgress = new BendStats_CasinoStatisticsRatio();
			List<BendStats_Casinos_Summary> rec = BendStats_CasinoSummary_Month.OrderBy(x => x.IntervalStartDate).ToList();

			// Stops one short of the end so that rec[i + 1] always exists. It finds the month two
			// months back and compares it with the next record in the list.
			for (int i = 0; i < rec.Count() - 1; i++)
			{
				if (GetFirstDayOfMonth(rec[i].IntervalStartDate) == ThisMonth.AddMonths(-2))
				{
					// Netto is an absolute difference rounded to two places. When the earlier
					// month has no sessions, the later Netto is taken as it is.
					if (rec[i].Sessions > 0) currentMonthProgress.Netto = Math.Round(rec[i + 1].Netto - rec[i].Netto, 2); else currentMonthProgress.Netto = rec[i + 1].Netto;
					// The decimal cast prevents integer division: 200 to 250 sessions gives 50/200
					// = 0.25. When the base is zero and the later value is positive, the ratio is
					// set to 1. Otherwise it keeps its default.
					if (rec[i].Sessions > 0) currentMonthProgress.Sessions = Math.Round(((decimal)(rec[i + 1].Sessions - rec[i].Sessions)) / rec[i].Sessions, 2); else if (rec[i + 1].Sessions > 0) currentMonthProgress.Sessions = 1;
					if (rec[i].Players > 0) currentMonthProgress.Players = Math.Round(((decimal)(rec[i + 1].Players - rec[i].Players)) / rec[i].Players, 2); else if (rec[i + 1].Players > 0) currentMonthProgress.Players = 1;
					if (rec[i].Bet > 0) currentMonthProgress.Bet = Math.Round((rec[i + 1].Bet - rec[i].Bet) / rec[i].Bet, 2); else if (rec[i + 1].Bet > 0) currentMonthProgress.Bet = 1;
					if (rec[i].Spins > 0) currentMonthProgress.Spins = Math.Round(((decimal)(rec[i + 1].Spins - rec[i].Spins)) / rec[i].Spins, 2); else if (rec[i + 1].Spins > 0) currentMonthProgress.Spins = 1;
				}
			}

			return (currentMonthProgress);
		}

		/// <summary>
		/// Writes its results into the Week or Month label and value properties, and also updates
		/// ChosenStatisticVisual and, for months, MonthStatisticsRatio.
		/// </summary>
		private void GetCasinoStatisticsLabelsAndData(string timeInterval, CasinoStatisticsType chosenStatistic)
		{
			IEnumerable<DateTime> calendarList;
			List<String> labelsList;
			List<decimal> dataList = new List<decimal>();

			if (timeInterval == "Week")
			{
				// Builds the calendar from 63 days back through today, which is ten Sunday-started
				// weeks ending with the current one.
				calendarList = GetCalendarList(DateTime.Now.AddDays(-64 + 1).Date, DateTime.Now.Date, "Week");
			}
			else
				calendarList = GetCalendarList(DateTime.Now.AddMonths(-24 + 1).Date, DateTime.Now.Date, "Month");

			labelsList = GetLabelsList(timeInterval, calendarList);

			foreach (DateTime day in calendarList)
			{
				BendStats_Casinos_Summary chosenStatistics;

				if (timeInterval == "Week")
				{
					chosenStatistics = GetCasinoDetailOfDate(day, BendStats_CasinoSummary_Week, timeInterval);
				}
				else
				{
					chosenStatistics = GetCasinoDetailOfDate(day, BendStats_CasinoSummary_Month, timeInterval);
				}

				// The month ratio is overwritten once per calendar entry of the month chart, with the
				// same value each time. ChosenStatisticVisual is set for both weekly and monthly charts.
				switch (chosenStatistic)
				{
					case CasinoStatisticsType.Netto:
						ChosenStatisticVisual = "Netto";
						// Money amounts are converted from the server currency to the chosen
						// currency. Player, session and spin counts are added unconverted.
						dataList.Add(CurrencyCalculator.RecalculateCurrencyCZK(chosenStatistics.Netto, API.ServerCurrency, API.ChosenCurrency));
						// Only the Netto progress value is an amount and is converted. The other
						// progress values are ratios and are used as they are.
						if (timeInterval == "Month") MonthStatisticsRatio = CurrencyCalculator.RecalculateCurrencyCZK(PreviousMonthProgress.Netto, API.ServerCurrency, API.ChosenCurrency);
						break;
					case CasinoStatisticsType.Bet:
						ChosenStatisticVisual = "Bet";
						dataList.Add(CurrencyCalculator.RecalculateCurrencyCZK(chosenStatistics.Bet, API.ServerCurrency, API.ChosenCurrency));
						if (timeInterval == "Month") MonthStatisticsRatio = PreviousMonthProgress.Bet;
						break;
					case CasinoStatisticsType.Players:
						ChosenStatisticVisual = "Players";
						dataList.Add(chosenStatistics.Players);
						if (timeInterval == "Month") MonthStatisticsRatio = PreviousMonthProgress.Players;
						break;
					case CasinoStatisticsType.Sessions:
						ChosenStatisticVisual = "Sessions";
						dataList.Add(chosenStatistics.Sessions);
						if (timeInterval == "Month") MonthStatisticsRatio = PreviousMonthProgress.Sessions;
						break;
					case CasinoStatisticsType.Spins:
						ChosenStatisticVisual = "Spins";
						dataList.Add(chosenStatistics.Spins);
						if (timeInterval == "Month") MonthStatisticsRatio = PreviousMonthProgress.Spins;
						break;
				}
			}

			if (timeInterval == "Week")
			{
				CasinoStatisticsLabelsWeek = labelsList;
				CasinoStatisticsDataWeek = dataList;
			}
			else
			{
				CasinoStatisticsLabelsMonth = labelsList;
				CasinoStatisticsDataMonth = dataList;
			}
		}

		/// <summary>
		/// The two loading flags stay set until each chart is initialized.
		/// </summary>
		protected override async Task OnInitializedAsync()
		{
			Js = new JS(JsInterop);

			IsLoading10Weeks = true;
			IsLoadingMonths = true;

			ChosenStatisticVisual = "Bet";
			CasinoStatisticsDataWeek = new List<decimal>();
			CasinoStatisticsDataMonth = new List<decimal>();

			PreviousMonthProgress = new BendStats_CasinoStatisticsRatio();

			// Yielding lets Blazor render the page with its loading state before the awaited data
			// calls run.
			await Task.Yield();

			await RefreshDataBase().ConfigureAwait(false);

			// The handler is attached only after the first casino lookup, so a modal closing
			// earlier does not start a second lookup.
			ModalService.OnClose += ModalService_OnClose;

			// The week and month fetches run one after the other, and both read chosenCasino set
			// by RefreshDataBase.
			await GetCasinoSummaryWeek();
			await GetCasinoSummaryMonth();

			await base.OnInitializedAsync();
		}

		/// <summary>
		/// Each modal close looks up the casino and its totals again. The week and month charts are
		/// not refetched here.
		/// </summary>
		private async void ModalService_OnClose() => await RefreshDataBase();

		/// <summary>
		/// Detaches the handler so a disposed page is not refreshed by later modal closes.
		/// </summary>
		public void Dispose() => ModalService.OnClose -= ModalService_OnClose;

		private async Task GetCasinoSummaryWeek()
		{
			IsLoading10Weeks = true;

			BendStats_CasinoSummary_Week = await API.GetCasinoSummaryWeek(chosenCasino.idCasino).ConfigureAwait(false);

			GetCasinoStatisticsLabelsAndData("Week", chosenStatisticWeek);
			await InitSummaryWeekChart();

			// Because of ConfigureAwait(false), this code may resume off the renderer's context.
			// InvokeAsync queues the re-render there.
			InvokeAsync(StateHasChanged).SafeFireAndForget();
		}

		public async Task InitSummaryWeekChart()
		{
			// The last value is the current, unfinished week, cast to int before predicting the
			// rest of it. The list always holds ten entries because all five statistic types add
			// one value per week.
			Js.InitializeChartBar(JsonConvert.SerializeObject(CasinoStatisticsLabelsWeek), JsonConvert.SerializeObject(CasinoStatisticsDataWeek), "chart-casino-summary-week", FormatDateForDisplay("Week", GetCurrentCalendarValue("Week")), GetLastIntervalPrediction((int)CasinoStatisticsDataWeek.Last(), "Week"));
			IsLoading10Weeks = false;
		}

		private async Task GetCasinoSummaryMonth()
		{
			IsLoadingMonths = true;

			BendStats_CasinoSummary_Month = await API.GetCasinoSummaryMonth(chosenCasino.idCasino).ConfigureAwait(false);

			// Must come before the month values are built, because building them copies a progress
			// value into MonthStatisticsRatio.
			PreviousMonthProgress = GetPreviousMonthProgressStatistics();

			GetCasinoStatisticsLabelsAndData("Month", chosenStatisticMonth);
			await InitSummaryMonthChart();

			InvokeAsync(StateHasChanged).SafeFireAndForget();
		}

		public async Task InitSummaryMonthChart()
		{
			// Skip(18).Take(6) is the latest six months, including this one. Skip(6).Take(6) is
			// the same six months one year earlier, because index 6 is twelve months before index
			// 18. The last argument is the largest value in the latest six months.
			Js.InitializeDoubleChartBar(JsonConvert.SerializeObject(CasinoStatisticsLabelsMonth.Skip(18).Take(6)),
				JsonConvert.SerializeObject(CasinoStatisticsDataMonth.Skip(18).Take(6)),
				JsonConvert.SerializeObject(CasinoStatisticsDataMonth.Skip(6).Take(6)),
				"chart-casino-summary-month", FormatDateForDisplay("Month", GetCurrentCalendarValue("Month")), DateTime.Now.Year.ToString(),
				(DateTime.Now.Year - 1).ToString(), GetLastIntervalPrediction((int)CasinoStatisticsDataMonth.Last(), "Month"), CasinoStatisticsDataMonth.Skip(18).Take(6).Max());
			IsLoadingMonths = false;
		}

		private async Task RefreshDataBase()
		{
			IDisposable loaderRef = await Js.ShowLoader().ConfigureAwait(false);

			try
			{
				// Resolves the casino record from the page parameter. Every later API call uses
				// its idCasino.
				chosenCasino = await API.GetCasinoIdByName(SelectedCasino).ConfigureAwait(false);

				BendStats_CasinoTotal = await API.GetCasinoTotal(chosenCasino.idCasino).ConfigureAwait(false);

				InvokeAsync(StateHasChanged).SafeFireAndForget();
			}
			finally
			{
				// The loader is closed even when a lookup throws.
				loaderRef?.Dispose();
			}
		}

		/// <summary>
		/// Returns the amount expected in the rest of the current interval, not the full total. It
		/// divides the remaining minutes by the elapsed minutes and scales currentValue by that
		/// rate.
		/// </summary>
		private int GetLastIntervalPrediction(int currentValue, string dateInterval)
		{
			if (dateInterval == "Week")
			{
				var minutesFromStart = ((DateTime.Now - GetStartOfDay(GetFirstDayOfWeek(DateTime.Now))).TotalMinutes);
				int intervalMinutes = 7 * 24 * 60;
				// For example, two days into the week gives 2880 elapsed and 7200 remaining of
				// 10080 minutes. A current value of 100 then predicts 7200 × 100 / 2880 = 250. Min
				// keeps the remaining minutes from going below zero, and Max avoids dividing by
				// zero in the first minute.
				int prediction = (int)((intervalMinutes - Math.Min(minutesFromStart, intervalMinutes)) * currentValue / Math.Max(minutesFromStart, 1));
				return (prediction);
			}
			else if (dateInterval == "Month")
			{
				var minutesFromStart = ((DateTime.Now - GetStartOfDay(GetFirstDayOfMonth(DateTime.Now))).TotalMinutes);
				// The interval length follows the current month, so a 30-day month is 43200
				// minutes.
				int intervalMinutes = DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month) * 24 * 60;
				int prediction = (int)((intervalMinutes - Math.Min(minutesFromStart, intervalMinutes)) * currentValue / Math.Max(minutesFromStart, 1));
				return (prediction);
			}

			return (0);
		}

		//Load data depending on chosen data interval
		private async Task RefreshDataMonth()
		{
			// Rebuilds the chart from the month data already fetched, without an API call. Unlike
			// the initial chart, its two series are titled "This Year" and "Last Year" instead of
			// the numeric years.
			GetCasinoStatisticsLabelsAndData("Month", chosenStatisticMonth);
			Js.InitializeDoubleChartBar(JsonConvert.SerializeObject(CasinoStatisticsLabelsMonth.Skip(18).Take(6)),
				JsonConvert.SerializeObject(CasinoStatisticsDataMonth.Skip(18).Take(6)),
				JsonConvert.SerializeObject(CasinoStatisticsDataMonth.Skip(6).Take(6)),
				"chart-casino-summary-month", FormatDateForDisplay("Month", GetCurrentCalendarValue("Month")), "This Year",
				"Last Year", GetLastIntervalPrediction((int)CasinoStatisticsDataMonth.Last(), "Month"), CasinoStatisticsDataMonth.Skip(18).Take(6).Max());
			// The cached month data has not changed, so this recomputes the same progress values
			// the rebuild just read.
			PreviousMonthProgress = GetPreviousMonthProgressStatistics();
			InvokeAsync(StateHasChanged).SafeFireAndForget();
		}
		//Load data depending on chosen data interval
		private async Task RefreshDataWeek()
		{
			// The loader covers the week rebuild and is closed in finally, even on failure.
			IDisposable loaderRef = await Js.ShowLoader().ConfigureAwait(false);

			try
			{
				GetCasinoStatisticsLabelsAndData("Week", chosenStatisticWeek);
				Js.InitializeChartBar(JsonConvert.SerializeObject(CasinoStatisticsLabelsWeek), JsonConvert.SerializeObject(CasinoStatisticsDataWeek), "chart-casino-summary-week", FormatDateForDisplay("Week", GetCurrentCalendarValue("Week")), GetLastIntervalPrediction((int)CasinoStatisticsDataWeek.Last(), "Week"));
				InvokeAsync(StateHasChanged).SafeFireAndForget();
			}
			finally
			{
				loaderRef?.Dispose();
			}
		}

		/// <summary>
		/// Bet is 0, so the default chosen statistic for both charts is Bet, which matches the
		/// initial ChosenStatisticVisual.
		/// </summary>
		public enum CasinoStatisticsType
		{
			Bet = 0,
			Netto = 1,
			Players = 2,
			Sessions = 3,
			Spins = 4,
		}
	}
}
