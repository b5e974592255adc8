/*
 * Holds one app-wide drag context object that any code may read or replace.
 */
namespace SolbeRia.XForms.SDK.Controls.DragAndDrop
{
    public static class DragAndDrop
    {
        public static object CurrentDragContext { get; set; }
    }
}
