/*
 * Exposes a ColorStatus to bindings as parsed Xamarin.Forms colors and brushes.
 */
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.FormTemplates.Audit
{
    public class ColorStatusViewModel : ObservableObject
    {
        public ColorStatus Model { get; private set; }

        public string Name => Model.Name;

        /// <summary>
        /// The hex string is parsed on each access.
        /// </summary>
        public Color Color => Color.FromHex(Model.Color);

        public Color ColorWithAlpha => Color.MultiplyAlpha(Model.Opacity);

        /// <summary>
        /// Brush applies the model's opacity and SolidBrush ignores it; each read builds a new
        /// brush.
        /// </summary>
        public Brush Brush => new SolidColorBrush(Color.MultiplyAlpha(Model.Opacity));
        
        public Brush SolidBrush => new SolidColorBrush(Color);

        public ColorStatusViewModel(ColorStatus model)
        {
            Model = model;
        }
    }
}
