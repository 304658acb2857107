using System;
using System.Threading.Tasks;
using BRIVATIA.Bend.Shared.Models;

namespace BRIVATIA.Bend.Admin
{
    /// <summary>
    /// Converts money between the server's currency and the one the user chose. Rates are the
    /// back-end's: Rate crowns (CZK) for Amount units of the currency.
    /// </summary>
    public class CurrencyCalculator
    {
        private API API { get; }

        public CurrencyCalculator(API api)
        {
            API = api;
        }

        /// <summary>
        /// Asks for the daily rate first and for the rare-currency rate when the first call fails.
        /// The rate holds until the next day. Throws APIException when neither call gives a rate.
        /// </summary>
        public async Task<Currency> CreateCurrency(string code)
        {
            var currency = await API.GetCurrency(code) ?? await API.GetCurrencyRare(code) ?? throw new APIException();
            currency.Lifespan = DateTime.Today.AddDays(1);
            return currency;
        }

        /// <summary>
        /// Converts through CZK. A currency that is not known yet (null) counts as CZK.
        /// </summary>
        public decimal RecalculateCurrencyCZK(decimal amount, Currency from, Currency to)
        {
            var czk = from is null ? amount : amount * from.Rate / from.Amount;
            return to is null ? czk : czk * to.Amount / to.Rate;
        }

        /// <summary>
        /// The culture's currency symbol is set to the chosen code at login, so "C2" shows it.
        /// </summary>
        public string GetCurrencyString(Currency chosen)
        {
            return "C2";
        }
    }
}
