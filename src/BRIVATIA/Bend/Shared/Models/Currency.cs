namespace BRIVATIA.Bend.Shared.Models
{
    /// <summary>
    /// A currency's exchange rate against CZK as the CNB fixing gives it: Amount units of Code cost
    /// Rate CZK. Lifespan is when the cached rate runs out.
    /// </summary>
    public class Currency
    {
        public Currency()
        {
        }

        public Currency(string code, decimal rate, decimal amount)
        {
            Code = code;
            Rate = rate;
            Amount = amount;
        }

        public string Code { get; set; }
        public decimal Rate { get; set; }
        public decimal Amount { get; set; }
        public DateTime Lifespan { get; set; }
    }
}
