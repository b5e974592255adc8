/*
 * Turns a serializable export pipeline DTO back into a concrete pipeline. ToBasePipeline picks the
 * pipeline class from the runtime type of Options, creates an empty instance, and then calls Clone
 * on it with this DTO.
 */
using System;
using System.Collections.Generic;
using BatMobile.Site.Audit.Elements;
using BatMobile.Site.CompteRendu.Export;
using BatMobile.Site.CompteRendu.Export.Jobs;
using BatMobile.Site.Reserve.Export;
using BatMobile.Site.Audit.Elements.Jobs;
using BatMobile.Site.Reserve.Export.Jobs;

namespace BatMobile.Export.Jobs
{
	[Serializable]
	public class ExportPipelineDto : ExportPipeline
    {
        public List<ExportJob> Jobs { get; set; }


        public ExportPipeline ToBasePipeline()
        {
            ExportPipeline pipeline = null;
            var optionsDto = this.Options;
            // Type patterns are tried top to bottom, so if one options type derives from another
            // listed here, the earlier case wins.
            switch (optionsDto)
            {
                case ObvobexPVExportsOptionsDto opt:
                    pipeline = new ObvobexPVExportPipeline();
                    break;
                case OprPVExportsOptionsDto opt:
                    pipeline = new OprPVExportPipeline();
                    break;
                case ReserveExportsOptions opt:
                    pipeline = new ReservesExportPipeline();
                    break;
                case SiteMinuteExportsOptionsDto opt:
                    pipeline = new SiteMinuteExportPipeline();
                    break;
                case ArchiveSiteMinuteExportsOptionsDto opt:
                    pipeline = new ArchiveSiteMinuteExportPipeline();
                    break;
                case AuditExportsOptionsDto opt:
                    pipeline = new AuditElementsExportPipeline();
                    break;
                // An unlisted options type, or null Options, leaves pipeline null.
                default:
                    break;
            }
            
            if(pipeline != null)
                pipeline.Clone(this);
                
            // Callers get null when no case matched, so they must check the result.
            return pipeline;
        }

    }
}
