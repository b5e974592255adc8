// Replaces Xamarin.Essentials' Email (package Xamarin.Essentials, whose served build throws here): this machine has
// no mail app, so the mail that its composer would open is printed.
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
        {
            Console.WriteLine($"mail: to {string.Join(", ", message.To)}; {message.Subject}; {message.Attachments?.Count ?? 0} attachment(s)");
            return Task.CompletedTask;
        }
    }
}
