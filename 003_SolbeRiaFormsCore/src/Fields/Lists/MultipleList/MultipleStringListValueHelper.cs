/*
 * Stores a multiple-choice string field in the form values as a list of option ids and rebuilds
 * the option objects from the field's Options when read. SetValue and GetValue replace the base
 * versions, so the stored shape is a List<string> of ids rather than the options themselves.
 * Ordering and display both work on the rebuilt options: comparison looks only at the first
 * selected option's Value, and the text joins all the Values.
 */
using System.Collections.Generic;
using System.Linq;
using SolbeRia.Forms.Core.Fields.Lists.Options;
using SolbeRia.Forms.Core.Values;

namespace SolbeRia.Forms.Core.Fields.Lists.MultipleList
{
    /// <summary>
    /// Helper for <see cref="MultipleStringListField">.
    /// </summary>
    public class MultipleStringListValueHelper : FieldValueHelper<IEnumerable<IOptionWithId<string>>>
    {
        #region Attributes

        /// <summary>
        /// Overridden field with new type.
        /// </summary>
        protected IOptionsField<IOptionWithId<string>, IEnumerable<IOptionWithId<string>>> _field
        {
            // The field passed to the constructor must also implement the two-argument
            // IOptionsField with these types; otherwise this is null, and reading Id or Options
            // throws.
            get { return base._field as IOptionsField<IOptionWithId<string>, IEnumerable<IOptionWithId<string>>>; }
        }

        #endregion

        #region Constructors

        /// <see cref="FieldValueHelper{T}" />
        public MultipleStringListValueHelper(ICoreField<IEnumerable<IOptionWithId<string>>> field)
            : base(field)
        {
        }

        #endregion

        #region FieldValueHelper<IEnumerable<IOptionWithId<string>>>

        /// <see cref="FieldValueHelper{T}.SetValue" />
        public override void SetValue(IFormValues formValues, IEnumerable<IOptionWithId<string>> value)
        {
            // A new list is built, so later changes to the argument do not reach the stored ids; a
            // null value throws here.
            formValues.FormValues[_field.Id] = (from v in value select v.Id).ToList();
        }

        /// <see cref="FieldValueHelper{T}.GetValue" />
        public override IEnumerable<IOptionWithId<string>> GetValue(IFormValues formValues)
        {
            var optionsList = new List<IOptionWithId<string>>();
            object value;

            if (formValues.FormValues.TryGetValue(_field.Id, out value))
            {
                // A stored value that is not a sequence of strings, such as a single id string, is
                // ignored and gives an empty result.
                var ids = value as IEnumerable<string>;

                if (ids != null)
                {
                    foreach (var optionId in ids)
                    {
                        // Ids with no matching option are dropped, and a repeated id adds the same
                        // option again; the result keeps the order of the stored ids.
                        var option = _field.Options.FirstOrDefault(o => Equals(o.Id, optionId));

                        if (option != null)
                        {
                            optionsList.Add(option);
                        }
                    }
                }
            }

            return optionsList;
        }

        /// <see cref="FieldValueHelper{T}.GetComparer" />
        public override IComparer<IFormValues> GetComparer()
        {
            // Both option lists are rebuilt from their ids on every comparison.
            return Comparer<IFormValues>.Create((f1, f2) => GetValueComparer().Compare(GetValue(f1), GetValue(f2)));
        }

        /// <see cref="FieldValueHelper{T}.GetValueComparer" />
        public override IComparer<IEnumerable<IOptionWithId<string>>> GetValueComparer()
        {
            // Example: selections [B, A] and [C] compare "B" with "C", so the first sorts earlier;
            // an empty or null selection gives a null Value, which sorts before any string.
            return Comparer<IEnumerable<IOptionWithId<string>>>.Create((option1, option2) =>
                Comparer<string>.Default.Compare(option1?.FirstOrDefault()?.Value, option2?.FirstOrDefault()?.Value));
        }

        /// <see cref="FieldValueHelper{T}.ValueToString" />
        public override string ValueToString(IFormValues formValues)
        {
            // A null formValues gives an empty string here instead of reaching GetValue, which
            // would throw on it.
            if (formValues != null)
            {
                var options = GetValue(formValues);

                if (options.Any())
                {
                    // Example: options with Values "Red" and "Blue" give "Red, Blue".
                    return string.Join(", ", options.Select(v => v.Value));
                }
            }

            return string.Empty;
        }

        #endregion
    }
}
