/*
 * Runs the options screen for exporting reserve reports. It builds the choice lists from enums,
 * helpers and the report, holds the user's current choices in observable properties and
 * collections, and works out when export is allowed. LoadVMAsync fills templates, report types,
 * columns and warnings, then applies the last saved options, or a default template, through
 * LoadTemplateAsync. A caller shows the popup with LaunchExportOptionsPopupAsync and awaits
 * WaitForNewResultAsync; the export and cancel commands then complete that wait with true or
 * false, after saving the options or closing the popup. Named templates can be saved and
 * reselected, and Unload detaches the collection handlers that the constructor attached.
 */
using BatMobile.Database.Accessors;
using BatMobile.Export.Options;
using BatMobile.Export.Options.Template;
using BatMobile.Referentiel;
using BatMobile.SDK.Controls.Filters;
using BatMobile.SDK.Loc;
using BatMobile.SDK.Utils;
using BatMobile.Services;
using BatMobile.Site.Flags;
using BatMobile.Site.Reserve.Export.Columns;
using BatMobile.Site.Reserve.Export.Options;
using static BatMobile.Skeleton.ApplicationServices;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Utils;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Forms;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Controls.Popups;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Reserve.Export
{
    public class ReservesExportOptionsViewModel : ObservableObject, IExportOptionsTemplatesContext
    {
        /// <summary>
        /// Sentinel compared by reference in SelectTemplateAsync. Selecting a template whose model
        /// is this exact instance records the selection but loads nothing.
        /// </summary>
        private readonly ReportOptionsTemplateModel _defaultEmptyTemplate = new ReportOptionsTemplateModel();

        private bool _isLoading;
        private string _newTemplateName;

        private bool _isSynchroWarningRelevant;
        private bool _isFiltersWarningRelevant;

        /// <summary>
        /// Created anew by WaitForNewResultAsync and completed by FinalizeOptionsProcessAsync: true
        /// means export, false means cancel.
        /// </summary>
        private TaskCompletionSource<bool> _tcsProcess;
        /// <summary>
        /// Set by LaunchExportOptionsPopupAsync. It stays null until then, so
        /// CloseCurrentOptionsPopupAsync does nothing before a launch.
        /// </summary>
        private TemplatedPopupPage _currentPopup;

        /// <summary>
        /// The last template chosen in SelectTemplateAsync or written by SaveTemplateAsync.
        /// LaunchSavingProcessAsync prefills NewTemplateName from it.
        /// </summary>
        private ExportOptionsTemplateViewModel _selectedTemplate;

        /// <summary>
        /// Kept as fields so that Unload can detach the same Handler instances that the constructor
        /// attached.
        /// </summary>
        private WeakEventHandler<NotifyCollectionChangedEventArgs> _exportMandatoryCollectionsChanged;
        private WeakEventHandler<NotifyCollectionChangedEventArgs> _canModifyElementsDesignationChanged;

        protected ReservesExportContext _exportContext;
        protected Report _report;
        protected ReportRequestSource _reportRequestSource;

        private string _reportName;
        private DateTime? _reportDate;
        private FormatViewModel _selectedFormat;
        private OrientationViewModel _selectedOrientation;
        private PageBreakViewModel _selectedPageBreak;
        private ExtractViewModel _selectedExtract;
        private OrganizationViewModel _selectedOrganization;
        private string _selectedPhotosCount;
        private SplitOptionViewModel _selectedSplitOption;
        private CompressionViewModel _selectedCompression;
        private string _elementsDesignation;
        private bool _signatorySyndic;
        private bool _signatoryConseil;

        public string ReportName
        {
            get => _reportName;
            // Also raises IsReportNameEmpty and re-queries ExportCommand, because CanExport needs
            // a non-blank name.
            set
            {
                _reportName = value;
                OnPropertyChanged(nameof(ReportName));
                OnPropertyChanged(nameof(IsReportNameEmpty));
                ExportCommand?.ChangeCanExecute();
            }
        }

        public bool IsReportNameEmpty => string.IsNullOrWhiteSpace(ReportName);

        public DateTime? ReportDate
        {
            get => _reportDate;
            set
            {
                _reportDate = value;
                OnPropertyChanged(nameof(ReportDate));
                // The null-conditional is needed because the constructor sets ReportDate before
                // ExportCommand exists.
                ExportCommand?.ChangeCanExecute();
            }
        }

        public ObservableCollection<ReportFileFormatViewModel> ReportFileFormats { get; set; }
        public ObservableCollectionExtended<ReportFileFormatViewModel> SelectedReportFileFormats { get; set; }

        /// <summary>
        /// These IsAny flags are not raised by their own collections.
        /// ExportMandatoryCollectionsChanged raises all four whenever any tracked selection
        /// changes.
        /// </summary>
        public bool IsAnySelectedReports => SelectedReportFileFormats.Any();

        public ObservableCollectionExtended<ReportTypeViewModel> ReportTypes { get; set; }
        public ObservableCollectionExtended<ReportTypeViewModel> SelectedReportTypes { get; set; }

        public bool IsAnySelectedReportTypes => SelectedReportTypes.Any();

        /// <summary>
        /// True only for users who are not subcontractors and only for the RapportReserves and
        /// FicheReserve reports. No change notification is raised for it.
        /// </summary>
        public bool TypeSelectionEnabled => !Skeleton.Users.UserExtensions.IsSubcontractor(Session.CurrentUser) && _report.In(Report.RapportReserves, Report.FicheReserve);

        public ObservableCollection<FormatViewModel> Formats { get; set; }

        public FormatViewModel SelectedFormat
        {
            get => _selectedFormat;
            set
            {
                _selectedFormat = value;
                OnPropertyChanged(nameof(SelectedFormat));
            }
        }

        public ObservableCollection<OrientationViewModel> Orientations { get; set; }

        public OrientationViewModel SelectedOrientation
        {
            get => _selectedOrientation;
            set
            {
                _selectedOrientation = value;
                OnPropertyChanged(nameof(SelectedOrientation));
            }
        }

        public ObservableCollection<PageBreakViewModel> PageBreaks { get; set; }

        public PageBreakViewModel SelectedPageBreak
        {
            get => _selectedPageBreak;
            set
            {
                _selectedPageBreak = value;
                OnPropertyChanged(nameof(SelectedPageBreak));
            }
        }

        public ObservableCollection<ExtractViewModel> Extracts { get; set; }

        public ExtractViewModel SelectedExtract
        {
            get => _selectedExtract;
            set
            {
                _selectedExtract = value;
                OnPropertyChanged(nameof(SelectedExtract));
            }
        }

        public ObservableCollection<OrganizationViewModel> Organizations { get; set; }

        public OrganizationViewModel SelectedOrganization
        {
            get => _selectedOrganization;
            set
            {
                _selectedOrganization = value;
                OnPropertyChanged(nameof(SelectedOrganization));
            }
        }

        public ObservableCollection<string> PhotosCounts { get; set; }

        public string SelectedPhotosCount
        {
            get => _selectedPhotosCount;
            set
            {
                _selectedPhotosCount = value;
                OnPropertyChanged(nameof(SelectedPhotosCount));
            }
        }

        public ObservableCollection<SplitOptionViewModel> SplitOptions { get; set; }

        public SplitOptionViewModel SelectedSplitOption
        {
            get => _selectedSplitOption;
            set
            {
                _selectedSplitOption = value;
                OnPropertyChanged(nameof(SelectedSplitOption));
            }
        }

        public ObservableCollection<ISectionViewModel> Sections { get; set; }
        public ObservableCollectionExtended<SectionViewModel> SelectedSections { get; set; }

        public bool IsAnySelectedSections => SelectedSections.Any();

        public ObservableCollection<CompressionViewModel> Compressions { get; set; }

        public CompressionViewModel SelectedCompression
        {
            get => _selectedCompression;
            set
            {
                _selectedCompression = value;
                OnPropertyChanged(nameof(SelectedCompression));
            }
        }

        public string ElementsDesignation
        {
            get => _elementsDesignation;
            set
            {
                _elementsDesignation = value;
                OnPropertyChanged(nameof(ElementsDesignation));
                // Re-queries ExportCommand like the other fields that CanExport reads, although
                // CanExport itself does not check this value.
                ExportCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// True when at least one selected section is Photos, Table or CorrectionPhotos. For
        /// example, {Table} gives true and {} gives false. Its notification comes from
        /// CanModifyElementsDesignationChanged.
        /// </summary>
        public virtual bool CanModifyElementsDesignation => SelectedSections != null && SelectedSections.Any(section => new List<Section>
        {
            Section.Photos,
            Section.Table,
            Section.CorrectionPhotos
        }.Contains(section.Section));

        public Command ResetElementsDesignationCommand { get; set; }

        /// <summary>
        /// Uses the same IsSharedAreasReport test that gates the loading and saving of the
        /// signatory flags.
        /// </summary>
        public bool HasCommonPartsContext => _report.IsSharedAreasReport();

        public bool SignatorySyndic
        {
            get => _signatorySyndic;
            set
            {
                _signatorySyndic = value;
                OnPropertyChanged(nameof(SignatorySyndic));
            }
        }

        public bool SignatoryConseil
        {
            get => _signatoryConseil;
            set
            {
                _signatoryConseil = value;
                OnPropertyChanged(nameof(SignatoryConseil));
            }
        }

        public Command ToggleSignatorySyndicCommand { get; set; }
        public Command ToggleSignatoryConseilCommand { get; set; }

        public ObservableCollectionExtended<ColumnOptionViewModel> ColumnOptions { get; set; }
        public ObservableCollectionExtended<ColumnOptionViewModel> SelectedColumnOptions { get; set; }

        public bool IsAnySelectedColumns => SelectedColumnOptions.Any();

        public ObservableCollectionExtended<ExportOptionsTemplateViewModel> Templates { get; set; }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        public string NewTemplateName
        {
            get => _newTemplateName;
            set
            {
                _newTemplateName = value;
                OnPropertyChanged(nameof(NewTemplateName));
                SaveTemplateCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Every condition must hold. For example, a name and today's date with no selected column
        /// options still gives false, and selecting one column flips it to true through the
        /// collection handler.
        /// </summary>
        public virtual bool CanExport => !string.IsNullOrWhiteSpace(ReportName) && ReportDate.HasValue &&
                                         IsAnySelectedReports && IsAnySelectedReportTypes && IsAnySelectedSections && IsAnySelectedColumns;

        /// <summary>
        /// Set by LoadWarningSectionAsync and cleared by the close commands. Nothing here sets it
        /// back to true except another load.
        /// </summary>
        public bool IsSynchroWarningRelevant
        {
            get => _isSynchroWarningRelevant;
            set
            {
                _isSynchroWarningRelevant = value;
                OnPropertyChanged(nameof(IsSynchroWarningRelevant));
            }
        }

        public bool IsFiltersWarningRelevant
        {
            get => _isFiltersWarningRelevant;
            set
            {
                _isFiltersWarningRelevant = value;
                OnPropertyChanged(nameof(IsFiltersWarningRelevant));
            }
        }

        public MutexAsyncCommand OpenTemplatesCommand { get; set; }
        public MutexAsyncCommand CancelExportCommand { get; set; }
        public MutexAsyncCommand ExportCommand { get; set; }
        public MutexAsyncCommand SavingProcessCommand { get; set; }
        public MutexAsyncCommand SaveTemplateCommand { get; set; }
        public Command CloseSynchroWarningCommand { get; set; }
        public Command CloseFiltersWarningCommand { get; set; }

        /// <summary>
        /// Builds the choice lists and their defaults. The weak handlers are created first because
        /// the selection collections subscribe to them as they are built.
        /// </summary>
        public ReservesExportOptionsViewModel(ReservesExportContext context, Report report, ReportRequestSource reportRequestSource = ReportRequestSource.Unknown)
        {
            _exportContext = context;
            _report = report;
            _reportRequestSource = reportRequestSource;

            _exportMandatoryCollectionsChanged = new WeakEventHandler<NotifyCollectionChangedEventArgs>(ExportMandatoryCollectionsChanged);
            _canModifyElementsDesignationChanged = new WeakEventHandler<NotifyCollectionChangedEventArgs>(CanModifyElementsDesignationChanged);

            Templates = new ObservableCollectionExtended<ExportOptionsTemplateViewModel>();

            // A date is set from the start, so the date condition of CanExport holds before any
            // template loads.
            ReportDate = DateTools.LocalTodayAtMidnightUtc();

            ReportFileFormats = new ObservableCollection<ReportFileFormatViewModel>(ReportOptionsHelper.GetAvailableReportFileFormats().Select(r => r.ToViewModel()));
            // Every available file format starts out selected.
            SelectedReportFileFormats = new ObservableCollectionExtended<ReportFileFormatViewModel>(ReportFileFormats);
            SelectedReportFileFormats.CollectionChanged += _exportMandatoryCollectionsChanged.Handler;

            // Starts empty. LoadReportTypesAsync fills it during LoadVMAsync.
            ReportTypes = new ObservableCollectionExtended<ReportTypeViewModel>();
            SelectedReportTypes = new ObservableCollectionExtended<ReportTypeViewModel>();
            SelectedReportTypes.CollectionChanged += _exportMandatoryCollectionsChanged.Handler;

            Formats = new ObservableCollection<FormatViewModel>(FormatExtensions.GetAvailableFormats().Select(pk => new FormatViewModel(pk)));
            // Each single-choice list defaults to its first entry until a template overrides it.
            // First throws on an empty sequence, so each source must yield at least one value.
            SelectedFormat = Formats.First();

            Orientations = new ObservableCollection<OrientationViewModel>(((Orientation[])Enum.GetValues(typeof(Orientation))).Select(o => o.ToViewModel()));
            SelectedOrientation = Orientations.First();

            PageBreaks = new ObservableCollection<PageBreakViewModel>(((PageBreak[])Enum.GetValues(typeof(PageBreak))).Select(pb => pb.ToViewModel()));
            SelectedPageBreak = PageBreaks.First();

            Extracts = new ObservableCollection<ExtractViewModel>(((Extract[])Enum.GetValues(typeof(Extract))).Select(e => e.ToViewModel()));
            SelectedExtract = Extracts.First();

            Organizations = new ObservableCollection<OrganizationViewModel>(((Organization[])Enum.GetValues(typeof(Organization))).Select(o => o.ToViewModel(_exportContext.AccessService)));
            SelectedOrganization = Organizations.First();

            // The counts are kept as strings for the picker. ImportOptionsInTemplate and
            // LoadTemplateAsync convert them with int.Parse.
            PhotosCounts = new ObservableCollection<string>
            {
                "1",
                "2",
                "3",
                "4",
                "5"
            };
            SelectedPhotosCount = PhotosCounts.First();

            SplitOptions = new ObservableCollection<SplitOptionViewModel>(((SplitOption[])Enum.GetValues(typeof(SplitOption))).Select(so => so.ToViewModel()));
            SelectedSplitOption = SplitOptions.First();

            // Entries may be SubSectionsViewModel groups, but SelectedSections only holds flat
            // SectionViewModel items (see LoadTemplateAsync).
            Sections = new ObservableCollection<ISectionViewModel>(_report.GetAvailableSectionsViewModel(_exportContext.AccessService));
            SelectedSections = new ObservableCollectionExtended<SectionViewModel>();
            SelectedSections.CollectionChanged += _exportMandatoryCollectionsChanged.Handler;
            // SelectedSections is the one collection with two handlers: one for export
            // availability and one for the designation rule.
            SelectedSections.CollectionChanged += _canModifyElementsDesignationChanged.Handler;

            Compressions = new ObservableCollection<CompressionViewModel>(((Compression[])Enum.GetValues(typeof(Compression))).Select(c => c.ToViewModel()));
            SelectedCompression = Compressions.First();

            ElementsDesignation = WordingOption.Defects.GetDefaultWording();

            ResetElementsDesignationCommand = new Command(() => ElementsDesignation = WordingOption.Defects.GetDefaultWording());

            // These defaults are overwritten by stored values for shared-areas reports in
            // LoadInitialOptionsAsync.
            SignatorySyndic = true;
            SignatoryConseil = false;
            ToggleSignatorySyndicCommand = new Command(() => SignatorySyndic = !SignatorySyndic);
            ToggleSignatoryConseilCommand = new Command(() => SignatoryConseil = !SignatoryConseil);

            // Starts empty. LoadColumnsAsync fills it during LoadVMAsync.
            ColumnOptions = new ObservableCollectionExtended<ColumnOptionViewModel>();

            SelectedColumnOptions = new ObservableCollectionExtended<ColumnOptionViewModel>();
            SelectedColumnOptions.CollectionChanged += _exportMandatoryCollectionsChanged.Handler;

            // Export passes canExport true. Its can-execute test is CanExport, which is re-queried
            // through the ChangeCanExecute calls in the setters and the collection handler.
            ExportCommand = new MutexAsyncCommand(async () => await FinalizeOptionsProcessAsync(canExport: true), () => CanExport);
            CancelExportCommand = new MutexAsyncCommand(async () => await FinalizeOptionsProcessAsync());
            CloseSynchroWarningCommand = new Command(() => CloseWarnings(synchroWarning: true));
            CloseFiltersWarningCommand = new Command(() => CloseWarnings(filtersWarning: true));
            SavingProcessCommand = new MutexAsyncCommand(LaunchSavingProcessAsync);
            // Saving a template is enabled only while NewTemplateName is not blank, and the
            // NewTemplateName setter re-queries this.
            SaveTemplateCommand = new MutexAsyncCommand(SaveTemplateAsync, () => !string.IsNullOrWhiteSpace(NewTemplateName));
            OpenTemplatesCommand = new MutexAsyncCommand(OpenTemplatesAsync);
        }

        private async Task OpenTemplatesAsync()
        {
            await DisplayPopupService.Instance.PushPopupAsync(new ReportTemplateSelector(this));
        }

        /// <summary>
        /// Names are matched with ==, which is exact and case-sensitive. An unknown name creates a
        /// model with a fresh id. An existing name asks for override confirmation, and a "no" saves
        /// nothing and leaves the popup open.
        /// </summary>
        private async Task SaveTemplateAsync()
        {
            ReportOptionsTemplateModel templateModel;

            IsLoading = true;

            var isNewTemplate = false;

            var target = Templates.FirstOrDefault(t => t.Name == NewTemplateName);
            var isConfirmed = true;

            if (target == null)
            {
                target = new ExportOptionsTemplateViewModel(new ReportOptionsTemplateModel(IdFactory.CreateId(typeof(ReportOptionsTemplateModel))) { Name = NewTemplateName });
                isNewTemplate = true;
            }
            else
            {
                isConfirmed = await Messager.MessageAsync(string.Empty, string.Format(Wording.Skeleton.exportTemplateOverride, NewTemplateName), Wording.Skeleton.yes, Wording.Skeleton.no);
            }

            // The as-check skips saving when the matched template's model is not a
            // ReportOptionsTemplateModel.
            if (isConfirmed && (templateModel = target.Model as ReportOptionsTemplateModel) != null)
            {
                ImportOptionsInTemplate(templateModel);

                await templateModel.Save();

                if (isNewTemplate)
                {
                    // Rebuilds the collection from a sorted copy so that the list stays in name
                    // order with the new entry included.
                    var templates = Templates.Append(target).OrderBy(t => t.Name).ToList();

                    Templates.Clear();
                    Templates.AddRange(templates);
                }

                _selectedTemplate = target;

                // Closes the topmost popup, which is the saving popup opened by
                // LaunchSavingProcessAsync.
                await DisplayPopupService.Instance.CloseTopPopupAsync();
            }

            // Reached on both the confirmed and the declined path.
            IsLoading = false;
        }

        /// <summary>
        /// Copies the current choices into the template, with enum choices stored as ints.
        /// </summary>
        private void ImportOptionsInTemplate(ReportOptionsTemplateModel template)
        {
            // The name is written only when it differs from the report's default wording.
            // Otherwise the template keeps its existing ReportName, which is null for a new model,
            // and LoadTemplateAsync then falls back to GetDefaultReportName.
            if (!Translator.IsDefaultBusinessWording(ReportName, _report.GetDefaultReportNameKey()))
            {
                template.ReportName = ReportName;
            }

            ReportOptionsTemplateHelper.ImportOptionInTemplate(template, SelectedReportFileFormats);
            ReportOptionsTemplateHelper.ImportOptionInTemplate(template, SelectedReportTypes);
            template.SelectedSize = (int)SelectedFormat.Format;
            template.SelectedPageBreak = (int)SelectedPageBreak.PageBreak;
            template.SelectedOrientation = (int)SelectedOrientation.Orientation;
            template.SelectedExtract = (int)SelectedExtract.Extract;
            template.SelectedOrganization = (int)SelectedOrganization.Organization;
            // The selected count is one of "1" to "5", so for example "3" is stored as 3.
            template.SelectedPhotosCount = int.Parse(SelectedPhotosCount);

            SectionExtensions.ImportOptionInTemplate(template, SelectedSections);

            template.SelectedSplitOption = (int)SelectedSplitOption.SplitOption;
            template.SelectedCompression = (int)SelectedCompression.Compression;

            // A wording is added only when it differs from the default. On load, a missing key
            // falls back to the default wording again.
            if (!string.Equals(WordingOption.Defects.GetWordingValue(this), WordingOption.Defects.GetDefaultWording()))
            {
                template.AddWording(WordingOption.Defects.GetWordingKey(), WordingOption.Defects.GetWordingValue(this));
            }

            // Receives both the selected columns and the full column list.
            ColumnOptionExtensions.ImportOptionInTemplate(template, SelectedColumnOptions, ColumnOptions);
        }

        /// <summary>
        /// Prefills the save popup with the current template's name, so saving again without
        /// renaming goes down the override path in SaveTemplateAsync.
        /// </summary>
        private async Task LaunchSavingProcessAsync()
        {
            NewTemplateName = _selectedTemplate?.Name ?? string.Empty;
            await DisplayPopupService.Instance.PushPopupAsync(new ReportOptionsSavingPopup(this));
        }

        /// <summary>
        /// Used by LoadInitialOptionsAsync when no options were saved for this report. Each call
        /// yields a model with a new id.
        /// </summary>
        protected virtual ReportOptionsTemplateModel GetDefaultTemplateModel()
        {
            return new ReportOptionsTemplateModel(IdFactory.CreateId(typeof(ReportOptionsTemplateModel)));
        }

        /// <summary>
        /// The selection is recorded even for null or the sentinel, but only a real model is
        /// loaded.
        /// </summary>
        public async Task SelectTemplateAsync(ExportOptionsTemplateViewModel rotvm)
        {
            _selectedTemplate = rotvm;

            if (_selectedTemplate?.Model is ReportOptionsTemplateModel templateModel && templateModel != _defaultEmptyTemplate)
            {
                await LoadTemplateAsync(templateModel);
            }
        }

        /// <summary>
        /// Each flag clears only its own warning.
        /// </summary>
        private void CloseWarnings(bool synchroWarning = false, bool filtersWarning = false)
        {
            if (synchroWarning)
            {
                IsSynchroWarningRelevant = false;
            }

            if (filtersWarning)
            {
                IsFiltersWarningRelevant = false;
            }
        }

        /// <summary>
        /// Shared by the four selection collections that CanExport depends on. It raises all four
        /// IsAny properties whichever collection changed.
        /// </summary>
        private void ExportMandatoryCollectionsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ExportCommand?.ChangeCanExecute();

            OnPropertyChanged(nameof(IsAnySelectedReports));
            OnPropertyChanged(nameof(IsAnySelectedReportTypes));
            OnPropertyChanged(nameof(IsAnySelectedSections));
            OnPropertyChanged(nameof(IsAnySelectedColumns));
        }

        /// <summary>
        /// For example, going from {Photos} to {} makes editing impossible, so a custom designation
        /// reverts to the default. ImportOptionsInTemplate then stores no wording for it.
        /// </summary>
        private void CanModifyElementsDesignationChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(CanModifyElementsDesignation));

            if (!CanModifyElementsDesignation && !string.Equals(ElementsDesignation, WordingOption.Defects.GetDefaultWording()))
            {
                ElementsDesignation = WordingOption.Defects.GetDefaultWording();
            }
        }

        /// <summary>
        /// Cancel closes the popup. Export sets IsLoading and persists the current options, and
        /// this method leaves the popup open.
        /// </summary>
        private async Task FinalizeOptionsProcessAsync(bool canExport = false)
        {
            if (!canExport)
            {
                await CloseCurrentOptionsPopupAsync();
            }
            else
            {
                IsLoading = true;

                await SaveOptionsForNextUsageAsync();
            }

            // Requires WaitForNewResultAsync to have created _tcsProcess first. Cancel resolves
            // the waiter with false and export with true. Once the exporter has stopped waiting
            // (no connection, critical error), a cancel only closes the popup.
            _tcsProcess.TrySetResult(canExport);
        }

        /// <summary>
        /// The site value may expand to several sites. Their sync states are fetched in parallel,
        /// null states are ignored, and any state other than UpToDate raises the warning. With no
        /// site the sync flag keeps its value.
        /// </summary>
        private async Task LoadWarningSectionAsync()
        {
            if (_exportContext.Site != null)
            {
                var states = await Task.WhenAll(_exportContext.Site.AsEnumerable().Select(site => LocalAncestorSynchronizationStateHelper.GetStateAsync(site.Id)));

                IsSynchroWarningRelevant = states.Any(state => state != null && state.AncestorState != AncestorSynchronizationState.UpToDate);
            }

            // False for any context that is not a FilteredExportContext or that has no active
            // filter.
            IsFiltersWarningRelevant = _exportContext is FilteredExportContext fec && fec.GetFilters().Any(f => f.IsFiltered);
        }

        /// <summary>
        /// Merges the report's column options with the enabled fields of the current reserve form
        /// template. Both kinds are ordered by the index their id or tag maps to, so fields can sit
        /// between fixed columns.
        /// </summary>
        protected virtual async Task LoadColumnsAsync()
        {
            var reserveFormTemplate = await ReferentielHelper.Instance.ReserveFormTemplates.GetCurrentFormTemplateAsync();

            var fieldColumns = reserveFormTemplate.EnabledFields.Select(ef => new FieldColumnOptionViewModel(ef)).ToList();
            var columns = _report.GetAvailableColumnOptions(_exportContext.AccessService, reserveFormTemplate).Select(co => co.ToViewModel()).ToList();

            // OrderBy is stable and report columns come first in the Concat, so on equal indexes a
            // report column stays ahead of a field column.
            var fullColumns = columns.Concat(fieldColumns).OrderBy(col => col is FieldColumnOptionViewModel fieldColumn ? GetReportColumnIndex(fieldColumn.Field.Id) : GetReportColumnIndex(ColumnTags.GetReportColumnTag(col.ColumnOption))).ToList();

            // This appends without clearing, so ColumnOptions must be empty beforehand.
            ColumnOptions.AddRange(fullColumns);
        }

        protected virtual int GetReportColumnIndex(string columnId)
        {
            return columnId.GetReportColumnIndex();
        }

        /// <summary>
        /// Clears first, so a repeated load replaces the report types instead of appending to them.
        /// </summary>
        protected virtual async Task LoadReportTypesAsync()
        {
            ReportTypes.Clear();
            ReportTypes.AddRange((await _report.GetAvailableTypesAsync(_reportRequestSource, _exportContext.AccessService)).Select(rt => rt.ToViewModel(_report)));
        }

        /// <summary>
        /// Overridable so that a subclass can show its own popup bound to this view model.
        /// </summary>
        protected virtual TemplatedPopupPage GetNewOptionsPopup()
        {
            return new ReservesExportOptionsPopup(this);
        }

        /// <summary>
        /// Saves under the report's template model id, which is the key LoadInitialOptionsAsync
        /// reads next time. For shared-areas reports the signatory flags are also written for each
        /// site.
        /// </summary>
        protected virtual async Task SaveOptionsForNextUsageAsync()
        {
            var options = new SerializedReportOptionsTemplate(_report.GetTemplateModelId());
            ImportOptionsInTemplate(options);

            if (_report.IsSharedAreasReport() && _exportContext.Site != null)
            {
                foreach (var site in _exportContext.Site.AsEnumerable())
                {
                    var sharedAreasOptions = await LazySerialization.GetOrCreateAsync<SerializedSharedAreasPVOptions>(site.Id, SerializedSharedAreasPVOptions.GetFileId(site.Id));

                    sharedAreasOptions.SignatoryConseil = SignatoryConseil;
                    sharedAreasOptions.SignatorySyndic = SignatorySyndic;

                    await sharedAreasOptions.SaveForImportAsync();
                }
            }

            await options.SaveForImport();
        }

        /// <summary>
        /// When nothing is stored, a fresh default template is applied. For shared-areas reports
        /// the signatory flags are read from _exportContext.Site.Id, so Site must be set for those
        /// reports.
        /// </summary>
        protected async Task LoadInitialOptionsAsync()
        {
            var serializedOptions = await LazySerialization.GetAsync<SerializedReportOptionsTemplate>(_report.GetTemplateModelId());

            await LoadTemplateAsync(serializedOptions ?? GetDefaultTemplateModel());

            if (_report.IsSharedAreasReport())
            {
                var siteId = _exportContext.Site.Id;

                var serializedSharedAreasOptions = await LazySerialization.GetOrCreateAsync<SerializedSharedAreasPVOptions>(siteId, SerializedSharedAreasPVOptions.GetFileId(siteId));

                SignatoryConseil = serializedSharedAreasOptions.SignatoryConseil;
                SignatorySyndic = serializedSharedAreasOptions.SignatorySyndic;
            }
        }

        /// <summary>
        /// Order matters: ReportTypes and ColumnOptions must be filled before
        /// LoadInitialOptionsAsync, because LoadTemplateAsync selects only among items already
        /// present in those lists.
        /// </summary>
        public async Task LoadVMAsync()
        {
            IsLoading = true;

            Templates.AddRange((await ReferentielAccessor.GetAllReportOptionsTemplatesAsync()).Select(template => new ExportOptionsTemplateViewModel(template)).OrderBy(t => t.Name));

            await LoadReportTypesAsync();

            await LoadColumnsAsync();

            await LoadWarningSectionAsync();

            await LoadInitialOptionsAsync();

            IsLoading = false;
        }

        /// <summary>
        /// Must mirror the five subscriptions made in the constructor.
        /// </summary>
        public virtual void Unload()
        {
            SelectedReportFileFormats.CollectionChanged -= _exportMandatoryCollectionsChanged.Handler;
            SelectedReportTypes.CollectionChanged -= _exportMandatoryCollectionsChanged.Handler;
            SelectedSections.CollectionChanged -= _exportMandatoryCollectionsChanged.Handler;
            SelectedSections.CollectionChanged -= _canModifyElementsDesignationChanged.Handler;
            SelectedColumnOptions.CollectionChanged -= _exportMandatoryCollectionsChanged.Handler;
        }

        /// <summary>
        /// Does nothing for null. Each stored value is matched against the available lists, and a
        /// value with no match leaves that choice null, except Format, which falls back to the
        /// first format.
        /// </summary>
        public virtual async Task LoadTemplateAsync(ReportOptionsTemplateModel templateSource)
        {
            if (templateSource != null)
            {
                IsLoading = true;

                ReportName = templateSource.ReportName ?? _report.GetDefaultReportName();

                var selectedReports = templateSource.GetSelectedReportFileFormats();
                SelectedReportFileFormats.Clear();
                // Only formats that are both stored and available are selected, so a stored format
                // that is no longer offered is silently dropped.
                SelectedReportFileFormats.AddRange(ReportFileFormats.Where(r => selectedReports.Contains(r.ReportFileFormat)));

                SelectedReportTypes.Clear();
                var selectedReportTypes = await templateSource.GetSelectedReportTypesAsync(_report, _reportRequestSource, _exportContext.AccessService);
                SelectedReportTypes.AddRange(ReportTypes.Where(rt => selectedReportTypes.Contains(rt.ReportType)));

                var selectedFormat = (Format)templateSource.SelectedSize;
                SelectedFormat = Formats.FirstOrDefault(fvm => fvm.Format == selectedFormat) ?? Formats.First();

                var selectedPageBreak = templateSource.GetSelectedPageBreak();
                SelectedPageBreak = PageBreaks.FirstOrDefault(pbvm => pbvm.PageBreak == selectedPageBreak);

                var selectedOrientation = templateSource.GetSelectedOrientation();
                SelectedOrientation = Orientations.FirstOrDefault(ovm => ovm.Orientation == selectedOrientation);

                var selectedExtract = templateSource.GetSelectedExtract();
                SelectedExtract = Extracts.FirstOrDefault(evm => evm.Extract == selectedExtract);

                var selectedOrganization = templateSource.GetSelectedOrganization();
                SelectedOrganization = Organizations.FirstOrDefault(ovm => ovm.Organization == selectedOrganization);

                // A stored count outside 1 to 5, such as 7, matches nothing and leaves
                // SelectedPhotosCount null.
                SelectedPhotosCount = PhotosCounts.FirstOrDefault(pc => int.Parse(pc) == templateSource.SelectedPhotosCount);

                var selectedSections = templateSource.GetSelectedSections(_report, _exportContext.AccessService);
                SelectedSections.Clear();
                // Groups are flattened into their children before matching. The Cast requires
                // every other entry to be a SectionViewModel, or it throws InvalidCastException.
                SelectedSections.AddRange(Sections.SelectMany(s => s is SubSectionsViewModel subSections ? (IEnumerable<ISectionViewModel>)subSections : s.AsEnumerable()).Cast<SectionViewModel>().Where(s => selectedSections.Contains(s.Section)));

                var selectedSplitOption = templateSource.GetSelectedSplitOption();
                SelectedSplitOption = SplitOptions.FirstOrDefault(sovm => sovm.SplitOption == selectedSplitOption);

                var selectedCompression = templateSource.GetSelectedCompression();
                SelectedCompression = Compressions.FirstOrDefault(cvm => cvm.Compression == selectedCompression);

                // Falls back to the default when the template has no wordings or no Defects key.
                ElementsDesignation = templateSource.Wordings?.TryGetValue(WordingOption.Defects.GetWordingKey(), null) ?? WordingOption.Defects.GetDefaultWording();

                var selectedColumns = await templateSource.GetSelectedColumnOptionsAsync(_report, _exportContext.AccessService);

                SelectedColumnOptions.Clear();
                // Field columns match on field id against selectedFields, and all other columns
                // match on their ColumnOption against selectedColumns.
                SelectedColumnOptions.AddRange(ColumnOptions.Where(co => co is FieldColumnOptionViewModel f ? selectedColumns.selectedFields.Contains(f.Field.Id) : selectedColumns.selectedColumns.Contains(co.ColumnOption)));

                IsLoading = false;
            }
        }

        /// <summary>
        /// A new popup is created on each call and remembered so that it can be closed later.
        /// </summary>
        public async Task LaunchExportOptionsPopupAsync()
        {
            _currentPopup = GetNewOptionsPopup();

            await DisplayPopupService.Instance.ShowPopupAsync(_currentPopup);
        }

        /// <summary>
        /// Each call replaces _tcsProcess, so only the latest waiter is resolved. It also clears
        /// the IsLoading that a previous export had set.
        /// </summary>
        public async Task<bool> WaitForNewResultAsync()
        {
            _tcsProcess = new TaskCompletionSource<bool>();

            IsLoading = false;

            return await _tcsProcess.Task;
        }

        public async Task CloseCurrentOptionsPopupAsync()
        {
            if (_currentPopup != null)
            {
                await DisplayPopupService.Instance.ClosePopupAsync(_currentPopup);
            }
        }
    }
}
