/*
 * Reads and writes a form's lot value as a TacheValue stored under the fixed key "LotFieldId" in
 * the form values, and supplies its display text, sort order and default label.
 */
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;
using System.Collections.Generic;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Lot
{
    public class LotValueHelper : LegacyFieldValueHelper<TacheValue>
    {
        public LotValueHelper(IField field) : base(field)
        {
        }

        public override TacheValue GetValue(IFormValues formValues)
        {
            // Returns null both when the key is absent and when it holds another type.
            if (formValues.FormValues.TryGetValue("LotFieldId", out var fireline) && fireline is TacheValue fireValue)
            {
                return fireValue;
            }
            return null;
        }

        public override string ValueToString(IFormValues formValues)
        {
            return GetValue(formValues)?.TacheNom ?? string.Empty;
        }

        public override IComparer<TacheValue> GetValueComparer()
        {
            // Sorts by the name parsed as a number, so "2" comes before "10" rather than after it
            // as text would; a null value passes a null name to the parser.
            return Comparer<TacheValue>.Create((tache1, tache2) => Comparer<double>.Default.Compare(
                Tools.StringToDouble(tache1?.TacheNom),
                Tools.StringToDouble(tache2?.TacheNom)));
        }

        public override void SetValue(IFormValues formValues, TacheValue value)
        {
            // The indexer adds the entry or replaces an existing one.
            formValues.FormValues["LotFieldId"] = value;
        }

        public override string GetDefaultLabel()
        {
            return Wording.Business.lotTitle;
        }
    }
}
