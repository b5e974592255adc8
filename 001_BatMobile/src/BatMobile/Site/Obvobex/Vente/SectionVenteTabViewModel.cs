/*
 * Holds the sale-section fields for a set of plans and tracks which of them the user edits.
 * InitializeMatches seeds the fields from every plan without marking them changed. After that,
 * each property setter records a per-field flag and raises ValuesChanged when the value really
 * differs. HasChanged reports whether any flag is set. ApplyChangesAsync pushes only the flagged
 * fields to one editor, or to several editors at once, and then saves each editor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Utils;
using BatMobile.Site.Obvobex.Synchronization;

namespace BatMobile.Site.Obvobex.Vente
{
    public class SectionVenteTabViewModel : VenteTabViewModel, ISectionTabViewModel
    {
        /// <summary>
        /// Nullable, so it stays null until it is seeded or set. When it is null, it is applied to
        /// editors as false.
        /// </summary>
        private bool? _isSCCM;
        private string _entityString,
                        _raisonSociale,
                        _siegeSocial,
                        _capital,
                        _siret,
                        _notaire,
                        _adresseActeDeVente;

        private Entity _entity;
        private DateTime? _dateActeDeVente;
        /// <summary>
        /// There is one flag per editable field, set only by the matching setter. ApplyChangesAsync
        /// uses them to write just the fields the user changed.
        /// </summary>
        private bool _isSCCMChanged,
                     _entityChanged,
                     _entityStringChanged,
                     _raisonSocialeChanged,
                     _siegeSocialChanged,
                     _capitalChanged,
                     _siretChanged,
                     _notaireChanged,
                     _dateActeDeVenteChanged,
                     _adresseActeDeVenteChanged;

        /// <summary>
        /// Passed by ref to ObvobexTools.CopyIfEquals for the entity and date fields. They are
        /// instance fields, so their state carries over if InitializeMatches is called again.
        /// </summary>
        bool _entityInitialized,
             _dateActeDeVenteInitialized;

        public SectionVenteTabViewModel(Decoupage.Model.PartBaseModel part, IAccessService accessService) : base(part, accessService) 
        {
        }

        public override bool? IsSCCM
        {
            get { return _isSCCM; }
            set
            {
                // In a nullable comparison null equals null, so re-assigning null neither sets the
                // flag nor notifies.
                if (_isSCCM != value)
                {
                    _isSCCM = value;
                    _isSCCMChanged = true;
                    OnPropertyChanged(nameof(IsSCCM));
                    OnValuesChanged();
                }
            }
        }

        public override Entity Entity
        {
            get { return _entity; }
            set
            {
                if (_entity != value)
                {
                    _entity = value;
                    _entityChanged = true;
                    OnPropertyChanged(nameof(Entity));
                    OnValuesChanged();
                }
            }
        }

        public override string EntityString
        {
            get { return _entityString; }
            set
            {
                // Static object.Equals handles null on either side. Assigning an identical string,
                // or null over null, leaves the changed flag false.
                if (!Equals(_entityString, value))
                {
                    _entityString = value;
                    _entityStringChanged = true;
                    OnPropertyChanged(nameof(EntityString));
                    OnValuesChanged();
                }
            }
        }

        public override string RaisonSociale
        {
            get { return _raisonSociale; }
            set
            {
                if (!Equals(_raisonSociale, value))
                {
                    _raisonSociale = value;
                    _raisonSocialeChanged = true;
                    OnPropertyChanged(nameof(RaisonSociale));
                    OnValuesChanged();
                }
            }
        }

        public override string SiegeSocial
        {
            get { return _siegeSocial; }
            set
            {
                if (!Equals(_siegeSocial, value))
                {
                    _siegeSocial = value;
                    _siegeSocialChanged = true;
                    OnPropertyChanged(nameof(SiegeSocial));
                    OnValuesChanged();
                }
            }
        }

        public override string Capital
        {
            get { return _capital; }
            set
            {
                if (!Equals(_capital, value))
                {
                    _capital = value;
                    _capitalChanged = true;
                    OnPropertyChanged(nameof(Capital));
                    OnValuesChanged();
                }
            }
        }

        public override string Siret
        {
            get { return _siret; }
            set
            {
                if (!Equals(_siret, value))
                {
                    _siret = value;
                    _siretChanged = true;
                    OnPropertyChanged(nameof(Siret));
                    OnValuesChanged();
                }
            }
        }

        public override string Notaire
        {
            get { return _notaire; }
            set
            {
                if (!Equals(_notaire, value))
                {
                    _notaire = value;
                    _notaireChanged = true;
                    OnPropertyChanged(nameof(Notaire));
                    OnValuesChanged();
                }
            }
        }

        public override DateTime? DateActeDeVente
        {
            get { return _dateActeDeVente; }
            set
            {
                // Dates compare by their full value including time of day, so a different time on
                // the same day still counts as a change.
                if (_dateActeDeVente != value)
                {
                    _dateActeDeVente = value;
                    _dateActeDeVenteChanged = true;
                    OnPropertyChanged(nameof(DateActeDeVente));
                    OnValuesChanged();
                }
            }
        }

        public override string AdresseActeDeVente
        {
            get 
            { 
                return _adresseActeDeVente; 
            }
            set
            {
                if (!Equals(_adresseActeDeVente, value))
                {
                    _adresseActeDeVente = value;
                    _adresseActeDeVenteChanged = true;
                    OnPropertyChanged(nameof(AdresseActeDeVente));
                    OnValuesChanged();
                }
            }
        }

        /// <summary>
        /// Each flagged field is written to the editor in a fixed order, followed by a single
        /// SaveChangesAsync. Unflagged fields keep whatever the editor already holds.
        /// </summary>
        public async Task ApplyChangesAsync(PlanInfosEditor planInfosEditor)
        {
            if (_isSCCMChanged)
            {
                // Null is written as false: if IsSCCM was cleared to null, the editor receives
                // SetIsSCCM(false).
                planInfosEditor.SetIsSCCM(IsSCCM.GetValueOrDefault());
            }

            if (_entityChanged)
            {
                planInfosEditor.SetEntity(Entity);
            }

            if (_entityStringChanged)
            {
                planInfosEditor.SetEntityString(EntityString);
            }

            if (_raisonSocialeChanged)
            {
                planInfosEditor.SetRaisonSociale(RaisonSociale);
            }

            if (_siegeSocialChanged)
            {
                planInfosEditor.SetSiegeSocial(SiegeSocial);
            }

            if(_capitalChanged)
            {
                planInfosEditor.SetCapital(Capital);
            }

            if (_siretChanged)
            {
                planInfosEditor.SetSiret(Siret);
            }

            if (_notaireChanged)
            {
                planInfosEditor.SetNotaire(Notaire);
            }

            if (_dateActeDeVenteChanged)
            {
                planInfosEditor.SetDateActeDeVente(DateActeDeVente);
            }

            if (_adresseActeDeVenteChanged)
            {
                planInfosEditor.SetAdresseActeDeVente(AdresseActeDeVente);
            }

            // The save runs unconditionally, even when no flag is set.
            await planInfosEditor.SaveChangesAsync().NoSync();
        }

        public override bool HasChanged(PlanInfos source = null)
        {
            // The source argument is not consulted. The answer depends only on the setter flags,
            // and nothing in this class clears them.
            return _isSCCMChanged
                || _entityChanged
                || _entityStringChanged
                || _raisonSocialeChanged
                || _siegeSocialChanged
                || _capitalChanged
                || _siretChanged
                || _notaireChanged
                || _dateActeDeVenteChanged
                || _adresseActeDeVenteChanged;
        }

        public void InitializeMatches(IEnumerable<PlanInfos> plansInfos)
        {
            foreach (PlanInfos plan in plansInfos)
            {
                // Fields are assigned directly, bypassing the setters, so seeding sets no changed
                // flag and raises no ValuesChanged. Each plan's value is combined with the running
                // value through ObvobexTools.CopyIfEquals, in the order the plans are enumerated.
                _isSCCM = ObvobexTools.CopyIfEquals(_isSCCM, new bool?(plan.IsSCCM));
                // The entity and date lines also pass their instance initialized flag to
                // CopyIfEquals by ref.
                _entity = ObvobexTools.CopyIfEquals(_entity, plan.Entity, ref _entityInitialized);
                _entityString = ObvobexTools.CopyIfEquals(_entityString, plan.EntityString);
                _raisonSociale = ObvobexTools.CopyIfEquals(_raisonSociale, plan.RaisonSocial);
                _siegeSocial = ObvobexTools.CopyIfEquals(_siegeSocial, plan.SiegeSocial);
                _capital = ObvobexTools.CopyIfEquals(_capital, plan.Capital);
                _siret = ObvobexTools.CopyIfEquals(_siret, plan.Siret);
                _dateActeDeVente = ObvobexTools.CopyIfEquals(_dateActeDeVente, plan.DateActeDeVente, ref _dateActeDeVenteInitialized);
                _notaire = ObvobexTools.CopyIfEquals(_notaire, plan.Notaire);
                _adresseActeDeVente = ObvobexTools.CopyIfEquals(_adresseActeDeVente, plan.AdresseActeDeVente);
            }

            // Picks the first Entities entry whose Entity equals the seeded value, or the default
            // if none matches.
            SelectedEntity = Entities.FirstOrDefault(ent => ent.Entity == Entity);

            // Notifications are raised by hand because the direct field writes above notify
            // nothing. DateActeDeVenteNotEmpty is refreshed as well.
            OnPropertyChanged(nameof(IsSCCM));
            OnPropertyChanged(nameof(Entity));
            OnPropertyChanged(nameof(EntityString));
            OnPropertyChanged(nameof(RaisonSociale));
            OnPropertyChanged(nameof(SiegeSocial));
            OnPropertyChanged(nameof(Capital));
            OnPropertyChanged(nameof(Siret));
            OnPropertyChanged(nameof(Notaire));
            OnPropertyChanged(nameof(DateActeDeVente));
            OnPropertyChanged(nameof(AdresseActeDeVente));
            OnPropertyChanged(nameof(DateActeDeVenteNotEmpty));
        }

        public async Task ApplyChangesAsync(IEnumerable<PlanInfosEditor> planInfosEditors)
        {
            // ToList starts each editor's ApplyChangesAsync immediately, so all editors are
            // written and saved concurrently from the same flags and values.
            List<Task> applyChangesTasks = planInfosEditors.Select(planInfosEditor => ApplyChangesAsync(planInfosEditor))
                                                           .ToList();

            // Waits for every editor. If any task fails, the await rethrows the first exception
            // from the faulted tasks.
            await Task.WhenAll(applyChangesTasks).NoSync();
        }
    }
}
