/*
 * Sends a site's locally recorded appointment changes to the server and keeps only the ones that
 * failed. CommitAppointmentsAsync loads the site's change set and passes its added, removed and
 * updated reserve-to-appointment-id maps, in turn, to CommitAppointmentAsync. It then saves the
 * change set whether or not a kind failed. CommitAppointmentAsync empties each map it fully
 * commits and trims a partly failed map down to its failed ids, so the saved change set holds only
 * what must be retried.
 */
using BatMobile.Database.Accessors;
using BatMobile.Site.Models;
using BatMobile.Site.Reserve.Forms.LegacyFields.RDV;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Synchronization.Services;
using BatMobile.Utils;

namespace BatMobile.Skeleton.Synchronization.Sites.Appointments
{
    public class AppointmentsSynchronizer
    {
        private enum AppointmentsCommitMode
        {
            Add,
            Remove,
            Update
        }

        protected readonly string _siteId;

        public AppointmentsSynchronizer(string siteId)
        {
            this._siteId = siteId;
        }

        /// <summary>
        /// Each key is a reserve id whose appointments document is loaded once, and every id in its
        /// list is then sent; one failing id does not stop the others. Example: with {R1: [a, b],
        /// R2: [c]} and only b failing, a and c are removed, which leaves {R1: [b], R2: []}, and an
        /// AggregateException with one inner exception is thrown.
        /// </summary>
        private async Task CommitAppointmentAsync(AppointmentsCommitMode commitMode, Dictionary<string, List<string>> reserveAppointmentsIdsDict)
        {
            List<Exception> exceptions = new List<Exception>();
            List<(string reserveId, string appId)> successes = new List<(string reserveId, string appId)>();

            foreach (var kvp in reserveAppointmentsIdsDict)
            {
                var appointmentsModel =
                    await Save.LazySerialization.GetAsync<Site.Models.Appointments>(Site.Models.Appointments.Prefix + kvp.Key, null).NoSync();

                var appointmentsService = new AppointmentsService(appointmentsModel);

                foreach (var app in kvp.Value)
                {
                    try
                    {
                        // The local model is looked up by id and is null when the document holds
                        // no matching entry; only Add and Update pass it on, while Remove sends
                        // just the id.
                        var appointmentModel =
                            appointmentsModel.ListAppointment.FirstOrDefault(appModel => appModel.Id == app);

                        switch (commitMode)
                        {
                            case AppointmentsCommitMode.Add:
                                await appointmentsService
                                    .AddAppointmentAsync(app, appointmentModel).NoSync();
                                break;
                            case AppointmentsCommitMode.Remove:
                                await appointmentsService
                                    .DeleteAppointmentAsync(app).NoSync();
                                break;
                            case AppointmentsCommitMode.Update:
                                await appointmentsService
                                    .UpdateAppointmentAsync(app, appointmentModel!).NoSync();
                                break;
                            default:
                                break;
                        }

                        // Recorded only after the service call returns, so a call that throws
                        // leaves its id in the map.
                        successes.Add((kvp.Key, app));
                    }
                    catch (Exception e)
                    {
                        exceptions.Add(e);
                    }
                }
            }

            if (exceptions.Count > 0)
            {
                // Successes are removed after the loops finish, so no list is changed while it is
                // being enumerated.
                foreach (var success in successes)
                {
                    reserveAppointmentsIdsDict[success.Item1].Remove(success.Item2);
                }

                throw new AggregateException(exceptions);
            }

            // Clearing changes the caller's map, so the change set saved afterwards no longer
            // lists these appointments.
            reserveAppointmentsIdsDict.Clear();
        }

        public async Task CommitAppointmentsAsync()
        {
            // A null or empty site id makes the method do nothing.
            if (!String.IsNullOrEmpty(this._siteId))
            {
                var changes = await AppointmentsAccessor.GetAppointmentsChangesAsync(this._siteId).NoSync();

                if (!changes.HasAnyChange)
                    return;

                // Order is add, remove, update; a failure throws out of this method before the
                // later kinds run, after the change set is saved so committed entries are not
                // sent again.
                try
                {
                    if (changes.AddedAppointments.Any())
                    {
                        await CommitAppointmentAsync(AppointmentsCommitMode.Add, changes.AddedAppointments).NoSync();
                    }

                    if (changes.RemovedAppointments.Any())
                    {
                        await CommitAppointmentAsync(AppointmentsCommitMode.Remove, changes.RemovedAppointments).NoSync();
                    }

                    if (changes.UpdatedAppointments.Any())
                    {
                        await CommitAppointmentAsync(AppointmentsCommitMode.Update, changes.UpdatedAppointments).NoSync();
                    }
                }
                catch
                {
                    await changes.SaveForImport().NoSync();
                    throw;
                }

                // The change set is saved once every kind committed without error.
                await changes.SaveForImport().NoSync();
            }
        }
    }
}
