namespace Belvarel.Blazor.Components;

public static class GlobalFunctions
{
    public static DateTime GetStartOfDay(DateTime date) => date.Date;

    /// <summary>
    /// The last moment of the day (23:59:59.9999999).
    /// </summary>
    public static DateTime GetEndOfDay(DateTime date) => date.Date.AddDays(1).AddTicks(-1);

    /// <summary>
    /// A day before any recorded statistics: the start of a range meant to cover all of them.
    /// </summary>
    public static DateTime GetOriginDay() => new DateTime(2020, 1, 1);
}

/// <summary>
/// The same helpers as extension methods (date.GetStartOfDay()); GlobalFunctions keeps the plain
/// forms that pages call by name through using static.
/// </summary>
public static class DateTimeExtensions
{
    public static DateTime GetStartOfDay(this DateTime date) => GlobalFunctions.GetStartOfDay(date);

    public static DateTime GetEndOfDay(this DateTime date) => GlobalFunctions.GetEndOfDay(date);
}
