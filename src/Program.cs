/*
 * Starts the Blazor WebAssembly client. Main sets a Czech culture with the generic currency sign,
 * registers services, loads appsettings.json over HTTP into the configuration, then runs the host.
 * Shutdown and Restart are reached from services through the nested ShutdownProvider, and they
 * share a static cancellation token source and a restart flag with Main. Cancelling the token ends
 * Main's wait and the flag picks the exit code, while a shutdown without restart ends the process
 * through FailFast.
 */
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Globalization;
using System.Net.Http.Json;
using System.Text.Json.Serialization;
using BRIVATIA.Bend.Admin.Routing;
using Blazored.LocalStorage;
using UAParser;
using static Belvarel.Blazor.Components.ModalServiceExtensions;

namespace BRIVATIA.Bend.Admin
{
    public class Program
    {
        /// <summary>
        /// Its token backs the infinite delay that Main races against the running host.
        /// </summary>
        private static CancellationTokenSource _cancelTokenSource = new CancellationTokenSource();

        private static bool ShouldRestart { get; set; } = false;

        /// <summary>
        /// Sets the flag before shutting down so Main returns the restart exit code.
        /// </summary>
        internal static void Restart()
        {
            ShouldRestart = true;
            Shutdown();
        }

        internal static void Shutdown()
        {
            // Cancel token source and create a new one for the (hopefully) next time
            _cancelTokenSource.Cancel(false);
            _cancelTokenSource = new CancellationTokenSource();
            // The cancelled token lets Main return the restart exit code; a plain shutdown ends
            // the process at once.
            if (!ShouldRestart)
            {
                Environment.FailFast("Going down...");
            }
        }

        public static async Task<int> Main(string[] args)
        {
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("cs-CZ");
            CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("cs-CZ");
            // Changes the currency symbol on the shared default cultures, so currency formatting
            // across the app shows the generic sign.
            CultureInfo.DefaultThreadCurrentCulture.NumberFormat.CurrencySymbol = "¤";
            CultureInfo.DefaultThreadCurrentUICulture.NumberFormat.CurrencySymbol = "¤";

            var builder = WebAssemblyHostBuilder.CreateDefault(args);

            builder.RootComponents.Add<App>("app");
            // ConfigureServices registers the services and returns a separate client set to the
            // app's base address. That client is used only here, to fetch appsettings.json before
            // the host is built.
            using var response = await ConfigureServices(builder, builder.Services).GetAsync("appsettings.json");

            using var stream = await response.Content.ReadAsStreamAsync();
            // The settings must be added before Build so that the built host sees them.
            builder.Configuration.AddJsonStream(stream);

            var host = builder.Build();
            // Returns when the host stops or when Shutdown cancels the token; the delay never ends
            // on its own.
            await Task.WhenAny(host.RunAsync(), Task.Delay(Timeout.Infinite, _cancelTokenSource.Token));

            // 1001 marks a restart and 0 a normal exit.
            return ShouldRestart ? 1001 : 0;
        }

        private static HttpClient ConfigureServices(WebAssemblyHostBuilder builder, IServiceCollection services)
        {
            HttpClient http = new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) };

            // Each resolved HttpClient is a new instance with the same base address as the one
            // returned below.
            services.AddTransient(sp => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });

            // Dependency injection
            services.AddScoped<JS>();
            services.AddScoped<API>();
            services.AddScoped<JawsAPI>();
            services.AddSingleton<RouteManager>();
            services.AddBlazorModal();
            services.AddBlazoredLocalStorageAsSingleton();
            // One shared ShutdownProvider lets injected code call Program's Shutdown or Restart.
            services.AddSingleton<IShutdownProvider>(new ShutdownProvider());
            services.AddSingleton(Parser.GetDefault(new ParserOptions { UseCompiledRegex = false }));
            services.AddSingleton<UserAgentCache>();
            services.AddScoped<CurrencyCalculator>();


            return http;
        }

        private static void AddAppsettingsLocal(WebAssemblyHostBuilder builder)
        {
            if (File.Exists("appsettings.local.json"))
            {
                using (FileStream fileStream = File.OpenRead("appsettings.local.json"))
                {
                    builder.Configuration.AddJsonStream(fileStream);
                }
            }
        }

        /// <summary>
        /// Forwards the interface calls to the static methods, so services reach them without
        /// referencing Program.
        /// </summary>
        internal class ShutdownProvider : IShutdownProvider
        {
            void IShutdownProvider.Shutdown()
            {
                Program.Shutdown();
            }

            void IShutdownProvider.Restart()
            {
                Program.Restart();
            }
            
        }
    }
}
