// Replaces Xamarin.Essentials' FilePicker (package Xamarin.Essentials, whose served build throws here). This machine shows no file
// dialog, so a pick is cancelled (null), as when the user closes the picker.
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
        public static Task<FileResult> PickAsync(PickOptions options = null) => Task.FromResult<FileResult>(null);
    }
}
