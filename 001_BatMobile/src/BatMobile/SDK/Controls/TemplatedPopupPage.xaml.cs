/*
 * Hosts caller-supplied content inside a shared popup frame with a title, subtitle, size,
 * alignment and a close action. The frame's settings live in bindable properties. Two change
 * callbacks keep the XAML-built parts in step: one copies MainContent into the mainContent
 * element, and the other raises a change notice for the computed ActionTypeRow. Closing runs
 * CloseCommand when it can execute and otherwise asks DisplayPopupService to close this page. A
 * tap on the background is ignored while the on-screen keyboard is showing.
 */
using BatMobile.SDK.Controls.FontControls;
using BatMobile.SDK.Utils;
using BatMobile.Services;
using System;
using System.Windows.Input;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [ContentProperty("MainContent")]
    public partial class TemplatedPopupPage : PopupPageBase
    {
        /// <summary>
        /// Width and height both default to -1.0; this class only stores them and never reads them
        /// itself.
        /// </summary>
        public static readonly BindableProperty PopupWidthProperty =
           BindableProperty.Create("PopupWidth", typeof(double), typeof(TemplatedPopupPage), -1.0, defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty PopupHeightProperty =
           BindableProperty.Create("PopupHeight", typeof(double), typeof(TemplatedPopupPage), -1.0, defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty PopupTitleProperty =
            BindableProperty.Create("PopupTitle", typeof(string), typeof(TemplatedPopupPage), string.Empty, defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty PopupSubtitleProperty =
            BindableProperty.Create("PopupSubtitle", typeof(string), typeof(TemplatedPopupPage), string.Empty, defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Changing ActionType fires ActionTypeChanged, which is the only thing that makes bindings
        /// to ActionTypeRow re-read that row height.
        /// </summary>
        public static readonly BindableProperty ActionTypeProperty =
            BindableProperty.Create("ActionType", typeof(TemplatedPopupActionType), typeof(TemplatedPopupPage), TemplatedPopupActionType.Close, propertyChanged: ActionTypeChanged, defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Both alignment properties default to LayoutOptions.Center.
        /// </summary>
        public static readonly BindableProperty HorizontalOptionsProperty =
            BindableProperty.Create("HorizontalOptions", typeof(LayoutOptions), typeof(TemplatedPopupPage), LayoutOptions.Center, defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty VerticalOptionsProperty =
            BindableProperty.Create("VerticalOptions", typeof(LayoutOptions), typeof(TemplatedPopupPage), LayoutOptions.Center, defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty CloseCommandProperty =
            BindableProperty.Create("CloseCommand", typeof(ICommand), typeof(TemplatedPopupPage), null, defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Any change, including one set from XAML through the ContentProperty attribute, fires
        /// MainContentChanged, which places the view into the mainContent element.
        /// </summary>
        public static readonly BindableProperty MainContentProperty =
            BindableProperty.Create("MainContent", typeof(View), typeof(TemplatedPopupPage), null, propertyChanged: MainContentChanged, defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// The default margin is 20 on the left and right, 0 on the top and 10 on the bottom.
        /// </summary>
        public static readonly BindableProperty PopupTitleMarginProperty =
            BindableProperty.Create("PopupTitleMargin", typeof(Thickness), typeof(TemplatedPopupPage), new Thickness(20, 0, 20, 10), defaultBindingMode: BindingMode.OneWay);

        public Thickness PopupTitleMargin
        {
            get { return (Thickness)GetValue(PopupTitleMarginProperty); }
            set { SetValue(PopupTitleMarginProperty, value); }
        }

        public LayoutOptions VerticalOptions
        {
            get { return (LayoutOptions)GetValue(VerticalOptionsProperty); }
            set { SetValue(VerticalOptionsProperty, value); }
        }

        public LayoutOptions HorizontalOptions
        {
            get { return (LayoutOptions)GetValue(HorizontalOptionsProperty); }
            set { SetValue(HorizontalOptionsProperty, value); }
        }

        public TemplatedPopupActionType ActionType
        {
            get { return (TemplatedPopupActionType)GetValue(ActionTypeProperty); }
            set { SetValue(ActionTypeProperty, value); }
        }

        public string PopupTitle
        {
            get { return (string)GetValue(PopupTitleProperty); }
            set { SetValue(PopupTitleProperty, value); }
        }

        public string PopupSubtitle
        {
            get { return (string)GetValue(PopupSubtitleProperty); }
            set { SetValue(PopupSubtitleProperty, value); }
        }

        public double PopupWidth
        {
            get { return (double)GetValue(PopupWidthProperty); }
            set { SetValue(PopupWidthProperty, value); }
        }

        public double PopupHeight
        {
            get { return (double)GetValue(PopupHeightProperty); }
            set { SetValue(PopupHeightProperty, value); }
        }

        public ICommand CloseCommand
        {
            get { return (ICommand)GetValue(CloseCommandProperty); }
            set { SetValue(CloseCommandProperty, value); }
        }

        public View MainContent
        {
            get { return (View)GetValue(MainContentProperty); }
            set { SetValue(MainContentProperty, value); }
        }

        /// <summary>
        /// A computed value with no backing store, so it depends on ActionTypeChanged for change
        /// notices. None gives a height of 0 and removes the action row. Any other value gives 10,
        /// so the default Close gives 10.
        /// </summary>
        public GridLength ActionTypeRow
        {
            get
            {
                if (ActionType == TemplatedPopupActionType.None)
                {
                    return new GridLength(0);
                }
                return new GridLength(10);
            }
        }

        public TemplatedPopupPage()
        {
            // This must run before MainContent is assigned, because MainContentChanged
            // dereferences the mainContent element that this call creates.
            InitializeComponent();
        }

        private static void MainContentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The cast returns null for any other bindable, and in that case the content is left
            // unplaced.
            var templatedPopupPage = bindable as TemplatedPopupPage;
            if (templatedPopupPage != null) 
            {
                templatedPopupPage.mainContent.Content = templatedPopupPage.MainContent;
            }
        }

        private static void ActionTypeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var templatedPopupPage = bindable as TemplatedPopupPage;
            if (templatedPopupPage != null) 
            {
                // Reports a change to ActionTypeRow itself, not to ActionType, so a grid row bound
                // to it picks up the new height.
                templatedPopupPage.OnPropertyChanged(nameof(ActionTypeRow));
            }
        }

        /// <summary>
        /// The close command takes precedence. If it is null or CanExecute(null) is false, the page
        /// closes itself through the popup service. Because the handler is async void, an exception
        /// from ClosePopupAsync is not returned to the caller.
        /// </summary>
        async void CloseButton_Tapped(object sender, EventArgs e)
        {
            if (CloseCommand != null && CloseCommand.CanExecute(null))
            {
                CloseCommand.Execute(null);
            }
            else
            {
                await DisplayPopupService.Instance.ClosePopupAsync(this);
            }
        }

        protected override bool OnBackgroundClicked()
        {
            // An IKeyboardService implementation must be registered with DependencyService,
            // because the result is used without a null check.
            var keyboardService = DependencyService.Get<IKeyboardService>();
            if (keyboardService.IsKeyboardCurrentlyShown())
            {
                // Returning false keeps the popup open, so a tap meant to dismiss the keyboard
                // does not also close the page.
                return false;
            }
            else
            {
                return base.OnBackgroundClicked();
            }
        }
    }
}
