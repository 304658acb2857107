/*
 * Modal that asks for the 2FA code after a password sign-in and closes itself after three wrong
 * codes.
 */
using Microsoft.AspNetCore.Components;
using BRIVATIA.Bend.Shared.Models;
using Belvarel.Blazor.Components;

namespace BRIVATIA.Bend.Admin.Shared;

public class EnterTwoFAVM : ModalComponentBase, ISubmittable
{
    public API API;
    public ModalService ModalService { get; set; }
    public string Token;
    protected string Message;
    protected string TotpVerification;
    private int InvalidCount;
    public ElementReference Box;
    public async Task<bool> SubmitAsync()
    {
        Message = "";
        var status = await API.LoginTwoFA(TotpVerification).ConfigureAwait(false);
        if (status) return true;
        InvalidCount++;
        // The count is never reset here, so only the third failure closes the modal; the message
        // and false are still returned.
        if (InvalidCount == 3) ModalService.Close();
        Message = "Wrong 2FA code. Check the code and try again";
        return status;
    }
}
