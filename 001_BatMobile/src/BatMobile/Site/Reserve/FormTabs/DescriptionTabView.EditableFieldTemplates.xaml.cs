/*
 * Builds the data templates for the editable description fields, pairing each field-template type
 * with a shared factory. Each created field gets its IsEditable bound to CanEdit on the
 * BindingContext of the element named "ResPage", not to the item's own context.
 */
using System;
using BatMobile.Site.Reserve.Forms;
using BatMobile.Site.Reserve.Forms.CoreFields;
using BatMobile.Site.Reserve.Forms.LegacyFields.DateButoir;
using BatMobile.Site.Reserve.Forms.LegacyFields.Entreprise;
using BatMobile.Site.Reserve.Forms.LegacyFields.Etape;
using BatMobile.Site.Reserve.Forms.LegacyFields.Intitule;
using BatMobile.Site.Reserve.Forms.LegacyFields.Localisation;
using BatMobile.Site.Reserve.Forms.LegacyFields.Lot;
using BatMobile.Site.Reserve.Forms.LegacyFields.Observation;
using BatMobile.Site.Reserve.Forms.LegacyFields.Priority;
using BatMobile.Site.Reserve.Forms.LegacyFields.RDV;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.FormTabs
{
    public partial class DescriptionTabView : ContentView
    {
        /// <summary>
        /// Expression-bodied, so each read of these properties builds a fresh DataTemplate.
        /// </summary>
        private DataTemplate LocalisationDataTemplate => CreateEditableFieldTemplate(() => new LocalisationFieldTemplate());

        private DataTemplate LotDataTemplate => CreateEditableFieldTemplate(() => new LotFieldTemplate());

        private DataTemplate ObservationDataTemplate => CreateEditableFieldTemplate(() => new ObservationFieldTemplate());

        private DataTemplate DateDataTemplate => CreateEditableFieldTemplate(() => new DateFieldTemplate());

        private DataTemplate CreateEditableFieldTemplate(Func<BindableObject> createField)
        {
            return new DataTemplate(() =>
            {
                // The factory runs once per templated item, so every item gets its own field
                // instance.
                var field = createField();
                // The "ResPage" lookup happens as each item is created, so that element must
                // already be registered in this view's name scope by then.
                field.SetBinding(FieldTemplateBase.IsEditableProperty,
                    new Binding("BindingContext.CanEdit", source: this.FindByName<Element>("ResPage")));
                return field;
            });
        }
    }
}
