/*
 * Shows a button that opens a popup menu of DropDownItem entries and runs the command of the entry
 * the user picks. OpenCloseCommand calls OpenCloseMenuAsync. On the first call it builds a
 * DropDownPopupMenu, binds the menu's items, selection and look to this button's properties, and
 * opens it. A call while the menu is open closes it instead. When the menu disappears,
 * OnMenuDisappearing releases it and clears IsOpen. A pick comes back through the two-way
 * SelectedItem binding, where OnSelectedItemChanged runs the item's command and clears the
 * selection again.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolbeRia.XForms.SDK.Controls.Buttons.DropDown
{
    /// <summary>
    /// Représente un bouton avec un menu déroulant.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DropDownButton : ContentButton
    {
        #region statique

        /// <summary>
        /// Propriété ItemsSource
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create("ItemsSource", typeof(IEnumerable<DropDownItem>), typeof(DropDownButton), null, BindingMode.TwoWay);

        /// <summary>
        /// Propriété SelectedItem
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create("SelectedItem", typeof(object), typeof(DropDownButton),
                null, BindingMode.TwoWay, propertyChanged: OnSelectedItemChanged);

        /// <summary>
        /// Propriété Position du DropDownButton.
        /// </summary>
        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create("Position", typeof(DropDownPosition), typeof(DropDownButton), DropDownPosition.Bottom, BindingMode.TwoWay);

        /// <summary>
        /// Propriété du TextAlignement dans le menu.
        /// </summary>
        public static readonly BindableProperty ItemsHorizontalTextAlignmentProperty =
            BindableProperty.Create("ItemsHorizontalTextAlignment", typeof(TextAlignment), typeof(DropDownButton), TextAlignment.Center, BindingMode.TwoWay);

        /// <summary>
        /// Propriété du background du menu.
        /// </summary>
        public static readonly BindableProperty MenuBackgroundColorProperty =
            BindableProperty.Create("MenuBackgroundColor", typeof(Color), typeof(DropDownButton), Color.White, BindingMode.TwoWay);

        /// <summary>
        /// Propriété de la couleur des séparateur du menu.
        /// </summary>
        public static readonly BindableProperty MenuSeparatorsColorProperty =
            BindableProperty.Create("MenuSeparatorsColor", typeof(Color), typeof(DropDownButton), Color.FromHex("#d2d4e9"), BindingMode.TwoWay);

        /// <summary>
        /// Propriété de la couleur du bord du menu.
        /// </summary>
        public static readonly BindableProperty MenuBorderColorProperty =
            BindableProperty.Create("MenuBorderColor", typeof(Color), typeof(DropDownButton), Color.LightGray, BindingMode.TwoWay);


        /// <summary>
        /// Propriété pour masquer l'ombre du menu
        /// </summary>
        public static readonly BindableProperty HasMenuShadowProperty =
            BindableProperty.Create("HasMenuShadow", typeof(bool), typeof(DropDownButton), false, BindingMode.TwoWay);


        /// <summary>
        /// Propriété de la marge des items du menu.
        /// </summary>
        public static readonly BindableProperty ItemMarginProperty =
            BindableProperty.Create("ItemMargin", typeof(Thickness), typeof(DropDownButton), new Thickness(0), BindingMode.TwoWay);


        /// <summary>
        /// Propriété de la marge pour les séparateurs du menu.
        /// </summary>
        public static readonly BindableProperty MenuSeparatorMarginProperty =
            BindableProperty.Create("MenuSeparatorMargin", typeof(Thickness), typeof(DropDownButton), new Thickness(10, 0), BindingMode.TwoWay);


        /// <summary>
        /// Defaults to a thickness of 1 on every side. Like the other menu settings here, it
        /// reaches the menu through a binding made in OpenCloseMenuAsync.
        /// </summary>
        public static readonly BindableProperty GlobalPaddingProperty =
            BindableProperty.Create("GlobalPadding", typeof(Thickness), typeof(DropDownButton),
                new Thickness(1), BindingMode.TwoWay);



        /// <summary>
        /// Padding handed to the popup menu through its GlobalPaddingProperty binding.
        /// </summary>
        public Thickness GlobalPadding
        {
            get { return (Thickness)GetValue(GlobalPaddingProperty); }
            set { SetValue(GlobalPaddingProperty, value); }
        }

        public Thickness MenuSeparatorMargin
        {
            get { return (Thickness)GetValue(MenuSeparatorMarginProperty); }
            set { SetValue(MenuSeparatorMarginProperty, value); }
        }

        public Thickness ItemMargin
        {
            get { return (Thickness)GetValue(ItemMarginProperty); }
            set { SetValue(ItemMarginProperty, value); }
        }

        public bool HasMenuShadow
        {
            get { return (bool)GetValue(HasMenuShadowProperty); }
            set { SetValue(HasMenuShadowProperty, value); }
        }


        /// <summary>
        /// Couleurs des séparateurs du menu.
        /// </summary>
        public Color MenuSeparatorsColor
        {
            get { return (Color)GetValue(MenuSeparatorsColorProperty); }
            set { SetValue(MenuSeparatorsColorProperty, value); }
        }

        /// <summary>
        /// Couleur de fond du menu.
        /// </summary>
        public Color MenuBackgroundColor
        {
            get { return (Color)GetValue(MenuBackgroundColorProperty); }
            set { SetValue(MenuBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Couleur du bord du menu.
        /// </summary>
        public Color MenuBorderColor
        {
            get { return (Color)GetValue(MenuBorderColorProperty); }
            set { SetValue(MenuBorderColorProperty, value); }
        }


        /// <summary>
        /// TextAlignment des items du menu.
        /// </summary>
        public TextAlignment ItemsHorizontalTextAlignment
        {
            get { return (TextAlignment)GetValue(ItemsHorizontalTextAlignmentProperty); }
            set { SetValue(ItemsHorizontalTextAlignmentProperty, value); }
        }


        /// <summary>
        /// Position du DropDown par rapport au bouton.
        /// </summary>
        public DropDownPosition Position
        {
            get { return (DropDownPosition)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }


        /// <summary>
        /// Backing field for IsOpen. IsOpen is a plain property rather than a bindable one, so its
        /// setter raises the change notification itself. It becomes true just before a menu is
        /// built and false only in OnMenuDisappearing.
        /// </summary>
        private bool _isOpen;
        /// <summary>
        /// Propriété Isopen.
        /// </summary>
        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                this._isOpen = value;
                OnPropertyChanged(nameof(IsOpen));
            }
        }

        /// <summary>
        /// La liste des items à afficher dans le bouton.
        /// </summary>
        public IEnumerable<DropDownItem> ItemsSource
        {
            get { return (IEnumerable<DropDownItem>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// L'élément choisi par l'utilisateur.
        /// </summary>
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }



        /// <summary>
        /// Values that are not a DropDownItem, null included, return at once, and that early return
        /// is what ends the reset below. Example: the user taps item A, so SelectedItem becomes A.
        /// A.Command runs with A.CommandParameter, then SelectedItem is set to null, which calls
        /// this method again with null and returns at the check. Because the value is back to null,
        /// tapping A a second time is a real change and runs the command again.
        /// </summary>
        static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(newValue is DropDownItem item))
            {
                return;
            }

            // Runs the chosen item's own command with the item's own parameter, before the
            // selection is cleared.
            item?.Command.Execute(item.CommandParameter);

            if (bindable is DropDownButton dropDownButton)
            {
                // Because the menu's SelectedItem is bound two-way to this property, clearing it
                // here also clears the selection in an open menu.
                dropDownButton.SelectedItem = null;
            }
        }


        /// <summary>
        /// La commande d'ouverture du menu.
        /// </summary>
        public Utils.MutexAsyncCommand OpenCloseCommand { get; private set; }


        public Command<object> SelectItemCommand { get; private set; }

        #endregion statique


        /// <summary>
        /// The popup currently shown, or null. It is created in OpenCloseMenuAsync and disposed and
        /// cleared in OnMenuDisappearing.
        /// </summary>
        private DropDownPopupMenu _menu;

        public DropDownButton()
        {
            // Created before InitializeComponent so the command already exists while the compiled
            // XAML loads. The property raises no change notification, so a value assigned later
            // would not reach bindings that had already read it.
            OpenCloseCommand = new Utils.MutexAsyncCommand(OpenCloseMenuAsync);
            InitializeComponent();
        }


        /// <summary>
        /// Detaches the handler first so the disposed menu keeps no link back to this button. Then
        /// it drops the menu and clears IsOpen, so the next OpenCloseMenuAsync call builds a fresh
        /// menu.
        /// </summary>
        void OnMenuDisappearing(object sender, EventArgs e)
        {
            _menu.Disappearing -= OnMenuDisappearing;
            _menu.Dispose();
            _menu = null;
            IsOpen = false;
        }


        /// <summary>
        /// Asks an open menu to close whenever the button is given a new size. The state is reset
        /// only later, in OnMenuDisappearing, when the menu actually disappears.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            if (IsOpen && _menu != null)
            {
                _menu.Close();
            }

            base.OnSizeAllocated(width, height);
        }

        /// <summary>
        /// Ouvre ou ferme le menu.
        /// </summary>
        public async Task OpenCloseMenuAsync()
        {
            // Opens when the button is marked closed or no menu exists, so IsOpen left true with
            // no menu still leads to a new menu. The close branch runs only when both IsOpen is
            // true and a menu exists.
            if (!IsOpen || _menu == null)
            {
                IsOpen = true;
                // Position and the text alignment are copied once at creation. Changing them while
                // the menu is open has no effect until the next menu is built.
                _menu = new DropDownPopupMenu(this, Position)
                {
                    ItemsTextAlignment = this.ItemsHorizontalTextAlignment
                };

                // Each binding uses this button as its source, so changes made to these properties
                // while the menu is open reach the menu. SelectedItem is explicitly two-way so
                // that a pick inside the menu is written back here and triggers
                // OnSelectedItemChanged.
                _menu.SetBinding(DropDownPopupMenu.ItemsSourceProperty, new Binding(nameof(ItemsSource), source: this));
                _menu.SetBinding(DropDownPopupMenu.SelectedItemProperty, new Binding(nameof(SelectedItem), source: this, mode: BindingMode.TwoWay));

                _menu.SetBinding(DropDownPopupMenu.MenuBackgroundColorProperty,
                    new Binding(nameof(MenuBackgroundColor), source: this));
                _menu.SetBinding(DropDownPopupMenu.MenuSeparatorsColorProperty,
                    new Binding(nameof(MenuSeparatorsColor), source: this));
                _menu.SetBinding(DropDownPopupMenu.MenuBorderColorProperty,
                    new Binding(nameof(MenuBorderColor), source: this));
                _menu.SetBinding(DropDownPopupMenu.HasMenuShadowProperty,
                    new Binding(nameof(HasMenuShadow), source: this));
                _menu.SetBinding(DropDownPopupMenu.ItemMarginProperty,
                    new Binding(nameof(ItemMargin), source: this));
                _menu.SetBinding(DropDownPopupMenu.MenuSeparatorMarginProperty,
                    new Binding(nameof(MenuSeparatorMargin), source: this));
                _menu.SetBinding(DropDownPopupMenu.GlobalPaddingProperty,
                    new Binding(nameof(GlobalPadding), source: this));

                // Subscribed before Open is awaited, so a disappearance at any point after opening
                // still resets _menu and IsOpen.
                _menu.Disappearing += OnMenuDisappearing;
                await _menu.Open();
            }
            else
            {
                // Closing only asks the menu to go. Disposal and IsOpen = false are left to
                // OnMenuDisappearing.
                _menu.Close();
            }
        }
    }
}
