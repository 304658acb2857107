using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Belvarel.Blazor.Components;

/// <summary>
/// Opens dialogs in the Modal components of the layout. A dialog goes to the Modal whose Tag equals
/// the dialog's tag (the untagged Modal takes the untagged dialogs); a Modal shows the newest of
/// its open dialogs.
/// </summary>
public class ModalService
{
    private readonly List<ModalRequest> _open = new();

    /// <summary>
    /// Raised after any dialog closes, whichever button closed it.
    /// </summary>
    public event Action OnClose;

    internal event Action Changed;

    public void Show(string title, ComponentBase content, object options = null)
        => Open(new ModalRequest { Title = title, Content = content });

    public Task ShowMessage(string title, string message)
        => Open(new ModalRequest { Title = title, Message = message, SingleButton = true });

    /// <summary>
    /// True when the user presses OK, false on Cancel or close.
    /// </summary>
    public Task<bool> ShowConfirmation(string title, string message)
        => Open(new ModalRequest { Title = title, Message = message });

    public void ShowContentConfirmation(string title, ComponentBase content, string tag)
        => Open(new ModalRequest { Title = title, Content = content, Tag = tag });

    /// <summary>
    /// Closes the newest untagged dialog, as Cancel would.
    /// </summary>
    public void Close()
    {
        ModalRequest request = _open.LastOrDefault(x => x.Tag == null);
        if (request != null) Close(request, false);
    }

    internal ModalRequest Current(object tag) => _open.LastOrDefault(x => Equals(x.Tag, tag));

    internal void Close(ModalRequest request, bool result)
    {
        if (!_open.Remove(request)) return;
        Changed?.Invoke();
        request.Result.TrySetResult(result);
        OnClose?.Invoke();
    }

    private Task<bool> Open(ModalRequest request)
    {
        _open.Add(request);
        Changed?.Invoke();
        return request.Result.Task;
    }

    internal class ModalRequest
    {
        public string Title { get; init; }
        public string Message { get; init; }
        public ComponentBase Content { get; init; }
        public object Tag { get; init; }
        public bool SingleButton { get; init; }
        public TaskCompletionSource<bool> Result { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);
    }
}

public static class ModalServiceExtensions
{
    public static IServiceCollection AddBlazorModal(this IServiceCollection services)
        => services.AddScoped<ModalService>();
}
