using System;
using System.Threading;
using System.Threading.Tasks;
using SolbeRia.XForms.PdfViewer;
using SolbeRia.XForms;
using Xamarin.Forms;

namespace BatMobile.Site.Plan
{
    /// <summary>
    /// Moves the plan while an element is dragged near an edge of the viewer, so the element can
    /// be taken to a part of the plan not shown yet.
    /// </summary>
    public class PlanTranslationHelper
    {
        /// <summary>
        /// Width of the band along each edge of the viewer, in view units, where a dragged element
        /// moves the plan.
        /// </summary>
        private const double EdgeMargin = 40;

        /// <summary>
        /// Distance the plan moves at each step, in view units.
        /// </summary>
        private const double Step = 20;

        /// <summary>
        /// Time between two steps, in milliseconds: the viewer animates each move in 100 ms.
        /// </summary>
        private const int StepDelay = 100;

        private readonly Action<Point> _moveDocumentTo;
        private readonly Func<PdfInfosExporter> _pdfInfosExporter;
        private CancellationTokenSource _movementToken;
        private Point _direction;

        /// <param name="moveDocumentTo">Sets the viewer's reference point (the view origin in displayed page coordinates).</param>
        /// <param name="pdfInfosExporter">Gives the viewer's current state, read at each step.</param>
        public PlanTranslationHelper(Action<Point> moveDocumentTo, Func<PdfInfosExporter> pdfInfosExporter)
        {
            _moveDocumentTo = moveDocumentTo;
            _pdfInfosExporter = pdfInfosExporter;
        }

        public double ViewerWidth { get; set; }

        public double ViewerHeight { get; set; }

        /// <summary>
        /// A dragged element is at <see cref="PointEventArgs.Point"/> (view units): inside an edge
        /// band the plan moves towards that edge until the element leaves the band or
        /// <see cref="CancelContinuousMovement"/> is called.
        /// </summary>
        public void ElementMoved(object sender, EventArgs e)
        {
            if (!(e is PointEventArgs args))
                return;

            var point = args.Point;
            _direction = new Point(
                point.X < EdgeMargin ? -1 : point.X > ViewerWidth - EdgeMargin ? 1 : 0,
                point.Y < EdgeMargin ? -1 : point.Y > ViewerHeight - EdgeMargin ? 1 : 0);

            if (_direction == Point.Zero)
                CancelContinuousMovement();
            else if (_movementToken == null)
            {
                _movementToken = new CancellationTokenSource();
                _ = MoveContinuouslyAsync(_movementToken.Token);
            }
        }

        public void CancelContinuousMovement()
        {
            _movementToken?.Cancel();
            _movementToken = null;
        }

        private async Task MoveContinuouslyAsync(CancellationToken token)
        {
            while (!token.IsCancellationRequested && _pdfInfosExporter() is PdfInfosExporter exporter)
            {
                // The view origin in page-relative coordinates, back to displayed page coordinates.
                var size = exporter.GetCurrentPdfSize();
                var origin = exporter.TransformToDocumentPosition(0, 0);
                _moveDocumentTo(new Point(origin.X * size.Width + _direction.X * Step,
                    origin.Y * size.Height + _direction.Y * Step));
                await Task.Delay(StepDelay);
            }
        }
    }
}
