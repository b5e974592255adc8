/*
 * Exposes the date and start time of a reserve's client-accepted appointment as a string field.
 * Display text uses the culture's short date format, while the sort key uses a fixed numeric
 * layout so that ordering follows time. Only the first accepted appointment in the list is
 * considered.
 */
using BatMobile.Site.Models;
using BatMobile.Wording;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;
using System.Collections.Generic;
using System.Linq;
using BatMobile.Site.Reserve.Base;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Fix
{
    public class ReserveRDVFixedValueHelper : LegacyFieldValueHelper<string>
    {
        public ReserveRDVFixedValueHelper(IField field) : base(field)
        {

        }

        public override string GetValue(IFormValues formvalues)
        {
            var apps = (formvalues as ReserveModelBase).GetReserveAppointments();
            var appointment = apps?.ListAppointment?.FirstOrDefault(app => app.State == AppointmentStateEnum.ClientAccepted);
			// With no accepted appointment this returns null. Otherwise it returns the short date
			// followed by hours and minutes, such as 09:30.
			return appointment != null ?  $"{appointment.Date:d} {appointment.StartTime:hh\\:mm}" : null;
        }

        public override string ValueToString(IFormValues formvalues)
        {
            return GetValue(formvalues);
        }

        public override string ValueToSort(IFormValues formValues)
        {

            var apps = (formValues as ReserveModelBase).GetReserveAppointments();
            var appointment = apps?.ListAppointment?.FirstOrDefault(app => app.State == AppointmentStateEnum.ClientAccepted);
            // The key joins the yyyyMMdd date and the hhmmss time into one fixed-length digit
            // string, so string order matches chronological order. With no accepted appointment
            // the key is an empty string rather than null.
            return appointment != null ?  $"{appointment.Date:yyyyMMdd}{appointment.StartTime:hhmmss}" : string.Empty;
        }

        public override string GetDefaultLabel()
        {
            return Business.clientAccepted;
        }

        public override IComparer<string> GetValueComparer()
        {
            return Comparer<string>.Default;
        }
    }
}
