/*
 * A reserve-specific company field that keeps the company on the reserve model and in the list's
 * current company, not in the form values dictionary. Entreprise reads and sets the list's current
 * company directly, and list changes only re-raise notifications without writing anything back.
 * ReserveEntrepriseValueHelper reads and writes the id and name fields of the reserve.
 */
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.ViewModels;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;
using SolbeRia.XForms.SDK.Utils;
using System.Collections.Generic;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Entreprise
{
    public class ReserveEntrepriseFieldViewModel : EntrepriseFieldViewModel
    {
        #region Fields

        #endregion

        #region Properties

        /// <summary>
        /// Null when the bound item is not a ReserveModelBase; EntrepriseName and the helper below
        /// dereference it unchecked.
        /// </summary>
        protected ReserveModelBase Reserve => _item as ReserveModelBase;

        public override EntrepriseViewModel Entreprise
        {
            // Unlike the base getter, there is no lookup and no side effect; the setter always
            // notifies, even for the same company.
            get => _listELVM.CurrentEntreprise;
            set
            {
                _listELVM.CurrentEntreprise = value;
                OnPropertyChanged("Entreprise");
                OnPropertyChanged("EntrepriseName");
            }
        }

        /// <summary>
        /// Prefers the loaded company's name, then falls back to the name saved on the reserve.
        /// </summary>
        public override string EntrepriseName
            => Reserve.Entreprise?.Nom ?? Reserve.EntrepriseName;

        #endregion

        #region Constructors

        public ReserveEntrepriseFieldViewModel(IField field, SiteModel site, ReserveModelBase reserve, ListEntreprisesLotsReserveViewModel listELRVM)
            : base(field, site, reserve, listELRVM)
        {
        }

        /// <summary>
        /// Only re-raises notifications, because the value already lives in the list's current
        /// company.
        /// </summary>
        protected override void OnEntrepriseChanged()
        {
            OnPropertyChanged("Entreprise");
            OnPropertyChanged("EntrepriseName");
        }
        #endregion

        #region Methods

        #endregion
    }

    public class ReserveEntrepriseValueHelper : LegacyFieldValueHelper<EntrepriseValue>
    {
        public ReserveEntrepriseValueHelper(IField field) : base(field)
        {
        }

        /// <summary>
        /// Returns null whenever the company cannot be loaded, even if the reserve still holds an
        /// id and a name.
        /// </summary>
        public override EntrepriseValue GetValue(IFormValues formValues)
        {
            var reserve = formValues as ReserveModelBase;
            if (reserve.Entreprise != null)
                return new EntrepriseValue(reserve.IdRoot, reserve.EntrepriseId, reserve.EntrepriseName);
            return null;
        }

        public override string ValueToString(IFormValues formValues)
        {
            var reserve = formValues as ReserveModelBase;
            if (reserve.Entreprise != null)
                return reserve.Entreprise.Nom;
            else
                return string.Empty;
        }

        public override IComparer<EntrepriseValue> GetValueComparer()
        {
            return Comparer<EntrepriseValue>.Create((entreprise1, entreprise2) =>
            {
                // Names are compared as text. When neither value
                // has a loaded company, the two compare as equal.
                if (entreprise1?.Entreprise != null || entreprise2?.Entreprise != null)
                    return Comparer<string>.Default.Compare(entreprise1?.EntrepriseNom, entreprise2?.EntrepriseNom);
                return 0;
            });
        }

        /// <summary>
        /// The value must not be null; both its id and its fallback name are copied onto the
        /// reserve.
        /// </summary>
        public override void SetValue(IFormValues formValues, EntrepriseValue value)
        {
            var reserve = formValues as ReserveModelBase;
            reserve.EntrepriseId = value.EntrepriseId;
            reserve.EntrepriseName = value.EntrepriseNom;
        }

        public override string GetDefaultLabel()
        {
            return Wording.Business.entrepriseTitle;
        }
    }
}
