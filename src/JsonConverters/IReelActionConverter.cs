/*
 * Reads a JSON object into an IReelAction for Newtonsoft.Json in the same way as
 * ICardGameConverter, but recognises more action types. ReadJson parses the "Type" member and
 * builds a placeholder of the concrete class that handles it. PopulateObject then copies the JSON
 * members onto that instance by reflection, through setters where present and hidden backing
 * fields otherwise. Several types share a class: WIN_LINE, WIN_REGULAR, NONE and STICKY_WILD all
 * become WinLine, told apart only by the Type value written back from the JSON. Writing is left to
 * the serializer's default behaviour.
 */
namespace BRIVATIA.Bend.Admin.JsonConverters;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Reflection;
using System.Threading;
using BRIVATIA.Bend.Admin.Models.ReelActions;
using BRIVATIA.Games.Abstractions;

/// <summary>
/// Converts an IReelAction to a type determined by it's property 'Type'.
/// </summary>
public class IReelActionConverter : JsonConverter
{
    /// <summary>
    /// With false here Newtonsoft.Json never calls WriteJson and writes IReelAction values with its
    /// default serializer.
    /// </summary>
    public override bool CanWrite { get { return false; } }

    public override bool CanConvert(Type objectType)
    {
        // Only the exact interface type matches, so members declared as a concrete action class
        // are not routed here.
        return objectType == typeof(IReelAction);
    }

    public override object ReadJson(JsonReader reader, Type objectType,
        object existingValue, JsonSerializer serializer)
    {
        var obj = JObject.Load(reader);

        // Throws if "Type" is missing or not an ActionType name; a numeric string parses too, and
        // an undefined number falls to the default case.
        var actionType = Enum.Parse(typeof(ActionType), (string) obj["Type"]);

        IReelAction ret;

        if (actionType is ActionType act)
        {
            switch (act)
            {
                // Constructor arguments are placeholders: members the JSON supplies are
                // overwritten in PopulateObject, and members it omits keep these zero, empty or
                // null values.
                case ActionType.WIN_LINE:
                    ret = new WinLine(0, decimal.Zero, 0, Array.Empty<int>(), 0, 0, "");
                    break;
                case ActionType.WIN_REGULAR:
                    ret = new WinLine(0, decimal.Zero, 0, Array.Empty<int>(), 0, 0, "");
                    break;
                case ActionType.SYMBOL_EXPANSION:
                    ret = new SymbolExpansion(0, Enumerable.Empty<int[]>().ToList());
                    break;
                case ActionType.FREE_SPIN_WIN:
                    ret = new FreeSpinWin(0, decimal.Zero, 0, Enumerable.Empty<int[]>().ToList(), 0, 0, "");
                    break;
                case ActionType.MULTIPLIER:
                    ret = new FullScreenMultiplier(0, 0);
                    break;
                case ActionType.SYMBOL_STICK:
                    ret = new SymbolStick(Enumerable.Empty<int[]>().ToList());
                    break;
                case ActionType.SYMBOL_CHOICE:
                    ret = new SymbolChoice(0);
                    break;
                case ActionType.SCALPER_WHEEL:
                    ret = new ScalperWheel(0, Enumerable.Empty<int[]>().ToList(), 0);
                    break;
                case ActionType.NONE:
                    ret = new WinLine(0, decimal.Zero, 0, Array.Empty<int>(), 0, 0, "");
                    break;
                case ActionType.SYMBOL_POP:
                    ret = new SymbolPop(Enumerable.Empty<int[]>().ToList());
                    break;
                case ActionType.SYMBOL_COLLECT:
                    ret = new SymbolCollect(0, Enumerable.Empty<int[]>().ToList(), 0);
                    break;
                // The class chosen does not always share the enum's name: ACTIVATE_FREE_SPINS
                // builds ChooseFreeSpinNumber and STICKY_RESPINS builds ReelsRespin.
                case ActionType.ACTIVATE_FREE_SPINS:
                    ret = new ChooseFreeSpinNumber(decimal.Zero, Enumerable.Empty<int[]>().ToList());
                    break;
                case ActionType.BONUS_WHEEL:
                    ret = new BonusWheel(decimal.Zero, 0, Enumerable.Empty<int[]>().ToList(), "");
                    break;
                case ActionType.STICKY_WILD:
                    ret = new WinLine(0, decimal.Zero, 0, Array.Empty<int>(), 0, 0, "");
                    break;
                case ActionType.SYMBOL_EVOLUTION_TEASER:
                    ret = new SymbolEvolutionTeaser("",0, Enumerable.Empty<int[]>().ToList());
                    break;
                case ActionType.RANDOM_APPEAR_TEASER:
                    ret = new RandomAppearTeaser("", 0, Enumerable.Empty<int[]>().ToList());
                    break;
                case ActionType.MULTIPLIER_STACK_TEASER:
                    ret = new MultiplierStackTeaser("", 0, 0, 0);
                    break;
                case ActionType.REEL_EXPAND_TEASER:
                    ret = new ReelExpandTeaser("", Enumerable.Empty<int[]>().ToList());
                    break;
                case ActionType.RESPIN:
                    ret = new ReelRespin(decimal.Zero, 0, 0);
                    break;
                case ActionType.SYMBOL_SUBSTITUTION:
                    ret = new SymbolSubstitution(0, Enumerable.Empty<int[]>().ToList());
                    break;
                case ActionType.SYMBOL_SPREAD:
                    ret = new SymbolSpread(0, Enumerable.Empty<int[]>().ToList(), 0);
                    break;
                case ActionType.SYMBOL_CHOICE_ON_POSITION:
                    ret = new SymbolChoiceOnPosition(0, Enumerable.Empty<int[]>().ToList());
                    break;
                case ActionType.STICKY_RESPINS:
                    ret = new ReelsRespin(Array.Empty<int>(), Array.Empty<int>());
                    break;
                case ActionType.RYE_BONUS:
                    ret = new RyeBonus(0, decimal.Zero, 0, new List<int[]>(), 0, 0, "");
                    break;
                case ActionType.RYE_BONUS_WIN:
                    ret = new RyeBonusWin(0, decimal.Zero, 0, Array.Empty<int>(), "", decimal.Zero, 0);
                    break;
                case ActionType.RYE_MYSTERY_WIN:
                    ret = new RyeMysteryWin(0, decimal.Zero, 0, Enumerable.Empty<int[]>().ToList(), 0, 0, "", 0);
                    break;
                default:
                    throw new ArgumentException($"Unknown {nameof(IReelAction)}: {obj["Type"]}");
            }
        }
        else
        {
            throw new ArgumentException($"Unknown {nameof(IReelAction)}: {obj["Type"]}");
        }

