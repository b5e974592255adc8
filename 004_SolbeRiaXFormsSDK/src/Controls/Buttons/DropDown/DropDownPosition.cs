namespace SolbeRia.XForms.SDK.Controls.Buttons.DropDown
{
    /// <summary>
    /// The values are distinct powers of two, so they can be OR-combined. Bottom | FitWidth gives
    /// 66.
    /// </summary>
    public enum DropDownPosition
    {
        Top = 1, Bottom = 2, Left = 4, Center = 8, Right = 16, BottomAligned = 32, FitWidth = 64, AutoWidth = 128,
        // The app's names: Left lines up the right edges of the menu and the button ("end"), Right their left edges.
        Below = Bottom, AlignRight = Left, AlignEnd = Left, Auto = AutoWidth,
        BottomLeft = Bottom | Left, BottomRight = Bottom | Right, BottomEnd = Bottom | Left, LeftTopOrBottom = Left | Bottom
    }
}
