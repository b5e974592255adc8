/*
 * Walks the client quitus flow of an OBVOBEX reserve. A client, Anne Durand, is seeded in the plan
 * infos' additional owners. The reserve's form is opened, and the client tab's sign button opens a
 * QuitusSignaturePopup, whose view model moves from a contact step to a signature step. After the
 * drawing is validated and the form is checked, the stored ClientReserve must hold the quitus
 * flag, the identity, the observation and a base64 signature image.
 */
using System;
using System.Linq;
using BatMobile.Host.Platform;
using BatMobile.Modules;
using BatMobile.Site.Clients;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.FormTabs;
using BatMobile.Site.Reserve.OBVOBEX;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Site.Reserve.ReservesList;
using BatMobile.Skeleton.Save;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using Xunit;

namespace BatMobile.Tests.Reserves
{
    public class QuitusSignatureTests : SignedInTests
    {
        [Fact]
        public void ClientQuitus_StoresTheClientsSignatureImageOnTheClientReserve() => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync();
            // The plan infos document is keyed by PlanInfos.Prefix plus the plan id. The client
            // added to it is listed in the contact step as "Anne Durand", first name then surname.
            var infos = new PlanInfos(s.Site.Id, s.Plan.Id, PlanInfos.Prefix + s.Plan.Id);
            infos.AdditionalProprietaires.Add(new Client("client") { Nom = "Durand", Prenom = "Anne" });
            await infos.SaveForImport();
            var reserve = await s.AddReserveAsync("Fissure", null);
            reserve.ReserveModuleId = BatMobile.Site.Reserve.ReserveModules.ReserveModules.ObvobexModule.Id;
            await reserve.Save();
            // The handover module's list, the reserve's row, its client tab, "sign".
            var list = await s.OpenListAsync(ApplicationModule.OBVOBEX);
            await AppTestHost.Until(() => list.DisplayedReserves.Count == 1);
            ReserveSite.Tap("<f054>", "tap");
            var form = await ReserveSite.ShownFormAsync();
            ReserveSite.Tap("CLIENT", "row");
            ReserveSite.Tap(Wording.Skeleton.sign, "button");
            await AppTestHost.Until(() => PopupNavigation.Instance.PopupStack.OfType<QuitusSignaturePopup>().Any());
            var vm = (QuitusClientSignatureViewModel)PopupNavigation.Instance.PopupStack.OfType<QuitusSignaturePopup>().Single().ViewModel;
            // Confirm is not yet possible before any contact is picked.
            Assert.False(vm.ConfirmCommand.CanExecute(null));
            // The contact step: the client picked in its list, an observation typed, "next".
            ReserveSite.Tap("Anne Durand", "row");
            HostScreen.Type(HostScreen.Find("", "entry"), "Nothing to add");
            ReserveSite.Tap(Wording.Skeleton.next, "button");
            await AppTestHost.Until(() => vm.CurrentStep == ClientSignatureStep.Signature);
            // The signature step: nothing drawn, nothing to confirm.
            Assert.False(vm.ConfirmCommand.CanExecute(null));
            // Sets the drawing area to 250 x 345 before the stroke is drawn.
            vm.UpdateDrawingSize(250, 345);
            // One stroke from (10, 10) to (200, 300), inside the 250 x 345 area. The canvas is
            // found by its shown text "0x0".
            HostScreen.Draw(HostScreen.Find("0x0", "canvas"), new[] { new SKPoint(10, 10), new SKPoint(200, 300) });
            ReserveSite.Tap(Wording.Skeleton.validate, "button");
            // The navigation bar's check.
            await AppTestHost.Until(() => form.CanBeChecked);
            ReserveSite.Tap("<f00c>");
            await AppTestHost.Until(() => ReserveSite.CurrentPage is ReservesListPage);

            // The popup must be gone by the time the list page is shown again.
            Assert.Empty(PopupNavigation.Instance.PopupStack.OfType<QuitusSignaturePopup>());
            var stored = await ReserveSite.StoredAsync<ClientReserve>(ClientReserve.Prefix + reserve.Id);
            Assert.True(stored.HasQuitus);
            Assert.Contains("Anne Durand", stored.QuitusIdentite);
            Assert.Equal("Nothing to add", stored.QuitusObservation);
            var image = SKBitmap.Decode(Convert.FromBase64String(stored.Signature));
            // The decoded image is 500 x 375, although the drawing area was set to 250 x 345. The
            // test fixes both sizes, so changing the area or the stored size breaks it.
            Assert.Equal((500, 375), (image.Width, image.Height));
        });
    }
}
