/*
 * Combinable flags for actions after a successful export, for example SendEmail|Download = 5.
 */
using System;

namespace BatMobile.Export
{
    [Flags]
    public enum ExportSuccessOption
    {
        None = 0,
        SendEmail = 1 << 0,
        AddToGed = 1 << 1,
        Download = 1 << 2
    }
}
