// Replaces Xamarin.Essentials' FilePicker (package Xamarin.Essentials, whose served build throws here). The file dialog is the
// platform's (set by the start): the file picked is the one it gives, null when the user closes the picker.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FilePickerFileType
    {
        public static readonly FilePickerFileType Pdf = new FilePickerFileType(new[] { ".pdf" });

        public IEnumerable<string> Value { get; }

        public FilePickerFileType(IEnumerable<string> value) => Value = value;
    }

    public class PickOptions
    {
        public FilePickerFileType FileTypes { get; set; }
    }

    public class FileResult
    {
        public string FullPath { get; }

        public FileResult(string fullPath) => FullPath = fullPath;

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public static class FilePicker
    {
        /// <summary>The platform's file dialog, set by the platform: the path of the file picked, null when the user cancels.</summary>
        public static Func<PickOptions, Task<string>> Dialog { get; set; } = options => Task.FromResult<string>(null);

        public static async Task<FileResult> PickAsync(PickOptions options = null)
        {
            string path = await Dialog(options);
            return path == null ? null : new FileResult(path);
        }
    }
}
