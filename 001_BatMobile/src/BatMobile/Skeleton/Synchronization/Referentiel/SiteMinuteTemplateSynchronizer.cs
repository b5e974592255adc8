/*
 * Synchronizes one site minute template by id. SynchronizeAsync runs the template service's
 * synchronization, then downloads the photo of every picture element among the saved documents.
 * All of those downloads run concurrently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Site.CompteRendu.Templates;
using BatMobile.Synchronization.Services.Referentiel;
using BatMobile.Utils;
using SolbeRia.PCL.ResourceBringer;
using BatMobile.Services;
using Nito.AsyncEx;

namespace BatMobile.Skeleton.Synchronization.Referentiel
{
    public class SiteMinuteTemplateSynchronizer
    {
        protected string _siteMinuteTemplateId;

        public SiteMinuteTemplateSynchronizer(string siteMinuteTemplateId)
        {
            _siteMinuteTemplateId = siteMinuteTemplateId;
        }

        private async Task UpdateAsync()
        {
            var siteMinuteTemplateService = new SiteMinuteTemplateService(_siteMinuteTemplateId);
            var documentsSaved = await siteMinuteTemplateService.SynchronizeAsync().NoSync();
            // OfType keeps only the picture templates from the saved documents, since only they
            // carry a photo file to fetch.
            await RetrievePicturesFromTemplateAsync(documentsSaved.OfType<MinuteElementPictureTemplate>());
        }

        private async Task RetrievePicturesFromTemplateAsync(IEnumerable<MinuteElementPictureTemplate> pictureTemplates)
        {
            // Building the list enumerates the Select at once, so every download starts before any
            // is awaited. Each download uses the photo's file name for both its attachment key and
            // its relative URI.
            var tasks = new List<Task>(pictureTemplates.Select(pt =>
                ResourceBringerService.Instance.BringResourceFileAsync(pt.GetAttachmentKey(pt.Photo.FileName),
                        pt.GetAttachmentWebServiceRelativeURI(pt.Photo.FileName), ResourceOutputFormat.ORIGINAL,
                        BringResourceErrorHandling.Nothing)));
            await tasks.WhenAll();
        }

        public async Task SynchronizeAsync()
        {
            await UpdateAsync().NoSync();
        }
    }
}
