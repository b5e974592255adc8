using System.Collections.Generic;
using SolbeRia.Forms.Core.Fields.Lists.Options;

namespace SolbeRia.Forms.Core.Fields.Lists.MultipleList
{
    /// <summary>
    /// A field with a list of available values/options that can be multiple.
    /// </summary>
    public class MultipleListField<T>: FieldBase<IEnumerable<IOptionWithId<T>>>, IOptionsField<IOptionWithId<T>, IEnumerable<IOptionWithId<T>>>
    {
        /// <see cref="IOptionsField{T}.Options" />
        public virtual IEnumerable<IOptionWithId<T>> Options { get; set; }

        /// <see cref="FieldBase{T}.GetDefaultValue" />
        public override IEnumerable<IOptionWithId<T>> GetDefaultValue()
        {
            // Readers through MultipleStringListValueHelper still get an empty list, never this
            // null.
            return null;
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public MultipleListField()
        {
            // Options start empty so lookups do not fail on a null list.
            Options = new List<IOptionWithId<T>>();
        }
    }
}
