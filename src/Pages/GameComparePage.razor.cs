/*
 * Blazor code-behind for an admin page that compares statistics for several games over a date
 * range, bucketed by day, week or month, and draws them as a JS chart. On start it loads played
 * games and multigames into tick dictionaries. SetChosenGames turns the ticks into ChosenGames,
 * which includes the member games of each ticked multigame, and ChosenMultigames. RefreshData then
 * fetches compare rows, appends summed rows for each multigame, builds chart labels and series,
 * and hands them to the chart. The setters of SelectedInterval, GameStatisticsSelect and
 * GameStatisticsTimeIntervalSelect start refreshes without awaiting them, and every helper reads
 * the shared DateFrom, DateTo, chosenTimeIntervalStatistics and chosenStatistic.
 */
using System.Globalization;
using AsyncAwaitBestPractices;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using BRIVATIA.Bend.Database.Model;
using BRIVATIA.Bend.Shared.Models;
using Belvarel.Blazor.Components;

namespace BRIVATIA.Bend.Admin.Pages
{
    public class GameComparePage : ComponentBase, IDisposable
    {
        /// <summary>
        /// Calendar settings used only for the week labels: week numbers follow the en-US calendar
        /// with the FirstFourDayWeek rule and en-US's first day of week, which is Sunday, the same
        /// start that GetFirstDayOfWeek uses.
        /// </summary>
        private static CultureInfo myCI = new CultureInfo("en-US");
        private static Calendar myCal = myCI.Calendar;
        private static CalendarWeekRule myCWR = CalendarWeekRule.FirstFourDayWeek;
        private static DayOfWeek myFirstDOW = myCI.DateTimeFormat.FirstDayOfWeek;

        /// <summary>
        /// Bucket size for the chart; its ToString name is sent to the API as the interval
        /// parameter, so renaming a member changes the request.
        /// </summary>
        public enum GameTimeInterval
        {
            Date,
            Week,
            Month,
        }

        /// <summary>
        /// Selects which field of each statistics row becomes the chart value.
        /// </summary>
        public enum GameStatisticsType
        {
            Netto,
            Bet,
            Players,
            Sessions,
            Spins
        }

