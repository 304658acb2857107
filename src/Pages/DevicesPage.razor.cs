/*
 * Blazor admin page code-behind that loads device and user-agent statistics for a date range,
 * chosen games, casino, session and player, then shows them as pie charts and top-ten tables.
 * OnInitializedAsync sets defaults and calls RefreshDataBase, which fills the game and casino
 * lists and then runs RefreshData. RefreshData fetches a device summary and agent rows from API,
 * copies device counts into the fixed-size Choice arrays, parses each agent through
 * UserAgentCache, and groups the results by browser, OS and device. Filter setters, the agent sort
 * selectors and modal closes rerun all or part of this pipeline, and each refresh ends by
 * re-rendering the page.
 */
using Microsoft.AspNetCore.Components;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using BRIVATIA.Bend.Shared.Models;
using BRIVATIA.Bend.Database.Model;
using Microsoft.JSInterop;
using System.IO.Compression;
using System.Globalization;
using AsyncAwaitBestPractices;
using Belvarel.Blazor.Components;
using UAParser;

namespace BRIVATIA.Bend.Admin.Pages
{
	public partial class DevicesPage : ComponentBase, IDisposable
	{
		/// <summary>
		/// Index order pairs with the Choice arrays filled in CalculateDataChoice: StyleLabels[0]
		/// "Desktop" labels ChoiceStyle[0], which is copied from StyleInfo.desktop.
		/// </summary>
		public string[] StyleLabels = new string[] { "Desktop", "Landscape", "Portrait" };
		public string[] OnOffLabels = new string[] { "On", "Off" };
		/// <summary>
		/// Four entries, matching the four slots of ChoiceQuality and ChoiceBetQuality, in the
		/// order nhd, hd, fhd, uhd.
		/// </summary>
		public string[] QualityLabels = new string[] { "Nhd", "Hd", "Fhd", "Uhd" };
		public string[] ModeLabels = new string[] { "WebGL", "Canvas" };

		/// <summary>
		/// Picks which StatsSummary field orders the top-ten mobile and desktop agent tables in
		/// GetChosenAgents.
		/// </summary>
		public enum AgentSortType
		{
			Bet,
			Netto,
			Sessions,
			Spins,
		}
		public static List<string> RowColors = new()
		{
			"#00a65a",
			"#f56954",
			"#f39c12",
			"#17a2b8",
			"#8F62D3",
		};

		#region Injects
		[Inject]
		protected NavigationManager NavigationManager { get; set; } = null!;

		[Inject]
		protected API API { get; set; } = null!;

		[Inject]
		protected IJSRuntime JsInterop { get; set; } = null!;

		[Inject]
		protected ModalService ModalService { get; set; } = null!;

		[Inject]
		private UserAgentCache UserAgentCache { get; set; } = null!;
		/// <summary>
		/// Both values read through to UserAgentCache on every access, so each render shows the
		/// cache's current figures.
		/// </summary>
		protected TimeSpan AgentParseETA => UserAgentCache.GetParseETA();
		protected int AgentsToParseCount => UserAgentCache.GetToParseCount();
		#endregion

		#region Filter
		public List<Game>? GamesList { get; set; }
		public List<Game>? ChosenGames { get; set; }
		public List<BendStats_casino>? CasinosList { get; set; }

		/// <summary>
		/// Replaced on every RefreshData. CalculateDataChoice reads its sub-objects and skips any
		/// that are null.
		/// </summary>
		public DeviceInfo DeviceInfoChoice { get; set; } = null!;

		/// <summary>
		/// Agents holds the raw rows from API. AgentsParsed has one entry per row, in the same
		/// order, built with UserAgentCache.
		/// </summary>
		public List<AgentSummary>? Agents { get; set; }
		public List<AgentParsedSummary>? AgentsParsed { get; set; }

		public List<StatsSummary>? AgentsMobileSummary { get; set; }
		public List<StatsSummary>? AgentsDesktopSummary { get; set; }
		public List<StatsSummary>? TopDeviceMobileSummary { get; set; }
		public List<StatsSummary>? TopDeviceDesktopSummary { get; set; }

		/// <summary>
		/// After the first refresh these arrays always have five slots: up to four top groups plus
		/// one "Other" slot, as built by GetGraphArrayFromList.
		/// </summary>
		public int[] OSSummary { get; set; } = null!;
		public string[] OSSummaryLabels { get; set; } = null!;
		public int[] OSSummaryBet { get; set; } = null!;
		public string[] OSSummaryBetLabels { get; set; } = null!;

