/*
 * Drives the sign-in and account pages through bUnit, and the app's API class directly, against a
 * back-end reached at two endpoints. The constructor renders one shared Modal, so error and form
 * dialogs opened by a page show there; tests read its markup, close it through ModalService before
 * trying again, and fill forms through Dialog. Outcomes are checked by the address
 * NavigationManager ends on, by API.Role and API.IsLoggedIn, and by the saved sessions in Storage.
 * The (bool, bool) from API.Login reads here as signed in, then 2FA code needed.
 */
using System.Net.Http.Json;
using System.Reflection;
using Belvarel.Blazor.Components;
using BRIVATIA.Bend.Admin.Pages;
using BRIVATIA.Bend.Admin.Shared;
using BRIVATIA.Bend.Shared;
using BRIVATIA.Bend.Shared.Models;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BRIVATIA.Bend.Admin.Tests;

/// <summary>Sign-in and account screens, through the pages and API, against the stand-in.</summary>
public class AccountScreensTests : AppContext
{
    /// <summary>
    /// Rendered before any page, so dialogs opened during a test have a Modal to appear in; it has
    /// no Tag, and the sign-in errors and profile dialogs show in it.
    /// </summary>
    private readonly IRenderedComponent<Modal> _modal;

    /// <summary>
    /// Two endpoints: the two-factor, role and saved-session tests sign in on both and read
    /// Endpoints[1].
    /// </summary>
    public AccountScreensTests(): base(endpoints: 2)
    {
        _modal = Render<Modal>();
    }

    private NavigationManager Navigation => Services.GetRequiredService<NavigationManager>();
    private ModalService ModalService => Services.GetRequiredService<ModalService>();

    /// <summary>
    /// Navigates to /login before rendering, and waits for the health line to read Healthy, so the
    /// form is filled only after that check has rendered. A null code sets the 2FA field to null.
    /// The InvokeAsync task is not awaited: callers wait on the outcome instead, a modal message or
    /// a new address.
    /// </summary>
    private void SignIn(string login, string password, string code = null)
    {
        Navigation.NavigateTo("/login");
        var page = Render<Login>();
        page.WaitForAssertion(() => Assert.Equal("Healthy", page.Find("#serverHealth").TextContent));
        // The page re-renders as its saved sessions are checked, so finding and using go together.
        page.InvokeAsync(() =>
        {
            page.Find("#login").Change(login);
            page.Find("#password").Change(password);
            page.Find("#twoFA").Change(code);
            page.Find("#signIn").Click();
        });
    }

    /// <summary>
    /// Waits for a form in the modal body, lets fill set its fields, presses the primary button and
    /// waits until the markup contains expected. An expected of "" matches any markup, so such a
    /// call only submits and the caller checks the result afterwards.
    /// </summary>
    private void Dialog(Action<IRenderedComponent<Modal>> fill, string expected)
    {
        _modal.WaitForElement(".modal-body form");
        fill(_modal);
        _modal.Find(".btn-primary").Click();
        _modal.WaitForAssertion(() => Assert.Contains(expected, _modal.Markup));
    }

    [Fact]
    public void RightPasswordOpensTheDashboardAndAWrongOneIsRefused()
    {
        SignIn("superadmin", "Wrong123!");
        _modal.WaitForAssertion(() => Assert.Contains("Invalid login or password.", _modal.Markup));
        ModalService.Close();

        SignIn("superadmin", "Super123!");
        WaitUntil(() => Assert.EndsWith("/dashboard", Navigation.Uri));
    }

    [Fact]
    public void SignInWithTwoFactorChecksTheCode()
    {
        SignIn("admin", "Admin123!", "000000");
        _modal.WaitForAssertion(() => Assert.Contains("2FA code is incorrect.", _modal.Markup));
        ModalService.Close();

        // Totp.Now gives the current code for the admin's key, where 000000 above was refused.
        SignIn("admin", "Admin123!", Totp.Now(Totp.AdminKey));
        WaitUntil(() => Assert.EndsWith("/dashboard", Navigation.Uri));
        // The code signs in on the other endpoint too, with that endpoint's own partial token.
        WaitUntil(() => Assert.Equal(2, API.GetPreviousSessions().Result.Count));
    }

    [Fact]
    public async Task OtherEndpointsSessionsLeaveTheCurrentRoleAndTokenAlone()
    {
        // On the other endpoint the same login has another role.
        using var http = new HttpClient { BaseAddress = new Uri(Endpoints[1]) };
        // Signs in on the second endpoint with a plain HttpClient, outside the app, and sends the
        // returned bearer token in the token header to change user 3's role on that endpoint only.
        var other = await (await http.PostAsJsonAsync("auth/login", new LoginRequest { Login = "superadmin", Password = "Super123!" })).Content.ReadFromJsonAsync<LoginResponse>();
        http.DefaultRequestHeaders.Add("token", other.BearerToken);
        Assert.True((await http.PatchAsJsonAsync("admin/users", new UpdateUserRequest { Id = 3, Role = AccessRole.Support })).IsSuccessStatusCode);

        // The app signs in on the first endpoint; two saved sessions show it also signed in on the
        // second, yet Role still comes from the first.
        await API.Login("manager", "Manager123!", null);
        WaitUntil(() => Assert.Equal(2, API.GetPreviousSessions().Result.Count));
        Assert.Equal(AccessRole.Manager, API.Role);

        // A saved session that its endpoint refuses, in a report over every signed-in endpoint.
        var refused = API.GetPreviousSessions().Result.Single(s => s.Item3 == Endpoints[1]).Item2;
        // Replaces the last six characters of the second endpoint's saved token, so that endpoint
        // refuses it while the first token stays valid.
        Storage["PrevSessions"] = Storage["PrevSessions"].Replace(refused, refused[..^6] + "AAAAAA");
        var address = Navigation.Uri;
        // The report asks every signed-in endpoint; the second one's refusal must neither sign out
        // nor navigate away.
        await API.GetCasinosTotal(DateTime.Today.AddDays(-7), DateTime.Now);
        Assert.True(API.IsLoggedIn);
        Assert.Equal(address, Navigation.Uri);
    }

