/*
 * Hosts a panel whose view model arrives through a bindable property, and each time that property
 * changes the new value becomes the panel's binding context, so the XAML bindings resolve against
 * it.
 */
using BatMobile.SDK.Controls;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolbeRia.XForms.SDK.Controls.Interactive;

namespace BatMobile.Skeleton.Authentication
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuthenticationSettingsPanel : InteractiveStackLayout
    {

        /// <summary>
        /// Defaults to null and binds one way, and the change callback is what ties the value to
        /// the XAML bindings.
        /// </summary>
        public static readonly BindableProperty ViewModelProperty =
            BindableProperty.Create(nameof(ViewModel), typeof(AuthenticationSettingsPanelViewModel),
                typeof(AuthenticationSettingsPanel), null, BindingMode.OneWay,
                  propertyChanged: OnViewModelChanged);

        public AuthenticationSettingsPanelViewModel ViewModel
        {
            get { return (AuthenticationSettingsPanelViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        public AuthenticationSettingsPanel()
        {
            InitializeComponent();
        }

        private static void OnViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as AuthenticationSettingsPanel;
            if (view != null)
            {
                // Swapping the binding context makes the panel's bindings resolve against the new
                // view model, and setting it to null clears them.
                view.BindingContext = newValue;
            }
        }
    }
}
