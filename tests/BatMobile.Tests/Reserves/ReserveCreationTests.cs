/*
 * Drives reserve creation through the app host as a user would. ReserveSite builds a site with one
 * plan and opens the plan page, then the "+" button and a tap on the plan open the creation
 * wizard, which is validated either directly or through its full form. The test then reads the
 * reserve from the database rather than the loaded objects, and checks its plan, its relative
 * position, its single history entry and, on the form path, its title. A second test goes through
 * the wizard's gallery and annotation popup, drawing a stroke on a generated image and checking
 * the saved photo's pixels.
 */
using System;
using System.IO;
using System.Linq;
using BatMobile.Database.Accessors;
using BatMobile.Site.GrillesCotation.View;
using BatMobile.Site.Plan;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Host.Platform;
using BatMobile.SDK.Controls.PhotoGallery.Annotation;
using BatMobile.Site.Reserve.Edition;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xunit;

namespace BatMobile.Tests.Reserves
{
    public class ReserveCreationTests : SignedInTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PlusThenATapOnThePlan_TheWizardOrTheFullFormSavesTheReserveThereWithItsFirstHistory(bool fullForm) => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync();
            var page = await s.OpenPlanAsync();
            // The wizard view is found before the taps so its visibility can be polled afterwards;
            // Single requires exactly one on the plan page.
            var wizard = ReserveSite.Views<WizardCreationChecklist>().Single();

            ReserveSite.Tap("+", "button");
            // A tap on the plan at (100, 75) of its 200 x 300 page: the point (0.5, 0.25).
            HostScreen.TapAt(HostScreen.Find("", "plan"), 100, 75);
            // The tap's effects arrive asynchronously, so tapping the wizard's buttons before it
            // shows would find nothing.
            await AppTestHost.Until(() => wizard.IsVisible);
            if (fullForm)
            {
                // The wizard's "full" (its pencil): the form, its title typed, saved by the bar's check.
                ReserveSite.Tap("<f303>", "tap");
                await ReserveSite.ShownFormAsync();
                HostScreen.Type(HostScreen.Find("", "editor"), "Fissure");
                ReserveSite.Tap("<f00c>");
                // Being back on the plan page means the form has closed; only after that is the
                // wizard expected to hide.
                await AppTestHost.Until(() => ReserveSite.CurrentPage == page);
            }
            else
                ReserveSite.Tap(Wording.Skeleton.validate, "tap");
            await AppTestHost.Until(() => !wizard.IsVisible);

            // Single also asserts that exactly one reserve was created on the site, and
            // StoredAsync evicts the cached copy so the checks see the saved values.
            var saved = await ReserveSite.StoredAsync<ReserveOprModel>((await ReservesAccessor.GetReservesOprBySiteAsync(s.Site)).Single().Id);
            Assert.Equal((s.Plan.Id, 0.5, 0.25), (saved.IdPlan, saved.PositionX, saved.PositionY));
            // Exactly one history entry is expected after creation, whichever path saved the
            // reserve.
            Assert.Single(saved.StateHistory);
            if (fullForm)
                Assert.Equal("Fissure", saved.Intitule);
        });

        /// <summary>The wizard's photos: a photo picked from the gallery, a stroke drawn across it on the annotation popup, validated: the photo kept carries the stroke.</summary>
        [Fact]
        public void WizardPhoto_AStrokeDrawnOnTheAnnotationPopup_IsInTheSavedPhoto() => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync();
            await s.OpenPlanAsync();
            ReserveSite.Tap("+", "button");
            HostScreen.TapAt(HostScreen.Find("", "plan"), 100, 75);
            await AppTestHost.Until(() => ReserveSite.Views<WizardCreationChecklist>().Single().IsVisible);
            ReserveSite.Tap("<f030>", "tap");
            await AppTestHost.Until(() => HostScreen.CurrentPage() is ReserveQuickEditionGalery);
            // A gray 200 x 150 photo, shown the popup's width, a stroke across the middle of its canvas (line 75 of the photo).
            AppTestHost.PickedFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            // A uniformly gray image means any pixel far from gray on row 75 can only come from
            // the stroke.
            using (var bitmap = new SKBitmap(200, 150))
            {
                bitmap.Erase(SKColors.Gray);
                File.WriteAllBytes(AppTestHost.PickedFile, SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Png, 100).ToArray());
            }
            ReserveSite.Tap("<f03e> | <f067>", "tap");
            // The canvas line reads "0x0" until the canvas is sized; drawing earlier would scale
            // both points from a zero CanvasSize.
            await AppTestHost.Until(() => HostScreen.CurrentPage() is AnnotationPopup && HostScreen.Lines().Any(l => l.Kind == "canvas" && l.Text != "0x0"));
            var canvas = HostScreen.Lines().First(l => l.Kind == "canvas");
            var size = ((SKCanvasView)canvas.View).CanvasSize;
            // The points sit at 10% and 90% of the canvas width, halfway down; on the
            // 200-pixel-wide photo that spans roughly x 20 to 180 on row 75.
            HostScreen.Draw(canvas.Number, new[] { new SKPoint(size.Width * 0.1f, size.Height / 2), new SKPoint(size.Width * 0.9f, size.Height / 2) });
            ReserveSite.Tap("<f00c>", "row");

            // The gallery's thumbnail shows the saved photo's file.
            await AppTestHost.Until(() => HostScreen.CurrentPage() is ReserveQuickEditionGalery && HostScreen.Lines().Any(l => l.Text?.EndsWith(".jpg") == true));
            // The row's text is the saved file's path. Range(30, 140) checks x from 30 to 169, and
            // any red outside 100..160 means the stroke changed that pixel, while the band leaves
            // room for JPEG compression around gray's 128.
            using (var saved = SKBitmap.Decode(HostScreen.Lines().First(l => l.Text?.EndsWith(".jpg") == true).Text))
                Assert.Contains(Enumerable.Range(30, 140), x => saved.GetPixel(x, 75).Red < 100 || saved.GetPixel(x, 75).Red > 160);
        });
    }
}
