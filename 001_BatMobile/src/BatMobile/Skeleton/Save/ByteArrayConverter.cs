/*
 * Reads byte arrays from JSON with Json.NET, accepting either a base64 string or an object whose
 * "$value" property holds one; because CanWrite is false, Json.NET writes byte arrays its own way
 * and never calls WriteJson.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace BatMobile.Skeleton.Save
{
    public class ByteArrayConverter : JsonConverter
    {
        #region Methods

        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(byte[]);
        }

        public override object ReadJson(JsonReader reader,
            Type objectType,
            object existingValue,
            JsonSerializer serializer)
        {
            // A JSON null ends here without loading a token.
            if(reader.TokenType == JsonToken.Null)
                return null;

            var jt = JToken.Load(reader);

            if(jt == null)
                return null;

            switch(jt.Type)
            {
                case JTokenType.Null:
                    return null;
                case JTokenType.String:
                    return Convert.FromBase64String((string) jt);
                // For example {"$value":"AQI="} gives the bytes 1 and 2; a missing or null
                // "$value" gives null.
                case JTokenType.Object:
                    var value = (string) jt["$value"];
                    return value == null ? null : Convert.FromBase64String(value);
                default:
                    throw new JsonSerializationException("Unknown byte array format");
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
