// Replaces Xamarin.CommunityToolkit's Expander (package Xamarin.CommunityToolkit): shows its content under the header while expanded.
using System;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Effects")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Converters")]

namespace Xamarin.CommunityToolkit.UI.Views
{
    [ContentProperty(nameof(Content))]
    public class Expander : ContentView
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander), propertyChanged: (b, o, n) => ((Expander)b).Build());
        public static readonly BindableProperty ContentTemplateProperty = BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(Expander), propertyChanged: (b, o, n) => ((Expander)b).Build());
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((Expander)b).Build());
        /// <summary>
        /// Both easings are only stored and nothing reads them: this stub adds or removes the
        /// content at once in Build, while the toolkit's Expander animates expanding and collapsing
        /// with ExpandAnimationEasing and CollapseAnimationEasing.
        /// </summary>
        public static readonly BindableProperty ExpandAnimationEasingProperty = BindableProperty.Create(nameof(ExpandAnimationEasing), typeof(Easing), typeof(Expander));
        // Its own, as the toolkit's: XAML sets the content through it (ContentView's would replace the header's layout).
        public static new readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(Expander), propertyChanged: (b, o, n) => ((Expander)b).Build());
        public static readonly BindableProperty CollapseAnimationEasingProperty = BindableProperty.Create(nameof(CollapseAnimationEasing), typeof(Easing), typeof(Expander));

        private readonly StackLayout _layout = new StackLayout { Spacing = 0 };
        private readonly TapGestureRecognizer _headerTap = new TapGestureRecognizer();
        private View _made;

        public Expander()
        {
            base.Content = _layout;
            _headerTap.Tapped += (s, e) => IsExpanded = !IsExpanded;
        }

        public View Header { get => (View)GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }
        public bool IsExpanded { get => (bool)GetValue(IsExpandedProperty); set => SetValue(IsExpandedProperty, value); }
        public Easing ExpandAnimationEasing { get => (Easing)GetValue(ExpandAnimationEasingProperty); set => SetValue(ExpandAnimationEasingProperty, value); }
        public Easing CollapseAnimationEasing { get => (Easing)GetValue(CollapseAnimationEasingProperty); set => SetValue(CollapseAnimationEasingProperty, value); }

        /// <summary>The view shown under the header while expanded; made from ContentTemplate when not given.</summary>
        public new View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        /// <summary>Lays the expander out again after its content changed size.</summary>
        public void ForceUpdateSize() => InvalidateLayout();

        private void Build()
        {
            _layout.Children.Clear();
            if (Header != null)
            {
                if (!Header.GestureRecognizers.Contains(_headerTap))
                    Header.GestureRecognizers.Add(_headerTap);
                _layout.Children.Add(Header);
            }
            if (IsExpanded && Content == null && _made == null && ContentTemplate != null)
                _made = (View)ContentTemplate.CreateContent();
            var content = Content ?? _made;
            if (IsExpanded && content != null)
                _layout.Children.Add(content);
        }
    }
}