		public int[] BrowserSummary { get; set; } = null!;
		public string[] BrowserSummaryLabels { get; set; } = null!;
		public int[] BrowserSummaryBet { get; set; } = null!;
		public string[] BrowserSummaryBetLabels { get; set; } = null!;

		private JS Js { get; set; } = null!;
		#endregion

		#region Choices
		/// <summary>
		/// Holds every played game and multigame with its checkbox state. SetChosenGames reads the
		/// entries set to true.
		/// </summary>
		public Dictionary<Game, bool>? GamesValues { get; set; }
		public DateTime DateFrom { get; set; }
		public DateTime DateTo { get; set; }
		public string GameNameSelect { get; set; }
		public int CasinoNameSelect { get; set; }
		public string SessionSelect { get; set; }
		public string PlayerSelect { get; set; }
		public string PlayerSelectString { get; set; }
		private string? _selectedInterval = null;
		/// <summary>
		/// The setter parses the text at once through IntervalChanged but does not reload data. A
		/// null value, or text without '-', throws there.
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
		/// Sizes are fixed in OnInitializedAsync to match the label arrays: 3 for style, 4 for
		/// quality, 2 for each on/off pair. The Bet variants hold bet sums truncated to int.
		/// </summary>
		public int[] ChoiceStyle { get; set; } = null!;
		public int[] ChoiceBetStyle { get; set; } = null!;
		public int[] ChoiceAutostart { get; set; } = null!;
		public int[] ChoiceBetAutostart { get; set; } = null!;
		public int[] ChoiceMode { get; set; } = null!;
		public int[] ChoiceBetMode { get; set; } = null!;
		public int[] ChoiceQuality { get; set; } = null!;
		public int[] ChoiceBetQuality { get; set; } = null!;
		public int[] ChoiceAccelerate { get; set; } = null!;
		public int[] ChoiceBetAccelerate { get; set; } = null!;
		public int[] ChoiceSkip { get; set; } = null!;
		public int[] ChoiceBetSkip { get; set; } = null!;
		public int[] ChoiceSound { get; set; } = null!;
		public int[] ChoiceBetSound { get; set; } = null!;

		/// <summary>
		/// OnInitializedAsync writes this backing field directly. Going through AgentTypeSelect
		/// would call GetChosenAgents while AgentsParsed is still null, and Where on null throws.
		/// </summary>
		public AgentSortType chosenAgentType { get; set; }
		public string ChosenAgentTypeVisual { get; set; } = null!;
		/// <summary>
		/// The setter recomputes only the mobile table from the already parsed agents and makes no
		/// API call.
		/// </summary>
		public AgentSortType AgentTypeSelect
		{
			get { return chosenAgentType; }
			set
			{
				chosenAgentType = value;
				this.UpdateChosenAgentType();
			}
		}
		public AgentSortType chosenAgentTypeDesktop { get; set; }
		public string ChosenAgentTypeVisualDesktop { get; set; } = null!;
		/// <summary>
		/// Desktop counterpart of AgentTypeSelect. The setter recomputes only AgentsDesktopSummary.
		/// </summary>
		public AgentSortType AgentTypeSelectDesktop
		{
			get { return chosenAgentTypeDesktop; }
			set
			{
				chosenAgentTypeDesktop = value;
				this.UpdateChosenAgentTypeDesktop();
			}
		}
		#endregion

		/// <summary>
		/// Splits on '-' and parses part 0 as DateFrom and part 1 as DateTo, using the pattern
		/// "d.M.yyyy H:mm" with Czech culture. The pattern contains no '-', so the text must hold
		/// exactly one separator. The work is synchronous, and the method returns a completed task.
		/// </summary>
		public Task IntervalChanged(string? inter)
		{
			DateFrom = DateTime.ParseExact(inter.Split('-')[0].Trim(), "d.M.yyyy H:mm", CultureInfo.CreateSpecificCulture("cs-CZ"));
			DateTo = DateTime.ParseExact(inter.Split('-')[1].Trim(), "d.M.yyyy H:mm", CultureInfo.CreateSpecificCulture("cs-CZ"));
			return Task.CompletedTask;
		}

