/*
 * Code-behind for a Blazor admin page that shows statistics for all players and a retention chart
 * for one chosen player. OnInitializedAsync sets the defaults (first day of the previous month to
 * the end of today, weekly intervals, player "0" for which nothing is fetched), loads the
 * aggregate statistics and subscribes to ModalService.OnClose. Setting the range picker text, the
 * retention selectors or the chosen player re-runs RefreshDataPlayerRetention. That method fetches
 * the rows, computes week-over-week ratios, builds parallel label and data lists and hands them to
 * a JS bar chart together with a forecast for the current period. The helpers share DateFrom,
 * DateTo, the chosen intervals and the chosen retention type through fields rather than
 * parameters, so those must be set before any refresh runs.
 */
using Microsoft.AspNetCore.Components;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using BRIVATIA.Bend.Admin;
using System.Collections.Immutable;
using Blazored.LocalStorage;
using System.Net.Http;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using UAParser;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Microsoft.JSInterop;
using System.Threading.Tasks;
using Belvarel.Blazor.Components;
using BRIVATIA.Bend.Database.Model;

using AsyncAwaitBestPractices;

namespace BRIVATIA.Bend.Admin.Pages
{
    public partial class PlayersPage: ComponentBase, IDisposable
    {
        #region injects
        [Inject]
        protected NavigationManager NavigationManager { get; set; } = default!;

        [Inject]
        protected API API { get; set; } = default!;

        [Inject]
        protected IJSRuntime JsInterop { get; set; } = default!;

        [Inject]
        protected ModalService ModalService { get; set; } = default!;

        /// <summary>
        /// Converts money values from API.ServerCurrency to API.ChosenCurrency for the retention
        /// chart and the Netto ratio.
        /// </summary>
        [Inject]
        protected CurrencyCalculator CurrencyCalculator { get; set; }
        #endregion

        #region variables
        /// <summary>
        /// Filled by RefreshDataBase with statistics for all players, fetched from the start of the
        /// statistics period containing DateFrom up to DateTo.
        /// </summary>
        public List<BendStats_playersStatistics> BendStats_Statistics { get; private set; }

        /// <summary>
        /// The chosen player's rows over the selected range at the retention interval;
        /// GetPlayerRetentionOfDate looks up one row per period from these.
        /// </summary>
        public List<BendStats_playerRetention> BendStats_Retention { get; private set; }
        /// <summary>
        /// Created in OnInitializedAsync and null until then, so ExpandCard, OnAfterRenderAsync and
        /// RefreshDataPlayerRetention rely on initialization having run first.
        /// </summary>
        JS Js { get; set; }

        /// <summary>
        /// Player id taken from the route; OnInitializedAsync replaces null or empty with "0",
        /// which the refresh methods treat as no player chosen.
        /// </summary>
        [Parameter]
        public string ChosenPlayer { get; set; }

        public PlayerRetentionType chosenRetention { get; set; }

        public PlayerRetentionType chosenTopStatistic { get; set; }

        public PlayerTimeInterval chosenTimeIntervalStatistics { get; set; }

        public PlayerTimeInterval chosenTimeIntervalRetention { get; set; }

        /// <summary>
        /// Start of the range used by every fetch; initialized to midnight on the first day of the
        /// previous month and replaced by IntervalChanged.
        /// </summary>
        public DateTime DateFrom{ get; set; }

        /// <summary>
        /// Initialized to the end of today and replaced by IntervalChanged.
        /// </summary>
        public DateTime DateTo { get; set; }

        public List<string> PlayerStatisticsLabels { get; set; }

        public List<int> PlayerStatisticsData { get; set; }

        /// <summary>
        /// Parallel to PlayerRetentionData: both are trimmed by the same count, so index i of each
        /// belongs to the same period.
        /// </summary>
        public List<string> PlayerRetentionLabels { get; set; }

        public List<decimal> PlayerRetentionData { get; set; }

        /// <summary>
        /// Change against the previous week for the selected retention type: a currency-converted
        /// absolute difference for Netto, a percentage for the other types.
        /// </summary>
        public decimal WeekRetentionRatio = new decimal(0.0);



