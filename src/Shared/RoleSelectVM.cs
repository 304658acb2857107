/*
 * Modal that changes the role of an existing admin user, offering only the roles the signed-in
 * role may grant.
 */
using BRIVATIA.Bend.Shared;
using BRIVATIA.Bend.Shared.Models;
using Belvarel.Blazor.Components;

namespace BRIVATIA.Bend.Admin.Shared;

public class RoleSelectVM : ModalComponentBase, ISubmittable
{
    private AdminUser _user;
    public AdminUser User
    {
        get => _user;
        set
        {
            _user = value;
            // Setting User resets the choice to the user's current role and rebuilds the role
            // list; a null User throws here.
            ChosenRole = User.Role;
            AccessableClaims = User.GetAccessableClaims(Admin.API.Role);
            Roles = ((AccessRole[])Enum.GetValues(typeof(AccessRole))).Where(x => AccessableClaims.Contains(x));
        }
    }

    protected IEnumerable<AccessRole> Roles { get; set; }
    public AccessRole ChosenRole { get; set; }
    public List<AccessRole> AccessableClaims { get; set; }
    public API API { get; set; }

    public async Task<bool> SubmitAsync()
    {
        if (await API.UserUpdate(User.Id, ChosenRole))
        {
            User.Role = ChosenRole;
            return true;
        }

        return false;
    }

    protected override bool ShouldRender()
    {
        // Blocks every re-render after the first, so later changes to ChosenRole or Roles are not
        // redrawn by this component.
        return false;
    }
}
