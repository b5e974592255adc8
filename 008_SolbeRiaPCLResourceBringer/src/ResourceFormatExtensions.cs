/*
 * Converts between ResourceFormat values and lower-case, dot-prefixed file extensions, and decides
 * when two formats call for a conversion.
 */
using System;

namespace SolbeRia.PCL.ResourceBringer
{
    public static class ResourceFormatExtensions
    {
        /// <summary>
        /// NONE on either side never needs conversion. Otherwise, conversion is needed only when
        /// the formats differ and one of them is PDF. PDF/PNG gives true, JPG/PNG gives false,
        /// PDF/PDF gives false and PNG/NONE gives false.
        /// </summary>
        public static Boolean ResourceFormatsDifferentType(this ResourceFormat format1, ResourceFormat format2)
        {
            if (format1 == ResourceFormat.NONE || format2 == ResourceFormat.NONE)
            {
                return false;
            }
            return ((format1 == ResourceFormat.PDF || format2 == ResourceFormat.PDF) && format1 != format2);
        }

        public static string GetStringFormatExtension(this ResourceFormat format)
        {

            switch (format)
            {
                case ResourceFormat.PDF:
                    return ".pdf";
                case ResourceFormat.PNG:
                    return ".png";
                case ResourceFormat.JPG:
                    return ".jpg";
                case ResourceFormat.JPEG:
                    return ".jpeg";
                case ResourceFormat.GIF:
                    return ".gif";
                case ResourceFormat.BMP:
                    return ".bmp";
                // NONE and any unlisted value both give an empty string, so appending their
                // extension adds nothing.
                case ResourceFormat.NONE:
                    return string.Empty;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Expects the leading dot that Path.GetExtension returns, and compares in lower case, so
        /// ".JPG" gives JPG. An empty or unknown extension gives NONE. A null argument makes
        /// ToLower throw.
        /// </summary>
        public static ResourceFormat GetResourceFormatFromStringExtension(string extension)
        {
            string lowerCaseExt = extension.ToLower();
            if (lowerCaseExt.Equals(ResourceFormat.JPG.GetStringFormatExtension()))
            {
                return ResourceFormat.JPG;
            }
            if (lowerCaseExt.Equals(ResourceFormat.JPEG.GetStringFormatExtension()))
            {
                return ResourceFormat.JPEG;
            }
            if (lowerCaseExt.Equals(ResourceFormat.PDF.GetStringFormatExtension()))
            {
                return ResourceFormat.PDF;
            }
            if (lowerCaseExt.Equals(ResourceFormat.PNG.GetStringFormatExtension()))
            {
                return ResourceFormat.PNG;
            }
            if (lowerCaseExt.Equals(ResourceFormat.GIF.GetStringFormatExtension()))
            {
                return ResourceFormat.GIF;
            }
            if (lowerCaseExt.Equals(ResourceFormat.BMP.GetStringFormatExtension()))
            {
                return ResourceFormat.BMP;
            }
            return ResourceFormat.NONE;
        }
    }
}
