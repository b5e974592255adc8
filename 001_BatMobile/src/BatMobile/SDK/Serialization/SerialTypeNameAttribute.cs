/*
 * Attribute that stores a single name string, which is given to its constructor and exposed as
 * SerialTypeName.
 */
using System;

namespace BatMobile.SDK.Serialization
{
    public class SerialTypeNameAttribute : Attribute
    {
        public string SerialTypeName { get; set; }

        public SerialTypeNameAttribute(string serialTypeName) => SerialTypeName = serialTypeName;
    }
}
