/*
 * Builds the view for one tree node in code: a header row above a collapsible children row,
 * stacked vertically. The header's narrow left column shows "-" or "+" according to the item's
 * IsOpen, and tapping it runs the TreeView's SwitchTreeVisibilityCommand with the item as
 * parameter. The header's wide column renders the item through the TreeView's ItemTemplateSelector
 * inside a draggable, asynchronously loaded TemplatedControl. The children row repeats that left
 * column with a thin indicator line that reacts to hover, and renders the item again with the
 * "treeTemplate" resource. Bindings without a source resolve against the node's binding context,
 * while those with source: this read TreeView properties.
 */
namespace SolbeRia.XForms.SDK.Controls.TreeView
{
    using SolbeRia.XForms.SDK.Controls.DragAndDrop;
    using Xamarin.Forms;

    public partial class TreeView : ExtendedScrollView
    {
        /// <summary>
        /// Returns the root StackLayout typed as object and attaches it to no parent, so the caller
        /// decides where the node view is placed.
        /// </summary>
        private object LoadSubTreeTemplate()
        {
            var expanderTapGestureRecognizer = new TapGestureRecognizer();
            // The command comes from the TreeView, while the parameter binding "." passes the node
            // item itself, so one shared command knows which node to toggle.
            expanderTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("SwitchTreeVisibilityCommand", source: this));
            expanderTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty,
                new Binding("."));

            var expanderLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#2F2F2F"),
                FontSize = 15d,
                Text = "-",
                Margin = new Thickness(0d, -3d, 0d, 0d),
            };

            // The text starts as "-", and this trigger swaps it to "+" while IsOpen is false, so
            // the glyph follows the item's state without event code.
            var collapsedLabelTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsOpen"),
                Value = "false",
            };
            collapsedLabelTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "+" });
            expanderLabel.Triggers.Add(collapsedLabelTrigger);

            var expanderFrame = new Frame
            {
                HasShadow = false,
                Padding = new Thickness(0d),
                HeightRequest = 15d,
                WidthRequest = 15d,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.White,
                BorderColor = Color.FromHex("#2F2F2F"),
                Content = expanderLabel,
            };

            var expanderContainer = new ContentView
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Content = expanderFrame,
            };
            // Column 0 is the fixed 24-unit expander column defined below, and the draggable item
            // content goes into the star-sized column 1.
            Grid.SetColumn(expanderContainer, 0);
            expanderContainer.GestureRecognizers.Add(expanderTapGestureRecognizer);

            // The item template, skeleton height delegate and item all come through bindings
            // rather than fixed values, so changing the TreeView's selector or delegate reaches
            // nodes that are already built.
            var subTreeControl = new TemplatedControl
            {
                AsyncLoading = true,
            };
            subTreeControl.SetBinding(TemplatedControl.GetSkeletonLoaderHeightDelegateProperty,
                new Binding("GetSkeletonLoaderHeightDelegate", source: this));
            subTreeControl.SetBinding(TemplatedControl.ItemTemplateProperty,
                new Binding("ItemTemplateSelector", source: this));
            subTreeControl.SetBinding(TemplatedControl.ItemProperty, new Binding("."));

            // The same control serves as both click container and content, so the whole rendered
            // item is the drag and click surface, and CanDrag on the TreeView switches dragging on
            // or off.
            var draggableView = new DraggableView
            {
                ClickContainer = subTreeControl,
                Content = subTreeControl,
            };
            Grid.SetColumn(draggableView, 1);
            draggableView.SetBinding(DraggableView.DragModeProperty, new Binding("DragMode", source: this));
            draggableView.SetBinding(DraggableView.DragContextProperty, new Binding("."));
            draggableView.SetBinding(DraggableView.IsDraggableProperty, new Binding("CanDrag", source: this));

            var itemGrid = new Grid
            {
                ColumnSpacing = 0d,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(24d) },
                    new ColumnDefinition { Width = GridLength.Star },
                },
            };
            itemGrid.Children.Add(expanderContainer);
            itemGrid.Children.Add(draggableView);

            var treeIndicatorHoverBehavior = new TreeIndicatorHoverBehavior();
            treeIndicatorHoverBehavior.SetBinding(TreeIndicatorHoverBehavior.TreeContextProperty, new Binding("."));
            // The base color is bound to the ContainerIndicatorColor value read while this
            // template is built, whereas the hover color follows the TreeView property by path.
            treeIndicatorHoverBehavior.SetBinding(TreeIndicatorHoverBehavior.BackgroundColorProperty,
                new Binding(".", source: ContainerIndicatorColor));
            treeIndicatorHoverBehavior.SetBinding(TreeIndicatorHoverBehavior.HoverBackgroundColorProperty,
                new Binding("ContainerHoverIndicatorColor", source: this));

            var treeIndicatorLine = new ContentView
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0d, 4d),
                WidthRequest = 1d,
            };
            Grid.SetColumn(treeIndicatorLine, 0);
            treeIndicatorLine.SetBinding(VisualElement.BackgroundColorProperty,
                new Binding(".", source: ContainerIndicatorColor));
            treeIndicatorLine.Behaviors.Add(treeIndicatorHoverBehavior);

            object treeTemplate;
            // The TreeView's own resources take precedence. If neither dictionary holds
            // "treeTemplate", the application lookup throws, and the cast below needs the value to
            // be a DataTemplate.
            if (!this.Resources.TryGetValue("treeTemplate", out treeTemplate))
            {
                treeTemplate = Application.Current.Resources["treeTemplate"];
            }

            var childrenControl = new TemplatedControl
            {
                ItemTemplate = (DataTemplate)treeTemplate,
            };
            Grid.SetColumn(childrenControl, 1);
            // Collapsing hides this control through its own binding, and the trigger below also
            // hides the whole row, including the indicator line.
            childrenControl.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsOpen"));
            childrenControl.SetBinding(TemplatedControl.ItemProperty, new Binding("."));

            var childrenGrid = new Grid
            {
                ColumnSpacing = 0d,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(24d) },
                    new ColumnDefinition { Width = GridLength.Star },
                },
            };

            var collapsedChildrenTrigger = new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("IsOpen"),
                Value = "false",
            };
            collapsedChildrenTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            childrenGrid.Triggers.Add(collapsedChildrenTrigger);

            childrenGrid.Children.Add(treeIndicatorLine);
            childrenGrid.Children.Add(childrenControl);

            // Zero spacing keeps the children row directly beneath the header row.
            var treeItemLayout = new StackLayout
            {
                Spacing = 0d,
            };
            treeItemLayout.Children.Add(itemGrid);
            treeItemLayout.Children.Add(childrenGrid);

            return treeItemLayout;
        }
    }
}
