/*
 * Blazor admin page that shows statistics for one game over a chosen date range: a summary,
 * cluster data and a bar chart. Initialization sets defaults (start of last month to the end of
 * today, weekly buckets) and loads the list of played games. Each parameter set then runs
 * RefreshData, which fetches clusters, graph statistics and the summary in that order. Chart data
 * is built by listing the bucket start dates, matching each one to a statistics row, trimming
 * leading zeros and passing JSON to a JS chart with a projection for the current bucket. Changing
 * the date range reloads everything, changing the statistic or interval reloads only the chart,
 * and selecting a game navigates to its route.
 */
using AsyncAwaitBestPractices;

using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

using Newtonsoft.Json;

using System.Globalization;

using BRIVATIA.Bend.Database.Model;
using BRIVATIA.Bend.Shared.Models;

using Belvarel.Blazor.Components;

namespace BRIVATIA.Bend.Admin.Pages
{
    /// <summary>
    /// Implements IDisposable only to unsubscribe from ModalService.OnClose.
    /// </summary>
    public class GameDetailPage : ComponentBase, IDisposable
    {
        [Inject]
        protected NavigationManager NavigationManager { get; set; }
        [Inject]
        protected API API { get; set; }
        [Inject]
        protected IJSRuntime JsInterop { get; set; }
        [Inject]
        protected ModalService ModalService { get; set; }
        [Inject]
        protected CurrencyCalculator CurrencyCalculator { get; set; }

        /// <summary>
        /// Rows fetched for the chart, matched to buckets by IntervalStartDate; replaced on every
        /// graph refresh.
        /// </summary>
        public List<BendStats_GameDetail_Statistics> BendStats_GameDetailStatistics { get; private set; }
        public List<BendStats_GameDetail_Cluster> BendStats_GameDetailClusters { get; private set; }

        private JS Js { get; set; }

        public List<Game> GamesList { get; set; }

        /// <summary>
        /// Route value sent with every API call; null or empty becomes "ChooseGame" during
        /// initialization.
        /// </summary>
        [Parameter]
        public string SelectedGame { get; set; }

        public bool IsLoadingGraph { get; set; }
        public bool IsLoadingTotal { get; set; }
        public bool IsLoadingClusters { get; set; }
        /// <summary>
        /// Never set in initialization, so it starts as Bet, the first enum member, which matches
        /// the initial ChosenStatisticVisual.
        /// </summary>
        public GameStatisticsType chosenStatistic { get; set; }
        public string ChosenStatisticVisual { get; set; }
        public GameTimeInterval chosenTimeIntervalStatistics { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }

        public List<string> GameStatisticsLabels { get; set; }
        public List<decimal> GameStatisticsData { get; set; }

        public List<BendStats_GameDetail_Statistics> BendStats_Game_Statistics_Week { get; private set; }

        public BendStats_GameDetail_Summary ChosenGameSummary { get; set; }
        public string ChosenGame { get; set; }
        /// <summary>
        /// These static fields are evaluated once, in declaration order, when the type is first
        /// used, not per page instance; ThisWeek must precede PreviousWeek and LastWeek, which read
        /// it.
        /// </summary>
        private static CultureInfo myCI = new CultureInfo("en-US");
        private static Calendar myCal = myCI.Calendar;
        private static CalendarWeekRule myCWR = CalendarWeekRule.FirstFourDayWeek;
        private static DayOfWeek myFirstDOW = myCI.DateTimeFormat.FirstDayOfWeek;
        /// <summary>
        /// Sunday of the current week at midnight, as produced by GetFirstDayOfWeek.
        /// </summary>
        public static DateTime ThisWeek = GetFirstDayOfWeek(DateTime.Now.Date);
        public static int PreviousWeek = myCal.GetWeekOfYear(ThisWeek.AddDays(-14), myCWR, myFirstDOW);
        public static int LastWeek = myCal.GetWeekOfYear(ThisWeek.AddDays(-7), myCWR, myFirstDOW);
        public enum GameStatisticsType
        {
            Bet,
            Netto,
            Players,
            Sessions,
            Spins
        }

        public enum GameTimeInterval
        {
            Date,
            Week,
            Month
        }
        private string _selectedInterval;

