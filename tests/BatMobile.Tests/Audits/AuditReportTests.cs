using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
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
        /// <summary>G3: audit tile → section → list: a search keeps one element; the report asked for sends its options (the shown form's columns) and the pipeline lands in the inbox.</summary>
        [Fact]
        public void ListSearchesElementsAndReportRequestIsSent() => AppTestHost.Run(async () =>
        {
            var d = await Site.SiteData.CreateAsync();
            var plan = await d.AddPartAsync<PlanModel>(d.Root, "Plan A");
            var module = new AuditModule(d.Site.Id, AuditModule.GetDefaultAuditModuleId(d.Site.Id)) { IsDefault = true };
            await module.SaveForImport();
            var service = new AuditAccessService(module, null, d.Site.Id, (await AuditAccessor.GetCurrentAuditAsync(d.Site.Id, module.Id)).Id);
            var forms = new[] { "Cracks", "Leaks" }.Select(n => new AuditFormTemplate(IdFactory.CreateId(typeof(AuditFormTemplate))) { Name = n, Color = "#FF0000" }).ToList();
            foreach (var form in forms)
            {
                await form.SaveForImport();
                await (await service.CreateElementAsync(AuditFormType.Point, plan.Id, form.Id)).SaveForImport();
            }

            await new BatMobile.Site.SiteTileViewModel(d.Site).OpenSiteAsync();
            var home = (MultiModulesViewModel)((MultiModulesPage)Site.SiteData.CurrentPage).ViewModel;
            await AppTestHost.Until(() => !home.IsLoading);
            var audit = home.Modules.OfType<ApplicationModuleExpandableTileViewModel>().Single(m => m.Model.Module == ApplicationModule.Audit);
            await audit.SousModules.OfType<OpenableSousModuleViewModel>().Single().OpenCommand.ExecuteAsync();
            var section = (AuditSectionViewModel)((SectionPage)Site.SiteData.CurrentPage).ViewModel;
            await AppTestHost.Until(() => !section.IsLoading);
            await section.SwitchToElementsCommand.ExecuteAsync();
            var list = (AuditElementsListViewModel)((AuditElementsListPage)Site.SiteData.CurrentPage).ViewModel;
            await AppTestHost.Until(() => !list.IsLoading && list.DisplayedElements?.Count == 2);
            list.SearchViewModel.SearchWord = "Leaks";
            await list.SearchViewModel.SearchCommand.ExecuteAsync();
            Assert.Equal(1, list.DisplayedElements.Count);

            var asked = new List<string>();
            string sent = null;
            using var server = FrameworkApp.Serve((request, body) =>
            {
                if (request.HttpMethod != "PUT")
                    return (200, "{\"access_token\":\"access\",\"refresh_token\":\"refresh\"}");
                sent = body;
                return (200, "{\"_id\":\"pipe1\",\"Name\":\"Audit\",\"Options\":{\"$type\":\"AuditExportsOptionsDto\"},\"Jobs\":[]}");
            }, asked);
            // The server is reached now: as an online sign-in leaves them, the sign-in and web services point at it.
            AppTestHost.SignedInOnlineAt((string)AppTestHost.SettingsJson["DefaultHostApi"]);
            var exporting = list.ExportAuditReportCommand.ExecuteAsync();
            AuditElementsExportOptionsPopup popup = null;
            await AppTestHost.Until(() => (popup = PopupNavigation.Instance.PopupStack.OfType<AuditElementsExportOptionsPopup>().FirstOrDefault()) != null);
            var options = (AuditElementsExportOptionsViewModel)popup.BindingContext;
            await AppTestHost.Until(() => !options.IsLoading && options.CanExport);
            await options.ExportCommand.ExecuteAsync();
            // The options popup stays open (and the export waits for it) unless the request succeeds.
            await AppTestHost.Until(() => exporting.IsCompleted);
            Assert.False(list.IsLoading);

            Assert.Contains($"PUT /webservices/exportservices/audit/{d.Site.Id}/{module.Id}", asked);
            Assert.Equal(new[] { forms[1].Id }, ((JObject)JObject.Parse(sent)["ExportOptions"]["Columns"]).Properties().Select(p => p.Name));
            Assert.DoesNotContain(popup, PopupNavigation.Instance.PopupStack);
            Assert.Contains(PopupNavigation.Instance.PopupStack, p => p is NotificationPopup);
            Assert.NotNull(await LazySerialization.GetAsync<BatMobile.Site.Audit.Elements.Jobs.AuditElementsExportPipeline>("pipe1"));
        });
    }
}
