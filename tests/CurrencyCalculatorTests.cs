/*
 * Checks CurrencyCalculator from the app's services: converting between currencies through crowns,
 * the format string it gives for amounts, and currencies built from back-end rates, where an
 * unknown code ends in an APIException.
 */
using BRIVATIA.Bend.Shared.Models;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BRIVATIA.Bend.Admin.Tests;

public class CurrencyCalculatorTests : AppContext
{
    private CurrencyCalculator Calculator => Services.GetRequiredService<CurrencyCalculator>();

    [Fact]
    public void ConvertsThroughCrownsBothWays()
    {
        var czk = new Currency("CZK", 1, 1);
        var eur = new Currency("EUR", 25, 1);
        var huf = new Currency("HUF", 6, 100);

        Assert.Equal(4m, Calculator.RecalculateCurrencyCZK(100, czk, eur));
        Assert.Equal(100m, Calculator.RecalculateCurrencyCZK(4, eur, czk));
        // 60 EUR at 25 is 1500 CZK; HUF at 6 per 100 then gives 1500 / 6 × 100 = 25000.
        Assert.Equal(25000m, Calculator.RecalculateCurrencyCZK(60, eur, huf));
        // With no currency on either side, the amount passes through unchanged.
        Assert.Equal(7m, Calculator.RecalculateCurrencyCZK(7, null, null));
        // The cs-CZ group separator is a no-break space, so it is swapped for a plain one before
        // comparing.
        Assert.Equal("1 234,50 EUR", 1234.5m.ToString(Calculator.GetCurrencyString(eur), CultureWithSymbol("EUR")).Replace('\u00a0', ' '));
    }

    [Fact]
    public async Task RatesComeFromTheBackEndAndTheRareListAndAFailureThrows()
    {
        var eur = await Calculator.CreateCurrency("EUR");
        var ghs = await Calculator.CreateCurrency("GHS");

        Assert.Equal("EUR", eur.Code);
        Assert.True(eur.Rate > 20 && eur.Lifespan > DateTime.Now);
        Assert.Equal("GHS", ghs.Code);
        await Assert.ThrowsAsync<APIException>(() => Calculator.CreateCurrency("XYZ"));
    }

    private static System.Globalization.CultureInfo CultureWithSymbol(string symbol)
    {
        var culture = new System.Globalization.CultureInfo("cs-CZ");
        culture.NumberFormat.CurrencySymbol = symbol;
        return culture;
    }
}
