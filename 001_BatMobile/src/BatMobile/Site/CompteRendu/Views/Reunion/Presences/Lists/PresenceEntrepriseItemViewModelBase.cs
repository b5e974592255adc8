/*
 * Builds one company's row in a presence list. The row's name is the company of the first
 * assignation, loaded lazily. Its info text joins the labels of the assignations' distinct tasks,
 * which subclasses resolve through GetTacheAsync.
 */
namespace BatMobile.Site.CompteRendu.Views.Reunion.Presences.Lists {
    using CompteRendu.Assignation;
    using Skeleton;
    using Skeleton.Save;
    using Site.Assignation;
    using Site.Models;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// VM de la vue d'un assignment
    /// </summary>
    public abstract class PresenceEntrepriseItemViewModelBase : PresencesItemViewModelBase {

        /// <summary>
        /// Entreprise associée aux assignations
        /// </summary>
        protected EntrepriseModel _entreprise;

        public PresenceEntrepriseItemViewModelBase(List<AssignationMetadata> assignations, SiteMinuteViewModel minuteVM)
            : base(assignations, minuteVM) {
        }

        protected override async Task SetItemNameAsync() {
            // Only the first assignation's company is loaded, and an empty list leaves the name
            // empty.
            this._entreprise = this._assignations.Count > 0 ? await LazySerialization.GetAsync<EntrepriseModel>(this._assignations[0].EntrepriseId) : null;
            this.Name = this._entreprise?.Nom ?? string.Empty;
        }

        protected override async Task SetItemInfosAsync() {
            List<ITacheChantier> taches = new List<ITacheChantier>();
            // Distinct makes a task shared by several assignations load and appear once.
            IEnumerable<string> tachesIds = this._assignations.Select(assignation => assignation.TacheId).Distinct();
            foreach (string tacheId in tachesIds) {
                ITacheChantier tache = await GetTacheAsync(tacheId);
                // Tasks that resolve to null are skipped, so they are neither shown nor counted.
                if (tache != null) {
                    taches.Add(tache);
                }
            }
            // The Any guard is needed because Aggregate without a seed throws on an empty
            // sequence; labels "A", "B", "C" give "A / B / C".
            this.Infos = taches.Any() ? taches.Select(comp => comp.Label).Aggregate((before, after) => $"{before} / {after}") : string.Empty;
            this.SubItemsCount = taches.Count();
        }

        /// <summary>
        /// May return null when the identifier matches no task.
        /// </summary>
        protected abstract Task<ITacheChantier> GetTacheAsync(string tacheId);
    }
}
