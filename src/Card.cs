/*
 * Models one playing card of a multi-pack deck with jokers. The constructor and setters store the
 * index, location and game value. SetCardProperties then derives colour, value and name from the
 * index using the two fixed lookup tables. PrintCard reads those derived fields, so they must be
 * set before it is called.
 */
using JsonIgnoreAttribute = Newtonsoft.Json.JsonIgnoreAttribute;

namespace BRIVATIA.Bend.Admin
{
    public class Card
    {
        public Card()
        {
        }

        /// <summary>
        /// Only the index is required. Colour and value default to zero and the name to an empty
        /// string until SetCardProperties derives them.
        /// </summary>
        public Card(int cardIndex, int gameValue = 0, int cardLocation = 0, int color = 0, int value = 0, string name = "")
        {
            GameValue = gameValue;
            CardLocation = cardLocation;

            CardIndex = cardIndex;
            Color = color;
            Value = value;
            Name = name;
        }

        public int Color { get; set; }
        public string Name { get; set; }
        public int Value { get; set; }
        public int CardIndex { get; set; }

        public int GameValue { get; set; }

        public int CardLocation { get; set; }

        public void SetGameValue(int gameValue)
        {
            GameValue = gameValue;
        }

        public void SetCardLocation(int cardLocation)
        {
            CardLocation = cardLocation;
        }

        /// <summary>
        /// Lookup tables for SetCardProperties and PrintCard. JsonIgnore, aliased above to
        /// Newtonsoft's attribute, keeps them out of serialized cards.
        /// </summary>
        [JsonIgnore]
        private string[] Values { get; } = new string[]
        {
            "7", "8", "9", "10", "J", "Q", "K", "A"
        };

        [JsonIgnore]
        private string[] Colors { get; } = new string[4]
        {
            "Hearts", "Bells", "Leaves", "Acorns"
        };

        /// <summary>
        /// Indices below numPacks × numCards are regular cards and the rest are jokers. To keep the
        /// colour lookup inside the array, numCards must not exceed 32 (8 values × 4 colours).
        /// Example with numCards 32 and numPacks 2: index 45 gives Color 45 % 32 / 8 = 1 and Value
        /// 45 % 8 = 5, so Name is "Q_Bells". Index 64 becomes a joker with Value 64.
        /// </summary>
        public void SetCardProperties(int numCards, int numPacks)
        {
            if (CardIndex >= numPacks * numCards)
            {
                Color = 4;
                Name = "Joker";
                Value = CardIndex;
            }
            else
            {
                Color = CardIndex % numCards / Values.Length;
                Value = CardIndex % Values.Length;
                Name = $"{Values[Value]}_{Colors[Color]}";
            }
        }

        /// <summary>
        /// For a joker Color is 4 and Value is the raw index, outside the arrays, so its name is
        /// printed for both.
        /// </summary>
        public void PrintCard()
        {
            Console.WriteLine("------------Card------------");
            Console.WriteLine($"Index: {CardIndex}, Value: {(Color == 4 ? Name : Values[Value])}, Color: {(Color == 4 ? Name : Colors[Color])}");
            Console.WriteLine("------------------------------");
        }
    }
}
