/*
 * Reads and writes the reserve title for the title field, mapping between
 * ReserveModelBase.Intitule and the form's value interface.
 */
using BatMobile.Site.Reserve.Base;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Intitule
{
    public class ReserveIntituleValueHelper : IntituleValueHelper
    {
        public ReserveIntituleValueHelper(IField field) : base(field)
        {

        }

        public override string GetValue(IFormValues formvalues)
        {
            var reserve = formvalues as ReserveModelBase;
            // Null and empty titles both come back as null from GetValue, while ValueToString
            // turns only null into an empty string. SetValue stores the value unchanged.
            return !string.IsNullOrEmpty(reserve.Intitule) ? reserve.Intitule : null;
        }

        public override string ValueToString(IFormValues formValues)
        {
            return (formValues as ReserveModelBase).Intitule ?? string.Empty;
        }

        public override void SetValue(IFormValues formValues, string value)
        {
            (formValues as ReserveModelBase).Intitule = value;
        }
    }
}
