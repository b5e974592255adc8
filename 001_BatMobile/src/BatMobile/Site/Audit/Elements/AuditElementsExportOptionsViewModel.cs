/*
 * Collects the options for an audit elements report export and stores them as a reusable template
 * or as the options for the current export. The constructor fills every choice list and picks
 * defaults. LoadVMAsync then loads the saved templates, the forms used by the exported elements,
 * the warning flags and the last used options, in that order. A caller shows the popup with
 * LaunchExportOptionsPopupAsync and awaits WaitForNewResultAsync, which completes when
 * ExportCommand or CancelExportCommand runs FinalizeOptionsProcessAsync. Changes to the selection
 * collections raise the IsAnySelected properties again and re-evaluate whether ExportCommand can
 * run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Database.Accessors;
using BatMobile.Export.Options;
using BatMobile.Export.Options.Template;
using BatMobile.FormTemplates.Audit;
using BatMobile.SDK.Controls.Filters;
using BatMobile.Services;
using BatMobile.Site.Audit.Elements.Export.Columns;
using BatMobile.Site.Audit.Elements.Export.Options;
using BatMobile.Site.Audit.Elements.Options;
using BatMobile.Site.Audit.FormTemplates;
using BatMobile.Site.Flags;
using BatMobile.Site.Reserve.Export.Options;
using OrganizationViewModel = BatMobile.Site.Audit.Elements.Options.OrganizationViewModel;
using Organization = BatMobile.Site.Audit.Elements.Options.Organization;
using FieldColumnOptionViewModel = BatMobile.Site.Audit.Elements.Options.FieldColumnOptionViewModel;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Utils;
using MoreLinq;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.Site.Audit.Elements
{
    /// <summary>
    /// The popups and the template selector created here all receive this instance, so they bind to
    /// these properties and call SelectTemplateAsync through the template context interface.
    /// </summary>
    public class AuditElementsExportOptionsViewModel : ObservableObject, IExportOptionsTemplatesContext
    {
        #region Fields

        private bool _isLoading;
        private bool _isSynchroWarningRelevant;
        private bool _isFiltersWarningRelevant;

        /// <summary>
        /// Context for the audit report itself; its AccessService decides the available sections
        /// and its Site drives the synchronization warning.
        /// </summary>
        private AuditElementsExportContext _exportContext;
        /// <summary>
        /// Context passed to the constructor; it is only used to list the exported audit elements,
        /// whose form template ids decide which forms appear in Forms.
        /// </summary>
        private IAuditElementsExportContext _exportGlobalContext;
        /// <summary>
        /// A new instance is created by each WaitForNewResultAsync call and completed by
        /// FinalizeOptionsProcessAsync, so the caller's await ends with true for export and false
        /// for cancel.
        /// </summary>
        private TaskCompletionSource<bool> _tcsProcess;
        /// <summary>
        /// Set by LaunchExportOptionsPopupAsync and read by CloseCurrentOptionsPopupAsync, so
        /// closing only targets the popup this view model opened.
        /// </summary>
        private AuditElementsExportOptionsPopup _currentPopup;
    
        /// <summary>
        /// One handler instance is attached to every watched collection, so Unload can detach the
        /// same delegate from each of them.
        /// </summary>
        private WeakEventHandler<NotifyCollectionChangedEventArgs> _exportMandatoryCollectionsChanged;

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
        private TableOrientationViewModel _selectedTableOrientation;
        private bool _canSkipEmptyColumns;
        /// <summary>
        /// Never filled; SelectTemplateAsync compares against this instance and does not load it.
        /// </summary>
        private readonly AuditReportOptionsTemplateModel _defaultEmptyTemplate = new AuditReportOptionsTemplateModel();

        private string _newTemplateName;
        /// <summary>
        /// Set when a template is picked or saved, and read by LaunchSavingProcessAsync to prefill
        /// the name of the template to save.
        /// </summary>
        private ExportOptionsTemplateViewModel _selectedTemplate;
        
        #endregion

        #region Properties

        public string ReportName
        {
            get => _reportName;
            // The constructor assigns ReportDate before ExportCommand exists, which is why these
            // setters use a null-conditional call when refreshing the command.
            set
            {
                _reportName = value;
                OnPropertyChanged(nameof(ReportName));
                OnPropertyChanged(nameof(IsReportNameEmpty));
                ExportCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Whitespace-only names such as "  " count as empty, matching the name check in CanExport.
        /// </summary>
        public bool IsReportNameEmpty => string.IsNullOrWhiteSpace(ReportName);

        public DateTime? ReportDate
        {
            get => _reportDate;
            set
            {
                _reportDate = value;
                OnPropertyChanged(nameof(ReportDate));
                ExportCommand?.ChangeCanExecute();
            }
        }

        public ObservableCollection<ReportFileFormatViewModel> ReportFileFormats { get; set; }
        /// <summary>
        /// Starts with every available format selected; its changes feed the export availability
        /// through the shared handler.
        /// </summary>
        public ObservableCollectionExtended<ReportFileFormatViewModel> SelectedReportFileFormats { get; set; }

        /// <returns>Whether at least one report file format is selected</returns>
        public bool IsAnySelectedReports => SelectedReportFileFormats.Any();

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
        /// <summary>
        /// Holds only leaf sections; LoadTemplateAsync fills it from the flattened Sections list,
        /// and it starts empty, so export is blocked until a section is chosen.
        /// </summary>
        public ObservableCollectionExtended<SectionViewModel> SelectedSections { get; set; }

        /// <returns>Whether at least one section is selected</returns>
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

        public ObservableCollection<TableOrientationViewModel> TableOrientations { get; set; }

        public TableOrientationViewModel SelectedTableOrientation
        {
            get => _selectedTableOrientation;
            set
            {
                _selectedTableOrientation = value;
                OnPropertyChanged(nameof(SelectedTableOrientation));
            }
        }

        public bool CanSkipEmptyColumns
        {
            get => _canSkipEmptyColumns;
            set
            {
                _canSkipEmptyColumns = value;
                OnPropertyChanged(nameof(CanSkipEmptyColumns));
            }
        }
        /// <summary>
        /// Filled by LoadFormsColumnsAsync with one entry per distinct form template of the
        /// exported elements; each entry carries its own column selection.
        /// </summary>
        public ObservableCollectionExtended<AuditFormTemplateColumnsViewModel> Forms { get; set; }

        public ObservableCollectionExtended<ExportOptionsTemplateViewModel> Templates { get; set; }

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

        public MutexAsyncCommand OpenTemplatesCommand { get; set; }
        public MutexAsyncCommand SavingProcessCommand { get; set; }
        public MutexAsyncCommand SaveTemplateCommand { get; set; }

        #endregion

        #region Warnings Properties

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        /// <summary>
        /// Needs a non-blank name, a date, one report format, one section, and at least one column
        /// on every form. All returns true on an empty Forms, so with no forms only the first four
        /// checks matter, while a null Forms blocks export.
        /// </summary>
        public bool CanExport => !string.IsNullOrWhiteSpace(ReportName) && ReportDate.HasValue && IsAnySelectedReports && IsAnySelectedSections && Forms?.All(f => f.IsAnySelectedColumns) == true;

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

        #endregion

        #region Commands

        public MutexAsyncCommand CancelExportCommand { get; set; }
        public MutexAsyncCommand ExportCommand { get; set; }
        public Command SwitchCanSkipEmptyColumnsCommand { get; set; }
        public Command CloseSynchroWarningCommand { get; set; }
        public Command CloseFiltersWarningCommand { get; set; }

        #endregion

        /// <summary>
        /// Fills each option list from its enum or available values and selects the first entry of
        /// each. Commands are created last.
        /// </summary>
        public AuditElementsExportOptionsViewModel(IAuditElementsExportContext context)
        {
            _exportGlobalContext = context;
            // The context must return an AuditElementsExportContext for the audit report, since
            // the section list below and the later loading steps dereference it.
            _exportContext = context.GetExportContext(Report.Audit) as AuditElementsExportContext;
            _exportMandatoryCollectionsChanged = new WeakEventHandler<NotifyCollectionChangedEventArgs>(ExportMandatoryCollectionsChanged);

            Templates = new ObservableCollectionExtended<ExportOptionsTemplateViewModel>();

            // Provides a default date so CanExport's date condition holds before any template is
            // loaded.
            ReportDate = DateTools.LocalTodayAtMidnightUtc();

            ReportFileFormats = new ObservableCollection<ReportFileFormatViewModel>(ReportFileFormatExtensions.GetAvailableReportFileFormats().Select(r => r.ToViewModel()));
            // Initialised with all formats, so every format is selected by default until a
            // template says otherwise.
            SelectedReportFileFormats = new ObservableCollectionExtended<ReportFileFormatViewModel>(ReportFileFormats);
            SelectedReportFileFormats.CollectionChanged += _exportMandatoryCollectionsChanged.Handler;

            Formats = new ObservableCollection<FormatViewModel>(FormatExtensions.GetAvailableFormats().Select(pk => new FormatViewModel(pk)));
            // Each single-choice list below defaults to its first value; LoadTemplateAsync
            // replaces these defaults later.
            SelectedFormat = Formats.First();
            
            Orientations = new ObservableCollection<OrientationViewModel>(Enum.GetValues(typeof(Orientation)).Cast<Orientation>().Select(o => o.ToViewModel()));
            SelectedOrientation = Orientations.First();

            PageBreaks = new ObservableCollection<PageBreakViewModel>(Enum.GetValues(typeof(PageBreak)).Cast<PageBreak>().Select(pb => pb.ToViewModel()));
            SelectedPageBreak = PageBreaks.First();

            Extracts = new ObservableCollection<ExtractViewModel>(Enum.GetValues(typeof(Extract)).Cast<Extract>().Select(e => e.ToViewModel()));
            SelectedExtract = Extracts.First();

            Organizations = new ObservableCollection<OrganizationViewModel>(Enum.GetValues(typeof(Organization)).Cast<Organization>().Select(o => o.ToViewModel()));
            SelectedOrganization = Organizations.First();

            // Kept as strings for display; ImportOptionsInTemplate and LoadTemplateAsync convert
            // with int.Parse, so every entry must stay a valid integer.
            PhotosCounts = new ObservableCollection<string>()
            {
                "1",
                "2",
                "3",
                "4",
                "5"
            };
            SelectedPhotosCount = PhotosCounts.First();

            SplitOptions = new ObservableCollection<SplitOptionViewModel>(Enum.GetValues(typeof(SplitOption)).Cast<SplitOption>().Select(so => so.ToViewModel()));
            SelectedSplitOption = SplitOptions.First();

            Sections = new ObservableCollection<ISectionViewModel>(SectionExtensions.GetAvailableSectionsViewModel(Report.Audit, _exportContext.AccessService));
            SelectedSections = new ObservableCollectionExtended<SectionViewModel>();
            SelectedSections.CollectionChanged += _exportMandatoryCollectionsChanged.Handler;

            Compressions = new ObservableCollection<CompressionViewModel>(Enum.GetValues(typeof(Compression)).Cast<Compression>().Select(c => c.ToViewModel()));
            SelectedCompression = Compressions.First();

            TableOrientations = new ObservableCollection<TableOrientationViewModel>(Enum.GetValues(typeof(TableOrientation)).Cast<TableOrientation>().Select(to => to.ToViewModel()));
            SelectedTableOrientation = TableOrientations.First();

            Forms = new ObservableCollectionExtended<AuditFormTemplateColumnsViewModel>();

            // Toggling through a command lets the view flip the flag without a two-way binding.
            SwitchCanSkipEmptyColumnsCommand = new Command(() => CanSkipEmptyColumns = !CanSkipEmptyColumns);
            // canExecute reads CanExport, so it is re-evaluated by ChangeCanExecute from the name
            // and date setters and from the collection handler.
            ExportCommand = new MutexAsyncCommand(async () => { await FinalizeOptionsProcessAsync(canExport: true); }, canExecute: () => CanExport);
            CancelExportCommand = new MutexAsyncCommand(async () => { await FinalizeOptionsProcessAsync(); });
            CloseSynchroWarningCommand = new Command(() => CloseWarnings(synchroWarning: true));
            CloseFiltersWarningCommand = new Command(() => CloseWarnings(filtersWarning: true));
            SavingProcessCommand = new MutexAsyncCommand(LaunchSavingProcessAsync);
            // Saving is enabled only while NewTemplateName is non-blank; its setter refreshes this
            // command.
            SaveTemplateCommand = new MutexAsyncCommand(SaveTemplateAsync, () => !string.IsNullOrWhiteSpace(NewTemplateName));
            OpenTemplatesCommand = new MutexAsyncCommand(OpenTemplatesAsync);
        }

        #region Templates Management

        /// <summary>
        /// Open the Templates popup
        /// </summary>
        private async Task OpenTemplatesAsync()
        {
            await DisplayPopupService.Instance.PushPopupAsync(new ReportTemplateSelector(this));
        }

        /// <summary>
        /// Save or update a template
        /// </summary>
        private async Task SaveTemplateAsync()
        {
            // IsLoading is reset at the end on every path, including when the user declines to
            // override.
            IsLoading = true;

            var isNewTemplate = false;
            // Matching is on the exact name, so a name differing only by case creates a new
            // template instead of overriding.
            var target = Templates.FirstOrDefault(t => t.Name == NewTemplateName);
            var isConfirmed = true;

            // A new template gets a fresh id and needs no confirmation; an existing name asks the
            // user whether to override it, and a refusal skips saving and leaves the popup open.
            if (target == null)
            {
                target = new ExportOptionsTemplateViewModel(new AuditReportOptionsTemplateModel(IdFactory.CreateId(typeof(AuditReportOptionsTemplateModel)))
                {
                    Name = NewTemplateName
                });
                isNewTemplate = true;
            }
            else
                isConfirmed = await ApplicationServices.Messager.MessageAsync(string.Empty, string.Format(Wording.Skeleton.exportTemplateOverride, NewTemplateName), Wording.Skeleton.yes, Wording.Skeleton.no);

            // The pattern match also guards against a template whose model is of another type,
            // which is then neither saved nor selected.
            if (isConfirmed && target.Model is AuditReportOptionsTemplateModel templateModel)
            {
                ImportOptionsInTemplate(templateModel);

                await templateModel.Save();

                if (isNewTemplate)
                {
                    // Rebuilds the list sorted by name: with "A" and "C" present, saving "B"
                    // yields A, B, C.
                    var templates = Enumerable.Append(Templates, target).OrderBy(t => t.Name).ToList();
                    Templates.Clear();
                    Templates.AddRange(templates);
                }

                // Remembering the saved template makes the next save prefill its name.
                _selectedTemplate = target;

                // Closes the topmost popup, which is the saving popup opened by
                // LaunchSavingProcessAsync.
                await DisplayPopupService.Instance.CloseTopPopupAsync();
            }

            IsLoading = false;
        }

        /// <summary>
        /// Import the selected options into a template
        /// </summary>
        /// <param name="template">Template to fill</param>
        private void ImportOptionsInTemplate(AuditReportOptionsTemplateModel template)
        {
            // Enum selections are stored as their integer values; LoadTemplateAsync reads them
            // back through the template's Get methods.
            template.ReportName = ReportName;
            template.ImportOptionInTemplate(SelectedReportFileFormats);
            // The chosen format is stored in the SelectedSize property.
            template.SelectedSize = (int) SelectedFormat.Format;
            template.SelectedPageBreak = (int) SelectedPageBreak.PageBreak;
            template.SelectedOrientation = (int) SelectedOrientation.Orientation;
            template.SelectedExtract = (int) SelectedExtract.Extract;
            template.SelectedOrganization = (int) SelectedOrganization.Organization;
            // Relies on every PhotosCounts entry being numeric, so "3" is stored as 3.
            template.SelectedPhotosCount = int.Parse(SelectedPhotosCount);
            SectionExtensions.ImportOptionInTemplate(template, SelectedSections);
            template.SelectedSplitOption = (int) SelectedSplitOption.SplitOption;
            template.SelectedCompression = (int) SelectedCompression.Compression;
            template.SelectedTableOrientation = (int) SelectedTableOrientation.TableOrientation;
            template.CanSkipEmptyColumns = CanSkipEmptyColumns;
            template.ImportOptionInTemplate(Forms);

        }

        /// <summary>
        /// Prepare the template and display the save popup
        /// </summary>
        private async Task LaunchSavingProcessAsync()
        {
            // Prefills the save popup with the last selected or saved template name, or an empty
            // name when none, which keeps SaveTemplateCommand disabled.
            NewTemplateName = _selectedTemplate?.Name ?? string.Empty;

            await DisplayPopupService.Instance.PushPopupAsync(new ReportOptionsSavingPopup(this));
        }

        /// <returns>The default empty template</returns>
        private AuditReportOptionsTemplateModel GetDefaultTemplateModel() => new AuditReportOptionsTemplateModel(IdFactory.CreateId(typeof(AuditReportOptionsTemplateModel)))
        {
            // Used when no last options were stored: a new id and the default audit report name,
            // with every other option left at the model's defaults.
            ReportName = ReportExtensions.GetDefaultReportName(Report.Audit)
        };
            
        /// <summary>
        /// Select and load from a template
        /// </summary>
        /// <param name="rotvm">Template to load from</param>
        public async Task SelectTemplateAsync(ExportOptionsTemplateViewModel rotvm)
        {
            // The selection is kept even when nothing is loaded, so a later save prefills its
            // name.
            _selectedTemplate = rotvm;

            // Null selections, models of another type and the _defaultEmptyTemplate instance
            // change nothing else.
            if (_selectedTemplate?.Model is AuditReportOptionsTemplateModel templateModel && templateModel != _defaultEmptyTemplate)
            {
                await LoadTemplateAsync(templateModel);
            }
        }

        /// <summary>
        /// Load the template into the viewmodel
        /// </summary>
        /// <param name="templateSource">Template to load from</param>
        public async Task LoadTemplateAsync(AuditReportOptionsTemplateModel templateSource)
        {
            // A null source is ignored and leaves the current options and IsLoading untouched.
            if (templateSource != null)
            {
                IsLoading = true;

                // Assigning through the properties raises change notifications and refreshes
                // ExportCommand.
                ReportName = templateSource.ReportName;

                var selectedReports = templateSource.GetSelectedReportFileFormats();
                SelectedReportFileFormats.Clear();
                // Keeps the order of ReportFileFormats and ignores stored formats that are no
                // longer available.
                SelectedReportFileFormats.AddRange(ReportFileFormats.Where(r => selectedReports.Contains(r.ReportFileFormat)));

                var selectedFormat = (Format) templateSource.SelectedSize;
                // Only the format falls back to the first entry when the stored value is not
                // offered; the selections below take the FirstOrDefault result as is.
                SelectedFormat = Formats.FirstOrDefault(fvm => fvm.Format == selectedFormat) ?? Formats.First();

                var selectedPageBreak = templateSource.GetSelectedPageBreak();
                SelectedPageBreak = PageBreaks.FirstOrDefault(pbvm => pbvm.PageBreak == selectedPageBreak);

                var selectedOrientation = templateSource.GetSelectedOrientation();
                SelectedOrientation = Orientations.FirstOrDefault(ovm => ovm.Orientation == selectedOrientation);

                var selectedExtract = templateSource.GetSelectedExtract();
                SelectedExtract = Extracts.FirstOrDefault(evm => evm.Extract == selectedExtract);

                var selectedOrganization = templateSource.GetSelectedOrganization();
                SelectedOrganization = Organizations.FirstOrDefault(ovm => ovm.Organization == selectedOrganization);

                // Compares numerically, so a stored count of 2 selects the "2" entry.
                SelectedPhotosCount = PhotosCounts.FirstOrDefault(pc => int.Parse(pc) == templateSource.SelectedPhotosCount);

                var selectedSections = templateSource.GetSelectedSections(Report.Audit, _exportContext.AccessService);
                SelectedSections.Clear();
                // Sections nested in a SubSectionsViewModel are expanded into their children and
                // other entries are taken as they are, so stored sections can match at any level
                // before selection.
                SelectedSections.AddRange(Sections.SelectMany(s => s is SubSectionsViewModel ssvm ? ssvm : s.AsEnumerable()).Cast<SectionViewModel>().Where(s => selectedSections.Contains(s.Section)));

                var selectedSplitOption = templateSource.GetSelectedSplitOption();
                SelectedSplitOption = SplitOptions.FirstOrDefault(sovm => sovm.SplitOption == selectedSplitOption);

                var selectedCompression = templateSource.GetSelectedCompression();
                SelectedCompression = Compressions.FirstOrDefault(cvm => cvm.Compression == selectedCompression);

                var selectedTableOrientation = templateSource.GetSelectedTableOrientation();
                SelectedTableOrientation = TableOrientations.FirstOrDefault(tovm => tovm.TableOrientation == selectedTableOrientation);

                CanSkipEmptyColumns = templateSource.CanSkipEmptyColumns;
                Forms.ForEach(form =>
                {
                    // Column selections are rebuilt per form: with stored data for the form's id,
                    // a field column matches by field id and any other column by its report tag;
                    // without it, every column except the photos and ColumnTags.LotEntrepriseTag
                    // columns is selected.
                    form.SelectedColumnOptions.Clear();
                    if (templateSource.AuditFormColumns.TryGetValue(form.AuditFormTemplate.Id, out var formData))
                        form.SelectedColumnOptions.AddRange(form.ColumnOptions.Where(co => formData.Contains(co is FieldColumnOptionViewModel fcovm ? fcovm.Field.Id : ColumnTags.GetReportColumnTag(co.ColumnOption))));
                    else
                        form.SelectedColumnOptions.AddRange(form.ColumnOptions.Where(co => !new List<string>{ColumnTags.PhotosTag,ColumnTags.LotEntrepriseTag}.Contains(ColumnTags.GetReportColumnTag(co.ColumnOption))));
                });

                // Forms must already be loaded for their column selections to be restored, which
                // is why LoadVMAsync loads forms before the initial options.
                IsLoading = false;
            }
        }
        #endregion

        #region Warnings Management

        /// <summary>
        /// To close the warnings definitively
        /// </summary>
        private void CloseWarnings(bool synchroWarning = false, bool filtersWarning = false)
        {
            // Each flag only turns its warning off; nothing here turns it back on.
            if (synchroWarning)
            {
                IsSynchroWarningRelevant = false;
            }

            if (filtersWarning)
            {
                IsFiltersWarningRelevant = false;
            }
        }
        #endregion

        #region Events Management

        /// <summary>
        /// On the output collections changed, update the view
        /// </summary>
        private void ExportMandatoryCollectionsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change to a watched selection can flip CanExport, so the command and both
            // IsAnySelected properties are refreshed.
            ExportCommand?.ChangeCanExecute();

            OnPropertyChanged(nameof(IsAnySelectedReports));
            OnPropertyChanged(nameof(IsAnySelectedSections));
        }
        #endregion

        #region Load/Send Options

        /// <summary>
        /// Load the last options selected by the user
        /// </summary>
        private async Task LoadInitialOptionsAsync()
        {
            // Reads the options last used for an export, stored under the audit report's template
            // id by FinalizeOptionsProcessAsync.
            var serializedOptions = await LazySerialization.GetAsync<SerializedAuditReportOptionsTemplate>(ReportExtensions.GetTemplateModelId(Report.Audit));

            // On first use there is nothing stored, so the default template supplies the report
            // name.
            await LoadTemplateAsync(serializedOptions ?? GetDefaultTemplateModel());
        }

        /// <summary>
        /// Finish the process to select the options
        /// </summary>
        /// <param name="canExport">Can we allow export</param>
        private async Task FinalizeOptionsProcessAsync(bool canExport = false)
        {
            // Cancelling closes the options popup; exporting leaves it open and IsLoading stays
            // true.
            if (!canExport)
            {
                await CloseCurrentOptionsPopupAsync();
            }
            else
            {
                IsLoading = true;

                // Uses the same fixed id that LoadInitialOptionsAsync reads, so these options
                // become the defaults of the next export.
                var options = new SerializedAuditReportOptionsTemplate(ReportExtensions.GetTemplateModelId(Report.Audit));

                ImportOptionsInTemplate(options);
                await options.SaveForImport();
            }
            
            // Requires WaitForNewResultAsync to have created the completion source before either
            // command runs; this ends the caller's wait with the export choice.
            _tcsProcess.SetResult(canExport);
        }
        #endregion

        #region Load UI

        /// <summary>
        /// Load all the data of the field template
        /// </summary>
        public async Task LoadVMAsync()
        {
            // IsLoading stays true until every step below has finished.
            IsLoading = true;

            // Templates are sorted by name here, the same order SaveTemplateAsync keeps when
            // adding one.
            Templates.AddRange((await ReferentielAccessor.GetAllAuditReportOptionsTemplatesAsync()).Select(template => new ExportOptionsTemplateViewModel(template)).OrderBy(t => t.Name));
            
            // Forms load before the initial options so that LoadTemplateAsync can restore each
            // form's column selection.
            await LoadFormsColumnsAsync();
            await LoadWarningSectionAsync();
            await LoadInitialOptionsAsync();

            IsLoading = false;
        }

        /// <summary>
        /// Load the warning labels
        /// </summary>
        private async Task LoadWarningSectionAsync()
        {
            if (_exportContext.Site != null)
            {
                // The synchronization warning is only evaluated when the export has a site;
                // otherwise the flag stays false.
                var siteState = await LocalAncestorSynchronizationStateHelper.GetStateAsync(_exportContext.Site.Id);
                // A missing state does not raise the warning; any state other than up to date
                // does.
                IsSynchroWarningRelevant = siteState != null && siteState.AncestorState != AncestorSynchronizationState.UpToDate;
            }

            // Only a filtered context can show the filters warning, and only when at least one of
            // its filters is active.
            IsFiltersWarningRelevant = _exportContext is FilteredAuditElementsExportContext fec && fec.GetFilters().Any(f => f.IsFiltered);
        }

        /// <summary>
        /// Load the available forms into the viemodel
        /// </summary>
        private async Task LoadFormsColumnsAsync()
        {
            // Distinct ids avoid loading the same form template once per audit element.
            var formIds = (await _exportGlobalContext.GetAuditElementsAsync()).Select(e => e.AuditFormTemplateId).Distinct().ToList();
            var forms = await formIds.SelectAsync(fi => AuditFormTemplateAccessor.GetAuditFormTemplateAsync(fi));
            // Deduplicated again by template id before one column view model is built and loaded
            // per form.
            var formVMs = MoreEnumerable.DistinctBy(forms, f => f.Id).Select(f => new AuditFormTemplateColumnsViewModel(f)).ToList();
            await formVMs.ForEachAsync(f => f.LoadVMAsync());
            Forms.AddRange(formVMs.OrderBy(f => f.Label));
            // Subscribes each form's column selection, so emptying a form's columns disables
            // export.
            Forms.ForEach(f => f.SelectedColumnOptions.CollectionChanged += _exportMandatoryCollectionsChanged.Handler);
        }

        /// <summary>
        /// Unload unused collections
        /// </summary>
        public void Unload()
        {
            // Detaches the shared handler from every collection LoadFormsColumnsAsync and the
            // constructor subscribed to.
            SelectedReportFileFormats.CollectionChanged -= _exportMandatoryCollectionsChanged.Handler;
            SelectedSections.CollectionChanged -= _exportMandatoryCollectionsChanged.Handler;
            Forms.ForEach(f =>
            {
                // Each form is also unloaded after its handler is removed.
                f.SelectedColumnOptions.CollectionChanged -= _exportMandatoryCollectionsChanged.Handler;
                f.Unload();
            });
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Launch the popup which allow to select the export format
        /// </summary>
        public async Task LaunchExportOptionsPopupAsync()
        {
            // The popup is kept so that CloseCurrentOptionsPopupAsync can close this exact
            // instance.
            _currentPopup = new AuditElementsExportOptionsPopup(this);
            await DisplayPopupService.Instance.ShowPopupAsync(_currentPopup);
        }

        /// <summary>
        /// Wait for the new results
        /// </summary>
        /// <returns>Wait for the options process to finish and returns if the user clicked on the CanExport button</returns>
        public async Task<bool> WaitForNewResultAsync()
        {
            // Each call replaces the previous completion source; the returned task ends only when
            // FinalizeOptionsProcessAsync sets its result.
            _tcsProcess = new TaskCompletionSource<bool>();
            IsLoading = false;
            return await _tcsProcess.Task;
        }

        /// <summary>
        /// Close the popup
        /// </summary>
        public async Task CloseCurrentOptionsPopupAsync()
        {
            // Does nothing when no options popup was opened through LaunchExportOptionsPopupAsync.
            if (_currentPopup is AuditElementsExportOptionsPopup popup)
            {
                await DisplayPopupService.Instance.ClosePopupAsync(popup);
            }
        }

        #endregion
    }
}
