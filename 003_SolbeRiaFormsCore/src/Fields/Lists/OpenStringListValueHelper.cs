/*
 * Handles an open string list field whose stored value is the plain string itself, so reading and
 * writing use the base helper unchanged.
 */
using System;
using System.Collections.Generic;
using SolbeRia.Forms.Core.Values;

namespace SolbeRia.Forms.Core.Fields.Lists
{
    /// <summary>
    /// Helper for open string list field.
    /// </summary>
    public class OpenStringListValueHelper : FieldValueHelper<string>
    {
        /// <see cref="FieldValueHelper{T}" />
        public OpenStringListValueHelper(ICoreField<string> field)
            : base(field)
        {
        }

        /// <see cref="IFieldValueHelper{T}.GetValueComparer" />
        public override IComparer<string> GetValueComparer()
        {
            // String.Compare compares by the current culture and puts null before any string.
            return Comparer<string>.Create(String.Compare);
        }

        /// <see cref="IFieldValueHelper.ValueToString(IFormValues)" />
        public override string ValueToString(IFormValues formValues)
        {
            return GetValue(formValues);
        }
    }
}
