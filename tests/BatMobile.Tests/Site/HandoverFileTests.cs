/*
 * Drives the OBVOBEX handover file of a site's plans through the app's own pages: the site home,
 * the module's tile, the root section and the plan tile's info button. Each test first builds
 * parts and their stored infos with SiteData and SaveForImport. It then opens the handover file
 * with the two helpers, which chain one into the other and wait for loading to end. Edits go
 * through commands or taps on the shown texts and popups, and leaving with GoBackCommand is what
 * saves them; the tests then read the infos back from storage.
 */
using System.Linq;
using System.Threading.Tasks;
using BatMobile.CouchDB.Document;
using BatMobile.Licenses.Dto;
using BatMobile.Modules;
using BatMobile.ObvobexClient;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Decoupage.View;
using BatMobile.Site.Obvobex;
using BatMobile.Site.Obvobex.Livraison;
using BatMobile.Skeleton.Save;
using Newtonsoft.Json;
using BatMobile.Site.Clients;
using BatMobile.Tests.Minutes;
using Xunit;
using ApplicationModuleTileViewModel = BatMobile.Modules.Tiles.ApplicationModuleTileViewModel;

namespace BatMobile.Tests.Site
{
    public class HandoverFileTests : SignedInTests
    {
        /// <summary>Site home → OBVOBEX tile: the root section, loaded with <paramref name="parts"/> tiles.</summary>
        public static async Task<ReservesSectionViewModel> OpenObvobexSectionAsync(SiteData d, int parts = 1)
        {
            // Opening the site puts its multi-module home on the current page.
            await new BatMobile.Site.SiteTileViewModel(d.Site).OpenSiteAsync();
            var home = (MultiModulesViewModel)((MultiModulesPage)SiteData.CurrentPage).ViewModel;
            // The home's module tiles exist only once it stops loading.
            await AppTestHost.Until(() => !home.IsLoading);
            await ((ApplicationModuleTileViewModel)home.Modules.Single(m => m.Model.Module == ApplicationModule.OBVOBEX)).OpenCommand.ExecuteAsync();
            var section = (ReservesSectionViewModel)((SectionPage)SiteData.CurrentPage).ViewModel;
            // Waits both for loading to end and for exactly parts tiles, because callers pick
            // tiles with Single(); the default of 1 matches one plan at the root.
            await AppTestHost.Until(() => !section.IsLoading && section.ElementsVisualizationManager.Elements.Count == parts);
            return section;
        }

        /// <summary>... then the info button of the plan's tile: the handover file, loaded.</summary>
        public static async Task<PlanInfosEditionViewModel> OpenHandoverFileAsync(SiteData d)
        {
            var section = await OpenObvobexSectionAsync(d);
            // Requires the root section to hold a single tile, the plan the caller added.
            await section.ShowTileInformationCommand.ExecuteAsync(section.ElementsVisualizationManager.Elements.Single());
            var vm = Assert.IsType<PlanInfosEditionViewModel>(Assert.IsType<PlanInformationsPage>(SiteData.CurrentPage).ViewModel);
            // The synthesis tab loads on its own, so both flags are awaited before the test edits
            // anything.
            await AppTestHost.Until(() => vm.SyntheseTabVM.IsLoaded && !vm.IsLoading);
            return vm;
        }

        [Fact]
        public void HandoverFile_StatusEdited_IsSavedForTheSyncWithTheSuggestions() => AppTestHost.Run(async () =>
        {
            var d = await SiteData.CreateAsync();
            var plan = await d.AddPartAsync<PlanModel>(d.Root, "Lot 12");
            var infos = await plan.GetPlanInfosAsync();
            // Stored before opening, so the file loads with an existing complement.
            infos.AdditionalInfoComplementaires.Add(new InfoComplementaire { Intitule = "Cave 3" });
            await infos.SaveForImport();
            var vm = await OpenHandoverFileAsync(d);

            // Toggles the received status in memory; nothing is stored until GoBackCommand.
            vm.StatutTabVM.SwitchIsReceivedCommand.Execute(null);
            Assert.True(vm.HasChanged);
            // Leaving the page saves the edited infos and returns to the section.
            await vm.GoBackCommand.ExecuteAsync();

            Assert.IsType<SectionPage>(SiteData.CurrentPage);
            var saved = await plan.GetPlanInfosAsync();
            Assert.True(saved.IsReceived);
            // ToUpdate marks the saved infos for the next sync.
            Assert.Equal(ActionFlag.ToUpdate, saved.ActionFlag);
            // The change is also recorded in the change set under "Receptionne", here with the
            // value true.
            Assert.Equal(true, (await saved.GetPlanInfosChangesAsync()).InfosChanges["Receptionne"]);
            // Saving adds the complement titles to the user's current suggestions.
            Assert.Equal("Cave 3", (await BatMobile.Suggestions.Suggestions.GetOrCreateCurrentSuggestionsAsync()).IntituleInfosSuggestions.Single());
        });

