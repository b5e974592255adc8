/*
 * Keeps an observation text as a string under the fixed key "ObservationFieldId" in the form's
 * value dictionary. GetValue and ValueToString read it differently: GetValue turns a missing or
 * empty entry into null, and ValueToString turns a missing or null entry into an empty string.
 */
using System.Collections.Generic;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Observation
{
    public class ObservationsValueHelper : LegacyFieldValueHelper<string>
    {
        public ObservationsValueHelper(IField field) : base(field)
        {
        }

        public override string GetValue(IFormValues formValues)
        {

            if (formValues.FormValues.TryGetValue("ObservationFieldId", out var value))
            {
                return string.IsNullOrEmpty(value?.ToString()) ? null : value?.ToString();
            }

            return null;
        }

        public override string ValueToString(IFormValues formValues)
        {
            if (formValues.FormValues.TryGetValue("ObservationFieldId", out var value))
            {
                return value?.ToString() ?? string.Empty;
            }

            return string.Empty;
        }

        public override IComparer<string> GetValueComparer()
        {
            // Comparer<string>.Default compares strings culture-sensitively, not by ordinal.
            return Comparer<string>.Default;
        }

        public override void SetValue(IFormValues formValues, string value)
        {
            // Indexer assignment adds the key or overwrites it, and stores null as given.
            formValues.FormValues["ObservationFieldId"] = value;
        }

        public override string GetDefaultLabel()
        {
            return Wording.Business.obsTitle;
        }
    }
}
