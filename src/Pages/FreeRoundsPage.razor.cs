/*
 * Backs a free-rounds statistics page. Initialization sets a default range from the first day of
 * last month to the end of today, then loads free-round game summaries, the played game and
 * multigame lists, and the selected casino's free-spin totals. The same full load runs again
 * whenever the modal service closes. Changing the date interval or the ticked games reloads only
 * the summaries. Game checkboxes are kept in GamesValues and MultigamesValues, and SetChosenGames
 * expands each ticked multigame into its member games.
 */
#nullable enable
using AsyncAwaitBestPractices;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using BRIVATIA.Bend.Database.Model;
using BRIVATIA.Bend.Shared.Models;
using Belvarel.Blazor.Components;
using System.Globalization;

namespace BRIVATIA.Bend.Admin.Pages;

public partial class FreeRoundsPage : ComponentBase, IDisposable
{
    [Inject]
    protected NavigationManager? NavigationManager { get; set; }

    [Inject]
    protected API? API { get; set; }

    [Inject]
    protected IJSRuntime? JsInterop { get; set; }

    [Inject]
    protected ModalService? ModalService { get; set; }

    [Inject]
    protected CurrencyCalculator? CurrencyCalculator { get; set; }

    private static readonly CultureInfo myCI = new("en-US");
    private static readonly Calendar myCal = myCI.Calendar;
    private static CalendarWeekRule myCWR = CalendarWeekRule.FirstFourDayWeek;
    private static DayOfWeek myFirstDOW = myCI.DateTimeFormat.FirstDayOfWeek;
    /// <summary>
    /// Summaries for the current DateFrom to DateTo range, keeping only rows whose Bet is above
    /// zero.
    /// </summary>
    public List<BendStats_GameDetail_Summary> BendStats_FreeRoundsSummary { get; private set; } = default!;

    public List<BendStats_Casino_Statistics> BendStats_CasinoTotal { get; private set; } = default!;

    [Parameter]
    public string? SelectedCasino { get; set; }

    private JS Js { get; set; } = default!;

    public List<Game> GamesList { get; set; } = default!;
    public List<Game> MultigamesList { get; set; } = default!;
    /// <summary>
    /// Tick state per game. Keys are added as false with TryAdd on each full load, so existing
    /// ticks survive a reload.
    /// </summary>
    public Dictionary<Game, bool> GamesValues { get; set; } = default!;
    public Dictionary<Game, bool> MultigamesValues { get; set; } = default!;
    public string ChosenStatisticVisual { get; set; } = default!;
    public GameTimeInterval chosenTimeIntervalStatistics { get; set; } = default!;
    public BendStats_casino chosenCasino = default!;
    public DateTime DateFrom { get; set; }
    public DateTime DateTo { get; set; }
    public List<Game>? ChosenGames { get; set; } = default!;
    public List<Game>? ChosenMultigames { get; set; } = default!;

    private string _selectedInterval { get; set; } = default!;

    public string SelectedInterval
    {
        get
        {
            return _selectedInterval;
        }
        // IntervalChanged is started but not awaited, so the setter returns before the dates are
        // reloaded.
        set
        {
            _selectedInterval = value;
            IntervalChanged(_selectedInterval);
        }
    }

    public enum GameTimeInterval
    {
        Date,
        Week,
        Month,
    }

    /// <summary>
    /// Expects two "d.M.yyyy" dates joined by '-', read with the cs-CZ culture. The first becomes
    /// DateFrom, and the second becomes DateTo after passing through GlobalFunctions.GetEndOfDay.
    /// </summary>
    public async Task IntervalChanged(string interval)
    {
        var intervalSplitted = interval.Split('-');
        DateFrom = DateTime.ParseExact(intervalSplitted[0].Trim(), "d.M.yyyy", CultureInfo.CreateSpecificCulture("cs-CZ"));
        DateTo = GlobalFunctions.GetEndOfDay(DateTime.ParseExact(intervalSplitted[1].Trim(), "d.M.yyyy", CultureInfo.CreateSpecificCulture("cs-CZ")));
        await RefreshData().ConfigureAwait(false);
    }

    protected void NavigateToDetail(string selectedGame)
    {
        NavigationManager!.NavigateTo($"/gameDetail/" + selectedGame);
    }

    /// <summary>
    /// Keeps only year and month, so any moment in a month maps to midnight on its 1st.
    /// </summary>
    protected static DateTime GetFirstDayOfMonth(DateTime date)
    {
        return new DateTime(date.Year, date.Month, 1);
    }

    /// <summary>
    /// Steps back by the numeric DayOfWeek, so weeks start on Sunday. For example, a Wednesday (3)
    /// moves back three days, and the time of day is kept.
    /// </summary>
    private static DateTime GetFirstDayOfWeek(DateTime date)
    {
        return date.AddDays(-(int)date.DayOfWeek);
    }

    /// <summary>
    /// Clears every tick and both chosen lists without reloading any data.
    /// </summary>
    public void DeselectAll()
    {
        GamesValues.Keys.ToList().ForEach(k => { GamesValues[k] = false; });
        MultigamesValues.Keys.ToList().ForEach(k => { MultigamesValues[k] = false; });

        ChosenGames = new List<Game>();
        ChosenMultigames = new List<Game>();
    }

