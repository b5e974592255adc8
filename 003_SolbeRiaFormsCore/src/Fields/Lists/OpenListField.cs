using System.Collections.Generic;
using SolbeRia.Forms.Core.Fields.Lists.Options;

namespace SolbeRia.Forms.Core.Fields.Lists
{
    /// <summary>
    /// A field with a list of available values/options that cannot be multiple.
    /// </summary>
    public class OpenListField<T>: FieldBase<T>, IOptionsField<T>
    {
        /// <see cref="IOptionsField{O,T}.Options" />
        public virtual IEnumerable<T> Options { get; set; }

        /// <see cref="FieldBase{T}.GetDefaultValue" />
        public override T GetDefaultValue()
        {
            // default(T) is null for reference types such as string and the zero value for value
            // types.
            return default(T);
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public OpenListField()
        {
            // The open-list helper reads and writes the raw value without checking it against
            // Options.
            Options = new List<T>();
        }
    }
}
