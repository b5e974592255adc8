/*
 * Represents a site meeting minute stored as one table row, tied to a root element by IdRoot and
 * holding string ids for its five sections and its template. Section getters load each section
 * through LazySerialization by its stored id, and create it when missing. GetSectionsAsync only
 * loads sections that already exist. GetDocumentsAsync gathers the base documents, the existing
 * sections, the minute's pictures and its customization into one list for synchronization. The
 * copy constructor gives a new id but keeps the section ids, so both minutes refer to the same
 * section records.
 */
using BatMobile.Database;
using BatMobile.Site.CompteRendu.Models.Customization;
using BatMobile.Site.CompteRendu.Models.Section;
using BatMobile.Site.CompteRendu.Templates;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Utils;
using Newtonsoft.Json;
using SQLite;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.Site.CompteRendu.Assignation;

namespace BatMobile.Site.CompteRendu
{
    /// <summary>
    /// Représente un compte rendu relatif au chantier.
    /// </summary>
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [SiteTable]
    public class SiteMinute : DocumentBase, IAncestorChild
    {
        #region Propriétés

        /// <summary>
        /// Identifiant de l'élément racine auquel est associé le compte rendu.
        /// </summary>
        [JsonProperty(nameof(IdRoot))]
        [Column(nameof(IdRoot))]
        public string IdRoot { get; set; }

        /// <summary>
        /// Identifiant des informations du compte rendu du chantier.
        /// </summary>
        public string SiteMinuteInfosId { get; set; }

        /// <summary>
        /// Identifiant de la rubrique notes générales du compte rendu chantier.
        /// </summary>
        public string GeneralNotesId { get; set; }

        /// <summary>
        /// Identifiant de la rubrique notes des rôles du compte rendu chantier.
        /// </summary>
        public string RolesNotesId { get; set; }

        /// <summary>
        /// Identifiant de la rubrique notes des lots du compte rendu chantier.
        /// </summary>
        public string LotsNotesId { get; set; }

        /// <summary>
        /// Identifiant de la rubrique notes des pièces jointes du compte rendu chantier.
        /// </summary>
        public string AttachmentsNotesId { get; set; }

        public string CultureName { get; set; }

        public string Name { get; set; }

        public string ConversionId { get; set; }

        /// <summary>
        /// Identifiant du template associé au compte rendu
        /// </summary>
        public string SiteMinuteTemplateId { get; set; }

        #endregion

        #region Constructeurs

        /// <summary>
        /// Leaves every property at its default, so IdRoot and all section ids are null until they
        /// are assigned.
        /// </summary>
        public SiteMinute()
        { }

        /// <summary>
        /// Only Id and IdRoot are set here; the section ids and the template id stay null.
        /// </summary>
        public SiteMinute(string id, string idRoot)
            : base(id)
        {
            IdRoot = idRoot;
        }

        /// <summary>
        /// Takes a fresh id but copies the section ids as plain strings. The new minute therefore
        /// points at the same SiteMinuteInfos and notes records, not at copies of them.
        /// </summary>
        public SiteMinute(string id, SiteMinute siteMinute)
            : base(id)
        {
            IdRoot = siteMinute.IdRoot;
            SiteMinuteInfosId = siteMinute.SiteMinuteInfosId;
            GeneralNotesId = siteMinute.GeneralNotesId;
            RolesNotesId = siteMinute.RolesNotesId;
            LotsNotesId = siteMinute.LotsNotesId;
            AttachmentsNotesId = siteMinute.AttachmentsNotesId;
            CultureName = siteMinute.CultureName;
            Name = siteMinute.Name;
            SiteMinuteTemplateId = siteMinute.SiteMinuteTemplateId;
        }

        #endregion

        /// <summary>
        /// The customization has no stored id field and is keyed from this minute's Id instead. For
        /// example, Id "42" gives "MinuteCustomization42". The method is virtual, so a subclass can
        /// change the key that GetMinuteCustomizationAsync uses.
        /// </summary>
        public virtual string GetMinuteCustomizationId() => $"MinuteCustomization{Id}";

        #region Methodes