        public BendStats_playersStatisticsRatio PreviousWeekProgressStatistics { get; set; }
        /// <summary>
        /// Computed by GetPreviousWeekProgressRetention; it must be set before
        /// GetPlayerRetentionLabelsAndData runs, because that method copies one of its fields into
        /// WeekRetentionRatio.
        /// </summary>
        public BendStats_playersRetentionRatio PreviousWeekProgressRetention { get; set; }

        //graf pro player - aktální týden
        public List<BendStats_playerRetention> BendStats_Retention_Week { get; private set; }

        /// <summary>
        /// Starts as an empty instance and is only replaced by RefreshPlayerDetail when
        /// ChosenPlayer is not "0".
        /// </summary>
        public BendStats_playerDetail ChosenPlayerDetail { get; set; }
        #endregion

        #region public properties

        private string _selectedInterval = ""; 
        /// <summary>
        /// Raw text of the date range picker, expected as two "d.M.yyyy H:mm" values separated by
        /// '-'.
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
                // The Task returned here is not awaited, so the setter returns while the parse and
                // both reloads are still running.
                IntervalChanged(_selectedInterval);
            }

        }

        /// <summary>
        /// The setter stores the retention type and starts a retention reload without awaiting it.
        /// </summary>
        public PlayerRetentionType PlayerRetentionSelect
        {
            get 
            {
                return chosenRetention;

            }
            set
            {
                chosenRetention = value;
                UpdateChangePlayerRetention();
            }
        }

        /// <summary>
        /// Same as PlayerRetentionSelect, for the retention period length.
        /// </summary>
        public PlayerTimeInterval PlayerRetentionTimeIntervalSelect
        {
            get
            {
                return chosenTimeIntervalRetention;

            }
            set
            {
                chosenTimeIntervalRetention = value;
                UpdateChangePlayerRetention();
            }
        }

        public string ChosenPlayerString;
        /// <summary>
        /// The setter does not store the value itself; NavigateToPlayer stores it, and
        /// RefreshPlayerDetail later overwrites ChosenPlayerString with the login returned for the
        /// id.
        /// </summary>
        public string ChosenPlayerSelect
        {
            get
            {
                return ChosenPlayerString;
            }
            set
            {
                NavigateToPlayer(value);
            }
        }

        public string ChosenStatisticVisual { get; set; }
        /// <summary>
        /// Caption for the retention chart; GetPlayerRetentionLabelsAndData overwrites it to match
        /// chosenRetention.
        /// </summary>
        public string ChosenRetentionVisual { get; set; }
        public string ChosenTopVisual { get; set; }


        #endregion

        #region handle


        /// <summary>
        /// Resolves the selected name to a player id, then starts the retention reload without
        /// awaiting it, so expanding the card and navigating happen while the data is still
        /// loading.
        /// </summary>
        protected async void NavigateToPlayer(string selectedPlayer)
        {
            ChosenPlayerString = selectedPlayer;
            ChosenPlayer = await this.API.GetSelectedPlayerId(selectedPlayer);
            RefreshDataPlayerRetention().ConfigureAwait(false);
            ExpandCard();
            // forceLoad false keeps the app loaded, and replace false adds a history entry for
            // /players/{id}.
            NavigationManager.NavigateTo($"/players/{ChosenPlayer}", false, false);
        }

        /// <summary>
        /// Each half is parsed with "d.M.yyyy H:mm" in cs-CZ culture; a text without '-' fails on
        /// index [1], and a mismatched format throws FormatException. Only the player detail and
        /// retention are reloaded here, in that order, not the aggregate statistics.
        /// </summary>
        public async Task IntervalChanged(string inter)
        {
            DateFrom = DateTime.ParseExact(inter.Split('-')[0].Trim(), "d.M.yyyy H:mm", CultureInfo.CreateSpecificCulture("cs-CZ"));
            DateTo = DateTime.ParseExact(inter.Split('-')[1].Trim(), "d.M.yyyy H:mm", CultureInfo.CreateSpecificCulture("cs-CZ"));

            await RefreshPlayerDetail().ConfigureAwait(false);
            await RefreshDataPlayerRetention().ConfigureAwait(false);
        }

        public async Task UpdateChangePlayerRetention()
        {
            await RefreshDataPlayerRetention().ConfigureAwait(false);
        }

        /// <summary>
        /// Expands the page widget whose element id is "players-chosen-player" through the JS
        /// wrapper.
        /// </summary>
        public void ExpandCard()
        {
            Js.WidgetExpand("players-chosen-player") ;
        }

        #endregion

        #region helpers
        /// <summary>
        /// Looks in BendStats_Retention_Week for the row whose week starts 14 days before ThisWeek
        /// and compares it with the row after it. Netto is an absolute difference; the other fields
        /// are percentage changes rounded to 2 places. If no row matches, every field keeps its
        /// default from the new instance.
        /// </summary>
        private BendStats_playersRetentionRatio GetPreviousWeekProgressRetention()
        {
            BendStats_playersRetentionRatio previousWeekProgress = new BendStats_playersRetentionRatio();

            // The loop stops one short of the end, so i + 1 is always a valid index. This assumes
            // the entry after the matched week is the following week; a week with no row would
            // shift the pairing.
            for (int i = 0; i < BendStats_Retention_Week.Count() - 1; i++)
            {
                // Exact DateTime equality against a midnight Sunday, so only rows whose
                // IntervalStartDate has no time-of-day part can match.
                if (GetFirstDayOfWeek(BendStats_Retention_Week[i].IntervalStartDate) == ThisWeek.AddDays(-14))
                {
                    // The Netto branch is guarded by Sessions, not Netto: when the earlier week
                    // had no sessions, the later week's Netto is taken as the change.
                    if (BendStats_Retention_Week[i].Sessions > 0)
                    {
                        previousWeekProgress.Netto = Math.Round(BendStats_Retention_Week[i + 1].Netto - BendStats_Retention_Week[i].Netto, 2);
                    }
                    else
                    {
                        previousWeekProgress.Netto = BendStats_Retention_Week[i + 1].Netto;
                    }

                    if (BendStats_Retention_Week[i].Sessions > 0)
                    {
                        // Example: Sessions 20 then 25 gives 100 * 5 / 20 = 25.00. The 100m
                        // literal keeps the division in decimal.
                        previousWeekProgress.Sessions = Math.Round(100m * (BendStats_Retention_Week[i + 1].Sessions - BendStats_Retention_Week[i].Sessions) /
                            BendStats_Retention_Week[i].Sessions, 2);
                    }
                    else if (BendStats_Retention_Week[i + 1].Sessions > 0)
                    {
                        // A rise from zero is reported as 100; when both weeks are zero the field
                        // keeps its default.
                        previousWeekProgress.Sessions = 100;
                    }

                    if (BendStats_Retention_Week[i].Bet > 0)
                    {
                        previousWeekProgress.Bet = Math.Round(100m * (BendStats_Retention_Week[i + 1].Bet - BendStats_Retention_Week[i].Bet) /
                            BendStats_Retention_Week[i].Bet, 2);
                    }
                    else if (BendStats_Retention_Week[i + 1].Bet > 0)
                    {
                        previousWeekProgress.Bet = 100;
                    }

                    if (BendStats_Retention_Week[i].AvgBet > 0)
                    {
                        previousWeekProgress.AvgBet = Math.Round(100m * (BendStats_Retention_Week[i + 1].AvgBet - BendStats_Retention_Week[i].AvgBet) /
                            BendStats_Retention_Week[i].AvgBet, 2);
                    }
                    else if (BendStats_Retention_Week[i + 1].AvgBet > 0)
                    {
                        previousWeekProgress.AvgBet = 100;
                    }

                    if (BendStats_Retention_Week[i].Spins > 0)
                    {
                        previousWeekProgress.Spins = Math.Round(100m * (BendStats_Retention_Week[i + 1].Spins - BendStats_Retention_Week[i].Spins) /
                            BendStats_Retention_Week[i].Spins, 2);
                    }
                    else if (BendStats_Retention_Week[i + 1].Spins > 0)
                    {
                        previousWeekProgress.Spins = 100;
                    }                    
                }
            }
            return previousWeekProgress;
        }


        /// <summary>
        /// Gives one label per period start. Date uses "dd/MM/yy", where '/' becomes the current
        /// culture's date separator. Week uses the en-US week number (first four-day week rule)
        /// plus the date's calendar year, so an early-January date counted in the prior year's last
        /// week is shown with the new year. Month uses English month names. Any other interval
        /// gives an empty list.
        /// </summary>
        private List<string> GetLabelsList(PlayerTimeInterval playerTimeInterval, IEnumerable<DateTime> labelsCalendar)
        { 
            var labelslist = new List<string>();
            switch (playerTimeInterval)
            {
                case PlayerTimeInterval.Date:
                    labelslist = labelsCalendar.Select(p => p.ToString("dd/MM/yy")).ToList();
                    break;
                case PlayerTimeInterval.Week:
                    labelslist = labelsCalendar.Select(p => myCal.GetWeekOfYear(p, myCWR, myFirstDOW).ToString() + "/" + p.ToString("yyyy", new CultureInfo("en-US"))).ToList();
                    break;
                case PlayerTimeInterval.Month:
                    labelslist = labelsCalendar.Select(p => p.ToString("MMMM yyyy", new CultureInfo("en-US"))).ToList();
                    break;
            }
            return labelslist;
        }

        /// <summary>
        /// en-US settings shared by the label and forecast helpers so that week numbers and week
        /// starts agree across the page.
        /// </summary>
        private static CultureInfo myCI = new CultureInfo("en-US");

        // We use the Calendar class from the CultureInfo
        private static System.Globalization.Calendar myCal = myCI.Calendar;

        private static CalendarWeekRule myCWR = CalendarWeekRule.FirstFourDayWeek;
        /// <summary>
        /// Sunday for en-US, which matches GetFirstDayOfWeek subtracting DayOfWeek (Sunday is 0).
        /// </summary>
        private static DayOfWeek myFirstDOW = myCI.DateTimeFormat.FirstDayOfWeek;

        /// <summary>
        /// Worked out from DateTime.Now on each read, so a page left open across a week boundary
        /// compares against the new week.
        /// </summary>
        public static DateTime ThisWeek => GetFirstDayOfWeek(DateTime.Now.Date);

        /// <summary>
        /// Week number of the week starting 14 days before ThisWeek, using the same rule as the
        /// chart labels.
        /// </summary>
        public static int PreviousWeek => myCal.GetWeekOfYear(ThisWeek.AddDays(-14), myCWR, myFirstDOW);
        public static int LastWeek => myCal.GetWeekOfYear(ThisWeek.AddDays(-7), myCWR, myFirstDOW);

        /// <summary>
        /// Uses the same formats as GetLabelsList, so the current-period label passed to the chart
        /// matches one of the axis labels; any other interval gives "".
        /// </summary>
        private string FormatDateForDisplay(PlayerTimeInterval playerTimeInterval, DateTime chosenDate)
        {

            switch (playerTimeInterval)
            {
                case PlayerTimeInterval.Date:
                    return chosenDate.ToString("dd/MM/yy");
                case PlayerTimeInterval.Week:
                    return myCal.GetWeekOfYear(chosenDate, myCWR, myFirstDOW).ToString() + "/" + chosenDate.ToString("yyyy", new CultureInfo("en-US"));
                case PlayerTimeInterval.Month:
                    return chosenDate.ToString("MMMM yyyy", new CultureInfo("en-US"));
                default:
                    return "";

            }
        }

        /// <summary>
        /// Builds the period starts for DateFrom..DateTo, looks up one row per period and takes the
        /// field named by chosenRetention. Netto, Bet and AvgBet are converted to the chosen
        /// currency; Sessions and Spins are used as they are. The caption and WeekRetentionRatio
        /// are reassigned on every iteration with the same value.
        /// </summary>
        private void GetPlayerRetentionLabelsAndData()
        {
            var calendarlistRetention = GetCalendarList(DateFrom, DateTo, chosenTimeIntervalRetention);
            var labelslistRetention = GetLabelsList(chosenTimeIntervalRetention, calendarlistRetention);
            var DataRetentionList = new List<decimal>();
            foreach (var date in calendarlistRetention)
            {
                var PlayerDetail = GetPlayerRetentionOfDate(date, BendStats_Retention);

                switch (chosenRetention)
                {
                    case PlayerRetentionType.Netto:
                        ChosenRetentionVisual = "Netto";
                        DataRetentionList.Add(CurrencyCalculator.RecalculateCurrencyCZK(PlayerDetail.Netto, API.ServerCurrency, API.ChosenCurrency));
                        // Of the ratios only Netto, an absolute amount, is currency converted. The Bet
                        // and other ratios are percentages and are shown as they are.
                        WeekRetentionRatio = CurrencyCalculator.RecalculateCurrencyCZK(PreviousWeekProgressRetention.Netto,
                            API.ServerCurrency, API.ChosenCurrency);
                        break;
                    case PlayerRetentionType.Sessions:
                        ChosenRetentionVisual = "Sessions";
                        DataRetentionList.Add(PlayerDetail.Sessions);
                        WeekRetentionRatio = PreviousWeekProgressRetention.Sessions;
                        break;
                    case PlayerRetentionType.Bet:
                        ChosenRetentionVisual = "Bet";
                        DataRetentionList.Add(CurrencyCalculator.RecalculateCurrencyCZK(PlayerDetail.Bet, API.ServerCurrency, API.ChosenCurrency));
                        WeekRetentionRatio = PreviousWeekProgressRetention.Bet;
                        break;
                    case PlayerRetentionType.AvgBet:
                        ChosenRetentionVisual = "Average Bet";
                        DataRetentionList.Add(CurrencyCalculator.RecalculateCurrencyCZK(PlayerDetail.AvgBet, API.ServerCurrency, API.ChosenCurrency));
                        WeekRetentionRatio = PreviousWeekProgressRetention.AvgBet;
                        break;
                    case PlayerRetentionType.Spins:
                        ChosenRetentionVisual = "Spins";
                        DataRetentionList.Add(PlayerDetail.Spins);
                        WeekRetentionRatio = PreviousWeekProgressRetention.Spins;
                        break;
                }

            }

            //orez prazdne zacatky
            int firstvalue = DataRetentionList.FindIndex(a => a != 0);
            // FindIndex returns -1 when no value is non-zero, and Skip(-1) skips nothing, so an
            // all-zero series is kept whole. Example: data [0, 0, 5, 0] gives firstvalue 2, so
            // both lists start at the third period and the trailing zero stays.
            PlayerRetentionLabels = labelslistRetention.Skip(firstvalue).ToList();
            PlayerRetentionData = DataRetentionList.Skip(firstvalue).ToList();
        }
        #endregion

        #region load
        /// <summary>
        /// Runs after OnInitializedAsync and again on each parameter change, such as a new route
        /// id; it refreshes only the player detail, not the retention chart.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await RefreshPlayerDetail();
        }

        private static DateTime GetFirstDayOfMonth(DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        /// <summary>
        /// Moves back to Sunday and keeps the time of day; for example, a Wednesday (DayOfWeek 3)
        /// goes back 3 days.
        /// </summary>
        private static DateTime GetFirstDayOfWeek(DateTime date)
        {
            return date.AddDays(-(int)date.DayOfWeek);
        }

        /// <summary>
        /// The start is aligned with chosenTimeIntervalStatistics, whatever playerInterval is
        /// passed. Date gives each day inclusive. Week gives 1 + whole days / 7 Sunday starts.
        /// Month gives every month touched; for example, February 1 to mid-March gives 1 + 0 * 12 +
        /// 3 - 2 = 2 entries. If dateTo is more than a day before dateFrom, the count goes negative
        /// and Enumerable.Range throws.
        /// </summary>
        private IEnumerable<DateTime> GetCalendarList(DateTime baseDate, DateTime dateTo, PlayerTimeInterval playerInterval)
        {
            //start interval = prvni den v periode v intervalu
            DateTime dateFrom = GetFirstDayOfChosenInterval(baseDate, chosenTimeIntervalStatistics);
            switch (playerInterval)
            {
                case PlayerTimeInterval.Date:

                    return Enumerable.Range(0, 1 + dateTo.Subtract(dateFrom).Days)
                      .Select(offset => dateFrom.AddDays(offset))
                      .ToArray();
                case PlayerTimeInterval.Week:
                    return Enumerable.Range(0, 1 + dateTo.Subtract(dateFrom).Days / 7)
                      .Select(offset => (GetFirstDayOfWeek(dateFrom.AddDays(7 * offset))))
                      .ToArray();
                case PlayerTimeInterval.Month:
                    return Enumerable.Range(0, 1 + (dateTo.Year - dateFrom.Year) * 12 + dateTo.Month - dateFrom.Month)
                      .Select(offset => (GetFirstDayOfMonth(dateFrom.AddMonths(offset))))
                      .ToArray();
                default:
                    return new List<DateTime>();
            }
        }

        /// <summary>
        /// Start of the period containing now, for the chart's current-period label; for Date the
        /// time of day is kept, but only the date parts are formatted.
        /// </summary>
        private DateTime GetCurrentCalendarValue(PlayerTimeInterval playerInterval)
        {
            var date = DateTime.Now;

            switch (playerInterval)
            {
                case PlayerTimeInterval.Date:
                    return date;
                case PlayerTimeInterval.Week:
                    return GetFirstDayOfWeek(date);
                case PlayerTimeInterval.Month:
                    return GetFirstDayOfMonth(date);
                default:
                    return date;
            }
        }
        /// <summary>
        /// Filters on chosenTimeIntervalRetention with exact equality, and the first match wins
        /// when there are duplicates. With no match, or an interval outside the switch, it returns
        /// a newly constructed row, so every period still gets a data point.
        /// </summary>
        private BendStats_playerRetention GetPlayerRetentionOfDate(DateTime date, IEnumerable<BendStats_playerRetention> PlayerStats)
        {
            IEnumerable<BendStats_playerRetention> PlayerRetentions = new List<BendStats_playerRetention>();

            switch (chosenTimeIntervalRetention)
            {
                case PlayerTimeInterval.Date:
                    PlayerRetentions = PlayerStats.Where(x => x.IntervalStartDate == date);
                    break;
                case PlayerTimeInterval.Week:
                    PlayerRetentions = PlayerStats.Where(x => GetFirstDayOfWeek(x.IntervalStartDate) == date);
                    break;
                case PlayerTimeInterval.Month:
                    PlayerRetentions = PlayerStats.Where(x => GetFirstDayOfMonth(x.IntervalStartDate) == date);
                    break;

            }

            if (!PlayerRetentions.Any())
            {
                return new BendStats_playerRetention();
            }
            else
            {
                return PlayerRetentions.First();
            }

        }

        /// <summary>
        /// Mirrors GetPlayerRetentionOfDate, keyed on chosenTimeIntervalStatistics.
        /// </summary>
        private BendStats_playersStatistics GetPlayerDetailOfDate(DateTime date, IEnumerable<BendStats_playersStatistics> PlayerStats) 
        {
            IEnumerable<BendStats_playersStatistics> PlayerStatistics = new List<BendStats_playersStatistics>();

            switch (chosenTimeIntervalStatistics)
            {
                case PlayerTimeInterval.Date:
                    PlayerStatistics = PlayerStats.Where(x => x.IntervalStartDate == date);
                    break;
                case PlayerTimeInterval.Week:
                    PlayerStatistics = PlayerStats.Where(x => GetFirstDayOfWeek(x.IntervalStartDate) == date);
                    break;
                case PlayerTimeInterval.Month:
                    PlayerStatistics = PlayerStats.Where(x => GetFirstDayOfMonth(x.IntervalStartDate) == date);
                    break;
                
            }

            if (!PlayerStatistics.Any())
            {
                return new BendStats_playersStatistics();
            }
            else
            {
                return PlayerStatistics.First();
            }

        }

        /// <summary>
        /// Date and any other value return the date unchanged.
        /// </summary>
        private DateTime GetFirstDayOfChosenInterval(DateTime date, PlayerTimeInterval timeInterval)
        {
            switch (timeInterval)
            {
                case PlayerTimeInterval.Week:
                    return GetFirstDayOfWeek(date);
                case PlayerTimeInterval.Month:
                    return GetFirstDayOfMonth(date);
                default:
                    return date;
            }
        }

        /// <summary>
        /// Js and all defaults are set before the Task.Yield. Because of the yield, the first
        /// render happens while data is still loading, and OnAfterRenderAsync then finds Js ready.
        /// The OnClose subscription is made only after the first load and is removed in Dispose.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {

            Js = new JS(JsInterop);

            if (ChosenPlayer == null || ChosenPlayer == "")
            {
                ChosenPlayer = "0";
            }

            DateFrom = GetFirstDayOfMonth(DateTime.Now.AddMonths(-1));
            DateTo = GlobalFunctions.GetEndOfDay(DateTime.Now);

            ChosenStatisticVisual = "Number Of Players";
            ChosenRetentionVisual = "Bet";
            ChosenTopVisual = "Netto";

            chosenTopStatistic = PlayerRetentionType.Netto;

            chosenTimeIntervalStatistics = PlayerTimeInterval.Week;

            chosenTimeIntervalRetention = PlayerTimeInterval.Week;

            PreviousWeekProgressStatistics = new BendStats_playersStatisticsRatio();
            PreviousWeekProgressRetention = new BendStats_playersRetentionRatio();

            BendStats_Retention_Week = new List<BendStats_playerRetention>();
            ChosenPlayerDetail = new BendStats_playerDetail();
            await Task.Yield();//better rendering
            await RefreshDataBase().ConfigureAwait(false);
            ModalService.OnClose += ModalService_OnClose;

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Reloads only the aggregate statistics when a modal closes; the player retention chart is
        /// left as it is.
        /// </summary>
        private async void ModalService_OnClose() => await RefreshDataBase();

        /// <summary>
        /// Unsubscribes so the service stops calling into this page after it is removed.
        /// </summary>
        public void Dispose() => ModalService.OnClose -= ModalService_OnClose;

        protected async Task TODO()
        {
            await JsInterop.InvokeVoidAsync("alert", "TODO");
        }


        /// <summary>
        /// The date range picker on "daterange-Player" can only be initialized once the element has
        /// been rendered, so this is done on the first render only, starting from DateFrom as
        /// yyyy-MM-dd.
        /// </summary>
        protected override Task OnAfterRenderAsync(bool firstRender)
        {

            if (firstRender)
            {
                Js.InitializeDateRange("daterange-Player", "selectedInterval", DateFrom.ToString("yyyy-MM-dd"));
            }

            return base.OnAfterRenderAsync(firstRender);
        }

        private async Task RefreshDataBase()
        {
            var allTasks = new List<Task>();
            // Awaited before the render below, so it shows BendStats_Statistics filled.
            allTasks.Add(Task.Run(async () => BendStats_Statistics =  await API.GetPlayersStatisticsBendStats(GetFirstDayOfChosenInterval(DateFrom, chosenTimeIntervalStatistics), DateTo,
                chosenTimeIntervalStatistics.ToString()).ConfigureAwait(false)));
            await Task.WhenAll(allTasks).ConfigureAwait(false);
            // After ConfigureAwait(false), StateHasChanged is queued through InvokeAsync onto the
            // renderer, and the render is not waited for.
            InvokeAsync(StateHasChanged).SafeFireAndForget();
        }
        /// <summary>
        /// Does nothing while ChosenPlayer is "0"; otherwise fetches the detail for
        /// DateFrom..DateTo and the login name that ChosenPlayerSelect returns.
        /// </summary>
        private async Task RefreshPlayerDetail()
        {
            if (ChosenPlayer != "0")
            {
                ChosenPlayerDetail = await API.GetPlayersDetailBendStats(DateFrom, DateTo, ChosenPlayer);
                ChosenPlayerString = await API.GetLoginFromId(ChosenPlayer);
            }
        }


        /// <summary>
        /// Linear forecast of how much more the current period will add: remaining minutes *
        /// currentValue / elapsed minutes. Elapsed is clamped to at least 1 and remaining to at
        /// least 0. Example: Week, 2 days elapsed (2880 min), value 100 gives (10080 - 2880) * 100
        /// / 2880 = 250. The cast truncates, and an inactive forecast returns 0.
        /// </summary>
        private int GetLastIntervalPrediction(int currentValue, PlayerTimeInterval dateInterval, bool active)
        {
            if(!active)
            {
                return (0);
            }

            if (dateInterval == PlayerTimeInterval.Date)
            {
                //hour left in the day
                var elapsed = DateTime.Now - GlobalFunctions.GetStartOfDay(DateTime.Now);
                // intervalMinutes is the period length in minutes.
                var intervalMinutes = 60 * 24;
                return (int)((intervalMinutes - Math.Min(elapsed.TotalMinutes, intervalMinutes)) * currentValue / Math.Max(elapsed.TotalMinutes, 1));
            }
            else if (dateInterval == PlayerTimeInterval.Week)
            {
                // Elapsed is counted from midnight on the Sunday that starts the week.
                var elapsed = DateTime.Now - GlobalFunctions.GetStartOfDay(GetFirstDayOfWeek(DateTime.Now));
                var intervalMinutes = 60 * 24 * 7;
                return (int)((intervalMinutes - Math.Min(elapsed.TotalMinutes, intervalMinutes)) * currentValue / Math.Max(elapsed.TotalMinutes, 1));
            }
            else if (dateInterval == PlayerTimeInterval.Month)
            {
                var elapsed = DateTime.Now - GlobalFunctions.GetStartOfDay(GetFirstDayOfMonth(DateTime.Now));
                // The month's length comes from DaysInMonth, so it is 28 to 31 days.
                var intervalMinutes = DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month) * 60 * 24;
                return (int)((intervalMinutes - Math.Min(elapsed.TotalMinutes, intervalMinutes)) * currentValue / Math.Max(elapsed.TotalMinutes, 1));
            }
            else
            {
                return (0);
            }
        }

        /// <summary>
        /// The loader is shown until the using block ends. With player "0" nothing is fetched, but
        /// a render is still queued. The 29-day weekly fetch supplies the rows for the ratio. The
        /// ratio is computed before the chart data, because GetPlayerRetentionLabelsAndData reads
        /// it.
        /// </summary>
        private async Task RefreshDataPlayerRetention()
        {            
            using (await Js.ShowLoader())
            {
                if (ChosenPlayer != "0")
                {                    
                    BendStats_Retention_Week = await API.GetPlayersRetentionBendStats(DateTime.Now.AddDays(-29), DateTime.Now, "Week", ChosenPlayer).ConfigureAwait(false);
                    BendStats_Retention = await API.GetPlayersRetentionBendStats(GetFirstDayOfChosenInterval(DateFrom, chosenTimeIntervalRetention), DateTo, chosenTimeIntervalRetention.ToString(), ChosenPlayer).ConfigureAwait(false);
                    PreviousWeekProgressRetention = GetPreviousWeekProgressRetention();
                    //naplnění dat do grafu
                    GetPlayerRetentionLabelsAndData();
                    // Labels and data go to JS as JSON arrays. Last() needs at least one data
                    // point, and the forecast is switched off for AvgBet and Sessions.
                    Js.InitializeChartBar(JsonConvert.SerializeObject(PlayerRetentionLabels), JsonConvert.SerializeObject(PlayerRetentionData), "chart-players-retention",
                      FormatDateForDisplay(chosenTimeIntervalRetention, GetCurrentCalendarValue(chosenTimeIntervalRetention)), 
                      GetLastIntervalPrediction((int)PlayerRetentionData.Last(), chosenTimeIntervalRetention,
                      chosenRetention != PlayerRetentionType.AvgBet && chosenRetention != PlayerRetentionType.Sessions));
                }
            }
            InvokeAsync(StateHasChanged).SafeFireAndForget();
        }
        #endregion

        /// <summary>
        /// Selects which retention field is charted and which ratio goes into WeekRetentionRatio.
        /// </summary>
        public enum PlayerRetentionType
        {
            Netto = 0,
            Bet = 1,
            AvgBet = 2,
            Sessions = 3,
            Spins = 4,
        }

        /// <summary>
        /// The member names are sent to the API through ToString() ("Date", "Week", "Month"), so
        /// renaming them changes the requests.
        /// </summary>
        public enum PlayerTimeInterval
        {
            Date = 0,
            Week = 1,
            Month = 2,
        }
    }
}
