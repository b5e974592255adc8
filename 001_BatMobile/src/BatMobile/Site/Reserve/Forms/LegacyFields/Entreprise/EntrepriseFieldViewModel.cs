/*
 * Binds a company form field to a company list view model that other views can share. The chosen
 * company is kept in the form values dictionary only as an id under a fixed key, and
 * EntrepriseValueHelper turns it back into a model through LazySerialization. The Entreprise
 * getter maps that stored company onto an entry of the shared list and makes it the list's current
 * company. The setter and the list's EntrepriseChanged event both write the id back and raise
 * change notifications for both properties. UpdateReserveAsync copies the resolved company onto a
 * reserve, and EntrepriseValue pairs an id with a fallback name.
 */
using BatMobile.Site.Models;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Item;
using BatMobile.Site.ViewModels;
using BatMobile.Skeleton.Save;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Entreprise
{
    public class EntrepriseFieldViewModel : LegacyFieldViewModel
    {
        #region Fields

        /// <summary>
        /// Reads and writes the company id stored for _item; its key is fixed, so the field
        /// instance does not change where the id is kept.
        /// </summary>
        protected EntrepriseValueHelper _valueHelper;
        #endregion

        #region Properties
        public virtual EntrepriseViewModel Entreprise
        {
            get
            {
                // Looks the stored company up in the shared list by id, and wraps it in a new view
                // model when no entry matches. When nothing is stored, this wraps null.
                var entreprise = _valueHelper.GetValue(_item);
                var entrepriseVm = _listELVM.ListeEntreprises.FirstOrDefault(e => string.Equals(e.Model?.Id, entreprise?.Id));
                if (entrepriseVm is null)
                    entrepriseVm = new EntrepriseViewModel(entreprise);
                // Reading has a side effect: whenever the ids differ, the list's current company
                // moves to the result, so a binding that only reads Entreprise still moves the
                // shared selection.
                if (!string.Equals(_listELVM.CurrentEntreprise?.Model?.Id, entrepriseVm?.Model?.Id))
                    _listELVM.CurrentEntreprise = entrepriseVm;
                return entrepriseVm;
            }
            set
            {
                // Acts only when the ids differ, so setting the same company again raises no
                // notifications; a null value stores a null id.
                if (_valueHelper.GetValue(_item)?.Id != value?.Model?.Id)
                {
                    _listELVM.CurrentEntreprise = value;
                    _valueHelper.SetValue(_item, value?.Model);
                    OnPropertyChanged("Entreprise");
                    OnPropertyChanged("EntrepriseName");
                }
            }
        }
        /// <summary>
        /// Null when no company is stored or the id cannot be resolved.
        /// </summary>
        public virtual string EntrepriseName
            => _valueHelper.GetValue(_item)?.Nom;

        public ObservableCollection<EntrepriseViewModel> ListEntreprises
            => _listELVM.ListeEntreprises;

        /// <summary>
        /// The constructor accepts null here and only skips subscribing, but Entreprise,
        /// ListEntreprises and OnEntrepriseChanged read it without a check.
        /// </summary>
        protected ListEntreprisesLotsViewModel _listELVM;
        public ListEntreprisesLotsViewModel ListELVM
        {
            get => _listELVM;
            set
            {
                _listELVM = value;
                OnPropertyChanged("ListELVM");
            }
        }
        #endregion

        #region Constructors

        public EntrepriseFieldViewModel(IField field, SiteModel chantier, IFormValues formValues, ListEntreprisesLotsViewModel listELVM)
            : base(field, chantier, formValues)
        {
            _valueHelper = new EntrepriseValueHelper(field);
            ListELVM = listELVM;
            if (ListELVM != null)
                ListELVM.EntrepriseChanged += ListELVM_EntrepriseChanged;
        }

        private void ListELVM_EntrepriseChanged(object sender, System.EventArgs e)
            => OnEntrepriseChanged();

        protected virtual void OnEntrepriseChanged()
        {
            // Assumes CurrentEntreprise is set when the event fires. The id is copied into the
            // form only if it differs, but both notifications are always raised.
            if (_valueHelper.GetValue(_item)?.Id != _listELVM.CurrentEntreprise.Model?.Id)
                _valueHelper.SetValue(_item, _listELVM.CurrentEntreprise.Model);
            OnPropertyChanged("Entreprise");
            OnPropertyChanged("EntrepriseName");
        }
        #endregion

        #region Methods

        /// <summary>
        /// Going through the Entreprise getter also syncs the list's current company before the
        /// model is copied; the task is already complete.
        /// </summary>
        public override Task UpdateReserveAsync(ReserveItemViewModel reserve)
        {
            reserve.Entreprise = Entreprise?.Model;
            return Task.FromResult(true);
        }
        #endregion
    }

    /// <summary>
    /// Keeps a company id together with the name known when it was created, so a name can still be
    /// shown when the company cannot be loaded.
    /// </summary>
    public class EntrepriseValue
    {
        protected string _chantierId;
        protected string _entrepriseNom;

        public string EntrepriseId { get; protected set; }

        public string EntrepriseNom
        {
            get
            {
                if (Entreprise != null)
                    return Entreprise.Nom;
                else
                    return _entrepriseNom;
            }
        }

        /// <summary>
        /// Resolved through LazySerialization on every access; this class does not cache the
        /// result.
        /// </summary>
        public EntrepriseModel Entreprise => LazySerialization.Get<EntrepriseModel>(EntrepriseId);
        public EntrepriseValue(string chantierId, string entrepriseId, string entrepriseNom)
        {
            _chantierId = chantierId;
            EntrepriseId = entrepriseId;
            _entrepriseNom = entrepriseNom;
        }
    }

    public class EntrepriseValueHelper : LegacyFieldValueHelper<EntrepriseModel>
    {
        public EntrepriseValueHelper(IField field) : base(field)
        {
        }

        public override EntrepriseModel GetValue(IFormValues formValues)
        {
            // A missing key, a null value or an empty id all yield null; any other value is turned
            // into an id through ToString.
            if (((System.Collections.Generic.IDictionary<string, object>)formValues.FormValues).TryGetValue("EntrepriseFieldId", out var idEntreprise))
            {
                var entrepriseId = idEntreprise?.ToString();
                var entreprise = string.IsNullOrEmpty(entrepriseId) ? null : LazySerialization.Get<EntrepriseModel>(entrepriseId);
                return entreprise;
            }
            return null;
        }

        public override string ValueToString(IFormValues formValues)
        {
            var entreprise = GetValue(formValues);
            return entreprise != null ? entreprise.Nom : string.Empty;
        }

        public override System.Collections.Generic.IComparer<EntrepriseModel> GetValueComparer()
        {
            // Orders by name with the default string comparer, so a null model or a null name
            // sorts before any name.
            return System.Collections.Generic.Comparer<EntrepriseModel>.Create((entreprise1, entreprise2) => System.Collections.Generic.Comparer<string>.Default.Compare(entreprise1?.Nom, entreprise2?.Nom));
        }

        /// <summary>
        /// Only the id is stored, so the name is always looked up again on read.
        /// </summary>
        public override void SetValue(IFormValues formValues, EntrepriseModel value)
        {
            ((System.Collections.Generic.IDictionary<string, object>)formValues.FormValues)["EntrepriseFieldId"] = value?.Id;
        }

        public override string GetDefaultLabel()
        {
            return Wording.Business.entrepriseTitle;
        }
    }
}
