/*
 * Maps a conformity value to a display color, reading the conforming, non-conforming and
 * not-applicable colors from the running application's resource dictionary and using transparent
 * for anything else.
 */
using BatMobile.SDK.Utils;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Skeleton.Model;
using Humanizer;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using Xamarin.Forms;

namespace BatMobile.Site.GrillesCotation.PointsControle
{
    public static class ConformeValueExtensionClass
    {
        /// <summary>
        /// A null value has no state to show, so it maps to transparent; otherwise the non-nullable
        /// overload picks the color.
        /// </summary>
        public static Color ToColor(this ConformeValue? cv)
        {
            return cv.HasValue ? cv.Value.ToColor() : Color.Transparent;
        }

        public static Color ToColor(this ConformeValue cv)
        {
            switch (cv)
            {
                case ConformeValue.Conforme:
                    return (Color)Xamarin.Forms.Application.Current.Resources["ValidatedColor"];
                case ConformeValue.NonConforme:
                    return (Color)Xamarin.Forms.Application.Current.Resources["RaisedColor"];
                case ConformeValue.SansObjet:
                    return (Color)Xamarin.Forms.Application.Current.Resources["AbortedColor"];
                default:
                    return Color.Transparent;
            }
        }
    }
}
