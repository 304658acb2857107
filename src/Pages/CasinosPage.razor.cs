/*
 * Backs a Blazor admin page of casino statistics: a ten-week bar chart, a chart of the last six
 * months set against the same six months a year earlier, change ratios between the two periods
 * before the current one, and a table of totals for a chosen date range. During initialisation the
 * week and month summaries are fetched one after the other. Each fetch first computes the
 * previous-period progress, then builds labels and values from a calendar list, then passes JSON
 * arrays to JS chart helpers. Setting a statistic selector rebuilds its chart from data already
 * loaded, while setting the interval string re-parses the range and fetches the totals again.
 */
using AsyncAwaitBestPractices;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using BRIVATIA.Bend.Database.Model;
using BRIVATIA.Bend.Shared.Models;
using Belvarel.Blazor.Components;
namespace BRIVATIA.Bend.Admin.Pages;
public class CasinosPage : ComponentBase, IDisposable
{
    [Inject]
    protected NavigationManager NavigationManager { get; set; } = default!;
    [Inject]
    protected BRIVATIA.Bend.Admin.API API { get; set; } = default!;
    [Inject]
    protected IJSRuntime JsInterop { get; set; } = default!;
    [Inject]
    protected ModalService ModalService { get; set; } = default!;
    [Inject]
    protected CurrencyCalculator CurrencyCalculator { get; set; } = default!;
    /// <summary>
    /// Raw summaries from the API, which may hold several records for one week or month;
    /// GetCasinoDetailOfDate sums every record that falls in the same period.
    /// </summary>
    public List<BendStats_Casinos_Summary> BendStats_CasinoSummary_Week { get; private set; } = default!;
    public List<BendStats_Casinos_Summary> BendStats_CasinoSummary_Month { get; private set; } = default!;
    public List<BendStats_Casino_Statistics> BendStats_CasinoTotal { get; private set; } = default!;
    /// <summary>
    /// The en-US culture gives the calendar and a Sunday first day of week. With the
    /// FirstFourDayWeek rule, these decide every week number and label on the page.
    /// </summary>
    private static CultureInfo myCI = new CultureInfo("en-US");
    private static Calendar myCal = myCI.Calendar;
    private static CalendarWeekRule myCWR = CalendarWeekRule.FirstFourDayWeek;
    private static DayOfWeek myFirstDOW = myCI.DateTimeFormat.FirstDayOfWeek;
    /// <summary>
    /// These static values are worked out from the clock on each read, so they move forward while
    /// the app keeps running.
    /// </summary>
    public static DateTime ThisWeek => GetFirstDayOfWeek(DateTime.Now.Date);
    public static DateTime ThisMonth => GetFirstDayOfMonth(DateTime.Now.Date);
    /// <summary>
    /// Week numbers, under the rules above, of the week two weeks back and of the week just before
    /// the current one.
    /// </summary>
    public static int PreviousWeek => myCal.GetWeekOfYear(ThisWeek.AddDays(-14), myCWR, myFirstDOW);
    public static int LastWeek => myCal.GetWeekOfYear(ThisWeek.AddDays(-7), myCWR, myFirstDOW);
    private JS Js { get; set; } = default!;
    public bool IsLoading10Weeks { get; set; }
    public bool IsLoadingMonths { get; set; }
    /// <summary>
    /// After a chart rebuild these hold the figure shown beside the chart: a currency-converted
    /// absolute difference for Netto, and a fraction such as 0.25 for the other statistics.
    /// </summary>
    public decimal WeekStatisticsRatio = 0.0m;
    public decimal MonthStatisticsRatio = 0.0m;
    /// <summary>
    /// Change between the period two back and the one after it, filled by the
    /// GetPrevious...ProgressStatistics methods before each chart is first built.
    /// </summary>
    public BendStats_CasinoStatisticsRatio PreviousWeekProgress { get; set; } = default!;
    public BendStats_CasinoStatisticsRatio PreviousMonthProgress { get; set; } = default!;
    /// <summary>
    /// Nothing sets these before the first load, so both charts start on Bet, the enum's first
    /// member; this matches ChosenStatisticVisual's initial "Bet".
    /// </summary>
    public CasinoStatisticsType chosenStatisticWeek { get; set; }
    public CasinoStatisticsType chosenStatisticMonth { get; set; }
    /// <summary>
    /// Shared by the week and month charts, so it names whichever statistic was built last.
    /// </summary>
    public string ChosenStatisticVisual { get; set; } = default!;
    public DateTime DateFrom { get; set; }
    public DateTime DateTo { get; set; }
    /// <summary>
    /// Labels and data are parallel lists: one entry per calendar period, with index i of the data
    /// belonging to label i.
    /// </summary>
    public List<string> CasinoStatisticsLabelsWeek { get; set; } = default!;
    public List<decimal> CasinoStatisticsDataWeek { get; set; } = default!;
    public List<string> CasinoStatisticsLabelsMonth { get; set; } = default!;
    public List<decimal> CasinoStatisticsDataMonth { get; set; } = default!;
    public List<Game> ChosenGames { get; set; } = default!;
    public BendStats_CasinoOfTheMonth InfoBox_CasinoOfTheMonth { get; set; } = default!;
    public BendStats_CasinoBestPerform InfoBox_CasinoBestPerform { get; set; } = default!;
    public BendStats_CasinoGrowth InfoBox_CasinoRocket { get; set; } = default!;
    public BendStats_CasinoGrowth InfoBox_CasinoFlop { get; set; } = default!;
    private string _selectedInterval = default!;
    /// <summary>
    /// Setting this parses the range and reloads the totals table. A setter cannot await, so the
    /// reload task is started and left running.
    /// </summary>
    public string SelectedInterval
    {
        get
        {
            return _selectedInterval;
        }
        set
        {
            _selectedInterval = value;
            IntervalChanged(_selectedInterval);
        }
    }
    /// <summary>
    /// Setting either selector stores the value and then rebuilds that chart from the data already
    /// loaded, without awaiting the rebuild.
    /// </summary>
    public CasinoStatisticsType CasinoStatisticSelectMonth
    {
        get
        {
            return chosenStatisticMonth;
        }
        set
        {
            chosenStatisticMonth = value;
            UpdateChangeCasinoStatisticsMonth();
        }
    }

