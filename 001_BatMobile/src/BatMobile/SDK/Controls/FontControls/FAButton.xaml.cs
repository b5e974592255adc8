/*
 * Defines a button control, derived from ContentButton, that exposes a set of bindable properties
 * for drawing a Font Awesome glyph: its text, size, colour, offset, font style and an animate
 * flag. A second group describes a larger background glyph, and a third an optional "ban" overlay
 * glyph with its own colour, size and style. Every property is a plain wrapper over a static
 * BindableProperty, so values can be set from XAML, styles or data bindings. The constructor sets
 * a half click opacity and then loads the control's compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using SolbeRia.XForms.SDK.Controls.Buttons;

namespace BatMobile.SDK.Controls.FontControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FAButton : ContentButton
    {
        /// <summary>
        /// Each registration name must match its CLR wrapper's name exactly, or XAML attributes and
        /// style setters will not resolve to the property; the glyph text defaults to an empty
        /// string rather than null.
        /// </summary>
        public static readonly BindableProperty TextAwesomeProperty = BindableProperty.Create("TextAwesome", typeof(string), typeof(FAButton), defaultValue: "");
        /// <summary>
        /// The explicit double cast matters: BindableProperty.Create rejects a default whose type
        /// differs from returnType, and a bare 40 would box as int and throw when the type is
        /// initialised.
        /// </summary>
        public static readonly BindableProperty TextAwesomeSizeProperty = BindableProperty.Create("TextAwesomeSize", typeof(double), typeof(FAButton), defaultValue: (double)40);
        public static readonly BindableProperty TextAwesomeColorProperty = BindableProperty.Create("TextAwesomeColor", typeof(Color), typeof(FAButton), defaultValue: Color.White);
        /// <summary>
        /// A uniform zero Thickness, so by default the glyph is not shifted on any side.
        /// </summary>
        public static readonly BindableProperty TextAwesomeOffSetProperty = BindableProperty.Create("TextAwesomeOffSet", typeof(Thickness), typeof(FAButton), defaultValue: new Thickness(0));
        /// <summary>
        /// The main glyph and the ban glyph default to Solid, while the background glyph at its own
        /// property defaults to Regular.
        /// </summary>
        public static readonly BindableProperty TextAwesomeLabelTypeProperty = BindableProperty.Create("TextAwesomeLabelType", typeof(FontAwesomeTypes), typeof(FAButton), defaultValue: FontAwesomeTypes.Solid);
        public static readonly BindableProperty TextAwesomeAnimateProperty = BindableProperty.Create("TextAwesomeAnimate", typeof(bool), typeof(FAButton), defaultValue: true);
        /// <summary>
        /// The background and ban sizes both default to 60, larger than the 40 of the main glyph,
        /// so with defaults they can sit around it.
        /// </summary>
        public static readonly BindableProperty TextAwesomeBackgroundSizeProperty = BindableProperty.Create("TextAwesomeBackgroundSize", typeof(double), typeof(FAButton), defaultValue: (double)60);
        /// <summary>
        /// Color.Blue is passed positionally here; the fourth parameter of Create is defaultValue,
        /// so this matches the named form used elsewhere.
        /// </summary>
        public static readonly BindableProperty TextAwesomeBackgroundColorProperty = BindableProperty.Create("TextAwesomeBackgroundColor", typeof(Color), typeof(FAButton), Color.Blue);
        public static readonly BindableProperty TextAwesomeBackgroundTypeProperty = BindableProperty.Create("TextAwesomeBackgroundType", typeof(FontAwesomeTypes), typeof(FAButton), defaultValue: FontAwesomeTypes.Regular);
        /// <summary>
        /// Defaults to false, so the ban overlay is off unless a caller sets it.
        /// </summary>
        public static readonly BindableProperty TextAwesomeIsBanProperty = BindableProperty.Create("TextAwesomeIsBan", typeof(bool), typeof(FAButton), defaultValue: false);
        public static readonly BindableProperty TextAwesomeBanColorProperty = BindableProperty.Create("TextAwesomeBanColor", typeof(Color), typeof(FAButton), defaultValue: Color.Red);
        public static readonly BindableProperty TextAwesomeBanSizeProperty = BindableProperty.Create("TextAwesomeBanSize", typeof(double), typeof(FAButton), defaultValue: (double)60);
        public static readonly BindableProperty TextAwesomeBanLabelTypeProperty = BindableProperty.Create("TextAwesomeBanLabelType", typeof(FontAwesomeTypes), typeof(FAButton), defaultValue: FontAwesomeTypes.Solid);

        /// <summary>
        /// Bindings and styles call SetValue directly and skip these wrappers, so any extra logic
        /// placed in a getter or setter would not run for values set that way; the casts unbox
        /// values that Create already type-checks.
        /// </summary>
        public bool TextAwesomeAnimate
        {
            get { return (bool)GetValue(TextAwesomeAnimateProperty); }
            set { SetValue(TextAwesomeAnimateProperty, value); }
        }

        public string TextAwesome
        {
            get { return (string)GetValue(TextAwesomeProperty); }
            set { SetValue(TextAwesomeProperty, value); }
        }

        public double TextAwesomeSize
        {
            get { return (double)GetValue(TextAwesomeSizeProperty); }
            set { SetValue(TextAwesomeSizeProperty, value); }
        }

        public Color TextAwesomeColor
        {
            get { return (Color)GetValue(TextAwesomeColorProperty); }
            set { SetValue(TextAwesomeColorProperty, value); }
        }

        public Thickness TextAwesomeOffSet
        {
            get { return (Thickness)GetValue(TextAwesomeOffSetProperty); }
            set { SetValue(TextAwesomeOffSetProperty, value); }
        }

        public FontAwesomeTypes TextAwesomeLabelType
        {
            get
            {
                return (FontAwesomeTypes)GetValue(TextAwesomeLabelTypeProperty);
            }
            set { SetValue(TextAwesomeLabelTypeProperty, value); }
        }

        //BackGround

        public double TextAwesomeBackgroundSize
        {
            get { return (double)GetValue(TextAwesomeBackgroundSizeProperty); }
            set { this.SetValue(TextAwesomeBackgroundSizeProperty, value); }
        }
        public Color TextAwesomeBackgroundColor
        {
            get
            {
                return (Color)this.GetValue(TextAwesomeBackgroundColorProperty);
            }
            set { SetValue(TextAwesomeBackgroundColorProperty, value); }
        }

        public FontAwesomeTypes TextAwesomeBackgroundType
        {
            get
            {
                return (FontAwesomeTypes)this.GetValue(TextAwesomeBackgroundTypeProperty);
            }
            set
            {
                this.SetValue(TextAwesomeBackgroundTypeProperty, value);
            }
        }

        public bool TextAwesomeIsBan
        {
            get
            {
                return (bool)this.GetValue(TextAwesomeIsBanProperty);
            }
            set { SetValue(TextAwesomeIsBanProperty, value); }
        }

        public Color TextAwesomeBanColor
        {
            get
            {
                return (Color)this.GetValue(TextAwesomeBanColorProperty);
            }
            set { SetValue(TextAwesomeBanColorProperty, value); }
        }

        public double TextAwesomeBanSize
        {
            get { return (double)GetValue(TextAwesomeBanSizeProperty); }
            set { this.SetValue(TextAwesomeBanSizeProperty, value); }
        }

        public FontAwesomeTypes TextAwesomeBanLabelType
        {
            get
            {
                return (FontAwesomeTypes)this.GetValue(TextAwesomeBanLabelTypeProperty);
            }
            set { SetValue(TextAwesomeBanLabelTypeProperty, value); }
        }

        public FAButton()
        {
            // Assigned before InitializeComponent, so a ClickedOpacity value set in this control's
            // own XAML, or by a consumer after construction, replaces the half-opacity default.
            ClickedOpacity = .5f;
            // Builds the visual tree from the compiled XAML; the bindable properties above already
            // hold their defaults when it runs.
            InitializeComponent();
        }

    }
}
