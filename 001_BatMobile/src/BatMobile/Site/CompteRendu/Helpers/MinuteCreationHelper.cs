/*
 * Builds a new site minute from scratch: CreateNewMinuteAsync derives every section id from one
 * fresh minute id, gives each section its default sub-sections, saves the sections, then creates
 * the SiteMinute record pointing at them. When a template is given, it is applied after the
 * sections are saved, because the template step fetches them through the minute's section getters.
 * The minute is saved next, and only then is one section DTO written per section, listing its
 * sub-sections in their final order. For French, the general notes section also gets a PPSPS
 * sub-section prefilled from the site's distinct lot/company assignments, recorded through element
 * and structure change sets that are saved for import.
 */
using BatMobile.Database.Accessors;
using BatMobile.Site.Assignation;
using BatMobile.Site.CompteRendu.Models.Elements;
using BatMobile.Site.CompteRendu.Models.Section;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Site.CompteRendu.Synchronization;
using BatMobile.Site.CompteRendu.Templates;
using BatMobile.Site.CompteRendu.Views.TreeView;
using BatMobile.SDK.Loc;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.Skeleton.Utils;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Site.CompteRendu.Helpers
{
    public static class MinuteCreationHelper
    {
        /// <summary>
        /// Fixed sub-section ids shared by every minute; the change sets are looked up by section
        /// id plus one of these ids.
        /// </summary>
        public const string InfosSubSectionId = "InfosSubSection";
        public const string RolesPresenceSubSectionId = "RolesPresenceSubSection";
        public const string LotsPresenceSubSectionId = "LotsPresenceSubSection";
        public const string PhotosSubSectionId = "PhotosSubSection";
        public const string TceSubSectionId = "TceSubSection";
        public const string ShsSubSectionId = "ShsSubSection";
        public const string PpspsSubSectionId = "PpspsSubSection";
        public const string WeatherSubSectionId = "WeatherSubSection";
        public const string ProgressSubSectionId = "ProgressSubSection";
        public const string AttachmentsSubSectionId = "AttachmentsSubSection";

        /// <summary>
        /// Adds three sub-sections without elements; their list order becomes their structure index
        /// when CreateNewMinuteSectionsDtosAsync runs.
        /// </summary>
        private static void InitializeSubSections(this SiteMinuteInfos section)
        {
            section.SubSections.Add(new MinuteSubSection(InfosSubSectionId));
            section.SubSections.Add(new MinuteSubSection(RolesPresenceSubSectionId));
            section.SubSections.Add(new MinuteSubSection(LotsPresenceSubSectionId));
        }

        /// <summary>
        /// The PPSPS sub-section goes between SHS and weather only when enabled, and its content
        /// and change sets are saved before it joins the list; minuteInfos supplies the report
        /// number and date stamped on each generated element.
        /// </summary>
        private static async Task InitializeSubSectionsAsync(this GeneralNotes section, SiteMinuteInfos minuteInfos)
        {
            section.SubSections.Add(new MinuteSubSectionWithElements(PhotosSubSectionId));
            section.SubSections.Add(new MinuteSubSectionWithElements(TceSubSectionId));
            section.SubSections.Add(new MinuteSubSectionWithElements(ShsSubSectionId));

            if (IsVicPpspsEnabledForCurrentLanguage())
            {
                var ppspsSubSection = new MinuteSubSectionWithElements(PpspsSubSectionId);
                await AddPpspsContentAsync(section, ppspsSubSection, section.IdRoot, minuteInfos);
                section.SubSections.Add(ppspsSubSection);
            }

            section.SubSections.Add(new MinuteSubSectionWithElements(WeatherSubSectionId));
            section.SubSections.Add(new MinuteSubSectionWithElements(ProgressSubSectionId));
        }

        private static bool IsVicPpspsEnabledForCurrentLanguage()
        {
            // string.Equals is an exact ordinal comparison, so "fr-FR" or "FR" do not enable the
            // sub-section.
            return string.Equals(Translator.Language, "fr");
        }

        /// <summary>
        /// Creates one MinuteElementVicPpsps per distinct lot/company pair and records each in the
        /// elements change set. It then places every element directly under "Root" at indices 0 to
        /// n-1, in the order given by NaturalSortComparer on Content. Finally both change sets are
        /// saved for import. When the site has no assignments, both change sets are still saved,
        /// but nothing is recorded in them.
        /// </summary>
        private static async Task AddPpspsContentAsync(GeneralNotes section, MinuteSubSectionWithElements subSection, string idRoot, SiteMinuteInfos minuteInfos)
        {
            var prestataires = await GetDistinctLotsAsync(idRoot);
            var elementsChanges = await MinutesAccessor.GetOrCreateSubSectionElementsChangesForSubSectionAsync(section.IdRoot, section.SiteMinuteId, section.Id, subSection.Id);
            var structureChanges = await MinutesAccessor.GetOrCreateSubSectionStructureChangesForSubSectionAsync(section.IdRoot, section.SiteMinuteId, section.Id, subSection.Id).NoSync();

            var structureHelper = new MinuteStructureHelper(section, subSection, structureChanges);
            var elements = new List<MinuteElementVicPpsps>();

            foreach (var presta in prestataires)
            {
                var lot = await presta.GetLotAsync();
                var entreprise = await presta.GetEntrepriseAsync();

                var element = new MinuteElementVicPpsps(
                    IdFactory.CreateId(typeof(MinuteElementVicPpsps)), minuteInfos.ReportNumber, minuteInfos.Date)
                {
                    // Concatenating a null string gives an empty string, so a missing lot with
                    // company "X" yields " - X".
                    Content = lot?.Label + " - " + entreprise?.Nom
                };
                // Elements are recorded in assignment order; only the sorted structure pass below
                // decides their displayed position.
                elementsChanges.AddToEditedSectionElements(element, true);
                elements.Add(element);
            }

            int index = 0;
            foreach (var elem in elements.OrderBy(elem => elem.Content, new NaturalSortComparer()))
            {
                structureHelper.AddElement(elem, "Root", index);
                index++;
            }

            await elementsChanges.SaveForImport().NoSync();
            await structureChanges.SaveForImport().NoSync();
        }

        /// <summary>
        /// Keeps the first assignment seen for each (LotId, EntrepriseId) pair and preserves input
        /// order. The same lot with two different companies gives two entries. Each candidate is
        /// checked against the whole kept list, so n assignments can cost about n²/2 comparisons.
        /// </summary>
        public static async Task<IEnumerable<PrestataireModel>> GetDistinctLotsAsync(string siteId)
        {
            var prestataires = new List<PrestataireModel>();
            var allPrestataires = await AssignationsAccessor.GetPrestatairesByChantierAsync(siteId);

            foreach (var presta in allPrestataires)
            {
                if (!prestataires.Any(existing => existing.LotId == presta.LotId && existing.EntrepriseId == presta.EntrepriseId))
                {
                    prestataires.Add(presta);
                }
            }

            return prestataires;
        }


        /// <summary>
        /// The attachments section gets a single element sub-section.
        /// </summary>
        private static void InitializeSubSections(this AttachmentsNotes section)
        {
            section.SubSections.Add(new MinuteSubSectionWithElements(AttachmentsSubSectionId));
        }

        /// <summary>
        /// Dispatches on the runtime type of the section; a section matching none of the three
        /// cases is left with the sub-sections it already has.
        /// </summary>
        private static async Task InitializeSubSectionsAsync(this MinuteMultiSection section, SiteMinuteInfos siteMinuteInfos)
        {
            switch (section)
            {
                case SiteMinuteInfos minuteInfos:
                    InitializeSubSections(minuteInfos);
                    break;
                case GeneralNotes generalNotes:
                    await InitializeSubSectionsAsync(generalNotes, siteMinuteInfos);
                    break;
                case AttachmentsNotes attachmentsNotes:
                    InitializeSubSections(attachmentsNotes);
                    break;
            }
        }

        /// <summary>
        /// Writes one DTO for every section of the minute, with an id built by BuildIdForSection.
        /// For multi-sections, each sub-section is recorded as edited and as an Add at its list
        /// position, e.g. infos 0, roles presence 1, lots presence 2. A section that is not a
        /// MinuteMultiSection is saved with no sub-sections.
        /// </summary>
        private static async Task CreateNewMinuteSectionsDtosAsync(SiteMinute minute)
        {
            var sections = await minute.GetSectionsAsync().NoSync();
            foreach (var section in sections)
            {
                var sectionDto = new MinuteSectionDto(MinuteSectionDto.BuildIdForSection(section.Id), section.Id, minute.Id, section.Name, section.IsVisible);

                if(section is MinuteMultiSection multiSection)
                {
                    int index = 0;
                    foreach (var subSection in multiSection.SubSections)
                    {
                        sectionDto.AddToEditedSubSections(subSection, false);
                        sectionDto.AddToEditedStructure(subSection.Id, index, SectionStructureActions.Add);
                        index++;
                    }
                }

                await sectionDto.SaveForImport().NoSync();
            }
        }

        public static async Task<SiteMinute> CreateNewMinuteAsync(
            string siteId,
            string name,
            SiteMinuteTemplate template)
        {
            var minuteId = IdFactory.CreateId(typeof(SiteMinute));

            // The ids stored on the minute repeat the same prefix-plus-minuteId expressions used
            // to construct the sections, so the minute's references match the section ids.
            var newMinuteInfosId = SiteMinuteInfos.Prefix + minuteId;
            var newGeneralNotesId = GeneralNotes.Prefix + minuteId;
            var newRolesNotesId = RolesNotes.Prefix + minuteId;
            var newLotsNotesId = LotsNotes.Prefix + minuteId;
            var newAttachmentsNotesId = AttachmentsNotes.Prefix + minuteId;

            var siteMinuteInfos = new SiteMinuteInfos(SiteMinuteInfos.Prefix + minuteId, siteId, minuteId);

            var sections = new List<MinuteMultiSection>
            {
                siteMinuteInfos,
                new GeneralNotes(GeneralNotes.Prefix + minuteId, siteId, minuteId),
                new RolesNotes(RolesNotes.Prefix + minuteId, siteId, minuteId),
                new LotsNotes(LotsNotes.Prefix + minuteId, siteId, minuteId),
                new AttachmentsNotes(AttachmentsNotes.Prefix + minuteId, siteId, minuteId)
            };

            // Every section receives siteMinuteInfos, but only GeneralNotes reads it for the PPSPS
            // elements.
            await sections.ForEachAsync(async (section) =>
            {
                await InitializeSubSectionsAsync(section, siteMinuteInfos);
            });

            var newMinute = new SiteMinute(minuteId, siteId)
            {
                Name = name,
                AttachmentsNotesId = newAttachmentsNotesId,
                RolesNotesId = newRolesNotesId,
                LotsNotesId = newLotsNotesId,
                SiteMinuteInfosId = newMinuteInfosId,
                GeneralNotesId = newGeneralNotesId,
                CultureName = Translator.Language
            };

            // Sections are saved before the template step.
            await sections.ForEachAsync(async (section) =>
            {
                await section.Save();
            }).NoSync();

            // With a null template, the minute keeps its default sub-sections and no template id.
            if (template != null)
            {
                newMinute.SiteMinuteTemplateId = template.Id;
                await MinuteCreationWithTemplateHelper.InitializeSiteMinuteWithTemplateAsync(newMinute, template).NoSync();
            }

            // DTOs are built after the template step, so they list sub-sections as replaced by it,
            // e.g. general notes rebuilt from the template.
            await newMinute.Save().NoSync();
            await CreateNewMinuteSectionsDtosAsync(newMinute).NoSync();

            return newMinute;
        }
    }
}
