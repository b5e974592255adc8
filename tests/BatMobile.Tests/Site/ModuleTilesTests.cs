/*
 * Checks the module tiles on a site's home page. The tests cover which modules show for given
 * licences and local settings, where a module tile leads, and the home menu's code scanner. Each
 * test creates a site through SiteData and opens its home with OpenSiteHomeAsync, which returns
 * only after loading ends. It then acts on a tile or menu item and checks the current page, the
 * alerts or the popup stack.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Modules;
using ApplicationModuleTileViewModel = BatMobile.Modules.Tiles.ApplicationModuleTileViewModel;
using BatMobile.Site.Decoupage.View;
using BatMobile.Site.GrillesCotation.Settings;
using BatMobile.Site.Reserve.OBVOBEX;
using Xunit;

namespace BatMobile.Tests.Site
{
    public class ModuleTilesTests : SignedInTests
    {
        /// <summary>
        /// Opens the site the way its tile would, and returns the home's view model only once
        /// IsLoading is false, so the tile list is complete when read.
        /// </summary>
        private static async Task<MultiModulesViewModel> OpenSiteHomeAsync(SiteData d)
        {
            await new BatMobile.Site.SiteTileViewModel(d.Site).OpenSiteAsync();
            var vm = (MultiModulesViewModel)((MultiModulesPage)SiteData.CurrentPage).ViewModel;
            await AppTestHost.Until(() => !vm.IsLoading);
            return vm;
        }

        [Fact]
        public void Tiles_OnlyModulesActivatedAndLicensedForTheSite() => AppTestHost.Run(async () =>
        {
            // Round-trip ("o") UTC timestamps two days ahead and two days behind, used as licence
            // end dates that are still valid and already expired.
            string soon = DateTime.UtcNow.AddDays(2).ToString("o"), past = DateTime.UtcNow.AddDays(-2).ToString("o");
            // Six licence entries: OPR and Audit of type A; CR of type DA whose end has passed;
            // GED of type A with BO set; OBVOBEX of type C but only for another project; and GDC
            // of type C for project SITE until the future date.
            var d = await SiteData.CreateAsync(licencesJson: "[{'id':'org','modules':[{'name':'OPR','type':'A'},{'name':'Audit','type':'A'},"
                + $"{{'name':'CR','type':'DA','end':'{past}'}},{{'name':'GED','type':'A','BO':true}},{{'name':'OBVOBEX','type':'C','projects':[{{'projectId':'other','end':'{soon}'}}]}},"
                + "{'name':'GDC','type':'C','projects':[{'projectId':'SITE','end':'" + soon + "'}]}]}]");
            var modules = await ApplicationModules.GetInstanceAsync();
            // Audit is licensed but disabled in the stored module settings, which must keep its
            // tile off the home.
            modules.SetSettings(new ModuleSettings(ApplicationModule.Audit) { State = ModuleState.Disabled });
            await modules.SaveForImport();

            var vm = await OpenSiteHomeAsync(d);

            // Of the six entries only GDC and OPR show, in that order: Audit is disabled, CR has
            // expired, OBVOBEX is licensed for another project, and GED with BO set does not show
            // either.
            Assert.Equal(new[] { ApplicationModule.GDC, ApplicationModule.OPR }, vm.Modules.Select(m => m.Model.Module));
            // With licensed modules filtered out, the home's ModulesMissing flag is expected to be
            // set.
            Assert.True(vm.ModulesMissing);
        });

        [Fact]
        public void DefectModuleTile_OpensTheRootSectionWithTheModuleAccessService() => AppTestHost.Run(async () =>
        {
            var d = await SiteData.CreateAsync();
            var vm = await OpenSiteHomeAsync(d);

            // No grid settings are stored for this site, so opening GDC only raises the
            // missing-grid alert.
            await ((ApplicationModuleTileViewModel)vm.Modules.Single(m => m.Model.Module == ApplicationModule.GDC)).OpenCommand.ExecuteAsync();
            Assert.Equal(Wording.Business.noGrilleCotationChantier, Assert.Single(SiteData.Alerts));
            // The same home view model is still current, so the failed open did not navigate.
            Assert.Same(vm, ((MultiModulesPage)SiteData.CurrentPage).ViewModel);

            await ((ApplicationModuleTileViewModel)vm.Modules.Single(m => m.Model.Module == ApplicationModule.OBVOBEX)).OpenCommand.ExecuteAsync();
            // OBVOBEX opens a section page on the site's root part, with a section view model
            // built around the OBVOBEX access service.
            var section = Assert.IsType<ReservesSectionViewModel>(Assert.IsType<SectionPage>(SiteData.CurrentPage).ViewModel);
            Assert.IsType<ObvobexReserveAccessService>(section.ReserveAccessService);
            Assert.Same(d.Root, section.Model);
        });

        /// <summary>Grid settings stored as an older server sends them, with only the single grid id: the GDC tile opens the module.</summary>
        [Fact]
        public void DefectModuleTile_OpensGdcWhenTheSettingsCarryOnlyTheLegacyGridId() => AppTestHost.Run(async () =>
        {
            var d = await SiteData.CreateAsync();
            // A grid is stored under a freshly made id so the settings below can point at it.
            var grille = new BatMobile.Referentiel.GrillesCotation.GrilleCotation(BatMobile.Skeleton.Save.IdFactory.CreateId(typeof(BatMobile.Referentiel.GrillesCotation.GrilleCotation))) { Nom = "Finishes" };
            await grille.SaveForImport();
            // Settings stored under the prefix plus the site id, carrying only GrilleId, the
            // single-grid field.
            await Newtonsoft.Json.JsonConvert.DeserializeObject<GrilleCotationSettings>(
                $"{{'_id':'{GrilleCotationSettings.Prefix}{d.Site.Id}','IdRoot':'{d.Site.Id}','GrilleId':'{grille.Id}'}}").SaveForImport();
            // Flushing the settings cache forces the next read to parse the stored JSON, so the
            // legacy field is what the module actually sees.
            BatMobile.Skeleton.Save.SerializationCache.Instance.Flush<GrilleCotationSettings>();
            var vm = await OpenSiteHomeAsync(d);

            await ((ApplicationModuleTileViewModel)vm.Modules.Single(m => m.Model.Module == ApplicationModule.GDC)).OpenCommand.ExecuteAsync();

            // No alert means the grid was found through the legacy id, unlike the previous test
            // where no settings existed.
            Assert.Empty(SiteData.Alerts);
            Assert.Same(d.Root, Assert.IsType<ReservesSectionViewModel>(Assert.IsType<SectionPage>(SiteData.CurrentPage).ViewModel).Model);
        });

        /// <summary>The site home's menu scans a code: the scanner opens.</summary>
        [Fact]
        public void SiteHomeMenu_ScanOpensTheScanner() => AppTestHost.Run(async () =>
        {
            await OpenSiteHomeAsync(await SiteData.CreateAsync());

            // The scanner is opened from the home menu's item, looked up by its title among the
            // menu lines.
            BatMobile.Host.Platform.HostScreen.Tap(BatMobile.Host.Platform.HostScreen.Find(Wording.Skeleton.qrCodeScanTitle, "menu"));
            var scanner = await BatMobile.Tests.Minutes.MinutesSpace.PopupAsync<BatMobile.ResourceNavigation.QRCodeScannerPopup>();
            ((BatMobile.ResourceNavigation.QRCodeScannerViewModel)scanner.BindingContext).CancelCommand.Execute(null);
        });

        /// <summary>Cancelling the scanner while it shows an accepted code's check ends the scan without an error.</summary>
        [Fact]
        public void Scanner_CancelDuringTheAcceptedCodesCheck_EndsTheScan() => AppTestHost.Run(async () =>
        {
            var d = await SiteData.CreateAsync();
            await OpenSiteHomeAsync(d);

            BatMobile.Host.Platform.HostScreen.Tap(BatMobile.Host.Platform.HostScreen.Find(Wording.Skeleton.qrCodeScanTitle, "menu"));
            var scanner = await BatMobile.Tests.Minutes.MinutesSpace.PopupAsync<BatMobile.ResourceNavigation.QRCodeScannerPopup>();
            var vm = (BatMobile.ResourceNavigation.QRCodeScannerViewModel)scanner.BindingContext;
            // The camera reads a part's link; the check shows for 1.5 s, and the user cancels meanwhile.
            var scan = vm.ScanAsync(new ZXing.Result($"batmobile://partnavigation?rootId={d.Site.Id}&partId={d.Root.Id}", null, null, ZXing.BarcodeFormat.QR_CODE));
            // IsValid is read right after ScanAsync hands back its task, while the accepted link's
            // check is still under way.
            Assert.True(vm.IsValid);
            // Cancelling during the check must let the pending scan task finish without throwing,
            // which the await below checks.
            await vm.CancelCommand.ExecuteAsync();
            await scan;
            // Nothing is left on the popup stack, so the scanner has closed.
            Assert.Empty(Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack);
        });
    }
}
