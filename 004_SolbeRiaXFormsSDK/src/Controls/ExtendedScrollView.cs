using Xamarin.Forms;

namespace SolbeRia.XForms.SDK.Controls
{
    public class ExtendedScrollView : ScrollView
    {
        /// <summary>
        /// Defaults to true, so bouncing stays on unless it is turned off.
        /// </summary>
        public static readonly BindableProperty IOSBounceProperty =
            BindableProperty.Create(propertyName: nameof(IOSBounce), returnType: typeof(bool), declaringType: typeof(ExtendedScrollView), defaultValue: true, defaultBindingMode: BindingMode.TwoWay);

        // Gets or sets bool - Indicates if user can drag the content beyond the visible bounds to give some visual feedback. Also know as "bouncing" or "overscroll" behavior. Supported on iOS only.
        public bool IOSBounce
        {
            get { return (bool)GetValue(IOSBounceProperty); }
            set { SetValue(IOSBounceProperty, value); }
        }

        public ExtendedScrollView()
        {
            // Clips content to the scroll view's bounds so nothing is drawn outside its visible
            // area.
            IsClippedToBounds = true;
        }
    }
}
