/*
 * Maps each ReportsInboxSort value to a display label, a sort direction and a key selector over
 * export pipeline view models, so the three always agree for a given sort. Values not listed get
 * an empty label and fall back to descending order by the model's date.
 */
using System;
using BatMobile.Export.Jobs;
using Xamarin.Forms;

namespace BatMobile.Export.Inbox
{
    public static class ReportsInboxSortExtensions
    {
        public static string ValueToString(this ReportsInboxSort sort)
        {
            switch (sort) {
            case ReportsInboxSort.Name:
                return Wording.Business.reportName;
            case ReportsInboxSort.Context:
                return Wording.Business.site;
            case ReportsInboxSort.Date:
                return Wording.Business.exportDate;
            default:
                return string.Empty;
            }
        }

        /// <summary>
        /// Name and Context sort ascending; Date and any unlisted value sort descending, matching
        /// the date fallback in ToSortFunction.
        /// </summary>
        public static bool IsSortByDescending(this ReportsInboxSort sort)
        {
            switch (sort) {
            case ReportsInboxSort.Name:
            case ReportsInboxSort.Context:
                return false;
            case ReportsInboxSort.Date:
            default:
                return true;
            }
        }

        /// <summary>
        /// Returns object as the key type so one delegate signature covers every sort key.
        /// </summary>
        public static Func<ExportPipelineViewModelBase, object> ToSortFunction(this ReportsInboxSort sort)
        {
            switch (sort) {
            case ReportsInboxSort.Name:
                return pipe => pipe.Model.Name;
            case ReportsInboxSort.Context:
                return pipe => pipe.ContextName;
            case ReportsInboxSort.Date:
            default:
                return pipe => pipe.Model.Date;
            }
        }
    }
}
