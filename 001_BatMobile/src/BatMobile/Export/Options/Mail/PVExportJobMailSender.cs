/*
 * Chooses mail recipients for a PV export. If the job's Plans tag names a plan whose infos list
 * AdditionalProprietaires, their emails are the recipients; otherwise the base sender's recipients
 * are used.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Export.Jobs;
using BatMobile.Skeleton.Save;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Utils;

namespace BatMobile.Export.Options.Mail
{
    public class PVExportJobMailSender : ExportJobMailSender
    {
        public PVExportJobMailSender(ExportJob job) : base(job)
        {
        }

        protected override async Task<List<string>> GetMailRecipientsAsync()
        {
            if (await LazySerialization.GetAsync<PlanModel>(_job.GetTagFromContainer(ExportTag.Plans)).NoSync() is PlanModel planContext)
            {
                if (await planContext.GetPlanInfosAsync().NoSync() is PlanInfos planInfos && planInfos.AdditionalProprietaires.Any())
                {
                    // Emails are taken as stored, with no removal of empty or duplicate entries.
                    return planInfos.AdditionalProprietaires.Select(ap => ap.Email).ToList();
                }
            }
            return await base.GetMailRecipientsAsync();
        }
    }
}
