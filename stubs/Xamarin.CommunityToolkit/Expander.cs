// Replaces Xamarin.CommunityToolkit's Expander (package Xamarin.CommunityToolkit): a header that shows or hides the content when tapped.
using Xamarin.Forms;

// XAML names the toolkit's views by its schema.
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Effects")]

namespace Xamarin.CommunityToolkit.UI.Views
{
    [ContentProperty(nameof(Content))]
    public class Expander : ContentView
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander), null, propertyChanged: (b, o, n) => ((Expander)b).Build());
        public static new readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(Expander), null, propertyChanged: (b, o, n) => ((Expander)b).Build());
        public static readonly BindableProperty ContentTemplateProperty = BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(Expander), null, propertyChanged: (b, o, n) => ((Expander)b).Build());
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((Expander)b).Build());

        private readonly StackLayout _layout = new StackLayout { Spacing = 0 };
        private readonly TapGestureRecognizer _tap = new TapGestureRecognizer();

        public View Header { get => (View)GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public new View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }
        public bool IsExpanded { get => (bool)GetValue(IsExpandedProperty); set => SetValue(IsExpandedProperty, value); }

        public Expander()
        {
            _tap.Tapped += (s, e) => IsExpanded = !IsExpanded;
            base.Content = _layout;
        }

        /// <summary>Measures the expander again, after its content changed size.</summary>
        public void ForceUpdateSize() => InvalidateMeasure();

        private void Build()
        {
            if (Header != null && !Header.GestureRecognizers.Contains(_tap))
                Header.GestureRecognizers.Add(_tap);
            if (Content == null && ContentTemplate != null && IsExpanded)
                Content = (View)ContentTemplate.CreateContent();
            _layout.Children.Clear();
            if (Header != null)
                _layout.Children.Add(Header);
            if (Content != null && IsExpanded)
                _layout.Children.Add(Content);
        }
    }
}
