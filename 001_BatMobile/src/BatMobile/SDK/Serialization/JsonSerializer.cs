/*
 * Wraps Newtonsoft.Json with one settings object built at construction. That object sets enums as
 * strings, several custom converters, $type metadata on objects resolved through the injected
 * binder, and an error handler that only absorbs binder failures. All work runs on the thread pool
 * through Task.Run and NoSync. Internal text is read with the shared settings only when it
 * contains "$type" or explicit settings are passed. External text always uses settings and turns a
 * JsonSerializationException into a null result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using BatMobile.Skeleton.Save;
using BatMobile.SDK.Utils.Exceptions;
using BatMobile.Utils;

namespace BatMobile.SDK.Serialization
{
    public class JsonSerializer : ISerializer
    {
        public Newtonsoft.Json.Serialization.ISerializationBinder Binder { get; private set; }

        public ITypeNameConverter TypeNameConverter { get; private set; }

        protected JsonSerializerSettings _jsonSerializerSettings;
        public JsonSerializerSettings SerializerSettings
        {
            get
            {
                return _jsonSerializerSettings;
            }
        }

        protected Newtonsoft.Json.JsonSerializer _jsonSerializer;
        public Newtonsoft.Json.JsonSerializer Serializer
        {
            get
            {
                return _jsonSerializer;
            }
        }

        /// <summary>
        /// Binder must be assigned before BuildDefaultSerializerSettings runs, because the settings
        /// capture its value at that moment.
        /// </summary>
        public JsonSerializer(Newtonsoft.Json.Serialization.ISerializationBinder binder, ITypeNameConverter converter)
        {
            Binder = binder;
            TypeNameConverter = converter;
            _jsonSerializerSettings = BuildDefaultSerializerSettings();

            _jsonSerializer = Newtonsoft.Json.JsonSerializer.Create(_jsonSerializerSettings);
            
        }

        public JsonSerializerSettings BuildDefaultSerializerSettings()
        {
            // TypeNameHandling.Objects writes $type on every object, and ReadAhead accepts $type
            // anywhere in an object rather than only as its first property; the binder maps each
            // $type to a known type.
            return new JsonSerializerSettings
            {
                Converters = new List<JsonConverter> { new StringEnumConverter(), new ByteArrayConverter(), new PointConverter(), new DatetimeUnspecifiedConverter(), new NullableDatetimeUnspecifiedConverter(), new SKMatrixConverter(), new DictionaryStringObjectConverter(), new ColorConverter() },
                TypeNameHandling = TypeNameHandling.Objects,//Permet d'ajouter les $type pdt la serialization
                SerializationBinder = Binder,
                MetadataPropertyHandling = MetadataPropertyHandling.ReadAhead,
                Error = (sender, args) =>
                {
                    // An error is handled only at the object where it arose, not again at each
                    // parent as it bubbles up, and only if its exception chain holds a
                    // JsonSerializationBinderException for an unknown $type. Newtonsoft then
                    // continues past that value; every other error still propagates.
                    if (args.CurrentObject == args.ErrorContext.OriginalObject && args.ErrorContext.Error.InnerExceptionsAndSelf().OfType<JsonSerializationBinderException>().Any())
                    {
                        args.ErrorContext.Handled = true;
                    }
                }
            };
        }

        #region JSON

        public async Task<string> SerializeAsync(object item, JsonSerializerSettings serializerSettings = null)
        {
            // Explicit settings replace the shared ones entirely rather than being merged with
            // them.
            return await Task.Run(() => JsonConvert.SerializeObject(item, serializerSettings ?? _jsonSerializerSettings)).NoSync();
        }

        /// <summary>
        /// Produces the same output as SerializeAsync for the same arguments.
        /// </summary>
        public async Task<string> SerializeToExternalObjectAsync(object item, JsonSerializerSettings serializerSettings = null)
        {
            return await Task.Run(() => JsonConvert.SerializeObject(item, serializerSettings ?? _jsonSerializerSettings)).NoSync();
        }

        public async Task<T> DeserializeFromInternalObjectAsync<T>(string serializedItem, JsonSerializerSettings serializerSettings = null) where T : class
        {
            // A null string yields null instead of an exception.
            if (serializedItem == null) return default(T);

            // Text without "$type" and without explicit settings is read without the shared
            // settings, so the converters and binder configured above are not applied to it.
            if (serializedItem.Contains("$type") || serializerSettings != null)
            {
                return await Task.Run(() => JsonConvert.DeserializeObject<T>(serializedItem, serializerSettings ?? _jsonSerializerSettings)).NoSync();
            }

            return await Task.Run(() => JsonConvert.DeserializeObject<T>(serializedItem)).NoSync();



        }


        public async Task<T> DeserializeFromExternalObjectAsync<T>(string jobj, JsonSerializerSettings serializerSettings = null) where T : class
        {
            try
            {
                // Only JsonSerializationException is caught; other exceptions, such as
                // JsonReaderException for malformed text, reach the caller.
                return await Task.Run(() => JsonConvert.DeserializeObject<T>(jobj, serializerSettings ?? _jsonSerializerSettings)).NoSync();
            }
            catch (JsonSerializationException e)
            {
                Console.WriteLine(e.Message);
                return default(T);
            }
        }
        #endregion
    }
}
