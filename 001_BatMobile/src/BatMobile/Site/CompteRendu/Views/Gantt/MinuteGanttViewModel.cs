/*
 * Builds and maintains a tree of Gantt rows for one site minute. LoadVMAsync first loads the
 * minute infos and customization, then LoadItemsAsync walks every multi-section and every
 * sub-section that has elements. It follows each sub-section's structure dictionary to nest title
 * groups and task-note leaves under section and sub-section groups. Each row carries a click
 * command that opens an editor. HandleEditionResult then saves the changes and either refreshes
 * that row or rebuilds the whole tree before raising RequestRedraw. _minuteInfos must be loaded
 * before any row is built, because every row view model is constructed with its Date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.SDK.Controls.Calendar;
using BatMobile.SDK.Utils;
using BatMobile.Services;
using BatMobile.Site.CompteRendu.Elements;
using BatMobile.Site.CompteRendu.Helpers;
using BatMobile.Site.CompteRendu.Models.Customization;
using BatMobile.Site.CompteRendu.Models.Elements;
using BatMobile.Site.CompteRendu.Models.Section;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Site.CompteRendu.Synchronization;
using BatMobile.Site.CompteRendu.Views.TreeView;
using BatMobile.Site.CompteRendu.Views.TreeView.Elements;
using BatMobile.Site.CompteRendu.Views.TreeView.Elements.Edition;
using BatMobile.Skeleton;
using BatMobile.Utils;
using MoreLinq;
using Nito.AsyncEx;
using SolbeRia.XForms.SDK.Controls.Gantt;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.Site.CompteRendu.Views.Gantt
{
    /// <summary>
    /// Exposes the row tree, the date granularity and the week mode to the view. The view listens
    /// to RequestRedraw and RequestMoveTo to repaint or scroll.
    /// </summary>
    public class MinuteGanttViewModel : ObservableObject
    {
        private SolbeRia.XForms.SDK.Controls.Gantt.DatesGranularity _datesGranularity;
        private SolbeRia.XForms.SDK.Utils.WeekMode _weekMode;
        /// <summary>
        /// Static, so structure saves are serialized across every instance of this view model, not
        /// just within one.
        /// </summary>
        private static readonly AsyncLock _mutex = new AsyncLock();
        protected SiteMinute _minute;
        // containe les infos de date de réunion etc
        protected SiteMinuteInfos _minuteInfos;

        public event EventHandler RequestRedraw;
        public event EventHandler<DateEventArgs> RequestMoveTo;

        public Tree<GanttItemViewModel> GanttItems { get; private set; }

        public DatesGranularity DatesGranularity
        {
            get => _datesGranularity;
            set
            {
                _datesGranularity = value;
                OnPropertyChanged(nameof(DatesGranularity));
            }
        }

        public WeekMode WeekMode
        {
            get => _weekMode;
            set
            {
                _weekMode = value;
                OnPropertyChanged(nameof(WeekMode));
            }
        }

        /// <summary>
        /// Falls back to today at midnight UTC until LoadVMAsync has loaded the infos. LoadVMAsync
        /// then raises a change so bindings pick up the real date.
        /// </summary>
        public DateTime MinuteDate => _minuteInfos?.Date ?? DateTools.LocalTodayAtMidnightUtc();

        public Command<DatesGranularity> SetDatesGranularityCommand { get; private set; }
        public SolbeRia.XForms.SDK.Utils.MutexAsyncCommand PickDateCommand { get; private set; }

        public MinuteGanttViewModel(SiteMinute minute)
        {
            _minute = minute;
            GanttItems = new Tree<GanttItemViewModel>();
            // Going through the property setter means choosing a granularity also raises
            // PropertyChanged for the view.
            SetDatesGranularityCommand = new Command<DatesGranularity>(dg => DatesGranularity = dg);
            PickDateCommand = new SolbeRia.XForms.SDK.Utils.MutexAsyncCommand(PickDateAsync);
        }

        private async Task PickDateAsync()
        {
            // The type pattern only matches when the picker returns a DateTime, so a cancelled or
            // empty pick raises nothing. The picker opens on today, not on MinuteDate.
            if (await CalendarServices.PickDateAsync(CalendarDateMode.Day, DateTools.LocalTodayAtMidnightUtc()) is DateTime selectedDate)
            {
                RequestMoveTo?.Invoke(this, new DateEventArgs(selectedDate));
            }
        }

        /// <summary>
        /// A title becomes a group row; its children are added later by BuildTreeAsync.
        /// </summary>
        private async Task<GanttGroupViewModel> CreateTitleGroupViewModelAsync(MinuteElementTitle title, MinuteMultiSection section, MinuteSubSectionWithElements subSection)
        {
            GanttGroupViewModel newGanttGroupVM = new GanttGroupViewModel(_minuteInfos.Date);
            await InitGanttItemWithElementAsync(newGanttGroupVM, title);
            // The lambda captures this same view model instance, so after an edit
            // HandleEditionResult refreshes the row that was clicked.
            newGanttGroupVM.ClickCommand = new MutexAsyncCommand(async () => await EditTitleAsync(newGanttGroupVM, title, section, subSection));
            return newGanttGroupVM;
        }

        private async Task<GanttItemViewModel> CreateNoteItemViewModelAsync(MinuteElementNote element, MinuteMultiSection section, MinuteSubSectionWithElements subSection)
        {
            GanttItemViewModel newGanttItemVM = new GanttItemViewModel(_minuteInfos.Date);
            await InitGanttItemWithElementAsync(newGanttItemVM, element);
            newGanttItemVM.ClickCommand = new MutexAsyncCommand(async () => await EditNoteAsync(newGanttItemVM, element, section, subSection));
            return newGanttItemVM;
        }

        /// <summary>
        /// Both edit paths end in HandleEditionResult with the row, element and location they were
        /// created with.
        /// </summary>
        private async Task EditTitleAsync(GanttItemViewModel ganttItem, MinuteElementBase element, MinuteMultiSection section, MinuteSubSectionWithElements subSection)
        {
            MinuteElementTitleViewModel titleVM = new MinuteElementTitleViewModel(element, _minuteInfos);
            MinuteElementEditionType editionResult = await new MinuteElementTitleEditionViewModel(titleVM, section, subSection, false).EditAsync();
            await HandleEditionResult(ganttItem, element, section, subSection, editionResult);
        }

        private async Task EditNoteAsync(GanttItemViewModel ganttItem, MinuteElementBase element, MinuteMultiSection section, MinuteSubSectionWithElements subSection)
        {
            MinuteElementNoteViewModel noteVM = new MinuteElementNoteViewModel(element, _minuteInfos);
            // The note view model is loaded before its editor opens; the title path skips this
            // step.
            await noteVM.LoadVMAsync();
            MinuteElementEditionType editionResult = await new MinuteElementNoteEditionViewModel(noteVM, section, subSection, true, false).EditAsync();
            await HandleEditionResult(ganttItem, element, section, subSection, editionResult);
        }

        /// <summary>
        /// None returns without redrawing. Modified saves changes and refreshes the row or tree.
        /// Any other result skips saving and only redraws.
        /// </summary>
        protected async Task HandleEditionResult(GanttItemViewModel ganttItem, MinuteElementBase element, MinuteMultiSection section, MinuteSubSectionWithElements subSection, MinuteElementEditionType editionResult)
        {
            // do nothing
            if (editionResult == MinuteElementEditionType.None)
            {
                return;
            }

            if (editionResult == MinuteElementEditionType.Modified)
            {
                // The element-change record is fetched outside the lock; only the structure save
                // is serialized.
                SubSectionElementsChangesDto elementsChanges = await MinutesAccessor.GetOrCreateSubSectionElementsChangesForSubSectionAsync(section.IdRoot, section.SiteMinuteId, section.Id, subSection.Id);
                using (await _mutex.LockAsync())
                {
                    MinuteStructureHelper structureHelper = new MinuteStructureHelper(section, subSection, await MinutesAccessor.GetOrCreateSubSectionStructureChangesForSubSectionAsync(section.IdRoot, section.SiteMinuteId, section.Id, subSection.Id));
                    await structureHelper.Save();
                }
                // The flag is true when the element's id appears in LocalAddedElements, so a
                // locally added element is recorded with that status.
                elementsChanges.AddToEditedSectionElements(element, elementsChanges.LocalAddedElements.Any(elemId => elemId == element.Id));
                await elementsChanges.SaveForImport();

                // An element hidden from planning must leave the tree, and no single-row removal
                // exists here, so the whole tree is rebuilt. The early return avoids redrawing
                // twice.
                if (!element.IsShownInPlanning)
                {
                    await LoadItemsAsync();
                    AskForRedraw();
                    return;
                }
                // Otherwise only this row's title, dates and state are recomputed in place.
                await InitGanttItemWithElementAsync(ganttItem, element);
            }

            AskForRedraw();
        }

        protected async Task InitGanttItemWithElementAsync(GanttItemViewModel ganttItem, MinuteElementBase element)
        {
            ganttItem.Title = MinuteElementHtmlSanitizer.GetStringContent(element);
            // The NO_DATE_SELECTED sentinel becomes null, so the row shows no date rather than a
            // placeholder date.
            Func<DateTime, DateTime?> ToNullableDateTime = date => date != ApplicationServices.NO_DATE_SELECTED ? new DateTime?(date) : null;

            // Only notes carry schedule data; a title row receives just its text.
            if (element is MinuteElementNote note)
            {
                ganttItem.State = note.State.ToGanttState();
                ganttItem.StartDate = ToNullableDateTime(note.StartDate);
                ganttItem.EndDate = ToNullableDateTime(note.EndDate);
                ganttItem.ExpectedEndDate = ToNullableDateTime(note.ExpectedEndDate);
                ganttItem.ExpectedStartDate = ToNullableDateTime(note.ExpectedStartDate);
                ganttItem.Progression = (int)note.Completion;
                ganttItem.DateFormat = note.DateFormat;
                // The delay is computed asynchronously against the minute's id.
                ganttItem.Delay = await note.ComputeDelayAsync(_minuteInfos.SiteMinuteId);
            }
        }

        /// <summary>
        /// Charge les items actuels
        /// Ne doit être appelé qu'une seule fois, sauf si les items sont modifiés. S'il y a un rebuild, faut tout rebuild ensuite.
        /// </summary>
        protected virtual async Task LoadItemsAsync()
        {
            // Clears the visible tree first, builds into a local tree, and adds everything in one
            // AddRange at the end.
            GanttItems.Clear();
            Tree<GanttItemViewModel> _items = new Tree<GanttItemViewModel>();

            // Sections that are not MinuteMultiSection are ignored entirely.
            IEnumerable<MinuteMultiSection> allMultiSections = (await _minute.GetSectionsAsync().NoSync()).OfType<MinuteMultiSection>();
            foreach (MinuteMultiSection section in allMultiSections)
            {
                Tree<GanttItemViewModel> sectionGroup = new Tree<GanttItemViewModel>(
                   new GanttSectionViewModel(_minuteInfos.Date)
                   {
                       Title = section.GetName()
                   });

                // Only sub-sections that hold elements produce a group; each one is added even if
                // it ends up with no children.
                foreach (MinuteSubSectionWithElements subSection in (await section.GetAllSubSectionsAsync().NoSync()).OfType<MinuteSubSectionWithElements>())
                {
                    Tree<GanttItemViewModel> subSectionGroup = new Tree<GanttItemViewModel>(
                        new GanttSectionViewModel(_minuteInfos.Date)
                        {
                            Title = await subSection.GetNameAsync().NoSync()
                        }
                     );

                    // The "Root" entry lists the top-level element ids in display order. Ids with
                    // no matching element yield null and are skipped.
                    if (subSection.Structure.TryGetValue("Root", out List<string> rootNodes))
                    {
                        foreach (string rootNodeId in rootNodes)
                        {
                            var model = subSection.Elements.FirstOrDefault(elem => elem.Id == rootNodeId);
                            INode<GanttItemViewModel> node = await BuildNodeAsync(model, section, subSection);
                            if (node != null)
                            {
                                subSectionGroup.Add(node);
                            }
                        }
                    }

                    var structureIds = subSection.Structure.SelectMany(kvp => kvp.Value).ToList();

                    // A second pass keeps elements that the structure does not reach, appending
                    // them after the roots. Example: with structure {Root:[A], A:[B], X:[C]} and
                    // elements A, B, C, A is skipped (parent Root), B is skipped (parent A
                    // exists), and C is added at sub-section level because X is not an element.
                    foreach (var element in subSection.Elements)
                    {
                        // When no entry lists the id, FirstOrDefault yields a default pair whose
                        // Key is null, so the element counts as an orphan.
                        var parentKey = subSection.Structure.FirstOrDefault(kvp => kvp.Value.Contains(element.Id)).Key;
                        if (parentKey != null && (parentKey == "Root" || subSection.Elements.Any(elem => elem.Id == parentKey)))
                        {
                            continue;
                        }

                        INode<GanttItemViewModel> node = await BuildNodeAsync(element, section, subSection);
                        if (node != null)
                        {
                            subSectionGroup.Add(node);
                        }
                    }

                    sectionGroup.Add(subSectionGroup);
                }

                _items.Add(sectionGroup);
            }

            GanttItems.AddRange(_items.Cast<INode<GanttItemViewModel>>());
        }

        /// <summary>
        /// Returns null for a missing element, an element hidden from planning, a note that is not
        /// a Task, or any other element type. Callers drop null results. The elements and structure
        /// arguments are threaded through recursion and default to the sub-section's own lists.
        /// </summary>
        protected async Task<INode<GanttItemViewModel>> BuildNodeAsync(MinuteElementBase element, MinuteMultiSection section, MinuteSubSectionWithElements subSection, List<MinuteElementBase> elements = null, Dictionary<string, List<string>> structure = null)
        {
            if (element?.IsShownInPlanning == true)
            {
                var childModel = element;
                switch (childModel)
                {
                    case MinuteElementTitle title:
                        return await BuildTreeAsync(title, section, subSection, elements, structure);
                    case MinuteElementNote note:
                        {
                            // Only task notes become leaves; other note types produce nothing.
                            return note.Type == MinuteNoteType.Task ? new Leaf<GanttItemViewModel>(await CreateNoteItemViewModelAsync(note, section, subSection)) : null;
                        }
                    default:
                        return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Children of a hidden title are never visited, because BuildNodeAsync returns null before
        /// reaching this method.
        /// </summary>
        protected async Task<Tree<GanttItemViewModel>> BuildTreeAsync(MinuteElementTitle title, MinuteMultiSection section, MinuteSubSectionWithElements subSection, List<MinuteElementBase> elements = null, Dictionary<string, List<string>> structure = null)
        {
            Tree<GanttItemViewModel> tree = new Tree<GanttItemViewModel>(await CreateTitleGroupViewModelAsync(title, section, subSection));
            elements = elements ?? subSection.Elements;
            structure = structure ?? subSection.Structure;

            // A title with no entry in the structure becomes an empty group.
            if (structure.TryGetValue(title.Id, out List<string> treeChildIds))
            {
                foreach (string childId in treeChildIds)
                {
                    // Children are matched by id in the order the structure lists them; an unknown
                    // id gives null and is skipped.
                    var child = elements.FirstOrDefault(elem => elem.Id == childId);
                    INode<GanttItemViewModel> node = await BuildNodeAsync(child, section, subSection, elements, structure);
                    if (node != null)
                    {
                        tree.Add(node);
                    }
                }
            }

            return tree;
        }

        public virtual async Task LoadVMAsync()
        {
            // Must come before LoadItemsAsync, since every row view model is created with
            // _minuteInfos.Date.
            _minuteInfos = await _minute.GetSiteMinuteInfosAsync();
            OnPropertyChanged(nameof(MinuteDate));

            // A missing customization or a null DelayMode leaves the week mode at Working.
            var minuteCustomisation = await _minute.GetMinuteCustomizationAsync();

            // this mode belongs to gantt
            WeekMode = minuteCustomisation?.DelayMode ?? WeekMode.Working;
            await LoadItemsAsync();
        }

        public void AskForRedraw()
        {
            // Raised with null event args; listeners only use the signal.
            RequestRedraw?.Invoke(this, null);
        }

        public void AskForMoveTo(DateTime date)
        {
            // Lets other code scroll the Gantt to a given date without going through the picker.
            RequestMoveTo?.Invoke(this, new DateEventArgs(date));
        }
    }
}
