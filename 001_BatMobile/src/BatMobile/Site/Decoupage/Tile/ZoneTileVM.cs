/*
 * Tile view model for a zone that reports type order zero and a zone default photo, and hands all
 * construction to the section base class.
 */
using BatMobile.Site.Decoupage;

namespace BatMobile.Site.Decoupage.Tile
{
    public class ZoneTileVM : SectionBaseTileVM
    {
        public override int TypeOrder => 0;

        public override string DefaultPhoto => "v_zone.png";
        /// <summary>
        /// Passes the zone, site, access service and tile factory straight to the base constructor
        /// and adds no state of its own.
        /// </summary>
        public ZoneTileVM(BatMobile.Site.Decoupage.Model.ZoneModel zone, SiteModel chantier, IAccessService accessService, IDecoupageResolver<DecoupageBaseTileViewModel> tileFactory) : base(zone, chantier, accessService, tileFactory)
        {
            
        }
    }
}
