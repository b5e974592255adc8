/*
 * Reads and writes nullable DateTime values, passing each non-null value through
 * DatetimeUnspecifiedConverter.ForceTimeZoneUniversal in both directions, while a JSON null stays
 * null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace BatMobile.SDK.Serialization
{
    public class NullableDatetimeUnspecifiedConverter : JsonConverter<DateTime?>
    {
        public override DateTime? ReadJson(JsonReader reader, Type objectType, DateTime? existingValue, bool hasExistingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            var jToken = JToken.Load(reader);

            // Objects and arrays are rejected; the cast below accepts a date token, a date string
            // or null.
            if (!(jToken is JValue))
                throw new JsonSerializationException("Not a value");

            var jValue = (JValue)jToken;
            var value = (DateTime?)jValue;
            return value.HasValue ? (DateTime?)DatetimeUnspecifiedConverter.ForceTimeZoneUniversal(value.Value) : value;
        }

        public override void WriteJson(JsonWriter writer, DateTime? value, Newtonsoft.Json.JsonSerializer serializer)
        {
            writer.WriteValue(value.HasValue ? (DateTime?)DatetimeUnspecifiedConverter.ForceTimeZoneUniversal(value.Value) : value);
        }
    }
}
