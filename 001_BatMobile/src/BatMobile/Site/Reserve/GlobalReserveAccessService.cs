/*
 * Gathers defects from every defect source enabled on a site by handing work to one access service
 * per source, and answers site-wide local queries directly from the database.
 * GetAllReserveAccessServicesAsync builds a new list of services on each call, so the enabled
 * modules are checked again every time. The model-scoped reserve query and the numbering query
 * both walk that list in order and join each service's output. The site-wide overload instead
 * loads every stored defect of the site and filters it with the predicate it is given.
 */
using BatMobile.Database.Accessors;
using BatMobile.Modules;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.GrillesCotation.ReserveGdc;
using BatMobile.Site.Numerotations;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.GDC;
using BatMobile.Site.Reserve.OBVOBEX;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Site.Reserve.ReserveModules;
using BatMobile.Utils;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve
{
    /// <summary>
    /// Gives a site-wide view over all defect sources; each service it creates receives this
    /// instance's ModuleContext.
    /// </summary>
    public class GlobalReserveAccessService : ReserveAccessServiceBase
    {
        #region Methods

        /// <summary>
        /// A new ReserveModule is built on every read, so ModuleReservePredicate compares against
        /// the Id of a fresh instance each time.
        /// </summary>
        public override ReserveModules.ReserveModule ReserveModule => new ReserveModule();

        /// <inheritdoc />
        public GlobalReserveAccessService(ModuleContext context) : base(context)
        {
        }

        #endregion Methods

        #region Interface Methodes

        protected override async Task<IEnumerable<ReserveModelBase>> GetReservesAsync(SiteModel chantier, PartBaseModel model, CancellationToken token, Func<ReserveModelBase, Task<bool>> predicate)
        {
            List<ReserveModelBase> result = new List<ReserveModelBase>();
            // Services are queried one after another, so the combined result comes out grouped by
            // source in the order the services were built.
            foreach (var accessService in await GetAllReserveAccessServicesAsync(chantier))
            {
                // Each service filters through its own public overload, which in the base class
                // applies ReservePredicate for the current user.
                result.AddRange(await accessService.GetReservesAsync(chantier, model, token));
            }

            return result;
        }

        /// <summary>
        /// Local call
        /// </summary>
        protected override async Task<IEnumerable<ReserveModelBase>> GetReservesAsync(SiteModel chantier, CancellationToken token, Func<ReserveModelBase, Task<bool>> predicate)
        {
            // Loads every stored defect for the site id in a single call; all filtering then
            // happens in memory.
            var allReserves = await ReservesAccessor.GetReservesBySiteAsync(chantier.Id).NoSync();
            List<ReserveModelBase> results = new List<ReserveModelBase>();
            foreach (var reserve in allReserves)
            {
                // Null entries are dropped before the predicate runs, so the predicate never sees
                // null here; each predicate call is awaited in turn, which keeps the stored order.
                if (reserve != null && await predicate(reserve))
                {
                    results.Add(reserve);
                }
            }

            return results;
        }

        /// <summary>
        /// Services come in a fixed order: OPR, then one per reserve module of the site, then OBVOBEX,
        /// then GDC. Reserve-module services are added only when OPR is enabled. If no module is
        /// enabled, the list is empty and every aggregate query returns nothing.
        /// </summary>
        protected async Task<IEnumerable<IReserveAccessService>> GetAllReserveAccessServicesAsync(SiteModel chantier)
        {
            List<IReserveAccessService> accessServices = new List<IReserveAccessService>();
            if (await ApplicationModule.OPR.IsEnabledAsync(chantier))
            {
                accessServices.Add(new OprReserveAccessService(ModuleContext));

                // One extra service is added for each reserve module stored for the site, each
                // bound to its module and the shared context.
                var accessModules = await ReservesAccessor.GetReserveModulesByChantierAsync(chantier.Id).NoSync();
                foreach (var module in accessModules)
                {
                    accessServices.Add(new ReserveModuleAccessService(module, ModuleContext));
                }
            }

            if (await ApplicationModule.OBVOBEX.IsEnabledAsync(chantier))
            {
                accessServices.Add(new ObvobexReserveAccessService(ModuleContext));
            }

            if (await ApplicationModule.GDC.IsEnabledAsync(chantier))
            {
                accessServices.Add(new GdcReserveAccessService(ModuleContext));
            }

            return accessServices;
        }

        #endregion Interface Methodes

        #region Reserve creation

        /// <inheritdoc/>
        public override Task<ReserveModelBase> CreateReserveAsync(SiteModel chantier, string idContainer)
        {
            throw new NotImplementedException();
        }

        /// <inheritdoc/>
        public override Task<Tuple<ReserveModelBase, Point?, PlanModel>> CreateReserveSuivanteAsync(SiteModel chantier, ReserveModelBase initReserve, PlanModel plan)
        {
            throw new NotImplementedException();
        }

        #endregion Reserve creation

        #region Numerotation

        /// <inheritdoc/>
        public override async Task<IEnumerable<ItemsToNumber>> GetReservesToComputeAsync(SiteModel chantier, CancellationToken token = default)
        {
            List<ItemsToNumber> res = new List<ItemsToNumber>();
            // Numbering items are joined in service order; when no module is enabled the loop does
            // not run and an empty list is returned.
            foreach (var module in await GetAllReserveAccessServicesAsync(chantier))
            {
                res.AddRange(await module.GetReservesToComputeAsync(chantier));
            }

            return res;
        }

        public override Task<int> GetCurrentNumberAsync(SiteModel chantier, string id = null)
        {
            throw new NotImplementedException();
        }

        public override Task<int> IncrementCurrentNumberAsync(SiteModel chantier, string id = null)
        {
            throw new NotImplementedException();
        }

        public override Task<int> DecrementCurrentNumberAsync(SiteModel chantier, string id = null)
        {
            throw new NotImplementedException();
        }

        #endregion Numerotation
    }
}
