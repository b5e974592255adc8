/*
 * Backs the minute-report export options popup. For each option group it keeps a list of available
 * choices and an observable selection, and it maps those selections to and from a
 * SiteMinuteReportOptionsTemplate. LoadVMAsync fills the lists that depend on the minute
 * (templates, sections, presence columns), checks the synchronization state, then pushes the
 * stored initial options through LoadTemplateAsync. The user can apply a saved template through
 * SelectTemplateAsync or save the current selections under a name, and ImportOptionsInTemplate
 * does the reverse mapping both for templates and for the options saved at export. A caller shows
 * the popup with LaunchExportOptionsPopupAsync and awaits WaitForNewResultAsync, which yields true
 * after ExportCommand or false after CancelExportCommand.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Linq;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using BatMobile.Export.Options;
using BatMobile.Export.Options.Template;
using BatMobile.Skeleton;
using BatMobile.Services;
using System.Collections.Specialized;
using SolbeRia.PCL.SDK.Observable;
using BatMobile.SDK.Utils;
using BatMobile.Database.Accessors;
using BatMobile.Wording;
using BatMobile.Skeleton.Save;
using BatMobile.Site.Flags;
using BatMobile.Skeleton.Utils;
using BatMobile.Site.CompteRendu.Export.Options;

namespace BatMobile.Site.CompteRendu.Export
{
    using Element = Options.Element;
    using Section = Options.Section;
    using static BatMobile.Skeleton.ApplicationServices;

    public class MinuteExportOptionsViewModel : ObservableObject, IExportOptionsTemplatesContext
    {
        /// <summary>
        /// Blank template created once in the constructor and used only as a marker in
        /// SelectTemplateAsync: selecting a template whose model is this instance leaves the
        /// current selections untouched.
        /// </summary>
        private readonly SiteMinuteReportOptionsTemplate _defaultEmptyTemplate;
        private bool _isLoading;
        private bool _isSynchroWarningRelevant;
        /// <summary>
        /// Created by WaitForNewResultAsync and completed by FinalizeOptionsProcessAsync, so a wait
        /// must be started before export or cancel runs, or SetResult is called on null.
        /// </summary>
        private TaskCompletionSource<bool> _tcsProcess;
        /// <summary>
        /// Set by LaunchExportOptionsPopupAsync; CloseCurrentOptionsPopupAsync does nothing while
        /// it is still null.
        /// </summary>
        private MinuteExportOptionsPopup _currentPopup;
        private SiteMinute _siteMinute;
        /// <summary>
        /// Wrapped handlers attached to the selection collections in the constructor and detached
        /// in Unload; the same instance must be used for both so the removal matches.
        /// </summary>
        private WeakEventHandler<NotifyCollectionChangedEventArgs> _exportMandatoryCollectionsChanged;
        private WeakEventHandler<NotifyCollectionChangedEventArgs> _selectedSectionsCollectionChanged;
        private CompressionViewModel _selectedCompression;
        private string _newTemplateName;
        /// <summary>
        /// Last template chosen in SelectTemplateAsync or written by SaveTemplateAsync;
        /// LaunchSavingProcessAsync uses its name to prefill the save field.
        /// </summary>
        private ExportOptionsTemplateViewModel _selectedTemplate;

        public ObservableCollection<ReportFileFormatViewModel> ReportFileFormats { get; set; }
        public ObservableCollectionExtended<ReportFileFormatViewModel> SelectedReportFileFormats { get; set; }
        /// <summary>
        /// Computed on each read; ExportMandatoryCollectionsChanged raises its change notification
        /// whenever the selection changes.
        /// </summary>
        public bool IsAnySelectedReports => SelectedReportFileFormats.Any();

        public ObservableCollectionExtended<ReportTypeViewModel> ReportTypes { get; set; }
        public ObservableCollectionExtended<ReportTypeViewModel> SelectedReportTypes { get; set; }
        public bool IsAnySelectedReportTypes => SelectedReportTypes.Any();

        public ObservableCollection<PageSettingViewModel> PageSettings { get; set; }
        public ObservableCollectionExtended<PageSettingViewModel> SelectedPageSettings { get; set; }

        public ObservableCollectionExtended<SectionViewModel> Sections { get; set; }
        public ObservableCollectionExtended<SectionViewModel> SelectedSections { get; set; }
        public bool IsAnySelectedSections => SelectedSections.Any();

        public ObservableCollection<CompressionViewModel> Compressions { get; set; }
        public CompressionViewModel SelectedCompression
        {
            // Plain backing field; LoadTemplateAsync can set this to null when no compression in
            // the list matches the template.
            get => _selectedCompression;
            set
            {
                _selectedCompression = value;
                OnPropertyChanged(nameof(SelectedCompression));
            }
        }

        public ObservableCollection<ElementViewModel> Elements { get; set; }
        public ObservableCollectionExtended<ElementViewModel> SelectedElements { get; set; }

        public ObservableCollectionExtended<PresencesColumnOptionViewModel> IntervenantsColumnOptions { get; set; }
        /// <summary>
        /// Filtered view over IntervenantsColumnOptions that keeps only items whose IsVisible is
        /// true; LoadTemplateAsync selects from this view, so hidden options never end up selected.
        /// </summary>
        public CollectionViewSource<PresencesColumnOptionViewModel> DisplayedIntervenantsColumnOptions { get; set; }
        public ObservableCollectionExtended<PresencesColumnOptionViewModel> SelectedIntervenantsColumnOptions { get; set; }

        public ObservableCollectionExtended<PresencesColumnOptionViewModel> PrestatairesColumnOptions { get; set; }
        /// <summary>
        /// Same filtering as the intervenants view, applied to the prestataires column options.
        /// </summary>
        public CollectionViewSource<PresencesColumnOptionViewModel> DisplayedPrestatairesColumnOptions { get; set; }
        public ObservableCollectionExtended<PresencesColumnOptionViewModel> SelectedPrestatairesColumnOptions { get; set; }

        /// <summary>
        /// Each of these visibility flags is derived from SelectedSections, and
        /// SelectedSectionsCollectionChanged raises all five at once.
        /// </summary>
        public bool IsPresencesColumnOptionsVisible => SelectedSections.Any(ss => ss.Section == Section.Presences);

        public ObservableCollection<NotesColumnOptionViewModel> GeneralColumnOptions { get; set; }
        public ObservableCollectionExtended<NotesColumnOptionViewModel> SelectedGeneralColumnOptions { get; set; }
        public bool IsGeneralColumnOptionsVisible => SelectedSections.Any(ss => ss.Section == Section.General);

        public ObservableCollection<NotesColumnOptionViewModel> CoordinationColumnOptions { get; set; }
        public ObservableCollectionExtended<NotesColumnOptionViewModel> SelectedCoordinationColumnOptions { get; set; }
        public bool IsCoordinationColumnOptionsVisible => SelectedSections.Any(ss => ss.Section == Section.Coordination);

        public ObservableCollection<NotesColumnOptionViewModel> LotsColumnOptions { get; set; }
        public ObservableCollectionExtended<NotesColumnOptionViewModel> SelectedLotsColumnOptions { get; set; }
        public bool IsLotsColumnOptionsVisible => SelectedSections.Any(ss => ss.Section == Section.SuiviLot);

        public ObservableCollection<NotesColumnOptionViewModel> AnnexesColumnOptions { get; set; }
        public ObservableCollectionExtended<NotesColumnOptionViewModel> SelectedAnnexesColumnOptions { get; set; }
        public bool IsAnnexesColumnOptionsVisible => SelectedSections.Any(ss => ss.Section == Section.Annexes);

        public ObservableCollectionExtended<ExportOptionsTemplateViewModel> Templates { get; set; }
        /// <summary>
        /// Save command's can-execute depends on this name, so each change asks it to re-evaluate;
        /// the null-conditional call keeps the setter usable before the command exists.
        /// </summary>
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

        /// <summary>
        /// Set by LoadWarningSectionAsync and cleared by CloseSynchroWarningCommand.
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

        /// <summary>
        /// Indique si l'export peut avoir lieu
        /// </summary>
        public bool CanExport => IsAnySelectedReports && IsAnySelectedReportTypes && IsAnySelectedSections;

        /// <summary>
        /// Indique que l'on est en mode chargement, on bloque l'ensemble des inputs
        /// </summary>
        public bool IsLoading
        {
            // Set true around loading, saving and export so the view can block input, and reset
            // when those steps finish.
            get => _isLoading;
            set
            {
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        /// <summary>
        /// Commande pour annuler l'export
        /// </summary>
        public MutexAsyncCommand CancelExportCommand { get; set; }

        /// <summary>
        /// Commande pour lancer l'export
        /// </summary>
        public MutexAsyncCommand ExportCommand { get; set; }


        /// <summary>
        /// Commande pour fermer l'avertissement de synchro
        /// </summary>
        public Command CloseSynchroWarningCommand { get; set; }

        /// <summary>
        /// Builds every fixed choice list with an empty selection, wires the change handlers and
        /// creates the commands; lists that depend on the minute (sections, presence columns,
        /// templates) stay empty until LoadVMAsync.
        /// </summary>
        public MinuteExportOptionsViewModel(SiteMinute siteMinute)
        {
            _defaultEmptyTemplate = new SiteMinuteReportOptionsTemplate();
            _siteMinute = siteMinute;
            _exportMandatoryCollectionsChanged = new WeakEventHandler<NotifyCollectionChangedEventArgs>(ExportMandatoryCollectionsChanged);
            _selectedSectionsCollectionChanged = new WeakEventHandler<NotifyCollectionChangedEventArgs>(SelectedSectionsCollectionChanged);
            ReportFileFormats = new ObservableCollection<ReportFileFormatViewModel>(SiteMinuteOptionsHelper.GetAvailableReportFileFormats().Select(r => r.ToViewModel()));
            // Starts with every available format selected; LoadTemplateAsync replaces this
            // selection once the initial options are loaded.
            SelectedReportFileFormats = new ObservableCollectionExtended<ReportFileFormatViewModel>(ReportFileFormats);
            ((ObservableCollection<ReportFileFormatViewModel>)SelectedReportFileFormats).CollectionChanged += _exportMandatoryCollectionsChanged.Handler;

            // Report type view models are built for Report.CompteRenduReunion.
            ReportTypes = new ObservableCollectionExtended<ReportTypeViewModel>(SiteMinuteOptionsHelper.GetAvailableReportTypes().Select(t => t.ToViewModel(Report.CompteRenduReunion)));
            SelectedReportTypes = new ObservableCollectionExtended<ReportTypeViewModel>();
            ((ObservableCollection<ReportTypeViewModel>)SelectedReportTypes).CollectionChanged += _exportMandatoryCollectionsChanged.Handler;

            // One page setting choice per PageSetting enum value; the same pattern builds
            // compressions and elements below.
            PageSettings = new ObservableCollection<PageSettingViewModel>(Enum.GetValues(typeof(PageSetting)).Cast<PageSetting>().Select(c => c.ToViewModel()));
            SelectedPageSettings = new ObservableCollectionExtended<PageSettingViewModel>();

            // Left empty here because the available sections depend on the minute and are filled
            // in LoadVMAsync.
            Sections = new ObservableCollectionExtended<SectionViewModel>();
            // SelectedSections gets two handlers: one for the export preconditions and one for the
            // column option visibility flags.
            SelectedSections = new ObservableCollectionExtended<SectionViewModel>();
            ((ObservableCollection<SectionViewModel>)SelectedSections).CollectionChanged += _exportMandatoryCollectionsChanged.Handler;
            ((ObservableCollection<SectionViewModel>)SelectedSections).CollectionChanged += _selectedSectionsCollectionChanged.Handler;

            Compressions = new ObservableCollection<CompressionViewModel>(Enum.GetValues(typeof(Compression)).Cast<Compression>().Select(c => c.ToViewModel()));
            // Defaults to the first compression in enum order until a template sets it.
            SelectedCompression = Compressions.First();

            // One element choice per Element enum value.
            Elements = new ObservableCollection<ElementViewModel>(Enum.GetValues(typeof(Element)).Cast<Element>().Select(c => c.ToViewModel()));
            SelectedElements = new ObservableCollectionExtended<ElementViewModel>();

            IntervenantsColumnOptions = new ObservableCollectionExtended<PresencesColumnOptionViewModel>();
            // The view's content is computed by InitAsync in LoadVMAsync, after the options list
            // has been filled.
            DisplayedIntervenantsColumnOptions = new CollectionViewSource<PresencesColumnOptionViewModel>(IntervenantsColumnOptions, pcovm => pcovm.IsVisible);
            SelectedIntervenantsColumnOptions = new ObservableCollectionExtended<PresencesColumnOptionViewModel>();

            PrestatairesColumnOptions = new ObservableCollectionExtended<PresencesColumnOptionViewModel>();
            DisplayedPrestatairesColumnOptions = new CollectionViewSource<PresencesColumnOptionViewModel>(PrestatairesColumnOptions, pcovm => pcovm.IsVisible);
            SelectedPrestatairesColumnOptions = new ObservableCollectionExtended<PresencesColumnOptionViewModel>();

            // Each notes section calls GetAvailableNotesColumnOptions separately, so the four
            // sections hold their own view model instances and their selections stay independent.
            GeneralColumnOptions = new ObservableCollection<NotesColumnOptionViewModel>(SiteMinuteOptionsHelper.GetAvailableNotesColumnOptions().Select(c => c.ToViewModel()));
            SelectedGeneralColumnOptions = new ObservableCollectionExtended<NotesColumnOptionViewModel>();

            CoordinationColumnOptions = new ObservableCollection<NotesColumnOptionViewModel>(SiteMinuteOptionsHelper.GetAvailableNotesColumnOptions().Select(c => c.ToViewModel()));
            SelectedCoordinationColumnOptions = new ObservableCollectionExtended<NotesColumnOptionViewModel>();

            LotsColumnOptions = new ObservableCollection<NotesColumnOptionViewModel>(SiteMinuteOptionsHelper.GetAvailableNotesColumnOptions().Select(c => c.ToViewModel()));
            SelectedLotsColumnOptions = new ObservableCollectionExtended<NotesColumnOptionViewModel>();

            AnnexesColumnOptions = new ObservableCollection<NotesColumnOptionViewModel>(SiteMinuteOptionsHelper.GetAvailableNotesColumnOptions().Select(c => c.ToViewModel()));
            SelectedAnnexesColumnOptions = new ObservableCollectionExtended<NotesColumnOptionViewModel>();

            Templates = new ObservableCollectionExtended<ExportOptionsTemplateViewModel>();

            // Opens the saving popup; the actual save runs through SaveTemplateCommand from that
            // popup.
            SavingProcessCommand = new MutexAsyncCommand(LaunchSavingProcessAsync);
            // Saving is allowed only with a name that is not null, empty or whitespace.
            SaveTemplateCommand = new MutexAsyncCommand(SaveTemplateAsync, () => !String.IsNullOrWhiteSpace(NewTemplateName));
            OpenTemplatesCommand = new MutexAsyncCommand(OpenTemplatesAsync);

            // Export is allowed only when CanExport holds, that is when at least one format, one
            // report type and one section are selected; ExportMandatoryCollectionsChanged triggers
            // the re-check.
            ExportCommand = new MutexAsyncCommand(async () => await FinalizeOptionsProcessAsync(true), () => CanExport);
            // Cancel goes through the same finalize path with false, which closes the popup
            // instead of saving options.
            CancelExportCommand = new MutexAsyncCommand(async () => await FinalizeOptionsProcessAsync(false));
            // Clearing the flag notifies the view, which hides the synchronization warning.
            CloseSynchroWarningCommand = new Command(() => IsSynchroWarningRelevant = false);
        }

        /// <summary>
        /// Indique qu'il faut rafraichir les expanders
        /// </summary>
        private void EnqueueForceResizeExpanders()
        {
            // Sent with this view model as sender on the "ExpanderForceResize" message, so views
            // subscribed to it can re-measure their expanders after content appears or disappears.
            MessagingCenter.Send(this, "ExpanderForceResize");
        }

        /// <summary>
        /// Sauvegarde le template demandé
        /// </summary>
        private async Task SaveTemplateAsync()
        {
            // Saves the current selections under NewTemplateName. An existing name (exact,
            // case-sensitive match) is overwritten only after the user confirms, and a new name
            // creates a template with a fresh id.
            IsLoading = true;
           
            bool isNewTemplate = false;
            // Lookup is by name only, so typing the name of an existing template targets that
            // template instead of creating a duplicate.
            ExportOptionsTemplateViewModel target = Templates.FirstOrDefault(t => t.Name == NewTemplateName);
            bool isConfirmed = true;

            if (target is null)
            {
                // New template gets an id from IdFactory and the typed name; it is added to
                // Templates only after a successful save.
                target = new ExportOptionsTemplateViewModel(new SiteMinuteReportOptionsTemplate(IdFactory.CreateId(typeof(SiteMinuteReportOptionsTemplate))) { Name = NewTemplateName });
                isNewTemplate = true;
            }
            else
            {
                // Asks the user before overwriting; answering no leaves isConfirmed false, so
                // nothing is saved and the saving popup stays open.
                isConfirmed = await Messager.MessageAsync(string.Empty, string.Format(Wording.Skeleton.exportTemplateOverride, NewTemplateName), Wording.Skeleton.yes, Wording.Skeleton.no);
            }

            // Pattern match also guards against a template whose model is of another type, in
            // which case nothing is saved.
            if (isConfirmed && target.Model is SiteMinuteReportOptionsTemplate templateModel)
            {              
                ImportOptionsInTemplate(templateModel);
                await templateModel.Save();               
                if (isNewTemplate)
                {
                    // Rebuilds the list sorted by name instead of inserting in place: with "A" and
                    // "C" present, saving "B" produces A, B, C.
                    var templates = Templates.Append(target).OrderBy(t => t.Name).ToList();
                    Templates.Clear();
                    Templates.AddRange(templates);
                }

                // Remembered so the next save proposes this name by default.
                _selectedTemplate = target;
                // Closes the top popup, which is the saving popup pushed by
                // LaunchSavingProcessAsync.
                await DisplayPopupService.Instance.CloseTopPopupAsync();
            }

            // Reached on every path, confirmed or not, so loading is turned off after a declined
            // overwrite as well.
            IsLoading = false;
        }

        /// <summary>
        /// Writes every current selection into the template, turning column options into tags
        /// through GetPresencesColumnTag or GetNotesColumnTag. Intervenants map to the Roles
        /// presence list and Prestataires to the Lots presence list; Coordination maps to
        /// RolesNotes, Lots to LotsNotes and Annexes to AttachmentsNotes, matching the sections
        /// LoadTemplateAsync reads back.
        /// </summary>
        private void ImportOptionsInTemplate(SiteMinuteReportOptionsTemplate template)
        {
            SiteMinuteOptionsHelper.ImportOptionInTemplate(template, SelectedReportFileFormats);
            SiteMinuteOptionsHelper.ImportOptionInTemplate(template, SelectedReportTypes);
            SiteMinuteOptionsHelper.ImportOptionInTemplate(template, SelectedSections);
            SiteMinuteOptionsHelper.ImportOptionInTemplate(template, SelectedPageSettings);
            // SelectedCompression is read directly, so it must be set when this runs.
            template.ImageCompression = SelectedCompression.Compression;
            SiteMinuteOptionsHelper.ImportOptionInTemplate(template, SelectedElements);
            template.RolesPresencesColumnOptions = SelectedIntervenantsColumnOptions.Select(si => si.Option.GetPresencesColumnTag()).ToList();
            template.LotsPresencesColumnOptions = SelectedPrestatairesColumnOptions.Select(si => si.Option.GetPresencesColumnTag()).ToList();
            template.GeneralNotesColumnOptions = SelectedGeneralColumnOptions.Select(si => si.Option.GetNotesColumnTag()).ToList();
            template.RolesNotesColumnOptions = SelectedCoordinationColumnOptions.Select(si => si.Option.GetNotesColumnTag()).ToList();
            template.LotsNotesColumnOptions = SelectedLotsColumnOptions.Select(si => si.Option.GetNotesColumnTag()).ToList();
            template.AttachmentsNotesColumnOptions = SelectedAnnexesColumnOptions.Select(si => si.Option.GetNotesColumnTag()).ToList();
        }

        /// <summary>
        /// Lancement du process de sauvegarde du template
        /// </summary>
        private async Task LaunchSavingProcessAsync()
        {
            // Prefills the name with the last selected template, or empty; keeping the prefilled
            // name means a save overwrites that template after confirmation.
            NewTemplateName = _selectedTemplate?.Name ?? string.Empty;
            await DisplayPopupService.Instance.PushPopupAsync(new ReportOptionsSavingPopup(this));
        }

        /// <summary>
        /// Lancement des templates
        /// </summary>
        private async Task OpenTemplatesAsync()
        {
            // Opens the template picker with this view model as context; the picker reports its
            // choice back through SelectTemplateAsync.
            await DisplayPopupService.Instance.PushPopupAsync(new ReportTemplateSelector(this));
        }


        /// <summary>
        /// Sélectionne un template
        /// </summary>
        public async Task SelectTemplateAsync(ExportOptionsTemplateViewModel rotvm)
        {
            // Stored even when null or the blank template, so a later save prefills from this
            // choice.
            _selectedTemplate = rotvm;

            // Loads only a real template: a null selection, a model of another type or the blank
            // marker keeps the current options as they are.
            if (_selectedTemplate?.Model is SiteMinuteReportOptionsTemplate templateModel && templateModel != _defaultEmptyTemplate)
            {
                await LoadTemplateAsync(templateModel);               
            }
        }

        /// <summary>
        /// Met à jour la possiblité d'exporter
        /// </summary>
        private void ExportMandatoryCollectionsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Null-conditional because the handler is attached in the constructor before
            // ExportCommand is created.
            ExportCommand?.ChangeCanExecute();
            OnPropertyChanged(nameof(IsAnySelectedReports));
            OnPropertyChanged(nameof(IsAnySelectedReportTypes));
            OnPropertyChanged(nameof(IsAnySelectedSections));
        }

        /// <summary>
        /// Notifier les sections à afficher en foncton des sections choisie
        /// </summary>
        private void SelectedSectionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Each section change can show or hide a column option block, so all five flags are
            // raised and the expanders are resized.
            OnPropertyChanged(nameof(IsPresencesColumnOptionsVisible));
            OnPropertyChanged(nameof(IsGeneralColumnOptionsVisible));
            OnPropertyChanged(nameof(IsCoordinationColumnOptionsVisible));
            OnPropertyChanged(nameof(IsLotsColumnOptionsVisible));
            OnPropertyChanged(nameof(IsAnnexesColumnOptionsVisible));
            EnqueueForceResizeExpanders();
        }

        /// <summary>
        /// Récupère les options initiales
        /// </summary>
        private async Task<SiteMinuteReportOptionsTemplate> GetInitialOptionsAsync()
        {
            // Reads the serialized options stored under the fixed ID, with null as the fallback
            // value.
            SerializedSiteMinuteReportOptionsTemplate serializedOptions = await LazySerialization.GetAsync<SerializedSiteMinuteReportOptionsTemplate>(SerializedSiteMinuteReportOptionsTemplate.ID, null);
            // With nothing stored, a new empty template with a fresh id is returned, so
            // LoadTemplateAsync always receives a non-null source.
            return serializedOptions ?? (new SiteMinuteReportOptionsTemplate(IdFactory.CreateId(typeof(SiteMinuteReportOptionsTemplate))));
        }

        /// <summary>
        /// Finalise le process des options
        /// </summary>
        private async Task FinalizeOptionsProcessAsync(bool canExport = false)
        {
            // Cancel path: only closes the options popup; export path: saves the options and
            // leaves IsLoading true while the caller takes over.
            if (!canExport)
            {
                await CloseCurrentOptionsPopupAsync();
            }
            else
            {
                IsLoading = true;
                // Built with an empty id and filled through the same ImportOptionsInTemplate used
                // for named templates, then saved with SaveForImport.
                SerializedSiteMinuteReportOptionsTemplate options = new SerializedSiteMinuteReportOptionsTemplate(string.Empty);
                ImportOptionsInTemplate(options);
                await options.SaveForImport();
            }

            // Completes the task awaited in WaitForNewResultAsync with true for export or false
            // for cancel.
            _tcsProcess.SetResult(canExport);
        }

        /// <summary>
        /// Charge les avertissements en fonction des spécificités des différents cas
        /// </summary>
        private async Task LoadWarningSectionAsync()
        {
            // State is looked up through the minute's IdRoot.
            LocalAncestorSynchronizationState siteState = await LocalAncestorSynchronizationStateHelper.GetStateAsync(_siteMinute.IdRoot);
            // Every state other than UpToDate shows the warning, including partial or unknown
            // states.
            IsSynchroWarningRelevant = siteState.AncestorState != AncestorSynchronizationState.UpToDate;
        }

        /// <summary>
        /// Charge les data de MinuteExportOptionsPopup
        /// </summary>
        public async Task LoadVMAsync()
        {
            // Order matters here: sections and both presence column lists, with their filtered
            // views initialised, must be ready before LoadTemplateAsync, which selects from
            // Sections and from the views.
            IsLoading = true;
            // Stored templates are appended sorted by name; this list is not cleared first.
            Templates.AddRange((await ReferentielAccessor.GetAllSiteMinuteOptionsTemplatesAsync()).Select(template => new ExportOptionsTemplateViewModel(template)).OrderBy(t => t.Name));
           
            Sections.Clear();
            // Available sections depend on the minute, so the list is rebuilt from the helper each
            // time.
            Sections.AddRange((await SiteMinuteOptionsHelper.GetAvailableSectionsAsync(_siteMinute)).Select(s => s.ToViewModel()));

            IntervenantsColumnOptions.Clear();
            // Each presence column option is turned into a view model, with
            // IsPresenceColumnOptionDisplayableAsync evaluated for the intervenants section and
            // this minute.
            IntervenantsColumnOptions.AddRange(await SiteMinuteOptionsHelper.GetAvailablePresencesColumnOptions().SelectAsync(async c => c.
                ToViewModel(await SiteMinuteOptionsHelper.IsPresenceColumnOptionDisplayableAsync(c, PresencesSection.Intervenants, _siteMinute))));
            // Builds the filtered view only after the list is filled, so LoadTemplateAsync sees
            // the visible options.
            await DisplayedIntervenantsColumnOptions.InitAsync();


            PrestatairesColumnOptions.Clear();
            // Same build as for intervenants, evaluated for the prestataires section.
            PrestatairesColumnOptions.AddRange(await SiteMinuteOptionsHelper.GetAvailablePresencesColumnOptions().SelectAsync(async c => c.
                ToViewModel(await SiteMinuteOptionsHelper.IsPresenceColumnOptionDisplayableAsync(c, PresencesSection.Prestataires, _siteMinute))));
            await DisplayedPrestatairesColumnOptions.InitAsync();

            // Runs before the initial options load, so the warning flag is set when the popup
            // content appears.
            await LoadWarningSectionAsync();

            // Loads the stored export options, or an empty template when none are stored.
            await LoadTemplateAsync(await GetInitialOptionsAsync());

            // LoadTemplateAsync has already cleared the flag; it is set false again here so
            // loading ends off in any case.
            IsLoading = false;
        }

        /// <summary>
        /// Nettoie le viewModel de ses events
        /// </summary>
        public void Unload()
        {
            ((ObservableCollection<ReportFileFormatViewModel>)SelectedReportFileFormats).CollectionChanged -= _exportMandatoryCollectionsChanged.Handler;
            ((ObservableCollection<ReportTypeViewModel>)SelectedReportTypes).CollectionChanged -= _exportMandatoryCollectionsChanged.Handler;
            ((ObservableCollection<SectionViewModel>)SelectedSections).CollectionChanged -= _exportMandatoryCollectionsChanged.Handler;
            ((ObservableCollection<SectionViewModel>)SelectedSections).CollectionChanged -= _selectedSectionsCollectionChanged.Handler;
        }

        /// <summary>
        /// Charge le template source en argument
        /// </summary>
        public async Task LoadTemplateAsync(SiteMinuteReportOptionsTemplate templateSource)
        {
            // Null source leaves every selection as it is. Otherwise each selection is cleared,
            // then refilled with the matching view models from its available list, so values in
            // the template with no available choice are dropped. Example: a template listing a
            // section not available for this minute restores only the sections both contain.
            if (templateSource != null)
            {
                IsLoading = true;
                IEnumerable<ReportFileFormat> selectedReports = SiteMinuteOptionsHelper.GetSelectedReportFileFormats(templateSource);
                // Clearing fires the collection handler, so ExportCommand is briefly disabled
                // until the matching items are added back.
                SelectedReportFileFormats.Clear();
                SelectedReportFileFormats.AddRange(ReportFileFormats.Where(r => selectedReports.Contains(r.ReportFileFormat)));

                IEnumerable<ReportType> selectedReportTypes = SiteMinuteOptionsHelper.GetSelectedReportTypes(templateSource);
                SelectedReportTypes.Clear();
                SelectedReportTypes.AddRange(ReportTypes.Where(rt => selectedReportTypes.Contains(rt.ReportType)));

                IEnumerable<PageSetting> selectedPageSettings = SiteMinuteOptionsHelper.GetSelectedPageSettings(templateSource);
                SelectedPageSettings.Clear();
                SelectedPageSettings.AddRange(PageSettings.Where(ps => selectedPageSettings.Contains(ps.Setting)));

                // Sections are resolved asynchronously and against the minute, unlike the other
                // groups.
                IEnumerable<Section> selectedSections = await SiteMinuteOptionsHelper.GetSelectedSectionsAsync(templateSource, _siteMinute);
                SelectedSections.Clear();
                SelectedSections.AddRange(Sections.Where(s => selectedSections.Contains(s.Section)));

                Compression selectedCompression = SiteMinuteOptionsHelper.GetSelectedCompression(templateSource);
                // FirstOrDefault gives null when no compression view model matches the template's
                // value.
                SelectedCompression = Compressions.FirstOrDefault(cvm => cvm.Compression == selectedCompression);

                IEnumerable<Element> selectedElements = SiteMinuteOptionsHelper.GetSelectedElements(templateSource);
                SelectedElements.Clear();
                SelectedElements.AddRange(Elements.Where(e => selectedElements.Contains(e.Element)));

                IEnumerable<PresencesColumnOption> selectedIntervenantsColumns = SiteMinuteOptionsHelper.GetSelectedPresencesColumnOptions(templateSource, PresencesSection.Intervenants);
                SelectedIntervenantsColumnOptions.Clear();
                // Picks from the filtered view, so an option stored in the template but hidden for
                // this minute is not selected.
                SelectedIntervenantsColumnOptions.AddRange(DisplayedIntervenantsColumnOptions.View.Where(co => selectedIntervenantsColumns.Contains(co.Option)));

                IEnumerable<PresencesColumnOption> selectedPrestatairesColumns = SiteMinuteOptionsHelper.GetSelectedPresencesColumnOptions(templateSource, PresencesSection.Prestataires);
                SelectedPrestatairesColumnOptions.Clear();
                SelectedPrestatairesColumnOptions.AddRange(DisplayedPrestatairesColumnOptions.View.Where(co => selectedPrestatairesColumns.Contains(co.Option)));

                // Each notes section reads its own column list from the template, keyed by its
                // Section value.
                IEnumerable<NotesColumnOption> selectedGeneralColumns = SiteMinuteOptionsHelper.GetSelectedColumnOptions(templateSource, Section.General);
                SelectedGeneralColumnOptions.Clear();
                SelectedGeneralColumnOptions.AddRange(GeneralColumnOptions.Where(co => selectedGeneralColumns.Contains(co.Option)));

                IEnumerable<NotesColumnOption> selectedCoordinationColumns = SiteMinuteOptionsHelper.GetSelectedColumnOptions(templateSource, Section.Coordination);
                SelectedCoordinationColumnOptions.Clear();
                SelectedCoordinationColumnOptions.AddRange(CoordinationColumnOptions.Where(co => selectedCoordinationColumns.Contains(co.Option)));

                IEnumerable<NotesColumnOption> selectedLotsColumns = SiteMinuteOptionsHelper.GetSelectedColumnOptions(templateSource, Section.SuiviLot);
                SelectedLotsColumnOptions.Clear();
                SelectedLotsColumnOptions.AddRange(LotsColumnOptions.Where(co => selectedLotsColumns.Contains(co.Option)));

                IEnumerable<NotesColumnOption> selectedAnnexesColumns = SiteMinuteOptionsHelper.GetSelectedColumnOptions(templateSource, Section.Annexes);
                SelectedAnnexesColumnOptions.Clear();
                SelectedAnnexesColumnOptions.AddRange(AnnexesColumnOptions.Where(co => selectedAnnexesColumns.Contains(co.Option)));

                // Not reached for a null source, which leaves IsLoading unchanged.
                IsLoading = false;
            }
        }

        /// <summary>
        /// Ferme la popup courante
        /// </summary>
        public async Task CloseCurrentOptionsPopupAsync()
        {
            // Nothing to close before LaunchExportOptionsPopupAsync has run.
            if (_currentPopup != null)
            {
                await DisplayPopupService.Instance.ClosePopupAsync(_currentPopup);
            }
        }

        /// <summary>
        /// Affichage la popup d'export
        /// </summary>
        public async Task LaunchExportOptionsPopupAsync()
        {
            // The popup is kept so CloseCurrentOptionsPopupAsync can close this exact instance
            // later.
            _currentPopup = new MinuteExportOptionsPopup(this);
            await DisplayPopupService.Instance.ShowPopupAsync(_currentPopup);
        }

        /// <summary>
        /// Permet de récupérer le résulat à partir 
        /// </summary>
        public async Task<bool> WaitForNewResultAsync()
        {
            // A fresh completion source for each wait; the returned task finishes only when export
            // or cancel runs FinalizeOptionsProcessAsync, for example true after the user taps
            // export.
            _tcsProcess = new TaskCompletionSource<bool>();
            IsLoading = false;
            return await _tcsProcess.Task;
        }
    }
}