        /// <summary>
        /// The setter fires IntervalChanged without awaiting it, so it returns while the reload is
        /// still running.
        /// </summary>
        public string SelectedInterval
        {
            get { return _selectedInterval; }
            set
            {
                _selectedInterval = value;
                IntervalChanged(_selectedInterval);
            }
        }

        /// <summary>
        /// Expects "d.M.yyyy - d.M.yyyy"; the text is split on '-', so neither date may contain
        /// one, and ParseExact throws if either part does not match. DateTo is moved to the end of
        /// its day so the last day is included.
        /// </summary>
        public async Task IntervalChanged(string interval)
        {
            DateFrom = DateTime.ParseExact(interval.Split(new[] { '-' })[0].Trim(), "d.M.yyyy", CultureInfo.CreateSpecificCulture("cs-CZ"));
            DateTo = GlobalFunctions.GetEndOfDay(DateTime.ParseExact(interval.Split(new[] { '-' })[1].Trim(), "d.M.yyyy", CultureInfo.CreateSpecificCulture("cs-CZ")));

            await RefreshData().ConfigureAwait(false);
        }
        /// <summary>
        /// The getter reads ChosenGame while the setter writes SelectedGame; navigating changes the
        /// route parameter, which runs OnParametersSetAsync again.
        /// </summary>
        public string GameNameSelect
        {
            get
            {
                return ChosenGame;
            }
            set
            {
                SelectedGame = value;
                NavigateToDetail(value);
            }
        }
        /// <summary>
        /// Changing the statistic reloads only the chart; summary and clusters keep their current
        /// range data.
        /// </summary>
        public GameStatisticsType GameStatisticsSelect
        {
            get
            {
                return chosenStatistic;
            }
            set
            {
                chosenStatistic = value;
                UpdateChangeGameStatistics();
            }
        }
        public GameTimeInterval GameStatisticsTimeIntervalSelect
        {
            get
            {
                return chosenTimeIntervalStatistics;
            }
            set
            {
                chosenTimeIntervalStatistics = value;
                UpdateChangeGameStatistics();
            }
        }

        public async Task UpdateChangeGameStatistics()
        {
            // The loader is disposed when the method ends, so it stays shown until the refresh
            // completes.
            using var loader = await Js.ShowLoader();
            await RefreshDataStatistics().ConfigureAwait(false);
        }

        protected void NavigateToDetail(string selectedGame)
        {
            // No forced load and no history replacement: the same component instance receives the
            // new parameter.
            NavigationManager.NavigateTo($"/gameDetail/{selectedGame}", false, false);
        }


        /// <summary>
        /// Finds the week row that starts two weeks before ThisWeek and compares it with the
        /// following row in the list. Netto is an absolute difference; the others are percentage
        /// changes, e.g. sessions 200 then 250 give 100*50/200 = 25.00. A zero earlier value with a
        /// positive later one gives 100, and both zero leaves the default.
        /// </summary>
        private BendStats_GameStatisticsRatio GetPreviousWeekProgressStatistics()
        {
            BendStats_GameStatisticsRatio ratio = new();
            for (int i = 0; i < BendStats_Game_Statistics_Week.Count() - 2; i++)
            {
                if (GetFirstDayOfWeek(BendStats_Game_Statistics_Week[i].IntervalStartDate) == ThisWeek.AddDays(-14))
                {
                    // Netto takes the difference only when the earlier week had sessions;
                    // otherwise the later week's Netto is used as it stands.
                    if (BendStats_Game_Statistics_Week[i].Sessions > 0)
                        ratio.Netto = Math.Round(BendStats_Game_Statistics_Week[i + 1].Netto - BendStats_Game_Statistics_Week[i].Netto, 2);
                    else
                        ratio.Netto = BendStats_Game_Statistics_Week[i + 1].Netto;

                    if (BendStats_Game_Statistics_Week[i].Sessions > 0)
                        ratio.Sessions = Math.Round(100 * (BendStats_Game_Statistics_Week[i + 1].Sessions - BendStats_Game_Statistics_Week[i].Sessions) / (decimal)BendStats_Game_Statistics_Week[i].Sessions, 2);
                    else if (BendStats_Game_Statistics_Week[i + 1].Sessions > 0)
                        ratio.Sessions = 100;

                    if (BendStats_Game_Statistics_Week[i].Players > 0)
                        ratio.Players = Math.Round(100 * (BendStats_Game_Statistics_Week[i + 1].Players - BendStats_Game_Statistics_Week[i].Players) / (decimal)BendStats_Game_Statistics_Week[i].Players, 2);
                    else if (BendStats_Game_Statistics_Week[i + 1].Players > 0)
                        ratio.Players = 100;

                    if (BendStats_Game_Statistics_Week[i].Bet > 0)
                        ratio.Bet = Math.Round(100 * (BendStats_Game_Statistics_Week[i + 1].Bet - BendStats_Game_Statistics_Week[i].Bet) / BendStats_Game_Statistics_Week[i].Bet, 2);
                    else if (BendStats_Game_Statistics_Week[i + 1].Bet > 0)
                        ratio.Bet = 100;

                    if (BendStats_Game_Statistics_Week[i].Spins > 0)
                        ratio.Spins = Math.Round(100 * (BendStats_Game_Statistics_Week[i + 1].Spins - BendStats_Game_Statistics_Week[i].Spins) / (decimal)BendStats_Game_Statistics_Week[i].Spins, 2);
                    else if (BendStats_Game_Statistics_Week[i + 1].Spins > 0)
                        ratio.Spins = 100;
                }
            }
            return ratio;
        }

