/*
 * Plain data holder for a picked media item: its paths, its type and an optional creation date.
 */
using System;
using System.IO;

namespace BatMobile.SDK.Picker
{
    public class MediaFile
    {
        public string PreviewPath { get; set; }

        public string Path { get; set; }

        public MediaFileType Type { get; set; }

        public DateTime? DefaultCreationDate { get; set; }
    }
}
