/*
 * Backs an admin page that lists active game sessions for a date range and drills into one session
 * and then one of its rounds. RefreshDataBase loads games, casinos and sessions, then uses the sid
 * and roundid route parameters to open a session or round directly. SessionDetail and RoundDetail
 * do the same steps from clicks, and the Navigate helpers write the choice back into the address.
 * The Chosen* properties and the three Round*Result objects are shared state that the drill-down
 * steps fill and CloseAndDeleteOthers resets. Every data load ends by queuing StateHasChanged
 * through InvokeAsync, because awaits use ConfigureAwait(false) and may resume off the renderer's
 * context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BRIVATIA.Games.Abstractions;
using Belvarel.Blazor.Components;
using Microsoft.AspNetCore.Components;
using System.Globalization;
using BRIVATIA.Bend.Database.Model;
using BRIVATIA.Bend.Shared.Models;
using BRIVATIA.Bend.Admin.JsonConverters;
using AsyncAwaitBestPractices;

namespace BRIVATIA.Bend.Admin.Pages
{
    public class SessionsOpenPage : ComponentBase, IDisposable
    {
        /// <summary>
        /// Backing field for SelectedInterval, whose setter also reparses DateFrom and DateTo from
        /// the new value.
        /// </summary>
        private string _selectedInterval;

        [Inject]
        protected NavigationManager NavigationManager { get; set; }

        [Inject]
        protected API API { get; set; }

        [Inject]
        protected Microsoft.JSInterop.IJSRuntime JsInterop { get; set; }

        [Inject]
        protected ModalService ModalService { get; set; }

        public List<BendStats_session> BendStats_Sessions { get; private set; }

        public List<RoundPlus> BendStats_Session_Rounds { get; private set; }

        public RouletteTotalResult RoundRouletteTotalResult { get; set; }

        public List<Game> GamesList { get; set; }

        public List<BendStats_casino> CasinosList { get; set; }

        /// <summary>
        /// Session id taken from the address; when set, RefreshDataBase opens that session on load.
        /// </summary>
        [Parameter]
        public string sid { get; set; }

        /// <summary>
        /// Round number from the address, 1-based, used only together with sid.
        /// </summary>
        [Parameter]
        public string roundid { get; set; }

        private JS Js { get; set; }

        public DateTime DateFrom { get; set; }

        public DateTime DateTo { get; set; }

        public TotalResultWithMemory RoundTotalResult { get; set; }

        public CardTotalResult RoundCardTotalResult { get; set; }

        public string GameNameSelect { get; set; }

        public int CasinoNameSelect { get; set; }

        public string SessionSelect { get; set; }

        public string PlayerSelect { get; set; }

        public string PlayerSelectString { get; set; }

        protected override async Task OnInitializedAsync()
        {
            Js = new JS(JsInterop);

            // The default window runs from the start of yesterday to the end of today.
            DateFrom = DateTime.Now.AddDays(-1).GetStartOfDay();
            DateTo = DateTime.Now.GetEndOfDay();

            GamesList = new List<Game>();
            CasinosList = new List<BendStats_casino>();
            BendStats_Session_Rounds = new List<RoundPlus>();

            GameNameSelect = "";
            CasinoNameSelect = 0;
            SessionSelect = "";
            PlayerSelect = "";
            PlayerSelectString = "";

            RoundTotalResult = new TotalResultWithMemory();
            RoundRouletteTotalResult = new RouletteTotalResult();
            RoundCardTotalResult = new CardTotalResult();

            // Holds one empty result, so Results is not empty before any round is loaded.
            RoundTotalResult.Results.Add(new Result());

            // -1 marks that no round is chosen; CloseAndDeleteOthers restores the same value.
            ChosenRoundNumber = -1;
            ChosenSessionId = "";
            ChosenRoundStarted = DateTime.Now;
            ChosenRoundConfirmed = DateTime.Now;
            ChosenSession = new BendStats_session();

            // Yields before loading so that the component can render once with the empty defaults
            // set above.
            await Task.Yield();
            await RefreshDataBase().ConfigureAwait(false);

            // Subscribed only after the first load; Dispose removes the handler so closed modals
            // stop refreshing this page.
            ModalService.OnClose += Reload;

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Returns the page to the plain session list by collapsing the detail widgets, clearing
        /// every chosen session and round value and navigating to the list address.
        /// </summary>
        public async Task CloseAndDeleteOthers()
        {
            await Js.WidgetCollapse("widget-round");
            await Js.WidgetCollapse("widget-session");
            
            ChosenSession = new BendStats_session();
            BendStats_Session_Rounds = new List<RoundPlus>();

            ChosenSessionId = "";
            ChosenRoundNumber = -1;

            RoundTotalResult = new TotalResultWithMemory();
            RoundCardTotalResult = new CardTotalResult();
            RoundRouletteTotalResult = new RouletteTotalResult();
            
            ChosenRoundStarted = DateTime.Now;
            ChosenRoundConfirmed = DateTime.Now;

            NavigateToSessions();
        }

        protected override Task OnAfterRenderAsync(bool firstRender)
        {
            // The date range picker and selects are set up once, after the first render has
            // created their elements.
            if (firstRender)
            {
                Js.InitializeDateRange("daterange-btn-sessions-open", "selectedInterval", DateFrom.ToString("yyyy-MM-dd"));
                Js.InitializeSelect();
            }

            return base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// Loads lookup lists and sessions, then restores the session or round named in the
        /// address. The loader stays shown until the method ends, because of the using declaration.
        /// </summary>
        private async Task RefreshDataBase()
        {
            using var loader = await Js.ShowLoader();

            GamesList = await API.GetPlayedGames().ConfigureAwait(false);
            var multigames = await API.GetMultigames().ConfigureAwait(false);
            foreach (var multigame in multigames)
            {
                // Multigames are appended after the played games, so both appear in one list.
                GamesList.Add(multigame);
            }

            CasinosList = await API.GetCasinos().ConfigureAwait(false);

            // Sessions are filtered by the date window and the current game, session and player
            // selections.
            BendStats_Sessions = await API.GetSessionsActive(DateFrom, DateTo, GameNameSelect, SessionSelect, PlayerSelect).ConfigureAwait(false);

            if (!string.IsNullOrEmpty(sid))
            {
                ChosenSessionId = sid;
                // If sid is not among the loaded active sessions, an empty session is used instead
                // of null, and its totals below are still filled from its rounds.
                ChosenSession = BendStats_Sessions.FirstOrDefault(x => x.idSession == ChosenSessionId) ?? new BendStats_session();

                BendStats_Session_Rounds = await API.GetSessionRounds(sid).ConfigureAwait(false);
                // Totals are recomputed from the loaded rounds and replace whatever the session
                // list held.
                ChosenSession.rounds = BendStats_Session_Rounds.Count();
                ChosenSession.bet = BendStats_Session_Rounds.Sum(x => x.Bet);
                ChosenSession.win = BendStats_Session_Rounds.Sum(x => x.Win);
                ChosenSession.jackpotWin = BendStats_Session_Rounds.Sum(x => x.JackpotWin);

                // The round from the address is used only if it parses as an integer from 1 up to
                // the session's round count. For example, "3" in a session of three rounds is
                // accepted and becomes ChosenRoundNumber 2.
                if (int.TryParse(roundid, out _) && int.Parse(roundid) > 0 && int.Parse(roundid) <= BendStats_Session_Rounds.Count())
                {
                    // Shows only the round widget when opening a round straight from the address.
                    await Js.WidgetExpand("widget-round");
                    await Js.WidgetCollapse("widget-session");
                    await Js.WidgetCollapse("widget-session-list");

                    ChosenRoundNumber = int.Parse(roundid) - 1; // rounds in the address are 1-based, 0-based in code

                    // RoundNumber is 0-based here; a missing round yields an empty Round.
                    Round round = BendStats_Session_Rounds.FirstOrDefault(x => x.RoundNumber == ChosenRoundNumber) ?? new Round();
                    ChosenRound = round;

                    ChosenRoundStarted = round.Started;
                    ChosenRoundConfirmed = round.Confirmed;

                    // Rounds with a table round number are read as card results. MiniRoulette and
                    // MiniRouletteVIP are read as roulette results. Any other game is read as a
                    // reel result. Only the result object for the matching branch is replaced.
                    if (round.TableRoundNumber is not null)
                    {
                        RoundCardTotalResult = JsonConvert.DeserializeObject<CardTotalResult>(round.Resultdata);
                    }
                    else if (JObject.Parse(round.Resultdata)["GameName"] is not null &&
                            (JObject.Parse(round.Resultdata)["GameName"].ToString() == "MiniRoulette" ||
                            JObject.Parse(round.Resultdata)["GameName"].ToString() == "MiniRouletteVIP"))
                    {
                        RoundRouletteTotalResult = JsonConvert.DeserializeObject<RouletteTotalResult>(round.Resultdata, new IReelActionConverter());
                        RoundRouletteTotalResult.GameName = JObject.Parse(round.Resultdata)["GameName"].ToString();
                    }
                    else
                    {
                        // The custom converter is passed for the reel and roulette results, but
                        // not for card results.
                        RoundTotalResult = JsonConvert.DeserializeObject<TotalResultWithMemory>(round.Resultdata, new IReelActionConverter());

                        RoundTotalResult.GameName = JObject.Parse(round.Resultdata)["GameName"].ToString();

                        // Each part result's factor is computed before its result's factor; the
                        // result-level call comes after all of its part results.
                        foreach (var result in RoundTotalResult.Results)
                        {
                            foreach (var partResult in result.PartResults)
                            {
                                partResult.GetTotalFactorFromLines();
                            }
                            result.GetTotalFactorFromPartResults();
                        }
                    }
                }
                else
                {
                    // An absent or out-of-range roundid opens the session view instead of a round.
                    await Js.WidgetCollapse("widget-round");
                    await Js.WidgetExpand("widget-session");
                    await Js.WidgetCollapse("widget-session-list");
                }
            }

            // Queued rather than awaited, so the render runs on the renderer's context after the
            // data is set.
            InvokeAsync(StateHasChanged).SafeFireAndForget();
        }

        /// <summary>
        /// Called on each modal close and reloads all page data.
        /// </summary>
        private async void Reload() => await RefreshDataBase();

        public void Dispose() => ModalService.OnClose -= Reload;

        public async Task ShowTooManySessionsMessage()
        {
            await ModalService.ShowMessage("Showing 1000 newest sessions.", "Selected parameters are too general. For later sessions please set up filters.").ConfigureAwait(false);
        }

        /// <summary>
        /// Reruns the session query with the current filters. The player text is first turned into
        /// a player id, which replaces PlayerSelect.
        /// </summary>
        public async Task RefreshData()
        {
            using (var loader = await Js.ShowLoader())
            {
                PlayerSelect = await API.GetSelectedPlayerId(PlayerSelectString);

                BendStats_Sessions = await API.GetSessionsActive(DateFrom, DateTo, GameNameSelect, SessionSelect, PlayerSelect).ConfigureAwait(false);
            }

            // A count above 1000 shows the notice and drops one entry from the end; for example,
            // 1001 sessions become 1000.
            if (BendStats_Sessions.Count() > 1000)
            {
                InvokeAsync(ShowTooManySessionsMessage).SafeFireAndForget();
                BendStats_Sessions.RemoveAt(BendStats_Sessions.Count - 1);
            }

            InvokeAsync(StateHasChanged).SafeFireAndForget();
        }

        public DateTime ChosenRoundStarted { get; set; }

        public DateTime? ChosenRoundConfirmed { get; set; }

        /// <summary>
        /// Opens one session. The widgets switch before the loader is shown, then the session's
        /// rounds are fetched and its count, bet, win and jackpot totals are recomputed from them,
        /// as RefreshDataBase does.
        /// </summary>
        public async Task SessionDetail(string idSession)
        {
            await Js.WidgetCollapse("widget-round");
            await Js.WidgetExpand("widget-session");
            await Js.WidgetCollapse("widget-session-list");

            using var loader = await Js.ShowLoader();

            ChosenSessionId = idSession;
            // Falls back to an empty session when the id is not in the current list.
            ChosenSession = BendStats_Sessions.FirstOrDefault(x => x.idSession == ChosenSessionId) ?? new BendStats_session() ;

            BendStats_Session_Rounds = await API.GetSessionRounds(idSession).ConfigureAwait(false);
            ChosenSession.rounds = BendStats_Session_Rounds.Count();
            ChosenSession.bet = BendStats_Session_Rounds.Sum(x => x.Bet);
            ChosenSession.win = BendStats_Session_Rounds.Sum(x => x.Win);
            ChosenSession.jackpotWin = BendStats_Session_Rounds.Sum(x => x.JackpotWin);

            NavigateToSession(idSession);
        }

        /// <summary>
        /// Opens a round by its 0-based number from the already loaded rounds of the chosen
        /// session, with no new API call. It deserializes the round's Resultdata with the same
        /// three-way choice as RefreshDataBase, then switches widgets and updates the address.
        /// </summary>
        public async Task RoundDetail(int roundNumber)
        {
            ChosenRoundNumber = roundNumber;

            // A number with no matching round gives an empty Round, whose default values fill the
            // start and confirm times.
            Round round = this.BendStats_Session_Rounds.FirstOrDefault(x => x.RoundNumber == roundNumber) ?? new Round();
            ChosenRound = round;

            ChosenRoundStarted = round.Started;
            ChosenRoundConfirmed = round.Confirmed;

            if (round.TableRoundNumber is not null)
            {
                RoundCardTotalResult = JsonConvert.DeserializeObject<CardTotalResult>(round.Resultdata);
            }
            else if (JObject.Parse(round.Resultdata)["GameName"] is not null &&
                    (JObject.Parse(round.Resultdata)["GameName"].ToString() == "MiniRoulette" ||
                    JObject.Parse(round.Resultdata)["GameName"].ToString() == "MiniRouletteVIP"))
            {
                RoundRouletteTotalResult = JsonConvert.DeserializeObject<RouletteTotalResult>(round.Resultdata, new IReelActionConverter());
                RoundRouletteTotalResult.GameName = JObject.Parse(round.Resultdata)["GameName"].ToString();
            }
            else
            {
                RoundTotalResult = JsonConvert.DeserializeObject<TotalResultWithMemory>(round.Resultdata, new IReelActionConverter());

                RoundTotalResult.GameName = JObject.Parse(round.Resultdata)["GameName"].ToString();

                foreach (var result in RoundTotalResult.Results)
                {
                    foreach (var partResult in result.PartResults)
                    {
                        partResult.GetTotalFactorFromLines();
                    }
                    result.GetTotalFactorFromPartResults();
                }
            }

            await Js.WidgetExpand("widget-round");
            await Js.WidgetCollapse("widget-session");
            await Js.WidgetCollapse("widget-session-list");

            // The address carries roundNumber + 1, which RefreshDataBase reverses; for example,
            // round 0 becomes /sessionsOpen/{id}/1 and reloads as ChosenRoundNumber 0.
            NavigateToRound(ChosenSessionId, roundNumber + 1); // + 1 because we write 1-based rounds in modal but 0-based in code
        }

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
        /// Expects two times joined by '-', each in the form d.M.yyyy H:mm, and parsed with cs-CZ
        /// culture. A value with no '-' makes the index [1] throw, and any other format makes
        /// ParseExact throw.
        /// </summary>
        public void IntervalChanged(string interval)
        {
            DateFrom = DateTime.ParseExact(interval.Split('-')[0].Trim(), "d.M.yyyy H:mm", CultureInfo.CreateSpecificCulture("cs-CZ"));
            DateTo = DateTime.ParseExact(interval.Split('-')[1].Trim(), "d.M.yyyy H:mm", CultureInfo.CreateSpecificCulture("cs-CZ"));
        }

        public string ChosenSessionId { get; set; }

        public BendStats_session ChosenSession { get; set; }

        public Round ChosenRound { get; set; }

        public int? ChosenRoundNumber { get; set; }

        /// <summary>
        /// Client-side navigation (forceLoad false) that adds a history entry (replace false); the
        /// other two helpers behave the same.
        /// </summary>
        protected void NavigateToRound(string idSession, int roundNumber)
        {
            NavigationManager.NavigateTo("/sessionsOpen/" + idSession + "/" + roundNumber, false, false);
        }

        protected void NavigateToSession(string idSession)
        {
            NavigationManager.NavigateTo("/sessionsOpen/" + idSession, false, false);
        }

        protected void NavigateToSessions()
        {
            NavigationManager.NavigateTo("/sessionsOpen", false, false);
        }

    }
}
