/*
 * On initialization, turns the ExternalId route parameter into a user and session pair through the
 * API and navigates to the closed-sessions redirect for that pair. An empty id, or no pair coming
 * back, leaves the page where it is.
 */
using Microsoft.AspNetCore.Components;

namespace BRIVATIA.Bend.Admin.Pages;

public partial class ExternalIdPage : ComponentBase
{
    [Inject]
    protected NavigationManager? NavigationManager { get; set; }

    [Inject]
    protected API? API { get; set; }

    [Parameter]
    public string? ExternalId { get; set; }

    protected override Task OnInitializedAsync()
    {
        return RefreshData();
    }

    protected async Task RefreshData()
    {
        if (string.IsNullOrEmpty(ExternalId))
        {
            return;
        }

        var result = await API!.TranslateExternalId(ExternalId).ConfigureAwait(false);
        Console.WriteLine(result);

        // A null result stops here, so no navigation happens.
        if (!result.HasValue)
        {
            return;
        }

        var (user, session) = result.Value;
        NavigationManager!.NavigateTo($"/redirect/sessionsClosed/{user}/{session}");
    }
}
