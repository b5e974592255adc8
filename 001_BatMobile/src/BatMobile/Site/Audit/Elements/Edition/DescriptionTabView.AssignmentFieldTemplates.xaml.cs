/*
 * Supplies the data templates for four assignment fields in the description tab. Each template
 * builds a new field control when inflated and binds its editability to the edit flag of the form
 * view model on ResPage, so the fields follow that single setting.
 */
using BatMobile.Site.Reserve.Forms;
using BatMobile.Site.Reserve.Forms.CoreFields;
using BatMobile.Site.Reserve.Forms.LegacyFields.DateButoir;
using BatMobile.Site.Reserve.Forms.LegacyFields.Entreprise;
using BatMobile.Site.Reserve.Forms.LegacyFields.Etape;
using BatMobile.Site.Reserve.Forms.LegacyFields.Intitule;
using BatMobile.Site.Reserve.Forms.LegacyFields.Localisation;
using BatMobile.Site.Reserve.Forms.LegacyFields.Lot;
using BatMobile.Site.Reserve.Forms.LegacyFields.Priority;
using BatMobile.Site.Reserve.Forms.LegacyFields.Observation;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;

namespace BatMobile.Site.Audit.Elements.Edition
{
    public partial class DescriptionTabView : ContentView
    {
        public DescriptionTabView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// These properties are expression-bodied, so every read builds a new DataTemplate instead
        /// of returning a cached one.
        /// </summary>
        private DataTemplate EntrepriseTemplate => CreateFieldTemplate<EntrepriseFieldTemplate>();

        private DataTemplate LotTemplate => CreateFieldTemplate<LotFieldTemplate>();

        private DataTemplate EtapeTemplate => CreateFieldTemplate<EtapeFieldTemplate>();

        private DataTemplate LocalisationTemplate => CreateFieldTemplate<LocalisationFieldTemplate>();

        private DataTemplate CreateFieldTemplate<TField>() where TField : FieldTemplateBase, new()
        {
            // The factory runs once per inflation, so each use gets its own field instance.
            return new DataTemplate(() =>
            {
                var field = new TField();
                // The path is resolved against ResPage rather than this field's own
                // BindingContext.
                field.SetBinding(FieldTemplateBase.IsEditableProperty,
                    new Binding("BindingContext.ElementFormViewModel.IsEditable", source: ResPage));
                return field;
            });
        }
    }
}
