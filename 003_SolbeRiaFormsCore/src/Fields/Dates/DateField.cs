using System;

namespace SolbeRia.Forms.Core.Fields.Dates
{
    /// <summary>
    /// A field containing a date.
    /// </summary>
    public class DateField: FieldBase<DateTime?>
    {
        /// <see cref="FieldBase{T}.GetDefaultValue" />
        public override DateTime? GetDefaultValue()
        {
            // Unset dates are null and sort first with the date comparer.
            return null;
        }
    }
}
