/*
 * Picks the view-model factory for a form field: custom fields go to the legacy factory, and every
 * other field goes to the core factory.
 */
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Forms.LegacyFields;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Fields.Custom;

namespace BatMobile.Site.Reserve.Forms
{
    public static class FieldViewModelFactoryBase
    {
        public static FieldViewModelBase CreateViewModel(IField field, ReserveModelBase reserve, SiteModel chantier, ListEntreprisesLotsReserveViewModel listVMELR)
        {
            if (field is CustomField customField)
            {
                // The legacy factory takes the site before the reserve, the reverse of this
                // method's order.
                return LegacyFieldViewModelFactory.CreateViewModel(customField, chantier, reserve, listVMELR);
            }

            return FieldViewModelFactory.CreateCoreFieldViewModel(field, reserve, chantier);
        }
    }
}
