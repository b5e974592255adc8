/*
 * Maps a tree view insertion type to its display label from the Minutes wording resources, through
 * an extension method called directly on the enum value, so that callers get text without
 * switching on the type themselves.
 */
using BatMobile.Wording;

namespace BatMobile.Site.CompteRendu.Views.TreeView
{
    public static class TreeViewInsertionTypeExtension
    {
        public static string InsertionTypeToLabel(this TreeViewInsertionType type)
        {
            switch (type)
            {
                case TreeViewInsertionType.TitleUnder:
                    return Minutes.addTitleBelow;
                case TreeViewInsertionType.NoteUnder:
                    return Minutes.addNoteBelow;
                case TreeViewInsertionType.TitleInside:
                    return Minutes.addTitleInside;
                case TreeViewInsertionType.NoteLibreUnder:
                    return Minutes.importBelowNotesLibres;
                case TreeViewInsertionType.NoteLibreInside:
                    return Minutes.importInsideNotesLibres;
                // Any value not listed above, including an undefined integer cast to the enum,
                // falls back to the add-note-inside label.
                default:
                    return Minutes.addNoteInside;
            }
        }
    }
}
