using BRIVATIA.Bend.Database.Model;
using Belvarel.Blazor.Components;

namespace BRIVATIA.Bend.Admin.Shared;

public class NewTransactionBase : ModalComponentBase, ISubmittable
{
    public API API { get; set; }
    public Transaction Model { get; set; }
    public ModalService ModalService { get; set; }

    private bool _isIn = true;
    public bool IsIn
    {
        get => _isIn;
        set
        {
            _isIn = value;
            StateHasChanged();
        }
    }
    public bool IsOut
    {
        get => !IsIn;
        set 
        {
            IsIn = !value;
            StateHasChanged();
        }
    }

    public async Task<bool> SubmitAsync()
    {
        // Amounts are always entered as positive values from 0 exclusive to 1,000,000 inclusive.
        // The direction is applied afterwards.
        if (Model.Amount <= 0 || Model.Amount > 1000000)
        {
            await ModalService.ShowMessage("Error", "Wrong amount.");
            return false;
        }
        // For an outgoing transaction the sign of the shared Model is flipped, so submitting it
        // again flips it back.
        if (IsOut) Model.Amount *= -1;
        return await API.CreateTransaction(Model);
    }
}
