/*
 * Tile for a plan that sorts with type order 2 and, when opened, navigates to the plan page
 * matching the access service: the reserve plan page for reserve creation services, the audit plan
 * page for audit services.
 */
using System.Threading.Tasks;

using BatMobile.Site.Audit;
using BatMobile.Site.Audit.Plan;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Plan;
using BatMobile.Site.Reserve;

namespace BatMobile.Site.Decoupage.Tile
{
    public class PlanTileVM : PartBaseTileVM
    {
        public override string DefaultPhoto => "v_plan.png";

        public PlanModel Plan => _iIllustratedDoc as PlanModel;

        public override int TypeOrder => 2;

        public PlanTileVM(PlanModel plan, SiteModel chantier, IAccessService accessService) : base(plan, chantier, accessService) { }

        public override async Task OpenAsync()
        {
            Skeleton.Framework.PageSkeleton page = null;
            if (_accessService is IReserveCreateService ircs)
            {
                page = new PlanPage(new PlanViewModel(Site, Plan, ircs));

            }
            // Checked after the reserve branch, so a service of both kinds opens the audit page;
            // with neither, no navigation happens.
            if (_accessService is AuditAccessService aas)
            {
                page = new AuditPlanPage(new AuditPlanViewModel(Site, Plan, aas, null));
            }

            if (page != null)
            {
                await AppViewModel.Instance.NavigateAsync(page, true, false, null);
            }
        }
    }
}