    public CasinoStatisticsType CasinoStatisticSelectWeek
    {
        get
        {
            return chosenStatisticWeek;
        }
        set
        {
            chosenStatisticWeek = value;
            UpdateChangeCasinoStatisticsWeek();
        }
    }
    /// <summary>
    /// Expects two dates in "d.M.yyyy H:mm" form joined by a hyphen, for example "from - to". The
    /// date parts use dots, so the hyphen is the only split point. A string without a hyphen throws
    /// IndexOutOfRangeException, and text that does not match the format throws FormatException.
    /// </summary>
    public async Task IntervalChanged(string inter)
    {
        DateFrom = DateTime.ParseExact(inter.Split(new char[] { '-', })[0].Trim(), "d.M.yyyy H:mm", CultureInfo.CreateSpecificCulture("en-US"));
        DateTo = DateTime.ParseExact(inter.Split(new char[] { '-' })[1].Trim(), "d.M.yyyy H:mm", CultureInfo.CreateSpecificCulture("en-US"));
        await RefreshDataTable().ConfigureAwait(false);
    }
    public async Task UpdateChangeCasinoStatisticsMonth()
    {
        //Chart Data
        await RefreshDataMonth().ConfigureAwait(false);
    }

    public async Task UpdateChangeCasinoStatisticsWeek()
    {
        //Chart Data
        await RefreshDataWeek().ConfigureAwait(false);
    }
    /// <summary>
    /// Adds the casino value to the route as it is, and passes false so the app navigates within
    /// itself instead of forcing a full page load.
    /// </summary>
    protected void NavigateToDetail(string selectedCasino)
    {
        NavigationManager.NavigateTo("/bookkeeping/summary/" + selectedCasino, false);
    }
    /// <summary>
    /// Returns one period-start date per week or month from dateFrom to dateTo. Any other interval
    /// string gives an empty list.
    /// </summary>
    private IEnumerable<DateTime> GetCalendarList(DateTime dateFrom, DateTime dateTo, string timeInterval)
    {
        switch (timeInterval)
        {
            case "Week":
                // The count is whole weeks between the dates plus one. For the chart's range of 63
                // days: 1 + 63 / 7 = 10 entries, each moved back to its Sunday.
                return Enumerable.Range(0, 1 + dateTo.Subtract(dateFrom).Days / 7)
                              .Select(offset => GetFirstDayOfWeek(dateFrom.AddDays(7 * offset)))
                              .ToArray();
            case "Month":
                // The count is the month difference plus one. From 23 months back to now: 1 + 23 =
                // 24 entries, each the 1st of its month.
                return Enumerable.Range(0, 1 + ((dateTo.Year - dateFrom.Year) * 12) + dateTo.Month - dateFrom.Month)
                              .Select(offset => GetFirstDayOfMonth(dateFrom.AddMonths(offset)))
                              .ToArray();
            default:
                return new List<DateTime>();
        }
    }
    private static DateTime GetFirstDayOfMonth(DateTime date)
    {
        return new DateTime(date.Year, date.Month, 1);
    }
    /// <summary>
    /// Moves back by the DayOfWeek number, where Sunday is 0. A Wednesday (3) therefore goes back
    /// three days to Sunday. The time of day is kept, so callers pass a Date value when they need
    /// midnight.
    /// </summary>
    private static DateTime GetFirstDayOfWeek(DateTime date)
    {
        return date.AddDays(-1 * (int)date.DayOfWeek);
    }

