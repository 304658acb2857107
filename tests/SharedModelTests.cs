/*
 * Checks shared models with neither the app nor the back end: which roles each AccessRole may
 * grant, and how hand-written round results deserialize with Newtonsoft.Json. Reel actions are
 * read through IReelActionConverter or ICardGameConverter into concrete action types, and roulette
 * and card totals come from their bets.
 */
using BRIVATIA.Bend.Admin.JsonConverters;
using BRIVATIA.Bend.Admin.Models.ReelActions;
using BRIVATIA.Bend.Shared;
using BRIVATIA.Bend.Shared.Models;
using BRIVATIA.Games.Abstractions;
using Newtonsoft.Json;
using Xunit;
using static BRIVATIA.Bend.Shared.AccessRole;

namespace BRIVATIA.Bend.Admin.Tests;

public class SharedModelTests
{
    /// <summary>
    /// Each role grants itself and the roles listed after it. User, None and PasswordReset grant
    /// nothing, even though User appears in every non-empty list.
    /// </summary>
    [Theory]
    [InlineData(SuperAdmin, new[] { User, SuperAdmin, AccessRole.Admin, Manager, CasinoAdmin, CasinoSupport, Support, Accountant })]
    [InlineData(CasinoAdmin, new[] { User, CasinoAdmin, CasinoSupport, Support, Accountant })]
    [InlineData(Accountant, new[] { User, Accountant })]
    [InlineData(User, new AccessRole[0])]
    [InlineData(None, new AccessRole[0])]
    [InlineData(PasswordReset, new AccessRole[0])]
    public void RolesGrantOnlyTheirLevelAndBelow(AccessRole role, AccessRole[] expected)
    {
        Assert.Equal(expected, new AdminUser().GetAccessableClaims(role));
    }

    [Fact]
    public void ReelResultReadsActionsByType()
    {
        const string json = """
            {"GameName":"Reels","TotalBet":2,"TotalWin":6,"JackpotWin":1,"Balance":94,"Memory":"m1",
             "Results":[{"PartResults":[{"SpinMatrix":[[1,2],[3,4]],"SpinActions":[],"ReelActions":[
               {"Type":"WIN_LINE","Symbol":3,"Factor":1.5,"Multiplier":2,"Slots":[[0,1],[1,1]],"Length":2,"LineIndex":4,"Bet":2},
               {"Type":"SYMBOL_STICK","Slots":[[1,0]]}]}]}]}
            """;

        // The converter turns each ReelActions entry into the class that its Type names.
        var total = JsonConvert.DeserializeObject<TotalResultWithMemory>(json, new IReelActionConverter());

        Assert.Equal(("Reels", 2m, 6m, 1m, 94m, "m1"), (total.GameName, total.TotalBet, total.TotalWin, total.JackpotWin, total.Balance, total.Memory));
        var part = Assert.Single(Assert.Single(total.Results).PartResults);
        Assert.Equal(3, part.SpinMatrix[1][0]);
        var line = Assert.IsType<WinLine>(part.ReelActions[0]);
        // Win is absent from the JSON, yet it still reads as 6.
        Assert.Equal((ActionType.WIN_LINE, 1.5m, 6m), (line.Type, line.Factor, line.Win));
        var stick = Assert.IsType<SymbolStick>(part.ReelActions[1]);
        // Slots stay a list of two-number pairs.
        Assert.Equal(new[] { 1, 0 }, Assert.Single(stick.Slots));
        // The part's single win line gives the round a total factor of 1.5.
        Assert.Equal(1.5m, total.Results[0].GetTotalFactorFromPartResults());
    }

    [Theory]
    [InlineData(typeof(IReelActionConverter))]
    [InlineData(typeof(ICardGameConverter))]
    public void ReelActionKeyWithNoPropertyIsSkipped(Type converter)
    {
        // WinIndex has no property on SymbolStick, so both converters must pass over it rather
        // than fail.
        const string json = """{"Results":[{"PartResults":[{"ReelActions":[{"Type":"SYMBOL_STICK","Slots":[[1,0]],"WinIndex":0}]}]}]}""";

        var total = JsonConvert.DeserializeObject<TotalResultWithMemory>(json, (JsonConverter)Activator.CreateInstance(converter));

        var stick = Assert.IsType<SymbolStick>(Assert.Single(Assert.Single(Assert.Single(total.Results).PartResults).ReelActions));
        Assert.Equal(new[] { 1, 0 }, Assert.Single(stick.Slots));
    }

    [Fact]
    public void JokerPastThePacksPrintsItsName()
    {
        var card = new Card(40);
        card.SetCardProperties(32, 1);

        card.PrintCard();

        // Name and Color are checked after PrintCard, which this test relies on to set them.
        Assert.Equal(("Joker", 4), (card.Name, card.Color));
    }

    [Fact]
    public void RouletteResultTotalsComeFromItsBets()
    {
        const string json = """
            {"GameName":"MiniRoulette","TotalWin":999,"RouletteBets":[{"Value":7,"Type":0,"Bet":1,"Win":36},{"Value":1,"Type":2,"Bet":2,"Win":null}],
             "RouletteResult":{"RouletteNumber":7,"Multiplier":1}}
            """;

        var total = JsonConvert.DeserializeObject<RouletteTotalResult>(json, new IReelActionConverter());

        // The JSON's TotalWin of 999 is not used: bets 1 + 2 = 3, and wins 36 + null = 36.
        Assert.Equal((3m, 36m), (total.TotalBet, total.TotalWin));
        Assert.Equal(7, total.RouletteResult.RouletteNumber);
    }

    [Fact]
    public void CardResultReadsDealerAndBets()
    {
        const string json = """
            {"GameName":"Platynko","CardBets":[{"Value":1,"Type":2,"Bet":5,"Win":10}],"PlayedCards":[3],
             "Dealer":{"Cards":[{"CardIndex":3,"Name":"10_Hearts"}],"Value":19,"IsWinner":true}}
            """;

        // No converter is passed here; the single card bet of 5 with a win of 10 gives the totals.
        var total = JsonConvert.DeserializeObject<CardTotalResult>(json);

        Assert.Equal((5m, 10m), (total.TotalBet, total.TotalWin));
        Assert.Equal((19, true, "10_Hearts"), (total.Dealer.Value, total.Dealer.IsWinner, total.Dealer.Cards[0].Name));
    }
}
