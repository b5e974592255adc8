/*
 * Emails a notice about a finished export job: the subject is the app title and job name, and the
 * body is a template filled with the job name, the days left before expiry and the direct link.
 * Recipients come from the overridable GetMailRecipientsAsync. Subclasses can build that list with
 * the assignation helper, which gathers company and contact addresses.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using BatMobile.Skeleton.Save;
using BatMobile.Site.Assignation;
using BatMobile.Export.Jobs;
using BatMobile.Site.Models;
using BatMobile.Referentiel.Contact;
using BatMobile.Services;

namespace BatMobile.Export.Options.Mail
{
    public class ExportJobMailSender
    {
        protected ExportJob _job;

        public ExportJobMailSender(ExportJob job)
        {
            _job = job;
        }

        protected virtual async Task<List<string>> GetMailRecipientsAsync()
        {
            var completeRecipients = new List<String>() { "" };
            return completeRecipients;
        }

        protected async Task<List<string>> GetMailRecipientsFromAssignationsAsync(IEnumerable<IAssignation> assignations)
        {
            var recipients = new List<string>();
            foreach (var assign in assignations)
            {
                var pEntreprise = await LazySerialization.GetAsync<EntrepriseModel>(assign?.EntrepriseId);
                // Companies or contacts that are not found, or have an empty email, add no
                // recipient.
                if (!string.IsNullOrEmpty(pEntreprise?.Email))
                {
                    recipients.Add(pEntreprise.Email);
                }

                var pContact = await LazySerialization.GetAsync<Contact>(assign?.ContactId);
                if (!string.IsNullOrEmpty(pContact?.Email))
                {
                    recipients.Add(pContact.Email);
                }
            }
            // Removes repeated addresses, for example when a contact and their company share an
            // email. The comparison is case-sensitive.
            return recipients.Distinct().ToList();
        }

        public async Task LaunchJobMailSendingAsync()
        {
            // The Days property truncates the remaining time. For example, 2 days and 23 hours
            // left shows as 2, and less than a day shows as 0.
            await ContactService.SendMail(await GetMailRecipientsAsync(), $"{Wording.General.appTitle}{Wording.Skeleton.colon}{_job.Name}",
              string.Format(Wording.EmailTemplates.emailReportLinkBody, _job.Name, (_job.ExpirationDate - DateTime.UtcNow).Days, _job.DirectLink), null, true);
        }
    }
}
