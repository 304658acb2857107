using Microsoft.AspNetCore.Components;

namespace Belvarel.Blazor.Components;

/// <summary>
/// Base of the views shown in a Modal through ModalService.
/// </summary>
public class ModalComponentBase : ComponentBase
{
}
