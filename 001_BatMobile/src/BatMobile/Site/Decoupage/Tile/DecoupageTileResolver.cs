/*
 * Builds the tile view model that matches each kind of site part, giving every tile the site and
 * access service held here.
 */
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Reserve.OBVOBEX;

namespace BatMobile.Site.Decoupage.Tile
{
    public class DecoupageTileResolver : IDecoupageResolver<DecoupageBaseTileViewModel>
    {
        private SiteModel _site;
        private IAccessService _accessService;

        /// <summary>
        /// True only for ObvobexReserveAccessService or a type derived from it.
        /// </summary>
        public bool IsObvobex => _accessService is ObvobexReserveAccessService;

        public DecoupageTileResolver(SiteModel site, IAccessService accessService)
        {
            _site = site;
            _accessService = accessService;
        }

        public DecoupageBaseTileViewModel Resolve(PlanModel plan)
        {
            return new PlanTileVM(plan, _site, _accessService);
        }

        public DecoupageBaseTileViewModel Resolve(BienModel bien)
        {
            // Unlike plan tiles, bien and zone tiles also receive this resolver itself.
            return new BienTileVM(bien, _site, _accessService, this);
        }

        public DecoupageBaseTileViewModel Resolve(ZoneModel zone)
        {
            return new ZoneTileVM(zone, _site, _accessService, this);
        }
    }
}
