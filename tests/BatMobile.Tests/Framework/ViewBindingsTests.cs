/*
 * Builds real pages on a signed-in app and taps the views the pages create. This shows that each
 * view's bindings carry the view models' commands and contexts. The reserves test goes from the
 * list to the reserve form and back, then to the plan's information page and back, then into the
 * bulk edition popup. The scan test feeds a part link into the scanner view and expects the module
 * picker. Pages are found through Nav.CurrentPage, and popups through the top of the
 * Rg.Plugins.Popup stack.
 */
using System.Collections.Generic;
using System.Linq;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.FormTabs.Comments;
using BatMobile.Site.Reserve.ReservesList;
using BatMobile.Site.Reserve.ReservesList.BulkEdition;
using BatMobile.Skeleton.Framework;
using Rg.Plugins.Popup.Services;
using BatMobile.ResourceNavigation;
using BatMobile.Modules;
using BatMobile.Site.Plan.PlanInformation;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Skeleton.Save;
using ZXing.Net.Mobile.Forms;
using BatMobile.SDK.Controls;
using BatMobile.Tests.Reserves;
using Xamarin.Forms;
using Xunit;
using static BatMobile.Tests.Framework.FrameworkApp;

namespace BatMobile.Tests.Framework
{
    /// <summary>Views whose bindings write into their view models: the pages are built and keep the view models' commands.</summary>
    public class ViewBindingsTests : SignedInTests
    {
        /// <summary>
        /// One site with one reserve is created, so the list has exactly one row to tap and tick.
        /// </summary>
        [Fact]
        public void ReservesList_TheFormOpensFromARow_TheBulkEditionFromTheBar() => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync();
            await s.AddReserveAsync("Fissure", new Point(0.5, 0.5));

            var list = new ReservesListViewModel(s.Service, s.Site, s.Plan, null, null);
            await BatMobile.AppViewModel.Instance.NavigateAsync(new ReservesListPage(list, true));
            // The test waits for loading to end with the single reserve displayed, so the
            // templated row exists.
            await AppTestHost.Until(() => !list.IsLoading && list.DisplayedReserves.Count == 1);
            var rows = Views(Nav.CurrentPage).OfType<ListView>().Single();
            // The first templated cell of the page's only ListView is the row of the added
            // reserve.
            var row = ((ITemplatedItemsView<Cell>)rows).TemplatedItems[0];
            var page = (ReservesListPage)Nav.CurrentPage;

            // TapAsync taps the element whose bound Command is the list's open-in-form command, so
            // this tap only works if the row's binding carries that command.
            await TapAsync(row, b => b.Command == list.OpenReserveInFormCommand);
            await AppTestHost.Until(() => Nav.CurrentPage is ReserveFormPage);
            var comments = Views(Nav.CurrentPage).OfType<CommentsTabView>().Single();
            var chat = Views(comments).OfType<ChatBar>().Single();
            // The chat bar must hold the same command instance as the comments view model, which
            // shows the binding wrote into the control.
            Assert.Same(((CommentsTabViewModel)comments.BindingContext).ConfirmEditionCommand, chat.ConfirmEditionCommand);
            var formPage = (ReserveFormPage)Nav.CurrentPage;
            // The test goes back through the bar button bound to the form's go-back command, then
            // waits for the same list page instance.
            await TapAsync(Bar(formPage), b => b.Command == ((PageSkeletonViewModelBase)formPage.ViewModel).GoBackCommand);
            await AppTestHost.Until(() => Nav.CurrentPage == page);

            // The plan's information page (built with constructView false; the site's OBVOBEX module off) is bound to its view model.
            var modules = await ApplicationModules.GetInstanceAsync();
            modules.SetSettings(new ModuleSettings(ApplicationModule.OBVOBEX) { State = ModuleState.Disabled });
            await modules.SaveForImport();
            // This overflow item opens the plan's information page, which the next line waits for.
            await TapOverflowItemAsync(page, "\uF30F");
            await AppTestHost.Until(() => Nav.CurrentPage is PlanInformationPage);
            var info = (PlanInformationPage)Nav.CurrentPage;
            // The page's binding context must be its own view model instance, and its bar must be
            // visible.
            Assert.Same(info.ViewModel, info.BindingContext);
            Assert.True(Bar(info).IsVisible);
            await TapAsync(Bar(info), b => b.Command == ((PageSkeletonViewModelBase)info.ViewModel).GoBackCommand);
            await AppTestHost.Until(() => Nav.CurrentPage == page);

            // The bulk edition: its overflow item, the row's tick, the bar's validate item.
            await TapOverflowItemAsync(page, "\uF044");
            // The checkbox is ticked on the row itself, the way the user would, before the bar's
            // validate item is tapped.
            Views(row).OfType<CheckBox>().Single().IsChecked = true;
            // The bar item is matched by the glyph text of its SkeletonToolBarItem context.
            await TapAsync(Bar(page), b => (b.BindingContext as SkeletonToolBarItem)?.Text == "\uF00C");
            await AppTestHost.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is ReservesBulkEditionPopup);
            ((ReservesBulkEditionPopup)PopupNavigation.Instance.PopupStack.Last()).CloseCommand.Execute(null);
            await AppTestHost.Until(() => !PopupNavigation.Instance.PopupStack.Any());
        });

        /// <summary>A part's link scanned from the sites page's overflow item opens the module picker.</summary>
        [Fact]
        public void ScannedPartLink_OpensTheModulePicker() => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync();
            var states = await SerializedSiteStates.GetInstanceAsync();
            // The site's state is saved as synchronized before the scan.
            states.SetState(s.Site.Id, SynchronizationState.Synchronized);
            await states.SaveForImport();
            var sites = (PageSkeleton)Nav.CurrentPage;

            await TapOverflowItemAsync(sites, "\uF029");
            await AppTestHost.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is QRCodeScannerPopup);
            // The scan result is raised on the scanner view with a part link built from the
            // created site and plan ids.
            Views(PopupNavigation.Instance.PopupStack.Last()).OfType<ZXingScannerView>().Single().RaiseScanResult(new ZXing.Result($"batmobile://partnavigation?rootId={s.Site.Id}&partId={s.Plan.Id}", null, null, ZXing.BarcodeFormat.QR_CODE));
            await AppTestHost.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is ModulePickerPopup);
            var picker = (ModulePickerPopup)PopupNavigation.Instance.PopupStack.Last();
            var vm = (ModulePickerViewModel)picker.BindingContext;
            // At least one content button in the picker must be bound to the view model's
            // module-visibility switch command.
            Assert.Contains(Views(picker).OfType<SolbeRia.XForms.SDK.Controls.Buttons.ContentButton>(), b => b.Command == vm.SwitchOprModulesVisibilityCommand);
            picker.CloseCommand.Execute(null);
            await AppTestHost.Until(() => !PopupNavigation.Instance.PopupStack.Any());
        });
    }
}
