/*
 * Login page. A user signs in with an email, a password and a 2FA code against a selected
 * endpoint, or resumes a stored previous session. Initialization starts a background loop that,
 * every 20 seconds, reloads the stored sessions, merges them by token into PreviousSessions and
 * checks each token against its server. The loop stops on the first navigation. After the first
 * render the page loads any saved token, refreshes it, runs the JS sign-in hook and checks server
 * health. A query of switch=true opens the profile tab. Changing the endpoint triggers a new
 * health check.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Collections.Generic;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;

using AsyncAwaitBestPractices;
using Belvarel.Blazor.Components;
using Microsoft.JSInterop;
using System.Linq;

namespace BRIVATIA.Bend.Admin.Pages
{
    public class LoginPage : ComponentBase
    {
        private int _selectedEndpoint;

        [Inject] protected NavigationManager NavigationManager { get; set; }

        [Inject] protected API API { get; set; }

        [Inject] protected IJSRuntime JsInterop { get; set; }

        [Inject] protected ModalService ModalService { get; set; }

        JS Js;

        protected API.ServerHealth ServerHealth { get; private set; }
        protected string Email { get; set; }
        protected string TwoFA { get; set; }
        protected string Password { get; set; }
        /// <summary>
        /// Every assignment starts a health check without awaiting it, so the setter returns at
        /// once and the status updates later.
        /// </summary>
        protected int SelectedEndpoint 
        { 
            get => _selectedEndpoint;
            set
            {
                _selectedEndpoint = value;
                CheckServerAvailability();
            }
        }

        // Checks that the server is online
        async Task CheckServerAvailability()
        {
            // Setting the status to Unknown and rendering before the request shows a pending state
            // while the check runs.
            ServerHealth = API.ServerHealth.Unknown;
            StateHasChanged();
            ServerHealth = await API.CheckServerHealth(SelectedEndpoint);
            StateHasChanged();
        }

        protected bool RememberMe { get; set; }

        /// <summary>
        /// Reads the first AssemblyInformationalVersionAttribute of the assembly that declares this
        /// page's type.
        /// </summary>
        public string version => GetType().Assembly.GetCustomAttributes<AssemblyInformationalVersionAttribute>().First().InformationalVersion;

        protected async override Task OnInitializedAsync()
        {
            // Started without awaiting, so the polling loop runs alongside the rest of
            // initialization.
            CheckPreviousSessions().SafeFireAndForget();
            // Writes the backing field directly, so the setter's health check does not run here.
            // The first check happens after the first render.
            _selectedEndpoint = API.SelectedEndpoint;
            Js = new JS(JsInterop);
            await base.OnInitializedAsync();
        }

        protected List<PreviousSession> PreviousSessions { get; private set; } = new();

        protected class PreviousSession
        {
            public string Endpoint { get; set; }
            public string Token { get; set; }
            public string Uri { get; set; }
            public string Login { get; set; }
            public bool? Valid { get; set; }
        }

        async Task CheckPreviousSessions()
        {
            await Task.Yield();
            // The loop tests this flag only at the top of each pass. After a navigation, the
            // current pass, including its 20-second delay, finishes before the handler is removed.
            bool end = false;
            EventHandler<LocationChangedEventArgs> stop = (s, e) => end = true;
            NavigationManager.LocationChanged += stop;
            while (!end)
            {
                var sessions = await API.GetPreviousSessions().ConfigureAwait(false);
                Console.WriteLine($"API.GetPreviousSessions(): {string.Join(", ", sessions.Select(x => x.Item1))}");
                // Builds a copy and swaps it in afterwards, so the rendered list is never changed
                // in place. Entries that are kept retain their object and their Valid value.
                var newList = PreviousSessions.Select(x => x).ToList();
                // Tuples are read as Item1 endpoint, Item2 token, Item3 uri and Item4 login.
                // Example: current tokens A and B with server tokens B and C remove A, keep B, and
                // add C with Valid null.
                newList.RemoveAll(x => !sessions.Any(s => s.Item2 == x.Token));

                newList.AddRange(sessions.Where(s => !newList.Any(x => x.Token == s.Item2)).Select(s => new PreviousSession()
                {
                    Endpoint = s.Item1,
                    Login = s.Item4,
                    Token = s.Item2,
                    Uri = s.Item3,
                    Valid = null,
                }));

                PreviousSessions = newList;

                // Pings the servers.
                await Task.WhenAll(PreviousSessions.Select(x => x).ToList().Select(async s =>
                {
                    s.Valid = await API.CheckToken(s.Uri, s.Token);
                    await InvokeAsync(StateHasChanged);
                }));
                StateHasChanged();
                // Waits 20 seconds between polls.
                await Task.Delay(20000);
            }
            NavigationManager.LocationChanged -= stop;
        }

        protected async override Task OnAfterRenderAsync(bool firstRender)
        {
            // Everything here runs once, after the page exists in the browser, which the JS calls
            // below need.
            if(firstRender)
            {
                await API.LoadTokenFromLocalStorage();
                
                if(API.IsLoggedIn)
                {
                    // Check login is still OK.
                    if(await API.RefreshToken())
                    {
                        // If we have been redirected log back in.
                        NavigationManager.NavigateTo("/", false, false);
                    }
                }

                // Check for SignIN method signing.
                await Js.LoginSignIN();

                // Started without awaiting, so the query handling below is not delayed by the
                // health request.
                _ = CheckServerAvailability();

                // Go directly on the profile tab.
                var query = QueryHelpers.ParseQuery(NavigationManager.ToAbsoluteUri(NavigationManager.Uri).Query);
                // The tab is clicked only when the first switch value parses as true.
                // "?switch=true" clicks it, while "?switch=no" or a missing key does nothing.
                if (query.TryGetValue("switch", out var values) && bool.TryParse(values.First(), out var switchTab) && switchTab)
                    await Js.Click("#custom-tabs-two-profile-tab");

                await base.OnAfterRenderAsync(firstRender);
            }
        }

        protected async Task DoLogin(PreviousSession session)
        {
            // Resumes a stored session with its server URI and token. Navigation to the dashboard
            // happens only when that login succeeds.
            if (await API.Login(session.Uri, session.Token))
                NavigationManager.NavigateTo("/dashboard", false, false);
            else
            {
                await ModalService.ShowMessage("Error", "The server is not responding or your session is no longer valid.").ConfigureAwait(false);
            }
                
        }
        protected async Task DoLogin()
        {
            try
            {
                // The page's endpoint choice is copied to API before the credential login, which
                // takes no endpoint argument.
                API.SelectedEndpoint = SelectedEndpoint;
                // twoFa picks the failure message below: true reports a wrong 2FA code, false
                // reports a wrong login or password.
                var (authenticated, twoFa) = await API.Login(Email, Password, TwoFA);
                if (authenticated)
                {
                    // Check for first Time Login and redirect to the change password page
                    if (Password == "Init1234" || API.Role == BRIVATIA.Bend.Shared.AccessRole.PasswordReset) // InitialPassword admin user
                        NavigationManager.NavigateTo("/initChangePassword", false, false);
                    else
                        NavigationManager.NavigateTo("/dashboard", false, false);
                }
                else
                {
                    await ModalService.ShowMessage("Error", twoFa ? "2FA code is incorrect." : "Invalid login or password.").ConfigureAwait(false);
                    // Re-checks the server after a failed login, so the status shows whether the
                    // server itself is reachable.
                    _ = CheckServerAvailability();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                await ModalService.ShowMessage("Error", "Error communicating with server.").ConfigureAwait(false);
                // After an exception the exception is written to the console, a generic error is
                // shown, and the server status is re-checked.
                _ = CheckServerAvailability();
            }
        }

        /// <summary>
        /// Enter submits the credential login. Any other key returns an already completed task.
        /// </summary>
        protected Task KeyPress(KeyboardEventArgs e) => e.Key == "Enter" ? DoLogin() : Task.CompletedTask;
    }
}
