using System.Collections.Generic;
using SolbeRia.XForms.SDK;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.CommunityToolkit.Extensions;

namespace SolbeRia.XForms.SDK.Controls.Gantt
{
    /// <summary>
    /// Any changing of the colors of the diagram will be responsible of
    /// the refreshing of the color of this paint.
    /// </summary>
    internal class AccentColorDependentSKPaint : SKPaint
    {
        /// <summary>
        /// Added to the accent colour's luminosity on each refresh; 0 keeps the accent's own
        /// luminosity.
        /// </summary>
        public double Luminosity { get; set; }
        public double Alpha { get; set; } = 1;
        private readonly SKColor _defaultAccentColor = SKColors.CadetBlue;

        public AccentColorDependentSKPaint()
        {
            // CadetBlue holds only until RefreshInstances first runs; Luminosity and Alpha are not
            // applied before that.
            Color = _defaultAccentColor;
            // All instances share one static list, so a refresh with one diagram recolours paints
            // used by any other diagram.
            _instances.Add(this);
        }

        static List<AccentColorDependentSKPaint> _instances = new List<AccentColorDependentSKPaint>();

        /// <summary>
        /// Need to call this method after a new color is set to the AccentColor prop.
        /// </summary>
        public static void RefreshInstances(GanttDiagram diagram)
        {
            foreach (AccentColorDependentSKPaint instance in _instances)
            {
                instance.Color = diagram.AccentColor.AddLuminosity(instance.Luminosity).WithAlpha(instance.Alpha).ToSKColor();
            }
        }

    }

}