    /// <summary>
    /// Finds the summaries whose week or month start equals date exactly, including time of day,
    /// and sums Bet, Netto, Spins, Players and Sessions into one record. Grouping on the same key
    /// as the filter gives at most one group.
    /// </summary>
    private BendStats_Casinos_Summary GetCasinoDetailOfDate(DateTime date, IEnumerable<BendStats_Casinos_Summary> casinoStats, string timeString)
    {

        IEnumerable<BendStats_Casinos_Summary> casinoDetails = new List<BendStats_Casinos_Summary>();
        switch (timeString)
        {
            case "Week":
                casinoDetails = casinoStats.Where(x => GetFirstDayOfWeek(x.IntervalStartDate) == date).ToList()
                               .GroupBy(casinoStat => GetFirstDayOfWeek(casinoStat.IntervalStartDate),
                               (startDate, summaries) => new BendStats_Casinos_Summary
                               {
                                   IntervalStartDate = startDate,
                                   Bet = summaries.Sum(x => x.Bet),
                                   Netto = summaries.Sum(x => x.Netto),
                                   Spins = summaries.Sum(x => x.Spins),
                                   Players = summaries.Sum(x => x.Players),
                                   Sessions = summaries.Sum(x => x.Sessions),
                               }).ToList();
                break;
            case "Month":
                casinoDetails = casinoStats.Where(x => GetFirstDayOfMonth(x.IntervalStartDate) == date).ToList()
                               .GroupBy(casinoStat => GetFirstDayOfMonth(casinoStat.IntervalStartDate),
                               (startDate, summaries) => new BendStats_Casinos_Summary
                               {
                                   IntervalStartDate = startDate,
                                   Bet = summaries.Sum(x => x.Bet),
                                   Netto = summaries.Sum(x => x.Netto),
                                   Spins = summaries.Sum(x => x.Spins),
                                   Players = summaries.Sum(x => x.Players),
                                   Sessions = summaries.Sum(x => x.Sessions),
                               }).ToList();
                break;

        }
        // A period with no records, or an interval string other than Week or Month, yields a newly
        // constructed summary, so the chart still gets a value for that slot.
        if (casinoDetails.Any() == false)
        {
            return new BendStats_Casinos_Summary();
        }
        return casinoDetails.First();
    }
    private List<string> GetLabelsList(string timeInterval, IEnumerable<DateTime> labelsCalendar)
    {
        List<string> Labels = new List<string>();
        switch (timeInterval)
        {
            case "Week":
                // Week labels are "weekNumber/year", using the calendar year of the week's Sunday;
                // month labels are full English month names.
                Labels = labelsCalendar.Select(p => myCal.GetWeekOfYear(p, myCWR, myFirstDOW).ToString() + "/" + p.ToString("yyyy", new CultureInfo("en-US"))).ToList();
                break;
            case "Month":
                Labels = labelsCalendar.Select(p => p.ToString("MMMM", new CultureInfo("en-US"))).ToList();
                break;
        }
        return Labels;
    }
    /// <summary>
    /// Uses DateTime.Now with its time part. FormatDateForDisplay reads only the week number, year
    /// or month name from it, so the time does not matter there.
    /// </summary>
    private DateTime GetCurrentCalendarValue(string timeInterval)
    {
        DateTime date = DateTime.Now;
        switch (timeInterval)
        {
            case "Week":
                return GetFirstDayOfWeek(date);
            case "Month":
                return GetFirstDayOfMonth(date);
            default:
                return date;
        }
    }

