/*
 * An SKPaint that adds itself to a static list on construction. RefreshInstances can then give
 * every paint created so far the typeface returned by the diagram's GetFontAwesomeTypeface.
 */
using System.Collections.Generic;
using SolbeRia.XForms.SDK;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.CommunityToolkit.Extensions;

namespace SolbeRia.XForms.SDK.Controls.Gantt
{
    internal class FontAwesomeSKPaint : SKPaint
    {
        public FontAwesomeTypes AwesomeType { get; set; } = FontAwesomeTypes.Light;

        public FontAwesomeSKPaint()
        {
            _instances.Add(this);
        }

        /// <summary>
        /// One list shared by all instances and filled only by the constructor.
        /// </summary>
        static List<FontAwesomeSKPaint> _instances = new List<FontAwesomeSKPaint>();

        public static void RefreshInstances(GanttDiagram diagram)
        {
            foreach (FontAwesomeSKPaint instance in _instances)
            {
                instance.Typeface = diagram.GetFontAwesomeTypeface();
            }
        }

    }

}
