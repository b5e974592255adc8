using System.Diagnostics;
using SkiaSharp;
using SolbeRia.Annotations.Style;
using SolbeRia.Annotations.Utils;

namespace SolbeRia.Annotations.Tools
{
    /// <summary>
    /// State of one finger on the annotation canvas.
    /// </summary>
    public class TouchManipulationInfo
    {
        /// <summary>
        /// A touch stays a tap while it moves less than this distance (in dp) ...
        /// </summary>
        public const float TapTolerance = 10;

        /// <summary>
        /// ... and lasts less than this time (in ms).
        /// </summary>
        public const long TapMaxDuration = 500;

        private readonly Stopwatch _watch = new Stopwatch();
        private readonly SKPoint _initialPoint;

        public TouchManipulationInfo(SKPoint point)
        {
            _initialPoint = point;
            CurrentPoint = point;
            PreviousPoint = point;
        }

        /// <summary>
        /// Gets the point before the last move.
        /// </summary>
        public SKPoint PreviousPoint { get; private set; }

        public SKPoint CurrentPoint { get; private set; }

        /// <summary>
        /// Gets the screen point where the finger landed.
        /// </summary>
        public SKPoint PtPressedInit { get; private set; }

        /// <summary>
        /// Gets whether the touch is still a tap; once it is not, it never is again.
        /// </summary>
        public bool IsTap { get; private set; } = true;

        /// <summary>
        /// Gets or sets whether the touch grabbed the selected annotation.
        /// </summary>
        public bool IsSelectionTouch { get; set; }

        public void StartWatch() => _watch.Restart();

        public void InitPtPressed(SKPoint point) => PtPressedInit = point;

        /// <summary>
        /// Updates and returns <see cref="IsTap"/> for the touch being at this point now.
        /// </summary>
        public bool CheckIsTap(SKPoint point)
        {
            Vector move = new Vector(point.X - _initialPoint.X, point.Y - _initialPoint.Y);
            IsTap = IsTap && move.Length() <= TapTolerance * StyleParameters.Density && _watch.ElapsedMilliseconds < TapMaxDuration;
            return IsTap;
        }

        public void UpdatePosition(SKPoint point)
        {
            PreviousPoint = CurrentPoint;
            CurrentPoint = point;
        }
    }
}
