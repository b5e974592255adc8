/*
 * Maps a FontAwesomeTypes value to the font string for the running platform, choosing among light,
 * regular and solid. Any value other than Light or Regular falls through to solid. Platforms other
 * than iOS, Android and UWP get the Android regular string for every value.
 */
using Xamarin.Forms;

namespace BatMobile.SDK.Controls.FontControls
{
    public static class FontAwesomeTypesExtension
    {
        /// <summary>
        /// The iOS entries are plain font names, while the Android and UWP entries give a font file
        /// followed by '#' and a family name.
        /// </summary>
        static readonly string _iOSRegular = "FontAwesome5Pro-Regular";
        static readonly string _iOSLight = "FontAwesome5Pro-Light";
        static readonly string _iOSSolid = "FontAwesome5Pro-Solid";

        static readonly string _AndroidRegular = "fa-regular-400.ttf#Font Awesome 5 Pro Regular";
        static readonly string _AndroidLight = "fa-light-300.ttf#Font Awesome 5 Pro Light";
        static readonly string _AndroidSolid = "fa-solid-900.ttf#Font Awesome 5 Pro Solid";

        /// <summary>
        /// The UWP entries are rooted at the app's /Assets folder.
        /// </summary>
        static readonly string _windowsRegular = "/Assets/fa-regular-400.ttf#Font Awesome 5 Pro Regular";
        static readonly string _windowsLight = "/Assets/fa-light-300.ttf#Font Awesome 5 Pro Light";
        static readonly string _windowsSolid = "/Assets/fa-solid-900.ttf#Font Awesome 5 Pro Solid";

        /// <summary>
        /// For example, Light returns the fa-light-300 entry on Android and the
        /// FontAwesome5Pro-Light name on iOS. On a platform such as macOS, every value returns the
        /// Android regular entry.
        /// </summary>
        public static string ToFontString(this FontAwesomeTypes ft)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    switch (ft)
                    {
                        case FontAwesomeTypes.Light:
                            return _iOSLight;
                        case FontAwesomeTypes.Regular:
                            return _iOSRegular;
                        default:
                            return _iOSSolid;
                    }
                case Device.Android:
                    switch (ft)
                    {
                        case FontAwesomeTypes.Light:
                            return _AndroidLight;
                        case FontAwesomeTypes.Regular:
                            return _AndroidRegular;
                        default:
                            return _AndroidSolid;
                    }
                case Device.UWP:
                    switch (ft)
                    {
                        case FontAwesomeTypes.Light:
                            return _windowsLight;
                        case FontAwesomeTypes.Regular:
                            return _windowsRegular;
                        default:
                            return _windowsSolid;
                    }
                // Unlisted platforms ignore ft and always receive the Android regular entry.
                default:
                    return _AndroidRegular;
            }
        }
    }
}
