/*
 * Reads an enum tag's text from a container's Tags lookup.
 */
using System;

namespace BatMobile.Export
{
    public static class ExportTagExtensions
    {
        public static string GetTagFromContainer<T>(this IExportTagContainer<T> tagContainer, T tag) where T : Enum
        {
            // A missing tag yields an empty string.
            return tagContainer.Tags.TryGetValue(tag, out var value) ? value : string.Empty;
        }
    }
}
