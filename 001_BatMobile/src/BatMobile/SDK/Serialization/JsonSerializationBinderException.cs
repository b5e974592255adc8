using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace BatMobile.SDK.Serialization
{
    /// <inheritdoc />
    public class JsonSerializationBinderException : JsonSerializationException
    {
        /// <inheritdoc />
        public JsonSerializationBinderException()
        {
        }

        /// <inheritdoc />
        public JsonSerializationBinderException(string message)
            : base(message)
        {
        }

        /// <inheritdoc />
        public JsonSerializationBinderException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <inheritdoc />
        public JsonSerializationBinderException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
