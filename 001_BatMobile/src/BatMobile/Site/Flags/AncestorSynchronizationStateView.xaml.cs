/*
 * Sizes a check glyph and two offset double-arrow glyphs from one bindable MainFontSize, and
 * exposes a view model, background size and icon style for the XAML to bind to. The glyph sizes
 * and margins are plain computed properties rather than bindable ones, so bindings to them would
 * not refresh on their own. The MainFontSize change callback therefore raises a property-changed
 * notification for each of them.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Flags
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AncestorSynchronizationStateView : ContentView
    {
        /// <summary>
        /// Each ratio is applied to MainFontSize: at the default of 20 the check font is 10 and its
        /// top margin is 2.
        /// </summary>
        private const double CheckMainFontSizeRatio = 0.5;
        private const double CheckMarginRatio = 0.1;
        /// <summary>
        /// At the default MainFontSize of 20, the arrows get a font size of 7 and an offset of 4.
        /// </summary>
        private const double DoubleArrowsMainFontSizeRatio = 0.35;
        private const double DoubleArrowsMarginRatio = 0.2;

        #region Properties

        public static readonly BindableProperty SynchronizationStateVMProperty = BindableProperty.Create("SynchronizationStateVM", typeof(AncestorSynchronizationStateViewModel), typeof(AncestorSynchronizationStateView));
        public AncestorSynchronizationStateViewModel SynchronizationStateVM
        {
            get
            {
                return (AncestorSynchronizationStateViewModel)GetValue(SynchronizationStateVMProperty);
            }
            set
            {
                SetValue(SynchronizationStateVMProperty, value);
            }
        }

        public double CheckFontSize
        {
            get => MainFontSize * CheckMainFontSizeRatio;
        }

        public double DoubleArrowsFontSize
        {
            get => MainFontSize * DoubleArrowsMainFontSizeRatio;
        }

        public Thickness CheckMargin
        {
            // Only the top edge is set, so the check moves down but not sideways.
            get => new Thickness(0, MainFontSize * CheckMarginRatio, 0, 0);
        }

        public Thickness DoubleArrowsUpMargin
        {
            // This margin mirrors DoubleArrowsDownMargin: at 20 the up arrows shift 4 left and 4
            // up and the down arrows shift 4 right and 4 down, so the pair spreads apart
            // diagonally.
            get => new Thickness(-MainFontSize * DoubleArrowsMarginRatio, -MainFontSize * DoubleArrowsMarginRatio, 0, 0);
        }

        public Thickness DoubleArrowsDownMargin
        {
            get => new Thickness(MainFontSize * DoubleArrowsMarginRatio, MainFontSize * DoubleArrowsMarginRatio, 0, 0);
        }

        /// <summary>
        /// The default of 20.0 feeds every derived size, and the callback keeps bindings to those
        /// sizes current.
        /// </summary>
        public static readonly BindableProperty MainFontSizeProperty = BindableProperty.Create("MainFontSize", typeof(double), typeof(AncestorSynchronizationStateView), 20.0, propertyChanged: OnMainFontSizeChanged);
        public double MainFontSize
        {
            get
            {
                return (double)GetValue(MainFontSizeProperty);
            }
            set
            {
                SetValue(MainFontSizeProperty, value);
            }
        }

        public static readonly BindableProperty BackgroundSizeProperty = BindableProperty.Create("BackgroundSize", typeof(double), typeof(AncestorSynchronizationStateView), 30.0);
        public double BackgroundSize
        {
            get
            {
                return (double)GetValue(BackgroundSizeProperty);
            }
            set
            {
                SetValue(BackgroundSizeProperty, value);
            }
        }

        /// <summary>
        /// Defaults to the Solid icon style.
        /// </summary>
        public static readonly BindableProperty AwesomeTypeProperty = BindableProperty.Create("AwesomeType", typeof(SolbeRia.XForms.SDK.Controls.FontAwesome.FontAwesomeTypes), typeof(AncestorSynchronizationStateView), SolbeRia.XForms.SDK.Controls.FontAwesome.FontAwesomeTypes.Solid);
        public SolbeRia.XForms.SDK.Controls.FontAwesome.FontAwesomeTypes AwesomeType
        {
            get
            {
                return (SolbeRia.XForms.SDK.Controls.FontAwesome.FontAwesomeTypes)GetValue(AwesomeTypeProperty);
            }
            set
            {
                SetValue(AwesomeTypeProperty, value);
            }
        }

        #endregion Properties

        public AncestorSynchronizationStateView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Any new property computed from MainFontSize must also be notified here, or its bindings
        /// keep the old value.
        /// </summary>
        private static void OnMainFontSizeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // If bindable is not this view type, the cast yields null and no notification is
            // raised.
            var flagview = bindable as AncestorSynchronizationStateView;

            if (flagview != null)
            {
                flagview.OnPropertyChanged(nameof(CheckFontSize));
                flagview.OnPropertyChanged(nameof(CheckMargin));
                flagview.OnPropertyChanged(nameof(DoubleArrowsFontSize));
                flagview.OnPropertyChanged(nameof(DoubleArrowsUpMargin));
                flagview.OnPropertyChanged(nameof(DoubleArrowsDownMargin));
            }
        }
    }
}
