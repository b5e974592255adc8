/*
 * A routing effect that resolves to a platform effect through its fixed id string. It also
 * declares an attached CancelCommand of type Command, which is registered with DroppableEffect as
 * its declaring type.
 */
using Xamarin.Forms;

namespace SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects
{
    public class DragAndDropHandlerEffect : RoutingEffect
    {
        public static readonly BindableProperty CancelCommandProperty =
            BindableProperty.CreateAttached(
                "CancelCommand",
                typeof(Command),
                typeof(DroppableEffect),
                null);

        public static void SetCancelCommand(BindableObject view, Command cancelCommand)
        {
            view.SetValue(CancelCommandProperty, cancelCommand);
        }

        public static Command GetCancelCommand(BindableObject view)
        {
            return (Command)view.GetValue(CancelCommandProperty);
        }

        /// <summary>
        /// This id must match the one the platform effect is exported under, or no effect is
        /// attached.
        /// </summary>
        public DragAndDropHandlerEffect() : base("SolbeRia.XForms.SDK.DragAndDropHandlerEffect")
        {
        }
    }

}
