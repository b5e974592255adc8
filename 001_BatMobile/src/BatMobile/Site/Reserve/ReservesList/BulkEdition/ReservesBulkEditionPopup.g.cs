namespace BatMobile.Site.Reserve.ReservesList.BulkEdition {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using BatMobile.SDK.Loc;
    using BatMobile.Site.Reserve.Forms.CoreFields;
    using BatMobile.Site.Reserve.Forms.LegacyFields.DateButoir;
    using BatMobile.Site.Reserve.Forms.LegacyFields.Entreprise;
    using BatMobile.Site.Reserve.Forms.LegacyFields.Etape;
    using BatMobile.Site.Reserve.Forms.LegacyFields.Intitule;
    using BatMobile.Site.Reserve.Forms.LegacyFields.Localisation;
    using BatMobile.Site.Reserve.Forms.LegacyFields.Lot;
    using BatMobile.Site.Reserve.Forms.LegacyFields.Observation;
    using BatMobile.Site.Reserve.Forms.LegacyFields.Priority;
    
    
    /// <summary>
    ///  Fenêtre pour l'édition en masse des réserves
    /// </summary>
    public partial class ReservesBulkEditionPopup : global::SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage {

        private static DataTemplate CreateDateButoirFieldTemplate() {
            return new DataTemplate(() => {
                var layout = new StackLayout { Spacing = 0d };
                layout.Children.Add(new DateButoirFieldTemplate());

                var warningLabel = new Label {
                    TextColor = Color.Red,
                    Margin = new Thickness(0d, 10d, 0d, 0d)
                };
                var warningText = new LocExtension {
                    Dict = "Wording.Business",
                    Assembly = "BatMobile",
                    Text = "deadlineWarning"
                };
                warningLabel.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)warningText).ProvideValue(null));
                warningLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDateValid"));
                layout.Children.Add(warningLabel);

                return layout;
            });
        }

        private static DataTemplate CreateEntrepriseFieldTemplate() {
            return new DataTemplate(() => new EntrepriseFieldTemplate());
        }

        private static DataTemplate CreateEtapeFieldTemplate() {
            return new DataTemplate(() => new EtapeFieldTemplate());
        }

        private static DataTemplate CreateIntituleFieldTemplate() {
            return new DataTemplate(() => new IntituleFieldTemplate());
        }

        private static DataTemplate CreateLocalisationFieldTemplate() {
            return new DataTemplate(() => new LocalisationFieldTemplate());
        }

        private static DataTemplate CreateLotFieldTemplate() {
            return new DataTemplate(() => new LotFieldTemplate());
        }

        private static DataTemplate CreateObservationFieldTemplate() {
            return new DataTemplate(() => new ObservationFieldTemplate());
        }

        private static DataTemplate CreateDateFieldTemplate() {
            return new DataTemplate(() => new DateFieldTemplate());
        }

        private static DataTemplate CreatePriorityFieldTemplate() {
            return new DataTemplate(() => new PriorityFieldTemplate());
        }

        private static DataTemplate CreateOpenStringListFieldTemplate() {
            return new DataTemplate(() => new OpenStringListFieldTemplate());
        }

        private static DataTemplate CreateStringListFieldTemplate() {
            return new DataTemplate(() => new StringListFieldTemplate());
        }

        /// <summary>
        /// Gives the XAML's field template selector the templates built here; runs after InitializeComponent.
        /// </summary>
        private void SetFieldsTemplates() {
            var selector = (BulkEditionFieldsTemplateSelector)Resources["fieldsTemplateSelector"];
            selector.DateButoirTemplate = CreateDateButoirFieldTemplate();
            selector.DateTemplate = CreateDateFieldTemplate();
            selector.EntrepriseTemplate = CreateEntrepriseFieldTemplate();
            selector.EtapeTemplate = CreateEtapeFieldTemplate();
            selector.IntituleTemplate = CreateIntituleFieldTemplate();
            selector.LocalisationTemplate = CreateLocalisationFieldTemplate();
            selector.LotTemplate = CreateLotFieldTemplate();
            selector.ModuleTemplate = CreateModuleFieldTemplate();
            selector.ObservationTemplate = CreateObservationFieldTemplate();
            selector.PriorityTemplate = CreatePriorityFieldTemplate();
            selector.OpenStringListTemplate = CreateOpenStringListFieldTemplate();
            selector.StringListTemplate = CreateStringListFieldTemplate();
            selector.StateTemplate = CreateStateFieldTemplate();
            selector.STObservationsTemplate = CreateObservationsFieldTemplate();
        }
    }
}
