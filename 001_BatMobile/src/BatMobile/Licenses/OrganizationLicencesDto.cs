/*
 * Holds one organization's module licenses and legacy flag in a standard table keyed by
 * organization id. JSON "modules" fills a protected list that is exposed read-only as Modules. For
 * SQLite the list is stored as a JSON blob in the Modules column, written by BeforeSaving and read
 * back by Initialize. Both the deserialization callback and Initialize put an empty list in place
 * of null, so Modules is non-null after either loading path.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using Newtonsoft.Json;
using SQLite;

namespace BatMobile.Licenses
{
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class OrganizationLicencesDto : ISavable, IOrganizationLicensesDto
    {
        [JsonProperty("id"), PrimaryKey]
        public string Id { get; set; }

        [JsonProperty("isLegacyEnabled")]
        public bool IsLegacyEnabled { get; set; }

        [JsonIgnore, Column("Modules")]
        public string _modulesBlob { get; set; }

        [JsonProperty("modules", TypeNameHandling = TypeNameHandling.None), Ignore]
        protected List<ModuleLicenseDto> _modules { get; set; }

        /// <summary>
        /// This exposes the list itself, not a copy, and it is null on a newly constructed object
        /// until deserialization or Initialize runs.
        /// </summary>
        public IEnumerable<ModuleLicenseDto> Modules => _modules;

        public OrganizationLicencesDto()
        {
        }

        public OrganizationLicencesDto(string id)
        {
            Id = id;
        }

        [OnDeserialized]
        void OnDeserialized(System.Runtime.Serialization.StreamingContext c)
        {
            _modules = _modules ?? new List<ModuleLicenseDto>();
        }

        public Task Save()
        {
            // Save uses the regular save path while SaveForImport uses the import path.
            // OrganizationObvobexLicencesDto instead sends both through import.
            return this.SaveAsync();
        }

        public Task SaveForImport()
        {
            return this.SaveForImportAsync();
        }

        public async Task BeforeSaving(SDK.Serialization.ISerializer serializer)
        {
            var customSerializerSettings = serializer.BuildDefaultSerializerSettings();
            // Under Auto, a type name is written only where a module's runtime type differs from
            // its declared type.
            customSerializerSettings.TypeNameHandling = TypeNameHandling.Auto;
            _modulesBlob = await serializer.SerializeAsync(_modules, customSerializerSettings).NoSync();
        }

        public async Task Initialize(SDK.Serialization.ISerializer serializer)
        {
            var modules = await serializer.DeserializeFromInternalObjectAsync<List<ModuleLicenseDto>>(_modulesBlob)
                .NoSync();
            _modules = modules ?? new List<ModuleLicenseDto>();
        }
    }
}
