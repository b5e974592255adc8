/*
 * Shared base for defect access services: it decides which defects a user may see and routes
 * public queries into two abstract fetch methods that subclasses implement. The public
 * GetReservesAsync overloads pass ReservePredicate, which runs cheap checks (null, subcontractor,
 * deletion flag) before the asynchronous module and assignment checks. GetAllReservesAsync passes
 * ModuleReservePredicate instead, which matches on module id only and adds no user filtering. The
 * multi-model overload calls the single-model one once per model. Subclasses supply ReserveModule
 * and the creation and numbering members.
 */
using BatMobile.Modules;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Users;
using BatMobile.Site.Assignation;
using BatMobile.Site.Decoupage;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.MultiLevel;
using BatMobile.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve
{
    public abstract class ReserveAccessServiceBase : IReserveCreateService, IReserveAccessService, IAccessService
    {
        #region Properties

        public ModuleContext ModuleContext { get; }

        public abstract ReserveModules.ReserveModule ReserveModule { get; }

        #endregion Properties

        #region CTOR

        protected ReserveAccessServiceBase(ModuleContext moduleContext)
        {
            ModuleContext = moduleContext;
        }

        #endregion CTOR

        #region Methods

        /// <summary>
        /// Uses static object Equals, so a defect with no module id matches when ReserveModule.Id
        /// is also null.
        /// </summary>
        protected virtual Task<bool> ModuleReservePredicate(ReserveModelBase reserve)
        {
            return Task.FromResult(Equals(reserve.ReserveModuleId, ReserveModule.Id));
        }

        /// <summary>
        /// The defect's own module (OPR, OBVOBEX or GDC) must be enabled on its root site for this
        /// context. GetModule throws for any other defect type.
        /// </summary>
        protected virtual async Task<bool> RightReservePredicate(ReserveModelBase reserve)
        {
            var module = reserve.GetModule();
            var site = await reserve.GetRootAsync();
            var result = await module.IsEnabledAsync(site, ModuleContext);
            return result;
        }

        protected virtual async Task<bool> UtilisateurReservePredicate(ReserveModelBase reserve)
        {
            var user = Skeleton.ApplicationServices.Session.CurrentUser;
            var site = await reserve.GetRootAsync().NoSync();
            // Collects the task-company pairs the current user is linked to on the root site;
            // these are compared against the defect's pairs below.
            var userTachesEntreprises = (await site.GetAdvancedAssignationsAsync().NoSync()).GetUserTachesEntreprises(user.UserKey);
            // Builds the defect's own task-company pair so it can be looked up among the user's
            // pairs.
            TacheEntreprise reserveTacheEntreprise = new TacheEntreprise(reserve.TacheId, reserve.EntrepriseId);

            // By De Morgan, the first term is true when the user supervises the site, holds the
            // defect's own pair, or shares a pair with its issuer assignations. If none of these
            // holds, sharing a pair with its assignations or approvers, or having the pair among
            // the user's assignations, still grants sight. Example: a non-supervisor whose only
            // pair matches one approver passes on the third term. Once the first term is true, the
            // remaining awaits are skipped.
            return !(!await user.IsSupervisor(site).NoSync() && !userTachesEntreprises.Contains(reserveTacheEntreprise) && !userTachesEntreprises.Intersect(reserve.IssuerAssignations).Any())
                       || userTachesEntreprises.Intersect(reserve.Assignations).Any()
                       || userTachesEntreprises.Intersect(await reserve.GetReserveApproversAsync()).Any()
                       || (await site.GetAdvancedAssignationsAsync()).GetUserAssignations(user.UserKey).Contains(reserveTacheEntreprise);
        }

        /// <summary>
        /// Predicate used to decide if user should see reserve or not.
        /// </summary>
        public virtual async Task<bool> ReservePredicate(ReserveModelBase reserve)
        {
            // CurrentUser is read from the session on each call, so the same service can give
            // different answers after the user changes.
            var user = Skeleton.ApplicationServices.Session.CurrentUser;
            // The && chain stops at the first false, so null defects, subcontractor users and
            // defects flagged ToDelete are rejected before any await; a subcontractor is refused
            // every defect through this predicate.
            var value =
                       reserve != null
                       && !user.IsSubcontractor()
                       && !reserve.ToDelete
                       && await RightReservePredicate(reserve)
                       && await UtilisateurReservePredicate(reserve);
            return value;
        }

        public virtual async Task<IEnumerable<ReserveModelBase>> GetAllReservesAsync(SiteModel chantier, PartBaseModel model, CancellationToken token = default)
        {
            // ModuleReservePredicate checks neither the user, the deletion flag nor module rights,
            // so the only filter this overload adds is the module id match.
            var localResult = await GetReservesAsync(chantier, model, token, ModuleReservePredicate);
            return localResult;
        }

        public virtual async Task<IEnumerable<ReserveModelBase>> GetReservesAsync(SiteModel chantier, PartBaseModel model, CancellationToken token = default)
        {
            var localResult = await GetReservesAsync(chantier, model, token, ReservePredicate);

            return localResult;
        }

        public virtual async Task<IEnumerable<ReserveModelBase>> GetReservesAsync(SiteModel chantier, CancellationToken token = default)
        {
            var localResult = await GetReservesAsync(chantier, token, ReservePredicate);

            return localResult;
        }

        public virtual async Task<IEnumerable<ReserveModelBase>> GetReservesAsync(SiteModel chantier, IEnumerable<PartBaseModel> models, CancellationToken token = default)
        {
            var results = new List<ReserveModelBase>();

            // Parts are queried one at a time in the given order and the results are appended
            // without removing duplicates; an empty sequence gives an empty list.
            foreach (var project in models)
            {
                results.AddRange(await GetReservesAsync(chantier, project, token));
            }

            return results;
        }

        /// <summary>
        /// Receives the predicate chosen by the public overload that calls it, either
        /// ModuleReservePredicate or ReservePredicate.
        /// </summary>
        protected abstract Task<IEnumerable<ReserveModelBase>> GetReservesAsync(SiteModel chantier, PartBaseModel model, CancellationToken token, Func<ReserveModelBase, Task<bool>> predicate);

        /// <summary>
        /// Local call
        /// </summary>
        protected abstract Task<IEnumerable<ReserveModelBase>> GetReservesAsync(SiteModel chantier, CancellationToken token, Func<ReserveModelBase, Task<bool>> predicate);

        #endregion Methods

        #region Reserve creation

        /// <inheritdoc/>
        public abstract Task<ReserveModelBase> CreateReserveAsync(SiteModel chantier, string idContainer);

        /// <summary>
        /// create a new reserve based on the initial reserve provided.
        /// It will place it according to offset percent based on initial reserve position according to plan
        /// if the next reserve is not within the bounds of the plan, a new plan will be open to refine the position.
        /// </summary>
        public abstract Task<Tuple<ReserveModelBase, Point?, PlanModel>> CreateReserveSuivanteAsync(SiteModel chantier, ReserveModelBase initReserve, PlanModel plan);

        #endregion Reserve creation

        #region Numerotation

        /// <inheritdoc/>
        public abstract Task<IEnumerable<Numerotations.ItemsToNumber>> GetReservesToComputeAsync(SiteModel chantier, CancellationToken token = default);

        public abstract Task<int> GetCurrentNumberAsync(SiteModel chantier, string id = null);

        public abstract Task<int> IncrementCurrentNumberAsync(SiteModel chantier, string id = null);

        public abstract Task<int> DecrementCurrentNumberAsync(SiteModel chantier, string id = null);

        #endregion Numerotation
    }
}
