/*
 * Records edits to the sub-sections of one general-notes section until they are saved. LoadVMAsync
 * must run first: it stores the section, keeps clones of its sub-sections for later comparison,
 * wraps each in a view model, and then subscribes to collection changes. The commands create,
 * delete, edit and toggle sub-sections. Edits and toggles go into an edited list, while collection
 * inserts and removals are recorded as positioned moves and removals. SaveIfNeeded writes the new
 * sub-section list to the section, refreshes the serialization cache, and turns the recorded lists
 * into change entries on the section's DTO.
 */
using BatMobile.Database.Accessors;
using BatMobile.Site.CompteRendu.Models.Section;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Site.CompteRendu.Synchronization;
using BatMobile.Site.CompteRendu.Views.Sections;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Site.CompteRendu.Views.Settings.Tabs.General
{
    public class MinuteGeneralSettingsViewModel : ObservableObject
    {
        bool _isLoaded;

        GeneralNotes _generalSection;
        /// <summary>
        /// Deferred query over the list read at load time; each call to IsSubSectionNew enumerates
        /// it again and clones again.
        /// </summary>
        IEnumerable<MinuteSubSection> _initialSubSections;

        // Is true if something changed and so that we need a save
        bool _hasChanged;

        // Lists of edited/created subsections (to store modification)
        List<MinuteSubSectionViewModel> _editedSubSections;
        List<MinuteSubSectionViewModel> _removedSubSections;
        /// <summary>
        /// Each collection insert appends an entry here, without a duplicate check, so one
        /// sub-section can carry several positions; all are replayed in order at save.
        /// </summary>
        List<(MinuteSubSectionViewModel subSection, int structurePosition)> _movedSubSections;

        /// <summary>
        /// Raised with null arguments on every HasChanged set, including a set to false.
        /// </summary>
        public event EventHandler DataChanged;

        public ObservableCollection<MinuteSubSectionViewModel> SubSections { get; private set; }
        public MutexAsyncCommand CreateSousSectionCommmand { get; private set; }
        public Command<MinuteSubSectionViewModel> SwitchVisibilityCommand { get; private set; }
        public MutexAsyncCommand<MinuteSubSectionViewModel> DeleteSectionCommmand { get; private set; }
        public MutexAsyncCommand<MinuteSubSectionViewModel> EditSectionCommand { get; private set; }

        /// <summary>
        /// Held in a field so the weak handler is not collected while this view model lives.
        /// </summary>
        WeakEventHandler<NotifyCollectionChangedEventArgs> _sectionsCollectionChanged;
        /// <summary>
        /// The setter notifies and raises DataChanged even when the value does not change.
        /// </summary>
        public bool HasChanged
        {
            get => _hasChanged;
            set {
                _hasChanged = value;
                OnPropertyChanged(nameof(HasChanged));
                DataChanged?.Invoke(this, null);
            }
        }

        public MinuteGeneralSettingsViewModel()
        {
            CreateSousSectionCommmand = new MutexAsyncCommand(CreateSousSectionAsync);
            DeleteSectionCommmand = new MutexAsyncCommand<MinuteSubSectionViewModel>(DeleteSection);
            EditSectionCommand = new MutexAsyncCommand<MinuteSubSectionViewModel>(EditSectionAsync);
            SwitchVisibilityCommand = new Command<MinuteSubSectionViewModel>(SwitchVisibility);

            _editedSubSections = new List<MinuteSubSectionViewModel>();
            _removedSubSections = new List<MinuteSubSectionViewModel>();
            _movedSubSections = new List<(MinuteSubSectionViewModel subSection, int structurePosition)>();

            SubSections = new ObservableCollection<MinuteSubSectionViewModel>();
            // the assignment to _sectionsCollectionChanged is only to keep the weakeventhandler alive
            _sectionsCollectionChanged = new WeakEventHandler<NotifyCollectionChangedEventArgs>(OnSectionsCollectionChanged);
        }

        /// <summary>
        /// A sub-section counts as new if its Id was not among the sub-sections at load time, or if
        /// the stored DTO already lists that Id as locally added.
        /// </summary>
        bool IsSubSectionNew(MinuteSubSection subSection, MinuteSectionDto dto) =>
            !_initialSubSections.Any(subSec => subSec.Id == subSection.Id) || dto.LocalAddedSubSections.Any(subSecId => subSecId == subSection.Id);

        /// <summary>
        /// Only flips the flag and records the sub-section once; the collection does not change, so
        /// no position is recorded.
        /// </summary>
        void SwitchVisibility(MinuteSubSectionViewModel subSection)
        {
            subSection.IsVisible = !subSection.IsVisible;
            HasChanged = true;
            if (!_editedSubSections.Contains(subSection))
            {
                _editedSubSections.Add(subSection);
            }
        }

        void OnSectionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            HasChanged = true;
            if (e.NewItems != null)
            {
                IEnumerable<MinuteSubSectionViewModel> newSubSections = e.NewItems.OfType<MinuteSubSectionViewModel>();
                // Offsets each item from the insert index: inserting two items at index 3 records
                // positions 3 and 4.
                int sectionDelta = 0;
                foreach (var sub in newSubSections)
                {
                    _movedSubSections.Add((sub, e.NewStartingIndex + sectionDelta)); // we add all the sub with their new position
                    _removedSubSections.Remove(sub); // if one of the added sub was previously removed, we remove it from the "edited list"
                    sectionDelta++;
                }
            }

            // Each removed item is listed once, however often it is removed.
            if (e.OldItems != null)
            {
                IEnumerable<MinuteSubSectionViewModel> removedSubSections = e.OldItems.OfType<MinuteSubSectionViewModel>();
                foreach (var removedSub in removedSubSections)
                {
                    if (!_removedSubSections.Contains(removedSub))
                    {
                        _removedSubSections.Add(removedSub);
                    }
                }
            }
        }

        async Task CreateSousSectionAsync()
        {
            // Gets a fresh Id and an empty name, so the popup has to supply the content.
            var newSortProp = new MinuteSubSectionWithElements(IdFactory.CreateId(typeof(MinuteSubSection)), string.Empty);
            var newVM = new MinuteSubSectionViewModel(newSortProp, _generalSection);

            await newVM.LoadVMAsync();

            // On ouvre la popup pour le mettre à jour; a cancelled popup adds nothing.
            if (await new MinuteGeneralSectionEditionPopupViewModel(newVM).EditAsync())
            {
                // Adding fires OnSectionsCollectionChanged, which sets HasChanged and records the
                // insert position. The edited list also carries the new content to the DTO.
                SubSections.Add(newVM);
                _editedSubSections.Add(newVM);
            }
        }

        async Task DeleteSection(MinuteSubSectionViewModel subSection)
        {
            // Default subsections can never be deleted, and nothing happens unless the user
            // confirms.
            // The question names the sub-section and counts its titles and notes.
            var elements = (subSection?.SubSection as MinuteSubSectionWithElements)?.Elements ?? new List<Elements.MinuteElementBase>();
            // Because of the short-circuit order, the question only appears for a non-null,
            // non-default sub-section. A sub-section that is not the with-elements type reports
            // zero titles and zero notes.
            if (subSection != null && !subSection.IsDefaultSubSection && await AppViewModel.Instance.MessageAsync(string.Format(Wording.Minutes.deleteSubsectionConfirm, subSection.Name),
                string.Format(Wording.Minutes.deleteSubsectionContent, subSection.Name, elements.OfType<Elements.MinuteElementTitle>().Count(), elements.OfType<Elements.MinuteElementNote>().Count()), Wording.Skeleton.yes, Wording.Skeleton.no))
            {
                // No need to care about saving, if the VM is deleted in the
                // collection.
                SubSections.Remove(subSection);
            }
        }

        async Task EditSectionAsync(MinuteSubSectionViewModel subSection)
        {
            var editionVM = new MinuteGeneralSectionEditionPopupViewModel(subSection);
            var edited = await editionVM.EditAsync();
            // A cancelled popup leaves HasChanged and the edited list untouched.
            if (edited)
            {
                HasChanged = true;
                if (!_editedSubSections.Contains(subSection))
                {
                    _editedSubSections.Add(subSection);
                }
            }
        }

        async Task UpdateDTOsAsync()
        {
            // Misc info
            var siteMinuteId = _generalSection.SiteMinuteId;
            // Fetches or creates the DTO for this section, passing its current visibility.
            MinuteSectionDto sectionDto = await MinutesAccessor.GetOrCreateMinuteSectionDtoForSectionAsync(siteMinuteId, _generalSection.Id, null, _generalSection.IsVisible);

            // Send informations
            // If it's in edited list
            foreach (var edited in _editedSubSections.Where(subSec => !_removedSubSections.Contains(subSec)))
            {
                // Sub-sections that were removed later are skipped, so a deleted one is only sent
                // as a removal.
                sectionDto.AddToEditedSubSections(edited.SubSection, IsSubSectionNew(edited.SubSection, sectionDto));
            }

            // If one was removed
            foreach (var removed in _removedSubSections)
            {
                sectionDto.AddToRemovedSubSections(removed.SubSection);
                // A removal has no target position, so -1 is passed.
                sectionDto.AddToEditedStructure(removed.SubSection.Id, -1, SectionStructureActions.Remove);
            }

            // If one was moved or created
            foreach (var moved in _movedSubSections.Where(m => !_removedSubSections.Contains(m.subSection)))
            {
                // Decided at save time, so a subsection created and then moved is still sent as
                // Add.
                var action = IsSubSectionNew(moved.subSection.SubSection, sectionDto) ? SectionStructureActions.Add : SectionStructureActions.Move;
                sectionDto.AddToEditedStructure(moved.subSection.SubSection.Id, moved.structurePosition, action);
            }

            // All three groups are written in one save, in the order edits, removals, structure
            // changes.
            await sectionDto.Save();
        }

        /// <summary>
        /// Does nothing unless HasChanged was set since load.
        /// </summary>
        public async Task SaveIfNeeded()
        {
            // Save the value changed if needed.
            if (HasChanged)
            {
                // Save the general sub-section navigationProperty
                // We do the ToList to clone the enumerable.
                _generalSection.SubSections = SubSections.OfType<MinuteSubSectionViewModel>().Select(sub => sub.SubSection).ToList();
                await _generalSection.Save().NoSync();

                // Update the serialisation cache
                SerializationCache.Instance.AddObject(_generalSection.Id, _generalSection);

                // Runs after the section save, so the DTO entries refer to the list that was just
                // stored.
                await UpdateDTOsAsync();
            }
        }

        /// <summary>
        /// Only the first call takes effect; later calls ignore their argument, even after Unload.
        /// </summary>
        public async Task LoadVMAsync(GeneralNotes generalSection)
        {
            if (!_isLoaded)
            {
                _isLoaded = true;
                _generalSection = generalSection;

                _initialSubSections = _generalSection.SubSections.Select(sub => sub.Clone());

                foreach (var subSectionValue in _generalSection.SubSections)
                {
                    // View models work on clones, so edits reach the section only when
                    // SaveIfNeeded writes the list.
                    var subSectionVM = new MinuteSubSectionViewModel(subSectionValue.Clone(), _generalSection);
                    await subSectionVM.LoadVMAsync();

                    // These adds happen before the subscription, so loading records no changes.
                    SubSections.Add(subSectionVM);
                }

                // the assignment to _sectionsCollectionChanged is only to keep the weakeventhandler alive
                SubSections.CollectionChanged += _sectionsCollectionChanged.Handler;
            }
        }

        /// <summary>
        /// After this, collection changes are no longer recorded, and LoadVMAsync will not
        /// subscribe again.
        /// </summary>
        public void Unload()
        {
            SubSections.CollectionChanged -= _sectionsCollectionChanged.Handler;
        }
    }
}
