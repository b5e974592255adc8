/*
 * Defines a Xamarin.Forms routing effect and the attached bindable properties that configure a
 * view as a drop target: a flag, commands for drop, drag moved, drag left and long drag over,
 * their parameters, a view cell, activation actions and a target-parent flag. Every property is
 * read and written through a static Get/Set pair that stores the value on whichever BindableObject
 * is passed. A static DropContext is shared by all views, and a change event is raised only when
 * it is set through SetDropContext. DroppableEffectArgs bundles a dispatcher, drag context,
 * position, parameter and optional view cell into one object.
 */
using System;
using Xamarin.Forms;
using SolbeRia.XForms.SDK.Animations;

namespace SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects
{
    public class DroppableEffect : RoutingEffect
    {
        /// <summary>
        /// Defaults to true, so a view is a drop target unless CanDrop is set to false.
        /// </summary>
        public static readonly BindableProperty CanDropProperty = BindableProperty.CreateAttached("CanDrop", typeof(bool), typeof(DroppableEffect),true);
        public static readonly BindableProperty DropCommandProperty = BindableProperty.CreateAttached("DropCommand", typeof(Command), typeof(DroppableEffect),default(Command));
        /// <summary>
        /// Created with Create rather than CreateAttached, like several below; the static accessors
        /// still store the value on whatever BindableObject they receive.
        /// </summary>
        public static readonly BindableProperty DragMovedCommandProperty = BindableProperty.Create("DragMovedCommand", typeof(Command), typeof(DroppableEffect), null);
        public static readonly BindableProperty DragLeftCommandProperty = BindableProperty.Create("DragLeftCommand", typeof(Command), typeof(DroppableEffect), null);
        public static readonly BindableProperty LongDragOverCommandProperty = BindableProperty.Create("LongDragOverCommand", typeof(Command), typeof(DroppableEffect), null);
        /// <summary>
        /// Defaults to 1500 when no delay is set on the view.
        /// </summary>
        public static readonly BindableProperty LongDragOverDelayProperty = BindableProperty.Create("LongDragOverDelay", typeof(int), typeof(DroppableEffect), 1500);
        public static readonly BindableProperty DropCommandParameterProperty = BindableProperty.CreateAttached("DropCommandParameter", typeof(object), typeof(DroppableEffect), null);
        public static readonly BindableProperty LongDragOverCommandParameterProperty = BindableProperty.CreateAttached("LongDragOverCommandParameter", typeof(object), typeof(DroppableEffect), null);
        /// <summary>
        /// Defaults to null, so GetViewCellPatchParameter returns null until a cell is assigned.
        /// </summary>
        public static readonly BindableProperty ViewCellPatchParameterProperty = BindableProperty.CreateAttached("ViewCellPatchParameter", typeof(ViewCell), typeof(DroppableEffect), default(ViewCell));
        public static readonly BindableProperty ActivatedActionProperty = BindableProperty.Create("ActivatedAction", typeof(IAction), typeof(DroppableEffect), default(IAction));
        public static readonly BindableProperty DeactivatedActionProperty = BindableProperty.Create("DeactivatedAction", typeof(IAction), typeof(DroppableEffect), default(IAction));
        /// <summary>
        /// Defaults to true when not set on the view.
        /// </summary>
        public static readonly BindableProperty TargetParentProperty = BindableProperty.CreateAttached("TargetParent", typeof(bool), typeof(DroppableEffect), true);

        /// <summary>
        /// Raised with a null sender and null args, so handlers must read DropContext themselves;
        /// being static, it keeps each handler referenced until that handler is removed.
        /// </summary>
        public static event EventHandler DropContextChanged;

        /// <summary>
        /// One value for the whole process; assigning it directly skips DropContextChanged, which
        /// only SetDropContext raises.
        /// </summary>
        public static object DropContext { get; set; }

        public static void SetDropCommand(BindableObject view, Command dropCommand)
        {
            view.SetValue(DropCommandProperty, dropCommand);
        }

        /// <summary>
        /// Returns null when no command was set, since the property's default is null.
        /// </summary>
        public static Command GetDropCommand(BindableObject view)
        {
            return (Command)view.GetValue(DropCommandProperty);
        }

        public static void SetCanDrop(BindableObject view, bool canDrop)
        {
            view.SetValue(CanDropProperty, canDrop);
        }

        public static bool GetCanDrop(BindableObject view)
        {
            // The unboxing cast is safe when unset because the default is the boxed bool true.
            return (bool)view.GetValue(CanDropProperty);
        }

        public static void SetDragMovedCommand(BindableObject view, Command dragMovedCommand)
        {
            view.SetValue(DragMovedCommandProperty, dragMovedCommand);
        }

        public static Command GetDragMovedCommand(BindableObject view)
        {
            return (Command)view.GetValue(DragMovedCommandProperty);
        }

