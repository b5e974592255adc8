/*
 * Side drawer popup that places the bindable MainContent view inside its XAML-defined container
 * and closes through DisplayPopupService. Closing starts from CloseDrawerCommand or a rightward
 * swipe. OnDrawerClosed is raised after the popup's disappearing animation ends, and each of the
 * two animation-end overrides raises it. Width and background colour are bindable, with defaults
 * of 280 and an application colour resource.
 */
using System;
using System.Threading.Tasks;
using BatMobile.Services;
using Rg.Plugins.Popup.Pages;
using SolbeRia.XForms.SDK.Controls.Interactive;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Drawer : CustomPopupPage
    {
        public static readonly BindableProperty MainContentProperty =
            BindableProperty.Create(nameof(MainContent), typeof(View), typeof(Drawer), propertyChanged: MainContentChanged);

        /// <summary>
        /// Copies the new MainContent into the named mainContent element from the XAML, so that
        /// element must already exist when the property changes.
        /// </summary>
        private static void MainContentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is Drawer drawer)
            {
                drawer.mainContent.Content = drawer.MainContent;
            }
        }

        /// <summary>
        /// The default is read once, when the type is initialized, so Application.Current and its
        /// "AppColorLum030" resource must be available by then.
        /// </summary>
        public static readonly BindableProperty DrawerBackgroundColorProperty =
           BindableProperty.Create(nameof(DrawerBackgroundColor), typeof(Color), typeof(Drawer),
               Application.Current.Resources["AppColorLum030"]);

        public static readonly BindableProperty DrawerWidthProperty =
           BindableProperty.Create(nameof(DrawerWidth), typeof(double), typeof(Drawer), 280.0);

        public event EventHandler OnDrawerClosed;

        public double DrawerWidth
        {
            get => (double)GetValue(DrawerWidthProperty);
            set => SetValue(DrawerWidthProperty, value);
        }

        public Color DrawerBackgroundColor
        {
            get => (Color)GetValue(DrawerBackgroundColorProperty);
            set => SetValue(DrawerBackgroundColorProperty, value);
        }

        public View MainContent
        {
            get => (View)GetValue(MainContentProperty);
            set => SetValue(MainContentProperty, value);
        }

        /// <summary>
        /// Set in the constructor before InitializeComponent, so it already exists when the XAML
        /// markup is loaded.
        /// </summary>
        public MutexAsyncCommand CloseDrawerCommand { get; private set; }




        public Drawer() : this(null) { }
        /// <summary>
        /// BindingContext is assigned before InitializeComponent so bindings created while loading
        /// the XAML resolve against the view model.
        /// </summary>
        public Drawer(object viewModel)
        {
            BindingContext = viewModel;
            CloseDrawerCommand = new MutexAsyncCommand(CloseDrawer);
            InitializeComponent();
        }


        /// <summary>
        /// Only a rightward swipe closes the drawer; other directions are ignored. The method is
        /// async void because it handles an event.
        /// </summary>
        protected async void InteractiveStackLayout_SwipeChanged(object sender, SwipeEventArgs e)
        {
            if (e.Direction == Xamarin.Forms.SwipeDirection.Right)
            {
                await CloseDrawer();
            }

        }


        /// <summary>
        /// Only asks the popup service to close this page; OnDrawerClosed is raised later from the
        /// animation-end overrides.
        /// </summary>
        protected async Task CloseDrawer()
        {
            await DisplayPopupService.Instance.ClosePopupAsync(this);
        }

        protected override async Task OnDisappearingAnimationEndAsync()
        {
            await base.OnDisappearingAnimationEndAsync();
            OnDrawerClosed?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnDisappearingAnimationEnd()
        {
            base.OnDisappearingAnimationEnd();
            OnDrawerClosed?.Invoke(this, new EventArgs());
        }
    }
}