		/// <summary>
		/// Order matters. Js is created first because RefreshDataBase calls Js.ShowLoader. The
		/// collections must exist before RefreshDataBase adds to GamesValues. The OnClose handler
		/// is attached only after the first load completes.
		/// </summary>
		protected override async Task OnInitializedAsync()
		{
			Js = new(this.JsInterop);
			DateFrom = GlobalFunctions.GetOriginDay();
			DateTo = GlobalFunctions.GetEndOfDay(DateTime.Now);
			GamesList = new();
			ChosenGames = new();
			GamesValues = new();
			CasinosList = new();
			Agents = new();

			GameNameSelect = "";
			CasinoNameSelect = 0;
			SessionSelect = "";
			PlayerSelectString = "";

			DeviceInfoChoice = new();

			// Both tables start ordered by Spins. The backing fields are set so no sort runs yet.
			chosenAgentType = AgentSortType.Spins;
			chosenAgentTypeDesktop = AgentSortType.Spins;

			// Lengths match the label arrays so each pie chart gets as many values as labels.
			ChoiceStyle = new int[3];
			ChoiceBetStyle = new int[3];
			ChoiceAutostart = new int[2];
			ChoiceBetAutostart = new int[2];
			ChoiceMode = new int[2];
			ChoiceBetMode = new int[2];
			ChoiceQuality = new int[4];
			ChoiceBetQuality = new int[4];
			ChoiceAccelerate = new int[2];
			ChoiceBetAccelerate = new int[2];
			ChoiceSkip = new int[2];
			ChoiceBetSkip = new int[2];
			ChoiceSound = new int[2];
			ChoiceBetSound = new int[2];

			// Five empty placeholders so the view and charts have arrays before the first refresh
			// replaces them.
			BrowserSummaryLabels = new string[] { "", "", "", "", "" };
			BrowserSummary = new int[5];
			BrowserSummaryBetLabels = new string[] { "", "", "", "", "" };
			BrowserSummaryBet = new int[5];
			OSSummaryLabels = new string[] { "", "", "", "", "" };
			OSSummary = new int[5];
			OSSummaryBetLabels = new string[] { "", "", "", "", "" };
			OSSummaryBet = new int[5];

			await RefreshDataBase().ConfigureAwait(false);

			ModalService.OnClose += ModalService_OnClose;

			await base.OnInitializedAsync();
		}

		/// <summary>
		/// Each modal close reloads all statistics with the current filter values.
		/// </summary>
		private async void ModalService_OnClose() => await RefreshData();

		/// <summary>
		/// Detaches the handler so ModalService stops calling RefreshData on a disposed page.
		/// </summary>
		public void Dispose() => ModalService.OnClose -= ModalService_OnClose;

		public async Task SetChosenGames()
		{
			// The ToDictionary step only re-keys the true entries. The result is the checked games
			// in dictionary order, after which all statistics reload.
			this.ChosenGames = this.GamesValues.Where(i => i.Value == true).ToDictionary(i => i.Key, i => i.Value).Keys.ToList();
			await RefreshData().ConfigureAwait(false);
		}

		protected override Task OnAfterRenderAsync(bool firstRender)
		{
			// Runs only once, after the first render, when the page's markup already exists.
			// DateFrom is passed as yyyy-MM-dd.
			if (firstRender)
			{
				Js.InitializeDateRange("daterange-btn-sessions", "selectedInterval", DateFrom.ToString("yyyy-MM-dd"));
				Js.InitializeSelect();
			}
			return base.OnAfterRenderAsync(firstRender);
		}

