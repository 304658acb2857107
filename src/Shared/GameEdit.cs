/*
 * Renders the game edit form: an enabled checkbox, a bet set dropdown and one checkbox per filter
 * name. Each input is two-way bound. The current value is formatted into its `checked` or `value`
 * attribute, and an `onchange` binder writes the converted value back into `Model` or
 * `EnabledFilters`, both inherited from `GameEditBase`. The form only changes that state and does
 * not save anything itself.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using BRIVATIA.Bend.Shared.Models;

namespace BRIVATIA.Bend.Admin.Shared
{
    public class GameEdit : GameEditBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "custom-control custom-checkbox");
            builder.OpenElement(4, "input");
            builder.AddAttribute(5, "class", "form-check-input");
            builder.AddAttribute(6, "id", "enabled");
            builder.AddAttribute(7, "type", "checkbox");
            // `BindConverter` formats the bool for the `checked` attribute. The binder on the next
            // line turns the checkbox's change back into a bool and stores it in `Model.Enabled`.
            builder.AddAttribute(8, "checked", BindConverter.FormatValue(Model.Enabled));
            builder.AddAttribute(9, "onchange", EventCallback.Factory.CreateBinder(this, (bool value) => Model.Enabled = value, Model.Enabled));
            // Tells the renderer that `onchange` updates `checked`, so the attribute stays in step
            // with what the user clicked.
            builder.SetUpdatesAttributeName("checked");
            builder.CloseElement();
            builder.AddMarkupContent(10, "\n        ");
            builder.AddMarkupContent(11, "<label class=\"form-check-label\" for=\"enabled\">Enabled</label>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(12, "\n");

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "form-group");
            builder.AddMarkupContent(15, "<label class=\"custom-control-label\" for=\"betset\">Betset</label>\n    ");
            builder.OpenElement(16, "select");
            builder.AddAttribute(17, "id", "betset");
            builder.AddAttribute(18, "class", "form-control custom-select");
            builder.AddAttribute(19, "value", BindConverter.FormatValue(Model.BetSetDefinitionId));
            // The binder parses the chosen option's value string as an int. The options carry
            // `betSet.Id`, so choosing the option with id 3 sets `BetSetDefinitionId` to 3.
            builder.AddAttribute(20, "onchange", EventCallback.Factory.CreateBinder(this, (int value) => Model.BetSetDefinitionId = value, Model.BetSetDefinitionId));
            builder.SetUpdatesAttributeName("value");
            // Every option reuses sequence numbers 21–23. With no key set, the renderer matches
            // options to earlier ones by position when `BetSets` changes.
            foreach (BetSetDefinition betSet in BetSets)
            {
                builder.OpenElement(21, "option");
                builder.AddAttribute(22, "value", betSet.Id);
                builder.AddContent(23, betSet.Name);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(24, "\n\n");

            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "form-group");
            builder.AddMarkupContent(27, "<label class=\"custom-control-label\">Filters</label>");
            foreach (string filter in Filters)
            {
                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "custom-control custom-checkbox");
                builder.OpenElement(30, "input");
                builder.AddAttribute(31, "class", "form-check-input");
                // The filter name serves as both the input id and the label's `for` target, so
                // clicking a label toggles its own checkbox as long as the names are distinct.
                builder.AddAttribute(32, "id", filter);
                builder.AddAttribute(33, "type", "checkbox");
                builder.AddAttribute(34, "checked", BindConverter.FormatValue(EnabledFilters[filter]));
                // In C#, each foreach pass has its own `filter` variable, so each lambda writes to
                // its own entry rather than to the last one.
                builder.AddAttribute(35, "onchange", EventCallback.Factory.CreateBinder(this, (bool value) => EnabledFilters[filter] = value, EnabledFilters[filter]));
                builder.SetUpdatesAttributeName("checked");
                builder.CloseElement();
                builder.AddMarkupContent(36, "\n            ");
                builder.OpenElement(37, "label");
                builder.AddAttribute(38, "class", "form-check-label");
                builder.AddAttribute(39, "for", filter);
                builder.AddContent(40, filter);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}
