using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;


namespace BatMobile.SDK.Controls
{
    [Preserve(Conditional = true)]
    public class RectangularEntry : Entry
    {
        /// <summary>
        /// Defaults to true, so entries stay editable unless told otherwise; the default TwoWay
        /// mode sends values set on the control back to the bound source.
        /// </summary>
        public static readonly BindableProperty IsEditableProperty = BindableProperty.Create("IsEditable", typeof(bool), typeof(RectangularEntry), defaultValue: true, defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Gets or sets whether the entry can be edited. This is a bindable property.
        /// </summary>
        public bool IsEditable
        {
            get => (bool)GetValue(RectangularEntry.IsEditableProperty);
            set => SetValue(RectangularEntry.IsEditableProperty, value);
        }

        public RectangularEntry()
        {
        }
    }
}
