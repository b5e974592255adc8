/*
 * Shared base for the lots presence pages that binds the page to the "LotsPresenceSubSection" list
 * and its subtitle, and turns each bucket of assignations into a loaded PresenceGroupViewModel,
 * leaving the grouping key and the label lookup to subclasses.
 */
using BatMobile.Site.CompteRendu.Assignation;
using BatMobile.Site.Models;
using BatMobile.Wording;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BatMobile.Site.CompteRendu.Views.Reunion.Presences.Group.Lots
{
    public abstract class PresencesGroupsLotsViewModelBase : PresencesGroupsViewModelBase
    {
        #region Properties
        protected override string SubSectionId => "LotsPresenceSubSection";
        public override string Subtitle => Minutes.lotAttendance;
        #endregion

        #region Constructors
        public PresencesGroupsLotsViewModelBase(string groupName, IEnumerable<AssignationMetadata> assignations, SiteMinuteViewModel minuteVM, EntrepriseModel entreprise) 
            : base(groupName, assignations, minuteVM, entreprise)
        {
        }

        /// <summary>
        /// Groups are built one at a time, in dictionary order, each waiting for its label and
        /// load; the caller sorts them afterwards.
        /// </summary>
        protected override async Task<List<PresenceGroupViewModel>> GetGroups(Dictionary<string, List<AssignationMetadata>> groupsContacts, Models.Customization.MinuteCustomization minuteCustomisation)
        {
            List<PresenceGroupViewModel> groupsPresences = new List<PresenceGroupViewModel>();
            foreach (var group in groupsContacts)
            {
                var groupName = await GetGroupLabelAsync(group.Key);
                // With no stored customization both lots penalty flags default to true; the fourth
                // argument is true only when the page was opened without an entreprise.
                var groupVM = new PresenceGroupViewModel(groupName, group.Value, _minuteVM, _entreprise == null, minuteCustomisation?.LotsCompaniesPenalties ?? true, minuteCustomisation?.LotsContactsPenalties ?? true);
                await groupVM.LoadVMAsync();
                // Every group shares this one handler, so a presence change in any group sets
                // HasChanged on the page.
                groupVM.PresenceChanged += _onAssignationChangedHandler.Handler;
                groupsPresences.Add(groupVM);
            }

            return groupsPresences;
        }
        #endregion
    }
}
