/*
 * Talks over HTTP to one or more backend servers. The constructor reads named endpoints from
 * configuration, and the Http property builds a client for the selected one that carries the
 * static Token in a "token" header. Four request helpers send JSON bodies, normally clear the
 * token and go to the login page on 401, and show an error dialog for a returned fault; the
 * endpoint methods turn their results into objects, lists or defaults. Login and RefreshToken set
 * the shared session state and keep it in local storage, along with tokens for other servers that
 * the multi-server statistics methods read.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Claims;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Logging;
using Newtonsoft.Json;
using QRCoder;
using BRIVATIA.Bend.Admin.Shared;
using BRIVATIA.Bend.Database.Model;
using BRIVATIA.Bend.GameServer.Plugin.RoyalJackpot.Model;
using BRIVATIA.Bend.Shared;
using BRIVATIA.Bend.Shared.Models;
using Belvarel.Blazor.Components;
using Blazored.LocalStorage;
using System.Collections.Generic;
using System.Linq;
using System.IO.Compression;

namespace BRIVATIA.Bend.Admin
{
    /// <summary>
    /// Role, Username, UserId, Token, CasinoName and the currencies are static, so every instance
    /// and every page shares one session. The endpoint selection, the options and the capability
    /// cache belong to each instance.
    /// </summary>
    public class API
    {

        /// <summary>
        /// Starts as None. Each token read in Login or RefreshToken sets it from the role claim
        /// when that claim parses as an integer, and an initial-setup token forces it to
        /// PasswordReset.
        /// </summary>
        public static AccessRole Role { get; private set; } = AccessRole.None;
        public static string Username { get; private set; } = "Anonymous";
        public static int UserId { get; private set; } = 0;

        /// <summary>
        /// Backing field for SelectedEndpoint; it only ever holds a value already clamped by the
        /// setter.
        /// </summary>
        private int _selectedEndpoint;

        public int SelectedEndpoint
        {
            get
            {
                return _selectedEndpoint;
            }
            set
            {
                // Clamps into the configured range: with three endpoints, 5 becomes 2 and -1
                // becomes 0. With no endpoints, Min gives -1 and Max lifts it to 0, so 0 is stored
                // even though no entry exists, and the Http property's indexing then throws.
                _selectedEndpoint = Math.Max(0, Math.Min(Options.BendAPIEndpoints.Count() - 1, value));
            }
        }

        /// <summary>
        /// Rebuilds the capability cache with one GET per ServerCapability value through Http, so
        /// the probes use the selected endpoint and the current token. A success status marks a
        /// capability supported. Any exception, including the switch's throw for an unlisted value,
        /// marks it unsupported. The cache is cleared first, so a capability not probed yet reads
        /// as unsupported. Login and RefreshToken await it, so the cache is filled by the time they
        /// return.
        /// </summary>
        private async Task CheckServerCapabilities()
        {
            ServerCapabilityCache.Clear();

            foreach (var capability in Enum.GetValues<ServerCapability>())
            {
                try
                {
                    // Each capability maps to a path resolved against the endpoint's base address;
                    // the royalJackpot path is the same one GetJackpotConfigs reads.
                    var uri = capability switch
                    {
                        ServerCapability.RoyalJackpot => "royalJackpot/listConfig",
                        ServerCapability.Trefa => "/nonExistentPage",
                        ServerCapability.Tournaments => "/nonExistentPage",
                        _ => throw new ArgumentOutOfRangeException(nameof(capability), capability, null)
                    };

                    var response = await Http.GetAsync(uri).ConfigureAwait(false);
                    // Only the status code is checked and the body is ignored, so a response with
                    // any 2xx code counts as support.
                    ServerCapabilityCache.TryAdd(capability, response.IsSuccessStatusCode);
                }
                catch
                {
                    ServerCapabilityCache.TryAdd(capability, false);
                }
            }
        }

        /// <summary>
        /// Each read resolves an HttpClient from the service provider, points its base address at
        /// the URL of the endpoint selected at that moment, and adds Token as a "token" header when
        /// it is not null or empty. Requests made through it therefore follow SelectedEndpoint as
        /// it is when the request is made, not when the instance was built.
        /// </summary>
        private HttpClient Http
        {
            get
            {
                var client = ServiceProvider.GetService<HttpClient>();
                // Item2 is the base URL; relative request paths are resolved against it.
                client.BaseAddress = new Uri(Options.BendAPIEndpoints[SelectedEndpoint].Item2);

                if (!string.IsNullOrEmpty(Token))
                {
                    client.DefaultRequestHeaders.Add("token", Token);
                }

                return client;
            }
        }

        /// <summary>
        /// Besides null and empty, the literal string "null" also counts as logged out.
        /// RefreshToken returns false at once when this is false.
        /// </summary>
        public static bool IsLoggedIn => !string.IsNullOrEmpty(Token) && Token != "null";

        /// <summary>
        /// The JWT for the selected endpoint. Login swaps in a candidate before checking it and
        /// puts back the previous value only when an exception occurs.
        /// </summary>
        private static string? Token { get; set; }

        /// <summary>
        /// Fetched from the server after each login and kept under the CasinoName key;
        /// LoadTokenFromLocalStorage restores it.
        /// </summary>
        public static string? CasinoName { get; set; }

        /// <summary>
        /// ChosenCurrency is the user's pick, restored from the ChosenCurrencyCode key, and its
        /// code becomes the currency symbol of the default thread cultures. ServerCurrency comes
        /// from the Currency field of the login or refresh response.
        /// </summary>
        public static Currency? ChosenCurrency { get; set; }
        public static Currency? ServerCurrency { get; set; }
        public static System.Globalization.CultureInfo? BetisCultureInfo { get; set; }

        /// <summary>
        /// Used to resolve HttpClient and CurrencyCalculator at each call instead of keeping one
        /// injected instance.
        /// </summary>
        private IServiceProvider ServiceProvider { get; }
        private JS Js { get; }
        private NavigationManager NavigationManager { get; }
        public IConfiguration Config { get; }
        public ModalService ModalService { get; }
        public ILocalStorageService LocalStorage { get; }
        /// <summary>
        /// Built once in the constructor. Each entry is (display name, base URL), and the saved
        /// sessions are matched against the URL item.
        /// </summary>
        public APIOptions Options { get; }

        /// <summary>
        /// Filled only by CheckServerCapabilities; a missing key reads as unsupported.
        /// </summary>
        private readonly Dictionary<ServerCapability, bool> ServerCapabilityCache = new();
        /// <summary>
        /// A one-slot gate, so that only one UpdateEndpointToken at a time reads and rewrites the
        /// saved PrevSessions list.
        /// </summary>
        private readonly SemaphoreSlim PrevSessionsUpdate = new(1, 1);

        /// <summary>
        /// Only the Status string of the health reply is read; Json.NET ignores any other fields.
        /// </summary>
        private class HealthResponse
        {
            public string? Status { get; set; }
        }

        /// <summary>
        /// Error bodies are read as an object with a Fault property holding the ApiError. A body
        /// without it gives Fault null, and no dialog is shown.
        /// </summary>
        private class FaultWrapper
        {
            public ApiError? Fault { get; set; }
        }

        /// <summary>
        /// Item1 is the display name and Item2 the base URL, split from one configuration string in
        /// the constructor.
        /// </summary>
        public class APIOptions
        {
            public (string, string)[] BendAPIEndpoints { get; set; }
        }

        private class DummyDisposable : IDisposable
        {
            public void Dispose()
            {
                // Ignored
            }
        }

        /// <summary>
        /// CheckServerCapabilities goes through every value, so a new member needs its own arm in
        /// that switch or it is cached as unsupported.
        /// </summary>
        public enum ServerCapability
        {
            RoyalJackpot,
            Trefa,
            Tournaments
        }

        /// <summary>
        /// CheckServerHealth returns Unavailable for a transport failure or a non-success status,
        /// and Unknown for a success whose Status matches none of the three names.
        /// </summary>
        public enum ServerHealth
        {
            Unknown,
            Healthy,
            Degraded,
            Unhealthy,
            Unavailable
        }

        /// <summary>
        /// Reads BendAPIEndpoints:0, :1, and so on until the first missing or empty index, so a gap
        /// ends the list: values at 0, 1 and 3 give two endpoints. Each value is split on '|' into
        /// name and URL, so "Main|base" becomes ("Main", "base"). A value without '|' throws
        /// IndexOutOfRangeException when ToArray runs, which fails the construction.
        /// </summary>
        public API(IServiceProvider serviceProvider, JS js, NavigationManager navigationManager, IConfiguration configuration, ModalService modalService, ILocalStorageService localStorage)
        {
            ServiceProvider = serviceProvider;
            Js = js;
            NavigationManager = navigationManager;
            Config = configuration;
            ModalService = modalService;
            LocalStorage = localStorage;

            List<string?> endpoints = new();
            int index = 0;
            // Each key is read twice, once for the loop test and once for the Add.
            for (; !string.IsNullOrEmpty(Config.GetValue<string>($"BendAPIEndpoints:{index}")); index++)
            {
                endpoints.Add(Config.GetValue<string>($"BendAPIEndpoints:{index}"));
            }

            Options = new APIOptions
            {
                BendAPIEndpoints = (from x in endpoints select (x.Split('|')[0], x.Split('|')[1])).ToArray()
            };
        }

        /// <summary>
        /// False both for a capability that was never probed and for one whose probe failed.
        /// </summary>
        public bool IsServerCapabilitySupported(ServerCapability capability)
        {
            return ServerCapabilityCache.TryGetValue(capability, out var supported) && supported;
        }

        /// <summary>
        /// Builds its own client for the given index instead of using Http, so it needs no login,
        /// sends no token and leaves SelectedEndpoint alone. The 10-second timeout, a transport
        /// error, an index out of range or a JSON error all end as Unavailable. The Status
        /// comparison is exact, so "healthy" in small letters maps to Unknown.
        /// </summary>
        public async Task<ServerHealth> CheckServerHealth(int selectedEndpoint)
        {
            try
            {
                var internalHttp = ServiceProvider.GetService<HttpClient>();
                internalHttp.BaseAddress = new Uri(Options.BendAPIEndpoints[selectedEndpoint].Item2);
                internalHttp.Timeout = TimeSpan.FromSeconds(10);

                var res = await internalHttp.GetAsync("health").ConfigureAwait(false);

                if (!res.IsSuccessStatusCode)
                {
                    return ServerHealth.Unavailable;
                }

                var json = await res.Content.ReadAsStringAsync().ConfigureAwait(false);

                var health = JsonConvert.DeserializeObject<HealthResponse>(json);

                return health?.Status == "Healthy" ? ServerHealth.Healthy
                    : health?.Status == "Degraded" ? ServerHealth.Degraded
                    : health?.Status == "Unhealthy" ? ServerHealth.Unhealthy
                    : ServerHealth.Unknown;
            }
            catch
            {
                return ServerHealth.Unavailable;
            }
        }

        /// <summary>
        /// Looks up the code in the cached list under the Currencies key, keeping only entries
        /// whose Lifespan is still ahead of DateTime.Now; a hit is returned without writing
        /// anything. On a miss, or on any storage or JSON error (which empties the list),
        /// CurrencyCalculator creates the currency, it is added to the remaining entries and the
        /// whole list is written back, which also drops the expired ones. Example: the cache holds
        /// an expired EUR and a valid USD; asking for EUR creates a new EUR and stores [USD, EUR].
        /// </summary>
        public async Task<Currency> GetCurrencyByCodeFromStorageOrCreate(string value)
        {
            List<Currency> allCurrencies = new();
            try
            {
                if (await LocalStorage.ContainKeyAsync("Currencies"))
                {
                    var storageValue = await LocalStorage.GetItemAsStringAsync("Currencies");
                    allCurrencies = JsonConvert.DeserializeObject<List<Currency>>(storageValue)!.Where(x => x.Lifespan > DateTime.Now).ToList();
                    // The list is filtered by Lifespan first, so an expired entry with the
                    // requested code is never returned. The match is exact and case-sensitive, and
                    // with duplicates the first valid entry wins.
                    Currency? cached = allCurrencies.Where(x => x.Code == value).FirstOrDefault();
                    if (cached is not null)
                    {
                        return cached;
                    }
                }
            }
            catch
            {
                allCurrencies = new List<Currency>();
            }

            var currencyCalculator = ServiceProvider.GetService<CurrencyCalculator>();
            // CreateCurrency runs outside the try, so its failures reach the caller.
            var newCurrency = await currencyCalculator.CreateCurrency(value);
            allCurrencies.Add(newCurrency);
            await LocalStorage.SetItemAsStringAsync("Currencies", JsonConvert.SerializeObject(allCurrencies));
            return newCurrency;
        }

        public async Task SetChosenCurrencyToLocalStorage(string value)
        {
            await LocalStorage.SetItemAsStringAsync("ChosenCurrencyCode", value);
        }

        public async Task SetMultigameSettingToLocalStorage(MultigameChoice value)
        {
            // The value is already a JSON string when it reaches SetItemAsync, which serialises it
            // once more, so the stored value holds two layers of JSON.
            await LocalStorage.SetItemAsync("MultigameSetting", JsonConvert.SerializeObject(value));
        }

        /// <summary>
        /// Restores the session at start-up: the token, but only when storage holds any key at all,
        /// then the endpoint index through the clamping setter, the casino name and the chosen
        /// currency. It does not read Role or Username from the token and does not probe
        /// capabilities. Any failure after the token step is swallowed, and the values not reached
        /// yet stay as they were.
        /// </summary>
        public async Task LoadTokenFromLocalStorage()
        {
            if (await LocalStorage.LengthAsync() != 0)
            {
                Token = await LocalStorage.GetItemAsync<string?>("APIToken");
            }
            else
            {
                // Empty storage skips the read and clears Token explicitly.
                Token = null;
            }

            try
            {
                if (await LocalStorage.ContainKeyAsync("SelectedEndpoint"))
                {
                    int endpoint = await LocalStorage.GetItemAsync<int>("SelectedEndpoint");
                    SelectedEndpoint = endpoint;
                }
                if (await LocalStorage.ContainKeyAsync("CasinoName"))
                {
                    CasinoName = await LocalStorage.GetItemAsync<string>("CasinoName");
                }
                if (await LocalStorage.ContainKeyAsync("ChosenCurrencyCode"))
                {
                    var resultString = await LocalStorage.GetItemAsStringAsync("ChosenCurrencyCode");
                    // A missing value falls back to the generic currency sign as the code, which
                    // goes through the same cache-or-create path.
                    ChosenCurrency = await GetCurrencyByCodeFromStorageOrCreate(resultString ?? "¤");
                }
                else
                {
                    // Without a saved choice, the chosen currency is a Currency built right here,
                    // neither fetched nor cached.
                    ChosenCurrency = new Currency("CZK", 1, 1);
                }
            }
            catch { }
        }

        /// <summary>
        /// POST request returning true and response object in case of success
        /// Silently log the user out if the status received was 401, "Unauthorized"
        /// </summary>
        internal async Task<(bool, TResponse?, ApiError?)> PostAsync<TResponse>(string uri, object request, bool suppressLoader = false, HttpClient? http = null)
        {
            // suppressLoader also skips the 401 logout and redirect and the error dialog, which is
            // how the cross-endpoint login calls stay silent. An http argument takes the place of
            // the Http property; with an absolute uri, as those calls pass, HttpClient ignores any
            // base address. Success deserialises the body as TResponse; failure returns the parsed
            // fault, if any. Unlike GetAsync, exceptions are not caught here and reach the caller.
            FaultWrapper? fault;
            // The result of Js.ShowLoader is held for the request and disposed when the block
            // ends. With suppressLoader the using holds null, which C# allows and does not
            // dispose.
            using (suppressLoader ? null : await Js.ShowLoader())
            {
                var response = await (http ?? Http).PostAsync(uri, new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json"));

                // On 401 the token is cleared in memory only; the APIToken key in local storage
                // keeps its old value until a login or Logout writes it.
                if (response.StatusCode == HttpStatusCode.Unauthorized && !suppressLoader)
                {
                    Token = null;
                    NavigationManager.NavigateTo("/login", false, false);
                }

                // A 401 is not a success status, so after the redirect the body is still read as a
                // fault and may open a dialog.
                if (response.IsSuccessStatusCode)
                {
                    var res = await response.Content.ReadAsStringAsync();
                    return (true, JsonConvert.DeserializeObject<TResponse>(res), null);
                }

                // An empty error body deserialises to null, so no dialog appears; a body that is
                // not JSON throws out of the method.
                fault = JsonConvert.DeserializeObject<FaultWrapper>(await response.Content.ReadAsStringAsync());
            }

            // The dialog is opened after the using block has ended, so the object from ShowLoader
            // is already disposed.
            if (fault?.Fault is not null && !suppressLoader)
            {
                ModalService.ShowContentConfirmation("API Error", new ErrorDialog { Error = fault.Fault }, "ApiError");
            }

            return (false, default, fault?.Fault);
        }

        /// <summary>
        /// PATCH request returning true and response object in case of success
        /// Silently log the user out if the status received was 401, "Unauthorized"
        /// </summary>
        private async Task<(bool, TResponse?, ApiError?)> PatchAsync<TResponse>(string uri, object request)
        {
            // Same flow as PostAsync without its options: always through Http, always holding the
            // ShowLoader result, and always with the 401 handling and the error dialog. The user,
            // password and game update methods use it.
            FaultWrapper? fault;
            using (await Js.ShowLoader())
            {
                var response = await Http.PatchAsync(uri, new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json"));

                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    Token = null;
                    NavigationManager.NavigateTo("/login", false, false);
                }

                if (response.IsSuccessStatusCode)
                {
                    var res = await response.Content.ReadAsStringAsync();
                    return (true, JsonConvert.DeserializeObject<TResponse>(res), null);
                }

                fault = JsonConvert.DeserializeObject<FaultWrapper>(await response.Content.ReadAsStringAsync());
            }

            if (fault?.Fault is not null)
            {
                ModalService.ShowContentConfirmation("API Error", new ErrorDialog { Error = fault.Fault }, "ApiError");
            }

            return (false, default, fault?.Fault);
        }

        /// <summary>
        /// GET request returning true and response object in case of success
        /// Silently log the user out if the status received was 401, "Unauthorized"
        /// </summary>
        /// <param name="supressRedirectToLogin">do not redirect to Login path when 401 unauthorized is returned. This is important for pages like Login, consciously checking token</param>
        internal async Task<(bool, TResponse?)> GetAsync<TResponse>(string uri, bool supressRedirectToLogin = false, HttpClient? http = null, bool supressLoader = false)
        {
            // Every exception, including network failures and JSON errors, ends as (false,
            // default) with no dialog. No ApiError is returned, so callers learn only success or
            // failure. Token is cleared on a 401 for it even when the redirect is suppressed (a 401
            // for another server's saved session leaves it alone), while a 403 leaves the token alone.
            FaultWrapper? fault;
            try
            {
                // A passed client, as the multi-server statistics methods give, takes the place of
                // Http along with its base address and token header.
                var response = await (http ?? Http).GetAsync(uri);

                // TryGetValues returns false when no token header was set, so a passed client
                // without a token never clears Token.
                if (response.StatusCode == HttpStatusCode.Unauthorized && (http is null || (http.DefaultRequestHeaders.TryGetValues("token", out var sent) && sent.Contains(Token))))
                {
                    Token = null;
                    if (!supressRedirectToLogin)
                    {
                        NavigationManager.NavigateTo("/login", forceLoad: false, replace: false);
                    }
                }
                else if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    if (!supressRedirectToLogin)
                    {
                        NavigationManager.NavigateTo("/accessDenied", forceLoad: false, replace: false);
                    }
                }

                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync();
                    // A body that does not deserialise as TResponse throws here and is caught
                    // below, so the call ends as (false, default) with no dialog.
                    return (true, JsonConvert.DeserializeObject<TResponse>(json));
                }

                // An error body that is not JSON throws here and is swallowed by the catch, so
                // only faults that parse reach the dialog.
                fault = JsonConvert.DeserializeObject<FaultWrapper>(await response.Content.ReadAsStringAsync());
            }
            catch (System.Exception)
            {
                return (false, default);
            }

            // The dialog is shown whether or not the redirect was suppressed, and the multi-server
            // loops get one dialog for each server that returns a fault.
            if (fault?.Fault is not null)
            {
                ModalService.ShowContentConfirmation("API Error", new ErrorDialog { Error = fault.Fault }, "ApiError");
            }

            return (false, default);
        }

        /// <summary>
        /// PUT request returning true and response object in case of success
        /// Silently log the user out if the status received was 401, "Unauthorized"
        /// </summary>
        private async Task<(bool, TResponse?, ApiError?)> PutAsync<TResponse>(string uri, object? request)
        {
            // Same flow as PatchAsync, but with PUT. The request may be null, which Json.NET
            // serialises as the JSON literal null; CreateTransaction relies on this, since its
            // data travels in the path.
            FaultWrapper? fault;
            using (await Js.ShowLoader())
            {
                var response = await Http.PutAsync(uri, new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json"));

                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    Token = null;
                    NavigationManager.NavigateTo("/login", false, false);
                }

                if (response.IsSuccessStatusCode)
                {
                    var res = await response.Content.ReadAsStringAsync();
                    return (true, JsonConvert.DeserializeObject<TResponse>(res), null);
                }
                fault = JsonConvert.DeserializeObject<FaultWrapper>(await response.Content.ReadAsStringAsync());
            }

            if (fault?.Fault is not null)
            {
                ModalService.ShowContentConfirmation("API Error", new ErrorDialog { Error = fault.Fault }, "ApiError");
            }

            return (false, default, fault?.Fault);
        }

        #region User

        /// <summary>
        /// Skips the helpers: only status 200 counts, so 201 or 204 read as false, and there is no
        /// 401 logout and no dialog. Exceptions reach the caller.
        /// </summary>
        internal async Task<bool> CheckPassword(string email, string password)
        {
            using (await Js.ShowLoader())
            {
                var response = await Http.PostAsync("auth/userPasswordCheck", new StringContent(JsonConvert.SerializeObject(new LoginRequest { Login = email, Password = password }), Encoding.UTF8, "application/json"));
                return response.StatusCode == HttpStatusCode.OK;
            }
        }

        /// <summary>
        /// Signs in with an existing token for a configured endpoint. It selects the endpoint whose
        /// URL equals uri exactly (the last match if the URL is listed twice; with no match the
        /// selection stays), checks the token against auth/checkToken, and on success takes the
        /// response's bearer token and repeats the setup of the password login. SelectedEndpoint is
        /// not restored on failure. A rejected token takes the 401 path of GetAsync, which clears
        /// Token and redirects; oldToken is put back only when an exception occurs.
        /// </summary>
        internal async Task<bool> Login(string uri, string token)
        {
            for (int i = 0; i < Options.BendAPIEndpoints.Count(); i++)
            {
                if (Options.BendAPIEndpoints[i].Item2 == uri)
                {
                    SelectedEndpoint = i;
                }
            }

            var oldToken = Token;

            try
            {
                // Token is set before the check because GetAsync sends it through the Http
                // property's header.
                Token = token;

                var (success, response) = await GetAsync<LoginResponse>("auth/checkToken");

                if (success)
                {
                    // The server currency comes from the response's Currency field, with the
                    // generic sign as the code when it is absent; the chosen currency comes from
                    // local storage or a fixed default.
                    ServerCurrency = await GetCurrencyByCodeFromStorageOrCreate(response.Currency ?? "¤");

                    if (await LocalStorage.ContainKeyAsync("ChosenCurrencyCode"))
                    {
                        var resultString = await LocalStorage.GetItemAsStringAsync("ChosenCurrencyCode");
                        ChosenCurrency = await GetCurrencyByCodeFromStorageOrCreate(resultString ?? "¤");
                    }
                    else
                    {
                        ChosenCurrency = new Currency("CZK", 1, 1);
                    }

                    // The null-forgiving operators assume the default thread cultures are set. If
                    // DefaultThreadCurrentCulture is null this throws, and the catch puts oldToken
                    // back and returns false.
                    System.Globalization.CultureInfo.DefaultThreadCurrentCulture!.NumberFormat!.CurrencySymbol = ChosenCurrency.Code ?? "¤";
                    System.Globalization.CultureInfo.DefaultThreadCurrentUICulture!.NumberFormat!.CurrencySymbol = ChosenCurrency.Code ?? "¤";

                    // The bearer token from the response replaces the one that was checked, and
                    // its claims give role and user name. If the role claim is missing or not an
                    // integer, Role keeps its previous value.
                    Token = response.BearerToken;
                    var handler = new JwtSecurityTokenHandler();
                    IdentityModelEventSource.ShowPII = true;
                    // ReadToken only decodes the JWT; it checks neither the signature nor the
                    // expiry.
                    if (handler.ReadToken(Token) is JwtSecurityToken jwtToken)
                    {
                        if (int.TryParse(jwtToken.Claims.FirstOrDefault(x => x.Type == ClaimType.UserRole.ToString())?.Value, out int role))
                        {
                            Role = (AccessRole)role;
                        }
                        Username = jwtToken.Claims.FirstOrDefault(x => x.Type == ClaimType.UserName.ToString())?.Value ?? "Anonymous";
                    }

                    // Stores token and endpoint index for LoadTokenFromLocalStorage. The casino
                    // name is then fetched with the new token, and the capabilities are probed.
                    await LocalStorage.SetItemAsync("APIToken", Token);
                    await LocalStorage.SetItemAsync("SelectedEndpoint", SelectedEndpoint);
                    CasinoName = await GetCasinoName();
                    await LocalStorage.SetItemAsync("CasinoName", CasinoName);
                    await CheckServerCapabilities().ConfigureAwait(false);
                }

                return success;
            }
            catch
            {
                Token = oldToken;
                return false;
            }
        }

        /// <summary>
        /// Returns (success, needsTwoFa): (true, false) for a full login, (false, true) when the
        /// token still asks for a second factor, and (false, false) when the password step itself
        /// fails. Token is cleared first, so the login request goes out without a token header. A
        /// successful first step stores the partial token in Token, so on (false, true) it is still
        /// there for a later LoginTwoFA call. When twoFa is given it is posted with that partial
        /// token, and the token is read again afterwards.
        /// </summary>
        internal async Task<(bool, bool)> Login(string email, string password, string? twoFa)
        {
            Token = null;
            // This PostAsync is not suppressed: a 401 redirects to the login page and a fault
            // opens the error dialog.
            var (success, response, _) = await PostAsync<LoginResponse>("auth/login", new LoginRequest { Login = email, Password = password });

            if (success)
            {
                ServerCurrency = await GetCurrencyByCodeFromStorageOrCreate(response.Currency ?? "¤");

                if (await LocalStorage.ContainKeyAsync("ChosenCurrencyCode"))
                {
                    var resultString = await LocalStorage.GetItemAsStringAsync("ChosenCurrencyCode");
                    ChosenCurrency = await GetCurrencyByCodeFromStorageOrCreate(resultString ?? "¤");
                }
                else
                {
                    ChosenCurrency = new Currency("CZK", 1, 1);
                }

                System.Globalization.CultureInfo.DefaultThreadCurrentCulture!.NumberFormat!.CurrencySymbol = ChosenCurrency.Code ?? "¤";
                System.Globalization.CultureInfo.DefaultThreadCurrentUICulture!.NumberFormat!.CurrencySymbol = ChosenCurrency.Code ?? "¤";

                Token = response.BearerToken;
                IdentityModelEventSource.ShowPII = true;
                // A bearer token that is not a readable JWT makes ReadToken throw, and this method
                // does not catch it.
                var token = new JwtSecurityTokenHandler().ReadToken(Token) as JwtSecurityToken;
                if (int.TryParse(token!.Claims.FirstOrDefault(x => x.Type == ClaimType.UserRole.ToString())?.Value, out int role))
                {
                    Role = (AccessRole)role;
                }

                // Only the presence of a claim named twoFARequired is tested, never its value.
                if (token.Claims.Any(x => x.Type == "twoFARequired"))
                {
                    if (twoFa is not null && !await LoginTwoFA(twoFa).ConfigureAwait(false))
                    {
                        return (false, true);
                    }

                    try
                    {
                        IdentityModelEventSource.ShowPII = true;
                        // Reads Token as LoginTwoFA left it: the full token after a successful
                        // code, or the partial one when no code was given, so the claim test below
                        // decides the result.
                        token = new JwtSecurityTokenHandler().ReadToken(Token) as JwtSecurityToken;
                        if (int.TryParse(token!.Claims.FirstOrDefault(x => x.Type == ClaimType.UserRole.ToString())?.Value, out role))
                        {
                            Role = (AccessRole)role;
                        }
                        if (token.Claims.Any(x => x.Type == "twoFARequired"))
                        {
                            return (false, true);
                        }
                    }
                    catch
                    {
                        return (false, true);
                    }
                }
                else if (token.Claims.Any(x => x.Type == ClaimType.TwoFAPolicy.ToString()))
                {
                    await ModalService.ShowMessage("Access restricted", "Your access is restricted until you enable two-factor authentication.\nTo enable two-factor authentication, go to your profile. If you have any issues or questions regarding two-factor authentication, contact the application administrator at support@helpdesk.example").ConfigureAwait(false);
                }

                // A token without a user name claim leaves the user shown as Anonymous.
                Username = token.Claims.FirstOrDefault(x => x.Type == ClaimType.UserName.ToString())?.Value ?? "Anonymous";

                // Runs after the role has been read from the token, including after the 2FA step,
                // so for this password, or a token asking for a new password, this override always wins.
                if (password == "Init1234" || token.Claims.FirstOrDefault(x => x.Type == ClaimType.MustNextSetup.ToString())?.Value == "init")
                {
                    Role = AccessRole.PasswordReset;
                }

                await LocalStorage.SetItemAsync("APIToken", Token);
                await LocalStorage.SetItemAsync("SelectedEndpoint", SelectedEndpoint);
                CasinoName = await GetCasinoName();
                await LocalStorage.SetItemAsync("CasinoName", CasinoName);
                await CheckServerCapabilities().ConfigureAwait(false);
            }

            if (success)
            {
                // Only a successful login tries the other endpoints. SafeFireAndForget runs the
                // task without awaiting it, so Login returns before those logins end and their
                // exceptions never reach the caller.
                TryOtherEndpoints(email, password, twoFa).SafeFireAndForget();
            }

            return (success, false);
        }

        private async Task UpdateEndpointToken(string uri, string token)
        {
            // TryOtherEndpoints saves the tokens of several endpoints at once: the updates run one at
            // a time, so that none writes the list over another's new entry.
            await PrevSessionsUpdate.WaitAsync();
            try
            {
                List<(string, string)>? prevSessions = null;

                if (await LocalStorage.ContainKeyAsync("PrevSessions"))
                {
                    var json = await LocalStorage.GetItemAsStringAsync("PrevSessions");
                    prevSessions = JsonConvert.DeserializeObject<List<(string, string)>>(json);
                }

                if (prevSessions is null)
                {
                    prevSessions = new List<(string, string)>();
                }

                // Replaces any entry for the same URL, then drops entries with empty tokens, so an
                // empty token argument removes that URL. Example: [(A,t1),(B,t2)] updated with
                // (A,t3) becomes [(B,t2),(A,t3)].
                prevSessions.RemoveAll(x => x.Item1 == uri);
                prevSessions.Add((uri, token));
                prevSessions.RemoveAll(x => string.IsNullOrEmpty(x.Item2));

                await LocalStorage.SetItemAsStringAsync("PrevSessions", JsonConvert.SerializeObject(prevSessions));
            }
            finally
            {
                PrevSessionsUpdate.Release();
            }
        }

        /// <summary>
        /// Helper used for the other servers; returns null on any failure. new Uri(base, relative)
        /// resolves like a link: a base path ending in /api/ gives /api/auth/loginTwoFA, but /api
        /// without the trailing slash gives /auth/loginTwoFA. Configured base addresses that have a
        /// path therefore need the trailing slash. The request carries that server's partial token.
        /// </summary>
        private async Task<string?> LoginTwoFaOnEndpoint(string uri, string totp, string token)
        {
            // The client is disposed when the method returns, after PostAsync is done with it.
            using var http = ServiceProvider.GetService<HttpClient>();
            http.DefaultRequestHeaders.Add("token", token);
            // suppressLoader is true, so a failure on this server brings no logout, no redirect
            // and no dialog.
            var (success, response, _) = await PostAsync<LoginResponse>(new Uri(new Uri(uri), "auth/loginTwoFA").ToString(), new TwoFARequest { Totp = totp }, true, http);

            if (!success)
            {
                return null;
            }

            return response.BearerToken;
        }

        /// <summary>
        /// Posts the same credentials to every configured endpoint in parallel, the current one
        /// included, so the current endpoint's saved token is replaced by a fresh one from this
        /// second login. The URIs are absolute, so the base address of the client from Http does
        /// not matter, though its header still carries the current Token. Each accepted token is
        /// saved under its endpoint URL, after a second factor where the server asks for one;
        /// rejections are only logged to the console.
        /// </summary>
        private async Task TryOtherEndpoints(string email, string password, string? twoFa)
        {
            // Initial passwords (this fixed one, or one that must be changed) are never tried on other servers.
            if (password == "Init1234" || Role == AccessRole.PasswordReset)
            {
                return;
            }

            Console.WriteLine("Trying these credentials for other endpoints... START");
            // WhenAll waits for all endpoints. One that throws faults the combined task, which
            // SafeFireAndForget absorbs, while tokens already saved for other endpoints stay
            // written.
            await Task.WhenAll(Options.BendAPIEndpoints.Select(async ep =>
            {
                var (success, response, _) = await PostAsync<LoginResponse>(new Uri(new Uri(ep.Item2), "auth/login").ToString(), new LoginRequest { Login = email, Password = password }, true);

                if (success)
                {
                    IdentityModelEventSource.ShowPII = true;
                    if (new JwtSecurityTokenHandler().ReadToken(response.BearerToken) is JwtSecurityToken token)
                    {
                        // The role stays the current session's, which Login has set.
                        if (token.Claims.Any(x => x.Type == "twoFARequired"))
                        {
                            if (twoFa is not null)
                            {
                                var twoFaToken = await LoginTwoFaOnEndpoint(ep.Item2, twoFa, response.BearerToken).ConfigureAwait(false);
                                if (twoFaToken is null)
                                {
                                    Console.WriteLine(ep.Item1 + " 2FA required but not entered");
                                    return;
                                }
                                // The partial token is replaced by the one from the second-factor
                                // call, and it is read again below to confirm the twoFARequired
                                // claim is gone.
                                response.BearerToken = twoFaToken;
                            }
                            else
                            {
                                Console.WriteLine(ep.Item1 + " 2FA policy required but 2FA auth is not enabled");
                                return;
                            }

                            try
                            {
                                IdentityModelEventSource.ShowPII = true;
                                var newToken = new JwtSecurityTokenHandler().ReadToken(response.BearerToken) as JwtSecurityToken;
                                if (newToken!.Claims.Any(x => x.Type == "twoFARequired"))
                                {
                                    Console.WriteLine(ep.Item1 + " 2FA auth failed");
                                    return;
                                }
                            }
                            catch
                            {
                                // A token that cannot be read here is only logged; success stays
                                // true, so the token is still saved below.
                                Console.WriteLine(ep.Item1 + " Error!");
                            }
                        }
                    }
                }

                if (success)
                {
                    // The early returns above skip this step, so an endpoint that asks for a
                    // second factor is saved only after its code has been accepted.
                    await UpdateEndpointToken(ep.Item2, response.BearerToken);
                    Console.WriteLine(ep.Item1 + " Success");
                }
                else
                {
                    Console.WriteLine(ep.Item1 + " Invalid credentials");
                }
            }));
            Console.WriteLine("Trying these credentials for other endpoints... END");
        }

        /// <summary>
        /// Posts the code with the partial Token through Http. On failure the partial token is put
        /// back, because PostAsync's 401 path may have cleared it. On success only Token changes;
        /// role, user name, storage and capabilities are left to the password Login that calls
        /// this.
        /// </summary>
        internal async Task<bool> LoginTwoFA(string totp)
        {
            var originalToken = Token;

            var (success, response, _) = await PostAsync<LoginResponse>("auth/loginTwoFA", new TwoFARequest { Totp = totp });

            if (!success)
            {
                Token = originalToken;
                return false;
            }

            Token = response.BearerToken;
            return true;
        }

        /// <summary>
        /// Removes only the current endpoint's entry from the saved sessions, plus any entries with
        /// empty tokens, so sessions on other servers stay. It then clears the token in memory and
        /// in storage and goes to the login page with forceLoad true. Role, Username, CasinoName
        /// and the currencies are not reset here.
        /// </summary>
        internal async Task Logout()
        {
            List<(string, string)>? prevSessions = null;

            if (await LocalStorage.ContainKeyAsync("PrevSessions"))
            {
                var json = await LocalStorage.GetItemAsStringAsync("PrevSessions");
                prevSessions = JsonConvert.DeserializeObject<List<(string, string)>>(json);
            }

            if (prevSessions is null)
            {
                prevSessions = new List<(string, string)>();
            }

            prevSessions.RemoveAll(x => x.Item1 == Options.BendAPIEndpoints[SelectedEndpoint].Item2);

            prevSessions.RemoveAll(x => string.IsNullOrEmpty(x.Item2));

            await LocalStorage.SetItemAsStringAsync("PrevSessions", JsonConvert.SerializeObject(prevSessions));

            Token = null;
            // Writes a null token instead of removing the APIToken key.
            await LocalStorage.SetItemAsync<string>("APIToken", Token);
            NavigationManager.NavigateTo("/login", true);
        }

        /// <summary>
        /// Keeps the current login reachable before showing the login page for another server. The
        /// current URL and Token are added to the saved sessions only if that URL is not listed
        /// yet, so an existing entry keeps its older token. Entries with empty tokens are then
        /// dropped, which also drops the new entry straight away if Token was already null. The
        /// capability probe runs after Token is cleared, so it goes out without a token header.
        /// </summary>
        internal async Task SwitchSessions()
        {
            List<(string, string)>? prevSessions = null;

            if (await LocalStorage.ContainKeyAsync("PrevSessions"))
            {
                var json = await LocalStorage.GetItemAsStringAsync("PrevSessions");
                prevSessions = JsonConvert.DeserializeObject<List<(string, string)>>(json);
            }

            if (prevSessions is null)
            {
                prevSessions = new List<(string, string)>();
            }

            if (prevSessions.Where(x => x.Item1 == Options.BendAPIEndpoints[SelectedEndpoint].Item2).Count() == 0)
            {
                prevSessions.Add((Options.BendAPIEndpoints[SelectedEndpoint].Item2, Token!));
            }

            prevSessions.RemoveAll(x => string.IsNullOrEmpty(x.Item2));

            await LocalStorage.SetItemAsStringAsync("PrevSessions", JsonConvert.SerializeObject(prevSessions));

            Token = null;
            await LocalStorage.SetItemAsync<string>("APIToken", Token);
            await CheckServerCapabilities().ConfigureAwait(false);
            NavigationManager.NavigateTo("/login?switch=true", true);
        }

        /// <summary>
        /// Like CheckPassword: a direct POST where only 200 is success, with no 401 handling and no
        /// dialog.
        /// </summary>
        internal async Task<bool> EnableTwoFA(string totpKey, string totpVerification)
        {
            using (await Js.ShowLoader())
            {
                var response = await Http.PostAsync("auth/enableTwoFA", new StringContent(JsonConvert.SerializeObject(new EnableTwoFARequest { TotpKey = totpKey, TotpVerification = totpVerification }), Encoding.UTF8, "application/json"));
                return response.StatusCode == HttpStatusCode.OK;
            }
        }

        /// <summary>
        /// Same pattern as EnableTwoFA; the current code travels as Totp.
        /// </summary>
        internal async Task<bool> DisableTwoFA(string totpVerification)
        {
            using (await Js.ShowLoader())
            {
                var response = await Http.PostAsync("auth/disableTwoFA", new StringContent(JsonConvert.SerializeObject(new TwoFARequest { Totp = totpVerification }), Encoding.UTF8, "application/json"));
                return response.StatusCode == HttpStatusCode.OK;
            }
        }

        /// <summary>
        /// Yields one client for each saved session from GetPreviousSessions, with that session's
        /// URL and token, then the current Http client unless its base address is already among
        /// them. Example: sessions on A and B with the current login on C yields A, B and C; with
        /// the current login on A it yields only A and B, using the saved token for A instead of
        /// the current one.
        /// </summary>
        private async IAsyncEnumerable<HttpClient> GetHttpClientsForLoggedInServers()
        {
            var prevSessions = await GetPreviousSessions().ConfigureAwait(false);

            foreach (var session in prevSessions)
            {
                // using var inside the loop disposes each client when the consumer asks for the
                // next item, so a caller must finish its request inside the loop body, as the
                // statistics methods do.
                using var http = ServiceProvider.GetService<HttpClient>();
                http.BaseAddress = new Uri(session.Item3);
                if (!string.IsNullOrEmpty(session.Item2))
                {
                    http.DefaultRequestHeaders.Add("token", session.Item2);
                }

                yield return http;
            }

            var current = Http;
            // Compares whole URIs, so a saved URL and the configured one must match, trailing
            // slash included.
            if (prevSessions.All(x => new Uri(x.Item3) != current.BaseAddress))
            {
                yield return current;
            }
        }

        /// <summary>
        /// Returns (display name, token, URL, login) for each saved session whose token has not
        /// expired, carries a login claim, and whose URL is still a configured endpoint. Storage is
        /// not rewritten, so filtered entries remain saved.
        /// </summary>
        internal async Task<List<(string, string, string, string)>> GetPreviousSessions()
        {
            List<(string, string)>? prevSessions = null;

            if (await LocalStorage.ContainKeyAsync("PrevSessions"))
            {
                var json = await LocalStorage.GetItemAsStringAsync("PrevSessions");
                prevSessions = JsonConvert.DeserializeObject<List<(string, string)>>(json);
            }
            else
            {
                prevSessions = new List<(string, string)>();
            }

            prevSessions.RemoveAll(x => string.IsNullOrEmpty(x.Item2));

            var sessions = new List<(string, string, string, string)>();

            var jwt = new JwtSecurityTokenHandler();
            // Expired entries are collected into a new list first and then removed, because
            // removing from the list while Where enumerates it would throw. A saved token that is
            // not a readable JWT throws here, outside the try below, and out of the method.
            prevSessions.Where(x => jwt.ReadJwtToken(x.Item2).ValidTo < DateTime.Now).ToList().ForEach(x => prevSessions.Remove(x));

            foreach (var x in prevSessions)
            {
                try
                {
                    var name = jwt.ReadJwtToken(x.Item2).Claims.FirstOrDefault(c => c.Type == "login");
                    if (name is null)
                    {
                        continue;
                    }

                    // SingleOrDefault gives (null, null) when no endpoint matches, so the empty
                    // check skips servers no longer configured. A URL listed twice throws, and the
                    // catch logs it.
                    var display = Options.BendAPIEndpoints.Where(e => e.Item2 == x.Item1).SingleOrDefault().Item1;
                    if (!string.IsNullOrEmpty(display))
                    {
                        sessions.Add((display, x.Item2, x.Item1, name.Value));
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }

            return sessions;
        }

        /// <summary>
        /// Tests a token against any base URL without touching the current session: it uses its own
        /// client and header, and only the status is checked. Any exception gives false, and there
        /// is no loader, redirect or dialog.
        /// </summary>
        internal async Task<bool> CheckToken(string uri, string token)
        {
            try
            {
                using var http = ServiceProvider.GetService<HttpClient>();
                http.BaseAddress = new Uri(uri);
                http.DefaultRequestHeaders.Add("token", token);

                var response = await http.GetAsync("auth/checkToken").ConfigureAwait(false);

                return response.IsSuccessStatusCode;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Swaps the current token for a new one from auth/refreshTokenAdmin, then repeats the
        /// login setup: role and user name from the claims, storage, the initial-setup redirect,
        /// the 2FA notice, the currencies and the capability probe. A chosen currency whose
        /// Lifespan has passed is created again, and without a saved choice the default comes from
        /// CurrencyCalculator.
        /// </summary>
        internal async Task<bool> RefreshToken()
        {
            if (!IsLoggedIn) return false;
            var response = await GetAsync<LoginResponse>("auth/refreshTokenAdmin").ConfigureAwait(false);

            // On failure Token becomes null, so the caller ends up logged out, while the stored
            // APIToken keeps its value; a 401 has already redirected inside GetAsync.
            Token = response.Item1 ? response.Item2!.BearerToken : null;

            if (string.IsNullOrEmpty(Token))
            {
                return false;
            }

            var token = new JwtSecurityTokenHandler().ReadToken(Token) as JwtSecurityToken;

            if (int.TryParse(token!.Claims.FirstOrDefault(x => x.Type == ClaimType.UserRole.ToString())?.Value, out int role))
            {
                Role = (AccessRole)role;
            }

            Username = token.Claims.FirstOrDefault(x => x.Type == ClaimType.UserName.ToString())?.Value ?? "Anonymous";

            await LocalStorage.SetItemAsync("APIToken", Token);

            // The init value overrides the role just read and goes to the password change page.
            // The navigation is not forced, so the method goes on to set the currencies.
            if (token.Claims.FirstOrDefault(x => x.Type == ClaimType.MustNextSetup.ToString())?.Value == "init")
            {
                Role = AccessRole.PasswordReset;
                NavigationManager.NavigateTo("/initChangePassword", false);
            }

            if (token.Claims.Any(x => x.Type == ClaimType.TwoFAPolicy.ToString()))
            {
                await ModalService.ShowMessage("Access restricted", "Your access is restricted until you enable two-factor authentication.\nTo enable two-factor authentication, go to your profile. If you have any issues or questions regarding two-factor authentication, contact the application administrator at support@helpdesk.example").ConfigureAwait(false);
            }

            if (response.Item1)
            {
                ServerCurrency = await GetCurrencyByCodeFromStorageOrCreate(response.Item2.Currency ?? "¤");
                var currencyCalculator = ServiceProvider.GetService<CurrencyCalculator>();
                if (await LocalStorage.ContainKeyAsync("ChosenCurrencyCode"))
                {
                    var resultString = await LocalStorage.GetItemAsStringAsync("ChosenCurrencyCode");
                    ChosenCurrency = await GetCurrencyByCodeFromStorageOrCreate(resultString ?? "¤");
                    if (ChosenCurrency.Lifespan < DateTime.Now)
                    {
                        ChosenCurrency = await currencyCalculator.CreateCurrency(ChosenCurrency.Code);
                    }

                }
                else
                {
                    ChosenCurrency = await currencyCalculator.CreateCurrency("CZK");
                }

                System.Globalization.CultureInfo.DefaultThreadCurrentCulture!.NumberFormat!.CurrencySymbol = ChosenCurrency.Code ?? "¤";
                System.Globalization.CultureInfo.DefaultThreadCurrentUICulture!.NumberFormat!.CurrencySymbol = ChosenCurrency.Code ?? "¤";
                await CheckServerCapabilities().ConfigureAwait(false);
            }

            return response.Item1;
        }

        /// <summary>
        /// Looks the user up by the static Username, so it depends on an earlier login or refresh;
        /// failure gives an empty AdminUser, not null.
        /// </summary>
        internal async Task<AdminUser> GetUserData()
        {
            var (success, response) = await GetAsync<AdminUserResponse>($"admin/userData/{Username}").ConfigureAwait(false);
            return success ? response.User : new();
        }

        internal async Task<List<AdminUser>> GetUsers()
        {
            var (success, response) = await GetAsync<UsersListResponse>("admin/users").ConfigureAwait(false);
            // Failure gives an empty list, so a caller cannot tell a failed call from a server
            // with no users.
            return success ? response.Users.ToList() : new();
        }

        internal async Task<List<Player>> GetPlayersAdmin()
        {
            var (success, response) = await GetAsync<PlayersListResponse>("admin/players").ConfigureAwait(false);
            // Unlike most readers here, failure throws APIException instead of returning an empty
            // value.
            return success ? response.Players.ToList() : throw new APIException();
        }

        internal async Task<List<ReconQueue>> GetReconQueue()
        {
            var (success, response) = await GetAsync<ReconQueueResponse>($"reconqueue/getReconQueueList").ConfigureAwait(false);
            // Throws APIException on failure, like GetPlayersAdmin.
            return success ? response.ReconQueues.ToList() : throw new APIException();
        }

        internal async Task<List<RoyalJackpotConfig>> GetJackpotConfigs()
        {
            // This path is also the RoyalJackpot capability probe in CheckServerCapabilities.
            var (success, response) = await GetAsync<RoyalJackpotConfigResponse>("royalJackpot/listConfig").ConfigureAwait(false);
            return success ? response.Jackpot_Configs.ToList() : new();
        }
        internal async Task<List<RoyalJackpotCycle>> GetJackpotCycles()
        {
            var (success, response) = await GetAsync<RoyalJackpotCycleResponse>("royalJackpot/list").ConfigureAwait(false);
            return success ? response.Jackpot_Cycles.ToList() : new();
        }

        internal async Task<List<RoyalJackpotCyclePlus>> GetJackpotCyclesPlus()
        {
            var (success, response) = await GetAsync<RoyalJackpotCyclePlusResponse>("royalJackpot/listPlus").ConfigureAwait(false);
            return success ? response.Jackpot_Cycles_Plus.ToList() : new();
        }


        internal async Task<bool> ReconQueueDelete(ReconQueue recon)
        {
            // The whole ReconQueue object is sent as the body, and only the success flag is
            // returned.
            var (success, response, error) = await PostAsync<object>("reconqueue/delete", recon).ConfigureAwait(false);
            return success;
        }

        internal async Task<BendStats_playerDetail> GetPlayersDetailBendStats(DateTime from, DateTime to, string chosenPlayer)
        {
            // Dates go into the path as yyyy-MM-dd HH:mm:ss with a space; in a custom format ':'
            // is the current culture's time separator. chosenPlayer is inserted as given, without
            // escaping.
            var (success, response) = await GetAsync<PlayerDetailListResponse>($"playerStats/playersdetail/{from:yyyy-MM-dd HH:mm:ss}/{to:yyyy-MM-dd HH:mm:ss}/{chosenPlayer}").ConfigureAwait(false);
            return success ? response.Player : new();
        }

        internal async Task<List<BendStats_playerSummary>> GetPlayersSummaryBendStats(DateTime from, DateTime to, int order, string param)
        {
            // order and param are inserted as path segments just as the caller passes them.
            var (success, response) = await GetAsync<PlayersSummaryListResponse>($"playerStats/playerstop5summary/{from:yyyy-MM-dd HH:mm:ss}/{to:yyyy-MM-dd HH:mm:ss}/{order}/{param}").ConfigureAwait(false);
            return success ? response.Players.ToList() : new();
        }

        internal async Task<List<BendStats_playersStatistics>> GetPlayersStatisticsBendStats(DateTime from, DateTime to, string timeInterval)
        {
            var (success, response) = await GetAsync<PlayersStatisticsListResponse>($"playerStats/statistics/{from:yyyy-MM-dd HH:mm:ss}/{to:yyyy-MM-dd HH:mm:ss}/{timeInterval}").ConfigureAwait(false);
            return success ? response.Players.ToList() : new();
        }

        internal async Task<List<BendStats_playerRetention>> GetPlayersRetentionBendStats(DateTime from, DateTime to, string timeInterval, string chosenPlayer)
        {
            var (success, response) = await GetAsync<PlayersRetentionListResponse>($"playerStats/playerRetention/{from:yyyy-MM-dd HH:mm:ss}/{to:yyyy-MM-dd HH:mm:ss}/{timeInterval}/{chosenPlayer}").ConfigureAwait(false);
            return success ? response.Players.ToList() : new();
        }

        /// <summary>
        /// An empty name returns an empty string without a request; otherwise the id comes back as
        /// an int and is returned as text, or as an empty string on failure.
        /// </summary>
        internal async Task<string> GetSelectedPlayerId(string selectedPlayer)
        {
            if (string.IsNullOrEmpty(selectedPlayer))
            {
                return "";
            }

            var (success, response) = await GetAsync<int>($"playerStats/getSelectedPlayerId/{selectedPlayer}").ConfigureAwait(false);
            if (success)
            {
                return response.ToString();
            }
            return "";
        }
        /// <summary>
        /// Mirrors GetSelectedPlayerId in the other direction: an empty id gives an empty string
        /// without a request.
        /// </summary>
        internal async Task<string> GetLoginFromId(string playerId)
        {
            if (string.IsNullOrEmpty(playerId))
            {
                return "";
            }

            var (success, response) = await GetAsync<string>($"playerStats/getLoginFromId/{playerId}").ConfigureAwait(false);
            if (success)
            {
                return response.ToString();
            }
            return "";
        }
        /// <summary>
        /// These dashboard readers return the inner object of their response, or a new empty one on
        /// failure, so pages always get a value that is not null.
        /// </summary>
        internal async Task<BendStats_TodayStats> GetTodayTotal()
        {
            var (success, response) = await GetAsync<TodayStatsResponse>($"dashboard/todayStats/").ConfigureAwait(false);
            return success ? response.Today : new();
        }

        internal async Task<int> GetCurrentActiveSessions()
        {
            var (success, response) = await GetAsync<int>($"dashboard/activeSessionsNumber/").ConfigureAwait(false);
            // Zero on failure, the same as no active sessions.
            return success ? response : 0;
        }

        internal async Task<List<BendStats_GameDailyBet>> GetDailyBet()
        {
            var (success, response) = await GetAsync<GameDailyBetResponse>($"dashboard/DailyBetMonths/").ConfigureAwait(false);
            return success ? response.Games.ToList() : new();
        }

        internal async Task<List<BendStats_GameSummaryNetto>> GetGamesNetto(DateTime from, DateTime to)
        {
            var (success, response) = await GetAsync<GameSummaryNettoResponse>($"dashboard/gameNettoTop5/{from:yyyy-MM-dd HH:mm:ss}/{to:yyyy-MM-dd HH:mm:ss}").ConfigureAwait(false);
            return success ? response.Games.ToList() : new();
        }

        internal async Task<List<BendStats_GameSummarySpins>> GetGamesSpins(DateTime from, DateTime to)
        {
            var (success, response) = await GetAsync<GameSummarySpinsResponse>($"dashboard/gameSpinsTop5/{from:yyyy-MM-dd HH:mm:ss}/{to:yyyy-MM-dd HH:mm:ss}").ConfigureAwait(false);
            return success ? response.Games.ToList() : new();
        }

        internal async Task<List<BendStats_GameSummaryBet>> GetGamesBet(DateTime from, DateTime to)
        {
            var (success, response) = await GetAsync<GameSummaryBetResponse>($"dashboard/gameBetTop5/{from:yyyy-MM-dd HH:mm:ss}/{to:yyyy-MM-dd HH:mm:ss}").ConfigureAwait(false);
            return success ? response.Games.ToList() : new();
        }

        internal async Task<BendStats_CasinoOfTheMonth> GetCasinoOfTheMonth()
        {
            var (success, response) = await GetAsync<CasinoOfTheMonthResponse>($"casinos/casinoOfTheMonth/").ConfigureAwait(false);
            return success ? response.Casino : new();
        }

        internal async Task<BendStats_CasinoBestPerform> GetCasinoBestPerform()
        {
            var (success, response) = await GetAsync<CasinoBestPerformResponse>($"casinos/bestPerform/").ConfigureAwait(false);
            return success ? response.Casino : new();
        }
        internal async Task<List<BendStats_CasinoGrowth>> GetCasinoGrowth()
        {
            var (success, response) = await GetAsync<CasinoGrowthResponse>($"casinos/casinosGrowth/").ConfigureAwait(false);
            return success ? response.Casinos.ToList() : new();
        }
        /// <summary>
        /// Takes the first name of the returned list. An empty list gives null, in spite of the !
        /// and the string return type; failure gives an empty string, which Login stores as it is.
        /// </summary>
        internal async Task<string> GetCasinoName()
        {
            var (success, response) = await GetAsync<List<string>>($"bookkeeping/getCasinoName").ConfigureAwait(false);
            return success ? response.FirstOrDefault()! : "";
        }


        internal async Task<List<MultiplayerTableOverview>> GetMultiplayerTablesOverview(bool supressLoader)
        {
            var (success, response) = await GetAsync<List<MultiplayerTableOverview>>($"admin/multiplayerTablesOverview", supressLoader: supressLoader).ConfigureAwait(false);
            // Returns the deserialised list itself, or a new empty list on failure.
            return success ? response! : new();

        }
        internal async Task<BendStats_PlayerOfTheMonth> GetPlayerOfTheMonth()
        {
            var (success, response) = await GetAsync<PlayerOfTheMonthResponse>($"playerStats/playerOfTheMonth/").ConfigureAwait(false);
            return success ? response.Player : new();
        }

        internal async Task<BendStats_PlayerMostSpins> GetPlayerMostSpins()
        {
            var (success, response) = await GetAsync<PlayerMostSpinsResponse>($"playerStats/playerMostSpins/").ConfigureAwait(false);
            return success ? response.Player : new();
        }
        internal async Task<BendStats_PlayerMaxWin> PlayerGetMaxWin()
        {
            var (success, response) = await GetAsync<PlayerMaxWinResponse>($"playerStats/playerMaxWin/").ConfigureAwait(false);
            return success ? response.Player : new();
        }
        internal async Task<BendStats_PlayerMaxFactor> GetPlayerMaxFactor()
        {
            var (success, response) = await GetAsync<PlayerMaxFactorResponse>($"playerStats/playerMaxFactor/").ConfigureAwait(false);
            return success ? response.Player : new();
        }

        /// <summary>
        /// GetGameOfTheMonth and GetGameOfLastMonth share one response type and differ only in the
        /// path.
        /// </summary>
        internal async Task<BendStats_Game_GameOfTheMonth> GetGameOfTheMonth()
        {
            var (success, response) = await GetAsync<Game_GameOfTheMonthResponse>($"gameDetail/gameOfTheMonth/").ConfigureAwait(false);
            return success ? response.Game : new();
        }

        internal async Task<BendStats_Game_MostPlayed> GetGameMostSpins()
        {
            var (success, response) = await GetAsync<Game_MostPlayedResponse>($"gameDetail/gameMostSpins/").ConfigureAwait(false);
            return success ? response.Game : new();
        }
        internal async Task<BendStats_Game_MaxBet> GetGameMaxBet()
        {
            var (success, response) = await GetAsync<Game_MaxBetResponse>($"gameDetail/gameMaxBet/").ConfigureAwait(false);
            return success ? response.Game : new();
        }
        internal async Task<BendStats_Game_Looser> GetGameLooser()
        {
            var (success, response) = await GetAsync<Game_LooserResponse>($"gameDetail/gameLooser/").ConfigureAwait(false);
            return success ? response.Game : new();
        }

        internal async Task<BendStats_Game_GameOfTheMonth> GetGameOfLastMonth()
        {
            var (success, response) = await GetAsync<Game_GameOfTheMonthResponse>($"gameDetail/gameOfLastMonth/").ConfigureAwait(false);
            return success ? response.Game : new();
        }

        internal async Task<BendStats_Game_MostPlayed> GetGameMostSpinsLastMonth()
        {
            var (success, response) = await GetAsync<Game_MostPlayedResponse>($"gameDetail/gameMostSpinsLastMonth/").ConfigureAwait(false);
            return success ? response.Game : new();
        }
        internal async Task<List<BendStats_Game_Growth>> GetGameGrowth()
        {
            var (success, response) = await GetAsync<Game_GrowthResponse>($"gameDetail/gamesGrowth/").ConfigureAwait(false);
            return success ? response.Games.ToList() : new();
        }

        internal async Task<List<BendStats_GameDetail_Cluster>> GetGameDetailClusters(DateTime from, DateTime to, string chosenGame)
        {
            var (success, response) = await GetAsync<GameDetail_ClusterResponse>($"gameDetail/clusters/{from:yyyy-MM-dd HH:mm:ss}/{to:yyyy-MM-dd HH:mm:ss}/{chosenGame}").ConfigureAwait(false);
            return success ? response.Games.ToList() : new();
        }

        internal async Task<List<BendStats_GameDetail_Summary>> GetGameDetailSummaries(DateTime from, DateTime to)
        {
            var (success, response) = await GetAsync<GameCompare_SummariesResponse>($"gameCompare/summaries/{from:yyyy-MM-dd HH:mm:ss}/{to:yyyy-MM-dd HH:mm:ss}").ConfigureAwait(false);
            // Sorted by Netto, highest first, before it is returned.
            return success ? response.Games.OrderByDescending(x => x.Netto).ToList() : new();
        }

        internal async Task<List<BendStats_GameDetail_Summary>> GetGameDetailSummariesFreeRounds(DateTime from, DateTime to)
        {
            var (success, response) = await GetAsync<GameCompare_SummariesResponse>($"gameCompare/summariesFreeRounds/{from:yyyy-MM-dd HH:mm:ss}/{to:yyyy-MM-dd HH:mm:ss}").ConfigureAwait(false);
            return success ? response.Games.OrderByDescending(x => x.Netto).ToList() : new();
        }

        /// <summary>
        /// Played games and played multigames each return the list as deserialised, or an empty
        /// list on failure.
        /// </summary>
        internal async Task<List<Game>> GetPlayedGames()
        {
            var (success, response) = await GetAsync<List<Game>>($"gameCompare/playedGames").ConfigureAwait(false);
            return success ? response : new();
        }

        internal async Task<List<Game>> GetPlayedMultigames()
        {
            var (success, response) = await GetAsync<List<Game>>($"gameCompare/playedMultigames").ConfigureAwait(false);
            return success ? response : new();
        }

        internal async Task<BendStats_GameDetail_Summary> GetGameDetailSummary(DateTime from, DateTime to, string chosenGame)
        {
            var (success, response) = await GetAsync<GameDetail_SummaryResponse>($"gameDetail/summary/{from:yyyy-MM-dd HH:mm:ss}/{to:yyyy-MM-dd HH:mm:ss}/{chosenGame}").ConfigureAwait(false);
            return success ? response.Game : new();
        }
        internal async Task<List<BendStats_GameDetail_Statistics>> GetGameDetailStatistics(DateTime from, DateTime to, string timeInterval, string chosenGame)
        {
            var (success, response) = await GetAsync<GameDetail_StatisticsResponse>($"gameDetail/gameStatistics/{from:yyyy-MM-dd HH:mm:ss}/{to:yyyy-MM-dd HH:mm:ss}/{timeInterval}/{chosenGame}").ConfigureAwait(false);
            return success ? response.Games.ToList() : new();
        }
        internal async Task<List<BendStats_GameDetail_Statistics>> GetGamesCompareStatistics(DateTime from, DateTime to, string timeInterval, List<Game> games)
        {
            // Game names are joined with commas inside square brackets into a names query
            // parameter, without escaping: games A and B give ?names=[A,B].
            var url = $"?names=[{string.Join(",", games.Select(g => g.Name))}]";
            var (success, response) = await GetAsync<GameDetail_StatisticsResponse>($"gameCompare/gamesStatistics/{from:yyyy-MM-dd HH:mm:ss}/{to:yyyy-MM-dd HH:mm:ss}/{timeInterval}{url}").ConfigureAwait(false);
            return success ? response.Games.ToList() : new();
        }
        /// <summary>
        /// Goes through every logged-in server and concatenates their rows in the order the servers
        /// are yielded, skipping servers whose call fails. The catch also covers a success whose
        /// list is null, but an exception from the enumeration itself escapes the loop.
        /// </summary>
        internal async Task<List<BendStats_Casino_Statistics>> GetCasinosTotal(DateTime from, DateTime to)
        {
            var result = new List<BendStats_Casino_Statistics>();
            await foreach (var http in GetHttpClientsForLoggedInServers().ConfigureAwait(false))
            {
                try
                {
                    // The path resolves against the base address of the client passed in, not
                    // against the selected endpoint.
                    var (success, response) = await GetAsync<Casinos_StatisticsResponse>($"casinos/summary/total/{from:yyyy-MM-dd HH:mm:ss}/{to:yyyy-MM-dd HH:mm:ss}", http: http).ConfigureAwait(false);
                    if (success)
                    {
                        result.AddRange(response.Casino_Statistics);
                    }
                }
                catch
                {
                    // Ignored
                }
            }
            return result;
        }

        internal async Task<List<BendStats_Casinos_Summary>> GetCasinoSummaryWeek()
        {
            // Queries only the selected server; GetCasinosSummaryWeek below merges all logged-in
            // servers.
            var (success, response) = await GetAsync<Casinos_SummaryResponse>($"casinos/summary/week").ConfigureAwait(false);
            return success ? response.Casino_Summary.ToList() : new();
        }

        internal async Task<List<BendStats_Casinos_Summary>> GetCasinosSummaryWeek()
        {
            var result = new List<BendStats_Casinos_Summary>();
            await foreach (var http in GetHttpClientsForLoggedInServers().ConfigureAwait(false))
            {
                try
                {
                    var (success, response) = await GetAsync<Casinos_SummaryResponse>($"casinos/summary/week", http: http).ConfigureAwait(false);
                    if (success)
                    {
                        result.AddRange(response.Casino_Summary);
                    }
                }
                catch
                {
                    // Ignored
                }
            }
            return result;
        }

        internal async Task<List<BendStats_Casinos_Summary>> GetCasinosSummaryMonth()
        {
            var result = new List<BendStats_Casinos_Summary>();
            await foreach (var http in GetHttpClientsForLoggedInServers().ConfigureAwait(false))
            {
                try
                {
                    var (success, response) = await GetAsync<Casinos_SummaryResponse>($"casinos/summary/month", http: http).ConfigureAwait(false);
                    if (success)
                    {
                        result.AddRange(response.Casino_Summary);
                    }
                }
                catch
                {
                    // Ignored
                }
            }
            return result;
        }

        internal async Task<List<BendStats_Casino_Statistics>> GetCasinoTotal(int chosenCasino)
        {
            // The bookkeeping paths take the numeric casino id, as returned by GetCasinoIdByName.
            var (success, response) = await GetAsync<Casinos_StatisticsResponse>($"bookkeeping/summary/total/{chosenCasino}").ConfigureAwait(false);
            return success ? response.Casino_Statistics.ToList() : new();
        }

        internal async Task<List<BendStats_Casino_Statistics>> GetCasinoTotalFreeSpins(int chosenCasino)
        {
            var (success, response) = await GetAsync<Casinos_StatisticsResponse>($"bookkeeping/summary/totalFreeSpin/{chosenCasino}").ConfigureAwait(false);
            return success ? response.Casino_Statistics.ToList() : new();
        }
        internal async Task<List<BendStats_Casinos_Summary>> GetCasinoSummaryWeek(int chosenCasino)
        {
            var (success, response) = await GetAsync<Casinos_SummaryResponse>($"bookkeeping/summary/week/{chosenCasino}").ConfigureAwait(false);
            return success ? response.Casino_Summary.ToList() : new();
        }

        internal async Task<List<BendStats_Casinos_Summary>> GetCasinoSummaryMonth(int chosenCasino)
        {
            var (success, response) = await GetAsync<Casinos_SummaryResponse>($"bookkeeping/summary/month/{chosenCasino}").ConfigureAwait(false);
            return success ? response.Casino_Summary.ToList() : new();
        }

        internal async Task<BendStats_casino> GetCasinoIdByName(string selectedCasino)
        {
            var (success, response) = await GetAsync<CasinoResponse>($"bookkeeping/id/{selectedCasino}").ConfigureAwait(false);
            return success ? response.Casino : new();
        }

        internal async Task<string> GetReplayLink(Guid sessionId, int? roundNumber)
        {
            // A null roundNumber is sent as round 0, HideCredit is always true, and
            // LinkValiditySeconds is sent as 0. Failure gives an empty string.
            var (success, response, _) = await PostAsync<GetReplayLinkResponse>($"game/getReplayLink", new GetReplayLinkRequest { SessionId = sessionId, RoundNumber = roundNumber ?? 0, HideCredit = true, LinkValiditySeconds = 0 }).ConfigureAwait(false);
            return success ? response.ReplayLink : "";

        }

        internal async Task<List<BendStats_session>> GetSessionsStatistics(DateTime from, DateTime to, string GameNameSelect, int CasinoNameSelect, string SessionSelect, string PlayerSelect)
        {
            // The filters go into the query string without escaping, and the result is sorted by
            // datetimeClosed, oldest first.
            var (success, response) = await GetAsync<SessionResponse>($"sessionStats/summary/{from:yyyy-MM-dd HH:mm:ss}/{to:yyyy-MM-dd HH:mm:ss}/?GameNameSelect={GameNameSelect}&CasinoNameSelect={CasinoNameSelect}&SessionSelect={SessionSelect}&PlayerSelect={PlayerSelect}").ConfigureAwait(false);
            return success ? response.Sessions.OrderBy(x => x.datetimeClosed).ToList() : new();
        }

        internal async Task<DeviceInfo> GetSessionSummaryDevice(DateTime from, DateTime to, List<Game> games, int CasinoNameSelect, string SessionSelect, string PlayerSelect)
        {
            // The games list is written as [A,B], like the names parameter of
            // GetGamesCompareStatistics.
            var gameNames = $"[{ string.Join(",", games.Select(g => g.Name))}]";

            var (success, response) = await GetAsync<DeviceResponse>($"sessionStats/summaryDevice/{from:yyyy-MM-dd HH:mm:ss}/{to:yyyy-MM-dd HH:mm:ss}/?GameNameSelect={gameNames}&CasinoNameSelect={CasinoNameSelect}&SessionSelect={SessionSelect}&PlayerSelect={PlayerSelect}").ConfigureAwait(false);
            return success ? response.Device : new();
        }

        internal async Task<List<AgentSummary>> GetAgentsSummary(DateTime from, DateTime to, List<Game> games, int CasinoNameSelect, string SessionSelect, string PlayerSelect)
        {
            var gameNames = $"[{string.Join(",", games.Select(g => g.Name))}]";

            var (success, response) = await GetAsync<AgentsResponse>($"sessionStats/agentsSummary/{from:yyyy-MM-dd HH:mm:ss}/{to:yyyy-MM-dd HH:mm:ss}/?GameNameSelect={gameNames}&CasinoNameSelect={CasinoNameSelect}&SessionSelect={SessionSelect}&PlayerSelect={PlayerSelect}").ConfigureAwait(false);
            return success ? response.Agents.ToList() : new();
        }

        internal async Task<List<BendStats_session>> GetSession(string SessionSelect)
        {
            // A single session lookup still returns a list, sorted by close time.
            var (success, response) = await GetAsync<SessionResponse>($"sessionStats/session/?SessionSelect={SessionSelect}").ConfigureAwait(false);
            return success ? response.Sessions.OrderBy(x => x.datetimeClosed).ToList() : new();
        }

        internal async Task<List<BendStats_session>> GetSessionsActive(DateTime from, DateTime to, string GameNameSelect, string SessionSelect, string PlayerSelect)
        {
            var (success, response) = await GetAsync<SessionResponse>($"sessionStats/activeSessions/{from:yyyy-MM-dd HH:mm:ss}/{to:yyyy-MM-dd HH:mm:ss}/?GameNameSelect={GameNameSelect}&SessionSelect={SessionSelect}&PlayerSelect={PlayerSelect}").ConfigureAwait(false);
            // Active sessions are sorted by datetimeCreated, while the other session lists use
            // close time.
            return success ? response.Sessions.OrderBy(x => x.datetimeCreated).ToList() : new();
        }

        internal async Task<List<RoundPlus>> GetSessionRounds(string SessionSelect)
        {
            var (success, response) = await GetAsync<RoundResponse>($"sessionStats/rounds/{SessionSelect}").ConfigureAwait(false);
            return success ? response.Rounds.ToList() : new();
        }

        internal async Task<List<BendStats_casino>?> GetCasinos()
        {
            var (success, response) = await GetAsync<List<BendStats_casino>>("bendStats/casinos").ConfigureAwait(false);
            // Unlike most readers, this gives null on failure, so callers can tell a failed call
            // from an empty list; GetGames and the other nullable readers below do the same.
            return success ? response : null;
        }

        internal async Task<decimal> GetPlayerBalance(int id)
        {
            var (success, response) = await GetAsync<decimal>($"admin/getBalance/{id}").ConfigureAwait(false);
            // Zero on failure, the default for decimal.
            return success ? response : default;
        }

        internal async Task<bool> BlockUser(int id, bool block)
        {
            // The block flag picks the path, and the body carries only the id.
            var (success, response, error) = await PostAsync<object>(block ? "admin/users/block" : "admin/users/unblock", new IdRequestResponse { Id = id }).ConfigureAwait(false);
            return success;
        }

        internal async Task<bool> BlockPlayer(int id, bool block)
        {
            var (success, response, error) = await PostAsync<object>(block ? "admin/players/block" : "admin/players/unblock", new IdRequestResponse { Id = id }).ConfigureAwait(false);
            return success;
        }

        internal async Task<bool> UserUpdate(int id, AccessRole role)
        {
            // The PATCH body carries only the id and the new role.
            var (success, response, error) = await PatchAsync<object>("admin/users", new UpdateUserRequest { Id = id, Role = role }).ConfigureAwait(false);
            return success;
        }

        internal async Task<bool> UserSetPassword(string psswd, string oldPsswd)
        {
            // The new password is sent as Password and the old one as PasswordOld.
            var (success, response, error) = await PatchAsync<object>($"admin/userUpdatePassword", new ChangePasswordRequest { Password = psswd, PasswordOld = oldPsswd }).ConfigureAwait(false);
            return success;
        }

        /// <summary>A random initial password, with upper and lower case letters and numbers as the
        /// password rules ask, which the user must change at the first sign-in.</summary>
        internal static string NewInitialPassword() => RandomNumberGenerator.GetString("ABCDEFGHJKLMNPQRSTUVWXYZ", 4)
            + RandomNumberGenerator.GetString("abcdefghijkmnopqrstuvwxyz", 4) + RandomNumberGenerator.GetString("23456789", 4);

        /// <summary>
        /// The user is picked by login, not by id, and resetTwoFa is sent as DisableTwoFa. A psswd
        /// from NewInitialPassword always has twelve characters: four capitals, four small letters
        /// and four digits, in that order.
        /// </summary>
        internal async Task<bool> UserSetPasswordDefault(string login, bool resetTwoFa, string psswd)
        {
            var (success, response, error) = await PatchAsync<object>($"admin/userUpdatePasswordDefault", new UpdateUserRequest { Login = login, Password = psswd, DisableTwoFa = resetTwoFa }).ConfigureAwait(false);
            return success;
        }

        internal async Task<bool> UserCreate(CreateUserRequest req)
        {
            // Creates through PUT on the same path that UserUpdate patches.
            var (success, response, error) = await PutAsync<object>("admin/users", req).ConfigureAwait(false);
            return success;
        }

        internal async Task<bool> RoyalJackpotCreate(RoyalJackpotConfig req)
        {
            // Create and update both POST the whole config and return only the success flag.
            var (success, response, error) = await PostAsync<object>("royalJackpot/create", req).ConfigureAwait(false);
            return success;
        }

        internal async Task<bool> RoyalJackpotUpdate(RoyalJackpotConfig req)
        {
            var (success, response, error) = await PostAsync<object>("royalJackpot/update", req).ConfigureAwait(false);
            return success;
        }

        internal async Task<List<Game>?> GetGames()
        {
            var (success, response) = await GetAsync<List<Game>>("admin/games").ConfigureAwait(false);
            return success ? response : null;
        }

        internal async Task<List<Game>?> GetMultigames()
        {
            var (success, response) = await GetAsync<List<Game>>("admin/multigames").ConfigureAwait(false);
            return success ? response : null;
        }

        internal async Task<bool> GameUpdate(GamePatch game)
        {
            var (success, response, error) = await PatchAsync<object>("admin/games", game).ConfigureAwait(false);
            return success;
        }

        internal async Task<List<BetSetDefinition>?> GetBetSetDefinitions()
        {
            var (success, response) = await GetAsync<List<BetSetDefinition>>("admin/betSetDefinitions").ConfigureAwait(false);
            return success ? response : null;
        }

        internal async Task<PluginListResponse?> GetPlugins()
        {
            var (success, response) = await GetAsync<PluginListResponse>("admin/plugins").ConfigureAwait(false);
            return success ? response : null;
        }

        internal async Task<PluginListResponse?> GetAvailablePlugins()
        {
            var (success, response) = await GetAsync<PluginListResponse>("admin/availablePlugins").ConfigureAwait(false);
            return success ? response : null;
        }

        internal async Task<bool> PluginCreate(Plugin req)
        {
            var (success, response, error) = await PutAsync<object>("admin/plugins", req).ConfigureAwait(false);
            return success;
        }

        internal async Task<bool> PluginDelete(Plugin req)
        {
            var (success, response, error) = await PostAsync<object>("admin/plugins/delete", req).ConfigureAwait(false);
            return success;
        }

        internal async Task<bool> PluginSetVersion(Plugin req)
        {
            // The result of the delete is ignored. The return value reflects only the create, and
            // when the create fails the version that was installed is created again.
            var installed = (await GetPlugins().ConfigureAwait(false))?.Plugins.FirstOrDefault(x => x.PackageName == req.PackageName);
            await PluginDelete(req).ConfigureAwait(false);
            bool created = await PluginCreate(req).ConfigureAwait(false);
            // installed is null when GetPlugins failed or the package was not there, and then
            // nothing is created again.
            if (!created && installed != null)
                await PluginCreate(installed).ConfigureAwait(false);
            return created;
        }

        internal async Task<GetFiltersResponse?> GetFilters()
        {
            var (success, response) = await GetAsync<GetFiltersResponse>("admin/filters").ConfigureAwait(false);
            return success ? response : null;
        }

        internal async Task<bool> RestartServer()
        {
            // Only the success flag is read; the body is deserialised as object and dropped.
            var (success, _) = await GetAsync<object>("admin/restartServer").ConfigureAwait(false);
            return success;
        }

        public async Task<List<Transaction>?> GetTransactions(int id)
        {
            var (success, response) = await GetAsync<List<Transaction>>($"admin/players/{id}/transactions").ConfigureAwait(false);
            return success ? response : null;
        }

        public async Task<bool> CreateTransaction(Transaction trans)
        {
            // Only PlayerId and Amount reach the server, both as path segments formatted by
            // interpolation; the body is the JSON null.
            var (success, response, error) = await PutAsync<object>($"admin/players/{trans.PlayerId}/transactions/{trans.Amount}", null).ConfigureAwait(false);
            return success;
        }

        public async Task<GetReplayLinkResponse?> GetReplayLink(GetReplayLinkRequest req)
        {
            // Sends the caller's request as it is and returns the whole response, or null on
            // failure; the other GetReplayLink fills the request itself and returns only the link.
            var (success, response, error) = await PostAsync<GetReplayLinkResponse>("game/getReplayLink/", req).ConfigureAwait(false);
            return success ? response : null;
        }

        public async Task<Currency?> GetCurrency(string currency)
        {
            var (success, response) = await GetAsync<Currency>("currency/getRate/" + currency).ConfigureAwait(false);
            if (success)
            {
                // Code is overwritten with the requested code before the currency is returned.
                response.Code = currency;
            }
            return success ? response : null;
        }

        public async Task<Currency?> GetCurrencyRare(string currency)
        {
            // Same as GetCurrency, but through the getRateRare path.
            var (success, response) = await GetAsync<Currency>("currency/getRateRare/" + currency).ConfigureAwait(false);
            if (success)
            {
                response.Code = currency;
            }
            return success ? response : null;
        }

        public async Task<(string Sid, int roundNumber)?> TranslateExternalId(string externalId)
        {
            // The server turns the external id into a session id and round number; null on
            // failure.
            var (success, response) = await GetAsync<ExternalIdResponse>($"sessionStats/externalIdDecode/{externalId}").ConfigureAwait(false);
            if (success)
            {
                return (response.Sid, response.RoundNumber);
            }

            return null;
        }

        /// <summary>
        /// A private record whose Sid and RoundNumber are filled through its constructor when
        /// Json.NET reads the reply.
        /// </summary>
        record ExternalIdResponse(string Sid, int RoundNumber);

        #endregion
    }
}
