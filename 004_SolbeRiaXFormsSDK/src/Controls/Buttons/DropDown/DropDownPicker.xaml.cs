/*
 * A button-style picker that opens and closes a popup list of items and shows the selected item's
 * text. Each open builds a new DropDownPopupMenu and binds its items, selection and menu colours
 * back to this picker, then awaits Open. A call made while the picker is open closes that menu
 * instead. IsOpen returns to false only when the menu's Disappearing event fires, and a layout
 * size change closes an open menu. SelectedItemLabel is re-announced whenever SelectedItem
 * changes, whether it is set through the property or through the menu's two-way binding.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolbeRia.XForms.SDK.Controls.Buttons.DropDown
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DropDownPicker : ContentButton
    {
        #region Bindable Properties
        /// <summary>
        /// Defaults to null. The popup binds its own item list to this property, so an open menu
        /// follows later changes.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable<object>), typeof(DropDownPicker), null);

        /// <summary>
        /// The callback re-announces SelectedItemLabel. This is needed because values written by
        /// bindings go through SetValue and never reach the SelectedItem setter.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(DropDownPicker), null, propertyChanged: OnSelectedItemChanged);

        /// <summary>
        /// Read once, when a menu is constructed. A change made while the menu is open only takes
        /// effect at the next open.
        /// </summary>
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(DropDownPosition), typeof(DropDownPicker), DropDownPosition.Bottom);

        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(DropDownPicker), 16d);

        public static readonly BindableProperty ItemsHorizontalTextAlignmentProperty = BindableProperty.Create(nameof(ItemsHorizontalTextAlignment), typeof(TextAlignment), typeof(DropDownPicker), TextAlignment.Center);

        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(DropDownPicker), FontAttributes.None);

        public static readonly BindableProperty ClickedBackgroundColorProperty = BindableProperty.Create(nameof(ClickedBackgroundColor), typeof(Color), typeof(DropDownPicker), Color.Transparent);

        public static readonly BindableProperty ButtonBackgroundColorProperty = BindableProperty.Create(nameof(ButtonBackgroundColor), typeof(Color), typeof(DropDownPicker), Color.Transparent);

        public static readonly BindableProperty ButtonBorderColorProperty = BindableProperty.Create(nameof(ButtonBorderColor), typeof(Color), typeof(DropDownPicker), Color.Transparent);

        /// <summary>
        /// This default is evaluated once, when the class is first initialized. By then
        /// Application.Current must exist and hold a "BackgroundColor" entry that is a Color, or
        /// the lookup or cast fails.
        /// </summary>
        public static readonly BindableProperty MenuBackgroundColorProperty = BindableProperty.Create(nameof(MenuBackgroundColor), typeof(Color), typeof(DropDownPicker), (Color)Application.Current.Resources["BackgroundColor"]);

        public static readonly BindableProperty MenuSeparatorsColorProperty = BindableProperty.Create(nameof(MenuSeparatorsColor), typeof(Color), typeof(DropDownPicker), Color.FromHex("#d2d4e9"));

        public static readonly BindableProperty HasMenuShadowProperty = BindableProperty.Create(nameof(HasMenuShadow), typeof(bool), typeof(DropDownPicker), false);

        public static readonly BindableProperty MenuBorderColorProperty = BindableProperty.Create(nameof(MenuBorderColor), typeof(Color), typeof(DropDownPicker), Color.LightGray);
        #endregion

        #region Properties
        public MutexAsyncCommand OpenCloseCommand { get; private set; }

        public Command<object> SelectItemCommand { get; private set; }

        /// <summary>
        /// Backing field for IsOpen. It is plain state, not a bindable property.
        /// </summary>
        private bool _isOpen;

        public Color MenuSeparatorsColor
        {
            get { return (Color)GetValue(MenuSeparatorsColorProperty); }
            set { SetValue(MenuSeparatorsColorProperty, value); }
        }

        public bool HasMenuShadow
        {
            get { return (bool)GetValue(HasMenuShadowProperty); }
            set { SetValue(HasMenuShadowProperty, value); }
        }

        public Color MenuBackgroundColor
        {
            get { return (Color)GetValue(MenuBackgroundColorProperty); }
            set { SetValue(MenuBackgroundColorProperty, value); }
        }

        public Color MenuBorderColor
        {
            get { return (Color)GetValue(MenuBorderColorProperty); }
            set { SetValue(MenuBorderColorProperty, value); }
        }

        public TextAlignment ItemsHorizontalTextAlignment
        {
            get { return (TextAlignment)GetValue(ItemsHorizontalTextAlignmentProperty); }
            set { SetValue(ItemsHorizontalTextAlignmentProperty, value); }
        }
        public FontAttributes FontAttributes
        {
            get { return (FontAttributes)GetValue(FontAttributesProperty); }
            set { SetValue(FontAttributesProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public Color ClickedBackgroundColor
        {
            get { return (Color)GetValue(ClickedBackgroundColorProperty); }
            set { SetValue(ClickedBackgroundColorProperty, value); }
        }

        public Color ButtonBackgroundColor
        {
            get { return (Color)GetValue(ButtonBackgroundColorProperty); }
            set { SetValue(ButtonBackgroundColorProperty, value); }
        }

        public Color ButtonBorderColor
        {
            get { return (Color)GetValue(ButtonBorderColorProperty); }
            set { SetValue(ButtonBorderColorProperty, value); }
        }

        public DropDownPosition Position
        {
            get { return (DropDownPosition)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged.
        /// </summary>
        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                _isOpen = value;
                OnPropertyChanged(nameof(IsOpen));
            }
        }

        public IEnumerable<object> ItemsSource
        {
            get { return (IEnumerable<object>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set
            {
                SetValue(SelectedItemProperty, value);
                OnPropertyChanged(nameof(SelectedItemLabel));
            }
        }

        /// <summary>
        /// Null gives an empty string; any other value gives its ToString(). For example, an int 5
        /// shows as "5".
        /// </summary>
        public string SelectedItemLabel => SelectedItem?.ToString() ?? string.Empty;

        /// <summary>
        /// Holds the most recently created popup. It is replaced on each open and keeps its
        /// reference after the menu closes.
        /// </summary>
        private DropDownPopupMenu _menu;
        #endregion

        #region Constructor
        public DropDownPicker()
        {
            // Assigned before InitializeComponent. Its private setter raises no change
            // notification, so a binding that read null here would never see the command.
            OpenCloseCommand = new MutexAsyncCommand(OpenCloseMenuAsync);

            InitializeComponent();
        }
        #endregion

        #region Property Changed Methods
        private static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The as-cast together with ?. turns the call into a no-op when the bindable is not a
            // DropDownPicker.
            var picker = bindable as DropDownPicker;
            picker?.OnPropertyChanged(nameof(SelectedItemLabel));
        }
        #endregion

        #region Event Methods
        private void OnMenuDisappearing(object sender, System.EventArgs e)
        {
            // Each open subscribes a fresh menu. Unsubscribing here stops a discarded menu from
            // keeping a handler to this picker.
            _menu.Disappearing -= OnMenuDisappearing;
            // This is the only place IsOpen goes back to false. Both the close branch and
            // OnSizeAllocated rely on Close leading to this event.
            IsOpen = false;
        }
        #endregion

        #region Overrides Methods
        protected override void OnSizeAllocated(double width, double height)
        {
            // Closes the menu once the picker's size changes after it was opened. IsOpen is
            // cleared later, through OnMenuDisappearing.
            if (IsOpen && _menu != null)
            {
                _menu.Close();
            }

            base.OnSizeAllocated(width, height);
        }
        #endregion

        #region Helpers
        public async Task OpenCloseMenuAsync()
        {
            if (!IsOpen)
            {
                // Set before the await. A second call that arrives while the menu is still opening
                // therefore takes the close branch instead of building another menu.
                IsOpen = true;

                // Only Position and the text alignment are copied as values, not bound. Changing
                // ItemsHorizontalTextAlignment does not affect a menu that is already open.
                _menu = new DropDownPopupMenu(this, Position)
                {
                    ItemsTextAlignment = ItemsHorizontalTextAlignment
                };

                _menu.SetBinding(DropDownPopupMenu.ItemsSourceProperty, new Binding(nameof(ItemsSource), source: this));
                // TwoWay, so picking an item in the menu writes back to SelectedItem. That write
                // fires OnSelectedItemChanged, which refreshes the label.
                _menu.SetBinding(DropDownPopupMenu.SelectedItemProperty, new Binding(nameof(SelectedItem), BindingMode.TwoWay, source: this));
                _menu.SetBinding(DropDownPopupMenu.MenuBackgroundColorProperty, new Binding(nameof(MenuBackgroundColor), source: this));
                _menu.SetBinding(DropDownPopupMenu.MenuSeparatorsColorProperty, new Binding(nameof(MenuSeparatorsColor), source: this));
                _menu.SetBinding(DropDownPopupMenu.MenuBorderColorProperty, new Binding(nameof(MenuBorderColor), source: this));
                _menu.SetBinding(DropDownPopupMenu.HasMenuShadowProperty, new Binding(nameof(HasMenuShadow), source: this));

                // Subscribed before Open, so a menu that disappears during opening still resets
                // IsOpen.
                _menu.Disappearing += OnMenuDisappearing;

                await _menu.Open();
            }
            else
            {
                // Reaching this branch means IsOpen is true, and _menu still holds the menu
                // created by the earlier open.
                _menu.Close();
            }
        }
        #endregion
    }
}
