/*
 * Opens a site from its tile on the sites page and checks where the app lands. That is the site
 * home with its module tiles, or no move and an alert when the root zone is missing. For a
 * subcontractor it is the reserve section, depending on the organisation's licence.
 */
using System.Linq;
using BatMobile.Modules;
using BatMobile.Site;
using BatMobile.Site.Decoupage.View;
using BatMobile.Site.Reserve;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Users;
using Xunit;

namespace BatMobile.Tests.Site
{
    public class SiteOpeningTests : SignedInTests
    {
        /// <summary>
        /// Licences for the organisation "org", the one SiteData's space belongs to, each granting
        /// a single module.
        /// </summary>
        private const string StLicence = "[{'id':'org','modules':[{'name':'ST','type':'A'}]}]";
        private const string CrLicence = "[{'id':'org','modules':[{'name':'CR','type':'A'}]}]";

        [Fact]
        public void OpenSite_ShowsTheSiteHomeWithOneTilePerModuleInOrder() => AppTestHost.Run(async () =>
        {
            var d = await SiteData.CreateAsync();

            await new SiteTileViewModel(d.Site).OpenSiteAsync();

            var vm = Assert.IsType<MultiModulesViewModel>(Assert.IsType<MultiModulesPage>(SiteData.CurrentPage).ViewModel);
            await AppTestHost.Until(() => !vm.IsLoading);
            // Assert.Equal on sequences also checks order, so the tiles must appear exactly in
            // this order.
            Assert.Equal(new[] { ApplicationModule.GDC, ApplicationModule.OPR, ApplicationModule.Audit, ApplicationModule.OBVOBEX, ApplicationModule.CR, ApplicationModule.GED },
                vm.Modules.Select(m => m.Model.Module));
            Assert.False(vm.ModulesMissing);
        });

        [Fact]
        public void OpenSite_WithoutRootZone_ShowsAnErrorAndStays() => AppTestHost.Run(async () =>
        {
            var d = await SiteData.CreateAsync();
            // Only the model in memory loses its root zone id, since nothing saves it again.
            d.Site.RootZoneId = null;
            var sitesPage = SiteData.CurrentPage;

            await new SiteTileViewModel(d.Site).OpenSiteAsync();

            Assert.Same(sitesPage, SiteData.CurrentPage);
            // SiteData clears alerts after sign-in, so the single alert is the one raised by
            // opening.
            Assert.Equal(Wording.Business.decoupageError, Assert.Single(SiteData.Alerts));
        });

        [Fact]
        public void OpenSite_Subcontractor_GoesToTheReserveSectionOnlyWithASiteLicence() => AppTestHost.Run(async () =>
        {
            var refused = await SiteData.CreateAsync(ApplicationStatus.Subcontractor, CrLicence);
            var sitesPage = SiteData.CurrentPage;
            await new SiteTileViewModel(refused.Site).OpenSiteAsync();
            Assert.Same(sitesPage, SiteData.CurrentPage);
            Assert.Equal(Wording.Business.licenseErrotSiteST, Assert.Single(SiteData.Alerts));

            var allowed = await SiteData.CreateAsync(ApplicationStatus.Subcontractor, StLicence);
            await new SiteTileViewModel(allowed.Site).OpenSiteAsync();
            // With the ST licence the subcontractor skips the home and lands on the root zone's
            // reserve section, with subcontractor reserve access.
            var vm = Assert.IsType<ReservesSectionViewModel>(Assert.IsType<SectionPage>(SiteData.CurrentPage).ViewModel);
            Assert.IsType<SubcontractorReserveAccessService>(vm.ReserveAccessService);
            Assert.Same(allowed.Root, vm.Model);
        });
    }
}
