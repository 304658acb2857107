using System.Collections.Concurrent;
using Belvarel.Blazor.Components;
using Blazored.LocalStorage;
using BRIVATIA.Bend.Admin.Routing;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using UAParser;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BRIVATIA.Bend.Admin.Tests;

/// <summary>
/// A bUnit context with the services Program.cs registers, against a back-end stand-in of its own
/// (a second endpoint when asked for), with data from dataPath when given. The browser's
/// localStorage is a dictionary here; every other JavaScript call does nothing.
/// </summary>
public class AppContext : BunitContext
{
    public ConcurrentDictionary<string, string> Storage { get; } = new();
    public string[] Endpoints { get; }

    public AppContext(int endpoints = 1, string dataPath = null)
    {
        // The stand-in answers within a few seconds even on a busy machine.
        DefaultWaitTimeout = TimeSpan.FromSeconds(10);
        // As Program.Main sets them.
        System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("cs-CZ");
        System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = new System.Globalization.CultureInfo("cs-CZ");
        Endpoints = Enumerable.Range(0, endpoints).Select(_ => BendServer.Start(dataPath)).ToArray();
        var settings = Endpoints.Select((address, i) => new KeyValuePair<string, string>($"BendAPIEndpoints:{i}", $"Bend {i}|{address}"));

        Services.AddSingleton<IJSRuntime>(new BrowserJSRuntime(Storage));
        Services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(settings).Build());
        Services.AddTransient(sp => new HttpClient());
        Services.AddScoped<JS>();
        Services.AddScoped<API>();
        Services.AddScoped<JawsAPI>();
        Services.AddSingleton<RouteManager>();
        Services.AddBlazorModal();
        Services.AddBlazoredLocalStorageAsSingleton();
        Services.AddSingleton(Parser.GetDefault(new ParserOptions { UseCompiledRegex = false }));
        Services.AddSingleton<UserAgentCache>();
        Services.AddScoped<CurrencyCalculator>();
        API.Logout().Wait();
        API.ChosenCurrency = API.ServerCurrency = null;
        Storage.Clear();
    }

    public API API => Services.GetRequiredService<API>();

    // On the renderer's dispatcher, so that a render the page's loading starts cannot come between
    // finding the element and raising its event.
    protected static void Act<T>(IRenderedComponent<T> page, Action action) where T : IComponent => page.InvokeAsync(action).Wait();

    /// <summary>The dialog service's close handlers, which pages add and remove.</summary>
    protected static readonly System.Reflection.FieldInfo DialogHandlers = typeof(ModalService).GetField(nameof(ModalService.OnClose), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

    /// <summary>Waits for the page's handler on the dialog service: pages subscribe once their data has loaded.</summary>
    protected void WaitForDialogHandlerOf(object page) => WaitUntil(() => Assert.Contains(page,
        ((Delegate)DialogHandlers.GetValue(Services.GetRequiredService<ModalService>()))?.GetInvocationList().Select(d => d.Target) ?? []));

    /// <summary>Waits for what the app does besides rendering (navigating, storing) to pass the assertion.</summary>
    public static void WaitUntil(Action assertion)
    {
        for (var deadline = DateTime.Now.AddSeconds(10); ; Thread.Sleep(100))
        {
            try
            {
                assertion();
                return;
            }
            catch (Exception) when (DateTime.Now < deadline)
            {
            }
        }
    }

    private class BrowserJSRuntime : IJSRuntime
    {
        private readonly ConcurrentDictionary<string, string> _storage;

        public BrowserJSRuntime(ConcurrentDictionary<string, string> storage) => _storage = storage;

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object[] args) =>
            InvokeAsync<TValue>(identifier, CancellationToken.None, args);

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object[] args)
        {
            object result = identifier switch
            {
                "localStorage.getItem" => _storage.GetValueOrDefault((string)args[0]),
                "localStorage.setItem" => _storage[(string)args[0]] = (string)args[1],
                "localStorage.removeItem" => _storage.TryRemove((string)args[0], out _),
                "localStorage.hasOwnProperty" => _storage.ContainsKey((string)args[0]),
                "eval" when (string)args[0] == "localStorage.length" => _storage.Count,
                _ => null
            };
            if (identifier == "localStorage.clear")
            {
                _storage.Clear();
            }
            return ValueTask.FromResult(result is TValue value ? value : default);
        }
    }
}
