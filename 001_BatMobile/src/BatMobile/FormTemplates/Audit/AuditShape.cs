/*
 * Shape options for audit forms, from circle to pentagon.
 */
namespace BatMobile.FormTemplates.Audit
{
    public enum AuditShape
    {
        Circle,
        Square,
        Diamond,
        Hexagon,
        Hexagon2,
        Parallelogram,
        Pentagon,
    }
}
