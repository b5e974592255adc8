/*
 * Lists the three item states, with NotStarted and Achieved as aliases, and maps each state to
 * display values. Each state gets a fixed color, which is used for a stroked outline paint for the
 * expected period and a filled paint for the real period. Each state also sets how much progress
 * is shown.
 */
using SolbeRia.XForms.SDK.Utils;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace SolbeRia.XForms.SDK.Controls.Gantt
{
    public enum GanttItemState
    {
        Todo,
        InProgress,
        Done,
        NotStarted = Todo, Achieved = Done
    }

    public static class GanttItemStateExtension
    {
        private static readonly Color _doneColor = Color.FromHex("#00ca9a");
        private static readonly Color _todoColor = Color.FromHex("#2bbfff");
        private static readonly Color _inProgressColor = Color.FromHex("#ffbd3f");

        /// <summary>
        /// Returns a new paint on each call, outlined with a width of 1 passed through
        /// ToPhysicalPixel.
        /// </summary>
        public static SKPaint GetExpectedPeriodPaint(this GanttItemState state)
            => new SKPaint()
            {
                StrokeWidth = (float)1d.ToPhysicalPixel(),
                Style = SKPaintStyle.Stroke,
                Color = state.GetStateColor(),
            };

        /// <summary>
        /// Default fill style, so the real period is drawn as a solid bar.
        /// </summary>
        public static SKPaint GetRealPeriodPaint(this GanttItemState state)
            => new SKPaint()
            {
                Color = state.GetStateColor()
            };

        public static SKColor GetStateColor(this GanttItemState state)
        {
            switch (state)
            {
                case GanttItemState.Todo:
                    return _todoColor.ToSKColor();
                case GanttItemState.InProgress:
                    return _inProgressColor.ToSKColor();
                case GanttItemState.Done:
                // Undefined values are colored as done.
                default:
                    return _doneColor.ToSKColor();
            }   
        }      
        
        public static int GetProgressionToDisplay(this GanttItemState state, int progression)
        {
            switch (state)
            {
                case GanttItemState.Done:
                    return 100;
                case GanttItemState.InProgress:
                    return progression;
                case GanttItemState.Todo:
                default:
                    return 0;
            }
        }

    }
}
