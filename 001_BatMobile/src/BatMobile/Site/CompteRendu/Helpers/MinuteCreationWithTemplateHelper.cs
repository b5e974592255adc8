/*
 * Copies a minute template onto a newly created minute. InitializeSiteMinuteWithTemplateAsync
 * loads the minute's five sections and its customization, plus the matching template parts. It
 * applies each part whose template is non-null, then saves all six parts. General notes
 * sub-sections are replaced wholesale by the template's. Roles, lots and attachments take their
 * visibility, and attachments also get their element sub-sections filled from the template's
 * single sub-section. Filling goes through PopulateSectionWithNotesTemplateAsync: it clones
 * elements under new ids, rebuilds the structure with those ids and records everything in the
 * sub-section's element and structure change sets, saved for import.
 */
using BatMobile.Database.Accessors;
using BatMobile.Skeleton.Save;
using BatMobile.Site.CompteRendu.Elements;
using BatMobile.Site.CompteRendu.Models.Customization;
using BatMobile.Site.CompteRendu.Models.Elements;
using BatMobile.Site.CompteRendu.Models.Section;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Site.CompteRendu.Synchronization;
using BatMobile.Site.CompteRendu.Templates;
using BatMobile.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Site.CompteRendu.Helpers
{
    public static class MinuteCreationWithTemplateHelper
    {
        /// <summary>
        /// Clears the existing sub-sections, default ones included, and rebuilds them in template
        /// order. Only template sub-sections of type MinuteSubSectionWithElements are carried over;
        /// any others are dropped. A blank or whitespace-only name becomes null, and each new
        /// sub-section keeps the template's id, so its change sets are looked up with that id.
        /// </summary>
        private static async Task InitializeGeneralNotesWithTemplateAsync(GeneralNotes generalNotes, GeneralNotesTemplate generalNotesTemplate)
        {
            generalNotes.IsVisible = generalNotesTemplate.IsVisible;
            generalNotes.SubSections.Clear();
            foreach (var subSectionTemplate in generalNotesTemplate.SubSections.OfType<MinuteSubSectionWithElements>())
            {
                var subSection = new MinuteSubSectionWithElements(subSectionTemplate.Id)
                {
                    Name = !string.IsNullOrWhiteSpace(subSectionTemplate.Name) ? subSectionTemplate.Name : null,
                    IsVisible = subSectionTemplate.IsVisible
                };
                var elementsChanges = await MinutesAccessor.GetOrCreateSubSectionElementsChangesForSubSectionAsync(generalNotes.IdRoot, generalNotes.SiteMinuteId, generalNotes.Id, subSection.Id).NoSync();
                var structureChanges = await MinutesAccessor.GetOrCreateSubSectionStructureChangesForSubSectionAsync(generalNotes.IdRoot, generalNotes.SiteMinuteId, generalNotes.Id, subSection.Id).NoSync();
                await PopulateSectionWithNotesTemplateAsync(subSection, subSectionTemplate, elementsChanges, structureChanges);

                generalNotes.SubSections.Add(subSection);
            }
        }

        /// <summary>
        /// Visibility is copied for any section. RolesNotes and LotsNotes get nothing more, while
        /// every other section has each of its element sub-sections filled with the same template
        /// sub-section's content.
        /// </summary>
        private static async Task InitializeSectionWithUniqueSubSectionTemplateAsync(MinuteMultiSection section, MinuteSectionWithUniqueSubSection sectionTemplate)
        {
            section.IsVisible = sectionTemplate.IsVisible;
            if (!(section is RolesNotes) && !(section is LotsNotes))
            {
                foreach (var subSection in section.SubSections.OfType<MinuteSubSectionWithElements>())
                {
                    await InitializeSubSectionFromSectionWithUniqueSubSectionTemplateAsync(section, sectionTemplate, subSection);
                }
            }
        }

        /// <summary>
        /// Resets both change sets first, so earlier pending changes for this sub-section are
        /// discarded. It then clones each template element with its report number set to the
        /// default and maps each template id to its clone's id. Finally it rebuilds the structure
        /// through that mapping before saving both change sets for import.
        /// </summary>
        private static async Task PopulateSectionWithNotesTemplateAsync(MinuteSubSectionWithElements subSection,
            MinuteSubSectionWithElements subSectionTemplate,
            SubSectionElementsChangesDto subSectionElementsChanges,
            SubSectionStructureChangesDto subSectionStructureChanges)
        {
            MinuteElementNote newNote;

            subSectionElementsChanges.Reset();
            subSectionStructureChanges.Reset();

            var idsMapping = new Dictionary<string, string>();

            foreach (var element in subSectionTemplate.Elements)
            {
                var newElement = element.Clone(false);
                newElement.ReportNumber = SiteMinuteInfos.DefaultReportNumber;

                if (element is MinuteElementNote note && newElement is MinuteElementNote newNote2)
                {
                    newNote = newNote2;

                    // Cloned picture ids are replaced: each template picture is loaded, copied
                    // into this minute, saved, and its new id added. Pictures that cannot be
                    // loaded or copied are dropped from the note.
                    newNote.Pictures.Clear();
                    foreach (var pictureId in note.Pictures)
                    {
                        var minutePicture = await LazySerialization.GetAsync<MinuteElementPictureTemplate>(pictureId);
                        if (minutePicture != null)
                        {
                            var newMinutePicture = await minutePicture.CloneInPictureAsync(subSectionElementsChanges.IdRoot, subSectionElementsChanges.MinuteId, newElement.ReportNumber).NoSync();
                            if (newMinutePicture != null)
                            {
                                await newMinutePicture.Save().NoSync();
                                newNote.Pictures.Add(newMinutePicture.Id);
                            }
                        }
                    }
                }

                subSection.Elements.Add(newElement);

                subSectionElementsChanges.AddToEditedSectionElements(newElement, true);

                // Template element ids must be unique, since Dictionary.Add throws on a repeated
                // key.
                idsMapping.Add(element.Id, newElement.Id);
            }


            subSection.Structure = new Dictionary<string, List<string>>();

            foreach (var structureTemplateElement in subSectionTemplate.Structure)
            {
                // For a "Root" key the || short-circuits and newId stays "Root". For other keys
                // TryGetValue overwrites it, and keys whose element was not cloned are skipped
                // with all their children.
                var newId = "Root";
                if (structureTemplateElement.Key == "Root" || idsMapping.TryGetValue(structureTemplateElement.Key, out newId))
                {
                    var newElements = new List<string>();
                    // Children without a cloned element are dropped. For example, Root: [a, x, b]
                    // with no element x becomes [a', b'] at indices 0 and 1.
                    foreach (var structureTemplateSubElement in structureTemplateElement.Value)
                    {
                        var newSubId = string.Empty;

                        if (idsMapping.TryGetValue(structureTemplateSubElement, out newSubId))
                        {
                            newElements.Add(newSubId);
                            // IndexOf returns the first match, so the index equals the position
                            // just added unless the same child id appears twice.
                            subSectionStructureChanges.AddToEditedStuctureChanges(newId, newSubId, newElements.IndexOf(newSubId), ElementStructureActions.Add);
                        }
                    }

                    subSection.Structure.Add(newId, newElements);
                }
            }

            await subSectionElementsChanges.SaveForImport().NoSync();
            await subSectionStructureChanges.SaveForImport().NoSync();
        }

        /// <summary>
        /// Copies the delay mode, the new-element background colour and the four penalty settings
        /// verbatim; all other customization fields keep their values.
        /// </summary>
        private static void InitializeMinuteCustomizationWithTemplate(MinuteCustomization minuteCustomization, MinuteCustomizationTemplate minuteCustomizationTemplate)
        {
            minuteCustomization.DelayMode = minuteCustomizationTemplate.DelayMode;
            minuteCustomization.NewElementsBackgroundColor = minuteCustomizationTemplate.NewElementsBackgroundColor;
            minuteCustomization.RolesCompaniesPenalties = minuteCustomizationTemplate.RolesCompaniesPenalties;
            minuteCustomization.RolesContactsPenalties = minuteCustomizationTemplate.RolesContactsPenalties;
            minuteCustomization.LotsCompaniesPenalties = minuteCustomizationTemplate.LotsCompaniesPenalties;
            minuteCustomization.LotsContactsPenalties = minuteCustomizationTemplate.LotsContactsPenalties;
        }

        /// <summary>
        /// Only the visibility of the two presence sub-sections is copied; the infos sub-section
        /// and any content are untouched.
        /// </summary>
        private static void InitializeSiteMinuteInfosWithTemplate(SiteMinuteInfos siteMinuteInfos, SiteMinuteInfosTemplate siteMinuteInfosTemplate)
        {
            siteMinuteInfos.RolesPresenceSubSection.IsVisible = siteMinuteInfosTemplate.RolesPresenceSubSection.IsVisible;
            siteMinuteInfos.LotsPresenceSubSection.IsVisible = siteMinuteInfosTemplate.LotsPresenceSubSection.IsVisible;
        }

        /// <summary>
        /// Gets or creates the sub-section's change sets, keyed by root, minute, section and
        /// sub-section ids, then fills the sub-section from sectionTemplate.SubSection.
        /// </summary>
        public static async Task InitializeSubSectionFromSectionWithUniqueSubSectionTemplateAsync(MinuteMultiSection section, MinuteSectionWithUniqueSubSection sectionTemplate, MinuteSubSectionWithElements subSection)
        {
            var elementsChanges = await MinutesAccessor.GetOrCreateSubSectionElementsChangesForSubSectionAsync(section.IdRoot, section.SiteMinuteId, section.Id, subSection.Id).NoSync();
            var structureChanges = await MinutesAccessor.GetOrCreateSubSectionStructureChangesForSubSectionAsync(section.IdRoot, section.SiteMinuteId, section.Id, subSection.Id).NoSync();
            await PopulateSectionWithNotesTemplateAsync(subSection, sectionTemplate.SubSection, elementsChanges, structureChanges);
        }

        /// <summary>
        /// Loads all six minute parts and all six template parts before changing anything. A null
        /// template part leaves its minute part unchanged, yet all six minute parts are saved at
        /// the end in a fixed order.
        /// </summary>
        public static async Task InitializeSiteMinuteWithTemplateAsync(this SiteMinute siteMinute, SiteMinuteTemplate template)
        {
            var siteMinuteInfos = await siteMinute.GetSiteMinuteInfosAsync().NoSync();
            var generalNotes = await siteMinute.GetGeneralNotesAsync().NoSync();
            var rolesNotes = await siteMinute.GetRolesNotesAsync().NoSync();
            var lotsNotes = await siteMinute.GetLotsNotesAsync().NoSync();
            var attachmentsNotes = await siteMinute.GetAttachmentsNotesAsync().NoSync();
            var minuteCustomization = await siteMinute.GetMinuteCustomizationAsync().NoSync();

            var siteMinuteInfosTemplate = await template.GetSiteMinuteInfosTemplateAsync().NoSync();
            var generalNotesTemplate = await template.GetGeneralNotesTemplateAsync().NoSync();
            var rolesNotesTemplate = await template.GetRolesNotesTemplateAsync().NoSync();
            var lotsNotesTemplate = await template.GetLotsNotesTemplateAsync().NoSync();
            var attachmentsNotesTemplate = await template.GetAttachmentsNoteTemplatesAsync().NoSync();
            var minuteCustomizationTemplate = await template.GetMinuteCustomizationTemplateAsync().NoSync();

            if (siteMinuteInfosTemplate != null)
            {
                InitializeSiteMinuteInfosWithTemplate(siteMinuteInfos, siteMinuteInfosTemplate);
            }

            if (minuteCustomizationTemplate != null)
            {
                InitializeMinuteCustomizationWithTemplate(minuteCustomization, minuteCustomizationTemplate);
            }

            if (generalNotesTemplate != null)
            {
                await InitializeGeneralNotesWithTemplateAsync(generalNotes, generalNotesTemplate);
            }

            if (rolesNotesTemplate != null)
            {
                await InitializeSectionWithUniqueSubSectionTemplateAsync(rolesNotes, rolesNotesTemplate);
            }

            if (lotsNotesTemplate != null)
            {
                await InitializeSectionWithUniqueSubSectionTemplateAsync(lotsNotes, lotsNotesTemplate);
            }

            if (attachmentsNotesTemplate != null)
            {
                await InitializeSectionWithUniqueSubSectionTemplateAsync(attachmentsNotes, attachmentsNotesTemplate);
            }

            await siteMinuteInfos.Save().NoSync();
            await generalNotes.Save().NoSync();
            await rolesNotes.Save().NoSync();
            await lotsNotes.Save().NoSync();
            await attachmentsNotes.Save().NoSync();
            await minuteCustomization.Save().NoSync();
        }
    }
}
