/*
 * Turns an object into a Newtonsoft JSON tree by serializing it to text with the application's
 * serializer, then parsing that text back.
 */
using BatMobile.Skeleton;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Utils
{
    public static class JsonTools
    {
        #region Methods

        public static async Task<JToken> ToJTokenAsync<T>(T obj)
        {
            var serializer = SerializerProvider.GetSerializer();
            return JToken.Parse(await serializer.SerializeAsync(obj, null));
        }

        public static async Task<JArray> ToJArrayAsync<T>(T obj)
        {
            var serializer = SerializerProvider.GetSerializer();
            // JArray.Parse throws unless the serialized text is a JSON array.
            return JArray.Parse(await serializer.SerializeAsync(obj, null));
        }

        #endregion
    }
}
