/*
 * Base for a Blazor card component whose parent supplies a part result, a game name and a numeric
 * ID as parameters.
 */
using Microsoft.AspNetCore.Components;

using BRIVATIA.Games.Abstractions;

namespace Belvarel.Blazor.Components;

public class PartResultCardBase : ComponentBase
{
    [Parameter] public PartResult PartResultData { get; set; }
    [Parameter] public string GameName { get; set; }
    [Parameter] public int PartResultID { get; set; }
}
