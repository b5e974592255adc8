namespace SolbeRia.XForms.SDK.Controls.Popups
{
    /// <summary>
    /// Close is the first member, so it is the default value. The page draws the close button for Close and
    /// the spinner for Loading; for the others the popup's own content holds its buttons.
    /// </summary>
    public enum TemplatedPopupActionType
    {
        Close, Loading, None, Cancel, Custom, Stop, ValidateCancel, PDFPopUpAction
    }
}
