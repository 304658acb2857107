namespace BRIVATIA.Games.Abstractions
{
    /// <summary>
    /// One action of a spin (a win line, a respin, a symbol change ...).
    /// </summary>
    public interface IReelAction
    {
        ActionType Type { get; set; }
        int? Symbol { get; }
        List<int[]> Slots { get; }
        int? Length { get; }
        int? LineIndex { get; }
        int? Multiplier { get; }
        decimal? Win { get; }
        decimal? Factor { get; }
        decimal? SpecialValue { get; }
    }
}
