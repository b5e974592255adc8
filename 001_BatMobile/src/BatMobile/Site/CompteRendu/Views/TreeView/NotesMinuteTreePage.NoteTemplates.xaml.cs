/*
 * Builds the views for the notes tree's data templates: a note view whose tap, long press and
 * selection mode bind to the page's view model, an unbound note view, and a thin drop-zone strip
 * coloured by the view model.
 */
namespace BatMobile.Site.CompteRendu.Views.TreeView
{
    using BatMobile.Site.CompteRendu.Views.TreeView.Elements;
    using BatMobile.Skeleton.Framework;
    using SolbeRia.XForms.SDK.Controls.DragAndDrop;
    using Xamarin.Forms;

    public partial class NotesMinuteTreePage : PageSkeleton
    {
        private object LoadNoteDataTemplate()
        {
            var noteView = new MinuteElementNoteView();
            // source: this makes the path resolve on the page, so commands come from the page's
            // view model rather than from the item.
            noteView.SetBinding(DraggableView.ClickCommandProperty, new Binding("BindingContext.EditNoteCommand", source: this));
            // With no source, this resolves against each item's own binding context.
            noteView.SetBinding(DraggableView.ClickCommandParameterProperty, new Binding("Data"));
            noteView.SetBinding(DraggableView.LongClickCommandProperty, new Binding("BindingContext.OpenSelectionModeCommand", source: this));
            noteView.SetBinding(DraggableView.LongClickCommandParameterProperty, new Binding("Data"));
            noteView.SetBinding(MinuteElementNoteView.IsInSelectionModeProperty, new Binding("BindingContext.IsInSelectionMode", source: this));
            return noteView;
        }

        private object LoadPlainNoteDataTemplate()
        {
            // With no bindings set, taps and long presses run no commands.
            return new MinuteElementNoteView();
        }

        private object LoadDropZoneDataTemplate()
        {
            var dropZone = new ContentView
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 10
            };
            dropZone.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BindingContext.DropZoneColor", source: this));
            return dropZone;
        }
    }
}