        public static void SetDragLeftCommand(BindableObject view, Command dragLeftCommand)
        {
            view.SetValue(DragLeftCommandProperty, dragLeftCommand);
        }

        public static Command GetDragLeftCommand(BindableObject view)
        {
            return (Command)view.GetValue(DragLeftCommandProperty);
        }

        public static void SetLongDragOverCommand(BindableObject view, Command longDragOverCommand)
        {
            view.SetValue(LongDragOverCommandProperty, longDragOverCommand);
        }

        public static Command GetLongDragOverCommand(BindableObject view)
        {
            return (Command)view.GetValue(LongDragOverCommandProperty);
        }

        public static void SetLongDragOverDelay(BindableObject view, int longDragOverDelay)
        {
            view.SetValue(LongDragOverDelayProperty, longDragOverDelay);
        }

        public static int GetLongDragOverDelay(BindableObject view)
        {
            // Returns 1500 when no delay was set; the cast matches the int type the property was
            // created with.
            return (int)view.GetValue(LongDragOverDelayProperty);
        }

        public static void SetDropCommandParameter(BindableObject view, object dropCommandParameter)
        {
            view.SetValue(DropCommandParameterProperty, dropCommandParameter);
        }
        
        public static object GetDropCommandParameter(BindableObject view)
        {
            return view.GetValue(DropCommandParameterProperty);
        }

        public static void SetLongDragOverCommandParameter(BindableObject view, object longDragOverCommandParameter)
        {
            view.SetValue(LongDragOverCommandParameterProperty, longDragOverCommandParameter);
        }

        public static object GetLongDragOverCommandParameter(BindableObject view)
        {
            return view.GetValue(LongDragOverCommandParameterProperty);
        }

        /// <summary>
        /// Accepts object while the property type is ViewCell; the getter below casts the stored
        /// value back to ViewCell.
        /// </summary>
        public static void SetViewCellPatchParameter(BindableObject view, object viewCellPatchParameter)
        {
            view.SetValue(ViewCellPatchParameterProperty, viewCellPatchParameter);
        }

        public static ViewCell GetViewCellPatchParameter(BindableObject view)
        {
            return (ViewCell)view.GetValue(ViewCellPatchParameterProperty);
        }

        /// <summary>
        /// Returns null when no action was set, since the default is default(IAction).
        /// </summary>
        public static IAction GetActivatedAction(BindableObject view)
        {
            return (IAction)view.GetValue(ActivatedActionProperty);
        }

        public static void SetActivatedAction(BindableObject view, IAction value)
        {
            view.SetValue(ActivatedActionProperty, value);
        }

        public static IAction GetDeactivatedAction(BindableObject view)
        {
            return (IAction)view.GetValue(DeactivatedActionProperty);
        }

        public static void SetDeactivatedAction(BindableObject view, IAction value)
        {
            view.SetValue(DeactivatedActionProperty, value);
        }

        /// <summary>
        /// Returns true when unset, from the property's default.
        /// </summary>
        public static bool GetTargetParent(BindableObject obj)
        {
            return (bool)obj.GetValue(TargetParentProperty);
        }

        public static void SetTargetParent(BindableObject obj, bool value)
        {
            obj.SetValue(TargetParentProperty, value);
        }

        /// <summary>
        /// The string is the full effect id that Xamarin.Forms uses to resolve the platform effect;
        /// it must match that registration exactly for the effect to attach.
        /// </summary>
        public DroppableEffect() : base("SolbeRia.XForms.SDK.DroppableEffect"){}

        public static void SetDropContext(object ctx)
        {
            // Assigned before the event is raised, so handlers reading DropContext see the new
            // value.
            DropContext = ctx;
            // The null-conditional call makes this a no-op when nothing has subscribed.
            DropContextChanged?.Invoke(null, null);
        }
    }

    /// <summary>
    /// Carries one drag event's data; DragContext and Position are fixed at construction, while the
    /// dispatcher, drag parameter and view cell can be replaced afterwards.
    /// </summary>
    public class DroppableEffectArgs
    {
        public IDroppableEffectDispatcher EffectDispatcher { get; set; }

        public object DragContext { get; }

        public Point Position { get; }

        public object DragParameter { get; set; }

        public ViewCell ViewCellParameter { get; set; }

        /// <summary>
        /// viewCell is optional and leaves ViewCellParameter null when omitted.
        /// </summary>
        public DroppableEffectArgs(IDroppableEffectDispatcher effectDispatcher, object dragContext, Point position, object dragParameter, ViewCell viewCell = null)
        {
            EffectDispatcher = effectDispatcher;
            DragContext = dragContext;
            Position = position;
            DragParameter = dragParameter;
            ViewCellParameter = viewCell;
        }
    }
}
