/*
 * Shows the reserves of several sites in one list, building on the base reserve list view model.
 * Reserves are fetched site by site through the access service and each is turned into an item
 * view model by a resolver. When more than one site is shown, a leading site column is inserted
 * after the base load. As pages return, the IdRoot of a reserve that was modified, added or
 * deleted there is collected. Leaving the page hands those ids back in a
 * SitesIdNavigationParameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Modules;
using BatMobile.Skeleton.Edition;
using BatMobile.Skeleton.Navigation;
using BatMobile.Site.Decoupage.View;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Edition;
using BatMobile.Site.Reserve.Item;
using BatMobile.SkeletonImpl.Users;
using SolbeRia.Forms.Core.Fields.Custom;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.ReservesList
{
	public class ReservesSiteListViewModel : ReservesListViewModel
	{
		#region Properties & Fields

		private readonly List<SiteModel> _listSites;
		private List<string> _modifiedSites;

		public override string NavigationId => "list-sites";

		public IEnumerable<SiteModel> Sites => _listSites;

		#endregion
		#region Ctor

		public ReservesSiteListViewModel(IReserveAccessService accessService, List<SiteModel> listSites, IListAltViewNavPresenter altNavPresenter) : base(accessService, altNavPresenter)
		{
			_listSites = listSites;
			_modifiedSites = new List<string>();
		}

		#endregion
		#region Behavior

		/// <summary>
		/// Returns true as soon as one site passes the permission check for the module. Checks run
		/// one at a time, in list order, and an empty list gives false.
		/// </summary>
		private async Task<bool> CanModifyReservesAsync(List<SiteModel> sites, ApplicationModule module)
		{
			foreach (SiteModel site in sites)
			{
				if (await PermissionsController.CanModifyReserveAsync(site, module,
						_reserveAccessService.ModuleContext))
					return true;
			}
			return false;
		}
		
		protected override async Task<bool> ComputeCanSendReminderAsync()
		{
			switch (_reserveAccessService)
			{
				case GlobalReserveAccessService globalService:
					// The || short-circuits, so OBVOBEX and GDC are checked only when no site is
					// modifiable in the modules before them.
					return await CanModifyReservesAsync(_listSites, ApplicationModule.OPR) ||
					       await CanModifyReservesAsync(_listSites, ApplicationModule.OBVOBEX) ||
					       await CanModifyReservesAsync(_listSites, ApplicationModule.GDC);
				case SubcontractorReserveAccessService subcontractorService:
					return false;
			}
			// Any other access service type, including a null one, falls through to false.
			return false;
		}
		
		protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default)
		{
			await base.LoadVMAsync(initData, ct);
			
			// Only lists with two or more sites get the site column; a single-site list keeps the
			// base columns.
			if (_listSites.Count() > 1)
			{
				// Shifts every existing column one place to the right so index 0 is free for the
				// site column; columns at 0, 1 and 2 become 1, 2 and 3.
				foreach (ReservesListColumnViewModel column in ColumnsTemplate.Columns)
					++column.Index;

				ReservesListColumnViewModel siteColumn = new ReservesListColumnViewModel(ColumnsTemplate,
					new CustomField()
					{
						Id = "SiteListId",
						Label = null,
						IsEnabled = true
					},
					SortSearchViewModel.SortColumn, this, false)
				{
					Index = 0
				};

				siteColumn.InitIsVisible(true);
				siteColumn.InitFilterIfNeeded();
				// Inserting at position 0 keeps the list order in step with the Index values set
				// above.
				ColumnsTemplate.Columns.Insert(0, siteColumn);
				await RefreshColumnsAsync();
			}
		}

		protected override async Task ReverseLoadVMAsync(INavigationParameter returnedData, CancellationToken ct = default)
		{
			await base.ReverseLoadVMAsync(returnedData, ct);
	  
			// The id is recorded only if some action modifies, adds or deletes, and the first
			// action's weak reference still holds its reserve. The id always comes from that first
			// action, even when another action made the match. Duplicates are not filtered, so the
			// same id can be added more than once.
			if (returnedData is ReserveActionParameter reserveActionParamter &&
			    reserveActionParamter.DocumentActions.Any(a =>
				    a.Action.HasFlag(DocumentAction.Modified) || a.Action.HasFlag(DocumentAction.Added) ||
				    a.Action.HasFlag(DocumentAction.Deleted)) &&
			    reserveActionParamter.DocumentActions.First().DocumentReference.TryGetTarget(out ReserveModelBase reserveModified))
			{
				_modifiedSites.Add(reserveModified.IdRoot);
			}
		}

		#endregion
		#region Abstracts redef

		public override async Task<IEnumerable<ReserveItemViewModel>> GetReservesAsync(
			CancellationToken token = default)
		{
			List<ReserveItemViewModel> listReserves = new List<ReserveItemViewModel>();
			
			// With no access service the result is an empty list rather than null.
			if (_reserveAccessService != null)
			{
				foreach (SiteModel site in _listSites)
				{
					// Sites are fetched one after another, so reserves come out grouped by site in
					// the order of _listSites.
					listReserves.AddRange((await _reserveAccessService.GetReservesAsync(site, token))
						.Select(r => r.Accept<ReserveItemViewModel>(new Resolver.ReserveItemViewModelResolver(_reserveAccessService)))
						.ToList());
				}
			}
			return listReserves;
		}
		#endregion

		#region Commands

		public override async Task<bool> NavigateBackAsync()
		{
			// Going back while selecting only leaves selection mode and returns false, so the page
			// stays open.
			if (IsSelectionModeActive)
			{
				QuitSelectionMode();
				return false;
			}

			return await NavigateBackWithDataAsync(new SitesIdNavigationParameter(_modifiedSites));
		}
		#endregion
	}
}
