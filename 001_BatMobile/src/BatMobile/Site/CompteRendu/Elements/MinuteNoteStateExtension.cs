/*
 * Maps a MinuteNoteState to a localized label, to the Gantt control's item state and to a display
 * colour. Each mapping has a fallback for values outside the three known states.
 */
using SolbeRia.XForms.SDK.Controls.Gantt;
using Xamarin.Forms;

namespace BatMobile.Site.CompteRendu.Elements
{
    public static class MinuteNoteStateExtension
    {
        /// <summary>
        /// Unknown values fall back to the enum name of Done. That text is not taken from Wording,
        /// so it is not localized.
        /// </summary>
        public static string StateToString(this MinuteNoteState state)
        {
            switch (state)
            {
                case MinuteNoteState.Todo:
                    return Wording.Minutes.todo;
                case MinuteNoteState.InProgress:
                    return Wording.Minutes.inProgress;
                case MinuteNoteState.Done:
                    return Wording.Minutes.done;
                default:
                    return MinuteNoteState.Done.ToString();
            }
        }

        public static GanttItemState ToGanttState(this MinuteNoteState state)
        {
            switch (state)
            {
                case MinuteNoteState.InProgress:
                    return GanttItemState.InProgress;
                case MinuteNoteState.Done:
                    return GanttItemState.Done;
                case MinuteNoteState.Todo:
                default:
                    return GanttItemState.Todo;
            }
        }
        
        public static Color ToColor(this MinuteNoteState state)
        {
            switch (state)
            {
                case MinuteNoteState.Todo:
                    return Resources.Colors.GetColor("MinuteTaskColor");
                case MinuteNoteState.InProgress:
                    return Color.FromHex("#FFBD3F");
                case MinuteNoteState.Done:
                    return Color.FromHex("#00CA9A");
            }

            return Color.FromHex("#00CA9A");
        }

    }
}
