using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using BRIVATIA.Bend.Database.Model;
using BRIVATIA.Bend.Shared.Extensions;
using Belvarel.Blazor.Components.ChartJS;
using BRIVATIA.Bend.Admin.Shared;

namespace BRIVATIA.Bend.Admin.Pages
{
    /// <summary>
    /// Statistike pro jednotlive hry
    /// </summary>
    public partial class DevicesPage : ComponentBase
    {
        /// <summary>
        /// Fixed label lists; each must match the order of the counts that fill its chart, with
        /// "Unknown" last.
        /// </summary>
        public List<string> StyleLabels = new List<string> { "0", "1", "2", "3", "4", "5", "Unknown" };
        public List<string> OnOffLabels = new List<string> { "Off", "On", "Unknown" };
        public List<string> ModeLabels = new List<string> { "Normal", "Speed", "Unknown" };
        public List<string> QualityLabels = new List<string> { "High", "Medium", "Low", "Unknown" };
        /// <summary>
        /// Browser and OS labels come from the loaded data rather than being fixed.
        /// </summary>
        public List<string> BrowserSummaryLabels;
        public List<string> OSSummaryLabels;
        public List<string> BrowserSummaryBetLabels;
        public List<string> OSSummaryBetLabels;


        /// <summary>
        /// Initializace
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            GamesList = (await API.GetAllGames()).OrderBy(u => u.Name).ToList();
            CasinosList = await API.GetAllCasinos();
            // Every game starts unchecked, and each one gets a key so the modal can index it.
            GamesValues = GamesList.ToDictionary(u => u, u => false);
            AgentsData = (await API.GetDevices());
            // One empty OS entry per OS enum value, keyed by its Name(), so every OS has a row
            // even with no data.
            OverridenOSData = Enum.GetValues(typeof(OS)).OfType<OS>().ToDictionary(u => u.Name(), u => new OsStatsData());
            foreach (var item in OverridenOSData)
            {
                // Each entry keeps its own key so it can be shown apart from the dictionary.
                item.Value.Key = item.Key;
            }
            
            // Order matters: the data is filled before the rows are worked out and before the
            // chart rows are sent to JavaScript.
            FillData();
            RecalculateRows();
            RecalculateJsRows();
            
        }

        /// <summary>
        /// Prepocitat
        /// </summary>
        /// <param name="data"></param>
        private void Recalculate(IEnumerable<List<DeviceStatsData>> data)
        {
            ChartSortData sortData = data.GetSortData();
            CalculateAllRows(sortData, data);
        }


        //Prepocitani grafu a filtru
        protected override void OnParametersSet()
        {
            // Browser and OS are sorted together, so their charts share one set of sort data.
            Recalculate(new List<List<DeviceStatsData>> { BrowserData, OSData });
            RecalculateAll(AgentsResult);
            // The device lists are rebuilt on every parameter change, using the current sort
            // choice.
            MobileDevices = new(AgentsMobileSummary, AgentTypeSelect);
            DesktopDevices = new(AgentsDesktopSummary, AgentTypeSelectDesktop);
        }
    }
}
