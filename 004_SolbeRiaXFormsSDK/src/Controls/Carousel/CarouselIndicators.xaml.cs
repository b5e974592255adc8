/*
 * Shows one indicator per item of a bound collection and keeps the indicators in step with a bound
 * position. Setting ItemsSource rebuilds the Indicators list with one view model per item, each
 * given that item's index. Changing Position copies the new value into every existing view model.
 * GoToCommand, bound from the XAML, sets Position, and because Position binds two-way the chosen
 * index flows back to the bound source.
 */
using System.Linq;
using SolbeRia.PCL.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolbeRia.XForms.SDK.Controls.Carousel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CarouselIndicators : ContentView
    {
        /// <summary>
        /// Two-way, so a change made through GoToCommand is written back to whatever Position is
        /// bound to.
        /// </summary>
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselIndicators), default(int),
            BindingMode.TwoWay, propertyChanged: PositionChanged);
        
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(System.Collections.Generic.IEnumerable<object>), typeof(CarouselIndicators), default(System.Collections.Generic.IEnumerable<object>),
            BindingMode.OneWay, propertyChanged: ItemsChanged);
        
        /// <summary>
        /// Selected and unselected indicators share the same default glyph string, so they look
        /// alike until one of them is set.
        /// </summary>
        public static readonly BindableProperty SelectedIndicatorProperty = BindableProperty.Create(nameof(SelectedIndicator), typeof(string), typeof(CarouselIndicators), "\uf111", BindingMode.OneWay, null, null);

        public static readonly BindableProperty UnSelectedIndicatorProperty = BindableProperty.Create(nameof(UnSelectedIndicator), typeof(string), typeof(CarouselIndicators), "\uf111", BindingMode.OneWay, null, null);
        
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(CarouselIndicators), Color.Black, BindingMode.OneWay, null, null);
        
        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public string SelectedIndicator
        {
            get => (string)GetValue(SelectedIndicatorProperty);
            set => SetValue(SelectedIndicatorProperty, value);
        }
        
        public string UnSelectedIndicator
        {
            get => (string)GetValue(UnSelectedIndicatorProperty);
            set => SetValue(UnSelectedIndicatorProperty, value);
        }

        public int Position
        {
            get => (int)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }
        
        public System.Collections.Generic.IEnumerable<object> ItemsSource
        {
            get => (System.Collections.Generic.IEnumerable<object>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// Plain property with no change notification of its own; ItemsChanged raises the
        /// notification by hand after refilling the list.
        /// </summary>
        public System.Collections.Generic.List<CarouselIndicatorViewModel> Indicators { get; set; }

        public Command<int> GoToCommand { get; set; }
        
        public CarouselIndicators()
        {
            // Created before InitializeComponent so that bindings set up by the XAML find the
            // command already in place.
            GoToCommand = new Command<int>(GoTo);
            InitializeComponent();
        }

        private static void PositionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Before any items arrive Indicators is null, so position changes made then are not
            // passed to any view model.
            if (bindable is CarouselIndicators ci && ci.Indicators != null)
            {
                foreach (CarouselIndicatorViewModel indicator in ci.Indicators)
                {
                    indicator.CurrentPosition = ci.Position;
                }
            }
        }
        
        private static void ItemsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A null collection leaves the existing indicators as they are.
            if (bindable is CarouselIndicators ci && newValue != null)
            {
                if (ci.Indicators == null)
                    ci.Indicators = new System.Collections.Generic.List<CarouselIndicatorViewModel>();
                
                ci.Indicators.Clear();
                ci.Indicators.AddRange(ci.ItemsSource.Select(s => new CarouselIndicatorViewModel(ci.ItemsSource.IndexOf(s))));
                // The same list instance is refilled, so bindings would not notice the new
                // contents without this notification.
                ci.OnPropertyChanged(nameof(ci.Indicators));

                // A nonzero position set before the items arrived is passed to the new indicators
                // here.
                if (ci.Position != 0)
                {
                    foreach (CarouselIndicatorViewModel indicator in ci.Indicators)
                    {
                        indicator.CurrentPosition = ci.Position;
                    }    
                }
            }
        }

        /// <summary>
        /// Target of GoToCommand; its argument becomes the new Position, which fires
        /// PositionChanged.
        /// </summary>
        private void GoTo(int position)
        {
            Position = position;
        }
    }
}
