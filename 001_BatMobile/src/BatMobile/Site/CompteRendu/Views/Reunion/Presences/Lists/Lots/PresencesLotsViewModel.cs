/*
 * Builds the lot attendance view: PresencesLotsViewModel sets a subtitle and creates two list view
 * models over the same assignations, one grouped by TacheId and one grouped by EntrepriseId. Each
 * list groups its assignations in GetAssignations and turns a list of assignations into an item
 * through BuildItem. Company items load their tasks as LotChantierModel records, while lot items
 * take their name from the lot of their first assignation. Opening any item builds the matching
 * group view model, navigates to a PresencesGroupsPage and only then subscribes the item's
 * group-changed handler.
 */
using BatMobile.Site.Assignation;
using BatMobile.Site.CompteRendu.Assignation;
using BatMobile.Site.CompteRendu.Views.Reunion.Presences.Group;
using BatMobile.Site.CompteRendu.Views.Reunion.Presences.Group.Lots;
using BatMobile.Site.Models;
using BatMobile.Wording;
using Humanizer;
using MoreLinq;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Site.CompteRendu.Views.Reunion.Presences.Lists.Lots
{
    public class PresencesEntrepriseLotsItemViewModel : PresenceEntrepriseItemViewModelBase
    {
        public PresencesEntrepriseLotsItemViewModel(List<AssignationMetadata> assignations, SiteMinuteViewModel minuteVM): base(assignations, minuteVM) {}
        /// <summary>
        /// The group view model receives this item's Name, assignations and company, so Name should
        /// already be set when this runs.
        /// </summary>
        protected override async Task OpenGroupPresencesAsync()
        {
            var vm = new PresencesGroupsEntreprisesLotsViewModel(Name, _assignations, _minuteVM, _entreprise);
            await AppViewModel.Instance.NavigateAsync(new PresencesGroupsPage(vm));
            // The handler is attached only after NavigateAsync completes, so a GroupChanged raised
            // before that point does not reach this item.
            vm.GroupChanged += _onGroupChangedHandler.Handler;
        }
        /// <summary>
        /// Any tacheId in this view is read as a LotChantierModel; the Roles view reads the same
        /// ids as RoleChantierModel instead.
        /// </summary>
        protected override async Task<ITacheChantier> GetTacheAsync(string tacheId) => await Skeleton.Save.LazySerialization.GetAsync<LotChantierModel>(tacheId);
    }

    public class PresencesListEntreprisesLotsViewModel : PresencesListViewModelBase
    {
        public PresencesListEntreprisesLotsViewModel(SiteMinuteViewModel minuteVM) : base(minuteVM)
        {
            Title = Minutes.companiesView;
        }

        /// <summary>
        /// Groups by company and drops repeats by TacheSame-style target matching: for A(E1), B(E1,
        /// same target as A) and C(E2) the result is {E1: [A], E2: [C]}, with first occurrences
        /// kept in input order.
        /// </summary>
        protected override Dictionary<string, List<AssignationMetadata>> GetAssignations(IEnumerable<AssignationMetadata> allAssignations)
        {
            var assignations = new Dictionary<string, List<AssignationMetadata>>();
            foreach (var assignation in allAssignations)
            {
                // Dictionary lookups throw on a null key, so every assignation needs a non-null
                // EntrepriseId.
                if (!assignations.ContainsKey(assignation.EntrepriseId))
                {
                    assignations.Add(assignation.EntrepriseId, new List<AssignationMetadata>());
                }
                // TargetSame is checked only against assignations already in the same company's
                // list, so equal targets under different companies are both kept.
                if (!assignations[assignation.EntrepriseId].Any(a => a.TargetSame(assignation)))
                {
                    assignations[assignation.EntrepriseId].Add(assignation);
                }
            }
            return assignations;
        }

        protected override PresencesItemViewModelBase BuildItem(List<AssignationMetadata> assignations)
        {
            return new PresencesEntrepriseLotsItemViewModel(assignations, _minuteVM);
        }
    }

    public class PresencesListLotsLotsViewModel : PresencesListViewModelBase
    {
        public PresencesListLotsLotsViewModel(SiteMinuteViewModel minuteVM) : base(minuteVM)
        {
            Title = Minutes.tradesView;
        }

        protected override Dictionary<string, List<AssignationMetadata>> GetAssignations(IEnumerable<AssignationMetadata> allAssignations)
        {
            var assignations = new Dictionary<string, List<AssignationMetadata>>();
            foreach (var assignation in allAssignations)
            {
                // Same de-duplication as the company list, but keyed by TacheId, so every list
                // holds assignations of a single lot.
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
            return new PresencesLotsLotsItemViewModel(assignations, _minuteVM);
        }
    }

    public class PresencesLotsLotsItemViewModel : PresenceTacheItemViewModelBase
    {
        public PresencesLotsLotsItemViewModel(List<AssignationMetadata> assignations, SiteMinuteViewModel minuteVM) : base(assignations, minuteVM) { }
        protected override async Task OpenGroupPresencesAsync()
        {
            // Passes null as the company because a lot item spans every company assigned to that
            // lot.
            var vm = new PresencesGroupsLotsLotsViewModel(Name, _assignations, _minuteVM, null);
            await AppViewModel.Instance.NavigateAsync(new PresencesGroupsPage(vm));
            vm.GroupChanged += _onGroupChangedHandler.Handler;
        }

        protected override async Task SetItemNameAsync()
        {
            // Reading only the first assignation is enough because GetAssignations in the lot list
            // puts a single TacheId in each list; an empty list skips the load entirely.
            LotChantierModel lot = _assignations.Count > 0 ? await Skeleton.Save.LazySerialization.GetAsync<LotChantierModel>(_assignations[0].TacheId) : null;
            // Both an empty list and a lot that could not be loaded give an empty name instead of
            // null.
            Name = lot?.Label ?? string.Empty;
        }
    }

    class PresencesLotsViewModel : PresencesViewModelBase
    {
        /// <summary>
        /// Fixed identifier that separates this subsection from the roles one, which uses
        /// "RolesPresenceSubSection".
        /// </summary>
        protected override string SubSectionPresencesId => "LotsPresenceSubSection";
        public PresencesLotsViewModel(SiteMinuteViewModel minuteVM, IEnumerable<AssignationMetadata> assignations) : base(minuteVM, assignations)
        {
            Subtitle = Minutes.lotAttendance;
            PresencesByTaches = new PresencesListLotsLotsViewModel(minuteVM);
            PresencesByEntreprises = new PresencesListEntreprisesLotsViewModel(minuteVM);
        }
    }
}
