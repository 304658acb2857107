using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Belvarel.Blazor.Components;

/// <summary>
/// Renders a dialog view that the caller created with new and filled in: the renderer would make a
/// fresh, empty instance, so this host hands its own render handle to that instance (which then
/// renders, handles its events and re-renders in the host's place) and fills its [Inject]
/// properties.
/// </summary>
public class ModalContentHost : IComponent
{
    private RenderHandle _renderHandle;
    private IComponent _attached;

    [Inject] private IServiceProvider Services { get; set; }

    [Parameter] public ComponentBase Content { get; set; }

    public void Attach(RenderHandle renderHandle) => _renderHandle = renderHandle;

    public Task SetParametersAsync(ParameterView parameters)
    {
        parameters.SetParameterProperties(this);
        if (_attached != Content)
        {
            _attached = Content;
            for (Type type = Content.GetType(); type != typeof(ComponentBase); type = type.BaseType)
            {
                foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (property.IsDefined(typeof(InjectAttribute)) && property.GetValue(Content) == null)
                        property.SetValue(Content, Services.GetRequiredService(property.PropertyType));
                }
            }
            _attached.Attach(_renderHandle);
        }
        // Like any child whose parent re-renders: OnInitialized the first time, then
        // OnParametersSet and a render.
        return _attached.SetParametersAsync(ParameterView.Empty);
    }
}
