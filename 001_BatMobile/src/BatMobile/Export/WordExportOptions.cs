/*
 * Maps each ThemeColors slot to a starting Xamarin.Forms colour for Word exports. It also declares
 * the base options for a Word report, which add a name, paper format, orientation and colour model
 * on top of ExportOptionsBase.
 */
using BatMobile.Site.Reserve.Export.Options;
using Xamarin.Forms;

using BatMobile.SDK.Loc;
using BatMobile.Wording;
using BatMobile.SDK.Utils;

namespace BatMobile.Export
{
	public static class ThemeColorsExtensions
	{
        /// <summary>
        /// Public and not readonly, so assigning it changes what A1, A3, A5, the A2 tint and the
        /// fallback return, since they all read it at call time.
        /// </summary>
        public static Color DefaultColor = Color.FromRgb(82, 99, 213);

        /// <summary>
        /// The text slots TS1, TC1 and TC2 get white and TS2 gets black. A4 and A6 use fixed RGB
        /// values, and the odd accent slots share DefaultColor.
        /// </summary>
        public static Color ToDefaultColor(this ThemeColors theme)
        {
            switch (theme)
            {
                case ThemeColors.TS1:
                    return Color.White;
                case ThemeColors.TS2:
                    return Color.Black;
                case ThemeColors.A1:
                    return DefaultColor;
                case ThemeColors.A2:
                    // Xamarin.Forms AddLuminosity adds to the HSL lightness, so moving 0.8 of the
                    // remaining way towards white gives a very pale tint of the default colour.
                    return DefaultColor.AddLuminosity((1 - DefaultColor.Luminosity) * 0.8);
                case ThemeColors.A3:
                    return DefaultColor;
                case ThemeColors.A4:
                    return Color.FromRgb(89, 89, 89);
                case ThemeColors.A5:
                    return DefaultColor;
                case ThemeColors.A6:
                    return Color.FromRgb(191, 191, 191);
                case ThemeColors.TC1:
                    return Color.White;
                case ThemeColors.TC2:
                    return Color.White;
            }

            // Any theme without a case falls back to DefaultColor.
            return DefaultColor;
        }
	}

    /*
        Report options for generating report in Word format
    */
    public class WordExportOptionsBase : ExportOptionsBase
    {		
		public string Name { get; set; }	
		public string PaperFormat { get; set; }
        public bool IsLandscape { get; set; }

        public ExportColorsModel ColorsModel { get; set; }

		/// <summary>
		/// Adds no setup of its own, so every property keeps its default until set; ColorsModel and
		/// the strings stay null and IsLandscape stays false.
		/// </summary>
		public WordExportOptionsBase () :  base()
		{
        }
	}
}
