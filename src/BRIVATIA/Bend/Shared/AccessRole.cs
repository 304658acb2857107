namespace BRIVATIA.Bend.Shared
{
    /// <summary>
    /// Role of an admin user. It arrives as its number in the UserRole claim, so the values are
    /// shared with the server. SuperAdmin down to Accountant are the staff roles, most powerful
    /// first.
    /// </summary>
    public enum AccessRole
    {
        None = 0,
        User = 1,
        SuperAdmin = 2,
        Admin = 3,
        Manager = 4,
        CasinoAdmin = 5,
        CasinoSupport = 6,
        Support = 7,
        Accountant = 8,
        PasswordReset = 9
    }

    /// <summary>
    /// Claim types of the login token; a claim's name is the member's name.
    /// </summary>
    public enum ClaimType
    {
        UserName,
        UserRole,
        TwoFAPolicy,
        MustNextSetup
    }
}
