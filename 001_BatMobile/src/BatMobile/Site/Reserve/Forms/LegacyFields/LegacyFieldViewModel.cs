/*
 * Extends the base field view model with the site and the form values being edited, kept in
 * protected fields for derived view models.
 */
using BatMobile.Referentiel;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;
using BatMobile.Site.Reserve;

namespace BatMobile.Site.Reserve.Forms.LegacyFields
{
    public class LegacyFieldViewModel : FieldViewModelBase
    {
        protected SiteModel _chantier;
        protected IFormValues _item;

        public LegacyFieldViewModel(IField field, SiteModel chantier, IFormValues item) : base(field)
        {
            _chantier = chantier;
            _item = item;
        }
    }
}