        private static DateTime GetFirstDayOfMonth(DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }
        /// <summary>
        /// DayOfWeek counts from Sunday = 0, so this steps back to Sunday, e.g. a Wednesday minus 3
        /// days. The time of day is kept, so callers compare it only against midnight values.
        /// </summary>
        private static DateTime GetFirstDayOfWeek(DateTime date)
        {
            return date.AddDays(-(int)date.DayOfWeek);
        }
        /// <summary>
        /// Returns the start date of every bucket from the aligned start to dateTo. Alignment uses
        /// the field chosenTimeIntervalStatistics while the switch uses the argument; callers pass
        /// the same value. TimeSpan.Days counts whole days, e.g. 20 days gives 1 + 20/7 = 3 weeks.
        /// </summary>
        private IEnumerable<DateTime> GetCalendarList(DateTime baseDate, DateTime dateTo, GameTimeInterval gameInterval)
        {
            var dateFrom = GetFirstDayOfChosenInterval(baseDate, chosenTimeIntervalStatistics);
            switch (gameInterval)
            {
                case GameTimeInterval.Date:
                    return Enumerable.Range(0, 1 + dateTo.Subtract(dateFrom).Days)
                    .Select(offset => dateFrom.AddDays(offset))
                    .ToArray();
                case GameTimeInterval.Week:
                    return Enumerable.Range(0, 1 + dateTo.Subtract(dateFrom).Days / 7)
                    .Select(offset => GetFirstDayOfWeek(dateFrom.AddDays(7 * offset)))
                    .ToArray();
                case GameTimeInterval.Month:
                    // Month count from the year and month difference, e.g. January to March of one
                    // year gives 1 + 0 + 3 - 1 = 3.
                    return Enumerable.Range(0, 1 + (dateTo.Year - dateFrom.Year) * 12 + dateTo.Month - dateFrom.Month)
                        .Select(offset => GetFirstDayOfMonth(dateFrom.AddMonths(offset)))
                        .ToArray();
                default:
                    return new List<DateTime>();
            }
        }
        /// <summary>
        /// Produces one label per calendar entry in the same order, so labels and data stay aligned
        /// index for index.
        /// </summary>
        private List<string> GetLabelsList(GameTimeInterval gameInterval, IEnumerable<DateTime> labelsCalendar)
        {
            var retList = new List<string>();
            switch (gameInterval)
            {
                case GameTimeInterval.Date:
                    retList = labelsCalendar.Select(p => p.ToString("dd/MM/yy")).ToList();
                    break;
                case GameTimeInterval.Week:
                    // Week labels use the en-US week number with the year of the bucket's Sunday.
                    retList = labelsCalendar.Select(p => myCal.GetWeekOfYear(p, myCWR, myFirstDOW) + "/" + p.ToString("yyyy")).ToList();
                    break;
                case GameTimeInterval.Month:
                    retList = labelsCalendar.Select(p => p.ToString("MMMM yyyy")).ToList();
                    break;
            }
            return retList;
        }
        /// <summary>
        /// Start of the bucket containing now, used only to label the current bucket.
        /// </summary>
        private DateTime GetCurrentCalendarValue(GameTimeInterval gameInterval)
        {
            var date = DateTime.Now;
            switch (gameInterval)
            {
                case GameTimeInterval.Date:
                    return date;
                case GameTimeInterval.Week:
                    return GetFirstDayOfWeek(date);
                case GameTimeInterval.Month:
                    return GetFirstDayOfMonth(date);
                default:
                    return date;
            }
        }
        /// <summary>
        /// Uses the same formats as GetLabelsList, so the result equals the current bucket's label
        /// when that bucket is in the chart.
        /// </summary>
        private string FormatDateForDisplay(GameTimeInterval gameInterval, DateTime chosenDate)
        {
            switch (gameInterval)
            {
                case GameTimeInterval.Date:
                    return chosenDate.ToString("dd/MM/yy");
                case GameTimeInterval.Week:
                    return myCal.GetWeekOfYear(chosenDate, myCWR, myFirstDOW) + "/" + chosenDate.ToString("yyyy");
                case GameTimeInterval.Month:
                    return chosenDate.ToString("MMMM yyyy");
                default:
                    return "";
            }
        }
        /// <summary>
        /// Returns the first row whose start, aligned to the chosen interval, equals the bucket
        /// date. Date mode requires exact equality, time included. With no match, a freshly
        /// constructed row is returned, so gaps show that type's default values instead of failing.
        /// </summary>
        private BendStats_GameDetail_Statistics GetGameDetailOfDate(DateTime date, IEnumerable<BendStats_GameDetail_Statistics> GameStats)
        {
            IEnumerable<BendStats_GameDetail_Statistics> filteredDates = new List<BendStats_GameDetail_Statistics>();
            switch (chosenTimeIntervalStatistics)
            {
                case GameTimeInterval.Date:
                    filteredDates = GameStats.Where(x => x.IntervalStartDate == date);
                    break;
                case GameTimeInterval.Week:
                    filteredDates = GameStats.Where(x => GetFirstDayOfWeek(x.IntervalStartDate) == date);
                    break;
                case GameTimeInterval.Month:
                    filteredDates = GameStats.Where(x => GetFirstDayOfMonth(x.IntervalStartDate) == date);
                    break;
            }
            if (filteredDates.Any())
                return filteredDates.First();
            return new BendStats_GameDetail_Statistics();
        }
        /// <summary>
        /// Fills GameStatisticsLabels and GameStatisticsData as parallel lists, one entry per
        /// bucket.
        /// </summary>
        private void GetGameStatisticsLabelsAndData()
        {
            var labelsCalendarList = GetCalendarList(DateFrom, DateTo, chosenTimeIntervalStatistics);
            var labels = GetLabelsList(chosenTimeIntervalStatistics, labelsCalendarList);
            var data = new List<decimal>();
            foreach (var date in labelsCalendarList)
            {
                var Stat = GetGameDetailOfDate(date, this.BendStats_GameDetailStatistics);
                switch (chosenStatistic)
                {
                    case GameStatisticsType.Netto:
                        ChosenStatisticVisual = "Netto";
                        // Only the money statistics, Netto and Bet, are converted from the server
                        // currency to the chosen one; counts are used as they are.
                        data.Add(CurrencyCalculator.RecalculateCurrencyCZK(Stat.Netto, API.ServerCurrency, API.ChosenCurrency));
                        break;
                    case GameStatisticsType.Bet:
                        ChosenStatisticVisual = "Bet";
                        data.Add(CurrencyCalculator.RecalculateCurrencyCZK(Stat.Bet, API.ServerCurrency, API.ChosenCurrency));
                        break;
                    case GameStatisticsType.Players:
                        ChosenStatisticVisual = "Players";
                        data.Add(Stat.Players);
                        break;
                    case GameStatisticsType.Sessions:
                        ChosenStatisticVisual = "Sessions";
                        data.Add(Stat.Sessions);
                        break;
                    case GameStatisticsType.Spins:
                        ChosenStatisticVisual = "Spins";
                        data.Add(Stat.Spins);
                        break;
                }

            }
            // Leading zero buckets are dropped from both lists, e.g. [0,0,5,0] becomes [5,0]. If
            // every value is zero, FindIndex gives -1, and Skip with a negative count keeps the
            // whole series.
            var firstNonZeroIndex = data.FindIndex(a => a != 0);
            GameStatisticsLabels = labels.Skip(firstNonZeroIndex).ToList();
            GameStatisticsData = data.Skip(firstNonZeroIndex).ToList();
        }

