/*
 * Binds a localisation form field to the Localisation property of a reserve model: the view model
 * reads and writes it directly, while the value helper does the same through form values.
 */
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;
using BatMobile;
using BatMobile.Site.Reserve.Base;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Localisation {
    public class ReserveLocalisationFieldViewModel : LocalisationFieldViewModel {
        /// <summary>
        /// The constructor passes the reserve as the base item, so this cast yields that same
        /// object.
        /// </summary>
        protected ReserveModelBase Reserve => _item as ReserveModelBase;
        
        public override string Localisation
        {
            // A missing localisation is shown as an empty string.
            get => Reserve.Localisation ?? string.Empty;
            set
            {
                this.Reserve.Localisation = value;
                OnPropertyChanged("Localisation");
            }
        }
        public ReserveLocalisationFieldViewModel(IField field, SiteModel site, ReserveModelBase reserve) : base(field, site, reserve) { }


        /// <summary>
        /// The helper shares this view model's field.
        /// </summary>
        protected override LocalisationValueHelper GetValueHelper() => new ReserveLocalisationValueHelper(_field);

    }

    public class ReserveLocalisationValueHelper : LocalisationValueHelper {
        public ReserveLocalisationValueHelper(IField field) : base(field) { }
        public override string GetValue(IFormValues formvalues)
        {
            ReserveModelBase r = (formvalues as ReserveModelBase);
            // Both null and empty count as no value and come back as null.
            return string.IsNullOrEmpty(r.Localisation) ? null : r.Localisation;
        }
        public override string ValueToString(IFormValues formValues)
        {
            ReserveModelBase r = (formValues as ReserveModelBase);
            // Unlike GetValue, this never returns null, so callers always get printable text.
            return r.Localisation ?? string.Empty;
        }
        public override void SetValue(IFormValues formValues, string value)
        {
            ReserveModelBase r = (formValues as ReserveModelBase);
            r.Localisation = value;

        }
    }
}
