/*
 * Drives the menu page for one site minute. On load it fetches the minute's visible sections,
 * wraps each in a section view model chosen by the section's runtime type, and checks whether the
 * current profile may open the settings page. Taps on sections and sub-sections are routed to
 * detail pages by sub-section Id, and commands confirm and then run delete, archive/validate and
 * export operations on MinuteVM.SiteMinute. When the user returns from settings with changes, the
 * section list is rebuilt and the sections that were expanded before are expanded again. When a
 * sub-section is initialized elsewhere, the matching sub-section view model is updated in place.
 */
using BatMobile.Site.CompteRendu.Export;
using BatMobile.Site.CompteRendu.Helpers;
using BatMobile.Site.CompteRendu.Models.Section;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Site.CompteRendu.Views.Reunion;
using BatMobile.Site.CompteRendu.Views.Reunion.Presences;
using BatMobile.Site.CompteRendu.Views.Reunion.Presences.Lists.Lots;
using BatMobile.Site.CompteRendu.Views.Reunion.Presences.Lists.Roles;
using BatMobile.Site.CompteRendu.Views.Settings;
using BatMobile.Site.CompteRendu.Views.Sections;
using BatMobile.Site.CompteRendu.Views.TreeView;
using BatMobile.Site.CompteRendu.Views.TreeView.Intemperies;
using BatMobile.Site.CompteRendu.Views.TreeView.PPSPS;
using BatMobile.SDK.Controls.Notification;
using BatMobile.Services;
using BatMobile.Services.Messager;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Utils;
using BatMobile.Skeleton.Navigation;
using BatMobile.SkeletonImpl.Users;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.CompteRendu.Views.MinuteMenu
{
    public class MinuteMenuViewModel : PageSkeletonViewModelBase
    {
        #region field
        /// <summary>
        /// Ids of the multi-sections that were expanded before a reload; set only for the duration
        /// of the reload in ReverseLoadVMAsync and null at every other time.
        /// </summary>
        private List<string> _previouslyOpenSections;
        /// <summary>
        /// Site passed to the permission check at the end of LoadVMAsync.
        /// </summary>
        private SiteModel _chantier;
        private bool _canProfileEdit;
        #endregion

        #region property
        public ObservableCollectionExtended<MinuteSectionViewModel> Sections { get; private set; }

        public override string NavigationId => "MINUTE_MENU";

        public override string Title => MinuteVM.Name;

        public SiteMinuteViewModel MinuteVM { get; set; }

        public MutexAsyncCommand<MinuteSubSectionViewModel> OpenSubSectionCommand { get; private set; }

        public MutexAsyncCommand<MinuteSectionViewModel> OpenSectionCommand { get; private set; }

        public MutexAsyncCommand OpenSettingsCommand { get; private set; }

        public MutexAsyncCommand ValidateMinuteCommand { get; set; }

        public MutexAsyncCommand ExportMinuteCommand { get; set; }

        public MutexAsyncCommand ExportHistoryCommand { get; set; }

        public MutexAsyncCommand DeleteMinuteCommand { get; set; }

        public bool CanProfileEdit
        {
            get
            {
                return _canProfileEdit;
            }
            set
            {
                _canProfileEdit = value;
                OnPropertyChanged(nameof(CanProfileEdit));
                // The settings command's can-execute predicate reads this property, so it must be
                // re-evaluated on every change. Until LoadVMAsync finishes its permission check
                // the value is false, so settings stay disabled.
                OpenSettingsCommand.ChangeCanExecute();
            }
        }

        #endregion
        #region Ctor
        public MinuteMenuViewModel(SiteMinuteViewModel minuteVM, SiteModel site) : base(true)
        {
            _chantier = site;
            MinuteVM = minuteVM;
            Sections = new ObservableCollectionExtended<MinuteSectionViewModel>();

            OpenSubSectionCommand = new MutexAsyncCommand<MinuteSubSectionViewModel>(OpenSubSectionAsync);
            OpenSectionCommand = new MutexAsyncCommand<MinuteSectionViewModel>(OpenSectionAsync);
            OpenSettingsCommand = new MutexAsyncCommand(OpenSettingsAsync, () => CanProfileEdit);
            ValidateMinuteCommand = new MutexAsyncCommand(ValidateMinuteAsync);
            ExportMinuteCommand = new MutexAsyncCommand(LaunchExportMinuteProcessAsync);
            ExportHistoryCommand = new MutexAsyncCommand(LaunchExportHistoryProcessAsync);
            DeleteMinuteCommand = new MutexAsyncCommand(DeleteMinuteAsync);
        }

        #endregion

        #region Method Command
        private async Task DeleteMinuteAsync()
        {
            IsLoading = true;
            // Only an explicit true confirmation deletes; any other answer just clears the loading
            // flag.
            var confirmationResult = await MessagerServices.ConfirmAsync(string.Empty, Wording.Minutes.confirmDeleteMinute);
            if (confirmationResult.Confirmation == true)
            {
                // The minute is deleted and then saved for removal before navigating back, and its
                // Id is handed to the previous page through MinuteDeletedParameter.
                await MinuteVM.SiteMinute.DeleteAsync();
                await MinuteVM.SiteMinute.SaveForRemove();
                await AppViewModel.Instance.NavigateBackAsync(new MinuteDeletedParameter(MinuteVM.SiteMinute.Id));
            }
            IsLoading = false;
        }

        /// <summary>
        /// Needs both a confirmation and an internet connection; when offline it shows a connection
        /// message instead of exporting.
        /// </summary>
        private async Task LaunchExportHistoryProcessAsync()
        {
            IsLoading = true;
            var confirmation = await MessagerServices.ConfirmAsync(Wording.Minutes.fullHistory, Wording.Minutes.generateHistoryMessage, Wording.Skeleton.generate, Wording.Skeleton.cancel);
            if (confirmation.Confirmation == true)
            {
                if (ConnectionHelper.HasInternetConnection)
                {
                    ArchiveSiteMinuteExporter export = new ArchiveSiteMinuteExporter(MinuteVM.SiteMinute);
                    await export.ExportMinuteHistoryAsync();
                }
                else
                {
                    await ApplicationServices.Messager.MessageAsync(string.Empty, $"{Wording.Skeleton.serviceAccessConnection} {Wording.Skeleton.verifyConnectionRetry}", Wording.Skeleton.ok);
                }
            }
            IsLoading = false;
        }

        private async Task LaunchExportMinuteProcessAsync()
        {
            // Open popups are closed before the loading state is shown and the export starts.
            await DisplayPopupService.Instance.CloseAllPopupAsync();
            IsLoading = true;
            // The boolean result of the export is not used by this command.
            await ExportMinuteAsync();
            IsLoading = false;
        }

        /// <summary>
        /// Returns false when there is no connection or when the exporter reports failure, and true
        /// only when SiteMinuteExporter.ExportMinuteAsync returns true.
        /// </summary>
        private async Task<bool> ExportMinuteAsync()
        {
            bool exportResult = false;
            if (ConnectionHelper.HasInternetConnection)
            {
                SiteMinuteExporter export = new SiteMinuteExporter(MinuteVM.SiteMinute);
                exportResult = await export.ExportMinuteAsync();
            }
            else
            {
                await ApplicationServices.Messager.MessageAsync(string.Empty, $"{Wording.Skeleton.serviceAccessConnection} {Wording.Skeleton.verifyConnectionRetry}", Wording.Skeleton.ok);
            }

            return exportResult;
        }

        private async Task ValidateMinuteAsync()
        {
            IsLoading = true;
            // The confirmation text embeds the report number and the date in short date format
            // ("d"); either may be null through the null-conditional access.
            MessageResult confirmationResult = await MessagerServices.ConfirmAsync(string.Empty, string.Format(Wording.Minutes.validateReportConfirmation, MinuteVM.MinuteInfos?.ReportNumber, MinuteVM.Date?.ToString("d")));
            if (confirmationResult.Confirmation == true)
            {
                try
                {
                    // Archiving runs right after the first confirmation, before the user is asked
                    // about done tasks. Any exception from here to the notification is caught and
                    // its message shown.
                    await MinuteVM.ArchiveAsync();

                    // Only sections of these four types have their done tasks counted and possibly
                    // removed.
                    List<Type> elementsSectionIds = new List<Type>
                    {
                        typeof(GeneralNotes),
                        typeof(LotsNotes),
                        typeof(RolesNotes),
                        typeof(AttachmentsNotes)
                    };

                    // Sections that are not MinuteMultiSectionViewModel count as 0. Example:
                    // GeneralNotes with 2 done tasks, LotsNotes with 0 and AttachmentsNotes with 1
                    // give 3, so the second question is asked.
                    int taskDoneCount = Sections.Where(s => elementsSectionIds.Contains(s.Section.GetType())).Sum(section => (section as MinuteMultiSectionViewModel)?.CountTaskDone() ?? 0);

                    // Defaults to true, so when no task is done no question is asked and nothing
                    // is removed.
                    bool keepTaskDone = true;
                    if (taskDoneCount > 0)
                    {
                        MessageResult result = await MessagerServices.ConfirmAsync(string.Empty, Wording.Minutes.validateKeepTaskDoneConfirmation);
                        keepTaskDone = result.Confirmation == true;
                    }
                    // The minute infos are validated before done tasks are removed, whatever the
                    // user chose.
                    await MinuteVM.ValidateMinuteInfosAsync();
                    if (!keepTaskDone)
                    {
                        // Runs RemoveTasksDoneAsync on every multi-section of the listed types.
                        await Sections.Where(s => elementsSectionIds.Contains(s.Section.GetType()))
                            .ForEachAsync(section => (section as MinuteMultiSectionViewModel)?.RemoveTasksDoneAsync());
                    }

                    await NotificationPopup.LaunchNewNotificationAsync(Wording.Minutes.validateSuccess, NotificationMode.Success, 10000, null);
                }
                catch (Exception ex)
                {
                    await ApplicationServices.Messager.MessageAsync(string.Empty, ex.Message, Wording.Skeleton.ok);
                }
            }
            IsLoading = false;
        }

        #endregion

        #region Method

        /// <summary>
        /// Picks the target page from the sub-section's string Id. The presence pages first load
        /// their presence data from AssignationMetadataHelper, and the tree pages need the
        /// sub-section to be a MinuteSubSectionWithElements; otherwise no navigation happens.
        /// IsLoading is cleared once the navigation call completes.
        /// </summary>
        private async Task OpenSubSectionAsync(MinuteSubSectionViewModel subSection)
        {
            IsLoading = true;

            switch (subSection.SubSection.Id)
            {
                case "InfosSubSection":
                    await AppViewModel.Instance.NavigateAsync(new ReunionInfosPage(new ReunionInfosViewModel(MinuteVM)));
                    break;
                case "LotsPresenceSubSection":
                    await AppViewModel.Instance.NavigateAsync(new PresencesPage(new PresencesLotsViewModel(MinuteVM, await AssignationMetadataHelper.GetSiteMinuteLotsPresencesAsync(MinuteVM.SiteMinute, MinuteVM.MinuteInfos))));
                    break;
                case "RolesPresenceSubSection":
                    await AppViewModel.Instance.NavigateAsync(new PresencesPage(new PresencesRolesViewModel(MinuteVM, await AssignationMetadataHelper.GetSiteMinuteRolesPresencesAsync(MinuteVM.SiteMinute, MinuteVM.MinuteInfos))));
                    break;
                case "WeatherSubSection":
                    // Weather and PPSPS sub-sections use their own tree pages; if the sub-section
                    // has no elements type, nothing opens.
                    if (subSection.SubSection is MinuteSubSectionWithElements intemperiesSection)
                    {
                        await AppViewModel.Instance.NavigateAsync(new IntemperiesMinuteTreePage(new IntemperiesMinuteTreeViewModel(intemperiesSection, subSection.Section, MinuteVM)));
                    }
                    break;
                case "PpspsSubSection":
                    if (subSection.SubSection is MinuteSubSectionWithElements ppspsSection)
                    {
                        await AppViewModel.Instance.NavigateAsync(new PpspsMinuteTreePage(new PpspsTreeViewModel(ppspsSection, subSection.Section, MinuteVM)));
                    }
                    break;
                // These named Ids have no special handling and share the default branch with any
                // unknown Id, all opening the generic notes tree page.
                case "ProgressSubSection":
                case "PhotosSubSection":
                case "TceSubSection":
                case "ShsSubSection":
                case "AttachmentsSubSection":
                default:
                    if (subSection.SubSection is MinuteSubSectionWithElements sectionWithElements)
                    {
                        await AppViewModel.Instance.NavigateAsync(new NotesMinuteTreePage(new NotesMinuteTreeViewModel(sectionWithElements, subSection.Section, MinuteVM)));
                    }
                    break;
            }

            IsLoading = false;
        }

        private async Task OpenSettingsAsync()
        {
            // Not gated here; the command's can-execute predicate on CanProfileEdit is the only
            // guard.
            await AppViewModel.Instance.NavigateAsync(new MinuteSettingsPage(new MinuteSettingsViewModel(MinuteVM.SiteMinute)));
        }

        /// <summary>
        /// Only fake multi-sections react to a tap on the section itself, by opening their first
        /// non-null sub-section. Other section types, and fake ones without sub-sections, do
        /// nothing.
        /// </summary>
        private async Task OpenSectionAsync(MinuteSectionViewModel section)
        {
            if (section is MinuteFakeMultiSectionViewModel fakeMultiSection)
            {
                MinuteSubSectionViewModel firstSubSection = fakeMultiSection.SubSections.FirstOrDefault(subSec => subSec != null);
                if (firstSubSection != null)
                {
                    await OpenSubSectionAsync(firstSubSection);
                }
            }
        }

        #endregion

        /// <summary>
        /// Builds section view models from the visible sections in the order GetSectionsAsync
        /// returns them. Each one is loaded before the next is created, and all are added to
        /// Sections in one AddRange after the loop. It ends by recomputing CanProfileEdit, so a
        /// reload also refreshes the permission.
        /// </summary>
        protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default)
        {
            List<MinuteSectionViewModel> sectionsToAdd = new List<MinuteSectionViewModel>();
            foreach (var sec in (await MinuteVM.SiteMinute.GetSectionsAsync()).Where(section => section.IsVisible))
            {
                MinuteSectionViewModel newSec;
                if (sec is MinuteMultiSection multiSec)
                {
                    // AttachmentsNotes is a multi-section but gets the fake wrapper, whose
                    // sub-section callback routes back through OpenSubSectionAsync.
                    if (multiSec is AttachmentsNotes)
                    {
                        newSec = new MinuteFakeMultiSectionViewModel(multiSec, async subSection =>
                        {
                            await OpenSubSectionAsync(subSection);
                        });
                    }
                    else
                    {
                        newSec = new MinuteMultiSectionViewModel(multiSec);
                    }
                }
                else
                {
                    newSec = new MinuteSectionViewModel(sec);
                }
                sectionsToAdd.Add(newSec);
                await newSec.LoadVMAsync();

                // Restores the expanded state only during a reload triggered from settings,
                // matching by section Id. Sections whose Id no longer exists are skipped.
                if (newSec is MinuteMultiSectionViewModel multiSection && _previouslyOpenSections != null && _previouslyOpenSections.Contains(multiSection.Section.Id))
                {
                    multiSection.IsExpanded = true;
                }
            }
            Sections.AddRange(sectionsToAdd);

            CanProfileEdit = await PermissionsController.CanAccessMinuteEditionMode(_chantier);
        }

        #region reverse
        /// <summary>
        /// Title is derived from MinuteVM.Name, so it is re-raised on every return in case the name
        /// changed on the page just left.
        /// </summary>
        protected async override Task ReverseLoadVMAsync(INavigationParameter returnedData, CancellationToken ct = default)
        {
            await base.ReverseLoadVMAsync(returnedData, ct);
            OnPropertyChanged(nameof(Title));
            if (returnedData is MinuteSettingsNavigationParameter settingsData && settingsData.HasChanged)
            {
                IsLoading = true;
                // Example: if sections A and C were expanded and B collapsed, the list holds A and
                // C. After Clear and reload, A and C are expanded again if they are still visible.
                _previouslyOpenSections = Sections.OfType<MinuteMultiSectionViewModel>().Where(sec => sec.IsExpanded).Select(sec => sec.Section.Id).ToList();
                Sections.Clear();
                // Called with a null parameter; LoadVMAsync does not read it, and it appends to
                // Sections, which is why the collection is cleared first.
                await LoadVMAsync(null);
                _previouslyOpenSections = null;
                IsLoading = false;
            }

            if (returnedData is MinuteSubSectionInitializedParameter minuteSubSectionInitializedParameter)
            {
                IsLoading = true;

                // Looks up the section by Id and then the sub-section by the new sub-section's Id.
                // If either is missing, or the section is not a multi-section, nothing is updated.
                var section = Sections.FirstOrDefault(s => s.Section.Id == minuteSubSectionInitializedParameter.SectionId);
                if (section is MinuteMultiSectionViewModel multiSectionVM)
                {
                    var subSectionVM = multiSectionVM.SubSections.FirstOrDefault(ss => ss.SubSection.Id == minuteSubSectionInitializedParameter.NewSubSection.Id);
                    if (subSectionVM != null)
                    {
                        subSectionVM.UpdateSubSection(minuteSubSectionInitializedParameter.NewSubSection);
                    }
                }

                IsLoading = false;
            }
        }
        #endregion
    }

}
