/*
 * Builds in code the item list shown inside this popup. CreateItemsControl creates a list bound to
 * the templated parent's Items and hands CreateItemView to a DataTemplate as the per-item factory.
 * Each row gets an element view whose control template is chosen by ItemType, followed by an
 * indented row of nested content that sits beside a thin divider. Templates are looked up through
 * FindResource, which checks the page's resources before the application's.
 */
using BatMobile.Site.Audit.Elements;
using BatMobile.SDK.Controls;
using BatMobile.Site.Audit.FormTemplates.Selection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Audit.FormTemplates.Composition
{
    public partial class CompositionModificationPopup : SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage
    {
        private object CreateItemsControl()
        {
            var itemsControl = new ItemsControl();
            // Binds the control's BindingContext to the templated parent's, the group whose Items
            // it lists.
            itemsControl.SetBinding(BindingContextProperty, new Binding("BindingContext", source: RelativeBindingSource.TemplatedParent));
            itemsControl.SetValue(ScrollView.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Never);
            itemsControl.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
            // The "Items" path resolves against the BindingContext bound above, so it lists the
            // templated parent's group.
            itemsControl.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Items"));
            // DataTemplate calls CreateItemView once per item, so every row gets its own views and
            // triggers instead of sharing instances.
            itemsControl.SetValue(ItemsControl.ItemTemplateProperty, new DataTemplate(CreateItemView));
            return itemsControl;
        }

        private object CreateItemView()
        {
            var itemLayout = new StackLayout();

            var elementView = new ContentView();

            // Triggers pick the template by ItemType; an item that is neither Group nor Form
            // leaves this ContentView with no template and no content.
            var groupTrigger = new DataTrigger(typeof(ContentView))
            {
                Binding = new Binding("ItemType"),
                Value = SelectionItemType.Group
            };
            groupTrigger.Setters.Add(new Setter
            {
                Property = TemplatedView.ControlTemplateProperty,
                Value = FindResource("elementGroupTemplate")
            });
            elementView.Triggers.Add(groupTrigger);

            var formTrigger = new DataTrigger(typeof(ContentView))
            {
                Binding = new Binding("ItemType"),
                Value = SelectionItemType.Form
            };
            formTrigger.Setters.Add(new Setter
            {
                Property = TemplatedView.ControlTemplateProperty,
                Value = FindResource("elementFormTemplate")
            });
            // Only Form items are shifted 13 units right of Group items.
            formTrigger.Setters.Add(new Setter
            {
                Property = View.MarginProperty,
                Value = new Thickness(13, 0, 0, 0)
            });
            elementView.Triggers.Add(formTrigger);

            itemLayout.Children.Add(elementView);

            var childrenLayout = new StackLayout
            {
                Padding = new Thickness(5, 0, 0, 0),
                Orientation = StackOrientation.Horizontal
            };
            // Hides the whole nested row when the item's IsVisible is false.
            childrenLayout.SetBinding(IsVisibleProperty, new Binding("IsVisible"));

            // A 0.5-wide light gray strip stretched to the row's height, drawn as a guide line
            // left of the nested content.
            var divider = new ContentView
            {
                VerticalOptions = LayoutOptions.Fill,
                WidthRequest = 0.5,
                BackgroundColor = Color.LightGray
            };
            childrenLayout.Children.Add(divider);

            var groupView = new ContentView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ControlTemplate = (ControlTemplate)FindResource("groupTemplate")
            };
            childrenLayout.Children.Add(groupView);

            itemLayout.Children.Add(childrenLayout);
            return itemLayout;
        }

        /// <summary>
        /// Page Resources are checked first, so a page key overrides an application key with the
        /// same name; a key found in neither returns null.
        /// </summary>
        private object FindResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
