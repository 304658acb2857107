/*
 * Backs a Blazor page that lists closed game sessions for a date range and filters, and drills
 * down into one session's device statistics and rounds and into one round's result data.
 * OnInitializedAsync sets defaults and calls RefreshDataBase, which loads games, casinos and
 * sessions and, when the URL carries sid and roundid, also opens that session and round. User
 * actions update the shared selection state: RefreshData reapplies filters, SessionDetail and
 * RoundDetail pick entries from the loaded lists and rewrite the URL, and CloseAndDeleteOthers
 * resets everything. Widgets are expanded or collapsed through JS calls, and a closed modal
 * reloads the data until Dispose unhooks it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text.Json;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BRIVATIA.Bend.Admin.JsonConverters;
using BRIVATIA.Bend.Database.Model;
using BRIVATIA.Bend.Shared.Models;
using BRIVATIA.Games.Abstractions;
using Belvarel.Blazor.Components;

namespace BRIVATIA.Bend.Admin.Pages;

public partial class SessionsClosedPage : ComponentBase, IDisposable
{
    /// <summary>
    /// Backing field for SelectedInterval; every assignment is parsed straight into DateFrom and
    /// DateTo.
    /// </summary>
    private string _selectedInterval;

    [Inject] protected NavigationManager NavigationManager { get; set; }
    [Inject] protected API API { get; set; }
    [Inject] protected IJSRuntime JsInterop { get; set; }
    [Inject] protected ModalService ModalService { get; set; }
    /// <summary>
    /// Sessions that match the current filters; RefreshData replaces this list and SessionDetail
    /// searches it by id.
    /// </summary>
    public List<BendStats_session> BendStats_Sessions { get; private set; }

    /// <summary>
    /// Rounds of the chosen session, looked up by their zero-based RoundNumber.
    /// </summary>
    public List<RoundPlus> BendStats_Session_Rounds { get; private set; }

    public List<Game> GamesList { get; set; }
    public List<BendStats_casino> CasinosList { get; set; }
    
    private JS Js { get; set; }

    /// <summary>
    /// Route values: sid is a session id, and roundid is a round number that counts from 1, as
    /// written by NavigateToRound.
    /// </summary>
    [Parameter] public string sid { get; set; }
    [Parameter] public string roundid { get; set; }
    public DateTime DateFrom { get; set; }
    public DateTime DateTo { get; set; }

    public TotalResultWithMemory RoundTotalResult { get; set; }
    /// <summary>
    /// Filled only for rounds whose GameName is Abrakadabra, from the first part result of the
    /// first result.
    /// </summary>
    public int[][] BonusMatrix { get; set; }

    public Round ChosenRound { get; set; }
    public CardTotalResult RoundCardTotalResult { get; set; }
    public RouletteTotalResult RoundRouletteTotalResult { get; set; }
    public string ReplayLink { get; set; }
    public string GameNameSelect { get; set; }
    /// <summary>
    /// Casino filter passed to GetSessionsStatistics; 0 is the default, and the sid lookup also
    /// passes 0.
    /// </summary>
    public int CasinoNameSelect { get; set; }
    public string SessionSelect { get; set; }
    public string ExternalId { get; set; }
    public string PlayerSelect { get; set; }
    /// <summary>
    /// Text typed by the user; RefreshData resolves it to an id and stores that in PlayerSelect.
    /// </summary>
    public string PlayerSelectString { get; set; }

    public string SelectedInterval
    {
        get => _selectedInterval;
        // IntervalChanged contains no await, so it runs to completion inside this setter and the
        // dates are set before the setter returns.
        set
        {
            _selectedInterval = value;
            IntervalChanged(_selectedInterval);
        }
    }

    public string ChosenSessionId { get; set; }
    public BendStats_session ChosenSession { get; set; }
    public BendStats_session_device ChosenSessionDevice { get; set; }
    public bool ChosenSessionDeviceSet { get; set; }
    /// <summary>
    /// -1 means no round is chosen; other values are zero-based and match RoundNumber.
    /// </summary>
    public int? ChosenRoundNumber { get; set; }
    public DateTime ChosenRoundStarted { get; set; }
    public DateTime? ChosenRoundConfirmed { get; set; }
    public string ChosenRoundExternalId { get; set; }

    /// <summary>
    /// Splits on '-' and parses each trimmed half as day.month.year and 24-hour time, with no
    /// leading zeros needed, under Czech culture. The date halves use dots, so the only dash is the
    /// separator between the two halves.
    /// </summary>
    public async Task IntervalChanged(string interval)
    {
        DateFrom = DateTime.ParseExact(interval.Split('-')[0].Trim(), "d.M.yyyy H:mm",
            System.Globalization.CultureInfo.CreateSpecificCulture("cs-CZ"));
        DateTo = DateTime.ParseExact(interval.Split('-')[1].Trim(), "d.M.yyyy H:mm",
            System.Globalization.CultureInfo.CreateSpecificCulture("cs-CZ"));
    }

    /// <summary>
    /// Defaults the range to today, from the start of the day to its end. RoundTotalResult starts
    /// with one empty Result, so Results is not empty before any round is loaded.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        Js = new JS(JsInterop);
        DateFrom = GlobalFunctions.GetStartOfDay(DateTime.Now);
        DateTo = GlobalFunctions.GetEndOfDay(DateTime.Now);
        GamesList = new List<Game>();
        CasinosList = new List<BendStats_casino>();
        BendStats_Session_Rounds = new List<RoundPlus>();
        GameNameSelect = "";
        CasinoNameSelect = 0;
        SessionSelect = "";
        PlayerSelect = "";
        PlayerSelectString = "";
        RoundCardTotalResult = new CardTotalResult();
        RoundRouletteTotalResult = new RouletteTotalResult();
        RoundTotalResult = new TotalResultWithMemory();
        RoundTotalResult.Results.Add(new Result());
        ChosenRoundNumber = -1;
        BendStats_Sessions = new List<BendStats_session>();
        ChosenSessionId = "";
        ChosenRoundStarted = DateTime.Now;
        ChosenRoundConfirmed = DateTime.Now;
        ChosenSession = new BendStats_session();
        ChosenSessionDevice = new BendStats_session_device();
        ChosenSessionDeviceSet = false;
        // Yields so the component can render its initial defaults before the slower data load
        // starts.
        await Task.Yield();
        await RefreshDataBase().ConfigureAwait(false);

        //refresh data on close
        ModalService.OnClose += Reload;

        // The OnClose handler is added only after the first load; Dispose removes it.
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Deserializes the session's deviceInfo JSON and writes percentage shares into the existing
    /// ChosenSessionDevice object. Each on/off pair becomes on*100/(on+off); for example, on 3 and
    /// off 1 give 3*100f/4 = 75. A missing section or a zero total gives 0. When deviceInfo is null
    /// nothing is changed, and ChosenSessionDeviceSet keeps its previous value.
    /// </summary>
    private void UpdateChosenSessionDevice()
    {
        if (ChosenSession.deviceInfo != null)
        {
            var deviceInfo = JsonConvert.DeserializeObject<DeviceInfo>(ChosenSession.deviceInfo);
            if (deviceInfo.AccelerationInfo != null)
            {
                if ((deviceInfo.AccelerationInfo.on + deviceInfo.AccelerationInfo.off) > 0)
                {
                    ChosenSessionDevice.accelerate = (deviceInfo.AccelerationInfo.on * (float)100) /
                                                     (deviceInfo.AccelerationInfo.on + deviceInfo.AccelerationInfo.off);
                }
                else
                    ChosenSessionDevice.accelerate = 0;
            }
            else
                ChosenSessionDevice.accelerate = 0;

            if (deviceInfo.AutostartInfo != null)
            {
                if ((deviceInfo.AutostartInfo.on + deviceInfo.AutostartInfo.off) > 0)
                {
                    ChosenSessionDevice.autostart = (deviceInfo.AutostartInfo.on * (float)100) /
                                                    (deviceInfo.AutostartInfo.on + deviceInfo.AutostartInfo.off);
                }
                else
                    ChosenSessionDevice.autostart = 0;
            }
            else
                ChosenSessionDevice.autostart = 0;

            if (deviceInfo.SkipInfo != null)
            {
                if ((deviceInfo.SkipInfo.on + deviceInfo.SkipInfo.off) > 0)
                {
                    ChosenSessionDevice.skip = (deviceInfo.SkipInfo.on * (float)100) /
                                               (deviceInfo.SkipInfo.on + deviceInfo.SkipInfo.off);
                }
                else
                    ChosenSessionDevice.skip = 0;
            }
            else
                ChosenSessionDevice.skip = 0;

            // Jackpot wins are excluded from the return. Math.Round keeps two decimals, but the
            // (int) cast then drops them, so rtp holds a whole number. For example, win 150,
            // jackpotWin 0 and bet 200 give 75. A bet of 0 or less gives 0.
            if (ChosenSession.bet > 0)
                ChosenSessionDevice.rtp = (float)(int)Math.Round((double)(100 * (ChosenSession.win - ChosenSession.jackpotWin) / ChosenSession.bet), 2);
            else
                ChosenSessionDevice.rtp = 0;

            if (deviceInfo.StyleInfo != null)
            {
                if ((deviceInfo.StyleInfo.desktop + deviceInfo.StyleInfo.mobile_landscape +
                     deviceInfo.StyleInfo.mobile_portrait) > 0)
                {
                    // Each of the three styles gets its share of the combined count, multiplied by
                    // 100 before the division; for example, desktop 2 out of a total of 4 gives
                    // 50.
                    ChosenSessionDevice.desktop = (deviceInfo.StyleInfo.desktop * 100) / (deviceInfo.StyleInfo.desktop +
                        deviceInfo.StyleInfo.mobile_landscape + deviceInfo.StyleInfo.mobile_portrait);
                    ChosenSessionDevice.mobile_portrait = (deviceInfo.StyleInfo.mobile_portrait * 100) /
                                                          (deviceInfo.StyleInfo.desktop +
                                                           deviceInfo.StyleInfo.mobile_landscape +
                                                           deviceInfo.StyleInfo.mobile_portrait);
                    ChosenSessionDevice.mobile_landscape = (deviceInfo.StyleInfo.mobile_landscape * 100) /
                                                           (deviceInfo.StyleInfo.desktop +
                                                            deviceInfo.StyleInfo.mobile_landscape +
                                                            deviceInfo.StyleInfo.mobile_portrait);
                }
                else
                {
                    ChosenSessionDevice.desktop = 0;
                    ChosenSessionDevice.mobile_portrait = 0;
                    ChosenSessionDevice.mobile_landscape = 0;
                }
            }
            else
            {
                ChosenSessionDevice.desktop = 0;
                ChosenSessionDevice.mobile_portrait = 0;
                ChosenSessionDevice.mobile_landscape = 0;

            }

            // Set only when deviceInfo exists, which marks the device figures as filled.
            ChosenSessionDeviceSet = true;

        }
        
    }

    /// <summary>
    /// On first render only, wires the date range picker to its element, passing the current start
    /// date as yyyy-MM-dd, and initializes select controls. KnobStart runs after every render.
    /// </summary>
    protected override Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            Js.InitializeDateRange("daterange-btn-sessions", "selectedInterval",
                DateFrom.ToString("yyyy-MM-dd"));
            Js.InitializeSelect();
        }

        Js.KnobStart();
        return base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// Guid.Parse throws FormatException when ChosenSession.idSession is not a GUID string, for
    /// example while the empty default session is chosen.
    /// </summary>
    public async Task GetReplayLink(int? roundNumber)
    {
        ReplayLink = await API.GetReplayLink(Guid.Parse(ChosenSession.idSession), roundNumber).ConfigureAwait(false);
    }

    /// <summary>
    /// Runs under a loader: the games list is the played games followed by the multigames, then
    /// casinos and the filtered sessions are loaded. When sid is set, the session and its rounds
    /// are opened as well.
    /// </summary>
    private async Task RefreshDataBase()
    {
        using (await Js.ShowLoader())
        {
            GamesList = (await API.GetPlayedGames()
                .ConfigureAwait(false))
                .ToList();

            foreach (var game in await API.GetMultigames()
                .ConfigureAwait(false))
                GamesList.Add(game);

            CasinosList = (await API.GetCasinos()
                .ConfigureAwait(false)).ToList();

            BendStats_Sessions = (await API.GetSessionsStatistics
                    (DateFrom, DateTo, GameNameSelect, CasinoNameSelect, SessionSelect, PlayerSelect).ConfigureAwait(false))
                .ToList();

            if (!string.IsNullOrEmpty(sid))
            {
                ChosenSessionId = sid;
                // The session is fetched by id from GetOriginDay to now, not from the filtered
                // list, so a session outside the selected range still opens. An empty session is
                // the fallback when nothing is found.
                ChosenSession = (await API.GetSessionsStatistics(GlobalFunctions.GetOriginDay(), DateTime.Now,
                        null, 0, sid, null)
                    .ConfigureAwait(false)).FirstOrDefault() ?? new BendStats_session();
                UpdateChosenSessionDevice();
                BendStats_Session_Rounds = (await API.GetSessionRounds(sid).ConfigureAwait(false)).ToList();
                // A round is opened from the URL only when roundid parses as an integer from 1 up
                // to the round count. Otherwise the session widget is shown instead.
                if (int.TryParse(roundid, out _) && int.Parse(roundid) > 0 &&
                    int.Parse(roundid) <= BendStats_Session_Rounds.Count())
                {
                    await Js.WidgetExpand("widget-round");
                    await Js.WidgetCollapse("widget-session");
                    await Js.WidgetCollapse("widget-session-list");
                    // Turns the 1-based URL value into the zero-based RoundNumber; for example,
                    // roundid "3" selects RoundNumber 2.
                    ChosenRoundNumber = int.Parse(roundid) - 1;
                    var round = BendStats_Session_Rounds.FirstOrDefault(x => x.RoundNumber == ChosenRoundNumber) ??
                                new Round();
                    ChosenRound = round;
                    ChosenRoundStarted = round.Started;
                    ChosenRoundConfirmed = round.Confirmed;
                    ChosenRoundExternalId = round.ExternalId;
                    // A TableRoundNumber other than null or -1 marks a card round. Otherwise
                    // GameName decides: MiniRoulette and MiniRouletteVIP use the roulette model,
                    // and all other games use TotalResultWithMemory. This parsing is repeated in
                    // RoundDetail, so a change here must be made there too.
                    if (round.TableRoundNumber != null && round.TableRoundNumber != -1)
                        RoundCardTotalResult = JsonConvert.DeserializeObject<CardTotalResult>(round.Resultdata);
                    else
                    {
                        if ((string)JObject.Parse(round.Resultdata)["GameName"] != null &&
                            ((string)JObject.Parse(round.Resultdata)["GameName"] == ("MiniRoulette") ||
                             (string)JObject.Parse(round.Resultdata)["GameName"] == ("MiniRouletteVIP")))
                        {
                            RoundRouletteTotalResult = JsonConvert.DeserializeObject<RouletteTotalResult>(round.Resultdata,
                                new IReelActionConverter());
                            RoundRouletteTotalResult.GameName = (string)JObject.Parse(round.Resultdata)["GameName"];
                        }
                        else
                        {
                            RoundTotalResult = JsonConvert.DeserializeObject<TotalResultWithMemory>(round.Resultdata,
                                new IReelActionConverter());
                            RoundTotalResult.GameName = (string)JObject.Parse(round.Resultdata)["GameName"];
                            // Each part result of a result is processed before
                            // GetTotalFactorFromPartResults runs on that result.
                            foreach (Result result in RoundTotalResult.Results)
                            {
                                foreach (var partResult in result.PartResults)
                                    partResult.GetTotalFactorFromLines();
                                result.GetTotalFactorFromPartResults();
                            }
                        }
                    }

                    // This check runs after the branch above, card rounds included. The matrix is
                    // round-tripped through JSON text to convert the dynamic value into int[][].
                    if ((string)JObject.Parse(round.Resultdata)["GameName"] != null &&
                        (string)JObject.Parse(round.Resultdata)["GameName"] == ("Abrakadabra"))
                    {
                        dynamic roundResult = JsonConvert.DeserializeObject(round.Resultdata);
                        Console.WriteLine(JsonConvert.SerializeObject(roundResult.Results[0].PartResults[0].RyeMatrix));
                        Console.WriteLine(roundResult.Results[0].PartResults[0].RyeMatrix);
                        BonusMatrix = JsonConvert.DeserializeObject<int[][]>(JsonConvert.SerializeObject(roundResult.Results[0].PartResults[0].RyeMatrix));
                    }
                }
                else
                {
                    // A missing, non-numeric or out-of-range roundid shows the session widget
                    // instead of the round.
                    await Js.WidgetCollapse("widget-round");
                    await Js.WidgetExpand("widget-session");
                    await Js.WidgetCollapse("widget-session-list");
                }
            }

            // InvokeAsync puts StateHasChanged on the renderer's dispatcher, which matters because
            // the awaits above use ConfigureAwait(false).
            InvokeAsync(StateHasChanged).SafeFireAndForget();
        }
    }

    /// <summary>
    /// Fits the parameterless OnClose event and reruns the full load, including the sid and roundid
    /// handling.
    /// </summary>
    private async void Reload() => await RefreshDataBase();

    /// <summary>
    /// Removes the handler added in OnInitializedAsync, so the service no longer calls back into
    /// this page.
    /// </summary>
    public void Dispose() => ModalService.OnClose -= Reload;

    /// <summary>
    /// Restores the selection state to the same defaults OnInitializedAsync sets, then moves to the
    /// bare list URL, which clears sid and roundid.
    /// </summary>
    public async Task CloseAndDeleteOthers()
    {
        await Js.WidgetCollapse("widget-round");
        await Js.WidgetCollapse("widget-session");
        ChosenSession = new BendStats_session();
        ChosenSessionDevice = new BendStats_session_device();
        BendStats_Session_Rounds = new List<RoundPlus>();
        ChosenSessionId = "";
        ChosenRoundNumber = -1;
        RoundTotalResult = new TotalResultWithMemory();
        RoundCardTotalResult = new CardTotalResult();
        RoundRouletteTotalResult = new RouletteTotalResult();
        ChosenRoundStarted = DateTime.Now;
        ChosenRoundConfirmed = DateTime.Now;
        ChosenSessionDeviceSet = false;
        ReplayLink = "";
        NavigateToSessions();
    }

    public async Task ShowTooManySessionsMessage()
    {
        await ModalService.ShowMessage("Showing 1000 newest sessions.",
            "Selected parameters are too general. For later sessions please set up filters.").ConfigureAwait(false);
    }

    /// <summary>
    /// The typed player text is resolved to an id before the query. When ExternalId is filled, the
    /// session that holds that round is found and used; if the lookup fails, the value falls back
    /// to SessionSelect.
    /// </summary>
    public async Task RefreshData()
    {
        using (await Js.ShowLoader())
        {
            PlayerSelect = await API.GetSelectedPlayerId(PlayerSelectString);
            // A typed round external id is resolved to the session that holds the round.
            var session = string.IsNullOrEmpty(ExternalId) ? SessionSelect : (await API.TranslateExternalId(ExternalId))?.Sid ?? SessionSelect;

            BendStats_Sessions = (await API.GetSessionsStatistics
                    (DateFrom, DateTo, GameNameSelect, CasinoNameSelect, session, PlayerSelect)
                .ConfigureAwait(false))
                .ToList();
        }

        // More than 1000 rows without a sid shows the message and drops exactly one row, the last;
        // if 1001 rows are returned, 1000 remain, which matches the message.
        if (BendStats_Sessions.Count() > 1000 && string.IsNullOrEmpty(sid))
        {
            InvokeAsync(ShowTooManySessionsMessage).SafeFireAndForget();
            BendStats_Sessions.RemoveAt(BendStats_Sessions.Count - 1);
        }

        ReplayLink = "";
        InvokeAsync(StateHasChanged).SafeFireAndForget();
    }

    /// <summary>
    /// roundNumber is written as given; RoundDetail passes its zero-based number plus 1.
    /// </summary>
    protected void NavigateToRound(string idSession, int roundNumber)
    {
        NavigationManager.NavigateTo("/sessionsClosed/" + idSession + "/" + roundNumber, false, false);
    }

    protected void NavigateToSession(string idSession)
    {
        NavigationManager.NavigateTo("/sessionsClosed/" + idSession, false, false);
    }

    protected void NavigateToSessions()
    {
        NavigationManager.NavigateTo("/sessionsClosed", false, false);
    }

    /// <summary>
    /// The session is taken from the already loaded BendStats_Sessions, so it must come from the
    /// current list; an id not in that list gives an empty session. Only the rounds are fetched
    /// from the API.
    /// </summary>
    public async Task SessionDetail(string idSession)
    {
        await Js.WidgetCollapse("widget-round");
        await Js.WidgetExpand("widget-session");
        await Js.WidgetCollapse("widget-session-list");

        using (await Js.ShowLoader())
        {
            ChosenSessionId = idSession;
            ChosenSession = BendStats_Sessions.FirstOrDefault<BendStats_session>(x => x.idSession == ChosenSessionId)
                            ?? new BendStats_session();
            UpdateChosenSessionDevice();
            ReplayLink = "";
            BendStats_Session_Rounds = (await API.GetSessionRounds(idSession).ConfigureAwait(false)).ToList();


            InvokeAsync(StateHasChanged)
                .SafeFireAndForget();
            // Navigating updates sid in the URL after the state above is set.
            NavigateToSession(idSession);
        }
    }

    /// <summary>
    /// roundNumber is zero-based; the URL receives roundNumber + 1, which matches the roundid
    /// handling in RefreshDataBase.
    /// </summary>
    public async Task RoundDetail(int roundNumber)
    {
        ChosenRoundNumber = roundNumber;

        var round = BendStats_Session_Rounds.FirstOrDefault(x => x.RoundNumber == roundNumber) ?? new Round();
        ChosenRound = round;
        ChosenRoundStarted = round.Started;
        ChosenRoundConfirmed = round.Confirmed;
        ChosenRoundExternalId = round.ExternalId;
        
        if (round.TableRoundNumber != null && round.TableRoundNumber != -1)
            RoundCardTotalResult = JsonConvert.DeserializeObject<CardTotalResult>(round.Resultdata);
        else
        {
            if ((string)JObject.Parse(round.Resultdata)["GameName"] != null &&
                ((string)JObject.Parse(round.Resultdata)["GameName"] == ("MiniRoulette") ||
                 (string)JObject.Parse(round.Resultdata)["GameName"] == ("MiniRouletteVIP")))
            {
                RoundRouletteTotalResult = JsonConvert.DeserializeObject<RouletteTotalResult>(round.Resultdata,
                    new IReelActionConverter());
                RoundRouletteTotalResult.GameName = (string)JObject.Parse(round.Resultdata)["GameName"];
            }
            else
            {
                RoundTotalResult = JsonConvert.DeserializeObject<TotalResultWithMemory>(round.Resultdata,
                    new IReelActionConverter());
                RoundTotalResult.GameName = (string)JObject.Parse(round.Resultdata)["GameName"];
                foreach (var result in RoundTotalResult.Results)
                {
                    foreach (var partResult in result.PartResults)
                        partResult.GetTotalFactorFromLines();
                    result.GetTotalFactorFromPartResults();
                }
            }
        }

        // Unlike the same check in RefreshDataBase, there is no null guard here; a null GameName
        // simply does not equal the string.
        if ((string)JObject.Parse(round.Resultdata)["GameName"] == ("Abrakadabra"))
        {
            dynamic roundResult = JsonConvert.DeserializeObject(round.Resultdata);
            BonusMatrix = JsonConvert.DeserializeObject<int[][]>(JsonConvert.SerializeObject(roundResult.Results[0].PartResults[0].RyeMatrix));
        }

        ReplayLink = "";
        NavigateToRound(ChosenSessionId, roundNumber + 1);

        await Js.WidgetExpand("widget-round");
        await Js.WidgetCollapse("widget-session");
        await Js.WidgetCollapse("widget-session-list");
    }

    /// <summary>
    /// Requests a replay link for the chosen round and sends the browser to it. Guid.Parse needs a
    /// GUID idSession, as in GetReplayLink.
    /// </summary>
    public async Task RoundReplay()
    {
        if (ChosenRoundNumber != null)
        {
            // TimeSpan.FromMinutes(15).TotalSeconds gives a link lifetime of 900 seconds.
            var request = new GetReplayLinkRequest
            {
                LinkValiditySeconds = (int)TimeSpan.FromMinutes(15).TotalSeconds,
                RoundNumber = ChosenRoundNumber.Value,
                SessionId = Guid.Parse(ChosenSession.idSession),
                HideCredit = false
            };
            var response = await API.GetReplayLink(request).ConfigureAwait(false);

            NavigationManager.NavigateTo(response.ReplayLink, false, false);
        }
    }
}
