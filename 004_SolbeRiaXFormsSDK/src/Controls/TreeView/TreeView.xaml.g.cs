using Xamarin.Forms;
using Xamarin.Forms.Internals;
using SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects;

namespace SolbeRia.XForms.SDK.Controls.TreeView {
    public partial class TreeView : ExtendedScrollView {
        private TreeView @this;

        private void InitializeComponent() {
            INameScope nameScope = NameScope.GetNameScope(this);
            if (nameScope == null)
                nameScope = new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("this", this);
            if (StyleId == null)
                StyleId = "this";
            @this = this;

            var resources = new ResourceDictionary();
            Resources = resources;

            var dropAreaStyle = new Style(typeof(Frame));
            dropAreaStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = new Binding("DropAreaColor", source: this) });
            dropAreaStyle.Setters.Add(new Setter { Property = Xamarin.Forms.Layout.PaddingProperty, Value = new Thickness(0) });
            dropAreaStyle.Setters.Add(new Setter { Property = Frame.CornerRadiusProperty, Value = 3f });
            dropAreaStyle.Setters.Add(new Setter { Property = Frame.HasShadowProperty, Value = false });
            dropAreaStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            dropAreaStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(24, 0, 0, 0) });
            dropAreaStyle.Setters.Add(new Setter { Property = VisualElement.InputTransparentProperty, Value = true });
            dropAreaStyle.Setters.Add(new Setter { Property = Xamarin.Forms.Layout.IsClippedToBoundsProperty, Value = true });
            resources.Add("dropAreaStyle", dropAreaStyle);
            resources.Add("animationDuration", 150);

            var treeTemplate = CreateNodeTemplate();
            resources.Add("treeTemplate", treeTemplate);
            var subTreeTemplate = new DataTemplate(LoadSubTreeTemplate);
            resources.Add("subTreeTemplate", subTreeTemplate);
            var leafTemplate = new DataTemplate(LoadLeafTemplate);
            resources.Add("leafTemplate", leafTemplate);

            var nodeTemplateSelector = new NodeTemplateSelector();
            nodeTemplateSelector.LeafTemplate = leafTemplate;
            nodeTemplateSelector.TreeTemplate = subTreeTemplate;
            resources.Add("nodeTemplateSelector", nodeTemplateSelector);

            SetValue(View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
            SetValue(ExtendedScrollView.IOSBounceProperty, false);
            SetBinding(Xamarin.Forms.Layout.PaddingProperty, new Binding("InnerPadding", source: this));
            SetBinding(DroppableEffect.DragMovedCommandProperty, new Binding("DragMovedCommand", source: this));
            SetValue(DroppableEffect.CanDropProperty, false);

            var rootControl = new TemplatedControl();
            rootControl.ItemTemplate = treeTemplate;
            rootControl.SetBinding(TemplatedControl.ItemProperty, new Binding("RootNode", source: this));
            Content = rootControl;
        }
    }
}
