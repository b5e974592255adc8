/*
 * Defines a page that takes its view model as binding context and asks it to load its data
 * template, and builds a factory for draggable, droppable title rows. Each title view sends
 * clicks, long clicks, drops and long drag-overs to commands on the page's binding context. Drop
 * feedback animates the title to a drag-over color and back to white.
 */
using System;
using BatMobile.Site.CompteRendu.Views.TreeView.Elements;
using SolbeRia.XForms.SDK.Animations;
using SolbeRia.XForms.SDK.Animations.Actions;
using SolbeRia.XForms.SDK.Controls.DragAndDrop;
using SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Intemperies
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IntemperiesMinuteTreePage : Skeleton.Framework.PageSkeleton
    {
        public IntemperiesMinuteTreePage()
        {
            InitializeComponent();
        }

        public IntemperiesMinuteTreePage(ViewModels.TreeView.Intemperies.IntemperiesMinuteTreeViewModel viewModel)
        {
            // Any exception from initialization or template loading is reported through SendError
            // rather than thrown, so the caller can still get a partly set-up page.
            try
            {
                InitializeComponent();

                BindingContext = viewModel;

                viewModel.LoadDataTemplate();
            }
            catch (Exception ex)
            {
                Site.App.SendError(ex);
            }
        }

        private DataTemplate CreateTitleTemplate()
        {
            return new DataTemplate(() =>
            {
                var titleView = new MinuteElementTitleView();

                titleView.SetBinding(DraggableView.ClickCommandProperty, new Binding("BindingContext.EditTitleCommand", source: thisFile));
                // Click and long-click commands receive the row's Data, while the drop and
                // drag-over bindings below pass the whole bound item.
                titleView.SetBinding(DraggableView.ClickCommandParameterProperty, new Binding("Data"));
                titleView.SetBinding(DraggableView.LongClickCommandProperty, new Binding("BindingContext.OpenSelectionModeCommand", source: thisFile));
                titleView.SetBinding(DraggableView.LongClickCommandParameterProperty, new Binding("Data"));
                titleView.SetBinding(DroppableEffect.DropCommandProperty, new Binding("BindingContext.DropInTitleCommand", source: thisFile));
                titleView.SetBinding(DroppableEffect.DropCommandParameterProperty, new Binding("."));
                titleView.SetValue(DroppableEffect.TargetParentProperty, false);
                titleView.SetBinding(DroppableEffect.LongDragOverCommandProperty, new Binding("BindingContext.ExpandTitleCommand", source: thisFile));
                titleView.SetBinding(DroppableEffect.LongDragOverCommandParameterProperty, new Binding("."));
                // While DisableTitle is true, the whole title ignores touch input, including
                // clicks and long clicks.
                titleView.SetBinding(VisualElement.InputTransparentProperty, new Binding("BindingContext.DisableTitle", source: thisFile));
                titleView.SetBinding(MinuteElementTitleView.IsInSelectionModeProperty, new Binding("BindingContext.IsInSelectionMode", source: thisFile));

                // Both actions run for 150 ms; this one runs when the drop target deactivates and
                // returns the title to white.
                var deactivatedAction = new SizeAndColorAction();
                deactivatedAction.SetValue(SizeAndColorAction.FinalColorProperty, Color.White);
                deactivatedAction.SetValue(AnimationBase.DurationProperty, 150);
                titleView.SetValue(DroppableEffect.DeactivatedActionProperty, deactivatedAction);

                object dragOverColor;
                // A color defined in the page's resources wins; otherwise the application-wide
                // entry is used, and the indexer throws if neither defines the key.
                if (!Resources.TryGetValue("MinuteTitleDragOverColor", out dragOverColor))
                    dragOverColor = Application.Current.Resources["MinuteTitleDragOverColor"];

                var activatedAction = new SizeAndColorAction();
                // The cast requires that the resource value is a Color.
                activatedAction.FinalColor = (Color)dragOverColor;
                activatedAction.SetValue(AnimationBase.DurationProperty, 150);
                titleView.SetValue(DroppableEffect.ActivatedActionProperty, activatedAction);

                // The effect is added only after all its attached properties are set on the view.
                titleView.Effects.Add(new DroppableEffect());

                return titleView;
            });
        }
    }
}
