/*
 * The three date steps: days, weeks or months.
 */
namespace SolbeRia.XForms.SDK.Controls.Gantt
{
    public enum DatesGranularity
    {
        Days, Weeks, Months
    }
}