    /// <summary>
    /// Gives the label of the current period, which is passed to the chart helpers. It uses the
    /// same format as GetLabelsList.
    /// </summary>
    private string FormatDateForDisplay(string timeInterval, DateTime chosenDate)
    {
        switch (timeInterval)
        {
            case "Week":
                return myCal.GetWeekOfYear(chosenDate, myCWR, myFirstDOW).ToString() + "/" + chosenDate.ToString("yyyy", new CultureInfo("en-US"));
            case "Month":
                return chosenDate.ToString("MMMM", new CultureInfo("en-US"));
            default:
                return "";
        }
    }

    /// <summary>
    /// Finds the entry whose week starts exactly 14 days before ThisWeek and compares it with the
    /// next entry in date order. If no entry matches, or the match is the last entry, the ratio
    /// object stays as constructed. If several entries match, the last one wins.
    /// </summary>
    private BendStats_CasinoStatisticsRatio GetPreviousWeekProgressStatistics()
    {
        BendStats_CasinoStatisticsRatio previousWeekProgress = new BendStats_CasinoStatisticsRatio();
        List<BendStats_Casinos_Summary> orderedList = BendStats_CasinoSummary_Week.OrderBy(x => x.IntervalStartDate).ToList();
        // Stopping at Count - 1 keeps orderedList[i + 1] in range.
        for (int i = 0; i < orderedList.Count() - 1; i++)
        {
            if (GetFirstDayOfWeek(orderedList[i].IntervalStartDate) == ThisWeek.AddDays(-14))
            {
                // Netto is an absolute difference rounded to two places. When the older period has
                // no sessions, the newer Netto is taken as it stands.
                if (orderedList[i].Sessions > 0)
                {
                    previousWeekProgress.Netto = Math.Round(orderedList[i + 1].Netto - orderedList[i].Netto, 2);
                }
                else
                {
                    previousWeekProgress.Netto = orderedList[i + 1].Netto;
                }
                if (orderedList[i].Sessions > 0)
                {
                    // The other statistics are relative changes rounded to two places, for example
                    // 200 to 250 sessions gives (250 - 200) / 200 = 0.25. An older value of zero
                    // with a newer value above zero is set to 1; zero in both leaves the field
                    // untouched.
                    previousWeekProgress.Sessions = Math.Round((decimal)(orderedList[i + 1].Sessions - orderedList[i].Sessions) / orderedList[i].Sessions, 2);
                }
                else if (orderedList[i + 1].Sessions > 0)
                {
                    previousWeekProgress.Sessions = 1;
                }
                if (orderedList[i].Players > 0)
                {
                    previousWeekProgress.Players = Math.Round((decimal)(orderedList[i + 1].Players - orderedList[i].Players) / orderedList[i].Players, 2);
                }
                else if (orderedList[i + 1].Players > 0)
                {
                    previousWeekProgress.Players = 1;
                }
                if (orderedList[i].Bet > 0)
                {
                    previousWeekProgress.Bet = Math.Round((orderedList[i + 1].Bet - orderedList[i].Bet) / orderedList[i].Bet, 2);
                }
                else if (orderedList[i + 1].Bet > 0)
                {
                    previousWeekProgress.Bet = 1;
                }
                if (orderedList[i].Spins > 0)
                {
                    previousWeekProgress.Spins = Math.Round((decimal)(orderedList[i + 1].Spins - orderedList[i].Spins) / orderedList[i].Spins, 2);
                }
                else if (orderedList[i + 1].Spins > 0)
                {
                    previousWeekProgress.Spins = 1;
                }

            }
        }
        return previousWeekProgress;
    }

