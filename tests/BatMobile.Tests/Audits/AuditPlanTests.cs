using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.Site.Audit;
using BatMobile.Site.Audit.Elements;
using BatMobile.Site.Audit.Elements.Copy;
using BatMobile.Site.Audit.Elements.Edition;
using BatMobile.Site.Audit.Elements.ElementsList;
using BatMobile.Site.Audit.Elements.ViewModel;
using BatMobile.Site.Audit.Plan;
using BatMobile.Site.Audit.Viewer;
using BatMobile.Site.Plan.Mesure;
using BatMobile.FormTemplates.Audit;
using BatMobile.Host.Platform;
using BatMobile.SDK.Controls.Notification;
using SkiaSharp;
using SolbeRia.XForms.PdfViewer;
using Xamarin.Forms;
using Xunit;
using static BatMobile.Tests.Audits.SiteData;

namespace BatMobile.Tests.Audits
{
    public class AuditPlanTests : SignedInTests
    {
        /// <summary>A tap on the screen's plan (or drawing canvas) at (x, y) of its page (of the canvas).</summary>
        static void TapAt(string kind, double x, double y) => HostScreen.TapAt(HostScreen.Lines().Single(l => l.Kind == kind).Number, x, y);

        /// <summary>The tool sheet's row of <paramref name="type"/> → the form "Cracks" chosen: the canvas creates an element.</summary>
        static async Task StartCreatingAsync(AuditCanvasViewModel canvas, AuditFormType type)
        {
            Tap(type.TypeToString(), "row");
            await AppTestHost.Until(() => HostScreen.CurrentPage() is AuditFormSelectionPopup && HostScreen.Lines().Any(l => l.Text == "Cracks"));
            Tap("Cracks", "row");
            await AppTestHost.Until(() => canvas.IsCreating);
        }

        /// <summary>The elements saved on the page's plan.</summary>
        static async Task<AuditElementBase[]> SavedAsync(AuditPlanViewModel vm, AuditAccessService service) =>
            (await AuditAccessor.GetElementsByPartAsync(vm.Plan.Id, service.Module.Id, service.AuditId)).ToArray();

        /// <summary>
        /// Tool sheet "point" → the form chosen → a tap on the 200 x 100 plan → validate in the edit bar → the element's
        /// form checked in its navigation bar: the element is saved at the tapped point.
        /// </summary>
        [Fact]
        public void PointElementDrawnOnThePlanIsSaved() => AppTestHost.Run(async () =>
        {
            var (page, vm, service, _) = await OpenAuditPlanAsync(null, "Cracks");
            await StartCreatingAsync(vm.AuditViewModel, AuditFormType.Point);

            TapAt("plan", 50, 50);
            Tap(Wording.Skeleton.validate, "button");
            await AppTestHost.Until(() => Site.SiteData.CurrentPage is AuditElementFormPage form && !form.ViewModel.IsLoading);
            Tap("<f00c>", "tap");
            await AppTestHost.Until(() => Site.SiteData.CurrentPage == page && !vm.IsLoading);

            var saved = Assert.Single(await SavedAsync(vm, service));
            Assert.Equal((1, 0.25, 0.5, false), (saved.Number, saved.PositionX, saved.PositionY, saved.GetIsOutOfPlan(vm.Plan)));
            Assert.DoesNotContain(HostScreen.Lines(), l => l.Text == Wording.Skeleton.validate);
        });

