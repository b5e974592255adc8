/*
 * Shows an empty-state view whose text and animation both come from the bindable Mode value
 * through GetText and GetAnimationFile. When Mode changes, a static callback raises change
 * notifications for those two computed properties so that XAML bindings on them refresh.
 */
using BatMobile.SDK.Loc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoDataIndicator : ContentView
    {
        public static readonly BindableProperty ModeProperty = BindableProperty.Create(nameof(Mode), typeof(NoDataMode), typeof(NoDataIndicator), NoDataMode.NoData, BindingMode.TwoWay, propertyChanged: OnModeChanged);

        public NoDataMode Mode
        {
            get => (NoDataMode)GetValue(ModeProperty);
            set => SetValue(ModeProperty, value);
        }

        public string Text => Mode.GetText();

        public string AnimationFile => Mode.GetAnimationFile();

        public NoDataIndicator()
        {
            InitializeComponent();
        }

        static void OnModeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is NoDataIndicator ndi)
            {
                // Text and AnimationFile have no stored value, so without these notifications
                // their bindings would keep showing the values from the earlier Mode.
                ndi.OnPropertyChanged(nameof(AnimationFile));
                ndi.OnPropertyChanged(nameof(Text));
            }
        }
    }
}
