using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace BatMobile.SDK.Serialization {
    public class DatetimeUnspecifiedConverter : JsonConverter<DateTime> {
        /// <summary>
        /// Unspecified midnight is relabelled as UTC without shifting the time. Anything else goes
        /// through ToUniversalTime, which treats a non-midnight Unspecified value as local time.
        /// Example: Unspecified 14:30 at UTC+1 becomes 13:30 Z. Milliseconds are not checked.
        /// </summary>
        public static DateTime ForceTimeZoneUniversal(DateTime date) {
            if (date.Kind == DateTimeKind.Unspecified && date.Hour == 0 && date.Minute == 0 && date.Second == 0) {
                // We make "07/03/2018 00:00:00" of Unspecified to "07/03/2018 00:00:00 Z", (UTC time)
                // but do not convert the actual datetime : "07/03/2018 00:00:00" will remain "07/03/2018 00:00:00".
                // Datetime must be shown with ToLocalTime()
                return DateTime.SpecifyKind(date, DateTimeKind.Utc);
            }

            // Otherwise the datetime is converted to UTC
            return date.ToUniversalTime();
        }

        public override DateTime ReadJson(JsonReader reader, Type objectType, DateTime existingValue, bool hasExistingValue, Newtonsoft.Json.JsonSerializer serializer) {
            var token = JToken.Load(reader);
            // Arrays and objects are rejected. Only a scalar token can be cast to DateTime.
            if (!(token is JValue)) {
                throw new JsonSerializationException("Not a value");
            }
            return ForceTimeZoneUniversal((DateTime)token);
        }
        public override void WriteJson(JsonWriter writer, DateTime value, Newtonsoft.Json.JsonSerializer serializer) {
            writer.WriteValue(ForceTimeZoneUniversal(value));
        }
    }
}
