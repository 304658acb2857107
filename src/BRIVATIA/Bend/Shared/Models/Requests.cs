/*
 * Request bodies of the admin API as plain data: sign-in and the TOTP second factor, password
 * change, user creation and update, and replay links.
 */
namespace BRIVATIA.Bend.Shared.Models
{
    public class LoginRequest
    {
        public string Login { get; set; }
        public string Password { get; set; }
    }

    public class TwoFARequest
    {
        public string Totp { get; set; }
    }

    public class EnableTwoFARequest
    {
        public string TotpKey { get; set; }
        public string TotpVerification { get; set; }
    }

    public class ChangePasswordRequest
    {
        public string Password { get; set; }
        public string PasswordOld { get; set; }
    }

    public class CreateUserRequest
    {
        public string Login { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// An AccessRole number; AdminUser.GetAccessableClaims lists the roles a given role may
        /// grant.
        /// </summary>
        public AccessRole Role { get; set; }
        public string Password { get; set; }
    }

    public class UpdateUserRequest
    {
        public int Id { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public AccessRole Role { get; set; }
        public bool DisableTwoFa { get; set; }
    }

    public class IdRequestResponse
    {
        public int Id { get; set; }
    }

    public class GetReplayLinkRequest
    {
        public Guid SessionId { get; set; }
        /// <summary>
        /// Together with SessionId, picks one round; Round.RoundNumber counts rounds from zero
        /// within their session.
        /// </summary>
        public int RoundNumber { get; set; }
        public bool HideCredit { get; set; }
        /// <summary>
        /// A whole number of seconds, e.g. 3600 for an hour.
        /// </summary>
        public int LinkValiditySeconds { get; set; }
    }
}
