namespace SolbeRia.XForms.SDK.Controls.FontAwesome
{
    /// <summary>
    /// Font Awesome glyphs, the text of an AwesomeLabel.
    /// </summary>
    public static class AwesomeIcons
    {
        public const string ChevronDown = "\uf078";
        public const string ChevronRight = "\uf054";
        public const string Cog = "\uf013";
        public const string FileAlt = "\uf15c";
        public const string History = "\uf1da";
        public const string TrashAlt = "\uf2ed";
    }

    public static class FontAwesomeIcon
    {
        public const string ArrowLeft = "\uf060";
    }

    public static class FontAwesomeIcons
    {
        public const char Map = '\uf279';
        public const string AddressCard = "\uf2bb";
    }

    /// <summary>
    /// The font type of the app's main icons.
    /// </summary>
    public static class AwesomeType
    {
        public const FontAwesomeTypes Primary = FontAwesomeTypes.Regular;
    }
}
