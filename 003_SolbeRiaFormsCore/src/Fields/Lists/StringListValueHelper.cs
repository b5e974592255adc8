/*
 * Stores a single-choice string field as the selected option's Id and maps that id back to an
 * option from the field's Options when read. Comparison and display both go through the rebuilt
 * option and use its Value.
 */
using System.Collections.Generic;
using System.Linq;
using SolbeRia.Forms.Core.Fields.Lists.Options;
using SolbeRia.Forms.Core.Values;

namespace SolbeRia.Forms.Core.Fields.Lists
{
    /// <summary>
    /// Helper for <see cref="StringListField">.
    /// </summary>
    public class StringListValueHelper : FieldValueHelper<IOptionWithId<string>>
    {
        #region Attributes

        /// <summary>
        /// Overridden field with new type.
        /// </summary>
        protected IOptionsField<IOptionWithId<string>> _field
        {
            // The field passed to the constructor must also implement IOptionsField of
            // IOptionWithId<string>; otherwise this is null, and reading Id or Options throws.
            get { return base._field as IOptionsField<IOptionWithId<string>>; }
        }

        #endregion

        #region Constructors

        /// <see cref="FieldValueHelper{T}" />
        public StringListValueHelper(ICoreField<IOptionWithId<string>> field)
            : base(field)
        {
        }

        #endregion

        #region FieldValueHelper<IOptionWithId<string>>

        /// <see cref="FieldValueHelper{T}.SetValue(IFormValues, T)" />
        public override void SetValue(IFormValues formValues, IOptionWithId<string> value)
        {
            // Only the id is stored; a null value throws here rather than clearing the entry.
            formValues.FormValues[_field.Id] = value.Id;
        }

        /// <see cref="FieldValueHelper{T}.GetValue(IFormValues)" />
        public override IOptionWithId<string> GetValue(IFormValues formValues)
        {
            object value;

            // The return flag is not needed: a missing key leaves value null, and that is handled
            // the same as a stored null.
            formValues.FormValues.TryGetValue(_field.Id, out value);

            if (value == null)
            {
                return null;
            }

            // Matches only when the stored object is a string equal to the option Id; an id with
            // no matching option gives null.
            return _field.Options.FirstOrDefault(option => Equals(option.Id, value));
        }

        /// <see cref="FieldValueHelper{T}.GetComparer" />
        public override IComparer<IFormValues> GetComparer()
        {
            return Comparer<IFormValues>.Create((f1, f2) => GetValueComparer().Compare(GetValue(f1), GetValue(f2)));
        }

        /// <see cref="FieldValueHelper{T}.GetValueComparer" />
        public override IComparer<IOptionWithId<string>> GetValueComparer()
        {
            // A null option gives a null Value, which sorts before any string.
            return Comparer<IOptionWithId<string>>.Create((option1, option2) =>
                Comparer<string>.Default.Compare(option1?.Value, option2?.Value));
        }

        /// <see cref="FieldValueHelper{T}.ValueToString(IFormValues)" />
        public override string ValueToString(IFormValues formValues)
        {
            return GetValue(formValues)?.Value;
        }

        #endregion
    }
}
