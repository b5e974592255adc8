/*
 * Opens the phone dialer, the SMS composer or the mail composer from Xamarin.Essentials and turns
 * their failures into error dialogs. Each method catches FeatureNotSupportedException to show a
 * message for that feature, and any other exception to show a generic one, so failures of the
 * platform calls reach the user as dialogs. The mail path can convert a plain-text body to simple
 * HTML before composing.
 */
using BatMobile.Skeleton;
using BatMobile.Wording;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Essentials;


namespace BatMobile.Services
{
    public static class ContactService
    {
        /// <summary>
        /// CRLF, a lone CR and a lone LF each become one &lt;br/&gt;, since \r\n? is tried first
        /// and takes the whole pair; each tab becomes four non-breaking spaces. Example:
        /// "a\r\nb\tc" becomes "a&lt;br/&gt;b&amp;nbsp;&amp;nbsp;&amp;nbsp;&amp;nbsp;c".
        /// </summary>
        static string BodyToHtml(string body)
        {
            body = Regex.Replace(body, @"\r\n?|\n", "<br/>");
            return body.Replace("\t", "&nbsp;&nbsp;&nbsp;&nbsp;");
        }

        public static async Task PhoneCall(string phoneNumber)
        {
            try
            {
                // A null or empty number does nothing and shows no dialog.
                if(!string.IsNullOrEmpty(phoneNumber))
                {
                    PhoneDialer.Open(phoneNumber);
                }

            }
            catch (FeatureNotSupportedException)
            {
                await ApplicationServices.Messager.MessageAsync(Wording.Skeleton.error, Business.phoneCallError, Wording.Skeleton.ok);
            }
            catch (System.Exception)
            {
                await ApplicationServices.Messager.MessageAsync(Wording.Skeleton.error, Business.unexpectedError, Wording.Skeleton.ok);
            }
        }

        public static async Task SendSMS(string phoneNumber)
        {
            try
            {

                if (!string.IsNullOrEmpty(phoneNumber))
                {
                    // The SMS is prefilled with an empty body and one recipient.
                    var message = new SmsMessage(string.Empty, new List<string> { phoneNumber });
                    await Sms.ComposeAsync(message);
                }
            }
            catch (FeatureNotSupportedException)
            {
                await ApplicationServices.Messager.MessageAsync(Wording.Skeleton.error, Business.phoneSMSError, Wording.Skeleton.ok);
            }
            catch (System.Exception)
            {
                await ApplicationServices.Messager.MessageAsync(Wording.Skeleton.error, Business.unexpectedError, Wording.Skeleton.ok);
            }
        }


        /// <summary>
        /// Wraps the single address in a one-item list; with the default empty address, that list
        /// holds one empty string.
        /// </summary>
        public static async Task<bool> SendMail(string mailAddress = "", string subject = "",
                                                string body = "", List<EmailAttachment> attachments = null,
                                bool isHtml = false)
            => await SendMail(new List<string> { mailAddress }, subject, body, attachments, isHtml);

        public static async Task<bool> SendMail(List<string> mailAddress = null,   string subject = "", 
                                                string body = "", List<EmailAttachment> attachments = null,
                                                bool isHtml = false)
        {
            try
            {
                // A null address list becomes an empty recipient list, and the body is converted
                // by BodyToHtml only when isHtml is set, matching the chosen body format.
                EmailMessage message = new EmailMessage
                {
                    Subject = subject,
                    Body = isHtml ? BodyToHtml(body) : body,
                    To = mailAddress ?? new List<string>(),
                    Attachments = attachments,
                    BodyFormat = isHtml ? EmailBodyFormat.Html : EmailBodyFormat.PlainText
                };

                await Email.ComposeAsync(message);
                // True only means ComposeAsync returned without throwing; every error dialog path
                // returns false.
                return true;
            }
            catch (FeatureNotSupportedException)
            {
                await ApplicationServices.Messager.MessageAsync(Wording.Skeleton.error,Business.phoneMailError, Wording.Skeleton.ok);
                return false;
            }
            catch (Exception e)
            {
                await ApplicationServices.Messager.MessageAsync(Wording.Skeleton.error, Business.unexpectedError + ": " + e.Message, Wording.Skeleton.ok);
                return false;
            }
        }
    }
}
