/*
 * Builds the two field templates the bulk-edition popup uses: a state field with a localized
 * caption and radio buttons, and an observations field with a caption and a growing text editor.
 * The bindings resolve against each created view's binding context, which must supply the state or
 * observations view-model properties named here. The editor's focus colour comes from GetAppColor,
 * which prefers the page's own resources over the application's.
 */
namespace BatMobile.Site.Reserve.ReservesList.BulkEdition
{
    using Xamarin.Forms;
    using TemplatedPopupPage = SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage;
    using Xamarin.Forms.Xaml;
    using SolbeRia.XForms.SDK.Controls.Popups;
    using BatMobile.SDK.Controls;
    using BatMobile.SDK.Loc;
    using StateRadioButtonsControl = BatMobile.SDK.Controls.StateRadioButtons.StateRadioButtons;

    public partial class ReservesBulkEditionPopup : TemplatedPopupPage
    {
        /// <summary>
        /// Static because it reads no page state; every binding targets the created view's context.
        /// </summary>
        private static DataTemplate CreateStateFieldTemplate()
        {
            return new DataTemplate(() =>
            {
                var stateLabel = new Label();
                var newStateWording = new LocExtension
                {
                    Dict = "Wording.Business",
                    Assembly = "BatMobile",
                    Text = "newState"
                };
                // The localization extension is cast so that it yields a binding, which keeps the
                // caption text bound rather than fixed.
                stateLabel.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)newStateWording).ProvideValue(null));

                var stateButtons = new StateRadioButtonsControl
                {
                    HorizontalOptions = LayoutOptions.Center
                };
                stateButtons.SetBinding(StateRadioButtonsControl.StateValuesProperty, nameof(StateFieldViewModel.StateValues));
                stateButtons.SetBinding(StateRadioButtonsControl.SelectedStateProperty, nameof(StateFieldViewModel.SelectedState));
                stateButtons.SetBinding(StateRadioButtonsControl.CommandProperty, nameof(StateFieldViewModel.SetStateCommand));

                return new StackLayout
                {
                    Spacing = 5d,
                    Children = { stateLabel, stateButtons }
                };
            });
        }

        /// <summary>
        /// An instance method because GetAppColor reads this page's Resources; that call runs
        /// inside the factory, so the colour is looked up each time a view is created.
        /// </summary>
        private DataTemplate CreateObservationsFieldTemplate()
        {
            return new DataTemplate(() =>
            {
                var observationsLabel = new Label();
                observationsLabel.SetBinding(Label.TextProperty, nameof(STObservationsFieldViewModel.Label));

                var observationsEditor = new ExtendedEditor
                {
                    TextColor = Color.Black,
                    FocusedColor = GetAppColor(),
                    AutoSize = EditorAutoSizeOption.TextChanges,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0d),
                    VerticalOptions = LayoutOptions.Start
                };
                observationsEditor.SetBinding(Editor.TextProperty, nameof(STObservationsFieldViewModel.Observations));
                // Caps the auto-sizing editor at 200 units, so long observations stop enlarging
                // the field past that height.
                observationsEditor.SetValue(ExtendedEditor.MaxHeightProperty, 200d);

                return new StackLayout
                {
                    Spacing = 5d,
                    Children = { observationsLabel, observationsEditor }
                };
            });
        }

        private Color GetAppColor()
        {
            // A page-level AppColor entry takes precedence; only when the page lacks one is the
            // application-wide entry used.
            if (Resources != null && Resources.TryGetValue("AppColor", out var pageColor))
                return (Color)pageColor;
            return (Color)Application.Current.Resources["AppColor"];
        }
    }
}