    public async Task SetChosenGames()
    {
        // Ticked single games come first. The member games of each ticked multigame are appended
        // after them.
        ChosenGames = GamesValues.Where(i => i.Value).ToDictionary(i => i.Key, i => i.Value).Where(i => i.Value).Select(i => i.Key).ToList();

        ChosenGames.AddRange(GetSinglegamesFromMultigames(MultigamesValues.Where(i => i.Value).ToDictionary(i => i.Key, i => i.Value).Where(i => i.Value).Select(i => i.Key).ToList()));

        // Distinct, by Game's equality, drops a game that was both ticked directly and reached
        // through its multigame.
        ChosenGames = ChosenGames.Distinct().ToList();
        ChosenMultigames = MultigamesValues.Where(i => i.Value).ToDictionary(i => i.Key, i => i.Value).Where(i => i.Value).Select(i => i.Key).ToList();
        // The reload fetches summaries by date only, because the chosen lists are not passed to
        // the API here.
        await RefreshData().ConfigureAwait(false);

    }

    protected async override Task OnInitializedAsync()
    {
        Js = new JS(JsInterop!);
        ChosenGames = new List<Game>();
        ChosenMultigames = new List<Game>();

        // If the current date falls in any month, DateFrom becomes midnight on the 1st of the
        // previous month.
        DateFrom = GetFirstDayOfMonth(DateTime.Now.AddMonths(-1));
        DateTo = GlobalFunctions.GetEndOfDay(DateTime.Now);

        ChosenStatisticVisual = "Netto";
        chosenTimeIntervalStatistics = GameTimeInterval.Week;

        GamesList = new List<Game>();
        MultigamesList = new List<Game>();
        GamesValues = new Dictionary<Game, bool>();
        MultigamesValues = new Dictionary<Game, bool>();

        // Yielding lets the first render run with the empty lists before the data load starts.
        await Task.Yield();
        Js = new JS(JsInterop!);

        await RefreshDataBase().ConfigureAwait(false);
        // The handler is attached after the first load, and Dispose detaches it again.
        ModalService!.OnClose += ModalService_OnClose;

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Declared async void so it can be attached to OnClose. The event does not wait for the
    /// reload.
    /// </summary>
    private async void ModalService_OnClose()
    {
        await RefreshDataBase();
    }

    public void Dispose() => ModalService!.OnClose -= ModalService_OnClose;

    /// <summary>
    /// Matches each game's GroupName against the multigame's Name. A multigame with no matching
    /// entry in GamesList adds nothing.
    /// </summary>
    private List<Game> GetSinglegamesFromMultigames(List<Game> multigamesChoice)
    {
        var outList = new List<Game>();

        foreach (Game multi in multigamesChoice)
        {
            outList.AddRange(GamesList.Where(x => x.GroupName == multi.Name).ToList());
        }

        return outList;
    }

    protected override Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // Runs only after the first render, so the picker's elements exist. It is handed the
            // current range in yyyy-MM-dd form.
            Js.InitializeDateRangeNoTimeDateSubtract(
                "daterange-btn-games",
                   "selectedInterval",
                   DateFrom.ToString("yyyy-MM-dd"),
                   DateTo.ToString("yyyy-MM-dd"));
        }
        return base.OnAfterRenderAsync(firstRender);
    }

    private async Task RefreshDataBase()
    {
        // The object returned by ShowLoader is disposed when the block exits, even if an exception
        // is thrown.
        using (await Js.ShowLoader())
        {
            BendStats_FreeRoundsSummary = (await API!.GetGameDetailSummariesFreeRounds(DateFrom, DateTo).ConfigureAwait(false)).Where(x => x.Bet > 0).ToList();
            // Re-rendering early shows the summaries while the remaining lists and totals load.
            // InvokeAsync is used because ConfigureAwait(false) may resume off the renderer's
            // context.
            InvokeAsync(StateHasChanged).SafeFireAndForget();

            GamesList = await API!.GetPlayedGames().ConfigureAwait(false);
            foreach (Game game in GamesList)
            {
                // TryAdd leaves an existing tick untouched and adds new games unticked.
                GamesValues.TryAdd(game, false);
            }
            MultigamesList = await API!.GetPlayedMultigames().ConfigureAwait(false);
            foreach (Game game in MultigamesList)
            {
                MultigamesValues.TryAdd(game, false);
            }

            // The casino is looked up from the SelectedCasino route parameter, and its idCasino
            // selects the free-spin totals.
            chosenCasino = await API!.GetCasinoIdByName(SelectedCasino).ConfigureAwait(false);

            BendStats_CasinoTotal = await API!.GetCasinoTotalFreeSpins(chosenCasino.idCasino).ConfigureAwait(false);
            InvokeAsync(StateHasChanged).SafeFireAndForget();
        }
    }

    /// <summary>
    /// A lighter reload used after interval or game changes, which fetches only the free-round
    /// summaries again.
    /// </summary>
    private async Task RefreshData()
    {
        using (await Js.ShowLoader())
        {
            BendStats_FreeRoundsSummary = (await API!.GetGameDetailSummariesFreeRounds(DateFrom, DateTo).ConfigureAwait(false)).Where(x => x.Bet > 0).ToList();
            InvokeAsync(StateHasChanged).SafeFireAndForget();
        }
    }
}
