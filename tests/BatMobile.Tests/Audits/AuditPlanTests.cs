using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.FormTemplates.Audit;
using BatMobile.Site.Audit;
using BatMobile.Site.Audit.Elements;
using BatMobile.Site.Audit.Elements.ViewModel;
using BatMobile.Site.Audit.Plan;
using BatMobile.Site.Audit.Viewer;
using BatMobile.Site.Plan.Mesure;
using BatMobile.Skeleton.Save;
using SkiaSharp;
using SolbeRia.XForms.PdfViewer;
using Xamarin.Forms;
using Xunit;

namespace BatMobile.Tests.Audits
{
    public class AuditPlanTests : SignedInTests
    {
        /// <summary>G1: an element pasted on the audit layer at a plan point is saved there, on the plan, for its audit.</summary>
        [Fact]
        public void ElementPlacedOnTheAuditLayerIsSavedAtItsPoint() => AppTestHost.Run(async () =>
        {
            var (site, _, plan) = await SiteData.OpenAsync();
            var module = new AuditModule(site.Id, AuditModule.GetDefaultAuditModuleId(site.Id)) { IsDefault = true };
            var template = new AuditFormTemplate(IdFactory.CreateId(typeof(AuditFormTemplate))) { Name = "Cracks", Color = "#FF0000" };
            await template.SaveForImport();
            var service = new AuditAccessService(module, null, site.Id, "audit1");
            var layer = new AuditPlanViewModel(site, plan, service).AuditViewModel;
            var element = await service.CreateElementAsync(AuditFormType.Point, plan.Id, template.Id);

            var created = layer.CreateElementAsync(element, isCreatingFromCopy: true, point: new Point(0.25, 1.5));
            while (!layer.CanValidateEdition && !created.IsCompleted)
            {
                await Task.Delay(10);
            }
            await layer.ValidateCommand.ExecuteAsync();

            Assert.True(await created);
            var saved = Assert.Single(await AuditAccessor.GetElementsByPartAsync(plan.Id, module.Id, "audit1"));
            Assert.Equal((1, 0.25, 1.0, false), (saved.Number, saved.PositionX, saved.PositionY, saved.GetIsOutOfPlan(plan)));
        });

        /// <summary>G1 rules: a surface takes no point that makes its outline cross itself, and a moved point stays on the plan.</summary>
        [Fact]
        public void SurfaceStaysAValidPolygonWithinThePlan() => AppTestHost.Run(async () =>
        {
            var (site, _, plan) = await SiteData.OpenAsync();
            var service = new AuditAccessService(new AuditModule(site.Id, "AuditModule_1"), null, site.Id, "audit1");
            var element = (SurfaceAuditElement)await service.CreateElementAsync(AuditFormType.Surface, plan.Id, "template");
            var item = new AuditSurfaceElementItemViewModel(element);
            item.LoadEventHandlers();
            var surface = new AuditCanvasSurfaceElementViewModel(item, new PlanTransformationMatrix { Width = 1000, Height = 1000 }, SKMatrix.MakeIdentity(),
                new MeasureUnitViewModel(MeasureUnit.Meter), 100, new Size(1000, 1000));

            Assert.True(surface.AddPoint(0, 0) & surface.AddPoint(1, 0) & surface.AddPoint(1, 1));
            Assert.False(surface.AddPoint(0.5, -0.5));
            Assert.True(surface.AddPoint(0, 1));
            Assert.False(surface.MoveSinglePoint(3, new Point(0.5, -1)));
            Assert.True(surface.MoveSinglePoint(2, new Point(0.5, 3)));

            Assert.Equal(new[] { new Point(0, 0), new Point(1, 0), new Point(0.5, 1), new Point(0, 1) }, element.Points);
        });
    }
}
