/*
 * Lets an audit elements list tied to a plan switch over to that plan's view. It keeps the plan
 * next to the part held by the base class and reports the plan's id and its own icon. On
 * SwitchToAltViewAsync it builds an AuditPlanViewModel, passing itself as the switcher, and
 * navigates to an AuditPlanPage.
 */
using BatMobile.Site.Audit.Plan;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Tile;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using System.Threading.Tasks;

namespace BatMobile.Site.Audit.Elements.ElementsList
{
    /// <summary>
    /// Switch to audit elements list used with lists in realtime tabs
    /// </summary>
    public class AuditElementsListPlanSwitcher : AuditElementsListSwitcher
    {
        /// <summary>
        /// Kept typed as PlanModel because the base only holds the plan as a PartBaseModel, and
        /// AuditPlanViewModel needs the plan itself.
        /// </summary>
        private readonly PlanModel _plan;

        public override string SwitchIcon => '\uf279'.ToString();

        public override FontAwesomeTypes SwitchIconFontType => FontAwesomeTypes.Solid;

        /// <summary>
        /// Overrides the base's part id with the plan id. Both point at the same object here, since
        /// the constructor passes the plan as the part.
        /// </summary>
        public override string NavigationId => _plan.Id;

        public AuditElementsListPlanSwitcher(SiteModel site, AuditAccessService accessService, PlanModel plan) :
            base(site, plan, accessService)
        {
            _plan = plan;
        }

        public override async Task SwitchToAltViewAsync()
        {
            // The view model gets this switcher, so the plan view works with the same list state.
            AuditPlanViewModel viewModel = new AuditPlanViewModel(_site, _plan, _auditAccessService, this);
            await AppViewModel.Instance.NavigateAsync(new AuditPlanPage(viewModel));
        }
    }
}