		/// <summary>
		/// Copies counts from each non-null sub-object into its Choice arrays. A null count becomes
		/// 0, and bet values are cast to int, dropping any fraction. When a sub-object is null, its
		/// arrays keep the values from the previous refresh, because nothing clears them.
		/// </summary>
		private void CalculateDataChoice()
		{
			if (DeviceInfoChoice.StyleInfo != null)
			{
				this.ChoiceStyle[0] = DeviceInfoChoice.StyleInfo.desktop.GetValueOrDefault();
				this.ChoiceStyle[1] = DeviceInfoChoice.StyleInfo.mobile_landscape.GetValueOrDefault();
				this.ChoiceStyle[2] = DeviceInfoChoice.StyleInfo.mobile_portrait.GetValueOrDefault();

				this.ChoiceBetStyle[0] = (int)DeviceInfoChoice.StyleInfo.desktop_bet.GetValueOrDefault();
				this.ChoiceBetStyle[1] = (int)DeviceInfoChoice.StyleInfo.mobile_landscape_bet.GetValueOrDefault();
				this.ChoiceBetStyle[2] = (int)DeviceInfoChoice.StyleInfo.mobile_portrait_bet.GetValueOrDefault();
			}
			if (DeviceInfoChoice.AutostartInfo != null)
			{
				this.ChoiceAutostart[0] = DeviceInfoChoice.AutostartInfo.on.GetValueOrDefault();
				this.ChoiceAutostart[1] = DeviceInfoChoice.AutostartInfo.off.GetValueOrDefault();

				this.ChoiceBetAutostart[0] = (int)DeviceInfoChoice.AutostartInfo.on_bet.GetValueOrDefault();
				this.ChoiceBetAutostart[1] = (int)DeviceInfoChoice.AutostartInfo.off_bet.GetValueOrDefault();
			}
			if (DeviceInfoChoice.ModeInfo != null)
			{
				this.ChoiceMode[0] = DeviceInfoChoice.ModeInfo.webgl.GetValueOrDefault();
				this.ChoiceMode[1] = DeviceInfoChoice.ModeInfo.canvas.GetValueOrDefault();

				this.ChoiceBetMode[0] = (int)DeviceInfoChoice.ModeInfo.webgl_bet.GetValueOrDefault();
				this.ChoiceBetMode[1] = (int)DeviceInfoChoice.ModeInfo.canvas_bet.GetValueOrDefault();
			}
			if (DeviceInfoChoice.QualityInfo != null)
			{
				this.ChoiceQuality[0] = DeviceInfoChoice.QualityInfo.nhd.GetValueOrDefault();
				this.ChoiceQuality[1] = DeviceInfoChoice.QualityInfo.hd.GetValueOrDefault();
				this.ChoiceQuality[2] = DeviceInfoChoice.QualityInfo.fhd.GetValueOrDefault();
				this.ChoiceQuality[3] = DeviceInfoChoice.QualityInfo.uhd.GetValueOrDefault();

				this.ChoiceBetQuality[0] = (int)DeviceInfoChoice.QualityInfo.nhd_bet.GetValueOrDefault();
				this.ChoiceBetQuality[1] = (int)DeviceInfoChoice.QualityInfo.hd_bet.GetValueOrDefault();
				this.ChoiceBetQuality[2] = (int)DeviceInfoChoice.QualityInfo.fhd_bet.GetValueOrDefault();
				this.ChoiceBetQuality[3] = (int)DeviceInfoChoice.QualityInfo.uhd_bet.GetValueOrDefault();
			}
			if (DeviceInfoChoice.AccelerationInfo != null)
			{
				this.ChoiceAccelerate[0] = DeviceInfoChoice.AccelerationInfo.on.GetValueOrDefault();
				this.ChoiceAccelerate[1] = DeviceInfoChoice.AccelerationInfo.off.GetValueOrDefault();

				this.ChoiceBetAccelerate[0] = (int)DeviceInfoChoice.AccelerationInfo.on_bet.GetValueOrDefault();
				this.ChoiceBetAccelerate[1] = (int)DeviceInfoChoice.AccelerationInfo.off_bet.GetValueOrDefault();
			}
			if (DeviceInfoChoice.SkipInfo != null)
			{
				this.ChoiceSkip[0] = DeviceInfoChoice.SkipInfo.on.GetValueOrDefault();
				this.ChoiceSkip[1] = DeviceInfoChoice.SkipInfo.off.GetValueOrDefault();

				this.ChoiceBetSkip[0] = (int)DeviceInfoChoice.SkipInfo.on_bet.GetValueOrDefault();
				this.ChoiceBetSkip[1] = (int)DeviceInfoChoice.SkipInfo.off_bet.GetValueOrDefault();
			}
			if (DeviceInfoChoice.SoundInfo != null)
			{
				this.ChoiceSound[0] = DeviceInfoChoice.SoundInfo.on.GetValueOrDefault();
				this.ChoiceSound[1] = DeviceInfoChoice.SoundInfo.off.GetValueOrDefault();

				this.ChoiceBetSound[0] = (int)DeviceInfoChoice.SoundInfo.on_bet.GetValueOrDefault();
				this.ChoiceBetSound[1] = (int)DeviceInfoChoice.SoundInfo.off_bet.GetValueOrDefault();
			}
		}

