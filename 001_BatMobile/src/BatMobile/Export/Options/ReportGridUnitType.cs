/*
 * Sizing unit for a report grid: automatic, pixel, or star (a proportional share).
 */
namespace BatMobile.Export.Options
{
    public enum ReportGridUnitType
    {
        Auto,
        Pixel,
        Star
    }
}
