/*
 * Tests an annotation editor view model through a test subclass whose five canvases report fixed
 * sizes. Each test opens a gray image with a black corner square, lays it out by painting the back
 * view, and drives the model with touch sequences and commands. It then saves the picture, checks
 * the reported change flags and decodes the bytes to compare pixels with the original. After
 * rotating, cropping or undoing, tests paint again before reading sizes or saving.
 */
using System.Linq;
using SkiaSharp;
using SolbeRia.Annotations;
using SolbeRia.Annotations.Helpers;
using SolbeRia.Annotations.Tools;
using SolbeRia.Annotations.Utils;
using Xunit;

namespace BatMobile.Tests.Annotations
{
    public class AnnotationsViewModelTests
    {
        // The canvases are 800 x 600 pixels in a 400 x 300 view: touches are given in view units.
        private class Canvas : AnnotationsSkiaCanvasHelper
        {
            /// <summary>
            /// The canvas is twice the view in each axis, so view (50,50) is canvas (100,100).
            /// </summary>
            public override SKSize GetCanvasSize() => new SKSize(800, 600);
            public override SKSize GetSize() => new SKSize(400, 300);
            public override void InvalidateCanvas() { }
        }

        private class ViewModel : AnnotationsViewModelBase
        {
            /// <summary>
            /// All five canvas slots get separate instances of the same fixed-size helper; Save
            /// exposes the protected ComputeFinalData.
            /// </summary>
            public ViewModel() : base(new Canvas(), new Canvas(), new Canvas(), new Canvas(), new Canvas()) { }
            public SKPictureData Save() => ComputeFinalData();
        }

        private static readonly SKColor Gray = new SKColor(128, 128, 128);

        /// <summary>
        /// A 400 x 300 gray image (drawn at half scale: 800 x 600 canvas pixels) with a black
        /// 20 x 20 square at its top left corner.
        /// </summary>
        private static ViewModel Open()
        {
            SKBitmap image = new SKBitmap(400, 300);
            image.Erase(Gray);
            using (SKCanvas canvas = new SKCanvas(image))
            {
                canvas.DrawRect(0, 0, 20, 20, new SKPaint { Color = SKColors.Black });
            }
            ViewModel vm = new ViewModel();
            vm.InitOriginalImage(image);
            // The back view is painted once here so the opened image is laid out before any test
            // touches it.
            Layout(vm);
            return vm;
        }

        private static void Layout(ViewModel vm)
        {
            using (SKSurface surface = SKSurface.Create(new SKImageInfo(800, 600)))
            {
                vm.OnCanvasBackViewPaintSurface(surface, new SKImageInfo(800, 600));
            }
        }

        private static void Touch(ViewModel vm, long id, params (float X, float Y)[] points)
        {
            for (int i = 0; i < points.Length; i++)
            {
                // The first point is a press, the last a release and any between are moves. Two
                // equal points make a tap; a single point would only press.
                TouchType type = i == 0 ? TouchType.Pressed : i == points.Length - 1 ? TouchType.Released : TouchType.Moved;
                vm.ManageTouch(id, type, new SKPoint(points[i].X, points[i].Y));
            }
        }

        /// <summary>
        /// A save must carry no exception and exactly the expected change flags; its bytes are then
        /// decoded for pixel checks.
        /// </summary>
        private static SKBitmap Saved(ViewModel vm, PictureChanges expected)
        {
            SKPictureData data = vm.Save();
            Assert.Null(data.ErrorException);
            Assert.Equal(expected, data.Changes);
            return SKBitmap.Decode(data.Data);
        }

        /// <summary>
        /// The sum of channel differences must stay under 40, ignoring alpha, to absorb JPEG noise:
        /// gray 128 against (140,130,128) gives 12+2+0=14, near.
        /// </summary>
        private static bool Near(SKColor a, SKColor b) => System.Math.Abs(a.Red - b.Red) + System.Math.Abs(a.Green - b.Green) + System.Math.Abs(a.Blue - b.Blue) < 40;

