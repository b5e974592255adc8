/*
 * Maps a file extension to a MIME type by scanning a table whose keys are groups of extensions.
 * The input is lowercased and compared with each listed extension, the first match returns that
 * group's type, and no match yields the generic binary type.
 */
using System;
using System.Collections.Generic;

namespace BatMobile.Skeleton.Utils
{
    public class MIME
    {
        /// <summary>
        /// Retourne le type MIME en fonction de l'extension en premier argument.
        /// </summary>
        /// <para>https://stackoverflow.com/questions/1029740/get-mime-type-from-filename-extension</para>
        /// <para>https://en.wikipedia.org/wiki/Internet_media_type#List_of_common_media_types</para>
        /// <param name="extention">ex: "jpg", "docx", ...</param>
        private static readonly Dictionary<string[], string> _type = new Dictionary<string[], string>()
        {
            {new string[]{"default"}, "application/octet-stream" },
                /* Application */
            {new string[]{".edi"}, "application/EDI-X12" },
            {new string[]{".edifact"}, "application/EDIFACT" },
            {new string[]{".js"}, "application/javascript" },
            {new string[]{".ogg", ".ogv", ".oga", ".ogx"}, "application/ogg" },
            {new string[]{".pdf"}, "application/pdf" },
            {new string[]{".xhtml"}, "application/xhtml+xml" },
            {new string[]{".json"}, "application/json" },
            {new string[]{".xml"}, "application/xml" },
            {new string[]{".zip"}, "application/zip" },

                /* Audio */
            {new string[]{".mp3"}, "audio/mpeg" },
            {new string[]{".ra", ".rm", ".smil", ".ram", ".rmvb", ".rv"}, "audio/vnd.rn-realaudio" },

                /* Image */
            {new string[]{".gif"}, "image/gif" },
            {new string[]{".jpg", ".jpeg"}, "image/jpeg" },
            {new string[]{".png"}, "image/png" },
            {new string[]{".tif", ".tiff"}, "image/tiff" },
            {new string[]{".ico"}, "image/vnd.microsoft.icon" },
            {new string[]{".svg"}, "image/svg+xml" },

                /* Text */
            {new string[]{".css", ".css3"}, "text/css" },
            {new string[]{".csv"}, "text/csv" },
            {new string[]{".html", ".htm"}, "text/html" },
            {new string[]{".txt"}, "text/plain" },
            {new string[]{ ".xml" }, "text/xml" },

                /* Video */
            {new string[]{".mpg"}, "video/mpeg" },
            {new string[]{".mp4"}, "video/mp4" },
            {new string[]{".mov"}, "video/quicktime" },

                /* OpenDocument */
            {new string[]{".odt"}, "application/vnd.oasis.opendocument.text" },
            {new string[]{".ods"}, "application/vnd.oasis.opendocument.spreadsheet" },
            {new string[]{".odp"}, "application/vnd.oasis.opendocument.presentation" },
            {new string[]{".odg"}, "application/vnd.oasis.opendocument.graphics" },

                /* Microsoft Office */
            {new string[]{".xls", ".xlsx", ".xlsm", ".xlt", ".xltx", ".xltm"}, "application/vnd.ms-excel" },
            {new string[]{".ppt", ".pps", ".pot", ".pptx", ".ppsx", ".potx"}, "application/vnd.ms-powerpoint" },
            {new string[]{".doc", ".docx", ".dotm", ".docm", ".dot"}, "application/msword" },

                /* Mozilla */
            {new string[]{".xul"}, "application/vnd.mozilla.xul+xml" }
        };
        /// <summary>
        /// Extensions must include the leading dot: ".JPG" lowercases to ".jpg" and gives
        /// image/jpeg, while "jpg" matches nothing and returns application/octet-stream. A null
        /// argument throws NullReferenceException.
        /// </summary>
        public static string tryGetMIMEType(string extention)
        {
            // ToLower uses the current culture.
            string HashKey = extention.ToLower();
            // Array keys compare by reference, so the dictionary cannot be indexed by a string and
            // every group is scanned instead, at one comparison per listed extension.
            foreach (KeyValuePair<string[], string> k in _type)
            {
                foreach (string etention in k.Key)
                {
                    // The comparison is ordinal and exact after lowercasing, so ".jpg " with a
                    // trailing space finds nothing.
                    if (HashKey.Equals(etention))
                        return k.Value;
                }
            }
            // This is the same value as the "default" entry, which passing "default" also reaches.
            return "application/octet-stream";
        }
    }
}
