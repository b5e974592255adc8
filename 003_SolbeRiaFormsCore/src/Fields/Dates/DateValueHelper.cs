/*
 * Wraps a nullable-date field so its stored value can be read, ordered and shown. Reading and
 * writing go through the base FieldValueHelper, which returns the field's own default when the
 * form values have no entry for its Id; for DateField that default is null.
 */
using System;
using System.Collections.Generic;
using SolbeRia.Forms.Core.Values;

namespace SolbeRia.Forms.Core.Fields.Dates
{
    /// <summary>
    /// Helper for <see cref="DateField">.
    /// </summary>
    public class DateValueHelper : FieldValueHelper<DateTime?>
    {
        #region Constructors

        /// <see cref="FieldValueHelper{T}" />
        public DateValueHelper(ICoreField<DateTime?> field)
            : base(field)
        {
        }

        #endregion

        #region FieldValueHelper<DateTime>

        /// <see cref="FieldValueHelper{T}.GetValueComparer" />
        public override IComparer<DateTime?> GetValueComparer()
        {
            // Puts null dates before any set date, so empty entries come first in an ascending
            // sort.
            return new NullableComparer<DateTime>();
        }

        /// <see cref="FieldValueHelper{T}.ValueToString" />
        public override string ValueToString(IFormValues formValues)
        {
            var value = GetValue(formValues);

            if (!value.HasValue)
            {
                return null;
            }

            // The "d" format is the short date pattern of the current culture, so the same date
            // can give different text on different threads.
            return value.Value.ToString("d");
        }

        #endregion
    }
}
