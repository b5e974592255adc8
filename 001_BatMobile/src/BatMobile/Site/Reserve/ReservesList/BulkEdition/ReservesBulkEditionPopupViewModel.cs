/*
 * Drives the popup for editing several reserves at once. LoadVMAsync builds a template reserve and
 * its form fields, groups them into selectable entries, and limits state choices to permissions
 * held for every module involved. BulkEditAsync shows the popup and returns a task that
 * ValidateAsync or CancelAsync completes. On validation, the chosen entry's fields write into each
 * reserve, which is then saved. The ST subclass replaces the field list with a state choice and a
 * subcontractor observations field.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using BatMobile.Modules;
using BatMobile.Services;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.Site.Reserve.Base;
using SolbeRia.PCL.SDK.Observable;
using System.Runtime.CompilerServices;
using System.Linq;
using BatMobile.Site.Reserve.Forms;
using SolbeRia.Forms.Core.Forms;
using BatMobile.SDK.Controls.StateRadioButtons;
using static BatMobile.Skeleton.ApplicationServices;
using BatMobile.Skeleton;
using BatMobile.Site.Suggestions;
using Xamarin.Forms;
using BatMobile.Site.Reserve.Forms.LegacyFields.DateButoir;
using BatMobile.Site.Reserve.Forms.LegacyFields.Entreprise;
using BatMobile.Site.Reserve.Forms.LegacyFields.Lot;
using BatMobile.Site.Reserve.Forms.CoreFields;
using BatMobile.Skeleton.Users;
using BatMobile.Site.Assignation;
using BatMobile.Site.Reserve.Edition;
using BatMobile.Site.ViewModels;
using BatMobile.Referentiel;
using BatMobile.Site.Reserve.Item;
using SolbeRia.Forms.Core.Fields;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using MoreLinq;
using BatMobile.SkeletonImpl.Users;
using BatMobile.Site.Reserve.ReserveModules;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Site.Reserve.OBVOBEX;
using BatMobile.Site.Reserve.GDC;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Reserve.ReservesList.BulkEdition
{
	public class ReservesBulkEditionPopupViewModel : ObservableObject
	{
		protected bool _isLoading;
		/// <summary>
		/// Completed by ValidateAsync with true and the first field id of the chosen entry, or by
		/// CancelAsync with false and an empty string; it is null until BulkEditAsync runs, hence
		/// the ?. calls.
		/// </summary>
		protected TaskCompletionSource<(bool IsValidated, string ReserveFieldId)> _tcs;
		protected ReservesBulkEditionFieldViewModel _selectedField;
		/// <summary>
		/// Template reserve that this class never saves; field view models are bound to it so they
		/// can be edited without touching any selected reserve.
		/// </summary>
		protected ReserveModelBase _fakeReserve;
		protected ReserveItemViewModel _fakeReserveVM;
		protected ModuleContext _moduleContext;
		protected IReserveAccessService _accessService;
		protected IEnumerable<ReserveItemViewModel> _reserves;
		protected List<ApplicationModule> _modules;

		/// <summary>
		/// Uses the singular wording when exactly one reserve is selected and formats the count
		/// into the text, so three reserves give the plural title with 3.
		/// </summary>
		public string Subtitle => string.Format(_reserves.Count() > 1 ? Wording.Business.defectsModificationTitle : Wording.Business.defectsModificationTitleSingle, _reserves.Count());

		public ObservableCollectionExtended<ReservesBulkEditionFieldViewModel> Fields { get; private set; }

		public ReservesBulkEditionFieldViewModel SelectedField
		{
			get
			{
				return _selectedField;
			}
			set
			{
				_selectedField = value;

				OnPropertyChanged(nameof(SelectedField));
				// Refreshes the Validate button, whose CanExecute requires a selected entry.
				ValidateCommand?.ChangeCanExecute();
			}
		}

		public bool IsLoading
		{
			get { return _isLoading; }
			set
			{
				_isLoading = value;
				OnPropertyChanged(nameof(IsLoading));
			}
		}

		public MutexAsyncCommand ClosePopupCommand { get; private set; }

		public MutexAsyncCommand ValidateCommand { get; private set; }

		public ReservesBulkEditionPopupViewModel(IEnumerable<ReserveItemViewModel> reserves, IReserveAccessService accessService = null)
		{
			_accessService = accessService;
			_reserves = reserves;
			Fields = new ObservableCollectionExtended<ReservesBulkEditionFieldViewModel>();
			// Distinct modules of the selected reserves; permissions are checked per module and a
			// single OBVOBEX module switches the template reserve to the OBVOBEX module.
			_modules = _reserves.Select(r => r.Model.GetModule()).Distinct().ToList();
			ValidateCommand = new MutexAsyncCommand(ValidateAsync, () => SelectedField != null);
			ClosePopupCommand = new MutexAsyncCommand(CancelAsync);
		}

		public async Task ValidateAsync()
		{
			if (SelectedField != null)
			{
				// An entry containing the "ModuleListId" field gets the module-change
				// confirmation; any other entry gets the singular or plural count message.
				var confirmMessage = SelectedField.Fields.Any(field => field.Id == "ModuleListId")
										 ? Wording.Business.bulkModuleConfirmMessage
										 : string.Format(_reserves.Count() > 1 ? Wording.Business.defectsModificationConfirm : Wording.Business.defectsModificationConfirmSingle,
														 _reserves.Count());

				var confirmation = await Messager.MessageAsync(Wording.Skeleton.confirm, confirmMessage, Wording.Skeleton.yes, Wording.Skeleton.no);
				if (!confirmation)
					return;

				IsLoading = true;
				// Reserves are handled one after another; within a reserve, all fields of the
				// chosen entry update concurrently, and the reserve is saved only after every
				// update has finished.
				foreach (var res in _reserves)
				{
					var updateTasks = SelectedField.Fields.Select(field => field.UpdateReserveAsync(res));
					await Task.WhenAll(updateTasks);
					await res.Model.Save();
				}
				IsLoading = false;
				await DisplayPopupService.Instance.CloseAllPopupAsync();
				_tcs?.SetResult((true, SelectedField.Fields.First().Id));
			}
		}

		public async Task CancelAsync()
		{
			await DisplayPopupService.Instance.CloseAllPopupAsync();
			_tcs?.SetResult((false, string.Empty));
		}

		public Task<(bool IsValidated, string ReserveFieldId)> BulkEditAsync()
		{
			DisplayPopupService.Instance.PushPopupAsync(new ReservesBulkEditionPopup(this));

			// The caller awaits the returned task, which resolves only when Validate or Cancel
			// completes it.
			_tcs = new TaskCompletionSource<(bool IsValidated, string ReserveFieldId)>();
			return _tcs.Task;
		}

		public virtual async Task LoadVMAsync(SiteModel site)
		{
			var siteKey = site.Id;

			var intervenantsAssignations = await ReserveModelBase.GetIssuerAssignationsAsync(site);

			// Fake Reserve
			_fakeReserve = new ReserveOprModel(siteKey, null, "", 0, null, intervenantsAssignations, null)
			{
				ReserveModuleId = (_modules.Count == 1 && _modules.First() == ApplicationModule.OBVOBEX) 
										? ReserveModules.ReserveModules.ObvobexModule.Id 
										: ReserveModules.ReserveModules.OprModule.Id
			};
			_fakeReserveVM = new ReserveItemViewModel(_fakeReserve, _moduleContext);

			// The enterprise and lot list view model is passed to the field factory below, so
			// enterprise and lot fields draw on the assignations, tasks and suggestions the
			// current user has rights to on this site.
			var lrvm = new ListEntreprisesLotsReserveViewModel(_fakeReserveVM, true);
			var fieldEntrepriseLots = lrvm;

			var assignations = await site.GetAssignationRightsAssignationsAsync(Session.CurrentUser);
			var assignationVMs = assignations.Select(assign => new AssignationViewModel(assign)).ToList();
			var taches = await site.GetAssignationRightsTachesAsync(Session.CurrentUser);
			var taskVMs = taches.Select(tache => new LotChantierViewModel(tache)).ToList();
			var suggestions = await site.GetSuggestionsAsync();
			await fieldEntrepriseLots.InitSpecific(assignationVMs, taskVMs, suggestions);

			await lrvm.InitializeCurrentValues();

			var reserveFormTemplate = await ReferentielHelper.Instance.ReserveFormTemplates.GetCurrentFormTemplateAsync();

			// Creates one field view model per enabled field of the current form template, each
			// bound to the template reserve.
			var fields = reserveFormTemplate.EnabledFields.Select(field => ReserveFieldViewModelFactory.CreateViewModel(field, _fakeReserve, site, lrvm)).ToList();

			// Initializing the values on the fields
			foreach (var field in fields)
			{
				await field.LoadVMAsync();
			}

			var fieldsToAdd = new List<ReservesBulkEditionFieldViewModel>();
			// Enterprise and lot fields are merged into a single entry so they are edited and
			// applied together; template fields [Entreprise, Description, Lot] give entries
			// [(Entreprise, Lot), Description], with the group placed where the first of the two
			// appears.
			foreach (var field in fields)
			{
				if (field is EntrepriseFieldViewModel || field is LotFieldViewModel)
				{
					var existingField = fieldsToAdd.Where(f => f.Fields.OfType<EntrepriseFieldViewModel>().Any() || f.Fields.OfType<LotFieldViewModel>().Any())
												   .FirstOrDefault();

					if (existingField != null)
					{
						existingField.Fields.Add(field); 
					}
					else
					{
						fieldsToAdd.Add(new ReservesBulkEditionFieldViewModel(field));
					}
				}
				else
				{
					fieldsToAdd.Add(new ReservesBulkEditionFieldViewModel(field));
				}
			}

			// Each permission is the AND over all modules in the selection. Once a module refuses
			// a permission, its flag stays false and later modules are not asked for it; with
			// modules [OPR, GDC] and GDC unable to validate, the Validated choice is disabled.
			bool canCorrect = true, canValidate = true, canAbort = true, canPend = true;
			foreach (var module in _modules)
			{
				if (canCorrect && !await PermissionsController.CanCorrectReserveAsync(site, module, _moduleContext))
				{
					canCorrect = false;
				}

				if (canValidate && !await PermissionsController.CanValidateReserveAsync(site, module, _moduleContext))
				{
					canValidate = false;
				}

				if (canAbort && !await PermissionsController.CanAbortReserveAsync(site, module, _moduleContext))
				{
					canAbort = false;
				}

				if (canPend && !await PermissionsController.CanPendReserveAsync(site, module, _moduleContext))
				{

					canPend = false;
				}
			}

			// The module-change entry is offered only when the popup was opened with an OPR access
			// service; the module entry comes first, then the state entry, then the form entries.
			if (_accessService is OprReserveAccessService oprReserveAccessService)
			{
				var moduleFieldVM = new ModuleFieldViewModel(oprReserveAccessService);
				await moduleFieldVM.LoadVMAsync(site);
				Fields.Add(new ReservesBulkEditionFieldViewModel(moduleFieldVM));
			}

			var stateFieldVM = new StateFieldViewModel(canCorrect, canValidate, canAbort, canPend, false);
			Fields.Add(new ReservesBulkEditionFieldViewModel(stateFieldVM));

			Fields.AddRange(fieldsToAdd);

			// Deadline and date fields start at the value of DateTools.LocalTodayAtMidnightUtc
			// instead of the template reserve's empty values.
			Fields.SelectMany(f => f.Fields)
				  .OfType<DateButoirFieldViewModel>()
				  .ForEach(f => f.DateButoir = DateTools.LocalTodayAtMidnightUtc());

			Fields.SelectMany(f => f.Fields)
				  .OfType<DateFieldViewModel>()
				  .ForEach(f => f.SelectedValue = DateTools.LocalTodayAtMidnightUtc());
		}
	}

	public class ReservesBulkEditionSTPopupViewModel : ReservesBulkEditionPopupViewModel
	{
		public ReservesBulkEditionSTPopupViewModel(IEnumerable<ReserveItemViewModel> reserves) : base(reserves)
		{
		}

		/// <summary>
		/// Does not call the base loader. The ST popup shows only the observations entry, plus a
		/// state entry when no selected reserve has state -1.
		/// </summary>
		public override async Task LoadVMAsync(SiteModel site)
		{
			if (!(_reserves.Any(r => r.State == -1)))
				Fields.Add(new ReservesBulkEditionFieldViewModel(new StateFieldViewModel(true, false, false, false, true)));
			Fields.Add(new ReservesBulkEditionFieldViewModel(new STObservationsFieldViewModel()));
		}
	}
}
