/*
 * Serializes any object to a string with the serializer that the application's serializer provider
 * gives when the instance is built.
 */
using System;
using System.Threading.Tasks;
using BatMobile.SDK.Serialization;


namespace BatMobile.Skeleton.Save
{
    public class SimpleGenericSerializer
    {
        public SimpleGenericSerializer()
        {
            Serializer = ApplicationServices.SerializerProvider.GetSerializer();
        }

        protected ISerializer Serializer;

        public async Task<string> SerializeAsync(object item)
        {
            return await Serializer.SerializeAsync(item, null);
        }

    }
}
