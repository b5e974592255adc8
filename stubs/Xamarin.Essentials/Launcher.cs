// Replaces Xamarin.Essentials' Launcher, Email, Sms, PhoneDialer, Map and FilePicker (package Xamarin.Essentials, whose served build throws here): each hands its address to the platform as Device.OpenUri does; no one picks a file here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message = null) : base(message)
        {
        }
    }

    public class FileBase
    {
        public FileBase(string fullPath) => FullPath = fullPath;

        public string FullPath { get; }
        public string FileName => Path.GetFileName(FullPath);

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public class ReadOnlyFile : FileBase
    {
        public ReadOnlyFile(string fullPath) : base(fullPath)
        {
        }
    }

    public class FileResult : FileBase
    {
        public FileResult(string fullPath) : base(fullPath)
        {
        }
    }

    public class OpenFileRequest
    {
        public ReadOnlyFile File { get; set; }
    }

    public static class Launcher
    {
        public static Task<bool> CanOpenAsync(string uri) => Task.FromResult(Uri.IsWellFormedUriString(uri, UriKind.Absolute));

        public static Task OpenAsync(string uri) => Open(new Uri(uri));

        public static Task OpenAsync(OpenFileRequest request) => Open(new Uri(Path.GetFullPath(request.File.FullPath)));

        internal static Task Open(Uri uri)
        {
            Device.OpenUri(uri);
            return Task.CompletedTask;
        }
    }

    public enum EmailBodyFormat { PlainText, Html }

    public class EmailAttachment : FileBase
    {
        public EmailAttachment(string fullPath) : base(fullPath)
        {
        }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public EmailBodyFormat BodyFormat { get; set; }
        public List<string> To { get; set; } = new List<string>();
        public List<EmailAttachment> Attachments { get; set; } = new List<EmailAttachment>();
    }

    public static class Email
    {
        /// <summary>Opens a mailto: address (it carries no attachment).</summary>
        public static Task ComposeAsync(EmailMessage message) => Launcher.Open(new Uri("mailto:" + string.Join(",", message.To ?? new List<string>())
            + "?subject=" + Uri.EscapeDataString(message.Subject ?? string.Empty) + "&body=" + Uri.EscapeDataString(message.Body ?? string.Empty)));
    }

    public class SmsMessage
    {
        public SmsMessage(string body, IEnumerable<string> recipients)
        {
            Body = body;
            Recipients = recipients?.ToList() ?? new List<string>();
        }

        public string Body { get; set; }
        public List<string> Recipients { get; set; }
    }

    public static class Sms
    {
        public static Task ComposeAsync(SmsMessage message) => Launcher.Open(new Uri("sms:" + string.Join(",", message.Recipients) + "?body=" + Uri.EscapeDataString(message.Body ?? string.Empty)));
    }

    public static class PhoneDialer
    {
        public static void Open(string number) => Device.OpenUri(new Uri("tel:" + number.Replace(" ", string.Empty)));
    }

    public class Placemark
    {
        public string Thoroughfare { get; set; }
        public string PostalCode { get; set; }
        public string Locality { get; set; }
    }

    public static class Map
    {
        public static Task OpenAsync(Placemark placemark) => Launcher.Open(new Uri("geo:0,0?q=" + Uri.EscapeDataString(string.Join(" ",
            new[] { placemark.Thoroughfare, placemark.PostalCode, placemark.Locality }.Where(p => !string.IsNullOrWhiteSpace(p))))));
    }

    public class FilePickerFileType
    {
        public static FilePickerFileType Pdf { get; } = new FilePickerFileType();
    }

    public class PickOptions
    {
        public FilePickerFileType FileTypes { get; set; }
    }

    public static class FilePicker
    {
        /// <summary>No one is there to pick a file, which reads as a cancelled pick.</summary>
        public static Task<FileResult> PickAsync(PickOptions options = null) => Task.FromResult<FileResult>(null);
    }
}
