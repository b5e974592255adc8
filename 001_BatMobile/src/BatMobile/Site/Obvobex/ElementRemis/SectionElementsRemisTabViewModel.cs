/*
 * Edits Destinataire, IsProprietaireDestinataire and the item list for several PlanInfos at once.
 * It keeps its own copies of the values instead of reading one _planInfos. InitializeMatches seeds
 * them from values the plans have in common, and per-field flags record which fields the user
 * actually changed. ApplyChangesAsync then writes only those fields, plus the item history, to
 * each editor and saves it. The multi-editor overload runs this for every editor concurrently.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Obvobex.Synchronization;
using BatMobile.Utils;

namespace BatMobile.Site.Obvobex.ElementRemis
{
    public class SectionElementsRemisTabViewModel : ElementsRemisTabViewModel, ISectionTabViewModel
    {
        string _destinataire;
        bool? _isProprietaireDestinataire;
        /// <summary>
        /// Set only by the property setters; InitializeMatches writes the backing fields directly,
        /// so seeding never marks a field changed.
        /// </summary>
        bool _destinataireChanged;
        bool _isProprietaireDestinataireChanged;

        public override string Destinataire
        {
            get => _destinataire;
            set
            {
                if (!string.Equals(_destinataire, value))
                {
                    _destinataire = value;
                    _destinataireChanged = true;
                    OnPropertyChanged(nameof(Destinataire));
                    OnValuesChanged();
                }
            }
        }

        public override bool? IsProprietaireDestinataire
        {
            get => _isProprietaireDestinataire;
            set
            {
                // Stores null as null, unlike the base setter, which stores false.
                if (_isProprietaireDestinataire != value)
                {
                    _isProprietaireDestinataire = value;
                    _isProprietaireDestinataireChanged = true;
                    OnPropertyChanged(nameof(IsProprietaireDestinataire));
                    OnValuesChanged();
                }
            }
        }

        public SectionElementsRemisTabViewModel(PartBaseModel part, IAccessService accessService) : base(part, accessService)
        {
            // The inner view model has no PlanInfos, so item changes live only in its history
            // until they are replayed.
            ElementsRemisVM = new SectionElementsRemisViewModel(() => OnValuesChanged());
        }

        public async Task ApplyChangesAsync(PlanInfosEditor planInfosEditor)
        {
            // Untouched fields are not written, so each plan keeps its own value where the user
            // changed nothing.
            if (_destinataireChanged)
            {
                planInfosEditor.SetDestinataire(Destinataire);
            }

            if (_isProprietaireDestinataireChanged)
            {
                planInfosEditor.SetIsProprietaireDestinataire(IsProprietaireDestinataire.GetValueOrDefault());
            }

            ElementsRemisVM.ApplyElementsRemisChanges(planInfosEditor);

            await planInfosEditor.SaveChangesAsync().NoSync();
        }

        public override bool HasChanged(PlanInfos source = null)
        {
            // The source argument is ignored; only the change flags and the inner HasChanged
            // count.
            return _destinataireChanged || _isProprietaireDestinataireChanged || ElementsRemisVM.HasChanged;
        }

        public void InitializeMatches(IEnumerable<PlanInfos> plansInfos)
        {
            foreach (PlanInfos pi in plansInfos)
            {
                // Folds each plan's value into the running field through
                // ObvobexTools.CopyIfEquals.
                _destinataire = ObvobexTools.CopyIfEquals(_destinataire, pi.Destinataire);
                _isProprietaireDestinataire = ObvobexTools.CopyIfEquals(_isProprietaireDestinataire, pi.IsProprietaireDestinataire);
            }

            // A null flag maps to false, so the false-keyed label is selected.
            _selectedDestinataire = _defaultDestinataires[IsProprietaireDestinataire.GetValueOrDefault()];
            (ElementsRemisVM as SectionElementsRemisViewModel).InitializeMatches(plansInfos);

            // Notifications are raised by hand because the backing fields were set without going
            // through the setters.
            OnPropertyChanged(nameof(Destinataire));
            OnPropertyChanged(nameof(IsProprietaireDestinataire));

            OnPropertyChanged(nameof(SelectedDestinataire));
            OnPropertyChanged(nameof(IsSelectedDestinataireOther));
        }

        public async Task ApplyChangesAsync(IEnumerable<PlanInfosEditor> planInfosEditors)
        {
            // ToList starts every per-editor task before awaiting them together; all of them read
            // the same flags and item history.
            var applyChangesTasks = planInfosEditors.Select(planInfosEditor => ApplyChangesAsync(planInfosEditor)).ToList();
            await Task.WhenAll(applyChangesTasks).NoSync();
        }
    }
}