        /// <summary>
        /// The form made for surfaces too; tool sheet "surface" → the form chosen → three taps on the plan, its first corner touched again on the canvas
        /// (closing it) → validate → the form checked: touched by its label on the plan, the saved surface's tooltip opens its form.
        /// </summary>
        [Fact]
        public void SurfaceValidatedOpensItsFormFromThePlan() => AppTestHost.Run(async () =>
        {
            var (page, vm, service, forms) = await OpenAuditPlanAsync(null, "Cracks");
            forms[0].AuditFormTypes.Add(AuditFormType.Surface);
            await forms[0].SaveForImport();
            var canvas = vm.AuditViewModel;
            await StartCreatingAsync(canvas, AuditFormType.Surface);
            TapAt("plan", 20, 20);
            TapAt("plan", 120, 20);
            TapAt("plan", 120, 80);
            // The canvas takes pixels: the point of the view where the plan shows (20, 20), times the density.
            var density = Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Density;
            var plan = (DocumentView)HostScreen.Lines().Single(l => l.Kind == "plan").View;
            plan.TransformPosition(20 / plan.DocumentSize.Width, 20 / plan.DocumentSize.Height, out double x, out double y);
            TapAt("canvas", x * density, y * density);
            Tap(Wording.Skeleton.validate, "button");
            await AppTestHost.Until(() => Site.SiteData.CurrentPage is AuditElementFormPage form && !form.ViewModel.IsLoading);
            Tap("<f00c>", "tap");
            await AppTestHost.Until(() => Site.SiteData.CurrentPage == page && !vm.IsLoading && canvas.Shapes.Count == 1);

            var saved = Assert.IsType<SurfaceAuditElement>(Assert.Single(await SavedAsync(vm, service)));
            Assert.Equal(3, saved.Points.Count);
            var pastille = canvas.Shapes.Single().MatrixedPastillePoint;
            TapAt("canvas", pastille.X, pastille.Y);
            await AppTestHost.Until(() => HostScreen.Lines().Any(l => l.Kind == "tap" && l.Text == "<f15c>"));
            Tap("<f15c>", "tap");
            await AppTestHost.Until(() => Site.SiteData.CurrentPage is AuditElementFormPage form && !form.ViewModel.IsLoading);
            Assert.Equal(saved.Id, ((AuditElementFormViewModel)((AuditElementFormPage)Site.SiteData.CurrentPage).ViewModel).OriginalModel.Id);
        });

        /// <summary>
        /// An element on the plan touched on the canvas → edit in its tooltip → off the plan in the edit bar: saved off
        /// the plan, it leaves the canvas and shows in the off-plan strip; copied there and pasted on the plan.
        /// </summary>
        [Fact]
        public void ElementPutOffThePlanShowsInTheStrip() => AppTestHost.Run(async () =>
        {
            var (page, vm, service, _) = await OpenAuditPlanAsync(new Point(0.25, 0.5), "Cracks");
            var canvas = vm.AuditViewModel;
            var pastille = canvas.Shapes.Single().MatrixedPastillePoint;
            TapAt("canvas", pastille.X, pastille.Y);
            // The element's tooltip shows; its pencil edits it.
            await AppTestHost.Until(() => HostScreen.Lines().Any(l => l.Kind == "tap" && l.Text == "<f304>"));
            Tap("<f304>", "tap");
            await AppTestHost.Until(() => canvas.IsEditing);

            Tap("\u2197", "button");
            var strip = page.FindByName<StackLayout>("outOfPlanStack");
            await AppTestHost.Until(() => strip.Children.Count == 1);

            var saved = Assert.Single(await SavedAsync(vm, service));
            Assert.True(saved.GetIsOutOfPlan(vm.Plan));
            Assert.Equal(saved.Id, ((AuditElementPlanItemViewModel)strip.Children[0].BindingContext).Model.Id);
            Assert.Empty(canvas.Shapes);

            // Copied from its tooltip in the strip, pasted by a long tap on the plan: a second element, there, with its form.
            HostScreen.Tap(HostScreen.Lines().Single(l => l.View == strip.Children[0]).Number);
            await AppTestHost.Until(() => HostScreen.Lines().Any(l => l.Kind == "tap" && l.Text == "<f0c5>"));
            Tap("<f0c5>", "tap");
            await AppTestHost.Until(() => HostScreen.CurrentPage() is NotificationPopup);
            HostScreen.Back();
            await AppTestHost.Until(() => HostScreen.CurrentPage() == page);
            HostScreen.Hold(HostScreen.Lines().Single(l => l.Kind == "plan").Number, 150, 50);
            await TapShownAsync(Wording.Skeleton.paste);
            await AppTestHost.Until(() => HostScreen.CurrentPage() is AuditElementsCacheSelector);
            await TapShownAsync("Cracks");
            await AppTestHost.Until(() => canvas.Shapes.Count == 1);
            var pasted = (await SavedAsync(vm, service)).Single(e => e.Id != saved.Id);
            Assert.Equal((2, 0.75, 0.5, saved.AuditFormTemplateId), (pasted.Number, pasted.PositionX, pasted.PositionY, pasted.AuditFormTemplateId));
        });

