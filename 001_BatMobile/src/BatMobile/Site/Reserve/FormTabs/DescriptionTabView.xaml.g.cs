#pragma warning disable 1591

using Xamarin.Forms;
using BatMobile.Site.Reserve.Forms.LegacyFields.DateButoir;
using BatMobile.Site.Reserve.Forms.LegacyFields.Entreprise;
using BatMobile.Site.Reserve.Forms.LegacyFields.Etape;
using BatMobile.Site.Reserve.Forms.LegacyFields.Intitule;

namespace BatMobile.Site.Reserve.FormTabs {
    public partial class DescriptionTabView : global::Xamarin.Forms.ContentView {

        public static readonly BindableProperty IsPtcSelectorOpenedProperty = BindableProperty.Create(
            nameof(IsPtcSelectorOpened), typeof(bool), typeof(DescriptionTabView), false, BindingMode.TwoWay,
            propertyChanged: OnWizardPtcSelectorOpened);

        private DataTemplate DateButoirTemplate => new DataTemplate(() => BindCanEdit(new DateButoirFieldTemplate()));

        private DataTemplate EntrepriseTemplate => new DataTemplate(() => BindCanEdit(new EntrepriseFieldTemplate()));

        private DataTemplate EtapeTemplate => new DataTemplate(() => BindCanEdit(new EtapeFieldTemplate()));

        private DataTemplate IntituleTemplate => new DataTemplate(() => BindCanEdit(new IntituleFieldTemplate()));

        private BindableObject BindCanEdit(BindableObject fieldTemplate)
        {
            fieldTemplate.SetBinding(global::BatMobile.Site.Reserve.Forms.FieldTemplateBase.IsEditableProperty,
                new Binding("BindingContext.CanEdit", source: ResPage));
            return fieldTemplate;
        }
    }
}
#pragma warning restore 1591
