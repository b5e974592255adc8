/*
 * Stores the value under one fixed key in the form's value dictionary and reads it back from
 * there. It also provides a display string, a comparer that orders values numerically, and a
 * default label.
 */
using System.Collections.Generic;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Etape
{
    public class EtapeValueHelper : LegacyFieldValueHelper<string>
    {
        private const string EtapeFieldId = "EtapeFieldId";

        #region Constructors
        public EtapeValueHelper(IField field) : base(field)
        { }
        #endregion

        public override string GetValue(IFormValues formValues)
        {
            formValues.FormValues.TryGetValue(EtapeFieldId, out var value);
            // A missing entry and an empty string both give null here, so callers see one "no
            // value" state.
            return string.IsNullOrEmpty(value?.ToString())
                ? null
                : value.ToString();
        }

        public override string ValueToString(IFormValues formValues)
        {
            formValues.FormValues.TryGetValue(EtapeFieldId, out var value);
            // Unlike GetValue, a missing or null entry gives an empty string, not null.
            return value?.ToString() ?? string.Empty;
        }

        public override IComparer<string> GetValueComparer()
        {
            // Values compare as the doubles Tools.StringToDouble returns, so "9" sorts before
            // "10", which plain string order would reverse.
            return Comparer<string>.Create(
                (e1, e2) => Comparer<double>.Default.Compare(Tools.StringToDouble(e1), Tools.StringToDouble(e2)));
        }

        public override void SetValue(IFormValues formValues, string value)
        {
            formValues.FormValues[EtapeFieldId] = value;
        }

        public override string GetDefaultLabel()
        {
            return BatMobile.Wording.Business.etapeTitle;
        }
    }
}