    /// <summary>
    /// Same rules as the weekly version, applied to the month two months before ThisMonth and the
    /// entry after it in date order.
    /// </summary>
    private BendStats_CasinoStatisticsRatio GetPreviousMonthProgressStatistics()
    {
        BendStats_CasinoStatisticsRatio previousMonthProgress = new BendStats_CasinoStatisticsRatio();
        List<BendStats_Casinos_Summary> orderedList = BendStats_CasinoSummary_Month.OrderBy(x => x.IntervalStartDate).ToList();
        for (int i = 0; i < orderedList.Count() - 1; i++)
        {
            if (GetFirstDayOfMonth(orderedList[i].IntervalStartDate) == ThisMonth.AddMonths(-2))
            {
                if (orderedList[i].Sessions > 0)
                {
                    previousMonthProgress.Netto = Math.Round(orderedList[i + 1].Netto - orderedList[i].Netto, 2);
                }
                else
                {
                    previousMonthProgress.Netto = orderedList[i + 1].Netto;
                }
                if (orderedList[i].Sessions > 0)
                {
                    previousMonthProgress.Sessions = Math.Round((decimal)(orderedList[i + 1].Sessions - orderedList[i].Sessions) / orderedList[i].Sessions, 2);
                }
                else if (orderedList[i + 1].Sessions > 0)
                {
                    previousMonthProgress.Sessions = 1;
                }
                if (orderedList[i].Players > 0)
                {
                    previousMonthProgress.Players = Math.Round((decimal)(orderedList[i + 1].Players - orderedList[i].Players) / orderedList[i].Players, 2);
                }
                else if (orderedList[i + 1].Players > 0)
                {
                    previousMonthProgress.Players = 1;
                }
                if (orderedList[i].Bet > 0)
                {
                    previousMonthProgress.Bet = Math.Round((orderedList[i + 1].Bet - orderedList[i].Bet) / orderedList[i].Bet, 2);
                }
                else if (orderedList[i + 1].Bet > 0)
                {
                    previousMonthProgress.Bet = 1;
                }
                if (orderedList[i].Spins > 0)
                {
                    previousMonthProgress.Spins = Math.Round((decimal)(orderedList[i + 1].Spins - orderedList[i].Spins) / orderedList[i].Spins, 2);
                }
                else if (orderedList[i + 1].Spins > 0)
                {
                    previousMonthProgress.Spins = 1;
                }
            }
        }
        return previousMonthProgress;
    }

    /// <summary>
    /// Fills the week or month label and data lists for one statistic, and sets that interval's
    /// ratio from the progress computed earlier. Any interval string other than "Week" is treated
    /// as Month.
    /// </summary>
    private void GetCasinoStatisticsLabelsAndData(string timeInterval, CasinoStatisticsType chosenStatistic)
    {
        IEnumerable<DateTime> labelsCalendar;
        List<string> labels;
        List<decimal> statisticsData;
        if (timeInterval == "Week")
        {
            // Ten weekly slots, with the last one being the current, unfinished week.
            labelsCalendar = GetCalendarList(DateTime.Now.AddDays(-63).Date, DateTime.Now.Date, "Week");
        }
        else
        {
            // Twenty-four monthly slots, with the last one being the current month. Index i and i
            // + 12 are the same month a year apart, which the month chart relies on.
            labelsCalendar = GetCalendarList(DateTime.Now.AddMonths(-23).Date, DateTime.Now.Date, "Month");
        }

        labels = GetLabelsList(timeInterval, labelsCalendar);
        statisticsData = new List<decimal>();

        foreach (DateTime day in labelsCalendar)
        {
            BendStats_Casinos_Summary casinoStatistics;
            if (timeInterval == "Week")
            {
                casinoStatistics = GetCasinoDetailOfDate(day, BendStats_CasinoSummary_Week, timeInterval);
            }
            else
            {
                casinoStatistics = GetCasinoDetailOfDate(day, BendStats_CasinoSummary_Month, timeInterval);
            }
            switch (chosenStatistic)
            {
                // Netto and Bet are money values, converted from the server currency to the chosen
                // currency. Players, Sessions and Spins are counts and are added unchanged.
                case CasinoStatisticsType.Netto:
                    ChosenStatisticVisual = "Netto";
                    statisticsData.Add(CurrencyCalculator.RecalculateCurrencyCZK(casinoStatistics.Netto, API.ServerCurrency, API.ChosenCurrency));
                    if (timeInterval == "Week")
                    {
                        // The Netto ratio is an amount, so it is converted as well. The other
                        // ratios are fractions and stay as computed. Each ratio is written once
                        // per slot, always with the same value.
                        WeekStatisticsRatio = CurrencyCalculator.RecalculateCurrencyCZK(PreviousWeekProgress.Netto, API.ServerCurrency, API.ChosenCurrency);
                    }
                    else
                    {
                        MonthStatisticsRatio = CurrencyCalculator.RecalculateCurrencyCZK(PreviousMonthProgress.Netto, API.ServerCurrency, API.ChosenCurrency);
                    }
                    break;
                case CasinoStatisticsType.Bet:
                    ChosenStatisticVisual = "Bet";
                    statisticsData.Add(CurrencyCalculator.RecalculateCurrencyCZK(casinoStatistics.Bet, API.ServerCurrency, API.ChosenCurrency));
                    if (timeInterval == "Week")
                    {
                        WeekStatisticsRatio = PreviousWeekProgress.Bet;
                    }
                    else
                    {
                        MonthStatisticsRatio = PreviousMonthProgress.Bet;
                    }
                    break;
                case CasinoStatisticsType.Players:
                    ChosenStatisticVisual = "Players";
                    statisticsData.Add(casinoStatistics.Players);
                    if (timeInterval == "Week")
                    {
                        WeekStatisticsRatio = PreviousWeekProgress.Players;
                    }
                    else
                    {
                        MonthStatisticsRatio = PreviousMonthProgress.Players;
                    }
                    break;
                case CasinoStatisticsType.Sessions:
                    ChosenStatisticVisual = "Sessions";
                    statisticsData.Add(casinoStatistics.Sessions);
                    if (timeInterval == "Week")
                    {
                        WeekStatisticsRatio = PreviousWeekProgress.Sessions;
                    }
                    else
                    {
                        MonthStatisticsRatio = PreviousMonthProgress.Sessions;
                    }
                    break;
                case CasinoStatisticsType.Spins:
                    ChosenStatisticVisual = "Spins";
                    statisticsData.Add(casinoStatistics.Spins);
                    if (timeInterval == "Week")
                    {
                        WeekStatisticsRatio = PreviousWeekProgress.Spins;
                    }
                    else
                    {
                        MonthStatisticsRatio = PreviousMonthProgress.Spins;
                    }
                    break;

            }
        }
        if (timeInterval == "Week")
        {
            CasinoStatisticsLabelsWeek = labels;
            CasinoStatisticsDataWeek = statisticsData;
        }
        else
        {
            CasinoStatisticsLabelsMonth = labels;
            CasinoStatisticsDataMonth = statisticsData;
        }
    }

