namespace SolbeRia.XForms.SDK.Utils
{
    public enum WeekMode
    {
        /// <summary>
        /// Calendar is the first member, so it is the default value.
        /// </summary>
        Calendar, Worked, Business
    }
}
