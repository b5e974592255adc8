/*
 * Tile for defect modules that gates opening and picks the page to show. For GDC, opening is
 * refused with an information message when the site's grille cotation settings report no grilles.
 * OPR, OBVOBEX and GDC then open a reserves section page built from the site, the root zone and a
 * module access service. Any other module falls back to the plain tile's page.
 */
using BatMobile.Site;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Tile;
using BatMobile.Site.Decoupage.View;
using BatMobile.Site.Reserve;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Framework;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Modules.Tiles
{
    public class ApplicationDefectModuleTileViewModel : ApplicationModuleTileViewModel
    {
        /// <summary>
        /// Zone passed to the reserves section view model when a page is opened.
        /// </summary>
        protected ZoneModel _rootZone;

        public ApplicationDefectModuleTileViewModel(ModuleSettings model, SiteModel site, ZoneModel rootZone)
            : base(model, site)
        {
            _rootZone = rootZone;
        }

        /// <summary>
        /// Returning false makes the base OpenAsync stop before GetNextPage runs, so only the
        /// message is shown.
        /// </summary>
        protected override async Task<bool> CanOpenAsync()
        {
            if (Model.Module == ApplicationModule.GDC)
            {
                Site.GrillesCotation.Settings.GrilleCotationSettings settings = await _site.GetGrilleCotationSettingsAsync();

                if (!await settings.HasGrillesAsync())
                {
                    await Messager.MessageAsync(Wording.Skeleton.information, Wording.Business.noGrilleCotationChantier, Wording.Skeleton.ok);
                    return false;
                }
            }

            return true;
        }

        protected override PageSkeleton GetNextPage()
        {
            switch (Model.Module)
            {
                case ApplicationModule.OPR:
                case ApplicationModule.OBVOBEX:
                case ApplicationModule.GDC:
                    {
                        // One access service instance is shared by the section view model and the
                        // tile resolver, so both use the same module context.
                        ReserveAccessServiceBase accessService = Model.Module.GetDefectModuleAccessService(new ModuleContext());
                        return new SectionPage(new ReservesSectionViewModel(_site, _rootZone, accessService,
                            new DecoupageTileResolver(_site, accessService)));
                    }
                // Other modules (GED) open the page of the plain tile.
                default:
                    return base.GetNextPage();
            }
        }
    }
}
