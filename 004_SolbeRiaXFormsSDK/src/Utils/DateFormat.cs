namespace SolbeRia.XForms.SDK.Utils
{
    public enum DateFormat
    {
        /// <summary>
        /// Day is the first member, so it is the default value.
        /// </summary>
        Day, Week
    }
}
