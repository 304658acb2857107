namespace Belvarel.Blazor.Components;

/// <summary>
/// Dialog content with an action behind the OK button: true closes the dialog, false keeps it open.
/// </summary>
public interface ISubmittable
{
    Task<bool> SubmitAsync();
}
