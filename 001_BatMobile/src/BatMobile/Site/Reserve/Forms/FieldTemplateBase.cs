/*
 * Base view for form field templates. It adds a bindable IsEditable flag that defaults to true,
 * flows one way from the binding source and has no change callback.
 */
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.Forms
{
    public class FieldTemplateBase : ContentView
    {
        public static readonly BindableProperty IsEditableProperty = BindableProperty.Create("IsEditable",
                                                                                             typeof(bool),
                                                                                             typeof(FieldTemplateBase),
                                                                                             defaultValue: true,
                                                                                             defaultBindingMode: BindingMode.OneWay,
                                                                                             propertyChanged: null);

        /// <summary>
        /// Wrapper over IsEditableProperty; bindings set the BindableProperty directly, not this
        /// setter.
        /// </summary>
        public bool IsEditable
        {
            get
            {
                return (bool)GetValue(IsEditableProperty);
            }
            set
            {
                SetValue(IsEditableProperty, value);
            }
        }

    }
}
