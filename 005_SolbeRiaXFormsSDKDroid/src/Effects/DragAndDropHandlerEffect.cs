/*
 * Lets a Xamarin.Forms element accept every Android drag event and run the element's CancelCommand
 * when something is dropped on it. OnAttached listens for property changes. At the first change
 * where the renderer is an Android View, the drag handler is attached once, and ViewRenderer_Drag
 * then reads the command from the shared attached properties.
 */
using Android.Views;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using DragAndDropHandlerEffectProperties = SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects.DragAndDropHandlerEffect;

namespace SolbeRia.XForms.SDK.Droid.Effects
{
    public class DragAndDropHandlerEffect : Xamarin.Forms.Platform.Android.PlatformEffect
    {
        private bool _dragInit;

        private void Element_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!_dragInit)
            {
                if (Element is VisualElement element)
                {
                    if (element.GetRenderer() is global::Android.Views.View nativeView)
                    {
                        // Subscribed through a WeakEventHandler wrapper. _dragInit is set only
                        // after this succeeds, so later property changes retry until a native view
                        // exists.
                        nativeView.Drag += new WeakEventHandler<global::Android.Views.View.DragEventArgs>(ViewRenderer_Drag).Handler;
                        _dragInit = true;
                    }
                }
            }
        }

        protected override void OnAttached()
        {
            Element.PropertyChanged += Element_PropertyChanged;
        }

        protected override void OnDetached()
        {
            Element.PropertyChanged -= Element_PropertyChanged;
        }

        private void ViewRenderer_Drag(object sender, global::Android.Views.View.DragEventArgs e)
        {
            if (Element is VisualElement element)
            {
                // Marking Started handled tells Android this view wants the rest of this drag's
                // events, including Drop.
                switch (e.Event.Action)
                {
                    case DragAction.Started:
                    case DragAction.Location:
                    case DragAction.Ended:
                    case DragAction.Entered:
                    case DragAction.Exited:
                        e.Handled = true;
                        break;
                    case DragAction.Drop:
                        e.Handled = true;
                        // The command is read at drop time, so a binding changed mid-drag is
                        // honoured; a null command is skipped.
                        var cancelCommand = DragAndDropHandlerEffectProperties.GetCancelCommand(element);
                        cancelCommand?.Execute(null);
                        break;
                }
            }
        }
    }
}
