/*
 * Holds a dictionary of string tags keyed by any enum type.
 */
using System;
using System.Collections.Generic;

namespace BatMobile.Export
{
    public interface IExportTagContainer<T> where T : Enum
    {
        Dictionary<T, string> Tags { get; set; }
    }
}
