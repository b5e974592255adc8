/*
 * Extension methods that translate between the flags and tag lists stored on a
 * SiteMinuteReportOptionsTemplate and lists of export-option enum values, covering file formats,
 * report types, page settings, sections, elements, column options and compression. Most groups
 * follow one pattern: a private switch maps one enum value to its template flag, a GetAvailable
 * method lists the candidate values, the GetSelected method keeps the available values whose flag
 * is set, and ImportOptionInTemplate writes the flags back from view-model selections. Sections
 * also depend on a SiteMinute, so only sections that are both visible in the minute and flagged in
 * the template count as selected. Column options are stored as string tags per section and matched
 * against each option's tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Export.Options;
using BatMobile.Site.CompteRendu.Export.Options;
using BatMobile.Site.CompteRendu.Models.Customization;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Skeleton.Utils;
using BatMobile.Utils;

namespace BatMobile.Site.CompteRendu.Export
{
    using Section = BatMobile.Site.CompteRendu.Export.Options.Section;

    public static class SiteMinuteOptionsHelper
    {
        #region ReportFileFormat

        /// <summary>
        /// Word and PDF are the only formats with a flag, so any other format returns false and can
        /// never be reported as selected.
        /// </summary>
        private static bool IsReportFileFormatSelected(this SiteMinuteReportOptionsTemplate template, ReportFileFormat reportFileFormat)
        {
            switch (reportFileFormat)
            {
                case ReportFileFormat.Word:
                    return template.Word;
                case ReportFileFormat.PDF:
                    return template.PDF;
            }

            return false;
        }

        /// <summary>
        /// The result is never empty. If both flags are false, Word is added as a fallback, so a
        /// template with Word = false and PDF = false still yields [Word]. The ToList call is
        /// needed so that Add can be used.
        /// </summary>
        public static IEnumerable<ReportFileFormat> GetSelectedReportFileFormats(this SiteMinuteReportOptionsTemplate template)
        {
            var reportFileFormats = GetAvailableReportFileFormats().Where(r => template.IsReportFileFormatSelected(r)).ToList();

            if (!reportFileFormats.Any())
            {
                reportFileFormats.Add(ReportFileFormat.Word);
            }

            return reportFileFormats;
        }

        /// <summary>
        /// The values follow the enum's value order, with CSV and Excel removed. Any other format
        /// added to the enum would show up as available, but IsReportFileFormatSelected would never
        /// report it as selected.
        /// </summary>
        public static IEnumerable<ReportFileFormat> GetAvailableReportFileFormats() => Enum.GetValues(typeof(ReportFileFormat)).Cast<ReportFileFormat>().Except(new List<ReportFileFormat> { ReportFileFormat.CSV, ReportFileFormat.Excel });


        /// <summary>
        /// Both flags are overwritten, so a format missing from selectedOptions is cleared. An
        /// empty sequence clears both, and GetSelectedReportFileFormats then falls back to Word.
        /// Duplicate entries have no effect because only presence is tested.
        /// </summary>
        public static void ImportOptionInTemplate(this SiteMinuteReportOptionsTemplate template, IEnumerable<ReportFileFormatViewModel> selectedOptions)
        {
            template.Word = selectedOptions.Any(so => so.ReportFileFormat == ReportFileFormat.Word);
            template.PDF = selectedOptions.Any(so => so.ReportFileFormat == ReportFileFormat.PDF);
        }

        #endregion


        #region ReportType

        /// <summary>
        /// The flag names differ from the enum names: LotRoleGroup is read from ByLot and
        /// EntrepriseGroup from ByCompanies.
        /// </summary>
        private static bool IsReportTypeSelected(this SiteMinuteReportOptionsTemplate template, ReportType type)
        {
            switch (type)
            {
                case ReportType.Full:
                    return template.Full;
                case ReportType.LotRoleGroup:
                    return template.ByLot;
                case ReportType.EntrepriseGroup:
                    return template.ByCompanies;
                default:
                    return false;
            }
        }

        /// <summary>
        /// This is a fixed list, not read from the enum, so the selection order is always Full,
        /// EntrepriseGroup, LotRoleGroup. Unlike file formats, there is no fallback, so the
        /// selected list can be empty.
        /// </summary>
        public static IEnumerable<ReportType> GetAvailableReportTypes() => new List<ReportType> { ReportType.Full, ReportType.EntrepriseGroup, ReportType.LotRoleGroup };

        public static IEnumerable<ReportType> GetSelectedReportTypes(this SiteMinuteReportOptionsTemplate template)
        {
            return GetAvailableReportTypes().Where(rt => template.IsReportTypeSelected(rt)).ToList();
        }

        /// <summary>
        /// All three flags are overwritten. A report type that is not in selectedOptions is cleared
        /// even if it was set before.
        /// </summary>
        public static void ImportOptionInTemplate(this SiteMinuteReportOptionsTemplate template, IEnumerable<ReportTypeViewModel> selectedOptions)
        {
            template.Full = selectedOptions.Any(so => so.ReportType == ReportType.Full);
            template.ByLot = selectedOptions.Any(so => so.ReportType == ReportType.LotRoleGroup);
            template.ByCompanies = selectedOptions.Any(so => so.ReportType == ReportType.EntrepriseGroup);
        }

        #endregion


        #region PageSetting

        /// <summary>
        /// Only PageBreaks and EmptySections have flags. Any other PageSetting value reads as not
        /// selected.
        /// </summary>
        private static bool IsPageSettingSelected(this SiteMinuteReportOptionsTemplate template, PageSetting pageSetting)
        {
            switch (pageSetting)
            {
                case PageSetting.PageBreaks:
                    return template.PageBreak;
                case PageSetting.EmptySections:
                    return template.EmptySections;
            }

            return false;
        }

        /// <summary>
        /// Every PageSetting value is offered, in enum value order.
        /// </summary>
        public static IEnumerable<PageSetting> GetAvailablePageSettings() => Enum.GetValues(typeof(PageSetting)).Cast<PageSetting>().ToList();

        public static IEnumerable<PageSetting> GetSelectedPageSettings(this SiteMinuteReportOptionsTemplate template)
        {
            return GetAvailablePageSettings().Where(ps => template.IsPageSettingSelected(ps)).ToList();
        }

        /// <summary>
        /// Both flags are rewritten from scratch, so an empty sequence turns off page breaks and
        /// empty sections.
        /// </summary>
        public static void ImportOptionInTemplate(this SiteMinuteReportOptionsTemplate template, IEnumerable<PageSettingViewModel> selectedOptions)
        {
            template.PageBreak = selectedOptions.Any(pb => pb.Setting == PageSetting.PageBreaks);
            template.EmptySections = selectedOptions.Any(pb => pb.Setting == PageSetting.EmptySections);
        }

        #endregion


        #region Sections

        /// <summary>
        /// A note section is available only when the minute returns a non-null notes object whose
        /// IsVisible is true. Because of the null-conditional with == true, a null result counts as
        /// unavailable. Each call awaits one lookup on the minute for the section being tested.
        /// </summary>
        private static async Task<bool> IsSectionAvailableAsync(this Section section, SiteMinute minute)
        {
            switch (section)
            {
                case Section.General:
                    return (await minute.GetGeneralNotesAsync().NoSync())?.IsVisible == true;
                case Section.Coordination:
                    return (await minute.GetRolesNotesAsync().NoSync())?.IsVisible == true;
                case Section.SuiviLot:
                    return (await minute.GetLotsNotesAsync().NoSync())?.IsVisible == true;
                case Section.Annexes:
                    return (await minute.GetAttachmentsNotesAsync().NoSync())?.IsVisible == true;
                case Section.Presences:
                    SiteMinuteInfos siteMinuteInfos = await minute.GetSiteMinuteInfosAsync().NoSync();
                    // With a multi-section, Presences is available when either the roles or the
                    // lots presence sub-section is visible; only both hidden hide the whole
                    // section.
                    if (siteMinuteInfos is MinuteMultiSection multiSectionTemp)
                    {
                        // The sub-sections are looked up by these exact names. A null result makes
                        // that side count as hidden.
                        MinuteSubSection fromRolesSection = multiSectionTemp.GetSubSection("RolesPresenceSubSection");
                        MinuteSubSection fromLotsection = multiSectionTemp.GetSubSection("LotsPresenceSubSection");

                        return fromRolesSection?.IsVisible == true || fromLotsection?.IsVisible == true;
                    }
                    // For presence infos that are not a multi-section, the object's own visibility
                    // decides, and null infos mean the section is unavailable.
                    return siteMinuteInfos?.IsVisible == true;
                // NextReunion, FrontPage and any Section value not listed above are always
                // available, whatever the minute contains.
                case Section.NextReunion:
                case Section.FrontPage:
                default:
                    return true;
            }
        }

        /// <summary>
        /// Several flag names differ from the enum names: NextReunion reads NextMinute, General
        /// reads GeneralNotes, Coordination reads RolesNotes, SuiviLot reads LotsNotes and Annexes
        /// reads AttachmentsNotes.
        /// </summary>
        private static bool IsSectionSelected(this SiteMinuteReportOptionsTemplate template, Section section)
        {
            switch (section)
            {
                case Section.FrontPage:
                    return template.FrontPage;
                case Section.NextReunion:
                    return template.NextMinute;
                case Section.Presences:
                    return template.Presences;
                case Section.General:
                    return template.GeneralNotes;
                case Section.Coordination:
                    return template.RolesNotes;
                case Section.SuiviLot:
                    return template.LotsNotes;
                case Section.Annexes:
                    return template.AttachmentsNotes;
            }

            return false;
        }

        /// <summary>
        /// Every Section value is tested against the minute through the async predicate, and only
        /// those whose visibility check returns true are kept.
        /// </summary>
        public static async Task<IEnumerable<Section>> GetAvailableSectionsAsync(SiteMinute siteMinute)
        {
            var sections = Enum.GetValues(typeof(Section)).Cast<Section>().ToList();
            var availableSections =  await sections.WhereAsync(async section => await section.IsSectionAvailableAsync(siteMinute));

            return availableSections;
        }

        /// <summary>
        /// A section is returned only if it is both available and flagged. For example, if
        /// Presences is flagged but both presence sub-sections are hidden, Presences is left out.
        /// Front page and next reunion depend only on their flags.
        /// </summary>
        public static async Task<IEnumerable<Section>> GetSelectedSectionsAsync(this SiteMinuteReportOptionsTemplate template, SiteMinute siteMinute)
        {
            return (await GetAvailableSectionsAsync(siteMinute)).Where(s => template.IsSectionSelected(s)).ToList();
        }

        /// <summary>
        /// All seven section flags are overwritten, using the same enum-to-flag pairing as
        /// IsSectionSelected.
        /// </summary>
        public static void ImportOptionInTemplate(this SiteMinuteReportOptionsTemplate template, IEnumerable<SectionViewModel> selectedOptions)
        {
            template.FrontPage = selectedOptions.Any(so => so.Section == Section.FrontPage);
            template.NextMinute = selectedOptions.Any(so => so.Section == Section.NextReunion);
            template.Presences = selectedOptions.Any(so => so.Section == Section.Presences);
            template.GeneralNotes = selectedOptions.Any(so => so.Section == Section.General);
            template.RolesNotes = selectedOptions.Any(so => so.Section == Section.Coordination);
            template.LotsNotes = selectedOptions.Any(so => so.Section == Section.SuiviLot);
            template.AttachmentsNotes = selectedOptions.Any(so => so.Section == Section.Annexes);
        }

        #endregion


        #region Compression

        /// <summary>
        /// The stored compression is returned as is. This group has no available list and no import
        /// method.
        /// </summary>
        public static Compression GetSelectedCompression(this SiteMinuteReportOptionsTemplate template)
        {
            return template.ImageCompression;
        }

        #endregion


        #region Elements

        /// <summary>
        /// Each element maps to one note flag, and any Element value not listed reads as not
        /// selected.
        /// </summary>
        private static bool IsElementSelected(this SiteMinuteReportOptionsTemplate template, Element element)
        {
            switch (element)
            {
                case Element.TaskToDo:
                    return template.ToDoNotes;
                case Element.TaskDoing:
                    return template.InProgressNotes;
                case Element.TaskDone:
                    return template.DoneNotes;
                case Element.Note:
                    return template.Notes;
            }

            return false;
        }

        /// <summary>
        /// Every Element value is offered, in enum value order.
        /// </summary>
        public static IEnumerable<Element> GetAvailableElements() => Enum.GetValues(typeof(Element)).Cast<Element>().ToList();

        public static IEnumerable<Element> GetSelectedElements(this SiteMinuteReportOptionsTemplate template)
        {
            return GetAvailableElements().Where(e => template.IsElementSelected(e)).ToList();
        }

        /// <summary>
        /// All four element flags are overwritten. Omitting an element from selectedOptions turns
        /// off its notes in the export.
        /// </summary>
        public static void ImportOptionInTemplate(this SiteMinuteReportOptionsTemplate template, IEnumerable<ElementViewModel> selectedOptions)
        {
            template.ToDoNotes = selectedOptions.Any(e => e.Element == Element.TaskToDo);
            template.InProgressNotes = selectedOptions.Any(e => e.Element == Element.TaskDoing);
            template.DoneNotes = selectedOptions.Any(e => e.Element == Element.TaskDone);
            template.Notes = selectedOptions.Any(e => e.Element == Element.Note);
        }

        #endregion


        #region NotesColumnOptions

        /// <summary>
        /// Only the four note sections have a tag list. FrontPage, NextReunion, Presences and any
        /// other value yield null.
        /// </summary>
        private static IEnumerable<string> GetSectionOptionsTags(this SiteMinuteReportOptionsTemplate template, Section section)
        {
            switch (section)
            {
                case Section.General:
                    return template.GeneralNotesColumnOptions;
                case Section.Coordination:
                    return template.RolesNotesColumnOptions;
                case Section.SuiviLot:
                    return template.LotsNotesColumnOptions;
                case Section.Annexes:
                    return template.AttachmentsNotesColumnOptions;
            }

            return null;
        }

        /// <summary>
        /// Callers must pass one of the four note sections, because the others have no tag list to
        /// search. An option is selected when its tag string is stored in that section's list.
        /// </summary>
        public static bool IsColumnOptionSelected(this SiteMinuteReportOptionsTemplate template, Section section, NotesColumnOption option)
        {
            IEnumerable<string> columnOptionsTags = template.GetSectionOptionsTags(section);
            return columnOptionsTags.Contains(option.GetNotesColumnTag());
        }

        /// <summary>
        /// Skip(1) drops the first member in Enum.GetValues order, which sorts by underlying value,
        /// so that member is never offered or reported as selected.
        /// </summary>
        public static IEnumerable<NotesColumnOption> GetAvailableNotesColumnOptions()
        {
            return Enum.GetValues(typeof(NotesColumnOption))
                        .Cast<NotesColumnOption>()
                        .Skip(1)
                        .ToList();
        }

        /// <summary>
        /// Each available option is tested against the same section's tag list. The section must
        /// therefore satisfy the precondition of IsColumnOptionSelected.
        /// </summary>
        public static IEnumerable<NotesColumnOption> GetSelectedColumnOptions(this SiteMinuteReportOptionsTemplate template, Section section)
        {
            return GetAvailableNotesColumnOptions().Where(at => template.IsColumnOptionSelected(section, at)).ToList();
        }

        #endregion


        #region PresencesColumnOptions

        /// <summary>
        /// Intervenants reads the roles tag list and Prestataires reads the lots tag list. Any
        /// other PresencesSection value yields null.
        /// </summary>
        private static IEnumerable<string> GetPresencesSectionOptionsTags(this SiteMinuteReportOptionsTemplate template, PresencesSection section)
        {
            switch (section)
            {
                case PresencesSection.Intervenants:
                    return template.RolesPresencesColumnOptions;
                case PresencesSection.Prestataires:
                    return template.LotsPresencesColumnOptions;
            }

            return null;
        }

        /// <summary>
        /// Only the two penalty columns depend on the minute's customization: Intervenants reads
        /// the Roles flags and any other section reads the Lots flags. Every other option is always
        /// displayable. GetSelectedPresencesColumnOptions does not call this method, so callers
        /// must combine the two checks themselves.
        /// </summary>
        public static async Task<bool> IsPresenceColumnOptionDisplayableAsync(this PresencesColumnOption option, PresencesSection section, SiteMinute siteMinute)
        {
            MinuteCustomization minuteCustomization = await siteMinute.GetMinuteCustomizationAsync().NoSync();

            switch (option)
            {
                case PresencesColumnOption.Penalite:
                    return section == PresencesSection.Intervenants ? minuteCustomization.RolesContactsPenalties : minuteCustomization.LotsContactsPenalties;
                case PresencesColumnOption.PenaliteEntreprise:
                    return section == PresencesSection.Intervenants ? minuteCustomization.RolesCompaniesPenalties : minuteCustomization.LotsCompaniesPenalties;
                default:
                    return true;
            }
        }

        /// <summary>
        /// The section must be Intervenants or Prestataires, the only ones with a stored tag list.
        /// Matching compares the option's presence tag string with the stored tags.
        /// </summary>
        public static bool IsPresencesColumnOptionSelected(this SiteMinuteReportOptionsTemplate template, PresencesSection section, PresencesColumnOption option)
        {
            IEnumerable<string> columnOptionsTags = template.GetPresencesSectionOptionsTags(section);
            return columnOptionsTags.Contains(option.GetPresencesColumnTag());
        }

        /// <summary>
        /// Skip(2) drops the two lowest-valued members in Enum.GetValues order. Those two can never
        /// be offered or selected.
        /// </summary>
        public static IEnumerable<PresencesColumnOption> GetAvailablePresencesColumnOptions()
        {
            return Enum.GetValues(typeof(PresencesColumnOption))
                        .Cast<PresencesColumnOption>()
                        .Skip(2)
                        .ToList();
        }

        /// <summary>
        /// The selection keeps the available-option order and ignores whether the minute's
        /// customization allows the penalty columns.
        /// </summary>
        public static IEnumerable<PresencesColumnOption> GetSelectedPresencesColumnOptions(this SiteMinuteReportOptionsTemplate template, PresencesSection section)
        {
            return GetAvailablePresencesColumnOptions().Where(at => template.IsPresencesColumnOptionSelected(section, at)).ToList();
        }

        #endregion
    }
}
