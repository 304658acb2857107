/*
 * Reads a JSON object into an IReelAction for Newtonsoft.Json. ReadJson parses the "Type" member
 * to an ActionType and builds a placeholder of the matching concrete class with zero and empty
 * constructor arguments. PopulateObject then overwrites the matching members from the JSON by
 * reflection. Population runs under the invariant culture, and the thread's previous culture is
 * restored afterwards even on failure. Action types not listed in the switch throw
 * ArgumentException.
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
public class ICardGameConverter : JsonConverter
{
    /// <summary>
    /// Returning false makes Newtonsoft.Json skip this converter when writing and use its default
    /// serialization instead.
    /// </summary>
    public override bool CanWrite { get { return false; } }

    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(IReelAction);
    }

    public override object ReadJson(JsonReader reader, Type objectType,
        object existingValue, JsonSerializer serializer)
    {
        var obj = JObject.Load(reader);

        // A missing "Type" or a name not in ActionType throws here; a numeric string such as "99"
        // parses even when undefined and then reaches the default case.
        var actionType = Enum.Parse(typeof(ActionType), (string) obj["Type"]);

        IReelAction ret;

        if (actionType is ActionType act)
        {
            switch (act)
            {
                // WinLine's constructor sets Type to WIN_LINE, so for WIN_REGULAR or NONE the JSON
                // value is restored only when PopulateObject writes Type.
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
        // The prior culture is captured just above so the finally block restores it even if
        // population throws.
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
    /// Matches each top-level member to a property of the same name on the concrete type,
    /// case-sensitively; members with no such property are ignored.
    /// </summary>
    private void PopulateObject(JObject source, IReelAction ret)
    {
        var retType = ret.GetType();
        foreach (var jProperty in source.Children())
        {
            var propertyInfo = retType.GetProperty(jProperty.Path);
            var setMethod = propertyInfo?.GetSetMethod(nonPublic: true);

            if (setMethod is not null)
            {
                if (propertyInfo.PropertyType.IsEnum)
                {
                    setMethod.Invoke(ret,
                        new[] { Enum.Parse(propertyInfo.PropertyType, ((JProperty)jProperty).First.ToString())});
                    continue;
                }

                // Null tokens pass null, strings pass their raw text, and anything else is re-read
                // from its JSON text as the property type, e.g. [[0,1]] becomes a List<int[]>.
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
                // <Name>k__BackingField; expression-bodied ones like Win have none, so the value
                // is dropped.
                var fieldInfo = retType.GetField($"<{jProperty.Path}>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance);

                if (propertyInfo.PropertyType.IsEnum)
                {
                    fieldInfo?.SetValue(ret, Enum.Parse(propertyInfo.PropertyType, ((JProperty)jProperty).First.ToString()));
                }
                else
                {
                    fieldInfo?.SetValue(ret, jProperty.First.Type == JTokenType.Null ? null :
                        propertyInfo.PropertyType == typeof(string) ? ((JProperty)jProperty).First.ToString() :
                        JsonConvert.DeserializeObject(((JProperty)jProperty).First.ToString(), propertyInfo.PropertyType)); // populate field backing properties
                }
            }
        }
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        throw new NotImplementedException("Unnecessary because CanWrite is false. The type will skip the converter.");
    }
}
