/*
 * Supplies the alternate-view button shown on a reserve list: an icon, a font type for two
 * different FontAwesome enums, and a command that opens a tile page for the section given at
 * construction. The constructor stores the site, access service, tile factory and section, then
 * builds the command with CanSwitchToTiles as its can-execute check. When the command runs, the
 * type of the access service decides which page is pushed through the shared AppViewModel
 * navigation.
 */
using BatMobile.Site.Reserve;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using System.Threading.Tasks;
using BatMobile.SDK.Controls.FontControls;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Modules;
using BatMobile.Site.Decoupage.Tile;

namespace BatMobile.Site.Decoupage.View
{
    public class ReserveListToSectionNavPresenter : IReserveListAltViewNavPresenter, IListAltViewNavPresenter
    {
        Decoupage.Model.SectionBaseModel _currentSection;
        IDecoupageResolver<Decoupage.Tile.PartBaseTileVM> _tileFactory;
        SiteModel _siteM;
        IReserveAccessService _reserveAccessService;

        public string Icon => ((char)0xF00A).ToString();
        public ICommand SwitchToAltViewCommand { get; private set; }
        public FontAwesomeTypes FontType => FontAwesomeTypes.Solid;

        /// <summary>
        /// This explicit implementation lets IListAltViewNavPresenter get Solid from its own enum
        /// type, while the public FontType serves the other interface.
        /// </summary>
        SolbeRia.XForms.SDK.Controls.FontAwesome.FontAwesomeTypes IListAltViewNavPresenter.FontType => SolbeRia.XForms.SDK.Controls.FontAwesome.FontAwesomeTypes.Solid;


        public ReserveListToSectionNavPresenter(SiteModel site, IReserveAccessService accessService, IDecoupageResolver<PartBaseTileVM> tileFactory, SectionBaseModel part)
        {
            _siteM = site;
            _reserveAccessService = accessService;
            _tileFactory = tileFactory;
            _currentSection = part;

            // The section is only set here, so the can-execute result never changes after
            // construction.
            SwitchToAltViewCommand = new Command(async () => await SwitchToTiles(), CanSwitchToTiles);
        }

        async Task SwitchToTiles()
        {
            if(CanSwitchToTiles())
            {
                // For a GlobalReserveAccessService, the multi-module page is used, and the access
                // service and tile factory are not passed on.
                if (_reserveAccessService is GlobalReserveAccessService)
                {
                    // The section is cast with as, so a section that is not a ZoneModel reaches
                    // the view model as null.
                    MultiModulesPage page = new MultiModulesPage(new MultiModulesViewModel(_siteM, _currentSection as ZoneModel));
                    await AppViewModel.Instance.NavigateAsync(page);
                }
                else
                {
                    SectionPage page = new SectionPage(new SectionViewModel(_siteM, _currentSection, _reserveAccessService, _tileFactory));
                    await AppViewModel.Instance.NavigateAsync(page);
                }
            }
        }

        internal bool CanSwitchToTiles()
        {
            return _currentSection != null;
        }
    }
}
