/*
 * Builds the root navigation page, reusing the one held by AppViewModel.Instance or else creating
 * one that opens on the authentication page, and registers implicit styles that dim disabled Entry
 * and AutoSizeEntry controls. On start it hooks App Center's crash-report confirmation to an
 * action sheet, then initializes analytics and notifications. Sleep and resume toggle
 * IsInBackground, and resume also raises the static OnAppResumed event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BatMobile.SDK.Controls;
using BatMobile.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace BatMobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        #region Methods

        /// <summary>
        /// Raised by OnResume after IsInBackground has been cleared, so handlers already see the
        /// app as foreground; the sender is the App instance.
        /// </summary>
        public static event EventHandler OnAppResumed;
        public static bool IsInBackground { get; private set; }

        public App()
        {
            // InitializeComponent loads the XAML resources, including the AppColor entry read
            // below, so it must run before any lookup in Resources.
            InitializeComponent();
            InitResources();

            NavigationPage nav = AppViewModel.Instance.Nav;

            if (nav == null)
            {
                nav = new NavigationPage(new Skeleton.Authentication.AuthenticationPage(new Skeleton.Authentication.AuthenticationPageViewModel()));
                // The cast needs the AppColor resource to hold a Color value.
                nav.BarBackgroundColor = (Color)Current.Resources["AppColor"];
                nav.BarTextColor = Color.White;
            }

            MainPage = nav;
            IsInBackground = false;
        }

        /// <summary>
        /// Adds the default behavior of disabling controls which are disabled using MVVM directly in the App.
        /// </summary>
        private void InitResources()
        {
            List<Type> disableableTypes = new List<Type>();
            disableableTypes.Add(typeof(Entry));
            disableableTypes.Add(typeof(AutoSizeEntry));

            foreach (var type in disableableTypes)
            {
                // Added without a key, so each style is implicit and applies to every control of
                // exactly that type.
                Style style = new Style(type);
                style.Setters.Add(new Setter { Property = Entry.TextColorProperty, Value = Color.Black });
                // While IsEnabled is false, opacity drops to 0.6; when the control is enabled
                // again the trigger reverts it.
                Trigger trigger = new Trigger(type) { Property = VisualElement.IsEnabledProperty, Value = false};
                trigger.Setters.Add(new Setter{ Property = VisualElement.OpacityProperty, Value = 0.6 });
                style.Triggers.Add(trigger);
                Resources.Add(style);
            }
        }

        /// <summary>
        /// Returning true tells Crashes to hold the report until NotifyUserConfirmation is called,
        /// which happens later from the action sheet continuation rather than from this method.
        /// </summary>
        private bool CrashesReportConfirmationHandler()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var options = new Dictionary<string, Action>
                {
                    {Wording.Skeleton.send, () => Microsoft.AppCenter.Crashes.Crashes.NotifyUserConfirmation(Microsoft.AppCenter.Crashes.UserConfirmation.Send) },
                    {Wording.Skeleton.alwaysSend, () => Microsoft.AppCenter.Crashes.Crashes.NotifyUserConfirmation(Microsoft.AppCenter.Crashes.UserConfirmation.AlwaysSend) },
                    {Wording.Skeleton.doNotSend, () => Microsoft.AppCenter.Crashes.Crashes.NotifyUserConfirmation(Microsoft.AppCenter.Crashes.UserConfirmation.DontSend) },
                };

                // The dictionary keys double as button labels, so the chosen label maps straight
                // back to its action; two equal wordings would make the initializer throw on the
                // duplicate key.
                var optionTexts = options.Keys.ToArray();

                var title = Wording.Skeleton.crashMessage;

                Current.MainPage
                    .DisplayActionSheet(title, null, null, optionTexts)
                    .ContinueWith(task =>
                    {
                        string result = task.Result;

                        // A dismissed sheet gives no usable label, so no confirmation is sent for
                        // that report.
                        if (!string.IsNullOrEmpty(result))
                        {
                            if (options.TryGetValue(result, out var action))
                            {
                                action();
                            }
                        }
                    });
            });

            return true;
        }

        protected override void OnStart()
        {
            // Registered at start so the handler is in place before any pending crash report is
            // processed.
            Microsoft.AppCenter.Crashes.Crashes.ShouldAwaitUserConfirmation = CrashesReportConfirmationHandler;

            SegmentAnalyticsService.InitializeService();

            NotificationService.Instance.Initialize();
        }

        protected override void OnSleep()
        {
            IsInBackground = true;
        }

        protected override void OnResume()
        {
            IsInBackground = false;
            
            OnAppResumed?.Invoke(this, new EventArgs());
        }

        #endregion

    }
}
