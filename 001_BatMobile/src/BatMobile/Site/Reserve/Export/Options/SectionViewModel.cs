/*
 * Links report sections to template flags, report context and the view models that list them.
 * GetAvailableSections walks every Section value and keeps those allowed for the report and access
 * service; GetSelectedSections filters that list further by the template's flags.
 * GetAvailableSectionsViewModel groups the two photo sections into one SubSectionsViewModel and
 * orders entries by enum value. ImportOptionInTemplate writes the flags back, and the view models'
 * ToString supplies the displayed wording.
 */
using BatMobile.Export.Options;
using BatMobile.SDK.Utils;
using BatMobile.Wording;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BatMobile.Site.Reserve.Export.Options
{
    public static class SectionExtensions
    {
        // -------- Selection dans un modèle --------
        static bool IsSectionSelected(this ReportOptionsTemplateModel template, Section section)
        {
            // Section.Photos reads PhotosDefectsSubSection, not the Photos flag. Unmapped sections
            // count as unselected.
            switch (section)
            {
                case Section.FrontPage: return template.FrontPage;
                case Section.Intervenants: return template.Intervenants;
                case Section.Grilles: return template.Grilles;
                case Section.Table: return template.Table;
                case Section.Photos: return template.PhotosDefectsSubSection;
                case Section.CorrectionPhotos: return template.PhotosCorrectionSubSection;
                case Section.CommentPhotos: return template.CommentPhotos;
                case Section.Quitus: return template.Quitus;
                case Section.Plans: return template.Plans;
                case Section.Contacts: return template.Contacts;
            }
            return false;
        }

        // -------- Disponibilité selon contexte --------
        static bool IsSectionCompatibleWithReportContext(this Section section, Report report, IAccessService accessService)
        {
            switch (section)
            {
                // FrontPage and Table are withheld only from FicheReserve.
                case Section.FrontPage:
                case Section.Table:
                    return report != Report.FicheReserve;
                case Section.Grilles:
                case Section.CommentPhotos:
                    // This tests the concrete access service type, so any other service, including
                    // null, hides these sections.
                    return accessService is GDC.GdcReserveAccessService;
                case Section.Intervenants:
                    // Intervenants is dropped for OBVOBEX-restricted reports and for reception and
                    // sheet reports.
                    return !report.IsObvobexRestricted()
                        && report.NotIn(Report.PVReception, Report.PVReceptionLot, Report.FicheReserve);
                case Section.Contacts:
                    // For FicheReserve, Contacts is kept only under the OBVOBEX access service.
                    return report.NotIn(Report.PVReception, Report.PVReceptionLot, Report.FicheReserve)
                        || (report == Report.FicheReserve && accessService is OBVOBEX.ObvobexReserveAccessService);
                // Sections with no case, such as Photos, CorrectionPhotos, Quitus and Plans, are
                // available for every report.
                default:
                    return true;
            }
        }

        public static string ValueToString(this Section section)
        {
            switch (section)
            {
                case Section.FrontPage: return Business.sectionFrontPage;
                case Section.Intervenants: return Business.sectionsEntreprises;
                case Section.Grilles: return Business.sectionGrilles;
                case Section.Table: return Business.sectionTable;
                case Section.Photos: return Business.sectionDefectPhotos;
                case Section.CorrectionPhotos: return Business.sectionCorrectionPhotos;
                case Section.CommentPhotos: return Business.sectionControlPointPhotos;
                case Section.Quitus: return Business.quitus;
                case Section.Plans: return Business.sectionPlans;
                case Section.Contacts: return Business.sectionContacts;
            }
            // An unmapped section displays as an empty string.
            return string.Empty;
        }

        public static int GetSectionViewModelIndex(this ISectionViewModel iSectionVM)
        {
            switch (iSectionVM)
            {
                // The index is the enum's underlying int, and it sets the display order.
                case SectionViewModel svm: return (int)svm.Section;
                // Pour une sous-section, on retourne l'index de la première section enfant.
                // On suppose qu'une sous-section ne peut pas être vide.
                case SubSectionsViewModel ssvm: return (int)ssvm.FirstOrDefault().Section;
            }
            // Any other ISectionViewModel sorts with index 0.
            return 0;
        }

        // -------- ViewModel conversion --------

        public static SectionViewModel ToViewModel(this Section section) => new SectionViewModel(section);

        /// <summary>
        /// Order follows GetAvailableSections, meaning ascending enum value.
        /// </summary>
        public static IEnumerable<Section> GetSelectedSections(this ReportOptionsTemplateModel template, Report report, IAccessService accessService) => GetAvailableSections(report, accessService)
           .Where(s => template.IsSectionSelected(s))
           .ToList();

        /// <summary>
        /// Enum.GetValues returns the values sorted by underlying value, so the list is in enum
        /// order.
        /// </summary>
        public static List<Section> GetAvailableSections(Report report, IAccessService accessService) =>
            (from sec in Enum.GetValues(typeof(Section)).Cast<Section>()
             where sec.IsSectionCompatibleWithReportContext(report, accessService)
             select sec).ToList();

        /// <summary>
        /// Récupère toutes les sections disponibles avec la gestion des sous-sections.
        /// </summary>
        public static IEnumerable<ISectionViewModel> GetAvailableSectionsViewModel(this Report report, IAccessService accessService)
        {
            // The list is built fresh on every call, so the Remove calls below affect no other
            // caller.
            var availableSections = GetAvailableSections(report, accessService);
            var availableSectionsVM = new List<ISectionViewModel>();

            // Gestion des sous-sections (ici, il s'agit de "Photos" qui comporte les sous-sections "Photos" et "CorrectionPhotos")
            if (availableSections.Remove(Section.Photos) && availableSections.Remove(Section.CorrectionPhotos))
            {
                // The group is added only when both photo sections were in the list. Because of
                // &&, the second Remove runs only after the first has succeeded.
                availableSectionsVM.Add(new SubSectionsViewModel(Business.photos, new List<Section> { Section.Photos, Section.CorrectionPhotos }.Select(section => section.ToViewModel())));
            }

            // Every remaining section becomes a single entry.
            availableSectionsVM.AddRange(availableSections.Select(bs => bs.ToViewModel()));
            // The group sorts at the enum value of Section.Photos, its first child.
            return availableSectionsVM.OrderBy(s => s.GetSectionViewModelIndex()).ToList();
        }

        /// <summary>
        /// Unlike the other ImportOptionInTemplate overloads, this is not an extension method.
        /// Every section flag is overwritten, so sections absent from selectedOptions are switched
        /// off.
        /// </summary>
        public static void ImportOptionInTemplate(ReportOptionsTemplateModel template, IEnumerable<SectionViewModel> selectedOptions)
        {
            template.FrontPage = selectedOptions.Any(so => so.Section == Section.FrontPage);
            template.Intervenants = selectedOptions.Any(so => so.Section == Section.Intervenants);
            template.Grilles = selectedOptions.Any(so => so.Section == Section.Grilles);
            template.Table = selectedOptions.Any(so => so.Section == Section.Table);
            template.PhotosDefectsSubSection = selectedOptions.Any(so => so.Section == Section.Photos);
            template.PhotosCorrectionSubSection = selectedOptions.Any(so => so.Section == Section.CorrectionPhotos);
            template.CommentPhotos = selectedOptions.Any(so => so.Section == Section.CommentPhotos);
            template.Quitus = selectedOptions.Any(so => so.Section == Section.Quitus);
            template.Plans = selectedOptions.Any(so => so.Section == Section.Plans);
            template.Contacts = selectedOptions.Any(so => so.Section == Section.Contacts);
        }
    }

    /// <summary>
    /// Liste qui s'affiche comme un item uniquement.
    /// </summary>
    public class SubSectionsViewModel : List<SectionViewModel>, ISectionViewModel
    {
        /// <summary>
        /// Shown in place of the children, through ToString.
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// Copies the child view models into this list.
        /// </summary>
        public SubSectionsViewModel(string title, IEnumerable<SectionViewModel> subSections) :
            base(subSections)
        {
            Title = title;
        }

        public override string ToString() => Title;
    }

    public class SectionViewModel : ISectionViewModel
    {
        public Section Section { get; set; }
        public SectionViewModel(Section section)
        {
            Section = section;
        }

        /// <summary>
        /// Display text comes from ValueToString, so an unmapped section shows as empty.
        /// </summary>
        public override string ToString() => Section.ValueToString();
    }
}
