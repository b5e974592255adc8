/*
 * Deserializes a JSON object of string pairs, normalising any value that reads as a date. Entries
 * are first populated into a temporary dictionary and then copied into a new instance of the
 * requested type, reformatting date values on the way. Only reading is supported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

namespace BatMobile.SDK.Serialization
{
    public class DictionaryStringStringConverter : JsonConverter<Dictionary<string, string>>
    {
        /// <summary>
        /// With CanWrite false, Newtonsoft writes these dictionaries with its default handling and
        /// never invokes the throwing WriteJson.
        /// </summary>
        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, Dictionary<string, string> value, Newtonsoft.Json.JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override Dictionary<string, string> ReadJson(JsonReader reader, Type objectType, Dictionary<string, string> existingValue, bool hasExistingValue,
            Newtonsoft.Json.JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            var valueType2 = objectType.GetGenericArguments()[1];
            var dictionaryType = typeof(Dictionary<,>).MakeGenericType(typeof(string), valueType2);
            // The requested type's value argument must be string, or this cast throws.
            var un = (Dictionary<string, string>)Activator.CreateInstance(dictionaryType);
            serializer.Populate(reader, un);
            // Keys come from a dictionary, so they are unique and Add cannot hit a duplicate here.
            var normal = (Dictionary<string, string>) Activator.CreateInstance(objectType);
            foreach (var pair in un)
            {
                var normalKey = pair.Key;
                var normalValue = pair.Value;
                // Parsing uses the invariant culture, so the result does not depend on the device
                // locale.
                if (DateTime.TryParse(normalValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsedDate))
                {
                    // Matched dates are passed through ForceTimeZoneUniversal before being written
                    // with the "u" pattern.
                    normalValue = DatetimeUnspecifiedConverter.ForceTimeZoneUniversal(parsedDate).ToString("u");
                }
                normal.Add(normalKey, normalValue);
            }

            return normal;
        }
    }
}
