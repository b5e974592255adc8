/*
 * Backs a tab of editable plan fields for Xamarin.Forms binding. Each property reads and writes
 * straight through to the `_planInfos` object inherited from `TabViewModelBase`, so edits land in
 * that shared object at once. `Initialize` builds the `Entity` picker list, its selection and the
 * SCCM toggle command. `HasChanged` compares the current values with a source `PlanInfos`.
 * `ValidateEditionAsync` copies every field into `_planInfosEditor` and saves them in one call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Obvobex.Synchronization;
using BatMobile.Utils;

namespace BatMobile.Site.Obvobex.Vente
{
    public class VenteTabViewModel : TabViewModelBase
    {
        #region Attributes

        /// <summary>
        /// Picker selection; kept apart from `_planInfos` because it holds the wrapper, while
        /// `Entity` holds the enum value.
        /// </summary>
        private EntityViewModel _selectedEntity;

        #endregion

        #region Public Properties

        #region SCCM

        public virtual bool? IsSCCM
        {
            get => _planInfos.IsSCCM;
            set
            {
                // Each setter returns early on an equal value, so re-assigning the same value
                // raises neither `PropertyChanged` nor `OnValuesChanged`.
                if (_planInfos.IsSCCM == value) return;
                // A null value is stored as false, so the getter never gives back the null that
                // was set.
                _planInfos.IsSCCM = value.GetValueOrDefault();
                OnPropertyChanged();
                // Tells the base class that a tab value moved, after the binding notification.
                OnValuesChanged();
            }
        }

        #endregion

        #region Entity

        public virtual Entity Entity
        {
            get => _planInfos.Entity;
            set
            {
                if (_planInfos.Entity == value) return;
                _planInfos.Entity = value;
                OnPropertyChanged();
                OnValuesChanged();
            }
        }

        public virtual string EntityString
        {
            get => _planInfos.EntityString;
            set
            {
                if (string.Equals(_planInfos.EntityString, value)) return;
                _planInfos.EntityString = value;
                OnPropertyChanged();
                OnValuesChanged();
            }
        }

        public virtual string RaisonSociale
        {
            get => _planInfos.RaisonSocial;
            set
            {
                if (string.Equals(_planInfos.RaisonSocial, value)) return;
                _planInfos.RaisonSocial = value;
                OnPropertyChanged();
                OnValuesChanged();
            }
        }

        public virtual string SiegeSocial
        {
            get => _planInfos.SiegeSocial;
            set
            {
                if (string.Equals(_planInfos.SiegeSocial, value)) return;
                _planInfos.SiegeSocial = value;
                OnPropertyChanged();
                OnValuesChanged();
            }
        }

        public virtual string Capital
        {
            get => _planInfos.Capital;
            set
            {
                if (string.Equals(_planInfos.Capital, value)) return;
                _planInfos.Capital = value;
                OnPropertyChanged();
                OnValuesChanged();
            }
        }

        public virtual string Siret
        {
            get => _planInfos.Siret;
            set
            {
                if (string.Equals(_planInfos.Siret, value)) return;
                _planInfos.Siret = value;
                OnPropertyChanged();
                OnValuesChanged();
            }
        }

        public virtual string Notaire
        {
            get => _planInfos.Notaire;
            set
            {
                if (string.Equals(_planInfos.Notaire, value)) return;
                _planInfos.Notaire = value;
                OnPropertyChanged();
                OnValuesChanged();
            }
        }

        public virtual DateTime? DateActeDeVente
        {
            get => _planInfos.DateActeDeVente;
            set
            {
                if (_planInfos.DateActeDeVente == value) return;
                _planInfos.DateActeDeVente = value;
                OnPropertyChanged();
                // `DateActeDeVenteNotEmpty` is derived from this date and has no setter of its
                // own, so its change must be raised here.
                OnPropertyChanged(nameof(DateActeDeVenteNotEmpty));
                OnValuesChanged();
            }
        }

        public bool DateActeDeVenteNotEmpty => DateActeDeVente.HasValue;

        public virtual string AdresseActeDeVente
        {
            get => _planInfos.AdresseActeDeVente;
            set
            {
                if (string.Equals(_planInfos.AdresseActeDeVente, value)) return;
                _planInfos.AdresseActeDeVente = value;
                OnPropertyChanged();
                OnValuesChanged();
            }
        }

        public ObservableCollection<EntityViewModel> Entities { get; set; }

        public EntityViewModel SelectedEntity
        {
            get => _selectedEntity;
            set
            {
                // A null selection falls back to the first list entry, so the picker still shows
                // an item.
                _selectedEntity = value ?? Entities?.First();
                // Inside this class, `Entity.SCCV` names the enum member, not the property. A null
                // selection sets the stored value to `SCCV` even though the field above took the
                // first list entry. Those two match only if `SCCV` is the first value in
                // `Entities`.
                Entity = value?.Entity ?? Entity.SCCV;
                OnPropertyChanged(nameof(SelectedEntity));
                // Raised after `Entity` is written, so bound views read the new value.
                OnPropertyChanged(nameof(IsSelectedEntityOther));
            }
        }

        public bool IsSelectedEntityOther => SelectedEntity.Entity == Entity.OTHER;

        #endregion

        public Command SwitchIsSCCMCommand { get; set; }

        #endregion

        #region Constructor

        public VenteTabViewModel(PartBaseModel part,
            PlanInfos planInfos,
            PlanInfosEditor planInfosEditor,
            IAccessService accessService)
            : base(part, planInfos, planInfosEditor, accessService)
        {
        }

        public VenteTabViewModel(PartBaseModel part,
            IAccessService accessService)
            : base(part, accessService)
        {
        }

        #endregion

        #region Initialization

        protected override void Initialize()
        {
            // One `EntityViewModel` per value of the `Entity` enum, in the order `Enum.GetValues`
            // returns them.
            Entities = new ObservableCollection<EntityViewModel>(Enum.GetValues(typeof(Entity)).Cast<Entity>().Select(entity => new EntityViewModel(entity)));
            // Selects the entry that matches the stored `Entity`. If none matches,
            // `FirstOrDefault` gives null and the `SelectedEntity` setter applies its fallbacks.
            // When an entry matches, writing `Entity` back is a no-op because that setter sees an
            // equal value.
            SelectedEntity = Entities.FirstOrDefault(ent => ent.Entity == Entity);
            // The toggle can run only while the tab is editable. On a null `IsSCCM`, `!IsSCCM` is
            // also null, which the setter stores as false.
            SwitchIsSCCMCommand = new Command(
                () => IsSCCM = !IsSCCM,
                () => IsEditable);
        }

        #endregion

        #region Events handler
        /// <summary>
        /// Makes bound buttons re-query `IsEditable`. The null check covers calls made before
        /// `Initialize` has built the command.
        /// </summary>
        protected override void IsEditableChanged() => SwitchIsSCCMCommand?.ChangeCanExecute();
        #endregion

        /// <summary>
        /// This tab has nothing to load asynchronously, so it returns an already completed task.
        /// </summary>
        protected override Task LoadVMAsync() => Task.FromResult(true);

        /// <summary>
        /// True as soon as any one field differs from `source`. String fields go through
        /// `Tools.CheckStringsEquality`, while the flag, the enum and the date use `!=`.
        /// </summary>
        public override bool HasChanged(PlanInfos source)
            => !Tools.CheckStringsEquality(EntityString, source.EntityString)
               || !Tools.CheckStringsEquality(RaisonSociale, source.RaisonSocial)
               || !Tools.CheckStringsEquality(Capital, source.Capital)
               || !Tools.CheckStringsEquality(SiegeSocial, source.SiegeSocial)
               || !Tools.CheckStringsEquality(Siret, source.Siret)
               || !Tools.CheckStringsEquality(AdresseActeDeVente, source.AdresseActeDeVente)
               || !Tools.CheckStringsEquality(Notaire, source.Notaire)
               || IsSCCM != source.IsSCCM
               || Entity != source.Entity
               || DateActeDeVente != source.DateActeDeVente;

        public override async Task ValidateEditionAsync(PlanInfos source)
        {
            // Nothing is written or saved when no field differs, which avoids a needless
            // `SaveChangesAsync`.
            if (!HasChanged(source))
                return;

            // Every field is sent to the editor, not only the changed ones. A null `IsSCCM` is
            // saved as false.
            _planInfosEditor.SetIsSCCM(IsSCCM.GetValueOrDefault());
            _planInfosEditor.SetEntity(Entity);
            _planInfosEditor.SetEntityString(EntityString);
            _planInfosEditor.SetRaisonSociale(RaisonSociale);
            _planInfosEditor.SetCapital(Capital);
            _planInfosEditor.SetSiegeSocial(SiegeSocial);
            _planInfosEditor.SetSiret(Siret);
            _planInfosEditor.SetDateActeDeVente(DateActeDeVente);
            _planInfosEditor.SetAdresseActeDeVente(AdresseActeDeVente);
            _planInfosEditor.SetNotaire(Notaire);
            // A single save commits all the setter calls above.
            await _planInfosEditor.SaveChangesAsync().NoSync();
        }
    }
}
