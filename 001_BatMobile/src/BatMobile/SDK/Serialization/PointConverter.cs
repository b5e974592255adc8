/*
 * Stores a Xamarin.Forms Point as one JSON string "X,Y" with dots as decimal separators, so (1.5,
 * 2) becomes "1.5,2".
 */
using Newtonsoft.Json;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BatMobile.SDK.Serialization
{
    class PointConverter : JsonConverter<Point>
    {
        public override Point ReadJson(JsonReader reader, Type objectType, Point existingValue, bool hasExistingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            // The comma splits the two coordinates, and invariant parsing matches the dots written
            // by WriteJson.
            var strAr = ((string)reader.Value).Split(',');
            return new Point(double.Parse(strAr[0], NumberStyles.Any, CultureInfo.InvariantCulture), double.Parse(strAr[1], NumberStyles.Any, CultureInfo.InvariantCulture));
        }

        public override void WriteJson(JsonWriter writer, Point value, Newtonsoft.Json.JsonSerializer serializer)
        {
            // ToString uses the current culture, so a comma decimal separator such as "1,5"
            // becomes "1.5" before the coordinates are joined.
            var pointString = value.X.ToString().Replace(",", ".") + "," + value.Y.ToString().Replace(",", ".");
            writer.WriteValue(pointString);
        }
    }
}