        /// <summary>
        /// Raw text of the picked date range; the SelectedInterval setter parses it into DateFrom
        /// and DateTo.
        /// </summary>
        private string _selectedInterval;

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
        /// Replaced on each statistics refresh with the API rows, followed by the summed multigame
        /// rows from GroupMultigamesCompare.
        /// </summary>
        public List<BendStats_GameDetail_Statistics> BendStats_GameCompareStatistics { get; private set; }
        public List<BendStats_GameDetail_Summary> BendStats_GameCompareSummary { get; private set; }
        private JS Js { get; set; }
        public List<Game> GamesList { get; set; }
        public List<Game> MultigamesList { get; set; }
        /// <summary>
        /// Tick state per game; keys are the Game instances of the current GamesList and are
        /// rebuilt on every reload.
        /// </summary>
        public Dictionary<Game, bool> GamesValues { get; set; }
        public Dictionary<Game, bool> MultigamesValues { get; set; }
        public GameStatisticsType chosenStatistic { get; set; }
        /// <summary>
        /// Display name of the chosen statistic; it is updated only when at least one series and
        /// one bucket are filled.
        /// </summary>
        public string ChosenStatisticVisual { get; set; }
        public GameTimeInterval chosenTimeIntervalStatistics { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        public List<string> GameStatisticsLabels { get; set; }
        public List<string> GameStatisticsDataLabels { get; set; }
        /// <summary>
        /// One inner list per observed game, in the same order as GameStatisticsDataLabels, each
        /// aligned index by index with GameStatisticsLabels.
        /// </summary>
        public List<List<decimal>> GameStatisticsData { get; set; }
        /// <summary>
        /// Single games sent to the API, including members of ticked multigames, so their rows can
        /// be summed per group.
        /// </summary>
        public List<Game> ChosenGames { get; set; }
        public List<Game> ChosenMultigames { get; set; }

        //Infobox
        public BendStats_Game_GameOfTheMonth InfoBox_GameOfTheMonth { get; set; }
        public BendStats_Game_MostPlayed InfoBox_GameMostSpins { get; set; }
        public BendStats_Game_MaxBet InfoBox_GameMaxBet { get; set; }
        public BendStats_Game_Looser InfoBox_GameLooser { get; set; }
        public BendStats_Game_GameOfTheMonth InfoBox_GameOfLastMonth { get; set; }
        public BendStats_Game_MostPlayed InfoBox_GameMostSpinsLastMonth { get; set; }
        public BendStats_Game_Growth InfoBox_GameRocket { get; set; }
        public BendStats_Game_Growth InfoBox_GameFlop { get; set; }
        //End Infobox
        public string SelectedInterval
        {
            get => _selectedInterval;
            set
            {
                _selectedInterval = value;
                // The task is not awaited, but DateFrom and DateTo are set synchronously before
                // IntervalChanged reaches its first await, so they are already updated when the
                // setter returns.
                IntervalChanged(_selectedInterval);
            }
        }
        public GameStatisticsType GameStatisticsSelect
        {
            get => chosenStatistic;
            set
            {
                chosenStatistic = value;
                UpdateChangeGameStatistics();
            }
        }
        public GameTimeInterval GameStatisticsTimeIntervalSelect
        {
            get => chosenTimeIntervalStatistics;
            set
            {
                chosenTimeIntervalStatistics = value;
                UpdateChangeGameStatistics();
            }
        }

        public async Task IntervalChanged(string interval)
        {
            // The text must have the form "d.M.yyyy - d.M.yyyy"; it is split on '-' and each half
            // is parsed with Czech culture. DateTo is moved by GetEndOfDay, while DateFrom keeps
            // the parsed time of midnight.
            DateFrom = DateTime.ParseExact(interval.Split('-')[0].Trim(), "d.M.yyyy", CultureInfo.CreateSpecificCulture("cs-CZ"));
            DateTo = GlobalFunctions.GetEndOfDay(DateTime.ParseExact(interval.Split('-')[1].Trim(), "d.M.yyyy", CultureInfo.CreateSpecificCulture("cs-CZ")));
            await RefreshData()
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Reloads only the chart. Unlike RefreshData, it does not fetch the summary again, because
        /// the date range has not changed.
        /// </summary>
        public async Task UpdateChangeGameStatistics()
        {
            await RefreshDataStatistics().ConfigureAwait(false);
        }

        protected void NavigateToDetail(string selectedGame)
        {
            NavigationManager.NavigateTo($"/gameDetail/{selectedGame}", false, false);
        }

        /// <summary>
        /// Builds the bucket start dates shown on the chart. baseDate is first moved to the start
        /// of its bucket. Day mode lists every day up to dateTo inclusive; TimeSpan.Days truncates,
        /// so the time of day on dateTo is ignored. Week mode yields 1 + days/7 Sundays; a Sunday
        /// start with dateTo 20 days later gives 1 + 2 = 3 weeks. Month mode counts calendar months
        /// inclusively; month 11 of one year to month 2 of the next gives 1 + 12 + 2 - 11 = 4.
        /// </summary>
        private IEnumerable<DateTime> GetCalendarList(DateTime baseDate, DateTime dateTo)
        {
            DateTime dateFrom = GetFirstDayOfChosenInterval(baseDate, chosenTimeIntervalStatistics);
            switch (chosenTimeIntervalStatistics)
            {
                case GameTimeInterval.Date:
                    return Enumerable.Range(0, 1 + dateTo.Subtract(dateFrom).Days)
                    .Select(offset => dateFrom.AddDays(offset)).ToArray();
                case GameTimeInterval.Week:
                    return Enumerable.Range(0, 1 + dateTo.Subtract(dateFrom).Days / 7)
                    .Select((offset) => GetFirstDayOfWeek(dateFrom.AddDays(7 * offset))).ToArray();
                case GameTimeInterval.Month:
                    return Enumerable.Range(0, 1 + (dateTo.Year - dateFrom.Year) * 12 + dateTo.Month - dateFrom.Month)
                    .Select((offset) => GetFirstDayOfMonth(dateFrom.AddMonths(offset))).ToArray();
                default:
                    return new List<DateTime>();
            }
        }

        /// <summary>
        /// Drops both the day and the time of day.
        /// </summary>
        private static DateTime GetFirstDayOfMonth(DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }
        /// <summary>
        /// DayOfWeek counts Sunday as 0, so the result is the Sunday on or before date, with the
        /// time of day kept. A Wednesday (3) moves back 3 days.
        /// </summary>
        private static DateTime GetFirstDayOfWeek(DateTime date)
        {
            return date.AddDays(-(int)date.DayOfWeek);
        }

        /// <summary>
        /// Finds the row of one game for one bucket by normalising each row's IntervalStartDate to
        /// that bucket's start. Day mode compares the full DateTime, including the time. The first
        /// match wins, which favours API rows over the appended grouped rows of the same name. If
        /// nothing matches, a new empty row is returned so that the series still gets a point for
        /// that bucket.
        /// </summary>
        private BendStats_GameDetail_Statistics GetSingleGameDetailOfDate(DateTime date, IEnumerable<BendStats_GameDetail_Statistics> SingleGameStats)
        {
            IEnumerable<BendStats_GameDetail_Statistics> returnValue = new List<BendStats_GameDetail_Statistics>();
            switch (chosenTimeIntervalStatistics)
            {
                case GameTimeInterval.Date:
                    returnValue = SingleGameStats.Where(x => x.IntervalStartDate == date);
                    break;
                case GameTimeInterval.Week:
                    returnValue = SingleGameStats.Where(x => GetFirstDayOfWeek(x.IntervalStartDate) == date);
                    break;
                case GameTimeInterval.Month:
                    returnValue = SingleGameStats.Where(x => GetFirstDayOfMonth(x.IntervalStartDate) == date);
                    break;
                default:
                    break;
            }
            if (!returnValue.Any())
                return new BendStats_GameDetail_Statistics();
            return returnValue.First();
        }

        /// <summary>
        /// Aligns a date to the start of its bucket; day mode returns the date unchanged.
        /// </summary>
        private DateTime GetFirstDayOfChosenInterval(DateTime date, GameTimeInterval timeInterval)
        {
            switch (timeInterval)
            {
                case GameTimeInterval.Week:
                    return GetFirstDayOfWeek(date);
                case GameTimeInterval.Month:
                    return GetFirstDayOfMonth(date);
                default:
                    return date;
            }
        }

        /// <summary>
        /// Clears ticks and selections without refreshing, so the chart keeps its data until the
        /// next refresh.
        /// </summary>
        public void DeselectAll()
        {
            GamesValues.Keys.ToList().ForEach(k => GamesValues[k] = false);
            MultigamesValues.Keys.ToList().ForEach(k => MultigamesValues[k] = false);
            ChosenGames = new List<Game>();
            ChosenMultigames = new List<Game>();
        }

        /// <summary>
        /// Ticked single games plus every game whose GroupName equals a ticked multigame's Name.
        /// Distinct removes a game that was picked both directly and through its group. The detour
        /// through ToDictionary still yields just the ticked keys.
        /// </summary>
        public async Task SetChosenGames()
        {
            ChosenGames = GamesValues
            .Where(i => i.Value == true)
            .ToDictionary(i => i.Key, i => i.Value)
            .Keys.ToList();
            ChosenGames.AddRange(GetSinglegamesFromMultigames(MultigamesValues
            .Where(i => i.Value == true)
            .ToDictionary(i => i.Key, i => i.Value)
            .Keys.ToList()));
            ChosenGames = ChosenGames.Distinct().ToList();
            ChosenMultigames = MultigamesValues
            .Where(i => i.Value == true)
            .ToDictionary(i => i.Key, i => i.Value)
            .Keys.ToList();
            await RefreshData()
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Series order is ticked single games first, then ticked multigames. Member games reached
        /// only through a multigame are fetched but get no series of their own.
        /// </summary>
        private List<Game> GetObservedGames()
        {
            var allGames = GamesValues
            .Where(i => i.Value == true)
            .ToDictionary(i => i.Key, i => i.Value)
            .Keys.ToList();
            allGames.AddRange(MultigamesValues
            .Where(i => i.Value == true)
            .ToDictionary(i => i.Key, i => i.Value)
            .Keys.ToList());
            return allGames;
        }
        /// <summary>
        /// Produces the chart labels and one value list per observed game, then trims leading
        /// buckets that are empty.
        /// </summary>
        private void GetGameStatisticsLabelsAndData()
        {
            List<string> labels = new List<string>();
            var FromToRange = GetCalendarList(this.DateFrom, this.DateTo);
            switch (chosenTimeIntervalStatistics)
            {
                case GameTimeInterval.Date:
                    labels = FromToRange.Select(p => p.ToString("dd/MM/yy")).ToList(); break;
                case GameTimeInterval.Week:
                    // Label is the week number, then "/", then the four-digit year of the bucket's
                    // start date.
                    labels = FromToRange.Select(p => myCal.GetWeekOfYear(p, myCWR, myFirstDOW).ToString() + "/" + p.ToString("yyyy")).ToList(); break;
                case GameTimeInterval.Month:
                    labels = FromToRange.Select(p => p.ToString("MMMM yyyy")).ToList(); break;
                default:
                    break;
            }

            List<List<decimal>> statistics = new List<List<decimal>>();
            List<string> dataLabels = new List<string>();
            foreach (var game in GetObservedGames())
            {
                dataLabels.Add(game.Name);
                List<decimal> data = new List<decimal>();
                // Rows are matched by name. For a multigame these are the grouped rows, whose
                // GameName was replaced with the group name.
                var SingleGameStats = BendStats_GameCompareStatistics.Where(x => x.GameName == game.Name);
                //Fill in the statistics for the labels (from - to)
                foreach (var date in FromToRange)
                {
                    var OneGameDetailStat = GetSingleGameDetailOfDate(date, SingleGameStats);
                    switch (chosenStatistic)
                    {
                        case GameStatisticsType.Netto:
                            ChosenStatisticVisual = "Netto";
                            // Money values are converted from the server currency to the chosen
                            // currency; the counts below are added as they are.
                            data.Add(CurrencyCalculator.RecalculateCurrencyCZK(OneGameDetailStat.Netto, API.ServerCurrency, API.ChosenCurrency)); break;
                        case GameStatisticsType.Bet:
                            ChosenStatisticVisual = "Bet";
                            data.Add(CurrencyCalculator.RecalculateCurrencyCZK(OneGameDetailStat.Bet, API.ServerCurrency, API.ChosenCurrency)); break;
                        case GameStatisticsType.Players:
                            ChosenStatisticVisual = "Players";
                            data.Add(OneGameDetailStat.Players); break;
                        case GameStatisticsType.Sessions:
                            ChosenStatisticVisual = "Sessions";
                            data.Add(OneGameDetailStat.Sessions); break;
                        case GameStatisticsType.Spins:
                            ChosenStatisticVisual = "Spins";
                            data.Add(OneGameDetailStat.Spins); break;
                        default:
                            break;
                    }
                }
                statistics.Add(data);
            }

            //Cutting zero values at the beginning
            int FirstNonZeroIndex = statistics.Select(x => x.FindIndex(a => a != 0)).DefaultIfEmpty().Min();
            this.GameStatisticsLabels = labels.Skip(FirstNonZeroIndex).ToList();
            this.GameStatisticsData = statistics.Select(x => x.Skip(FirstNonZeroIndex).ToList()).ToList();
            this.GameStatisticsDataLabels = dataLabels;
        }

        private List<BendStats_GameDetail_Summary> GroupMultigamesSummary(List<BendStats_GameDetail_Summary> summaryBase)
        {
            return summaryBase;
        }

        /// <summary>
        /// Runs only when a multigame is ticked. It copies every row through a JSON round trip, so
        /// renaming does not touch the API rows that stay in the list. Each copy takes its game's
        /// GroupName where one exists and otherwise keeps its own name. The copies are then grouped
        /// by name and bucket start, and every numeric field is summed.
        /// </summary>
        private List<BendStats_GameDetail_Statistics> GroupMultigamesCompare()
        {
            List<BendStats_GameDetail_Statistics> convertedData = new List<BendStats_GameDetail_Statistics>();
            if (MultigamesValues.Where(i => i.Value == true).Count() > 0)
            {
                var rowCopies = new List<BendStats_GameDetail_Statistics>();
                foreach (var item in BendStats_GameCompareStatistics){
                    rowCopies.Add(JsonConvert.DeserializeObject <BendStats_GameDetail_Statistics>(JsonConvert.SerializeObject(item)));
                }
                rowCopies.ForEach(x => x.GameName = GamesList.Where(y => y.Name == x.GameName)?.FirstOrDefault()?.GroupName ?? x.GameName);
                convertedData = rowCopies
                .GroupBy(game => new { game.GameName, game.IntervalStartDate })
                .Select(games => new BendStats_GameDetail_Statistics
                {
                      GameName = games.Key.GameName,
                      IntervalStartDate = games.Key.IntervalStartDate,
                      Netto = games.Sum(x => x.Netto),
                      Spins = games.Sum(x => x.Spins),
                      Bet = games.Sum(x => x.Bet),
                      Sessions = games.Sum(x => x.Sessions),
                      Players = games.Sum(x => x.Players)
                }).ToList();
            }
            return convertedData;
        }

        /// <summary>
        /// All collections and info boxes are set before the first await, so the first render never
        /// meets null lists. The defaults are yesterday's date for both range ends, week buckets,
        /// and the first enum member, Netto, as the statistic.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            Js = new JS(JsInterop);
            ChosenGames = new List<Game>();
            ChosenMultigames = new List<Game>();
            DateFrom = DateTime.Now.AddDays(-1).GetStartOfDay();
            DateTo = DateTime.Now.AddDays(-1).GetStartOfDay();
            ChosenStatisticVisual = "Netto";
            chosenTimeIntervalStatistics = GameTimeInterval.Week;
            GamesList = new List<Game>();
            MultigamesList = new List<Game>();
            GamesValues = new Dictionary<Game, bool>();
            MultigamesValues = new Dictionary<Game, bool>();
            InfoBox_GameOfTheMonth = new BendStats_Game_GameOfTheMonth();
            InfoBox_GameMostSpins = new BendStats_Game_MostPlayed();
            InfoBox_GameMaxBet = new BendStats_Game_MaxBet();
            InfoBox_GameLooser = new BendStats_Game_Looser();
            InfoBox_GameOfLastMonth = new BendStats_Game_GameOfTheMonth();
            InfoBox_GameMostSpinsLastMonth = new BendStats_Game_MostPlayed();
            InfoBox_GameRocket = new BendStats_Game_Growth();
            InfoBox_GameFlop = new BendStats_Game_Growth();
            // Yields so the first render can happen before the game lists are loaded.
            await Task.Yield();
            Js = new JS(JsInterop);
            await RefreshDataBase().ConfigureAwait(false);
            // The subscription is made only after the first load; Dispose removes it again.
            this.ModalService.OnClose += ModalService_OnClose;

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// An async void event handler: each modal close reloads the game lists, and the current
        /// ticks are kept by name.
        /// </summary>
        private async void ModalService_OnClose()
        {
            await this.RefreshDataBase();
        }

        public void Dispose() => this.ModalService.OnClose -= ModalService_OnClose;

        /// <summary>
        /// A game belongs to a multigame when its GroupName equals the multigame's Name.
        /// </summary>
        private List<Game> GetSinglegamesFromMultigames(List<Game> multigamesChoice)
        {
            List<Game> returnValue = new List<Game>();
            foreach (var multi in multigamesChoice)
            {
                returnValue.AddRange(GamesList.Where(x => x.GroupName == multi.Name).ToList());
            }
            return returnValue;
        }

        protected override Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Initialises the date-range picker once, after the first render, when the element
                // exists, seeding it with the current range in yyyy-MM-dd form.
                Js.InitializeDateRangeNoTimeDateSubtract("daterange-btn-games", "selectedInterval", DateFrom.ToString("yyyy-MM-dd"), DateTo.ToString("yyyy-MM-dd"));
            }

            return base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// Reloads the lists of games and multigames while the loader is visible. The finally block
        /// hides the loader even if the API call throws.
        /// </summary>
        private async Task RefreshDataBase()
        {
            IDisposable loader = await Js.ShowLoader();
            try
            {
                this.GamesList = await API.GetPlayedGames().ConfigureAwait(false);
                // A reload keeps the ticks of the games still listed, by name.
                this.GamesValues = this.GamesList.ToDictionary(g => g, g => this.GamesValues.Any(v => v.Key.Name == g.Name && v.Value));
                this.MultigamesList = await API.GetPlayedMultigames().ConfigureAwait(false);
                this.MultigamesValues = this.MultigamesList.ToDictionary(mg => mg, mg => this.MultigamesValues.Any(v => v.Key.Name == mg.Name && v.Value));

                // The awaits use ConfigureAwait(false), so rendering is marshalled back through
                // InvokeAsync.
                InvokeAsync(StateHasChanged).SafeFireAndForget();
            }
            finally
            {
                loader.Dispose();
            }
        }

        private async Task RefreshData()
        {
            IDisposable loader = await Js.ShowLoader();
            try
            {
                // Statistics are fetched only when something is chosen; otherwise the chart keeps
                // its previous state.
                if (ChosenGames.Count() > 0 || ChosenMultigames.Count() > 0)
                {
                    // The fetch starts at the bucket start of DateFrom, so the first week or month
                    // is complete, while the labels are built from the same aligned start.
                    this.BendStats_GameCompareStatistics = await API.GetGamesCompareStatistics(GetFirstDayOfChosenInterval(this.DateFrom, chosenTimeIntervalStatistics), this.DateTo, chosenTimeIntervalStatistics.ToString(), ChosenGames).ConfigureAwait(false);
                    this.BendStats_GameCompareStatistics.AddRange(GroupMultigamesCompare());
                    this.GetGameStatisticsLabelsAndData();
                    Js.InitializeGameCompareChart(JsonConvert.SerializeObject(this.GameStatisticsLabels),
                                             JsonConvert.SerializeObject(this.GameStatisticsData),
                                             JsonConvert.SerializeObject(this.GameStatisticsDataLabels),
                                             "chart-games-compare");
                }
                // The summary is always fetched, using the unaligned DateFrom and DateTo.
                this.BendStats_GameCompareSummary = await API.GetGameDetailSummaries(this.DateFrom, this.DateTo).ConfigureAwait(false);

                InvokeAsync(StateHasChanged).SafeFireAndForget();
            }
            finally
            {
                loader.Dispose();
            }
        }

        /// <summary>
        /// Same chart refresh as RefreshData, without fetching the summary.
        /// </summary>
        private async Task RefreshDataStatistics()
        {
            IDisposable loader = await Js.ShowLoader();
            try
            {
                if (ChosenGames.Count() > 0 || ChosenMultigames.Count() > 0)
                {
                    this.BendStats_GameCompareStatistics = await API.GetGamesCompareStatistics(GetFirstDayOfChosenInterval(this.DateFrom, chosenTimeIntervalStatistics), this.DateTo, chosenTimeIntervalStatistics.ToString(), ChosenGames).ConfigureAwait(false);
                    this.BendStats_GameCompareStatistics.AddRange(GroupMultigamesCompare());
                    this.GetGameStatisticsLabelsAndData();
                    Js.InitializeGameCompareChart(JsonConvert.SerializeObject(this.GameStatisticsLabels),
                                             JsonConvert.SerializeObject(this.GameStatisticsData),
                                             JsonConvert.SerializeObject(this.GameStatisticsDataLabels),
                                             "chart-games-compare");
                }

                InvokeAsync(StateHasChanged).SafeFireAndForget();
            }
            finally
            {
                loader.Dispose();
            }
        }
    }
}
