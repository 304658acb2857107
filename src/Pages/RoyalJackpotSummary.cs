using System;

namespace BRIVATIA.Bend.Admin.Pages
{
    public class RoyalJackpotSummary
    {
        public int Count; // Royal won
        public int Month;
        public int Year;
        public decimal TotalValue; // sum of all values

        /// <summary>
        /// Month must be 1 to 12 and Year at least 1, or the DateTime constructor throws.
        /// </summary>
        public DateTime DateStamp => new DateTime(Year, Month, 1);
    }
}
