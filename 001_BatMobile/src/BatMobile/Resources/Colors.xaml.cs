/*
 * Builds and reads the app's shared colour palette in the application resource dictionary.
 * UpdateAppColor writes a base colour plus opacity and luminosity variants under fixed keys.
 * GetColor reads any key back. GetColorGradient computes colours between two endpoints without
 * touching resources.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Colors : ResourceDictionary
    {
        public Colors()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every call overwrites each key. Each variant starts from the base's RGB, sets alpha
        /// through FromRgba, and shifts lightness with AddLuminosity, where a positive value
        /// lightens and a negative value darkens.
        /// </summary>
        public static void UpdateAppColor(Color color)
        {
            Application.Current.Resources["AppColor"] = color;
            Application.Current.Resources["AppColor50"] = Color.FromRgba(color.R, color.G, color.B, 0.5);
            Application.Current.Resources["AppColor30"] = Color.FromRgba(color.R, color.G, color.B, 0.3);
            Application.Current.Resources["AppColor40"] = Color.FromRgba(color.R, color.G, color.B, 0.4);
            Application.Current.Resources["AppColorLum60"] = Color.FromRgb(color.R, color.G, color.B).AddLuminosity(0.35);
            Application.Current.Resources["AppColor15Lum20"] = Color.FromRgba(color.R, color.G, color.B, 0.15).AddLuminosity(0.2);
            Application.Current.Resources["AppColor30Lum10"] = Color.FromRgba(color.R, color.G, color.B, 0.3).AddLuminosity(0.1);
            Application.Current.Resources["AppColorLum030"] = Color.FromRgb(color.R, color.G, color.B).AddLuminosity(-0.3);
            Application.Current.Resources["AppTextHighlight"] = Color.FromRgb(color.R, color.G, color.B).AddLuminosity(0.2);
            Application.Current.Resources["AppColorLum030Op040"] = Color.FromRgba(color.R, color.G, color.B, 0.3).AddLuminosity(-0.3);
            Application.Current.Resources["AppColorLum017"] = Color.FromRgb(color.R, color.G, color.B).AddLuminosity(-0.17);
        }

        public static Color GetColor(string id = "AppColor")
        {
            // The cast fails if the key holds something other than a Color.
            return (Color) Application.Current.Resources[id];
        }

        public static List<Color> GetColorGradient(Color from, Color to, int shadesCount)
        {
            double r1 = to.R;
            double r2 = from.R;
            double b1 = to.B;
            double b2 = from.B;
            double g1 = to.G;
            double g2 = from.G;
            List <Color> result = new List<Color>();
            // Steps are 1/shadesCount apart and the loop stops one short before `to` is appended.
            // For 3 shades with red going from 0 to 1, this gives 0, 1/3, 1. A count of 1 or less
            // yields just [to].
            for (int c = 0; c < shadesCount - 1; c++)
            {
                var r = r2 + (r1 - r2) * c / shadesCount;
                var b = b2 + (b1 - b2) * c / shadesCount;
                var g = g2 + (g1 - g2) * c / shadesCount;
                result.Add(Color.FromRgb(r, g, b));
            }
            result.Add(to);
            return result;
        }
    }
}
