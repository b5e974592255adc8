/*
 * Dispatches the current started drag event from a parent of type T.
 */
using Xamarin.Forms;

namespace SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects
{
    public interface IDroppableEffectDispatcher
    {
        void DispatchCurrentStartedDragEventFromParentOfType<T>() where T : VisualElement;
    }
}
