/*
 * Resolves a lot and a company from their ids and shows them as one label. Construct with the two
 * ids, then await LoadVMAsync: until it completes both references are null, IsEnabled is false and
 * the label is just " - ".
 */
using System.Threading.Tasks;
using BatMobile.Site.Assignation;
using BatMobile.Site.Models;
using BatMobile.Skeleton.Save;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.ViewModels
{
    public class LotEntrepriseViewModel : ObservableObject
    {
        public string TacheId { get; }
        public string EntrepriseId { get; }

        public EntrepriseModel Entreprise { get; set; }
        public ITacheChantier Tache { get; set; }

        public string LabelToDisplay => (Tache?.Label ?? string.Empty) + " - " + (Entreprise?.Nom ?? string.Empty);

        public bool IsEnabled => Tache != null && Entreprise != null;

        public LotEntrepriseViewModel(string lotId, string entrepriseId)
        {
            TacheId = lotId;
            EntrepriseId = entrepriseId;
        }
        
        /// <summary>
        /// Entreprise, Tache, IsEnabled and LabelToDisplay are raised once loaded.
        /// </summary>
        public async Task LoadVMAsync()
        {
            // Both lookups finish before any notification is raised, so bindings never see one
            // side loaded while the other is still pending.
            Entreprise = await LazySerialization.GetAsync<EntrepriseModel>(EntrepriseId);
            Tache = await TacheEntrepriseExtension.GetTacheAsync(TacheId);
            OnPropertyChanged(nameof(Entreprise));
            OnPropertyChanged(nameof(Tache));
            OnPropertyChanged(nameof(IsEnabled));
            OnPropertyChanged(nameof(LabelToDisplay));
        }
    }
}
