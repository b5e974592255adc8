/*
 * A tile for a BienModel in the decoupage tile tree, sorted by TypeOrder and showing a default
 * image. Opening it goes to the cotation grid page when the access service can create reserves
 * under the GDC module, and otherwise falls back to the base open behaviour.
 */
using System;
using BatMobile.Site.Reserve;

namespace BatMobile.Site.Decoupage.Tile
{
    public class BienTileVM : SectionBaseTileVM
    {
        /// <summary>
        /// The "as" cast yields null when Model is not a BienModel.
        /// </summary>
        protected BatMobile.Site.Decoupage.Model.BienModel Bien => Model as BatMobile.Site.Decoupage.Model.BienModel;

        public override int TypeOrder => 1;
        public override string DefaultPhoto => Wording.Images.bienImage;

        public BienTileVM(BatMobile.Site.Decoupage.Model.BienModel bien,  SiteModel chantier, IAccessService accessService, IDecoupageResolver<DecoupageBaseTileViewModel> tileFactory)
            : base(bien, chantier, accessService, tileFactory)
        {
        }
        public async override System.Threading.Tasks.Task OpenAsync()
        {
            // Both checks must pass. An access service that is not an IReserveCreateService, or
            // one whose module is not GDC, falls through to the base open behaviour.
            if (_accessService is IReserveCreateService rcs && rcs.ReserveModule.GetModule() == Modules.ApplicationModule.GDC)
            {
                // The view model gets the site, this Bien and the reserve service that passed the
                // check.
                var bienVM = new BatMobile.Site.GrillesCotation.BienViewModel(Site, Bien, rcs);
                await AppViewModel.Instance.NavigateAsync(new BatMobile.Site.GrillesCotation.View.GrilleMultiPage(bienVM), true, false, null);
            }
            else
            {
                await base.OpenAsync();
            }

        }
    }
}
