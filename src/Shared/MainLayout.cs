/*
 * Builds the admin page shell around the routed page. The top navbar holds a currency selector, a
 * profile link, and session-switch and logout actions. The dark sidebar shows the logo, the
 * selected endpoint's name and the `Sidebar` component. The content area hosts `Body` and two
 * `Modal` instances, and a footer shows `version` and the current year. The injected `API`
 * supplies the session actions and the endpoint data, while `ChosenCurrencySelect` and `version`
 * come from `MainLayoutBase`.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Belvarel.Blazor.Components;

namespace BRIVATIA.Bend.Admin.Shared
{
    public class MainLayout : MainLayoutBase
    {
        /// <summary>
        /// Filled by dependency injection before rendering. Render reads `Options`,
        /// `SelectedEndpoint`, `SwitchSessions` and `Logout` from it.
        /// </summary>
        [Inject]
        private API API { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "wrapper");

            // NavMenu
            builder.OpenElement(2, "nav");
            builder.AddAttribute(3, "class", "main-header navbar navbar-expand navbar-white navbar-light");
            // Left navbar links
            builder.AddMarkupContent(4, "<ul class=\"navbar-nav\"><li class=\"nav-item\"><a class=\"nav-link\" data-widget=\"pushmenu\" href=\"#\"><i class=\"fas fa-bars\"></i></a></li></ul>\n\n\n       \n\n        \n        ");
            // Right navbar links
            builder.OpenElement(5, "ul");
            builder.AddAttribute(6, "class", "navbar-nav ml-auto");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "d-flex flex-column float-right");
            builder.OpenElement(9, "select");
            builder.AddAttribute(10, "class", "form-control");
            builder.AddAttribute(11, "id", "currencyChoice");
            builder.AddAttribute(12, "value", BindConverter.FormatValue(ChosenCurrencySelect));
            // The binder stores the chosen option's string in `ChosenCurrencySelect`. The values
            // it can receive are the four codes hard-coded below.
            builder.AddAttribute(13, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => ChosenCurrencySelect = value, ChosenCurrencySelect));
            builder.SetUpdatesAttributeName("value");
            builder.OpenElement(14, "option");
            builder.AddAttribute(15, "value", "EUR");
            builder.AddContent(16, "EUR");
            builder.CloseElement();
            builder.AddMarkupContent(17, "\n                    ");
            builder.OpenElement(18, "option");
            builder.AddAttribute(19, "value", "CZK");
            builder.AddContent(20, "CZK");
            builder.CloseElement();
            builder.AddMarkupContent(21, "\n                    ");
            builder.OpenElement(22, "option");
            builder.AddAttribute(23, "value", "GHS");
            builder.AddContent(24, "GHS");
            builder.CloseElement();
            builder.AddMarkupContent(25, "\n                    ");
            builder.OpenElement(26, "option");
            builder.AddAttribute(27, "value", "RON");
            builder.AddContent(28, "RON");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(29, "\n            ");
            builder.AddMarkupContent(30, "<li class=\"nav-item d-none d-sm-inline-block\"><a href=\"/profile\" class=\"nav-link\">Profile&nbsp;<i class=\"fas fa-user\"></i></a></li>\n            \n            \n            ");

            builder.OpenElement(31, "li");
            builder.AddAttribute(32, "class", "nav-item dropdown");
            builder.OpenElement(33, "a");
            builder.AddAttribute(34, "class", "nav-link");
            builder.AddAttribute(35, "data-toggle", "dropdown");
            builder.AddAttribute(36, "href", "#");
            // `SwitchSessions` is wrapped as a `Func<Task>` with this layout as receiver, so the
            // layout handles the click and awaits the returned task. The `MouseEventArgs` are not
            // passed on.
            builder.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(this.API.SwitchSessions)));
            builder.AddMarkupContent(38, "\n                    Switch sessions&nbsp;<i class=\"fas fa-exchange-alt\"></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(39, "\n            ");

            builder.OpenElement(40, "li");
            builder.AddAttribute(41, "class", "nav-item dropdown");
            builder.OpenElement(42, "a");
            builder.AddAttribute(43, "class", "nav-link");
            builder.AddAttribute(44, "data-toggle", "dropdown");
            builder.AddAttribute(45, "href", "#");
            // `Logout` is wired the same way as session switching, through the layout as receiver.
            builder.AddAttribute(46, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(this.API.Logout)));
            builder.AddMarkupContent(47, "\n                    Logout&nbsp;<i class=\"fas fa-sign-out-alt\"></i>");
            builder.CloseElement();
            builder.CloseElement();
            // These two closes end the right-hand `ul` and the top `nav`.
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(48, "\n    \n    \n    ");

            // SideNav
            builder.OpenElement(49, "aside");
            builder.AddAttribute(50, "class", "main-sidebar sidebar-dark-orange elevation-4");
            builder.OpenElement(51, "a");
            builder.AddAttribute(52, "href", "/");
            builder.AddAttribute(53, "class", "brand-link");
            builder.AddMarkupContent(54, "<img src=\"/img/brivatia_logo.png\" class=\"brand-image img-circle elevation-3\">\n            ");
            builder.AddMarkupContent(55, "<span class=\"brand-text\">BETIS</span>\n            ");
            builder.OpenElement(56, "p");
            builder.AddAttribute(57, "style", "color:grey; margin-left: 1rem; margin-bottom:0px");
            // Uses `SelectedEndpoint` to look up an entry in `BendAPIEndpoints` and shows the
            // first item of that tuple. The lookup runs on every render, so `SelectedEndpoint`
            // must always address an existing entry.
            builder.AddContent(58, this.API.Options.BendAPIEndpoints[this.API.SelectedEndpoint].Item1);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(59, "\n        ");
            builder.OpenComponent<Sidebar>(60);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(61, "\n\n    \n    ");

            // Main
            builder.OpenElement(62, "div");
            builder.AddAttribute(63, "class", "content-wrapper");
            // `Body` is the routed page's content, placed inside the content wrapper ahead of the
            // modals.
            builder.AddContent(64, Body);
            builder.AddMarkupContent(65, "\n        ");
            // The two `Modal` components differ only by their parameters. This one has a null
            // `Tag`, and the next has `"ApiError"` with `SingleButton` set.
            builder.OpenComponent<Modal>(66);
            builder.AddAttribute(67, "Tag", (object)null);
            builder.CloseComponent();
            builder.AddMarkupContent(68, "\n        ");
            builder.OpenComponent<Modal>(69);
            builder.AddAttribute(70, "Tag", "ApiError");
            builder.AddAttribute(71, "SingleButton", true);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(72, "\n    \n\n    ");

            builder.OpenElement(73, "footer");
            builder.AddAttribute(74, "class", "main-footer");
            builder.OpenElement(75, "div");
            builder.AddAttribute(76, "class", "float-right d-none d-sm-block");
            builder.AddMarkupContent(77, "<b>Version</b> ");
            // `version` is supplied by `MainLayoutBase`.
            builder.AddContent(78, version);
            builder.CloseElement();
            builder.AddMarkupContent(79, "\n        ");
            builder.OpenElement(80, "strong");
            builder.AddContent(81, "Copyright © ");
            // Read from the local clock on each render, so the year changes without a rebuild.
            builder.AddContent(82, DateTime.Now.Year);
            builder.AddContent(83, " ");
            builder.AddMarkupContent(84, "<a href=\"https://vendor.example\" style=\"color:#fbae17\">Example Vendor, s.r.o.</a>");
            builder.CloseElement();
            builder.AddMarkupContent(85, " All rights reserved.\n    ");
            builder.CloseElement();

            // Control Sidebar
            builder.AddMarkupContent(86, "\n\n    \n    <aside class=\"control-sidebar control-sidebar-dark\"></aside>");
            // Closes the outer `wrapper` div opened at the start, so the navbar, sidebar, content,
            // footer and control sidebar all sit inside it.
            builder.CloseElement();
        }
    }
}
