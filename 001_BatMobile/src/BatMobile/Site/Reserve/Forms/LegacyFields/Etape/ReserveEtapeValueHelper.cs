/*
 * Reads and writes the Etape field directly on the form values, which are cast to
 * ReserveModelBase, instead of going through generic value storage.
 */
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Etape
{
    public class ReserveEtapeValueHelper : EtapeValueHelper
    {
        public ReserveEtapeValueHelper(IField field)
            : base(field)
        {
        }

        public override string GetValue(IFormValues formValues)
        {
            var reserve = formValues as BatMobile.Site.Reserve.Base.ReserveModelBase;

            // An empty Etape is reported as null, so an empty string and a missing value look the
            // same to callers.
            return string.IsNullOrEmpty(reserve.Etape) ? null : reserve.Etape;
        }

        public override string ValueToString(IFormValues formValues)
        {
            // The text form comes from EtapeValue rather than Etape, and null becomes an empty
            // string.
            return (formValues as BatMobile.Site.Reserve.Base.ReserveModelBase).EtapeValue ?? string.Empty;
        }

        public override void SetValue(IFormValues formValues, string value)
        {
            (formValues as BatMobile.Site.Reserve.Base.ReserveModelBase).Etape = value;
        }
    }
}
