/*
 * A photo gallery control that shows bound IGalleryPhoto items either as a wrapping flex grid or
 * as a horizontal scroll strip, swapping between two ControlTemplates from its resources whenever
 * GalleryMode changes. The host supplies the items, the selected item and the commands through
 * bindable properties, and each tap on an item frame retries its download, opens it or selects it.
 * Replacing the Items collection moves the CollectionChanged subscription to the new collection,
 * so CarouselIsVisible is raised again on each add or remove. Layout sizes are computed from width
 * and orientation, so they are raised again on every size allocation.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.SDK.Loc;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.SDK.Controls.PhotoGallery
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageCarouselSelector
    {
        #region Bindable Properties

        /// <summary>
        /// TwoWay, so a selection made inside the control by SelectItem flows back to the bound
        /// source.
        /// </summary>
        public static readonly BindableProperty ItemSelectedProperty = BindableProperty.Create(
                nameof(ItemSelected),
                typeof(IGalleryPhoto),
                typeof(ImageCarouselSelector),
                null,
                BindingMode.TwoWay);

        public static readonly BindableProperty DeleteItemCommandProperty = BindableProperty.Create(
            nameof(DeleteItemCommand),
            typeof(MutexAsyncCommand<IGalleryPhoto>),
            typeof(ImageCarouselSelector),
            null,
            BindingMode.OneWay);

        public static readonly BindableProperty AnnotItemCommandProperty = BindableProperty.Create(
            nameof(AnnotItemCommand),
            typeof(MutexAsyncCommand),
            typeof(ImageCarouselSelector),
            null,
            BindingMode.OneWay);

        public static readonly BindableProperty OpenItemCommandProperty = BindableProperty.Create(
            nameof(OpenItemCommand),
            typeof(MutexAsyncCommand),
            typeof(ImageCarouselSelector),
            null,
            BindingMode.OneWay);

        public static readonly BindableProperty SelectedItemCommandProperty = BindableProperty.Create(
            nameof(SelectedItemCommand),
            typeof(MutexAsyncCommand),
            typeof(ImageCarouselSelector),
            null,
            BindingMode.OneWay);

        /// <summary>
        /// ItemsChanged moves the CollectionChanged handler from the old collection to the new one
        /// whenever the whole collection is replaced.
        /// </summary>
        public static readonly BindableProperty ItemsProperty = BindableProperty.Create(
                nameof(Items),
                typeof(ObservableCollection<IGalleryPhoto>),
                typeof(ImageCarouselSelector),
                null,
                BindingMode.OneWay,
                propertyChanged: ItemsChanged);

        /// <summary>
        /// Besides visibility, this changes tap behaviour: when false, every tap on a photo opens
        /// it instead of selecting it.
        /// </summary>
        public static readonly BindableProperty IsCarouselEnabledProperty = BindableProperty.Create(
                nameof(IsCarouselEnabled),
                typeof(bool),
                typeof(ImageCarouselSelector),
                true,
                BindingMode.OneWay,
                propertyChanged: CarouselEnabledChanged);

        public static readonly BindableProperty ImageLoaderColorProperty = BindableProperty.Create(
                nameof(ImageLoaderColor),
                typeof(Color),
                typeof(ImageCarouselSelector),
                Color.LightGray,
                BindingMode.OneWay);

        /// <summary>
        /// Used directly as ImageDimension in Horizontal mode.
        /// </summary>
        public static readonly BindableProperty HorizontalScrollHeightProperty = BindableProperty.Create(
                nameof(HorizontalScrollHeight),
                typeof(double),
                typeof(ImageCarouselSelector),
                defaultValue: 180d,
                BindingMode.OneWay);

        /// <summary>
        /// Xamarin.Forms calls propertyChanged only when the value actually changes, so
        /// OnGalleryModeChanged does not run while the mode stays at the default Grid.
        /// </summary>
        public static readonly BindableProperty GalleryModeProperty = BindableProperty.Create(
            nameof(GalleryMode),
            typeof(GalleryMode),
            typeof(ImageCarouselSelector),
            GalleryMode.Grid,
            BindingMode.OneWay,
            propertyChanged: OnGalleryModeChanged);

        public GalleryMode GalleryMode
        {
            get => (GalleryMode)GetValue(GalleryModeProperty);
            set => SetValue(GalleryModeProperty, value);
        }

        public double HorizontalScrollHeight
        {
            get => (double) GetValue(HorizontalScrollHeightProperty);
            set => SetValue(HorizontalScrollHeightProperty, value);
        }

        public Color ImageLoaderColor
        {
            get => (Color)GetValue(ImageLoaderColorProperty);
            set => SetValue(ImageLoaderColorProperty, value);
        }

        // This isn't a fixed value, need to be re-calculated during the carousel size changed.
        // Used here: SDK/Controls/PhotoGallery/ImageCarouselSelector.xaml
        public FlexBasis ImagesFlexBasis
        {
            get
            {
                // Relative bases are fractions of the container width, so a phone shows 2 items
                // per row in portrait and 4 in landscape, while other idioms show 4 and 5.
                var isPortrait = DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait;

                if (DeviceInfo.Idiom == DeviceIdiom.Phone)
                    return isPortrait ? new FlexBasis(0.5f, true) : new FlexBasis(0.25f, true);

                return isPortrait ? new FlexBasis(0.25f, true) : new FlexBasis(0.2f, true);
            }
        }

        private bool _displayLeftFade;
        private bool _displayRightFade;

        /// <summary>
        /// These are plain fields, not bindable properties, and only ScrollView_Scrolled sets them;
        /// each set raises PropertyChanged even when the value is the same.
        /// </summary>
        public bool DisplayLeftFade {
            get => _displayLeftFade;
            set {
                _displayLeftFade = value;
                OnPropertyChanged(nameof(DisplayLeftFade));
            }
        }

        public bool DisplayRightFade
        {
            get => _displayRightFade;
            set
            {
                _displayRightFade = value;
                OnPropertyChanged(nameof(DisplayRightFade));
            }
        }

        public double ImageDimension
        {
            get
            {
                switch (GalleryMode)
                {
                    case GalleryMode.Grid:
                        // The box is 4 units larger than the image. For example, a phone in
                        // portrait with a CarouselView 400 wide gives 0.5 * 400 = 200 for the box
                        // and 196 for the image.
                        return BoxDimension - 4;
                    case GalleryMode.Horizontal:
                    default:
                        return HorizontalScrollHeight;
                }
            }
        }

        /// <summary>
        /// Depends on both orientation and CarouselView.Width, neither of which raises change
        /// notifications here, so OnSizeAllocated raises this property again.
        /// </summary>
        public double BoxDimension => ImagesFlexBasis.Length * CarouselView.Width;

        public IGalleryPhoto ItemSelected
        {
            get => (IGalleryPhoto) GetValue(ItemSelectedProperty);
            set => SetValue(ItemSelectedProperty, value);
        }

        public MutexAsyncCommand<IGalleryPhoto> DeleteItemCommand
        {
            get => (MutexAsyncCommand<IGalleryPhoto>) GetValue(DeleteItemCommandProperty);
            set => SetValue(DeleteItemCommandProperty, value);
        }

        public MutexAsyncCommand AnnotItemCommand
        {
            get => (MutexAsyncCommand) GetValue(AnnotItemCommandProperty);
            set => SetValue(AnnotItemCommandProperty, value);
        }

        public MutexAsyncCommand OpenItemCommand
        {
            get => (MutexAsyncCommand) GetValue(OpenItemCommandProperty);
            set => SetValue(OpenItemCommandProperty, value);
        }

        public MutexAsyncCommand SelectedItemCommand
        {
            get => (MutexAsyncCommand) GetValue(SelectedItemCommandProperty);
            set => SetValue(SelectedItemCommandProperty, value);
        }

        public ObservableCollection<IGalleryPhoto> Items
        {
            get => (ObservableCollection<IGalleryPhoto>) GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        public bool IsCarouselEnabled
        {
            get => (bool) GetValue(IsCarouselEnabledProperty);
            set => SetValue(IsCarouselEnabledProperty, value);
        }

        /// <summary>
        /// Hidden only when the carousel is disabled and has no items; an enabled carousel stays
        /// visible even when it is empty. Because this is computed, every change to its inputs must
        /// call OnCarouselVisibilityChanged.
        /// </summary>
        public bool CarouselIsVisible => (Items != null && Items.Any()) || IsCarouselEnabled;
        #endregion

        public ImageCarouselSelector()
        {
            InitializeComponent();
        }

        private static void OnGalleryModeChanged(BindableObject bindable,
            object oldValue,
            object newValue)
        {
            if (!(bindable is ImageCarouselSelector view)
                   || !(newValue is GalleryMode newMode))
                return;

            // The template is looked up by resource key; if the key is missing, the current
            // template stays in place, and any mode other than these two also leaves it unchanged.
            if (newMode == GalleryMode.Horizontal
                && view.Resources.TryGetValue("scrollModeLayout", out object hTemplate))
            {
                view.containerView.ControlTemplate = hTemplate as ControlTemplate;
            }
            else if (newMode == GalleryMode.Grid
                && view.Resources.TryGetValue("flexModeLayout", out object gTemplate))
            {
                view.containerView.ControlTemplate = gTemplate as ControlTemplate;
            }
        }

        private static void ItemsChanged(BindableObject bindable,
            object oldValue,
            object newValue)
        {
            if (!(bindable is ImageCarouselSelector view))
                return;

            // Without unsubscribing, a replaced collection would keep raising visibility updates
            // on this view.
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= view.OnCollectionChanged;
            }

            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += view.OnCollectionChanged;
            }

            // Raised even when the new value is null, because an empty carousel may still be
            // visible if it is enabled.
            view.OnCarouselVisibilityChanged();
        }

        private static void CarouselEnabledChanged(BindableObject bindable,
            object oldValue, 
            object newValue)
        {
            if (!(bindable is ImageCarouselSelector view))
                return;

            view.OnCarouselVisibilityChanged();
        }

        private void OnCollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            OnCarouselVisibilityChanged();
        }

        private async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // Only taps on the Frame of an item template are handled; its BindingContext is
            // expected to be the photo.
            if (!(sender is Frame touchedImage))
                return;

            var bindingContext = touchedImage.BindingContext;

            if (bindingContext is IGalleryPhoto vm)
            {
                // A photo in the error state uses the tap to retry its download, so it is neither
                // opened nor selected.
                if (vm.InConnectionErrorState)
                {
                    vm.RetryDownloadPhoto();
                }
                else
                {
                    // The first tap selects a photo and a second tap on the already selected photo
                    // opens it.
                    if (vm.IsSelected || !IsCarouselEnabled)
                    {
                        OpenItemCommand?.Execute(vm);
                    }
                    else
                    {
                        SelectItem(vm);
                    }
                }
            }

            // This centering runs even when the binding context is not a photo.
            if (GalleryMode == GalleryMode.Horizontal)
            {
                // ScrollView.Content: StackLayout > Grid > Frame
                var scrollContainer = touchedImage.Parent?.Parent?.Parent;

                // If the template nesting changes, this lookup no longer finds a ScrollView and
                // the tapped item is simply not centered.
                if (scrollContainer is ScrollView scrollView)
                {
                    await scrollView.ScrollToAsync(touchedImage, ScrollToPosition.Center, true);
                }
            }
        }

        private async void StackLayout_ChildAdded(object sender, ElementEventArgs e)
        {
            // Auto-scrolling to the end happens only while nothing is selected, so a newly added
            // photo comes into view without moving away from a chosen item.
            if (ItemSelected == null
                && sender is StackLayout itemsControl
                && itemsControl.Parent is ScrollView scrollContainer)
            {
                // The short delay gives the layout time to include the new child before scrolling
                // to the end.
                await Task.Delay(50);
                await scrollContainer.ScrollToAsync(itemsControl, ScrollToPosition.End, true);
            }
        }

        private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            if (!(sender is ScrollView scrollView))
                return;

            // The 20-unit margins keep a fade from showing when the strip is almost at an edge.
            // For example, with a width of 400, content 1000 wide and ScrollX 0, the left fade is
            // off and the right fade is on because 400 < 980; at ScrollX 590, 990 < 980 is false,
            // so only the left fade shows.
            var scrollable = scrollView.ContentSize.Width > this.Width;
            DisplayLeftFade = scrollable && scrollView.ScrollX > 20;
            DisplayRightFade = scrollable && scrollView.ScrollX + this.Width < scrollView.ContentSize.Width - 20;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // All three values are computed from widths or orientation, so bindings re-read them
            // here after each layout pass.
            OnPropertyChanged(nameof(ImagesFlexBasis));
            OnPropertyChanged(nameof(BoxDimension));
            OnPropertyChanged(nameof(ImageDimension));
        }

        public void OnCarouselVisibilityChanged()
        {
            OnPropertyChanged(nameof(CarouselIsVisible));
        }

        public void SelectItem(IGalleryPhoto vm)
        {
            // Set first so the two-way binding updates before the flags change.
            ItemSelected = vm;

            // Clearing every flag before setting vm leaves exactly one item selected whenever vm
            // belongs to Items.
            foreach (var item in Items)
            {
                item.IsSelected = false;
            }

            vm.IsSelected = true;

            // Runs after the selection state is fully updated, so the command sees the new
            // ItemSelected and flags.
            SelectedItemCommand?.Execute(vm);
        }
    }
}
