/*
 * Read-only legacy field showing a reserve's module. The raw value is the module id, while the
 * displayed text is the module's name, looked up by that id.
 */
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.ReserveModules;
using BatMobile.Skeleton.Save;
using BatMobile.Wording;
using SolbeRia.Forms.Core.Fields;
using System;
using System.Collections.Generic;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Fix
{
    public class ModuleValueHelper : LegacyFieldValueHelper<string>
    {
        public ModuleValueHelper(IField field) : base(field)
        {
        }

        protected override string GetValue(ReserveModelBase reserve)
        {
            return reserve.ReserveModuleId;
        }

        protected override string ValueToString(ReserveModelBase reserve)
        {
            // An id that resolves to no module, or a module without a name, displays as an empty
            // string.
            return LazySerialization.Get<ReserveModule>(reserve.ReserveModuleId)?.Name ?? string.Empty;
        }

        public override void SetValue(ReserveModelBase reserve, string value)
        {
            // Writing is unsupported: any call throws.
            throw new NotImplementedException();
        }

        public override string GetDefaultLabel()
        {
            return Business.module;
        }

        public override IComparer<string> GetValueComparer()
        {
            // Sorting uses the ids, not the displayed names.
            return Comparer<string>.Default;
        }
    }
}
