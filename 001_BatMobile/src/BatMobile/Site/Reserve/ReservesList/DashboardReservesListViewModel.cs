/*
 * Builds the dashboard list of late reserves across the given sites. GetReservesAsync reads the
 * late-defect ids from DashboardAccessor, splits them by id prefix into the two reserve kinds,
 * loads each kind in bulk and turns every model into a list item through
 * ReserveItemViewModelResolver. When a child page returns, ReverseLoadVMAsync records in
 * _hasChanged whether any non-cancelled action happened and drops modified reserves that
 * IsLateReserve no longer accepts. NavigateBackAsync hands that flag back in a
 * DashboardUpdateParameter.
 */
using BatMobile.Database.Accessors;
using BatMobile.Site.GrillesCotation.ReserveGdc;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Edition;
using BatMobile.Site.Reserve.Item;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Site.Reserve.Resolver;
using BatMobile.Skeleton.Edition;
using BatMobile.Skeleton.Navigation;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using SolbeRia.XForms.SDK.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Site.Decoupage.View;

namespace BatMobile.Site.Reserve.ReservesList
{
    public class DashboardReservesListViewModel : ReservesSiteListViewModel
    {
        public override string NavigationId => "DashboardLateDefectsList";
        public override string Title => Wording.Business.lateDefects;
        private bool _hasChanged = false;
        protected IEnumerable<SiteModel> _sites;

        public DashboardReservesListViewModel(IReserveAccessService accessService, IEnumerable<SiteModel> sites, IListAltViewNavPresenter altNavPresenter)
            : base(accessService, sites.ToList(), altNavPresenter)
        {
            _sites = sites;

            // A single site is kept as _site; with zero or several sites, _site is not set here.
            if (_sites.Count() == 1 && _sites.FirstOrDefault() is SiteModel site)
                _site = site;
        }

        // Check if reserve is late
        private bool IsLateReserve(ReserveModelBase reserve)
        {
            // A reserve is late only with a fixed-date deadline, a State other than 3 or 4, and a
            // deadline strictly before today's local midnight expressed in UTC; a deadline falling
            // on that midnight is not late.
            return reserve.DateButoirMode == DateButoirModes.Date
               && reserve.State != 3
               && reserve.State != 4
               && reserve.DateButoir < DateTools.LocalTodayAtMidnightUtc();
        }

        protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default(CancellationToken))
        {
            await base.LoadVMAsync(initData, ct);
        }

        protected override async Task ReverseLoadVMAsync(INavigationParameter returnedData, CancellationToken ct = default(CancellationToken))
        {
            if (returnedData is ReserveActionParameter actionParam)
            {
                foreach (var action in actionParam.DocumentActions)
                {
                    // Any action without the Cancelled flag marks the list as changed, even if it
                    // is not a modification.
                    if (!action.Action.HasFlag(DocumentAction.Cancelled)) _hasChanged = true;
                    if (action.Action.HasFlag(DocumentAction.Modified))
                    {
                        // If the reference no longer yields a reserve, the row stays in the list.
                        if (action.DocumentReference.TryGetTarget(out ReserveModelBase reserve))
                        {
                            if (!IsLateReserve(reserve))
                            {
                                // Rows are matched by model Id, so an edited copy still finds its
                                // original row.
                                var rVM = DisplayedReserves.FirstOrDefault(r => r.Model.Id == reserve.Id);
                                if (rVM != null) DisplayedReserves.Remove(rVM);
                            }
                        }
                    }
                }
            }
            // The base reload runs after the removals.
            await base.ReverseLoadVMAsync(returnedData, ct);
        }

        public override async Task<bool> NavigateBackAsync()
        {
            // While selecting, Back only leaves selection mode, and returning false keeps the page
            // open.
            if (IsSelectionModeActive)
            {
                QuitSelectionMode();
                return false;
            }
            return await AppViewModel.Instance.NavigateBackAsync(new DashboardUpdateParameter(_hasChanged));
        }

        public override async Task<IEnumerable<ReserveItemViewModel>> GetReservesAsync(CancellationToken token = default(CancellationToken))
        {
            var reservesIds = await DashboardAccessor.GetLateDefectsIds().NoSync();

            // Ids matching neither prefix are not loaded.
            var reservesOpr = await LazySerialization.GetBulkAsync<ReserveOprModel>(reservesIds.Where(id => id.StartsWith("ReserveBTPModel_"))).NoSync();
            var reservesGdc = await LazySerialization.GetBulkAsync<ReserveGdcModel>(reservesIds.Where(id => id.StartsWith("ReserveGdcModel_"))).NoSync();

            var reservesItemsOpr = reservesOpr.Select(r => r.Accept(new ReserveItemViewModelResolver(_reserveAccessService))).ToList();
            var reservesItemsGdc = reservesGdc.Select(r => r.Accept(new ReserveItemViewModelResolver(_reserveAccessService))).ToList();

            // Union also drops any item equal to one already yielded.
            return reservesItemsOpr.Union(reservesItemsGdc);
        }
    }
}
