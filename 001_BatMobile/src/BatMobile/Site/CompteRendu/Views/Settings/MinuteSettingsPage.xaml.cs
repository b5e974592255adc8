/*
 * Code-behind for a tabbed settings page: on each tab switch it asks the bound
 * MinuteSettingsViewModel to reload data for whichever of two tabs is now shown.
 */
using System;

using BatMobile.Skeleton.Framework;
using Xamarin.Forms.Xaml;


namespace BatMobile.Site.CompteRendu.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MinuteSettingsPage : PageSkeleton
    {
        public MinuteSettingsPage(IPageSkeletonViewModel vm) : base(vm, false, true)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Nothing reloads when the binding context is not a MinuteSettingsViewModel.
        /// </summary>
        async void TabbedView_TabChanged(object sender, EventArgs e)
        {
            var viewModel = BindingContext;

            // reload MinuteSettingsViewModel
            if (viewModel is MinuteSettingsViewModel settingsVM)
            {
                // A tab other than generalView or sectionsView triggers no load.
                if (tabbedView.CurrentTab == generalView)
                {
                    await settingsVM.LoadGeneralSettingsAsync();
                }
                else if (tabbedView.CurrentTab == sectionsView)
                {
                    await settingsVM.LoadSectionsSettingsAsync();
                }
            }
        }
    }
}
