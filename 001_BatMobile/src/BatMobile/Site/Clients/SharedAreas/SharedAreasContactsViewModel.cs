/*
 * Edit page for a site's shared-areas contacts. The three child view models all edit one clone of
 * the document and report edits through UpdateHasChanged. LoadVMAsync must run before export: it
 * sets the root zone, reads the edit permission into the children, and checks whether any plan
 * under the root zone is a shared-areas plan. Leaving the page either applies the children's
 * changes through the editor and saves, or cancels after a confirmation when there are edits.
 */
using BatMobile.Database.Accessors;
using BatMobile.Export;
using BatMobile.Export.Options;
using BatMobile.Services;
using BatMobile.Services.Messager;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.Export;
using BatMobile.Site.Reserve.Export.Options;
using BatMobile.SkeletonImpl.Users;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Edition;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Navigation;
using BatMobile.Skeleton.Save;
using BatMobile.Synchronization;
using BatMobile.Wording;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Threading;
using System.Threading.Tasks;
using Humanizer;
using System.Runtime.CompilerServices;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Clients.SharedAreas
{
	public class SharedAreasContactsViewModel : PageSkeletonViewModelBase, IExportContext
	{
		#region Properties

		public SharedAreasContacts SharedAreasContacts { get; set; }

		/// <summary>
		/// Set only by UpdateHasChanged. NavigateBackAsync reads it to choose between saving and
		/// cancelling.
		/// </summary>
		public bool HasChanged
		{
			get => _hasChanged;
			set
			{
				_hasChanged = value;
				OnPropertyChanged(nameof(HasChanged));
			}
		}

		/// <summary>
		/// Filled in LoadVMAsync from the permission check, then copied into each child view model.
		/// </summary>
		public virtual bool IsEditable
		{
			get => _isEditable;
			set
			{
				_isEditable = value;
				OnPropertyChanged(nameof(IsEditable));
			}
		}

		public PropertyManagementCompaniesViewModel PropertyManagementCompaniesVM { get; set; }

		public CoOwnershipBoardMembersViewModel CoOwnershipBoardMembersVM { get; set; }

		public ProjectManagerClientsViewModel ProjectManagerClientsVM { get; set; }

		public override string NavigationId { get; } = "shared_areas_contacts";

		public MutexAsyncCommand CancelEditionCommand { get; set; }

		public MutexAsyncCommand<Report> ExportReportCommand { get; set; }

		#endregion

		#region Fields

		protected SiteModel _site;
		/// <summary>
		/// Null until LoadVMAsync runs, so GetExportContext called earlier passes a null root zone.
		/// </summary>
		protected PartBaseModel _rootZone;
		/// <summary>
		/// Not edited by this view model. Edits reach the stored data only through the editor in
		/// ValidateEditionAsync.
		/// </summary>
		protected SharedAreasContacts _originalSharedAreasContacts;
		protected SharedAreasContactsEditor _sharedAreasContactsEditor;
		protected IAccessService _accessService;
		protected bool _hasChanged;
		protected bool _isEditable;
		/// <summary>
		/// Stays false until ComputeSectionContainsSharedAreasItemsAsync runs, so shared-areas
		/// reports are refused until then.
		/// </summary>
		protected bool _isContainingSharedAreasItems;

		#endregion

		#region Constructors

		public SharedAreasContactsViewModel
		(
			SiteModel site,
			SharedAreasContacts sharedAreasContacts,
			SharedAreasContactsEditor sharedAreasContactsEditor,
			IAccessService accessService
		)
			: base(true)
		{
			_site = site;
			_originalSharedAreasContacts = sharedAreasContacts;
			_sharedAreasContactsEditor = sharedAreasContactsEditor;
			_accessService = accessService;

			// The children edit this copy, so cancelling only discards it and the original stays
			// untouched.
			SharedAreasContacts = _originalSharedAreasContacts.Clone();

			PropertyManagementCompaniesVM = new PropertyManagementCompaniesViewModel(SharedAreasContacts, UpdateHasChanged, accessService);
			CoOwnershipBoardMembersVM = new CoOwnershipBoardMembersViewModel(SharedAreasContacts, UpdateHasChanged, accessService);
			ProjectManagerClientsVM = new ProjectManagerClientsViewModel(SharedAreasContacts, UpdateHasChanged, accessService);

			CancelEditionCommand = new MutexAsyncCommand(CancelEditionAsync);
			// The command is enabled only when ExportHelper.CanExportReport accepts the report for
			// this context.
			ExportReportCommand = new MutexAsyncCommand<Report>(LaunchExportProcessAsync, r => ExportHelper.CanExportReport(r, this));
		}

		#endregion

		#region Methods


		/// <summary>
		/// Closes any open popups and shows loading. A shared-areas report is refused with an error
		/// message when no shared-areas plan was found; other reports go to the reserves export.
		/// </summary>
		private async Task LaunchExportProcessAsync(Report report)
		{
			await DisplayPopupService.Instance.CloseAllPopupAsync();

			IsLoading = true;

			if (report.IsSharedAreasReport() && !_isContainingSharedAreasItems)
				await MessagerServices.ShowMessageAsync(Wording.Skeleton.dataError, Wording.Business.sharedAreasExportDataError);
			else
				await ExportHelper.LaunchReservesExportProcessAsync(report, ReportRequestSource.Unknown, this);

			IsLoading = false;
		}


		/// <summary>
		/// The as cast yields null when the access service is not a ReserveAccessServiceBase. No
		/// extra argument is passed.
		/// </summary>
		public ExportContextBase GetExportContext(Report report) => new ReservesExportContext(_accessService as ReserveAccessServiceBase, _site, _rootZone, null);


		/// <summary>
		/// True if any one child has history. For example, an edit to the board members alone makes
		/// it true.
		/// </summary>
		protected void UpdateHasChanged() => HasChanged = PropertyManagementCompaniesVM.HasChanged || CoOwnershipBoardMembersVM.HasChanged || ProjectManagerClientsVM.HasChanged;


		protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default)
		{
			// The permission check uses the site loaded from the document's IdRoot, while the root
			// zone comes from the site given to the constructor.
			var site = await LazySerialization.GetAsync<SiteModel>(SharedAreasContacts.IdRoot);
			_rootZone = await _site.GetRootZoneAsync();
			IsEditable = await PermissionsController.CanEditObvobexContactsAsync(site, _accessService.ModuleContext);

			PropertyManagementCompaniesVM.UpdateIsEditable(IsEditable);
			CoOwnershipBoardMembersVM.UpdateIsEditable(IsEditable);
			ProjectManagerClientsVM.UpdateIsEditable(IsEditable);

			// Runs last; it also refreshes whether the export command can run.
			await ComputeSectionContainsSharedAreasItemsAsync();
		}


		protected async Task ComputeSectionContainsSharedAreasItemsAsync()
		{
			var rootZone = await _site.GetRootZoneAsync();
			var sectionChildrens = await rootZone.GetChildrenOfTypeAsync<PlanModel>();

			// Reset first, so a second run reflects the current plans.
			_isContainingSharedAreasItems = false;

			foreach (var child in sectionChildrens)
			{
				var planInfos = await child.GetPlanInfosAsync();
				// Stops at the first plan whose infos are PlanInfos with BienType
				// PARTIES_COMMUNES.
				if (planInfos is PlanInfos plan && plan.BienType == BienEnum.PARTIES_COMMUNES)
				{
					_isContainingSharedAreasItems = true;
					break;
				}
			}

			ExportReportCommand?.ChangeCanExecute();
		}


		/// <summary>
		/// With no changes it navigates back at once and returns true. With changes it asks for
		/// confirmation. If the user answers no, the page stays and the method returns false.
		/// </summary>
		protected async Task<bool> CancelEditionAsync()
		{
			IsLoading = true;

			var cancelConfirmed = false;
			if (HasChanged)
				cancelConfirmed = await Messager.MessageAsync(Wording.Skeleton.cancelNavFormCancelModifTitle, Wording.Skeleton.cancelNavFormCancelModif, Wording.Skeleton.yes, Wording.Skeleton.no);
			if (!HasChanged || cancelConfirmed)
				await AppViewModel.Instance.NavigateBackAsync(null);

			IsLoading = false;

			return !HasChanged || cancelConfirmed;
		}

		/// <summary>
		/// Each child writes its changes into the editor before one SaveChangesAsync. The original
		/// document is saved even when nothing changed, and the method always returns true.
		/// </summary>
		protected async Task<bool> ValidateEditionAsync()
		{
			IsLoading = true;

			if (HasChanged)
			{
				PropertyManagementCompaniesVM.ApplyChanges(_sharedAreasContactsEditor);
				CoOwnershipBoardMembersVM.ApplyChanges(_sharedAreasContactsEditor);
				ProjectManagerClientsVM.ApplyChanges(_sharedAreasContactsEditor);

				await _sharedAreasContactsEditor.SaveChangesAsync();
			}

			await _originalSharedAreasContacts.Save();

			await AppViewModel.Instance.NavigateBackAsync(null);
			IsLoading = false;

			return true;
		}

		#endregion

		#region Navigation methods

		/// <summary>
		/// Back navigation with changes saves without asking. Without changes it goes through
		/// CancelEditionAsync, which then navigates straight back.
		/// </summary>
		public override async Task<bool> NavigateBackAsync()
		{
			if (HasChanged)
				return await ValidateEditionAsync();

			return await CancelEditionAsync();
		}

		/// <summary>
		/// The physical back button never saves; any changes trigger the discard confirmation.
		/// </summary>
		public override async Task NavigateBackPhysicallyAsync()
		{
			await CancelEditionAsync();
		}

		#endregion
	}
}
