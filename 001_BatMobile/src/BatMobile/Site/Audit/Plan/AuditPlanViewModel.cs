/*
 * Drives the audit screen for one site plan. It loads the plan's audit elements as item view
 * models, keeps a full source list, and keeps a displayed collection that two views split into
 * elements placed on the plan and elements out of plan. A canvas view model draws and edits the
 * placed shapes. Its edition and out-of-plan events call back here to refresh command states and
 * the two views. Created, copied, edited and deleted elements come back as document actions
 * through ReverseLoadVMAsync. That method updates both lists, reruns the active filter, search and
 * sort pipeline, and keeps the canvas in step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using BatMobile.Database.Accessors;
using BatMobile.Export;
using BatMobile.Export.Options;
using BatMobile.FormTemplates.Audit;
using BatMobile.Skeleton.Edition;
using BatMobile.Skeleton.Navigation;
using BatMobile.Site.Audit.Elements;
using BatMobile.Site.Audit.Elements.Copy;
using BatMobile.Site.Audit.Elements.ElementsList;
using BatMobile.Site.Audit.Elements.Edition;
using BatMobile.Site.Audit.Elements.Resolver;
using BatMobile.Site.Audit.Elements.ViewModel;
using BatMobile.Site.Audit.FormTemplates;
using BatMobile.Site.Audit.Viewer;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Plan;
using BatMobile.Site.Reserve.Forms;
using BatMobile.Site.Reserve.Forms.LegacyFields.Localisation;
using BatMobile.Site.Reserve.Forms.Values;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Utils;
using BatMobile.SkeletonImpl.Users;
using BatMobile.Wording;
using MoreLinq;
using PCLStorage;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.PdfViewer;
using SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.Site.Audit.Plan
{
    public class AuditPlanViewModel : PlanViewModelBase, IAuditElementsExportContext
    {
        #region Events 

        public event EventHandler OutOfPlanSelectionReset;

        #endregion

        #region Members

        /// <summary>
        /// Kept as fields so the same handler instances can be detached later; IsPoppingAsync
        /// detaches the edition one.
        /// </summary>
        private WeakEventHandler<EventArgs> _auditViewModelIsInEditionChangedHandler;
        private WeakEventHandler<EventArgs> _auditViewModelShapeOutOfPlanChangedHandler;

        private bool _canAccessComposition = false;
        private bool _canMovePlan = true;

        protected readonly AuditAccessService _accessService;
        protected readonly AuditElementsListFiltersService _auditListFilterService;
        protected AuditElementsListSwitcher _auditElementsListSwitcher;
        /// <summary>
        /// Full element list in sequence order; OpenElementInFormAsync passes it to the form as the
        /// sibling list, and Modified/Deleted lookups search it by Id.
        /// </summary>
        protected List<AuditElementPlanItemViewModel> _elementsSource = new List<AuditElementPlanItemViewModel>();
        /// <summary>
        /// Collection both CollectionViewSources read from; UpdateSourceElements changes it
        /// alongside _elementsSource when displayed elements must follow.
        /// </summary>
        protected ObservableCollectionExtended<AuditElementPlanItemViewModel> _elements =
            new ObservableCollectionExtended<AuditElementPlanItemViewModel>();
        public CollectionViewSource<AuditElementPlanItemViewModel> OutOfPlanElements { get; protected set; }
        /// <summary>
        /// Built in LoadVMAsync and used for copy and paste, so CopyElement and PasteFromLongTap
        /// need the view model to be loaded first.
        /// </summary>
        protected CachedAuditElementsViewModel _cachedAuditElements;

        #endregion

        #region Properties

        public AuditElementsListSwitcher AuditElementsListSwitcher => _auditElementsListSwitcher;

        public override string Subtitle => _accessService.Module.GetName();

        public override string NavigationId => Plan?.Id;

        /// <summary>
        /// Plan navigation is blocked while the canvas is in edition;
        /// AuditViewModelIsInEditionChanged re-raises both properties and their commands when that
        /// state flips.
        /// </summary>
        public override bool CanSwitchToNextPlan => base.CanSwitchToNextPlan && !AuditViewModel.IsInEdition;
        public override bool CanSwitchToPreviousPlan => base.CanSwitchToPreviousPlan && !AuditViewModel.IsInEdition;

        public override string WebVideoUrl => "https://www.youtube.com/watch?v=omD4ehsc3Qs&ab_channel=BelneRel";

        public bool IsPdfLoaded
        {
            get => _isPDFLoaded;
            set
            {
                _isPDFLoaded = value;
                OnPropertyChanged();
            }
        }

        public override Stream PlanSource
        {
            get => _planSource;
            // A new stream clears IsPdfLoaded, so the viewer has to report the new document as
            // loaded again.
            set
            {
                _planSource = value;
                IsPdfLoaded = false;
                OnPropertyChanged();
            }
        }

        public bool CanAccessComposition
        {
            get => _canAccessComposition;
            // Besides notifying bindings, re-evaluates the composition command, whose CanExecute
            // reads this property.
            set
            {
                _canAccessComposition = value;
                OnPropertyChanged();
                OpenAuditFormTemplateCompositionCommand?.ChangeCanExecute();
            }
        }

        public bool CanMovePlan
        {
            get => _canMovePlan;
            set
            {
                _canMovePlan = value;
                OnPropertyChanged();
            }
        }
        #endregion

        #region Tools

        private bool _isToolbarOpened = true;
        public ObservableCollectionExtended<AuditToolButtonViewModel> AuditButtons { get; protected set; }

        public bool IsToolbarOpened
        {
            get => _isToolbarOpened;
            // Opening the toolbar also hides the canvas tooltip; closing leaves it as is.
            set
            {
                _isToolbarOpened = value;
                if (value)
                {
                    AuditViewModel.HideTooltip();
                }
                OnPropertyChanged();
            }
        }
        public ICommand SwitchToolbarVisibiltyCommand { get; protected set; }

        #endregion

        #region Commands

        public CollectionViewSource<AuditElementPlanItemViewModel> LocalizedElements { get; set; }
        public MutexAsyncCommand<AuditElementItemViewModel> OpenElementInFormCommand { get; set; }
        public MutexAsyncCommand ResetFiltersCommand { get; set; }
        public MutexAsyncCommand OpenAuditFormTemplateCompositionCommand { get; set; }
        public Command<DroppableEffectArgs> DropPastilleOnPlanCommand { get; set; }
        public Command<AuditElementPlanItemViewModel> OutOfPlanItemLongPressedCommand { get; set; }
        public MutexAsyncCommand<AuditElementPlanItemViewModel> SelectElementCommand { get; set; }
        public AuditCanvasViewModel AuditViewModel { get; protected set; }
        public MutexAsyncCommand ExportAuditReportCommand { get; set; }

        #endregion

        #region Ctor

        public AuditPlanViewModel(
            SiteModel site, 
            PlanModel plan, 
            AuditAccessService accessService, 
            AuditElementsListSwitcher switcher = null)
            : base(site, plan)
        {
            // The filter service and the default plan switcher are both built on the same access
            // service.
            _accessService = accessService;
            _auditListFilterService = new AuditElementsListFiltersService(accessService);
            _auditElementsListSwitcher = switcher 
                                         ?? new AuditElementsListPlanSwitcher(site, accessService, Plan);
            // Both predicates read the Plan property each time they run, so after a plan switch
            // they test against the current plan. Every element falls into exactly one of the two
            // views.
            OutOfPlanElements = new CollectionViewSource<AuditElementPlanItemViewModel>(_elements, element => element.Model.GetIsOutOfPlan(Plan));
            LocalizedElements = new CollectionViewSource<AuditElementPlanItemViewModel>(_elements, element => !element.Model.GetIsOutOfPlan(Plan));
            OpenElementInFormCommand = new MutexAsyncCommand<AuditElementItemViewModel>(async evm => await OpenElementInFormAsync(evm.Model));
            ResetFiltersCommand = new MutexAsyncCommand(ResetFiltersAsync, CanResetFilters);
            OpenAuditFormTemplateCompositionCommand = new MutexAsyncCommand(_accessService.OpenAuditFormTemplatesCompositionAsync, () => CanAccessComposition);
            // The canvas only receives the localized view, so out-of-plan elements are never
            // drawn.
            AuditViewModel = new AuditCanvasViewModel(this, LocalizedElements);
            _auditViewModelIsInEditionChangedHandler = new WeakEventHandler<EventArgs>(AuditViewModelIsInEditionChanged);
            _auditViewModelShapeOutOfPlanChangedHandler = new WeakEventHandler<EventArgs>(AuditViewModelShapeOutOfPlanChanged);
            // Out-of-plan changes only need the two views refreshed. Edition changes only affect
            // command availability.
            AuditViewModel.IsInEditionChanged += _auditViewModelIsInEditionChangedHandler.Handler;
            AuditViewModel.ShapeOutOfPlanChanged += _auditViewModelShapeOutOfPlanChangedHandler.Handler;
            SelectElementCommand = new MutexAsyncCommand<AuditElementPlanItemViewModel>(SelectElementAsync);
            SwitchToolbarVisibiltyCommand = new Command(SwitchToolbarVisibility);
            ExportAuditReportCommand = new MutexAsyncCommand(async () =>
                {
                    await ExportHelper.LaunchAuditElementsExportProcessAsync(this);
                },
                () => ExportHelper.CanExportReport(Report.Audit, this)
            );

            // One toolbar button per creatable shape type: surface, polyline and point. Each
            // button's label and icon come from its form type and its command from the canvas.
            AuditButtons = new ObservableCollectionExtended<AuditToolButtonViewModel>
            {
                new AuditToolButtonViewModel(AuditViewModel.CreateSurfaceCommand)
                {
                    Label = AuditFormType.Surface.TypeToString(),
                    Icon = AuditFormType.Surface.TypeToIcon()
                },
                new AuditToolButtonViewModel(AuditViewModel.CreateMetreCommand)
                {
                    Label = AuditFormType.Polyline.TypeToString(),
                    Icon = AuditFormType.Polyline.TypeToIcon()
                },
                new AuditToolButtonViewModel(AuditViewModel.CreateSimpleElementCommand)
                {
                    Label = AuditFormType.Point.TypeToString(),
                    Icon = AuditFormType.Point.TypeToIcon()
                }
            };
        }

        private void SwitchToolbarVisibility()
        {
            IsToolbarOpened = !IsToolbarOpened;
        }

        private void AuditViewModelShapeOutOfPlanChanged(object sender, EventArgs e)
        {
            // An element's out-of-plan status depends on its shape, so both filtered views are
            // re-evaluated after the canvas changes it.
            OutOfPlanElements.Refresh();
            LocalizedElements.Refresh();
        }

        private async Task DropPastilleOnPlan(DroppableEffectArgs obj)
        {
            var dragContext = obj.DragContext;
            // Only drags carrying an audit element item are forwarded to the canvas, with the drop
            // position; anything else is ignored.
            if (dragContext is AuditElementItemViewModel itemVM)
            {
                await AuditViewModel.DropPastilleOnPlan(itemVM, obj.Position);
            }
        }

        #endregion

        #region Methods

        private void AuditViewModelIsInEditionChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(CanSwitchToNextPlan));
            OnPropertyChanged(nameof(CanSwitchToPreviousPlan));
            // CanResetFilters also depends on the edition state, so its command is re-evaluated
            // together with the navigation commands.
            OnPropertyChanged(nameof(CanResetFilters));
            SwitchToNextPlanCommand.ChangeCanExecute();
            SwitchToPreviousPlanCommand.ChangeCanExecute();
            ResetFiltersCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Creates a new element of the chosen type under the current plan, using the template of
        /// the copied item, and copies the source element's content into it.
        /// </summary>
        private async Task CreateElementFromCopyAsync(AuditElementItemViewModel aeivm, AuditFormType type, Point point)
        {
            IsLoading = true;
            if (aeivm == null)
            {
                throw new ArgumentNullException("Euh... Tu es sûr de ce que tu veux faire là ?");
            }

            var newElement = await _accessService.CreateElementAsync(type, Plan.Id, aeivm.Model.AuditFormTemplateId);
            newElement.Copy(aeivm.Model);

            // A point is completed here: it is positioned at the tapped point, gets its
            // localisation from the plan, is saved, and is then added to the lists.
            if (type == AuditFormType.Point && newElement is AuditElement newAuditElement)
            {
                await newAuditElement.SetPositionAsync(point, true);
                await SetElementLocalisation(newAuditElement);
                await newElement.Save();
                await RefreshAfterElementCreation(newElement);
            }

            // Loading is cleared before the surface and polyline path, which goes through the
            // canvas creation process.
            IsLoading = false;

            // Use of the next lines in order to preserve old behavior
            if (type == AuditFormType.Surface || type == AuditFormType.Polyline)
            {
                // Launch creation process
                if (await AuditViewModel.CreateElementAsync(newElement, true, point))
                {
                    // The lists are only updated when the canvas reports that creation succeeded.
                    await RefreshAfterElementCreation(newElement);
                }
            }
        }

        protected override Task SwitchToElementsAsync() => _auditElementsListSwitcher.SwitchToElementsAsync();

        protected override async Task OpenLegendAsync()
        {
            await AuditPlanLegendPopup.LaunchNewPopupAsync(false);
        }

        protected async Task RefreshAfterElementCreation(AuditElementBase element)
        {
            // Wraps the new element as a single Added document action and records it in the app's
            // returned-data history. It then replays it through ReverseLoadVMAsync, so local
            // creation updates the lists the same way as data coming back from another page.
            var rAct = new DocumentActionParameter<AuditElementBase>(new List<DocumentActionItem<AuditElementBase>>
            {
                new DocumentActionItem<AuditElementBase>(element, Plan.Id, DocumentAction.Added)
            });
            AppViewModel.Instance.ReturnedDataHistory.Add(rAct);
            await ReverseLoadVMAsync(rAct);
        }

        protected override async Task ReverseLoadVMAsync(INavigationParameter returnedData, CancellationToken ct = default)
        {
            // Other parameter types skip straight to the initialisation check at the end.
            if (returnedData is DocumentActionParameter<AuditElementBase> docActions)
            {
                // Update associated rows
                foreach (var docAct in docActions.DocumentActions)
                {
                    // Actions without an Id cannot be matched to a list row and are ignored.
                    if (string.IsNullOrEmpty(docAct.Id))
                    {
                        continue;
                    }

                    // Flags are tested in the order Added, Deleted, Modified, Cancelled with
                    // else-if, so an action carrying several flags is handled only by the first
                    // one that matches.
                    if (docAct.Action.HasFlag(DocumentAction.Added))
                    {
                        // Any pending shape on the canvas is cleared as soon as an Added action
                        // arrives, even if the element reference is no longer available.
                        AuditViewModel.RemoveShapeToCreate();
                        if(docAct.DocumentReference.TryGetTarget(out var auditElement) 
                           && auditElement != null)
                        {
                            var auditElementItemVM = auditElement.Accept(new AuditElementItemViewModelResolver());
                            await auditElementItemVM.LoadVMAsync();
                            var isAcceptableWithFilters =
                                await IsItemAcceptableWithFilters(auditElementItemVM);
                            // An added element that fails the active filter or search is not
                            // inserted at all. If it passes, the sequence is rebuilt without
                            // clearing the displayed collection, since the item was just added to
                            // it.
                            if (isAcceptableWithFilters)
                            {
                                UpdateSourceElements(toAdd: auditElementItemVM);
                                await UpdateSequenceListAsync(true);
                            }
                        }
                    }
                    else if (docAct.Action.HasFlag(DocumentAction.Deleted))
                    {
                        // A deleted element is removed from both lists only if it is still present
                        // in the source.
                        var restArticle = _elementsSource.FirstOrDefault(i => i.Model.Id == docAct.Id);
                        if (restArticle != null)
                            UpdateSourceElements(toDelete: restArticle);
                    }
                    else if (docAct.Action.HasFlag(DocumentAction.Modified))
                    {
                        var auditElement = _elementsSource.FirstOrDefault(i => i.Model.Id == docAct.Id);
                        var isAcceptableWithFilters = await IsItemAcceptableWithFilters(auditElement);
                        // A modified element that no longer matches the active filter or search is
                        // removed. Otherwise it is refreshed in place, redrawn on the canvas by
                        // Id, and re-sequenced.
                        if (!isAcceptableWithFilters)
                        {
                            UpdateSourceElements(toDelete: auditElement);
                        }
                        else
                        {
                            await auditElement.RefreshAsync();
                            AuditViewModel.RefreshItem(docAct.Id);
                            await UpdateSequenceListAsync(true);
                        }
                    }
                    else if (docAct.Action.HasFlag(DocumentAction.Cancelled))
                    {
                        AuditViewModel.RemoveShapeToCreate();
                    }
                }
            }

            // Runs the full initialisation if the page was not yet loaded, after any returned
            // actions have been applied.
            if (!_isLoaded)
                await InitAsync();
        }

        protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default)
        {
            // Elements are loaded first, then the copy cache and the permissions, and the base
            // load runs last. As a result, CanProfilEdit is already set when the base class loads
            // the plan.
            await PreLoadElements(ct);

            _cachedAuditElements = new CachedAuditElementsViewModel(Site, _accessService, await AuditAccessor.GetCachedAuditElementsAsync(Site.Id));
            CanProfilEdit = await PermissionsController.CanCreateAuditAsync(Site);
            CanAccessComposition = await PermissionsController.CanAccessAuditCompositionAsync(Site);
            await base.LoadVMAsync(initData, ct);
        }
        
        protected override async Task LoadNewPlanAsync(PlanModel plan)
        {
            // The list switcher is bound to a plan, so a new one is built for the incoming plan
            // before the base class loads it. Bindings and the reset command are told about the
            // change.
            _auditElementsListSwitcher = new AuditElementsListPlanSwitcher(Site, _accessService, plan);
            OnPropertyChanged(nameof(AuditElementsListSwitcher));
            ResetFiltersCommand?.ChangeCanExecute();
            await base.LoadNewPlanAsync(plan);
        }

        public override async Task<bool> CheckCanNavigateAsync()
        {
            // Navigation is refused only when the canvas has unsaved changes and the confirmation
            // message returns false. Without changes the message is never shown and navigation is
            // allowed.
            var canNavigate = AuditViewModel.HasChanges && !await AppViewModel.Instance.MessageAsync(
                Wording.Skeleton.confirmLeaveEditionTitle,
                Wording.Skeleton.confirmLeaveEditionContent,
                Wording.Skeleton.yes, Wording.Skeleton.no);
            if (canNavigate)
            {
                return false;
            }
            return true;
        }

        public async Task SetElementLocalisation(AuditElementBase element)
        {
            // if the field is created and enabled in form template
            var template = await AuditFormTemplateAccessor.GetAuditFormTemplateAsync(element.AuditFormTemplateId);
            // Looks for the localisation field among the template's enabled fields. If the field
            // is absent, disabled, or its value helper is not a localisation helper, the element
            // is left untouched.
            var field = template.EnabledFields.FirstOrDefault(f => string.Equals(f.Id, "LocalisationFieldId"));
            if (field != null && ValueHelperFactory.GetHelper(field) is LocalisationValueHelper localisationValueHelper)
            {
                // First check in current plan for specific localisation
                var plan = await LazySerialization.GetAsync<PlanModel>(element.IdPlan);
                if (plan != null)
                {
                    // Asks the element's own plan for a specific location at the element's X/Y
                    // position. When the plan has none there, no value is written.
                    var specificLocalization = await plan.GetSpecificLocationFromPositionAsync(new Point(element.PositionX, element.PositionY));
                    if (specificLocalization != null)
                    {
                        // The value is only set on the element here; saving is left to the caller,
                        // as CreateElementFromCopyAsync does right after.
                        localisationValueHelper.SetValue(element, specificLocalization);
                        // element already saved in later calls
                    }
                }
            }
        }

        public ExportContextBase GetExportContext(Report report) =>
            new AuditElementsExportContext(_accessService, Site, Plan.Id, null);
        public async Task<IEnumerable<AuditElementBase>> GetAuditElementsAsync()
        {
            // Returns the models of the displayed collection, so the export follows the current
            // filter, search and sort state, not the full plan contents.
            return _elements.Select(aeivm => aeivm.Model).ToList();
        }

        /// <summary>
        /// Applies up to three edits in a fixed order. First, source replaces the whole list with a
        /// copy. Then toAdd is appended. Then toDelete is removed. Each edit is mirrored on the
        /// displayed collection unless updateDisplayedElements is false.
        /// </summary>
        private void UpdateSourceElements(
            IEnumerable<AuditElementPlanItemViewModel> source = null,
            AuditElementPlanItemViewModel toAdd = null,
            AuditElementPlanItemViewModel toDelete = null,
            bool updateDisplayedElements = true)
        {
            if (source != null)
            {
                _elementsSource = new List<AuditElementPlanItemViewModel>(source);
                if (updateDisplayedElements)
                {
                    // Clearing and refilling rebuilds the displayed collection in the new order,
                    // which both filtered views then follow.
                    _elements.Clear();
                    _elements.AddRange(_elementsSource);
                }
            }

            if (toAdd != null)
            {
                _elementsSource?.Add(toAdd);
                if (updateDisplayedElements)
                {
                    _elements.Add(toAdd);
                }
            }

            if (toDelete != null)
            {
                _elementsSource?.Remove(toDelete);
                if (updateDisplayedElements)
                {
                    _elements.Remove(toDelete);
                }
            }
        }

        protected override Task UnloadAsync()
        {
            // Unloads the canvas before the base class unloads the plan.
            AuditViewModel.Unload();
            return base.UnloadAsync();
        }

        protected override async Task SwitchPlan(int delta)
        {
            // Hides the canvas tooltip before moving to another plan.
            AuditViewModel.IsTooltipShown = false;
            await base.SwitchPlan(delta);
        }

        protected async Task<IEnumerable<AuditElementPlanItemViewModel>> GetElementsAsync(CancellationToken token = default)
        {
            var resolver = new AuditElementItemViewModelResolver();
            var elementsInPartition = await _accessService.GetElementsAsync(Plan, token);
            // Each element model is turned into its item view model by the resolver visitor. The
            // list is materialised so each view model is created only once.
            return elementsInPartition.Select(r => r.Accept(resolver)).ToList();
        }

        protected virtual async Task PreLoadElements(CancellationToken ct)
        {
            // DataSource - Liste de tous les éléments
            var elements = await GetElementsAsync(ct);
            var elementVMs = new List<AuditElementPlanItemViewModel>(elements);
            // View models are loaded one at a time on a background task. Cancellation is checked
            // before each one, so a cancelled token stops the loop with
            // OperationCanceledException.
            await Task.Run(async () =>
            {
                foreach (var elementVM in elementVMs)
                {
                    ct.ThrowIfCancellationRequested();
                    await elementVM.LoadVMAsync();
                }
            });
            // The raw order is replaced by ascending Number, for example Numbers 7, 2, 5 become 2,
            // 5, 7. The active filter, search and sort are then applied on top.
            UpdateSourceElements(elementVMs.OrderBy(elt => elt.Model.Number).ToList());
            await UpdateSequenceListAsync();
        }

        public async Task<bool> CanCopyItem(AuditElementItemViewModel itemVM)
        {
            // An item can be copied only if its template is among the site's templates for the
            // current module and is not disabled. A template that has been removed blocks copying
            // too.
            var templates = await AuditFormTemplateAccessor.GetAuditFormTemplatesAsync(Site.Id, _accessService.Module.Id);
            var template = templates.FirstOrDefault(t => t.Id == itemVM.Model.AuditFormTemplateId);
            return template != null && !template.IsDisabled;
        }

        public async Task LoadAuditViewModelAsync(PlanTransformationMatrix _matrix, Size pdfViewSize)
        {
            // The canvas loads once, and only after a matrix with a positive width times height
            // exists. With a zero-height matrix, for example, the call does nothing and can be
            // repeated later.
            if (!AuditViewModel.IsLoaded && _matrix != null
                                         && _matrix.Height * _matrix.Width > 0)
            {
                AuditViewModel.PlanScale = Plan.ActualPlanScale;
                AuditViewModel.CanProfilEdit = CanProfilEdit;
                await AuditViewModel.LoadVMAsync(PDFInfosExporter, pdfViewSize);
            }
        }

        public async Task PasteFromLongTap(Point point)
        {
            // Opens the copy cache selector. Nothing is created when the user picks no element.
            var result = await _cachedAuditElements.LaunchElementsCacheSelector();
            // If an element has been selected
            if (result.element != null)
            {
                await CreateElementFromCopyAsync(result.element, result.auditType, point);
            }
        }

        public async Task CopyElement(AuditElementItemViewModel item)
        {
            // Null items are ignored instead of being added to the copy cache.
            if (item != null)
            {
                await _cachedAuditElements.AddElement(item);
            }
        }

        public async Task<AuditElementBase> LaunchCreationAsync(AuditFormType type)
        {
            // The access service runs the whole creation flow. This method only shows the loading
            // state around it and returns the created element.
            IsLoading = true;
            var newElement = await _accessService.LaunchCreationAsync(type, Plan.Id);
            IsLoading = false;
            return newElement;
        }

        /// <summary>
        /// For FormAction.Creation no sibling list is passed. Otherwise the form gets the current
        /// source, kept in its visualization order, or ordered by Number when no filter, search or
        /// sort is active.
        /// </summary>
        public Task OpenElementInFormAsync(AuditElementBase element, FormAction action = FormAction.Edition)
        {
            IEnumerable<AuditElementItemViewModel> aeivms = null;
            if (action != FormAction.Creation)
            {
                if (_auditElementsListSwitcher.IsChangingVisualization)
                {
                    aeivms = _elementsSource;
                }
                else
                {
                    // Without a visualization change the form receives a sorted copy, for example
                    // Numbers 3, 1, 2 are passed as 1, 2, 3. With a visualization change it
                    // receives the source list object itself, already in its filtered and sorted
                    // order.
                    aeivms = _elementsSource.OrderBy(e => e.Model.Number).ToList();
                }
            }
            return element.OpenElementFormAsync(_accessService, aeivms, action);
        }

        public override async Task DisplayElementsAsync(CancellationToken token, bool forceReload = false)
        {
            // Initialises the localized view first, then the out-of-plan view. The token and
            // forceReload are not used.
            await LocalizedElements.InitAsync();
            await OutOfPlanElements.InitAsync();
        }

        public override void ClearElements()
        {
            
        }

        public async Task SelectElementAsync(AuditElementPlanItemViewModel elementVM)
        {
            // With edit rights, a tap selects the element on the plan. Without them, the element
            // opens straight in its form.
            if (CanProfilEdit)
            {
                // Clears every out-of-plan selection. Localized selections are cleared and the
                // canvas redrawn only when one was actually selected, which avoids a redraw
                // otherwise.
                OutOfPlanElements.View.ForEach(oope => oope.IsSelected = false);
                if(LocalizedElements.View.Any(lo => lo.IsSelected))
                {
                    LocalizedElements.View.ForEach(lo => lo.IsSelected = false);
                    AuditViewModel.Redraw();
                }
                elementVM.IsSelected = true;
                // The copy permission is computed for the new selection before the canvas is told
                // the selected shape changed and the tooltip is shown.
                AuditViewModel.CanCopySelectedShape = await CanCopyItem(elementVM);
                AuditViewModel.OnSelectedShapeChanged();
                AuditViewModel.IsTooltipShown = true;
            }
            else
            {
                await OpenElementInFormAsync(elementVM.Model);
            }
        }

        public void ResetOffPlanSelection()
        {
            OutOfPlanElements.View.ForEach(oope => oope.IsSelected = false);
            // Raises the event with a null sender after clearing the out-of-plan selection.
            OutOfPlanSelectionReset?.Invoke(null, EventArgs.Empty);
        }

        private async Task ResetFiltersAsync()
        {
            IsLoading = true;
            try
            {
                // Clears the switcher's filter, search and sort state, then reloads every element
                // from storage with the navigation token.
                _auditElementsListSwitcher.Reset();
                await PreLoadElements(_navigationToken.Token);
                ResetFiltersCommand?.ChangeCanExecute();
            }
            catch (OperationCanceledException) { }
            IsLoading = false;
        }
        private bool CanResetFilters()
        {
            bool check12 = AuditViewModel.IsInEdition;
            bool check3 = _auditElementsListSwitcher.IsChangingVisualization;
            // Reset is only offered outside edition and while a filter, search or sort is active
            // on the list.
            return !check12 && check3;
        }

        protected async Task<bool> IsItemAcceptableWithFilters(AuditElementItemViewModel elementItemViewModel)
        {
            // Each check passes when its mode is inactive. Otherwise the element must be non-null
            // and survive that mode applied to a one-element sequence. The element is accepted
            // only if both checks pass.
            var check1 = !_auditElementsListSwitcher.IsFiltering 
                         || (elementItemViewModel != null
                         && (await _auditListFilterService.ApplyFiltersToAuditElementsAsync(
                             elementItemViewModel.AsEnumerable(),
                             _auditElementsListSwitcher.Filters.Filters)).Any());
            var check2 = !_auditElementsListSwitcher.IsSearching 
                         || (elementItemViewModel != null
                         && (await AuditElementsListSearchService.FilterListWithSearchWordAsync(
                             elementItemViewModel.AsEnumerable(),
                             _auditElementsListSwitcher.SearchingWord,
                             _auditElementsListSwitcher.ColumnsInfos.Columns)).Any());

            return check1 && check2;
        }

        protected async Task UpdateSequenceListAsync(bool noNeedToUpdateDisplayedElements = false)
        {
            // When no filter, search or sort is active, the lists are left in the order set by
            // PreLoadElements or by incremental adds.
            if (_auditElementsListSwitcher.IsChangingVisualization)
            {
                var elements = new List<AuditElementPlanItemViewModel>(_elementsSource);
               
                // Filter list
                if (_auditElementsListSwitcher.IsFiltering)
                {
                    elements.Clear();
                    // The filter runs over the displayed collection and its result replaces the
                    // copied source list.
                    elements.AddRange((await _auditListFilterService.ApplyFiltersToAuditElementsAsync(_elements, _auditElementsListSwitcher.Filters.Filters)).Cast<AuditElementPlanItemViewModel>());
                }

                
                // Apply search
                if (_auditElementsListSwitcher.IsSearching)
                {
                    var searchedElements =
                        (await AuditElementsListSearchService.FilterListWithSearchWordAsync(
                            elements,
                            _auditElementsListSwitcher.SearchingWord,
                            _auditElementsListSwitcher.ColumnsInfos.Columns)).Cast<AuditElementPlanItemViewModel>();
                    elements.Clear();
                    elements.AddRange(searchedElements);
                }

                // Sort elements
                if (_auditElementsListSwitcher.IsSorting)
                {
                    // Sorting uses the switcher's column settings, with the element Number passed
                    // as the sort key selector.
                    var sortedElements =
                        _auditElementsListSwitcher.ColumnsInfos.SortSequence(elements, _auditElementsListSwitcher.ListItemsVM,
                            eivm => eivm.Model.Number).Cast<AuditElementPlanItemViewModel>();
                    elements.Clear();
                    elements.AddRange(sortedElements);
                }

                // Update indexes in cache list
                UpdateSourceElements(elements,
                    updateDisplayedElements: !noNeedToUpdateDisplayedElements && _auditElementsListSwitcher.IsChangingVisualization);
            }
        }

        public override Task IsPoppingAsync()
        {
            // Detaches the edition handler before the page is popped, so later edition changes on
            // the canvas no longer refresh this page's commands.
            AuditViewModel.IsInEditionChanged -= _auditViewModelIsInEditionChangedHandler.Handler;
            return base.IsPoppingAsync();
        }

        #endregion
    }
}
