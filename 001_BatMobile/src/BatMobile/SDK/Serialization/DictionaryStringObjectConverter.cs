/*
 * Reads a JSON object into a string-keyed dictionary and adjusts each value: dates pass through
 * ForceTimeZoneUniversal and arrays become lists of strings. CanWrite is false, so Json.NET
 * serializes these dictionaries with its default handling.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace BatMobile.SDK.Serialization {
    public class DictionaryStringObjectConverter : JsonConverter<Dictionary<string, object>> {
        public override bool CanWrite {
            get {
                return false;
            }
        }

        public override void WriteJson(JsonWriter writer, Dictionary<string, object> value, Newtonsoft.Json.JsonSerializer serializer) {
            throw new NotSupportedException();
        }

        public override Dictionary<string, object> ReadJson(JsonReader reader, Type objectType, Dictionary<string, object> existingValue, bool hasExistingValue, Newtonsoft.Json.JsonSerializer serializer) {
            if (reader.TokenType == JsonToken.Null) {
                return null;
            }

            // Builds a Dictionary<string, T> from the second generic argument of objectType; the
            // cast below succeeds only when T is object.
            Type objType = objectType.GetGenericArguments()[1];
            Type type = typeof(Dictionary<,>).MakeGenericType(typeof(string), objType);
            var jsonDict = (Dictionary<string, object>)Activator.CreateInstance(type);
            // Object-typed values arrive as primitives, as DateTime when the serializer parses
            // dates, or as JToken for arrays and objects.
            serializer.Populate(reader, jsonDict);

            var dict = (Dictionary<string, object>)Activator.CreateInstance(objectType);
            foreach (var kvp in jsonDict) {
                var key = kvp.Key;
                var val = kvp.Value;

                if (val is DateTime date) {
                    val = DatetimeUnspecifiedConverter.ForceTimeZoneUniversal(date);
                }
                else if ((kvp.Value as DateTime?) != null) {
                    DateTime? nullableDate = (DateTime?)kvp.Value;
                    if (nullableDate != null) {
                        val = DatetimeUnspecifiedConverter.ForceTimeZoneUniversal((DateTime)nullableDate);
                    }
                }
                else if (kvp.Value as JArray != null) {
                    JArray jArray = kvp.Value as JArray;
                    val = jArray.ToObject<List<string>>();
                }

                dict.Add(key, val);
            }
            return dict;
        }
    }
}
