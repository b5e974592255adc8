using System.Collections.Generic;
using SolbeRia.Forms.Core.Fields.Lists.Options;

namespace SolbeRia.Forms.Core.Fields.Lists
{
    /// <summary>
    /// A field with an list of available values/options that cannot be multiple.
    /// </summary>
    public class ListField<T>: FieldBase<IOptionWithId<T>>, IOptionsField<IOptionWithId<T>>
    {
        /// <see cref="IOptionsField{T}.Options" />
        public virtual IEnumerable<IOptionWithId<T>> Options { get; set; }

        /// <see cref="FieldBase{T}.GetDefaultValue" />
        public override IOptionWithId<T> GetDefaultValue()
        {
            // There is no selection by default. A read with no stored entry yields null.
            return null;
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ListField()
        {
            // Options start empty, so option lookups on a new field find no match instead of
            // failing on a null list.
            Options = new List<IOptionWithId<T>>();
        }
    }
}
