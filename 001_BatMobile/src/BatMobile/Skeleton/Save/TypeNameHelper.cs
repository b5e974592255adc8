/*
 * Gives a type's server name from the converter, or the type's simple Name when no mapping exists.
 */
using System;
using BatMobile.SDK.Serialization;

namespace BatMobile.Skeleton.Save
{
    public static class TypeNameHelper
    {
        public static string GetServerTypeName(Type type)
        {
            return ApplicationServices.SerializerProvider.GetSerializer().TypeNameConverter.GetSerializedTypeName(type.Name) ?? type.Name;
        }
    }
}
