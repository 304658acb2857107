/*
 * Backs an admin dashboard page that loads casino and game statistics through API. Money values
 * are converted from the server currency into the chosen currency with CurrencyCalculator, and
 * chart labels and values are passed to JS chart calls as JSON strings. OnInitializedAsync sets
 * placeholders, yields once, and then loads in turn the base infobox data, the per-game daily bets
 * and the weekly casino summaries; each loader draws its chart and then asks for a re-render. The
 * weekly progress figures must be computed from the loaded summaries before the chart data is
 * built, because one of their ratios is copied into WeekStatisticsRatio. Closing a modal reloads
 * the base data until Dispose unsubscribes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.WebUtilities;
using Newtonsoft.Json;
using BRIVATIA.Bend.Database.Model;
using BRIVATIA.Bend.GameServer.Plugin.RoyalJackpot.Model;
using BRIVATIA.Bend.Shared;
using BRIVATIA.Bend.Shared.Models;
using Belvarel.Blazor.Components;

#pragma warning disable 4014

namespace BRIVATIA.Bend.Admin.Pages
{
    public class DashboardPage : ComponentBase, IDisposable
    {
        #region Properties

        [Inject]
        protected NavigationManager NavigationManager { get; set; }

        [Inject]
        protected API API { get; set; }

        [Inject]
        protected Microsoft.JSInterop.IJSRuntime JsInterop { get; set; }
        [Inject]
        protected ModalService ModalService { get; set; }

        [Inject]
        protected CurrencyCalculator CurrencyCalculator { get; set; }

        public ILocalStorageService LocalStorage { get; }

        #endregion

        #region Public Members
        public decimal PaidJackpot { get; set; }
        public IEnumerable<int> Employees { get; set; }
        public RoyalJackpotCycle RoyalJackpot { get; set; }
        public List<BendStats_GameSummaryNetto> BendStats_GamesNetto_Week { get; private set; }
        public List<BendStats_GameSummaryNetto> BendStats_GamesNetto_Month { get; private set; }

        public List<BendStats_GameSummaryBet> BendStats_GamesBet_Week { get; private set; }
        public List<BendStats_GameSummaryBet> BendStats_GamesBet_Month { get; private set; }

        public List<BendStats_Casinos_Summary> BendStats_CasinoSummary_Week { get; private set; }
        public List<BendStats_Casinos_Summary> BendStats_CasinoSummary_Month { get; private set; }

        public List<BendStats_GameDailyBet> GameDailyBet { get; private set; }

        #endregion

        #region Private Members

        /// <summary>
        /// Wraps JsInterop and is created in OnInitializedAsync. Every chart call goes through it,
        /// so no chart can be drawn before initialization has run.
        /// </summary>
        private JS Js { get; set; }

        /// <summary>
        /// Both flags are set to true while data loads. InitSummaryWeekChart and InitDailyBetChart
        /// clear them once their chart has been handed to JS.
        /// </summary>
        public bool IsLoading10Weeks { get; set; }
        public bool IsLoadingDailyBet { get; set; }

        /// <summary>
        /// Holds changes between two consecutive weekly summaries from
        /// GetPreviousWeekProgressStatistics: Netto as an amount, the rest as fractions.
        /// </summary>
        public BendStats_CasinoStatisticsRatio PreviousWeekProgress { get; set; }
        public BendStats_CasinoStatisticsRatio PreviousMonthProgress { get; set; }

        /// <summary>
        /// Both start as Bet, the enum's zero value, which matches the "Bet" placed in
        /// ChosenStatisticVisual at initialization.
        /// </summary>
        public CasinoStatisticsType chosenStatisticWeek { get; set; }
        public CasinoStatisticsType chosenStatisticMonth { get; set; }
        public string ChosenStatisticVisual { get; set; }

        /// <summary>
        /// Each label list and its data list run in parallel, so the value at index i belongs to
        /// the label at index i.
        /// </summary>
        public List<string> CasinoStatisticsLabelsWeek { get; set; }
        public List<decimal> CasinoStatisticsDataWeek { get; set; }
        public List<string> CasinoStatisticsLabelsMonth { get; set; }
        public List<decimal> CasinoStatisticsDataMonth { get; set; }

        /// <summary>
        /// Week numbers are counted with the en-US calendar, the FirstFourDayWeek rule and the
        /// en-US first day of the week.
        /// </summary>
        static readonly CultureInfo myCI = new CultureInfo("en-US");
        static readonly Calendar myCal = myCI.Calendar;

        static readonly CalendarWeekRule myCWR = CalendarWeekRule.FirstFourDayWeek;
        static readonly DayOfWeek myFirstDOW = myCI.DateTimeFormat.FirstDayOfWeek;

        public List<Game> GamesList { get; set; }

        /// <summary>
        /// Despite its name, this holds the sum of every game's BetThisMonth after currency
        /// conversion; it is not divided by the number of games. LastMonthAverage holds the same
        /// kind of sum for BetLastMonth.
        /// </summary>
        public decimal ThisMonthAverage { get; set; }

        public decimal LastMonthAverage { get; set; }

        /// <summary>
        /// Starts at zero and is replaced by the server's count of current sessions in
        /// RefreshDataBase.
        /// </summary>
        public int ActiveSessions { get; set; }

        public BendStats_TodayStats Infobox_TodayStats { get; set; }

        /// <summary>
        /// Receives the progress ratio for the chosen statistic. For Netto it is a converted money
        /// amount; for the others it is a fraction, where 0.25 means a rise of 25 percent.
        /// </summary>
        public decimal WeekStatisticsRatio = 0.0m;
        public decimal MonthStatisticsRatio = 0.0m;

        #endregion


        #region Component life cycle methods

        #region Clock
        /// <summary>
        /// These are worked out from the clock on each read, so in a long-running app session they
        /// move forward with the date. Weeks start on Sunday, as GetFirstDayOfWeek works it out.
        /// </summary>
        public static DateTime ThisWeek => GetFirstDayOfWeek(DateTime.Now.Date);
        public static DateTime ThisMonth => GetFirstDayOfMonth(DateTime.Now.Date);
        public static DateTime LastMonth => GetFirstDayOfMonth(DateTime.Now.Date).AddMonths(-1);
        /// <summary>
        /// These are the week-of-year numbers for the weeks that begin 14 and 7 days before this
        /// week's Sunday.
        /// </summary>
        public static int PreviousWeek => myCal.GetWeekOfYear(ThisWeek.AddDays(-14), myCWR, myFirstDOW);
        public static int LastWeek => myCal.GetWeekOfYear(ThisWeek.AddDays(-7), myCWR, myFirstDOW);
        #endregion
        public CasinoStatisticsType CasinoStatisticSelectWeek
        {
            get { return chosenStatisticWeek; } 
            set {
                chosenStatisticWeek = value;
                UpdateChangeCasinoStatisticsWeek();
            }
        }

        protected void NavigateToGame(string gameName)
        {
            NavigationManager.NavigateTo("/gameDetail/" + gameName);
        }

        public async Task UpdateChangeCasinoStatisticsWeek()
        {
            await RefreshDataWeek().ConfigureAwait(false);
        }

        protected void NavigateToDetail(string selectedCasino)
        {
            NavigationManager.NavigateTo("/bookkeeping/summary/" + selectedCasino);
        }
        protected override void OnParametersSet()
        {
            base.OnParametersSet();
        }

        protected override async Task OnParametersSetAsync()
        {
            // A re-render is requested on every parameter set.
            StateHasChanged();
        }
        /// <summary>
        /// Returns one start date per interval from dateFrom through dateTo. For weeks, the count
        /// is 1 + days/7 using integer division: a 63-day span gives 10 Sundays. For months, it is
        /// 1 + the month difference: a 23-month span gives 24 first-of-month dates. Any other
        /// interval gives an empty list.
        /// </summary>
        IEnumerable<DateTime> GetCalendarList(DateTime dateFrom, DateTime dateTo, string timeInterval)
        {
            if (timeInterval == "Week")
            {
                return Enumerable
                .Range(0, 1 + dateTo.Subtract(dateFrom).Days / 7)
                .Select(offset => GetFirstDayOfWeek(dateFrom.AddDays(7 * offset)))
                .ToArray();
            } 
            else if(timeInterval == "Month")
            {
                return Enumerable
                .Range(0, 1 + (dateTo.Year - dateFrom.Year) * 12 + dateTo.Month - dateFrom.Month)
                .Select(offset => GetFirstDayOfMonth(dateFrom.AddMonths(offset)))
                .ToArray();
            }
            return new List<DateTime>();
            
        }
        /// <summary>
        /// The time of day is dropped.
        /// </summary>
        static DateTime GetFirstDayOfMonth(DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }
        /// <summary>
        /// DayOfWeek counts from Sunday as 0, so a Wednesday (3) goes back three days. The time of
        /// day is kept.
        /// </summary>
        static DateTime GetFirstDayOfWeek(DateTime date)
        {
            return date.AddDays(-(int)date.DayOfWeek);
        }
        /// <summary>
        /// Takes the first summary whose start date falls in the week or month beginning at date.
        /// When there is none, or the interval text is not recognized, it returns a
        /// default-constructed summary, so every calendar slot still yields a value.
        /// </summary>
        private BendStats_Casinos_Summary GetCasinoDetailOfDate(DateTime date, IEnumerable<BendStats_Casinos_Summary> casinoStats, string timeString)
        {
            var dates = new List<BendStats_Casinos_Summary>();
            switch (timeString)
            {
                case "Week":
                    dates = casinoStats.Where(x => GetFirstDayOfWeek(x.IntervalStartDate) == date).ToList();
                    break;
                case "Month":
                    dates = casinoStats.Where(x => GetFirstDayOfMonth(x.IntervalStartDate) == date).ToList();
                    break;
            }
            if (!dates.Any())
            {
                return new BendStats_Casinos_Summary();
            }
            return dates.First();
        }
        /// <summary>
        /// Week labels read "weekNumber/year", with the year taken from the week's Sunday. Month
        /// labels are the full English month name with no year, so across 24 months each name
        /// appears twice.
        /// </summary>
        private List<string> GetLabelsList(string timeInterval, IEnumerable<DateTime> labelsCalendar)
        {
            var labelsList = new List<string>();

            switch (timeInterval)
            {
                case "Week":
                    labelsList = labelsCalendar.Select(p => myCal.GetWeekOfYear(p, myCWR, myFirstDOW) + "/" + p.ToString("yyyy", new CultureInfo("en-US"))).ToList();
                    break;
                case "Month":
                    labelsList = labelsCalendar.Select(p => p.ToString("MMMM", new CultureInfo("en-US"))).ToList();
                    break;
            }
            return labelsList;
        }
        /// <summary>
        /// The week branch keeps the current time of day, while the month branch does not. Only the
        /// week number or month name is used afterwards, so this difference does not change the
        /// result.
        /// </summary>
        private DateTime GetCurrentCalendarValue(string timeInterval)
        {
            var selectedDate = System.DateTime.Now;
            switch (timeInterval)
            {
                case "Week":
                    return GetFirstDayOfWeek(selectedDate);
                case "Month":
                    return GetFirstDayOfMonth(selectedDate);
                default:
                    return selectedDate;
            }
        }
        /// <summary>
        /// Produces the same text as GetLabelsList for the same date, so the current interval's
        /// text equals the last chart label. An unrecognized interval gives an empty string.
        /// </summary>
        private string FormatDateForDisplay(string timeInterval, DateTime chosenDate)
        {
            switch (timeInterval)
            {
                case "Week":
                   return myCal.GetWeekOfYear(chosenDate, myCWR, myFirstDOW) + "/" + chosenDate.ToString("yyyy", new CultureInfo("en-US"));
                case "Month":
                    return chosenDate.ToString("MMMM", new CultureInfo("en-US"));
            }
            return "";
        }

        /// <summary>
        /// Requires BendStats_CasinoSummary_Week to be loaded. The summaries are sorted by start
        /// date, and the row whose week began 14 days before this Sunday is compared with the row
        /// right after it in that order. If no row matches, every value stays at its default. If
        /// several rows match, the last one wins.
        /// </summary>
        private BendStats_CasinoStatisticsRatio GetPreviousWeekProgressStatistics()
        {
            var previousWeekProgress = new BendStats_CasinoStatisticsRatio();
            
            var weekStats = BendStats_CasinoSummary_Week.OrderBy(x => x.IntervalStartDate).ToList();
            // The loop stops one short of the end so that i + 1 always exists.
            for (int i = 0; i < weekStats.Count - 1; i++)
            {
                if (GetFirstDayOfWeek(weekStats[i].IntervalStartDate) == ThisWeek.AddDays(-14))
                {
                    // Netto is a difference rounded to two decimals, not a ratio. The guard checks
                    // the earlier week's Sessions, not its Netto; when there were no sessions, the
                    // later Netto is used as it is.
                    if(weekStats[i].Sessions > 0)
                    {
                        previousWeekProgress.Netto = Math.Round(weekStats[i + 1].Netto - weekStats[i].Netto, 2);
                    }
                    else
                    {
                        previousWeekProgress.Netto = weekStats[i + 1].Netto;
                    }

                    // Each count is a relative change rounded to two places: 200 sessions followed
                    // by 250 gives (250 - 200) / 200 = 0.25. A zero base with a positive later
                    // value gives 1, and zero in both leaves the default.
                    if (weekStats[i].Sessions > 0)
                    {
                        previousWeekProgress.Sessions = Math.Round(((decimal)weekStats[i + 1].Sessions - weekStats[i].Sessions) / weekStats[i].Sessions, 2);
                    }
                    else if (weekStats[i + 1].Sessions > 0)
                    {
                        previousWeekProgress.Sessions = 1;
                    }

                    if (weekStats[i].Players > 0)
                    {
                        previousWeekProgress.Players = Math.Round(((decimal)weekStats[i + 1].Players - weekStats[i].Players) / weekStats[i].Players, 2);
                    }
                    else if (weekStats[i + 1].Players > 0)
                    {
                        previousWeekProgress.Players = 1;
                    }

                    if(weekStats[i].Bet > 0)
                    {
                        previousWeekProgress.Bet = Math.Round((weekStats[i + 1].Bet - weekStats[i].Bet) / weekStats[i].Bet, 2);
                    } 
                    else if(weekStats[i + 1].Bet > 0)
                    {
                        previousWeekProgress.Bet = 1;
                    }

                    if (weekStats[i].Spins > 0)
                    {
                        previousWeekProgress.Spins = Math.Round(((decimal)weekStats[i + 1].Spins - weekStats[i].Spins) / weekStats[i].Spins, 2);
                    }
                    else if (weekStats[i + 1].Spins > 0)
                    {
                        previousWeekProgress.Spins = 1;
                    }
                }
            }
            return previousWeekProgress;
        }

        /// <summary>
        /// Builds the chart series for one statistic. It fills a calendar of ten weeks or 24
        /// months, takes the matching summary for each slot, and records the value. Bet and Netto
        /// are converted to the chosen currency; Players, Sessions and Spins are added unchanged.
        /// Any interval other than "Week" takes the month path, which reads the month summaries and
        /// PreviousMonthProgress.
        /// </summary>
        private void GetCasinoStatisticsLabelsAndData(string timeInterval, CasinoStatisticsType chosenStatistic)
        {
            var labelsCalendar = new List<DateTime>();
            if (timeInterval == "Week")
            {
                // Counting back 63 days gives 10 weekly slots, ending with the current week.
                labelsCalendar = GetCalendarList(DateTime.Now.AddDays(-63).Date, DateTime.Now.Date, "Week").ToList();
            }
            else
            {
                labelsCalendar = GetCalendarList(DateTime.Now.AddMonths(-23).Date, DateTime.Now.Date, "Month").ToList();
            }
            var labelsResult = GetLabelsList(timeInterval, labelsCalendar);
            var dataList = new List<decimal>();
            foreach (var date in labelsCalendar)
            {
                var casinoDetail = new BendStats_Casinos_Summary();
                if (timeInterval == "Week")
                {
                    casinoDetail = GetCasinoDetailOfDate(date, BendStats_CasinoSummary_Week, timeInterval);
                }
                else
                {
                    casinoDetail = GetCasinoDetailOfDate(date, BendStats_CasinoSummary_Month, timeInterval);
                }
                // The ratio is assigned once per calendar slot, always with the same value. An
                // undefined enum value adds no data, which leaves the list empty.
                switch (chosenStatistic)
                {
                    case CasinoStatisticsType.Netto:
                        ChosenStatisticVisual = "Netto";
                        dataList.Add(CurrencyCalculator.RecalculateCurrencyCZK(casinoDetail.Netto, API.ServerCurrency, API.ChosenCurrency));
                        if (timeInterval == "Week") 
                        { 
                            // Only the Netto ratio is converted, because it is an amount; the
                            // other ratios are unitless fractions.
                            WeekStatisticsRatio = CurrencyCalculator.RecalculateCurrencyCZK(PreviousWeekProgress.Netto, API.ServerCurrency, API.ChosenCurrency); 
                        }
                        else
                        {
                            MonthStatisticsRatio = CurrencyCalculator.RecalculateCurrencyCZK(PreviousMonthProgress.Netto, API.ServerCurrency, API.ChosenCurrency);
                        }
                        break;

                    case CasinoStatisticsType.Bet:
                        ChosenStatisticVisual = "Bet";
                        dataList.Add(CurrencyCalculator.RecalculateCurrencyCZK(casinoDetail.Bet, API.ServerCurrency, API.ChosenCurrency));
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
                        dataList.Add(casinoDetail.Players);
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
                        dataList.Add(casinoDetail.Sessions);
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
                        dataList.Add(casinoDetail.Spins);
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
                CasinoStatisticsLabelsWeek = labelsResult;
                CasinoStatisticsDataWeek = dataList;
            }
            else
            {
                CasinoStatisticsLabelsMonth = labelsResult;
                CasinoStatisticsDataMonth = dataList;
            }
        }

        /// <summary>
        /// Labels each game in GameDailyBet's own order with its 1-based rank by BetLastMonth. A
        /// game at position 0 that ranked fourth last month gets "▲ (#4)"; one that sits lower than
        /// its old rank gets "▼"; an unchanged position gets "■". OrderByDescending keeps ties in
        /// their original order, and duplicate names resolve to the first match.
        /// </summary>
        protected List<string> GetGamesLabelsWithRankings()
        {
            var dailyBetsWithSorting = GameDailyBet.OrderByDescending(x => x.BetLastMonth).ToList();
            List<string> gameResultList = new List<string>();
            for (int i = 0; i < GameDailyBet.Count(); i++)
            {
                var currentIndex = dailyBetsWithSorting.FindIndex(x => x.GameName == GameDailyBet.ElementAt(i).GameName);
                if (currentIndex > i)
                {
                    gameResultList.Add(GameDailyBet.ElementAt(i).GameName + "▲ (#" + (currentIndex + 1) + ")");
                }
                else if (currentIndex < i)
                {
                    gameResultList.Add(GameDailyBet.ElementAt(i).GameName + "▼ (#" + (currentIndex + 1) + ")");
                }
                else
                {
                    gameResultList.Add(GameDailyBet.ElementAt(i).GameName + "■ (#" + (currentIndex + 1) + ")");
                }
            }
            return gameResultList;
        }

        /// <summary>
        /// This builds the same ranking labels as GetGamesLabelsWithRankings. All three lists are
        /// cut to the first 20 games of GameDailyBet, so the labels and the two bet series stay
        /// lined up by index.
        /// </summary>
        protected (List<string>, List<decimal>, List<decimal>) GetGamesLabelsAndBets()
        {
            var dailyBetsWithSorting = GameDailyBet.OrderByDescending(x => x.BetLastMonth).ToList();
            List<string> gameResultList = new List<string>();
            for (int i = 0; i < GameDailyBet.Count(); i++)
            {
                var currentIndex = dailyBetsWithSorting.FindIndex(x => x.GameName == GameDailyBet.ElementAt(i).GameName);
                if (currentIndex > i)
                {
                    gameResultList.Add(GameDailyBet.ElementAt(i).GameName + "▲ (#" + (currentIndex + 1) + ")");
                }
                else if (currentIndex < i)
                {
                    gameResultList.Add(GameDailyBet.ElementAt(i).GameName + "▼ (#" + (currentIndex + 1) + ")");
                }
                else
                {
                    gameResultList.Add(GameDailyBet.ElementAt(i).GameName + "■ (#" + (currentIndex + 1) + ")");
                }
            }
            // Any list shorter than 20 is returned whole.
            return (gameResultList.Take(20).ToList(), GameDailyBet.Select(x => x.BetThisMonth).Take(20).ToList(), GameDailyBet.Select(x => x.BetLastMonth).Take(20).ToList());
        }
        /// <summary>
        /// Placeholders are set first so that the first render has non-null objects to bind to.
        /// Task.Yield lets that render happen before the network calls start.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {

            Js = new JS(JsInterop);

            IsLoading10Weeks = true;
            IsLoadingDailyBet = true;

            GamesList = new List<Game>();

            ChosenStatisticVisual = "Bet";

            Infobox_TodayStats = new BendStats_TodayStats();
            ActiveSessions = 0;

            CasinoStatisticsDataWeek = new List<decimal>();
            CasinoStatisticsDataMonth = new List<decimal>();
            PreviousWeekProgress = new BendStats_CasinoStatisticsRatio();
            PreviousMonthProgress = new BendStats_CasinoStatisticsRatio();

            PaidJackpot = 0;
            RoyalJackpot = new RoyalJackpotCycle();


            await Task.Yield();

            Js = new JS(JsInterop);
            await RefreshDataBase().ConfigureAwait(false);
            // The subscription is made after the first base load, so later modal closes reload the
            // data again.
            ModalService.OnClose += ModalService_OnClose;
            // These loaders run one after another, and each one draws its own chart when it
            // finishes.
            await GetDailyBet();
            await GetCasinoSummaryWeek();
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// This is async void because it is an event handler, so exceptions from the reload are not
        /// returned to ModalService.
        /// </summary>
        private async void ModalService_OnClose() => await RefreshDataBase();

        /// <summary>
        /// Unsubscribing stops a closed modal from refreshing a page that has already been
        /// disposed.
        /// </summary>
        public void Dispose() => ModalService.OnClose -= ModalService_OnClose;

        #endregion

        #region Private methods
        /// <summary>
        /// The series is rebuilt for chosenStatisticWeek and drawn into the same chart element. The
        /// ratio copied during the rebuild comes from PreviousWeekProgress as it stood before the
        /// recomputation that follows. Last() truncates the latest value to an int for the
        /// prediction.
        /// </summary>
        private async Task RefreshDataWeek()
        {
            GetCasinoStatisticsLabelsAndData("Week", chosenStatisticWeek);
            Js.InitializeChartBar(JsonConvert.SerializeObject(CasinoStatisticsLabelsWeek), JsonConvert.SerializeObject(CasinoStatisticsDataWeek), "chart-casinos-summary-week", FormatDateForDisplay("Week", GetCurrentCalendarValue("Week")), GetLastIntervalPrediction((int)CasinoStatisticsDataWeek.Last(), "Week"));
            PreviousWeekProgress = GetPreviousWeekProgressStatistics();
            // Re-rendering is sent through InvokeAsync because ConfigureAwait(false) may have left
            // the renderer's context. The result is not awaited.
            InvokeAsync(StateHasChanged).SafeFireAndForget();
        }

        /// <summary>
        /// Reloads the daily bets, rebuilds the weekly progress and week series, updates both bet
        /// sums, and redraws the horizontal chart with this month's and last month's names as
        /// series titles.
        /// </summary>
        private async Task RefreshDailyBetGraph()
        {
            var dailyBet = API.GetDailyBet();
            await Task.WhenAll(dailyBet).ConfigureAwait(false);
            GameDailyBet = await dailyBet;
            // The labels and both bet lists are cut to the same 20 games, so they stay aligned.
            var (sortedLabelList, betThisMonth, betLastMonth) = GetGamesLabelsAndBets();
            PreviousWeekProgress = GetPreviousWeekProgressStatistics();
            GetCasinoStatisticsLabelsAndData("Week", chosenStatisticWeek);
            ThisMonthAverage = GameDailyBet.Sum(x => CurrencyCalculator.RecalculateCurrencyCZK(x.BetThisMonth, API.ServerCurrency, API.ChosenCurrency));
            LastMonthAverage = GameDailyBet.Sum(x => CurrencyCalculator.RecalculateCurrencyCZK(x.BetLastMonth, API.ServerCurrency, API.ChosenCurrency));
            // Bets are converted and then rounded to whole units before serialization.
            Js.InitializeHorizontalChartBar(JsonConvert.SerializeObject(sortedLabelList), JsonConvert.SerializeObject(betThisMonth.Select(x => Math.Round(CurrencyCalculator.RecalculateCurrencyCZK(x, API.ServerCurrency, API.ChosenCurrency)))), JsonConvert.SerializeObject(betLastMonth.Select(x => Math.Round(CurrencyCalculator.RecalculateCurrencyCZK(x, API.ServerCurrency, API.ChosenCurrency)))), "chart-daily-bet", DateTime.Now.ToString("MMMM", new CultureInfo("en-US")), DateTime.Now.AddMonths(-1).ToString("MMMM", new CultureInfo("en-US")));
            InvokeAsync(StateHasChanged).SafeFireAndForget();
        }

        /// <summary>
        /// The progress figures are computed before the labels and data, because
        /// GetCasinoStatisticsLabelsAndData copies a ratio out of PreviousWeekProgress.
        /// </summary>
        private async Task GetCasinoSummaryWeek()
        {
            IsLoading10Weeks = true;
            var summaryWeek = API.GetCasinoSummaryWeek();
            await Task.WhenAll(summaryWeek).ConfigureAwait(false);
            BendStats_CasinoSummary_Week = await summaryWeek;
            PreviousWeekProgress = GetPreviousWeekProgressStatistics();
            GetCasinoStatisticsLabelsAndData("Week", chosenStatisticWeek);
            // The weekly chart is drawn only after the series has been rebuilt.
            await InitSummaryWeekChart();
            InvokeAsync(StateHasChanged).SafeFireAndForget();
        }
        public async Task InitSummaryWeekChart()
        {
            // Passes the element id, the current week's label and the predicted value for the rest
            // of the week. The loading flag is cleared only after this hand-off.
            Js.InitializeChartBar(JsonConvert.SerializeObject(CasinoStatisticsLabelsWeek), JsonConvert.SerializeObject(CasinoStatisticsDataWeek), "chart-casinos-summary-week", FormatDateForDisplay("Week", GetCurrentCalendarValue("Week")), GetLastIntervalPrediction((int)CasinoStatisticsDataWeek.Last(), "Week"));
            IsLoading10Weeks = false;
        }


        /// <summary>
        /// Awaiting a single task through Task.WhenAll has the same effect as awaiting it directly.
        /// Both bet sums are computed before the chart is drawn.
        /// </summary>
        private async Task GetDailyBet()
        {
            IsLoadingDailyBet = true;
            var dailyBet = API.GetDailyBet();
            await Task.WhenAll(dailyBet).ConfigureAwait(false);
            GameDailyBet = await dailyBet;
            ThisMonthAverage = GameDailyBet.Sum(x => CurrencyCalculator.RecalculateCurrencyCZK(x.BetThisMonth, API.ServerCurrency, API.ChosenCurrency));
            LastMonthAverage = GameDailyBet.Sum(x => CurrencyCalculator.RecalculateCurrencyCZK(x.BetLastMonth, API.ServerCurrency, API.ChosenCurrency));
            await InitDailyBetChart();
            InvokeAsync(StateHasChanged).SafeFireAndForget();
        }

        public async Task InitDailyBetChart()
        {
            var (sortedLabelList, betThisMonth, betLastMonth) = GetGamesLabelsAndBets();
            Js.InitializeHorizontalChartBar(JsonConvert.SerializeObject(sortedLabelList), JsonConvert.SerializeObject(betThisMonth.Select(x => Math.Round(CurrencyCalculator.RecalculateCurrencyCZK(x, API.ServerCurrency, API.ChosenCurrency)))), JsonConvert.SerializeObject(betLastMonth.Select(x => Math.Round(CurrencyCalculator.RecalculateCurrencyCZK(x, API.ServerCurrency, API.ChosenCurrency)))), "chart-daily-bet", DateTime.Now.ToString("MMMM", new CultureInfo("en-US")), DateTime.Now.AddMonths(-1).ToString("MMMM", new CultureInfo("en-US")));
            IsLoadingDailyBet = false;
        }
        /// <summary>
        /// The requests for games, today's totals and active sessions are all started before any of
        /// them is awaited, so they run at the same time.
        /// </summary>
        private async Task RefreshDataBase()
        {
            var games =  API.GetGames();
            var infobox =  API.GetTodayTotal();
            var sessions =  API.GetCurrentActiveSessions(); 
            await Task.WhenAll(games, infobox, sessions).ConfigureAwait(false);
            GamesList = await games;
            Infobox_TodayStats = await infobox;
            ActiveSessions = await sessions;

            // The Support role skips the jackpot request entirely, which leaves RoyalJackpot and
            // PaidJackpot at their current values.
            if (!new List<AccessRole> { AccessRole.Support }.Contains(API.Role))
            {
                var jackpotResult = await API.GetJackpotCycles().ConfigureAwait(false);
                // The running cycle is the first one without a win time; if there is none, an
                // empty cycle is used.
                RoyalJackpot = jackpotResult.Where(x => !x.WinTime.HasValue).FirstOrDefault() ?? new RoyalJackpotCycle();
                // A cycle with no WinTime defaults to DateTime.MinValue, so it never counts as won
                // today. PaidJackpot sums CurrentValue over the cycles won today.
                PaidJackpot = jackpotResult.Where(x => x.WinTime.GetValueOrDefault().Date == DateTime.Today).Sum(x => x.CurrentValue);
            }

            InvokeAsync(StateHasChanged).SafeFireAndForget();
        }

        /// <summary>
        /// Projects the rest of the current interval linearly: remaining minutes × currentValue /
        /// elapsed minutes. After 2 days of a week, 2880 minutes have passed, leaving 7200 of
        /// 10080; with a value of 1000 this gives 7200 × 1000 / 2880 = 2500. The result is the
        /// expected addition, not the total.
        /// </summary>
        private int GetLastIntervalPrediction(int currentValue, string dateInterval)
        {
            if (dateInterval == "Week")
            {

                var minutes = (DateTime.Now - GetFirstDayOfWeek(DateTime.Now).GetStartOfDay()).TotalMinutes;
                var oneWeek = 7 * 24 * 60;
                // Math.Min keeps the remaining time at zero or above, and Math.Max stops a
                // division by zero in the first minute.
                return (int)(
                      (oneWeek - Math.Min(minutes, oneWeek))
                       * currentValue / Math.Max(minutes, 1));
            }
            else
            if (dateInterval == "Month")
            {
                var minutes = (DateTime.Now - GetFirstDayOfMonth(DateTime.Now).GetStartOfDay()).TotalMinutes;
                // The month length is the current month's day count × 1440, so a 30-day month has
                // 43200 minutes.
                var oneMonth = (DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month) * 24) * 60;
                return (int)(
                      (oneMonth - Math.Min(minutes, oneMonth))
                       * currentValue / Math.Max(minutes, 1));
            }

            // Any interval text that is not recognized predicts 0.
            return 0;
        }
        #endregion

        /// <summary>
        /// Bet comes first and is therefore the default value of chosenStatisticWeek and
        /// chosenStatisticMonth. Reordering the members would change that default.
        /// </summary>
        public enum CasinoStatisticsType
        {
            Bet,
            Netto,
            Players,
            Sessions,
            Spins
        }
    }
}
