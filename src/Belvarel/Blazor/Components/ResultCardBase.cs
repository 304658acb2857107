/*
 * Base for a Blazor card component that only declares parameters set by its parent, with no logic
 * of its own.
 */
using Microsoft.AspNetCore.Components;

using BRIVATIA.Games.Abstractions;

namespace Belvarel.Blazor.Components;

public class ResultCardBase : ComponentBase
{
    [Parameter] public Result ResultData { get; set; }
    /// <summary>
    /// Jagged array, so each row may have a different length.
    /// </summary>
    [Parameter] public int[][] BonusMatrix { get; set; }
    [Parameter] public int ResultID { get; set; }
    [Parameter] public string ResultType { get; set; }
    [Parameter] public string Game { get; set; }
    [Parameter] public string GameName { get; set; }
    [Parameter] public string Memory { get; set; }
}
