/*
 * Presence page for the roles sub-section that groups assignations by TacheId and names each group
 * after the Label of the RoleChantierModel stored under that id.
 */
using BatMobile.Site.CompteRendu.Assignation;
using BatMobile.Site.Models;
using BatMobile.Skeleton.Save;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BatMobile.Site.CompteRendu.Views.Reunion.Presences.Group.Roles
{
    public class PresencesGroupsEntreprisesRolesViewModel : PresencesGroupsRolesViewModelBase
    {
        #region Properties
        public override string NavigationId => "MINUTE_ROLES_ENTREPRISES_PRESENCES";
        #endregion

        #region Constructors
        public PresencesGroupsEntreprisesRolesViewModel(string groupName, IEnumerable<AssignationMetadata> assignations, SiteMinuteViewModel minuteVM, EntrepriseModel entreprise) 
            : base(groupName, assignations, minuteVM, entreprise)
        {
        }

        /// <summary>
        /// The value returned here becomes the bucket key in LoadVMAsync and is later passed back
        /// to GetGroupLabelAsync as groupId.
        /// </summary>
        protected override string GetAssignationGroupKey(AssignationMetadata assignation) => assignation.TacheId;

        protected override async Task<string> GetGroupLabelAsync(string groupId)
        {
            RoleChantierModel tache = await LazySerialization.GetAsync<RoleChantierModel>(groupId);
            // Falls back to an empty string when no role is found, so the caller never receives
            // null.
            return tache?.Label ?? string.Empty;
        }
        #endregion
    }
}
