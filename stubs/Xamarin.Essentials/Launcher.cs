// Replaces Xamarin.Essentials' Launcher, Sms and PhoneDialer (package Xamarin.Essentials, whose served build throws here): hands the address to the platform as Device.OpenUri does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        /// <summary>
        /// True for any absolute address, whereas Xamarin.Essentials asks the platform whether an
        /// app can open it; a relative or malformed string gives false.
        /// </summary>
        public static Task<bool> CanOpenAsync(string uri) => Task.FromResult(Uri.TryCreate(uri, UriKind.Absolute, out _));

        public static Task OpenAsync(string uri)
        {
            Device.OpenUri(new Uri(uri));
            return Task.CompletedTask;
        }

        public static Task OpenAsync(OpenFileRequest request) => OpenAsync(new Uri(Path.GetFullPath(request.File.FullPath)).AbsoluteUri);
    }

    public class ReadOnlyFile
    {
        public ReadOnlyFile(string fullPath) => FullPath = fullPath;

        public string FullPath { get; }
    }

    public class OpenFileRequest
    {
        public ReadOnlyFile File { get; set; }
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
        public static Task ComposeAsync(SmsMessage message) => Launcher.OpenAsync("sms:" + string.Join(",", message.Recipients) + "?body=" + Uri.EscapeDataString(message.Body ?? string.Empty));
    }

    public static class PhoneDialer
    {
        public static void Open(string number) => Device.OpenUri(new Uri("tel:" + number.Replace(" ", string.Empty)));
    }
}
