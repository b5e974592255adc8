namespace SolbeRia.XForms.SDK.Controls.FontAwesome
{
    /// <summary>
    /// Regular is the first member, so it is the default value.
    /// </summary>
    public enum FontAwesomeTypes
    {
        Regular,
        Light,
        Solid
    }
}
