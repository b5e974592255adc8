/*
 * Serializable pair of untyped Key and Value objects, with no checks on either of them.
 */
using System;
// ReSharper disable MemberCanBePrivate.Global

namespace BatMobile.SDK.Serialization
{
    [Serializable]
    public class SerializableObjectDictionary
    {
        public object Key { get; set; }

        public object Value { get; set; }
    }
}
