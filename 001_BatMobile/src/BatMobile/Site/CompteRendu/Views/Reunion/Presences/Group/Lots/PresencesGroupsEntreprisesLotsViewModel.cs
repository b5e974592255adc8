/*
 * Presence page for the lots sub-section that groups assignations by TacheId and names each group
 * after the Label of the LotChantierModel stored under that id.
 */
using BatMobile.Site.CompteRendu.Assignation;
using BatMobile.Site.Models;
using BatMobile.Skeleton.Save;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BatMobile.Site.CompteRendu.Views.Reunion.Presences.Group.Lots
{
    public class PresencesGroupsEntreprisesLotsViewModel : PresencesGroupsLotsViewModelBase
    {
        #region Properties
        public override string NavigationId => "MINUTE_Lots_ENTREPRISES_PRESENCES";
        #endregion

        #region Constructors
        public PresencesGroupsEntreprisesLotsViewModel(string groupName, IEnumerable<AssignationMetadata> assignations, SiteMinuteViewModel minuteVM, EntrepriseModel entreprise)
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
            LotChantierModel tache = await LazySerialization.GetAsync<LotChantierModel>(groupId);
            // Falls back to an empty string when no model is found, so the caller never receives
            // null.
            return tache?.Label ?? string.Empty;
        }
        #endregion
    }
}
