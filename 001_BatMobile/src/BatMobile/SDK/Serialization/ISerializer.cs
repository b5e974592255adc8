/*
 * Json.NET serialization service. It exposes its settings, binder, type-name converter and
 * serializer, and it builds default settings. It offers async serialize and deserialize calls in
 * internal and external object forms. Each call takes optional JsonSerializerSettings that default
 * to null, and deserialization is limited to reference types.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Threading.Tasks;

namespace BatMobile.SDK.Serialization
{
    public interface ISerializer
    {
        JsonSerializerSettings SerializerSettings { get; }

        ISerializationBinder Binder { get; }

        ITypeNameConverter TypeNameConverter { get; }

        Newtonsoft.Json.JsonSerializer Serializer { get; }

        JsonSerializerSettings BuildDefaultSerializerSettings();

        Task<string> SerializeAsync(object item, JsonSerializerSettings serializerSettings = null);

        Task<string> SerializeToExternalObjectAsync(object item, JsonSerializerSettings serializerSettings = null);

		Task<T> DeserializeFromInternalObjectAsync<T>(string serializedItem, JsonSerializerSettings serializerSettings = null) where T : class;

        Task<T> DeserializeFromExternalObjectAsync<T>(string serializedItem, JsonSerializerSettings serializerSettings = null) where T : class;
    }
}
