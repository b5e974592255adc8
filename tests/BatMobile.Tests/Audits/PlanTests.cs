using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Modules;
using BatMobile.Site;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Plan;
using BatMobile.Site.Plan.Mesure;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using SkiaSharp;
using SolbeRia.XForms.PdfViewer;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xunit;

namespace BatMobile.Tests.Audits
{
    public class PlanTests : SignedInTests
    {
        /// <summary>The plan as a sync leaves it: its PDF in the resource cache, saved, then read back from the database.</summary>
        static async Task<(SiteModel, PlanViewModel, OprReserveAccessService)> OpenPlanAsync(params Point?[] reserves)
        {
            var (site, _, plan) = await SiteData.OpenAsync();
            plan.ReservesPlan.Photo = await PieceJointe.Create(new MemoryStream(Encoding.ASCII.GetBytes("%PDF-1.4")), "plan.pdf", plan.GetAttachmentKey("plan.pdf"));
            await plan.SaveForImport();
            var service = new OprReserveAccessService(new ModuleContext());
            foreach (var position in reserves)
            {
                var reserve = await service.CreateTypedReserveAsync(site, plan.Id);
                await reserve.SetPositionAsync(position);
                await reserve.SaveForImport();
            }
            SerializationCache.Instance.Flush();
            var vm = new PlanViewModel(site, await plan.Id.GetAsync<PlanModel>(), service);
            // What the page's PDF view hands over: a 1000 x 500 document drawn at that size.
            vm.PDFInfosExporter = new PdfInfosExporter(() => default, () => 1, () => default, () => new Size(1000, 500), () => new Size(1000, 500), () => null);
            await vm.InitAsync(null);
            return (site, vm, service);
        }

        /// <summary>The plan opens with its PDF, its reserves on the plan as pins and the others off the plan.</summary>
        [Fact]
        public void PlanShowsItsPinsAndOffPlanReserves() => AppTestHost.Run(async () =>
        {
            var (_, vm, _) = await OpenPlanAsync(new Point(0.25, 0.5), null);
            await vm.DisplayElementsAsync(CancellationToken.None);

            Assert.False(vm.PlanError);
            Assert.NotNull(vm.PlanSource);
            var pin = Assert.Single(vm.LocalizedReserves);
            Assert.Equal(new Point(0.25, 0.5), await ((ReserveOprModel)pin.Model).GetPositionAsync());
            Assert.Single(vm.OffPlanReserves);
        });

        /// <summary>The scale set on a plan is saved on it; distances and areas follow it, with undo and clear.</summary>
        [Fact]
        public void MeasuresFollowTheScaleSavedOnThePlan() => AppTestHost.Run(async () =>
        {
            var (_, vm, _) = await OpenPlanAsync();
            var measure = vm.MeasureViewModel;
            measure.SetMatrix(new PlanTransformationMatrix { Width = 1000, Height = 500 });
            // The plan has no scale: measure mode asks to set one; the user says yes and edits it.
            await vm.OpenMeasureModeCommand.ExecuteAsync(MeasureType.Polyline);
            Assert.True(measure.IsInEditScaleMode);
            // The scale line spans 200 px of the plan; the user says it is 4 m long.
            measure.EditPlanScaleViewModel.ScaleValue = 4;
            await measure.ValidateScaleCommand.ExecuteAsync();
            SerializationCache.Instance.Flush();
            Assert.Equal(50, (await vm.Plan.Id.GetAsync<PlanModel>()).ActualPlanScale);

            var line = (MeasureMeterElementViewModel)measure.MeasureShape;
            foreach (var p in new[] { new SKPoint(0.1f, 0.2f), new SKPoint(0.4f, 0.2f), new SKPoint(0.4f, 0.6f) })
                measure.HandleSingleTapped(p);
            Assert.Equal(10, line.Distance);
            measure.UndoActionCommand.Execute(null);
            Assert.Equal(6, line.Distance);
            measure.ClearCommand.Execute(null);
            Assert.Empty(line.Points);
            Assert.False(measure.CanUndoAction);

            measure.CreateElementFromTypeAsync(MeasureType.Surface);
            var surface = (MeasureSurfaceElementViewModel)measure.MeasureShape;
            foreach (var p in new[] { new SKPoint(0.1f, 0.2f), new SKPoint(0.4f, 0.2f), new SKPoint(0.4f, 0.6f), new SKPoint(0.1f, 0.6f) })
                measure.HandleSingleTapped(p);
            // A tap on the first point closes the outline.
            await measure.HandleTouchReleased(new SKPoint(100f.ToPhysicalPixel(), 100f.ToPhysicalPixel()), false);
            Assert.True(surface.IsCompleted);
            Assert.Equal(24, surface.Surface);
        });

        /// <summary>A sync that brings the server's copy of the plan (no scale in it) keeps the scale the user set.</summary>
        [Fact]
        public void ScaleSetOnThePlanOutlivesTheServerCopy() => AppTestHost.Run(async () =>
        {
            var (site, vm, _) = await OpenPlanAsync();
            var measure = vm.MeasureViewModel;
            measure.SetMatrix(new PlanTransformationMatrix { Width = 1000, Height = 500 });
            await vm.OpenMeasureModeCommand.ExecuteAsync(MeasureType.Polyline);
            measure.EditPlanScaleViewModel.ScaleValue = 4;
            await measure.ValidateScaleCommand.ExecuteAsync();

            var serverCopy = Newtonsoft.Json.JsonConvert.DeserializeObject<PlanModel>($"{{'_id':'{vm.Plan.Id}','IdRoot':'{site.Id}','Label':'Plan A'}}");
            await GenericSaver.SaveOrUpdateBulkForImport(new System.Collections.Generic.List<ISavable> { serverCopy });
            SerializationCache.Instance.Flush();

            var stored = await vm.Plan.Id.GetAsync<PlanModel>();
            Assert.Equal((50, 4), (stored.ActualPlanScale, stored.ActualRealLength));
        });
    }
}
