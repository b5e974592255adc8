#pragma warning disable CA1018
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.GenericParameter | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue,
                    AllowMultiple = false,
                    Inherited = false)]
    internal sealed partial class NullableAttribute : Attribute
    {
        /// <summary>
        /// A single flag byte is wrapped in a one-element array, so NullableFlags holds an array
        /// whichever constructor runs.
        /// </summary>
        public NullableAttribute(byte b)
        {
            NullableFlags = new byte[] { b };
        }

        /// <summary>
        /// The array passed in is stored as the same array, not copied, so later changes to it show
        /// through NullableFlags.
        /// </summary>
        public NullableAttribute(byte[] b)
        {
            NullableFlags = b;
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Delegate | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Struct,
                    AllowMultiple = false,
                    Inherited = false)]
    internal sealed partial class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// The one byte is kept as Flag and applies to the class, delegate, interface, method or
        /// struct the attribute marks.
        /// </summary>
        public NullableContextAttribute(byte b)
        {
            Flag = b;
        }
    }
}
namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// It has no members and no AttributeUsage of its own, so it takes the default usage for an
    /// attribute.
    /// </summary>
    internal sealed class EmbeddedAttribute : System.Attribute
    {
    }
}
#pragma warning restore CA1018
