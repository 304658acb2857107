/*
 * Modal for creating an admin user that offers only the roles the signed-in role may grant, with
 * User as the default.
 */
using BRIVATIA.Bend.Shared;
using BRIVATIA.Bend.Shared.Models;
using Belvarel.Blazor.Components;

namespace BRIVATIA.Bend.Admin.Shared;

public class CreateUserVM : ModalComponentBase, ISubmittable
{
    public API API { get; set; }
    protected CreateUserRequest Model { get; } = new CreateUserRequest();

    public CreateUserVM()
    {
        var user = new AdminUser();
        AccessableClaims = user.GetAccessableClaims(Admin.API.Role);
        ChosenRole = AccessRole.User;
        // Every new user gets a random starting password, shown in the form.
        Model.Password = Admin.API.NewInitialPassword();
        // Where is deferred and reads the AccessableClaims property each time Roles is enumerated,
        // and it keeps the enum's declaration order.
        Roles = ((AccessRole[])Enum.GetValues(typeof(AccessRole))).Where(x => AccessableClaims.Contains(x));
    }

    protected IEnumerable<AccessRole> Roles { get; set; }
    public AccessRole ChosenRole { get; set; }
    public List<AccessRole> AccessableClaims { get; set; }

    public Task<bool> SubmitAsync()
    {
       // The selected role is copied into the request only at submit.
       Model.Role = ChosenRole;
       return API.UserCreate(Model);
    }
}
