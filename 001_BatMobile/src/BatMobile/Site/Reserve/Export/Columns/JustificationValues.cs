/*
 * Horizontal justification for a reserve export column: centered or left-aligned.
 */
using BatMobile.Site.Reserve.Export.Options;

namespace BatMobile.Site.Reserve.Export.Columns
{
    public enum JustificationValues
    {
        Center,
        Left
    }
}
