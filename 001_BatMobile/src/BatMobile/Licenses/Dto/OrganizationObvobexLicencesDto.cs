/*
 * Holds one organization's OBVOBEX project licences in a standard table keyed by organization id.
 * The project list is exchanged as JSON under "projects" but kept out of SQLite by Ignore.
 * BeforeSaving serializes it into the ProjectsBlob column and Initialize restores it, putting an
 * empty list in place of null. Save and SaveForImport both use the import save path, and the list
 * starts empty on a new object, so Projects is never null unless set so.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using Newtonsoft.Json;
using SQLite;

namespace BatMobile.Licenses.Dto
{
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class OrganizationObvobexLicencesDto : ISavable, IOrganizationLicensesDto
    {
        [JsonProperty("id"), PrimaryKey]
        public string Id { get; set; }

        [JsonIgnore, Column("ProjectsBlob")]
        public string _projectsBlob { get; set; }

        public async Task BeforeSaving(SDK.Serialization.ISerializer serializer)
        {
            var customSerializerSettings = serializer.BuildDefaultSerializerSettings();
            // Under Auto, a type name is written only where an object's runtime type differs from
            // its declared type.
            customSerializerSettings.TypeNameHandling = TypeNameHandling.Auto;
            _projectsBlob = await serializer.SerializeAsync(Projects, customSerializerSettings).NoSync();
        }

        public async Task Initialize(SDK.Serialization.ISerializer serializer)
        {
            var projects = await serializer.DeserializeFromInternalObjectAsync<List<ChantierObvobexLicenceDto>>(_projectsBlob).NoSync();
            Projects = projects ?? new List<ChantierObvobexLicenceDto>();
        }

        public Task Save()
        {
            return SaveForImport();
        }

        public Task SaveForImport() => this.SaveForImportAsync();

        [JsonProperty("projects", TypeNameHandling = TypeNameHandling.None), Ignore]
        public List<ChantierObvobexLicenceDto> Projects { get; set; } = new List<ChantierObvobexLicenceDto>();
    }
}