		/// <summary>
		/// Makes 18 awaited calls in sequence. Each pairs a label array with a data array of the
		/// same length and a chart name string.
		/// </summary>
		private async Task InitializeChoiceGraphs()
		{
			await this.Js.InitializePieChart(StyleLabels, ChoiceStyle, "pieChartStyle");
			await this.Js.InitializePieChart(StyleLabels, ChoiceBetStyle, "pieChartBetStyle");

			await this.Js.InitializePieChart(OnOffLabels, ChoiceAutostart, "pieChartAutostart");
			await this.Js.InitializePieChart(OnOffLabels, ChoiceBetAutostart, "pieChartBetAutostart");

			await this.Js.InitializePieChart(ModeLabels, ChoiceMode, "pieChartMode");
			await this.Js.InitializePieChart(ModeLabels, ChoiceBetMode, "pieChartBetMode");

			await this.Js.InitializePieChart(QualityLabels, ChoiceQuality, "pieChartQuality");
			await this.Js.InitializePieChart(QualityLabels, ChoiceBetQuality, "pieChartBetQuality");

			await this.Js.InitializePieChart(OnOffLabels, ChoiceAccelerate, "pieChartAccelerate");
			await this.Js.InitializePieChart(OnOffLabels, ChoiceBetAccelerate, "pieChartBetAccelerate");

			await this.Js.InitializePieChart(OnOffLabels, ChoiceSkip, "pieChartSkip");
			await this.Js.InitializePieChart(OnOffLabels, ChoiceBetSkip, "pieChartBetSkip");

			await this.Js.InitializePieChart(OnOffLabels, ChoiceSound, "pieChartSound");
			await this.Js.InitializePieChart(OnOffLabels, ChoiceBetSound, "pieChartBetSound");

			await this.Js.InitializePieChart(BrowserSummaryLabels, BrowserSummary, "pieChartBrowser");
			await this.Js.InitializePieChart(BrowserSummaryBetLabels, BrowserSummaryBet, "pieChartBetBrowser");

			await this.Js.InitializePieChart(OSSummaryLabels, OSSummary, "pieChartOS");
			await this.Js.InitializePieChart(OSSummaryBetLabels, OSSummaryBet, "pieChartBetOS");
		}

		/// <summary>
		/// Groups parsed agents by the key from getPropClient and sums spins, bet, win, netto and
		/// sessions per group, then orders the groups by getProp, largest first. For example, two
		/// Chrome rows with 10 and 5 spins become one row, Key "Chrome", Spins 15.
		/// </summary>
		private List<StatsSummary> GetGroupedSummary(List<AgentParsedSummary> parsedAgents, Func<StatsSummary, IComparable?> getProp, Func<AgentParsedSummary, IComparable?> getPropClient)
		{
			return parsedAgents.GroupBy(agent => getPropClient.Invoke(agent), (key, agents) => new StatsSummary { Key = key.ToString(), Spins = agents.Sum(x => x.Spins), Bet = agents.Sum(x => x.Bet), Win = agents.Sum(x => x.Win), Netto = agents.Sum(x => x.Netto), Sessions = agents.Sum(x => x.Sessions) })
				.OrderByDescending(x => getProp.Invoke(x)).ToList();
		}
		/// <summary>
		/// Same grouping as GetGroupedSummary without sorting. Groups come out in the order their
		/// key first appears, and GetChosenAgents sorts them afterwards.
		/// </summary>
		private List<StatsSummary> GetGroupedSummaryNoOrder(List<AgentParsedSummary> parsedAgents, Func<AgentParsedSummary, IComparable?> getPropClient)
		{
			return parsedAgents.GroupBy(agent => getPropClient.Invoke(agent), (key, agents) => new StatsSummary { Key = key.ToString(), Spins = agents.Sum(x => x.Spins), Bet = agents.Sum(x => x.Bet), Win = agents.Sum(x => x.Win), Netto = agents.Sum(x => x.Netto), Sessions = agents.Sum(x => x.Sessions) })
				.ToList();
		}
		/// <summary>
		/// Fills up to four leading entries, then puts "Other" at index count. With values 50, 30,
		/// 10, 5, 3, 2 the result is [50, 30, 10, 5, 5]. With two entries it is [a, b, 0, 0, 0],
		/// with "Other" at index 2. An empty list gives [0, 0, 0, 0, 0] with "Other" at index 0.
		/// </summary>
		private (int[], string[]) GetGraphArrayFromList(List<StatsSummary> summaryList, Func<StatsSummary, float?> getProp)
		{
			int[] graph = new int[5];
			string[] labels = new string[] { "", "", "", "", "" };
			var count = Math.Min(4, summaryList.Count());
			for (int i = 0; i < count; i++)
			{
				graph[i] = (int)getProp.Invoke(summaryList.ElementAt(i)).Value;
				labels[i] = summaryList.ElementAt(i).Key;
			}
			// Total minus the first four leaves the remainder. Sum over nullable floats ignores
			// nulls and returns 0 for an empty list, so .Value has a value. The cast truncates the
			// result.
			graph[count] = (int)(summaryList.Select(x => getProp.Invoke(x)).Sum() - summaryList.Take(4).Select(x => getProp.Invoke(x)).Sum()).Value;
			labels[count] = "Other";
			return (graph, labels);
		}

