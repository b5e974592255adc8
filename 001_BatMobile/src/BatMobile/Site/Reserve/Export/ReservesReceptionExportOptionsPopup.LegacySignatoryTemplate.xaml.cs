/*
 * Popup for choosing export options. After its components load, the constructor refreshes
 * TypesPicker's items whenever Signatory raises a change for "Types". SignatoryTemplate builds one
 * picker, entry and button row per bound signatory item.
 */
using BatMobile.Site.Reserve.Export.Options;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.Export
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReservesReceptionExportOptionsPopup : SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage
    {
        public ReservesReceptionExportOptionsPopup()
        {
            // This must run before the handler below, since it creates Signatory and TypesPicker.
            InitializeComponent();

            Signatory.PropertyChanged += (s, e) =>
            {
                // Changes to any other property are ignored.
                if (e.PropertyName == "Types")
                {
                    // Each type is wrapped as { Type = value }, so three types give three wrapper
                    // items, and each refresh assigns a new list.
                    TypesPicker.ItemsSource = Signatory.Types.ToList().Select(i => new { Type = i }).ToList();
                }
            };
        }

        /// <summary>
        /// Every read returns a new template; its bindings resolve against each item's
        /// SignatoryViewModel context.
        /// </summary>
        public static DataTemplate SignatoryTemplate => new DataTemplate(() =>
        {
            var typePicker = new Picker();
            typePicker.SetBinding(Picker.ItemsSourceProperty, nameof(SignatoryViewModel.Types));
            // TwoWay writes the user's pick back to Type.
            typePicker.SetBinding(Picker.SelectedItemProperty, nameof(SignatoryViewModel.Type), BindingMode.TwoWay);

            var contactEntry = new Entry();
            contactEntry.SetBinding(Entry.TextProperty, nameof(SignatoryViewModel.Contact), BindingMode.TwoWay);

            var toggleNeededButton = new Button();
            toggleNeededButton.SetBinding(Button.CommandProperty, nameof(SignatoryViewModel.ToggleIsNeededCommand));
            // The toggle shows only while CanBeHidden is true.
            toggleNeededButton.SetBinding(VisualElement.IsVisibleProperty, nameof(SignatoryViewModel.CanBeHidden));

            return new StackLayout
            {
                Children =
                {
                    typePicker,
                    contactEntry,
                    toggleNeededButton
                }
            };
        });
    }
}
