/*
 * Extends the date value helper for reserves by exposing the field label and a sort key: the date
 * as yyyyMMdd, so string order follows date order, or an empty string when no date is set.
 */
using BatMobile.Site.Reserve.Forms.Values;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Fields.Dates;
using SolbeRia.Forms.Core.Values;
using System;

namespace BatMobile.Site.Reserve.Forms.CoreFields
{
    public class ReserveDateValueHelper : DateValueHelper, IReserveFieldValueHelper<DateTime?>
    {
        public ReserveDateValueHelper(ICoreField<DateTime?> field) : base(field)
        {
        }

        public string GetLabel()
        {
            return _field.Label;
        }

        public override DateTime? GetValue(IFormValues formValues) => base.GetValue(formValues);

        public string ValueToSort(IFormValues formValues)
        {
            return GetValue(formValues)?.ToString("yyyyMMdd") ?? string.Empty;
        }
    }
}
