/*
 * Builds the view used as the data template for title nodes in the notes tree. Tap, long press,
 * drag-over and drop on a title are sent as commands to the page's view model, reached through the
 * element named thisFile, while the command parameters come from the node's own binding context.
 * While something is dragged over a title, its color animates between white and a themed drag-over
 * color.
 */
using BatMobile.Site.CompteRendu.Views.TreeView.Elements;
using SolbeRia.XForms.SDK.Animations;
using SolbeRia.XForms.SDK.Animations.Actions;
using SolbeRia.XForms.SDK.Controls.DragAndDrop;
using SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects;
using Xamarin.Forms;

namespace BatMobile.Site.CompteRendu.Views.TreeView
{
    public partial class NotesMinuteTreePage
    {
        private object LoadTitleDataTemplate()
        {
            // Bindings whose paths start with BindingContext use this element as their source, so
            // they reach the page's view model instead of the tree node's context.
            object thisFile = this.FindByName<object>("thisFile");

            MinuteElementTitleView element = new MinuteElementTitleView();

            element.SetBinding(DraggableView.ClickCommandProperty, new Binding("BindingContext.EditTitleCommand", source: thisFile));
            element.SetBinding(DraggableView.ClickCommandParameterProperty, new Binding("Data"));
            element.SetBinding(DraggableView.LongClickCommandProperty, new Binding("BindingContext.OpenSelectionModeCommand", source: thisFile));
            element.SetBinding(DraggableView.LongClickCommandParameterProperty, new Binding("Data"));
            element.SetBinding(DroppableEffect.DropCommandProperty, new Binding("BindingContext.DropInTitleCommand", source: thisFile));
            // "." passes the node's whole binding context to the drop command, whereas taps pass
            // only its Data.
            element.SetBinding(DroppableEffect.DropCommandParameterProperty, new Binding("."));
            element.SetValue(DroppableEffect.TargetParentProperty, false);
            element.SetBinding(DroppableEffect.LongDragOverCommandProperty, new Binding("BindingContext.ExpandTitleCommand", source: thisFile));
            element.SetBinding(DroppableEffect.LongDragOverCommandParameterProperty, new Binding("."));
            element.SetBinding(VisualElement.InputTransparentProperty, new Binding("BindingContext.DisableTitle", source: thisFile));
            element.SetBinding(MinuteElementTitleView.IsInSelectionModeProperty, new Binding("BindingContext.IsInSelectionMode", source: thisFile));

            SizeAndColorAction deactivatedAction = new SizeAndColorAction();
            deactivatedAction.SetValue(SizeAndColorAction.FinalColorProperty, Color.White);
            deactivatedAction.SetValue(AnimationBase.DurationProperty, 150);
            element.SetValue(DroppableEffect.DeactivatedActionProperty, deactivatedAction);

            object dragOverColor;
            // Page resources are checked before application resources, so a page-level color
            // overrides the app-wide one.
            if (!Resources.TryGetValue("MinuteTitleDragOverColor", out dragOverColor))
                Application.Current.Resources.TryGetValue("MinuteTitleDragOverColor", out dragOverColor);

            SizeAndColorAction activatedAction = new SizeAndColorAction();
            // The key must be found in one of the two dictionaries and hold a Color, or this cast
            // throws.
            activatedAction.FinalColor = (Color)dragOverColor;
            activatedAction.SetValue(AnimationBase.DurationProperty, 150);
            element.SetValue(DroppableEffect.ActivatedActionProperty, activatedAction);

            // Attaches the effect that the DroppableEffect properties set above are configured
            // for.
            element.Effects.Add(new DroppableEffect());
            return element;
        }
    }
}
