/*
 * Prepares and sends one reminder email covering a list of reserves, then records the reminder on
 * each of them. Preparation renders the reminder template with Stubble, gathers recipients from
 * each reserve's matching providers and companies, and copies attachments into the temporary
 * directory. The result is cached in _preparedMessage. SendRelanceMailAsync prepares on demand and
 * sends through ContactService. It then appends a UTC timestamp and the current user key to every
 * reserve's RelanceHistory and saves them together. Preparation errors show a message and return
 * false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.CouchDB.Exceptions;
using BatMobile.Database.Accessors;
using BatMobile.Referentiel.Contact;
using BatMobile.SDK.Utils;
using BatMobile.SDK.Utils.Email;
using BatMobile.Services;
using BatMobile.Site.Assignation;
using BatMobile.Site.Models;
using BatMobile.Site.Reserve.Base;
using BatMobile.Skeleton;
using static BatMobile.Skeleton.ApplicationServices;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using Nito.AsyncEx;
using SolbeRia.PCL.ResourceBringer;
using SolbeRia.PCL.SDK.Utils;
using Stubble.Core.Builders;
using Stubble.Core.Settings;
using Xamarin.Essentials;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Reserve.Relance
{
    public class ReserveRelanceService
    {
        #region Private Fields
        /// <summary>
        /// Static, so it is shared by all instances: while one connection-failure message is open,
        /// other failing instances return false without showing another.
        /// </summary>
        private static bool ErrorMessageShowing;
        private List<ReserveModelBase> _reserves;
        private EmailMessage _preparedMessage;
        #endregion

        #region Constructor
        public ReserveRelanceService(IEnumerable<ReserveModelBase> reserves)
        {
            // At least one reserve is needed: CreateRelanceMail calls First(), and on an empty
            // list the exception is caught by PrepareMailAsync's general handler.
            _reserves = new List<ReserveModelBase>(reserves);
        }
        #endregion

        #region Private Methods

        private Task<string> ProcessMailTemplatePart(
            string templatePart,
            EmailTemplateData data)
        {
            StubbleBuilder stubbleBuilder = new StubbleBuilder();
            // HTML encoding is skipped, so template values go into subject and body as-is.
            RenderSettings settings = new RenderSettings { SkipHtmlEncoding = true };

            // A new renderer is built on every call; the ValueTask from RenderAsync is turned into
            // a Task with AsTask.
            return stubbleBuilder.Build().RenderAsync(templatePart, data, settings).AsTask();
        }

        private async Task<EmailMessage> CreateRelanceMail()
        {
            IEnumerable<string> recipients = await GetRecipients().NoSync();

            EmailTemplate emailTemplate = await EmailTemplateHelper
                .GetRelanceEmailTemplateAsync().NoSync();

            // Only the first reserve's site feeds the site information used in the template data.
            SiteModel chantier = await _reserves.First()
                .GetRootAsync();

            Infos.SiteInfosModel siteInfo = await chantier.GetSiteInfosAsync();

            EmailTemplateData emailData = await EmailTemplateDataHelper
                .GetRelanceDataAsync(siteInfo, _reserves).NoSync();

            EmailMessage message = new EmailMessage
            {
                Subject = await ProcessMailTemplatePart(emailTemplate.SubjectTemplate, emailData)
                .NoSync(),
                Body = await ProcessMailTemplatePart(emailTemplate.BodyTemplate, emailData).NoSync(),
                To = new List<string>(recipients)
            };

            IEnumerable<string> pjs = await GetReservePJsAsync();
            message.Attachments.AddRange(pjs.Select(pj => new EmailAttachment(pj)));

            return message;
        }

        private async Task<IEnumerable<string>> GetReservePJsAsync()
        {
            List<string> pjPathsList = new List<string>();
            foreach (ReserveModelBase reserve in _reserves)
            {
                IEnumerable<PieceJointe> pjs = reserve.GetPieceJointes();
                // One temporary subfolder per reserve id keeps same-named photos from different
                // reserves apart.
                PCLStorage.IFolder folder = await IOHelper.CreateDirectoryStructureIfNeeded(
                    Path.Combine(PathFactoryBase.TempDirectory, reserve.Id));

                foreach (PieceJointe pj in pjs)
                {
                    // ThrowsException makes any failed download abort the whole preparation, which
                    // PrepareMailAsync then catches.
                    BringResourceResult result = await
                        ResourceBringerService.Instance.BringResourceFileAsync(
                            reserve.GetAttachmentKey(pj.FileName),
                            reserve.GetAttachmentWebServiceRelativeURI(pj.FileName),
                            ResourceOutputFormat.ORIGINAL,
                            BringResourceErrorHandling.ThrowsException);

                    if (result.ResourceAvailable)
                    {
                        // Files are renamed with the reserve number and a 1-based position: the
                        // third attachment of reserve 12 ends with "12 photo", the number wording
                        // and "3.jpg".
                        string newFileName =
                            $"{Wording.Business.reserve} {Wording.Skeleton.number}{reserve.Number} " +
                            $"photo {Wording.Skeleton.number}{pjs.IndexOf(pj) + 1}.jpg";

                        string finalPath = await IOHelper.CopyFileAsync(result.ResourcePath,
                            folder.Path, newFileName);

                        pjPathsList.Add(finalPath);
                    }
                }
            }

            return pjPathsList;
        }

        private async Task<IEnumerable<string>> GetRecipients()
        {
            List<string> recipients = new List<string>();
            foreach (ReserveModelBase reserve in _reserves)
            {
                SiteModel site = await reserve.GetRootAsync().NoSync();
                IEnumerable<PrestataireModel> listPrestataires =
                    await AssignationsAccessor.GetPrestatairesByChantierAsync(site.Id).NoSync();
                // Keeps only the site's providers whose company and lot both match this reserve.
                List<PrestataireModel> prestataires = listPrestataires
                .Where(prestataire => prestataire.EntrepriseId.Equals(reserve.EntrepriseId)
                       && prestataire.LotId.Equals(reserve.LotId)).ToList();

                foreach (PrestataireModel prestataire in prestataires)
                {
                    Referentiel.Contact.Contact contact = await ContactAccessor
                        .GetEnabledContactAsync(prestataire.ContactId).NoSync();
                    // Only enabled contacts with a non-blank email become recipients.
                    if (contact != null && !string.IsNullOrWhiteSpace(contact.Email))
                    {
                        recipients.Add(contact.Email);
                    }
                }

                // The company email of the first matching provider is added as well, only when
                // some provider matched.
                if (prestataires.Any(p => p != null))
                {
                    EntrepriseModel entreprise =
                        await prestataires.FirstOrDefault().GetEntrepriseAsync();
                    if (!string.IsNullOrWhiteSpace(entreprise?.Email))
                    {
                        recipients.Add(entreprise.Email);
                    }
                }
            }

            // Duplicates are removed, so an address reached through several reserves or providers
            // appears once.
            return recipients.Distinct();
        }
        #endregion

        public async Task<bool> PrepareMailAsync()
        {
            try
            {
                _preparedMessage = await CreateRelanceMail();
            }
            catch (ConnectionFailedException)
            {
                // The flag is cleared only after the user dismisses the message.
                if (!ErrorMessageShowing)
                {
                    ErrorMessageShowing = true;
                    await ApplicationServices.Messager.MessageAsync(Wording.Skeleton.connecFailedTitle,
                        Wording.Skeleton.relanceMultiplePrepareError, Wording.Skeleton.ok);
                    ErrorMessageShowing = false;
                }
                return false;
            }
            catch (Exception e)
            {
                // Other errors are shown on every occurrence, with the exception message appended.
                await ApplicationServices.Messager.MessageAsync(Wording.Skeleton.error,
                    Wording.Business.unexpectedError + " " + e.Message, Wording.Skeleton.ok);
                return false;
            }
            return true;
        }

        public async Task<bool> SendRelanceMailAsync()
        {
            // A message prepared earlier is reused, so a second call sends the same content again
            // without rebuilding it.
            bool messagePrepared = _preparedMessage != null;
            if (!messagePrepared)
            {
                messagePrepared = await PrepareMailAsync();
            }

            if (messagePrepared)
            {
                // If sending throws, the exception propagates and no history is recorded.
                await ContactService.SendMail(_preparedMessage.To, _preparedMessage.Subject,
                _preparedMessage.Body, _preparedMessage.Attachments, true);
            }
            else
            {
                return false;
            }

            List<Task> saveTasks = new List<Task>();
            foreach (ReserveModelBase reserve in _reserves)
            {
                // History is written only after a send; Session.CurrentUser must be set at this
                // point.
                reserve.RelanceHistory.Add(new KeyValuePair<DateTime, string>(DateTime.UtcNow, Session.CurrentUser.UserKey));
                saveTasks.Add(reserve.Save());
            }

            // All saves run concurrently and the method waits for every one before returning true.
            await Nito.AsyncEx.TaskExtensions.WhenAll(saveTasks).NoSync();
            return true;
        }
    }
}
