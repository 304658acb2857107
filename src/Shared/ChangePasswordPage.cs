/*
 * Page that lets the signed-in admin change their own password. SubmitAsync runs its checks in a
 * fixed order and stops at the first failure, leaving the reason in message for display. Only
 * after every check passes does it send the change and log out. On start the page loads the
 * current user's data through API.
 */
using AsyncAwaitBestPractices;
using Microsoft.AspNetCore.Components;
using BRIVATIA.Bend.Shared.Models;

namespace BRIVATIA.Bend.Admin.Shared;

public class ChangePasswordPage : ComponentBase
{
    [Inject] protected API? API { get; set; }
    public AdminUser User;

    protected string? passwordOld { get; set; }
    protected string? passwordNew { get; set; }
    protected string? passwordCheck { get; set; }
    protected string messageInfo = "Password must be at least 8 character long, with at least 1 Upper case, 1 Lower case and 1 special character or number.";
    protected string message = "";


    protected async Task<bool> SubmitAsync()
    {
        if (passwordOld == null)
        {
            message = $"Old Password Must Be Filled";
            return false;
        }
        // The old password is checked against the server before the new fields are looked at,
        // using the static Admin.API.Username rather than User.
        if (!await API.CheckPassword(Admin.API.Username, passwordOld))
        {
            message = $"Wrong Old Password";
            return false;
        }
        
        if (passwordNew == null)
        {
            message = $"New Password Must Be Filled";
            return false;
        }
        
        if (passwordCheck == null)
        {
            message = $"Password Check Must Be Filled";
            return false;
        }
        
        if (passwordNew != passwordCheck)
        {
            message = $"New passwords does not match.";
            return false;
        }
        if (passwordNew.Length < 8)
        {
            message = $"Week Password - Password must contain at least 8 characters.";
            return false;
        }
        if (!passwordNew.Any(char.IsUpper) || !passwordNew.Any(char.IsLower))
        {
            message = $"Week Password - Password must contain at least 1 Lower case and at least 1 Upper case character.";
            return false;
        }
        // Digits are in this set, so a single digit meets the rule just as a symbol does.
        char[] specialChars = "%!@#$%^&*()?/>.<,:;'\\|}]{[_~`+=-0123456789\"".ToCharArray();
        bool containsSpecial=false;
        foreach (var c in specialChars)
        {
            if (passwordNew.Contains(c)) containsSpecial = true;
        }
        if (!containsSpecial)
        {
            message = $"Week Password - Password must contain at least 1 special character or number.";
            return false;
        }
        if (await API.UserSetPassword(passwordNew,passwordOld))
        {
            // A successful change ends the session, so the user has to sign in again with the new
            // password.
            await API.Logout();
            return true;
        }
        else
        {
            message = $"Something went wrong. Please try set password again.";
            return false;
        }
    }

    protected override async Task OnInitializedAsync()
    {
        // An empty user is set first so markup that reads User has a value while the yield lets
        // the first render run and the fetch completes.
        User = new AdminUser();
        await Task.Yield();
        await RefreshData().ConfigureAwait(false);
        await base.OnInitializedAsync();
    }

    private async Task RefreshData()
    {
        User = await API.GetUserData().ConfigureAwait(false);
        InvokeAsync(StateHasChanged).SafeFireAndForget();
    }
}
