/*
 * Builds the data template for one module field in the bulk edition popup. Each item shows a label
 * above a filterable combo box, and both controls bind to a ModuleFieldViewModel. The combo box
 * offers the view model's Modules and writes the chosen module back to SelectedModule.
 */
using BatMobile.SDK.Controls;
using SolbeRia.XForms.SDK.Controls.Popups;
using Xamarin.Forms;
using TemplatedPopupPage = SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage;
using Xamarin.Forms.Xaml;
using StackLayout = Xamarin.Forms.StackLayout;

namespace BatMobile.Site.Reserve.ReservesList.BulkEdition
{
    public partial class ReservesBulkEditionPopup : TemplatedPopupPage
    {
        #region ModuleFieldTemplate

        private DataTemplate CreateModuleFieldTemplate()
        {
            // The factory runs for each item the template realizes, so every field gets its own
            // label and combo box.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout { Spacing = 5d };

                var label = new Label();
                label.SetBinding(Label.TextProperty, nameof(ModuleFieldViewModel.Label));
                layout.Children.Add(label);

                var comboBox = new FilterableComboBox();
                comboBox.SetValue(FilterableComboBoxBase.ItemBackgroundColorProperty, Color.LightGray);
                comboBox.SetValue(FilterableComboBoxBase.ExpansionHeightProperty, 200d);
                comboBox.SelectedTextColor = GetAppColor();
                comboBox.SetBinding(FilterableComboBoxBase.ItemsSourceProperty, nameof(ModuleFieldViewModel.Modules));
                // TwoWay mode makes picking an entry update SelectedModule on the view model.
                comboBox.SetBinding(FilterableComboBoxBase.SelectedItemProperty, nameof(ModuleFieldViewModel.SelectedModule), BindingMode.TwoWay);
                // The markup extension is called directly in code, with no service provider, to
                // get an IndirectBinding that uses each module's Name as the item value.
                comboBox.ItemValueBinding = ((IMarkupExtension<IndirectBinding>)new IndirectBindingExtension { Path = "Name" }).ProvideValue(null);
                layout.Children.Add(comboBox);

                return layout;
            });
        }

        #endregion
    }
}