    /// <summary>
    /// Member order matters: Bet comes first, so it is the default value of the two
    /// chosen-statistic fields.
    /// </summary>
    public enum CasinoStatisticsType
    {
        Bet,
        Netto,
        Players,
        Sessions,
        Spins
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
    }
    protected override async Task OnParametersSetAsync()
    {
        StateHasChanged();
    }
    /// <summary>
    /// Sets every list and ratio object to an empty instance before the first await, so a render
    /// that happens before the data arrives finds no null values.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        this.Js = new JS(this.JsInterop);
        this.ChosenGames = new List<Game>();

        IsLoading10Weeks = true;
        IsLoadingMonths = true;

        CasinoStatisticsDataWeek = new List<decimal>();
        CasinoStatisticsDataMonth = new List<decimal>();
        PreviousWeekProgress = new BendStats_CasinoStatisticsRatio();
        PreviousMonthProgress = new BendStats_CasinoStatisticsRatio();

        // The totals table starts on the range from the first of this month to the end of today.
        DateFrom = GetFirstDayOfMonth(DateTime.Now);
        DateTo = DateTime.Now.GetEndOfDay();
        ChosenStatisticVisual = "Bet";
        InfoBox_CasinoOfTheMonth = new BendStats_CasinoOfTheMonth();
        InfoBox_CasinoBestPerform = new BendStats_CasinoBestPerform();
        InfoBox_CasinoRocket = new BendStats_CasinoGrowth();
        InfoBox_CasinoFlop = new BendStats_CasinoGrowth();

        // Yields so the first render, with loading flags set, can run before the data calls start.
        await Task.Yield();
        await RefreshDataBase().ConfigureAwait(false);

