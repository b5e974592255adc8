namespace SolbeRia.XForms.SDK.Controls.DragAndDrop
{
    /// <summary>
    /// Simple is the first member, so it is the default value.
    /// </summary>
    public enum DragMode { Simple, LongPressNeeded, LongPress = LongPressNeeded }
}
