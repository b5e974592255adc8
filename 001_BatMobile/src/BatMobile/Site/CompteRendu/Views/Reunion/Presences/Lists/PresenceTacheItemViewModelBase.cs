/*
 * Fills an item's info line with the names of the distinct companies behind its assignations,
 * loading each company lazily and skipping any that is not found, and sets the sub-item count to
 * the number of companies found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Site.CompteRendu.Assignation;
using BatMobile.Site.Models;
using BatMobile.Skeleton.Save;

namespace BatMobile.Site.CompteRendu.Views.Reunion.Presences.Lists {
    public abstract class PresenceTacheItemViewModelBase : PresencesItemViewModelBase {
        public PresenceTacheItemViewModelBase(List<AssignationMetadata> assignations, SiteMinuteViewModel minuteVM) : base(assignations, minuteVM) {
        }

        protected override async Task SetItemInfosAsync() {
            var companies = new List<EntrepriseModel>();
            var entreprisesIds = _assignations.Select(assignation => assignation.EntrepriseId).Distinct();
            foreach (var entrepriseId in entreprisesIds) {
                var entreprise = await LazySerialization.GetAsync<EntrepriseModel>(entrepriseId);
                if (entreprise != null) {
                    companies.Add(entreprise);
                }
            }

            // Names are joined in load order, so companies A and B give "A / B"; the Any check is
            // needed because Aggregate throws on an empty sequence.
            Infos = companies.Any() ? companies.Select(comp => comp.Nom).Aggregate((before, after) => before + " / " + after) : string.Empty;
            SubItemsCount = companies.Count;
        }
    }
}
