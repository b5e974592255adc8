/*
 * Extension methods on ReserveModelBase that work out the current session user's part in a
 * defect's multi-level workflow: assignment, read-only status, place in the approval chain and
 * whether the defect is waiting on them. Most methods load the site root and its advanced
 * assignations. They then intersect the user's task/company pairs with one of the defect's lists
 * (IssuerAssignations, Assignations, Approvals, or the approver chain). IsReserveToDoAsync
 * combines these checks, and GetUserNextContributorStateAsync maps its result to a
 * NextContributorState.
 */
using BatMobile.Site.Assignation;
using BatMobile.Site.Models;
using BatMobile.Site.Reserve.Base;
using static BatMobile.Skeleton.ApplicationServices;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Users;
using BatMobile.Skeleton.Utils;
using BatMobile.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Site.Reserve.Forms.LegacyFields;
using BatMobile.Site.Reserve.Forms.LegacyFields.Fix;
using BatMobile.Site.Reserve.ReserveModules;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Reserve.MultiLevel
{
    public static class MultiLevelReserveExtensions
    {
        /// <summary>
        /// The Get…In… helpers and GetReserveApproversAsync all go through this, so each call loads
        /// the root and its assignations again.
        /// </summary>
        public static async Task<AdvancedAssignations> GetReserveSiteAssignationsAsync(this ReserveModelBase reserve)
        {
            return await ((await reserve.GetRootAsync()).GetAdvancedAssignationsAsync());
        }

        /// <summary>
        /// A supervisor of the site always gets false, even when one of their pairs matches both
        /// the defect's TacheId and EntrepriseId.
        /// </summary>
        public static async Task<bool> IsReserveAssignToCurrentUserAsync(this ReserveModelBase reserve)
        {
            UserDto currentUser = Session.CurrentUser;
            SiteModel site = await reserve.GetRootAsync().NoSync();

            return !await currentUser.IsSupervisor(site) && (await site.GetAdvancedAssignationsAsync().NoSync()).GetUserTachesEntreprises(currentUser.UserKey).Any(t => t.IdTache.Equals(reserve.TacheId) && t.IdEntreprise.Equals(reserve.EntrepriseId));
        }

        /// <summary>
        /// Read-only requires both legacy fields to be enabled and none of the user's pairs to be
        /// an issuer assignation. It also needs at least one other link: direct assignment, a pair
        /// in Assignations, a pair among the approvers, or the defect's own pair among the user's
        /// assignations. The &amp;&amp; and || short-circuit left to right, so the later lookups
        /// run only when the earlier checks pass.
        /// </summary>
        public static async Task<bool> IsMultiLevelReserveReadOnlyAsync(this ReserveModelBase reserve)
        {
            return await LegacyFieldTools.IsLegacyFieldEnabled("LotFieldId") && await LegacyFieldTools.IsLegacyFieldEnabled("EntrepriseFieldId") && !(await reserve.GetUserTacheEntreprisesInIssuerAssignationsAsync()).Any()
                   && (await reserve.IsReserveAssignToCurrentUserAsync() || (await reserve.GetUserTacheEntreprisesInAssignationsAsync()).Any() || (await reserve.GetUserTacheEntreprisesInApproversAsync()).Any() || (await reserve.GetReserveSiteAssignationsAsync()).GetUserAssignations(Session.CurrentUser.UserKey).Contains(new TacheEntreprise(reserve.TacheId,reserve.EntrepriseId)));
        }

        /// <summary>
        /// Intersect keeps the order of the user's pairs and drops duplicates, and ToList fixes the
        /// result. The three helpers below follow the same pattern against other lists.
        /// </summary>
        public static async Task<IEnumerable<TacheEntreprise>>  GetUserTacheEntreprisesInIssuerAssignationsAsync(this ReserveModelBase reserve)
        {
            return (await reserve.GetReserveSiteAssignationsAsync()).GetUserTachesEntreprises(Session.CurrentUser.UserKey).Intersect(reserve.IssuerAssignations).ToList();
        }

        public static async Task<IEnumerable<TacheEntreprise>> GetUserTacheEntreprisesInAssignationsAsync(this ReserveModelBase reserve)
        {
            return (await reserve.GetReserveSiteAssignationsAsync()).GetUserTachesEntreprises(Session.CurrentUser.UserKey).Intersect(reserve.Assignations).ToList();
        }

        public static async Task<IEnumerable<TacheEntreprise>> GetUserTacheEntreprisesInApprovalsAsync(this ReserveModelBase reserve)
        {
            return (await reserve.GetReserveSiteAssignationsAsync()).GetUserTachesEntreprises(Session.CurrentUser.UserKey).Intersect(reserve.Approvals).ToList();
        }
        
        public static async Task<IEnumerable<TacheEntreprise>>  GetUserTacheEntreprisesInApproversAsync(this ReserveModelBase reserve)
        {
            return (await reserve.GetReserveSiteAssignationsAsync()).GetUserTachesEntreprises(Session.CurrentUser.UserKey).Intersect(await reserve.GetReserveApproversAsync()).ToList();
        }

        /// <summary>
        /// The chain is built from the defect's own pair and its issuer assignations.
        /// IsUserNextToApproveAsync depends on the order of this list.
        /// </summary>
        public static async Task<IEnumerable<TacheEntreprise>> GetReserveApproversAsync(this ReserveModelBase reserve)
        {
            return (await reserve.GetReserveSiteAssignationsAsync()).GetApprovers(new TacheEntreprise(reserve.TacheId, reserve.EntrepriseId), reserve.IssuerAssignations);
        }

        public static async Task<bool> IsUserNextToApproveAsync(this ReserveModelBase reserve)
        {
            // Not next when the user is no approver, or when one of their pairs has already
            // approved.
            if (!(await reserve.GetUserTacheEntreprisesInApproversAsync()).Any() || (await reserve.GetUserTacheEntreprisesInApprovalsAsync()).Any())
            {
                return false;
            }

            var reserveApprovers = (await reserve.GetReserveApproversAsync()).ToList();
            // The user's position is the chain index of the last matching pair, in the order
            // GetUserTachesEntreprises returns them.
            var userApproverIndex = reserveApprovers.IndexOf((await reserve.GetUserTacheEntreprisesInApproversAsync()).LastOrDefault());
            // An approval from an approver further along the chain means the user's turn has
            // already passed.
            foreach (var approval in reserve.Approvals)
            {
                if (reserveApprovers.Contains(approval) && reserveApprovers.IndexOf(approval) > userApproverIndex)
                {
                    return false;
                }
            }

            // Example: chain [A, B, C] with the user as B (index 1) gives true when the most
            // recent approval is A.
            if (userApproverIndex > 0 && reserve.Approvals.Any() && reserve.Approvals.LastOrDefault().Equals(reserveApprovers.ElementAt(userApproverIndex - 1)))
            {
                return true;
            }
            
            // The first approver in the chain is next only while nothing has been approved yet.
            if (userApproverIndex == 0 && !reserve.Approvals.Any())
            {
                return true;
            }

            return false;
        }

        public static async Task<bool> IsUserLastToHaveApprovedAsync(this ReserveModelBase reserve)
        {
            // True only when the user has approved something and the most recent approval is one
            // of the user's approver pairs.
            if (!reserve.Approvals.Any() || !(await reserve.GetUserTacheEntreprisesInApprovalsAsync()).Any())
            {
                return false;
            }
            
            if ((await reserve.GetUserTacheEntreprisesInApproversAsync()).Contains(reserve.Approvals.LastOrDefault()))
            {
                return true;
            }

            return false;
        }

        public static async Task<bool> IsReserveToDoAsync(this ReserveModelBase reserve)
        {
            // A subcontractor has the defect to do in state 1 whatever the assignments; in every
            // other state the result is false.
            if (Session.CurrentUser.IsSubcontractor())
            {
                return reserve.State == 1;
            }

            switch (reserve.State)
            {
                case 1:
                    return await reserve.IsReserveAssignToCurrentUserAsync();
                case 2:
                    // Because && binds tighter than ||, there are three alternatives. The first is
                    // an approver whose turn it is. The second is an issuer-assigned user, once
                    // there are no approvers or the last approver in the chain has approved. The
                    // third is a site supervisor, when the defect has no issuer assignations and
                    // the same approver condition holds.
                    return (await reserve.GetUserTacheEntreprisesInApproversAsync()).Any() && await reserve.IsUserNextToApproveAsync() ||
                           (await reserve.GetUserTacheEntreprisesInIssuerAssignationsAsync()).Any() &&
                           ((await reserve.GetReserveApproversAsync()).Any() ? reserve.Approvals.Contains((await reserve.GetReserveApproversAsync()).LastOrDefault()) : true ) ||
                           await Session.CurrentUser.IsSupervisor(await reserve.GetRootAsync()) && !reserve.IssuerAssignations.Any() &&
                           ((await reserve.GetReserveApproversAsync()).Any() ? reserve.Approvals.Contains((await reserve.GetReserveApproversAsync()).LastOrDefault()) : true );
                default:
                    return false;
            }
        }

        public static async Task<NextContributorState> GetUserNextContributorStateAsync(this ReserveModelBase reserve)
        {
            switch (reserve.State)
            {
                // States 3 and 4 have no next contributor. Every other state asks
                // IsReserveToDoAsync.
                case 3:
                case 4:
                    return NextContributorState.None;
                default:
                    return await reserve.IsReserveToDoAsync() ? NextContributorState.MeAndMyCompany : NextContributorState.Other;
            }
        }

        public static async Task<bool> CanUserAssignToTacheEntrepriseAsync(this ReserveModelBase reserve)
        {
            UserDto currentUser = Session.CurrentUser;
            SiteModel site = await reserve.GetRootAsync();
            IEnumerable<AssignationModel> assignations = await site.GetAssignationRightsAssignationsAsync(currentUser).NoSync();
            // The pairs come from the assignations the user holds assignation rights on. This list
            // is built before the supervisor check, so it is loaded even for supervisors.
            List<TacheEntreprise> tacheEntreprises = (await assignations.SelectAsync(async (a) => await a.GetAssociatedTacheEntrepriseAsync())).ToList();
            
            return await currentUser.IsSupervisor(site) || tacheEntreprises.Contains(new TacheEntreprise(reserve.TacheId, reserve.EntrepriseId));
        }

        public static async Task<IEnumerable<TacheEntreprise>> GetTachesEntreprisesReassignedByUserAsync(this ReserveModelBase reserve)
        {
            // Pairs the user assigns on the site that also appear in the defect's Assignations.
            return (await (await reserve.GetRootAsync()).GetAdvancedAssignationsAsync()).GetUserAssignations(Session.CurrentUser.UserKey).Intersect(reserve.Assignations);
        }

        public static bool IsUserLastToHaveCorrected(this ReserveModelBase reserve)
        {
            // Only the latest state-history entry is examined. The result is true when that entry
            // recorded state 2 and its User equals the current UserKey, using an ordinal
            // comparison.
            var stateHistoryElement = reserve.StateHistory.LastOrDefault();
            return stateHistoryElement.State == 2 && string.Equals(stateHistoryElement.User, Session.CurrentUser.UserKey);
        }
    }
}
