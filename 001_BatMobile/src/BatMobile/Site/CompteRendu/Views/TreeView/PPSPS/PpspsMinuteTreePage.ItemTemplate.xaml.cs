/*
 * Builds the item template for the minute tree: each item becomes a MinutePpspspView that is
 * draggable and accepts drops. Commands, input blocking and selection mode are bound to the
 * BindingContext of thisFile, while command parameters come from the item itself. A
 * DroppableEffect plays colour animations when a drag activates or leaves the view.
 */
using BatMobile.SDK;
using BatMobile.SDK.Loc;
using SolbeRia.XForms.SDK.Animations.Actions;
using SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.CompteRendu.Views.TreeView.PPSPS
{
	public partial class PpspsMinuteTreePage : BatMobile.Skeleton.Framework.PageSkeleton
	{
		public DataTemplate LoadDataTemplate() 
		{
			// The factory runs once for each templated item, so every view gets its own bindings
			// and action instances.
			return new DataTemplate(() =>

			{
				var content = new MinutePpspspView();
				// Bindings that set Source resolve against the BindingContext of thisFile.
				// Bindings without a Source resolve against the item the view displays.
				content.SetBinding(SolbeRia.XForms.SDK.Controls.DragAndDrop.DraggableView.ClickCommandProperty, new Binding
				{
					Source = this.thisFile,
					Path = "BindingContext.EditNoteCommand",
				});
				// Click and long click pass the item's Data. Drop and long drag-over pass the
				// whole item through ".".
				content.SetBinding(SolbeRia.XForms.SDK.Controls.DragAndDrop.DraggableView.ClickCommandParameterProperty, new Binding
				{
					Path = "Data"
				});

				content.SetBinding(SolbeRia.XForms.SDK.Controls.DragAndDrop.DraggableView.LongClickCommandProperty, new Binding
				{
					Source = this.thisFile,
					Path = "BindingContext.OpenSelectionModeCommand",
				});
				content.SetBinding(SolbeRia.XForms.SDK.Controls.DragAndDrop.DraggableView.LongClickCommandParameterProperty, new Binding
				{
					Path = "Data"
				});

				content.SetBinding(DroppableEffect.DropCommandProperty, new Binding
				{
					Source = this.thisFile,
					Path = "BindingContext.DropInEntrepriseCommand",
				});
				content.SetBinding(DroppableEffect.DropCommandParameterProperty, new Binding
				{
					Path = ".",
				});
				content.SetValue(DroppableEffect.TargetParentProperty, false);


				content.SetBinding(DroppableEffect.LongDragOverCommandProperty, new Binding
				{
					Source = this.thisFile,
					Path = "BindingContext.ExpandTitleCommand",
				});
				content.SetBinding(DroppableEffect.LongDragOverCommandParameterProperty, new Binding
				{
					Path = ".",
				});

				// While DisableTitle is true, the view ignores touch input.
				content.SetBinding(VisualElement.InputTransparentProperty, new Binding
				{
					Source = this.thisFile,
					Path = "BindingContext.DisableTitle"
				});

				content.SetBinding(MinutePpspspView.IsInSelectionModeProperty, new Binding
				{
					Source = this.thisFile,
					Path = "BindingContext.IsInSelectionMode",
				});

				// Leaving a drag restores a white background within 150 ms. Activation switches to
				// the resource colour over the same duration.
				var deActivaScaleAction = new SizeAndColorAction();
				deActivaScaleAction.FinalColor = Color.White;
				deActivaScaleAction.Duration = 150;
				content.SetValue(DroppableEffect.DeactivatedActionProperty, deActivaScaleAction);

				

				var scaleAction = new SizeAndColorAction();
				// The cast expects the resource to hold a Color.
				scaleAction.FinalColor = (Color) Application.Current.Resources["MinuteNoteDragOverColor"];
				scaleAction.Duration = 150;
				content.SetValue(DroppableEffect.ActivatedActionProperty, scaleAction);

				content.Effects.Add(new DroppableEffect());

				

				return content;

			});
		}
	}
}
