/*
 * Turns JSON text or a stream into typed objects with Json.NET, or reads a stream as a string.
 * Null or unreadable input yields default(T) or null instead of throwing.
 */
using Newtonsoft.Json;
using System.IO;
using System.Threading.Tasks;

namespace SolbeRia.PCL.SDK.Utils
{
    internal static class StreamUtils
    {
        public static T DeserializeJsonFromString<T>(string jsonString)
        {
            if (jsonString == null) return default(T);
            using (var sr = new StringReader(jsonString))
            using (var reader = new JsonTextReader(sr))
                return JsonConvert.DeserializeObject<T>(sr.ReadToEnd());
        }
        public static T DeserializeJsonFromStream<T>(Stream stream)
        {
            if (stream == null || !stream.CanRead) return default(T);

            // Disposing the reader also closes the underlying stream, so it cannot be read again
            // afterwards.
            using (var sr = new StreamReader(stream))
                return JsonConvert.DeserializeObject<T>(sr.ReadToEnd());
        }
        public static async Task<string> StreamToStringAsync(Stream stream)
        {
            string content = null;

            if (stream != null)
                using (var sr = new StreamReader(stream))
                    content = await sr.ReadToEndAsync().ConfigureAwait(continueOnCapturedContext: false);

            return content;
        }
    }
}
