/*
 * Admin page that lists enabled plugins against a catalog of available plugin versions and lets
 * the user add, disable, upgrade or re-version them, or restart the game server. RefreshData
 * fetches both lists in parallel, or reuses the cached catalog when asked for a partial refresh.
 * Adding and version changes open the AddPlugin modal and attach a one-shot close handler that
 * detaches itself, clears the enabled list and reloads everything. ComparableVersionString turns
 * dotted versions into strings whose ordinal order follows numeric order, which is how the upgrade
 * picks the latest version.
 */
using AsyncAwaitBestPractices;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using BRIVATIA.Bend.Admin.Shared;
using BRIVATIA.Bend.Shared.Models;
using Belvarel.Blazor.Components;

namespace BRIVATIA.Bend.Admin.Pages
{
    public class PluginsBase : ComponentBase
    {
        [Inject] protected NavigationManager NavigationManager { get; set; }
        [Inject] protected API API { get; set; }
        [Inject] protected IJSRuntime JsInterop { get; set; }
        [Inject] protected ModalService ModalService { get; set; }

        private JS Js { get; set; }

        protected List<Plugin> EnabledPlugins { get; set; }

        public Plugin[] AvailablePlugins { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await Task.Yield();

            Js = new JS(JsInterop);
            await RefreshData().ConfigureAwait(false);

            // This rerenders on every modal close, separately from the one-shot reload handler
            // attached by AddRow and ChangeVersion.
            ModalService.OnClose += StateHasChanged;

            await base.OnInitializedAsync();
        }

        private async Task RefreshData(bool full = true)
        {
            using (await Js.ShowLoader())
            {
                var plugins = API.GetPlugins();
                // With full false the catalog is not fetched again. The current array is wrapped
                // in a completed task, so the code below treats both cases alike.
                var available = full ? API.GetAvailablePlugins() : Task.FromResult(new PluginListResponse(AvailablePlugins));
                // Both requests run at once, and the awaits below only read results that have
                // already finished.
                await Task.WhenAll(available, plugins).ConfigureAwait(false);
                EnabledPlugins = (await plugins).Plugins.ToList();
                AvailablePlugins = (await available).Plugins.ToArray();
                InvokeAsync(StateHasChanged).SafeFireAndForget();
            }
        }

        public static string ComparableVersionString(string version)
        {
            if (!string.IsNullOrWhiteSpace(version))
            {
                // Each segment is left-padded to 12 digits, so "1.10.2" becomes
                // 000000000001.000000000010.000000000002 and sorts after "1.9.0", unlike the raw
                // strings. Segments already 12 or more characters long stay as they are.
                return string.Join('.', version.Split('.').Select(x => x.PadLeft(12, '0')));
            }

            return version;
        }

        protected async Task RestartServer()
        {
            if (!await ModalService.ShowConfirmation("Confirmation", "Are you sure you want to restart the game server?").ConfigureAwait(false)) return;
            await API.RestartServer();
        }

        protected async Task AddRow()
        {
            ModalService.OnClose += ModalService_OnClose;
            ModalService.Show("Add Plugin", new AddPlugin()
            {
                API = API,
                AvailablePlugins = (await API.GetAvailablePlugins()).Plugins.ToList()
            });
        }

        protected async Task DeleteRow(Plugin row)
        {
            if (!await ModalService.ShowConfirmation("Confirmation", "Are you sure you want to disable plugin '" + row.PackageName + "'?").ConfigureAwait(false)) return;

            if (await API.PluginDelete(row).ConfigureAwait(false))
            {
                // Only the local list is changed on success; there is no reload.
                EnabledPlugins.Remove(row);
            }
        }

        protected async Task UpdateToLatest(Plugin row)
        {
            if (!await ModalService.ShowConfirmation("Confirmation", "Are you sure you want to upgrade plugin '" + row.PackageName + "' to latest version?").ConfigureAwait(false)) return;

            // Among catalog entries with the same package name, the one with the highest padded
            // version wins. With no match, the null-conditional yields a null version.
            var versionToSet = AvailablePlugins.Where(x => x.PackageName == row.PackageName).MaxBy(x => ComparableVersionString(x.Version))?.Version;
            await API.PluginSetVersion(new Plugin() { PackageName = row.PackageName, Version = versionToSet }).ConfigureAwait(false);
            // This is a partial refresh: the enabled list is fetched again, while the cached
            // catalog is reused.
            await RefreshData(false).ConfigureAwait(false);
        }

        protected async Task ChangeVersion(Plugin row)
        {
            ModalService.OnClose += ModalService_OnClose;
            ModalService.Show("Set Plugin Version", new AddPlugin()
            {
                API = API,
                AvailablePlugins = AvailablePlugins.Where(x => x.PackageName == row.PackageName).ToList(),
                ModeOverwriteVersion = true
            });
        }

        private void ModalService_OnClose()
        {
            // Detaching first means each opened modal triggers exactly one reload.
            ModalService.OnClose -= ModalService_OnClose;
            // The page has no enabled list until the reload below assigns a new one.
            EnabledPlugins = null;
            RefreshData().SafeFireAndForget();
        }
    }
}
