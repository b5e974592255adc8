/*
 * Reads a JSON object into a dictionary keyed by ExportTag, rewriting every value that parses as a
 * date into one fixed text form. JSON is first populated into a temporary dictionary, then copied
 * entry by entry into an instance of the requested type. Writing is turned off.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using BatMobile.Export;
using Newtonsoft.Json;

namespace BatMobile.SDK.Serialization
{
    public class DictionaryExportTagStringConverter : JsonConverter<Dictionary<ExportTag, string>>
    {
        /// <summary>
        /// Because CanWrite is false, the serializer never calls WriteJson below, so its throw is
        /// not reached through normal serialization.
        /// </summary>
        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, Dictionary<ExportTag, string> value, Newtonsoft.Json.JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override Dictionary<ExportTag, string> ReadJson(JsonReader reader, Type objectType, Dictionary<ExportTag, string> existingValue, bool hasExistingValue,
            Newtonsoft.Json.JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            var valueType2 = objectType.GetGenericArguments()[1];
            var dictionaryType = typeof(Dictionary<,>).MakeGenericType(typeof(ExportTag), valueType2);
            // The cast only succeeds when the requested type's second generic argument is string.
            var un = (Dictionary<ExportTag, string>)Activator.CreateInstance(dictionaryType);
            serializer.Populate(reader, un);
            // objectType must have a parameterless constructor and be assignable to
            // Dictionary<ExportTag, string>.
            var normal = (Dictionary<ExportTag, string>) Activator.CreateInstance(objectType);
            foreach (var pair in un)
            {
                var normalKey = pair.Key;
                var normalValue = pair.Value;
                // Null or non-date values fail TryParse and are copied unchanged.
                if (DateTime.TryParse(normalValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsedDate))
                {
                    // The "u" format gives the pattern yyyy-MM-dd HH:mm:ssZ.
                    normalValue = DatetimeUnspecifiedConverter.ForceTimeZoneUniversal(parsedDate).ToString("u");
                }
                normal.Add(normalKey, normalValue);
            }

            return normal;
        }
    }
}