        /// <summary>From the tabs' views: an owner added in the contacts tab, a complement in the handover tab; both saved on leaving.</summary>
        [Fact]
        public void HandoverFile_OwnerAndComplementAddedFromTheirTabs_AreSaved() => AppTestHost.Run(async () =>
        {
            var d = await SiteData.CreateAsync();
            var plan = await d.AddPartAsync<PlanModel>(d.Root, "Lot 12");
            var vm = await OpenHandoverFileAsync(d);

            // Tabs are found by their upper-cased wording, as displayed.
            MinutesSpace.Tap(BatMobile.Wording.Business.contacts.ToUpperInvariant());
            await AppTestHost.Until(() => MinutesSpace.Shows(BatMobile.Wording.Business.addNewOwner));
            MinutesSpace.Tap(BatMobile.Wording.Business.addNewOwner);
            // The owner's edit popup is filled in through its properties before the validate tap.
            var owner = await MinutesSpace.PopupAsync<ClientEditionPopup>();
            owner.Nom = "Lee";
            owner.Prenom = "Ann";
            MinutesSpace.Tap(BatMobile.Wording.Skeleton.validate);
            // Waiting for the new owner's name on screen ensures the popup has closed and the list
            // has updated before moving to the next tab.
            await AppTestHost.Until(() => MinutesSpace.Shows("Lee"));

            MinutesSpace.Tap(BatMobile.Wording.Business.handover.ToUpperInvariant());
            await AppTestHost.Until(() => MinutesSpace.Shows(BatMobile.Wording.Business.addNewComplement));
            MinutesSpace.Tap(BatMobile.Wording.Business.addNewComplement);
            var complement = await MinutesSpace.PopupAsync<InfoComplementaireEditionPopup>();
            complement.Intitule = "Cave 3";
            MinutesSpace.Tap(BatMobile.Wording.Skeleton.validate);
            // The handover tab's complement follows the same pattern.
            await AppTestHost.Until(() => MinutesSpace.Shows("Cave 3"));

            await vm.GoBackCommand.ExecuteAsync();
            Assert.IsType<SectionPage>(SiteData.CurrentPage);
            var saved = await plan.GetPlanInfosAsync();
            Assert.Equal("Lee", saved.AdditionalProprietaires.Single().Nom);
            // Both additions reach the plan's stored infos only after leaving the page.
            Assert.Equal("Cave 3", saved.AdditionalInfoComplementaires.Single().Intitule);
        });

        /// <summary>Property tab: an annex titled from the popup's default suggestions (the titles listed), saved on leaving.</summary>
        [Fact]
        public void HandoverFile_AnnexTitledFromTheDefaultSuggestions_IsSaved() => AppTestHost.Run(async () =>
        {
            var d = await SiteData.CreateAsync();
            var plan = await d.AddPartAsync<PlanModel>(d.Root, "Lot 12");
            var vm = await OpenHandoverFileAsync(d);

            MinutesSpace.Tap(BatMobile.Wording.Business.property.ToUpperInvariant());
            // The property tab loads separately, hence the wait on its IsLoaded flag as well as on
            // the button.
            await AppTestHost.Until(() => vm.BienTabVM.IsLoaded && MinutesSpace.Shows(BatMobile.Wording.Business.addNewProperty));
            MinutesSpace.Tap(BatMobile.Wording.Business.addNewProperty);
            var popup = await MinutesSpace.PopupAsync<BatMobile.Site.Obvobex.Bien.BienAnnexeEditionPopup>();
            // These two taps choose the title "r_rs" from the popup's default suggestions; only
            // the number is typed.
            MinutesSpace.Tap("<f078>", "tap");
            MinutesSpace.Tap("r_rs", "row");
            popup.Numero = "7";
            MinutesSpace.Tap(BatMobile.Wording.Skeleton.validate);
            await AppTestHost.Until(() => MinutesSpace.Shows("r_rs"));

            await vm.GoBackCommand.ExecuteAsync();
            var annex = (await plan.GetPlanInfosAsync()).AdditionalNumeros.Single();
            // The annex's title and value come back as chosen and typed.
            Assert.Equal(("r_rs", "7"), (annex.Intitule, annex.Value));
        });

