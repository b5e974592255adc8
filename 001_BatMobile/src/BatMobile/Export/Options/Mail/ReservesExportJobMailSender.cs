/*
 * Chooses mail recipients for a reserves export from the site's assignations when the job is
 * grouped by entreprise or by lot/role. In every other case, including a missing or empty tag, the
 * base sender's recipients are used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Export.Jobs;
using BatMobile.Site;
using BatMobile.Site.Assignation;
using BatMobile.Utils;

namespace BatMobile.Export.Options.Mail
{
    public class ReservesExportJobMailSender : ExportJobMailSender
    {
        public ReservesExportJobMailSender(ExportJob job) : base(job)
        {
        }

        protected override async Task<List<string>> GetMailRecipientsAsync()
        {
            // Requires a SiteModel context and a parseable ExportGroupType tag. A Custom report
            // resolved to a SiteGroup fails the type test and gets the base recipients.
            if (await _job.GetContextAsync() is SiteModel site && Enum.TryParse(_job.GetTagFromContainer(ExportTag.ExportGroupType), out ReportType exportType))
            {
                if (exportType == ReportType.LotRoleGroup || exportType == ReportType.EntrepriseGroup)
                {
                    var assignations = await site.GetAllAssignationModelsAsync().NoSync();

                    if (exportType == ReportType.EntrepriseGroup)
                    {
                        var entrepriseTag = _job.GetTagFromContainer(ExportTag.Entreprise);
                        // With an empty entreprise tag the code falls through to the base
                        // recipients instead of mailing every assignation.
                        if (!string.IsNullOrWhiteSpace(entrepriseTag))
                        {
                            // Keeps assignations whose EntrepriseId equals the tag; null
                            // assignations or null ids fail the == true check and are dropped.
                            return await GetMailRecipientsFromAssignationsAsync(assignations.Cast<IAssignation>().Where(assignation => assignation?.EntrepriseId?.Equals(entrepriseTag) == true).ToList());
                        }
                    }
                    else
                    {
                        var lotTag = _job.GetTagFromContainer(ExportTag.Lot);
                        var roleTag = _job.GetTagFromContainer(ExportTag.Role);

                        if (!string.IsNullOrWhiteSpace(lotTag))
                        {
                            return await GetMailRecipientsFromAssignationsAsync(assignations.Cast<IAssignation>().Where(assignation => assignation?.TacheId?.Equals(lotTag) == true).ToList());
                        }

                        // The role tag is compared with TacheId, the same field the lot tag uses,
                        // and it is tried only when no lot tag is set.
                        if (!string.IsNullOrWhiteSpace(roleTag))
                        {
                            return await GetMailRecipientsFromAssignationsAsync(assignations.Cast<IAssignation>().Where(assignation => assignation?.TacheId?.Equals(roleTag) == true).ToList());
                        }
                    }
                }
            }
            return await base.GetMailRecipientsAsync();
        }
    }
}
