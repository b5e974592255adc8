/*
 * Builds the role attendance view: PresencesRolesViewModel sets a coordination subtitle and
 * creates one list grouped by TacheId and one grouped by EntrepriseId over the same assignations.
 * Both lists drop assignations whose target matches one already in their group, then build items
 * through BuildItem. Company items load their tasks as RoleChantierModel records, and role items
 * are named after the role of their first assignation. Opening an item navigates to a
 * PresencesGroupsPage for a group view model and afterwards subscribes the item's group-changed
 * handler.
 */
using BatMobile.Site.Assignation;
using BatMobile.Site.CompteRendu.Assignation;
using BatMobile.Site.CompteRendu.Views.Reunion.Presences.Group;
using BatMobile.Site.CompteRendu.Views.Reunion.Presences.Group.Roles;
using BatMobile.Site.Models;
using BatMobile.Wording;
using Humanizer;
using MoreLinq;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Site.CompteRendu.Views.Reunion.Presences.Lists.Roles
{
    public class PresencesEntrepriseRolesItemViewModel : PresenceEntrepriseItemViewModelBase
    {
        public PresencesEntrepriseRolesItemViewModel(List<AssignationMetadata> assignations, SiteMinuteViewModel minuteVM) : base(assignations, minuteVM) { }
        /// <summary>
        /// Name, _assignations and _entreprise are handed to the group view model as they stand
        /// when the item is opened.
        /// </summary>
        protected override async Task OpenGroupPresencesAsync()
        {
            var vm = new PresencesGroupsEntreprisesRolesViewModel(Name, _assignations, _minuteVM, _entreprise);
            await AppViewModel.Instance.NavigateAsync(new PresencesGroupsPage(vm));
            // Subscribing after the awaited navigation means only group changes raised after the
            // page opens reach this item.
            vm.GroupChanged += _onGroupChangedHandler.Handler;
        }
        /// <summary>
        /// Every tacheId here is loaded as a RoleChantierModel, which is what makes this company
        /// item part of the role view.
        /// </summary>
        protected override async Task<ITacheChantier> GetTacheAsync(string tacheId) => await Skeleton.Save.LazySerialization.GetAsync<RoleChantierModel>(tacheId);
    }

    public class PresencesListEntreprisesRolesViewModel : PresencesListViewModelBase
    {
        public PresencesListEntreprisesRolesViewModel(SiteMinuteViewModel minuteVM): base(minuteVM)
        {
            Title = Minutes.companiesView;
        }

        /// <summary>
        /// Groups by company and keeps only the first assignation per target within each company:
        /// inputs A(E1), B(E1, same target as A), C(E2) give {E1: [A], E2: [C]}.
        /// </summary>
        protected override Dictionary<string, List<AssignationMetadata>> GetAssignations(IEnumerable<AssignationMetadata> allAssignations)
        {
            var assignations = new Dictionary<string, List<AssignationMetadata>>();
            foreach (var assignation in allAssignations)
            {
                // A null EntrepriseId would make ContainsKey throw, because Dictionary rejects
                // null keys.
                if(!assignations.ContainsKey(assignation.EntrepriseId))
                {
                    assignations.Add(assignation.EntrepriseId, new List<AssignationMetadata>()); 
                }
                // The duplicate check is scoped to one company's list, so the same target under
                // two companies appears in both.
                if(!assignations[assignation.EntrepriseId].Any(a => a.TargetSame(assignation)))
                { 
                     assignations[assignation.EntrepriseId].Add(assignation);
                }
            }
            return assignations;
        }

        protected override PresencesItemViewModelBase BuildItem(List<AssignationMetadata> assignations)
        {
            return new PresencesEntrepriseRolesItemViewModel(assignations, _minuteVM);
        }
    }

    public class PresencesListRolesRolesViewModel : PresencesListViewModelBase
    {
        public PresencesListRolesRolesViewModel(SiteMinuteViewModel minuteVM) : base(minuteVM)
        {
            Title = Minutes.designationsView;
        }

        /// <summary>
        /// Keyed by TacheId, so each resulting list belongs to a single role; that is what lets
        /// SetItemNameAsync rely on the first entry.
        /// </summary>
        protected override Dictionary<string, List<AssignationMetadata>> GetAssignations(IEnumerable<AssignationMetadata> allAssignations)
        {
            var assignations = new Dictionary<string, List<AssignationMetadata>>();
            foreach (var assignation in allAssignations)
            {
                if (!assignations.ContainsKey(assignation.TacheId))
                {
                    assignations.Add(assignation.TacheId, new List<AssignationMetadata>());
                }
                if (!assignations[assignation.TacheId].Any(a => a.TargetSame(assignation)))
                {
                    assignations[assignation.TacheId].Add(assignation);
                }
            }
            return assignations;
        }

        protected override PresencesItemViewModelBase BuildItem(List<AssignationMetadata> assignations)
        {
            return new PresencesRolesRolesItemViewModel(assignations, _minuteVM);
        }
    }

    public class PresencesRolesRolesItemViewModel : PresenceTacheItemViewModelBase
    {
        public PresencesRolesRolesItemViewModel(List<AssignationMetadata> assignations, SiteMinuteViewModel minuteVM) : base(assignations, minuteVM) { }
        protected override async Task OpenGroupPresencesAsync()
        {
            // No company is passed since a role item covers all companies assigned to that role.
            var vm = new PresencesGroupsRolesRolesViewModel(Name, _assignations, _minuteVM, null);
            await AppViewModel.Instance.NavigateAsync(new PresencesGroupsPage(vm));
            vm.GroupChanged += _onGroupChangedHandler.Handler;
        }

        protected override async Task SetItemNameAsync()
        {
            // The role is loaded from the first assignation only; with no assignations nothing is
            // loaded and role stays null.
            RoleChantierModel role = _assignations.Count > 0 ? await Skeleton.Save.LazySerialization.GetAsync<RoleChantierModel>(_assignations[0].TacheId) : null;
            // Falls back to an empty string when the list was empty or the role could not be
            // loaded.
            Name = role?.Label ?? string.Empty;
        }
    }

    public class PresencesRolesViewModel : PresencesViewModelBase
    {
        /// <summary>
        /// Identifier for this subsection; the lot view uses "LotsPresenceSubSection" in the same
        /// place.
        /// </summary>
        protected override string SubSectionPresencesId => "RolesPresenceSubSection";
        public PresencesRolesViewModel(SiteMinuteViewModel minuteVM, IEnumerable<AssignationMetadata> assignations) : base(minuteVM, assignations)
        {
            Subtitle = Minutes.coordinationAttendance;
            PresencesByTaches = new PresencesListRolesRolesViewModel(minuteVM);
            PresencesByEntreprises = new PresencesListEntreprisesRolesViewModel(minuteVM);
        }
    }
}
