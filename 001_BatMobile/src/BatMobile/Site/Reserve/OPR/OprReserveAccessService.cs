/*
 * Reads, creates and numbers OPR reserves for a site. The two GetReservesAsync overloads fetch
 * reserves, either from a part model or site-wide from the reserves accessor. They drop nulls and
 * keep the reserves the async predicate accepts in a HashSet. CreateReserveAsync increments and
 * saves the site numbering before building the model, so every creation uses up a number.
 * CreateReserveSuivanteAsync builds on it to copy a previous reserve and compute a next position.
 * Getting, incrementing and decrementing the number all go through the site's single Numerotation
 * and ignore the id argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.Modules;
using BatMobile.Site.Assignation;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Models;
using BatMobile.Site.Numerotations;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.ReserveModules;
using BatMobile.Site.Reserve.Resolver;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.OPR
{
    public class OprReserveAccessService : ReserveAccessServiceBase
    {
        public override ReserveModule ReserveModule => ReserveModules.ReserveModules.OprModule;

        public OprReserveAccessService(ModuleContext context) : base(context)
        {
        }

        /// <summary>
        /// Only reserves attached to the given part for this module are read; the chantier argument
        /// is not used here. Duplicates collapse according to the model's equality in the HashSet.
        /// </summary>
        protected override async Task<IEnumerable<ReserveModelBase>>
            GetReservesAsync(SiteModel chantier, PartBaseModel model,
                CancellationToken token, Func<ReserveModelBase, Task<bool>> predicate)
        {
            HashSet<ReserveModelBase> reserves = new HashSet<ReserveModelBase>();
            IEnumerable<ReserveModelBase> partReserves = await model.GetReservesByModuleAsync(ReserveModule.Id, token);

            IEnumerable<ReserveModelBase> defaultReserves = partReserves.Where(r => r != null);
            foreach (ReserveModelBase res in defaultReserves)
            {
                // The predicate is awaited once per reserve, one after another, not in parallel.
                if (await predicate(res))
                {
                    reserves.Add(res);
                }
            }

            return reserves;
        }

        protected override async Task<IEnumerable<BatMobile.Site.Reserve.Base.ReserveModelBase>>
            GetReservesAsync(SiteModel chantier, CancellationToken token,
                Func<BatMobile.Site.Reserve.Base.ReserveModelBase, Task<bool>> predicate)
        {
            HashSet<BatMobile.Site.Reserve.Base.ReserveModelBase> reserves = new HashSet<BatMobile.Site.Reserve.Base.ReserveModelBase>();
            // Queries the whole site through the accessor instead of walking a part, and returns
            // only OPR models.
            IEnumerable<ReserveOprModel> listReserves = await ReservesAccessor.GetReservesOprBySiteAsync(chantier, ReserveModule.Id).NoSync();
            IEnumerable<ReserveOprModel> defaultReserves = listReserves.Where(r => r != null);
            foreach (ReserveOprModel res in defaultReserves)
            {
                if (await predicate(res))
                {
                    reserves.Add(res);
                }
            }

            return reserves;
        }

        public virtual async Task<IEnumerable<ReserveOprModel>> GetTypedReserves(SiteModel chantier,
            PartBaseModel model, CancellationToken token = default)
        {
            // OfType keeps only ReserveOprModel instances, so any other reserve type in the result
            // is silently dropped.
            return (await GetReservesAsync(chantier, model, token)).OfType<ReserveOprModel>();
        }

        public virtual async Task<ReserveOprModel> CreateTypedReserveAsync(SiteModel chantier,
            string idContainer)
        {
            // The as cast gives null if the created reserve is not a ReserveOprModel; the override
            // below always builds one.
            return await CreateReserveAsync(chantier, idContainer) as ReserveOprModel;
        }


        public override async Task<ReserveModelBase> CreateReserveAsync(SiteModel chantier,
            string idContainer)
        {
            // The number is taken and saved before the model exists, so the counter stays advanced
            // even if construction later fails.
            int number = await IncrementCurrentNumberAsync(chantier, idContainer);
            string guid = IdFactory.CreateId(typeof(ReserveOprModel));
            // The last reserve stored through OprFastCreationHelper is passed in; it is null until
            // SaveReserveForFastCreation has been called.
            ReserveOprModel res = new ReserveOprModel(chantier.Id, idContainer, guid, number,
                    ReserveModule.Id, await ReserveModelBase.GetIssuerAssignationsAsync(chantier),
                OprFastCreationHelper.GetLastReserve());
            return res;
        }

        public override async Task<Tuple<ReserveModelBase, Point?, PlanModel>> CreateReserveSuivanteAsync(
            SiteModel chantier, BatMobile.Site.Reserve.Base.ReserveModelBase initReserve,
            PlanModel plan)
        {
            // Non-OPR reserves fall through to return null, which callers must handle.
            if (initReserve is ReserveOprModel initResOpr)
            {
                //Creation reserve
                ReserveOprModel newReserve = await CreateReserveAsync(chantier, initResOpr.IdPlan) as ReserveOprModel;
                await newReserve.InitFromPrevious(initResOpr);
                //Init coordonnées suivant mode sans appliquer de changement si hors plan
                Point? newPoint = null;
                // Out-of-plan reserves keep a null point, so no position is applied to the new
                // one.
                if (!initResOpr.IsOutOfPlan)
                {
                    try
                    {
                        // If reading the plan size throws, the catch falls back to the overload
                        // that takes no width.
                        Size size = await plan.GetPlanSizeAsync().NoSync();
                        newPoint = PendingReserveHelper.GetNextCoordinates(await initResOpr.GetPositionAsync(), size.Width);
                    }
                    catch
                    {
                        newPoint = PendingReserveHelper.GetNextCoordinates(await initResOpr.GetPositionAsync());
                    }
                }

                return new Tuple<BatMobile.Site.Reserve.Base.ReserveModelBase, Point?, PlanModel>(newReserve, newPoint, plan);
            }

            return null;
        }

        public override async Task<IEnumerable<ItemsToNumber>> GetReservesToComputeAsync(SiteModel chantier,
            CancellationToken token = default)
        {
            // Reserves are read starting from the site's root zone.
            ZoneModel rootZone = await chantier.GetRootZoneAsync();
            IEnumerable<BatMobile.Site.Reserve.Base.ReserveModelBase> reserves = await GetReservesAsync(chantier, rootZone,
                token);
            // One ItemsToNumber with both grouping arguments null, holding reserves still on the
            // temporary suffix and flagged ToUpdate, i.e. those waiting for a final number.
            List<ItemsToNumber> toNumber = new List<ItemsToNumber>
            {
                new ItemsToNumber(null, null,
                    reserves.Where(reserve =>
                        reserve.Suffixe.Equals(Numerotation.TemporarySuffixe) &&
                        reserve.ActionFlag == CouchDB.Document.ActionFlag.ToUpdate))
            };
            return toNumber;
        }

        public override async Task<int> GetCurrentNumberAsync(SiteModel chantier,
            string id = null)
        {
            // OPR uses one counter per site, so id is ignored here and in the two methods below.
            Numerotation numerotation = await chantier.GetNumerotationChantierAsync();
            return numerotation.GetCurrentNumber();
        }

        public override async Task<int> IncrementCurrentNumberAsync(SiteModel chantier,
            string id = null)
        {
            Numerotation numerotation = await chantier.GetNumerotationChantierAsync();
            int res = numerotation.IncrementCurrentNumber();
            // Saved right away, so the incremented value is stored before the number is handed
            // out.
            await numerotation.Save();
            return res;
        }

        public override async Task<int> DecrementCurrentNumberAsync(SiteModel chantier,
            string id = null)
        {
            Numerotation numerotation = await chantier.GetNumerotationChantierAsync();
            int res = numerotation.DecrementCurrentNumber();
            // Mirrors the increment: the lowered counter is saved at once.
            await numerotation.Save();
            return res;
        }
    }
}
