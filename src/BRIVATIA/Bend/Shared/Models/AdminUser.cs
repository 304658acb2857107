namespace BRIVATIA.Bend.Shared.Models
{
    public class AdminUser
    {
        public int Id { get; set; }
        public string Login { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public AccessRole Role { get; set; }
        public bool IsBlocked { get; set; }
        public bool TotpEnabled { get; set; }

        /// <summary>
        /// The roles a user with the given role may grant.
        /// </summary>
        public List<AccessRole> GetAccessableClaims(AccessRole role)
        {
            // A staff role may grant itself, every staff role below it and User; None, User and PasswordReset grant nothing.
            if (role < AccessRole.SuperAdmin || role > AccessRole.Accountant)
            {
                return new List<AccessRole>();
            }

            return Enum.GetValues<AccessRole>().Where(x => x == AccessRole.User || (x >= role && x <= AccessRole.Accountant)).ToList();
        }
    }
}
