namespace SolbeRia.XForms.SDK.Controls.FontAwesome
{
    /// <summary>
    /// Regular is the first member, so it is the default value.
    /// </summary>
    public enum FontAwesomeTypes
    {
        Regular,
        Light,
        Solid,
        // Other names the app gives the same fonts.
        FontAwesomeRegular = Regular, Normal = Regular, Fa = Regular, Remove = Regular, Medium = Regular, Warning = Regular,
        Light2 = Light, Thin = Light, FontAwesomeLight = Light,
        FontAwesomeSolid = Solid
    }
}
