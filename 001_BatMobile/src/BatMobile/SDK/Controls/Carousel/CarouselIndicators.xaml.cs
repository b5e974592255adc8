/*
 * Draws one indicator per item of a bound sequence and keeps every indicator up to date with the
 * current position. Setting ItemsSource rebuilds the Indicators list with one
 * CarouselIndicatorViewModel per item, each carrying that item's index. It then raises a change
 * notice so the XAML refreshes. Position is two-way bound, and whenever it changes, through a
 * binding or through GoToCommand, its value is copied into each indicator's CurrentPosition. Both
 * change handlers share Indicators, which stays null until a non-null ItemsSource arrives.
 */
using Xamarin.Forms;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Xamarin.Forms.Xaml;
using SolbeRia.PCL.SDK.Utils;

namespace BatMobile.SDK.Controls.Carousel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CarouselIndicators : ContentView
    {
        public CarouselIndicators()
        {
            // GoToCommand raises no change notice, so it must be assigned before
            // InitializeComponent for the bindings created while loading the XAML to find it
            // already set.
            GoToCommand = new Command<int>(GoTo);
            
            InitializeComponent();
        }

        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselIndicators), 0, BindingMode.TwoWay, null, PositionChanged);
        public int Position
        {
            get
            {
                return (int) GetValue(PositionProperty);
            }
            set
            {
                SetValue(PositionProperty, value);
            }
        }

        /// <summary>
        /// Runs after Xamarin.Forms has stored the new Position, so ci.Position already equals
        /// newValue. Nothing happens before the first non-null ItemsSource has built Indicators.
        /// </summary>
        private static void PositionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            CarouselIndicators ci = bindable as CarouselIndicators;

            if (ci != null && ci.Indicators != null)
            {
                foreach (var indic in ci.Indicators)
                {
                    indic.CurrentPosition = ci.Position;
                }
            }
        }

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IEnumerable<object>), typeof(CarouselIndicators), null, BindingMode.OneWay, null, ItemsChanged);
        public IEnumerable<object> ItemsSource
        {
            get
            {
                return (IEnumerable<object>)GetValue(ItemsSourceProperty);
            }
            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }

        /// <summary>
        /// This is a plain property, so ItemsChanged raises the Indicators notice by hand after
        /// refilling the list.
        /// </summary>
        public List<CarouselIndicatorViewModel> Indicators { get; set; }

        public static readonly BindableProperty SelectedIndicatorProperty = BindableProperty.Create("SelectedIndicator", typeof(string), typeof(CarouselIndicators), "\uf111", BindingMode.OneWay);

        public string SelectedIndicator
        {
            get
            {
                return (string)GetValue(SelectedIndicatorProperty);
            }
            set
            {
                SetValue(SelectedIndicatorProperty, value);
            }
        }

        public static readonly BindableProperty UnSelectedIndicatorProperty = BindableProperty.Create("UnSelectedIndicator", typeof(string), typeof(CarouselIndicators), "\uf111", BindingMode.OneWay);
        public string UnSelectedIndicator
        {
            get
            {
                return (string)GetValue(UnSelectedIndicatorProperty);
            }
            set
            {
                SetValue(UnSelectedIndicatorProperty, value);
            }
        }

        public Command<int> GoToCommand { get; set; }

        public static readonly BindableProperty ColorProperty = BindableProperty.Create("Color", typeof(Color), typeof(CarouselIndicators), Color.Black, BindingMode.OneWay);
        public Color Color
        {
            get
            {
                return (Color)GetValue(ColorProperty);
            }
            set
            {
                SetValue(ColorProperty, value);
            }
        }

        private static void ItemsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            CarouselIndicators ci = bindable as CarouselIndicators;
            // A null ItemsSource is ignored, so the previous indicators remain in place.
            if (ci != null && newValue != null)
            {
                if (ci.Indicators == null)
                {
                    ci.Indicators = new List<CarouselIndicatorViewModel>();
                }
                ci.Indicators.Clear();
                // Each view model is built from its item's index, so three items give 0, 1 and 2.
                ci.Indicators.AddRange(ci.ItemsSource.Select(s => new CarouselIndicatorViewModel(ci.ItemsSource.IndexOf(s))));

                ci.OnPropertyChanged("Indicators");


                // PositionChanged fires only when Position itself changes, so a non-zero Position
                // that was set earlier has to be pushed into the fresh view models here.
                if (ci.Position != 0)
                {
                    foreach (var indic in ci.Indicators)
                    {
                        indic.CurrentPosition = ci.Position;
                    }
                }
            }
        }

        /// <summary>
        /// This is the target of GoToCommand. Setting Position flows back through the two-way
        /// binding and triggers PositionChanged when the value differs.
        /// </summary>
        private void GoTo(int position)
        {
            Position = position;

        }
    }
}
