/*
 * Base for value helpers of legacy fields: subclasses supply typed read access, a default label
 * and a comparer, and the base derives display text, labels and comparers over form values.
 */
using System.Collections.Generic;
using BatMobile.Referentiel;
using BatMobile.Site.Reserve.Forms.Values;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;

namespace BatMobile.Site.Reserve.Forms.LegacyFields
{
    public abstract class LegacyFieldValueHelper<T> : IReserveFieldValueHelper<T>
    {
        protected IField _field;
        /// <summary>
        /// The value's own text unless overridden; an empty text for no value.
        /// </summary>
        public virtual string ValueToString(IFormValues formValues) => GetValue(formValues)?.ToString() ?? string.Empty;
        public abstract T GetValue(IFormValues formValues);
        /// <summary>
        /// Read-only fields (the fixed ones) don't override it: their value can't be set.
        /// </summary>
        public virtual void SetValue(IFormValues formValues, T value) => throw new System.NotSupportedException();
        public abstract string GetDefaultLabel();
        public abstract IComparer<T> GetValueComparer();
        

        public LegacyFieldValueHelper(IField field)
        {
            _field = field;
        }

        /// <summary>
        /// Sorts forms by their field values: each comparison reads both values with GetValue and
        /// compares them with the comparer GetValueComparer returns.
        /// </summary>
        public IComparer<IFormValues> GetComparer() => Comparer<IFormValues>.Create((f1, f2) => GetValueComparer().Compare(GetValue(f1), GetValue(f2)));
        /// <summary>
        /// Both objects are cast to T, so passing values of another type throws.
        /// </summary>
        public IComparer<object> GetObjectValueComparer() => Comparer<object>.Create((obj1, obj2) => GetValueComparer().Compare((T)obj1, (T)obj2));

        /// <summary>
        /// A null, empty or whitespace label on the field falls back to the subclass's default
        /// label.
        /// </summary>
        public string GetLabel() => string.IsNullOrWhiteSpace( _field.Label) ? GetDefaultLabel() : _field.Label;
        public object GetObjectValue(IFormValues formValues) => GetValue(formValues);
        public virtual string ValueToSort(IFormValues formValues) => ValueToString(formValues);
    }
}