        /// <summary>
        /// On the audit plan: its bar's list → searched on screen for the second form's name → the list's plan item: the
        /// new plan shows the matching element only.
        /// </summary>
        [Fact]
        public void SearchCarriedFromTheListShowsTheMatchingElementsOnly() => AppTestHost.Run(async () =>
        {
            var (page, vm, service, forms) = await OpenAuditPlanAsync(new Point(0.25, 0.5), "Cracks", "Leaks");
            var leak = await service.CreateElementAsync(AuditFormType.Point, vm.Plan.Id, forms[1].Id);
            (leak.PositionX, leak.PositionY) = (0.75, 0.5);
            await leak.SaveForImport();
            Tap(Wording.Business.goToList, "tool");
            await AppTestHost.Until(() => Site.SiteData.CurrentPage is AuditElementsListPage list && ((AuditElementsListViewModel)list.ViewModel).DisplayedElements?.Count == 2);
            var listVm = (AuditElementsListViewModel)((AuditElementsListPage)Site.SiteData.CurrentPage).ViewModel;
            Tap("<f002>", "tap");
            await AppTestHost.Until(() => HostScreen.Lines().Any(l => l.Kind == "search"));
            HostScreen.Type(HostScreen.Find("", "search"), "Leaks");
            await AppTestHost.Until(() => listVm.DisplayedElements.Count == 1);

            Tap("<f279>", "tool");
            await AppTestHost.Until(() => Site.SiteData.CurrentPage is AuditPlanPage plan && plan != page && !plan.ViewModel.IsLoading && ((AuditPlanViewModel)plan.ViewModel).AuditViewModel.IsLoaded);
            var searched = ((AuditPlanViewModel)((AuditPlanPage)Site.SiteData.CurrentPage).ViewModel).AuditViewModel;
            await AppTestHost.Until(() => searched.Shapes.Count > 0);
            Assert.Equal(leak.Id, Assert.Single(searched.Shapes).Model.Id);
        });

        /// <summary>
        /// On the audit plan: the legend from the menu; tool sheet "measure distance" → two taps on the plan 100 points apart (5 m at 20 per metre)
        /// → the edit bar closes the measure, which saves nothing.
        /// </summary>
        [Fact]
        public void DistanceIsMeasuredOnThePlan() => AppTestHost.Run(async () =>
        {
            var (page, vm, service, _) = await OpenAuditPlanAsync(null, "Cracks");
            var canvas = vm.AuditViewModel;
            // The menu's legend shows the legend popup, which the back button closes.
            Tap(Wording.Skeleton.legend, "menu");
            await AppTestHost.Until(() => HostScreen.CurrentPage() is AuditPlanLegendPopup);
            HostScreen.Back();
            await AppTestHost.Until(() => HostScreen.CurrentPage() == page);
            Tap(Wording.Business.measureDistance, "button");
            await AppTestHost.Until(() => canvas.IsMeasuring);

            TapAt("plan", 20, 50);
            TapAt("plan", 120, 50);
            Assert.Equal(5, ((AuditCanvasMeterElementViewModel)canvas.SelectedShape).Distance, 6);
            Tap(Wording.Skeleton.closeButton, "button");
            await AppTestHost.Until(() => !canvas.IsMeasuring);

            Assert.DoesNotContain(HostScreen.Lines(), l => l.Text == Wording.Skeleton.closeButton);
            Assert.Empty(canvas.Shapes);
            Assert.Empty(await SavedAsync(vm, service));
        });

        /// <summary>Rules: a surface takes no point that makes its outline cross itself, and a moved point stays on the plan.</summary>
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
