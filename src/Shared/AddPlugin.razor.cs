/*
 * Pads each dot-separated part of a version to 12 digits so text order matches numeric order:
 * "1.10" becomes "000000000001.000000000010" and sorts after "1.9".
 */
using BRIVATIA.Bend.Shared.Models;
using Belvarel.Blazor.Components;

namespace BRIVATIA.Bend.Admin.Shared;

public partial class AddPlugin : AddPluginBase
{
    public static string ComparableVersionString(string version)
    {
        if (string.IsNullOrWhiteSpace(version)) return version;
        string[] versionComponents = version.Split('.');
        return string.Join('.', versionComponents.Select(x => x.PadLeft(12, '0')));
    }
}
