/*
 * Read helpers over a reserve's history lists that derive its issuer, its creation, correction and
 * validation dates, and its last edit date, converting stored dates to local time.
 */
using BatMobile.Services;
using BatMobile.Site.Models;
using BatMobile.Site.Reserve.History;
using System.Linq;

namespace BatMobile.Site.Reserve.Base
{
    public static class ReserveBaseExtensions
    {
        public static string GetIssuerKey(this ReserveModelBase reserve) =>
            reserve.StateHistory.FirstOrDefault()?.User ?? "";

        public static System.DateTime GetCreationDate(this ReserveModelBase reserve)
        {
            // The first state entry dates creation; without one the first module entry is used,
            // and with neither the default DateTime is returned.
            StateHistoryElement stateHistory = reserve.StateHistory.FirstOrDefault();
            if (stateHistory == null)
            {
                ModuleHistoryElement moduleHistory = reserve.ModuleHistory.FirstOrDefault();
                return moduleHistory == null ? new System.DateTime() : moduleHistory.Date.ToLocalTime();
            }
            else
                return stateHistory.Date.ToLocalTime();
        }

        public static System.DateTime? GetCorrectionDate(this ReserveModelBase reserve)
        {
            // The latest entry in that state wins; null when the reserve never reached it.
            StateHistoryElement stateHistory = reserve.StateHistory.LastOrDefault(history => history.State == (int)ReserveState.Corrected);
            return stateHistory?.Date.ToLocalTime();
        }
        public static System.DateTime? GetValidationDate(this ReserveModelBase reserve)
        {
            StateHistoryElement stateHistory = reserve.StateHistory.LastOrDefault(history => history.State == (int)ReserveState.Validated);
            return stateHistory?.Date.ToLocalTime();
        }

        /// <summary>
        /// Only LastEditionDate is converted to local time before comparing; DateRevision is
        /// compared and returned as stored.
        /// </summary>
        public static System.DateTime GetLastEditionDate(this ReserveModelBase reserve) =>
            reserve.LastEditionDate.ToLocalTime() > reserve.DateRevision
                                                        ? reserve.LastEditionDate.ToLocalTime()
                                                        : reserve.DateRevision;


    }
}
