/*
 * Persists the reception report options of one site through LazySerialization and the ISavable
 * hooks, with one record for each reception report type. The record id joins a base id for the
 * report with the site id. The signatories are kept as serialized text in SignatoriesBlob, written
 * in BeforeSaving and read back in Initialize, while the other fields are plain properties.
 */
using BatMobile.Export.Options;
using BatMobile.SDK.Serialization;
using BatMobile.Site.Infos;
using BatMobile.Site.Reserve.Export.Options;
using BatMobile.Utils;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using SQLite;
using BatMobile.Skeleton.Save;
using BatMobile.Database;

namespace BatMobile.Site.Reserve.Export
{
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class SerializedReceptionInfos : ISavable
    {
        public static readonly string ID_Reception = nameof(SerializedReceptionInfos) + "_Reception";
        public static readonly string ID_ReceptionLot = nameof(SerializedReceptionInfos) + "_ReceptionLot";

        #region Saving properties
        public string IdRoot { get; set; }
        public string Id { get; set; }
        #endregion

        #region Classic properties
        /// <summary>
        /// The table has no column for Signatories, so they are stored here as text; the JSON form
        /// carries Signatories instead and skips this blob.
        /// </summary>
        [JsonIgnore]
        [Column(nameof(SignatoriesBlob))]
        public string SignatoriesBlob { get; set; }

        [JsonProperty(nameof(Signatories))]
        [Ignore]
        public SignatoriesDto Signatories { get; set; }

        public string Comment { get; set; }
        public string LotId { get; set; }
        public string EntrepriseId { get; set; }
        public DateTime? EffectiveDate { get; set; }
        public DateTime? Deadline { get; set; }
        public string RejectReason { get; set; }
        #endregion

        public SerializedReceptionInfos()
        {
        }

        public SerializedReceptionInfos(string idRoot, string id)
        {
            Id = id;
            IdRoot = idRoot;
        }

        #region Methods
        private static string GetBaseIdFromReport(Report report)
        {
            switch (report)
            {
                case Report.PVReception:
                    return ID_Reception;
                case Report.PVReceptionLot:
                    return ID_ReceptionLot;
                default:
                    // Only the two reception reports have stored options; any other report throws
                    // here, and so does every caller going through GetIdForReceptionInfos.
                    throw new Exception("DEBUG : Pas d'informations de réception pour ce type de rapport");
            }
        }

        /// <summary>
        /// For PVReceptionLot and a site with id S1, the id becomes
        /// SerializedReceptionInfos_ReceptionLot_S1.
        /// </summary>
        public static string GetIdForReceptionInfos(Report report, SiteModel site) => GetBaseIdFromReport(report) + "_" + site.Id;

        public static async Task<SerializedReceptionInfos> GetCurrentReceptionInfosAsync(Report report, SiteModel site)
        {
            return await LazySerialization.GetAsync<SerializedReceptionInfos>(GetIdForReceptionInfos(report, site));
        }

        public async Task BeforeSaving(BatMobile.SDK.Serialization.ISerializer serializer)
        {
            SignatoriesBlob = await serializer.SerializeAsync(Signatories).NoSync();
        }

        public async Task Initialize(BatMobile.SDK.Serialization.ISerializer serializer)
        {
            // A null result from deserialization becomes an empty SignatoriesDto, so readers of
            // Signatories get an object rather than null.
            Signatories = await serializer.DeserializeFromInternalObjectAsync<SignatoriesDto>(SignatoriesBlob).NoSync() ?? new SignatoriesDto();
        }
        #endregion

        /// <summary>
        /// Save and SaveForImport both end in the SaveForImportAsync extension.
        /// </summary>
        public Task Save() => this.SaveForImport();

        public Task SaveForImport() => this.SaveForImportAsync();
    }
}
