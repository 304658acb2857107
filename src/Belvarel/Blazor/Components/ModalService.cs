using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Belvarel.Blazor.Components;

/// <summary>
/// Opens dialogs in the Modal components of the layout. A dialog goes to the Modal whose Tag equals
/// the dialog's tag (the untagged Modal takes the untagged dialogs); a Modal shows its open dialogs
/// stacked, the newest on top, so a dialog opened over another leaves the covered one as it was.
/// </summary>
public class ModalService
{
    private readonly List<ModalRequest> _open = new();

    /// <summary>
    /// Raised after an untagged dialog closes, whichever button closed it: the dialogs a page opens
    /// itself. A tagged dialog (the API's error dialog) closing leaves it alone, so a page that
    /// reloads on close does not repeat a failing call, and a page's one-shot handler waits for its
    /// own dialog.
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

    /// <summary>
    /// Every open dialog, in the order they opened.
    /// </summary>
    internal List<ModalRequest> OpenDialogs => _open.ToList();

    internal void Close(ModalRequest request, bool result)
    {
        if (!_open.Remove(request)) return;
        Changed?.Invoke();
        request.Result.TrySetResult(result);
        if (request.Tag == null) OnClose?.Invoke();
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
