/*
 * Carries the outcome of synchronizing one site: a status, the site model, an optional exception
 * and the results for each plan. The three static builders each set the status and replace a null
 * plan list with an empty one, so a result built by them never has a null PlanResults.
 */
namespace BatMobile.Skeleton.Synchronization.Sites
{
    using System;
    using System.Collections.Generic;

    using BatMobile.Skeleton.Synchronization;

    public class SiteSynchronizationResult
    {
        public SiteSynchronizationResult()
        {
            // A plain new instance gets an empty list rather than null.
            PlanResults = new List<PlanSynchronizationResult>();
        }

        public SiteSynchronizationResultStatus Status { get; set; }

        public Exception Exception { get; set; }

        public Site.SiteModel Chantier { get; set; }

        public List<PlanSynchronizationResult> PlanResults { get; set; }

        public static SiteSynchronizationResult BuildSuccess(Site.SiteModel chantier, List<PlanSynchronizationResult> planResults = null)
        {
            return new SiteSynchronizationResult
            {
                Chantier = chantier,
                Status = SiteSynchronizationResultStatus.Successfull,
                PlanResults = planResults ?? new List<PlanSynchronizationResult>()
            };
        }

        public static SiteSynchronizationResult BuildCancellation(Site.SiteModel chantier, List<PlanSynchronizationResult> planResults = null)
        {
            return new SiteSynchronizationResult
            {
                Chantier = chantier,
                Status = SiteSynchronizationResultStatus.Canceled,
                PlanResults = planResults ?? new List<PlanSynchronizationResult>()
            };
        }

        /// <summary>
        /// Only this builder records an exception; the other two leave it null.
        /// </summary>
        public static SiteSynchronizationResult BuildError(Site.SiteModel chantier, Exception exception, List<PlanSynchronizationResult> planResults = null)
        {
            return new SiteSynchronizationResult
            {
                Chantier = chantier,
                Exception = exception,
                Status = SiteSynchronizationResultStatus.InError,
                PlanResults = planResults ?? new List<PlanSynchronizationResult>()
            };
        }

        /// <summary>
        /// True only for Successfull; Canceled and InError both give false.
        /// </summary>
        public bool IsSuccessfull() => Status == SiteSynchronizationResultStatus.Successfull;
    }
}
