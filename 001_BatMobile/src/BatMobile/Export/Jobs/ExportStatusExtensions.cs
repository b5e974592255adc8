/*
 * Adds ExportStatus helpers that mark finished states and map statuses to filter labels, plus a
 * comparer that ranks statuses by a fixed list.
 */
using System;
using System.Collections.Generic;


namespace BatMobile.Export.Jobs
{
    public static class ExportStatusExtensions
    {
        /// <summary>
        /// Failed and Finished count as final; every other value, including one not named here,
        /// does not.
        /// </summary>
        public static bool IsFinalStatus(this ExportStatus status)
        {
            switch (status)
            {
                case ExportStatus.Failed:
                case ExportStatus.Finished:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Pending and Running map to the same label, so status filters cannot tell them apart;
        /// unlisted values give an empty string.
        /// </summary>
        public static string ValueToFilterString(this ExportStatus status)
        {
            switch (status)
            {
                case ExportStatus.Analysing:
                    return Wording.Business.exportStatusAnalysing;
                case ExportStatus.Pending:
                case ExportStatus.Running:
                    return Wording.Business.exportStatusRunning;
                case ExportStatus.Failed:
                    return Wording.Business.exportStatusFailed;
                case ExportStatus.Finished:
                    return Wording.Business.exportStatusFinished;
                default:
                    return String.Empty;
            }
        }
    }

    public class ExportStatusComparer : IComparer<ExportStatus>
    {
        public int Compare(ExportStatus x, ExportStatus y)
        {
            // A later position in this list compares as smaller. An ascending sort therefore
            // yields Running, Pending, Finished, Failed, Analysing; e.g. Compare(Running,
            // Analysing) sees 4 > 0 and returns -1.
            var order = new List<ExportStatus> { ExportStatus.Analysing, ExportStatus.Failed, ExportStatus.Finished, ExportStatus.Pending, ExportStatus.Running };
            // A status missing from the list gets index -1, so it compares greater than every
            // listed status and sorts last in ascending order.
            var orderX = order.IndexOf(x);
            var orderY = order.IndexOf(y);

            if (orderX > orderY)
                return -1;
            else if (orderX < orderY)
                return 1;
            else
                return 0;
        }
    }
}
