using System.Collections.Generic;
using BatMobile.Referentiel;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;

namespace BatMobile.Site.Reserve.Forms.LegacyFields
{
    public abstract class LegacyFieldValueHelper<T> : IReserveFieldValueHelper<T>
    {
        protected IField _field;
        public abstract string ValueToString(IFormValues formValues);
        public abstract T GetValue(IFormValues formValues);
        public abstract void SetValue(IFormValues formValues, T value);
        public abstract string GetDefaultLabel();
        public abstract IComparer<T> GetValueComparer();
        

        public LegacyFieldValueHelper(IField field)
        {
            _field = field;
        }

        /// <summary>
        /// Both comparers order by the extracted values. The object variant casts to T, so an item
        /// of another type throws InvalidCastException.
        /// </summary>
        public IComparer<IFormValues> GetComparer() => Comparer<IFormValues>.Create((f1, f2) => GetValueComparer().Compare(GetValue(f1), GetValue(f2)));
        public IComparer<object> GetObjectValueComparer() => Comparer<object>.Create((obj1, obj2) => GetValueComparer().Compare((T)obj1, (T)obj2));

        /// <summary>
        /// A blank or whitespace-only label, e.g. "  ", falls back to GetDefaultLabel().
        /// </summary>
        public string GetLabel() => string.IsNullOrWhiteSpace( _field.Label) ? GetDefaultLabel() : _field.Label;
        public object GetObjectValue(IFormValues formValues) => GetValue(formValues);
        /// <summary>
        /// Sorts on the display text unless overridden, so numbers order as text: "10" before "9".
        /// </summary>
        public virtual string ValueToSort(IFormValues formValues) => ValueToString(formValues);
    }
}
