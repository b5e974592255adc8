using System.Collections.Generic;
using System.Linq;
using BatMobile.Database.Accessors;
using BatMobile.SDK.Controls;
using BatMobile.Site.NoteImport;
using BatMobile.Site.Plan;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Tests.Framework;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using BatMobile.Host.Platform;
using Xunit;

namespace BatMobile.Tests.Reserves
{
    public class NoteImportTests : SignedInTests
    {
        // The sign-in was offline, so the token exchange for the notes web app fails and the page opens without a token.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PickedNote_FillsTheNewReserveWithItsTextsAndPictures(bool longTap) => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync();
            var asked = new List<string>();
            using var server = FrameworkApp.Serve((r, b) => (200, "picture"), asked);
            string notes = server.Prefixes.Single() + "notes";
            AppTestHost.SettingsJson["NotesServicesDefaultHostApi"] = notes;
            NotePickerPopup.BrowsedToSite = false;
            var vm = (PlanViewModel)(await s.OpenPlanAsync()).ViewModel;

            // The menu's "import note", or a long tap on the plan at the page's point (0.5, 0.25) and the sheet's.
            ReserveSite.Answer(true, Wording.Business.importNote);
            if (longTap)
                HostScreen.Hold(HostScreen.Find("", "plan"), 100, 75);
            else
                ReserveSite.Tap(Wording.Business.importNote, "menu");
            ExtendedWebView web = null;
            await AppTestHost.Until(() => (web = PopupNavigation.Instance.PopupStack.OfType<NotePickerPopup>().SingleOrDefault()?.FindByName<ExtendedWebView>("webView"))?.Source != null);
            Assert.StartsWith($"{notes}?selectionmode=true&sourceId=space&chantierId={s.Site.Id}&language=", ((UrlWebViewSource)web.Source).Url);
            // What the page hands over, on the web view's line.
            HostScreen.Web(HostScreen.Find(notes, "web"), "{'accessToken':'A','note':{'title':'Fissure','content':[{'insert':'mur nord\\n'},{'insert':{'image':'" + server.Prefixes.Single() + "notes/img/p1.jpg'}}]}}");
            if (!longTap)
            {
                // A tap on the plan at the same point.
                await AppTestHost.Until(() => vm.IsInAddMode);
                HostScreen.TapAt(HostScreen.Find("", "plan"), 100, 75);
            }
            // The wizard's validate.
            await AppTestHost.Until(() => vm.CreationWizardOpened);
            ReserveSite.Tap(Wording.Skeleton.validate, "tap");
            await AppTestHost.Until(() => !vm.CreationWizardOpened);

            var saved = await ReserveSite.StoredAsync<ReserveOprModel>((await ReservesAccessor.GetReservesOprBySiteAsync(s.Site)).Single().Id);
            Assert.Equal(("Fissure", "Fissure\nmur nord"), (saved.Intitule, saved.Observations));
            Assert.Equal("p1.jpg", saved.Photos.Single().FileName);
            Assert.Contains("GET /notes/img/p1.jpg", asked);
        });
    }
}
