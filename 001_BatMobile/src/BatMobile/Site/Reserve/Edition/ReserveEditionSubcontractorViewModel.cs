/*
 * Drives the subcontractor's edit screen for a reserve. The constructor fixes the state radio
 * buttons. For OBVOBEX OPR reserves it also builds a quitus signature view model, whose Changed
 * event reaches NotifyChange through a weak handler. LoadVMAsync resolves the plan, form fields,
 * appointments and quitus once, guarded by _isLoaded. ValidateAsync stamps state history, copies
 * Model into OriginalModel, drops cached photos, saves appointments and quitus, then saves
 * OriginalModel. CancelAsync rolls back the quitus and removes the cached files of added photos,
 * and HasChanged combines model equality, photo history, appointments and quitus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Services;
using BatMobile.SDK.Controls.PhotoGallery;
using static BatMobile.Skeleton.ApplicationServices;
using BatMobile.Skeleton;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.GrillesCotation;
using BatMobile.Site.GrillesCotation.PositionnableItem;
using BatMobile.Site.GrillesCotation.ReserveGdc;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Forms.LegacyFields.RDV;
using BatMobile.Site.Reserve.Forms.Subcontractor;
using BatMobile.Site.Reserve.GDC;
using BatMobile.Site.Reserve.OBVOBEX;
using BatMobile.Site.Reserve.History;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Utils;
using Xamarin.Forms;
using BatMobile.Wording;
using SolbeRia.Forms.Core.Fields.Custom;
using SolbeRia.PCL.ResourceBringer;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.Annotations;
using SolbeRia.XForms.SDK.Utils;
using SolbeRia.Forms.Core.Forms;
using BatMobile.Referentiel;
using BatMobile.SDK.Controls.StateRadioButtons;
using BatMobile.Skeleton.Edition;
using BatMobile.Skeleton.Navigation;
using BatMobile.Skeleton.Save;

namespace BatMobile.Site.Reserve.Edition
{
    public class ReserveEditionSubcontractorViewModel : ReserveEditionViewModelBase
    {
        #region Private fields
        private SubcontractorReserveFormViewModel _subFormViewModel;
        /// <summary>
        /// Kept in a field so the handler instance attached to QuitusEditionViewModel.Changed stays
        /// referenced by this view model; it is only created when the quitus exists.
        /// </summary>
        private WeakEventHandler<EventArgs> _changedEventHandler;
        #endregion

        #region Public properties
        public ObservableCollectionExtended<SubcontractorFieldViewModel> SubcontractorFieldVMs { get; set; }

        /// <summary>
        /// With no company name the generic observations title is used; otherwise the name is
        /// formatted into the reserveStObs wording.
        /// </summary>
        public string SousTraitantCommentaireTitle => string.IsNullOrEmpty(EntrepriseName)
            ? Wording.Business.observations
            : string.Format(Wording.Business.reserveStObs, EntrepriseName);

        /// <summary>
        /// When NonSTPhotos is null the lifted comparison null &gt; 0 is false, so the gallery is
        /// hidden rather than throwing.
        /// </summary>
        public bool IsNonSTGalleryVisible => NonSTPhotos?.Count > 0;

        public override string Intitule
        {
            // The placeholder is only substituted on read; the setter writes the raw value, so the
            // placeholder is never stored back into the model.
            get => string.IsNullOrEmpty(base.Intitule) ? Wording.Business.noIntitule : base.Intitule;
            set => base.Intitule = value;
        }

        /// <summary>
        /// Reads base.Intitule directly because the overridden getter never returns an empty
        /// string.
        /// </summary>
        public bool IsIntituleEmpty => string.IsNullOrEmpty(base.Intitule);

        public override string EnclosuresTag => SkeletonImpl.Users.ApplicationRoles.Subcontractor;

        /// <summary>
        /// Stays false until LoadFieldsAsync finds the intitule field among the template's enabled
        /// fields.
        /// </summary>
        public bool IsIntituleEnabled { get; private set; } = false;

        /// <summary>
        /// False when there is no quitus, which is the case for non-OBVOBEX reserves.
        /// </summary>
        public override bool CanSignSubcontractorQuitus => QuitusEditionViewModel?.IsQuitusEnabled ?? false;

        /// <summary>
        /// OBVOBEX client info needs the appointments view model, which is only created for OBVOBEX
        /// reserves after the fields load.
        /// </summary>
        public override bool OBVOBEXClientInfosEnabled
            => base.OBVOBEXClientInfosEnabled && AppointmentsSubcontractorFieldViewModel != null;

        public AppointmentsSubcontractorFieldViewModel AppointmentsSubcontractorFieldViewModel { get; set; }

        public QuitusSignatureEditionViewModel QuitusEditionViewModel { get; set; }

        public MutexAsyncCommand<QuitusSignatureMode> SignCommand { get; set; }
        public MutexAsyncCommand<QuitusSignatureMode> ResignCommand { get; set; }
        #endregion

        #region Constructors
        public ReserveEditionSubcontractorViewModel(ReserveModelBase model, ReserveAccessServiceBase accessService)
            : base(model, accessService)
        {
            SubcontractorFieldVMs = new ObservableCollectionExtended<SubcontractorFieldViewModel>();

            // Every state is listed, but each predicate passed here returns false for any input.
            StateValues = new List<StateRadioButtonViewModel>
            {
                new StateRadioButtonViewModel(ReserveState.Pending, state => false),
                new StateRadioButtonViewModel(ReserveState.Raised, state => false),
                new StateRadioButtonViewModel(ReserveState.Corrected, state => false),
                new StateRadioButtonViewModel(ReserveState.Validated, state => false),
                new StateRadioButtonViewModel(ReserveState.Aborted, state => false),
            };

            // The quitus only exists for OBVOBEX OPR reserves. Its Changed event is forwarded to
            // NotifyChange through QuitusIsChanged.
            if (Model is ReserveOprModel oprModel && oprModel.IsObvobex)
            {
                _changedEventHandler = new WeakEventHandler<EventArgs>(QuitusIsChanged);
                // Created with the OPR model and the access service; the quitus is loaded later in
                // LoadVMAsync, not here.
                QuitusEditionViewModel = new QuitusSignatureEditionViewModel(oprModel, _reserveAccessService, null);
                QuitusEditionViewModel.Changed += _changedEventHandler.Handler;
            }
            // Both commands share one method; only ResignCommand passes true, which puts a yes/no
            // confirmation before signing.
            SignCommand = new MutexAsyncCommand<QuitusSignatureMode>(mode => LaunchSigningProcessAsync(mode));
            ResignCommand = new MutexAsyncCommand<QuitusSignatureMode>(mode => LaunchSigningProcessAsync(mode, true));
        }
        #endregion

        #region Commands methods
        /// <summary>
        /// Does nothing unless Model is an OPR reserve. With needConfirmation the dialog must
        /// return true; short-circuiting means no dialog is shown for other reserve types.
        /// </summary>
        async Task LaunchSigningProcessAsync(QuitusSignatureMode mode, bool needConfirmation = false)
        {
            if(Model is ReserveOprModel oprModel &&
                (!needConfirmation || (await AppViewModel.Instance.MessageAsync(
                                        string.Empty, Wording.Business.resignConfirmation, Wording.Skeleton.yes, Wording.Skeleton.no))))
            {
                var confirmation = await QuitusEditionViewModel.LaunchConfirmationProcessAsync(mode);
                // Only a confirmed client-mode signature moves the reserve to Corrected; other
                // modes leave State unchanged.
                if(confirmation && mode == QuitusSignatureMode.Client)
                    State = (int)ReserveState.Corrected;
            }
        }
        #endregion


        #region Other methods
        /// <summary>
        /// CanSignSubcontractorQuitus is computed from the quitus, so it is raised explicitly after
        /// the signatures are refreshed.
        /// </summary>
        protected override void RefreshCorrectionContext()
        {
            base.RefreshCorrectionContext();
            SignCommand?.ChangeCanExecute();
            ResignCommand?.ChangeCanExecute();
            QuitusEditionViewModel?.RefreshSignatures();
            OnPropertyChanged(nameof(CanSignSubcontractorQuitus));
        }
        protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default)
        {
            await base.LoadVMAsync(initData, ct);
            // The base load runs on every call, but plan, fields, appointments and quitus load
            // only once; the flag is set after all of them have finished.
            if (!_isLoaded)
            {
                // The as cast gives null when the parent is not a plan, for example a BienModel;
                // GetPlanCropInfos then resolves the plan later.
                Plan = await Model.GetParentProjectAsync() as PlanModel;
                // Raised after the base load so bindings re-read the computed gallery visibility.
                OnPropertyChanged(nameof(IsNonSTGalleryVisible));
                await LoadFieldsAsync();
                if (QuitusEditionViewModel != null)
                    await QuitusEditionViewModel.LoadVMAsync();
                _isLoaded = true;
            }
        }
        protected async Task LoadFieldsAsync()
        {
            var reserveFormTemplate = await ReferentielHelper.Instance.ReserveFormTemplates.GetCurrentFormTemplateAsync();
            // The intitule field is left out of the generic list and handled through
            // IsIntituleEnabled instead. Example: a template with fields A, IntituleFieldId and B
            // yields view models for A and B, and IsIntituleEnabled becomes true.
            SubcontractorFieldVMs.AddRange(reserveFormTemplate.EnabledFields
                .Where(f => f.Id != "IntituleFieldId")
                .Select(field => new SubcontractorFieldViewModel(field, Model)));
            if (Model is ReserveOprModel oprReserve && oprReserve.IsObvobex)
            {
                // A field built here rather than taken from the template, so the appointments view
                // model can be constructed like the other fields.
                var appointmentField = new CustomField
                {
                    Id = "AppointmentFieldId",
                    IsEnabled = true
                };

                // Appointments exist only for OBVOBEX OPR reserves. Both notifications below are
                // raised either way so bindings see a null view model on other reserves.
                AppointmentsSubcontractorFieldViewModel = new AppointmentsSubcontractorFieldViewModel(appointmentField, await Model.GetRootAsync(), oprReserve, this, IsEditable);
                await AppointmentsSubcontractorFieldViewModel.LoadVMAsync();
            }
            OnPropertyChanged(nameof(AppointmentsSubcontractorFieldViewModel));
            OnPropertyChanged(nameof(OBVOBEXClientInfosEnabled));

            // Checks the same template's enabled fields, so a disabled intitule field leaves the
            // flag false.
            IsIntituleEnabled = reserveFormTemplate.EnabledFields.Where(f => f.Id == "IntituleFieldId").Any();
            OnPropertyChanged(nameof(IsIntituleEnabled));
        }
        protected override async Task OpenPieceJointeFullScreen(object param)
        {
            await ApplicationServices.ExternalImageViewerService.OpenPieceJointeFullScreen(param, CurrentItemGallery, Photos);
        }
        protected override async Task OpenSTPieceJointeFullScreen(object param)
        {
            // The subcontractor gallery passes STPhotos.View, while the main gallery above passes
            // Photos.
            await ApplicationServices.ExternalImageViewerService.OpenPieceJointeFullScreen(param, CurrentSTItemGallery, STPhotos.View);
        }
        /// <summary>
        /// Extra work happens only when no plan is known yet and the parent project is a BienModel;
        /// otherwise the base result is returned directly.
        /// </summary>
        protected override async Task<(string, Point)> GetPlanCropInfos()
        {
            BienModel bien = null;
            if (Plan == null && (await Model.GetParentProjectAsync() is BienModel bienModel))
            {
                bien = bienModel;
                // A FromPlanId means the view was opened from a specific plan, so that plan and
                // the reserve's position on it are used.
                if (!string.IsNullOrEmpty(FromPlanId))//L'UI
                {
                    var plans = await bien.GetPlansAsync();
                    Plan = plans.FirstOrDefault(p => string.Equals(FromPlanId, p.Id));
                    if (Plan != null)
                    {
                        var poi = await bien.GetPositionableItemFromPlanReserveAsync(Model as ReserveGdcModel, Plan);
                        CenteredPosition = await poi.GetPositionAsync();
                    }
                }
                else //La liste
                {
                    var pois = await bien.GetAllPositionableItemsFromReserveAsync(Model as ReserveGdcModel);
                    PositionnableItemModel poi = null;
                    if (pois.Any())
                    {
                        // With positions on several plans the user picks one; cancelling returns
                        // (null, Point.Zero) without calling the base method.
                        if (pois.Count() > 1)
                        {
                            //On affiche une popup pour que l'utilisateur choisisse le plan sur lequel il veut se centrer
                            var selectorVM = new PlanSelectorViewModel(pois.Select(p => p.IdPlan).ToList());
                            await selectorVM.InitAsync();
                            Plan = await selectorVM.ChoosePlanAsync();
                            if (Plan != null)
                                poi = pois.First(p => p.IdPlan == Plan.Id);
                            else//L'utilisateur a fait 'cancel'
                                return (null, Point.Zero);
                        }
                        else
                        {
                            // With a single position its plan is loaded by id, and the view
                            // centres on that position.
                            poi = pois.First();
                            Plan = await LazySerialization.GetAsync<PlanModel>(poi.IdPlan);
                        }
                        if (poi != null)
                            CenteredPosition = await poi.GetPositionAsync();
                    }
                }
                // Fallback when nothing above found a plan: the first plan of the bien, which is
                // still null if the bien has none.
                if (Plan == null)
                    Plan = (await bien.GetPlansAsync()).FirstOrDefault();
            }
            return await base.GetPlanCropInfos();
        }
        protected override void CancelCorrection()
        {
            // State is read before the base call runs; the quitus validation is reset only when
            // the reserve is in the Corrected state.
            if (State == (int)ReserveState.Corrected)
                QuitusEditionViewModel?.ResetValidation();
            base.CancelCorrection();
        }

        public void InitSubFormViewModel(SubcontractorReserveFormViewModel subFormVM)
        {
            _subFormViewModel = subFormVM;
        }

        /// <summary>
        /// Entry point for child view models, including the quitus Changed handler, to flag the
        /// form as modified.
        /// </summary>
        public void NotifyChange()
        {
            OnFormValuesChanged();
        }

        public override async Task<bool> ValidateAsync()
        {
            // we demand to the model history to store changes.
            if (OriginalModel.State != Model.State)
            {
                // The history entry is added to Model before the clone so it is carried into
                // OriginalModel. Example: Pending changed to Corrected adds one entry with the
                // current user's key, the UTC time and Corrected.
                Model.StateHistory.Add(new StateHistoryElement(Session.CurrentUser.UserKey, DateTime.UtcNow, Model.State, null));
            }
            OriginalModel.Clone(Model);
            // We delete the ones which were deleted
            foreach (var action in PhotosHistory)
            {
                // Deleted and modified photos have their cached JPG removed by attachment key;
                // added photos stay cached because they are kept.
                if (action.Action == GalleryPossibleAction.Deleted || action.Action == GalleryPossibleAction.Modified)
                {
                    await ResourceBringerService.Instance.DeleteFileFromCacheAsync(Model.GetAttachmentKey(action.FileName), ResourceFormat.JPG);
                }
            }
            if (AppointmentsSubcontractorFieldViewModel != null)
            {
                // Appointments and quitus are saved before OriginalModel, and only when they
                // exist, that is for OBVOBEX reserves.
                await AppointmentsSubcontractorFieldViewModel.Save();
            }
            if (QuitusEditionViewModel != null)
            {
                await QuitusEditionViewModel.ValidateAsync().NoSync();
            }
            await OriginalModel.Save();

            // Always reports success; failures in the awaited saves surface as exceptions, not as
            // false.
            return true;
        }

        public override async Task<bool> HasChanged()
        {
            // Any entry in PhotosHistory counts as a change, even an add that was later deleted.
            // Appointments and quitus only count when they exist, which is for OBVOBEX reserves.
            return !Model.CheckEquality(OriginalModel,
                        await ReferentielHelper.Instance.ReserveFormTemplates.GetCurrentFormTemplateAsync()) ||
                        PhotosHistory.Any() ||
                        (AppointmentsSubcontractorFieldViewModel != null && AppointmentsSubcontractorFieldViewModel.HasChanged) ||
                        (QuitusEditionViewModel != null && QuitusEditionViewModel.HasChanged);
        }

        /// <summary>
        /// Only the quitus and the cached files of added photos are undone here; Model itself is
        /// not restored.
        /// </summary>
        public override async Task CancelAsync()
        {
           if(QuitusEditionViewModel != null)
                await QuitusEditionViewModel.CancelAsync();
            // Cached files for deleted or modified photos are left in place, since cancelling
            // keeps the originals.
            foreach (var action in PhotosHistory)//On supprime toutes les photos ajoutées
            {
                if(action.Action == GalleryPossibleAction.Added)
                    await ResourceBringerService.Instance.DeleteFileFromCacheAsync(Model.GetAttachmentKey(action.FileName), ResourceFormat.JPG);
            }

        }
        #endregion
        #region Events methods

        /// <summary>
        /// Forwards the quitus Changed event so a signature change marks the form as modified.
        /// </summary>
        private void QuitusIsChanged(object s, EventArgs e)
            => NotifyChange();
        #endregion

    }
}
