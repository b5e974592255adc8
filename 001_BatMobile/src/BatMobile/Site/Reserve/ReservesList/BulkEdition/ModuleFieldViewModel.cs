/*
 * Lets a bulk edit move reserves into another module. LoadVMAsync fills Modules with the modules
 * the user may switch to. UpdateReserveAsync then applies SelectedModule to each reserve: it
 * changes the module, updates the module history, and gives the reserve a new number from the
 * target module's numbering. LoadVMAsync must run and SelectedModule must be set before any
 * reserve is updated.
 */
using BatMobile.Database.Accessors;
using BatMobile.Modules;
using BatMobile.Modules.Tiles;
using BatMobile.Site.Reserve.Forms;
using BatMobile.Site.Reserve.Item;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Site.Reserve.ReserveModules;
using BatMobile.SkeletonImpl.Users;
using BatMobile.Utils;
using SolbeRia.PCL.SDK.Observable;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Site.Reserve.ReservesList.BulkEdition
{
	public class ModuleFieldViewModel : FieldViewModelBase
	{
		/// <summary>
		/// Gives the module the reserves are in now, and the module context used for the permission
		/// checks.
		/// </summary>
		private OprReserveAccessService _accessService;

		//Models
		public ObservableCollectionExtended<SousModuleViewModel> Modules { get; set; }

		/// <summary>
		/// Must be non-null when UpdateReserveAsync runs, because its Model is read with no null
		/// check.
		/// </summary>
		public SousModuleViewModel SelectedModule { get; set; }
		public override string Label => Wording.Business.module;

		public override string Id => "ModuleListId";

		/// <summary>
		/// The base constructor gets null, and Label and Id are supplied by the overrides above.
		/// </summary>
		public ModuleFieldViewModel(OprReserveAccessService accessService) : base(null)
		{
			_accessService = accessService;
			Modules = new ObservableCollectionExtended<SousModuleViewModel>();
		}

		public override async Task UpdateReserveAsync(ReserveItemViewModel reserveItemVM)
		{
			// The reserve changes only if it is not already in the selected module, the selection
			// is a ReserveModule and the reserve is a ReserveOprModel; otherwise it is left as it
			// is.
			if (!string.Equals(reserveItemVM.Model.ReserveModuleId, SelectedModule.Model.Id)
				&& SelectedModule.Model is ReserveModule reserveModule
				&& reserveItemVM.Model is ReserveOprModel reserveBTP)
			{
				// Moving into or out of the OBVOBEX module clears the step, since a step from one
				// module has no meaning in the other.
				if (reserveModule.Id.Equals(ReserveModules.ReserveModules.ObvobexModule.Id)
					|| reserveBTP.ReserveModuleId.Equals(ReserveModules.ReserveModules.ObvobexModule.Id))
					reserveBTP.Etape = null;

				reserveBTP.ReserveModuleId = SelectedModule.Model.Id;
				reserveBTP.UpdateModuleHistory();

				// The number comes from an access service for the new module, so the reserve is
				// counted in that module's sequence, scoped by its root and plan.
				var updatedAccessService = ReserveAccessServiceFactory.CreateAccessService(reserveModule);
				reserveBTP.Number = await updatedAccessService.IncrementCurrentNumberAsync(await reserveBTP.GetRootAsync().NoSync(), reserveBTP.IdPlan);
				// The final suffix is not known yet, so a temporary one is set.
				reserveBTP.Suffixe = Numerotations.Numerotation.TemporarySuffixe;
			}
		}

		/// <summary>
		/// Offers only modules other than the current one that the user may edit: OPR first, then
		/// site modules by name, then OBVOBEX last.
		/// </summary>
		public async Task LoadVMAsync(SiteModel site)
		{
			// Modules are first collected in this list, so Modules gets them in one AddRange.
			// Modules is not cleared, so a second call adds the same entries again.
			var modules = new List<SousModuleViewModel>();

			var defaultOprModule = ReserveModules.ReserveModules.OprModule;
			var defaultObvobexModule = ReserveModules.ReserveModules.ObvobexModule;


			// The default OPR module and the site's own modules are offered only if OPR is enabled
			// for the site and the user may modify its reserves.
			if (await ApplicationModule.OPR.IsEnabledAsync(site)
				&& await PermissionsController.CanModifyReserveAsync(site, ApplicationModule.OPR, _accessService.ModuleContext))
			{
				if (!string.Equals(_accessService.ReserveModule.Id, defaultOprModule.Id))
					modules.Add(new SousModuleViewModel(defaultOprModule));

				// The site's modules, without the current one, are sorted by name after the
				// default OPR entry.
				modules.AddRange((await ReservesAccessor.GetReserveModulesByChantierAsync(site.Id))
					.Where(module => !string.Equals(module.Id, _accessService.ReserveModule.Id))
					.Select(module => new SousModuleViewModel(module))
					.OrderBy(m => m?.Name)
					.ToList());
			}

			// OBVOBEX is checked apart from OPR, so it can still be offered when OPR is disabled.
			if (!string.Equals(_accessService.ReserveModule.Id, defaultObvobexModule.Id)
				&& await ApplicationModule.OBVOBEX.IsEnabledAsync(site)
				&& await PermissionsController.CanModifyReserveAsync(site, ApplicationModule.OBVOBEX, _accessService.ModuleContext))
			{
				modules.Add(new SousModuleViewModel(defaultObvobexModule));
			}

			Modules.AddRange(modules);
		}
	}
}
