using System.Collections.Generic;

namespace SolbeRia.Forms.Core.Fields.Lists.Options
{
    /// <summary>
    /// A field with an list of available values/options.
    /// </summary>
    public interface IOptionsField<O, T> : ICoreField<T>
    {
        /// <summary>
        /// List of options.
        /// </summary>
        IEnumerable<O> Options { get; }
    }

    /// <summary>
    /// A field whose value is one of its options.
    /// </summary>
    public interface IOptionsField<T> : IOptionsField<T, T>
    {
    }
}