		/// <summary>
		/// Loads the lists that do not depend on filters: played games, then multigames, then
		/// casinos. It then calls RefreshData, whose own loader runs nested inside this one.
		/// </summary>
		private async Task RefreshDataBase()
		{
			using (await Js.ShowLoader())
			{
				GamesList = await API.GetPlayedGames().ConfigureAwait(false);
				foreach (var g in GamesList)
				{
					GamesValues.Add(g, false);
				}
				// Multigames are appended after the played games, all unchecked. Dictionary.Add
				// throws if one equals a game already added.
				foreach (var g in await API.GetMultigames().ConfigureAwait(false))
				{
					GamesList.Add(g);
					GamesValues.Add(g, false);
				}
				this.CasinosList = await API.GetCasinos().ConfigureAwait(false);

				await RefreshData().ConfigureAwait(false);
			}
			// Off the renderer's context after ConfigureAwait(false), as in RefreshData.
			InvokeAsync(StateHasChanged).SafeFireAndForget();
		}

		#region Filter
		/// <summary>
		/// Order matters. PlayerSelect is resolved first because both summary calls take it.
		/// CalculateDataChoice must follow the new DeviceInfoChoice. AgentsParsed must exist before
		/// GetChosenAgents and the grouping calls read it.
		/// </summary>
		public async Task RefreshData()
		{
			using (await Js.ShowLoader())
			{
				PlayerSelect = await API.GetSelectedPlayerId(PlayerSelectString);

				DeviceInfoChoice = await API.GetSessionSummaryDevice(DateFrom, DateTo, ChosenGames, CasinoNameSelect, SessionSelect, PlayerSelect).ConfigureAwait(false);
				CalculateDataChoice();

				Agents = await API.GetAgentsSummary(DateFrom, DateTo, ChosenGames, CasinoNameSelect, SessionSelect, PlayerSelect).ConfigureAwait(false);

				// One parsed record per agent row. Parsing goes through the shared UserAgentCache.
				AgentsParsed = Agents.Select(x => new AgentParsedSummary(UserAgentCache, x.Agent, x.Spins, x.Bet, x.Win, x.Netto, x.Sessions)).ToList();

				AgentsMobileSummary = GetChosenAgents(true);
				AgentsDesktopSummary = GetChosenAgents(false);

				(int[] array, string[] labels) graphData;

				// Browser chart: groups by UA family and orders by spins, so the four browsers
				// with the most spins get their own slices. The bet variant below repeats this
				// with bet amounts.
				graphData = GetGraphArrayFromList(GetGroupedSummary(AgentsParsed, x => x.Spins, y => y.Client.UA.Family), x => x.Spins);
				BrowserSummary = graphData.array;
				BrowserSummaryLabels = graphData.labels;

				graphData = GetGraphArrayFromList(GetGroupedSummary(AgentsParsed, x => x.Bet, y => y.Client.UA.Family), x => x.Bet);
				BrowserSummaryBet = graphData.array;
				BrowserSummaryBetLabels = graphData.labels;

				// OS key is family, a space, then major version, so "Android" with major "12"
				// becomes "Android 12". Each OS version counts as a separate slice.
				graphData = GetGraphArrayFromList(GetGroupedSummary(AgentsParsed, x => x.Spins, y => y.Client.OS.Family + " " + y.Client.OS.Major), x => x.Spins);
				OSSummary = graphData.array;
				OSSummaryLabels = graphData.labels;

				graphData = GetGraphArrayFromList(GetGroupedSummary(AgentsParsed, x => x.Bet, y => y.Client.OS.Family + " " + y.Client.OS.Major), x => x.Bet);
				OSSummaryBet = graphData.array;
				OSSummaryBetLabels = graphData.labels;

				// Not awaited, so the loader can close and the page can re-render before every
				// chart call has finished.
				InitializeChoiceGraphs().SafeFireAndForget();
			}
			InvokeAsync(StateHasChanged).SafeFireAndForget();
		}

