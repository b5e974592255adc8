/*
 * Builds in code, with no XAML, a panel for one templated item: a rounded frame holding a tappable
 * title and state label pair, with a switch wrapped in a second button beneath it. Each call to
 * LoadDataTemplate creates new controls and returns their root Grid. Display state comes through
 * TemplateBindings to BindingContext.ClientAffectationsVM of the templated parent. Both commands
 * come from the owner's "contactsTab" element. Localized texts are built by Loc and used both as
 * bindings and as trigger setter values.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using BatMobile.SDK.Loc;
using SolbeRia.XForms.SDK.Controls.Buttons;

namespace BatMobile.Site.Obvobex.Contacts
{
    public partial class ContactsTabView : ContentView
    {
        /// <summary>
        /// Builds in code the visual tree for the OBVOBEX access panel: a labelled status button that
        /// opens a tooltip and a switch that toggles access.
        /// </summary>
        private sealed class ObvobexAccessTemplate
        {
            /// <summary>
            /// The owning view is kept only so its name scope can be searched for "contactsTab"
            /// each time the template loads.
            /// </summary>
            private readonly ContactsTabView owner;

            internal ObvobexAccessTemplate(ContactsTabView owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Creates a LocExtension for the given dictionary and key in the "BatMobile" assembly
            /// and calls ProvideValue with a null service provider. The result is a binding that
            /// can be applied to a Text property or used as a Setter value.
            /// </summary>
            private static BindingBase Loc(string dict, string text)
            {
                var extension = new LocExtension
                {
                    Dict = dict,
                    Assembly = "BatMobile",
                    Text = text
                };
                return ((IMarkupExtension<BindingBase>)extension).ProvideValue(null);
            }

            /// <summary>
            /// Nothing is cached between calls, so each templated item gets its own controls, its
            /// own name scope and its own triggers.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var root = new Grid();
                var accessButton = new ContentButton();

                // The new name scope is attached to this root, so "propObvobexAccess" resolves
                // inside one instance without clashing with other copies of the template.
                var nameScope = new NameScope();
                NameScope.SetNameScope(root, nameScope);
                ((INameScope)nameScope).RegisterName("propObvobexAccess", accessButton);
                if (accessButton.StyleId == null)
                    accessButton.StyleId = "propObvobexAccess";

                // The element is looked up once per load and then used as an explicit binding
                // Source, so the commands come from the tab rather than from each button's
                // BindingContext.
                object contactsTab = owner.FindByName<object>("contactsTab");

                // One star row and one auto column let the root take the frame's width while the
                // frame itself aligns to the end.
                root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                // The whole panel is shown only when OBVOBEX client access is enabled for the client.
                root.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("BindingContext.ClientAffectationsVM.IsObvobexClientEnabled"));

                var frame = new Xamarin.Forms.PancakeView.PancakeView();
                frame.SetValue(Xamarin.Forms.PancakeView.PancakeView.CornerRadiusProperty, new CornerRadius(3));
                frame.BackgroundColor = Color.FromRgb(246, 246, 246);
                frame.Padding = new Thickness(10, 5);
                frame.HorizontalOptions = LayoutOptions.End;

                // Row 0 is fixed at 30 and row 1 sizes to its content. The access button spans
                // both rows, and the toggle button sits in row 1 over its lower part because it is
                // added later.
                var frameGrid = new Grid { RowSpacing = 0 };
                frameGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
                frameGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                frameGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                Grid.SetRow(accessButton, 0);
                Grid.SetRowSpan(accessButton, 2);
                // The button's BindingContext is the view model, but the labels inside it still
                // use TemplateBindings with the full path.
                accessButton.SetBinding(BindableObject.BindingContextProperty, new TemplateBinding("BindingContext.ClientAffectationsVM"));
                accessButton.SetValue(ContentButton.ClickedOpacityProperty, 0.5);
                accessButton.SetBinding(ContentButton.CommandProperty, new Binding("OpenObvobexAccessTooltipCommand", source: contactsTab));
                // The button passes itself as the command parameter, so the command receives the
                // control that was tapped.
                accessButton.SetValue(ContentButton.CommandParameterProperty, accessButton);

                var labelsGrid = new Grid { RowSpacing = 0 };
                labelsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                labelsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                labelsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var titleLabel = new Label
                {
                    TextColor = Color.FromRgb(48, 48, 48),
                    FontSize = 11,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(titleLabel, 0);
                titleLabel.SetBinding(Label.TextProperty, Loc("Wording.Business", "obvobexClientAccess"));
                labelsGrid.Children.Add(titleLabel);

                var stateLabel = new Label
                {
                    TextColor = Color.DimGray,
                    FontSize = 10,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(stateLabel, 1);
                stateLabel.SetBinding(Label.TextProperty, Loc("Wording.Skeleton", "inactive"));

                // The trigger fires only while HasObvobexClientAccess reads as "True"; otherwise the
                // label keeps the inactive text and DimGray color set above.
                var activeTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new TemplateBinding("BindingContext.ClientAffectationsVM.HasObvobexClientAccess"),
                    Value = "True"
                };
                // AppColor is read once from the application resources when the template loads, so
                // later changes to that resource do not reach existing labels, and a missing key
                // throws.
                activeTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Application.Current.Resources["AppColor"] });
                // The setter value is a binding from Loc, so the active text is localized in the
                // same way as the inactive default.
                activeTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = Loc("Wording.Skeleton", "active") });
                stateLabel.Triggers.Add(activeTrigger);
                labelsGrid.Children.Add(stateLabel);

                accessButton.Content = labelsGrid;
                frameGrid.Children.Add(accessButton);

                var toggleButton = new ContentButton();
                Grid.SetRow(toggleButton, 1);
                toggleButton.SetValue(ContentButton.ClickedOpacityProperty, 0.5);
                toggleButton.SetBinding(ContentButton.CommandParameterProperty, new TemplateBinding("BindingContext.ClientAffectationsVM"));
                toggleButton.SetBinding(ContentButton.CommandProperty, new Binding("BindingContext.ToggleObvobexClientAccessCommand", source: contactsTab));

                // The toggle fades to 0.2 opacity whenever IsEnabled is false and goes back to
                // full opacity when it becomes true again.
                var disabledTrigger = new Trigger(typeof(ContentButton))
                {
                    Property = VisualElement.IsEnabledProperty,
                    Value = false
                };
                disabledTrigger.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.2 });
                toggleButton.Triggers.Add(disabledTrigger);

                var accessSwitch = new Switch
                {
                    HorizontalOptions = LayoutOptions.Center,
                    InputTransparent = true
                };
                // The switch only mirrors HasObvobexClientAccess; because it is input transparent,
                // taps reach the enclosing toggleButton, which runs the command instead of
                // flipping the switch directly.
                accessSwitch.SetBinding(Switch.IsToggledProperty, new TemplateBinding("BindingContext.ClientAffectationsVM.HasObvobexClientAccess"));
                toggleButton.Content = accessSwitch;
                frameGrid.Children.Add(toggleButton);

                frame.Content = frameGrid;
                root.Children.Add(frame);
                return root;
            }
        }
    }
}
