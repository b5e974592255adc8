/*
 * Chooses mail recipients for a site minute export. It loads the site context and the minute named
 * by the SiteMinuteExportId tag, then filters the site's intervenants and prestataires by the
 * job's Entreprise, Lot and Role tags. It builds role and lot presence metadata for that minute
 * and mails the entries marked for Diffusion. If the site, the minute or its infos cannot be
 * loaded, the base recipients are used.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.Export.Jobs;
using BatMobile.Site;
using BatMobile.Site.Assignation;
using BatMobile.Site.CompteRendu;
using BatMobile.Site.CompteRendu.Helpers;
using BatMobile.Skeleton.Save;
using BatMobile.Structure.Models.Affectations;
using BatMobile.Utils;

namespace BatMobile.Export.Options.Mail
{
    public class SiteMinuteExportJobMailSender : ExportJobMailSender
    {
        public SiteMinuteExportJobMailSender(ExportJob job)
            : base(job)
        {
        }

        protected override async Task<List<string>> GetMailRecipientsAsync()
        {
            var globalContext = await _job.GetContextAsync();
            var minuteContext = await LazySerialization.GetAsync<SiteMinute>(_job.GetTagFromContainer(ExportTag.SiteMinuteExportId));
            if (globalContext is SiteModel siteContext &&
                minuteContext is SiteMinute siteMinuteContext)
            {
                var entrepriseTag = _job.GetTagFromContainer(ExportTag.Entreprise);
                var lotTag = _job.GetTagFromContainer(ExportTag.Lot);
                var roleTag = _job.GetTagFromContainer(ExportTag.Role);

                // This reduces to "at least one of the three tags is set". When all three are
                // empty, no filtering happens and every intervenant and prestataire is kept.
                bool tagEnabled = !(string.IsNullOrEmpty(entrepriseTag) && string.IsNullOrEmpty(lotTag)) || !string.IsNullOrEmpty(roleTag);

                // An intervenant matches on Entreprise or Role but never on Lot, so with only a
                // Lot tag set no intervenant passes.
                var intervenants = (await AssignationsAccessor.GetIntervenantsByChantierAsync(siteContext.Id)).Where(interv =>
                     tagEnabled && (
                        (!string.IsNullOrEmpty(entrepriseTag) && interv.EntrepriseId.Equals(entrepriseTag))
                        || (!string.IsNullOrEmpty(roleTag) && interv.RoleId.Equals(roleTag)))
                            || !tagEnabled).ToList();
                // A prestataire matches on Entreprise or Lot but never on Role, so with only a
                // Role tag set no prestataire passes.
                var prestataires = (await AssignationsAccessor.GetPrestatairesByChantierAsync(siteContext.Id)).Where(presta =>
                    tagEnabled && (
                        (!string.IsNullOrEmpty(entrepriseTag) && presta.EntrepriseId.Equals(entrepriseTag))
                        || (!string.IsNullOrEmpty(lotTag) && presta.LotId.Equals(lotTag)))
                            || !tagEnabled).ToList();

                if (await siteMinuteContext.GetSiteMinuteInfosAsync() is SiteMinuteInfos siteMinuteInfos)
                {
                    // Role metadata built from the intervenants and lot metadata built from the
                    // prestataires are joined. Only entries with Diffusion set become recipients.
                    var presences = (await AssignationMetadataHelper.GetAllRolesMetadataAsync(siteMinuteContext, siteMinuteInfos, intervenants)).Concat(await AssignationMetadataHelper.GetAllLotsMetadataAsync(siteMinuteContext, siteMinuteInfos, prestataires)).Where(p => p.Diffusion).ToList();
                    return await GetMailRecipientsFromAssignationsAsync(presences);
                }
            }

            return await base.GetMailRecipientsAsync();
        }
    }
}
