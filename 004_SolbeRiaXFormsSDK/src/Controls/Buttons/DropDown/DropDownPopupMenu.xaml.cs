/*
 * Shows a popup list of items placed next to a button whose screen coordinates and size are read
 * once in the constructor. ComputePosition turns the DropDownPosition flags, the item count and
 * that button geometry into PositionX, PositionY and HiddenPositionY. It runs again when
 * ItemsSource or its observable collection changes, when a wider label appears in AutoWidth mode,
 * and when OnSizeAllocated finds the menu past the screen edges and stores correcting offsets.
 * Tapping an item or the background closes the page through Close, which flips IsShown, waits
 * AnimationDuration and then removes the popup.
 */
using SolbeRia.XForms.SDK.Services;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PopupPageBase = SolbeRia.XForms.SDK.Controls.Popups.PopupPageBase;

namespace SolbeRia.XForms.SDK.Controls.Buttons.DropDown
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DropDownPopupMenu : PopupPageBase
    {
        /// <summary>
        /// Its change handler recomputes the position and moves the CollectionChanged subscription
        /// from the old collection to the new one.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =  BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable<object>), typeof(DropDownPopupMenu), null, validateValue: null, propertyChanged: OnItemsSourceChanged);
        public static readonly BindableProperty SelectedItemProperty =  BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(DropDownPopupMenu), null, validateValue: null);
        public static readonly BindableProperty MenuBackgroundColorProperty =  BindableProperty.Create(nameof(MenuBackgroundColor), typeof(Color), typeof(DropDownPopupMenu), Color.White, validateValue: null);

        #region Styling

        public static readonly BindableProperty MenuSeparatorsColorProperty =  BindableProperty.Create(nameof(MenuSeparatorsColor), typeof(Color), typeof(DropDownPopupMenu), Color.FromHex("#d2d4e9"), validateValue: null);
        public static readonly BindableProperty HasMenuShadowProperty =  BindableProperty.Create(nameof(HasMenuShadow), typeof(bool), typeof(DropDownPopupMenu), false, validateValue: null);
        public static readonly BindableProperty MenuBorderColorProperty =  BindableProperty.Create(nameof(MenuBorderColor), typeof(Color), typeof(DropDownPopupMenu), Color.LightGray, validateValue: null);
        public static readonly BindableProperty ItemMarginProperty =  BindableProperty.Create(nameof(ItemMargin), typeof(Thickness), typeof(DropDownPopupMenu), new Thickness(0), validateValue: null);
        public static readonly BindableProperty MenuSeparatorMarginProperty =  BindableProperty.Create(nameof(MenuSeparatorMargin), typeof(Thickness), typeof(DropDownPopupMenu), new Thickness(10, 0), validateValue: null);
        public static readonly BindableProperty GlobalPaddingProperty =  BindableProperty.Create(nameof(GlobalPadding), typeof(Thickness), typeof(DropDownPopupMenu), new Thickness(1), validateValue: null);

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

        public Color MenuSeparatorsColor
        {
            get { return (Color)GetValue(MenuSeparatorsColorProperty); }
            set { SetValue(MenuSeparatorsColorProperty, value); }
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

        public DropDownPosition DropDownPosition { get; set; }
        /// <summary>
        /// Caps both the height used for placement and the list's MaxHeight; with more items the
        /// list scrolls.
        /// </summary>
        public int MaxDisplayedItemsCount { get; set; } = 5;
        public int AnimationDuration { get; set; } = 50;
        public TextAlignment ItemsTextAlignment { get; set; }
        /// <summary>
        /// Stays -1 while AutoWidth is set without FitWidth, until OnLabelSizeChanged measures a
        /// label; in every other mode ComputePosition sets it to the button width.
        /// </summary>
        public double MenuWidth { get; set; } = -1;

        public LayoutOptions ItemsLayoutOption
        {
            get
            {
                switch (ItemsTextAlignment)
                {
                    case TextAlignment.Start:
                        return LayoutOptions.Start;
                    case TextAlignment.Center:
                        return LayoutOptions.Center;
                    case TextAlignment.End:
                        return LayoutOptions.End;
                    default:
                        return LayoutOptions.Center;
                }
            }
        }

        /// <summary>
        /// Fixed per-item height shared by ComputePosition and OnSizeAllocated, so their height
        /// figures agree.
        /// </summary>
        public int MenuItemHeight => 32;

        #endregion

        #region Properties

        public IEnumerable<object> ItemsSource
        {
            get { return (IEnumerable<object>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>
        /// Button geometry is captured once in the constructor and is not refreshed if the button
        /// later moves.
        /// </summary>
        double _buttonX;
        double _buttonY;
        double _buttonHeight;
        double _buttonWidth;
        object _previouslySelectedItem;
        bool _isShown;
        bool _isClosing;
        double _maxLabelWidth;
        double _width;
        double _height;
        /// <summary>
        /// Correction offsets found by OnSizeAllocated; they start at zero and are added to every
        /// later ComputePosition result.
        /// </summary>
        double _offsetX;
        double _offsetY;
        double _positionY;
        double _positionX;
        double _hiddenPositionY;
        /// <summary>
        /// Gap between the button and the menu in every placement except bottom-aligned vertical
        /// placement and plain side placement vertically.
        /// </summary>
        double _frameSpacing = 2;

        public bool IsShown
        {
            get => _isShown;
            set
            {
                _isShown = value;
                OnPropertyChanged();
            }
        }

        public double PositionY
        {
            get => _positionY;
            set
            {
                _positionY = value;
                OnPropertyChanged();
            }
        }

        public double HiddenPositionY
        {
            get => _hiddenPositionY;
            set
            {
                _hiddenPositionY = value;
                OnPropertyChanged();
            }
        }

        public double PositionX
        {
            get => _positionX;
            set
            {
                _positionX = value;
                OnPropertyChanged();
            }
        }
        #endregion

        public DropDownPopupMenu(VisualElement buttonElement, DropDownPosition dropDownPosition)
        {
            // With no ILocationSpotter registered, the button is treated as sitting at (0,0).
            var coordinates = DependencyService.Get<ILocationSpotter>()?.GetCoordinates(buttonElement) ?? new Point(0, 0);
            _buttonX = coordinates.X;
            _buttonY = coordinates.Y;
            _buttonHeight = buttonElement.Height;
            _buttonWidth = buttonElement.Width;
            DropDownPosition = dropDownPosition;
            // ItemsSource still holds its null default here, so this call returns at its first
            // check and never reaches itemsList, which InitializeComponent creates.
            ComputePosition();
            InitializeComponent();
        }

        /// <summary>
        /// Only ObservableCollection&lt;object&gt; is subscribed; other collection types are read
        /// once, when assigned.
        /// </summary>
        static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is DropDownPopupMenu control)
            {
                control.ComputePosition();
                if (oldValue is ObservableCollection<object> oldList)
                {
                    oldList.CollectionChanged -= control.ObservableList_CollectionChanged;
                }
                if (newValue is ObservableCollection<object> list)
                {
                    list.CollectionChanged += control.ObservableList_CollectionChanged;
                }
            }
        }

        void ObservableList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ComputePosition();
        }

        void ComputePosition()
        {
            if (ItemsSource == null)
            {
                return;
            }

            // FitWidth, or the absence of AutoWidth, gives the menu the button's width.
            if (DropDownPosition.HasFlag(DropDownPosition.FitWidth) || !DropDownPosition.HasFlag(DropDownPosition.AutoWidth))
            {
                MenuWidth = _buttonWidth;
            }

            // Each item counts MenuItemHeight plus one unit plus its vertical margins. Example: 8
            // items, cap 5, no margin gives 5 × 33 = 165.
            var totalMenuHeight = Math.Min(ItemsSource.Count(), MaxDisplayedItemsCount) * (MenuItemHeight + 1 + ItemMargin.VerticalThickness);

            var shouldBeOnTop = DropDownPosition.HasFlag(DropDownPosition.Top);
            var shouldBeOnBottom = DropDownPosition.HasFlag(DropDownPosition.Bottom);
            var shouldBeOnTheRight = DropDownPosition.HasFlag(DropDownPosition.Right);
            var shouldBeOnTheLeft = DropDownPosition.HasFlag(DropDownPosition.Left);
            var shouldBeCentered = DropDownPosition.HasFlag(DropDownPosition.Center);
            var isBottomAligned = DropDownPosition.HasFlag(DropDownPosition.BottomAligned);

            // Top wins when both Top and Bottom are set. Horizontally, Right lines up the left
            // edges, Left lines up the right edges, and otherwise the menu is centered: button x
            // 100, width 80, menu 120 gives 60 for Left and 80 for centered.
            if (shouldBeOnBottom || shouldBeOnTop)
            {
                if (shouldBeOnTop)
                {
                    PositionY = _buttonY - totalMenuHeight - _frameSpacing;
                }
                else
                {
                    PositionY = _buttonY + _buttonHeight + _frameSpacing;
                }

                if (shouldBeOnTheRight)
                {
                    PositionX = _buttonX;
                }
                else if (shouldBeOnTheLeft)
                {
                    PositionX = _buttonX - MenuWidth + _buttonWidth;
                }
                else
                {
                    PositionX = _buttonX + _buttonWidth / 2  - MenuWidth / 2;
                }
            }
            else if (isBottomAligned)
            {
                // The menu's bottom edge lines up with the button's bottom edge, and the menu sits
                // beside the button rather than above or below it.
                PositionY = _buttonY - totalMenuHeight + _buttonHeight;

                if (shouldBeOnTheLeft)
                {
                    PositionX = _buttonX - MenuWidth - _frameSpacing;
                }
                else
                {
                    PositionX = _buttonX + _buttonWidth + _frameSpacing;
                }
            }
            else
            {
                // Centered puts the menu's middle at the button's middle: button y 300, height 40,
                // menu 165 gives 300 − 82.5 + 20 = 237.5.
                if (shouldBeCentered)
                {
                    PositionY = _buttonY - totalMenuHeight / 2 + _buttonHeight / 2;
                }
                else
                {
                    PositionY = _buttonY;
                }

                if (shouldBeOnTheLeft)
                {
                    PositionX = _buttonX - MenuWidth - _frameSpacing;
                }
                else
                {
                    PositionX = _buttonX + _buttonWidth + _frameSpacing;
                }
            }

            // Offsets are added after every branch, so a correction found in OnSizeAllocated stays
            // in force on later recomputations.
            PositionX += _offsetX;
            PositionY += _offsetY;

            if (ItemsSource != null)
            {
                var areThereScrollableItems = ItemsSource.Count() > MaxDisplayedItemsCount;
                // Uses the same per-item height as totalMenuHeight, so the list's cap matches the
                // height the placement assumed.
                itemsList.MaxHeight = (areThereScrollableItems ? MaxDisplayedItemsCount : ItemsSource.Count()) * (MenuItemHeight + ItemMargin.VerticalThickness + 1);
            }

            // The hidden position is 20 units nearer the button: below a Top menu, above any
            // other.
            HiddenPositionY = shouldBeOnTop ? PositionY + 20 : PositionY - 20;
            // Null-conditional because frameAnimation may not exist yet.
            frameAnimation?.InitVisualState();
        }

        void OnBackgroundClicked(object sender, EventArgs e)
        {
            Close();
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            SelectedItem = e.Item;
            Close();
        }

        void OnLabelSizeChanged(object sender, EventArgs e)
        {
            // Label widths only drive the menu width in AutoWidth mode and only for labels bound
            // to a DropDownItem.
            if (!(sender is Label label) || !DropDownPosition.HasFlag(DropDownPosition.AutoWidth))
            {
                return;
            }

            if (!(label.BindingContext is DropDownItem item))
            {
                return;
            }

            // An item with an icon needs 30 more units. MenuWidth only ever grows: labels of 60
            // and then 90 with an icon end at 120 plus the item's horizontal margins.
            var width = label.Width + (item.IconNeeded ? 30 : 0);
            if (_maxLabelWidth < width || _maxLabelWidth == 0)
            {
                _maxLabelWidth = width;
                MenuWidth = _maxLabelWidth + ItemMargin.HorizontalThickness;
                ComputePosition();
            }
        }

        /// <summary>
        /// Saves the outgoing SelectedItem so OnPropertyChanged can tell whether anything was
        /// selected before.
        /// </summary>
        protected override void OnPropertyChanging([CallerMemberName] string propertyName = null)
        {
            if (propertyName == SelectedItemProperty.PropertyName)
            {
                _previouslySelectedItem = SelectedItem;
            }

            base.OnPropertyChanging(propertyName);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            // Scrolls to the selection only when nothing was selected before, so the first
            // selection is centered in the list without animation and later taps don't scroll it.
            if (propertyName == SelectedItemProperty.PropertyName && _previouslySelectedItem == null)
            {
                itemsList.ScrollTo(SelectedItem, ScrollToPosition.Center, false);
            }

            base.OnPropertyChanged(propertyName);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Repeated layout passes with the same size return early, which also stops the
            // ComputePosition call below from looping.
            if (Equals(_width, width) && Equals(_height, height))
            {
                return;
            }

            _width = width;
            _height = height;
            var menuCoordinates = new Point(PositionX, PositionY);

            // A menu still at (0,0) has no placement yet, so there is nothing to correct.
            if (menuCoordinates != new Point())
            {
                if (_width == -1 || _height == -1)
                {
                    return;
                }
                var statusBarHeight = DependencyService.Get<IStatusBar>()?.GetStatusBarHeight() ?? 0;
                var softButtonsHeight = DependencyService.Get<IStatusBar>()?.GetSoftButtonsBarHeight() ?? 0;
                // Unlike ComputePosition, this counts every item, not just MaxDisplayedItemsCount
                // of them, so a long list is given room for its full height.
                var totalMenuHeight = ItemsSource.Count() * (MenuItemHeight + 1 + ItemMargin.VerticalThickness);
                
                if (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait)
                {
                    // A negative X is pushed back on-screen: x −15 gives an offset of 15.
                    _offsetX = Math.Abs(Math.Min(menuCoordinates.X, 0));
                    var menuY = menuCoordinates.Y - statusBarHeight;
                    // Dividing the pixel height by density gives device-independent units.
                    // Example: 1920 px at density 3 is 640; minus status bar 24, soft buttons 48
                    // and menu 165 gives 403; a menu at y 500 (476 after the status bar) gets
                    // offset −73.
                    var maxYPosition = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density - statusBarHeight - softButtonsHeight - totalMenuHeight;
                    _offsetY = Math.Min(maxYPosition - menuY, 0);
                }
                else
                {
                    // In landscape the status bar height is subtracted from X before the check,
                    // and soft buttons are left out of the vertical limit.
                    _offsetX = Math.Abs(Math.Min(menuCoordinates.X - statusBarHeight, 0));
                    var menuY = menuCoordinates.Y - statusBarHeight;
                    var maxYPosition = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density - statusBarHeight - totalMenuHeight;
                    _offsetY = Math.Min(maxYPosition - menuY, 0);
                }

                // Recomputes only when a correction is needed; the new offsets are then applied on
                // top of a fresh placement.
                if (_offsetX != 0 || _offsetY != 0)
                {
                    ComputePosition();
                }
            }
        }

        /// <summary>
        /// Clears menuFrame's behaviors, drops the collection subscription made in
        /// OnItemsSourceChanged, and removes the ItemsSource binding.
        /// </summary>
        public void Dispose()
        {
            menuFrame?.Behaviors?.Clear();
            if (ItemsSource is ObservableCollection<object> list)
            {
                list.CollectionChanged -= ObservableList_CollectionChanged;
            }
            RemoveBinding(ItemsSourceProperty);
        }

        public async Task Open()
        {
            // The page is pushed before IsShown turns true, so the shown state is set only once
            // the popup is on screen.
            await ServicesManager.DisplayPopupService.PushPopupAsync(this);
            IsShown = true;
        }

        public async Task Close()
        {
            // _isClosing is never reset, so once closing starts, every later call, including a
            // second tap, returns at once.
            if (_isClosing)
            {
                return;
            }
            _isClosing = true;
            IsShown = false;
            // IsShown turns false, then the page stays for AnimationDuration milliseconds (50 by
            // default) before the popup service removes it.
            await Task.Delay(AnimationDuration);
            await ServicesManager.DisplayPopupService.ClosePopupAsync(this);
        }
    }
}
