/*
 * A base page that gives a view model a custom top bar made of primary, secondary and standalone
 * toolbar items, a home command, back handling and orientation tracking. The constructor creates
 * the item collections and watches the secondary one. It binds the title and subtitle to the view
 * model, then builds the XAML. IsSecondaryButtonVisible is not stored. Property-changed notices
 * raised from collection changes, item visibility changes, StandaloneItemsVisible changes and
 * OnAppearing make bindings read it again. Navigation lifecycle calls such as Init, ReverseInit,
 * IsPushing and IsPopping hand off to the view model without awaiting it, and IsPopping also
 * detaches the item visibility handlers.
 */
using BatMobile.Services;
using BatMobile.Skeleton.Navigation;
using BatMobile.Skeleton.Users;
using BatMobile.Wording;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolbeRia.XForms.SDK;

namespace BatMobile.Skeleton.Framework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageSkeleton : ContentPage, IPageSkeleton
    {
        /// <summary>
        /// Bar layout sizes, exposed as static values so other views can share them.
        /// </summary>
        public static readonly double NAVIGATIONBAR_HEIGHT = 50;
        public static readonly double BUTTON_WIDTH = 40;
        public static readonly double NAVIGATIONBAR_TITLESIZE = 20;
        public static readonly double NAVIGATIONBAR_FASIZE = 22;

        /// <summary>
        /// Defaults to Back; a change raises NavigationBackActionIcon's change so the icon binding
        /// reads the new glyph.
        /// </summary>
        public static readonly BindableProperty NavigationBackActionProperty =
            BindableProperty.Create(
            nameof(NavigationBackAction), typeof(NavigationBackAction), typeof(PageSkeleton),
            NavigationBackAction.Back, propertyChanged: NavigationBackActionChanged);

        /// <summary>
        /// Defaults to false; a change makes bindings re-read IsSecondaryButtonVisible, since
        /// showing standalone items hides the secondary button.
        /// </summary>
        public static readonly BindableProperty StandaloneItemsVisibleProperty =
            BindableProperty.Create(
                nameof(StandaloneItemsVisible), typeof(bool), typeof(PageSkeleton), false,
                propertyChanged: StandaloneItemsVisibleChanged);
        public static readonly BindableProperty SubtitleProperty = BindableProperty.Create(nameof(Subtitle), typeof(string), typeof(PageSkeleton), string.Empty);
        public static readonly BindableProperty IsSearchableProperty = BindableProperty.Create(nameof(IsSearchable), typeof(bool), typeof(PageSkeleton), false);
        /// <summary>
        /// Defaults to null, so the title has no command unless one is assigned.
        /// </summary>
        public static readonly BindableProperty TitleCommandProperty = BindableProperty.Create(nameof(TitleCommand), typeof(MutexAsyncCommand), typeof(PageSkeleton), default(MutexAsyncCommand));

        private PageOrientation _orientation;
        /// <summary>
        /// Last allocated size, seeded in the constructor from Width and Height; before layout
        /// Xamarin.Forms reports -1, which OnSizeAllocated uses to detect the first allocation.
        /// </summary>
        protected double _width;
        protected double _height;
        public SolbeRia.XForms.SDK.Utils.MutexAsyncCommand TitleCommand
        {
            get => (SolbeRia.XForms.SDK.Utils.MutexAsyncCommand)GetValue(TitleCommandProperty);
            set => SetValue(TitleCommandProperty, value);
        }
        public string Subtitle
        {
            get => (string)GetValue(SubtitleProperty);
            set => SetValue(SubtitleProperty, value);
        }
        public bool StandaloneItemsVisible
        {
            get => (bool)GetValue(StandaloneItemsVisibleProperty);
            set => SetValue(StandaloneItemsVisibleProperty, value);
        }
        public bool IsSearchable
        {
            get => (bool)GetValue(IsSearchableProperty);
            set => SetValue(IsSearchableProperty, value);
        }

        public NavigationBackAction NavigationBackAction
        {
            get { return (NavigationBackAction)GetValue(NavigationBackActionProperty); }
            set { SetValue(NavigationBackActionProperty, value); }
        }

        public IPageSkeletonViewModel ViewModel
        {
            get;
            protected set;
        }

        /// <summary>
        /// Kept as a field so IsPopping can detach the same handler instance that
        /// OnToolBarItemsSecondaryChanged attached.
        /// </summary>
        private WeakEventHandler<EventArgs> _toolItemIsVisibleChanged;
        public ObservableCollection<SkeletonToolBarItem> ToolBarItemsPrimary
        {
            get;
            set;
        }

        private WeakEventHandler<NotifyCollectionChangedEventArgs> _toolBarItemsSecondaryCollectionChangedHandler;
        public ObservableCollection<SkeletonToolBarItem> ToolBarItemsSecondary
        {
            get;
            set;
        }

        public ObservableCollection<SkeletonToolBarItem> ToolbarStandaloneItems
        {
            get;
            set;
        }

        public bool IsSecondaryButtonVisible
        {
            get
            {
                // Example: with two secondary items, one visible, and StandaloneItemsVisible
                // false, this is true; setting StandaloneItemsVisible to true makes it false, and
                // an empty collection gives false.
                return ToolBarItemsSecondary != null && ToolBarItemsSecondary.Any(t => t.IsVisible) && !StandaloneItemsVisible;
            }
        }

        public PageOrientation Orientation
        {
            get { return _orientation; }
            set
            {
                // The setter raises the change even when the value is unchanged.
                _orientation = value;
                OnPropertyChanged();
            }
        }
        public string NavigationBackActionIcon
        {
            // Computed on each read from the current NavigationBackAction, so it relies on
            // NavigationBackActionChanged to announce updates.
            get => NavigationBackAction.GetIcon();
        }

        public ICommand OpenSecondaryItemsCommand
        {
            get;
            protected set;
        }

        public Command GoHomeCommand { get; set; }

        /// <summary>The bar's view of a primary or standalone item (PageSkeleton.xaml.g.cs).</summary>
        public DataTemplate ToolBarItemTemplate => new DataTemplate(LoadDataTemplate);

        /// <summary>
        /// With constructView false, the page builds its own view, then calls InitializeViewComponents. The bar is a
        /// control template around the page's content, so it is built here in both cases, with the view model.
        /// </summary>
        public PageSkeleton(IPageSkeletonViewModel viewModel, bool useFormsNavigationBar = false, bool canGoHome = true, bool constructView = true)
        {
            // Both handlers are created first because the home item added below already raises
            // CollectionChanged.
            _toolBarItemsSecondaryCollectionChangedHandler = new WeakEventHandler<NotifyCollectionChangedEventArgs>(OnToolBarItemsSecondaryChanged);
            _toolItemIsVisibleChanged = new WeakEventHandler<EventArgs>(ToolItem_IsVisibleChanged);

            if (!useFormsNavigationBar)
            {
                // Hides the Forms navigation bar so only the skeleton's own bar shows.
                NavigationPage.SetHasNavigationBar(this, false);
            }
            _width = Width;
            _height = Height;
            ViewModel = viewModel;
            ToolbarStandaloneItems = new ObservableCollection<SkeletonToolBarItem>();
            ToolBarItemsPrimary = new ObservableCollection<SkeletonToolBarItem>();
            ToolBarItemsSecondary = new ObservableCollection<SkeletonToolBarItem>();
            // Subscribed before the home item is added, so that item also gets its
            // IsVisibleChanged hook.
            ToolBarItemsSecondary.CollectionChanged += _toolBarItemsSecondaryCollectionChangedHandler.Handler;

            if (canGoHome)
            {
                GoHomeCommand = new Command(
                async () => await AppViewModel.Instance.NavigateToHomeAsync()
                    , AppViewModel.Instance.CanNavigateToHome);

                // The label depends on whether the current session user is a subcontractor, so a
                // current user must exist when the page is built.
                ToolBarItemsSecondary.Add(new SkeletonToolBarItem('\uF015'.ToString(), ApplicationServices.Session.CurrentUser.IsSubcontractor()  ? Wording.Skeleton.siteHomeTitleSubcontractor : Wording.Skeleton.siteHomeTitle, GoHomeCommand, FontAwesomeTypes.Normal));
            }

            OpenSecondaryItemsCommand = new Command(async () => await OpenSecondaryPanel());
            // The bar shows the page's title and subtitle: its view model's, unless the page binds its own.
            SetBinding(TitleProperty, new Binding(nameof(PageSkeletonViewModelBase.Title)));
            SetBinding(SubtitleProperty, new Binding(nameof(PageSkeletonViewModelBase.Subtitle)));
            InitializeViewComponents();
        }

        protected void InitializeViewComponents()
        {
            // Set before InitializeComponent so the XAML bindings resolve against the view model
            // from the start, and again after it: the XAML sets its navigation bar model.
            BindingContext = ViewModel;
            InitializeComponent();
            BindingContext = ViewModel;
        }

        private static void StandaloneItemsVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if(bindable is PageSkeleton pageSkeleton)
                pageSkeleton.OnPropertyChanged("IsSecondaryButtonVisible");
        }

        private static void NavigationBackActionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is PageSkeleton pageSkeleton)
                pageSkeleton.OnPropertyChanged(nameof(NavigationBackActionIcon));
        }

        private void ToolItem_IsVisibleChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("IsSecondaryButtonVisible");
        }

        protected void OnToolBarItemsSecondaryChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Raised for every change, removals and resets included, because any of them can
            // change whether a visible item remains.
            OnPropertyChanged("IsSecondaryButtonVisible");
            // Remove and Reset actions carry no new items, so there is nothing to subscribe.
            if (e.NewItems == null)
            {
                return;
            }
            foreach (var item in e.NewItems)
            {
                var toolItem = item as SkeletonToolBarItem;
                if (toolItem != null)
                {
                    // Each added item is hooked, so hiding or showing it updates the secondary
                    // button.
                    toolItem.IsVisibleChanged += _toolItemIsVisibleChanged.Handler;
                }
            }
        }

        protected async Task OpenSecondaryPanel()
        {
            // The popup gets the live collection, not a copy of it.
            await DisplayPopupService.Instance.ShowPopupAsync(new SecondaryItemsPopup(ToolBarItemsSecondary));
        }

        protected override bool OnBackButtonPressed()
        {
            // The view model decides whether back navigation is possible; its task is not awaited.
            if (ViewModel.CanGoBack())
            {
                _ = ViewModel.NavigateBackPhysicallyAsync();
            }
            // Returning true keeps the platform from popping the page itself, even when the view
            // model cannot go back.
            return true;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Captured before the fields are updated, so the first-allocation check still sees the
            // seeded value.
            var oldWidth = _width;

            base.OnSizeAllocated(width, height);

            // Layout can call this repeatedly with the same size, and those calls stop here.
            if (Equals(_width, width) && Equals(_height, height))
            {
                return;
            }
            _width = width;
            _height = height;
            // Reapplied from the application resources on each real size change.
            BackgroundColor = (Color)Application.Current.Resources["LightBackgroundColor"];
            // Example: a first allocation of 360x640 goes to OnFirstSizeAllocated; a later 640x360
            // changes the width and raises an orientation change; 360x640 to 360x500 only updates
            // the stored size.
            if (Equals(oldWidth, -1d))
            {
                OnFirstSizeAllocated(width, height);
            }
            else
            {
                if (Equals(width, oldWidth) == false)
                {
                    Orientation = PageOrientationExtention.FromSize(width, height);
                    OnOrientationChanged(new PageOrientationEventArgs(Orientation, width, height));
                }
            }
        }

        /// <summary>
        /// Empty hook for subclasses; it runs only when the width changes after the first
        /// allocation.
        /// </summary>
        protected virtual void OnOrientationChanged(PageOrientationEventArgs pageOrientationEventArgs)
        {

        }

        protected virtual void OnFirstSizeAllocated(double width, double height)
        {
            // Sets the starting orientation without raising OnOrientationChanged.
            Orientation = PageOrientationExtention.FromSize(width, height);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // The view model is told after the base page has handled disappearing.
            ViewModel.ViewIsDisappearing();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Re-evaluates CanExecute on each appearance, since whether home navigation is
            // possible may have changed while the page was hidden.
            GoHomeCommand?.ChangeCanExecute();
            // The bar's back button shows while the page can go back.
            (ViewModel as PageSkeletonViewModelBase)?.GoBackCommand?.ChangeCanExecute();
            ViewModel.ViewIsAppearing();
            // Makes bindings re-read the secondary button's visibility when the page returns.
            OnPropertyChanged("IsSecondaryButtonVisible");
        }

        public virtual void Init(INavigationParameter initData)
        {
            // The task is not awaited, so Init returns before the view model finishes
            // initializing.
            _ = ViewModel.InitAsync(initData);
        }
        /// <summary>
        /// Method that is called when we are returning to this page
        /// </summary>
        /// <param name="returnedData">Data that we are receiving</param>
        public virtual void ReverseInit(INavigationParameter returnedData)
        {
            // Like Init, this returns before the view model has handled the returned data.
            _ = ViewModel.ReverseInitAsync(returnedData);
        }

        public virtual void IsPushing()
        {
            // Runs without waiting for the view model.
            _ = ViewModel.IsPushingAsync();
        }

        public virtual void IsPopping()
        {
            // Detaches the handler instance stored at construction from each current secondary
            // item, pairing with the subscription in OnToolBarItemsSecondaryChanged.
            foreach (var item in ToolBarItemsSecondary)
            {
                item.IsVisibleChanged -= _toolItemIsVisibleChanged.Handler;
            }

            // The view model's popping work runs after the handlers are detached and is not
            // awaited.
            _ = ViewModel.IsPoppingAsync();

        }
    }
}
