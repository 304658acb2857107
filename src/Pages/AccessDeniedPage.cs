using Microsoft.AspNetCore.Components;

namespace BRIVATIA.Bend.Admin.Pages
{
    /// <summary>
    /// Code-behind of AccessDenied, which is static markup.
    /// </summary>
    public class AccessDeniedPage : ComponentBase
    {
    }
}