        ModalService.OnClose += ModalService_OnClose;
        // The week summary is fetched and charted before the month summary starts; the two do not
        // overlap.
        await GetCasinoSummaryWeek();
        await GetCasinoSummaryMonth();
        await base.OnInitializedAsync();
        
    }
    /// <summary>
    /// An async void event handler. It only queues a re-render when the modal closes.
    /// </summary>
    private async void ModalService_OnClose() => await RefreshDataBase();

    /// <summary>
    /// Removes the handler added in OnInitializedAsync, so the service stops calling back into a
    /// disposed page.
    /// </summary>
    public void Dispose() => ModalService.OnClose -= ModalService_OnClose;

    protected async override Task OnAfterRenderAsync(bool firstRender)
    {
        // The date-range element exists only after the first render, so the picker is set up once,
        // using the element id, the "selectedInterval" name and DateFrom as the start date.
        if (firstRender)
        {
            this.Js.InitializeDateRange("daterange-btn-casinos", "selectedInterval", DateFrom.ToString("yyyy-MM-dd"));
        }
        await base.OnAfterRenderAsync(firstRender);

    }
    /// <summary>
    /// Order matters: load the summaries, compute PreviousWeekProgress, build labels and data, then
    /// draw the chart.
    /// </summary>
    private async Task GetCasinoSummaryWeek()
    {
        IsLoading10Weeks = true;
        var task1 = API.GetCasinosSummaryWeek();
        await Task.WhenAll(new[] { task1 }).ConfigureAwait(false);
        BendStats_CasinoSummary_Week = await task1;
        // Computed before the chart data, because GetCasinoStatisticsLabelsAndData reads
        // PreviousWeekProgress.
        PreviousWeekProgress = GetPreviousWeekProgressStatistics();
        GetCasinoStatisticsLabelsAndData("Week", chosenStatisticWeek);
        await InitSummaryWeekChart();
        // The awaits above use ConfigureAwait(false) and may resume off the renderer's context, so
        // the re-render is queued through InvokeAsync.
        InvokeAsync(StateHasChanged).SafeFireAndForget();
    }
    /// <summary>
    /// Passes the ten labels and values, the chart element id and the current week's label. It also
    /// passes a projection for the rest of this week based on the current week's value, cut to an
    /// int.
    /// </summary>
    public async Task InitSummaryWeekChart()
    {
        this.Js.InitializeChartBar(
            JsonConvert.SerializeObject(CasinoStatisticsLabelsWeek),
            JsonConvert.SerializeObject(CasinoStatisticsDataWeek),
            "chart-casinos-summary-week",
            FormatDateForDisplay("Week", GetCurrentCalendarValue("Week")),
            GetLastIntervalPrediction(((int)CasinoStatisticsDataWeek.Last()), "Week"));
        IsLoading10Weeks = false;
    }
    private async Task GetCasinoSummaryMonth()
    {
        IsLoadingMonths = true;
        var task1 = API.GetCasinosSummaryMonth();
        await Task.WhenAll(new[] { task1 }).ConfigureAwait(false);
        BendStats_CasinoSummary_Month = await task1;
        // Computed before the chart data, because GetCasinoStatisticsLabelsAndData reads
        // PreviousMonthProgress.
        PreviousMonthProgress = GetPreviousMonthProgressStatistics();
        GetCasinoStatisticsLabelsAndData("Month", chosenStatisticMonth);
        await InitSummaryMonthChart();
        InvokeAsync(StateHasChanged).SafeFireAndForget();
    }
    public async Task InitSummaryMonthChart()
    {
        // Draws the last six months (indexes 18 to 23) against the same months a year earlier
        // (indexes 6 to 11). It passes this year and last year as series labels, a projection for
        // the rest of this month, and the highest value of the current span.
        this.Js.InitializeDoubleChartBar(
            JsonConvert.SerializeObject(CasinoStatisticsLabelsMonth.Skip(18).Take(6)),
            JsonConvert.SerializeObject(CasinoStatisticsDataMonth.Skip(18).Take(6)),
            JsonConvert.SerializeObject(CasinoStatisticsDataMonth.Skip(6).Take(6)),
            "chart-casinos-summary-month",
            FormatDateForDisplay("Month", GetCurrentCalendarValue("Month")),
            DateTime.Now.Year.ToString(),
            (DateTime.Now.Year - 1).ToString(),
            GetLastIntervalPrediction(((int)CasinoStatisticsDataMonth.Last()), "Month"),
            CasinoStatisticsDataMonth.Skip(18).Take(6).Max()
        );
        IsLoadingMonths = false;
    }

    private async Task RefreshDataBase()
    {
        InvokeAsync(StateHasChanged).SafeFireAndForget();
    }

    /// <summary>
    /// Fetches totals for DateFrom to DateTo inside the loader's using block, so the loader is
    /// disposed only after the table data is set and a re-render is queued.
    /// </summary>
    private async Task RefreshDataTable()
    {
        using (var loader = await this.Js.ShowLoader())
        {
            BendStats_CasinoTotal = await API.GetCasinosTotal(DateFrom, DateTo).ConfigureAwait(false);
            InvokeAsync(StateHasChanged).SafeFireAndForget();
        }
    }
    /// <summary>
    /// Rebuilds and redraws the week chart from data already loaded; nothing is fetched from the
    /// API.
    /// </summary>
    private async Task RefreshDataWeek()
    {
        GetCasinoStatisticsLabelsAndData("Week", chosenStatisticWeek);
        this.Js.InitializeChartBar(
            JsonConvert.SerializeObject(CasinoStatisticsLabelsWeek),
            JsonConvert.SerializeObject(CasinoStatisticsDataWeek),
            "chart-casinos-summary-week",
            FormatDateForDisplay("Week", GetCurrentCalendarValue("Week")),
            GetLastIntervalPrediction(((int)CasinoStatisticsDataWeek.Last()), "Week"));
        // Computed after the chart step, which already read the previous value, so a change here
        // shows up only on the next rebuild.
        PreviousWeekProgress = GetPreviousWeekProgressStatistics();
        InvokeAsync(StateHasChanged).SafeFireAndForget();
    }

    /// <summary>
    /// Projects how much more the rest of the period would add at the pace seen so far: remaining
    /// minutes times currentValue divided by elapsed minutes. With 5040 of 10080 week minutes used
    /// and a value of 1000, the result is (10080 - 5040) * 1000 / 5040 = 1000. This is the amount
    /// still to come, not the period total. Any interval other than Week or Month returns 0.
    /// </summary>
    private int GetLastIntervalPrediction(int currentValue, string dateInterval)
    {
        if (dateInterval == "Week")
        {
            TimeSpan used = DateTime.Now - GlobalFunctions.GetStartOfDay(GetFirstDayOfWeek(DateTime.Now));
            int available = 7 * 24 * 60;
            // Math.Min keeps the remaining time from going negative, and Math.Max(…, 1) avoids
            // dividing by zero in the first minute. A negative current value, as Netto can be,
            // gives a negative projection.
            return (int)(((available - Math.Min(used.TotalMinutes, available)) * currentValue) / Math.Max(used.TotalMinutes, 1));
        }
        else if (dateInterval == "Month")
        {
            TimeSpan used = DateTime.Now - GlobalFunctions.GetStartOfDay(GetFirstDayOfMonth(DateTime.Now));
            // The month's length comes from DaysInMonth, so a 30-day month has 43200 available
            // minutes.
            int available = DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month) * 24 * 60;
            return (int)(((available - Math.Min(used.TotalMinutes, available)) * currentValue) / Math.Max(used.TotalMinutes, 1));
        }
        return 0;
    }

    /// <summary>
    /// The monthly counterpart of RefreshDataWeek: it rebuilds from loaded data, redraws, and then
    /// recomputes PreviousMonthProgress.
    /// </summary>
    private async Task RefreshDataMonth()
    {
        GetCasinoStatisticsLabelsAndData("Month", chosenStatisticMonth);
        this.Js.InitializeDoubleChartBar(
            JsonConvert.SerializeObject(CasinoStatisticsLabelsMonth.Skip(18).Take(6)),
            JsonConvert.SerializeObject(CasinoStatisticsDataMonth.Skip(18).Take(6)),
            JsonConvert.SerializeObject(CasinoStatisticsDataMonth.Skip(6).Take(6)),
            "chart-casinos-summary-month",
            FormatDateForDisplay("Month", GetCurrentCalendarValue("Month")),
            DateTime.Now.Year.ToString(),
            (DateTime.Now.Year - 1).ToString(),
            GetLastIntervalPrediction(((int)CasinoStatisticsDataMonth.Last()), "Month"),
            CasinoStatisticsDataMonth.Skip(18).Take(6).Max()
        );
        PreviousMonthProgress = GetPreviousMonthProgressStatistics();
        InvokeAsync(StateHasChanged).SafeFireAndForget();
    }
}
