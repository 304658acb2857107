/*
 * Modal form that installs a plugin package at a chosen version, or in overwrite mode replaces the
 * installed version of an existing package. The form fields live in InputModel, whose setters
 * re-render the component on every edit. SubmitAsync reads those fields and makes the delete,
 * create and restore calls on API.
 */
using BRIVATIA.Bend.Shared.Models;
using Belvarel.Blazor.Components;

namespace BRIVATIA.Bend.Admin.Shared;

public class AddPluginBase : ModalComponentBase, ISubmittable
{
    public API API { get; set; }
    public List<Plugin> AvailablePlugins { get; set; }
    public bool ModeOverwriteVersion { get; set; }
    
    protected InputModel Model { get; }

    public AddPluginBase()
    {
        // Model is built here so that its setters can call this component's StateHasChanged.
        Model = new InputModel(StateHasChanged);
    }

    public async Task<bool> SubmitAsync()
    {
        // In overwrite mode the name comes from the first entry of AvailablePlugins, so that list
        // must then hold at least one plugin; otherwise the typed name is used.
        string packageName = ModeOverwriteVersion ? AvailablePlugins.First().PackageName : Model.PackageName;
        // The existing package is deleted before the new version is created. If creation fails,
        // the version that was installed is created again, so the package is not left deleted.
        Plugin installed = ModeOverwriteVersion ? (await API.GetPlugins().ConfigureAwait(false))?.Plugins.FirstOrDefault(x => x.PackageName == packageName) : null;
        if (ModeOverwriteVersion)
            await API.PluginDelete(new Plugin()
            {
                PackageName = packageName,
            }).ConfigureAwait(false);
        bool created = await API.PluginCreate(new Plugin()
        {
            PackageName = packageName,
            Version = Model.Version,
        }).ConfigureAwait(false);
        if (!created && installed != null)
            await API.PluginCreate(installed).ConfigureAwait(false);
        // The result reports only whether the new version was created; if it was not, this returns
        // false even when the old version was restored.
        return created;
    }

    protected class InputModel
    {
        private Action _stateHasChanged;
        public InputModel(Action stateHasChanged)
            =>_stateHasChanged = stateHasChanged;

        private string packageName;
        public string PackageName
        {
            get => packageName;
            set
            {
                packageName = value;
                _stateHasChanged();
            }
        }
        
        private string version;
        public string Version
        {
            get => version;
            set
            {
                version = value;
                _stateHasChanged();
            }
        }
    }
}
