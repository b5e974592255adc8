/*
 * Tests two appointment lists for equality, matching items on Date, StartTime, EndTime and State,
 * and returns 0 when they match and -1 otherwise.
 */
using System;
using System.Collections.Generic;
using BatMobile.Site.Models;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.RDV
{
    public class AppointmentsComparer : IComparer<List<Appointment>>
    {
        /// <summary>
        /// Each item in the first list consumes one matching item from the second list, which is
        /// modified in place. Example: first [a,b], second [a'] where a' matches a; a removes a',
        /// then b sees an empty list and the result is -1. Two empty lists give 0, and a positive
        /// value is never returned.
        /// </summary>
        public int Compare(List<Appointment> premiereListeAppointment, List<Appointment> deuxiemeListeAppointment)
        {
            foreach (Appointment appointment in premiereListeAppointment)
            {
                if (deuxiemeListeAppointment.Count == 0)
                    return -1;

                foreach (Appointment secondAppointment in deuxiemeListeAppointment)
                {
                    if (appointment.Date.Equals(secondAppointment.Date) &&
                        appointment.EndTime.Equals(secondAppointment.EndTime) &&
                        appointment.StartTime.Equals(secondAppointment.StartTime) &&
                        appointment.State == secondAppointment.State)
                    {
                        deuxiemeListeAppointment.Remove(secondAppointment);
                        break;
                    }
                }
            }

            if (deuxiemeListeAppointment.Count != 0)
                return -1;

            return 0;
        }
    }
}