        private DateTime GetFirstDayOfChosenInterval(DateTime date, GameTimeInterval timeInterval)
        {
            switch (timeInterval)
            {
                case GameTimeInterval.Date:
                    return date;
                case GameTimeInterval.Week:
                    return GetFirstDayOfWeek(date);
                case GameTimeInterval.Month:
                    return GetFirstDayOfMonth(date);
                default:
                    return date;
            }
        }

        /// <summary>
        /// Runs after OnInitializedAsync has finished, so Js exists, and again whenever the route
        /// parameter changes.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            using var loader = await Js.ShowLoader();
            await RefreshData();
        }

        protected override async Task OnInitializedAsync()
        {
            if (SelectedGame == null || SelectedGame == "")
                SelectedGame = "ChooseGame";
            Js = new JS(JsInterop);
            IsLoadingTotal = true;
            IsLoadingClusters = true;
            IsLoadingGraph = true;
            // Default range: first day of the previous month up to the end of today.
            DateFrom = GetFirstDayOfMonth(DateTime.Now.AddMonths(-1));
            DateTo = GlobalFunctions.GetEndOfDay(DateTime.Now);
            ChosenStatisticVisual = "Bet";
            chosenTimeIntervalStatistics = GameTimeInterval.Week;
            GamesList = new List<Game>();
            ChosenGameSummary = new BendStats_GameDetail_Summary();
            BendStats_Game_Statistics_Week = new List<BendStats_GameDetail_Statistics>();
            // Yielding lets the component render its initial loading state before the games list
            // is fetched.
            await Task.Yield();
            Js = new JS(JsInterop);
            await RefreshDataBase().ConfigureAwait(false);
            // Removed again in Dispose, so a page left behind no longer reloads.
            ModalService.OnClose += ModalService_OnClose;

            await base.OnInitializedAsync();
        }
        /// <summary>
        /// Reloads the games list each time the modal service closes a modal.
        /// </summary>
        private async void ModalService_OnClose()
        {
            await RefreshDataBase();
        }

