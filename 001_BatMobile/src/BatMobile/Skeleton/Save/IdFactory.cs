/*
 * Builds ids as a type name, an underscore and an encoded new GUID, and takes the GUID part back
 * out of such an id.
 */
using System;
using System.Linq;
using BatMobile.SDK.Utils;

namespace BatMobile.Skeleton.Save
{
	public static class IdFactory
	{
        #region Methods

        /// <summary>
        /// The serializer's type name converter picks the name; a null result falls back to the CLR
        /// type name.
        /// </summary>
        public static string CreateId(Type t)
        {
            // Serialisation before anything
            string type = ApplicationServices.SerializerProvider.GetSerializer().TypeNameConverter.GetSerializedTypeName(t.Name);
            // backup if there is no binder specified or no value
            return CreateId(type ?? t.Name);
        }

        public static string CreateId(string type, string guid)
        {
            return type + "_" + guid;
        }
        public static string CreateId(Type type, string guid)
        {
            return CreateId(type.Name, guid);
        }

        public static string CreateId(string str)
        {
            return str + "_" + GuidHelper.Encode(Guid.NewGuid());
        }

        public static string GetGuidFromId(string id)
        {
            // Everything after the first underscore: "Site_ab_cd" gives "ab_cd".
            return string.Join("_", id.Split('_').Skip(1));
        }

        #endregion
    }
}
