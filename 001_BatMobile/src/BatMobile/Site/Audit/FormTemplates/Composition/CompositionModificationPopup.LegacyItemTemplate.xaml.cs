/*
 * Builds, in code, the item template that shows a composition hierarchy in the modification popup,
 * with its control templates looked up by resource key. The constructor loads the XAML and binds
 * the popup to a view model built from the given selection items. Each item view picks its header
 * appearance from the bound ItemType through data triggers and shows an indented child row whose
 * visibility follows the item's IsVisible property. Template lookup checks the popup's own
 * resources before the application's, so a key defined on the page takes precedence over an
 * application-wide one.
 */
using System.Collections.Generic;
using BatMobile.SDK.Utils;
using BatMobile.Site.Audit.FormTemplates.Selection;
using BatMobile.Utils;
using PCLStorage;
using SolbeRia.XForms.SDK;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Audit.FormTemplates.Composition
{
    public partial class CompositionModificationPopup: SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage
    {
        private readonly CompositionModificationPopupViewModel _viewModel;
        public CompositionModificationPopup(IEnumerable<SelectionItem> items): base(SDKConstantes.POPUP_DURATION)
        {
            InitializeComponent();
            BindingContext = _viewModel = new CompositionModificationPopupViewModel(items);
        }

        private DataTemplate BuildCompositionItemTemplate()
        {
            // The factory runs for every item view created, so the control templates are looked up
            // again for each item rather than once per popup.
            return new DataTemplate(() =>
            {
                var root = new StackLayout();

                var elementView = new ContentView();

                // Group items get the group header template; an ItemType matching neither trigger
                // leaves this view without a control template.
                var groupTrigger = new DataTrigger(typeof(ContentView))
                {
                    Binding = new Binding("ItemType"),
                    Value = SelectionItemType.Group
                };
                groupTrigger.Setters.Add(new Setter
                {
                    Property = TemplatedView.ControlTemplateProperty,
                    Value = FindControlTemplate("elementGroupTemplate")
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
                    Value = FindControlTemplate("elementFormTemplate")
                });
                // Form items are also shifted 13 units to the left margin, in addition to using
                // the form template.
                formTrigger.Setters.Add(new Setter
                {
                    Property = View.MarginProperty,
                    Value = new Thickness(13, 0, 0, 0)
                });
                elementView.Triggers.Add(formTrigger);

                root.Children.Add(elementView);

                var childrenLayout = new StackLayout
                {
                    Padding = new Thickness(5, 0, 0, 0),
                    Orientation = StackOrientation.Horizontal
                };
                // The whole children row, separator included, is shown or hidden through the
                // item's IsVisible value without rebuilding the view.
                childrenLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible"));

                // A 0.5-wide light gray strip that fills the row's height draws a vertical line
                // beside the nested children.
                var separator = new ContentView
                {
                    VerticalOptions = LayoutOptions.Fill,
                    WidthRequest = 0.5,
                    BackgroundColor = Color.LightGray
                };
                childrenLayout.Children.Add(separator);

                var groupView = new ContentView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ControlTemplate = FindControlTemplate("groupTemplate")
                };
                childrenLayout.Children.Add(groupView);

                root.Children.Add(childrenLayout);

                return root;
            });
        }

        private ControlTemplate FindControlTemplate(string key)
        {
            if(Resources != null && Resources.TryGetValue(key, out object value))
            {
                // A key found here whose value is not a ControlTemplate yields null and does not
                // fall back to the application resources.
                return value as ControlTemplate;
            }

            if(Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value as ControlTemplate;
            }

            // Null reaches the setter or view as its template value when neither dictionary holds
            // the key.
            return null;
        }
    }
}
