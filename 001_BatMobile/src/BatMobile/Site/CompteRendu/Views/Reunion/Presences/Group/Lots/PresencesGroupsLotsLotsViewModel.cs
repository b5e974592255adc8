/*
 * Presence page for the lots sub-section that groups assignations by EntrepriseId and names each
 * group after the Nom of the EntrepriseModel stored under that id.
 */
using BatMobile.Site.CompteRendu.Assignation;
using BatMobile.Site.Models;
using BatMobile.Skeleton.Save;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BatMobile.Site.CompteRendu.Views.Reunion.Presences.Group.Lots
{
    public class PresencesGroupsLotsLotsViewModel : PresencesGroupsLotsViewModelBase
    {
        #region Properties
        public override string NavigationId => "MINUTE_LOTS_LOTS_PRESENCES";
        #endregion

        #region Constructors
        public PresencesGroupsLotsLotsViewModel(string groupName, IEnumerable<AssignationMetadata> assignations, SiteMinuteViewModel minuteVM, EntrepriseModel entreprise) : base(groupName, assignations, minuteVM, entreprise)
        {
        }

        /// <summary>
        /// The value returned here becomes the bucket key in LoadVMAsync and is later passed back
        /// to GetGroupLabelAsync as groupId.
        /// </summary>
        protected override string GetAssignationGroupKey(AssignationMetadata assignation) => assignation.EntrepriseId;

        protected override async Task<string> GetGroupLabelAsync(string groupId)
        {
            EntrepriseModel entreprise = await LazySerialization.GetAsync<EntrepriseModel>(groupId);
            // Falls back to an empty string when no entreprise is found, so the caller never
            // receives null.
            return entreprise?.Nom ?? string.Empty;
        }
        #endregion
    }
}