    [Fact]
    public async Task FirstSignInAsksForANewPassword()
    {
        SignIn("newbie", "Init1234");
        WaitUntil(() => Assert.EndsWith("/initChangePassword", Navigation.Uri));

        var page = Render<InitChangePassword>();
        Act(page, () =>
        {
            page.Find("#passwordOld").Change("Init1234");
            page.Find("#passwordNew").Change("Newpass1!");
            page.Find("#passwordCheck").Change("Newpass1!");
            page.Find("#setPassword").Click();
        });

        // After the change the page returns to /login, and the new password signs in without a
        // code, giving (true, false).
        WaitUntil(() => Assert.EndsWith("/login", Navigation.Uri));
        Assert.Equal((true, false), await API.Login("newbie", "Newpass1!", null));
    }

    [Fact]
    public async Task ProfilePasswordChangeRefusesAWrongOldPassword()
    {
        await API.Login("manager", "Manager123!", null);
        var profile = Render<Profile>();
        profile.WaitForAssertion(() => Assert.Contains("manager", profile.Markup));
        profile.Find("#changePassword").Click();

        Dialog(m =>
        {
            m.Find("#passwordOld").Change("Wrong123!");
            m.Find("#passwordNew").Change("Changed1!");
            m.Find("#passwordCheck").Change("Changed1!");
        }, "Wrong Old Password");
        // The dialog stayed open after the refusal with both new fields still filled, so only the
        // old password is corrected before submitting again.
        Dialog(m => m.Find("#passwordOld").Change("Manager123!"), "");

        _modal.WaitForAssertion(() => Assert.Empty(_modal.FindAll(".modal")));
        Assert.False(API.IsLoggedIn);
        // The closed dialog reloads the profile signed out, and its refused request clears the
        // shared token: the next sign-in waits until that reload is over.
        profile.WaitForAssertion(() => Assert.DoesNotContain("manager", profile.Markup));
        Assert.Equal((true, false), await API.Login("manager", "Changed1!", null));
    }

    [Fact]
    public async Task TwoFactorIsTurnedOnWithTheScannedKey()
    {
        await API.Login("support", "Support123!", null);
        var profile = Render<Profile>();
        profile.WaitForAssertion(() => Assert.Contains("Enable 2FA", profile.Markup));
        profile.Find("#twoFA").Click();

        Dialog(m => m.Find("#totpVerification").Change("000000"), "Failed to enable 2FA");
        var dialog = ModalService.OpenDialogs.Last().Content;
        // The right key is held only in the dialog's private TotpKey field, read by reflection, so
        // the second try can send the current code for it.
        var key = (string)typeof(EnableTwoFAVM).GetField("TotpKey", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
        Dialog(m => m.Find("#totpVerification").Change(Totp.Now(key)), "");

        profile.WaitForAssertion(() => Assert.Contains("Disable 2FA", profile.Markup));
        // Signing in with the password alone now reports that a code is needed.
        Assert.Equal((false, true), await API.Login("support", "Support123!", null));
    }

    [Fact]
    public async Task SignOutAndSwitchToTheOtherEndpointsSavedSession()
    {
        await API.Login("superadmin", "Super123!", null);
        WaitUntil(() => Assert.Contains(Endpoints[1], Storage.GetValueOrDefault("PrevSessions") ?? ""));
        var layout = Render<MainLayout>();

        layout.Find("a.nav-link[data-toggle='dropdown']").Click();
        WaitUntil(() => Assert.EndsWith("/login?switch=true", Navigation.Uri));
        var login = Render<Login>();
        // Two enabled buttons: the superadmin sign-in saved a session for each endpoint.
        login.WaitForAssertion(() => Assert.Equal(2, login.FindAll("#custom-tabs-two-profile button:not([disabled])").Count));
        // The list re-renders as each saved token is checked, so finding and clicking go together.
        login.InvokeAsync(() => login.FindAll("#custom-tabs-two-profile li").Single(li => li.TextContent.Contains("Bend 1")).QuerySelector("button").Click());

        WaitUntil(() => Assert.EndsWith("/dashboard", Navigation.Uri));
        // The Bend 1 entry selected endpoint index 1; the second dropdown link then signs out.
        Assert.Equal(1, API.SelectedEndpoint);
        layout.FindAll("a.nav-link[data-toggle='dropdown']")[1].Click();
        Assert.False(API.IsLoggedIn);
    }
}
