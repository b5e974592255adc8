/*
 * Contacts tab of a part's edition screen. Owner, tenant and manager child view models are built
 * only for a plan that has plan infos, and the three shared-area lists are built from the
 * shared-area contacts. Edits in the children call back into OnValuesChanged, which re-raises the
 * computed visibility flags, refreshes the children and re-queries the toggle command.
 * ValidateEditionAsync writes the residence type and the children's changes to the editor and
 * saves them in one call. The tab also toggles a client's Obvobex access after confirmation, and
 * saves pending edits first when the user agrees.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Humanizer;
using BatMobile.Services.Messager;
using Xamarin.Forms;
using BatMobile.Structure.Models.Affectations;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Obvobex.Synchronization;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.SkeletonImpl.Users;
using BatMobile.Site.Clients;
using BatMobile.Site.Clients.SharedAreas;
using BatMobile.Site.Obvobex.ClientsAffectations;
using BatMobile.Utils;

namespace BatMobile.Site.Obvobex.Contacts
{
    public class ContactsTabViewModel : TabViewModelBase
    {
        public virtual BienEnum BienType => _planInfos.BienType;

        public ProprietairesViewModel ProprietairesVM { get; set; }
        public LocatairesViewModel LocatairesVM { get; set; }
        public GestionnairesViewModel GestionnairesVM { get; set; }

        public PropertyManagementCompaniesViewModel PropertyManagementCompaniesVM { get; set; }
        public CoOwnershipBoardMembersViewModel CoOwnershipBoardMembersVM { get; set; }
        public ProjectManagerClientsViewModel ProjectManagerClientsVM { get; set; }

        public ObservableCollection<TypeResidenceViewModel> TypesResidence { get; set; }

        /// <summary>
        /// The residence type is stored directly in _planInfos, not in a field of this view model,
        /// so HasChanged and ValidateEditionAsync read the same value.
        /// </summary>
        public virtual TypeResidence TypeResidence
        {
            get => _planInfos.TypeResidence;
            set
            {
                // The equality check skips notifications and OnValuesChanged when the same value
                // is set again, which the SelectedTypeResidence setter does on every selection.
                if (_planInfos.TypeResidence != value)
                {
                    _planInfos.TypeResidence = value;
                    OnPropertyChanged(nameof(TypeResidence));
                    OnValuesChanged();
                }
            }
        }

        private TypeResidenceViewModel _selectedTypeResidence;

        public TypeResidenceViewModel SelectedTypeResidence
        {
            get => _selectedTypeResidence;
            set
            {
                // With a null selection, the shown item falls back to the first entry of
                // TypesResidence, while the stored type separately falls back to
                // ResidencePrincipale.
                _selectedTypeResidence = value ?? TypesResidence?.First();
                TypeResidence = value?.TypeResidence ?? TypeResidence.ResidencePrincipale;
                OnPropertyChanged(nameof(SelectedTypeResidence));

                // This runs even when the type did not change, so the visibility flags are
                // re-raised on every selection.
                RefreshValues();
            }
        }

        /// <summary>
        /// On shared areas, tenants show only if the list has at least one entry. Otherwise they
        /// show for Location or ActiviteProfessionnelle. For example, a plan set to
        /// ResidencePrincipale hides both tenants and managers.
        /// </summary>
        public bool IsLocatairesVisible => (IsPartSharedAreas && LocatairesVM.IsAnyLocataires) ||
                                           (
                                               !IsPartSharedAreas 
                                                && (TypeResidence == TypeResidence.Location || TypeResidence == TypeResidence.ActiviteProfessionnelle));
        public bool IsGestionnairesVisible => (IsPartSharedAreas && GestionnairesVM.IsAnyGestionnaires) ||
                                              (
                                                  !IsPartSharedAreas &&
                                                  (TypeResidence == TypeResidence.Location || TypeResidence == TypeResidence.ActiviteProfessionnelle));
        /// <summary>
        /// Owners always show for a part that is not a shared area. On shared areas they show only
        /// when at least one owner exists.
        /// </summary>
        public bool IsProprietairesVisible => !IsPartSharedAreas || ProprietairesVM.IsAnyProprietaires;
        public bool IsPartSharedAreas => BienType == BienEnum.PARTIES_COMMUNES;

        public MutexAsyncCommand AccessSharedAreasContactsCommand { get; set; }

        public MutexAsyncCommand<ClientAffectationsViewModel> ToggleObvobexClientAccessCommand { get; set; }

        private InfosEditionViewModelBase _infosEditionViewModel;
        
        public ContactsTabViewModel(PartBaseModel part, PlanInfos planInfos, PlanInfosEditor planInfosEditor,
            SharedAreasContacts sharedAreasContacts, IAccessService accessService, 
            InfosEditionViewModelBase infosEditionViewModel) : base(part, planInfos, planInfosEditor, accessService)
        {
            _infosEditionViewModel = infosEditionViewModel;
            
            // Otherwise the three child view models stay null, and among the members that use them
            // only RefreshValues checks for null.
            if (part is PlanModel plan && planInfos != null)
            {
                // Each child gets a callback to OnValuesChanged, so an edit in any list refreshes
                // the visibility flags and the command state.
                ProprietairesVM = new ProprietairesViewModel(plan, planInfos, planInfosEditor, () => OnValuesChanged(), accessService);
                LocatairesVM = new LocatairesViewModel(plan, planInfos, planInfosEditor, () => OnValuesChanged(), accessService);
                GestionnairesVM = new GestionnairesViewModel(plan, planInfos, planInfosEditor, () => OnValuesChanged(), accessService);
            }
            
            // The shared-area lists are built whatever the part type is.
            InitializeSharedAreasContacts(sharedAreasContacts);
            
            AccessSharedAreasContactsCommand = new MutexAsyncCommand(async () =>
            {
                await SharedAreasContactsHelper.LaunchSharedAreasContactsEditionAsync(part.IdRoot, accessService);
            });
            
            // The command can run only for a non-null item whose CanToggleObvobexClientAccess allows
            // it.
            ToggleObvobexClientAccessCommand = new MutexAsyncCommand<ClientAffectationsViewModel>(ToggleObvobexClientAccessAsync, cavm => cavm?.CanToggleObvobexClientAccess() ?? false);
        }

        /// <summary>
        /// Chains with null plan infos and a null editor, so the owner, tenant and manager view
        /// models are not created.
        /// </summary>
        public ContactsTabViewModel(PartBaseModel part, SharedAreasContacts sharedAreasContacts, IAccessService accessService, InfosEditionViewModelBase infosEditionViewModel) : this(part, null, null, sharedAreasContacts, accessService, infosEditionViewModel)
        {
        }

        private async Task ToggleObvobexClientAccessAsync(ClientAffectationsViewModel cavm)
        {
            if (cavm != null)
            {
                // The loading flag is set here and cleared at the end, so it is also cleared when
                // the user declines either prompt.
                AppViewModel.Instance.SetCurrentPageIsLoading(true);

                var confirmationResult = await ClientsAffectationsHelper.ConfirmObvobexClientAccessToggleAsync(cavm);
                // A null confirmation counts as a refusal.
                if ((confirmationResult.Confirmation).GetValueOrDefault())
                {
                    var canModifyObvobexClientAccess = true;
                    // Pending edits must be saved before the access changes. If the user refuses
                    // to save, the toggle is cancelled. If the user accepts, the result of
                    // ValidateEditionAsync(false) decides whether the toggle goes ahead.
                    if (_infosEditionViewModel.HasChanged)
                    {
                        var saveConfirmationResult = await MessagerServices.ConfirmAsync(Wording.Business.obvobexClientSaveChanges, Wording.Business.obvobexClientSaveChangesDetails);
                        canModifyObvobexClientAccess = saveConfirmationResult.Confirmation.GetValueOrDefault();
                        
                        if (saveConfirmationResult.Confirmation.GetValueOrDefault())
                        {
                            canModifyObvobexClientAccess = await _infosEditionViewModel.ValidateEditionAsync(false);
                        }
                    }

                    if (canModifyObvobexClientAccess)
                    {
                        await ClientsAffectationsHelper.ChangeObvobexClientAccessAsync(cavm, false);
                        // The item's access is recomputed after the change, and then CanExecute is
                        // re-queried so bound controls match the new state.
                        await cavm.ComputeObvobexAccessAsync();
                        ToggleObvobexClientAccessCommand.ChangeCanExecute();
                    }
                }

                AppViewModel.Instance.SetCurrentPageIsLoading(false);
            }
        }

        protected override void Initialize()
        {
            // One entry per TypeResidence enum value, in enum order.
            TypesResidence = new ObservableCollection<TypeResidenceViewModel>(Enum
                .GetValues(typeof(TypeResidence))
                .Cast<TypeResidence>()
                .Select(tr => new TypeResidenceViewModel(tr)));

            // If no entry matches the current type, FirstOrDefault yields null and the setter
            // applies its fallbacks.
            SelectedTypeResidence = TypesResidence.FirstOrDefault(tr => tr.TypeResidence.Equals(TypeResidence));
        }

        protected override void IsEditableChanged()
        {
            ProprietairesVM.UpdateIsEditable(IsEditable);
            GestionnairesVM.UpdateIsEditable(IsEditable);
            LocatairesVM.UpdateIsEditable(IsEditable);
        }

        protected override async Task LoadVMAsync()
        {
            await ProprietairesVM.LoadVMAsync();
            await LocatairesVM.LoadVMAsync();
            await GestionnairesVM.LoadVMAsync();

            // Re-queried after the three lists have loaded, so bound controls evaluate
            // CanToggleObvobexClientAccess against loaded data.
            ToggleObvobexClientAccessCommand.ChangeCanExecute();
        }

        protected override async Task ComputeIsEditableAsync(IAffectationsSource affectationSource)
        {
            await base.ComputeIsEditableAsync(affectationSource);

            // The tab is editable only if the base allows it and the Obvobex contacts permission
            // passes. Because of &&, the permission check is not awaited when the base already
            // refuses.
            IsEditable = IsEditable && await PermissionsController.CanEditObvobexContactsAsync(affectationSource, _accessService.ModuleContext);
        }

        protected override async Task ComputeIsVisibleAsync(IAffectationsSource affectationsSource)
        {
            await base.ComputeIsVisibleAsync(affectationsSource);

            // This follows the same pattern as editability, using the access permission for
            // Obvobex contacts.
            IsVisible = IsVisible && await PermissionsController.CanAccessObvobexContactsAsync(affectationsSource, _accessService.ModuleContext);
        }

        protected override void OnValuesChanged()
        {
            base.OnValuesChanged();
            // Both the children's callbacks and the TypeResidence setter end here, so every value
            // change refreshes the derived state.
            RefreshValues();
        }

        protected void RefreshValues()
        {
            // These flags are computed properties without setters, so they must be raised by hand
            // whenever their inputs change.
            OnPropertyChanged(nameof(IsPartSharedAreas));
            OnPropertyChanged(nameof(IsProprietairesVisible));
            OnPropertyChanged(nameof(IsGestionnairesVisible));
            OnPropertyChanged(nameof(IsLocatairesVisible));

            // The null-conditional calls let this run when the child view models or the command
            // have not been created.
            ProprietairesVM?.RefreshOnTypeChanged();
            LocatairesVM?.RefreshOnTypeChanged();
            GestionnairesVM?.RefreshOnTypeChanged();

            ToggleObvobexClientAccessCommand?.ChangeCanExecute();
        }

        public void InitializeSharedAreasContacts(SharedAreasContacts sharedAreasContacts)
        {
            // The callbacks do nothing, so changes in the shared-area lists do not trigger
            // OnValuesChanged. The property notifications below let bindings pick up lists that
            // are rebuilt after construction.
            PropertyManagementCompaniesVM =
                new PropertyManagementCompaniesViewModel(sharedAreasContacts, () => { }, _accessService);
            CoOwnershipBoardMembersVM =
                new CoOwnershipBoardMembersViewModel(sharedAreasContacts, () => { }, _accessService);
            ProjectManagerClientsVM =
                new ProjectManagerClientsViewModel(sharedAreasContacts, () => { }, _accessService);
            
            OnPropertyChanged(nameof(PropertyManagementCompaniesVM));
            OnPropertyChanged(nameof(CoOwnershipBoardMembersVM));
            OnPropertyChanged(nameof(ProjectManagerClientsVM));
        }

        public virtual void RefreshOnTypeChanged(BienEnum bien)
        {
            // The bien argument is not used. The visibility flags read BienType from _planInfos.
            RefreshValues();
        }

        public override bool HasChanged(PlanInfos source)
        {
            // The tab counts as changed if any child list has changed or the residence type
            // differs from the source's.
            return ProprietairesVM.HasChanged || LocatairesVM.HasChanged || GestionnairesVM.HasChanged ||
                TypeResidence != source.TypeResidence;
        }

        public override async Task ValidateEditionAsync(PlanInfos source)
        {
            // When nothing has changed, the editor is not touched and no save happens.
            if (HasChanged(source))
            {
                // The type and all three children's changes are staged in the editor first, so a
                // single SaveChangesAsync call persists them together.
                _planInfosEditor.SetTypeResidence(TypeResidence);

                ProprietairesVM.ApplyProprietairesChanges(_planInfosEditor);
                LocatairesVM.ApplyLocatairesChanges(_planInfosEditor);
                GestionnairesVM.ApplyGestionnairesChanges(_planInfosEditor);
                
                await _planInfosEditor.SaveChangesAsync().NoSync();
            }
        }

        public override async Task UnloadVMAsync()
        {
            // The children are unloaded before the base.
            ProprietairesVM.Unload();
            LocatairesVM.Unload();
            GestionnairesVM.Unload();
            await base.UnloadVMAsync();
        }
    }
}
