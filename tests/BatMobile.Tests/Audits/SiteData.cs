using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.FormTemplates.Audit;
using BatMobile.Host.Platform;
using BatMobile.Modules;
using BatMobile.Modules.Tiles;
using BatMobile.Site;
using BatMobile.Site.Audit;
using BatMobile.Site.Audit.FormTemplates.Composition;
using BatMobile.Site.Audit.Plan;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Tile;
using BatMobile.Site.Decoupage.View;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using SolbeRia.Forms.Core.Fields;
using UglyToad.PdfPig.Writer;
using Xamarin.Forms;

namespace BatMobile.Tests.Audits
{
    /// <summary>
    /// A user signed in the app's own way (<see cref="Site.SiteData"/>) with one site, as a sync leaves it: the site, its
    /// root zone and a plan in that zone. Tests sign out after each test (<see cref="SignedInTests"/>).
    /// </summary>
    internal static class SiteData
    {
        public static async Task<(SiteModel Site, ZoneModel Zone, PlanModel Plan)> OpenAsync()
        {
            var d = await Site.SiteData.CreateAsync();
            var plan = await d.AddPartAsync<PlanModel>(d.Root, "Plan A");
            return (d.Site, d.Root, plan);
        }

        /// <summary>
        /// A site with a 200 x 100 plan (its PDF and a scale of 20 per metre, as a sync leaves them), the audit module with
        /// the forms named <paramref name="forms"/> (the first one active on the site) and, at <paramref name="element"/>, a
        /// point element of that form; audit tile → module → section → plan tile: the audit plan page, its plan drawn.
        /// </summary>
        public static async Task<(AuditPlanPage Page, AuditPlanViewModel Vm, AuditAccessService Service, AuditFormTemplate[] Forms)> OpenAuditPlanAsync(Point? element, params string[] forms)
        {
            var d = await Site.SiteData.CreateAsync();
            var plan = await d.AddPartAsync<PlanModel>(d.Root, "Plan A");
            var pdf = new PdfDocumentBuilder();
            pdf.AddPage(200, 100);
            plan.ReservesPlan.Photo = await PieceJointe.Create(new MemoryStream(pdf.Build()), "plan.pdf", plan.GetAttachmentKey("plan.pdf"));
            plan.ReservesPlan.PlanScale = 20;
            await plan.SaveForImport();
            var module = new AuditModule(d.Site.Id, AuditModule.GetDefaultAuditModuleId(d.Site.Id)) { IsDefault = true };
            await module.SaveForImport();
            var templates = forms.Select(n => new AuditFormTemplate(IdFactory.CreateId(typeof(AuditFormTemplate)))
            {
                Name = n, Color = "#FF0000", Fields = new List<IField>(), AuditFormTypes = new List<AuditFormType> { AuditFormType.Point }
            }).ToArray();
            foreach (var template in templates)
                await template.SaveForImport();
            var settings = new AuditFormTemplateSettings(d.Site.Id, IdFactory.CreateId(typeof(AuditFormTemplateSettings)));
            await settings.UpdateFormsAsync(module.Id, new[] { templates[0].Id });
            await settings.SaveForImport();
            var service = new AuditAccessService(module, null, d.Site.Id, (await AuditAccessor.GetCurrentAuditAsync(d.Site.Id, module.Id)).Id);
            if (element != null)
            {
                var stored = await service.CreateElementAsync(AuditFormType.Point, plan.Id, templates[0].Id);
                stored.PositionX = element.Value.X;
                stored.PositionY = element.Value.Y;
                await stored.SaveForImport();
            }

            // Read back as the app reads what a sync stored (the plan's matrices come back as identity).
            SerializationCache.Instance.Flush();
            await TapShownAsync("Site A");
            // The audit tile unfolds its module.
            await TapShownAsync("Audit");
            await TapShownAsync("Audit", exact: true);
            await TapShownAsync("Plan A");
            await AppTestHost.Until(() => Site.SiteData.CurrentPage is AuditPlanPage);
            var page = (AuditPlanPage)Site.SiteData.CurrentPage;
            var vm = (AuditPlanViewModel)page.ViewModel;
            await AppTestHost.Until(() => !vm.IsLoading && vm.AuditViewModel.IsLoaded && vm.AuditViewModel.Shapes.Count + vm.OutOfPlanElements.Count == (element == null ? 0 : 1));
            return (page, vm, service, templates);
        }

        /// <summary>
        /// A finger's tap on the first line that shows <paramref name="text"/> (among its texts; <paramref name="exact"/>:
        /// as its only text), once the screen shows it.
        /// </summary>
        public static async Task TapShownAsync(string text, bool exact = false)
        {
            bool Shows(ScreenLine l) => exact ? l.Text == text : (l.Text ?? "").Split(" | ").Contains(text);
            await AppTestHost.Until(() => HostScreen.Lines().Any(Shows));
            HostScreen.Tap(HostScreen.Lines().First(Shows).Number);
        }

        /// <summary>A finger's tap on the first line of the screen (the page or top popup) that shows <paramref name="text"/>.</summary>
        public static void Tap(string text, string kind = null) => HostScreen.Tap(HostScreen.Find(text, kind));
    }
}
