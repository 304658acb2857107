/*
 * Main layout that shows the app version and lets the user switch the display currency.
 */
using System.Reflection;
using Microsoft.AspNetCore.Components;
using BRIVATIA.Bend.Shared.Models;
using Belvarel.Blazor.Components;

namespace BRIVATIA.Bend.Admin.Shared;

public class MainLayoutBase : LayoutComponentBase, ISubmittable
{
    [Inject] protected API API { get; set; }

    [Inject] NavigationManager NavigationManager { get; set; }


    /// <summary>
    /// First throws if the assembly has no informational version attribute.
    /// </summary>
    public string version => GetType().Assembly.GetCustomAttributes<AssemblyInformationalVersionAttribute>().First().InformationalVersion;

    public Task<bool> SubmitAsync()
        => Task.FromResult(false);

    public string ChosenCurrencySelect
    {
        get => API.ChosenCurrency.Code;
        set
        {
            API.ChosenCurrency.Code = value;
            API.SetChosenCurrencyToLocalStorage(value);
            // The forced reload to the dashboard restarts every component with the new currency
            // after it is stored.
            NavigationManager.NavigateTo("/dashboard", true);
        }
    }
}
