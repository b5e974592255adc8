/*
 * Provides the navigation action that swaps the reserves list for the plan view of the same site
 * and plan. The constructor captures the site, plan and reserve service, and the command turns its
 * parameter into a filter for a new PlanViewModel, which the app-wide navigator pushes.
 */
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.View;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.ReservesList;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace BatMobile.Site.Plan
{
    internal class ReserveListToPlanNavPresenter : IListAltViewNavPresenter
    {
        private SiteModel _site;
        private PlanModel _plan;
        private IReserveCreateService _reserveAccessService;

        public ICommand SwitchToAltViewCommand { get; private set; }
        public string Icon
        {
            get => FontAwesomeIcons.Map.ToString();
        }

        public FontAwesomeTypes FontType => FontAwesomeTypes.Solid;

        public ReserveListToPlanNavPresenter(SiteModel site, PlanModel plan, IReserveCreateService accessService)
        {
            _site = site;
            _plan = plan;
            _reserveAccessService = accessService;
            SwitchToAltViewCommand = new Command(async (p) => await SwitchToPlan(p));
        }

        private async Task SwitchToPlan(object param)
        {
            // Because 'as' is used, a null parameter or one of another type gives a null filter
            // instead of an exception.
            var filter = param as ReservesListFilterBridge;
            await AppViewModel.Instance.NavigateAsync(new PlanPage(new PlanViewModel(_site, _plan, _reserveAccessService,filter)));
        }
    }
}