        //force invariant culture
        var cultureInfo = Thread.CurrentThread.CurrentCulture;
        // The previous culture, saved just above, goes back in the finally block so a failed
        // population never leaves the thread on the invariant culture.
        Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
        try
        {
            PopulateObject(obj, ret);
        }
        finally
        {
            //restore current culture
            Thread.CurrentThread.CurrentCulture = cultureInfo;
        }

        return ret;
    }

    /// <summary>
    /// Matches each top-level member by its Path, which for a root member is its plain name,
    /// against a public property of the concrete type; matching is case-sensitive and unmatched
    /// members are skipped.
    /// </summary>
    private void PopulateObject(JObject source, IReelAction ret)
    {
        var retType = ret.GetType();
        foreach (var jProperty in source.Children())
        {
            var propertyInfo = retType.GetProperty(jProperty.Path);
            // nonPublic: true also finds private setters; get-only properties have none and go to
            // the backing-field branch.
            var setMethod = propertyInfo?.GetSetMethod(nonPublic: true);

            if (setMethod is not null)
            {
                // Enums are parsed from the token's text, so both "WIN_REGULAR" and its number are
                // accepted; this is how Type gets its JSON value back.
                if (propertyInfo.PropertyType.IsEnum)
                {
                    setMethod.Invoke(ret,
                        new[] { Enum.Parse(propertyInfo.PropertyType, ((JProperty)jProperty).First.ToString()) });
                    continue;
                }

                // Example: with {"Type":"WIN_REGULAR","Factor":2.5,"Multiplier":2,"Bet":1} on a
                // WinLine, Bet is set through its setter to 1, Factor and Multiplier go through
                // their backing fields, and Win then reads 1 × 2.5 × 2 = 5.
                setMethod.Invoke(ret, new[]
                {
                    jProperty.First.Type == JTokenType.Null ? null :
                    propertyInfo.PropertyType == typeof(string) ? ((JProperty)jProperty).First.ToString() :
                    JsonConvert.DeserializeObject(((JProperty)jProperty).First.ToString(), propertyInfo.PropertyType) // parse the string contents correctly
                });
            }
            else if (propertyInfo is not null)
            {
                // Get-only auto-properties keep their value in a hidden field named
                // <Name>k__BackingField; expression-bodied properties such as SymbolExpansion.Win
                // have no such field, so their JSON values are silently dropped.
                var fieldInfo = retType.GetField($"<{jProperty.Path}>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance);

                if (propertyInfo.PropertyType.IsEnum)
                {
                    fieldInfo?.SetValue(ret, Enum.Parse(propertyInfo.PropertyType, ((JProperty)jProperty).First.ToString()));
                }
                else
                {
                    // Same three-way choice as the setter branch: null, raw string text, or JSON
                    // re-read as the property type.
                    fieldInfo?.SetValue(ret, jProperty.First.Type == JTokenType.Null ? null :
                        propertyInfo.PropertyType == typeof(string) ? ((JProperty)jProperty).First.ToString() :
                        JsonConvert.DeserializeObject(((JProperty)jProperty).First.ToString(), propertyInfo.PropertyType)); // parse the string contents correctly
                }
            }
        }
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        throw new NotImplementedException("Unnecessary because CanWrite is false. The type will skip the converter.");
    }
}
