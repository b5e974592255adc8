/*
 * Sets up the export options for the reserve fiche report (Report.FicheReserve) by extending the
 * shared reserves export options view model. Its export gate also needs an elements designation
 * and a report date, and the designation can be edited. It opens its own options popup, turns
 * plans off in the default template, and maps column tags to fixed report positions. After the
 * base loads a template, a subcontractor with no report type selected gets the first available
 * one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Export.Options;
using BatMobile.Site.Reserve.Export.Columns;
using BatMobile.Site.Reserve.Export.Options;
using BatMobile.Skeleton;
using static BatMobile.Skeleton.ApplicationServices;
using BatMobile.Skeleton.Users;
using SolbeRia.XForms.SDK.Controls.Popups;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Reserve.Export
{
    public class ReservesFicheExportOptionsViewModel : ReservesExportOptionsViewModel
    {
        #region Fields
        #endregion

        #region Properties

        #region Public
        /// <summary>
        /// Export is allowed only when the name is not blank, the elements designation is
        /// non-empty, a report date is set, and at least one report, report type, section and
        /// column is selected.
        /// </summary>
        public override bool CanExport
        {
            get
            {
                return !string.IsNullOrWhiteSpace(ReportName) &&
                       !string.IsNullOrEmpty(ElementsDesignation) &&
                       ReportDate.HasValue && IsAnySelectedReports && IsAnySelectedReportTypes &&
                       IsAnySelectedSections &&
                       IsAnySelectedColumns;
            }
        }

        public override bool CanModifyElementsDesignation => true;

        #endregion

        #endregion

        #region Constructor
        public ReservesFicheExportOptionsViewModel(ReservesExportContext context, ReportRequestSource requestSource) : base(context, Report.FicheReserve, requestSource)
        {
        }
        #endregion

        #region Private
        protected override TemplatedPopupPage GetNewOptionsPopup()
        {
            return new ReservesFicheExportOptionsPopup(this);
        }

        protected override ReportOptionsTemplateModel GetDefaultTemplateModel()
        {
            // Starts from the base defaults and changes only the plans flag, so every other
            // default stays as the base sets it.
            var templateModel = base.GetDefaultTemplateModel();
            templateModel.Plans = false;
            return templateModel;
        }

        protected override int GetReportColumnIndex(string columnId)
        {
            var columnIds = new List<string>
            {
                ColumnTags.GetReportColumnTag(ReportColumnOption.State),
                null,
                ColumnTags.GetReportColumnTag(ReportColumnOption.CreationDate),
                ColumnTags.GetReportColumnTag(ReportColumnOption.Reminders),
                ColumnTags.GetReportColumnTag(ReportColumnOption.Zone),
                ColumnTags.GetReportColumnTag(ReportColumnOption.SubcontractorObservations),
                ColumnTags.GetReportColumnTag(ReportColumnOption.Comments)
            };

            // Positions follow list order, and slot 1 holds null, so any tag not in the list, and
            // null itself, resolves to 1; for example CreationDate gives 2, Comments gives 6 and
            // an unknown id gives 1.
            return columnIds.IndexOf(columnIds.Contains(columnId) ? columnId : null);
        }

        public override async Task LoadTemplateAsync(ReportOptionsTemplateModel templateSource)
        {
            await base.LoadTemplateAsync(templateSource);

            // Runs after the base load so the template's own selection is applied first; a
            // subcontractor then has a report type selected whenever the template left none and
            // report types exist.
            if (Session.CurrentUser.IsSubcontractor())
            {
                if (!SelectedReportTypes.Any())
                {
                    SelectedReportTypes.Add(ReportTypes.FirstOrDefault());
                }
            }
        }

    }
    #endregion
}
