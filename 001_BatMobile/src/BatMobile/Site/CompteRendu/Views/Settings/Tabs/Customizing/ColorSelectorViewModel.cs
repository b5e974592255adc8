/*
 * Wraps one Color as a selectable swatch. Only IsSelected raises a change notification, and it
 * does so on every set. SelectionColor and IsNoColor are worked out from Color each time they are
 * read.
 */
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.Site.CompteRendu.Views.Settings.Tabs.Customizing
{
    public class ColorSelectorViewModel : ObservableObject
    {
        public Color Color { get; set; }

        bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        /// <summary>
        /// Only an exact black gives white, so the selection mark stands out against it; every
        /// other color gets black.
        /// </summary>
        public Color SelectionColor => Color == Color.Black ? Color.White : Color.Black;

        public bool IsNoColor => string.Equals(Color.ToHex(), "#00000000");

        public ColorSelectorViewModel(Color color)
        {
            Color = color;
        }
    }
}
