/*
 * Builds the admin sidebar by hand with a RenderTreeBuilder. It shows a user panel with the
 * current username and role, then a nav list of headers and links chosen by the role the injected
 * API reports, with three sections also gated on server capabilities. BuildRenderTree decides
 * which sections appear, HasRole does the role test, and AddHeader and AddNavItem emit the list
 * entries. Each section uses its own block of sequence numbers, so Blazor's diffing can match the
 * same entry across renders even when other sections are skipped.
 */
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using BRIVATIA.Bend.Shared;
using Belvarel.Blazor.Components;

namespace BRIVATIA.Bend.Admin.Shared
{
    public class Sidebar : ComponentBase
    {
        [Inject]
        NavigationManager NavigationManager { get; set; }
        [Inject]
        API API { get; set; }

        /// <summary>
        /// Three elements are opened here and left open across all the conditional sections: the
        /// sidebar div, the nav and the ul. They are closed together at the end, so every branch in
        /// between must leave the builder balanced.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "sidebar");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "user-panel mt-3 pb-3 mb-3 d-flex");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "info");
            builder.OpenElement(6, "a");
            builder.AddAttribute(7, "href", "/profile");
            builder.AddAttribute(8, "class", "d-block");
            // Username and role are read from the injected API on each render. The role enum is
            // added as content, so it shows in its string form.
            builder.AddContent(9, API.Username);
            builder.CloseElement();
            builder.OpenElement(10, "p");
            builder.AddAttribute(11, "style", "color:grey; margin: 0px;");
            builder.AddContent(12, API.Role);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(13, "nav");
            builder.AddAttribute(14, "class", "mt-2");
            builder.OpenElement(15, "ul");
            builder.AddAttribute(16, "class", "nav nav-pills nav-sidebar flex-column");
            builder.AddAttribute(17, "data-widget", "treeview");
            builder.AddAttribute(18, "role", "menu");
            builder.AddAttribute(19, "data-accordion", "false");

