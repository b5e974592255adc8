/*
 * Combinable flags for audit form geometry, for example Point|Surface = 3.
 */
using System;

namespace BatMobile.FormTemplates.Audit
{
    [Flags]
    public enum AuditFormType
    {
        Point = 1 << 0,
        Surface = 1 << 1,
        Polyline = 1 << 2
    }
}
