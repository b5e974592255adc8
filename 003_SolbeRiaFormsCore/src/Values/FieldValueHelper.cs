/*
 * Base for per-field helpers. It keeps the field and sends reading and writing through the
 * GetValue and SetValue extension methods, which use the field's Id as the key in the form values.
 * Subclasses supply the value comparer and the text form, and may replace GetValue and SetValue to
 * store a different shape, as the list helpers do with option ids. The object and form-values
 * comparers are both built on GetValueComparer.
 */
using System.Collections.Generic;
using SolbeRia.Forms.Core.Fields;

namespace SolbeRia.Forms.Core.Values
{
    /// <summary>
    /// Helper for a field value.
    /// </summary>
    public abstract class FieldValueHelper<T> : IFieldValueHelper<T>
    {
        /// <summary>
        /// Field.
        /// </summary>
        protected ICoreField<T> _field;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="field">Field</param>
        protected FieldValueHelper(ICoreField<T> field)
        {
            _field = field;
        }

        #region IFieldValueHelper<T>

        /// <see cref="IFieldValueHelper{T}.GetValue(IFormValues)" />
        public virtual T GetValue(IFormValues formValues)
        {
            // Gives the field's default when the key is missing; a stored value of another type
            // makes the cast throw.
            return _field.GetValue<T>(formValues);
        }

        /// <see cref="IFieldValueHelper.GetObjectValue(IFormValues)" />
        public virtual object GetObjectValue(IFormValues formValues)
        {
            return GetValue(formValues);
        }

        /// <see cref="IFieldValueHelper{T}.SetValue(IFormValues, T)" />
        public virtual void SetValue(IFormValues formValues, T value)
        {
            _field.SetValue(formValues, value);
        }

        /// <see cref="IFieldValueHelper.ValueToString(IFormValues)" />
        public abstract string ValueToString(IFormValues formValues);

        #endregion

        #region IFieldValueComparer<T>

        /// <see cref="IFieldValueHelper{T}.GetValueComparer" />
        public abstract IComparer<T> GetValueComparer();

        /// <see cref="IFieldValueHelper.GetObjectValueComparer" />
        public IComparer<object> GetObjectValueComparer()
        {
            // Both objects must be of type T, or the cast throws; each comparison also asks
            // GetValueComparer for a new comparer.
            return Comparer<object>.Create((obj1, obj2) => GetValueComparer().Compare((T)obj1, (T)obj2));
        }

        /// <see cref="IFieldValueHelper.GetComparer" />
        public virtual IComparer<IFormValues> GetComparer()
        {
            // Reads both sides through GetValue, so a subclass's own GetValue is the one used
            // here.
            return Comparer<IFormValues>.Create((f1, f2) => GetValueComparer().Compare(GetValue(f1), GetValue(f2)));
        }

        #endregion
    }
}
