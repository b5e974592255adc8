/*
 * Builds in code the view for one element item: a square button holding an AbsoluteLayout that
 * stacks a selection ring, a status-filled shape, a centred number and a corner type icon. Every
 * binding without a source resolves against the item's binding context (Shape, IsSelected,
 * StatusBrush, NumberPresentation, TypeIcon). A tap goes to the owning page's
 * ElementOutOfPlan_Tapped handler. Each call to LoadDataTemplate returns a new, unshared tree.
 */
using BatMobile.Site.Audit.Elements;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Audit.Plan
{
    public partial class AuditPlanPage : Skeleton.Framework.PageSkeleton
    {
        private sealed partial class ElementOutOfPlanTemplate
        {
            /// <summary>
            /// Owning page whose tap handler is attached in LoadDataTemplate; it must be set before
            /// that call, or the handler subscription throws NullReferenceException.
            /// </summary>
            internal AuditPlanPage root;

            internal object LoadDataTemplate()
            {
                var elementButton = new ContentButton
                {
                    StyleId = "elementButton"
                };
                // Width follows the button's own Height, so it stays square: a height of 40 gives
                // a width of 40.
                elementButton.SetBinding(VisualElement.WidthRequestProperty, new Binding("Height", source: elementButton));
                elementButton.SetValue(ContentButton.ClickedOpacityProperty, 0.5);
                elementButton.SetValue(ContentButton.ClickedTextColorProperty, Color.Transparent);
                elementButton.Tapped += root.ElementOutOfPlan_Tapped;

                var elementOutOfPlanBody = new AbsoluteLayout();

                // Outer shape acts as a selection ring: transparent fill, a 1-unit stroke in the
                // status brush, shown only while IsSelected is true.
                var auditElementOutOfPlanView = new AuditShapeView();
                auditElementOutOfPlanView.SetBinding(AuditShapeView.AuditShapeProperty, new Binding("Shape"));
                auditElementOutOfPlanView.SetValue(AuditShapeView.ShapeBackgroundProperty, new BrushTypeConverter().ConvertFromInvariantString("Transparent"));
                auditElementOutOfPlanView.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected"));
                auditElementOutOfPlanView.SetBinding(AuditShapeView.ShapeStrokeProperty, new Binding("StatusBrush"));
                auditElementOutOfPlanView.SetValue(AuditShapeView.ShapeStrokeThicknessProperty, 1d);
                auditElementOutOfPlanView.SetValue(AuditShapeView.ShapeMarginProperty, 1d);
                auditElementOutOfPlanView.SetValue(AuditShapeView.DesiredWidthProperty, 34d);
                auditElementOutOfPlanView.WidthRequest = 34;
                auditElementOutOfPlanView.HeightRequest = 34;
                elementOutOfPlanBody.Children.Add(auditElementOutOfPlanView);

                // Inner shape is always visible and filled with the status brush; its margin of 3
                // against the ring's 1 leaves a gap between fill and ring.
                var auditElementOutOfPlanInnerView = new AuditShapeView();
                auditElementOutOfPlanInnerView.SetBinding(AuditShapeView.AuditShapeProperty, new Binding("Shape"));
                auditElementOutOfPlanInnerView.SetBinding(AuditShapeView.ShapeBackgroundProperty, new Binding("StatusBrush"));
                auditElementOutOfPlanInnerView.SetValue(AuditShapeView.ShapeMarginProperty, 3d);
                auditElementOutOfPlanInnerView.SetValue(AuditShapeView.DesiredWidthProperty, 34d);
                auditElementOutOfPlanInnerView.WidthRequest = 34;
                auditElementOutOfPlanInnerView.HeightRequest = 34;
                elementOutOfPlanBody.Children.Add(auditElementOutOfPlanInnerView);

                // Children added later draw on top, so the label and icon sit above both shapes.
                var auditElementNumberPresentationLabel = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.White,
                    FontSize = 10
                };
                auditElementNumberPresentationLabel.SetBinding(Label.TextProperty, new Binding("NumberPresentation"));
                // Proportional bounds (0,0,1,1) stretch the label over the whole layout, so its
                // centred text lands in the middle of the shape.
                AbsoluteLayout.SetLayoutBounds(auditElementNumberPresentationLabel, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(auditElementNumberPresentationLabel, AbsoluteLayoutFlags.All);
                elementOutOfPlanBody.Children.Add(auditElementNumberPresentationLabel);

                var auditElementTypeIconAwesome = new AwesomeLabel();
                auditElementTypeIconAwesome.SetBinding(Label.TextProperty, new Binding("TypeIcon"));
                auditElementTypeIconAwesome.SetValue(Label.FontSizeProperty, 10d);
                auditElementTypeIconAwesome.SetValue(Label.TextColorProperty, Color.FromHex("#333333"));
                // Proportional position (1,1) pins the icon to the bottom-right corner, and -1
                // width and height let it size to its glyph.
                AbsoluteLayout.SetLayoutBounds(auditElementTypeIconAwesome, new Rectangle(1, 1, -1, -1));
                AbsoluteLayout.SetLayoutFlags(auditElementTypeIconAwesome, AbsoluteLayoutFlags.PositionProportional);
                elementOutOfPlanBody.Children.Add(auditElementTypeIconAwesome);

                elementButton.Content = elementOutOfPlanBody;
                return elementButton;
            }
        }
    }
}