        /// <summary>
        /// This getter and the next five pass the stored id together with IdRoot and this minute's
        /// Id to GetOrCreateAsync, so a section that has not been saved yet is created and linked
        /// to the root and the minute.
        /// </summary>
        public async Task<SiteMinuteInfos> GetSiteMinuteInfosAsync() =>
           await LazySerialization.GetOrCreateAsync<SiteMinuteInfos>(SiteMinuteInfosId, IdRoot, Id).NoSync();

        public async Task<GeneralNotes> GetGeneralNotesAsync() =>
            await LazySerialization.GetOrCreateAsync<GeneralNotes>(GeneralNotesId, IdRoot, Id).NoSync();

        public async Task<RolesNotes> GetRolesNotesAsync() =>
            await LazySerialization.GetOrCreateAsync<RolesNotes>(RolesNotesId, IdRoot, Id).NoSync();

        public async Task<LotsNotes> GetLotsNotesAsync() =>
            await LazySerialization.GetOrCreateAsync<LotsNotes>(LotsNotesId, IdRoot, Id).NoSync();

        public async Task<AttachmentsNotes> GetAttachmentsNotesAsync() =>
            await LazySerialization.GetOrCreateAsync<AttachmentsNotes>(AttachmentsNotesId, IdRoot, Id).NoSync();

        public async Task<MinuteCustomization> GetMinuteCustomizationAsync() =>
            await LazySerialization.GetOrCreateAsync<MinuteCustomization>(GetMinuteCustomizationId(), IdRoot, Id).NoSync();

        /// <summary>
        /// Uses GetAsync rather than GetOrCreateAsync, so no template is created when none exists
        /// for SiteMinuteTemplateId.
        /// </summary>
        public async Task<SiteMinuteTemplate> GetSiteMinuteTemplateAsync() => await LazySerialization.GetAsync<SiteMinuteTemplate>(SiteMinuteTemplateId).NoSync();

        /// <summary>
        /// Loads the sections in a fixed order: infos, general notes, roles, lots, then
        /// attachments. Missing sections are not created, and the nulls they produce are filtered
        /// out. For example, if only the infos and general notes exist, two items are returned in
        /// that order.
        /// </summary>
        public async Task<IEnumerable<MinuteSection>> GetSectionsAsync()
        {
            SiteMinuteInfos minuteInfos = await LazySerialization.GetAsync<SiteMinuteInfos>(SiteMinuteInfosId).NoSync();
            GeneralNotes generalNotes = await LazySerialization.GetAsync<GeneralNotes>(GeneralNotesId).NoSync();
            RolesNotes rolesNotes = await LazySerialization.GetAsync<RolesNotes>(RolesNotesId).NoSync();
            LotsNotes lotsNotes = await LazySerialization.GetAsync<LotsNotes>(LotsNotesId).NoSync();
            AttachmentsNotes attachmentsNotes = await LazySerialization.GetAsync<AttachmentsNotes>(AttachmentsNotesId).NoSync();

            List<MinuteSection> sections = new List<MinuteSection>
            {
                minuteInfos,
                generalNotes,
                rolesNotes,
                lotsNotes,
                attachmentsNotes
            };

            return sections.Where(sec => sec != null).ToList();
        }

        /// <summary>
        /// Starts from the base class documents, then appends the sections from GetSectionsAsync
        /// and every picture that MinutesAccessor finds for this minute's Id.
        /// </summary>
        public override async Task<IEnumerable<ISynchronizable>> GetDocumentsAsync()
        {
            List<ISynchronizable> documents = new List<ISynchronizable>(await base.GetDocumentsAsync().NoSync());
            documents.AddRange(await GetSectionsAsync().NoSync());
            documents.AddRange(await MinutesAccessor.GetPicturesByMinuteAsync(Id).NoSync());
            // Added only when a customization exists for this minute, so the list never holds
            // a null.
            var customization = await MinutesAccessor.GetMinuteCustomizationAsync(Id).NoSync();
            if (customization != null)
                documents.Add(customization);

            return documents;
        }

        /// <summary>
        /// Satisfies IAncestorChild by reporting the root element as this minute's ancestor.
        /// </summary>
        public string GetAncestorId() => IdRoot;

        /// <summary>
        /// Builds the web service path from the single segment "minutes".
        /// </summary>
        public override string GetWebServiceRelativeURI() => SolbeRia.PCL.SDK.Utils.UrlBuilder.Combine("minutes");


        #endregion
    }
}
