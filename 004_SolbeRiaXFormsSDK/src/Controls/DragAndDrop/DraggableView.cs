/*
 * A content view that carries bindable drag settings (draggable flag, drag mode, drag context,
 * long-press flag, click container). It also declares attached click and long-click commands, with
 * their parameters, that any VisualElement can hold. Drag start and end are signalled through
 * static events shared by every instance. NotifyIsDraggingChanged flips a single static flag,
 * raising DragStarted on one call and DragEnded on the next. Because the flag and the events are
 * static, only one drag is tracked at a time across all views.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace SolbeRia.XForms.SDK.Controls.DragAndDrop
{
    public class DraggableView : ContentView
    {
        /// <summary>
        /// Shared by every DraggableView: true from a DragStarted until the following DragEnded.
        /// </summary>
        static bool _dragStarted = false;

        /// <summary>
        /// Static events, so a handler attached here hears drags started or ended by any instance.
        /// </summary>
        public static event EventHandler<DragChangedArgs> DragStarted;
        public static event EventHandler<DragChangedArgs> DragEnded;

        public static readonly BindableProperty LongPressedProperty =
            BindableProperty.Create(nameof(LongPressed), typeof(bool), typeof(DraggableView));

        public static readonly BindableProperty IsDraggableProperty =
            BindableProperty.Create("IsDraggable", typeof(bool), typeof(DraggableView));

        /// <summary>
        /// Defaults to DragMode.Simple when nothing is bound.
        /// </summary>
        public static readonly BindableProperty DragModeProperty =
            BindableProperty.Create("DragMode", typeof(DragMode), typeof(DraggableView), DragMode.Simple);

        public static readonly BindableProperty DragContextProperty = BindableProperty.Create(
            "DragContext", typeof(object), typeof(DraggableView), default(object));

        public object DragContext
        {
            get => GetValue(DragContextProperty);
            set => SetValue(DragContextProperty, value);
        }

        public bool IsDraggable
        {
            get => (bool)GetValue(IsDraggableProperty);
            set => SetValue(IsDraggableProperty, value);
        }

        public DragMode DragMode
        {
            get => (DragMode)GetValue(DragModeProperty);
            set => SetValue(DragModeProperty, value);
        }

        public bool LongPressed
        {
            get => (bool)GetValue(LongPressedProperty);
            set => SetValue(LongPressedProperty, value);
        }


        public static readonly BindableProperty ClickContainerProperty =
            BindableProperty.Create(nameof(ClickContainer), typeof(ContentView), typeof(DraggableView));
        public ContentView ClickContainer
        {
            // Falls back to this view when no container was set, so the getter does not hand back
            // null for an unset value.
            get => (ContentView)GetValue(ClickContainerProperty) ?? this;
            set => SetValue(ClickContainerProperty, value);
        }

        /// <summary>
        /// Registered as attached, so it can be set on any VisualElement and not only on a
        /// DraggableView; the other three command properties below work the same way.
        /// </summary>
        public static readonly BindableProperty ClickCommandProperty =
            BindableProperty.CreateAttached("ClickCommand", typeof(ICommand), typeof(DraggableView), null);

        public static ICommand GetClickCommand(VisualElement obj)
        {
            return (ICommand)obj.GetValue(ClickCommandProperty);
        }

        public static void SetClickCommand(VisualElement obj, ICommand value)
        {
            obj.SetValue(ClickCommandProperty, value);
        }

        public static readonly BindableProperty LongClickCommandProperty =
            BindableProperty.CreateAttached("LongClickCommand", typeof(ICommand), typeof(DraggableView), null);

        public static ICommand GetLongClickCommand(VisualElement obj)
        {
            return (ICommand)obj.GetValue(LongClickCommandProperty);
        }

        public static void SetLongClickCommand(VisualElement obj, ICommand value)
        {
            obj.SetValue(LongClickCommandProperty, value);
        }

        public static readonly BindableProperty LongClickCommandParameterProperty =
            BindableProperty.CreateAttached("LongClickCommandParameter", typeof(object), typeof(DraggableView), null);

        public static object GetLongClickCommandParameter(VisualElement obj)
        {
            return obj.GetValue(LongClickCommandParameterProperty);
        }

        public static void SetLongClickCommandParameter(VisualElement obj, object value)
        {
            obj.SetValue(LongClickCommandParameterProperty, value);
        }

        public static readonly BindableProperty ClickCommandParameterProperty =
            BindableProperty.CreateAttached("ClickCommandParameter", typeof(object), typeof(DraggableView), null);

        public static object GetClickCommandParameter(VisualElement obj)
        {
            return obj.GetValue(ClickCommandParameterProperty);
        }

        public static void SetClickCommandParameter(VisualElement obj, object value)
        {
            obj.SetValue(ClickCommandParameterProperty, value);
        }

        /// <summary>
        /// Toggle driven by the static flag. A non-null view while idle sets the flag and raises
        /// DragStarted. Any call while a drag is started clears it and raises DragEnded, even when
        /// a different non-null view is passed. A null view while idle does nothing.
        /// </summary>
        public static void NotifyIsDraggingChanged(DraggableView view)
        {
            if (view != null && !_dragStarted)
            {
                _dragStarted = true;
                // The view is the sender and its DragContext is read at this moment, so later
                // changes to it are not seen by these handlers.
                DragStarted?.Invoke(view, new DragChangedArgs {DragContext = view.DragContext});
            }
            else if (_dragStarted)
            {
                _dragStarted = false;
                // Sender is null and DragContext is left null, so handlers that need the context
                // must keep it from DragStarted.
                DragEnded?.Invoke(null, new DragChangedArgs());
            }
        }
    }
}
