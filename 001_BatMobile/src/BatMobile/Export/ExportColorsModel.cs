/*
 * Holds a serializable set of theme colors for export: each ExportColor pairs a Color with the
 * ThemeColors slot it fills, and ExportColorsModel carries ten such slots, all starting at their
 * defaults so only changed ones differ.
 */
using BatMobile.SDK.Serialization;
using Newtonsoft.Json;
using System;
using Xamarin.Forms;

namespace BatMobile.Export
{
    [Serializable]
    public class ExportColor
    {
        /// <summary>
        /// Color goes through ColorConverter when written or read as JSON.
        /// </summary>
        [JsonConverter(typeof(ColorConverter))]
        public Color Color { get; set; }
        public ThemeColors Type { get; set; }

        public ExportColor(Color color, ThemeColors type)
        {
            Color = color;
            Type = type;
        }

        /// <summary>
        /// The slot-only constructor takes the slot's default color, so IsDefaultColor is true
        /// until Color is replaced.
        /// </summary>
        public ExportColor(ThemeColors type)
            : this(type.ToDefaultColor(), type)
        { }

        public bool IsDefaultColor()
        {
            return Color.Equals(Type.ToDefaultColor());
        }
    }

    [Serializable]
    public class ExportColorsModel
    {
        public ExportColor A1 { get; set; }
        public ExportColor A2 { get; set; }
        public ExportColor A3 { get; set; }
        public ExportColor A4 { get; set; }
        public ExportColor A5 { get; set; }
        public ExportColor A6 { get; set; }
        public ExportColor TS1 { get; set; }
        public ExportColor TS2 { get; set; }
        public ExportColor TC1 { get; set; }
        public ExportColor TC2 { get; set; }

        /// <summary>
        /// Each property gets the ExportColor for the ThemeColors value of the same name, so none
        /// is null after construction.
        /// </summary>
        public ExportColorsModel()
        {
            A1 = new ExportColor(ThemeColors.A1);
            A2 = new ExportColor(ThemeColors.A2);
            A3 = new ExportColor(ThemeColors.A3);
            A4 = new ExportColor(ThemeColors.A4);
            A5 = new ExportColor(ThemeColors.A5);
            A6 = new ExportColor(ThemeColors.A6);

            TS1 = new ExportColor(ThemeColors.TS1);
            TS2 = new ExportColor(ThemeColors.TS2);

            TC1 = new ExportColor(ThemeColors.TC1);
            TC2 = new ExportColor(ThemeColors.TC2);
        }
    }
}
