/*
 * Shows the current user's name and login as a heading, then a dropdown of `Roles` two-way bound
 * to `ChosenRole`. Both `User` and the role data come from `RoleSelectVM`. Changing the select
 * only assigns `ChosenRole`; any effect of that assignment lives in the base class.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using BRIVATIA.Bend.Shared;

namespace BRIVATIA.Bend.Admin.Shared
{
    public class RoleSelect : RoleSelectVM
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "h3");
            // The `?.` guards let a null `User` render as just " ()" instead of throwing.
            builder.AddContent(1, User?.FirstName);
            builder.AddContent(2, " ");
            builder.AddContent(3, User?.LastName);
            builder.AddContent(4, " (");
            builder.AddContent(5, User?.Login);
            builder.AddContent(6, ")");
            builder.CloseElement();
            builder.AddMarkupContent(7, "\n\n");

            builder.OpenElement(8, "form");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "form-group");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "d-flex flex-column float-left");
            builder.OpenElement(13, "select");
            builder.AddAttribute(14, "class", "form-control");
            builder.AddAttribute(15, "id", "roleSelect");
            builder.AddAttribute(16, "value", BindConverter.FormatValue<AccessRole>(ChosenRole));
            // The binder converts the chosen option's value string back into an `AccessRole`
            // before assigning it to `ChosenRole`.
            builder.AddAttribute(17, "onchange", EventCallback.Factory.CreateBinder<AccessRole>(this, value => ChosenRole = value, ChosenRole));
            builder.SetUpdatesAttributeName("value");
            foreach (AccessRole role in Roles)
            {
                // The chosen role gets an option with its own sequence numbers and an explicit
                // `selected` attribute. When `ChosenRole` changes, the renderer replaces the two
                // affected options instead of patching them in place.
                if (role != ChosenRole)
                {
                    builder.OpenElement(18, "option");
                    builder.AddAttribute(19, "value", role);
                    builder.AddContent(20, role.ToString());
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(21, "option");
                    builder.AddAttribute(22, "selected", "selected");
                    // Within this branch `role` equals `ChosenRole`, so using `ChosenRole` here
                    // gives the same value and text.
                    builder.AddAttribute(23, "value", ChosenRole);
                    builder.AddContent(24, ChosenRole.ToString());
                    builder.CloseElement();
                }
            }
            // The four closes end, in order, the select, the flex div, the form-group div and the
            // form.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
