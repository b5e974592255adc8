/*
 * Two screen-driven tests of the audit elements list. Each builds a site with one plan and a saved
 * default audit module, then opens the list through OpenListAsync by tapping the site's tile, the
 * audit tile, the audit's section and the list tool. The first test opens the number filter on a
 * list with no element. The second filters two elements down to one and asks for a report from a
 * local server. It then checks the request body and that the returned pipeline is stored. The base
 * class signs out after each test, so every test starts from the sign-in state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.Export.Options;
using BatMobile.Host.Platform;
using BatMobile.FormTemplates.Audit;
using BatMobile.Modules;
using BatMobile.Modules.Tiles;
using BatMobile.SDK.Controls.Notification;
using BatMobile.Site.Audit;
using BatMobile.Site.Audit.Elements;
using BatMobile.Site.Audit.Elements.ElementsList;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.View;
using BatMobile.Skeleton.Save;
using BatMobile.Tests.Framework;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using Xunit;

namespace BatMobile.Tests.Audits
{
    public class AuditReportTests : SignedInTests
    {
        /// <summary>An audit with no element yet → its list → the filters' number: the range filter loads (its upper bound 0).</summary>
        [Fact]
        public void NumberFilterOfAnEmptyListLoads() => AppTestHost.Run(async () =>
        {
            var d = await Site.SiteData.CreateAsync();
            await d.AddPartAsync<PlanModel>(d.Root, "Plan A");
            // The audit module is saved before the list is opened, with the default module id and
            // IsDefault set.
            await new AuditModule(d.Site.Id, AuditModule.GetDefaultAuditModuleId(d.Site.Id)) { IsDefault = true }.SaveForImport();

            var list = await OpenListAsync();
            // The test waits for DisplayedElements to be non-null rather than for a count, since
            // an empty list that has loaded still has zero items.
            await AppTestHost.Until(() => !list.IsLoading && list.DisplayedElements != null);
            SiteData.Tap("<e17c>", "tool");
            await SiteData.TapShownAsync(Wording.Skeleton.numberUppercase);
            BatMobile.SDK.Controls.Filters.Filter.RangeFilterViewModel range = null;
            // The assignment inside the condition keeps the range filter view model once the page
            // on top has one as its binding context.
            await AppTestHost.Until(() => (range = HostScreen.CurrentPage().BindingContext as BatMobile.SDK.Controls.Filters.Filter.RangeFilterViewModel) != null);

            await AppTestHost.Until(() => range.IsLoaded && !range.IsLoading);
            // With no element to take a number from, the upper bound reads "0".
            Assert.Equal("0", range.ToValue);
        });

        /// <summary>Audit tile → section → list: the form title's filter keeps one element; the report asked for sends its options (the shown form's columns, the options picked on screen) and the pipeline lands in the inbox.</summary>
        [Fact]
        public void ListFiltersElementsAndReportRequestIsSent() => AppTestHost.Run(async () =>
        {
            var d = await Site.SiteData.CreateAsync();
            var plan = await d.AddPartAsync<PlanModel>(d.Root, "Plan A");
            var module = new AuditModule(d.Site.Id, AuditModule.GetDefaultAuditModuleId(d.Site.Id)) { IsDefault = true };
            await module.SaveForImport();
            // The service works on the module's current audit, which is read after the module is
            // saved, so the elements go to the audit the list shows.
            var service = new AuditAccessService(module, null, d.Site.Id, (await AuditAccessor.GetCurrentAuditAsync(d.Site.Id, module.Id)).Id);
            // Two forms get one point element each on the plan, so the unfiltered list holds two
            // elements.
            var forms = new[] { "Cracks", "Leaks" }.Select(n => new AuditFormTemplate(IdFactory.CreateId(typeof(AuditFormTemplate))) { Name = n, Color = "#FF0000" }).ToList();
            foreach (var form in forms)
            {
                await form.SaveForImport();
                await (await service.CreateElementAsync(AuditFormType.Point, plan.Id, form.Id)).SaveForImport();
            }

            var list = await OpenListAsync();
            await AppTestHost.Until(() => !list.IsLoading && list.DisplayedElements?.Count == 2);
            // The filters' form title: "Cracks" unticked, the drawers left by their arrows.
            SiteData.Tap("<e17c>", "tool");
            await SiteData.TapShownAsync(Wording.Audit.formTitle);
            await AppTestHost.Until(() => HostScreen.Lines().Any(l => l.Kind == "row" && l.Text == "Cracks"));
            // SkipWhile moves to the "Cracks" row, and the first checkbox line after it in screen
            // order is that row's box.
            HostScreen.Tap(HostScreen.Lines().SkipWhile(l => l.Kind != "row" || l.Text != "Cracks").First(l => l.Kind == "checkbox").Number);
            // Two drawers are stacked. Each back arrow is tapped only after the page on top has
            // changed, so that the next tap reaches the drawer beneath.
            for (int i = 0; i < 2; i++)
            {
                var drawer = HostScreen.CurrentPage();
                SiteData.Tap("<f060>", "tap");
                await AppTestHost.Until(() => HostScreen.CurrentPage() != drawer);
            }
            await AppTestHost.Until(() => !list.IsLoading && list.DisplayedElements.Count == 1);

            var asked = new List<string>();
            string sent = null;
            // Requests other than PUT get the token reply. The PUT's body is kept in sent and is
            // answered with a pipeline whose id is "pipe1". The asked list collects each request's
            // method and path.
            using var server = FrameworkApp.Serve((request, body) =>
            {
                if (request.HttpMethod != "PUT")
                    return (200, "{\"access_token\":\"access\",\"refresh_token\":\"refresh\"}");
                sent = body;
                return (200, "{\"_id\":\"pipe1\",\"Name\":\"Audit\",\"Options\":{\"$type\":\"AuditExportsOptionsDto\"},\"Jobs\":[]}");
            }, asked);
            // The server is reached now: as an online sign-in leaves them, the sign-in and web services point at it.
            AppTestHost.SignedInOnlineAt((string)AppTestHost.SettingsJson["DefaultHostApi"]);
            SiteData.Tap(Wording.Business.report, "menu");
            AuditElementsExportOptionsPopup popup = null;
            await AppTestHost.Until(() => (popup = HostScreen.CurrentPage() as AuditElementsExportOptionsPopup) != null);
            var options = (AuditElementsExportOptionsViewModel)popup.BindingContext;
            // CanExport is awaited as well as the load, because tapping OK before then would send
            // nothing.
            await AppTestHost.Until(() => !options.IsLoading && options.CanExport);
            // Options picked by their tiles: Word left out, landscape, three photos, the table in lines.
            foreach (var option in new[] { Wording.Business.reportWord, Wording.Business.orientationLandscape, "3", Wording.Business.reportTableOrientationLines })
                SiteData.Tap(option, "row");
            SiteData.Tap("OK", "button");
            // The options popup stays open (and the export waits for it) unless the request succeeds.
            await AppTestHost.Until(() => sent != null && !PopupNavigation.Instance.PopupStack.Contains(popup) && !list.IsLoading);

            Assert.Contains($"PUT /webservices/exportservices/audit/{d.Site.Id}/{module.Id}", asked);
            var exportOptions = JObject.Parse(sent)["ExportOptions"];
            // Only the form left after filtering, "Leaks", is a column, so the filter carries
            // through to the report options.
            Assert.Equal(new[] { forms[1].Id }, ((JObject)exportOptions["Columns"]).Properties().Select(p => p.Name));
            Assert.Equal((true, 3, TableOrientation.Lines), ((bool)exportOptions["IsLandscape"], (int)exportOptions["PhotoCount"], exportOptions["TableOrientation"].ToObject<TableOrientation>()));
            Assert.Equal(new[] { ReportFileFormat.PDF }, JObject.Parse(sent)["Formats"].ToObject<ReportFileFormat[]>());
            Assert.DoesNotContain(popup, PopupNavigation.Instance.PopupStack);
            Assert.Contains(PopupNavigation.Instance.PopupStack, p => p is NotificationPopup);
            // The pipeline returned by the PUT is looked up by that reply's id, which shows the
            // reply was stored.
            Assert.NotNull(await LazySerialization.GetAsync<BatMobile.Site.Audit.Elements.Jobs.AuditElementsExportPipeline>("pipe1"));
        });

        /// <summary>The audit's list, opened on screen: site A's tile, its audit tile, the audit's section, the list's tool.</summary>
        static async Task<AuditElementsListViewModel> OpenListAsync()
        {
            await SiteData.TapShownAsync("Site A");
            await SiteData.TapShownAsync("Audit");
            // The third tap asks for an exact match on "Audit".
            await SiteData.TapShownAsync("Audit", exact: true);
            await AppTestHost.Until(() => Site.SiteData.CurrentPage is SectionPage section && !section.ViewModel.IsLoading);
            SiteData.Tap(Wording.Business.goToList, "tool");
            await AppTestHost.Until(() => Site.SiteData.CurrentPage is AuditElementsListPage);
            return (AuditElementsListViewModel)((AuditElementsListPage)Site.SiteData.CurrentPage).ViewModel;
        }
    }
}
