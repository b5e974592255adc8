/*
 * Builds a Color for XAML markup by taking the RGB of the bindable Color, replacing its alpha with
 * Opacity, and then shifting its luminosity by Luminosity. Opacity outside 0 to 1 stops value
 * creation with an exception, and the non-generic entry point forwards to the typed one.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Utils
{
    /// <summary>
    /// Content placed inside the extension element in XAML sets Color.
    /// </summary>
    [Xamarin.Forms.ContentProperty(nameof(Color))]
    public class CustomColorMarkupExtension : BindableObject, IMarkupExtension<Color>
    {
        /// <summary>
        /// Backed by a BindableProperty, so Color can take a binding, unlike Opacity and
        /// Luminosity, which are plain properties.
        /// </summary>
        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public double Opacity { get; set; } = 1;

        public double Luminosity { get; set; } = 0;

        public CustomColorMarkupExtension() { }

        public static BindableProperty ColorProperty = BindableProperty.Create(
            nameof(Color),
            typeof(Color),
            typeof(CustomColorMarkupExtension),
            defaultValue: Xamarin.Forms.Color.Default);

        /// <summary>
        /// The alpha of Color is discarded and Opacity takes its place; for example, red with
        /// Opacity 0.5 and Luminosity 0 yields red at half alpha.
        /// </summary>
        public Color ProvideValue(IServiceProvider serviceProvider)
        {
            if (Opacity < 0 || Opacity > 1)
            {
                throw new ArgumentNullException("CustomColorMarkupExtension : Opacity value must be between 0 and 1");
            }
            
            return new Color(Color.R, Color.G, Color.B, Opacity).AddLuminosity(Luminosity);
        }

        /// <summary>
        /// Casting to the generic interface routes to the typed overload, so both entry points give
        /// the same result.
        /// </summary>
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return (this as IMarkupExtension<Color>).ProvideValue(serviceProvider);
        }
    }
}
