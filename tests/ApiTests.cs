/*
 * Calls the app's API class directly against the back-end, checking what sign-in returns and
 * leaves in API and Storage, and that a refused write or token reaches the error dialog or the
 * login page.
 */
using Belvarel.Blazor.Components;
using BRIVATIA.Bend.Shared;
using BRIVATIA.Bend.Shared.Models;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BRIVATIA.Bend.Admin.Tests;

/// <summary>The app's API class against the back-end stand-in.</summary>
public class ApiTests : AppContext
{
    [Fact]
    public async Task PasswordSignInTakesRoleAndNameFromTheTokenAndSavesIt()
    {
        // (false, false) is a refused password; (true, false) is signed in without a code.
        Assert.Equal((false, false), await API.Login("superadmin", "wrong", null));

        Assert.Equal((true, false), await API.Login("superadmin", "Super123!", null));

        Assert.True(API.IsLoggedIn);
        Assert.Equal((AccessRole.SuperAdmin, "superadmin"), (API.Role, API.Username));
        Assert.True(Storage.ContainsKey("APIToken"));
    }

    [Fact]
    public async Task TwoFactorSignInNeedsTheRightCode()
    {
        // Without a code, or with a wrong one, the answer stays (false, true): a code is still
        // needed.
        Assert.Equal((false, true), await API.Login("admin", "Admin123!", null));
        Assert.Equal((false, true), await API.Login("admin", "Admin123!", "000000"));

        Assert.Equal((true, false), await API.Login("admin", "Admin123!", Totp.Now(Totp.AdminKey)));
        Assert.Equal(AccessRole.Admin, API.Role);
    }

    [Fact]
    public async Task RefusedWriteShowsTheFaultInTheErrorDialog()
    {
        var errors = Render<Modal>(p => p.Add(x => x.Tag, "ApiError"));
        await API.Login("superadmin", "Super123!", null);

        Assert.False(await API.UserCreate(new CreateUserRequest { Login = "admin", Password = "Init1234" }));

        errors.WaitForAssertion(() => Assert.Contains("is empty or taken", errors.Markup));
    }

    [Fact]
    public async Task RejectedTokenSignsOutToLogin()
    {
        var navigation = Services.GetRequiredService<NavigationManager>();

        // This overload signs in with a saved token for an endpoint; a refused one signs out and
        // navigates to /login.
        Assert.False(await API.Login(Endpoints[0], "not-a-token"));

        Assert.False(API.IsLoggedIn);
        Assert.EndsWith("/login", navigation.Uri);
    }
}
