/*
 * Carries the outcome of synchronizing one plan: a status, the plan id and, on failure, the
 * exception. Each static factory sets the status and id together, so callers never pair the wrong
 * status with a plan.
 */
using System;

namespace BatMobile.Skeleton.Synchronization.Sites
{
    public class PlanSynchronizationResult
    {
        public SiteSynchronizationResultStatus Status { get; set; }

        public Exception Exception { get; set; }
            
        public string IdPlan { get; set; }

        public static PlanSynchronizationResult BuildPlanSuccess(string idPlan)
        {
            return new PlanSynchronizationResult { Status = SiteSynchronizationResultStatus.Successfull, IdPlan = idPlan};
        }
        public static PlanSynchronizationResult BuildPlanCancellation(string idPlan)
        {
            return new PlanSynchronizationResult { Status = SiteSynchronizationResultStatus.Canceled, IdPlan = idPlan};
        }
            
        /// <summary>
        /// Only this factory sets Exception, so it stays null for success and cancellation results.
        /// </summary>
        public static PlanSynchronizationResult BuildPlanError(string idPlan, Exception exception)
        {
            return new PlanSynchronizationResult { Exception = exception, Status = SiteSynchronizationResultStatus.InError, IdPlan = idPlan};
        }
    }
}
