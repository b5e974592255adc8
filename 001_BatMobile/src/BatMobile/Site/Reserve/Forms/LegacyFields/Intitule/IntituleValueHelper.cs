/*
 * Keeps the intitule value as an entry under the IntituleFieldId key of the form's value
 * collection, reading it back as text and writing it directly.
 */
using System.Collections.Generic;
using SolbeRia.Forms.Core.Values;
using SolbeRia.Forms.Core.Fields;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Intitule
{
    public class IntituleValueHelper : LegacyFieldValueHelper<string>
    {
        public IntituleValueHelper(IField field) : base(field)
        {
        }

        public override string GetValue(IFormValues formvalues)
        {
            if (formvalues.FormValues.TryGetValue("IntituleFieldId", out var result))
                return !string.IsNullOrEmpty(result?.ToString()) ? result.ToString() : null;
            return null;
        }

        public override string ValueToString(IFormValues formValues)
        {
            if (formValues.FormValues.TryGetValue("IntituleFieldId", out var result))
                return result?.ToString() ?? string.Empty;
            return string.Empty;
        }

        public override IComparer<string> GetValueComparer()
        {
            return Comparer<string>.Default;
        }

        public override void SetValue(IFormValues formValues, string value)
        {
            // A null or empty value written here reads back as null from GetValue but as an empty
            // string from ValueToString.
            formValues.FormValues["IntituleFieldId"] = value;
        }

        public override string GetDefaultLabel()
        {
            return Wording.Business.intituleTitle;
        }
    }
}