        /// <summary>
        /// Every pixel out of the given image rects keeps its colour (JPEG aside), every rect has one that changed.
        /// </summary>
        private static void AssertChangedOnlyIn(SKBitmap original, SKBitmap saved, params SKRectI[] drawn)
        {
            // Each pixel outside every given rect is compared with the original.
            for (int x = 0; x < original.Width; x++)
            {
                for (int y = 0; y < original.Height; y++)
                {
                    if (!drawn.Any(r => r.Contains(x, y)))
                    {
                        Assert.True(Near(original.GetPixel(x, y), saved.GetPixel(x, y)), $"pixel {x},{y} changed");
                    }
                }
            }
            foreach (SKRectI rect in drawn)
            {
                // SKRectI ranges exclude Right and Bottom, matching Contains, so each rect is
                // searched over the same pixels the loop above skipped.
                Assert.Contains(Enumerable.Range(rect.Left, rect.Width).SelectMany(x => Enumerable.Range(rect.Top, rect.Height).Select(y => (x, y))),
                    p => !Near(original.GetPixel(p.x, p.y), saved.GetPixel(p.x, p.y)));
            }
        }

        private static void DrawStroke(ViewModel vm)
        {
            // View (50,50)-(100,55) is image (50,50)-(100,55): the canvas is twice the view and the image half the canvas.
            Touch(vm, 1, (50, 50), (75, 50), (100, 55));
            vm.DrawCurrentPencilPaths();
        }

        [Fact]
        public void SavedImageCarriesStrokeAndTextWhereDrawnOnly()
        {
            ViewModel vm = Open();
            SKBitmap original = vm.GetOriginalImage().Copy();
            // With nothing drawn yet, validation is not offered.
            Assert.False(vm.ValidateCommand.CanExecute(null));

            DrawStroke(vm);
            vm.SelectDrawToolCommand.Execute(AnnotationToolType.Text);
            // A drag from (250,200) to (350,250) frames the text box; the rect checked below pads
            // it by 5 on each side.
            Touch(vm, 2, (250, 200), (300, 225), (350, 250));
            Assert.True(vm.CurrentTextVisible);
            vm.CurrentText = "Hello";
            vm.ValidateCurrentText();
            Assert.True(vm.ValidateCommand.CanExecute(null));

            SKBitmap saved = Saved(vm, PictureChanges.Annotation);
            Assert.Equal(400, saved.Width);
            // The stroke covers (50,50)-(100,55), padded by 10 to (40,40)-(110,65) to allow for
            // pen width.
            AssertChangedOnlyIn(original, saved, new SKRectI(40, 40, 110, 65), new SKRectI(245, 195, 355, 255));
        }

        [Fact]
        public void UndoRemovesCreationsAndRestoresDeletions()
        {
            ViewModel vm = Open();
            SKBitmap original = vm.GetOriginalImage().Copy();
            DrawStroke(vm);
            Assert.NotNull(vm.SelectedPath);
            vm.DeleteSelectedAnnotationCommand.Execute(null);
            Assert.Empty(vm.GetCompletedPaths());

            // Undo first restores the deletion, then removes the creation, after which nothing is
            // left to undo.
            vm.UndoCommand.Execute(null);
            Assert.Single(vm.GetCompletedPaths());
            vm.UndoCommand.Execute(null);
            Assert.Empty(vm.GetCompletedPaths());
            Assert.False(vm.UndoCommand.CanExecute(null));

            // A new text box whose editing is cancelled goes away.
            vm.SelectDrawToolCommand.Execute(AnnotationToolType.Text);
            Touch(vm, 2, (250, 200), (300, 225), (350, 250));
            vm.CancelCurrentTextCommand.Execute(null);
            Assert.Empty(vm.GetCompletedPaths());
        }

        [Fact]
        public void TapSelectsTheStrokeUnderItAndEraserRemovesWhatItCrosses()
        {
            ViewModel vm = Open();
            DrawStroke(vm);
            // A tap far from the stroke selects nothing, while one a pixel below its first segment
            // selects it.
            Touch(vm, 3, (200, 200), (200, 200));
            Assert.Null(vm.SelectedPath);
            Touch(vm, 4, (75, 51), (75, 51));
            Assert.NotNull(vm.SelectedPath);

            vm.SelectDrawToolCommand.Execute(AnnotationToolType.Eraser);
            // The eraser goes down x=60 from y 20 to 100, crossing the stroke near y 50; the last
            // point repeats as the release.
            Touch(vm, 5, (60, 20), (60, 30), (60, 100), (60, 100));
            Assert.Empty(vm.GetCompletedPaths());
            vm.UndoCommand.Execute(null);
            Assert.Single(vm.GetCompletedPaths());
        }

