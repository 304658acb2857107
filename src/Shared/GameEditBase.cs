/*
 * Modal that edits a game and sends the changed fields to the server as a GamePatch.
 */
using BRIVATIA.Bend.Shared.Models;
using Belvarel.Blazor.Components;

namespace BRIVATIA.Bend.Admin.Shared;

public class GameEditBase : ModalComponentBase, ISubmittable
{
    public API API { get; set; }
    public Game Model { get; set; }
    public List<BetSetDefinition> BetSets { get; set; }
    public IEnumerable<string> Filters { get; set; }
    public Dictionary<string, bool> EnabledFilters { get; set; }

    public async Task<bool> SubmitAsync()
    {
        // Keys whose checkbox is true are joined into one string: {a:true, b:false, c:true} gives
        // "a,c", and none gives an empty string. Model is updated even if the patch fails.
        Model.EnabledFilters =  string.Join(',', EnabledFilters.Where(x => x.Value).Select(x => x.Key));
        return await API.GameUpdate(new GamePatch()
        {
            Name = Model.Name,
            BetSetDefinitionId = Model.BetSetDefinitionId,
            Enabled = Model.Enabled,
            Filters = Model.EnabledFilters,
        }).ConfigureAwait(false);
    }
}
