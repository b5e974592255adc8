/*
 * Provides the shared state and load sequence for a plan tab view model. Construction stores the
 * part model, the access service and, optionally, plan infos and an editor, then calls the
 * subclass's Initialize. Before display, PreLoadVMAsync fetches the site for the part's root id
 * and asks PermissionsController for OBVOBEX access and edit rights, which feed IsVisible and
 * IsEditable. LoadAsync then wraps the subclass's LoadVMAsync with the IsLoading flag. Subclasses
 * raise ValuesChanged on edits and implement HasChanged, ValidateEditionAsync and
 * CancelEditionAsync.
 */
using System;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Obvobex.Synchronization;
using BatMobile.Skeleton.Save;
using BatMobile.Structure.Models.Affectations;
using BatMobile.Skeleton.Users;
using BatMobile.SkeletonImpl.Users;
using BatMobile.Modules;
using BatMobile.Site.Reserve;
using BatMobile.Skeleton;
using SolbeRia.XForms.SDK.Utils;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Obvobex
{
    /// <summary>
    /// Base for a plan tab: visibility and editability come from OBVOBEX module permissions, and
    /// subclasses report edits through ValuesChanged and HasChanged.
    /// </summary>
    public abstract class TabViewModelBase : ObservableObject, ITabViewModel
    {
        protected bool _isEditable,
                       _isVisible,
                       _isLoading;

        protected PartBaseModel _partModel;
        protected PlanInfos _planInfos;
        protected PlanInfosEditor _planInfosEditor;

        protected IAccessService _accessService;

        public event EventHandler ValuesChanged;

        public virtual bool IsLoaded { get; set; }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                // There is no equality check, so every assignment raises both notifications and
                // keeps IsNotLoading in step for bindings.
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
                OnPropertyChanged(nameof(IsNotLoading));
            }
        }

        public bool IsNotLoading => !IsLoading;

        public virtual bool IsEditable
        {
            get => _isEditable;
            set
            {
                _isEditable = value;
                OnPropertyChanged(nameof(IsEditable));
            }
        }

        /// <summary>
        /// The stored flag is only one of three conditions: the tab also stays hidden for
        /// subcontractors and whenever the access service is not a reserve service in the OBVOBEX
        /// module.
        /// </summary>
        public virtual bool IsVisible
        {
            get
            {
                // When the cast fails, the ?. chain yields null and the lifted comparison with
                // OBVOBEX is false, so the tab is hidden rather than throwing.
                return _isVisible 
                    && !Session.CurrentUser.IsSubcontractor()
                    && (_accessService as IReserveCreateService)?.ReserveModule.GetModule() == ApplicationModule.OBVOBEX;
            }
            set
            {
                _isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }

        public TabViewModelBase(PartBaseModel partBaseModel, IAccessService accessService)
        {
            _partModel = partBaseModel;
            _accessService = accessService;

            // Initialize runs from the base constructor, before the subclass constructor body.
            // Overrides see only the fields assigned here and the subclass field initializers.
            Initialize();
        }

        public TabViewModelBase(PartBaseModel partBaseModel, PlanInfos planInfos, PlanInfosEditor planInfosEditor, IAccessService accessService)
        {
            _partModel = partBaseModel;
            _accessService = accessService;
            _planInfos = planInfos;
            _planInfosEditor = planInfosEditor;

            Initialize();
        }

        protected virtual void OnValuesChanged()
        {
            // Handlers receive null event args and get only the sender.
            ValuesChanged?.Invoke(this, null);
        }

        #region Virtual methods

        protected virtual void IsEditableChanged()
        {
            
        }

        protected abstract void Initialize();

        public virtual Task UnloadVMAsync()
        {
            // Returns a completed task, so there is no unload work by default.
            return Task.FromResult(true);
        }

        public virtual async Task PreLoadVMAsync()
        {
            // The site loaded for the part's root id is the affectations source for both
            // permission checks. Visibility is computed before editability, and the
            // IsEditableChanged hook runs last, after IsEditable is set.
            var site = await LazySerialization.GetAsync<SiteModel>(_partModel.IdRoot);
            await ComputeIsVisibleAsync(site);
            await ComputeIsEditableAsync(site);
            IsEditableChanged();
        }

        public async Task LoadAsync()
        {
            // IsLoading is not reset in a finally block, so an exception from LoadVMAsync leaves
            // it true.
            IsLoading = true;
            await LoadVMAsync();
            IsLoading = false;
        }

        protected virtual async Task ComputeIsEditableAsync(IAffectationsSource affectationSource)
        {
            IsEditable = await PermissionsController.CanEditModuleAsync(affectationSource,
                                                                        ApplicationModule.OBVOBEX,
                                                                        _accessService.ModuleContext);
        }

        protected virtual async Task ComputeIsVisibleAsync(IAffectationsSource affectationsSource)
        {
            IsVisible = await PermissionsController.CanAccessModuleAsync(affectationsSource,
                                                                         ApplicationModule.OBVOBEX,
                                                                         _accessService.ModuleContext);
        }

        protected abstract Task LoadVMAsync();

        public abstract bool HasChanged(PlanInfos source = null);
        public abstract Task ValidateEditionAsync(PlanInfos source);
        public virtual Task CancelEditionAsync(PlanInfos source)
        {
            return Task.FromResult(true);
        }
        #endregion
    }
}
