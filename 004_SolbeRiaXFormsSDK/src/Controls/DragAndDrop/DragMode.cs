namespace SolbeRia.XForms.SDK.Controls.DragAndDrop
{
    /// <summary>
    /// Simple is the first member, so it is the default value.
    /// </summary>
    public enum DragMode
    {
        Simple, LongPressNeeded,
        // Other names the app gives them: a drag starts at once unless a long press is needed.
        LongPress = LongPressNeeded, Auto = Simple, Copy = Simple
    }
}
