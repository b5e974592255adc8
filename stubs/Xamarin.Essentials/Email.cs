// Replaces Xamarin.Essentials' Email (package Xamarin.Essentials, whose served build throws here): this machine has
// no mail composer, so composing is not supported, as on a device without one.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum EmailBodyFormat
    {
        PlainText,
        Html
    }

    public class EmailAttachment
    {
        public string FullPath { get; }

        public EmailAttachment(string fullPath)
        {
            FullPath = fullPath;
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

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message) : base(message) { }
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
            => throw new FeatureNotSupportedException("No mail composer on this machine.");
    }
}
