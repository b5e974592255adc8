/*
 * Provides the list view's alternate navigation: a Font Awesome solid icon and a command that
 * opens the grid multipage for one bien. The site, bien and reserve service are captured at
 * construction. Running the command builds a new BienViewModel from them plus the list filter
 * passed as the command parameter, then navigates to it.
 */
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.View;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.ReservesList;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using System.Threading.Tasks;
using System.Windows.Input;
using BatMobile.Site;
using BatMobile.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.Site.GrillesCotation.View
{
    internal class ReserveListToBienNavPresenter : IListAltViewNavPresenter
    {
        private IReserveCreateService _reserveAccessService;
        private BienModel _bien;
        private SiteModel _site;

        public ICommand SwitchToAltViewCommand { get; private set; }

        public string Icon => "\uF279";

        public FontAwesomeTypes FontType => FontAwesomeTypes.Solid;

        public ReserveListToBienNavPresenter(SiteModel site, BienModel bien, IReserveCreateService accessService)
        {
            _site = site;
            _bien = bien;
            _reserveAccessService = accessService;

            // The command parameter is forwarded unchanged to SwitchToBien.
            SwitchToAltViewCommand = new Command(async p => await SwitchToBien(p));
        }

        private async Task SwitchToBien(object param)
        {
            // The as cast gives null for any other parameter type, so the BienViewModel then
            // receives a null filter.
            ReservesListFilterBridge filter = param as ReservesListFilterBridge;

            // A new BienViewModel is created on every execution, so no state carries over between
            // navigations.
            await AppViewModel.Instance.NavigateAsync(new GrilleMultiPage(new BienViewModel(_site, _bien, _reserveAccessService, filter)), false, false);
        }
    }
}