        public void Dispose() => ModalService.OnClose -= ModalService_OnClose;

        /// <summary>
        /// The date range picker is set up once, on the first render, seeded with DateFrom; the
        /// element ids must match the page markup.
        /// </summary>
        protected override Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
                Js.InitializeDateRangeNoTime("daterange-btn-games-no-time", "selectedIntervalNoTime", DateFrom.ToString("yyyy-MM-dd"));
            return base.OnAfterRenderAsync(firstRender);
        }
        /// <summary>
        /// ConfigureAwait(false) can resume off the renderer's context, so the re-render is queued
        /// through InvokeAsync and not awaited.
        /// </summary>
        private async Task RefreshDataBase()
        {
            using var loader = await Js.ShowLoader();
            GamesList = await API.GetPlayedGames().ConfigureAwait(false);
            InvokeAsync(StateHasChanged).SafeFireAndForget();
        }

        /// <summary>
        /// The loading flag stays set until the call returns, so the cluster section shows its
        /// loading state meanwhile.
        /// </summary>
        private async Task GetGameDetailClusters()
        {
            IsLoadingClusters = true;
            BendStats_GameDetailClusters = await API.GetGameDetailClusters(DateFrom, DateTo, SelectedGame).ConfigureAwait(false);
            IsLoadingClusters = false;
        }

        private async Task GetGameDetailGraphData()
        {
            IsLoadingGraph = true;
            // The start is aligned to the first bucket so that bucket covers a whole interval; the
            // interval's enum name is sent as text.
            this.BendStats_GameDetailStatistics = await API.GetGameDetailStatistics(GetFirstDayOfChosenInterval(DateFrom, chosenTimeIntervalStatistics), DateTo, chosenTimeIntervalStatistics.ToString(), SelectedGame).ConfigureAwait(false);

            GetGameStatisticsLabelsAndData();
            await InitGameDetailChart().ConfigureAwait(false);

            InvokeAsync(StateHasChanged).SafeFireAndForget();
        }

        /// <summary>
        /// Passes labels and data as JSON, the canvas id, the current bucket's label, and a
        /// projection based on the last data point. It has no awaits and runs synchronously.
        /// </summary>
        public async Task InitGameDetailChart()
        {
            this.Js.InitializeChartBar(JsonConvert.SerializeObject(GameStatisticsLabels), JsonConvert.SerializeObject(GameStatisticsData), "chart-games", FormatDateForDisplay(chosenTimeIntervalStatistics, GetCurrentCalendarValue(chosenTimeIntervalStatistics)), GetLastIntervalPrediction((int)GameStatisticsData.Last(), chosenTimeIntervalStatistics));
            IsLoadingGraph = false;
        }

        private async Task GetGameDetailSummary()
        {
            IsLoadingTotal = true;
            ChosenGameSummary = await API.GetGameDetailSummary(DateFrom, DateTo, SelectedGame).ConfigureAwait(false);
            IsLoadingTotal = false;
            InvokeAsync(StateHasChanged).SafeFireAndForget();
        }

        /// <summary>
        /// Runs in sequence: clusters, then graph, then summary, each setting and clearing its own
        /// loading flag.
        /// </summary>
        private async Task RefreshData()
        {
            await GetGameDetailClusters();
            await GetGameDetailGraphData();
            await GetGameDetailSummary();
        }

        /// <summary>
        /// Projects the rest of the current bucket at the rate seen so far: remaining minutes ×
        /// current value / elapsed minutes. E.g. two days into a week: 10080 - 2880 = 7200
        /// remaining, value 100 gives 7200*100/2880 = 250. Players and Netto get 0.
        /// </summary>
        private int GetLastIntervalPrediction(int currentValue, GameTimeInterval dateInterval)
        {
            if (chosenStatistic == GameStatisticsType.Players || chosenStatistic == GameStatisticsType.Netto)
            {
                return 0;
            }
            if (dateInterval == GameTimeInterval.Date)
            {
                var elapsedMinutes = (DateTime.Now - GlobalFunctions.GetStartOfDay(DateTime.Now)).TotalMinutes;
                var maximum = 24 * 60;
                // Min keeps the remaining time from going negative, and Max(elapsed, 1) avoids
                // dividing by zero in the first minute.
                return (int)((maximum - Math.Min(elapsedMinutes, maximum)) * currentValue / Math.Max(elapsedMinutes, 1));
            }
            else if (dateInterval == GameTimeInterval.Week)
            {
                var elapsedMinutes = (DateTime.Now - GlobalFunctions.GetStartOfDay(GetFirstDayOfWeek(DateTime.Now))).TotalMinutes;
                var maximum = 7 * 24 * 60;

                return (int)((maximum - Math.Min(elapsedMinutes, maximum)) * currentValue / Math.Max(elapsedMinutes, 1));
            }
            else if (dateInterval == GameTimeInterval.Month)
            {
                var elapsedMinutes = (DateTime.Now - GlobalFunctions.GetStartOfDay(GetFirstDayOfMonth(DateTime.Now))).TotalMinutes;
                // Month length comes from the current month, e.g. 30 days gives 43200 minutes.
                var maximum = DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month) * 24 * 60;

                return (int)((maximum - Math.Min(elapsedMinutes, maximum)) * currentValue / Math.Max(elapsedMinutes, 1));
            }
            else
                return 0;
        }

        /// <summary>
        /// Same fetch and chart setup as GetGameDetailGraphData, used when only the statistic or
        /// interval changes.
        /// </summary>
        private async Task RefreshDataStatistics()
        {
            IsLoadingGraph = true;
            BendStats_GameDetailStatistics = await API.GetGameDetailStatistics(GetFirstDayOfChosenInterval(DateFrom, chosenTimeIntervalStatistics), DateTo, chosenTimeIntervalStatistics.ToString(), SelectedGame).ConfigureAwait(false);

            GetGameStatisticsLabelsAndData();
            this.Js.InitializeChartBar(JsonConvert.SerializeObject(this.GameStatisticsLabels), JsonConvert.SerializeObject(this.GameStatisticsData), "chart-games", FormatDateForDisplay(chosenTimeIntervalStatistics, GetCurrentCalendarValue(chosenTimeIntervalStatistics)), GetLastIntervalPrediction((int)GameStatisticsData.Last(), chosenTimeIntervalStatistics));
            IsLoadingGraph = false;

            InvokeAsync(StateHasChanged).SafeFireAndForget();
        }
    }
}
