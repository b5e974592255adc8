/*
 * Creates one JsonSerializer from the binder and its type name converter at construction, and
 * GetSerializer hands that same instance to every caller unless a subclass overrides it.
 */
using BatMobile.SDK.Serialization;

namespace BatMobile.Skeleton.Save
{
    public class JsonSerializerProvider : ISerializerProvider
    {
        #region Constructors, Destructor

        public JsonSerializerProvider(KnownTypesBinder binder)
        {
            _serializer = new JsonSerializer(binder, binder.GetTypeNameConverter());
        }

        #endregion


        #region Methods

        public virtual ISerializer GetSerializer()
        {
            return _serializer;
        }

        #endregion


        #region Fields

        private ISerializer _serializer;

        #endregion
    }
}
