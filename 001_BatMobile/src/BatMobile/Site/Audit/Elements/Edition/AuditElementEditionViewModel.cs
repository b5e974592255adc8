/*
 * Edits a cloned copy of an audit element and writes it back to the original only on validation.
 * LoadVMAsync loads the element's form template, which supplies the colour statuses and one field
 * view model per enabled field, and then loads the attached photos from the clone. Any edit to a
 * field, the status or the photos asks the owning AuditElementFormViewModel to recompute its
 * changed state. Photo additions, deletions and annotations are logged in _photosHistory.
 * Validation uses that log to evict cached files of removed photos, and cancellation uses it to
 * evict files of photos added in the session. Unload detaches the field handlers that
 * LoadFieldsAsync attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.FormTemplates.Audit;
using BatMobile.Services;
using BatMobile.Site.Audit.Elements.ViewModel;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Models;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Forms;
using BatMobile.Site.Reserve.Forms.CoreFields;
using BatMobile.Site.Reserve.Position;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using BatMobile.SDK.Utils;
using SolbeRia.PCL.ResourceBringer;
using SolbeRia.PCL.SDK.Observable;
using Xamarin.Forms;
using BatMobile.Site.Assignation;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.SDK.Controls.PhotoGallery;
using BatMobile.Site.Audit.FormTemplates.Selection;
using BatMobile.Site.Audit.FormTemplates;
using BatMobile.SDK.Controls;
using BatMobile.Wording;
using BatMobile.Site.ViewModels;
using BatMobile.Site.Reserve.Forms.LegacyFields.Localisation;
using BatMobile.Site.Reserve.Forms.LegacyFields.Observation;
using BatMobile.Site.Reserve.Forms.LegacyFields.Intitule;
using BatMobile.Skeleton.Edition;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Audit.Elements.Edition
{
    public class AuditElementEditionViewModel : AuditElementViewModelBase
    {
        #region Properties

        /// <summary>
        /// Backing field. LoadColorsStatus assigns it directly so that loading neither writes
        /// StateId nor triggers a changed-state refresh.
        /// </summary>
        private ColorStatusViewModel _colorStatusSelected;
        public AuditElementFormViewModel ElementFormViewModel
        {
            get => _elementFormViewModel;
        }

        public ObservableCollectionExtended<FieldViewModelBase> FieldsVMs { get; set; }

        public ObservableCollectionExtended<ColorStatusViewModel> ColorsStatus { get; set; }

        public ObservableCollectionExtended<IGalleryPhoto> Photos { get; set; }

        public ColorStatusViewModel ColorStatusSelected
        {
            get => _colorStatusSelected;
            // Compares by status Id rather than by reference, so picking another view model of the
            // same status is a no-op. A real change writes the Id (null when cleared) to the
            // cloned Model, refreshes the form's changed state, then notifies the dependent
            // properties.
            set
            {
                if (value?.Model.Id != _colorStatusSelected?.Model.Id)
                {
                    _colorStatusSelected = value;
                    Model.StateId = value?.Model.Id;
                    ApplyValueChanges();
                    OnPropertyChanged(nameof(ColorStatusSelected));
                    OnPropertyChanged(nameof(IsColorStatusSelected));
                    OnPropertyChanged(nameof(ColorStatusSelectedTitle));
                    OnPropertyChanged(nameof(ColorStatusSelectedColor));
                }
            }
        }

        public bool IsColorStatusSelected
        {
            get => ColorStatusSelected != null;
        }

        public string ColorStatusSelectedTitle
        {
            get => ColorStatusSelected?.Name ?? string.Empty;
        }

        public Color ColorStatusSelectedColor
        {
            // With no selection, falls back to the hex value of ColorStatus.DefaultColor.
            get => IsColorStatusSelected ? ColorStatusSelected.ColorWithAlpha : Color.FromHex(ColorStatus.DefaultColor);
        }

        public AuditShape AuditShape
        {
            // Circle is used until a template has been loaded.
            get => _auditFormTemplate?.AuditShape ?? AuditShape.Circle;
        }

        public string AuditFormTemplateName
        {
            get => _auditFormTemplate?.GetName();
        }

        private PieceJointeViewModel _currentItemGallery;
        public PieceJointeViewModel CurrentItemGallery
        {
            get => _currentItemGallery;
            set
            {
                _currentItemGallery = value;
                OnPropertyChanged(nameof(CurrentItemGallery));
            }
        }

        /// <summary>
        /// Exposes GetPlanCropInfosAsync as a delegate, giving a bound consumer the plan image path
        /// and the element's position on it.
        /// </summary>
        public Func<Task<(string imagePath, Point elementPos)>> GetPlanCropInfosAction
        {
            get => GetPlanCropInfosAsync;
        }

        public MutexAsyncCommand<object> OpenFullScreenCommand { get; protected set; }

        public MutexAsyncCommand<IGalleryPhoto> DeletePhotoCommand { get; set; }

        public MutexAsyncCommand<UpdateEnclosuresInfos> AddPhotoCommand { get; set; }

        public MutexAsyncCommand<UpdateEnclosuresInfos> AnnotatePhotoCommand { get; set; }

        public MutexAsyncCommand ModifyAuditFormTemplateCommand { get; set; }

        #endregion

        #region Members

        /// <summary>
        /// The element passed in. It stays untouched during editing because all edits go to the
        /// clone held in Model.
        /// </summary>
        protected readonly AuditElementBase _originalModel;
        protected readonly AuditElementFormViewModel _elementFormViewModel;
        protected readonly AuditAccessService _auditAccessService;
        protected AuditFormTemplate _auditFormTemplate;
        /// <summary>
        /// Ordered log of photo files touched in this session. A non-empty log alone makes
        /// HasChanged report true.
        /// </summary>
        protected List<GalleryAction> _photosHistory = new List<GalleryAction>();

        #endregion

        /// <summary>
        /// The base class receives a clone, so discarding this view model discards every edit made
        /// to Model.
        /// </summary>
        public AuditElementEditionViewModel(AuditElementBase element, AuditElementFormViewModel elementFormViewModel, AuditAccessService accessService) : base(element.Clone())
        {
            _originalModel = element;
            _elementFormViewModel = elementFormViewModel;
            _auditAccessService = accessService;

            FieldsVMs = new ObservableCollectionExtended<FieldViewModelBase>();
            ColorsStatus = new ObservableCollectionExtended<ColorStatusViewModel>();
            Photos = new ObservableCollectionExtended<IGalleryPhoto>();

            OpenFullScreenCommand = new MutexAsyncCommand<object>(OpenPieceJointeFullScreenAsync);
            DeletePhotoCommand = new MutexAsyncCommand<IGalleryPhoto>(DeleteEnclosureAsync);
            AddPhotoCommand = new MutexAsyncCommand<UpdateEnclosuresInfos>(AddEnclosureAsync);
            AnnotatePhotoCommand = new MutexAsyncCommand<UpdateEnclosuresInfos>(AnnotateEnclosureAsync);
            // The template command can only execute while the form view model reports IsEditable.
            ModifyAuditFormTemplateCommand = new MutexAsyncCommand(ModifyAuditFormTemplateAsync, () => _elementFormViewModel.IsEditable);
        }

        /// <summary>
        /// Opens the template picker with the current template preselected. It reads
        /// _auditFormTemplate.Id, so the template must already be loaded by LoadVMAsync.
        /// </summary>
        private async Task ModifyAuditFormTemplateAsync()
        {
            _elementFormViewModel.IsLoading = true;
            string formTemplateId = await AuditFormTemplateSelectionService.SelectTemplateFromListAsync(_auditAccessService, Model.GetFormTypeFromElement(), _auditFormTemplate.Id);
            // An empty id, or the id already set on the element, leaves the element and its loaded
            // fields unchanged.
            if (!string.IsNullOrEmpty(formTemplateId) && !string.Equals(formTemplateId, Model.AuditFormTemplateId))
            {
                Model.AuditFormTemplateId = formTemplateId;
                // A new template reloads the statuses and fields, and the changed state is then
                // recomputed against the new data.
                await LoadTemplateDataAsync();
                await _elementFormViewModel.RefreshHasChangedStateAsync();
            }
            _elementFormViewModel.IsLoading = false;
        }

        private void FieldVM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ApplyValueChanges();
        }

        private void ApplyValueChanges()
        {
            // The returned task is not awaited, so callers continue before the refresh completes.
            ElementFormViewModel.RefreshHasChangedStateAsync();
        }

        /// <summary>
        /// Builds one enterprises/lots list shared by every field view model, then creates the
        /// fields of the current template.
        /// </summary>
        protected async Task LoadFieldsAsync()
        {
            FieldsVMs.Clear();
            var listELVM = new ListEntreprisesLotsViewModel(true);
            // Assignments of the site root become the enterprise entries of the shared list.
            IEnumerable<AssignationViewModel> ents = (await (await Model.GetRootAsync()).GetAllAssignationModelsAsync()).Select((assign) => new AssignationViewModel(assign)).ToList();
            IEnumerable<ITacheChantier> lotsSite = await (await Model.GetRootAsync()).GetLotsAsync();
            IEnumerable<RoleChantierModel> lotsRoles = await SitesAccessor.GetRolesByChantierAsync(_auditAccessService.SiteId);
            // Site roles are cast to ITacheChantier and appended after the site's lots, so both
            // appear as lot entries.
            await listELVM.Init(ents, lotsSite.Concat((IEnumerable<ITacheChantier>)lotsRoles).Select((tache) => new LotChantierViewModel(tache)).ToList());
            await listELVM.InitializeCurrentValues();
            var tachesCreateVM = _auditFormTemplate.EnabledFields.Select(async (field) => AuditFieldViewModelFactory.CreateViewModel(field, Model, await Model.GetRootAsync(), listELVM));
            // Task.WhenAll returns its results in input order, so FieldsVMs follows the order of
            // the template's enabled fields.
            var taches = await Task.WhenAll(tachesCreateVM);
            FieldsVMs.AddRange(taches.ToList());
            // Each field is loaded before its handler is attached, so property changes raised
            // while loading do not trigger a changed-state refresh.
            foreach (var fieldVM in FieldsVMs)
            {
                await fieldVM.LoadVMAsync();
                fieldVM.PropertyChanged += FieldVM_PropertyChanged;
            }
        }

        protected void LoadColorsStatus()
        {
            ColorsStatus.Clear();
            // A missing StateId, or one not among the template's statuses, is reset to the first
            // status's Id. For example, StateId "x" with statuses [a, b] becomes a; with no
            // statuses it becomes null.
            if (string.IsNullOrEmpty(Model.StateId) || !_auditFormTemplate.ColorsStatus.Any((cs) => string.Equals(cs.Id, Model.StateId)))
            {
                Model.StateId = _auditFormTemplate.ColorsStatus?.FirstOrDefault()?.Id;
            }
            if (_auditFormTemplate.AuditStatusType == AuditStatusType.MultiStatus)
            {
                // Disabled statuses are hidden unless one is the current state. With a disabled
                // and b enabled: StateId a lists both, StateId b lists only b.
                ColorsStatus.AddRange(_auditFormTemplate.ColorsStatus.Where((cs) => !cs.IsDisabled || string.Equals(cs.Id, Model.StateId)).Select((cs) => new ColorStatusViewModel(cs)));
                if (!string.IsNullOrEmpty(Model.StateId))
                {
                    _colorStatusSelected = ColorsStatus.FirstOrDefault((csvm) => csvm.Model.Id == Model.StateId);
                }
            }
            else
            {
                // Single-status templates get one default status built from the template's colour
                // and opacity. It is always selected, but StateId is not changed to its Id.
                ColorsStatus.Add(new ColorStatusViewModel(ColorStatus.GetDefaultColorStatus(_auditFormTemplate.Color, _auditFormTemplate.Opacity)));
                _colorStatusSelected = ColorsStatus.First();
            }
            // Raised by hand because the backing field was set without going through the setter.
            OnPropertyChanged(nameof(ColorStatusSelected));
            OnPropertyChanged(nameof(IsColorStatusSelected));
            OnPropertyChanged(nameof(ColorStatusSelectedTitle));
            OnPropertyChanged(nameof(ColorStatusSelectedColor));
        }

        /// <summary>
        /// The template must be fetched first, because both statuses and fields are built from it.
        /// </summary>
        protected async Task LoadTemplateDataAsync()
        {
            _auditFormTemplate = await AuditFormTemplateAccessor.GetAuditFormTemplateAsync(Model.AuditFormTemplateId);
            LoadColorsStatus();
            await LoadFieldsAsync();
            OnPropertyChanged(nameof(AuditFormTemplateName));
            OnPropertyChanged(nameof(AuditShape));
        }

        public void Unload()
        {
            foreach (var fieldVM in FieldsVMs)
            {
                fieldVM.PropertyChanged -= FieldVM_PropertyChanged;
            }
        }

        #region Logics

        /// <summary>
        /// Base loading runs first, then the template-driven data, then the photos of the clone.
        /// </summary>
        public override async Task LoadVMAsync()
        {
            await base.LoadVMAsync();
            await LoadTemplateDataAsync();
            LoadPhotos();
        }

        /// <summary>
        /// Records field values typed by the user as suggestions keyed by template and field id. A
        /// value qualifies when it is non-empty and is not one of the field's offered options; only
        /// open string lists also require HasChanged. Localisation, observation and intitule fields
        /// use fixed field ids.
        /// </summary>
        protected async Task SaveSuggestionsAsync()
        {
            // Without an original element or a site root, no suggestion is recorded or saved.
            SiteModel site = _originalModel != null ? await _originalModel.GetRootAsync() : null;
            if (site != null)
            {
                foreach (var fieldVM in FieldsVMs)
                {
                    switch (fieldVM)
                    {
                        case OpenStringListFieldViewModel fvm when fvm.HasChanged && !string.IsNullOrEmpty(fvm.SelectedValue) && !fvm.Options.Select((o) => o.Content).Contains(fvm.SelectedValue):
                            (await site.GetSuggestionsAsync()).AddAuditFormSuggestion(_originalModel.AuditFormTemplateId, fvm.Id, fvm.SelectedValue);
                            break;
                        case LocalisationFieldViewModel fvm when !string.IsNullOrEmpty(fvm.Localisation) && !fvm.ListLocalisations.Select((x) => x.Content).Contains(fvm.Localisation):
                            (await site.GetSuggestionsAsync()).AddAuditFormSuggestion(_originalModel.AuditFormTemplateId, "LocalisationFieldId", fvm.Localisation);
                            break;
                        case ObservationFieldViewModel fvm when !string.IsNullOrEmpty(fvm.Observations) && !fvm.ListObservations.Select((x) => x.Content).Contains(fvm.Observations):
                            (await site.GetSuggestionsAsync()).AddAuditFormSuggestion(_originalModel.AuditFormTemplateId, "ObservationFieldId", fvm.Observations);
                            break;
                        case IntituleFieldViewModel fvm when !string.IsNullOrEmpty(fvm.Intitule) && !fvm.ListIntitules.Select((x) => x.Content).Contains(fvm.Intitule):
                            (await site.GetSuggestionsAsync()).AddAuditFormSuggestion(Model.AuditFormTemplateId, "IntituleFieldId", fvm.Intitule);
                            break;
                    }
                }
                // The suggestion store is saved once after the loop, even when nothing was added.
                await (await site.GetSuggestionsAsync()).Save();
            }
        }

        /// <summary>
        /// Always allows validation by default. Subclasses can override this to block it.
        /// </summary>
        public virtual async Task<bool> CanValidateFormAsync()
        {
            return true;
        }

        public virtual async Task ValidateFormAsync()
        {
            // Applies the edited clone to the original before any cache eviction or saving.
            _originalModel.Clone(Model);
            foreach (GalleryAction action in _photosHistory)
            {
                // Files of deleted photos and of photos replaced by an annotation are evicted from
                // the resource cache. Photos added in the session are kept.
                if (action.Action == GalleryPossibleAction.Deleted || action.Action == GalleryPossibleAction.Modified)
                {
                    await ResourceBringerService.Instance.DeleteFileFromCacheAsync(Model.GetAttachmentKey(action.FileName), ResourceFormat.JPG);
                }
            }
            // The element is saved before suggestions, so a failure while saving suggestions
            // happens after the element has been stored.
            await _originalModel.Save();
            await SaveSuggestionsAsync();
        }

        /// <summary>
        /// The clone is simply dropped. Only cached files of photos added in this session are
        /// evicted; deleted photos keep their files because the original still references them.
        /// </summary>
        public virtual async Task CancelFormAsync()
        {
            foreach (GalleryAction action in _photosHistory)
            {
                if (action.Action == GalleryPossibleAction.Added)
                {
                    await ResourceBringerService.Instance.DeleteFileFromCacheAsync(Model.GetAttachmentKey(action.FileName), ResourceFormat.JPG);
                }
            }
        }

        /// <summary>
        /// True when the clone differs from the given element or when any photo action was logged,
        /// including adding and then deleting the same photo.
        /// </summary>
        public async Task<bool> HasChanged(AuditElementBase original)
        {
            return !await Model.CheckEquality(original) || _photosHistory.Any();
        }

        #endregion

        #region Photos

        protected void LoadPhotos()
        {
            Photos.Clear();
            // Wraps each attachment of the clone, not of the original, in a gallery view model.
            Photos.AddRange(Model.GetPieceJointes().Select((pj) => new PieceJointeViewModel(Model, pj)));
        }

        /// <summary>
        /// Succeeds only if the parent is a PlanModel, the element implements IPositionnable2D and
        /// the plan photo can be brought locally. Any other case returns (null, Point.Zero).
        /// </summary>
        protected virtual async Task<(string imagePath, Point elementPos)> GetPlanCropInfosAsync()
        {
            if (await Model.GetParentPlanAsync() is PlanModel plan && Model is IPositionnable2D element)
            {
                var result = await ResourceBringerService.Instance.BringResourceFileAsync(plan.GetAttachmentKey(plan.Photo.FileName), plan.GetAttachmentWebServiceRelativeURI(plan.Photo.FileName), ResourceOutputFormat.IMAGE, BringResourceErrorHandling.ShowsMessages);
                if (result.ResourceAvailable)
                {
                    return (result.ResourcePath, await element.GetPositionAsync());
                }
            }
            return (null, Point.Zero);
        }

        protected virtual async Task DeleteEnclosureAsync(IGalleryPhoto item)
        {
            // Acts only after the user confirms, and only on PieceJointeViewModel items. The
            // deletion is logged, then removed from the model and from the gallery.
            if (await Messager.MessageAsync(Wording.Skeleton.imageCancelTitle, Wording.Skeleton.imageCancelMsg, Wording.Skeleton.ok, Wording.Skeleton.cancel) && item is PieceJointeViewModel itemPJ)
            {
                _photosHistory.Add(new GalleryAction(itemPJ.PJ.FileName, GalleryPossibleAction.Deleted));
                Model.RemovePieceJointe(itemPJ.PJ);
                Photos.Remove(item);
                ApplyValueChanges();
            }
        }

        protected virtual async Task AddEnclosureAsync(UpdateEnclosuresInfos item)
        {
            // The update info is disposed when the method ends, including when creating the
            // attachment throws.
            using (item)
            {
                // A new GUID name keeps the file from colliding with any existing attachment key.
                string newFileName = $"{Guid.NewGuid().ToString()}.jpg";
                PieceJointe newPj = await PieceJointe.Create(item.FinalSource, newFileName, Model.GetAttachmentKey(newFileName));
                var newPjVM = new PieceJointeViewModel(Model, newPj);
                _photosHistory.Add(new GalleryAction(newPjVM.PJ.FileName, GalleryPossibleAction.Added));
                Model.AddPieceJointe(newPj);
                Photos.Add(newPjVM);
                ApplyValueChanges();
            }
        }

        /// <summary>
        /// Saves the annotated image as a new attachment instead of overwriting the old one. The
        /// old file is logged as Modified so validation evicts it, and the new one as Added so
        /// cancellation evicts it.
        /// </summary>
        protected virtual async Task AnnotateEnclosureAsync(UpdateEnclosuresInfos item)
        {
            using (item)
            {
                IGalleryPhoto galleryPhoto = item.Pjvm;
                if (galleryPhoto is PieceJointeViewModel itemPJ)
                {
                    string newFileName = $"{Guid.NewGuid().ToString()}.jpg";
                    PieceJointe newPj = await PieceJointe.Create(item.FinalSource, newFileName, Model.GetAttachmentKey(newFileName));
                    var newPjVM = new PieceJointeViewModel(Model, newPj);

                    _photosHistory.Add(new GalleryAction(itemPJ.PJ.FileName, GalleryPossibleAction.Modified));
                    _photosHistory.Add(new GalleryAction(newPjVM.PJ.FileName, GalleryPossibleAction.Added));

                    Model.ReplacePieceJointe(itemPJ.PJ, newPj);
                    // Found by attachment reference, so the new view model takes the old one's
                    // position in the gallery.
                    var oldItem = Photos.FirstOrDefault((p) => (p as PieceJointeViewModel).PJ == itemPJ.PJ);
                    int index = Photos.IndexOf(oldItem);
                    Photos[index] = newPjVM;
                    // Keeps the gallery focused on the annotated version.
                    CurrentItemGallery = newPjVM;
                    ApplyValueChanges();
                }
            }
        }

        protected async Task OpenPieceJointeFullScreenAsync(object param)
        {
            PieceJointeViewModel currentItem = CurrentItemGallery;
            // When the form cannot currently be edited, the tapped photo passed as parameter takes
            // precedence over the current gallery item.
            if (!ElementFormViewModel.CanCurrentlyEdit && param is PieceJointeViewModel pjvm)
            {
                currentItem = pjvm;
            }
            try
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    // Android opens only the selected photo.
                    await DependencyService.Get<IUriOpener>().OpenUri(currentItem.Photo);
                }
                else if (Device.RuntimePlatform == Device.iOS && await Permissions.RequestExternalStoragePermission())
                {
                    // iOS opens the whole gallery, starting at the selected photo, once storage
                    // permission is granted. Other platforms do nothing.
                    await DependencyService.Get<IUriOpener>().OpenUris(Photos.Select((pj) => pj.Photo).ToList(), Photos.IndexOf(currentItem));
                }
            }
            catch (Exception ex)
            {
                // Any opening failure is reported to the user with the exception message inserted
                // into the wording.
                await Messager.MessageAsync(Ged.openDocErrorTitle, string.Format(Ged.openDocErrorMsg, ex.Message), Wording.Skeleton.ok);
            }
        }

        #endregion
    }
}
