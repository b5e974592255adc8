/*
 * Records, per appointments key, which appointment ids were added, removed or updated, and
 * persists those records through blob columns. The three Add/Remove/Update methods let later calls
 * cancel or filter out earlier ones: removing an id that is still pending as added drops it
 * instead of recording a removal. BeforeSaving serializes the three dictionaries into the blob
 * columns. Initialize turns the blobs back into dictionaries after loading. Save and SaveForImport
 * pass the object to GenericSaver only when it has a usable Id.
 */
using System;
using System.Collections.Generic;
using BatMobile.Database;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using Newtonsoft.Json;
using SQLite;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.SDK.Serialization;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.RDV
{
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [SiteTable]
    public class AppointmentsChanges : ISavable
    {
        #region Properties

        public string IdRoot { get; set; }

        [PrimaryKey]
        public string Id { get; set; }

        /// <summary>
        /// Stored form of AddedAppointments, refreshed only by BeforeSaving; the dictionary itself
        /// is ignored by the table mapping.
        /// </summary>
        [JsonIgnore]
        [Column("AddedAppointmentsBlob")]
        public string AddedAppointmentsBlob { get; set; }

        [Ignore]
        [JsonProperty("AddedAppointments", TypeNameHandling = TypeNameHandling.None)]
        public Dictionary<string, List<string>> AddedAppointments { get; set; }

        [JsonIgnore]
        [Column("RemovedAppointmentsBlob")]
        public string RemovedAppointmentsBlob { get; set; }

        [Ignore]
        [JsonProperty("RemovedAppointments", TypeNameHandling = TypeNameHandling.None)]
        public Dictionary<string, List<string>> RemovedAppointments { get; set; }

        [JsonIgnore]
        [Column("UpdatedAppointmentsBlob")]
        public string UpdatedAppointmentsBlob { get; set; }

        [Ignore]
        [JsonProperty("UpdatedAppointments", TypeNameHandling = TypeNameHandling.None)]
        public Dictionary<string, List<string>> UpdatedAppointments { get; set; }


        /// <summary>
        /// An entry still counts here after its list has been emptied, because
        /// RemoveAppointmentsAsync removes ids but leaves the key in place.
        /// </summary>
        public bool HasAnyChange => AddedAppointments.Any() || RemovedAppointments.Any() || UpdatedAppointments.Any();

        #endregion



        #region Constructors

        public AppointmentsChanges()
        {
            AddedAppointments = new Dictionary<string, List<string>>();
            RemovedAppointments = new Dictionary<string, List<string>>();
            UpdatedAppointments = new Dictionary<string, List<string>>();

            // Registers this instance in SerializationCache under its Id as it stands when the
            // constructor runs.
            SerializationCache.Instance.AddObject(Id, this);
        }

        public AppointmentsChanges(string idRoot, string id)
        {
            IdRoot = idRoot;
            Id = id;

            AddedAppointments = new Dictionary<string, List<string>>();
            RemovedAppointments = new Dictionary<string, List<string>>();
            UpdatedAppointments = new Dictionary<string, List<string>>();

            SerializationCache.Instance.AddObject(Id, this);
        }

        #endregion



        #region Methods

        /// <summary>
        /// Merges ids into the added list for the key and skips ids already present; Contains runs
        /// per item, so duplicates inside ids are skipped too. A key is only created when ids is
        /// non-empty, and a new list keeps ids as given, duplicates included.
        /// </summary>
        public void AddAppointmentsAsync(string appointmentsId, IEnumerable<string> ids)
        {
            if (AddedAppointments.ContainsKey(appointmentsId))
            {
                foreach (string id in ids.Where(id => !AddedAppointments[appointmentsId].Contains(id)))
                    AddedAppointments[appointmentsId].Add(id);
            }
            else if (ids.Any())
                AddedAppointments.Add(appointmentsId, ids.ToList());
        }

        public void RemoveAppointmentsAsync(string appointmentsId, IEnumerable<string> ids)
        {
            // Ids still pending as added are taken out of the added list rather than recorded as
            // removed. Example: with Added["A"] = [1,2], Remove("A", [2,3]) leaves Added["A"] =
            // [1] and adds only 3 to Removed["A"].
            if (AddedAppointments.ContainsKey(appointmentsId))
            {
                List<string> alreadyAdded = ids.Where(id => AddedAppointments[appointmentsId].Contains(id)).ToList();

                foreach (string id in alreadyAdded)
                    AddedAppointments[appointmentsId].Remove(id);

                // Except also drops duplicate ids from what remains.
                ids = ids.ToList().Except(alreadyAdded);
            }

            if (RemovedAppointments.ContainsKey(appointmentsId))
            {
                foreach (string id in ids.Where(id => !RemovedAppointments[appointmentsId].Contains(id)))
                    RemovedAppointments[appointmentsId].Add(id);
            }
            else if (ids.Any())
                RemovedAppointments.Add(appointmentsId, ids.ToList());
        }

        public void UpdateAppointmentsAsync(string appointmentsId, IEnumerable<string> ids)
        {
            // Ids pending as added are not recorded as updated, and the added list is left as it
            // is. Example: with Added["A"] = [1,2], Update("A", [2,3]) records only 3 in
            // Updated["A"].
            if (AddedAppointments.ContainsKey(appointmentsId))
            {
                List<string> alreadyAdded = ids.Where(id => AddedAppointments[appointmentsId].Contains(id)).ToList();

                ids = ids.ToList().Except(alreadyAdded);
            }

            if (UpdatedAppointments.ContainsKey(appointmentsId))
            {
                foreach (string id in ids.Where(id => !UpdatedAppointments[appointmentsId].Contains(id)))
                    UpdatedAppointments[appointmentsId].Add(id);
            }
            else if (ids.Any())
                UpdatedAppointments.Add(appointmentsId, ids.ToList());
        }



        public async Task BeforeSaving(ISerializer serializer)
        {
            JsonSerializerSettings customSerializerSettings = serializer.BuildDefaultSerializerSettings();
            // Auto adds type names only where a runtime type differs from the declared one.
            customSerializerSettings.TypeNameHandling = TypeNameHandling.Auto;

            AddedAppointmentsBlob = await serializer.SerializeAsync(AddedAppointments, customSerializerSettings)
                .NoSync();
            RemovedAppointmentsBlob = await serializer.SerializeAsync(RemovedAppointments, customSerializerSettings)
                .NoSync();
            UpdatedAppointmentsBlob = await serializer.SerializeAsync(UpdatedAppointments, customSerializerSettings)
                .NoSync();
        }

        /// <summary>
        /// Reverses BeforeSaving after a load, replacing each dictionary from its blob; a null
        /// result becomes an empty dictionary, so HasAnyChange and the mutators can rely on
        /// non-null dictionaries.
        /// </summary>
        public async Task Initialize(ISerializer serializer)
        {
            Dictionary<string, List<string>> serializedAddedApintments =
                await serializer.DeserializeFromInternalObjectAsync<Dictionary<string, List<string>>>(AddedAppointmentsBlob, null)
                    .NoSync();
            AddedAppointments = serializedAddedApintments ?? new Dictionary<string, List<string>>();


            Dictionary<string, List<string>> serializedRemoveApintments =
                await serializer.DeserializeFromInternalObjectAsync<Dictionary<string, List<string>>>(RemovedAppointmentsBlob, null)
                    .NoSync();
            RemovedAppointments = serializedRemoveApintments ?? new Dictionary<string, List<string>>();


            Dictionary<string, List<string>> serializedUpdateApintments =
                await serializer.DeserializeFromInternalObjectAsync<Dictionary<string, List<string>>>(UpdatedAppointmentsBlob, null)
                    .NoSync();
            UpdatedAppointments = serializedUpdateApintments ?? new Dictionary<string, List<string>>();
        }

        public virtual async Task Save()
        {
            // Objects without a non-blank Id are silently not saved; SaveForImport applies the
            // same rule.
            if (!string.IsNullOrWhiteSpace(Id))
                await GenericSaver.Save(this).NoSync();
        }

        public virtual async Task SaveForImport()
        {
            if (!string.IsNullOrWhiteSpace(Id))
                await GenericSaver.SaveForImport(this, null).NoSync();
        }

        #endregion



        public static string Prefix = "AppointmentsChanges";
    }
}
