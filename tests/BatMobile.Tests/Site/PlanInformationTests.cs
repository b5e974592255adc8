/*
 * Checks the plan information page that a section tile's info button opens. The test stores a site
 * address and a plan's infos, then builds an OPR section view model and navigates to its page.
 * Once the single plan tile shows, it runs the show-information command on that tile. It then
 * checks the page view model's texts, that they appear on screen, and that the map button opens a
 * maps query built from the address.
 */
using System;
using System.Linq;
using BatMobile.Modules;
using BatMobile.SDK.Utils;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Decoupage.Tile;
using BatMobile.Site.Decoupage.View;
using BatMobile.Site.Plan.PlanInformation;
using BatMobile.Site.Reserve.OPR;
using Xunit;

namespace BatMobile.Tests.Site
{
    public class PlanInformationTests : SignedInTests
    {
        [Fact]
        public void InfoButton_ShowsTypeStatesAndContacts_AndTheAddressOpensTheMaps() => AppTestHost.Run(async () =>
        {
            // No OBVOBEX licence: the info button opens the plain plan information page.
            var d = await SiteData.CreateAsync(licencesJson: "[{'id':'org','modules':[{'name':'OPR','type':'A'}]}]");
            // The address is saved on SiteInfos, a document stored apart from the site. It drives
            // both the page's address availability and its map query.
            d.Site.SiteInfos.Address = new Address { NumAndStreet = "1 rue Haute", ZipCode = "69001", City = "Lyon" };
            await d.Site.SiteInfos.SaveForImport();
            var plan = await d.AddPartAsync<PlanModel>(d.Root, "Lot 12");
            // The infos mark the plan as received on a given date and add one extra owner; that
            // owner is the single contact checked below.
            var infos = await plan.GetPlanInfosAsync();
            infos.BienType = BienEnum.APARTEMENT;
            infos.BienNumber = "12";
            infos.IsReceived = true;
            infos.DateReceptionMode = DateModes.Date;
            infos.DateReception = new DateTime(2024, 3, 5);
            infos.AdditionalProprietaires.Add(new Client("c1") { Prenom = "Ann", Nom = "Lee" });
            await infos.SaveForImport();
            var service = new OprReserveAccessService(new ModuleContext());
            // The tile resolver gets the same OPR service as the section, so tiles and section use
            // one access service.
            var section = new ReservesSectionViewModel(d.Site, d.Root, service, new DecoupageTileResolver(d.Site, service));
            await AppViewModel.Instance.NavigateAsync(new SectionPage(section));
            // Waits for exactly one element, the plan just added, before its information is asked
            // for.
            await AppTestHost.Until(() => !section.IsLoading && section.ElementsVisualizationManager.Elements.Count == 1);

            await section.ShowTileInformationCommand.ExecuteAsync(section.ElementsVisualizationManager.Elements.Single());

            var vm = Assert.IsType<PlanInformationViewModel>(Assert.IsType<PlanInformationPage>(SiteData.CurrentPage).ViewModel);
            await AppTestHost.Until(() => vm.IsAddressAvailable && vm.Contacts.Any());
            // Type joins the apartment wording and the number wording followed by "12".
            Assert.Equal($"{Wording.Business.apartment} {Wording.Skeleton.number}12", vm.Type);
            // The reception state uses the long date format "D" because the reception mode is
            // Date.
            Assert.Equal($"{Wording.Business.planReceived} {new DateTime(2024, 3, 5):D}", vm.ReceptionState);
            // Delivery was never set, so the state reads as not delivered.
            Assert.Equal(Wording.Business.planNoDelivered, vm.LivraisonState);
            // The added client is listed once, as an owner.
            Assert.Equal(ContactStatus.Proprietaire, Assert.Single(vm.Contacts).Status);
            Assert.Equal(Wording.Business.contacts, vm.LabelContact);

            // The page shows them, and its map button opens the address.
            Assert.All(new[] { vm.Type, vm.ReceptionState, "Lee", "69001 Lyon" }, t => Assert.True(BatMobile.Tests.Minutes.MinutesSpace.Shows(t), t));
            // The map button is found among the screen lines by its bound command rather than by
            // its label.
            var maps = BatMobile.Host.Platform.HostScreen.Lines().First(l => (l.View as SolbeRia.XForms.SDK.Controls.Buttons.ContentButton)?.Command == vm.OpenGPSCommand);
            // The query puts the street on one line and zip and city on the next. OpenedAsync
            // captures the "open:" output produced by the tap.
            Assert.Equal($"open: {new Uri("http://maps.google.com/maps?q=1 rue Haute\n69001 Lyon")}\n", await AppTestHost.OpenedAsync(async () => BatMobile.Host.Platform.HostScreen.Tap(maps.Number)));
        });
    }
}
