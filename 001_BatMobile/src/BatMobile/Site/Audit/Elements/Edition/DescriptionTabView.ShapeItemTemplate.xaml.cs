/*
 * Builds the template that draws each shape item as two stacked 30-unit AuditShapeViews: a shape
 * filled with the item's brush, and an outline in the same brush that shows only while the item is
 * selected.
 */
namespace BatMobile.Site.Audit.Elements.Edition
{
    using Xamarin.Forms;

    public partial class DescriptionTabView : ContentView
    {
        private DataTemplate CreateShapeItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var layout = new AbsoluteLayout();

                var filledShape = new AuditShapeView();
                // The source is ResPage because inside the template the binding context is the
                // list item; both layers take their shape from the page's BindingContext.
                filledShape.SetBinding(AuditShapeView.AuditShapeProperty, new Binding("BindingContext.AuditShape", source: ResPage));
                filledShape.SetBinding(AuditShapeView.ShapeBackgroundProperty, "Value.Brush");
                filledShape.SetValue(AuditShapeView.ShapeMarginProperty, 3.0);
                filledShape.SetValue(AuditShapeView.DesiredWidthProperty, 30.0);
                filledShape.WidthRequest = 30.0;
                filledShape.HeightRequest = 30.0;
                layout.Children.Add(filledShape);

                var selectionShape = new AuditShapeView();
                selectionShape.SetBinding(AuditShapeView.AuditShapeProperty, new Binding("BindingContext.AuditShape", source: ResPage));
                // The transparent fill leaves the filled layer visible; because this layer is
                // added second, it is drawn on top.
                selectionShape.SetValue(AuditShapeView.ShapeBackgroundProperty, new BrushTypeConverter().ConvertFromInvariantString("Transparent"));
                selectionShape.SetBinding(AuditShapeView.ShapeStrokeProperty, "Value.Brush");
                selectionShape.SetValue(AuditShapeView.ShapeStrokeThicknessProperty, 1.0);
                selectionShape.SetValue(AuditShapeView.ShapeMarginProperty, 1.0);
                selectionShape.SetValue(AuditShapeView.DesiredWidthProperty, 30.0);
                selectionShape.WidthRequest = 30.0;
                selectionShape.HeightRequest = 30.0;
                // IsSelected is read from the item, so the outline appears only on the selected
                // entry.
                selectionShape.SetBinding(VisualElement.IsVisibleProperty, "IsSelected");
                layout.Children.Add(selectionShape);

                return layout;
            });
        }
    }
}
