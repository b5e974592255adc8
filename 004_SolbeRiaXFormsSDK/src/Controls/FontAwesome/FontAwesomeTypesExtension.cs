/*
 * Maps each icon style to the font family name used by labels and paints. Regular and Light have
 * their own names; Solid and any undefined enum value share the Solid family.
 */
using Xamarin.Forms;

namespace SolbeRia.XForms.SDK.Controls.FontAwesome
{
    public static class FontAwesomeTypesExtension
    {
        static readonly string FontAwesome_Regular = "FontAwesome-Regular";
        static readonly string FontAwesome_Light = "FontAwesome-Light";
        static readonly string FontAwesome_Solid = "FontAwesome-Solid";

        public static string ToFontString(this FontAwesomeTypes ft)
        {
            switch (ft)
            {
                case FontAwesomeTypes.Regular:
                    return FontAwesome_Regular;
                case FontAwesomeTypes.Light:
                    return FontAwesome_Light;
                case FontAwesomeTypes.Solid:
                // Also catches values cast into the enum outside its named members.
                default:
                    return FontAwesome_Solid;
            }
        }
    }
}
