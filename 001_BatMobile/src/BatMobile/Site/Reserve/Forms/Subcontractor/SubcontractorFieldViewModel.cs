/*
 * Builds a label and display text for one field of a reserve, computing both once from the field's
 * value helper.
 */
using BatMobile.Referentiel;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Forms.Values;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.Forms.Subcontractor
{
    public class SubcontractorFieldViewModel : ObservableObject
    {
        public SubcontractorFieldViewModel(IField field, ReserveModelBase reserve)
        {
            // Throws ArgumentException when the factory knows neither the field's legacy id nor
            // its type.
            var helper = ReserveValueHelperFactory.GetHelper(field);
            
            Label = helper.GetLabel();
            ValueToDisplay = helper.ValueToString(reserve);
        }

        public string ValueToDisplay { get; set; }
        public string Label { get; set; }
    }
}
