/*
 * Converts Xamarin.Forms colors to and from JSON strings: writing emits Color.ToHex(), reading
 * hands the token's string to Color.FromHex. The nullable variant maps null and blank strings to
 * no color.
 */
using System;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace BatMobile.SDK.Serialization
{
    public class ColorConverter : JsonConverter<Color>
    {       
        public override Color ReadJson(JsonReader reader, Type objectType, Color existingValue, bool hasExistingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            // The cast needs a string or null token; a numeric token throws InvalidCastException
            // here.
            return Color.FromHex((string)reader.Value);
        }

        public override void WriteJson(JsonWriter writer, Color value, Newtonsoft.Json.JsonSerializer serializer)
        {
            writer.WriteValue(value.ToHex());
        }
    }

    public class NullableColorConverter : JsonConverter<Color?>
    {
        public override Color? ReadJson(JsonReader reader, Type objectType, Color? existingValue, bool hasExistingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            return string.IsNullOrWhiteSpace((string)reader.Value) ? default(Color?) : Color.FromHex((string) reader.Value);
        }

        public override void WriteJson(JsonWriter writer, Color? value, Newtonsoft.Json.JsonSerializer serializer)
        {
            // A null color gives a null string, which WriteValue emits as a JSON null.
            writer.WriteValue(value?.ToHex());
        }
    }
}
