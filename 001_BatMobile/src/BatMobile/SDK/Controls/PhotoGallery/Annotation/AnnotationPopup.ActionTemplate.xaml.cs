/*
 * Supplies a data template that turns each annotation action item into a button that shows the
 * action's icon and runs its command.
 */
using SolbeRia.Annotations.Tools;
using SolbeRia.XForms.SDK;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls.PhotoGallery.Annotation
{
    public partial class AnnotationPopup : PopupPageBase
    {
        private DataTemplate CreateActionTemplate()
        {
            // The factory runs for each item, so every action gets its own Button, bound against
            // that item's binding context.
            return new DataTemplate(() =>
            {
                var button = new Button();
                button.SetBinding(Button.CommandProperty, nameof(AnnotationActionViewModel.Command));
                button.SetBinding(Button.ImageSourceProperty, nameof(AnnotationActionViewModel.Icon));
                return button;
            });
        }
    }
}
