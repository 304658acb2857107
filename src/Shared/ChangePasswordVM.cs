/*
 * Modal version of the password change for a given AdminUser. It runs the same ordered checks as
 * the page, and each failure writes its reason to message and returns false so the dialog stays
 * open. The caller must set User before submitting, because the old password is checked against
 * User.Login.
 */
using BRIVATIA.Bend.Shared.Models;
using Belvarel.Blazor.Components;

namespace BRIVATIA.Bend.Admin.Shared;

public class ChangePasswordVM : ModalComponentBase, ISubmittable
{
    public API API { get; set; }
    public AdminUser User;

    protected string? passwordOld { get; set; }
    protected string? passwordNew { get; set; }
    protected string? passwordCheck { get; set; }
    protected string messageInfo = "Password must be at least 8 character long, with at least 1 Upper case, 1 Lower case and 1 special character or number.";
    protected string message = "";

    public async Task<bool> SubmitAsync()
    {
        if (passwordOld == null)
        {
            message = $"Old Password Must Be Filled";
            return false;
        }
        // The server check comes before the new fields are checked, so a wrong old password hides
        // any other error.
        if (!await API.CheckPassword(User.Login, passwordOld))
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
        // Length counts UTF-16 chars, so eight is the minimum: "Abcdefg1" passes this check and
        // every later one.
        if (passwordNew.Length < 8)
        {
            message = $"Week Password - Password must contain at least 8 characters.";
            return false;
        }
        // char.IsUpper and char.IsLower are Unicode-aware, so letters outside ASCII count toward
        // this rule.
        if (!passwordNew.Any(char.IsUpper) || !passwordNew.Any(char.IsLower))
        {
            message = $"Week Password - Password must contain at least 1 Lower case and at least 1 Upper case character.";
            return false;
        }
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
        // The new password is passed first and the old one second; on success Logout closes the
        // session.
        if (await API.UserSetPassword(passwordNew,passwordOld))
        {
            await API.Logout();
            return true;
        }
        else
        {
            message = $"Something went wrong. Please try set password again.";
            return false;
        }
    }
}
