/*
 * Stores the appointments of one container under a root id as a single table row. SQLite persists
 * the list as a serialized blob column: BeforeSaving writes the blob and Initialize reads it back
 * into the live list. Add, remove and update first change the in-memory list. Each then loads the
 * change record for IdRoot, passes it the container and the affected ids, and saves that record.
 * None of them saves this document itself.
 */
using BatMobile.Database;
using BatMobile.Database.Accessors;
using BatMobile.SDK.Serialization;
using BatMobile.SDK.Utils;
using BatMobile.Site.Reserve.Forms.LegacyFields.RDV;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Synchronization.Services;
using Newtonsoft.Json;
using SolbeRia.XForms.SDK.Utils;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace BatMobile.Site.Models
{
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [SiteTable]
    public class Appointments: DocumentBase, IAncestorChild, ICommitPropertyFilter
    {
        public static readonly string Prefix = "Appointments";

        [JsonProperty("IdRoot")]
        [Column("IdRoot")]
        public string IdRoot { get; set; }
        
        /// <summary>
        /// Kept in step with ListAppointment only at save time and on Initialize. Between those
        /// points it may hold an older copy of the list.
        /// </summary>
        [JsonIgnore]
        [Column("ListAppointmentBlob")]
        public string ListAppointmentBlob { get; set; }

        /// <summary>
        /// Used by code and JSON but not stored as a column. Its content reaches the database only
        /// through ListAppointmentBlob.
        /// </summary>
        [JsonProperty("ListAppointment")]
        [Ignore]
        public List<Appointment> ListAppointment { get; set; }
        
        [JsonProperty("ContainerId")]
        [Column("ContainerId")]
        public string ContainerId { get; set; }

        public string Comment { get; set; }

        public Appointments() : base()
        {
            ListAppointment = new List<Appointment>();          
        }

        public Appointments(string id, string idRoot, string containerId) : base(id)
        {
            IdRoot = idRoot;
            ContainerId = containerId;
            ListAppointment = new List<Appointment>();

        }

        /// <summary>
        /// Replaces a null list from the JSON payload with an empty one, so the mutation methods
        /// can call the list without a null check.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext c)
        {
            ListAppointment = ListAppointment ?? new List<Appointment>();
        }

        public async Task AddAppointments(IEnumerable<Appointment> appointments)
        {
            ListAppointment.AddRange(appointments);

            AppointmentsChanges changes = await AppointmentsAccessor.GetAppointmentsChangesAsync(IdRoot);
            changes.AddAppointmentsAsync(ContainerId, appointments.Select(App => App.Id));
            await changes.SaveForImport();
        }

        public async Task RemoveAppointments(IEnumerable<Appointment> appointments)
        {
            // Ids are collected once, so RemoveAll matches entries by Id and not by reference. Ids
            // that are not in the list remove nothing.
            var toRemoveIds = appointments.Select(toRemove => toRemove.Id).ToList();

            ListAppointment.RemoveAll(app => toRemoveIds.Contains(app.Id));

            AppointmentsChanges changes = await AppointmentsAccessor.GetAppointmentsChangesAsync(IdRoot);
            changes.RemoveAppointmentsAsync(ContainerId, appointments.Select(App => App.Id));
            await changes.SaveForImport();
        }

        public async Task UpdateAppointments(IEnumerable<Appointment> appointments)
        {
            // Each entry is replaced by Id. An appointment whose Id is not found leaves the list
            // unchanged, but its Id is still passed to the change record below.
            foreach(var appToUpdate in appointments)
            {
                var index = ListAppointment.FindIndex(app => app.Id == appToUpdate.Id);
                if (index >= 0)
                {
                    ListAppointment[index] = appToUpdate;
                }
            }

            AppointmentsChanges changes = await AppointmentsAccessor.GetAppointmentsChangesAsync(IdRoot);
            changes.UpdateAppointmentsAsync(ContainerId, appointments.Select(App => App.Id));
            await changes.SaveForImport();
        }

        public string GetAncestorId()
        {
            return IdRoot;
        }
        
        /// <summary>
        /// Leaves the live list out of the committed properties, because its content is stored
        /// through ListAppointmentBlob.
        /// </summary>
        public virtual IEnumerable<string> GetIgnoredProperties()
        {
            List<string> properties = new List<string>();

            properties.Add(Tools.GetPropertyName(() => ListAppointment));

            return properties;
        }

        /// <summary>
        /// The resource path is keyed by ContainerId, not by the document's own Id.
        /// </summary>
        public override string GetWebServiceRelativeURI()
        {
            return UrlBuilder.Combine("/appointments", ContainerId);
        }

        public override DocumentBaseService GetDocumentService()
        {
            return new AppointmentsService(this);
        }

        /// <summary>
        /// The base step runs first. Then the current list is serialized into the blob, so the
        /// stored column matches the list at the moment of saving.
        /// </summary>
        public override async Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving(serializer);

            ListAppointmentBlob = await serializer.SerializeAsync(ListAppointment, null);
        }

        /// <summary>
        /// Reverses BeforeSaving: after base initialization the blob is deserialized. A null result
        /// becomes an empty list.
        /// </summary>
        public override async Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer);

            var listAppointment = await serializer.DeserializeFromInternalObjectAsync<List<Appointment>>(ListAppointmentBlob, null);
            ListAppointment = listAppointment ?? new List<Appointment>();

        }
    }
}
