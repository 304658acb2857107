/*
 * Code-behind for the Royal Jackpot index page that adds an injected API service to its base page.
 */
using System.Collections.Concurrent;
using Microsoft.AspNetCore.Components;
using BRIVATIA.Bend.GameServer.Plugin.RoyalJackpot.Model;

namespace BRIVATIA.Bend.Admin.Pages.RoyalJackpot
{
    public partial class RoyalJackpotIndex : RoyalJackpotPage
    {
        /// <summary>
        /// Blazor sets this before the component's lifecycle methods run.
        /// </summary>
        [Inject]
        private API API { get; set; }
    }
}
