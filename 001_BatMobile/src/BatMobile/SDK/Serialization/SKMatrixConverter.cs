/*
 * Stores the six affine entries of an SKMatrix as one comma-separated JSON string in the order
 * ScaleX, SkewY, SkewX, ScaleY, TransX, TransY. The perspective entries are not written, and on
 * read they keep their identity values.
 */
using BatMobile.Skeleton.Save;
using Newtonsoft.Json;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Essentials;

namespace BatMobile.SDK.Serialization
{
    public class SKMatrixConverter : JsonConverter<SKMatrix>
    {

        /// <summary>
        /// Accepted as identity on read; WriteJson never produces it.
        /// </summary>
        static readonly String IdentityValue = "Identity";

        public override SKMatrix ReadJson(JsonReader reader, Type objectType, SKMatrix existingValue, bool hasExistingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            SKMatrix skMatrix = SKMatrix.MakeIdentity();
            string readerValue = (string)reader.Value;
            // An empty string or "Identity" gives identity; "2,0,0,2,10,5" gives a 2x scale
            // shifted by (10, 5).
            if (!string.IsNullOrEmpty(readerValue) && !string.Equals(readerValue, IdentityValue))
            {
                var values = readerValue.Split(',').Select(str =>
                {
                    return Single.Parse(str, NumberStyles.Any, CultureInfo.InvariantCulture);
                }).ToList();

                // An all-zero list keeps identity, and WriteJson writes an empty string for an
                // all-zero matrix, so such a matrix reads back as identity.
                if (values.Any(v => v != 0))
                {
                    skMatrix.ScaleX = values[0];
                    skMatrix.SkewY = values[1];
                    skMatrix.SkewX = values[2];
                    skMatrix.ScaleY = values[3];
                    skMatrix.TransX = values[4];
                    skMatrix.TransY = values[5];
                }
               
            }
            return skMatrix;
        }

        public override void WriteJson(JsonWriter writer, SKMatrix value, Newtonsoft.Json.JsonSerializer serializer)
        {
            string serializedMatrix = string.Empty;
            var values = new List<float>() { value.ScaleX, value.SkewY, value.SkewX, value.ScaleY, value.TransX, value.TransY };
            if (values.Any(v => v != 0))
            {
                // The dot replacement undoes a comma decimal separator from the current culture,
                // so ReadJson's invariant parse reads the value back.
                serializedMatrix = string.Join(",", values.Select(v => v.ToString().Replace(",", ".")));
            }
            writer.WriteValue(serializedMatrix);
        }
    }
}
