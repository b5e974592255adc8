namespace BatMobile.Site.Obvobex.Bien
{
    /// <summary>
    /// Wording keys of the default annex labels offered by BienAnnexesViewModel (read through Wording.Business).
    /// </summary>
    public static class Residences
    {
        public const string r_r = nameof(r_r);
        public const string r_rs = nameof(r_rs);
        public const string r_rc = nameof(r_rc);
        public const string r_ea = nameof(r_ea);
        public const string r_rol = nameof(r_rol);
    }
}
