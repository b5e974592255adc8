/*
 * Builds Xamarin.Forms data templates for four list-style form fields: priority, open string list,
 * multiple string list and string list. Each template's factory creates a new field view and binds
 * its IsEditable property to CanEdit on the binding context of the element named ReservePageName,
 * found in this view's name scope.
 */
using BatMobile.Site.Reserve.Forms;
using BatMobile.Site.Reserve.Forms.CoreFields;
using BatMobile.Site.Reserve.Forms.CoreFields.MultipleChoices;
using BatMobile.Site.Reserve.Forms.LegacyFields.Priority;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.FormTabs
{
    public partial class DescriptionTabView : ContentView
    {
        private const string ReservePageName = "ResPage";

        private DataTemplate CreatePriorityFieldTemplate()
        {
            return new DataTemplate(() => BindIsEditable(new PriorityFieldTemplate()));
        }

        private DataTemplate CreateOpenStringListFieldTemplate()
        {
            return new DataTemplate(() => BindIsEditable(new OpenStringListFieldTemplate()));
        }

        private DataTemplate CreateMultipleStringListFieldTemplate()
        {
            return new DataTemplate(() => BindIsEditable(new MultipleStringListFieldTemplate()));
        }

        private DataTemplate CreateStringListFieldTemplate()
        {
            return new DataTemplate(() => BindIsEditable(new StringListFieldTemplate()));
        }

        private T BindIsEditable<T>(T fieldTemplate) where T : BindableObject
        {
            // The lookup runs each time a template creates a view, because BindIsEditable is
            // called inside the DataTemplate factory.
            object reservePage = this.FindByName<object>(ReservePageName);
            // The path goes through BindingContext, so editability follows both a new context on
            // that element and changes to its CanEdit.
            fieldTemplate.SetBinding(FieldTemplateBase.IsEditableProperty, new Binding("BindingContext.CanEdit", source: reservePage));
            return fieldTemplate;
        }
    }
}
