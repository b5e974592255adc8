namespace SolbeRia.XForms.SDK.Controls.Popups
{
    /// <summary>
    /// Close is the first member, so it is the default value.
    /// </summary>
    public enum TemplatedPopupActionType
    {
        Close, Loading, None
    }
}