            // With role None no headers or links are added, which leaves an empty ul under the
            // user panel.
            if (API.Role != AccessRole.None)
            {
                if (HasRole(AccessRole.SuperAdmin, AccessRole.Admin, AccessRole.Manager, AccessRole.CasinoAdmin, AccessRole.CasinoSupport, AccessRole.Support, AccessRole.Accountant))
                {
                    AddNavItem(builder, 100, "/redirect/dashboard", "fa-tachometer-alt", "Dashboard");
                }

                if (HasRole(AccessRole.SuperAdmin, AccessRole.Admin, AccessRole.Manager, AccessRole.CasinoAdmin))
                {
                    AddHeader(builder, 200, "Admin");
                    AddNavItem(builder, 210, "/redirect/users", "fa-user-cog", "Users");
                }

                if (HasRole(AccessRole.SuperAdmin, AccessRole.Admin))
                {
                    AddNavItem(builder, 300, "/redirect/gameSettings", "fa-shapes", "Game Settings");
                    AddNavItem(builder, 310, "/redirect/playersadmin", "fa-user", "Admin Players");
                }

                if (HasRole(AccessRole.SuperAdmin))
                {
                    AddNavItem(builder, 400, "/redirect/plugins", "fa-puzzle-piece", "Plugin Management");
                }

                if (HasRole(AccessRole.SuperAdmin, AccessRole.Admin, AccessRole.Manager, AccessRole.CasinoAdmin, AccessRole.CasinoSupport, AccessRole.Support, AccessRole.Accountant))
                {
                    AddHeader(builder, 500, "Statistics");
                    // Accountants get the Statistics header but not the Players link. For example,
                    // an Accountant sees only Game Compare, Game Detail and Casinos in this
                    // section, because Free Rounds and Devices also leave that role out.
                    if (!HasRole(AccessRole.Accountant))
                    {
                        AddNavItem(builder, 510, "/redirect/players", "fa-user-secret", "Players", true);
                    }
                    AddNavItem(builder, 520, "/redirect/gameCompare", "fa-dice", "Game Compare");
                    AddNavItem(builder, 530, "/redirect/gameDetail", "fa-dice-six", "Game Detail", true);
                    if (HasRole(AccessRole.SuperAdmin, AccessRole.Admin, AccessRole.Manager, AccessRole.Accountant))
                    {
                        AddNavItem(builder, 540, "/redirect/casinos", "fa-coins", "Casinos");
                    }
                    if (HasRole(AccessRole.SuperAdmin, AccessRole.Admin, AccessRole.Manager, AccessRole.CasinoAdmin, AccessRole.CasinoSupport, AccessRole.Support))
                    {
                        // The current casino name is appended as the last path segment, so the
                        // link targets that casino's free-round summary.
                        AddNavItem(builder, 550, "/redirect/freeRounds/summary/" + API.CasinoName, "fa-dove", "Free Rounds");
                    }
                    if (HasRole(AccessRole.SuperAdmin, AccessRole.Admin))
                    {
                        AddNavItem(builder, 560, "/redirect/devices", "fa-mobile", "Devices");
                    }
                }

                if (HasRole(AccessRole.SuperAdmin, AccessRole.Admin, AccessRole.Manager, AccessRole.CasinoAdmin, AccessRole.Accountant))
                {
                    AddHeader(builder, 600, "Bookkeeping");
                    AddNavItem(builder, 610, "/redirect/bookkeeping/summary/" + API.CasinoName, "fa-chart-line", "Summary");
                }

                if (HasRole(AccessRole.SuperAdmin, AccessRole.Admin, AccessRole.Manager, AccessRole.CasinoAdmin, AccessRole.CasinoSupport, AccessRole.Support))
                {
                    AddHeader(builder, 700, "Support");
                    AddNavItem(builder, 710, "/redirect/externalId", "fa-language", "Translate ExternalId", true);
                    AddNavItem(builder, 720, "/redirect/sessionsClosed", "fa-history", "Sessions History", true);
                    AddNavItem(builder, 730, "/redirect/sessionsOpen", "fa-door-open", "Active Sessions");
                    AddNavItem(builder, 740, "/redirect/reconqueue", "fa-exclamation", "Unfinished Rounds", true);
                    AddNavItem(builder, 750, "/redirect/multiplayerTables", "fa-table", "Multiplayer Tables", true);
                }

                // These three sections need both a management role and the matching server
                // capability. A SuperAdmin on a server without RoyalJackpot, Trefa or Tournaments
                // support does not get the corresponding section.
                if (HasRole(AccessRole.SuperAdmin, AccessRole.Admin, AccessRole.Manager, AccessRole.CasinoAdmin) && API.IsServerCapabilitySupported(API.ServerCapability.RoyalJackpot))
                {
                    AddHeader(builder, 800, "Royal Jackpot");
                    AddNavItem(builder, 810, "/redirect/royalJackpot", "fa-cog", "Settings");
                    AddNavItem(builder, 820, "/redirect/royalJackpotStatistics", "fa-chart-line", "Statistics");
                }

                if (HasRole(AccessRole.SuperAdmin, AccessRole.Admin, AccessRole.Manager, AccessRole.CasinoAdmin) && API.IsServerCapabilitySupported(API.ServerCapability.Trefa))
                {
                    AddHeader(builder, 900, "Trefa");
                    AddNavItem(builder, 910, "/redirect/createTrefa", "fa-plus-square", "Create Trefa");
                    AddNavItem(builder, 920, "/redirect/trefaActive", "fa-heartbeat", "Active");
                    AddNavItem(builder, 930, "/redirect/trefaHistory", "fa-history", "Historie");
                }

                if (HasRole(AccessRole.SuperAdmin, AccessRole.Admin, AccessRole.Manager, AccessRole.CasinoAdmin) && API.IsServerCapabilitySupported(API.ServerCapability.Tournaments))
                {
                    AddHeader(builder, 1000, "Tournaments");
                    AddNavItem(builder, 1010, "/redirect/tournaments", "fa-cog", "Settings");
                    AddNavItem(builder, 1020, "/redirect/tournamentsStatistics", "fa-chart-line", "Statistics");
                }
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Returns true when the current API role equals any of the given roles, using LINQ
        /// Contains as a plain membership test. An empty argument list yields false.
        /// </summary>
        static bool HasRole(params AccessRole[] roles)
        {
            return roles.Contains(API.Role);
        }

        static void AddHeader(RenderTreeBuilder builder, int sequence, string title)
        {
            // Emits the header as one raw markup frame, so it takes a single sequence number,
            // unlike the eight that a nav item uses.
            builder.AddMarkupContent(sequence, $"<li class=\"nav-header\">{title}</li>");
        }

        /// <summary>
        /// Uses sequence through sequence + 7, which is why callers space items ten apart. For
        /// example, the entry at 510 occupies 510 to 517, and the next entry starts at 520.
        /// </summary>
        static void AddNavItem(RenderTreeBuilder builder, int sequence, string href, string icon, string title, bool matchPrefix = false)
        {
            builder.OpenElement(sequence, "li");
            builder.AddAttribute(sequence + 1, "class", "nav-item");
            builder.OpenComponent<MyNavLink>(sequence + 2);
            builder.AddAttribute(sequence + 3, "href", href);
            builder.AddAttribute(sequence + 4, "class", "nav-link");
            // sequence + 5 stays reserved even when matchPrefix is false, so the numbers for
            // IgnoredPrefix and ChildContent do not shift between items.
            if (matchPrefix)
            {
                // Only prefix-matching items set Match; the rest leave MyNavLink at its own
                // default.
                builder.AddAttribute(sequence + 5, "Match", NavLinkMatch.Prefix);
            }
            builder.AddAttribute(sequence + 6, "IgnoredPrefix", "/redirect");
            // The child fragment renders the Font Awesome icon and the title. Its sequence numbers
            // restart at 0 because a fragment keeps its own numbering, separate from the outer
            // builder.
            builder.AddAttribute(sequence + 7, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(0, $"<i class=\"nav-icon fas {icon}\"></i>");
                content.AddMarkupContent(1, $"<p>{title}</p>");
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
