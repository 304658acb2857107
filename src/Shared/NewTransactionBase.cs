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
        // An outgoing transaction is sent negative; the Model keeps the entered amount, so after a
        // refusal the dialog still shows it and can be submitted again.
        return await API.CreateTransaction(new Transaction { PlayerId = Model.PlayerId, Amount = IsOut ? -Model.Amount : Model.Amount });
    }
}