        /// <summary>A zone's handover file: a value that only the second of its plans holds is not their common value.</summary>
        [Fact]
        public void ZoneHandoverFile_ValueOfTheSecondPlanOnly_IsNotShownAsCommon() => AppTestHost.Run(async () =>
        {
            var d = await SiteData.CreateAsync();
            // At the root, the section shows the zone as its only tile, so the info button opens
            // the zone's file.
            var zone = await d.AddPartAsync<ZoneModel>(d.Root, "Building A");
            await d.AddPartAsync<PlanModel>(zone, "Lot 1");
            var infos = await (await d.AddPartAsync<PlanModel>(zone, "Lot 2")).GetPlanInfosAsync();
            // Only the second plan gets an entity; the first keeps none.
            infos.EntityString = "SCI Lee";
            await infos.SaveForImport();
            var section = await OpenObvobexSectionAsync(d);

            await section.ShowTileInformationCommand.ExecuteAsync(section.ElementsVisualizationManager.Elements.Single());
            // A zone gets a section-level view model over its plans rather than a plan's view
            // model.
            var vm = Assert.IsType<SectionInfosEditionViewModel>(Assert.IsType<PlanInformationsPage>(SiteData.CurrentPage).ViewModel);
            await AppTestHost.Until(() => vm.SyntheseTabVM.IsLoaded && !vm.IsLoading);

            // The two plans differ, so the common value is empty rather than the second plan's
            // value.
            Assert.Equal(string.Empty, vm.VenteTabVM.EntityString);
        });

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ClientPortalToggle_ShownOnlyWithTheSitesObvobexLicence(bool licensed) => AppTestHost.Run(async () =>
        {
            var d = await SiteData.CreateAsync();
            var plan = await d.AddPartAsync<PlanModel>(d.Root, "Lot 12");
            var infos = await plan.GetPlanInfosAsync();
            infos.AdditionalProprietaires.Add(new Client("c1") { Prenom = "Ann", Nom = "Lee", Email = "ann@example.com" });
            await infos.SaveForImport();
            // The module is enabled with client status On in both cases, so only the licence
            // differs.
            await new ObvobexModuleMetadata { IsEnabled = true, Status = ObvobexClientStatus.On }.SaveForImport();
            // The licences service refuses: no OBVOBEX licence is stored, unless an earlier sync left one for the site.
            if (licensed)
            {
                // A licence record for the organization lists the site as a project, which is what
                // makes the licensed case.
                await GenericSaver.SaveOrUpdateBulkForImport(JsonConvert.DeserializeObject<OrganizationObvobexLicencesDto[]>($"[{{'id':'org','projects':[{{'id':'{d.Site.Id}'}}]}}]"));
            }
            var vm = await OpenHandoverFileAsync(d);

            // Selecting the contacts tab loads its owners' view models.
            await vm.SelectTabCommand.ExecuteAsync(vm.ContactsTabVM);

            var owner = Assert.Single(vm.ContactsTabVM.ProprietairesVM.Proprietaires);
            // The client portal toggle is enabled exactly when a stored licence names the site.
            Assert.Equal(licensed, owner.ClientAffectationsVM.IsObvobexClientEnabled);
            // The owner has no portal access in either case.
            Assert.False(owner.ClientAffectationsVM.HasObvobexClientAccess);
        });
    }
}
