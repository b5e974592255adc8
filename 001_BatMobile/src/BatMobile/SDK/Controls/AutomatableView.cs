using Xamarin.Forms;

namespace BatMobile.SDK.Controls
{
    /// <summary>
    /// Attached property giving a view its AutomationId from a binding (AutomationId itself is not bindable).
    /// </summary>
    public static class AutomatableView
    {
        public static readonly BindableProperty BindableAutomationIdProperty = BindableProperty.CreateAttached("BindableAutomationId", typeof(string), typeof(AutomatableView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((Element)bindable).AutomationId = (string)newValue);

        public static string GetBindableAutomationId(BindableObject view) => (string)view.GetValue(BindableAutomationIdProperty);

        public static void SetBindableAutomationId(BindableObject view, string value) => view.SetValue(BindableAutomationIdProperty, value);
    }
}
