/*
 * Root record of a minute template: a name, a culture, a restriction flag, and the ids of five
 * sections. Each section is loaded on demand through LazySerialization.GetAsync, while the
 * customization template is found by a key built from its own Id. AllowedUsers lives in memory.
 * BeforeSaving flattens it into AllowedUsersBlob and Initialize rebuilds it, in both cases after
 * the DocumentBase step.
 */
namespace BatMobile.Site.CompteRendu.Templates
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Database;
    using SDK.Serialization;
    using Skeleton.Model;
    using Skeleton.Save;
    using SQLite;
    using Utils;
    using Newtonsoft.Json;

    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class SiteMinuteTemplate : DocumentBase
    {
        #region Propriétés

        public string Name { get; set; }
        public string SiteMinuteInfosTemplateId { get; set; }
        public string GeneralNotesTemplateId { get; set; }
        public string RolesNotesTemplateId { get; set; }
        public string LotsNotesTemplateId { get; set; }
        public string AttachmentsNotesTemplateId { get; set; }
        public string CultureName { get; set; }
        public bool IsRestricted { get; set; }
        
        /// <summary>
        /// The blob is the stored form. JSON skips it and carries AllowedUsers instead.
        /// </summary>
        [JsonIgnore]
        [Column(nameof(AllowedUsersBlob))]
        public string AllowedUsersBlob { get; set; }

        [Ignore]
        [JsonProperty(nameof(AllowedUsers))]
        public List<string> AllowedUsers { get; set; }

        public string ConversionId { get; set; }

        #endregion Propriétés

        #region Constructeurs

        public SiteMinuteTemplate()
        {
        }

        /// <summary>
        /// Only this constructor creates the list. After the parameterless one, AllowedUsers stays
        /// null until Initialize runs or a value is assigned.
        /// </summary>
        public SiteMinuteTemplate(string id) : base(id)
        {
            AllowedUsers = new List<string>();
        }

        #endregion Constructeurs

        public async Task<SiteMinuteInfosTemplate> GetSiteMinuteInfosTemplateAsync()
        {
            return await LazySerialization.GetAsync<SiteMinuteInfosTemplate>(this.SiteMinuteInfosTemplateId).NoSync();
        }

        public async Task<GeneralNotesTemplate> GetGeneralNotesTemplateAsync()
        {
            return await LazySerialization.GetAsync<GeneralNotesTemplate>(this.GeneralNotesTemplateId).NoSync();
        }

        public async Task<RolesNotesTemplate> GetRolesNotesTemplateAsync()
        {
            return await LazySerialization.GetAsync<RolesNotesTemplate>(this.RolesNotesTemplateId).NoSync();
        }

        public async Task<LotsNotesTemplate> GetLotsNotesTemplateAsync()
        {
            return await LazySerialization.GetAsync<LotsNotesTemplate>(this.LotsNotesTemplateId).NoSync();
        }

        public async Task<AttachmentsNotesTemplate> GetAttachmentsNoteTemplatesAsync()
        {
            return await LazySerialization.GetAsync<AttachmentsNotesTemplate>(this.AttachmentsNotesTemplateId).NoSync();
        }

        public async Task<MinuteCustomizationTemplate> GetMinuteCustomizationTemplateAsync()
        {
            // No id is stored for this section; the key is the fixed prefix plus Id. For example,
            // Id "42" gives "MinuteCustomizationTemplate42".
            return await LazySerialization.GetAsync<MinuteCustomizationTemplate>("MinuteCustomizationTemplate" + Id).NoSync();
        }

        public override async Task BeforeSaving(ISerializer serializer)
        {
            // The base step runs first, then the blob is written.
            await base.BeforeSaving(serializer).NoSync();

            // No custom serializer settings are passed here, unlike the Auto type handling used
            // for metadata lists.
            this.AllowedUsersBlob = await serializer.SerializeAsync(AllowedUsers).NoSync();
        }

        public override async Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer).NoSync();

            // A null result becomes an empty list, so AllowedUsers is non-null after loading.
            AllowedUsers = await serializer.DeserializeFromInternalObjectAsync<List<string>>(this.AllowedUsersBlob).NoSync() ?? new List<string>();
        }
    }
}