		/// <summary>
		/// Treats agents whose OS family is exactly "iOS" or "Android" as mobile and all others as
		/// desktop. Mobile keys add the device family, for example "iPhone_iOS 16_Mobile Safari".
		/// The method sorts by the selected field, keeps ten rows, and sets the matching label
		/// text. It needs AgentsParsed to be non-null.
		/// </summary>
		List<StatsSummary> GetChosenAgents(bool isMobile)
		{
			List<string> MobileAgents = new() { "iOS", "Android" };
			List<AgentParsedSummary> filteredList;
			List<StatsSummary> generatedList;
			var chosenAgent = isMobile ? chosenAgentType : chosenAgentTypeDesktop;
			if (isMobile)
			{
				filteredList = AgentsParsed.Where(ma => MobileAgents.Contains(ma.Client.OS.Family)).ToList();
				generatedList = GetGroupedSummaryNoOrder(filteredList, y => y.Client.Device.Family + "_" + y.Client.OS.Family + " " + y.Client.OS.Major + "_" + y.Client.UA.Family);
			}
			else
			{
				filteredList = AgentsParsed.Where(ma => !MobileAgents.Contains(ma.Client.OS.Family)).ToList();
				generatedList = GetGroupedSummaryNoOrder(filteredList, y => y.Client.OS.Family + " " + y.Client.OS.Major + "_" + y.Client.UA.Family);
			}
			switch (chosenAgent)
			{
				case AgentSortType.Netto:
					if (isMobile) ChosenAgentTypeVisual = "Netto"; else ChosenAgentTypeVisualDesktop = "Netto";
					return generatedList.OrderByDescending(x => x.Netto).Take(10).ToList();
				case AgentSortType.Sessions:
					if (isMobile) ChosenAgentTypeVisual = "Sessions"; else ChosenAgentTypeVisualDesktop = "Sessions";
					return generatedList.OrderByDescending(x => x.Sessions).Take(10).ToList();
				case AgentSortType.Bet:
					if (isMobile) ChosenAgentTypeVisual = "Bet"; else ChosenAgentTypeVisualDesktop = "Bet";
					return generatedList.OrderByDescending(x => x.Bet).Take(10).ToList();
				case AgentSortType.Spins:
					if (isMobile) ChosenAgentTypeVisual = "Spins"; else ChosenAgentTypeVisualDesktop = "Spins";
					return generatedList.OrderByDescending(x => x.Spins).Take(10).ToList();
			}
			// Reached only for a value outside the four named members. It returns an empty table
			// and leaves the label text unchanged.
			return new();
		}

		/// <summary>
		/// Rebuilds only the mobile table from the existing AgentsParsed, then re-renders through
		/// InvokeAsync.
		/// </summary>
		public void UpdateChosenAgentType()
		{
			AgentsMobileSummary = GetChosenAgents(true);
			InvokeAsync(StateHasChanged).SafeFireAndForget();
		}

		public void UpdateChosenAgentTypeDesktop()
		{
			AgentsDesktopSummary = GetChosenAgents(false);
			InvokeAsync(StateHasChanged).SafeFireAndForget();
		}
		#endregion

		/// <summary>
		/// Requests a re-render each time parameters are set.
		/// </summary>
		protected override void OnParametersSet()
		{
			InvokeAsync(this.StateHasChanged).SafeFireAndForget();
		}

		#region ParsedAgents
		/// <summary>
		/// Builds the same record as the Select in RefreshData, from one AgentSummary row.
		/// </summary>
		AgentParsedSummary toParsed(AgentSummary x)
		{
			return new(this.UserAgentCache, x.Agent, x.Spins, x.Bet, x.Win, x.Netto, x.Sessions);
		}
		#endregion
	}
}
