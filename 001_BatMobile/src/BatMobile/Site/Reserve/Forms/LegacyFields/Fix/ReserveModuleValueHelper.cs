/*
 * Exposes the reserve's module as a field whose stored value is the module id, while its display
 * text is the module's name.
 */
using BatMobile.Site.Reserve.ReserveModules;
using BatMobile.Wording;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;
using System.Collections.Generic;
using BatMobile.Site.Reserve.Base;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Fix
{
    public class ReserveModuleValueHelper : LegacyFieldValueHelper<string>
    {
        public ReserveModuleValueHelper(IField field) : base(field)
        {

        }

        public override string GetValue(IFormValues formValues)
        {
            // Returning the raw id means comparison and sorting work on ids, not on the names
            // shown to the user.
            return (formValues as ReserveModelBase).ReserveModuleId;
        }

        public override string ValueToString(IFormValues formValues)
        {
            // The id is resolved to a module for display, and an id with no matching module gives
            // an empty string rather than null.
            return ReserveModulesAccessor.GetReserveModule((formValues as ReserveModelBase).ReserveModuleId)?.GetName() ?? string.Empty;
        }

        public override string GetDefaultLabel()
        {
            return Business.module;
        }

        public override IComparer<string> GetValueComparer()
        {
            return Comparer<string>.Default;
        }
    }
}
