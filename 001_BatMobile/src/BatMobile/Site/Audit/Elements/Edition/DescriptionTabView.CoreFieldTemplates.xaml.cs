/*
 * Supplies data templates for date and string-list field editors; each template builds a new field
 * control and ties its IsEditable property to ResPage's element form view model.
 */
using BatMobile.Site.Reserve.Forms;
using BatMobile.SDK.Controls;
using BatMobile.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BatMobile.Site.Reserve.Forms.CoreFields;
using SolbeRia.XForms.SDK.Controls.Buttons;
using BatMobile.Site.Reserve;
using SolbeRia.XForms.SDK.Controls.Carousel;
using BatMobile.Site.Reserve.Forms.CoreFields.MultipleChoices;

namespace BatMobile.Site.Audit.Elements.Edition
{
    public partial class DescriptionTabView : ContentView
    {
        /// <summary>
        /// Each read of these properties builds a new DataTemplate instead of returning a cached
        /// one.
        /// </summary>
        public DataTemplate DateFieldDataTemplate => CreateEditableFieldTemplate<DateFieldTemplate>();

        public DataTemplate OpenStringListFieldDataTemplate => CreateEditableFieldTemplate<OpenStringListFieldTemplate>();

        public DataTemplate MultipleStringListFieldDataTemplate => CreateEditableFieldTemplate<MultipleStringListFieldTemplate>();

        public DataTemplate StringListFieldDataTemplate => CreateEditableFieldTemplate<StringListFieldTemplate>();

        private DataTemplate CreateEditableFieldTemplate<TField>() where TField : BindableObject, new()
        {
            return new DataTemplate(() =>
            {
                var field = new TField();
                // The binding uses ResPage as its source, so the path resolves from ResPage's
                // BindingContext, not from the field's own data item.
                field.SetBinding(FieldTemplateBase.IsEditableProperty,
                    new Binding("BindingContext.ElementFormViewModel.IsEditable", source: ResPage));
                return field;
            });
        }
    }
}
