using System.Text.RegularExpressions;

namespace Belvarel.Blazor.Components;

public static class Extensions
{
    /// <summary>
    /// Splits a camel-case name into words: "GameName" → "Game Name", "MiniRouletteVIP" →
    /// "Mini Roulette VIP", "ExtraJoker40" → "Extra Joker 40". Null stays null.
    /// </summary>
    public static string FromCamelCase(this string text)
    {
        if (text == null) return null;
        return Regex.Replace(text, "(?<=[a-z])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])|(?<=[A-Za-z])(?=[0-9])|(?<=[0-9])(?=[A-Z])", " ");
    }
}
