using System;
using System.Linq;
using BatMobile.Site.Models;
using BatMobile.Site.Reserve.Forms.LegacyFields.RDV;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;

namespace BatMobile.Database.Accessors
{
    public static class AppointmentsAccessor
    {
        /// <summary>
        /// Make an async call to get an appointments for a reserve from database.
        /// </summary>
        /// <param name="reserveId"> Reserve's id</param> 
        /// <returns>Task containing Appointments</returns>
        public static async System.Threading.Tasks.Task<Appointments> GetAppointmentsByReserveAsync(string reserveId)
        {
            // The key is built as prefix plus reserve id, and any single quote is doubled so the
            // id stays inside the SQL string literal.
            var appointmentsId = (await UserSpaceDatabaseManager.Instance.Query(
                    "SELECT Id FROM Appointments "
                    + "WHERE Id = '" + (Appointments.Prefix
                                     + reserveId).Replace("'", "''") + "'"
            ).NoSync()).FirstOrDefault();
            // A missing row yields null or empty from FirstOrDefault, so nothing is loaded.
            if (!String.IsNullOrEmpty(appointmentsId))
            {
                return await LazySerialization.GetAsync<Appointments>(appointmentsId).NoSync();
            }

            // Callers must handle null when no appointments are stored for this reserve.
            return null;
        }

        /// <summary>
        /// Make an async call to get an appointments changes saved for a site
        /// </summary>
        /// <param name="siteId"> Site's id</param>
        public static async System.Threading.Tasks.Task<AppointmentsChanges> GetAppointmentsChangesAsync(string siteId)
        {
            // Never returns null for a missing record; one keyed by prefix plus site id is created
            // instead.
            return await LazySerialization.GetOrCreateAsync<AppointmentsChanges>(siteId, AppointmentsChanges.Prefix + siteId);
        }
    }
}
