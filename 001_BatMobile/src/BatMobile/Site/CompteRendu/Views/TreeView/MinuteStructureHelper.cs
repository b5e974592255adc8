/*
 * Keeps a sub-section's element tree and its change log in step. AddElement and RemoveElement edit
 * the parent-to-children id map and the flat element list together, and log each edit in the
 * structure-changes object. Save persists the section and that log, first attaching the
 * sub-section to its section if it is missing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.Site.CompteRendu.Elements;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Site.CompteRendu.Synchronization;
using BatMobile.Utils;

namespace BatMobile.Site.CompteRendu.Views.TreeView
{
    public class MinuteStructureHelper
    {
        public const string RootKey = "Root";
        private MinuteMultiSection _section;
        private MinuteSubSectionWithElements _subSection;
        private SubSectionStructureChangesDto _structureChanges;

        public MinuteStructureHelper(
            MinuteMultiSection section,
            MinuteSubSectionWithElements subSection,
            SubSectionStructureChangesDto structureChanges)
        {
            _section = section;
            _subSection = subSection;
            _structureChanges = structureChanges;
        }

        public async Task Save()
        {
            // A sub-section not yet in the section is logged as a structure Add at position 0 and
            // saved for import. It then joins the section's list, so later Save calls skip this
            // block.
            if (!_section.SubSections.Contains(_subSection))
            {
                var minuteSectionDto = await MinutesAccessor.GetOrCreateMinuteSectionDtoForSectionAsync(
                    _section.SiteMinuteId,
                    _section.Id,
                    _section.Name,
                    _subSection.IsVisible
                ).NoSync();

                minuteSectionDto.AddToEditedSubSections(_subSection, true);
                minuteSectionDto.AddToEditedStructure(_subSection.Id, 0, SectionStructureActions.Add);
                await minuteSectionDto.SaveForImport().NoSync();
                _section.SubSections.Add(_subSection);
            }

            await _section.Save().NoSync();
            await _structureChanges.SaveForImport().NoSync();
        }

        public void AddElement(MinuteElementBase element, string parentId, int index)
        {
            if (!_subSection.Structure.ContainsKey(parentId))
            {
                _subSection.Structure.Add(parentId, new List<string>());
            }

            var struc = _subSection.Structure.First(kvp => kvp.Key == parentId).Value;
            // The index is clamped to the list length: with three children, index 5 inserts at
            // position 3, while the change log still receives 5.
            struc.Insert(index > struc.Count ? struc.Count : index, element.Id);
            _subSection.Elements.Add(element);

            _structureChanges.AddToEditedStuctureChanges(parentId, element.Id, index, ElementStructureActions.Add);
        }

        public void RemoveElement(MinuteElementBase element)
        {
            var entry = _subSection.Structure.FirstOrDefault(kvp => kvp.Value.Contains(element.Id));
            // When no parent list holds the id, FirstOrDefault yields a pair with a null list. The
            // position is read before removal so the log records where the element was.
            if (entry.Value != null)
            {
                var index = entry.Value.IndexOf(element.Id);
                entry.Value.Remove(element.Id);
                _structureChanges.AddToEditedStuctureChanges(entry.Key, element.Id, index, ElementStructureActions.Remove);
            }

            // The element is dropped from the flat list even when no parent list referenced it.
            _subSection.Elements.RemoveAll(elem => elem.Id == element.Id);
        }
    }
}
