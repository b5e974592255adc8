/*
 * Builds in code a right-aligned label that shows a localized "total" caption followed by the
 * bound total count, and hides it while counting is in progress. The bindings are template
 * bindings, so they resolve against the BindingContext of the templated parent and not the label's
 * own. The negating converter is looked up first in the view's resources and then in the
 * application's.
 */
using SolbeRia.PCL.SDK.Converters;
namespace BatMobile.Site.Stats.Avancement
{
    using BatMobile.SDK.Loc;
    using SolbeRia.XForms.SDK.Resources;
    using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	public partial class AdvanceView : ContentView
    {
        /// <summary>
        /// The private constructor leaves the static Negate, which maps true to false and false to
        /// true, as the only instance.
        /// </summary>
        private class BooleanConverterResource : BooleanConverter<bool>
        {
            public static BooleanConverterResource Negate = new BooleanConverterResource(trueValue: false, falseValue: true);
            private BooleanConverterResource(bool trueValue, bool falseValue)
                : base(trueValue, falseValue)
            {
            }
        }

        private View CreateTotalCountLabel()
        {
            var totalLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                Margin = new Thickness(0, 0, 2, 2)
            };
            // IsVisible is bound to the negation of IsCounting; if no "negateBooleanConverter"
            // resource is found, the binding gets a null converter.
            totalLabel.SetBinding(VisualElement.IsVisibleProperty,
                new TemplateBinding("BindingContext.IsCounting", converter: FindResource<IValueConverter>("negateBooleanConverter")));

            var totalTitleSpan = new Span
            {
                TextColor = Color.DimGray,
                FontAttributes = FontAttributes.Italic
            };
            var totalWording = new LocExtension { Dict = "Wording.Audit", Assembly = "BatMobile", Text = "total" };
            // The localization markup extension is used outside XAML by calling ProvideValue with
            // no service provider, and the binding it returns drives the caption text.
            totalTitleSpan.SetBinding(Span.TextProperty, ((IMarkupExtension<BindingBase>)totalWording).ProvideValue(null));

            var totalCountSpan = new Span
            {
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold
            };
            // The count text is bound to TotalCount, which is already a string when it comes from
            // GetShownCount.
            totalCountSpan.SetBinding(Span.TextProperty, new TemplateBinding("BindingContext.TotalCount"));

            var formattedText = new FormattedString();
            formattedText.Spans.Add(totalTitleSpan);
            formattedText.Spans.Add(totalCountSpan);
            totalLabel.FormattedText = formattedText;

            return totalLabel;
        }

        /// <summary>
        /// Local resources win over application resources; a value of another type yields null
        /// through the as cast.
        /// </summary>
        private T FindResource<T>(string key) where T : class
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as T;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as T;
            return null;
        }
    }
}
