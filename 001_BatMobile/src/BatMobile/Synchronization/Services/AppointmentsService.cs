/*
 * Wraps the appointment endpoints of a document service. Add, remove and update each post a JSON
 * body to a URL built from RelativeUrl and the appointment id, and read the reply back as an
 * Appointment. A null appointment is sent as an empty JSON object.
 */
using System;
using System.Threading.Tasks;
using BatMobile.Site.Models;
using Newtonsoft.Json.Linq;
using BatMobile.SDK.Utils;

namespace BatMobile.Synchronization.Services
{
    public class AppointmentsService : DocumentBaseService
    {
        /// <summary>
        /// The delete and item URLs here are plain RelativeUrl with no {0} placeholder, so each
        /// method below appends the appointment id itself.
        /// </summary>
        protected override string DeleteRelativeUrl => RelativeUrl;
        protected override string ItemRelativeUrl => RelativeUrl;

        public AppointmentsService(Appointments appointments) : base(appointments)
        {
        }

        public async Task<Appointment> AddAppointmentAsync(string appointmentId, Appointment appointment = null)
        {
            return await AddAsync<Appointment>(appointment != null ? JObject.FromObject(appointment) : JObject.Parse("{}"), UrlBuilder.Combine(RelativeUrl, appointmentId));
        }
        public async Task<Appointment> DeleteAppointmentAsync(string appointmentId)
        {
            return await RemoveAsync<Appointment>(JObject.Parse("{}"), UrlBuilder.Combine(RelativeUrl, appointmentId));
        }
        public async Task<Appointment> UpdateAppointmentAsync(string appointmentId, Appointment appointment = null)
        {
            return await CommitAsync<Appointment>(appointmentId, appointment != null ? JObject.FromObject(appointment) : JObject.Parse("{}"), UrlBuilder.Combine(RelativeUrl, appointmentId, "update"));
        }
    }
}