        [Fact]
        public void QuarterTurnRotatesImageAndAnnotationsAndUndoRestoresThem()
        {
            ViewModel vm = Open();
            DrawStroke(vm);
            vm.RotateCommand.Execute(null);
            Layout(vm);

            // Clockwise: the top left square goes to the top right; the stroke start (50,50) to (249,50).
            SKBitmap saved = Saved(vm, PictureChanges.Annotation | PictureChanges.Rotate);
            Assert.Equal((300, 400), (saved.Width, saved.Height));
            Assert.True(Near(SKColors.Black, saved.GetPixel(290, 10)));
            Assert.False(Near(Gray, saved.GetPixel(249, 60)));

            vm.UndoCommand.Execute(null);
            Layout(vm);
            Assert.Equal(400, vm.ImageContainer.Image.Width);
            // Undo restores the stroke's mapped bounds in canvas units: image (50,50)-(100,55)
            // doubled.
            Assert.Equal(new SKRect(100, 100, 200, 110), vm.GetCompletedPaths()[0].Matrix.MapRect(vm.GetCompletedPaths()[0].Path.Bounds));
        }

        [Fact]
        public void FourQuarterTurnsAreNoRotation()
        {
            ViewModel vm = Open();
            DrawStroke(vm);
            for (int i = 0; i < 4; i++)
            {
                vm.RotateCommand.Execute(null);
                Layout(vm);
            }
            // Four turns return to the start, so only the Annotation flag remains, with no Rotate.
            Assert.Equal(PictureChanges.Annotation, vm.Save().Changes);
        }

        [Fact]
        public void CropKeepsTheFramedPartWithItsAnnotations()
        {
            ViewModel vm = Open();
            DrawStroke(vm);
            // Toggling enters crop mode; the crop view is painted once before its frame can be
            // dragged.
            vm.CropRotate.ToggleCropRotateModeCommand.Execute(null);
            using (SKSurface surface = SKSurface.Create(new SKImageInfo(800, 600)))
            {
                vm.CropRotate.OnCanvasCropViewPaintSurface(surface, new SKImageInfo(800, 600));
            }

            // The frame's top left corner is dragged from (0,0) to view (25,25): image (25,25).
            vm.CropRotate.ManageTouch(6, TouchType.Pressed, new SKPoint(0, 0));
            vm.CropRotate.ManageTouch(6, TouchType.Moved, new SKPoint(25, 25));
            vm.CropRotate.ManageTouch(6, TouchType.Released, new SKPoint(25, 25));
            // Toggling again leaves crop mode with the framed part kept.
            vm.CropRotate.ToggleCropRotateModeCommand.Execute(null);
            Layout(vm);

            SKBitmap saved = Saved(vm, PictureChanges.Annotation | PictureChanges.Crop);
            // Moving the corner by 25 trims 400 x 300 to 375 x 275; cropped (40,25) is image
            // (65,50) on the stroke, while (40,40) is image (65,65), still gray.
            Assert.Equal((375, 275), (saved.Width, saved.Height));
            Assert.False(Near(Gray, saved.GetPixel(40, 25)));
            Assert.True(Near(Gray, saved.GetPixel(40, 40)));

            vm.UndoCommand.Execute(null);
            Assert.Equal(400, vm.ImageContainer.Image.Width);
        }

        [Fact]
        public void TimeStampIsDrawnInTheBottomRightCorner()
        {
            ViewModel vm = Open();
            SKBitmap original = vm.GetOriginalImage().Copy();
            // Activating the timestamp alone makes the picture valid to save.
            vm.Horodatage.ActivateHorodatageCommand.Execute(null);
            Assert.True(vm.ValidateCommand.CanExecute(null));
            SKBitmap saved = Saved(vm, PictureChanges.Timestamp);
            // Only the bottom-right 200 x 50 corner of the 400 x 300 image may change.
            AssertChangedOnlyIn(original, saved, new SKRectI(200, 250, 400, 300));
        }
    }
}
