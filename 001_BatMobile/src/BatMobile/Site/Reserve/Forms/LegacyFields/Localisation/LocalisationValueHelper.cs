/*
 * Reads and writes a location string in a form's value dictionary. It always uses the key
 * "LocalisationFieldId", whatever field was passed in, and it also supplies a numeric comparer and
 * a default label.
 */
using System.Collections.Generic;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;
using Xamarin.Forms;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Localisation
{
    public class LocalisationValueHelper : LegacyFieldValueHelper<string>
    {
        public LocalisationValueHelper(IField field) : base(field)
        {
        }

        public override string GetValue(IFormValues formValues)
        {
            // A missing key, a null value or an empty string all give null here, while
            // ValueToString gives an empty string for the same cases.
            if (formValues.FormValues.TryGetValue("LocalisationFieldId", out var value))
            {
                return string.IsNullOrEmpty(value?.ToString()) ? null : value.ToString();
            }
            return null;
        }

        public override string ValueToString(IFormValues formValues)
        {
            return formValues.FormValues.TryGetValue("LocalisationFieldId", out var value) ? (value?.ToString() ?? string.Empty) : string.Empty;
        }

        public override IComparer<string> GetValueComparer()
        {
            // Compares the numbers that Tools.StringToDouble returns for both strings, not the raw
            // text.
            return Comparer<string>.Create((l1, l2) => Comparer<double>.Default.Compare(Tools.StringToDouble(l1), Tools.StringToDouble(l2)));
        }

        public override void SetValue(IFormValues formValues, string value)
        {
            // Overwrites any earlier entry and stores null as it is.
            formValues.FormValues["LocalisationFieldId"] = value;
        }

        public override string GetDefaultLabel()
        {
            return Wording.Business.locTitle;
        }
    }
}
