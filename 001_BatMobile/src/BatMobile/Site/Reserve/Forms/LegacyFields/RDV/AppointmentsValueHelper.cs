/*
 * Value helper for the appointments field that supplies only the default label. It reads nothing
 * from the form values, writes nothing to them and renders the value as an empty string. The
 * appointments themselves are loaded and saved through AppointmentsFieldViewModel.
 */
using System.Collections.Generic;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;
using BatMobile.Site.Models;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.RDV
{
    public class AppointmentsValueHelper : LegacyFieldValueHelper<List<Appointment>>
    {
        public AppointmentsValueHelper(IField field) : base(field)
        {
        }

        public override string GetDefaultLabel()
        {
            return Wording.Business.appointmentTitle;
        }

        public override List<Appointment> GetValue(IFormValues formValues)
        {
            return null;
        }

        public override IComparer<List<Appointment>> GetValueComparer()
        {
            return null;
        }

        public override void SetValue(IFormValues formValues, List<Appointment> value)
        {
        }

        public override string ValueToString(IFormValues formValues)
        {
            return "";
        }
    }
}
