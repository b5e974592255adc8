/*
 * Culture, date and time zone used when producing an export.
 */
using System;

namespace BatMobile.Export
{
    public interface IExportOptions
    {
        string Culture { get; set; }

        DateTime Date { get; set; }

        string TimeZone { get; set; }
    }
}
