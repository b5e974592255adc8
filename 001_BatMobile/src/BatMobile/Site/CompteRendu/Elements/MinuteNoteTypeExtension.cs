/*
 * Gives the localized label of a MinuteNoteType. Note has its own text, while Task and any other
 * value share the task text.
 */
namespace BatMobile.Site.CompteRendu.Elements
{
    public static class MinuteNoteTypeExtension
    {
        public static string TypeToString(this MinuteNoteType state)
        {
            switch (state)
            {
                case MinuteNoteType.Note:
                    return Wording.Minutes.note;
                case MinuteNoteType.Task:
                default:
                    return Wording.Minutes.task;
            }
        }
    }
}
